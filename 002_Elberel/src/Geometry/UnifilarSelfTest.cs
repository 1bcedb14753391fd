/*
 * Checks Unifilar.ToUnifilar, which maps road elements onto a reference axis so each output vertex
 * holds the station as X and the drawn offset as Y. With a straight axis along y = 0 from 0 to
 * 1000, the station equals x and the signed offset equals y, with left positive. By default that
 * offset is negated. Baseline, Segment and One build the axis, the two-vertex elements and the
 * Curve wrappers the calls need.
 */
using System;
using System.Collections.Generic;

namespace Geometry
{
    /// <summary>Headless checks for the unifilar-network transform
    /// (<see cref="Geometry.Alignment.Unifilar"/>).</summary>
    public static class UnifilarSelfTest
    {
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            var lines = new List<string>(); int pass = 0, fail = 0;

            // Horizontal reference axis, station 0..1000.
            var eix = Baseline();

            // A road element parallel to the baseline at 5 m left (+y), stations 100..400.
            var u = Geometry.Alignment.Unifilar.ToUnifilar(One(Segment(100, 5, 400, 5)), eix, 0, 0, 0);
            Check("left-parallel → 1 piece", u.Count == 1, $"got {u.Count}", ref lines, ref pass, ref fail);
            // Indexing CurveElements[0] is guarded so that a wrong piece count adds a FAIL instead
            // of throwing.
            if (u.Count == 1)
            {
                var el = u.CurveElements[0];
                Check("left: stations preserved (100→400)", Near(el.FirstVertex.X, 100) && Near(el.LastVertex.X, 400),
                      $"{el.FirstVertex.X}→{el.LastVertex.X}", ref lines, ref pass, ref fail);
                // y = 5 lies left of the axis, and negation draws it at -5. X keeps the stations
                // 100 and 400.
                Check("left: offset = -5 (negated signed)", Near(el.FirstVertex.Y, -5) && Near(el.LastVertex.Y, -5),
                      $"{el.FirstVertex.Y}", ref lines, ref pass, ref fail);
            }

            // Right-parallel road 3 m off: the negated offset lands on +3.
            var u2 = Geometry.Alignment.Unifilar.ToUnifilar(One(Segment(200, -3, 500, -3)), eix, 0, 0, 0);
            Check("right-parallel → offset +3", u2.Count == 1 && Near(u2.CurveElements[0].FirstVertex.Y, +3),
                  u2.Count > 0 ? u2.CurveElements[0].FirstVertex.Y.ToString() : "empty", ref lines, ref pass, ref fail);

            // offsetAdd shifts the drawn offset: -5 + 50 = 45.
            var u3 = Geometry.Alignment.Unifilar.ToUnifilar(One(Segment(100, 5, 400, 5)), eix, 50, 0, 0);
            // offsetAdd is applied after negation: -5 + 50 = 45.
            Check("offsetAdd 50 → -5+50 = 45", u3.Count == 1 && Near(u3.CurveElements[0].FirstVertex.Y, 45), "", ref lines, ref pass, ref fail);

            // negate=false keeps the sign: drawn offset is +5 itself.
            var u4 = Geometry.Alignment.Unifilar.ToUnifilar(One(Segment(100, 5, 400, 5)), eix, 0, 0, 0, false);
            // Passing false as the optional sixth argument skips negation, so the drawn offset
            // stays at +5.
            Check("negate=false → +5", u4.Count == 1 && Near(u4.CurveElements[0].FirstVertex.Y, +5), "", ref lines, ref pass, ref fail);

            // Two separate elements → two pieces.
            var u5 = Geometry.Alignment.Unifilar.ToUnifilar(One(Segment(100, 5, 200, 5), Segment(600, -2, 800, -2)), eix, 0, 0, 0);
            // Two elements at different stations, 100..200 and 600..800, must stay as two separate
            // pieces.
            Check("two elements → two pieces", u5.Count == 2, $"got {u5.Count}", ref lines, ref pass, ref fail);

            // Sanity limit: a vertex beyond maxOffsetAbsolute clips the element.
            var far = new CurveElement();
            far.AppendVertXYB(100, 5, 0); far.AppendVertXYB(200, 5, 0);
            far.AppendVertXYB(900, 5000, 0);                                       // way out
            // With a limit of 10, the vertex (900,5000) is rejected while the two vertices at y =
            // 5 stay. One two-vertex piece is expected.
            var u6 = Geometry.Alignment.Unifilar.ToUnifilar(One(far), eix, 0, 0, 10);
            Check("maxOffset rejects the far vertex → 1 piece of 2 verts",
                  u6.Count == 1 && u6.CurveElements[0].Vertices.Count == 2, $"pieces={u6.Count}", ref lines, ref pass, ref fail);

            // Guards.
            var u7 = Geometry.Alignment.Unifilar.ToUnifilar(One(Segment(0, 1, 10, 1)), null, 0, 0, 0);
            // A null reference axis must yield an empty result rather than an exception.
            Check("null reference → empty", u7.Count == 0, "", ref lines, ref pass, ref fail);

            allPassed = fail == 0;
            lines.Insert(0, $"{nameof(UnifilarSelfTest)}: {pass} passed, {fail} failed");
            return lines;
        }

        static void Check(string name, bool ok, string detail, ref List<string> lines, ref int pass, ref int fail)
        { if (ok) pass++; else fail++; lines.Add($"[{(ok ? "PASS" : "FAIL")}] {name}{(detail == "" ? "" : "  " + detail)}"); }
        /// <summary>
        /// Near allows 1e-4 of floating-point error in stations and offsets.
        /// </summary>
        internal static bool Near(double a, double b) => Math.Abs(a - b) < 1e-4;

        internal static CurveElement Baseline()
        {
            var c = new CurveElement();
            c.AppendVertXYB(0, 0, 0);
            c.AppendVertXYB(1000, 0, 0);
            return c;
        }

        internal static CurveElement Segment(double x0, double y0, double x1, double y1)
        {
            var c = new CurveElement();
            c.AppendVertXYB(x0, y0, 0);
            c.AppendVertXYB(x1, y1, 0);
            return c;
        }

        /// <summary>
        /// One wraps the elements in a single Curve in argument order, matching the Curve parameter
        /// ToUnifilar takes.
        /// </summary>
        internal static Curve One(params CurveElement[] els) { var c = new Curve(); foreach (var e in els) c.AddCurveElement(e); return c; }
    }
}
