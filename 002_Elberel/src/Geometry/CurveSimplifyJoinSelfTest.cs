using System;
using System.Collections.Generic;

namespace Geometry
{
    /// <summary>
    /// Self-test suite for the geometry transforms:
    ///
    /// * <see cref="CurveElement.RemoveCollinearVertices"/>
    /// * <see cref="CurveElement.AppendCoords"/>
    /// * <see cref="Curve.JoinTouchingCurves"/>
    ///
    /// Strategy: build the CurveElements / Curve in memory, run the
    /// transform, and check post-conditions on vertex count + aggregate
    /// 2D length. No GUI dependency.
    ///
    /// <para>Same harness convention as the other SelfTests (e.g.
    /// <see cref="ExportSelfTest"/>): returns a list of
    /// "[PASS] …" / "[FAIL] …" lines + a "── CurveSimplifyJoin:
    /// P passed, F failed ──" trailer, and sets <c>allPassed</c> to true
    /// iff every assertion holds.</para>
    /// </summary>
    public static class CurveSimplifyJoinSelfTest
    {
        /// <summary>Entry point — returns "PASS/FAIL" lines + sets <paramref name="allPassed"/>.</summary>
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            var lines = new List<string>();
            int pass = 0, fail = 0;

            void rc(string name, bool ok, string? detail = null)
            {
                if (ok) { pass++; lines.Add($"[PASS] {name}"); }
                else   { fail++; lines.Add($"[FAIL] {name}" + (detail != null ? "  -- " + detail : "")); }
            }

            // -----------------------------------------------------------
            // 1. RemoveCollinearVertices — collinear middle vertex removed.
            //    Three points along +X at bulge=0 → middle disposable.
            //    Returned count of removed vertices == 1; vertex count 3 → 2.
            // -----------------------------------------------------------
            {
                var c = PolyLine(0.0, 0.0, 5.0, 0.0, 10.0, 0.0);
                int removed = c.RemoveCollinearVertices(1.0);
                string name1 = "collinear: middle vertex removed";
                bool ok1 = removed == 1 && c.Vertices.Count == 2;
                rc(name1, ok1, $"removed={removed} verts={c.Vertices.Count}");
            }

            // -----------------------------------------------------------
            // 2. RemoveCollinearVertices — non-collinear (90° turn at corner).
            //    Three points forming an L — middle is the corner, kept.
            // -----------------------------------------------------------
            {
                var c = PolyLine(0.0, 0.0, 10.0, 0.0, 10.0, 10.0);
                int removed = c.RemoveCollinearVertices(1.0);
                string name1 = "L-corner: nothing removed";
                bool ok1 = removed == 0 && c.Vertices.Count == 3;
                rc(name1, ok1, $"removed={removed} verts={c.Vertices.Count}");
            }

            // -----------------------------------------------------------
            // 3. RemoveCollinearVertices — A → B → C → D along +X, then a
            //    turn up to E. B and C are removed, the corner D is kept:
            //    5 vertices → 3.
            // -----------------------------------------------------------
            {
                var c = PolyLine(0.0, 0.0, 2.0, 0.0, 5.0, 0.0, 10.0, 0.0, 10.0, 5.0);
                int removed = c.RemoveCollinearVertices(1.0);
                string name1 = "multiple collinear: 2 removed, corner kept";
                bool ok1 = removed == 2 && c.Vertices.Count == 3;
                rc(name1, ok1, $"removed={removed} verts={c.Vertices.Count}");
            }

            // -----------------------------------------------------------
            // 4. RemoveCollinearVertices — angle within 1° removed
            //    (deviation = atan(0.05 / 5) ≈ 0.57°).
            // -----------------------------------------------------------
            {
                var c = PolyLine(0.0, 0.0, 5.0, 0.0, 10.0, 0.05);
                int removed = c.RemoveCollinearVertices(1.0);
                string name1 = "near-collinear within 1deg removed";
                bool ok1 = removed == 1;
                rc(name1, ok1, $"removed={removed}");
            }

            // -----------------------------------------------------------
            // 5. RemoveCollinearVertices — angle BEYOND tolerance kept.
            //    Tighter 0.1° tolerance: 0.57° deviation > 0.1° → kept.
            // -----------------------------------------------------------
            {
                var c = PolyLine(0.0, 0.0, 5.0, 0.0, 10.0, 0.05);
                int removed = c.RemoveCollinearVertices(0.1);
                string name1 = "near-collinear over 0.1deg kept";
                bool ok1 = removed == 0;
                rc(name1, ok1, $"removed={removed}");
            }

            // -----------------------------------------------------------
            // 6. RemoveCollinearVertices — bulge≠0 neighbour prevents removal.
            //    V0→V1 arc with bulge=0.5 (non-zero) stays intact, V1 collinear
            //    to V2 can't be collapsed because V0→V1 stores a non-zero bulge
            //    that we must preserve and V1 IS touched by that bulge.
            // -----------------------------------------------------------
            {
                var c = new CurveElement();
                c.AppendVertXYB(0.0, 0.0, 0.5);   // arc V0→V1
                c.AppendVertXYB(5.0, 0.0, 0.0);   // V1 — collinear with V2
                c.AppendVertXYB(10.0, 0.0, 0.0);
                int removed = c.RemoveCollinearVertices(1.0);
                string name1 = "arc neighbour not collapsed";
                bool ok1 = removed == 0 && c.Vertices.Count == 3;
                rc(name1, ok1, $"removed={removed} verts={c.Vertices.Count}");
            }

            // -----------------------------------------------------------
            // 7. AppendCoords — natural endpoint→startpoint, 2D length = sum.
            // -----------------------------------------------------------
            {
                var a = PolyLine(0.0, 0.0, 5.0, 0.0);
                var b = PolyLine(5.0, 0.0, 10.0, 0.0);
                var rv = a.AppendCoords(b, 1e-3, true);
                string name = "append end→start";
                bool ok = rv != null && rv.Vertices.Count == 3 && ApproxEq(rv.Length(), 10.0);
                rc(name, ok,
                    rv != null ? $"verts={rv.Vertices.Count} len={rv.Length()}" : "null");
            }

            // -----------------------------------------------------------
            // 8. AppendCoords — end→end, other reversed first.
            // -----------------------------------------------------------
            {
                var a = PolyLine(0.0, 0.0, 5.0, 0.0);
                var b = PolyLine(10.0, 0.0, 5.0, 0.0); // forward (10,0)→(5,0)
                var rv = a.AppendCoords(b, 1e-3, true);
                string name = "append end→end (reverse other)";
                bool ok = rv != null && rv.Vertices.Count == 3 && ApproxEq(rv.Length(), 10.0);
                rc(name, ok,
                    rv != null ? $"verts={rv.Vertices.Count} len={rv.Length()}" : "null");
            }

            // -----------------------------------------------------------
            // 9. AppendCoords — disjoint → null.
            // -----------------------------------------------------------
            {
                var a = PolyLine(0.0, 0.0, 5.0, 0.0);
                var b = PolyLine(20.0, 0.0, 25.0, 0.0);
                var rv = a.AppendCoords(b, 1e-3, true);
                rc("disjoint → null", rv == null);
            }

            // -----------------------------------------------------------
            // 10. AppendCoords — small miss within precision merges.
            //    prec is the maximum gap permitted for the two ends to
            //    count as touching. A 0.0005 gap (inside the 0.001 prec)
            //    joins; the result length is ≈ 10.
            // -----------------------------------------------------------
            {
                var a = PolyLine(0.0, 0.0, 5.0, 0.0);
                var b = PolyLine(5.0005, 0.0, 10.0, 0.0);
                var rv = a.AppendCoords(b, 1e-3, true);
                string name = "small gap within prec → joined";
                bool ok = rv != null && ApproxEq(rv.Length(), 10.0, 1e-3);
                rc(name, ok, rv != null ? $"len={rv.Length()}" : "null");
            }

            // -----------------------------------------------------------
            // 11. AppendCoords — gap exceeds prec → null.
            // -----------------------------------------------------------
            {
                var a = PolyLine(0.0, 0.0, 5.0, 0.0);
                var b = PolyLine(5.0005, 0.0, 10.0, 0.0);
                var rv = a.AppendCoords(b, 0.0001, true);   // prec 0.0001, gap is 0.0005
                rc("gap over prec → null", rv == null);
            }

            // -----------------------------------------------------------
            // 12. Curve.JoinTouchingCurves — 3-element collinear chain → 1
            //     element with 4 vertices, total length ≈ 15.
            // -----------------------------------------------------------
            {
                var cu = new Curve();
                cu.AddCurveElement(PolyLine(0.0, 0.0, 5.0, 0.0));
                cu.AddCurveElement(PolyLine(5.0, 0.0, 10.0, 0.0));
                cu.AddCurveElement(PolyLine(10.0, 0.0, 15.0, 0.0));
                var joined = cu.JoinTouchingCurves(1e-3);
                string name = "chain of 3 → 1 element, 4 verts, len 15";
                bool ok = joined.Count == 1
                          && joined.CurveElements[0].Vertices.Count == 4
                          && ApproxEq(TotalLength(joined), 15.0);
                rc(name, ok,
                    $"count={joined.Count} verts={(joined.Count > 0 ? joined.CurveElements[0].Vertices.Count : -1)} len={TotalLength(joined)}");

                // Source-curve must stay intact — JoinTouchingCurves returns
                // a NEW Curve.
                rc("source curve not mutated by join", cu.Count == 3);
            }

            // -----------------------------------------------------------
            // 13. Curve.JoinTouchingCurves — two disjoint stay 2 elements.
            // -----------------------------------------------------------
            {
                var cu = new Curve();
                cu.AddCurveElement(PolyLine(0.0, 0.0, 5.0, 0.0));
                cu.AddCurveElement(PolyLine(20.0, 0.0, 25.0, 0.0));
                var joined = cu.JoinTouchingCurves(1e-3);
                string name = "two disjoint stay 2";
                bool ok = joined.Count == 2;
                rc(name, ok, $"count={joined.Count}");
            }

            allPassed = (fail == 0);
            lines.Add($"── CurveSimplifyJoin: {pass} passed, {fail} failed ──");
            return lines;
        }

        // ---------------------------------------------------------------
        // Fixtures.
        // ---------------------------------------------------------------

        internal static bool ApproxEq(double a, double b, double tol = 1e-6)
            => Math.Abs(a - b) <= tol;

        internal static CurveElement PolyLine(params double[] xy)
        {
            var c = new CurveElement();
            for (int i = 0; i + 1 < xy.Length; i += 2)
                c.AppendVertXYB(xy[i], xy[i + 1], 0.0);
            return c;
        }

        /// <summary>Sum of CurveElement.Length() across the joined Curve.</summary>
        internal static double TotalLength(Curve c)
        {
            double total = 0;
            foreach (var ce in c.CurveElements) total += ce.Length();
            return total;
        }
    }
}
