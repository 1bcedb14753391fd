using System;
using Geometry;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using Curve = Teigha.DatabaseServices.Curve;

namespace ElbeRel.Ares
{
    /// <summary>
    /// Drawing curve &lt;-&gt; <see cref="CurveElement"/>: each vertex carries the bulge of the
    /// segment that starts at it; a closed curve repeats its first vertex at the end.
    /// </summary>
    public static class AresCurveConvert
    {
        /// <summary>World-space Line/Arc/Circle/Polyline/Polyline3d/Spline as a CurveElement; null when unreadable.</summary>
        public static CurveElement? FromObjectId(ObjectId id, Transaction tr)
        {
            if (id.IsNull) return null;
            DBObject obj = tr.GetObject(id, OpenMode.ForRead);
            CurveElement ce = new CurveElement();
            switch (obj)
            {
                case Polyline pl:
                    for (int i = 0; i < pl.NumberOfVertices; i++)
                    {
                        Point2d p = pl.GetPoint2dAt(i);
                        bool lastOpen = i == pl.NumberOfVertices - 1 && !pl.Closed;
                        ce.AppendVertXYB(p.X, p.Y, lastOpen ? 0.0 : pl.GetBulgeAt(i));
                    }
                    if (pl.Closed && pl.NumberOfVertices > 1)
                        ce.AppendVertXYB(pl.GetPoint2dAt(0).X, pl.GetPoint2dAt(0).Y);
                    break;
                case Line ln:
                    ce.AppendVertXYB(ln.StartPoint.X, ln.StartPoint.Y);
                    ce.AppendVertXYB(ln.EndPoint.X, ln.EndPoint.Y);
                    break;
                case Arc arc:
                    double sweep = arc.EndAngle - arc.StartAngle;
                    while (sweep <= 0) sweep += 2 * Math.PI;
                    while (sweep > 2 * Math.PI) sweep -= 2 * Math.PI;
                    ce.AppendVertXYB(arc.StartPoint.X, arc.StartPoint.Y, Math.Tan(sweep / 4));
                    ce.AppendVertXYB(arc.EndPoint.X, arc.EndPoint.Y);
                    break;
                case Circle c:
                    ce.AppendVertXYB(c.Center.X + c.Radius, c.Center.Y, 1.0);
                    ce.AppendVertXYB(c.Center.X - c.Radius, c.Center.Y, 1.0);
                    ce.AppendVertXYB(c.Center.X + c.Radius, c.Center.Y);
                    break;
                case Polyline3d p3:
                    foreach (Point3d p in p3.Points) ce.AppendVertXYB(p.X, p.Y);
                    break;
                case Spline sp:
                    // no kernel: the control polygon stands for the spline
                    for (int i = 0; i < sp.NumControlPoints; i++)
                        ce.AppendVertXYB(sp.GetControlPointAt(i).X, sp.GetControlPointAt(i).Y);
                    break;
                default:
                    return null;
            }
            return ce.IsValid ? ce : null;
        }

        /// <summary>Appends the element to the block as a polyline, registered with the transaction.</summary>
        public static ObjectId AppendTo(CurveElement ce, BlockTableRecord btr, Transaction tr)
        {
            Polyline pl = ToPolyline(ce);
            ObjectId id = btr.AppendEntity(pl);
            tr.AddNewlyCreatedDBObject(pl, true);
            return id;
        }

        /// <summary>An unattached polyline with the element's vertices and bulges (and the
        /// MarkingProps constant width when set); a repeated closing vertex becomes a closed polyline.</summary>
        public static Polyline ToPolyline(CurveElement ce)
        {
            Polyline pl = new Polyline();
            int n = ce.Vertices.Count;
            bool closed = n > 2 && ce.IsClosed(CurveElement.FloatPrecision);
            int count = closed ? n - 1 : n;
            double width = 0;
            if (ce.Properties.TryGetValue(ElbeRel.Cad.MarkingProps.ConstantWidthKey, out object w) && w != null)
                try { width = Convert.ToDouble(w, System.Globalization.CultureInfo.InvariantCulture); } catch { width = 0; }
            for (int i = 0; i < count; i++)
            {
                Vertex v = ce.Vertices[i];
                pl.AddVertexAt(i, new Point2d(v.X, v.Y), i == n - 1 ? 0.0 : v.B, width, width);
            }
            pl.Closed = closed;
            return pl;
        }
    }
}
