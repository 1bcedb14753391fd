// Stand-in for the ARES (Teigha) .NET API: Teigha.DatabaseServices core (in-memory drawing database,
// handles, object ids, transactions, result buffers). No DWG file is read or written.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Teigha.DatabaseServices
{
    public enum OpenMode { ForRead, ForWrite, ForNotify }

    public enum DxfCode
    {
        Start = 0, Text = 1, LayerName = 8, Color = 62,
        ExtendedDataAsciiString = 1000, ExtendedDataRegAppName = 1001,
        ExtendedDataReal = 1040, ExtendedDataInteger16 = 1070, ExtendedDataInteger32 = 1071,
    }

    public enum LineWeight
    {
        ByLineWeightDefault = -3, ByBlock = -2, ByLayer = -1,
        LineWeight000 = 0, LineWeight013 = 13, LineWeight025 = 25, LineWeight030 = 30,
        LineWeight035 = 35, LineWeight050 = 50, LineWeight060 = 60, LineWeight100 = 100,
    }

    /// <summary>An object's permanent number in its drawing, shown in hexadecimal.</summary>
    public struct Handle
    {
        public Handle(long value) { Value = value; }
        public long Value { get; }
        public override string ToString() => Value.ToString("X");
    }

    /// <summary>Refers to one object of one database.</summary>
    public struct ObjectId : IEquatable<ObjectId>
    {
        internal ObjectId(Database db, long handle) { Database = db; _h = handle; }
        private readonly long _h;
        public static ObjectId Null => default(ObjectId);
        public Database Database { get; }
        public Handle Handle => new Handle(_h);
        public bool IsNull => _h == 0;
        public bool IsValid => !IsNull && Database != null && Database.Find(_h) != null;
        public bool IsErased => Database?.Find(_h)?.IsErased ?? false;
        /// <summary>The object itself (stand-in shortcut used by the host).</summary>
        public DBObject Object => Database?.Find(_h);
        public bool Equals(ObjectId o) => _h == o._h && (_h == 0 || Database == o.Database);
        public override bool Equals(object o) => o is ObjectId id && Equals(id);
        public override int GetHashCode() => _h.GetHashCode();
        public static bool operator ==(ObjectId a, ObjectId b) => a.Equals(b);
        public static bool operator !=(ObjectId a, ObjectId b) => !a.Equals(b);
        public override string ToString() => "(" + _h.ToString("X") + ")";
    }

    public sealed class ObjectIdCollection : IEnumerable<ObjectId>
    {
        private readonly List<ObjectId> _ids = new List<ObjectId>();
        public ObjectIdCollection() { }
        public ObjectIdCollection(ObjectId[] ids) { _ids.AddRange(ids); }
        public int Add(ObjectId id) { _ids.Add(id); return _ids.Count - 1; }
        public int Count => _ids.Count;
        public ObjectId this[int i] => _ids[i];
        public bool Contains(ObjectId id) => _ids.Contains(id);
        public IEnumerator<ObjectId> GetEnumerator() => _ids.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public struct TypedValue
    {
        public TypedValue(int typeCode, object value) { TypeCode = (short)typeCode; Value = value; }
        public short TypeCode { get; }
        public object Value { get; }
        public override string ToString() => "(" + TypeCode + "," + Value + ")";
    }

    /// <summary>A list of typed values (XData, Xrecord data, filters).</summary>
    public sealed class ResultBuffer : IDisposable, IEnumerable
    {
        private readonly List<TypedValue> _values = new List<TypedValue>();
        public ResultBuffer() { }
        public ResultBuffer(params TypedValue[] values) { _values.AddRange(values); }
        public void Add(TypedValue v) => _values.Add(v);
        public TypedValue[] AsArray() => _values.ToArray();
        public ResultBufferEnumerator GetEnumerator() => new ResultBufferEnumerator(_values);
        IEnumerator IEnumerable.GetEnumerator() => _values.GetEnumerator();
        public void Dispose() { }
    }

    public sealed class ResultBufferEnumerator : IEnumerator
    {
        private readonly List<TypedValue> _values;
        private int _i = -1;
        internal ResultBufferEnumerator(List<TypedValue> values) { _values = values; }
        public TypedValue Current => _values[_i];
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++_i < _values.Count;
        public void Reset() => _i = -1;
    }

    /// <summary>Gives out transactions of a database.</summary>
    public sealed class TransactionManager
    {
        private readonly Database _db;
        internal TransactionManager(Database db) { _db = db; }
        public Transaction StartTransaction() => new Transaction(_db);
        public Transaction TopTransaction => _db.Open.LastOrDefault();
    }

    /// <summary>
    /// Opens objects for read or write. Objects are live (no copies). Abort (Dispose without Commit) removes the
    /// objects the transaction added and restores what it erased; other field changes are not rolled back.
    /// </summary>
    public class Transaction : IDisposable
    {
        private readonly Database _db;
        private readonly List<DBObject> _added = new List<DBObject>();
        private readonly List<DBObject> _erased = new List<DBObject>();
        private bool _done;

        internal Transaction(Database db) { _db = db; db.Open.Add(this); }

        public DBObject GetObject(ObjectId id, OpenMode mode) => GetObject(id, mode, false);

        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased)
        {
            var o = id.Object;
            if (o == null) throw new InvalidOperationException("eNullObjectId: no object with id " + id);
            if (o.IsErased && !openErased) throw new InvalidOperationException("eWasErased: " + id);
            o.IsWriteEnabled = mode == OpenMode.ForWrite;
            o.Transaction = this;
            return o;
        }

        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (add && !_added.Contains(obj)) _added.Add(obj);
        }

        internal void Created(DBObject o) { if (!_added.Contains(o)) _added.Add(o); }
        internal void Erased(DBObject o) { if (!_erased.Contains(o)) _erased.Add(o); }

        public void Commit() { _done = true; _db.Open.Remove(this); }

        public void Abort()
        {
            if (_done) return;
            _done = true;
            _db.Open.Remove(this);
            foreach (var o in _added) _db.Remove(o);
            foreach (var o in _erased) o.IsErased = false;
        }

        public void Dispose() => Abort();
    }

    public sealed class OpenCloseTransaction : Transaction
    {
        public OpenCloseTransaction(Database db) : base(db) { }
    }

    /// <summary>One drawing: the object table keyed by handle, and the standard tables and dictionaries.</summary>
    public sealed class Database : IDisposable
    {
        private readonly Dictionary<long, DBObject> _objects = new Dictionary<long, DBObject>();
        private long _next = 0x10;
        internal readonly List<Transaction> Open = new List<Transaction>();

        public Database() : this(true, false) { }

        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            TransactionManager = new TransactionManager(this);
            var bt = new BlockTable(); BlockTableId = Add(bt);
            var lt = new LayerTable(); LayerTableId = Add(lt);
            var lts = new LinetypeTable(); LinetypeTableId = Add(lts);
            var nod = new DBDictionary(); NamedObjectsDictionaryId = Add(nod);
            foreach (var name in new[] { "ByBlock", "ByLayer", "Continuous" })
                lts.Add(new LinetypeTableRecord { Name = name });
            var zero = new LayerTableRecord { Name = "0" };
            lt.Add(zero);
            zero.LinetypeObjectId = lts["Continuous"];
            Clayer = zero.ObjectId;
            foreach (var name in new[] { BlockTableRecord.ModelSpace, BlockTableRecord.PaperSpace })
            {
                var btr = new BlockTableRecord { Name = name };
                bt.Add(btr);
                btr.DrawOrderTableId = Add(new DrawOrderTable { BlockId = btr.ObjectId });
            }
        }

        public TransactionManager TransactionManager { get; }
        public ObjectId BlockTableId { get; }
        public ObjectId LayerTableId { get; }
        public ObjectId LinetypeTableId { get; }
        public ObjectId NamedObjectsDictionaryId { get; }
        public ObjectId Clayer { get; set; }
        public string Filename { get; set; } = "";
        public ObjectId CurrentSpaceId => ((BlockTable)BlockTableId.Object)[BlockTableRecord.ModelSpace];

        public ObjectId GetObjectId(bool createIfNotFound, Handle h, int identifier) =>
            _objects.ContainsKey(h.Value) ? new ObjectId(this, h.Value) : ObjectId.Null;

        public bool TryGetObjectId(Handle h, out ObjectId id)
        {
            id = GetObjectId(false, h, 0);
            return !id.IsNull;
        }

        /// <summary>Every object that is not erased (stand-in: read by the host's LIST).</summary>
        public IEnumerable<DBObject> Objects => _objects.Values.Where(o => !o.IsErased);

        internal DBObject Find(long h) => _objects.TryGetValue(h, out var o) ? o : null;

        /// <summary>Gives the object a handle in this database (once) and returns its id.</summary>
        internal ObjectId Add(DBObject o)
        {
            if (o.Database == this) return o.ObjectId;
            long h = _next++;
            o.Database = this;
            o.ObjectId = new ObjectId(this, h);
            _objects[h] = o;
            Open.LastOrDefault()?.Created(o);
            return o.ObjectId;
        }

        internal void Remove(DBObject o)
        {
            _objects.Remove(o.ObjectId.Handle.Value);
            foreach (var owner in _objects.Values.OfType<IOwner>()) owner.Forget(o.ObjectId);
        }

        /// <summary>Stand-in: a .dwg file is opaque (no DWG reader); the drawing stays empty, only its preview is read.</summary>
        public void ReadDwgFile(string fileName, System.IO.FileShare share, bool allowCPConversion, string password)
        {
            if (!System.IO.File.Exists(fileName)) throw new System.IO.FileNotFoundException("eFileNotFound", fileName);
            Filename = fileName;
        }

        /// <summary>The preview image of the .dwg read (PNG or BMP entry of its preview section); null when it has none.</summary>
        public System.Drawing.Bitmap ThumbnailBitmap => DwgPreview.Read(Filename);

        /// <summary>Inserts the source drawing as the block definition <paramref name="blockName"/> (its model-space
        /// entities move over; a drawing read from a .dwg has none in the stand-in).</summary>
        public ObjectId Insert(string blockName, Database source, bool preserveSourceDatabase)
        {
            var bt = (BlockTable)BlockTableId.Object;
            var btr = new BlockTableRecord { Name = blockName };
            bt.Add(btr);
            btr.DrawOrderTableId = Add(new DrawOrderTable { BlockId = btr.ObjectId });
            foreach (var id in ((BlockTableRecord)source.CurrentSpaceId.Object).ToList())
            {
                var e = (Entity)id.Object;
                source.Remove(e);
                e.Database = null;
                btr.AppendEntity(e);
            }
            return btr.ObjectId;
        }

        public void Dispose() { }
    }

    /// <summary>A container that must drop an object removed by an aborted transaction.</summary>
    internal interface IOwner { void Forget(ObjectId id); }
}
