/*
 * Checks CurveElement.AverageCurveMult on two parallel 100-unit lines at y=0 and y=10 and reports
 * each check as a PASS/FAIL line. Every check goes through the local ok helper, which counts
 * passes and failures. The summary line is inserted at index 0 only after all checks have run, so
 * it shows the final counts, and allPassed is true only when no check failed.
 */
using System;
using System.Collections.Generic;
using Geometry;
namespace Geometry
{
    // Plain-data checks of CurveElement.AverageCurveMult (returns a Curve).
    // Run via `--selftest`.
    public static class AverageCurveMultSelfTest
    {
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            var lines = new List<string>();
            int pass = 0, fail = 0;
            void ok(string name, bool cond, string detail = "")
            {
                if (cond) pass++; else fail++;
                lines.Add($"[{(cond ? "PASS" : "FAIL")}] {name}" + (detail == "" ? "" : "  " + detail));
            }

            // Both lines are horizontal, so every interpolated curve is horizontal too, and the Y
            // of its first vertex alone shows which fraction it sits at.
            CurveElement ce1 = Line(0), ce2 = Line(10);
            // division=4 between y=0 and y=10 → 3 interior midpoints at y=2.5,5,7.5.
            Curve c4 = ce1.AverageCurveMult(ce2, 4, 100, true);
            ok("div4: 3 interior curves", c4.Count == 3, $"got {c4.Count}");
            // The index checks are guarded by the count, so a wrong count gives one FAIL instead
            // of an out-of-range exception.
            if (c4.Count == 3)
            {
                ok("div4: y@0.25 = 2.5", Math.Abs(c4.CurveElements[0].FirstVertex.Y - 2.5) < 1e-6);
                ok("div4: y@0.50 = 5.0", Math.Abs(c4.CurveElements[1].FirstVertex.Y - 5.0) < 1e-6);
                ok("div4: y@0.75 = 7.5", Math.Abs(c4.CurveElements[2].FirstVertex.Y - 7.5) < 1e-6);
            }
            // division=2 → 1 midline at y=5.
            Curve c2 = ce1.AverageCurveMult(ce2, 2, 100, true);
            ok("div2: 1 curve", c2.Count == 1, $"got {c2.Count}");
            if (c2.Count == 1) ok("div2: midline y = 5", Math.Abs(c2.CurveElements[0].FirstVertex.Y - 5.0) < 1e-6);
            // guards
            ok("div1: empty", ce1.AverageCurveMult(ce2, 1, 100, true).Count == 0);
            ok("div0: empty", ce1.AverageCurveMult(ce2, 0, 100, true).Count == 0);

            bool all = fail == 0;
            lines.Insert(0, $"AverageCurveMultSelfTest: {pass} passed, {fail} failed");
            allPassed = all;
            return lines;
        }

        /// <summary>
        /// Builds a straight two-vertex element from x=0 to x=100 at height y, with zero bulge on
        /// both vertices.
        /// </summary>
        internal static CurveElement Line(double y)
        {
            var ce = new CurveElement();
            ce.AppendVertXYB(0, y, 0);
            ce.AppendVertXYB(100, y, 0);
            return ce;
        }
    }
}
