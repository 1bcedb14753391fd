// Stand-in for the ARES (Teigha) .NET API: Teigha.DatabaseServices entities. There is no geometry kernel:
// curves keep their defining points, hatches/solids/regions keep what they were built from.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Teigha.Geometry;

namespace Teigha.DatabaseServices
{
    public abstract class Curve : Entity
    {
        public virtual Point3d StartPoint { get; set; }
        public virtual Point3d EndPoint { get; set; }
        public virtual bool Closed { get; set; }
    }

    public sealed class Line : Curve
    {
        public Line() { }
        public Line(Point3d start, Point3d end) { StartPoint = start; EndPoint = end; }
        public override string DxfName => "LINE";
        public override void TransformBy(Matrix3d m) { StartPoint = StartPoint.TransformBy(m); EndPoint = EndPoint.TransformBy(m); }
    }

    public sealed class Arc : Curve
    {
        public Arc() { }
        public Arc(Point3d center, double radius, double startAngle, double endAngle)
        { Center = center; Radius = radius; StartAngle = startAngle; EndAngle = endAngle; }
        public Point3d Center { get; set; }
        public double Radius { get; set; }
        public double StartAngle { get; set; }
        public double EndAngle { get; set; }
        public override Point3d StartPoint => At(StartAngle);
        public override Point3d EndPoint => At(EndAngle);
        private Point3d At(double a) => new Point3d(Center.X + Radius * Math.Cos(a), Center.Y + Radius * Math.Sin(a), Center.Z);
        public override string DxfName => "ARC";
        public override void TransformBy(Matrix3d m)
        {
            double rot = m.ZRotation;
            Center = Center.TransformBy(m); Radius *= m.XScale; StartAngle += rot; EndAngle += rot;
        }
    }

    public sealed class Circle : Curve
    {
        public Circle() { }
        /// <summary>
        /// The normal argument is ignored here, unlike the real Circle, which takes its plane from
        /// it; a circle built with a tilted normal keeps no tilt in this stub.
        /// </summary>
        public Circle(Point3d center, Vector3d normal, double radius) { Center = center; Radius = radius; }
        public Point3d Center { get; set; }
        public double Radius { get; set; }
        public override bool Closed => true;
        public override string DxfName => "CIRCLE";
        public override void TransformBy(Matrix3d m) { Center = Center.TransformBy(m); Radius *= m.XScale; }
    }

    /// <summary>A spline kept as its control points.</summary>
    public sealed class Spline : Curve
    {
        public Spline() { }
        public Spline(Point3dCollection controlPoints, int degree) { ControlPoints.AddRange(controlPoints); Degree = degree; }
        internal readonly List<Point3d> ControlPoints = new List<Point3d>();
        public int Degree { get; set; } = 3;
        public int NumControlPoints => ControlPoints.Count;
        public Point3d GetControlPointAt(int i) => ControlPoints[i];
        public override Point3d StartPoint => ControlPoints.FirstOrDefault();
        public override Point3d EndPoint => ControlPoints.LastOrDefault();
        public override string DxfName => "SPLINE";
        public override void TransformBy(Matrix3d m)
        { for (int i = 0; i < ControlPoints.Count; i++) ControlPoints[i] = ControlPoints[i].TransformBy(m); }
    }

    /// <summary>A lightweight 2D polyline: vertices with bulge and widths.</summary>
    public sealed class Polyline : Curve
    {
        private struct V { public Point2d P; public double Bulge, Sw, Ew; }
        private readonly List<V> _v = new List<V>();

        public Polyline() { }
        public Polyline(int vertices) { }

        public override string DxfName => "LWPOLYLINE";
        public int NumberOfVertices => _v.Count;
        public double Elevation { get; set; }
        public override bool Closed { get; set; }

        public void AddVertexAt(int index, Point2d p, double bulge, double startWidth, double endWidth) =>
            _v.Insert(index, new V { P = p, Bulge = bulge, Sw = startWidth, Ew = endWidth });

        public void RemoveVertexAt(int index) => _v.RemoveAt(index);
        public Point2d GetPoint2dAt(int i) => _v[i].P;
        public Point3d GetPoint3dAt(int i) => new Point3d(_v[i].P.X, _v[i].P.Y, Elevation);
        public double GetBulgeAt(int i) => _v[i].Bulge;
        public double GetStartWidthAt(int i) => _v[i].Sw;
        public double GetEndWidthAt(int i) => _v[i].Ew;
        public void SetPointAt(int i, Point2d p) { var v = _v[i]; v.P = p; _v[i] = v; }
        public void SetBulgeAt(int i, double b) { var v = _v[i]; v.Bulge = b; _v[i] = v; }

        /// <summary>The common width of every segment (0 when the widths differ).</summary>
        public double ConstantWidth
        {
            get => _v.Count > 0 && _v.All(v => v.Sw == _v[0].Sw && v.Ew == _v[0].Sw) ? _v[0].Sw : 0;
            set { for (int i = 0; i < _v.Count; i++) { var v = _v[i]; v.Sw = v.Ew = value; _v[i] = v; } }
        }

        public override Point3d StartPoint => _v.Count == 0 ? Point3d.Origin : GetPoint3dAt(0);
        public override Point3d EndPoint => _v.Count == 0 ? Point3d.Origin : GetPoint3dAt(Closed ? 0 : _v.Count - 1);

        /// <summary>
        /// Only the vertex positions move: Elevation stays as it was, whereas the real polyline's
        /// elevation follows a move along Z.
        /// </summary>
        public override void TransformBy(Matrix3d m)
        {
            for (int i = 0; i < _v.Count; i++)
            {
                var p = new Point3d(_v[i].P.X, _v[i].P.Y, Elevation).TransformBy(m);
                SetPointAt(i, new Point2d(p.X, p.Y));
            }
        }
    }

    public sealed class PolylineVertex3d : Entity
    {
        public PolylineVertex3d() { }
        public PolylineVertex3d(Point3d position) { Position = position; }
        public Point3d Position { get; set; }
        public override string DxfName => "VERTEX";
    }

    /// <summary>A 3D polyline: its vertices in order.</summary>
    public sealed class Polyline3d : Curve
    {
        internal readonly List<PolylineVertex3d> Vertices = new List<PolylineVertex3d>();
        public override string DxfName => "POLYLINE";
        public ObjectId AppendVertex(PolylineVertex3d v) { Vertices.Add(v); return Database?.Add(v) ?? ObjectId.Null; }
        public IEnumerable<Point3d> Points => Vertices.Select(v => v.Position);
        public override Point3d StartPoint => Vertices.Count == 0 ? Point3d.Origin : Vertices[0].Position;
        public override Point3d EndPoint => Vertices.Count == 0 ? Point3d.Origin : Vertices[Vertices.Count - 1].Position;
        public override void TransformBy(Matrix3d m) { foreach (var v in Vertices) v.Position = v.Position.TransformBy(m); }
    }

    public enum HatchPatternType { UserDefined, PreDefined, CustomDefined }

    [Flags]
    public enum HatchLoopTypes { Default = 0, External = 1, Polyline = 2, Derived = 4, Textbox = 8, Outermost = 16 }

    /// <summary>A hatch: its pattern and the boundary objects of each loop (no fill is computed).</summary>
    public sealed class Hatch : Entity
    {
        public override string DxfName => "HATCH";
        public HatchPatternType PatternType { get; private set; }
        public string PatternName { get; private set; } = "";
        public double PatternScale { get; set; } = 1;
        public double PatternAngle { get; set; }
        public bool Associative { get; set; }
        public List<ObjectIdCollection> Loops { get; } = new List<ObjectIdCollection>();
        public int NumberOfLoops => Loops.Count;
        public void SetHatchPattern(HatchPatternType type, string name) { PatternType = type; PatternName = name; }
        /// <summary>
        /// The loop type is dropped and only the boundary ids are kept, unlike the real Hatch,
        /// which records each loop's type.
        /// </summary>
        public void AppendLoop(HatchLoopTypes type, ObjectIdCollection ids) => Loops.Add(ids);
        /// <summary>
        /// Empty in this stub, so no fill is ever computed, whereas the real Hatch evaluates its
        /// pattern against the loops.
        /// </summary>
        public void EvaluateHatch(bool underEstimateNumLines) { }
    }

    public enum SweepOptionsAlignOption { NoAlignment, AlignSweepEntityToPath, TranslateSweepEntityToPath, TranslatePathToSweepEntity }

    public sealed class SweepOptions
    {
        public SweepOptionsAlignOption Align { get; internal set; }
        public Point3d BasePoint { get; internal set; }
        public bool Bank { get; internal set; }
    }

    public sealed class SweepOptionsBuilder
    {
        public SweepOptionsAlignOption Align { get; set; }
        public Point3d BasePoint { get; set; }
        public bool Bank { get; set; }
        public SweepOptions ToSweepOptions() => new SweepOptions { Align = Align, BasePoint = BasePoint, Bank = Bank };
    }

    /// <summary>A 3D solid, kept as the box size or the profile/path it was swept from.</summary>
    public sealed class Solid3d : Entity
    {
        public override string DxfName => "3DSOLID";
        public string Definition { get; private set; } = "";
        public void CreateBox(double x, double y, double z) => Definition = FormattableString.Invariant($"box {x}x{y}x{z}");
        /// <summary>
        /// The options are ignored and no solid is built, unlike the real call, which sweeps the
        /// profile along the path.
        /// </summary>
        public void CreateSweptSolid(Entity profile, Entity path, SweepOptions options) =>
            Definition = "swept " + profile?.DxfName + " along " + path?.DxfName;
        public override void TransformBy(Matrix3d m)
        {
            Point3d c = Point3d.Origin.TransformBy(m);
            Definition += FormattableString.Invariant($" moved to {c.X:0.###},{c.Y:0.###},{c.Z:0.###}");
        }
    }

    /// <summary>A region, kept as the closed curve it was made from.</summary>
    public sealed class Region : Entity
    {
        public override string DxfName => "REGION";
        public Curve Boundary { get; private set; }

        public static DBObjectCollection CreateFromCurves(DBObjectCollection curves)
        {
            var r = new DBObjectCollection();
            // Each curve must be closed on its own, and others are skipped; the real call joins
            // connected open curves into one region.
            foreach (var c in curves.OfType<Curve>().Where(c => c.Closed || c.StartPoint.DistanceTo(c.EndPoint) < 1e-9))
                r.Add(new Region { Boundary = c });
            return r;
        }
    }

    public class DBText : Entity
    {
        public override string DxfName => "TEXT";
        public Point3d Position { get; set; }
        public string TextString { get; set; } = "";
        public double Height { get; set; } = 1;
        public double Rotation { get; set; }
        public override void TransformBy(Matrix3d m) { Position = Position.TransformBy(m); Rotation += m.ZRotation; }
    }

    public sealed class AttributeDefinition : DBText
    {
        public override string DxfName => "ATTDEF";
        public string Tag { get; set; } = "";
        public string Prompt { get; set; } = "";
        public bool Constant { get; set; }
        public bool Invisible { get; set; }
    }

    public sealed class AttributeReference : DBText
    {
        public override string DxfName => "ATTRIB";
        public string Tag { get; set; } = "";
        public bool Invisible { get; set; }

        public void SetAttributeFromBlock(AttributeDefinition def, Matrix3d blockTransform)
        {
            Tag = def.Tag; TextString = def.TextString; Height = def.Height; Invisible = def.Invisible;
            Position = def.Position.TransformBy(blockTransform);
            Rotation = def.Rotation + blockTransform.ZRotation;
            Layer = def.Layer;
        }
    }

    /// <summary>The attributes of one block reference.</summary>
    public sealed class AttributeCollection : IEnumerable<ObjectId>
    {
        private readonly BlockReference _owner;
        private readonly List<ObjectId> _ids = new List<ObjectId>();
        internal AttributeCollection(BlockReference owner) { _owner = owner; }
        public int Count => _ids.Count;
        public ObjectId this[int i] => _ids[i];

        public ObjectId AppendAttribute(AttributeReference a)
        {
            var id = (_owner.Database ?? throw new InvalidOperationException("eNoDatabase: append the block reference first")).Add(a);
            a.OwnerId = _owner.ObjectId;
            _ids.Add(id);
            return id;
        }

        public IEnumerator<ObjectId> GetEnumerator() => _ids.Where(i => !i.IsErased).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class DynamicBlockReferenceProperty
    {
        public string PropertyName { get; set; } = "";
        public object Value { get; set; }
    }

    public sealed class DynamicBlockReferencePropertyCollection : List<DynamicBlockReferenceProperty> { }

    /// <summary>An insert of a block definition: position, rotation, scale and attributes.</summary>
    public sealed class BlockReference : Entity
    {
        public BlockReference(Point3d position, ObjectId blockTableRecord)
        {
            Position = position; BlockTableRecord = blockTableRecord;
            AttributeCollection = new AttributeCollection(this);
        }

        public override string DxfName => "INSERT";
        public Point3d Position { get; set; }
        public double Rotation { get; set; }
        public Scale3d ScaleFactors { get; set; } = new Scale3d(1);
        public ObjectId BlockTableRecord { get; }
        public string Name => (BlockTableRecord.Object as BlockTableRecord)?.Name ?? "";
        /// <summary>
        /// Fixed at false in this stub, whereas the real property is true for inserts of dynamic
        /// blocks.
        /// </summary>
        public bool IsDynamicBlock => false;
        public ObjectId DynamicBlockTableRecord => BlockTableRecord;
        public DynamicBlockReferencePropertyCollection DynamicBlockReferencePropertyCollection { get; } = new DynamicBlockReferencePropertyCollection();
        public AttributeCollection AttributeCollection { get; }

        /// <summary>Block space to world: scale, then rotate about Z, then move to the position.</summary>
        public Matrix3d BlockTransform
        {
            get
            {
                var origin = (BlockTableRecord.Object as BlockTableRecord)?.Origin ?? Point3d.Origin;
                // Only ScaleFactors.X is applied, as a uniform scale, unlike the real transform,
                // which scales each axis by its own factor; a reference with X=2, Y=1 comes out
                // twice as tall here.
                return Matrix3d.Displacement(Position - Point3d.Origin)
                     * Matrix3d.Rotation(Rotation, Vector3d.ZAxis, Point3d.Origin)
                     * Matrix3d.Scaling(ScaleFactors.X, Point3d.Origin)
                     * Matrix3d.Displacement(Point3d.Origin - origin);
            }
        }

        public override void TransformBy(Matrix3d m)
        {
            // A scaling transform moves Position but leaves ScaleFactors unchanged, unlike the
            // real reference, whose scale factors follow the transform.
            Position = Position.TransformBy(m); Rotation += m.ZRotation;
            foreach (var id in AttributeCollection) (id.Object as Entity)?.TransformBy(m);
        }
    }
}
