/*
 * Wraps native variants and their contents. Each BACObjectVariant forwards its name, current flag
 * and id to its native object, and lazily builds and caches two lists: its properties and its
 * linked variants. BACObjectProperty forwards many string, flag and enum values, hands out
 * custom-data wrappers, and can copy itself onto another property's native object. As elsewhere,
 * each accessor finds its native method by name through reflection on every call.
 * BACObjectLinkedVariantCollection follows the snapshot pattern of the other collections: it is
 * filled once by its Creator, and Add and Clear act on the native variant first and the local list
 * second.
 */
using System;
using System.Collections.Generic;

namespace VelbeRex
{
    /// <summary>
    /// Holds only an id, which is read from and written to the native object on each access.
    /// </summary>
    public class BACObjectLinkedVariant
    {
        private object mWrapper = null;
        /// <summary>
        /// Internal constructor; BACObjectLinkedVariantCollection builds these through the Creator
        /// subclass.
        /// </summary>
        internal BACObjectLinkedVariant(object inWrapper)
        {
            mWrapper = inWrapper;
        }
        public String Id
        {
            get
            {                
                return mWrapper.GetType().GetMethod("GetId").Invoke(mWrapper, null) as String;
            }
            set
            {
                mWrapper.GetType().GetMethod("SetId").Invoke(mWrapper, new object[]{value});
            }
        }
    }
    internal class BACObjectLinkedVariantCreator : BACObjectLinkedVariant
    {
        public BACObjectLinkedVariantCreator(object inWrapper)
            : base( inWrapper )
        { }
    }

    public class BACObjectProperty
    {
		/// <summary>
		/// These numbers are what DataType casts native values to and from, so changing one changes
		/// which member a native value maps to. For example, a native 7 reads back as kDTInteger.
		/// </summary>
		public enum EDataType
		{
			kDTUndefined	= 0,
			kDTNumerical	= 1,
			kDTText			= 2,
			kDTBoolean		= 3,
			kDTDateTime		= 4,
			kDTString		= 5,
			kDTURL			= 6,
            kDTInteger      = 7
		};
		/// <summary>
		/// Plays the same role for EditType; for example, a native 3 reads back as kETInputData.
		/// </summary>
		public enum EEditType
		{
			kETUndefined				= 0,
			kETSingleSelection			= 1,
			kETMultipleSelection		= 2,
			kETInputData				= 3
		};
        private object mWrapper = null;
        /// <summary>
        /// Decides whether the finalizer destroys the native property. It is set once at
        /// construction and never changed.
        /// </summary>
        private System.Boolean mIsCreatedFromUser = false;
        internal BACObjectProperty(object inWrapper, System.Boolean inCreatedFromUser )
        {
            mWrapper = inWrapper;
            mIsCreatedFromUser = inCreatedFromUser;
        }
		/// <summary>
		/// Calls Destroy on the native property only when the flag is true; when it is false, the
		/// native property is left alone. The collections in this document always pass false. This
		/// runs on the finalizer thread.
		/// </summary>
		~BACObjectProperty()
        {            
            if (mIsCreatedFromUser == true)
            {
                mWrapper.GetType().GetMethod("Destroy").Invoke(mWrapper, null);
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
        public String DisplayValue
        {
            get
            {
                return mWrapper.GetType().GetMethod("GetDisplayValue").Invoke(mWrapper, null) as String;
            }
            set
            {
                mWrapper.GetType().GetMethod("SetDisplayValue").Invoke(mWrapper, new object[] { value });
            }
        }
        public String InternalValue
        {
            get
            {
                return mWrapper.GetType().GetMethod("GetInternalValue").Invoke(mWrapper, null) as String;
            }
            set
            {
                mWrapper.GetType().GetMethod("SetInternalValue").Invoke(mWrapper, new object[] { value });
            }
        }
        public Boolean IsReadOnly
        {
            get
            {
                return (Boolean)mWrapper.GetType().GetMethod("GetIsReadOnly").Invoke(mWrapper, null);
            }
            set
            {
                mWrapper.GetType().GetMethod("SetIsReadOnly").Invoke(mWrapper, new object[] { value });
            }
        }
        public Boolean IsDeterminedByFormula
        {
            get
            {
                return (Boolean)mWrapper.GetType().GetMethod("GetIsDeterminedByFormula").Invoke(mWrapper, null);
            }
            set
            {
                mWrapper.GetType().GetMethod("SetIsDeterminedByFormula").Invoke(mWrapper, new object[] { value });
            }
        }
        public String MappingKey
        {
            get
            {
                return mWrapper.GetType().GetMethod("GetMappingKey").Invoke(mWrapper, null) as String;
            }
            set
            {
                mWrapper.GetType().GetMethod("SetMappingKey").Invoke(mWrapper, new object[] { value });
            }
        }
        public String BACPropertyId
        {
            get
            {
                return mWrapper.GetType().GetMethod("GetBACPropertyId").Invoke(mWrapper, null) as String;
            }
            set
            {
                mWrapper.GetType().GetMethod("SetBACPropertyId").Invoke(mWrapper, new object[] { value });
            }
        }
		public EDataType DataType
		{
            get
            {
                // Unboxing cast to the enum. It succeeds when the native value is a boxed int or
                // the matching enum; any other boxed type throws InvalidCastException.
                return (EDataType)mWrapper.GetType().GetMethod("GetDataType").Invoke(mWrapper, null);
            }
            set
            {
                mWrapper.GetType().GetMethod("SetDataType").Invoke(mWrapper, new object[] { value });
            }
		}
		public EEditType EditType
		{
            get
            {
                return (EEditType)mWrapper.GetType().GetMethod("GetEditType").Invoke(mWrapper, null);
            }
            set
            {
                mWrapper.GetType().GetMethod("SetEditType").Invoke(mWrapper, new object[] { value });
            }
		}
		public String CAOParameterGroupName
		{
            get
            {
                return mWrapper.GetType().GetMethod("GetCAOParameterGroupName").Invoke(mWrapper, null) as String;
            }
            set
            {
                mWrapper.GetType().GetMethod("SetCAOParameterGroupName").Invoke(mWrapper, new object[] { value });
            }
		}
		public String CAOParameterLocalisedGroupName
		{
            get
            {
                return mWrapper.GetType().GetMethod("GetCAOParameterLocalisedGroupName").Invoke(mWrapper, null) as String;
            }
            set
            {
                mWrapper.GetType().GetMethod("SetCAOParameterLocalisedGroupName").Invoke(mWrapper, new object[] { value });
            }
		}
		public String CAOTypeName
		{
            get
            {
                return mWrapper.GetType().GetMethod("GetCAOTypeName").Invoke(mWrapper, null) as String;
            }
            set
            {
                mWrapper.GetType().GetMethod("SetCAOTypeName").Invoke(mWrapper, new object[] { value });
            }
		}
		public String CAODescription
		{
            get
            {
                return mWrapper.GetType().GetMethod("GetCAODescription").Invoke(mWrapper, null) as String;
            }
            set
            {
                mWrapper.GetType().GetMethod("SetCAODescription").Invoke(mWrapper, new object[] { value });
            }
        }
        public BACCustomData CustomData
        {
            get
            {
                // Not cached: each read builds a new BACCustomDataCreator over the object
                // GetCustomData returns. PlatformSpecificCAOData below does the same with a
                // different native method.
                return new BACCustomDataCreator(mWrapper.GetType().GetMethod("GetCustomData").Invoke(mWrapper, null), false);
            }
        }
		public BACCustomData PlatformSpecificCAOData
		{
            get
            {
                return new BACCustomDataCreator(mWrapper.GetType().GetMethod("GetPlatformSpecificCAOData").Invoke(mWrapper, null), false);
            }
        }
        /// <summary>
        /// Copies from this property onto the destination by passing the destination's own native
        /// object to CopyTo. A null destination throws NullReferenceException before any native
        /// call is made.
        /// </summary>
        public void CopyTo( BACObjectProperty inPropertyDestination)
        {
            mWrapper.GetType().GetMethod("CopyTo").Invoke(mWrapper, new object[] { inPropertyDestination.mWrapper });
        }
    }
    internal class BACObjectPropertyCreator : BACObjectProperty
    {
        /// <summary>
        /// The flag defaults to false, so a caller that leaves it out gets a wrapper whose
        /// finalizer leaves the native property alone.
        /// </summary>
        public BACObjectPropertyCreator(object inWrapper, System.Boolean inCreatedFromUser = false)
            : base(inWrapper, inCreatedFromUser)
        { }
    }
    public class BACObjectVariant
    {
        private object mWrapper = null;
        /// <summary>
        /// Built on the first read of Properties; later reads reuse this snapshot plus anything
        /// added through it.
        /// </summary>
        private BACObjectPropertyCollectionCreator mProperties = null;
        /// <summary>
        /// The same lazy cache, used for LinkedVariants.
        /// </summary>
        private BACObjectLinkedVariantCollectionCreator mLinkedVariants = null;
        protected BACObjectVariant(object inWrapper)
        {
            mWrapper = inWrapper;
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
        public System.Boolean IsCurrent
        {
            get
            {
                // The getter calls IsCurrent while the setter calls SetCurrent, and both names are
                // looked up exactly as written. The bool unboxing throws if the native method
                // returns null or anything other than a bool.
                return (System.Boolean)mWrapper.GetType().GetMethod("IsCurrent").Invoke(mWrapper, null);
            }
            set
            {
                mWrapper.GetType().GetMethod("SetCurrent").Invoke(mWrapper, new object[] { value });
            }
        }
        public BACObjectPropertyCollection Properties
        {
            get
            {
                // Built only once per variant wrapper, so two different BACObjectVariant wrappers
                // over the same native variant each keep their own list.
                if (mProperties == null)
                {
                    mProperties = new BACObjectPropertyCollectionCreator(mWrapper);
                }
                return mProperties;
            }
        }
        public BACObjectLinkedVariantCollection LinkedVariants
        {
            get
            {
                if (mLinkedVariants == null)
                {
                    mLinkedVariants = new BACObjectLinkedVariantCollectionCreator(mWrapper);
                }
                return mLinkedVariants;
            }
        }
        public String BacId
        {
            get
            {
                return mWrapper.GetType().GetMethod("GetBacId").Invoke(mWrapper, null) as String;
            }
            set
            {
                mWrapper.GetType().GetMethod("SetBacId").Invoke(mWrapper, new object[] { value });
            }
        }
    }
    internal class BACObjectVariantCreator : BACObjectVariant
    {
        public BACObjectVariantCreator(object InWrapper)
            : base(InWrapper)
        { }
    }

    /// <summary>
    /// Enumeration, Count and Get read only the local list.
    /// </summary>
    public class BACObjectLinkedVariantCollection : System.Collections.IEnumerable
    {
        protected List<BACObjectLinkedVariant> mCollection;
        protected object mVariantWrapper;
        protected BACObjectLinkedVariantCollection( object inVariantWrapper )
        {
            mCollection = new List<BACObjectLinkedVariant>();
            mVariantWrapper = inVariantWrapper;
        }
        public System.Collections.IEnumerator GetEnumerator()
        {
            return mCollection.GetEnumerator();
        }
        public int Count ()
        {
            return mCollection.Count;
        }
        public BACObjectLinkedVariant Get( int index )
        {
            return mCollection[index ];
        }
        public BACObjectLinkedVariant Add ()
        {
            // CreateLinkedVariant adds the entry on the native variant, and its wrapper is
            // appended so the new item ends up at index Count-1.
            BACObjectLinkedVariantCreator lLinkedVariantCreator = new BACObjectLinkedVariantCreator(mVariantWrapper.GetType().GetMethod("CreateLinkedVariant").Invoke(mVariantWrapper, null));
            mCollection.Add(lLinkedVariantCreator);
            return lLinkedVariantCreator;
        }
        /// <summary>
        /// Clears the native linked variants and the local list.
        /// </summary>
        public void Clear()
        {            
            // The native clear runs first, so a failure there leaves the local list intact.
            mVariantWrapper.GetType().GetMethod("ClearLinkedVariants").Invoke(mVariantWrapper, null);
            mCollection.Clear();
        }
    }
    internal class BACObjectLinkedVariantCollectionCreator : BACObjectLinkedVariantCollection
    {
        public BACObjectLinkedVariantCollectionCreator(object inVariantWrapper  )
            : base( inVariantWrapper )
        {
            // The native count must come back as a boxed uint. Each index from 0 to count-1 is
            // fetched in order, so Get(i) corresponds to native index i.
            uint lCount = (uint)mVariantWrapper.GetType().GetMethod("GetLinkedVariantsNbr").Invoke(mVariantWrapper, null);
            for ( uint i = 0 ; i < lCount ; ++i )
            {
                BACObjectLinkedVariantCreator lLinkedVariantCreator = new BACObjectLinkedVariantCreator(mVariantWrapper.GetType().GetMethod("GetLinkedVariant").Invoke(mVariantWrapper, new object[] { i }));
                mCollection.Add(lLinkedVariantCreator);
            }
        }
    }
}
