/*
 * Runs a fixed sequence of checks against Surface: loading a TIN from an embedded LandXML string,
 * elevation queries, draping, triangulation with and without breaklines, sections, contours, a
 * LandXML round trip and range helpers. Each check goes through the local Report function, which
 * counts passes and failures and appends a tagged line. Run then appends a summary line and sets
 * allPassed only when no check failed. Every input point lies on z = x + 2y, so most expected
 * values come from PlaneZ: any correct interpolation must reproduce that plane. Surface s, loaded
 * from the string, feeds sections 1–4, 6 and 7, and s2, built from a point cloud, feeds 5, 8 and
 * 9.
 */
using System;
using System.Collections.Generic;
using Geometry;
using Point = Geometry.Point;   // disambiguate from System.Drawing.Point

namespace ElbeRel.Surfaces
{
    /// <summary>
    /// Self-test for the TIN/Surface module. Returns one report line per
    /// check; PASS means the surface core works end to end.
    /// </summary>
    public static class SurfaceSelfTest
    {
        // A unit-slope test surface: z = x + 2y, so the section gradient
        // should be 2 everywhere and contour levels are the line x+2y=const.
        private const string LandXml =
            "<LandXML xmlns=\"http://www.landxml.org/schema/LandXML-1.2\">" +
            "<Surface name=\"t\"><Definition surfType=\"TIN\"><Pnts>" +
            "<P id=\"1\">1 2 5</P>" +    // x=1,y=2
            "<P id=\"2\">8 2 12</P>" +   // x=8,y=2
            "<P id=\"3\">8 9 26</P>" +   // x=8,y=9
            "<P id=\"4\">1 9 19</P>" +   // x=1,y=9
            "</Pnts><Faces><F>1 2 3</F><F>1 3 4</F></Faces></Definition></Surface></LandXML>";

        /// <summary>Runs every check; returns the report lines and whether all passed.</summary>
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            var lines = new List<string>();
            int pass = 0, fail = 0;
            // A failed check is counted and logged like a pass, and later checks still run.
            void Report(string label, bool ok, string detail = "")
            {
                if (ok) pass++; else fail++;
                // The detail text, such as the value actually obtained, follows two spaces only
                // when it is non-empty.
                lines.Add((ok ? "[PASS] " : "[FAIL] ") + label + (detail == "" ? "" : "  " + detail));
            }

            // 1 -- load a known LandXML surface.
            var s = new Surface();
            Report("FromLandXmlString loads", s.FromLandXmlString(LandXml));
            Report("2 triangles", s.Triangles.Count == 2, "got " + s.Triangles.Count);
            // The bounding box spans the four corner points: x from 1 to 8 and y from 2 to 9.
            Report("global bbox",
                Near(s.MinX, 1) && Near(s.MaxX, 8) && Near(s.MinY, 2) && Near(s.MaxY, 9));
            // Expects malformed input to make the loader return false, not throw.
            Report("bad xml → false", new Surface().FromLandXmlString("<not landxml/>") == false);

            // 2 -- elevation query on the plane.
            double z = s.ElevationAt(3, 3, out bool found);
            // On the plane, (3,3) gives 3 + 2·3 = 9. This point lies below the diagonal y = x + 1,
            // so it falls in face 1-2-3.
            Report("ElevationAt(3,3) = 9", found && Near(z, PlaneZ(3, 3)), z.ToString());
            double z62 = s.ElevationAt(6, 4, out found);
            Report("ElevationAt(6,4) = 14", found && Near(z62, PlaneZ(6, 4)), z62.ToString());
            double z25 = s.ElevationAt(2.5, 6, out found);
            // (2.5,6) lies above the diagonal y = x + 1, so it exercises face 1-3-4: 2.5 + 12 =
            // 14.5.
            Report("ElevationAt(2.5,6) = 14.5 (other triangle)", found && Near(z25, PlaneZ(2.5, 6)), z25.ToString());
            // Only the found flag matters here; the returned elevation is discarded.
            _ = s.ElevationAt(100, 100, out found);
            Report("ElevationAt outside → not found", !found);

            // 3 -- raw triangle test.
            TinTriangle t0 = s.Triangles[0];
            // (5,2.5) lies inside face 1-2-3, so this passes only if Triangles[0] is that face,
            // the first one listed in the XML.
            Report("PointInTriangle2D inside", Surface.PointInTriangle2D(5, 2.5, t0));
            Report("InterpolateZ on plane", Near(Surface.InterpolateZ(5, 2.5, t0), PlaneZ(5, 2.5)));

            // 4 -- drape a polyline onto the surface.
            var poly = new CurveElement();
            poly.AppendVertXYB(2, 2.5);
            poly.AppendVertXYB(6, 4);
            // With step 0, only the polyline's own vertices are draped. The expected z values are
            // 2 + 5 + 0.005 = 7.005 and 6 + 8 + 0.005 = 14.005.
            Points drape = s.Drape(poly, step: 0, compensation: 0.005, defaultZ: 0);
            Report("drape (vertices): 2 points", drape.Point.Count == 2);
            Report("drape z = plane + compensação (0.005)",
                drape.Point.Count == 2 &&
                Near(drape.Point[0].z, PlaneZ(2, 2.5) + 0.005) &&
                Near(drape.Point[1].z, PlaneZ(6, 4) + 0.005),
                drape.Point.Count == 2 ? $"{drape.Point[0].z},{drape.Point[1].z}" : "");
            // The segment is about 4.27 long (√(4² + 1.5²)), so sampling at step 1 must add
            // interior points beyond the two ends.
            Points drapeStep = s.Drape(poly, step: 1, compensation: 0.005, defaultZ: 0);
            Report("drape (step): >2 sampled points", drapeStep.Point.Count > 2, "got " + drapeStep.Point.Count);
            bool stepOk = true;
            foreach (Point p in drapeStep.Point)
                if (!Near(p.z, PlaneZ(p.x, p.y) + 0.005)) { stepOk = false; break; }
            Report("drape (step): every sample z = plane + comp.", stepOk);
            var off = new CurveElement();
            off.AppendVertXYB(100, 100);
            off.AppendVertXYB(200, 200);
            // Both vertices lie outside the TIN, so the check expects defaultZ (-99); only the
            // first point's z is tested.
            Points dOff = s.Drape(off, step: 0, compensation: 0.005, defaultZ: -99);
            Report("drape off-surface → defaultZ", dOff.Point.Count == 2 && Near(dOff.Point[0].z, -99));

            // 5 -- triangulate a point cloud (10 points on the plane).
            var grid = new Points();
            // Four hull corners and six interior points, all lifted onto the plane by PlaneZ.
            foreach (var (gx, gy) in new[] {
                (0.0,0.0),(10.0,0.0),(10.0,10.0),(0.0,10.0), (3.0,2.0),(7.0,3.0),(5.0,5.0),(2.0,6.0),(8.0,7.0),(4.0,8.0) })
                grid.Point.Add(new Point(gx, gy, PlaneZ(gx, gy)));
            var s2 = new Surface();
            Report("FromPoints triangulates", s2.FromPoints(grid));
            // For n = 10 points with h = 4 on the hull, 2n − 2 − h = 20 − 2 − 4 = 14 triangles.
            Report("FromPoints: 14 triangles (Euler 2n-2-h)", s2.Triangles.Count == 14,
                "got " + s2.Triangles.Count);
            double z44 = s2.ElevationAt(4, 4, out bool f2);
            Report("FromPoints: elevation on plane", f2 && Near(z44, PlaneZ(4, 4)), z44.ToString());
            double z752 = s2.ElevationAt(7.5, 2.5, out bool f3);
            Report("FromPoints: elevation 2nd query", f3 && Near(z752, PlaneZ(7.5, 2.5)), z752.ToString());
            bool zKept = true;
            // Checks that triangulation keeps each input Z at every corner rather than recomputing
            // it.
            foreach (TinTriangle tr in s2.Triangles)
                if (!Near(tr.P1Z, tr.P1X + 2 * tr.P1Y) || !Near(tr.P2Z, tr.P2X + 2 * tr.P2Y) ||
                    !Near(tr.P3Z, tr.P3X + 2 * tr.P3Y)) { zKept = false; break; }
            Report("FromPoints: Z preserved on every corner", zKept);
            Report("FromPoints: <3 points → false",
                new Surface().FromPoints(new List<Point> { new Point(0, 0, 0), new Point(1, 1, 1) }) == false);
            // The cast makes a null argument select the Points overload.
            Report("FromPoints: null → false",
                new Surface().FromPoints((Points)null) == false);

            // 5b -- break lines: a breakline is an imposed edge. Quad
            // (0,0)-(6,1)-(12,0)-(6,-3): unconstrained Delaunay picks one diagonal;
            // forcing the OTHER one must flip it out and force the new one in.
            var quadPts = new List<Point> { PtXY(0, 0), PtXY(6, 1), PtXY(12, 0), PtXY(6, -3) };
            var sAB = new Surface();
            sAB.FromPoints(quadPts);
            // Tests both diagonals of the quad. The XOR below requires exactly one of them to be
            // present.
            bool unconstrained = HasEdge(sAB, 0, 0, 12, 0);            // picks one:
            bool other = HasEdge(sAB, 6, 1, 6, -3);                    //  exactly one
            Report("breakline: unconstrained quad has exactly one diagonal",
                unconstrained ^ other, $"A={unconstrained} B={other}");
            // forced is whichever diagonal the unconstrained triangulation left out, and old is
            // the one it chose. So the breakline must always remove an existing edge, whichever
            // way Delaunay went.
            var forced = unconstrained ? (ax: 6.0, ay: 1.0, bx: 6.0, by: -3.0) : (ax: 0.0, ay: 0.0, bx: 12.0, by: 0.0);
            var old = unconstrained ? (ax: 0.0, ay: 0.0, bx: 12.0, by: 0.0) : (ax: 6.0, ay: 1.0, bx: 6.0, by: -3.0);
            var blSets = new List<IEnumerable<Point>>
            {
                new List<Point> { PtXY(forced.ax, forced.ay), PtXY(forced.bx, forced.by) }
            };
            var sC = new Surface();
            Report("breakline: constrained triangulates",
                sC.FromPoints(quadPts, blSets));
            Report("breakline: forced diagonal now present",
                HasEdge(sC, forced.ax, forced.ay, forced.bx, forced.by));
            Report("breakline: old diagonal flipped out",
                !HasEdge(sC, old.ax, old.ay, old.bx, old.by));
            // Either diagonal splits the quad into triangles on the same plane, so (6,-0.5) must
            // still give 6 − 1 = 5.
            double z6m = sC.ElevationAt(6, -0.5, out bool f6);
            Report("breakline: Z still on plane", f6 && Near(z6m, PlaneZ(6, -0.5)), z6m.ToString());

            // 6 -- section profile along a straight line (2,5) → (7,5).
            // The line crosses the triangles' shared diagonal at station 2, so the
            // profile must have >= 3 points, every Z on z = station + 12 (VE=1).
            var line = new CurveElement();
            line.AppendVertXYB(2, 5);
            line.AppendVertXYB(7, 5);
            // Along this line, station X = x − 2 and z = x + 10, so the profile satisfies Y = X +
            // 12 when vertical exaggeration is 1.
            SurfaceSectionResult sec = s.GetSection(line, verticalExaggeration: 1.0, step: 0.0);
            Report("section: success", sec.Success);
            Report("section: ≥3 pts (incl. diagonal crossing)", sec.Profile.Vertices.Count >= 3,
                "got " + sec.Profile.Vertices.Count);
            // Each profile vertex must have a matching plan point, in the same count.
            Report("section: plan pts == profile pts",
                sec.PlanPoints.Point.Count == sec.Profile.Vertices.Count);
            var verts = sec.Profile.Vertices;
            // Profile vertices carry station in X and exaggerated elevation in Y; the start (2,5)
            // gives 12.
            Report("section: starts at (0, 12)",
                Near(verts[0].X, 0) && Near(verts[0].Y, PlaneZ(2, 5)),
                $"{verts[0].X},{verts[0].Y}");
            Report("section: ends at (5, 17)",
                Near(verts[^1].X, 5) && Near(verts[^1].Y, PlaneZ(7, 5)),
                $"{verts[^1].X},{verts[^1].Y}");
            // Section length is the plan length of the line, 7 − 2 = 5.
            Report("section: length = 5", Near(sec.Length, 5), sec.Length.ToString());
            bool profOk = true;
            foreach (Vertex v in verts)
                if (!Near(v.Y, v.X + 12.0)) { profOk = false; break; }   // VE=1: z = X + 12
            Report("section: every profile pt on z=station+12", profOk);
            // The diagonal y = x + 1 meets y = 5 at x = 4, which is station 2 with z = 4 + 10 =
            // 14.
            bool crossed = false;
            foreach (Vertex v in verts)
                if (Near(v.X, 2.0) && Near(v.Y, 14.0)) { crossed = true; break; }
            Report("section: diagonal crossing at station 2 captured", crossed);
            SurfaceSectionResult secVe = s.GetSection(line, verticalExaggeration: 2.0, step: 0.0);
            // With vertical exaggeration 2, the end elevations 12 and 17 become 24 and 34.
            Report("section: VE=2 doubles elevation", secVe.Profile.Vertices.Count >= 2 &&
                Near(secVe.Profile.Vertices[0].Y, 24) && Near(secVe.Profile.Vertices[^1].Y, 34));
            SurfaceSectionResult secStep = s.GetSection(line, verticalExaggeration: 1.0, step: 1.0);
            Report("section: step sampling >3 pts", secStep.Profile.Vertices.Count > 3,
                "got " + secStep.Profile.Vertices.Count);
            bool stepSamplesOk = true;
            foreach (Vertex v in secStep.Profile.Vertices)
                if (!Near(v.Y, v.X + 12.0, 1e-4)) { stepSamplesOk = false; break; }
            Report("section: step samples on z=station+12", stepSamplesOk);

            // 7 -- contour extraction on the plane (levels = x + 2y).
            List<Contour> contours = s.ToContours(interval: 5.0, baseElevation: 0.0);
            Report("contours: several levels", contours.Count >= 3, "got " + contours.Count);
            bool cPtsOk = true, cZOk = true;
            foreach (Contour c in contours)
                foreach (Points pl in c.Polylines)
                    foreach (Point p in pl.Point)
                    {
                        if (!Near(p.z, c.Elevation)) cZOk = false;
                        // Contour points must lie on the level line x + 2y = level, within 1e-4.
                        if (!Near(p.x + 2.0 * p.y, c.Elevation, 1e-4)) cPtsOk = false;
                    }
            Report("contours: every point z = its level", cZOk);
            Report("contours: every point on x+2y = level", cPtsOk);
            Contour c15 = null;
            foreach (Contour c in contours) if (Near(c.Elevation, 15.0)) { c15 = c; break; }
            Report("contours: level 15 present", c15 != null);
            // Level 15 crosses face 1-2-3 from (8,3.5) and face 1-3-4 to (1,7), meeting the
            // diagonal at about (4.33,5.33). The two segments must be joined into one polyline.
            Report("contours: level 15 = one joined polyline", c15 != null && c15.Polylines.Count == 1,
                c15 != null ? c15.Polylines.Count + " polylines" : "");
            // A zero interval and an empty Surface are both expected to yield no contours rather
            // than throw.
            Report("contours: interval ≤ 0 → empty", s.ToContours(0, 0).Count == 0);
            Report("contours: invalid surface → empty", new Surface().ToContours(5, 0).Count == 0);

            // 8 -- LandXML round trip (save then reload must be lossless).
            string xml = s2.ToLandXmlString("test");
            var s3 = new Surface();
            Report("ToLandXml: reloads", s3.FromLandXmlString(xml));
            Report("ToLandXml: same triangle count", s3.Triangles.Count == s2.Triangles.Count,
                $"{s3.Triangles.Count} vs {s2.Triangles.Count}");
            Report("ToLandXml: same point count", s3.DistinctVertexCount() == s2.DistinctVertexCount(),
                $"{s3.DistinctVertexCount()} vs {s2.DistinctVertexCount()}");
            double zRound = s3.ElevationAt(4, 4, out bool fRound);
            Report("ToLandXml: elevation preserved", fRound && Near(zRound, PlaneZ(4, 4)), zRound.ToString());

            // 9 -- query helpers.
            s2.ZRange(out double zMin, out double zMax);
            // The plane's lowest and highest cloud points are (0,0) → 0 and (10,10) → 30.
            Report("ZRange on plane TIN", Near(zMin, PlaneZ(0, 0)) && Near(zMax, PlaneZ(10, 10)),
                $"{zMin}..{zMax}");
            Report("DistinctVertexCount = 10", s2.DistinctVertexCount() == 10, s2.DistinctVertexCount().ToString());

            // allPassed depends only on the fail count; the summary line is appended after all
            // checks.
            allPassed = fail == 0;
            lines.Add($"---- {pass} passed, {fail} failed ----");
            return lines;
        }

        /// <summary>Absolute-tolerance comparison used by the checks above.</summary>
        internal static bool Near(double a, double b, double tol = 1e-6) => Math.Abs(a - b) <= tol;

        /// <summary>Plane z = x + 2y used by the checks above.</summary>
        internal static double PlaneZ(double x, double y) => x + 2.0 * y;

        /// <summary>True if the surface has an edge (undirected) A-B.</summary>
        internal static bool HasEdge(Surface s, double ax, double ay, double bx, double by)
        {
            // Matches in either direction, comparing plan positions with the Near tolerance of
            // 1e-6; Z is ignored.
            bool EdgeXY(double x1, double y1, double x2, double y2)
                => (SameXY(x1, y1, ax, ay) && SameXY(x2, y2, bx, by)) ||
                   (SameXY(x1, y1, bx, by) && SameXY(x2, y2, ax, ay));

            // Scans every triangle's three edges and stops at the first match, so a shared edge is
            // found through either neighbour.
            foreach (TinTriangle t in s.Triangles)
            {
                bool e1 = EdgeXY(t.P1X, t.P1Y, t.P2X, t.P2Y);
                bool e2 = EdgeXY(t.P2X, t.P2Y, t.P3X, t.P3Y);
                bool e3 = EdgeXY(t.P3X, t.P3Y, t.P1X, t.P1Y);
                if (e1 || e2 || e3) return true;
            }
            return false;
        }

        /// <summary>True if (x1,y1) and (x2,y2) are the same plan position.</summary>
        internal static bool SameXY(double x1, double y1, double x2, double y2)
            => Near(x1, x2) && Near(y1, y2);

        /// <summary>Local helper to build a Point at (x, y) on the test plane.</summary>
        internal static Point PtXY(double x, double y) => new Point(x, y, SurfaceSelfTest.PlaneZ(x, y));
    }
}
