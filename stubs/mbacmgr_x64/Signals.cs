// Stand-in for the native catalogue engine (mbacmgr_x64.dll): the signal objects the engine hands
// to its host, one per request; the engine takes its next step once the host calls Done.
using System.Collections.Generic;
using System.Threading;

namespace BACManaged
{
    /// <summary>
    /// What every signal shares: the host's answer. It has no public members, so each signal keeps
    /// exactly one public method per name (GenericSignal's Done takes no argument).
    /// </summary>
    public abstract class EngineSignal
    {
        private readonly ManualResetEvent mDone = new ManualResetEvent(false);

        internal string Error { get; private set; }

        internal void Finish(string inErrorString)
        {
            Error = inErrorString ?? "";
            mDone.Set();
        }

        internal bool WaitDone(int inMilliseconds)
        {
            return mDone.WaitOne(inMilliseconds);
        }
    }

    public class EngineIsReadySignal : EngineSignal
    {
        private readonly IBACMgr mMgr;
        internal EngineIsReadySignal(IBACMgr inMgr) { mMgr = inMgr; }
        public bool IsCommandEnabled(string inCommandName) { return mMgr.IsCommandEnabled(inCommandName); }
        public void Done(string inErrorString) { Finish(inErrorString); }
    }

    public class EngineRequestQuitSignal : EngineSignal
    {
        public void Done(string inErrorString) { Finish(inErrorString); }
    }

    public class EngineSignalCommandFinishedSignal : EngineSignal
    {
        public void Done(string inErrorString) { Finish(inErrorString); }
    }

    public class ObjectUpdateAvailablesSignal : EngineSignal
    {
        public void Done(string inErrorString) { Finish(inErrorString); }
    }

    public class GetDocumentObjectsSignal : EngineSignal
    {
        private readonly BACDocument mDocument;
        internal GetDocumentObjectsSignal(BACDocument inDocument) { mDocument = inDocument; }
        public BACDocument GetDocument() { return mDocument; }
        public void Done(string inErrorString) { Finish(inErrorString); }
    }

    public class GetObjectPropertiesAndVariantsSignal : EngineSignal
    {
        private readonly List<BACObjectInfo> mObjects;
        private readonly bool mNeedRequestAllTypes;
        internal GetObjectPropertiesAndVariantsSignal(List<BACObjectInfo> inObjects, bool inNeedRequestAllTypes)
        {
            mObjects = inObjects;
            mNeedRequestAllTypes = inNeedRequestAllTypes;
        }
        public uint GetNbObjects() { return (uint)mObjects.Count; }
        public BACObjectInfo GetObjectInfo(uint inIndex) { return mObjects[(int)inIndex]; }
        public bool NeedRequestAllTypes() { return mNeedRequestAllTypes; }
        public void Done(string inErrorString) { Finish(inErrorString); }
    }

    public class GetObjectModelSignal : EngineSignal
    {
        private readonly List<BACObjectInfo> mObjects;
        private readonly List<BACObjectCreation> mCreations;
        private readonly string mOutputFolderPath;
        internal GetObjectModelSignal(List<BACObjectInfo> inObjects, List<BACObjectCreation> inCreations, string inOutputFolderPath)
        {
            mObjects = inObjects;
            mCreations = inCreations;
            mOutputFolderPath = inOutputFolderPath;
        }
        public uint GetNbObjects() { return (uint)mObjects.Count; }
        public BACObjectInfo GetObjectInfo(uint inIndex) { return mObjects[(int)inIndex]; }
        /// <summary>Null where the object has no catalogue data yet (a first upload).</summary>
        public BACObjectCreation GetObjectCreation(uint inIndex)
        {
            return mCreations != null && inIndex < mCreations.Count ? mCreations[(int)inIndex] : null;
        }
        public string GetOutputFolderPath() { return mOutputFolderPath; }
        public void Done(string inErrorString) { Finish(inErrorString); }
    }

    /// <summary>
    /// Also what DeveloperTools.ReadBundleCAO returns, read at once and never raised.
    /// </summary>
    public class DownloadIsReadySignal : EngineSignal
    {
        private readonly List<BACObjectCreation> mCreations;
        private readonly int mDownloadType;
        internal DownloadIsReadySignal(List<BACObjectCreation> inCreations, int inDownloadType)
        {
            mCreations = inCreations;
            mDownloadType = inDownloadType;
        }
        internal List<BACObjectCreation> Creations => mCreations;
        public uint GetNbObjects() { return (uint)mCreations.Count; }
        public BACObjectCreation GetObjectCreation(uint inIndex) { return mCreations[(int)inIndex]; }
        public int GetDownloadType() { return mDownloadType; }
        public void Done(string inErrorString) { Finish(inErrorString); }
    }

    public class GetModelInfoSignal : EngineSignal
    {
        private readonly List<BACObjectInfo> mObjects;
        internal GetModelInfoSignal(List<BACObjectInfo> inObjects) { mObjects = inObjects; }
        public uint GetNbObjects() { return (uint)mObjects.Count; }
        public BACObjectInfo GetObjectInfo(uint inIndex) { return mObjects[(int)inIndex]; }
        public void Done(string inErrorString) { Finish(inErrorString); }
    }

    /// <summary>
    /// Model files whose previews the host renders; the host answers one preview path per file.
    /// </summary>
    public class GetModelPreviewSignal : EngineSignal
    {
        private readonly List<string> mPaths;
        internal GetModelPreviewSignal(List<string> inPaths)
        {
            mPaths = inPaths;
            Previews = new string[inPaths.Count];
        }
        internal string[] Previews { get; }
        public uint GetObjectsNbr() { return (uint)mPaths.Count; }
        public string GetPath(uint inIndex) { return mPaths[(int)inIndex]; }
        public void SetModelPreview(uint inIndex, string inPreviewPath) { Previews[inIndex] = inPreviewPath; }
        public void Done(string inErrorString) { Finish(inErrorString); }
    }

    /// <summary>
    /// Model files the engine offers for synchronisation; the host marks the ones to synchronise.
    /// </summary>
    public class GetModelToSynchronisedSignal : EngineSignal
    {
        private readonly List<string> mPaths;
        internal GetModelToSynchronisedSignal(List<string> inPaths)
        {
            mPaths = inPaths;
            ToSynchronise = new string[inPaths.Count];
        }
        internal string[] ToSynchronise { get; }
        internal bool RestartRequested { get; private set; }
        public uint GetObjectsNbr() { return (uint)mPaths.Count; }
        public string GetPath(uint inIndex) { return mPaths[(int)inIndex]; }
        public void SetObjectToSynchro(uint inIndex, string inPath) { ToSynchronise[inIndex] = inPath; }
        public void RestartCAO() { RestartRequested = true; }
        public void Done(string inErrorString) { Finish(inErrorString); }
    }

    public class GenericSignal : EngineSignal
    {
        private readonly string mName;
        private readonly List<string> mParameters;
        internal GenericSignal(string inName, List<string> inParameters)
        {
            mName = inName;
            mParameters = inParameters;
        }
        public uint GetParametersNbr() { return (uint)mParameters.Count; }
        public string GetParameter(uint inIndex) { return mParameters[(int)inIndex]; }
        public string GetSignalName() { return mName; }
        public void Done() { Finish(""); }
    }

    public class SelectObjectInstancesSignal : EngineSignal
    {
        private readonly List<string> mObjectIds;
        private readonly BACDocument mDocument;
        internal SelectObjectInstancesSignal(BACDocument inDocument, List<string> inObjectIds)
        {
            mDocument = inDocument;
            mObjectIds = inObjectIds;
        }
        public uint GetObjectsNbr() { return (uint)mObjectIds.Count; }
        public string GetObjectId(uint inIndex) { return mObjectIds[(int)inIndex]; }
        public BACDocument GetDocument() { return mDocument; }
        public void Done(string inErrorString) { Finish(inErrorString); }
    }
}
