/*
 * Connects the BAC engine's signals to the AutoCAD plug-in. The constructor subscribes one handler
 * to each engine event. The handlers for the ready and command-finished signals act at once: they
 * set the ready flag and call Done on the signal. The other handlers wrap their signal in a task
 * and queue it on the shared TaskProcessor. That work then runs only when Process is called, and
 * the task marks the signal done at that point.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;

using VelbeRex;
using static VelbeRex.BACCallback;

using System.Collections.Generic;

namespace AutoCAD
{
    public class BACEngineCallback : BACCallback
    {
        /// <summary>
        /// Only written true by the ready and command-finished handlers; only SetBacEngineReady can
        /// set it back to false.
        /// </summary>
        public bool mBacEngineIsReady;

        public void SetBacEngineReady(bool ready)
        {
            mBacEngineIsReady = ready;
        }

        public bool IsBacEngineReady()
        {
            return mBacEngineIsReady;
        }

        public BACEngineCallback()
        {
            // Subscribing in the constructor means the handlers are attached as soon as the object
            // exists.
            BacEngineSignalCommandFinished += BACEngineCallback_SignalCommandFinished;
            BacEngineIsReady += BACEngineCallback_BrowserIsReady;
            GenericSignal += BACEngineCallBack_GenericSignal;
            GetDocumentObjects += BACEngineCallBack_GetDocumentObjects;
            GetObjectModel += BACEngineCallBack_GetObjectModel;
            GetObjectPropertiesAndVariants += BACEngineCallBack_GetObjectPropertiesAndVariant;
            DownloadIsReady += BACEngineCallBack_DownloadIsReady;
        }

        private void BACEngineCallback_SignalCommandFinished(BACEngineCommandFinishedSignal inSignal)
        {
            mBacEngineIsReady = true;
            inSignal.Done();
        }

        private void BACEngineCallback_BrowserIsReady(BACEngineIsReadySignal inSignal)
        {      
            mBacEngineIsReady = true;

            List<string> commandList = new List<string>
            {
                AutoCAD.PLUGIN_VERSION
            };

            // Tells the engine which plug-in version is running; the version is the only argument,
            // with an empty second parameter.
            AutoCAD.Instance.mBACEngine.mMgr.SendCommand("sendversionnumber", "", commandList.ToArray());

            // Button states are set up only when the ribbon's XML tools already exist; otherwise
            // this step is skipped.
            if (AutoCAD.Instance.mVelberexRibbonBuilder.mXMLTools != null)
                AutoCAD.Instance.mVelberexRibbonBuilder.mXMLTools.InitializeButtonStates();

            inSignal.Done();
        }

        public void BACEngineCallBack_GetDocumentObjects(BACGetDocumentObjectsSignal inSignal)
        {
            // With no active drawing no task is queued, and this signal is marked done at once.
            if (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument != null)
            {
                var task = new GetDocumentObjectsTask(inSignal);
                AutoCAD.Instance.TaskProcessor.AddTask(task);
            }
            else
            {
                inSignal.Done();
            }
        }

        private void BACEngineCallBack_GetObjectModel(BACGetModelSignal inSignal)
        {
            // Unlike the document-objects handler, this one makes no active-document check and
            // always queues the task.
            GetObjectsModelTask task = new GetObjectsModelTask(inSignal);
            AutoCAD.Instance.TaskProcessor.AddTask(task);
        }
        
        private void BACEngineCallBack_GetObjectPropertiesAndVariant(BACGetPropertiesAndVariantSignal inSignal)
        {
            GetObjectPropertiesandVariantsTask task = new GetObjectPropertiesandVariantsTask(inSignal);
            AutoCAD.Instance.TaskProcessor.AddTask(task);
        }

        public void BACEngineCallBack_DownloadIsReady(BACDownloadIsReadySignal inSignal)
        {
            InsertFileTask task = new InsertFileTask(inSignal);
            AutoCAD.Instance.TaskProcessor.AddTask(task);
        }
                
        
        private void BACEngineCallBack_GenericSignal(BACGenericSignal inSignal)
        {       
            // The queued task does nothing but call Done, so the engine gets its answer only after
            // the processor's next Process call reaches it.
            GenericSignalTask task = new GenericSignalTask(inSignal);
            AutoCAD.Instance.TaskProcessor.AddTask(task);
        }
    }
}
