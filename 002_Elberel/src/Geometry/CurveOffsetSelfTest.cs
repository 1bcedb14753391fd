using System;
using System.Collections.Generic;

// CurveOffsetSelfTest
// -------------------
// Headless check that CurveElement.Offset() matches the VBA FixedOffset
// trig for the clean, unambiguous shapes (straight, L-corner, closed,
// alignment with a known geometric result).

namespace Geometry
{
    /// <summary>Headless runner for the offset invariants.</summary>
    public static class CurveOffsetSelfTest
    {
        /// <summary>Runs every invariant; returns one line per check and sets
        /// <paramref name="allPassed"/> to false on any failure.</summary>
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            var lines = new List<string>();
            int pass = 0, fail = 0;

            // ---- Straight: +2 offsets to +Y ----------------------------
            // VBA DirecaoCurva==1 → Xforte=Xinicial, Yforte=Yfinal → the
            // rigid-translation offset lands on +Y for a left search.
            {
                var straight = new CurveElement();
                straight.AppendVertXYB(0.0, 0.0, 0.0);
                straight.AppendVertXYB(10.0, 0.0, 0.0);

                var o = straight.Offset(2.0);
                string name = "straight: +2 offsets to +Y";
                bool ok = o != null && o.Vertices.Count == 2
                       && SvEq(o.Vertices[0].X, 0.0) && SvEq(o.Vertices[0].Y, 2.0)
                       && SvEq(o.Vertices[1].X, 10.0) && SvEq(o.Vertices[1].Y, 2.0);
                string detail = o != null
                    ? $"({o.Vertices[0].X},{o.Vertices[0].Y})-({o.Vertices[1].X},{o.Vertices[1].Y})"
                    : "null";
                Tick(name, ok, detail, ref pass, ref fail, lines);

                var oMinus = straight.Offset(-2.0);
                Tick("straight: -2 offsets to -Y",
                     oMinus.Vertices.Count == 2
                     && SvEq(oMinus.Vertices[0].Y, -2.0)
                     && SvEq(oMinus.Vertices[1].Y, -2.0),
                     "", ref pass, ref fail, lines);
            }

            // ---- L-corner: mitre via PointIntersection -----------------
            {
                var L = new CurveElement();
                L.AppendVertXYB(0.0, 0.0, 0.0);
                L.AppendVertXYB(10.0, 0.0, 0.0);
                L.AppendVertXYB(10.0, 10.0, 0.0);

                var o = L.Offset(2.0);
                Tick("L-corner: 3 vertices", o.Vertices.Count == 3, "", ref pass, ref fail, lines);
                Tick("L-corner: start (0,2)",
                     SvEq(o.Vertices[0].X, 0.0) && SvEq(o.Vertices[0].Y, 2.0), "", ref pass, ref fail, lines);
                Tick("L-corner: mitre corner (8,2)",
                     SvEq(o.Vertices[1].X, 8.0) && SvEq(o.Vertices[1].Y, 2.0),
                     $"({o.Vertices[1].X},{o.Vertices[1].Y})", ref pass, ref fail, lines);
                Tick("L-corner: end (8,10)",
                     SvEq(o.Vertices[2].X, 8.0) && SvEq(o.Vertices[2].Y, 10.0),
                     $"({o.Vertices[2].X},{o.Vertices[2].Y})", ref pass, ref fail, lines);
            }

            // ---- Closed loop: result stays closed ----------------------
            // Closed square. VBA ApareiaPontos forces result vertex 0 =
            // result vertex N-1 so the loop stays closed: the result must
            // report closed and hold 4 corners plus the closer.
            {
                var square = new CurveElement();
                square.AppendVertXYB(0.0, 0.0, 0.0);
                square.AppendVertXYB(10.0, 0.0, 0.0);
                square.AppendVertXYB(10.0, 10.0, 0.0);
                square.AppendVertXYB(0.0, 10.0, 0.0);
                square.AppendVertXYB(0.0, 0.0, 0.0);  // close

                var o = square.Offset(1.0);
                Tick("closed: result is closed", o != null && o.IsClosed(), "", ref pass, ref fail, lines);
                Tick("closed: 5 vertices (4 + closer)",
                     o.Vertices.Count == 5,
                     $"got {o?.Vertices.Count}", ref pass, ref fail, lines);
            }

            // ---- Magnitude: zero returns unchanged clone ---------------
            var clean = new CurveElement();
            clean.AppendVertXYB(0.0, 0.0, 0.0);
            clean.AppendVertXYB(10.0, 0.0, 0.0);
            {
                var zero = clean.Offset(0.0);
                Tick("offset 0 → clone (unchanged)",
                     zero.Vertices.Count == 2
                     && SvEq(zero.Vertices[1].X, 10.0)
                     && SvEq(zero.Vertices[1].Y, 0.0),
                     "", ref pass, ref fail, lines);
            }

            // ---- Degenerate: single vertex → null ----------------------
            {
                var single = new CurveElement();
                single.AppendVertXYB(0.0, 0.0, 0.0);
                Tick("single vertex → null", single.Offset(2.0) == null,
                     "", ref pass, ref fail, lines);
            }

            // ---- Arc support flag --------------------------------------
            Tick("OffsetSupportsArcs is true", clean.OffsetSupportsArcs,
                 "", ref pass, ref fail, lines);

            // ---- Arc semicircle: radius ± s, length by sector ----------
            // Two-vertex semicircle, bulge 1, centre (0,0), radius 10.
            // Split-subarc rebuild: the result is a sub-arc of radius 10-s
            // spanning the SAME sweep (π between them) — length π·(10-s).
            {
                var semi = new CurveElement();
                semi.AppendVertXYB(10.0, 0.0, 1.0);
                semi.AppendVertXYB(-10.0, 0.0, 0.0);

                var plus = semi.Offset(2.0);
                const double piTol = 1e-6;
                string pname = "semicircle +2 → radius 8 endpoints";
                bool pok = plus != null
                    && SvEq(plus.Vertices[0].X, 8.0) && SvEq(plus.Vertices[0].Y, 0.0)
                    && SvEq(plus.Vertices[1].X, -8.0) && SvEq(plus.Vertices[1].Y, 0.0);
                string pdet = plus != null
                    ? $"({plus.Vertices[0].X},{plus.Vertices[0].Y})-({plus.Vertices[1].X},{plus.Vertices[1].Y})"
                    : "null";
                Tick(pname, pok, pdet, ref pass, ref fail, lines);
                Tick("semicircle +2: bulge unchanged (same sweep)",
                     plus != null && SvEq(plus.Vertices[0].B, 1.0),
                     "", ref pass, ref fail, lines);
                Tick("semicircle +2: length = π·8",
                     plus != null && Math.Abs(plus.Length() - Math.PI * 8.0) < piTol,
                     plus == null ? "null" : plus.Length().ToString("0.######"),
                     ref pass, ref fail, lines);

                var minus = semi.Offset(-2.0);
                Tick("semicircle -2 → radius 12, length = π·12",
                     minus != null && SvEq(minus.Vertices[0].X, 12.0)
                     && Math.Abs(minus.Length() - Math.PI * 12.0) < piTol,
                     "", ref pass, ref fail, lines);
            }

            // ---- Alignment line + arc + line ---------------------------
            // Line (0,0)→(10,0); a 90° arc (bulge tan(π/8), radius 10)
            // from (10,0) to (20,10); line (20,10)→(20,20).
            //
            // Offset +2 translates both lines by s and rebuilds the arc
            // as a sub-arc of radius 8 with the same sweep, so the result
            // has 4 vertices: (0,2), (10,2), (18,10), (18,20).
            {
                double bulge = Math.Tan(Math.PI / 8.0);   // 0.4142... → Δ=90°
                var hyp = new CurveElement();
                hyp.AppendVertXYB(0.0, 0.0, 0.0);
                hyp.AppendVertXYB(10.0, 0.0, bulge);
                hyp.AppendVertXYB(20.0, 10.0, 0.0);
                hyp.AppendVertXYB(20.0, 20.0, 0.0);

                var o = hyp.Offset(2.0);
                Tick("alignment: 4 vertices", o != null && o.Vertices.Count == 4, "", ref pass, ref fail, lines);
                Tick("alignment: line joins arc at (10,2)",
                     o != null && SvEq(o.Vertices[1].X, 10.0) && SvEq(o.Vertices[1].Y, 2.0),
                     o != null ? $"({o.Vertices[1].X},{o.Vertices[1].Y})" : "null", ref pass, ref fail, lines);
                Tick("alignment: arc bulge preserved", o != null && SvEq(o.Vertices[1].B, bulge),
                     "", ref pass, ref fail, lines);
                Tick("alignment: arc joins line at (18,10)",
                     o != null && SvEq(o.Vertices[2].X, 18.0) && SvEq(o.Vertices[2].Y, 10.0),
                     o != null ? $"({o.Vertices[2].X},{o.Vertices[2].Y})" : "null", ref pass, ref fail, lines);
                Tick("alignment: end (18,20)",
                     o != null && SvEq(o.Vertices[3].X, 18.0) && SvEq(o.Vertices[3].Y, 20.0),
                     "", ref pass, ref fail, lines);
                // Offset result: line 1 = 10, line 3 = 10, arc = r_new·Δ = 8 · π/2 = 4π.
                double expectLength = 10.0 + 10.0 + Math.PI * 4.0;
                Tick("alignment: total length 20 + π·4",
                     o != null && Math.Abs(o.Length() - expectLength) < 1e-6,
                     o == null ? "null" : o.Length().ToString("0.######"), ref pass, ref fail, lines);
            }

            // ---- Full-circle shape: center-preserving ------------------
            // Closed loop made of two semicircular bulges. A +1 offset
            // keeps the centre and moves the circle to radius 9.
            {
                var circle = new CurveElement();
                // Closed loop: (10,0) → (-10,0) → (10,0) with two
                // semicircular bulges. Centre at (0,0), r=10.
                circle.AppendVertXYB(10.0, 0.0, 1.0);
                circle.AppendVertXYB(-10.0, 0.0, 1.0);
                circle.AppendVertXYB(10.0, 0.0, 0.0);

                var o = circle.Offset(1.0);
                Tick("circle +1: closed, radius 9",
                     o != null && o.IsClosed()
                     && SvEq(o.Vertices[0].X, 9.0) && SvEq(o.Vertices[1].X, -9.0),
                     "", ref pass, ref fail, lines);
                Tick("circle +1: length = 2π·9",
                     o != null && Math.Abs(o.Length() - 2.0 * Math.PI * 9.0) < 1e-6,
                     "", ref pass, ref fail, lines);
            }

            // ---- Offset > arc radius → null (VBA error -674) -----------
            {
                var small = new CurveElement();
                small.AppendVertXYB(1.0, 0.0, 1.0);
                small.AppendVertXYB(-1.0, 0.0, 0.0);
                // Radius 1, offset 2 → tangency error
                Tick("offset beyond arc radius → null",
                     small.Offset(2.0) == null,
                     "", ref pass, ref fail, lines);
            }

            allPassed = fail == 0;
            lines.Add($"---- {pass} passed, {fail} failed ----");
            return lines;
        }

        private static void Tick(string name, bool ok, string detail,
            ref int pass, ref int fail, List<string> lines)
        {
            if (ok) pass++; else fail++;
            lines.Add($"[{(ok ? "PASS" : "FAIL")}] {name}{(detail == "" ? "" : "  " + detail)}");
        }

        internal static bool SvEq(double a, double b) => Math.Abs(a - b) < 1e-9;
    }
}
