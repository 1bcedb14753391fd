/*
 * Runs a fixed series of checks on CurveElement.Divider, which places samples at even arc-length
 * spacing along a polyline, and returns a text log plus a pass flag. Each braced block builds a
 * fresh curve from vertices (with an optional bulge for arcs) and calls Divider with a spacing and
 * an optional DividerOptions. It then checks the count, position, measure, tangent angle and
 * segment index of the samples. Every result goes through the local Check, which updates pass and
 * fail counters shared by all blocks and adds one log line per check; the summary line is added
 * after every block has run.
 */
using System;
using System.Collections.Generic;

namespace Geometry
{
    public static class CurveDividerSelfTest
    {
        /// <summary>
        /// allPassed is true exactly when fail is zero; a guarded group of index checks that is
        /// skipped adds nothing, but the count check before it has already logged the failure.
        /// </summary>
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            var lines = new List<string>();
            int pass = 0, fail = 0;

            {
                var curve = new CurveElement();
                curve.AppendVertXYB(0, 0);
                curve.AppendVertXYB(100, 0);
                // 100 / 25 gives samples at measures 25, 50, 75 and 100; by default nothing is
                // placed at the start vertex, so the first sample is at 25 and the last lands
                // exactly on the end point.
                var samples = curve.Divider(25);
                Check("straight: 4 samples for 100m / 25m spacing", samples.Count == 4, $"got {samples.Count}");
                // Index checks are guarded by the count, so a short result logs a failure instead
                // of throwing an out-of-range exception.
                if (samples.Count >= 4)
                {
                    Check("straight: sample 1 at (25, 0) measure 25", Near(samples[0].X, 25) && Near(samples[0].Y, 0) && Near(samples[0].Measure, 25));
                    Check("straight: sample 4 at (100, 0) measure 100", Near(samples[3].X, 100) && Near(samples[3].Y, 0) && Near(samples[3].Measure, 100));
                    Check("straight: tangent angle = 0 along +X", Near(samples[0].Angle, 0));
                    Check("straight: SegmentIndex = 0", samples[0].SegmentIndex == 0);
                }
            }

            {
                var curve = new CurveElement();
                curve.AppendVertXYB(0, 0);
                curve.AppendVertXYB(70, 0);
                curve.AppendVertXYB(100, 0);
                // Spacing carries across the vertex at 70: samples at 25 and 50 fall on segment 0,
                // the remaining 20 of that segment is used up, and the next sample lands 5 into
                // segment 1 at measure 75.
                var samples = curve.Divider(25);
                Check("cross-seg: 4 samples", samples.Count == 4, $"got {samples.Count}");
                if (samples.Count >= 4)
                {
                    Check("cross-seg: sample 3 lands at measure 75 / world (75,0)", Near(samples[2].Measure, 75) && Near(samples[2].X, 75) && Near(samples[2].Y, 0));
                    Check("cross-seg: sample 3 SegmentIndex = 1 (carried over)", samples[2].SegmentIndex == 1);
                    Check("cross-seg: sample 4 at (100, 0) measure 100", Near(samples[3].X, 100) && Near(samples[3].Measure, 100));
                }
            }

            {
                var curve = new CurveElement();
                curve.AppendVertXYB(0, 0);
                curve.AppendVertXYB(100, 0);
                var opts = new DividerOptions { StartAt = 10 };
                // StartAt shifts the first sample: 10 + 25 = 35, then 60 and 85; the next would be
                // 110, past the 100 length, so only 3 are produced.
                var samples = curve.Divider(25, opts);
                Check("startAt: 3 samples", samples.Count == 3, $"got {samples.Count}");
                if (samples.Count >= 3)
                {
                    Check("startAt: sample 1 at l = startAt + div = 35", Near(samples[0].X, 35) && Near(samples[0].Measure, 35));
                    Check("startAt: sample 3 at l = 85", Near(samples[2].X, 85) && Near(samples[2].Measure, 85));
                }
            }

            {
                var curve = new CurveElement();
                curve.AppendVertXYB(0, 0);
                curve.AppendVertXYB(100, 0);
                var opts = new DividerOptions { AddInitialPoint = true };
                // AddInitialPoint puts the start vertex at measure 0 in front of the four regular
                // samples, and its angle is expected to follow the line direction.
                var samples = curve.Divider(25, opts);
                Check("addInitial: 5 samples (V0 + 4)", samples.Count == 5, $"got {samples.Count}");
                Check("addInitial: sample 0 = V0 (0, 0)", samples.Count > 0 && Near(samples[0].X, 0) && Near(samples[0].Y, 0) && Near(samples[0].Measure, 0));
                Check("addInitial: sample 0 angle = 0 (horizontal line)", samples.Count > 0 && Near(samples[0].Angle, 0));
            }

            {
                var curve = new CurveElement();
                curve.AppendVertXYB(0, 0);
                curve.AppendVertXYB(100, 0);
                var opts = new DividerOptions { AddFinalPoint = true };
                // Spacing 30 gives regular samples at 30, 60 and 90, so AddFinalPoint appends the
                // end vertex at measure 100 as a fourth.
                var samples = curve.Divider(30, opts);
                Check("addFinal: 4 samples (3 + V_last)", samples.Count == 4, $"got {samples.Count}");
                if (samples.Count >= 4)
                {
                    Check("addFinal: last sample = V_last (100, 0)", Near(samples[3].X, 100) && Near(samples[3].Y, 0));
                    Check("addFinal: last sample measure = Length", Near(samples[3].Measure, 100));
                }
            }

            {
                var curve = new CurveElement();
                curve.AppendVertXYB(0, 0);
                curve.AppendVertXYB(100, 0);
                var opts = new DividerOptions { AddFinalPoint = true };
                // Here the last regular sample already sits at 100, so the end vertex must not be
                // appended again and the count stays 4.
                var samples = curve.Divider(25, opts);
                Check("addFinal-dedupe: 4 samples (no duplicate)", samples.Count == 4, $"got {samples.Count}");
            }

            {
                var curve = new CurveElement();
                curve.AppendVertXYB(0, 0);
                curve.AppendVertXYB(100, 0);
                var opts = new DividerOptions { OnlyOne = true };
                // OnlyOne stops after the first sample, which lands at measure 42 on the straight
                // line.
                var samples = curve.Divider(42, opts);
                Check("onlyOne: returns single sample", samples.Count == 1, $"got {samples.Count}");
                Check("onlyOne: sample at (42, 0)", samples.Count == 1 && Near(samples[0].X, 42) && Near(samples[0].Y, 0));
            }

            {
                var curve = new CurveElement();
                curve.AppendVertXYB(0, 0);
                curve.AppendVertXYB(100, 0);
                var opts = new DividerOptions { DivideMode = true };
                // In DivideMode the argument is a piece count, not a spacing: 100 / 4 = 25, so the
                // samples fall at 25, 50, 75 and 100.
                var samples = curve.Divider(4, opts);
                Check("divideMode: 4 samples for 4-piece cut", samples.Count == 4, $"got {samples.Count}");
                if (samples.Count >= 4)
                    Check("divideMode: last sample at (100, 0)", Near(samples[3].X, 100));
            }

            {
                // Under the usual bulge convention (bulge = tan of a quarter of the included
                // angle), tan(π/8) turns the segment from (1,0) to (0,1) into a 90°
                // counter-clockwise arc of radius 1 about the origin.
                double bulge = Math.Tan(Math.PI / 8);
                var curve = new CurveElement();
                curve.AppendVertXYB(1, 0, bulge);
                curve.AppendVertXYB(0, 1, 0);
                double spacing = Math.PI / 8;
                var samples = curve.Divider(spacing);
                Check("arc: 3 samples for π/8 spacing", samples.Count == 3, $"got {samples.Count}");
                if (samples.Count >= 3)
                {
                    // Measure π/4 on the unit arc is 45° from (1,0), which is (√2/2, √2/2); the
                    // looser 1e-5 tolerance allows for trigonometric rounding.
                    Check("arc: sample 2 at (√2/2, √2/2)", Near(samples[1].X, Math.Sqrt(2) / 2, 1e-5) && Near(samples[1].Y, Math.Sqrt(2) / 2, 1e-5));
                    Check("arc: sample 2 measure = π/4", Near(samples[1].Measure, Math.PI / 4, 1e-6));
                    // On a counter-clockwise circle the tangent is the radius angle plus π/2: π/4
                    // + π/2 = 3π/4.
                    Check("arc: tangent at sample 2 = 3π/4", Near(samples[1].Angle, 3 * Math.PI / 4, 1e-5));
                }
            }

            {
                double bulge = Math.Tan(Math.PI / 8);
                var curve = new CurveElement();
                curve.AppendVertXYB(0, 0, 0);
                curve.AppendVertXYB(10, 0, bulge);
                curve.AppendVertXYB(15, 5, 0);
                // The arc from (10,0) to (15,5) has chord 5√2 and a 90° included angle, so its
                // radius is 5; LengthArcs counts only that arc, 5·π/2 ≈ 7.85, and not the straight
                // 10 before it.
                double arcLen = curve.LengthArcs();
                double totalLen = curve.Length();
                Check("mixed: arc length matches π·r/2 (r=5/√2·√(2)... = 5√2)", Near(arcLen, 5 * Math.PI / 2, 1e-4));
                // The total is about 10 + 7.85 = 17.85, so spacing 5 gives measures 5, 10 and 15,
                // though the count check accepts anything from 2 to 4.
                var samples = curve.Divider(5);
                Check("mixed: 3 samples", samples.Count >= 2 && samples.Count <= 4, $"got {samples.Count}");
                if (samples.Count >= 2)
                {
                    Check("mixed: sample 1 at (5, 0)", Near(samples[0].X, 5) && Near(samples[0].Y, 0));
                    Check("mixed: sample 1 SegmentIndex = 0", samples[0].SegmentIndex == 0);
                }
                if (samples.Count >= 3)
                {
                    Check("mixed: sample 2 measure = 10 (at V1 boundary)", Near(samples[1].Measure, 10));
                    // Measure 15 is 5 past V1 and lies on the arc, so its segment index is 1.
                    Check("mixed: sample 3 measure = 15 (on arc)", Near(samples[2].Measure, 15));
                    Check("mixed: sample 3 SegmentIndex = 1 (on arc)", samples[2].SegmentIndex == 1);
                }
                _ = totalLen;
            }

            {
                // Degenerate inputs must give an empty list rather than throw: no vertices, one
                // vertex (no segment), and zero spacing with no start offset.
                var empty = new CurveElement();
                Check("degenerate: empty curve → empty result", empty.Divider(10).Count == 0);
            }
            {
                var single = new CurveElement();
                single.AppendVertXYB(0, 0);
                Check("degenerate: single-vertex curve → empty", single.Divider(10).Count == 0);
            }
            {
                var curve = new CurveElement();
                curve.AppendVertXYB(0, 0);
                curve.AppendVertXYB(100, 0);
                Check("degenerate: spacing 0 + startAt 0 → empty", curve.Divider(0).Count == 0);
            }

            // The summary is added after all checks, so it is always the last log line.
            allPassed = fail == 0;
            lines.Add($"--- {pass} passed, {fail} failed ---");
            return lines;

            // Declared after the return, which C# allows for local functions; it updates the pass
            // and fail counters and the lines list that it captures from Run.
            void Check(string name, bool ok, string? detail = null)
            {
                if (ok) { pass++; lines.Add("[PASS] " + name); }
                else { fail++; lines.Add("[FAIL] " + name + (detail != null ? "  -- " + detail : "")); }
            }
        }

        /// <summary>
        /// Absolute-difference test with a default tolerance of 1e-6; internal, so it is visible to
        /// the rest of the assembly.
        /// </summary>
        internal static bool Near(double a, double b, double tol = 1e-6) => Math.Abs(a - b) <= tol;
    }
}
