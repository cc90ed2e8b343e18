// Stand-in for Autodesk.AutoCAD.DatabaseServices (acdbmgd.dll): an in-memory drawing database holding
// one managed object per ObjectId, its block table (block definitions with their entities) and layer
// table, and transactions that hand those objects out. DWG files, cloning between databases and
// attributes are plain declarations: only the plug-in's drawing tasks use them, and those need WPF.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode { ForRead, ForWrite, ForNotify }

    public enum DuplicateRecordCloning { Ignore, Replace }

    public enum DwgVersion { Current }

    public class IdMapping { }

    public static class HostApplicationServices
    {
        /// <summary>The database of the active document (set when AutoCAD switches documents).</summary>
        public static Database WorkingDatabase { get; set; }
    }

    public struct ObjectId : IEquatable<ObjectId>
    {
        private static long sLastNumber;
        private readonly long mNumber;
        private readonly Database mDatabase;

        private ObjectId(Database database, long number)
        {
            mDatabase = database;
            mNumber = number;
        }

        /// <summary>Numbers are unique within the process, so ToString tells any two objects apart.</summary>
        internal static ObjectId Next(Database database)
        {
            return new ObjectId(database, Interlocked.Increment(ref sLastNumber));
        }

        public static ObjectId Null { get { return default(ObjectId); } }

        public bool IsNull { get { return mNumber == 0; } }
        public Database Database { get { return mDatabase; } }
        public bool IsErased { get { return mDatabase?.Find(this)?.IsErased ?? false; } }

        /// <summary>Opens the object through the database's newest transaction.</summary>
        public DBObject GetObject(OpenMode mode) { return mDatabase.TransactionManager.TopTransaction.GetObject(this, mode); }

        public bool Equals(ObjectId other) { return mNumber == other.mNumber; }
        public override bool Equals(object obj) { return obj is ObjectId other && Equals(other); }
        public override int GetHashCode() { return mNumber.GetHashCode(); }
        public override string ToString() { return "(" + mNumber + ")"; }
        public static bool operator ==(ObjectId left, ObjectId right) { return left.Equals(right); }
        public static bool operator !=(ObjectId left, ObjectId right) { return !left.Equals(right); }
    }

    public class ObjectIdCollection : IEnumerable
    {
        private readonly List<ObjectId> mIds = new List<ObjectId>();

        public int Count { get { return mIds.Count; } }
        public ObjectId this[int index] { get { return mIds[index]; } }
        public int Add(ObjectId id) { mIds.Add(id); return mIds.Count - 1; }
        public IEnumerator GetEnumerator() { return mIds.GetEnumerator(); }
    }

    public class Database : IDisposable
    {
        private readonly Dictionary<ObjectId, DBObject> mObjects = new Dictionary<ObjectId, DBObject>();

        /// <summary>
        /// buildDefaultDrawing gives the tables of a new drawing: the model and paper space blocks
        /// and layer "0"; without it the tables are empty (as before a file is read).
        /// </summary>
        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            // The noDocument argument is ignored here; in AutoCAD, false ties the new database to
            // the current document.
            TransactionManager = new TransactionManager(this);
            BlockTable blocks = new BlockTable();
            LayerTable layers = new LayerTable();
            BlockTableId = Add(blocks);
            LayerTableId = Add(layers);
            // A default drawing here holds only these three records, while AutoCAD's also fills
            // its other tables, such as text styles and linetypes.
            if (buildDefaultDrawing)
            {
                blocks.Add(new BlockTableRecord { Name = BlockTableRecord.ModelSpace });
                blocks.Add(new BlockTableRecord { Name = BlockTableRecord.PaperSpace });
                layers.Add(new LayerTableRecord { Name = "0" });
            }
        }

        public TransactionManager TransactionManager { get; }
        public ObjectId BlockTableId { get; }
        public ObjectId LayerTableId { get; }

        internal ObjectId Add(DBObject obj)
        {
            lock (mObjects)
            {
                obj.ObjectId = ObjectId.Next(this);
                obj.Database = this;
                mObjects.Add(obj.ObjectId, obj);
                return obj.ObjectId;
            }
        }

        internal DBObject Find(ObjectId id)
        {
            lock (mObjects)
                return mObjects.TryGetValue(id, out DBObject obj) ? obj : null;
        }

        internal IEnumerable<DBObject> Objects
        {
            get { lock (mObjects) return mObjects.Values.ToList(); }
        }

        /// <summary>
        /// These four throw NotImplementedException here, while AutoCAD copies objects between
        /// databases and writes or reads DWG files.
        /// </summary>
        public void Wblock(Database outputDatabase, ObjectIdCollection outObjIds, Point3d basePoint, DuplicateRecordCloning cloning) { throw new NotImplementedException(); }
        public void SaveAs(string fileName, DwgVersion version) { throw new NotImplementedException(); }
        public void ReadDwgFile(string fileName, FileShare fileSharing, bool allowCPConversion, string password) { throw new NotImplementedException(); }
        public void WblockCloneObjects(ObjectIdCollection identifiers, ObjectId id, IdMapping mapping, DuplicateRecordCloning cloning, bool deferTranslation) { throw new NotImplementedException(); }

        public void Dispose() { }
    }

    public class TransactionManager
    {
        private readonly Database mDatabase;
        private readonly List<Transaction> mOpen = new List<Transaction>();

        internal TransactionManager(Database database) { mDatabase = database; }

        public Transaction TopTransaction { get { lock (mOpen) return mOpen.LastOrDefault(); } }

        public Transaction StartTransaction()
        {
            Transaction transaction = new Transaction(this);
            lock (mOpen)
                mOpen.Add(transaction);
            return transaction;
        }

        /// <summary>
        /// Throws here, while AutoCAD's opens the object through the top transaction.
        /// </summary>
        public DBObject GetObject(ObjectId id, OpenMode mode) { throw new NotImplementedException(); }

        internal void End(Transaction transaction)
        {
            lock (mOpen)
                mOpen.Remove(transaction);
        }
    }

    /// <summary>
    /// Hands out the database's own objects, which stay readable after the transaction ends. There
    /// is no undo here: what a transaction changed stays even when it is disposed uncommitted.
    /// </summary>
    public class Transaction : IDisposable
    {
        private readonly TransactionManager mManager;

        internal Transaction(TransactionManager manager) { mManager = manager; }

        public DBObject GetObject(ObjectId id, OpenMode mode) { return GetObject(id, mode, false); }

        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased)
        {
            // The open mode is ignored: an object opened for read can be changed here, where
            // AutoCAD throws eNotOpenForWrite.
            DBObject obj = id.Database?.Find(id);
            // A missing or erased object gives an InvalidOperationException here, not AutoCAD's
            // Autodesk.AutoCAD.Runtime.Exception, so handlers that catch only that type miss it.
            if (obj == null || (obj.IsErased && !openErased))
                throw new InvalidOperationException("eWasErased or no object: " + id);
            return obj;
        }

        /// <summary>The stand-in has no layers, so nothing is ever locked.</summary>
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayers) { return GetObject(id, mode, openErased); }

        /// <summary>The object already belongs to the database once it is appended or added to a table.</summary>
        public void AddNewlyCreatedDBObject(DBObject obj, bool add) { }

        public void Commit() { mManager.End(this); }

        public void Dispose() { mManager.End(this); }
    }

    public class DBObject : IDisposable
    {
        public ObjectId ObjectId { get; internal set; }
        public ObjectId Id { get { return ObjectId; } }
        public ObjectId OwnerId { get; internal set; }
        public Database Database { get; internal set; }
        public bool IsErased { get; private set; }

        public void UpgradeOpen() { }
        public void Erase() { IsErased = true; }
        public void Dispose() { }
    }

    public class Entity : DBObject
    {
        public string Layer { get; set; } = "0";
    }

    public class SymbolTableRecord : DBObject
    {
        public string Name { get; set; }
    }

    /// <summary>Records by name; names compare without case, as in AutoCAD.</summary>
    public class SymbolTable : DBObject, IEnumerable
    {
        private readonly List<ObjectId> mRecords = new List<ObjectId>();

        public bool Has(string key) { return Find(key) != null; }

        public ObjectId this[string key]
        {
            get
            {
                SymbolTableRecord record = Find(key);
                // An unknown name gives KeyNotFoundException here, not the
                // Autodesk.AutoCAD.Runtime.Exception that AutoCAD throws.
                if (record == null)
                    throw new KeyNotFoundException("eKeyNotFound: " + key);
                return record.ObjectId;
            }
        }

        public ObjectId Add(SymbolTableRecord value)
        {
            // A duplicate name gives ArgumentException here, where AutoCAD throws its own
            // Runtime.Exception with eDuplicateRecordName.
            if (String.IsNullOrEmpty(value.Name) || Has(value.Name))
                throw new ArgumentException("eDuplicateRecordName or eInvalidInput: " + value.Name);
            Database.Add(value);
            value.OwnerId = ObjectId;
            mRecords.Add(value.ObjectId);
            return value.ObjectId;
        }

        private SymbolTableRecord Find(string key)
        {
            return mRecords.Select(id => (SymbolTableRecord)Database.Find(id))
                .FirstOrDefault(r => !r.IsErased && String.Equals(r.Name, key, StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerator GetEnumerator() { return mRecords.ToList().GetEnumerator(); }
    }

    public class BlockTable : SymbolTable { }

    public class LayerTable : SymbolTable { }

    public class LayerTableRecord : SymbolTableRecord
    {
        public Color Color { get; set; }
        public bool IsLocked { get; set; }
    }

    public class BlockTableRecord : SymbolTableRecord, IEnumerable
    {
        public static readonly string ModelSpace = "*Model_Space";
        public static readonly string PaperSpace = "*Paper_Space";
        private readonly List<ObjectId> mEntities = new List<ObjectId>();

        public bool IsLayout
        {
            get { return Name.StartsWith(ModelSpace, StringComparison.OrdinalIgnoreCase) || Name.StartsWith(PaperSpace, StringComparison.OrdinalIgnoreCase); }
        }

        /// <summary>Blocks AutoCAD names itself (*U1, *D2, ...) other than the layouts.</summary>
        public bool IsAnonymous { get { return Name.StartsWith("*") && !IsLayout; } }

        /// <summary>No external references are attached in this stand-in.</summary>
        public bool IsDependent { get { return false; } }
        public bool IsFromExternalReference { get { return false; } }

        public bool HasPreviewIcon { get { return PreviewIcon != null; } }
        public System.Drawing.Bitmap PreviewIcon { get; set; }

        public ObjectId AppendEntity(Entity entity)
        {
            // Appending the same entity a second time gives it a new ObjectId and lists it twice
            // here, where AutoCAD throws eAlreadyInDb.
            Database.Add(entity);
            entity.OwnerId = ObjectId;
            mEntities.Add(entity.ObjectId);
            return entity.ObjectId;
        }

        /// <summary>The live references of this block anywhere in its database.</summary>
        public ObjectIdCollection GetBlockReferenceIds(bool directOnly, bool forceValidity)
        {
            // Both arguments are ignored: only references that point straight at this block are
            // listed, as AutoCAD does with directOnly true; with false AutoCAD also lists
            // references to blocks that nest this one.
            ObjectIdCollection ids = new ObjectIdCollection();
            foreach (BlockReference reference in Database.Objects.OfType<BlockReference>())
                if (!reference.IsErased && reference.BlockTableRecord == ObjectId && !reference.OwnerId.IsNull)
                    ids.Add(reference.ObjectId);
            return ids;
        }

        public IEnumerator GetEnumerator() { return mEntities.ToList().GetEnumerator(); }
    }

    public class BlockReference : Entity
    {
        public BlockReference(Point3d position, ObjectId blockTableRecord)
        {
            Position = position;
            BlockTableRecord = blockTableRecord;
        }

        public Point3d Position { get; set; }
        public ObjectId BlockTableRecord { get; set; }
        public AttributeCollection AttributeCollection { get { throw new NotImplementedException(); } }
        public Matrix3d BlockTransform { get { throw new NotImplementedException(); } }
    }

    public class AttributeCollection : IEnumerable
    {
        public ObjectId AppendAttribute(AttributeReference attributeToAdd) { throw new NotImplementedException(); }
        public IEnumerator GetEnumerator() { throw new NotImplementedException(); }
    }

    public class DBText : Entity
    {
        public Point3d Position { get; set; }
        public string TextString { get; set; }
    }

    public class AttributeDefinition : DBText
    {
        public string Tag { get; set; }
        public bool Invisible { get; set; }
        public bool Constant { get; set; }
    }

    public class AttributeReference : DBText
    {
        public string Tag { get; set; }
        public void SetAttributeFromBlock(AttributeDefinition attributeDefinition, Matrix3d transform) { throw new NotImplementedException(); }
    }
}
