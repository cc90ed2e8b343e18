/*
 * Handles a ready download. For each object in the signal, it builds a Revit object in the active
 * UI document and then either runs an export step or applies the download through SmartDownload.
 * Export downloads (kGenerateExport) share one GenerateExportTools, whose failure and dialog
 * handlers are hooked onto the application for the run and removed in the outer finally. Each
 * exported object then sends requestexportfinished to the engine, and exceptions are rethrown
 * instead of shown. Other download types show message boxes on errors and balloons on success, and
 * the global command is stopped in every case.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Collections.Generic;


using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using Autodesk.Internal.InfoCenter;
using Autodesk.Revit.DB;
using Autodesk.Windows;
using VelbeRex.Revit.Addin.Tools.Auxiliary;

namespace VelbeRex.Revit.Addin
{
    public class InsertFileTask : Task
    {
        private BACCallback.BACDownloadIsReadySignal mSignal = null;
        private string mId;

        // returns the string that identifies this task
        public override string Id() { return mId; }

        public InsertFileTask(BACCallback.BACDownloadIsReadySignal inSignal)
        {
            mSignal = inSignal;
            mId = "InsertFileTask-" + mSignal.GetHashCode().ToString();
        }

        public override string Name() { return RennoTor.Resources.TaskGetInsertFileName; }

        public override void OnFailure(string msg)
        {
            if (mSignal != null)
                mSignal.Done(msg);
            mSignal = null;
        }

        /// <summary>
        /// Shows msg as a new, favorite InfoCenter balloon under the category named by the
        /// VelbeRexName resource.
        /// </summary>
        private void DisplayUserBaloonMsg(string msg)
        {
            ResultItem item = new ResultItem();
            item.Category = RennoTor.Resources.VelbeRexName;
            item.Title = msg;
            item.IsFavorite = true;
            item.IsNew = true;
            ComponentManager.InfoCenterPaletteManager.ShowBalloon(item);
        }

        public override void Execute(UIApplication uiApp)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();

            // Starting values for requestexportfinished. The document id is always sent, while the
            // other three are sent only after a param export. The object id, document id and file
            // path change only when GenerateParam.Run writes them through its ref arguments, and
            // they are not reset per object, so a later object reuses what an earlier one wrote.
            string r_exportObjectCaoId = "fakeObjectId";
            string r_exportDocumentId = "fakeDocumentId";
            string r_exportFormatParam = "fakeExportFormat";
            string r_exportFilePathParam = "fakeExportFilePath";

            //Store the user filtering values: when exporting with the TransactionManager we need to handle modal windows that make crash revit. This is to handle it.
            GenerateExportTools generateExportTools = null;
            // Created only for export downloads; other download types pass null to
            // SmartDownload.Apply.
            if (mSignal.Type == BACCallback.DownloadType.kGenerateExport)
                generateExportTools = new GenerateExportTools();

            // Workaround to fix the shared parameters lookup issue.
            // At first download, create the shared param file.
            string sharedParamFilePath = "";
            // The temporary file path returned here and the empty sharedParamFilePath are passed
            // to every export step and SmartDownload call.
            string sharedParamFileTempPath = SharedParameterMgr.CreateNewDefaultSharedParameterFile("");

            // Step 1: Loop throw the objects to download and create the selected objects
            try
            {
                foreach (BACObjectCreation objCreation in mSignal.Objects)
                {
                    try
                    {
                        // Objects are created with the ghost flag, except in export downloads.
                        bool ghostFlag = true;
                        if (mSignal.Type == BACCallback.DownloadType.kGenerateExport)
                            ghostFlag = false;
                        if (mSignal.Type == BACCallback.DownloadType.kGenerateExport)
                        {
                            // Reset for each object because the tools instance is shared; it is
                            // set only when the DontAllowQuit custom data reads true in any letter
                            // case.
                            generateExportTools.mDontAllowQuit = false;
                            if (objCreation.CustomData.FindCustomData("DontAllowQuit") != null &&
                                objCreation.CustomData.FindCustomData("DontAllowQuit").ToLower() == "true")
                            {
                                generateExportTools.mDontAllowQuit = true;
                            }
                            // Removed before they are added, so the handlers stay subscribed once
                            // however many objects are exported.
                            uiApp.Application.FailuresProcessing -= generateExportTools.TemporaryFailureProcessor;
                            uiApp.DialogBoxShowing -= generateExportTools.TemporaryDialogBoxShowingManager;
                            uiApp.Application.FailuresProcessing += generateExportTools.TemporaryFailureProcessor;
                            uiApp.DialogBoxShowing += generateExportTools.TemporaryDialogBoxShowingManager;
                        }
                        // Built in the active UI document; a null result skips both the export
                        // step and SmartDownload.
                        BaseRevitObject obj = RevitObjectFactory.MakeRevitObject(uiApp.ActiveUIDocument, objCreation, mSignal.Type, ghostFlag);
                        if (obj != null)
                        {
                            obj.VelbeRexId = objCreation.BACId;
                            obj.VelbeRexRevision = objCreation.BACRevision;
                            obj.VelbeRexModelId = objCreation.BACModelId;

                            if (mSignal.Type == BACCallback.DownloadType.kGenerateExport)
                            {
                                try
                                {
                                    // ExportFormat picks the step: sync runs SynchronizeFile,
                                    // param runs GenerateParam, and any other value runs
                                    // GenerateExport.
                                    r_exportFormatParam = objCreation.CustomData.FindCustomData("ExportFormat");
                                    if (r_exportFormatParam == "sync")
                                    {
                                        SynchronizeFile sync = new SynchronizeFile();
                                        sync.Run(uiApp, obj, objCreation, mSignal.Type, sharedParamFilePath, sharedParamFileTempPath, generateExportTools);
                                    }
                                    else if (r_exportFormatParam == "param")
                                    {
                                        GenerateParam param = new GenerateParam();
                                        param.Run(uiApp, obj, objCreation, mSignal.Type, sharedParamFilePath, sharedParamFileTempPath, generateExportTools, ref r_exportFilePathParam, ref r_exportDocumentId, ref r_exportObjectCaoId);
                                    }
                                    else
                                    {
                                        GenerateExport exportObj = new GenerateExport();
                                        exportObj.RunExport(uiApp, obj, objCreation, mSignal.Type, sharedParamFilePath, sharedParamFileTempPath, generateExportTools);
                                    }
                                }
                                catch (Exception e)
                                {
                                    // An exception from the export step is swallowed here, so the
                                    // loop goes on and the per-object finally still reports the
                                    // export.
                                    e.Message.ToString();
                                }
                                // Export objects skip SmartDownload and the balloons.
                                continue;
                            }

                            // Balloons only follow a successful apply. Data downloads always get
                            // one, and other types get one only when the object carries a
                            // non-blank CAO id and is not an update.
                            if (SmartDownload.Apply(uiApp.Application, obj, objCreation, mSignal.Type, generateExportTools, sharedParamFilePath, sharedParamFileTempPath, true, false))
                            {
                                if (mSignal.Type == BACCallback.DownloadType.kDataDownload)
                                    DisplayUserBaloonMsg(String.Format(RennoTor.Resources.UserMsgBACTransfertDone, RennoTor.Resources.DownloadDataCommandName));
                                else if (!String.IsNullOrWhiteSpace(objCreation.CaoID) && mSignal.Type != BACCallback.DownloadType.kObjectUpdate)//An executing command of update, never return any cao id to apply on the family, and should not display any message
                                    DisplayUserBaloonMsg(String.Format(RennoTor.Resources.UserMsgBACTransfertDone, RennoTor.Resources.UpdateObjectCommandName));
                            }
                        }
                    }
                    catch (BACFileToRecentException ex)
                    {
                        // In export mode the exception leaves the loop, so later objects are not
                        // processed and Done("") below is not reached.
                        if (mSignal.Type == BACCallback.DownloadType.kGenerateExport)//We do not show the OK MessageBox with the transaction manager since revit crashes because of the executing thread waiting.
                            throw;
                        // Other download types report the error to the user and move on to the
                        // next object.
                        MessageBox.Show(ex.Message, RennoTor.Resources.VelbeRexName);
                    }

                    catch (Exception e)
                    {
                        if (mSignal.Type == BACCallback.DownloadType.kGenerateExport)//We do not show the OK MessageBox with the transaction manager since revit crashes because of the executing thread waiting.
                            throw;
                        MessageBox.Show(e.Message, RennoTor.Resources.VelbeRexName);
                    }
                    finally
                    {
                        // Runs for every object in export mode, whether it succeeded or not, so
                        // the engine gets one requestexportfinished per object; arguments are only
                        // added after a param export.
                        if (mSignal.Type == BACCallback.DownloadType.kGenerateExport)
                        {
                            List<string> arguments = new List<string>();
                            if (r_exportFormatParam == "param")
                            {
                                arguments.Add(r_exportObjectCaoId);
                                arguments.Add(r_exportFormatParam);
                                arguments.Add(r_exportFilePathParam);
                            }

                            GlobalApplication.sBacEngineMgr.SendCommand("requestexportfinished", r_exportDocumentId, arguments.ToArray(), false);
                        }
                    }
                }
            }
            finally
            {
                // Removes the handlers added in the loop, also when an exception escapes it.
                if (mSignal.Type == BACCallback.DownloadType.kGenerateExport && generateExportTools != null)
                {
                    uiApp.Application.FailuresProcessing -= generateExportTools.TemporaryFailureProcessor;
                    uiApp.DialogBoxShowing -= generateExportTools.TemporaryDialogBoxShowingManager;
                }
                // Also when an export exception is rethrown above; the task processor then answers
                // the signal with the error through OnFailure.
                GlobalApplication.sBacEngineMgr.DeveloperTools.StopGlobalCommand();
            }
            // Only reached when no exception has left the loop.
            mSignal.Done("");
            stopWatch.Stop();
        }

        /// <summary>
        /// Lets the user pick one element in the UI document. In a family document the object is
        /// made from the whole document rather than from the element, and null is returned when the
        /// element cannot be found.
        /// </summary>
        private BaseRevitObject PickElement(UIDocument inDocument)
        {
            Reference pickedElement = null;
            pickedElement = inDocument.Selection.PickObject(ObjectType.Element, RennoTor.Resources.PickingSelectAnyObject);

            if (pickedElement != null)
            {
                Element element = inDocument.Document.GetElement(pickedElement.ElementId);
                if (element != null && element.Document.IsFamilyDocument)
                {
                    return RevitObjectFactory.MakeRevitObject(inDocument.Document);
                }
                else if (element != null)
                {
                    return RevitObjectFactory.MakeRevitObject(element);
                }
            }
            return null;
        }
    }
}
