/*
 * Holds the status codes, log message prefixes and file extensions used around a model conversion,
 * and also serves as a small log. An instance keeps one integer status and an ordered list of
 * message lines. The caller sets Status and Filename, adds messages, then calls SaveToFile, which
 * writes a "STATUS : <code>" line followed by one line per message.
 * ModelConversionUtils.GetConvertStatus reads that first line back by skipping its nine-character
 * prefix, so the header text and the CONVERTLOG codes are what tie the writer and the reader
 * together.
 */
namespace VelbeRex.Common
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// Several codes share a value: 500 covers the DLL, conversion configuration and RFA load
    /// failures, 501 the 3D view, non-family and non-downloadable cases, and 502 the zip and
    /// conversion failures. A status equal to one of these values therefore cannot tell those
    /// causes apart.
    /// </summary>
    public class LogConstantes
    {
        #region Reference convertion codes
        /// <summary>
        /// Convertion was success
        /// </summary>
        public const int SUCCESS = 200;

        /// <summary>
        /// Convertion was success without reference
        /// </summary>
        public const int SUCCESS_REFERENCE_NOT_FOUND = 210;

        /// <summary>
        /// Input parameters are ok
        /// </summary>
        public const int GOOD_INPUT_FORMAT = 300;

        /// <summary>
        /// ERROR Can not load DLL.
        /// </summary>
        public const int ERROR_CAN_NOT_LOAD_DLL = 500;
        /// <summary>
        /// ERROR Can not get convert conf file.
        /// </summary>
        public const int ERROR_CAN_NOT_LOAD_CONVERT_CONF_FILE = 500;

        /// <summary>
        /// ERROR Can not create 3D view.
        /// </summary>
        public const int ERROR_CAN_NOT_LOAD_3D_VIEW = 501;

        /// <summary>
        /// ERROR Can not load RFA
        /// </summary>
        public const int ERROR_CAN_NOT_LOAD_RFA = 500;

        /// <summary>
        /// ERROR file is not Revit document
        /// </summary>
        public const int ERROR_NOT_FAMILY_DOC = 501;

        /// <summary>
        /// ERROR if  file is not Downloadable
        /// </summary>
        public const int ERROR_NOT_DOWNLOAD_OBJECT = 501;

        /// <summary>
        /// ERROR Can not create zip archive
        /// </summary>
        public const int ERROR_CAN_NOT_CREATE_ZIP = 502;

        // ERROR Can not convert file to obj
        public const int ERROR_CONVERSION_FAIL = 502;
        
        /// <summary>
        /// Unknown errors
        /// </summary>
        public const int ERROR_UNKNOWN = -1;
        #endregion

        #region Log messages

        /// <summary>
        /// "[-&gt;]" marks a step that went through, and "[ x]" or "[x]" marks an error or warning.
        /// Texts ending in ": " expect a value to be appended, e.g. SUCCESS_MSG_FILE_LOADED +
        /// "a.rfa" gives "[-&gt;] File loaded : a.rfa".
        /// </summary>
        public const string SUCCESS_MSG_CLOSE_DOC = "[->] Close file : ";

        public const string SUCCESS_MSG_REMOVE_TMP_FOLDER = "[->] Remove tmp folder : ";

        public const string SUCCESS_MSG_CREATE_ZIP = "[->] Create ZIP archive : ";

        public const string SUCCESS_MSG_FILE_LOADED = "[->] File loaded : ";

        public const string SUCCESS_MSG_VARIANT_CHANGED = "[->] Family type changed to : ";

        public const string SUCCESS_MSG_FILE_CONVERTED = "[->] File converted : ";
        
        public const string ERROR_MSG_PARAM_FAMILY_NAME_MISSING =
            "[ x] ERROR Input parameter FamilyName is missing";

        public const string ERROR_MSG_REFERENCE_NOT_FOUND =
            "[ x] Family type not found : ";

        public const string ERROR_MSG_CAN_NOT_LOAD_DLL =
            "[ x] ERROR Can not load DLL.";

        public const string ERROR_MSG_CAN_NOT_LOAD_3D_VIEW =
            "[ x] ERROR Can not load 3D view.";

        public const string ERROR_MSG_CAN_NOT_LOAD_RFA =
            "[x] ERROR Can not load Revit file : ";

        public const string ERROR_MSG_CAN_NOT_LOAD_CONF_FILE =
             "[x] ERROR Can not load Family name reference file : ";

        public const string WARNING_MSG_CAN_NOT_READ_CONF_FILE =
             "[x] WARNING Can not read Family name reference file (unrecognized format) : ";

        public const string ERROR_MSG_CAN_NOT_CLOSE_DOC =
            "[ x] ERROR Can not close file : ";

        public const string ERROR_MSG_CAN_DELETE_TMP_FOLDER =
            "[ x] WARNING : Can not delete tmp folder";

        public const string ERROR_MSG_CAN_NOT_CREATE_ZIP =
            "[x] ERROR Can not create Zip Archive : ";

        public const string ERROR_MSG_NOT_FAMILY_DOC =
            "[x] ERROR Can't load file. This method will only work in a family document.";

        public const string ERROR_MSG_NOT_DOWNLOAD_OBJECT =
            "[x] ERROR Can't be downloaded file.";

        public const string ERROR_UNMANAGEABLE_ERROR =
            "[ x] ERROR Unmanageable error in Revit. We have forced Revit to quit.";

        public const string WARNING_REVIT_WARNINGS_OR_ERRORS =
            "[->] Some errors and/or warnings have been signaled by Revit in this file.";

        /// <summary>
        /// Extensions include their leading dot, so they can be appended straight to a base name or
        /// compared with Path.GetExtension results.
        /// </summary>
        public const string FILE_EXT_RVT =
            ".rvt";

        public const string FILE_EXT_RFA =
            ".rfa";

        public const string FILE_EXT_LOG =
            ".log";

        public const string FILE_EXT_ZIP =
            ".zip";

        public const string FILE_EXT_OBJ =
            ".obj";

        #endregion

        #region OBJ Convertion service return codes

        /// <summary>
        /// Codes for the conversion log: 200 and 210 match SUCCESS and SUCCESS_REFERENCE_NOT_FOUND,
        /// but failures use 1 to 7 instead of the 5xx values. GetConvertStatus accepts only 200, so
        /// a log holding 210 is still raised as an error there.
        /// </summary>
        public const int CONVERTLOG_SUCCESS = 200;

        public const int CONVERTLOG_SUCCESS_VARIANT_NOT_FOUND = 210;

        public const int CONVERTLOG_ERROR_CAN_NOT_LOAD_DLL = 1;

        public const int CONVERTLOG_ERROR_CAN_NOT_LOAD_3D_VIEW = 2;

        public const int CONVERTLOG_ERROR_CAN_NOT_LOAD_RFA = 3;

        public const int CONVERTLOG_ERROR_NOT_FAMILY_DOC = 4;

        public const int CONVERTLOG_ERROR_CAN_NOT_CREATE_ZIP = 5;

        public const int CONVERTLOG_ERROR_CAN_DELETE_TMP_FOLDER = 6;

        public const int CONVERTLOG_ERROR_UNKNOWN = 7;

        #endregion

        #region Inner members

        private List<string> mMessages = null;
        /// <summary>
        /// Starts at ERROR_UNKNOWN, so a log saved without setting Status records "STATUS : -1".
        /// </summary>
        private int mStatus = ERROR_UNKNOWN;
        /// <summary>
        /// While this is null or empty, SaveToFile writes nothing.
        /// </summary>
        private string mFilename = null;

        #endregion

        #region Public members

        public int Status
        {
            get { return this.mStatus; }
            set { this.mStatus = value; }
        }

        public List<string> Messages
        {
            get { return mMessages; }
            set { mMessages = value; }
        }

        public string Filename
        {
            get { return mFilename; }
            set { mFilename = value; }
        }

        #endregion

        #region Constructor

        public LogConstantes()
        {
            this.mMessages = new List<string>();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds the message without a duplicate check; the order of calls is the order of the lines
        /// in the saved file.
        /// </summary>
        public void AddMessage(string message)
        {
            mMessages.Add(message);
        }

        /// <summary>
        /// Add a message to the log one time only.
        /// </summary>
        /// <param name="message">Message to log</param>
        public void AddMessageOnlyOnce(string message)
        {
            // Uses ordinal string equality in a linear scan over every held message, including
            // those added through AddMessage.
            if (!mMessages.Contains(message))
                mMessages.Add(message);
        }

        /// <summary>
        /// Overwrites any existing file at Filename, because the append flag is false. Any
        /// exception, a null Filename included, is caught and dropped, so the caller gets no sign
        /// of failure and may find a missing or partly written file.
        /// </summary>
        public void SaveToFile()
        {
            StreamWriter oTextWriter = null;
            try
            {
                if (!mFilename.Equals(""))
                {
                    oTextWriter = new StreamWriter(mFilename, false);
                    // The nine-character "STATUS : " prefix is exactly what GetConvertStatus
                    // strips before parsing, so changing this text breaks that reader.
                    oTextWriter.WriteLine("STATUS : " + mStatus);
                    foreach (string i in mMessages)
                    {
                        oTextWriter.WriteLine(i);
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // This runs after success and after a swallowed exception alike, so the handle is
                // released even if writing stopped midway.
                if (oTextWriter != null)
                    oTextWriter.Close();
            }
        }
        #endregion
    }
}
