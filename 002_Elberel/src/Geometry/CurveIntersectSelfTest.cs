using System;
using System.Collections.Generic;

namespace Geometry
{
    /// <summary>
    /// Synthesized-fixture self-test for the curve intersection math (CurveElement.DoInt /
    /// Perpendicular / PerpendicularClosestOne, Curve.DoInt) and Curve.Contains. No project or
    /// data files needed — all fixtures are constructed programmatically. Each test adds a PASS/FAIL
    /// line; Run returns the line list followed by a summary.
    /// </summary>
    public static class CurveIntersectSelfTest
    {
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            var lines = new List<string>();
            int pass = 0, fail = 0;

            // ============ A — straight-line × straight-line, known intersection ============
            // L1: (0,0)→(10,10). L2: (0,10)→(10,0). Should meet at (5,5).
            {
                var L1 = new CurveElement(); L1.AppendVertXYB(0, 0, 0); L1.AppendVertXYB(10, 10, 0);
                var L2 = new CurveElement(); L2.AppendVertXYB(0, 10, 0); L2.AppendVertXYB(10, 0, 0);
                var pts = L1.DoInt(L2);
                T("line×line: 1 intersection", pts.Count == 1);
                if (pts.Count == 1) T("line×line: at (5,5)", Tp(pts[0], 5, 5));
            }

            // ============ B — parallel non-overlapping lines (no intersection) ============
            {
                var A = new CurveElement(); A.AppendVertXYB(0, 0, 0); A.AppendVertXYB(10, 0, 0);
                var B = new CurveElement(); B.AppendVertXYB(0, 5, 0); B.AppendVertXYB(10, 5, 0);
                T("parallel lines: 0 intersections", A.DoInt(B).Count == 0);
            }

            // ============ C — disjoint bboxes (bbox-prune path) ============
            {
                var A = new CurveElement(); A.AppendVertXYB(0, 0, 0); A.AppendVertXYB(1, 1, 0);
                var B = new CurveElement(); B.AppendVertXYB(5, 0, 0); B.AppendVertXYB(6, 1, 0);
                T("disjoint bboxes: bbox-prune short-circuits", A.DoInt(B).Count == 0);
            }

            // ============ D — straight-line × circle (bulge B=1 → semicircle arcs) ============
            // sl: vertical line x=0 from (0,-2) to (0,2). circ vertices (-1,0)→(1,0)→(-1,0) with B=1 → full circle.
            {
                var sl = new CurveElement(); sl.AppendVertXYB(0, -2, 0); sl.AppendVertXYB(0, 2, 0);
                var circ = new CurveElement();
                circ.AppendVertXYB(-1, 0, 1);
                circ.AppendVertXYB(1, 0, 1);
                circ.AppendVertXYB(-1, 0, 0);   // close the loop so the second arc is included
                var pts = sl.DoInt(circ);
                // Expect hits at (0,1) and (0,-1)
                T("line × circle: 2 intersections", pts.Count == 2, $"got {pts.Count}");
                if (pts.Count == 2)
                {
                    bool p1 = pts.Exists(p => Tp(p, 0, 1));
                    bool p2 = pts.Exists(p => Tp(p, 0, -1));
                    T("line × circle: hits (0, ±1)", p1 && p2);
                }
            }

            // ============ E — straight-line × arc with U=quarter sweep (sub-arc, not semicircle) ============
            // arc: vertex1=(10,0,U) → vertex2=(0,10,0) with B = tan(θ/4), θ=π/2 → tan(π/8) = 0.4142.
            //   Place L from (0,0) to (20,0); the arc endpoint at (10,0) is on the line so we expect
            //   exactly 1 hit at (10,0).
            {
                double U = Math.Tan(Math.PI / 8);
                var L = new CurveElement(); L.AppendVertXYB(0, 0, 0); L.AppendVertXYB(20, 0, 0);
                var Arc = new CurveElement(); Arc.AppendVertXYB(10, 0, U); Arc.AppendVertXYB(0, 10, 0);
                var pts = L.DoInt(Arc);
                T("line × quarter arc: 1 hit at (10,0)", pts.Count == 1 && Tp(pts[0], 10, 0));
            }

            // ============ F — arc × arc, two non-tangent intersections ============
            // arc1: from (-5,0) to (5,0) via V1=(-5,0,1)→V2=(5,0,1), B=1 ⇒ semicircle, centre at origin, r=5.
            // arc2: from (3,0) to (13,0), B=1 ⇒ centre at (8,0), r=5. Distance between centres = 8, r+r=10;
            // |r−r|=0 < 8 < 10 → 2 intersections at (4, ±3).
            {
                var A1 = new CurveElement();
                A1.AppendVertXYB(-5, 0, 1);
                A1.AppendVertXYB(5, 0, 1);
                A1.AppendVertXYB(-5, 0, 0);          // add a closing segment so the polygon loop covers both arcs
                var A2 = new CurveElement();
                A2.AppendVertXYB(3, 0, 1);
                A2.AppendVertXYB(13, 0, 1);
                A2.AppendVertXYB(3, 0, 0);
                var pts = A1.DoInt(A2);
                T("arc × arc: 2 hits between non-concentric circles", pts.Count == 2, $"got {pts.Count}");
                if (pts.Count == 2)
                {
                    bool hit4 = pts.Exists(p => Tp(p, 4, 3));
                    bool hitm3 = pts.Exists(p => Tp(p, 4, -3));
                    T("arc × arc: at (4, ±3)", hit4 && hitm3);
                }
            }

            // ============ G — vertex-shared intersection dedup ============
            // A: (0,0)→(10,0)→(10,10). B: (10,-5)→(10,5).
            // Both segments of A touch B at (10, 0); the duplicate hit collapses to one point.
            {
                var A = new CurveElement(); A.AppendVertXYB(0, 0, 0); A.AppendVertXYB(10, 0, 0); A.AppendVertXYB(10, 10, 0);
                var B = new CurveElement(); B.AppendVertXYB(10, -5, 0); B.AppendVertXYB(10, 5, 0);
                var pts = A.DoInt(B);
                T("vertex-shared intersection dedup: 1 point", pts.Count == 1 && Tp(pts[0], 10, 0));
            }

            // ============ H — element DoInt with point parameters on the curve ============
            {
                var ce1 = new CurveElement();
                ce1.AppendVertXYB(0, 0, 0); ce1.AppendVertXYB(10, 0, 0);

                var ce2 = new CurveElement();
                ce2.AppendVertXYB(3, -5, 0); ce2.AppendVertXYB(3, 5, 0);

                var pts = ce1.DoInt(ce2, true);
                T("DoInt: 1 intersection at (3,0)", pts.Count == 1 && Tp(pts[0], 3, 0));

                // Intersection Point carries PointParamsOnCurve referring back to the prober element.
                if (pts.Count == 1)
                {
                    var popCE = pts[0].ParametersOnCurveAt(0);
                    T("DoInt POC: ExtensionAlongLine=3", popCE != null && Ts(popCE.ExtensionAlongLine, 3));
                }
            }

            // ============ I — Perpendicular (L-shape and a probe inside the corner) ============
            {
                // Three vertices: (0,0) → (10,0) → (10,5). Two segments give two own-perpendicular feet.
                var P = new CurveElement();
                P.AppendVertXYB(0, 0, 0); P.AppendVertXYB(10, 0, 0); P.AppendVertXYB(10, 5, 0);

                // Probe (5, 2): segment 1 (y=0) perp foot at (5, 0); segment 2 (x=10) perp foot at (10, 2).
                // Neither foot is in extension → both count.
                var pp = P.Perpendicular(new Point(5, 2));
                T("Perpendicular: 2 feet (one per perpendicular-projectable segment)", pp.Count == 2, $"got {pp.Count}");
                if (pp.Count == 2)
                {
                    bool foot1 = pp.Exists(p => Tp(p, 5, 0));
                    bool foot2 = pp.Exists(p => Tp(p, 10, 2));
                    T("Perpendicular: feet at (5,0) and (10,2)", foot1 && foot2);
                }

                // PerpendicularClosestOne should return the closer of the two (5,0) — distance 2 vs 5
                var closer = P.PerpendicularClosestOne(new Point(5, 2));
                T("PerpendicularClosestOne: nearest foot (5,0) dist 2", closer != null && Tp(closer, 5, 0));
            }

            // ============ J — PerpendicularClosestOne with bound (returns null beyond limit) ============
            {
                var P = new CurveElement();
                P.AppendVertXYB(0, 0, 0); P.AppendVertXYB(10, 0, 0);
                var farOut = P.PerpendicularClosestOne(new Point(3, 1), limit: 5);
                T("PerpClosest within limit: returns foot", farOut != null && Tp(farOut, 3, 0));
                var tooFar = P.PerpendicularClosestOne(new Point(3, 10), limit: 5);
                T("PerpClosest beyond limit: null", tooFar == null);
            }

            // ============ K — Curve.Contains with two nested rectangular rings (donut & hole) ============
            {
                // Outer 0..10, inner 3..7. Probe (1,1) (in outer minus inner) → true.
                // Probe (5,5) (inside both) → false (parity cancels).
                // Probe (20,20) (outside both) → false.
                var donut = new CurveElement();
                donut.AppendVertXYB(0, 0, 0);
                donut.AppendVertXYB(10, 0, 0);
                donut.AppendVertXYB(10, 10, 0);
                donut.AppendVertXYB(0, 10, 0);
                donut.AppendVertXYB(0, 0, 0);

                var hole = new CurveElement();
                hole.AppendVertXYB(3, 3, 0);
                hole.AppendVertXYB(7, 3, 0);
                hole.AppendVertXYB(7, 7, 0);
                hole.AppendVertXYB(3, 7, 0);
                hole.AppendVertXYB(3, 3, 0);

                var cv = new Curve();
                cv.AddCurveElement(donut);
                cv.AddCurveElement(hole);

                T("Curve.Contains: in donut wall → true", cv.Contains(new Point(1, 1)));
                T("Curve.Contains: in hole → false (parity cancels)", !cv.Contains(new Point(5, 5)));
                T("Curve.Contains: outside both → false", !cv.Contains(new Point(20, 20)));
            }

            // ============ L — Curve.DoInt aggregates per-element hits ============
            {
                var cv = new Curve();
                // Element 0: line y=0 from x=0 to x=10
                var e0 = new CurveElement();
                e0.AppendVertXYB(0, 0, 0); e0.AppendVertXYB(10, 0, 0);
                cv.AddCurveElement(e0);

                var probe = new Curve();
                // Element 0 meets the line at x=3 (vertical x=3 from y=-5 to y=5).
                // Element 1 meets the line at x=7.
                var pe0 = new CurveElement();
                pe0.AppendVertXYB(3, -5, 0); pe0.AppendVertXYB(3, 5, 0);
                probe.AddCurveElement(pe0);
                var pe1 = new CurveElement();
                pe1.AppendVertXYB(7, -5, 0); pe1.AppendVertXYB(7, 5, 0);
                probe.AddCurveElement(pe1);

                var pts = cv.DoInt(probe);
                T("Curve.DoInt: 2 intersections at x=3 and x=7", pts.Count == 2);
                if (pts.Count == 2)
                {
                    bool a = pts.Exists(p => Tp(p, 3, 0));
                    bool b = pts.Exists(p => Tp(p, 7, 0));
                    T("Curve.DoInt: (3,0) and (7,0)", a && b);
                }
            }

            allPassed = fail == 0;
            lines.Add($"---- {pass} passed, {fail} failed ----");
            return lines;

            void T(string name, bool ok, string detail = null)
            {
                if (ok) { pass++; lines.Add("[PASS] " + name); }
                else { fail++; lines.Add("[FAIL] " + name + (detail != null ? "  -- " + detail : "")); }
            }
        }

        internal static bool Ts(double a, double b, double tol = 1e-9) => Math.Abs(a - b) <= tol;
        internal static bool Tp(Point p, double x, double y, double tol = 1e-9) => p != null && Ts(p.x, x, tol) && Ts(p.y, y, tol);
    }
}
