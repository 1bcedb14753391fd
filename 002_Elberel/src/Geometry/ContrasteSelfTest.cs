/*
 * Runs five fixed checks on Contraste and returns a report: a summary of pass and fail counts
 * first, then one PASS or FAIL line per check. allPassed is true only when no check failed.
 */
using System;
using System.Collections.Generic;
using Geometry.Marking;

namespace Geometry
{
    /// <summary>
    /// Console-runnable sanity checks for Contraste.
    /// </summary>
    public static class ContrasteSelfTest
    {
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            var lines = new List<string>();
            int pass = 0, fail = 0;

            void Assert(string name, bool ok, string detail = "")
            {
                if (ok) { pass++; } else { fail++; }
                lines.Add($"[{(ok ? "PASS" : "FAIL")}] {name}{(detail == "" ? "" : "  " + detail)}");
            }

            // Both widening cases expect the width to grow by twice the amount: 0.10 by 0.05 gives
            // 0.20, and 0 by 0.05 gives 0.10.
            Assert("widen 0.10 by 0.05 → 0.20", Near(Contraste.WidenedWidth(0.10, 0.05), 0.20), Contraste.WidenedWidth(0.10, 0.05).ToString());
            Assert("widen 0 by 0.05 → 0.10", Near(Contraste.WidenedWidth(0.0, 0.05), 0.10));
            Assert("len 100 → scale 1.0", Near(Contraste.LineTypeScaleFor(100), 1.0));
            Assert("len 500 → scale 1.0 (not >500)", Near(Contraste.LineTypeScaleFor(500), 1.0));
            // Lengths 100 and 500 both keep scale 1.0, so 500 is not yet past the threshold. With
            // the 1e-9 tolerance, 600 passes only if its result matches 1.000333 to about nine
            // decimals.
            Assert("len 600 → scale 1.000333", Near(Contraste.LineTypeScaleFor(600), 1.000333));

            allPassed = fail == 0;
            lines.Insert(0, $"ContrasteSelfTest: {pass} passed, {fail} failed");
            return lines;
        }

        private static bool Near(double a, double b) => Math.Abs(a - b) < 1e-9;
    }
}
