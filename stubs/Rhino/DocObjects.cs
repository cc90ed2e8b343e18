// Stand-in for Rhino.DocObjects and Rhino.DocObjects.Tables of RhinoCommon.dll: document objects
// with attributes, user strings and selection, and the object and view tables of a document.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Rhino.Display;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
    public enum ObjectType
    {
        None = 0,
        Point = 1,
        InstanceReference = 0x1000
    }

    public class RhinoObject
    {
        static uint sNextRuntimeSerialNumber = 1;
        static readonly object sLocker = new object();
        bool mSelected;

        internal RhinoObject(RhinoDoc doc, ObjectType type, GeometryBase geometry, ObjectAttributes attributes)
        {
            lock (sLocker)
                RuntimeSerialNumber = sNextRuntimeSerialNumber++;
            Id = Guid.NewGuid();
            Document = doc;
            ObjectType = type;
            Geometry = geometry;
            Attributes = attributes;
        }

        /// <summary>The serial number the next object added to any document will get.</summary>
        public static uint NextRuntimeSerialNumber { get { lock (sLocker) return sNextRuntimeSerialNumber; } }

        public Guid Id { get; private set; }
        public uint RuntimeSerialNumber { get; private set; }
        public string Name { get { return Attributes.Name; } }
        public ObjectType ObjectType { get; private set; }
        public GeometryBase Geometry { get; private set; }
        public RhinoDoc Document { get; private set; }
        public ObjectAttributes Attributes { get; private set; }
        internal bool IsHidden { get; set; }

        public string ShortDescription(bool plural) { throw new NotImplementedException(); }

        /// <summary>Selects or deselects the object; answers 1 when it is selected afterwards, else 0.</summary>
        public int Select(bool on)
        {
            mSelected = on;
            return mSelected ? 1 : 0;
        }

        /// <summary>0 when the object is not selected, 1 when it is.</summary>
        public int IsSelected(bool checkSubObjects)
        {
            return mSelected ? 1 : 0;
        }

        public bool CommitChanges() { return true; }
    }

    public class InstanceObject : RhinoObject
    {
        internal InstanceObject(RhinoDoc doc, Point3d insertionPoint, ObjectAttributes attributes)
            : base(doc, ObjectType.InstanceReference, null, attributes)
        {
            InsertionPoint = insertionPoint;
        }

        public Point3d InsertionPoint { get; private set; }
    }

    public class ObjectAttributes
    {
        readonly NameValueCollection mUserStrings = new NameValueCollection();

        public string Name { get; set; }

        /// <summary>A copy of the object's user text (key/value pairs).</summary>
        public NameValueCollection GetUserStrings()
        {
            return new NameValueCollection(mUserStrings);
        }

        /// <summary>Sets a user text entry; a null or empty value deletes the key.</summary>
        public bool SetUserString(string key, string value)
        {
            if (string.IsNullOrEmpty(key))
                return false;
            if (string.IsNullOrEmpty(value))
                mUserStrings.Remove(key);
            else
                mUserStrings[key] = value;
            return true;
        }

        internal ObjectAttributes Duplicate()
        {
            ObjectAttributes copy = new ObjectAttributes { Name = Name };
            copy.mUserStrings.Add(mUserStrings);
            return copy;
        }
    }

    public class ObjectEnumeratorSettings
    {
        public bool HiddenObjects { get; set; }
    }
}

namespace Rhino.DocObjects.Tables
{
    /// <summary>The objects of one document. Enumeration yields the visible objects.</summary>
    public class ObjectTable : IEnumerable<RhinoObject>
    {
        readonly RhinoDoc mDoc;
        readonly List<RhinoObject> mObjects = new List<RhinoObject>();

        internal ObjectTable(RhinoDoc doc) { mDoc = doc; }

        /// <summary>Adds a point object carrying a copy of the attributes; answers its id.</summary>
        public Guid AddPoint(Point3d point, ObjectAttributes attributes)
        {
            RhinoObject obj = new RhinoObject(mDoc, ObjectType.Point, new Point(point), (attributes ?? new ObjectAttributes()).Duplicate());
            lock (mObjects)
                mObjects.Add(obj);
            return obj.Id;
        }

        public RhinoObject Find(Guid objectId)
        {
            lock (mObjects)
                return mObjects.Find(o => o.Id == objectId);
        }

        public RhinoObject[] AllObjectsSince(uint runtimeSerialNumber)
        {
            lock (mObjects)
                return mObjects.Where(o => o.RuntimeSerialNumber >= runtimeSerialNumber).ToArray();
        }

        public bool Hide(RhinoObject obj, bool ignoreLayerMode)
        {
            obj.IsHidden = true;
            return true;
        }

        public bool Show(RhinoObject obj, bool ignoreLayerMode)
        {
            obj.IsHidden = false;
            return true;
        }

        public IEnumerable<RhinoObject> GetObjectList(ObjectEnumeratorSettings settings)
        {
            lock (mObjects)
                return mObjects.Where(o => !o.IsHidden || settings.HiddenObjects).ToArray();
        }

        public IEnumerator<RhinoObject> GetEnumerator()
        {
            return GetObjectList(new ObjectEnumeratorSettings()).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class ViewTable
    {
        /// <summary>The active view; null here, where documents have no window.</summary>
        public RhinoView ActiveView { get; set; }
    }
}
