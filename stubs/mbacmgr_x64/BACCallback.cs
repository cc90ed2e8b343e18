// Stand-in for the native catalogue engine (mbacmgr_x64.dll): the callback object whose 13 events
// TortaVan binds before IBACMgr.Create. The engine raises them on its own thread.
using System;

namespace BACManaged
{
    public class BACCallback
    {
        public event Action<EngineIsReadySignal> EngineIsReady;
        public event Action<EngineRequestQuitSignal> EngineRequestQuit;
        public event Action<EngineSignalCommandFinishedSignal> EngineSignalCommandFinished;
        public event Action<GetDocumentObjectsSignal> GetDocumentObjects;
        public event Action<GetObjectPropertiesAndVariantsSignal> GetObjectPropertiesAndVariants;
        public event Action<GetObjectModelSignal> GetObjectModel;
        public event Action<DownloadIsReadySignal> DownloadIsReady;
        public event Action<ObjectUpdateAvailablesSignal> ObjectUpdateAvailables;
        public event Action<GetModelInfoSignal> GetModelInfo;
        public event Action<GetModelPreviewSignal> GetModelPreview;
        public event Action<GenericSignal> GenericSignal;
        public event Action<GetModelToSynchronisedSignal> GetModelToSynchronised;
        public event Action<SelectObjectInstancesSignal> SelectObjectInstances;

        /// <summary>
        /// Hands the signal to the event's subscribers and tells whether anyone received it; with
        /// none the engine takes the signal as done at once.
        /// </summary>
        internal bool Raise(EngineSignal inSignal)
        {
            Delegate handler = null;
            switch (inSignal)
            {
                case EngineIsReadySignal s: handler = EngineIsReady; break;
                case EngineRequestQuitSignal s: handler = EngineRequestQuit; break;
                case EngineSignalCommandFinishedSignal s: handler = EngineSignalCommandFinished; break;
                case GetDocumentObjectsSignal s: handler = GetDocumentObjects; break;
                case GetObjectPropertiesAndVariantsSignal s: handler = GetObjectPropertiesAndVariants; break;
                case GetObjectModelSignal s: handler = GetObjectModel; break;
                case DownloadIsReadySignal s: handler = DownloadIsReady; break;
                case ObjectUpdateAvailablesSignal s: handler = ObjectUpdateAvailables; break;
                case GetModelInfoSignal s: handler = GetModelInfo; break;
                case GetModelPreviewSignal s: handler = GetModelPreview; break;
                case GenericSignal s: handler = GenericSignal; break;
                case GetModelToSynchronisedSignal s: handler = GetModelToSynchronised; break;
                case SelectObjectInstancesSignal s: handler = SelectObjectInstances; break;
            }
            if (handler == null)
                return false;
            handler.DynamicInvoke(inSignal);
            return true;
        }
    }
}
