/*
 * Collects the status code and messages of one export run, writes them to a log file and a
 * companion version file, and supplies the Revit event handlers and view helper that the exporters
 * share. Callers set Filename first and subscribe TemporaryFailureProcessor and
 * TemporaryDialogBoxShowingManager to the application's failure and dialog events. The handlers
 * and the caller's own code then append messages and set Status, and the caller ends with
 * WriteLogFile and WriteVersion. The failure handler can write the log itself and end the process
 * when its own handling throws, unless mDontAllowQuit is set. The OBJ and SAT exporters call
 * HideHostElements inside transactions that they roll back.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using VelbeRex.Revit.Addin.Tools;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace VelbeRex.Revit.Addin
{
    public class GenerateExportTools
    {
        /// <summary>
        /// Extension of the log file. WriteVersion replaces this text with ".ver" to get the
        /// version file's path, so it must match the extension the log path was built with.
        /// </summary>
        public const string LOG_FILE = ".log";
        public const string EXPORT_DWG = ".dwg";
        public const string EXPORT_OBJ = ".obj";
        public const string EXPORT_SAT = ".sat";
        public const string EXPORT_IFC = ".ifc";
        public const string EXPORT_SYNC = "sync";
        public const string EXPORT_PARAM = "param";

        /// <summary>
        /// Status codes fall into ranges: 200 for success, the 300 range for warnings from the
        /// event handlers, the 500 range for errors, and -1 for an unknown outcome. The current
        /// Status is the first line written to the log.
        /// </summary>
        public const int SUCCESS = 200;
        public const string SUCCESS_MSG = "Successfull conversion of : ";
        public const int WARNING_FAILURESPROCESSOR_INVOKED = 300;
        public const int WARNING_TASKDIALOGBOX_INVOKED = 301;
        public const string WARNING_FAILURESPROCESSOR_MSG = "Warning : Failures processor reported some warnings and/or errors.";
        public const string WARNING_FAILURESPROCESSOR_ERROR = "Error : Failures processor reported some warnings and/or errors that could'nt be resolved.";
        public const string WARNING_TASKDIALOGBOX_MSG = "Warning : Task dialog box reported some warning and/or errors";
        public const string WARNING_TASKDIALOGBOX_ERROR = "Warning : Task dialog box reported some warnings and/or errors that could'nt be resolved.";
        public const int ERROR_CAN_NOT_LOAD_DLL = 500;
        public const int ERROR_CAN_NOT_LOAD_3D_VIEW = 501;
        public const int ERROR_CAN_NOT_LOAD_RFA = 502;
        public const int ERROR_CAN_NOT_CREATE_ZIP = 503;
        public const int ERROR_CONVERSION_FAIL = 504;
        public const int ERROR_SMARTDOWNLOAD_FAILED = 505;
        public const int ERROR_OTHER = 599;
        public const int ERROR_UNKNOWN = -1;

        public const string FILE_EXT_RVT = ".rvt";
        public const string FILE_EXT_RFA = ".rfa";
        public const string FILE_EXT_LOG = ".log";
        public const string FILE_EXT_ZIP = ".zip";
        public const string FILE_EXT_OBJ = ".obj";
        public const string FILE_EXT_SAT = ".sat";
        public const string FILE_EXT_IFC = ".ifc";

        /// <summary>
        /// Starts at ERROR_OTHER, so a run that never reaches the point where it sets SUCCESS
        /// reports "STATUS : 599" in its log.
        /// </summary>
        private int mStatus = ERROR_OTHER;

        private List<string> mMessages;

        private string mFilename;
        /// <summary>
        /// Read only in the failure handler's catch block. While false, an exception there writes
        /// the log and kills the process; when true, the error is only logged and the process keeps
        /// running.
        /// </summary>
        public bool mDontAllowQuit = false;

        /// <summary>
        /// Set to true by the failure handler whenever Revit reports at least one failure message.
        /// Nothing in this class clears it, so it stays true for the rest of the object's life.
        /// </summary>
        public bool mHasFailures = false;

        public int Status
        {
            get { return mStatus; }
            set { mStatus = value; }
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

        public GenerateExportTools()
        {
            mMessages = new List<string>();
        }

        public void AddLogMessage(string message)
        {
            mMessages.Add(message);
        }

        /// <summary>
        /// Skips text already in the list, so a handler fired many times, or the same failure
        /// reported for several elements, adds its line once. The test is an exact, case-sensitive
        /// match against every stored message.
        /// </summary>
        public void AddLogMessageOnlyOnce(string message)
        {
            if (!mMessages.Contains(message))
                mMessages.Add(message);
        }

        /// <summary>
        /// Overwrites the file at Filename with a first line "STATUS : &lt;code&gt;", followed by
        /// every message in the order added. For example, "STATUS : 200" is followed by
        /// "Successfull conversion of : chair.xml". Any exception while opening or writing is
        /// caught and dropped, including the one raised when Filename was never set, so the caller
        /// is not interrupted and may end up with no log.
        /// </summary>
        public void WriteLogFile()
        {
            StreamWriter logfile = null;
            try
            {
                if (!mFilename.Equals(""))
                {
                    logfile = new StreamWriter(mFilename, false);
                    logfile.WriteLine("STATUS : " + mStatus.ToString());
                    foreach (string message in mMessages)
                        logfile.WriteLine(message);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Closing in finally flushes and releases whatever was written, even when a later
                // write failed.
                if (logfile != null)
                    logfile.Close();
            }
        }

        /// <summary>
        /// Writes a three-line file beside the log: "revit", the Revit version number, then the
        /// category name. Its path is Filename with every ".log" replaced by ".ver", so
        /// C:/out/chair.log becomes C:/out/chair.ver. Unlike WriteLogFile, this method does not
        /// catch exceptions.
        /// </summary>
        public void WriteVersion(string versionNumber, string rvtCategory)
        {
            using (StreamWriter writer = new StreamWriter(this.mFilename.Replace(LOG_FILE, ".ver")))
            {
                writer.WriteLine("revit");
                writer.WriteLine(versionNumber);
                writer.WriteLine(rvtCategory);
            }
        }

        /// <summary>
        /// Handler for the application's FailuresProcessing event. When the transaction carries
        /// failure messages, it logs a header once, sets mHasFailures and logs each failure once as
        /// "Severity: description". It then deletes warnings and resolves errors and
        /// document-corruption failures before asking Revit to proceed with the commit. With no
        /// failures it returns Continue and logs nothing.
        /// </summary>
        public void TemporaryFailureProcessor(Object sender, FailuresProcessingEventArgs e)
        {
            try
            {
                FailuresAccessor failuresAccessor = e.GetFailuresAccessor();
                IList<FailureMessageAccessor> preProcessedFailures = failuresAccessor.GetFailureMessages();

                if (preProcessedFailures.Any())
                {
                    AddLogMessageOnlyOnce(WARNING_FAILURESPROCESSOR_MSG);

                    mHasFailures = true;
                    // we process every failure, and print it out.
                    foreach (FailureMessageAccessor failure in preProcessedFailures)
                    {
                        FailureSeverity severity = failure.GetSeverity();
                        AddLogMessageOnlyOnce(string.Format("{0}: {1}", severity, failure.GetDescriptionText()));
                        if (severity == FailureSeverity.Warning)
                            failuresAccessor.DeleteWarning(failure);
                        else if (severity == FailureSeverity.Error || severity == FailureSeverity.DocumentCorruption)
                        {
                            failuresAccessor.ResolveFailure(failure);
                        }
                    }
                    // Set only after every warning has been deleted and every error resolved, so
                    // the commit goes ahead with those failures already handled.
                    e.SetProcessingResult(FailureProcessingResult.ProceedWithCommit);
                }
                else
                {
                    e.SetProcessingResult(FailureProcessingResult.Continue);
                }
            }
            catch (Exception ex)
            {
                // An exception during handling is logged. Unless mDontAllowQuit is set, the log is
                // written at once, a command with an empty message array is sent through
                // GlobalApplication.sBacEngineMgr, and the current process is killed.
                AddLogMessage(WARNING_FAILURESPROCESSOR_ERROR);
                AddLogMessage(ex.Message.ToString());
                if (!mDontAllowQuit)
                {
                    // The log must be written here, because Kill ends the process without running
                    // any caller's finally block that would have written it.
                    WriteLogFile();
                    List<string> listeMessages = new List<string>();
                    GlobalApplication.sBacEngineMgr.SendCommand("asyncserverrequestexport_quitcao", "fakeDocumentId", listeMessages.ToArray(), false);
                    Process.GetCurrentProcess().Kill();
                }
            }
        }

        /// <summary>
        /// Handler for the DialogBoxShowing event that answers known Revit dialogs by their id.
        /// Every dialog, matched or not, adds the header message once. A listed id gets its fixed
        /// result: "TaskDialog_Unresolved_References" gets CommandLink2, and
        /// "Dialog_Revit_DocWarnDialog" gets Cancel. Any other id is left without an override.
        /// </summary>
        public void TemporaryDialogBoxShowingManager(Object sender, DialogBoxShowingEventArgs e)
        {
            AddLogMessageOnlyOnce(WARNING_TASKDIALOGBOX_MSG);
            TaskDialogShowingEventArgs dialogBoxArgs = e as TaskDialogShowingEventArgs;

            try
            {
                // Task dialogs are overridden through TaskDialogShowingEventArgs and other dialogs
                // through the base arguments. Both branches hold the same id table, so a new id
                // has to be added to both.
                if (dialogBoxArgs != null)
                {
                    bool needToOverrideResult = false;
                    int resultToSet = 0;

                    // The checks are independent ifs, not else-ifs. Because the ids all differ, at
                    // most one matches; with no match the flag stays false and no override is
                    // made.
                    if (e.DialogId.Equals("TaskDialog_Update_Resources"))
                    {
                        needToOverrideResult = true;
                        resultToSet = (int)TaskDialogResult.CommandLink1;
                    }
                    if (e.DialogId.Equals("TaskDialog_Unresolved_References"))
                    {
                        needToOverrideResult = true;
                        resultToSet = (int)TaskDialogResult.CommandLink2;
                    }
                    if (e.DialogId.Equals("TaskDialog_Missing_Third_Party_Updaters"))
                    {
                        needToOverrideResult = true;
                        resultToSet = (int)TaskDialogResult.CommandLink2;
                    }
                    if (e.DialogId.Equals("TaskDialog_Missing_Third_Party_Updater"))
                    {
                        needToOverrideResult = true;
                        resultToSet = (int)TaskDialogResult.CommandLink2;
                    }
                    if (e.DialogId.Equals("TaskDialog_Local_Changes_Not_Synchronized_With_Central"))
                    {
                        needToOverrideResult = true;
                        resultToSet = (int)TaskDialogResult.CommandLink2;
                    }
                    if (e.DialogId.Equals("TaskDialog_Default_Family_Template_File_Invalid"))
                    {
                        needToOverrideResult = true;
                        resultToSet = (int)TaskDialogResult.Close;
                    }
                    if (e.DialogId.Equals("TaskDialog_Schema_Conflict"))
                    {
                        needToOverrideResult = true;
                        resultToSet = (int)TaskDialogResult.CommandLink1;
                    }
                    if (e.DialogId.Equals("Dialog_Revit_DocWarnDialog"))
                    {
                        needToOverrideResult = true;
                        resultToSet = (int)TaskDialogResult.Cancel;
                    }
                    if (e.DialogId.Equals("TaskDialog_Really_Print_Or_Export_Temp_View_Modes"))
                    {
                        needToOverrideResult = true;
                        resultToSet = (int)TaskDialogResult.CommandLink2;
                    }
                    if (needToOverrideResult)
                        dialogBoxArgs.OverrideResult(resultToSet);
                }
                else
                {
                    bool needToOverrideResult = false;
                    int resultToSet = 0;

                    if (e.DialogId.Equals("TaskDialog_Update_Resources"))
                    {
                        needToOverrideResult = true;
                        resultToSet = (int)TaskDialogResult.CommandLink1;
                    }
                    if (e.DialogId.Equals("TaskDialog_Unresolved_References"))
                    {
                        needToOverrideResult = true;
                        resultToSet = (int)TaskDialogResult.CommandLink2;
                    }
                    if (e.DialogId.Equals("TaskDialog_Missing_Third_Party_Updaters"))
                    {
                        needToOverrideResult = true;
                        resultToSet = (int)TaskDialogResult.CommandLink2;
                    }
                    if (e.DialogId.Equals("TaskDialog_Missing_Third_Party_Updater"))
                    {
                        needToOverrideResult = true;
                        resultToSet = (int)TaskDialogResult.CommandLink2;
                    }
                    if (e.DialogId.Equals("TaskDialog_Local_Changes_Not_Synchronized_With_Central"))
                    {
                        needToOverrideResult = true;
                        resultToSet = (int)TaskDialogResult.CommandLink2;
                    }
                    if (e.DialogId.Equals("TaskDialog_Default_Family_Template_File_Invalid"))
                    {
                        needToOverrideResult = true;
                        resultToSet = (int)TaskDialogResult.Close;
                    }
                    if (e.DialogId.Equals("TaskDialog_Schema_Conflict"))
                    {
                        needToOverrideResult = true;
                        resultToSet = (int)TaskDialogResult.CommandLink1;
                    }
                    if (e.DialogId.Equals("Dialog_Revit_DocWarnDialog"))
                    {
                        needToOverrideResult = true;
                        resultToSet = (int)TaskDialogResult.Cancel;
                    }
                    if (e.DialogId.Equals("TaskDialog_Really_Print_Or_Export_Temp_View_Modes"))
                    {
                        needToOverrideResult = true;
                        resultToSet = (int)TaskDialogResult.CommandLink2;
                    }
                    if (needToOverrideResult)
                        e.OverrideResult(resultToSet);
                }
            }
            catch (Exception ex)
            {
                // Exceptions here are only logged. Unlike the failure handler, this handler never
                // ends the process.
                AddLogMessage(WARNING_TASKDIALOGBOX_ERROR);
                AddLogMessage(ex.Message.ToString());
            }
        }

        /// <summary>
        /// Runs only when the family has a host, meaning HOST_ID_PARAM exists and has a non-empty
        /// value. Among the elements visible in the given 3D view, it considers those that are
        /// valid, can be hidden, are not types, are view-independent, and are HostObject or
        /// GenericForm. It temporarily hides the one with the lowest id in that view and no other.
        /// </summary>
        public void HideHostElements(Document inRevitFamily, View3D inView)
        {
            Parameter hostParametricIdParameter = inRevitFamily.OwnerFamily.get_Parameter(BuiltInParameter.HOST_ID_PARAM);
            // if host is not set or empty, then there is nothing to do
            if (hostParametricIdParameter == null || String.IsNullOrEmpty(hostParametricIdParameter.AsValueString()))
            {
                return;
            }
            IList<ElementFilter> filterList = new List<ElementFilter>()
            {
                new ElementClassFilter(typeof(HostObject)),
                new ElementClassFilter(typeof(GenericForm))
            };

            FilteredElementCollector filteredElementCollector = new FilteredElementCollector(inRevitFamily, inView.Id);
            // Throws when the view-scoped collector is invalid, which aborts the calling export.
            if (!filteredElementCollector.IsValidObject)
                throw new Exception("Not valid Object");
            List<ElementId> hostObjectIds = filteredElementCollector.WhereElementIsNotElementType()
                .WhereElementIsViewIndependent()
                .WherePasses(new LogicalOrFilter(filterList))
                .ToElements()
                .Where(delegate (Element element) { return element.IsValidObject && element.CanBeHidden(inView); })
                .Select(delegate (Element element) { return element.Id; })
                .ToList();

            // Ordering by IntegerValue picks the lowest id; for example, ids 412, 305 and 390 give
            // 305. With no candidates, nothing is hidden.
            ElementId firstHostToHide = hostObjectIds.Count == 0 ? null : hostObjectIds.OrderBy(x => x.IntegerValue).ToList()[0];
            if (firstHostToHide != null)
                inView.HideElementTemporary(firstHostToHide);
        }
    }
}
