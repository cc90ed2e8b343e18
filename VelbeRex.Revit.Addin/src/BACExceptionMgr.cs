/*
 * Defines exceptions that carry a user-facing main message and extra detail built from resource
 * strings, plus a manager that collects exceptions under optional labels and renders them as one
 * indented text report. The BAC exception subclasses fill their fields through
 * SetErrorInformations in their constructors, and Message then returns the main error.
 * BACExceptionMgr keeps the added exceptions in order. Its ToString walks them, printing the main
 * and additional info for BACException entries and only Message for any other exception.
 */
using System;
using System.Collections.Generic;

namespace VelbeRex.Revit.Addin
{
    /// <summary>
    /// Base for error types whose text is set after construction. It uses the parameterless
    /// Exception constructor, so Message is served from mMainError rather than from the base
    /// message.
    /// </summary>
    public class BACException : System.Exception
    {
        public string mMainError;
        public string mAdditionalErrorInfo;
        public string mStackTrace;


        /// <summary>
        /// Meant to be called from derived constructors; until it runs, Message returns null.
        /// </summary>
        protected void SetErrorInformations(string errorMsg, string additionalErrorInfos, string stackTrace)
        {
            mMainError = errorMsg;
            mAdditionalErrorInfo = additionalErrorInfos;
            mStackTrace = stackTrace;
        }

        public override string Message
        {
            get
            {
                return mMainError;
            }
        }

        public override string StackTrace
        {
            get
            {
                return base.StackTrace;
            }
        }
    }

    public class BACFileToRecentException : BACException
    {
        /// <summary>
        /// The message uses only the file name, because Path.GetFileName drops the directory.
        /// Version details are added only when a wanted version is given; otherwise the additional
        /// info stays empty.
        /// </summary>
        public BACFileToRecentException(string inFilePath, string inCurrentRvtVersion, string inWantedRvtVersion, Autodesk.Revit.Exceptions.InvalidOperationException rvtException)
        {
            string errorMessage = string.Format(RennoTor.Resources.ErrorFileToRecent, System.IO.Path.GetFileName(inFilePath));
            string additionalInfo = "";
            if (!string.IsNullOrEmpty(inWantedRvtVersion))
            {
                additionalInfo = string.Format(RennoTor.Resources.ErrorFileToRecentAdditionalInfos, inCurrentRvtVersion, inWantedRvtVersion);
            }
            SetErrorInformations(errorMessage, additionalInfo, rvtException.StackTrace);
        }

        /// <summary>
        /// Builds the same text as the overload above, here for a Revit corrupt-model exception
        /// instead of an invalid-operation exception.
        /// </summary>
        public BACFileToRecentException(string inFilePath, string inCurrentRvtVersion, string inWantedRvtVersion, Autodesk.Revit.Exceptions.CorruptModelException rvtException)
        {
            string errorMessage = string.Format(RennoTor.Resources.ErrorFileToRecent, System.IO.Path.GetFileName(inFilePath));
            string additionalInfo = "";
            if (!string.IsNullOrEmpty(inWantedRvtVersion))
            {
                additionalInfo = string.Format(RennoTor.Resources.ErrorFileToRecentAdditionalInfos, inCurrentRvtVersion, inWantedRvtVersion);
            }
            SetErrorInformations(errorMessage, additionalInfo, rvtException.StackTrace);
        }
    }


    public class BACSystemFamilyUploadException : BACException
    {
        public BACSystemFamilyUploadException(String inObjectName, Autodesk.Revit.Exceptions.InvalidOperationException rvtException)
        {
            // Both the main and the additional text are fixed resource strings; only the stack
            // trace comes from the Revit exception.
            SetErrorInformations(RennoTor.Resources.ErrorSystemFamilyUpload, RennoTor.Resources.ErrorSystemFamilyUploadAdditionalInfos, rvtException.StackTrace);
        }
    }



    public class BACExceptionMgr
    {
        /// <summary>
        /// Pairs an exception with the optional label it was added under.
        /// </summary>
        private class BACExc
        {
            public string mName;
            public Exception mException;

        }


        private List<BACExc> mExceptions;

        public BACExceptionMgr()
        {
            mExceptions = new List<BACExc>();
        }

        /// <summary>
        /// Entries keep insertion order, and adding the same exception twice stores two separate
        /// entries.
        /// </summary>
        public void AddException(Exception e, string inName = "")
        {
            BACExc newExc = new BACExc();
            newExc.mName = inName;
            newExc.mException = e;
            mExceptions.Add(newExc);
        }

        public bool HasExceptions { get { return mExceptions.Count > 0; } }

        /// <summary>
        /// Builds a CRLF-separated report. With a heading name, entry lines get a five-space
        /// prefix, and the prefix is then added again in front of each message. Example: heading
        /// "Import" with one unlabelled non-BAC exception "X" gives "Import : \r\n", then ten
        /// spaces and "X\r\n", then "\r\n". An empty list returns only the heading line, or an
        /// empty string when no name is given.
        /// </summary>
        public string ToString(string name = "")
        {
            
            string fullstring = "";
            string prefix = "";

            if (!string.IsNullOrEmpty(name))
            {
                fullstring += name;
                fullstring += " : \r\n";
                prefix = "     ";
            }
            foreach (BACExc e in mExceptions)
            {
                // The prefix is reset for each entry, so the extra indent added for one label does
                // not carry into the next entry.
                if (!string.IsNullOrEmpty(name))
                {
                    prefix = "     ";
                }
                else
                {
                    prefix = "";
                }

                // BAC entries print both the main and the additional info, then an empty line;
                // together with the separator added after each entry, this leaves two empty lines
                // after them.
                if (e.mException is BACException)
                {
                    BACException bacex = (e.mException as BACException);
                    string curstring = prefix;
                    if (!string.IsNullOrEmpty(e.mName))
                    {
                        curstring += prefix + e.mName + " : \r\n";
                        prefix += "     ";
                    }
                    curstring += prefix + bacex.mMainError; 
                    curstring += "\r\n";
                    curstring += prefix + bacex.mAdditionalErrorInfo;
                    curstring += "\r\n";
                    curstring += "\r\n";

                    fullstring += curstring;
                }
                else
                {
                    // Other exceptions print only Message, followed by the single separator line.
                    string curstring = prefix;
                    if (!string.IsNullOrEmpty(e.mName))
                    {
                        curstring += e.mName + " : \r\n";
                        prefix += "     ";
                    }
                    curstring += prefix + e.mException.Message;
                    curstring += "\r\n";
                    fullstring += curstring;
                }
                fullstring += "\r\n";
            }


            return fullstring;
        }



    }
}
