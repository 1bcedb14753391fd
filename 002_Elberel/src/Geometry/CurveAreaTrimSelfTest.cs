using System;
using System.Collections.Generic;
using System.Linq;

namespace Geometry
{
    /// <summary>
    /// Self-test suite for <see cref="Curve.AreaTrim"/>.
    ///
    /// Strategy: each test builds a chord <see cref="CurveElement"/>
    /// inside a <see cref="Curve"/>, trims it against a square edge (or a
    /// line edge, or no edge) and pins the post-call element count and
    /// aggregate 2D length with a 1e-6 tolerance.
    ///
    /// Same harness convention as the other SelfTests: returns a list of
    /// "[PASS] …" / "[FAIL] …" lines + a "── CurveAreaTrim: P passed, F
    /// failed ──" trailer; sets allPassed true iff every assertion holds.
    /// </summary>
    public static class CurveAreaTrimSelfTest
    {
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            var lines = new List<string>();
            int pass = 0, fail = 0;

            void rc(string name, bool ok, string? detail = null)
            {
                if (ok) { pass++; lines.Add($"[PASS] {name}"); }
                else { fail++; lines.Add($"[FAIL] {name}" + (detail != null ? "  -- " + detail : "")); }
            }

            // ---------------------------------------------------------
            // 1. Crossing line with trimOutside → single kept piece.
            //    Source chord (-5,5) → (15,5); edge square (0,0)-(10,0)-
            //    (10,10)-(0,10). The kept part is the chord from (0,5) → (10,5),
            //    length 10.
            // ---------------------------------------------------------
            {
                var src = NewChordCurve(Chord(-5, 5, 15, 5));
                var result = src.AreaTrim(MakeSquareEdge(), true, false, true, false);
                rc("crossing / trimOutside -> 1 kept piece", result.Count == 1,
                    $"count={result.Count}");
                rc("crossing / trimOutside -> kept length 10 (chord 0..10)",
                    ApproxEq(ChainLength(result), 15.0 - 5.0, 1e-6),
                    $"len={ChainLength(result)}");
            }

            // ---------------------------------------------------------
            // 2. Crossing line with trim-inside → two outside pieces (one
            //    for each end of the chord). Total kept length = 10.
            // ---------------------------------------------------------
            {
                var src = NewChordCurve(Chord(-5, 5, 15, 5));
                var result = src.AreaTrim(MakeSquareEdge(), false, false, true, false);
                rc("crossing / trimInside -> 2 kept pieces", result.Count == 2,
                    $"count={result.Count}");
                rc("crossing / trimInside -> kept length 10 (5 + 5)",
                    ApproxEq(ChainLength(result), 10.0, 1e-6),
                    $"len={ChainLength(result)}");
            }

            // ---------------------------------------------------------
            // 3. Line fully INSIDE the edge. trimOutside → kept.
            // ---------------------------------------------------------
            {
                var src = NewChordCurve(Chord(2, 5, 8, 5));
                var result = src.AreaTrim(MakeSquareEdge(), true, false, true, false);
                rc("inside line / trimOutside -> kept (1 piece, len 6)",
                    result.Count == 1 && ApproxEq(ChainLength(result), 6.0, 1e-6),
                    $"count={result.Count} len={ChainLength(result)}");
            }

            // ---------------------------------------------------------
            // 4. Same shape, trimInside with include mode → DROPPED.
            // ---------------------------------------------------------
            {
                var src = NewChordCurve(Chord(2, 5, 8, 5));
                var result = src.AreaTrim(MakeSquareEdge(), false, true, true, false);
                rc("inside line / trimInside+include -> dropped", result.Count == 0,
                    $"count={result.Count}");
            }

            // ---------------------------------------------------------
            // 5. Same shape, trimInside without include mode → KEPT.
            // ---------------------------------------------------------
            {
                var src = NewChordCurve(Chord(2, 5, 8, 5));
                var result = src.AreaTrim(MakeSquareEdge(), false, false, true, false);
                rc("inside line / trimInside+exclude -> kept", result.Count == 1,
                    $"count={result.Count}");
            }

            // ---------------------------------------------------------
            // 6. Line fully OUTSIDE. trimInside → kept (it IS the outside part).
            // ---------------------------------------------------------
            {
                var src = NewChordCurve(Chord(20, 5, 30, 5));
                var result = src.AreaTrim(MakeSquareEdge(), false, false, true, false);
                rc("outside line / trimInside -> kept (1 piece, len 10)",
                    result.Count == 1 && ApproxEq(ChainLength(result), 10.0, 1e-6),
                    $"count={result.Count} len={ChainLength(result)}");
            }

            // ---------------------------------------------------------
            // 7. Line fully OUTSIDE, trimOutside with include mode → DROPPED.
            // ---------------------------------------------------------
            {
                var src = NewChordCurve(Chord(20, 5, 30, 5));
                var result = src.AreaTrim(MakeSquareEdge(), true, true, true, false);
                rc("outside line / trimOutside+include -> dropped", result.Count == 0,
                    $"count={result.Count}");
            }

            // ---------------------------------------------------------
            // 8. Line EDGE (no polygon): the source is returned unchanged.
            // ---------------------------------------------------------
            {
                var edge = Chord(0, 0, 10, 0);
                var src = NewChordCurve(Chord(2, 5, 8, 5));
                var result = src.AreaTrim(edge, true, false, true, false);
                rc("line edge -> source returned unchanged", result.Count == src.Count);
            }

            // ---------------------------------------------------------
            // 9. No edge at all (null): same semantics as #8 — return a
            //    single copy of the source.
            // ---------------------------------------------------------
            {
                var src = NewChordCurve(Chord(2, 5, 8, 5));
                var result = src.AreaTrim(null, true, false, true, false);
                rc("null edge -> source returned unchanged", result.Count == 1);
            }

            // ---------------------------------------------------------
            // 10. Source curve NOT mutated by AreaTrim.
            // ---------------------------------------------------------
            {
                var src = NewChordCurve(Chord(-5, 5, 15, 5));
                int origCount = src.Count;
                double origLen = ChainLength(src);
                src.AreaTrim(MakeSquareEdge(), true, false, true, false);
                rc("source curve not mutated by AreaTrim",
                    src.Count == origCount
                    && ApproxEq(ChainLength(src), origLen, 1e-6),
                    $"count {origCount}->{src.Count}, len {origLen}->{ChainLength(src)}");
            }

            // ---------------------------------------------------------
            // 11. Multi-element source curve: each CurveElement trimmed
            //     independently and results concatenated. Element A is
            //     fully inside and kept, element B is fully outside and
            //     dropped. Total kept length = 6.
            // ---------------------------------------------------------
            {
                var src = new Curve();
                src.AddCurveElement(Chord(2, 5, 8, 5));    // fully inside → kept
                src.AddCurveElement(Chord(20, 5, 30, 5));  // fully outside → dropped
                var result = src.AreaTrim(MakeSquareEdge(), true, true, true, false);
                rc("multi-element / trimOutside+include -> only inside kept", result.Count == 1
                        && ApproxEq(ChainLength(result), 6.0, 1e-6),
                    $"count={result.Count} len={ChainLength(result)}");
            }

            allPassed = (fail == 0);
            lines.Add($"── CurveAreaTrim: {pass} passed, {fail} failed ──");
            return lines;
        }

        // -----------------------------------------------------------------
        // Fixtures
        // -----------------------------------------------------------------

        internal static bool ApproxEq(double a, double b, double tol = 1e-6)
            => Math.Abs(a - b) <= tol;

        /// <summary>Edge: square with corners (0,0)-(10,0)-(10,10)-(0,10),
        /// 5 verts: 4 corners + back to (0,0).</summary>
        internal static CurveElement MakeSquareEdge()
        {
            var c = new CurveElement();
            c.AppendVertXYB(0, 0, 0);
            c.AppendVertXYB(10, 0, 0);
            c.AppendVertXYB(10, 10, 0);
            c.AppendVertXYB(0, 10, 0);
            c.AppendVertXYB(0, 0, 0);
            return c;
        }

        /// <summary>Straight two-vertex element from (x1,y1) to (x2,y2).</summary>
        internal static CurveElement Chord(double x1, double y1, double x2, double y2)
        {
            var c = new CurveElement();
            c.AppendVertXYB(x1, y1, 0);
            c.AppendVertXYB(x2, y2, 0);
            return c;
        }

        internal static Curve NewChordCurve(CurveElement ce)
        {
            var c = new Curve();
            c.AddCurveElement(ce);
            return c;
        }

        /// <summary>Sum of <see cref="CurveElement.Length"/> across the Curve's
        /// CurveElements.</summary>
        internal static double ChainLength(Curve c)
        {
            double total = 0;
            foreach (var ce in c.CurveElements) total += ce.Length();
            return total;
        }
    }
}
