/*
 * Lists the variants of one object; BACObjectInfo.Variants builds the Creator subclass and caches
 * it. The Creator reads the native variant count and fetches each variant by index. Add and Clear
 * act on the native object first and then on the local list, while Count, Get and enumeration
 * never consult the native side.
 */
using System.Collections.Generic;

namespace VelbeRex
{
    public class BACObjectVariantCollection : System.Collections.IEnumerable
    {
        protected List<BACObjectVariant> mCollection;
        protected object mObjectWrapper;
        protected BACObjectVariantCollection(object inObjectWrapper )
        {
            mCollection = new List<BACObjectVariant>();
            mObjectWrapper = inObjectWrapper;
        }
        public System.Collections.IEnumerator GetEnumerator()
        {
            return mCollection.GetEnumerator();
        }
        public int Count()
        {
            return mCollection.Count;
        }
        public BACObjectVariant Get( int index)
        {
            return mCollection[index];
        }
        public BACObjectVariant Add ()
        {
            // CreateVariant adds the variant natively, and its wrapper goes to the end of the
            // local list. For example, Count 2 becomes 3 and Get(2) returns the new variant.
            BACObjectVariantCreator lVariantCreator = new BACObjectVariantCreator(mObjectWrapper.GetType().GetMethod("CreateVariant").Invoke(mObjectWrapper, null));
            mCollection.Add(lVariantCreator);
            return lVariantCreator;
        }
        /// <summary>
        /// Clears the native variants and the cached local list.
        /// </summary>
        public void Clear()
        {            
            mObjectWrapper.GetType().GetMethod("ClearVariants").Invoke(mObjectWrapper, null);
            mCollection.Clear();
        }
    }
    internal class BACObjectVariantCollectionCreator : BACObjectVariantCollection
    {
        public BACObjectVariantCollectionCreator(object inObjectWrapper  )
            : base( inObjectWrapper )
        {
            // Requires the count as a boxed uint; a count of zero leaves the list empty.
            uint lCount = (uint)mObjectWrapper.GetType().GetMethod("GetVariantsNbr").Invoke(mObjectWrapper, null);
            for ( uint i = 0 ; i < lCount ; ++i )
            {
                BACObjectVariantCreator lVariantCreator = new BACObjectVariantCreator(mObjectWrapper.GetType().GetMethod("GetVariant").Invoke(mObjectWrapper, new object[] { i }));
                mCollection.Add(lVariantCreator);
            }
        }
    }
}
