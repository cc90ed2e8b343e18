/*
 * Holds an object's instances as pairs of (instance id, current type) strings, read from the
 * native wrapper once at construction. Adds go to the native object first and are then appended to
 * the local list. Nothing is ever removed, so enumeration shows the initial snapshot plus anything
 * added through this collection.
 */
using System;
using System.Collections.Generic;
using System.Collections;


namespace VelbeRex
{
    public class BACObjectInstanceCollection : System.Collections.IEnumerable
    {
        protected List<KeyValuePair<string, string>> mCollection;
        protected object mObjectWrapper;
        internal BACObjectInstanceCollection(object inObjectWrapper)
        {
            mCollection = new List<KeyValuePair<string, string>>();
            mObjectWrapper = inObjectWrapper;

            // The count is unboxed as uint, as in the other collections. For a count of 2, indices
            // 0 and 1 are each queried for an id and a current type.
            uint lInstanceNb = (uint)inObjectWrapper.GetType().GetMethod("GetNbInstances").Invoke(mObjectWrapper, null);
            for (uint i = 0; i < lInstanceNb; ++i)
            {
                string lInstanceId = inObjectWrapper.GetType().GetMethod("GetInstanceId").Invoke(mObjectWrapper, new object[] { i }) as String;
                string lCurrentType = inObjectWrapper.GetType().GetMethod("GetInstanceCurrentType").Invoke(mObjectWrapper, new object[] { i }) as String;
                // No duplicate check is made, so a repeated id becomes a separate pair.
                mCollection.Add(new KeyValuePair<string, string>(lInstanceId, lCurrentType));
            }
        }
        public System.Collections.IEnumerator GetEnumerator()
        {
            return mCollection.GetEnumerator();
        }
        public void AddInstance(string inInstanceId, string inInstanceCurrentType)
        {
            mObjectWrapper.GetType().GetMethod("AddInstance").Invoke(mObjectWrapper, new object[] { inInstanceId, inInstanceCurrentType });
            mCollection.Add(new KeyValuePair<string, string>(inInstanceId, inInstanceCurrentType));
        }
        /// <summary>
        /// The id and type arrays are paired by index and must have equal length. The native call
        /// runs first; the local loop then runs over the id array, so a shorter type array throws
        /// IndexOutOfRangeException after the native side has already been updated.
        /// </summary>
        public void AddInstances(string[] inInstancesIds, string[] inInstancesCurrentTypes)
        {
            mObjectWrapper.GetType().GetMethod("AddInstances").Invoke(mObjectWrapper, new object[] { inInstancesIds, inInstancesCurrentTypes });
            for (int i = 0; i < inInstancesIds.Length; ++i)
            {
                mCollection.Add(new KeyValuePair<string, string>(inInstancesIds[i], inInstancesCurrentTypes[i]));                
            }
        }
    }
}
