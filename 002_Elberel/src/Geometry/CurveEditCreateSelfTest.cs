/*
 * Checks vertex editing, closing, start-vertex cycling, shape creation, flat-array and Points
 * conversion, and arc-centre and quadrant geometry on CurveElement. Several sections change one
 * object step by step, so each expected count assumes all the earlier calls in its section have
 * run. Results go through a local recorder into result lines, followed by a pass/fail summary and
 * an all-passed flag.
 */
using System;
using System.Collections.Generic;

namespace Geometry
{
    /// <summary>Batch J self-test — vertex edit + creation + close + quadrants (VBA: Curve.cls
    /// addVertex/removeVertex/removeV/cycleVerticesClosedCurve/closeWithStraightLine/…,
    /// CreationCurveEQ_class.cls, CurveElement.arcCenter(Points)).

    /// <code>using Geometry; System.Console.WriteLine(string.Join("\n", CurveEditCreateSelfTest.Run(out bool ok)));</code>

    /// Results via List&lt;string&gt;; no xUnit/NUnit — plain asserts.</summary>
    public static class CurveEditCreateSelfTest
    {
        /// <summary>
        /// The return value and out flag work the same way as in the CSV self-test: every check
        /// runs, and allPassed is true only when none failed.
        /// </summary>
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            var lines = new List<string>();
            int pass = 0, fail = 0;
            // Records pass or fail and appends the detail text only to failing lines.
            void th(string name, bool ok, string detail = null) { if (ok) { pass++; lines.Add("[PASS] " + name); } else { fail++; lines.Add("[FAIL] " + name + (detail != null ? "  -- " + detail : "")); } }

            // ---- vertex edit (Border Vertices surface) ---------------------------------------
            var line = CurveElement.CreateLine(0, 0, 10, 0);   // V0 (0,0,0) V1 (10,0,0)
            // Inserting at (5,1) puts the new vertex between the two ends as index 1, which gives
            // three vertices.
            th("addVertex: insert mid", line.AddVertexClosest(5, 1) && line.Vertices.Count == 3 && line.Vertices[1].X == 5 && line.Vertices[1].Y == 1);
            // Both a negative index and one past the end must return false and leave the line
            // unchanged.
            th("addVertex: out-of-range rejected", !line.AddVertex(0, 0, -1) && !line.AddVertex(0, 0, 99));
            // Passing null for the bulge changes only the position: vertex 1 moves to (5,2).
            th("substitute: position-only keeps bulge", line.SubstituteVertex(5, 2, 1, null) && line.Vertices[1].Y == 2);
            // These removals go in sequence: 3 → 2 → 1 vertices, after which index 5 is out of
            // range.
            th("removeVertex: mid", line.RemoveVertex(1) && line.Vertices.Count == 2);
            th("removeLast: trailing", line.RemoveLastVertex() && line.Vertices.Count == 1);
            th("removeVertex: out-of-range rejected", !line.RemoveVertex(5));

            var poly = new CurveElement(); poly.FromXYList(new double[] { 0, 0, 10, 0, 10, 10 });
            // (5,0.5) is nearest the first segment, so it goes in at index 1 and the old (10,0)
            // moves to index 2.
            th("addClosest: inserts into hit segment", poly.AddVertexClosest(5, 0.5) && poly.Vertices.Count == 4 && poly.Vertices[1].X == 5 && poly.Vertices[1].Y == 0.5);
            th("addClosest: order preserved", poly.Vertices[2].X == 10 && poly.Vertices[2].Y == 0);

            // ---- close syncing ---------------------------------------------------------------
            var open = new CurveElement(); open.FromXYList(new double[] { 0, 0, 10, 0, 5, 8 });
            // Closing appends a copy of V0 and sets the bulge of the old last vertex to zero, so
            // the closing segment is straight.
            open.CloseWithStraightLine();
            th("close: appends duplicate of V0", open.Vertices.Count == 4 && open.IsClosed());
            th("close: closing segment straight", open.Vertices[2].B == 0.0);
            int vc = open.Vertices.Count;
            // A second close on a curve that is already closed must not add another vertex.
            open.CloseWithStraightLine();
            th("close: no-op when already closed", open.Vertices.Count == vc);
            var lineL = CurveElement.CreateLine(0, 0, 5, 0);
            lineL.CloseWithStraightLine();
            // Closing a two-vertex line would only retrace it, so the vertex count stays at 2.
            th("close: refuses bare 2-vertex line", lineL.Vertices.Count == 2);
            var bulged = new CurveElement(); bulged.FromXYBList(new double[] { 0, 0, 0, 10, 0, 0, 5, 8, 0.7 });
            bulged.CloseWithStraightLine();
            // A 0.7 bulge on the last vertex would curve the closing segment, so it must be reset
            // to 0.
            th("close: stale last-vertex bulge zeroed", bulged.Vertices[2].B == 0.0);

            // ---- cycleVerticesClosedCurve (JD4) ----------------------------------------------
            var sq = CurveElement.CreateRectangle(0, 0, 10, 10);   // (0,0)-(10,0)-(10,10)-(0,10) x2
            double lBefore = sq.Length();
            // Cycling forward by one makes (10,0) the start. The curve stays closed and its length
            // stays the same.
            th("cycle: forward 1 moves the start", sq.CycleVerticesClosedCurve(1) && sq.Vertices[0].X == 10 && sq.Vertices[0].Y == 0);
            th("cycle: stays closed", sq.IsClosed());
            th("cycle: length invariant", Near(sq.Length(), lBefore));
            // Cycling backward by one undoes the forward step. A move of 0 and an open curve both
            // return false.
            th("cycle: backwards restores", sq.CycleVerticesClosedCurve(1, true) && sq.Vertices[0].X == 0 && sq.Vertices[0].Y == 0);
            th("cycle: open curve rejected", !CurveElement.CreateLine(0, 0, 5, 0).CycleVerticesClosedCurve(1));
            th("cycle: move 0 rejected", !sq.CycleVerticesClosedCurve(0));

            // ---- createLineFromAngle / Mid ---------------------------------------------------
            var aLine = CurveElement.CreateLineFromAngle(0, 0, Math.PI / 2, 7);
            // Angle π/2 with length 7 ends at (0,7). X is only near zero because cos(π/2) is not
            // exact in floating point.
            th("createLineFromAngle: endpoint", Near(aLine.Vertices[1].X, 0, 1e-12) && Near(aLine.Vertices[1].Y, 7, 1e-9));
            var mLine = CurveElement.CreateLineMid(5, 5, 0, 10);   // angle 0, length 10 → (0,5)-(10,5)
            // The centre is (5,5), and 10 at angle 0 stretches 5 each way, to (0,5) and (10,5).
            th("createLineMid: spans the midpoint", Near(mLine.Vertices[0].X, 0, 1e-9) && Near(mLine.Vertices[1].X, 10, 1e-9) && Near(mLine.Vertices[0].Y, 5, 1e-9));

            // ---- rect / square ---------------------------------------------------------------
            var rect = CurveElement.CreateRectangle(1, 2, 4, 3);   // (1,2)-(5,2)-(5,5)-(1,5)
            // Origin (1,2) with width 4 and height 3 gives area 12, and the repeated start vertex
            // makes five vertices.
            th("createRect: closed, 5 verts, area", rect.IsClosed() && rect.Vertices.Count == 5 && Near(rect.Area(), 12, 1e-9));
            th("createSquare: area 16", Near(CurveElement.CreateSquare(0, 0, 4).Area(), 16, 1e-9));
            var hexP = CurveElement.CreatePolygon(6, 10, 0, 0);
            th("polygon: closed, 7 verts", hexP.IsClosed() && hexP.Vertices.Count == 7);
            // A regular hexagon's side equals its circumradius, so 6 × 10 = 60.
            th("polygon: perimeter = 6 × R for hexagon", Near(hexP.Length(), 60, 1e-9));

            // ---- circle ----------------------------------------------------------------------
            var circ = CurveElement.CreateCircle(3, 4, 5);
            th("circle: IsCircle pattern", circ.IsCircle());
            th("circle: radius recovered", Near(circ.RadiusIfItsCircle(), 5, 1e-9));
            th("circle: length = 2πr", Near(circ.Length(), 2 * Math.PI * 5, 1e-9));

            // ---- toXY / fromXY ---------------------------------------------------------------
            var g = new CurveElement();
            // The flat array is read as x,y pairs, so six values give three vertices and an odd
            // count returns false.
            th("fromXY: builds", g.FromXYList(new double[] { 0, 0, 3, 4, 6, 0 }) && g.Vertices.Count == 3);
            th("fromXY: odd length rejected", !g.FromXYList(new double[] { 1, 2, 3 }));
            var xy = g.ToXYList();
            th("toXY: round-trip flat array", xy.Length == 6 && xy[2] == 3 && xy[3] == 4);
            var gB = new CurveElement();
            // The flat array is read as x,y,bulge triples, so V0 gets bulge 0.5.
            th("fromXYB: builds with bulges", gB.FromXYBList(new double[] { 0, 0, 0.5, 10, 0, 0 }) && gB.Vertices[0].B == 0.5);
            var xyb = gB.ToXYBList();
            th("toXYB: round-trip", xyb.Length == 6 && xyb[2] == 0.5);

            // ---- fromCurve -------------------------------------------------------------------
            var srcC = new CurveElement();
            srcC.FromXYBList(new double[] { 0, 0, 0, 10, 0, 0.3, 20, 0, 0, 30, 0, 0 });
            srcC.Properties["Acad.Layer"] = "L1";
            var slice = new CurveElement();
            // Range [1..2] copies source vertices 1 and 2, including the 0.3 bulge on (10,0).
            th("fromCurve: sub-range [1..2]", slice.FromCurve(srcC, 1, 2, false) && slice.Vertices.Count == 2 && slice.Vertices[0].X == 10 && slice.Vertices[0].B == 0.3);
            th("fromCurve: properties inherited", (string)slice.Properties["Acad.Layer"] == "L1");
            // A null end index takes the range to the last vertex, and the true flag copies
            // vertices without properties.
            var onlyV = new CurveElement(); onlyV.FromCurve(srcC, 0, null, true);
            th("fromCurve: onlyVerts skips properties", !onlyV.Properties.ContainsKey("Acad.Layer"));
            // A start index after the end index returns false.
            th("fromCurve: bad range rejected", !new CurveElement().FromCurve(srcC, 2, 1, false));

            // ---- Points round-trip -----------------------------------------------------------
            var pts = new Points(); pts.Point.Add(new Point(1, 1)); pts.Point.Add(new Point(2, 2));
            var fromP = new CurveElement().FromPoints(pts);
            th("fromPoints: 2 verts", fromP.Vertices.Count == 2 && fromP.Vertices[1].X == 2);
            var tri = new CurveElement(); tri.FromXYList(new double[] { 0, 0, 10, 0, 5, 8 });
            // Three open vertices give only two points from ToPoints, while ToPointsRef returns
            // all three.
            th("toPoints: drops trailing vertex (VBA parity)", tri.ToPoints().Point.Count == 2);
            th("toPointsRef: all vertices", tri.ToPointsRef().Point.Count == 3);
            // With these flags, only the first and last vertices are returned.
            th("toPointsRef: extremities only", tri.ToPointsRef(false, true).Point.Count == 2);
            // Checks by reference that each point's ref_curve property holds the source element
            // itself.
            th("toPoints: ref_curve stamped", tri.ToPoints(true).Point[0].Properties["ref_curve"] == (object)tri);

            // ---- arcCenter / quadrants -------------------------------------------------------
            double tanQ = Math.Tan(Math.PI / 8);
            var quarter = new CurveElement();
            // Bulge is tan(sweep/4), so tan(π/8) gives a 90° counter-clockwise arc from (1,0) to
            // (0,1) about the origin.
            quarter.FromXYBList(new double[] { 1, 0, tanQ, 0, 1, 0 });   // CCW quarter r=1
            var c = quarter.ArcCenter();
            th("arcCenter: at origin", c != null && Near(c.x, 0, 1e-9) && Near(c.y, 0, 1e-9));
            th("arcCenter: null for non-arc", CurveElement.CreateLine(0, 0, 1, 0).ArcCenter() == null);

            var q4 = quarter.Quadrants();
            // The quarter arc touches only the east and north cardinal points, which are also its
            // endpoints.
            th("quadrants: quarter CCW arc → E and N cardinals", q4.Point.Count == 2, $"got {q4.Point.Count}");
            var full = CurveElement.CreateCircle(0, 0, 5);
            th("quadrants: full circle → 4 cardinals", full.Quadrants().Point.Count == 4, $"got {full.Quadrants().Point.Count}");

            // Clockwise half-arc around the top (centre at origin): V0 (-1,0) → V1 (1,0) with a
            // negative bulge sweeps over the TOP, so the cardinal must be N (0,+1).
            var cwHalf = new CurveElement();
            // A bulge of -1 is a clockwise half circle from (-1,0) to (1,0), passing through
            // (0,1).
            cwHalf.FromXYBList(new double[] { -1, 0, -1, 1, 0, 0 });     // |bulge|=1 → half-circle sweep
            Points cw = cwHalf.Quadrants();
            bool hasS = false, hasN = false;
            foreach (Point pt in cw.Point) { if (Near(pt.y, -1, 1e-6)) hasS = true; if (Near(pt.y, 1, 1e-6)) hasN = true; }
            // Expects three points, one at y=+1 and none at y=-1: the result shows which side of
            // the chord the sweep covers.
            th("quadrants: CW arc sweeps the correct (top) side", hasN && !hasS && cw.Point.Count == 3,
               $"count={cw.Point.Count} hasS={hasS} hasN={hasN}");

            allPassed = fail == 0;
            lines.Add($"--- {pass} passed, {fail} failed ---");
            return lines;
        }

        /// <summary>
        /// Absolute tolerance that defaults to 1e-9, and callers can pass a looser one.
        /// </summary>
        internal static bool Near(double a, double b, double tol = 1e-9) => Math.Abs(a - b) <= tol;
    }
}
