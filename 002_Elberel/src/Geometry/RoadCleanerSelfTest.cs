/*
 * Exercises RoadCleaner.Clean on a straight line from x 0 to x 100, with two pick points 5 units
 * off the line at x 30 and x 70. Each case checks whether the line was affected, the piece count
 * and the summed piece length. The cases cover trim, inverse trim, break, a gap distance, a
 * rejecting distance limit and a single usable point.
 */
using System;
using System.Collections.Generic;

using Geometry;
using Geometry.Marking;

namespace Geometry
{
    /// <summary>
    /// Self-test do RoadCleaner — linha horizontal 0,0 → 100,0.
    /// </summary>
    public static class RoadCleanerSelfTest
    {
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            var lines = new List<string>();
            int pass = 0, fail = 0;

            // Built anew for each case, so every Clean call starts from the same two-vertex line.
            CurveElement MakeLine()
            {
                var ln = new CurveElement();
                ln.AppendVertXYB(0, 0.0, 0.0);
                ln.AppendVertXYB(100, 0.0, 0.0);
                return ln;
            }
            // Summing the piece lengths catches cuts in the wrong place, which a piece count alone
            // would miss.
            double TotalLen(RoadCleanResult r)
            {
                double acc = 0;
                foreach (CurveElement p in r.Pieces) acc += p.Length();
                return acc;
            }

            var pStart = new Point(30, 5);
            var pEnd = new Point(70, -5);

            // Trim: some no meio, sobram 0-30 e 70-100.
            RoadCleanResult r1 = RoadCleaner.Clean(MakeLine(), pStart, pEnd, RoadCleanMode.Trim,
                inverse: false, distance: 0, maxDistance: 0, scale: 1e-9);
            // The picks project to x 30 and x 70, so trimming drops 30–70 and keeps 0–30 plus
            // 70–100: 30 + 30 = 60.
            Check("trim affected", r1.Affected, "");
            Check("trim → 2 pieces", r1.Pieces.Count == 2, r1.Pieces.Count.ToString());
            Check("trim total length 60", NearD(TotalLen(r1), 60), TotalLen(r1).ToString());

            // Trim inverso: sobra só o miolo 30-70.
            RoadCleanResult r2 = RoadCleaner.Clean(MakeLine(), pStart, pEnd, RoadCleanMode.Trim,
                inverse: true, distance: 0, maxDistance: 0, scale: 1e-9);
            // Inverse keeps only the span between the picks: 70 − 30 = 40.
            Check("inverse → 1 piece", r2.Pieces.Count == 1, "");
            Check("inverse length 40", NearD(TotalLen(r2), 40), TotalLen(r2).ToString());

            // Break: arbitra os dois cortes, vira 3 pedaços.
            RoadCleanResult r3 = RoadCleaner.Clean(MakeLine(), pStart, pEnd, RoadCleanMode.Break,
                inverse: false, distance: 0, maxDistance: 0, scale: 1e-9);
            // Break removes nothing. The two cuts give 0–30, 30–70 and 70–100, still 100 in total.
            Check("break → 3 pieces", r3.Pieces.Count == 3, r3.Pieces.Count.ToString());
            Check("break total length 100", NearD(TotalLen(r3), 100), TotalLen(r3).ToString());

            // Folga alarga a remoção: 30-5 / 70+5 → sobram 0-25 e 75-100.
            RoadCleanResult r4 = RoadCleaner.Clean(MakeLine(), pStart, pEnd, RoadCleanMode.Trim,
                inverse: false, distance: 5, maxDistance: 0, scale: 1e-9);
            Check("folga total length 50", NearD(TotalLen(r4), 50), TotalLen(r4).ToString());

            // Tolerância máxima inválida → no-op.
            RoadCleanResult r5 = RoadCleaner.Clean(MakeLine(), pStart, pEnd, RoadCleanMode.Trim,
                inverse: false, distance: 0, maxDistance: 3, scale: 1e-9);
            // Both picks lie 5 units off the line, beyond maxDistance 3, so nothing is cut and no
            // pieces come back. The earlier cases pass 0 and are expected to accept that offset.
            Check("over-limit → not affected", !r5.Affected && r5.Pieces.Count == 0);

            // 1 ponto só: remove a partir do mais próximo até a ponta (sobram 0-30).
            RoadCleanResult r1p = RoadCleaner.Clean(MakeLine(), new Point(30, 5), new Point(70, 50),
                RoadCleanMode.Trim, inverse: false, distance: 0, maxDistance: 10, scale: 1e-9);
            // (70, 50) is 50 units away, past maxDistance 10, so only (30, 5) counts. The kept
            // part is the single piece from x 0 to x 30.
            Check("1-point trim → 1 piece to start", r1p.Pieces.Count == 1 && NearD(TotalLen(r1p), 30),
                r1p.Pieces.Count + "/" + TotalLen(r1p));

            allPassed = fail == 0;
            lines.Insert(0, $"RoadCleanerSelfTest: {pass} passed, {fail} failed");
            return lines;

            void Check(string name, bool ok, string detail = "")
            {
                if (ok) pass++; else fail++;
                lines.Add($"[{(ok ? "PASS" : "FAIL")}] {name}" + (detail == "" ? "" : "  " + detail));
            }
        }

        /// <summary>
        /// This tolerance is looser than the 1e-9 used for coordinates, which leaves room for
        /// rounding in the summed lengths.
        /// </summary>
        internal static bool NearD(double a, double b) => Math.Abs(a - b) < 1e-6;
    }
}
