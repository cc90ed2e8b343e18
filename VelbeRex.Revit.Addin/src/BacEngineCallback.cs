/*
 * Receives the engine's signals in Revit and turns most of them into tasks on
 * ExternalApplication.TaskProcessor, so the Revit work runs later, when the processor executes
 * each task with a UIApplication. A few handlers act on the spot: the quit request answers its
 * signal and kills the process, and the command-finished handler resets global flags and clears
 * overloaded definition ids before queuing a UI update. GenericSignalTask chooses its action by
 * signal name and calls Done on its signal whether the action succeeds, throws or the task fails.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;

using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using System.Windows.Media;
using System.Threading.Tasks;
using System.Media;
using Autodesk.Revit.DB.Events;
using System.Diagnostics;
using VelbeRex.Revit.Addin;
using RennoTor;
using System.Runtime;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Net.WebSockets;
using Application = Autodesk.Revit.ApplicationServices.Application;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Mechanical;
using Color = System.Drawing.Color;
using SharedTorveLor;
using System.Windows.Interop;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Media.Animation;
using Autodesk.Windows;

namespace VelbeRex.Revit.Addin
{
    internal class BacEngineCallback : BACCallback
    {
        /// <summary>
        /// The constructor subscribes one handler to each signal event.
        /// </summary>
        public BacEngineCallback() : base()
        {
            BacEngineIsReady += BacEngineCallback_BacEngineIsReady;
            GetDocumentObjects += BacEngineCallback_GetDocumentObjects;
            GetObjectPropertiesAndVariants += BacEngineCallback_GetObjectPropertiesAndVariants;
            GetObjectModel += BacEngineCallback_GetObjectModel;

            DownloadIsReady += BacEngineCallback_DownloadIsReady;
            GetModelInfo += BacEngineCallback_GetModelInfo;
            ObjectUpdateAvailables += BacEngineCallback_ObjectUpdateAvailables;

            BacEngineRequestQuit += BacEngineCallback_BacEngineRequestQuit;
            BacEngineSignalCommandFinished += BacEngineCallback_BacEngineSignalCommandFinished;
            GetModelPreview += BacEngineCallback_GetModelPreview;
            GenericSignal += BacEngineCallback_GenericSignal;
            SelectObjectInstances += BacEngineCallback_SelectObjectInstancesSignal; ;
        }

        private void BacEngineCallback_SelectObjectInstancesSignal(BACSelectObjectInstancesSignal inSignal)
        {
            // The signal travels inside the task, and the task answers it when it runs.
            SelectObjectInstancesTask newTask = new SelectObjectInstancesTask(inSignal);
            ExternalApplication.TaskProcessor.AddTask(newTask);
        }

        private void BacEngineCallback_GenericSignal(BACGenericSignal inSignal)
        {
            GenericSignalTask newTask = new GenericSignalTask(inSignal);
            ExternalApplication.TaskProcessor.AddTask(newTask);
        }

        private void BacEngineCallback_GetModelPreview(BACGetModelPreviewSignal inSignal)
        {
        }

        private void BacEngineCallback_BacEngineSignalCommandFinished(BACEngineCommandFinishedSignal inSignal)
        {
            // The flags are reset before any queued work runs, so the plug-in counts as available
            // and no settings dialog as open.
            GlobalApplication.sApplicationAvailable = true;
            GlobalApplication.sSettingsDialogDisplayed = false;
            if (GlobalApplication.sCurrentDoc != null)
            {
                // Overloaded definition ids are cleared only for the current document, and only
                // when there is one.
                GetDocumentObjectsTask.ClearOverloadedDefinitionIds(RevitDocumentManager.GetDocumentId(GlobalApplication.sCurrentDoc));
            }
            ExternalApplication.TaskProcessor.AddTask(new GlobalApplication.UpdateUITaskWorkarround(inSignal, false));
        }

        private void BacEngineCallback_BacEngineRequestQuit(BACEngineRequestQuitSignal inSignal)
        {
            // The signal is answered before Kill, since nothing after Kill runs; Kill ends Revit
            // at once, without closing documents.
            inSignal.Done("");

            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }

        private void BacEngineCallback_ObjectUpdateAvailables(BACObjectUpdateAvailablesSignal inSignal)
        {
            ObjectUpdatesAvailableTask newTask = new ObjectUpdatesAvailableTask(inSignal);
            ExternalApplication.TaskProcessor.AddTask(newTask);
        }

        private void BacEngineCallback_GetModelInfo(BACGetModelInfoSignal inSignal)
        {
            GetModelInfoTask newTask = new GetModelInfoTask(inSignal);
            ExternalApplication.TaskProcessor.AddTask(newTask);
        }

        private void BacEngineCallback_BacEngineIsReady(BACEngineIsReadySignal inSignal)
        {
            // Set before the version is sent and before the UI task is queued.
            GlobalApplication.sThreadWorksFinished = true;

            List<string> versionNumber = new List<string>();
            versionNumber.Add(GlobalApplication.mRevitPluginVersionNumber);

            // The plug-in version goes as the only element of the parameter array.
            GlobalApplication.sBacEngineMgr.SendCommand("sendversionnumber", "", versionNumber.ToArray(), false);

            ExternalApplication.TaskProcessor.AddTask(new ExternalApplication.InitUITask(inSignal));
        }


        private void BacEngineCallback_DownloadIsReady(BACDownloadIsReadySignal inSignal)
        {
            InsertFileTask newTask = new InsertFileTask(inSignal);
            ExternalApplication.TaskProcessor.AddTask(newTask);
        }

        private void BacEngineCallback_GetObjectModel(BACGetModelSignal inSignal)
        {
            GetObjectModelTask newTask = new GetObjectModelTask(inSignal);
            ExternalApplication.TaskProcessor.AddTask(newTask);
        }

        private void BacEngineCallback_GetObjectPropertiesAndVariants(BACGetPropertiesAndVariantSignal inSignal)
        {
            GetObjectPropertiesAndVariantsTask newTask = new GetObjectPropertiesAndVariantsTask(inSignal);
            ExternalApplication.TaskProcessor.AddTask(newTask);
        }

        private void BacEngineCallback_GetDocumentObjects(BACGetDocumentObjectsSignal inSignal)
        {
            GetDocumentObjectsTask newTask = new GetDocumentObjectsTask(inSignal);
            ExternalApplication.TaskProcessor.AddTask(newTask);
        }

        private void BrowserCallback_GetModelToSynchronised(BACGetModelToSynchronisedSignal inSignal)
        {
        }

    }

    /// <summary>
    /// Runs one generic engine signal, chosen by its name, in Revit's context.
    /// </summary>
    internal class GenericSignalTask : Task
    {
        private BACCallback.BACGenericSignal mSignal;
        /// <summary>
        /// Every instance returns the same Id.
        /// </summary>
        private string mId;

        public GenericSignalTask(BACCallback.BACGenericSignal inSignal)
        {
            mSignal = inSignal;
            mId = "GenericSignalTask";
        }

        public override void Execute(Autodesk.Revit.UI.UIApplication uiApp)
        {
            try
            {
                // The parameters are copied into a list so each case can check the count and index
                // them.
                List<string> paramsList = new List<string>();
                foreach (string param in mSignal.Parameters)
                {
                    paramsList.Add(param);
                }
                // A name not listed here does nothing, but the signal is still answered below.
                switch (mSignal.SignalName)
                {
                    case "setsharedparametersfile":
                        // Cases that read parameters ignore a signal without any.
                        if (paramsList.Count > 0)
                        {
                            uiApp.Application.SharedParametersFilename = paramsList[0];
                        }
                        break;
                    case "createsharedparametersproject":
                        if (paramsList.Count > 0)
                        {
                            SharedParameterProjectTools.CreateSharedParametersProject(uiApp, paramsList);
                        }
                        break;
                    case "updatesharedparametersproject":
                        if (paramsList.Count > 0)
                        {
                            SharedParameterProjectTools.UpdateSharedParametersProject(uiApp, paramsList);
                        }
                        break;
                    case "showcadlog":
                        // ShowDialog is modal, so this task doesn't finish until the log window
                        // closes.
                        Form f = new LogWindow(GlobalApplication.sBacEngineMgr);
                        f.Owner = null;
                        f.ShowDialog();
                        break;
                    case "reloaddrafterdata":
                        if (ExternalApplication.mDockablePanelDrafter != null)
                        {
                            ExternalApplication.mDockablePanelDrafter.UpdateFinished(true);
                        }
                        break;
                    case "closedocument":
                        if (paramsList.Count > 0)
                        {
                            GlobalApplication.sDocManager.CloseDocument(paramsList[0]);
                        }

                        break;
                }

            }
            catch (Exception ex)
            {
                // The error is shown and not rethrown, so Done below still answers the signal.
                System.Windows.MessageBox.Show(ex.Message, RennoTor.Resources.VelbeRexName);
            }
            mSignal.Done();
        }
        public override string Id()
        {
            return mId;
        }
        public override string Name()
        {
            return "GenericSignal";
        }
        /// <summary>
        /// Answers the signal and drops it; once mSignal is null, a further call does nothing.
        /// </summary>
        public override void OnFailure(string msg)
        {
            if (mSignal != null)
            {
                mSignal.Done();
            }
            mSignal = null;
        }
    }

}
