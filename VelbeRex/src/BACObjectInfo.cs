/*
 * Wraps an opaque native object behind typed .NET properties by looking up its methods by name and
 * invoking them through reflection. Each BACObjectInfo forwards property reads and writes to
 * Get/Set methods on its wrapper. It also hands out child wrappers for the preview, custom data,
 * variants, instances and definition. BACObjectInfoCollection keeps a local list of BACObjectInfo
 * wrappers for a parent node, and its Creator subclass fills that list once at construction by
 * reading the native count and fetching each entry by index. Add and Clear change the native side
 * first and then apply the same change to the local list, so the two stay in step only while every
 * change goes through that same collection instance.
 */
using System;
using System.Collections.Generic;


namespace VelbeRex
{
    /// <summary>
    /// Every accessor looks up its method by name on each call. If the wrapper has no public method
    /// with that name, GetMethod returns null and the Invoke call throws NullReferenceException.
    /// Exceptions raised inside the native method arrive wrapped in TargetInvocationException.
    /// </summary>
    public class BACObjectInfo
    {
        /// <summary>
        /// Set only in the constructor, so every property of this object talks to the same native
        /// object.
        /// </summary>
        private object mWrapper = null;
        /// <summary>
        /// Cache for Variants. It is built on the first read and reused afterwards, so later reads
        /// return the same snapshot instead of reading the native variant list again.
        /// </summary>
        private BACObjectVariantCollectionCreator mVariants = null;
        /// <summary>
        /// Protected, so outside code cannot construct one; instances are built through
        /// BACObjectInfoCreator, which the collections below use.
        /// </summary>
        protected BACObjectInfo(object inWrapper)
        {
            mWrapper = inWrapper;
        }
        public String UboKind
        {
            get
            {
                // The 'as' cast returns null instead of throwing when the native method returns
                // null or something other than a string. The same holds for every String getter in
                // this class, so callers must allow for null.
                return mWrapper.GetType().GetMethod("GetUboKind").Invoke(mWrapper, null) as String;
            }
            set
            {
                mWrapper.GetType().GetMethod("SetUboKind").Invoke(mWrapper, new object[] { value });
            }
        }
        public String Name
        {
            get
            {
                return mWrapper.GetType().GetMethod("GetName").Invoke(mWrapper, null) as String;
            }
            set
            {
                mWrapper.GetType().GetMethod("SetName").Invoke(mWrapper, new object[] { value });
            }
        }
        public String Description
        {
            get
            {
                return mWrapper.GetType().GetMethod("GetDescription").Invoke(mWrapper, null) as String;
            }
            set
            {
                mWrapper.GetType().GetMethod("SetDescription").Invoke(mWrapper, new object[] { value });
            }
        }
        public String BACId
        {
            get
            {
                return mWrapper.GetType().GetMethod("GetBACId").Invoke(mWrapper, null) as String;
            }
            set
            {
                mWrapper.GetType().GetMethod("SetBACId").Invoke(mWrapper, new object[] { value });
            }
        }
        public String BACRevision
        {
            get
            {
                return mWrapper.GetType().GetMethod("GetBACRevision").Invoke(mWrapper, null) as String;
            }
            set
            {
                mWrapper.GetType().GetMethod("SetBACRevision").Invoke(mWrapper, new object[] { value });
            }
        }
        public String BACModelId
        {
            get
            {
                return mWrapper.GetType().GetMethod("GetBACModelId").Invoke(mWrapper, null) as String;
            }
            set
            {
                mWrapper.GetType().GetMethod("SetBACModelId").Invoke(mWrapper, new object[] { value });
            }
        }
        public String CAOCategoryMappingKey
        {
            get
            {
                return mWrapper.GetType().GetMethod("GetCAOCategoryMappingKey").Invoke(mWrapper, null) as String;
            }
            set
            {
                mWrapper.GetType().GetMethod("SetCAOCategoryMappingKey").Invoke(mWrapper, new object[] { value });
            }
        }
        public String CAOCategoryName
        {
            get
            {
                return mWrapper.GetType().GetMethod("GetCAOCategoryName").Invoke(mWrapper, null) as String;
            }
            set
            {
                mWrapper.GetType().GetMethod("SetCAOCategoryName").Invoke(mWrapper, new object[] { value });
            }
        }
        public String CAOId
        {
            get
            {
                return mWrapper.GetType().GetMethod("GetCAOId").Invoke(mWrapper, null) as String;
            }
            set
            {
                mWrapper.GetType().GetMethod("SetCAOId").Invoke(mWrapper, new object[] { value });
            }
        }
        public BACImg Preview
        {
            get
            {
                // A new BACImgCreator is built on every read, so two reads return two distinct
                // wrapper objects around whatever GetPreview returns.
                return new BACImgCreator(mWrapper.GetType().GetMethod("GetPreview").Invoke(mWrapper, null));
            }
        }
        public BACObjectVariantCollection Variants
        {
            get
            {
                // Lazy build: the native count and variants are read only on the first access.
                // Later accesses return this cached list, including anything added through it.
                if(mVariants == null)
                {
                    mVariants = new BACObjectVariantCollectionCreator(mWrapper);
                }
                return mVariants;
            }
        }
        public String ModelPath
        {
            get
            {
                return mWrapper.GetType().GetMethod("GetModelPath").Invoke(mWrapper, null) as String;
            }
            set
            {
                mWrapper.GetType().GetMethod("SetModelPath").Invoke(mWrapper, new object[] { value });
            }
        }
        public String Obj3DPreviewPath
        {
            get
            {
                // The native methods are named Get3dPreviewObjPath and Set3dPreviewObjPath rather
                // than following the property name. GetMethod matches names exactly and
                // case-sensitively, so these strings must stay as written.
                return mWrapper.GetType().GetMethod("Get3dPreviewObjPath").Invoke(mWrapper, null) as String;
            }
            set
            {
                mWrapper.GetType().GetMethod("Set3dPreviewObjPath").Invoke(mWrapper, new object[] { value });
            }
        }
        /// <summary>
        /// Read-only: no setter is forwarded, so the document id can only be read through this
        /// class.
        /// </summary>
        public String DocumentId
        {
            get
            {
                return mWrapper.GetType().GetMethod("GetDocumentId").Invoke(mWrapper, null) as String;
            }
        }
        public BACCustomData CustomData
        {
            get
            {
                // Not cached: each read builds a fresh BACCustomDataCreator around the object
                // GetCustomData returns.
                return new BACCustomDataCreator(mWrapper.GetType().GetMethod("GetCustomData").Invoke(mWrapper, null), false);
            }
        }
        public Boolean UseModelFile
		{
            get
            {
                // Unboxing cast: it throws NullReferenceException if the native method returns
                // null and InvalidCastException if it returns anything other than a boxed bool.
                // The String getters return null in those cases instead. This applies to every
                // Boolean property in this class.
                return (Boolean)mWrapper.GetType().GetMethod("GetUseModelFile").Invoke(mWrapper, null);
            }
            set
            {
                mWrapper.GetType().GetMethod("SetUseModelFile").Invoke(mWrapper, new object[] { value });
            }
        }
        public Boolean CheckableFlag
        {
            get
            {
                return (Boolean)mWrapper.GetType().GetMethod("GetCheckableFlag").Invoke(mWrapper, null);
            }
            set
            {
                mWrapper.GetType().GetMethod("SetCheckableFlag").Invoke(mWrapper, new object[] { value });
            }
        }
        public String Host
        {
            get
            {
                return mWrapper.GetType().GetMethod("GetHost").Invoke(mWrapper, null) as String;
            }
            set
            {
                mWrapper.GetType().GetMethod("SetHost").Invoke(mWrapper, new object[] { value });
            }
        }
        public String UserModelFileName
        {
            get
            {
                return mWrapper.GetType().GetMethod("GetUserModelFileName").Invoke(mWrapper, null) as String;
            }
            set
            {
                mWrapper.GetType().GetMethod("SetUserModelFileName").Invoke(mWrapper, new object[] { value });
            }
        }
        public Boolean UploadableFlag
        {
            get
            {
                return (Boolean)mWrapper.GetType().GetMethod("GetUploadableFlag").Invoke(mWrapper, null);
            }
            set
            {
                mWrapper.GetType().GetMethod("SetUploadableFlag").Invoke(mWrapper, new object[] { value });
            }
        }
        public Boolean IsConfiguratorObject
        {
            get
            {
                return (Boolean)mWrapper.GetType().GetMethod("GetIsConfiguratorObject").Invoke(mWrapper, null);
            }
            set
            {
                mWrapper.GetType().GetMethod("SetIsConfiguratorObject").Invoke(mWrapper, new object[] { value });
            }
        }
        public BACUboDefinition UboDefinition
        {
            get
            {
                // Each read builds a new BACUboDefinition over the object GetUboDefinition
                // returns. Writes through its XmlString go straight to that native object.
                return new BACUboDefinition(mWrapper.GetType().GetMethod("GetUboDefinition").Invoke(mWrapper, null));
            }
        }
        public BACObjectInstanceCollection Instances
        {
            get
            {
                // Unlike Variants, this is not cached. Every read fetches the native instance
                // count and each id and type into a fresh collection, so each read reflects
                // whatever the native side reports at that moment.
                return new BACObjectInstanceCollection(mWrapper);
            }
        }
        public String CurrentCaoID
		{
            get
            {
                // The native methods use "CaoId" casing while the property is CurrentCaoID. The
                // strings must match the native names exactly because GetMethod is case-sensitive
                // by default.
                return mWrapper.GetType().GetMethod("GetCurrentCaoId").Invoke(mWrapper, null) as String;
            }
            set
            {
                mWrapper.GetType().GetMethod("SetCurrentCaoId").Invoke(mWrapper, new object[] { value });
            }
        }
    }
    /// <summary>
    /// Internal subclass that exposes the protected base constructor to this assembly; every
    /// BACObjectInfo in this document is built through it.
    /// </summary>
    internal class BACObjectInfoCreator : BACObjectInfo
    {      
        public BACObjectInfoCreator(object inWrapper) : base(inWrapper)
        { }
    }
   
    /// <summary>
    /// Enumeration, Count and Get read only the local list, never the native node.
    /// </summary>
    public class BACObjectInfoCollection : System.Collections.IEnumerable
    {
        
        protected List<BACObjectInfo> mCollection;
        /// <summary>
        /// The native node whose objects this collection lists; Add and Clear call methods on it.
        /// </summary>
        protected object mObjectNodeWrapper;
        /// <summary>
        /// The base constructor leaves the list empty; BACObjectInfoCollectionCreator fills it.
        /// </summary>
        protected BACObjectInfoCollection( object inObjectWrapper )
        {
            mCollection = new List<BACObjectInfo>();
            mObjectNodeWrapper = inObjectWrapper;
        }
        
        public System.Collections.IEnumerator GetEnumerator()
        {
            return mCollection.GetEnumerator ();
        }
        public BACObjectInfo Add()
        {
            // CreateObjectPtr creates a new native object on the node, and its returned wrapper is
            // appended to the local list. For example, Count goes from 3 to 4 and Get(3) returns
            // the new entry.
            BACObjectInfoCreator lObject = new BACObjectInfoCreator(mObjectNodeWrapper.GetType().GetMethod("CreateObjectPtr").Invoke(mObjectNodeWrapper, null));
            mCollection.Add(lObject);
            return lObject;
        }
        public int Count ()
        {
            return mCollection.Count;
        }
        public BACObjectInfo Get( int index )
        {
            // Indexes the List directly, so an index below zero or at least Count throws
            // ArgumentOutOfRangeException.
            return mCollection[index];
        }
        /// <summary>
        /// Clears natively and then empties the local list, so Count and Get no longer report
        /// the old objects after this call.
        /// </summary>
        public void Clear()
        {
            // The native clear runs first, so if it throws, the local list is left unchanged.
            mObjectNodeWrapper.GetType().GetMethod("ClearObjects").Invoke(mObjectNodeWrapper, null);
            mCollection.Clear();
        }
    }

    internal class BACObjectInfoCollectionCreator : BACObjectInfoCollection
    {
        public BACObjectInfoCollectionCreator( object inObjectWrapper)
            : base(inObjectWrapper)
        {
            // The cast to uint is an unboxing cast, so the native count must come back as a boxed
            // uint exactly; any other numeric type throws InvalidCastException. A count of 0
            // leaves the collection empty.
            uint lCount = (uint)mObjectNodeWrapper.GetType().GetMethod("GetObjectsNbr").Invoke(mObjectNodeWrapper, null);
            for (uint i = 0; i < lCount; ++i)
            {
                // Each index is passed as a boxed uint, for example 0, 1 and 2 for a count of 3.
                // Each returned wrapper is appended in that order, so Get(i) corresponds to native
                // index i.
                BACObjectInfoCreator lObject = new BACObjectInfoCreator(mObjectNodeWrapper.GetType().GetMethod("GetObjectPtr").Invoke(mObjectNodeWrapper, new object[] { i }));
                mCollection.Add(lObject);
            }

        }
    }
}
