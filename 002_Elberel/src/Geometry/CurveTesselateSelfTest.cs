using System;
using System.Collections.Generic;

namespace Geometry
{
    /// <summary>
    /// Self-tests for CurveElement.Tesselate and TesselateBySegmentLength.
    ///
    /// Fixtures are authored as vertex-bulge arrays. Tesselation is
    /// checked against geometric invariants:
    ///   - endpoint preservation (first + last vertex match input),
    ///   - length convergence (Tesselate(N).Length() → exact arc
    ///     length as N grows),
    ///   - bulge zeroing (every output point has bulge=0),
    ///   - property copy isolation.
    /// </summary>
    public static class CurveTesselateSelfTest
    {
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            var lines = new List<string>();
            int pass = 0, fail = 0;
            void Rec(string name, bool ok, string detail = null)
            {
                if (ok) { pass++; lines.Add("[PASS] " + name); }
                else { fail++; lines.Add("[FAIL] " + name + (detail != null ? "  -- " + detail : "")); }
            }

            // ---- 1. Bulge = 0:  passthrough (vertex-for-vertex) ----
            var line = new CurveElement();
            line.AppendVertXYB(0, 0, 0);
            line.AppendVertXYB(10, 0, 0);
            line.AppendVertXYB(10, 5, 0);
            line.Properties["Layer"] = "TEST";
            var passthrough = line.Tesselate(0.05, 0, false, false);
            Rec("no-bulge: vertex count preserved", passthrough.Vertices.Count == 3);
            Rec("no-bulge: V0 matches", passthrough.Vertices[0].X == 0 && passthrough.Vertices[0].Y == 0);
            Rec("no-bulge: V2 matches", passthrough.Vertices[2].X == 10 && passthrough.Vertices[2].Y == 5);
            Rec("no-bulge: properties copied",
                passthrough.Properties.ContainsKey("Layer") && (string)passthrough.Properties["Layer"] == "TEST");
            Rec("no-bulge: properties is a copy (not same ref)",
                !ReferenceEquals(passthrough.Properties, line.Properties));
            Rec("no-bulge: all output bulges = 0", AllBulgesZero(passthrough));

            // ---- 2. Isolated arc, 2 vertices, 90° ----
            // Build the quarter-circle sketch (R=1): start (1,0) going CCW
            // to end (0,1). The bulge of a 90° arc is tan(90°/4).
            double a4 = Math.PI / 8, tan_a4 = Math.Tan(a4);
            var quarter = new CurveElement();
            quarter.AppendVertXYB(1, 0, tan_a4); // start of CCW arc
            quarter.AppendVertXYB(0, 1, 0);       // endpoint
            var resArc = quarter.Tesselate(0.05, 4, false, false);
            // Expect 5 sample points (start + 3 interior points + end).
            Rec("2-vert arc: 5 sample points", resArc.Vertices.Count == 5,
                $"got {resArc.Vertices.Count}");
            Rec("2-vert arc: first sample = V0",
                D(resArc.Vertices[0].X, 1) && D(resArc.Vertices[0].Y, 0));
            Rec("2-vert arc: last sample = V1",
                D(resArc.Vertices[4].X, 0) && D(resArc.Vertices[4].Y, 1));
            Rec("2-vert arc: no duplicate end (VBA-divergence fix)",
                !(D(resArc.Vertices[^1].X, resArc.Vertices[^2].X)
                  && D(resArc.Vertices[^1].Y, resArc.Vertices[^2].Y)));
            double sq2 = Math.Sqrt(2) / 2;
            Rec("2-vert arc: midpoint = (√2/2, √2/2)",
                D(resArc.Vertices[2].X, sq2) && D(resArc.Vertices[2].Y, sq2));
            Rec("2-vert arc: all output bulges = 0", AllBulgesZero(resArc));

            // ---- 3. Mixed: line + arc + line tesselated together ----
            var mixed = new CurveElement();
            mixed.AppendVertXYB(0, 0, 0);              // start line
            mixed.AppendVertXYB(10, 0, tan_a4);        // arc start, 90° CCW
            mixed.AppendVertXYB(20, 10, 0);            // intermediate
            mixed.AppendVertXYB(30, 10, 0);            // end
            var resMixed = mixed.Tesselate(0.05, 8, false, false);
            // Total samples: V0, then the arc V1..V2 in 8 chords
            // (9 points), then V3 = 1 + 9 + 1 = 11.
            Rec("mixed: vertex count", resMixed.Vertices.Count == 11,
                $"got {resMixed.Vertices.Count}");
            Rec("mixed: V0 exact", resMixed.Vertices[0].X == 0 && resMixed.Vertices[0].Y == 0);
            Rec("mixed: V1 exact (line endpoint = arc start)",
                resMixed.Vertices[1].X == 10 && resMixed.Vertices[1].Y == 0);
            Rec("mixed: V2 exact (straight i=2 picks it up)",
                D(resMixed.Vertices[9].X, 20) && D(resMixed.Vertices[9].Y, 10));
            Rec("mixed: V3 exact",
                resMixed.Vertices[10].X == 30 && resMixed.Vertices[10].Y == 10);
            Rec("mixed: all output bulges = 0", AllBulgesZero(resMixed));

            // ---- 4. Arc ending in the last vertex ----
            // Tesselating an arc that ends at the last vertex must not
            // duplicate that vertex.
            var arcEnd = new CurveElement();
            arcEnd.AppendVertXYB(0, 0, 0);
            arcEnd.AppendVertXYB(10, 0, tan_a4);  // quarter arc
            arcEnd.AppendVertXYB(20, 10, 0);      // exit
            var arcEndTess = arcEnd.Tesselate(0.05, 4, false, false);
            // The interior point right before V2 must not equal V2.
            var last = arcEndTess.Vertices[^1];
            var scnd = arcEndTess.Vertices[^2];
            Rec("arc-end open: last vertex = V2", D(last.X, 20) && D(last.Y, 10));
            Rec("arc-end open: last != second-last (no dup)",
                !(D(last.X, scnd.X) && D(last.Y, scnd.Y)));

            // ---- 5. Full circle, two half arcs with bulge = 1 ----
            // R = 5, base point at (-5, 0), second at (5, 0).
            // Tesselating with N = 8 should produce a closed polygon
            // approximating 2π R.
            double R = 5;
            var circle = new CurveElement();
            circle.AppendVertXYB(-R, 0, 1);       // bulge = +1 → 180° arc
            circle.AppendVertXYB(R, 0, 1);        // bulge = +1
            circle.AppendVertXYB(-R, 0, 0);       // back at start
            var resCircle = circle.Tesselate(0.05, 8, false, false);
            // First sample = first original vertex, last = last original vertex.
            Rec("circle: first == last (closed)",
                D(resCircle.Vertices[0].X, resCircle.Vertices[^1].X)
                && D(resCircle.Vertices[0].Y, resCircle.Vertices[^1].Y));
            double expectedLen = 2 * Math.PI * R;
            double approxLen = resCircle.Length();
            Rec($"circle: length within 2% at N=8",
                Math.Abs(approxLen - expectedLen) / expectedLen < 0.02,
                $"exact={expectedLen:F4}, approx={approxLen:F4}");
            Rec("circle: length is shorter than exact (chord inscribed)",
                approxLen <= expectedLen + 1e-9);

            // ---- 6. TesselateBySegmentLength ----
            // 90° arc tessellated by segment length.
            var simpleArc = new CurveElement();
            simpleArc.AppendVertXYB(1, 0, tan_a4);
            simpleArc.AppendVertXYB(0, 1, 0);
            double len90 = simpleArc.Length();
            // Pick USL > len90 → collapses to a 2-vertex chord.
            var collapsed = simpleArc.TesselateBySegmentLength(len90 * 2);
            Rec("bySegLen collapse: 2 verts", collapsed.Vertices.Count == 2,
                $"got {collapsed.Vertices.Count}");
            Rec("bySegLen collapse: V0 exact",
                D(collapsed.Vertices[0].X, 1) && D(collapsed.Vertices[0].Y, 0));
            Rec("bySegLen collapse: V1 exact",
                D(collapsed.Vertices[1].X, 0) && D(collapsed.Vertices[1].Y, 1));
            Rec("bySegLen collapse: bulges zeroed", AllBulgesZero(collapsed));

            // USL = len90 / 5 → ceil = 5 sub-segments; output should
            // have > 2 vertices.
            var subdivided = simpleArc.TesselateBySegmentLength(len90 / 5);
            Rec("bySegLen subdivide: > 2 verts", subdivided.Vertices.Count > 2,
                $"got {subdivided.Vertices.Count}");
            Rec("bySegLen subdivide: V0 / Vn match input",
                D(subdivided.Vertices[0].X, 1) && D(subdivided.Vertices[0].Y, 0)
                && D(subdivided.Vertices[^1].X, 0) && D(subdivided.Vertices[^1].Y, 1));

            // ---- 7. Convergence: tessellation converges to exact arc length ----
            double tanB = Math.Tan(Math.PI / 8);
            double exact90 = Math.PI / 2; // quarter of the unit circle
            var q90 = MakeQuarter(tanB);
            double L4 = q90.Tesselate(0.05, 4, false, false).Length();
            double L16 = q90.Tesselate(0.05, 16, false, false).Length();
            double L64 = q90.Tesselate(0.05, 64, false, false).Length();
            Rec("convergence: monotone L4 ≤ L16 ≤ L64",
                L4 <= L16 + 1e-12 && L16 <= L64 + 1e-12);
            Rec("convergence: L4 < exact < ε",
                L4 < exact90 + 1e-9);
            Rec("convergence: L64 within 0.01% of exact",
                Math.Abs(L64 - exact90) / exact90 < 0.0001,
                $"L64={L64:F8} exact={exact90:F8}");

            // ---- 8. Property isolation ----
            var src = new CurveElement();
            src.AppendVertXYB(0, 0, Math.Tan(Math.PI / 8));
            src.AppendVertXYB(1, 1, 0);
            src.Properties["Foo"] = "Bar";
            var dup = src.Tesselate(0.05, 4, false, false);
            dup.Properties["NewKey"] = "ShouldNotLeak";
            Rec("properties isolation: source unaffected",
                !src.Properties.ContainsKey("NewKey"));

            allPassed = fail == 0;
            lines.Add($"--- {pass} passed, {fail} failed ---");
            return lines;
        }

        private static CurveElement MakeQuarter(double bulge)
        {
            var q = new CurveElement();
            q.AppendVertXYB(1, 0, bulge);
            q.AppendVertXYB(0, 1, 0);
            return q;
        }

        private static bool AllBulgesZero(CurveElement ce)
        {
            foreach (var v in ce.Vertices)
                if (v.B != 0) return false;
            return true;
        }

        internal static bool D(double a, double b, double tol = 1e-6)
            => Math.Abs(a - b) <= tol;
    }
}
