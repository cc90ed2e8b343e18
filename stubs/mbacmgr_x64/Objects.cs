// Stand-in for the native catalogue engine (mbacmgr_x64.dll): the document model the engine and its
// host fill together (document tree, object infos, variants, properties, custom data, images).
using System;
using System.Collections.Generic;
using System.IO;

namespace BACManaged
{
    public class BACCustomData
    {
        internal readonly List<KeyValuePair<string, string>> Entries = new List<KeyValuePair<string, string>>();

        public void AddCustomData(string inName, string inValue) { Entries.Add(new KeyValuePair<string, string>(inName, inValue)); }
        /// <summary>Null when the name is not there.</summary>
        public string FindCustomData(string inName)
        {
            foreach (var entry in Entries)
                if (entry.Key == inName)
                    return entry.Value;
            return null;
        }
        public void ReplaceCustomData(string inName, string inValue)
        {
            int index = Entries.FindIndex(e => e.Key == inName);
            if (index < 0)
                AddCustomData(inName, inValue);
            else
                Entries[index] = new KeyValuePair<string, string>(inName, inValue);
        }
    }

    public class BACUboDefinition
    {
        private string mXml;
        public string GetXmlString() { return mXml; }
        public void SetXmlString(string inXml) { mXml = inXml; }
    }

    public class BACImg
    {
        private string mPath;
        private string mData;
        public void SetImagePath(string inPath) { mPath = inPath; }
        public string GetImagePath() { return mPath; }
        /// <summary>The data set, else the file at the path encoded, else null.</summary>
        public string GetImageBase64Data()
        {
            if (mData != null)
                return mData;
            if (!String.IsNullOrEmpty(mPath) && File.Exists(mPath))
                return Convert.ToBase64String(File.ReadAllBytes(mPath));
            return null;
        }
        public void SetImageBase64Data(string inData) { mData = inData; }
    }

    public class BACDocument
    {
        private string mId, mPath, mName;
        private readonly BACObjectListNode mRootNode = new BACObjectListNode(null);
        internal BACDocument(string inId) { mId = inId; mRootNode.Document = this; }
        public string GetId() { return mId; }
        public void SetId(string inId) { mId = inId; }
        public string GetPath() { return mPath; }
        public void SetPath(string inPath) { mPath = inPath; }
        public string GetName() { return mName; }
        public void SetName(string inName) { mName = inName; }
        public BACObjectListNode GetRootNode() { return mRootNode; }
    }

    public class BACObjectListNode
    {
        private string mNodeId, mNodeValue;
        private bool mCheckable;
        private readonly List<BACObjectListNode> mChilds = new List<BACObjectListNode>();
        private readonly List<BACObjectInfo> mObjects = new List<BACObjectInfo>();
        internal BACDocument Document;
        internal BACObjectListNode(BACDocument inDocument) { Document = inDocument; }

        public string GetNodeId() { return mNodeId; }
        public void SetNodeId(string inId) { mNodeId = inId; }
        public string GetNodeValue() { return mNodeValue; }
        public void SetNodeValue(string inValue) { mNodeValue = inValue; }
        public bool GetCheckableFlag() { return mCheckable; }
        public void SetCheckableFlag(bool inFlag) { mCheckable = inFlag; }
        public uint GetChildsNbr() { return (uint)mChilds.Count; }
        public BACObjectListNode GetChildPtr(uint inIndex) { return mChilds[(int)inIndex]; }
        public BACObjectListNode CreateChildPtr()
        {
            var child = new BACObjectListNode(Document);
            mChilds.Add(child);
            return child;
        }
        public void ClearChilds() { mChilds.Clear(); }
        public uint GetObjectsNbr() { return (uint)mObjects.Count; }
        public BACObjectInfo GetObjectPtr(uint inIndex) { return mObjects[(int)inIndex]; }
        public BACObjectInfo CreateObjectPtr()
        {
            var info = new BACObjectInfo(Document?.GetId());
            mObjects.Add(info);
            return info;
        }
        public void ClearObjects() { mObjects.Clear(); }

        /// <summary>Every object under this node and its children, depth first.</summary>
        internal IEnumerable<BACObjectInfo> AllObjects()
        {
            foreach (var info in mObjects)
                yield return info;
            foreach (var child in mChilds)
                foreach (var info in child.AllObjects())
                    yield return info;
        }
    }

    public class BACObjectInfo
    {
        private string mUboKind, mName, mDescription, mBACId, mBACRevision, mBACModelId, mCAOCategoryMappingKey,
            mCAOCategoryName, mCAOId, mModelPath, mHost, mUserModelFileName, mCurrentCaoId, m3dPreviewObjPath;
        private bool mUseModelFile, mCheckableFlag, mUploadableFlag = true, mIsConfiguratorObject;
        private readonly string mDocumentId;
        private readonly BACImg mPreview = new BACImg();
        private readonly BACCustomData mCustomData = new BACCustomData();
        private readonly BACUboDefinition mUboDefinition = new BACUboDefinition();
        private readonly List<BACObjectVariant> mVariants = new List<BACObjectVariant>();
        private readonly List<KeyValuePair<string, string>> mInstances = new List<KeyValuePair<string, string>>();

        internal BACObjectInfo(string inDocumentId) { mDocumentId = inDocumentId; }

        public string GetUboKind() { return mUboKind; }
        public void SetUboKind(string inValue) { mUboKind = inValue; }
        public string GetName() { return mName; }
        public void SetName(string inValue) { mName = inValue; }
        public string GetDescription() { return mDescription; }
        public void SetDescription(string inValue) { mDescription = inValue; }
        public string GetBACId() { return mBACId; }
        public void SetBACId(string inValue) { mBACId = inValue; }
        public string GetBACRevision() { return mBACRevision; }
        public void SetBACRevision(string inValue) { mBACRevision = inValue; }
        public string GetBACModelId() { return mBACModelId; }
        public void SetBACModelId(string inValue) { mBACModelId = inValue; }
        public string GetCAOCategoryMappingKey() { return mCAOCategoryMappingKey; }
        public void SetCAOCategoryMappingKey(string inValue) { mCAOCategoryMappingKey = inValue; }
        public string GetCAOCategoryName() { return mCAOCategoryName; }
        public void SetCAOCategoryName(string inValue) { mCAOCategoryName = inValue; }
        public string GetCAOId() { return mCAOId; }
        public void SetCAOId(string inValue) { mCAOId = inValue; }
        public string GetModelPath() { return mModelPath; }
        public void SetModelPath(string inValue) { mModelPath = inValue; }
        public string GetHost() { return mHost; }
        public void SetHost(string inValue) { mHost = inValue; }
        public string GetUserModelFileName() { return mUserModelFileName; }
        public void SetUserModelFileName(string inValue) { mUserModelFileName = inValue; }
        public string GetCurrentCaoId() { return mCurrentCaoId; }
        public void SetCurrentCaoId(string inValue) { mCurrentCaoId = inValue; }
        public string Get3dPreviewObjPath() { return m3dPreviewObjPath; }
        public void Set3dPreviewObjPath(string inValue) { m3dPreviewObjPath = inValue; }
        public bool GetUseModelFile() { return mUseModelFile; }
        public void SetUseModelFile(bool inValue) { mUseModelFile = inValue; }
        public bool GetCheckableFlag() { return mCheckableFlag; }
        public void SetCheckableFlag(bool inValue) { mCheckableFlag = inValue; }
        public bool GetUploadableFlag() { return mUploadableFlag; }
        public void SetUploadableFlag(bool inValue) { mUploadableFlag = inValue; }
        public bool GetIsConfiguratorObject() { return mIsConfiguratorObject; }
        public void SetIsConfiguratorObject(bool inValue) { mIsConfiguratorObject = inValue; }
        public string GetDocumentId() { return mDocumentId; }
        public BACImg GetPreview() { return mPreview; }
        public BACCustomData GetCustomData() { return mCustomData; }
        public BACUboDefinition GetUboDefinition() { return mUboDefinition; }

        public uint GetVariantsNbr() { return (uint)mVariants.Count; }
        public BACObjectVariant GetVariant(uint inIndex) { return mVariants[(int)inIndex]; }
        public BACObjectVariant CreateVariant()
        {
            var variant = new BACObjectVariant();
            mVariants.Add(variant);
            return variant;
        }
        public void ClearVariants() { mVariants.Clear(); }

        public uint GetNbInstances() { return (uint)mInstances.Count; }
        public string GetInstanceId(uint inIndex) { return mInstances[(int)inIndex].Key; }
        public string GetInstanceCurrentType(uint inIndex) { return mInstances[(int)inIndex].Value; }
        public void AddInstance(string inInstanceId, string inInstanceCurrentType)
        {
            mInstances.Add(new KeyValuePair<string, string>(inInstanceId, inInstanceCurrentType));
        }
        public void AddInstances(string[] inInstancesIds, string[] inInstancesCurrentTypes)
        {
            for (int i = 0; i < inInstancesIds.Length; i++)
                AddInstance(inInstancesIds[i], inInstancesCurrentTypes != null && i < inInstancesCurrentTypes.Length ? inInstancesCurrentTypes[i] : null);
        }

        internal List<BACObjectVariant> Variants => mVariants;
    }

    public class BACObjectVariant
    {
        private string mName, mBacId;
        private bool mCurrent;
        private readonly List<BACObjectProperty> mProperties = new List<BACObjectProperty>();
        private readonly List<BACObjectLinkedVariant> mLinkedVariants = new List<BACObjectLinkedVariant>();

        public string GetName() { return mName; }
        public void SetName(string inName) { mName = inName; }
        public bool IsCurrent() { return mCurrent; }
        public void SetCurrent(bool inCurrent) { mCurrent = inCurrent; }
        public string GetBacId() { return mBacId; }
        public void SetBacId(string inId) { mBacId = inId; }

        public uint GetPropertiesNbr() { return (uint)mProperties.Count; }
        public BACObjectProperty GetProperty(uint inIndex) { return mProperties[(int)inIndex]; }
        public BACObjectProperty CreateProperty()
        {
            var property = new BACObjectProperty();
            mProperties.Add(property);
            return property;
        }
        public void ClearProperties() { mProperties.Clear(); }

        public uint GetLinkedVariantsNbr() { return (uint)mLinkedVariants.Count; }
        public BACObjectLinkedVariant GetLinkedVariant(uint inIndex) { return mLinkedVariants[(int)inIndex]; }
        public BACObjectLinkedVariant CreateLinkedVariant()
        {
            var linked = new BACObjectLinkedVariant();
            mLinkedVariants.Add(linked);
            return linked;
        }
        public void ClearLinkedVariants() { mLinkedVariants.Clear(); }

        internal List<BACObjectProperty> Properties => mProperties;
        internal List<BACObjectLinkedVariant> LinkedVariants => mLinkedVariants;
    }

    public class BACObjectLinkedVariant
    {
        private string mId;
        public string GetId() { return mId; }
        public void SetId(string inId) { mId = inId; }
    }

    public class BACObjectProperty
    {
        private string mName, mDisplayValue, mInternalValue, mMappingKey, mBACPropertyId, mCAOParameterGroupName,
            mCAOParameterLocalisedGroupName, mCAOTypeName, mCAODescription;
        private bool mIsReadOnly, mIsDeterminedByFormula;
        private int mDataType, mEditType;
        private BACCustomData mCustomData = new BACCustomData();
        private BACCustomData mPlatformSpecificCAOData = new BACCustomData();

        public void Destroy() { }
        public string GetName() { return mName; }
        public void SetName(string inValue) { mName = inValue; }
        public string GetDisplayValue() { return mDisplayValue; }
        public void SetDisplayValue(string inValue) { mDisplayValue = inValue; }
        public string GetInternalValue() { return mInternalValue; }
        public void SetInternalValue(string inValue) { mInternalValue = inValue; }
        public string GetMappingKey() { return mMappingKey; }
        public void SetMappingKey(string inValue) { mMappingKey = inValue; }
        public string GetBACPropertyId() { return mBACPropertyId; }
        public void SetBACPropertyId(string inValue) { mBACPropertyId = inValue; }
        public string GetCAOParameterGroupName() { return mCAOParameterGroupName; }
        public void SetCAOParameterGroupName(string inValue) { mCAOParameterGroupName = inValue; }
        public string GetCAOParameterLocalisedGroupName() { return mCAOParameterLocalisedGroupName; }
        public void SetCAOParameterLocalisedGroupName(string inValue) { mCAOParameterLocalisedGroupName = inValue; }
        public string GetCAOTypeName() { return mCAOTypeName; }
        public void SetCAOTypeName(string inValue) { mCAOTypeName = inValue; }
        public string GetCAODescription() { return mCAODescription; }
        public void SetCAODescription(string inValue) { mCAODescription = inValue; }
        public bool GetIsReadOnly() { return mIsReadOnly; }
        public void SetIsReadOnly(bool inValue) { mIsReadOnly = inValue; }
        public bool GetIsDeterminedByFormula() { return mIsDeterminedByFormula; }
        public void SetIsDeterminedByFormula(bool inValue) { mIsDeterminedByFormula = inValue; }
        /// <summary>EDataType code: Undefined 0, Numerical 1, Text 2, Boolean 3, DateTime 4, String 5, URL 6, Integer 7.</summary>
        public int GetDataType() { return mDataType; }
        public void SetDataType(int inValue) { mDataType = inValue; }
        /// <summary>EEditType code: Undefined 0, SingleSel 1, MultipleSel 2, InputData 3.</summary>
        public int GetEditType() { return mEditType; }
        public void SetEditType(int inValue) { mEditType = inValue; }
        public BACCustomData GetCustomData() { return mCustomData; }
        public BACCustomData GetPlatformSpecificCAOData() { return mPlatformSpecificCAOData; }

        /// <summary>Copies every field into the destination, custom data included.</summary>
        public void CopyTo(BACObjectProperty inDestination)
        {
            inDestination.mName = mName; inDestination.mDisplayValue = mDisplayValue; inDestination.mInternalValue = mInternalValue;
            inDestination.mMappingKey = mMappingKey; inDestination.mBACPropertyId = mBACPropertyId;
            inDestination.mCAOParameterGroupName = mCAOParameterGroupName;
            inDestination.mCAOParameterLocalisedGroupName = mCAOParameterLocalisedGroupName;
            inDestination.mCAOTypeName = mCAOTypeName; inDestination.mCAODescription = mCAODescription;
            inDestination.mIsReadOnly = mIsReadOnly; inDestination.mIsDeterminedByFormula = mIsDeterminedByFormula;
            inDestination.mDataType = mDataType; inDestination.mEditType = mEditType;
            inDestination.mCustomData = new BACCustomData();
            inDestination.mCustomData.Entries.AddRange(mCustomData.Entries);
            inDestination.mPlatformSpecificCAOData = new BACCustomData();
            inDestination.mPlatformSpecificCAOData.Entries.AddRange(mPlatformSpecificCAOData.Entries);
        }
    }
}
