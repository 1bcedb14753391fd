using System;
using System.Collections.Generic;

namespace Geometry
{
    /// <summary>
    /// Self-tests for CurveElement.OffsetClosedOutward — the Edge-curve
    /// surcharge/extension. Guards the convention (a closed curve passed to a
    /// positive surcharge grows OUTWARD and the curve preserves the filled
    /// polygon's winding, so it stays interpretable as "inside/outside" whether
    /// it was drawn clockwise or counterclockwise).
    /// </summary>
    public static class OffsetClosedSelfTest
    {
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            List<string> lines = new List<string>();
            int pass = 0, fail = 0;
            void Rec(string name, bool ok, string detail = "")
            {
                if (ok) pass++; else fail++;
                lines.Add($"[{(ok ? "PASS" : "FAIL")}] {name}{(detail == "" ? "" : "  " + detail)}");
            }
            static bool Near(double a, double b, double tol = 1e-3)
                => Math.Abs(a - b) < tol;
            (double minX, double maxX, double minY, double maxY) Box(CurveElement ce)
            {
                ce.GetBoundingBox(out double minX, out double maxX, out double minY, out double maxY,
                    out _, out _);
                return (minX, maxX, minY, maxY);
            }

            // 1. Both traversal directions of the same 0–10 square, closed,
            //    must expand the SAME way (winding preserved).
            foreach (var (label, ring) in new[] { ("CCW", MakeSquareCcw()), ("CW", MakeSquareCw()) })
            {
                CurveElement big = ring.OffsetClosedOutward(1.0);
                Rec($"square {label}: expanded (not null)", big != null && big.IsValid);
                if (big != null && big.IsValid)
                {
                    var (minX, maxX, minY, maxY) = Box(big);
                    Rec($"square {label}: box grew to ~-1..11",
                        Near(minX, -1, 1e-2) && Near(maxX, 11, 1e-2) && Near(minY, -1, 1e-2) && Near(maxY, 11, 1e-2),
                        $"[{minX:0.##},{maxX:0.##}]×[{minY:0.##},{maxY:0.##}]");
                }
            }

            // 2. Circle: r=5 → r≈6.
            CurveElement circ = CurveElement.CreateCircle(0, 0, 5);
            CurveElement circBig = circ.OffsetClosedOutward(1.0);
            Rec("circle: expanded (not null)", circBig != null && circBig.IsValid);
            if (circBig != null && circBig.IsValid)
            {
                var (minX, maxX, minY, maxY) = Box(circBig);
                Rec("circle: grew to r≈6 (box -6..6, not r=4)",
                    Near(maxX - minX, 12.0, 5e-2) && Near(maxY - minY, 12.0, 5e-2),
                    $"w={maxX - minX:0.###} h={maxY - minY:0.###}");
            }

            // 3. Open curve must be ignored (only closed rings), even with a surcharge.
            CurveElement open = new CurveElement();
            open.AppendVertXYB(0, 0, 0); open.AppendVertXYB(10, 0, 0);
            Rec("open curve → null", open.OffsetClosedOutward(1.0) == null);

            allPassed = fail == 0;
            lines.Insert(0, $"OffsetClosedSelfTest: {pass} passed, {fail} failed");
            return lines;
        }

        internal static CurveElement MakeSquareCcw()
        {
            CurveElement s = new CurveElement();
            s.AppendVertXYB(0, 0, 0); s.AppendVertXYB(10, 0, 0); s.AppendVertXYB(10, 10, 0);
            s.AppendVertXYB(0, 10, 0); s.AppendVertXYB(0, 0, 0);
            return s;
        }

        internal static CurveElement MakeSquareCw()
        {
            CurveElement s = new CurveElement();
            s.AppendVertXYB(0, 0, 0); s.AppendVertXYB(0, 10, 0); s.AppendVertXYB(10, 10, 0);
            s.AppendVertXYB(10, 0, 0); s.AppendVertXYB(0, 0, 0);
            return s;
        }
    }
}
