/*
 * Lists the properties of one variant. The Creator subclass snapshots them at construction by
 * reading the native count and fetching each property by index. Add and Clear change the native
 * variant first and then the local list. Every property wrapper here is built with false as its
 * created-from-user flag, so its finalizer never calls Destroy on the native property.
 */
using System.Collections.Generic;

namespace VelbeRex
{
    public class BACObjectPropertyCollection : System.Collections.IEnumerable
    {
        protected List<BACObjectProperty> mCollection;
        protected object mVariantWrapper;
        protected BACObjectPropertyCollection(object inVariantWrapper )
        {
            mCollection = new List<BACObjectProperty>();
            mVariantWrapper = inVariantWrapper;
        }
        public System.Collections.IEnumerator GetEnumerator()
        {
            return mCollection.GetEnumerator();
        }
        public int Count()
        {
            return mCollection.Count;
        }
        public BACObjectProperty Get( int index)
        {
            return mCollection[index];
        }
        public BACObjectProperty Add ()
        {
            // CreateProperty makes the property on the native variant. Passing false stops the
            // wrapper's finalizer from destroying it.
            BACObjectPropertyCreator lPropertyCreator = new BACObjectPropertyCreator(mVariantWrapper.GetType().GetMethod("CreateProperty").Invoke(mVariantWrapper, null), false);
            mCollection.Add(lPropertyCreator);
            return lPropertyCreator;
        }
        /// <summary>
        /// Clears natively and empties the local snapshot as well.
        /// </summary>
        public void Clear()
        {
            mVariantWrapper.GetType().GetMethod("ClearProperties").Invoke(mVariantWrapper, null);
            mCollection.Clear();
        }
    }

    internal class BACObjectPropertyCollectionCreator : BACObjectPropertyCollection
    {
        public BACObjectPropertyCollectionCreator(object inVariantWrapper  )
            : base( inVariantWrapper )
        {
            // The count must come back as a boxed uint. For a count of 3, GetProperty is called
            // with 0, 1 and 2 in that order, so Get(i) corresponds to native index i.
            uint lCount = (uint)mVariantWrapper.GetType().GetMethod("GetPropertiesNbr").Invoke(mVariantWrapper, null);
            for ( uint i = 0 ; i < lCount ; ++i )
            {
                BACObjectPropertyCreator lPropertyCreator = new BACObjectPropertyCreator(mVariantWrapper.GetType().GetMethod("GetProperty").Invoke(mVariantWrapper, new object[] { i}), false);
                mCollection.Add(lPropertyCreator);
            }
        }
    }
}
