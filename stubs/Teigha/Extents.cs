// Stand-in for the ARES (Teigha) .NET API: entity extents (Entity.GeometricExtents), used by the reference placer.
// No kernel: a polyline's box is that of its vertices, a text's is its insertion point.
using System;
using System.Collections.Generic;
using System.Linq;
using Teigha.Geometry;

namespace Teigha.DatabaseServices
{
    public struct Extents3d
    {
        public Extents3d(Point3d min, Point3d max) { MinPoint = min; MaxPoint = max; }
        public Point3d MinPoint { get; private set; }
        public Point3d MaxPoint { get; private set; }

        public void AddExtents(Extents3d e)
        {
            MinPoint = new Point3d(Math.Min(MinPoint.X, e.MinPoint.X), Math.Min(MinPoint.Y, e.MinPoint.Y), Math.Min(MinPoint.Z, e.MinPoint.Z));
            MaxPoint = new Point3d(Math.Max(MaxPoint.X, e.MaxPoint.X), Math.Max(MaxPoint.Y, e.MaxPoint.Y), Math.Max(MaxPoint.Z, e.MaxPoint.Z));
        }

        /// <summary>The box of an entity's defining points; throws (eInvalidExtents) for one without them.</summary>
        internal static Extents3d Of(Entity e)
        {
            var pts = Points(e).ToList();
            if (pts.Count == 0) throw new InvalidOperationException("eInvalidExtents");
            return new Extents3d(new Point3d(pts.Min(p => p.X), pts.Min(p => p.Y), pts.Min(p => p.Z)),
                                 new Point3d(pts.Max(p => p.X), pts.Max(p => p.Y), pts.Max(p => p.Z)));
        }

        private static IEnumerable<Point3d> Points(Entity e)
        {
            switch (e)
            {
                case Circle c:
                    return new[] { new Point3d(c.Center.X - c.Radius, c.Center.Y - c.Radius, c.Center.Z), new Point3d(c.Center.X + c.Radius, c.Center.Y + c.Radius, c.Center.Z) };
                case Arc a:
                    // the ends, and each quadrant point the sweep passes
                    double sweep = a.EndAngle - a.StartAngle;
                    while (sweep <= 0) sweep += 2 * Math.PI;
                    var list = new List<Point3d> { a.StartPoint, a.EndPoint };
                    for (int q = 0; q < 4; q++)
                    {
                        double t = q * Math.PI / 2 - a.StartAngle;
                        while (t < 0) t += 2 * Math.PI;
                        if (t <= sweep) list.Add(new Point3d(a.Center.X + a.Radius * Math.Cos(q * Math.PI / 2), a.Center.Y + a.Radius * Math.Sin(q * Math.PI / 2), a.Center.Z));
                    }
                    return list;
                case Polyline pl: return Enumerable.Range(0, pl.NumberOfVertices).Select(pl.GetPoint3dAt);
                case Polyline3d p3: return p3.Points;
                // The box of the control points, which can be larger than the real extents of the
                // curve they define.
                case Spline sp: return Enumerable.Range(0, sp.NumControlPoints).Select(sp.GetControlPointAt);
                case Curve cv: return new[] { cv.StartPoint, cv.EndPoint };
                // A text's box is only its insertion point, unlike the real extents, which cover
                // the drawn characters.
                case DBText t: return new[] { t.Position };
                case DBPoint p: return new[] { p.Position };
                case BlockReference br:
                    var inner = (br.BlockTableRecord.Object as BlockTableRecord)?.Cast<ObjectId>().Select(i => i.Object as Entity)
                                .Where(x => x != null && !(x is AttributeDefinition)).SelectMany(Points) ?? Enumerable.Empty<Point3d>();
                    var m = br.BlockTransform;
                    return inner.Select(p => p.TransformBy(m)).Concat(br.AttributeCollection.Cast<ObjectId>().Select(i => i.Object).OfType<DBText>().Select(t => t.Position))
                                .DefaultIfEmpty(br.Position);
                default: return Enumerable.Empty<Point3d>();
            }
        }
    }
}
