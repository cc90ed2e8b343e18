/*
 * Models a tree of nodes, each forwarding its id, value and checkable flag to a native wrapper and
 * exposing its child nodes and its objects as collections. Childs and Objects are not cached: each
 * read builds a new collection that snapshots the native children or objects at that moment. Add
 * and Clear on such a collection change the native node and that collection's own list. A later
 * read of Childs or Objects picks up the native state afresh.
 */
using System;
using System.Collections.Generic;

namespace VelbeRex
{
    public class BACObjectListNode
    {
        /// <summary>
        /// The native node; it is also passed to the child and object collections, which call their
        /// own methods on it.
        /// </summary>
        private object mWrapper = null;
        protected BACObjectListNode(object inWrapper)
        {
            mWrapper = inWrapper;
        }
        public String NodeId
        {
            get
            {
                return mWrapper.GetType().GetMethod("GetNodeId").Invoke(mWrapper, null) as String;
            }
            set
            {
                mWrapper.GetType().GetMethod("SetNodeId").Invoke(mWrapper, new object[] { value });
            }
        }
        public String NodeValue
        {
            get
            {
                return mWrapper.GetType().GetMethod("GetNodeValue").Invoke(mWrapper, null) as String;
            }
            set
            {
                mWrapper.GetType().GetMethod("SetNodeValue").Invoke(mWrapper, new object[] { value });
            }
        }
        public System.Boolean CheckableFlag
        {
            get
            {
                return (System.Boolean)mWrapper.GetType().GetMethod("GetCheckableFlag").Invoke(mWrapper, null);
            }
            set
            {
                mWrapper.GetType().GetMethod("SetCheckableFlag").Invoke(mWrapper, new object[] { value });
            }
        }
        /// <summary>
        /// Returns a fresh collection on every read. Reading Childs[0] and then Childs[1] builds
        /// two full snapshots, so holding on to the result avoids repeated native count and index
        /// calls.
        /// </summary>
        public BACObjectListNodeCollection Childs
        {
            get
            {
                return new BACObjectListNodeCollectionCreator(mWrapper);
            }
        }
        /// <summary>
        /// Works like Childs: each read calls GetObjectsNbr and GetObjectPtr again through a new
        /// BACObjectInfoCollectionCreator.
        /// </summary>
        public BACObjectInfoCollection Objects
        {
            get
            {
                return new BACObjectInfoCollectionCreator(mWrapper);
            }
        }
    }
    internal class BACObjectListNodeCreator : BACObjectListNode
    {
        public BACObjectListNodeCreator(object inWrapper)
            : base(inWrapper)
        { }
    }
    public class BACObjectListNodeCollection : System.Collections.IEnumerable
    {
        protected List<BACObjectListNode> mCollection;
        protected object mObjectNodeWrapper;
        protected BACObjectListNodeCollection( object inObjectWrapper )
        {
            mCollection = new List<BACObjectListNode>();
            mObjectNodeWrapper = inObjectWrapper;
        }
        public System.Collections.IEnumerator GetEnumerator()
        {
            return mCollection.GetEnumerator();
        }
        /// <summary>
        /// Get and set touch only the local list. Assigning replaces the entry in this collection
        /// without changing any native child, and an out-of-range index throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public BACObjectListNode this[ int index ]
        {
            get { return mCollection[index ]; } 
            set { mCollection[index] = value; } 
        }
        public BACObjectListNode Add ()
        {
            // CreateChildPtr adds a native child under this node, and the returned wrapper is
            // appended to the local list.
            BACObjectListNodeCreator lNode = new BACObjectListNodeCreator(mObjectNodeWrapper.GetType().GetMethod("CreateChildPtr").Invoke(mObjectNodeWrapper, null));
            mCollection.Add(lNode);
            return lNode;
        }
        /// <summary>
        /// Searches only the local snapshot. It returns null when nothing matches and throws
        /// ArgumentNullException for a null predicate.
        /// </summary>
        public BACObjectListNode Find( Predicate<BACObjectListNode> match )
        {
            return mCollection.Find( match);
        }
        /// <summary>
        /// Clears natively and empties the local snapshot as well.
        /// </summary>
        public void Clear ()
        {
            mObjectNodeWrapper.GetType().GetMethod("ClearChilds").Invoke(mObjectNodeWrapper, null);
            mCollection.Clear();
        }
    }

    internal class BACObjectListNodeCollectionCreator : BACObjectListNodeCollection
    {
        public BACObjectListNodeCollectionCreator( object inObjectWrapper)
            : base( inObjectWrapper )
        {
            // The native count must come back as a boxed uint; a count of 0 leaves the list empty.
            uint lCount = (uint)mObjectNodeWrapper.GetType().GetMethod("GetChildsNbr").Invoke(mObjectNodeWrapper, null);
            for (uint i = 0; i < lCount; ++i)
            {
                BACObjectListNodeCreator lNode = new BACObjectListNodeCreator(mObjectNodeWrapper.GetType().GetMethod("GetChildPtr").Invoke(mObjectNodeWrapper, new object[] { i }));
                mCollection.Add(lNode);
            }

        }
    }
}
