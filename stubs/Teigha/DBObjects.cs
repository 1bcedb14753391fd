// Stand-in for the ARES (Teigha) .NET API: Teigha.DatabaseServices objects, tables and dictionaries.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Teigha.Colors;
using Teigha.GraphicsInterface;

namespace Teigha.DatabaseServices
{
    /// <summary>Every object of a drawing: id, handle, extension dictionary and XData.</summary>
    public abstract class DBObject : Drawable, IDisposable
    {
        private List<TypedValue> _xdata = new List<TypedValue>();

        public ObjectId ObjectId { get; internal set; }
        public Handle Handle => ObjectId.Handle;
        public Database Database { get; internal set; }
        public ObjectId OwnerId { get; internal set; }
        public bool IsErased { get; internal set; }
        /// <summary>
        /// Objects start write-enabled here, unlike Teigha, where an object opened for read is not
        /// write-enabled until UpgradeOpen.
        /// </summary>
        public bool IsWriteEnabled { get; internal set; } = true;
        public ObjectId ExtensionDictionary { get; private set; }
        internal Transaction Transaction { get; set; }

        public void UpgradeOpen() => IsWriteEnabled = true;
        public void DowngradeOpen() => IsWriteEnabled = false;

        public void Erase() => Erase(true);

        public void Erase(bool erasing)
        {
            IsErased = erasing;
            if (erasing) Transaction?.Erased(this);
        }

        public void CreateExtensionDictionary()
        {
            if (!ExtensionDictionary.IsNull) return;
            var d = new DBDictionary();
            ExtensionDictionary = (Database ?? throw new InvalidOperationException("eNoDatabase")).Add(d);
            d.OwnerId = ObjectId;
        }

        /// <summary>All XData; setting replaces the groups of the applications it names (an empty group removes one).</summary>
        public ResultBuffer XData
        {
            get => _xdata.Count == 0 ? null : new ResultBuffer(_xdata.ToArray());
            set
            {
                if (value == null) return;
                var groups = Groups(value.AsArray());
                var mine = Groups(_xdata.ToArray());
                foreach (var g in groups)
                {
                    mine.RemoveAll(m => m[0].Value as string == g[0].Value as string);
                    if (g.Count > 1) mine.Add(g);
                }
                _xdata = mine.SelectMany(g => g).ToList();
            }
        }

        public ResultBuffer GetXDataForApplication(string app)
        {
            var g = Groups(_xdata.ToArray()).FirstOrDefault(x => string.Equals(x[0].Value as string, app, StringComparison.OrdinalIgnoreCase));
            return g == null ? null : new ResultBuffer(g.ToArray());
        }

        private static List<List<TypedValue>> Groups(TypedValue[] values)
        {
            var r = new List<List<TypedValue>>();
            foreach (var v in values)
            {
                if (v.TypeCode == (short)DxfCode.ExtendedDataRegAppName) r.Add(new List<TypedValue> { v });
                else if (r.Count > 0) r[r.Count - 1].Add(v);
            }
            return r;
        }

        /// <summary>
        /// Disposing does nothing here, while in Teigha it closes an object that was opened outside
        /// a transaction.
        /// </summary>
        public void Dispose() { }
    }

    /// <summary>A graphical object: layer, colour, linetype scale, lineweight.</summary>
    public abstract class Entity : DBObject
    {
        public string Layer { get; set; } = "";
        public Color Color { get; set; } = Color.FromColorIndex(ColorMethod.ByLayer, 256);
        public int ColorIndex
        {
            get => Color.ColorIndex;
            set => Color = Color.FromColorIndex(ColorMethod.ByAci, (short)value);
        }
        public string Linetype { get; set; } = "ByLayer";
        public double LinetypeScale { get; set; } = 1.0;
        public LineWeight LineWeight { get; set; } = LineWeight.ByLayer;
        public bool Visible { get; set; } = true;

        /// <summary>The DXF type name the selection filters match ("LWPOLYLINE", "LINE", ...).</summary>
        public abstract string DxfName { get; }

        /// <summary>
        /// An empty body here, while Teigha sets the layer, colour, linetype and other properties
        /// from the database's current values; in this stub only an empty Layer is filled in, by
        /// AppendEntity from Clayer.
        /// </summary>
        public void SetDatabaseDefaults() { }

        /// <summary>
        /// The base does nothing here, so an entity type without its own override keeps its
        /// geometry when transformed, unlike Teigha, where entities are transformed.
        /// </summary>
        public virtual void TransformBy(Geometry.Matrix3d m) { }
        public Extents3d GeometricExtents => Extents3d.Of(this);
    }

    public sealed class DBObjectCollection : IEnumerable<DBObject>, IDisposable
    {
        private readonly List<DBObject> _items = new List<DBObject>();
        public void Add(DBObject o) => _items.Add(o);
        public int Count => _items.Count;
        public DBObject this[int i] => _items[i];
        public IEnumerator<DBObject> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public void Dispose() { }
    }

    /// <summary>A named table (blocks, layers, linetypes): name -> record id.</summary>
    public abstract class SymbolTable : DBObject, IEnumerable<ObjectId>, IOwner
    {
        private readonly List<ObjectId> _ids = new List<ObjectId>();

        public bool Has(string name) => Find(name) != null;
        public bool Has(ObjectId id) => _ids.Contains(id);

        /// <summary>
        /// Misses and duplicates throw KeyNotFoundException and ArgumentException here, while
        /// Teigha reports them through its own runtime exception carrying an ErrorStatus such as
        /// eKeyNotFound.
        /// </summary>
        public ObjectId this[string name] =>
            Find(name)?.ObjectId ?? throw new KeyNotFoundException("eKeyNotFound: " + name);

        public ObjectId Add(SymbolTableRecord r)
        {
            if (Has(r.Name)) throw new ArgumentException("eDuplicateRecordName: " + r.Name);
            var id = (Database ?? throw new InvalidOperationException("eNoDatabase")).Add(r);
            r.OwnerId = ObjectId;
            _ids.Add(id);
            return id;
        }

        private SymbolTableRecord Find(string name) =>
            _ids.Select(i => i.Object as SymbolTableRecord)
                .FirstOrDefault(r => r != null && !r.IsErased && string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));

        void IOwner.Forget(ObjectId id) => _ids.Remove(id);
        public IEnumerator<ObjectId> GetEnumerator() => _ids.Where(i => !i.IsErased).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class SymbolTableRecord : DBObject
    {
        public string Name { get; set; } = "";
    }

    public sealed class BlockTable : SymbolTable { }
    public sealed class LayerTable : SymbolTable { }
    public sealed class LinetypeTable : SymbolTable { }

    public sealed class LinetypeTableRecord : SymbolTableRecord { }

    public sealed class LayerTableRecord : SymbolTableRecord
    {
        public Color Color { get; set; } = Color.FromColorIndex(ColorMethod.ByAci, 7);
        public bool IsLocked { get; set; }
        public bool IsFrozen { get; set; }
        public bool IsOff { get; set; }
        public bool IsPlottable { get; set; } = true;
        public ObjectId LinetypeObjectId { get; set; }
        public LineWeight LineWeight { get; set; } = LineWeight.ByLineWeightDefault;
    }

    /// <summary>A block definition (or model space): its entities in order.</summary>
    public sealed class BlockTableRecord : SymbolTableRecord, IEnumerable<ObjectId>, IOwner
    {
        public const string ModelSpace = "*Model_Space";
        public const string PaperSpace = "*Paper_Space";
        private readonly List<ObjectId> _ids = new List<ObjectId>();

        public Geometry.Point3d Origin { get; set; }
        public ObjectId DrawOrderTableId { get; internal set; }
        /// <summary>
        /// True for any name beginning with "*", anonymous blocks included, while Teigha's IsLayout
        /// is true only for model and paper space blocks.
        /// </summary>
        public bool IsLayout => Name.StartsWith("*", StringComparison.Ordinal);
        public bool HasAttributeDefinitions => _ids.Any(i => i.Object is AttributeDefinition);

        public ObjectId AppendEntity(Entity e)
        {
            var db = Database ?? throw new InvalidOperationException("eNoDatabase");
            var id = db.Add(e);
            e.OwnerId = ObjectId;
            if (string.IsNullOrEmpty(e.Layer)) e.Layer = ((LayerTableRecord)db.Clayer.Object)?.Name ?? "0";
            _ids.Add(id);
            (DrawOrderTableId.Object as DrawOrderTable)?.Append(id);
            return id;
        }

        /// <summary>Stand-in shortcut for the host's BLOCK command: moves an entity of another block into this one.</summary>
        public void MoveIn(Entity e)
        {
            if (e.OwnerId.Object is BlockTableRecord from)
            {
                ((IOwner)from).Forget(e.ObjectId);
                (from.DrawOrderTableId.Object as IOwner)?.Forget(e.ObjectId);
            }
            e.OwnerId = ObjectId;
            _ids.Add(e.ObjectId);
            (DrawOrderTableId.Object as DrawOrderTable)?.Append(e.ObjectId);
        }

        void IOwner.Forget(ObjectId id) => _ids.Remove(id);
        public IEnumerator<ObjectId> GetEnumerator() => _ids.Where(i => !i.IsErased).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>The drawing order of one block's entities (first drawn first).</summary>
    public sealed class DrawOrderTable : DBObject, IOwner
    {
        internal ObjectId BlockId;
        private readonly List<ObjectId> _order = new List<ObjectId>();
        internal void Append(ObjectId id) => _order.Add(id);

        public void MoveToBottom(ObjectIdCollection ids)
        {
            var moved = _order.Where(ids.Contains).ToList();
            _order.RemoveAll(ids.Contains);
            _order.InsertRange(0, moved);
        }

        public void MoveToTop(ObjectIdCollection ids)
        {
            var moved = _order.Where(ids.Contains).ToList();
            _order.RemoveAll(ids.Contains);
            _order.AddRange(moved);
        }

        /// <summary>
        /// The mask is ignored here and the kept order is returned for any value; in Teigha the
        /// mask, checked against SORTENTS, decides whether the sorted order applies.
        /// </summary>
        public ObjectIdCollection GetFullDrawOrder(byte honorSortentsMask) => new ObjectIdCollection(_order.Where(i => !i.IsErased).ToArray());
        void IOwner.Forget(ObjectId id) => _order.Remove(id);
    }

    public struct DBDictionaryEntry
    {
        public DBDictionaryEntry(string key, ObjectId value) { Key = key; Value = value; }
        public string Key { get; }
        public ObjectId Value { get; }
    }

    /// <summary>A dictionary of named objects (the named-objects dictionary, extension dictionaries).</summary>
    public sealed class DBDictionary : DBObject, IEnumerable<DBDictionaryEntry>, IOwner
    {
        private readonly List<DBDictionaryEntry> _entries = new List<DBDictionaryEntry>();

        public bool Contains(string key) => IndexOf(key) >= 0;
        public int Count => _entries.Count;

        public ObjectId GetAt(string key)
        {
            int i = IndexOf(key);
            if (i < 0) throw new KeyNotFoundException("eKeyNotFound: " + key);
            return _entries[i].Value;
        }

        public ObjectId SetAt(string key, DBObject value)
        {
            var id = (Database ?? throw new InvalidOperationException("eNoDatabase")).Add(value);
            value.OwnerId = ObjectId;
            int i = IndexOf(key);
            if (i >= 0) _entries[i] = new DBDictionaryEntry(key, id); else _entries.Add(new DBDictionaryEntry(key, id));
            return id;
        }

        /// <summary>
        /// Returns nothing here, while Teigha's Remove(string) returns the id of the removed
        /// object.
        /// </summary>
        public void Remove(string key) { int i = IndexOf(key); if (i >= 0) _entries.RemoveAt(i); }

        private int IndexOf(string key) =>
            _entries.FindIndex(e => string.Equals(e.Key, key, StringComparison.OrdinalIgnoreCase) && !e.Value.IsErased);

        void IOwner.Forget(ObjectId id) => _entries.RemoveAll(e => e.Value == id);
        public IEnumerator<DBDictionaryEntry> GetEnumerator() => _entries.Where(e => !e.Value.IsErased).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class Xrecord : DBObject
    {
        public ResultBuffer Data { get; set; }
    }

    /// <summary>A view: centre and size (in the stand-in, the editor's fixed current view).</summary>
    public sealed class ViewTableRecord : SymbolTableRecord
    {
        public Geometry.Point2d CenterPoint { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }
}
