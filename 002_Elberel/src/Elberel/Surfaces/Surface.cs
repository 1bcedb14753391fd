using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Geometry;
using Point = Geometry.Point;

namespace ElbeRel.Surfaces
{
    /// <summary>
    /// Terrain surface (TIN): LandXML read/write, Delaunay from points with forced breaklines, elevation lookup
    /// through a grid index, drape, sections and contours.
    /// </summary>
    public sealed class Surface
    {
        private const double Eps = 1e-9;
        private const string LandXmlNs = "http://www.landxml.org/schema/LandXML-1.2";

        public List<TinTriangle> Triangles = new List<TinTriangle>();
        public double MinX, MaxX, MinY, MaxY;

        private List<int>[] _cells;
        private int _nx, _ny;
        private double _cw, _ch;

        public bool IsValid => Triangles.Count > 0;

        public void AddTriangle(TinTriangle t)
        {
            double x0 = Math.Min(t.P1X, Math.Min(t.P2X, t.P3X)), x1 = Math.Max(t.P1X, Math.Max(t.P2X, t.P3X));
            double y0 = Math.Min(t.P1Y, Math.Min(t.P2Y, t.P3Y)), y1 = Math.Max(t.P1Y, Math.Max(t.P2Y, t.P3Y));
            if (Triangles.Count == 0) { MinX = x0; MaxX = x1; MinY = y0; MaxY = y1; }
            else { MinX = Math.Min(MinX, x0); MaxX = Math.Max(MaxX, x1); MinY = Math.Min(MinY, y0); MaxY = Math.Max(MaxY, y1); }
            Triangles.Add(t);
            _cells = null;
        }

        private void Clear()
        {
            Triangles.Clear();
            MinX = MaxX = MinY = MaxY = 0;
            _cells = null;
        }

        // ---- LandXML -------------------------------------------------------------------------------

        /// <summary>Reads the first TIN surface (Pnts "x y z" by id, Faces of three ids); false when there is none.</summary>
        public bool FromLandXmlString(string xml)
        {
            Clear();
            try
            {
                XElement surf = XDocument.Parse(xml).Descendants().FirstOrDefault(e => e.Name.LocalName == "Surface");
                XElement def = surf?.Elements().FirstOrDefault(e => e.Name.LocalName == "Definition");
                if (def == null) return false;
                var pts = new Dictionary<string, double[]>();
                foreach (XElement p in def.Descendants().Where(e => e.Name.LocalName == "P"))
                    pts[(string)p.Attribute("id") ?? ""] = Numbers(p.Value);
                foreach (XElement f in def.Descendants().Where(e => e.Name.LocalName == "F"))
                {
                    string[] ids = f.Value.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                    if (ids.Length < 3 || !pts.TryGetValue(ids[0], out double[] a) || !pts.TryGetValue(ids[1], out double[] b)
                        || !pts.TryGetValue(ids[2], out double[] c)) continue;
                    AddTriangle(new TinTriangle(a[0], a[1], a[2], b[0], b[1], b[2], c[0], c[1], c[2]));
                }
                return IsValid;
            }
            catch (Exception) { Clear(); return false; }
        }

        private static double[] Numbers(string s)
        {
            double[] v = s.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)
                          .Select(t => double.Parse(t, CultureInfo.InvariantCulture)).ToArray();
            return v.Length >= 3 ? v : new[] { v[0], v[1], 0d };
        }

        public bool FromLandXmlFile(string path)
        {
            try { return FromLandXmlString(File.ReadAllText(path)); }
            catch (Exception) { Clear(); return false; }
        }

        /// <summary>LandXML 1.2 with one TIN surface; corners are shared by id and written round-trip exact.</summary>
        public string ToLandXmlString(string name)
        {
            XNamespace ns = LandXmlNs;
            var pnts = new XElement(ns + "Pnts");
            var faces = new XElement(ns + "Faces");
            var ids = new Dictionary<(double, double, double), int>();
            string Id(double x, double y, double z)
            {
                if (!ids.TryGetValue((x, y, z), out int id))
                {
                    ids[(x, y, z)] = id = ids.Count + 1;
                    pnts.Add(new XElement(ns + "P", new XAttribute("id", id), R(x) + " " + R(y) + " " + R(z)));
                }
                return id.ToString(CultureInfo.InvariantCulture);
            }
            foreach (TinTriangle t in Triangles)
                faces.Add(new XElement(ns + "F", Id(t.P1X, t.P1Y, t.P1Z) + " " + Id(t.P2X, t.P2Y, t.P2Z) + " " + Id(t.P3X, t.P3Y, t.P3Z)));
            var doc = new XDocument(new XDeclaration("1.0", "utf-8", null),
                new XElement(ns + "LandXML", new XAttribute("version", "1.2"),
                    new XElement(ns + "Surfaces", new XElement(ns + "Surface", new XAttribute("name", name ?? ""),
                        new XElement(ns + "Definition", new XAttribute("surfType", "TIN"), pnts, faces)))));
            return doc.Declaration + Environment.NewLine + doc;
        }

        private static string R(double v) => v.ToString("R", CultureInfo.InvariantCulture);

        // ---- triangulation -------------------------------------------------------------------------

        public bool FromPoints(Points points) => points != null && FromPoints(points.Point, null);

        public bool FromPoints(List<Point> points) => FromPoints(points, null);

        /// <summary>
        /// Delaunay triangulation of the points (breakline vertices included); each breakline segment is then forced
        /// in as an edge by flipping the edges that cross it.
        /// </summary>
        public bool FromPoints(List<Point> points, List<IEnumerable<Point>> breaklines)
        {
            Clear();
            if (points == null) return false;
            var verts = new List<Point>();
            var index = new Dictionary<(double, double), int>();
            int Add(Point p)
            {
                if (!index.TryGetValue((p.x, p.y), out int i)) { index[(p.x, p.y)] = i = verts.Count; verts.Add(p); }
                return i;
            }
            foreach (Point p in points) if (p != null) Add(p);
            var constraints = new List<(int, int)>();
            foreach (IEnumerable<Point> line in breaklines ?? new List<IEnumerable<Point>>())
            {
                int prev = -1;
                foreach (Point p in line ?? Enumerable.Empty<Point>())
                {
                    if (p == null) continue;
                    int i = Add(p);
                    if (prev >= 0 && prev != i) constraints.Add((prev, i));
                    prev = i;
                }
            }
            if (verts.Count < 3) return false;

            var tris = new List<int[]>();
            try
            {
                var builder = new NetTopologySuite.Triangulate.DelaunayTriangulationBuilder();
                builder.SetSites(verts.Select(v => new NetTopologySuite.Geometries.Coordinate(v.x, v.y)).ToList());
                var all = builder.GetTriangles(new NetTopologySuite.Geometries.GeometryFactory());
                for (int g = 0; g < all.NumGeometries; g++)
                {
                    var c = all.GetGeometryN(g).Coordinates;
                    if (c.Length >= 3 && index.TryGetValue((c[0].X, c[0].Y), out int a)
                        && index.TryGetValue((c[1].X, c[1].Y), out int b) && index.TryGetValue((c[2].X, c[2].Y), out int d))
                        tris.Add(new[] { a, b, d });
                }
            }
            catch (Exception) { return false; }
            if (tris.Count == 0) return false;

            foreach ((int a, int b) in constraints) ForceEdge(tris, verts, a, b);
            foreach (int[] t in tris)
                AddTriangle(new TinTriangle(verts[t[0]].x, verts[t[0]].y, verts[t[0]].z, verts[t[1]].x, verts[t[1]].y,
                    verts[t[1]].z, verts[t[2]].x, verts[t[2]].y, verts[t[2]].z));
            return true;
        }

        /// <summary>Flips every edge that crosses a-b until a-b is an edge (Sloan); stops after a bounded number of tries.</summary>
        private static void ForceEdge(List<int[]> tris, List<Point> v, int a, int b)
        {
            var queue = new Queue<(int, int)>();
            var seen = new HashSet<(int, int)>();
            foreach (int[] t in tris)
                for (int k = 0; k < 3; k++)
                {
                    int u = Math.Min(t[k], t[(k + 1) % 3]), w = Math.Max(t[k], t[(k + 1) % 3]);
                    if (seen.Add((u, w)) && Crosses(v, u, w, a, b)) queue.Enqueue((u, w));
                }
            int guard = 100 * (tris.Count + 10);
            while (queue.Count > 0 && guard-- > 0)
            {
                (int u, int w) = queue.Dequeue();
                int i1 = -1, i2 = -1;
                for (int i = 0; i < tris.Count && i2 < 0; i++)
                    if (Array.IndexOf(tris[i], u) >= 0 && Array.IndexOf(tris[i], w) >= 0) { if (i1 < 0) i1 = i; else i2 = i; }
                if (i2 < 0) continue;
                int p = tris[i1].First(x => x != u && x != w), q = tris[i2].First(x => x != u && x != w);
                if (!Crosses(v, p, q, u, w)) { queue.Enqueue((u, w)); continue; }   // quad not convex: try later
                tris[i1] = new[] { p, q, u };
                tris[i2] = new[] { q, p, w };
                if (Crosses(v, p, q, a, b)) queue.Enqueue((p, q));
            }
        }

        /// <summary>True when segments u-w and a-b cross at a point inside both (shared ends do not count).</summary>
        private static bool Crosses(List<Point> v, int u, int w, int a, int b)
        {
            if (u == a || u == b || w == a || w == b) return false;
            double o1 = Orient(v[a], v[b], v[u]), o2 = Orient(v[a], v[b], v[w]);
            double o3 = Orient(v[u], v[w], v[a]), o4 = Orient(v[u], v[w], v[b]);
            return o1 * o2 < 0 && o3 * o4 < 0;
        }

        private static double Orient(Point a, Point b, Point c) => (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);

        // ---- elevation -----------------------------------------------------------------------------

        /// <summary>Buckets every triangle by its box into an nx-by-ny grid over the surface extent.</summary>
        public void BuildGridIndex(int nx, int ny)
        {
            _nx = Math.Max(1, nx); _ny = Math.Max(1, ny);
            _cw = (MaxX - MinX) / _nx; _ch = (MaxY - MinY) / _ny;
            if (_cw <= 0) _cw = 1;
            if (_ch <= 0) _ch = 1;
            _cells = new List<int>[_nx * _ny];
            for (int i = 0; i < Triangles.Count; i++)
            {
                TinTriangle t = Triangles[i];
                int cx0 = CellX(Math.Min(t.P1X, Math.Min(t.P2X, t.P3X)) - Eps), cx1 = CellX(Math.Max(t.P1X, Math.Max(t.P2X, t.P3X)) + Eps);
                int cy0 = CellY(Math.Min(t.P1Y, Math.Min(t.P2Y, t.P3Y)) - Eps), cy1 = CellY(Math.Max(t.P1Y, Math.Max(t.P2Y, t.P3Y)) + Eps);
                for (int cy = cy0; cy <= cy1; cy++)
                    for (int cx = cx0; cx <= cx1; cx++)
                        (_cells[cy * _nx + cx] ??= new List<int>()).Add(i);
            }
        }

        private int CellX(double x) => Math.Max(0, Math.Min(_nx - 1, (int)Math.Floor((x - MinX) / _cw)));
        private int CellY(double y) => Math.Max(0, Math.Min(_ny - 1, (int)Math.Floor((y - MinY) / _ch)));

        /// <summary>Z of the triangle under (x, y); found = false (and 0) outside the surface.</summary>
        public double ElevationAt(double x, double y, out bool found)
        {
            found = false;
            if (!IsValid || x < MinX - Eps || x > MaxX + Eps || y < MinY - Eps || y > MaxY + Eps) return 0;
            if (_cells == null)
            {
                int n = Math.Max(1, Math.Min(256, (int)Math.Sqrt(Triangles.Count)));
                BuildGridIndex(n, n);
            }
            List<int> cell = _cells[CellY(y) * _nx + CellX(x)];
            if (cell == null) return 0;
            foreach (int i in cell)
                if (PointInTriangle2D(x, y, Triangles[i]))
                {
                    found = true;
                    return InterpolateZ(x, y, Triangles[i]);
                }
            return 0;
        }

        /// <summary>True when (x, y) lies inside the triangle or on its border (plan view).</summary>
        public static bool PointInTriangle2D(double x, double y, TinTriangle t)
        {
            Bary(x, y, t, out double l1, out double l2, out double l3, out bool ok);
            return ok && l1 >= -Eps && l2 >= -Eps && l3 >= -Eps;
        }

        /// <summary>Z of the triangle's plane at (x, y).</summary>
        public static double InterpolateZ(double x, double y, TinTriangle t)
        {
            Bary(x, y, t, out double l1, out double l2, out double l3, out bool ok);
            return ok ? l1 * t.P1Z + l2 * t.P2Z + l3 * t.P3Z : t.P1Z;
        }

        private static void Bary(double x, double y, TinTriangle t, out double l1, out double l2, out double l3, out bool ok)
        {
            double d = (t.P2Y - t.P3Y) * (t.P1X - t.P3X) + (t.P3X - t.P2X) * (t.P1Y - t.P3Y);
            ok = d != 0;
            l1 = ok ? ((t.P2Y - t.P3Y) * (x - t.P3X) + (t.P3X - t.P2X) * (y - t.P3Y)) / d : 0;
            l2 = ok ? ((t.P3Y - t.P1Y) * (x - t.P3X) + (t.P1X - t.P3X) * (y - t.P3Y)) / d : 0;
            l3 = 1 - l1 - l2;
        }

        // ---- curves on the surface -----------------------------------------------------------------

        /// <summary>
        /// The curve's vertices (step &lt;= 0) or samples every <paramref name="step"/> with both ends, raised to the
        /// surface plus <paramref name="compensation"/>; points off the surface get <paramref name="defaultZ"/>.
        /// </summary>
        public Points Drape(CurveElement curve, double step, double compensation, double defaultZ)
        {
            var result = new Points();
            if (curve == null || !curve.IsValid) return result;
            IEnumerable<(double x, double y)> xy = step > 0
                ? curve.Divider(step, new DividerOptions { AddInitialPoint = true, AddFinalPoint = true }).Select(s => (s.X, s.Y))
                : curve.Vertices.Select(v => (v.X, v.Y));
            foreach ((double x, double y) in xy)
            {
                double z = ElevationAt(x, y, out bool found);
                result.Point.Add(new Point(x, y, found ? z + compensation : defaultZ));
            }
            return result;
        }

        /// <summary>
        /// Profile of the terrain under the cut: x = distance along the cut, y = elevation times the exaggeration.
        /// step &lt;= 0 samples the cut's vertices and every crossing with a triangle edge; else every step.
        /// </summary>
        public SurfaceSectionResult GetSection(CurveElement cut, double verticalExaggeration, double step)
        {
            var res = new SurfaceSectionResult();
            if (cut == null || !cut.IsValid || !IsValid) return res;
            res.Length = cut.Length();
            var samples = new List<(double m, double x, double y)>();
            if (step > 0)
                foreach (DividerSample s in cut.Divider(step, new DividerOptions { AddInitialPoint = true, AddFinalPoint = true }))
                    samples.Add((s.Measure, s.X, s.Y));
            else
            {
                List<Vertex> vs = cut.Tesselate(calculateMaxSegFromBoundingBox: true).Vertices;
                double acc = 0;
                for (int i = 0; i + 1 < vs.Count; i++)
                {
                    double ax = vs[i].X, ay = vs[i].Y, bx = vs[i + 1].X, by = vs[i + 1].Y;
                    double len = Math.Sqrt((bx - ax) * (bx - ax) + (by - ay) * (by - ay));
                    samples.Add((acc, ax, ay));
                    foreach (TinTriangle t in Triangles)
                    {
                        Cross(t.P1X, t.P1Y, t.P2X, t.P2Y); Cross(t.P2X, t.P2Y, t.P3X, t.P3Y); Cross(t.P3X, t.P3Y, t.P1X, t.P1Y);
                    }
                    acc += len;

                    void Cross(double px, double py, double qx, double qy)
                    {
                        double den = (bx - ax) * (qy - py) - (by - ay) * (qx - px);
                        if (den == 0) return;
                        double s = ((px - ax) * (qy - py) - (py - ay) * (qx - px)) / den;
                        double u = ((px - ax) * (by - ay) - (py - ay) * (bx - ax)) / den;
                        if (s > 0 && s < 1 && u >= 0 && u <= 1) samples.Add((acc + s * len, ax + s * (bx - ax), ay + s * (by - ay)));
                    }
                }
                samples.Add((acc, vs[vs.Count - 1].X, vs[vs.Count - 1].Y));
            }
            foreach ((double m, double x, double y) in samples.OrderBy(s => s.m))
            {
                double z = ElevationAt(x, y, out bool found);
                if (!found) continue;
                if (res.Profile.Vertices.Count > 0 && Math.Abs(res.Profile.LastVertex.X - m) < Eps) continue;
                res.Profile.AppendVertXYB(m, z * verticalExaggeration);
                res.PlanPoints.Point.Add(new Point(x, y, z));
            }
            res.Success = res.Profile.Vertices.Count >= 2;
            return res;
        }

        /// <summary>Contours every <paramref name="interval"/> from <paramref name="baseElevation"/>, one joined polyline per run.</summary>
        public List<Contour> ToContours(double interval, double baseElevation)
        {
            var result = new List<Contour>();
            if (interval <= 0 || !IsValid) return result;
            ZRange(out double zMin, out double zMax);
            for (long k = (long)Math.Ceiling((zMin - baseElevation) / interval); baseElevation + k * interval <= zMax; k++)
            {
                double level = baseElevation + k * interval;
                var segs = new List<((double, double) a, (double, double) b)>();
                foreach (TinTriangle t in Triangles)
                {
                    var c = new List<(double, double)>(2);
                    Edge(c, t.P1X, t.P1Y, t.P1Z, t.P2X, t.P2Y, t.P2Z, level);
                    Edge(c, t.P2X, t.P2Y, t.P2Z, t.P3X, t.P3Y, t.P3Z, level);
                    Edge(c, t.P3X, t.P3Y, t.P3Z, t.P1X, t.P1Y, t.P1Z, level);
                    if (c.Count == 2 && c[0] != c[1]) segs.Add((c[0], c[1]));
                }
                if (segs.Count == 0) continue;
                var contour = new Contour { Elevation = level };
                foreach (List<(double, double)> chain in Join(segs))
                {
                    var pl = new Points();
                    foreach ((double x, double y) in chain) pl.Point.Add(new Point(x, y, level));
                    contour.Polylines.Add(pl);
                }
                result.Add(contour);
            }
            return result;
        }

        /// <summary>Where the level crosses edge a-b (a corner counts as above when z &gt;= level); computed in one
        /// order per edge so both triangles of an edge give the same point.</summary>
        private static void Edge(List<(double, double)> c, double ax, double ay, double az, double bx, double by, double bz, double level)
        {
            if ((az >= level) == (bz >= level)) return;
            if (ax > bx || (ax == bx && ay > by)) { (ax, bx) = (bx, ax); (ay, by) = (by, ay); (az, bz) = (bz, az); }
            if (az == level) c.Add((ax, ay));
            else if (bz == level) c.Add((bx, by));
            else
            {
                double t = (level - az) / (bz - az);
                c.Add((ax + t * (bx - ax), ay + t * (by - ay)));
            }
        }

        /// <summary>Chains segments that share end points into polylines.</summary>
        private static List<List<(double, double)>> Join(List<((double, double) a, (double, double) b)> segs)
        {
            var ends = new Dictionary<(double, double), List<int>>();
            for (int i = 0; i < segs.Count; i++)
                foreach ((double, double) p in new[] { segs[i].a, segs[i].b })
                {
                    if (!ends.TryGetValue(p, out List<int> l)) ends[p] = l = new List<int>();
                    l.Add(i);
                }
            var used = new bool[segs.Count];
            var chains = new List<List<(double, double)>>();
            for (int i = 0; i < segs.Count; i++)
            {
                if (used[i]) continue;
                used[i] = true;
                var chain = new LinkedList<(double, double)>(new[] { segs[i].a, segs[i].b });
                for (int side = 0; side < 2; side++)
                    while (true)
                    {
                        (double, double) end = side == 0 ? chain.Last.Value : chain.First.Value;
                        int j = ends[end].FindIndex(k => !used[k]);
                        if (j < 0) break;
                        j = ends[end][j];
                        used[j] = true;
                        (double, double) next = segs[j].a == end ? segs[j].b : segs[j].a;
                        if (side == 0) chain.AddLast(next); else chain.AddFirst(next);
                    }
                chains.Add(chain.ToList());
            }
            return chains;
        }

        // ---- queries -------------------------------------------------------------------------------

        public void ZRange(out double min, out double max)
        {
            min = max = 0;
            if (!IsValid) return;
            min = double.MaxValue; max = double.MinValue;
            foreach (TinTriangle t in Triangles)
            {
                min = Math.Min(min, Math.Min(t.P1Z, Math.Min(t.P2Z, t.P3Z)));
                max = Math.Max(max, Math.Max(t.P1Z, Math.Max(t.P2Z, t.P3Z)));
            }
        }

        public int DistinctVertexCount()
        {
            var set = new HashSet<(double, double, double)>();
            foreach (TinTriangle t in Triangles)
            {
                set.Add((t.P1X, t.P1Y, t.P1Z)); set.Add((t.P2X, t.P2Y, t.P2Z)); set.Add((t.P3X, t.P3Y, t.P3Z));
            }
            return set.Count;
        }
    }
}
