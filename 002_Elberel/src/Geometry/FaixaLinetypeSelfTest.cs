/*
 * Runs FaixaLinetype.TryParse on dash specifications: plain '30x20', a decimal form, an upper-case
 * padded form, device suffixes and invalid strings. It asserts the parsed name, mark, gap, dash
 * array, pattern length and device fields. Each check combines its assertion with the TryParse
 * result, so a failed parse records FAIL instead of throwing, and the summary is inserted at the
 * top after all checks.
 */
using System.Collections.Generic;
using ElbeRel.Core.Styles;

namespace Geometry
{
    /// <summary>Self-test for the pattern-driven Faixa linetype parser.</summary>
    public static class FaixaLinetypeSelfTest
    {
        public static System.Collections.Generic.IReadOnlyList<string> Run(out bool allPassed)
        {
            var lines = new List<string>(); int pass = 0, fail = 0;
            void Check(string name, bool ok, string detail = "") { if (ok) pass++; else fail++; lines.Add($"[{(ok ? "PASS" : "FAIL")}] {name}" + (detail != "" ? "  " + detail : "")); }
            // Uses a strict less-than test against a fixed 1e-9 absolute tolerance, with no
            // tolerance parameter.
            static bool Near(double a, double b) => System.Math.Abs(a - b) < 1e-9;

            // 30x20 → mark 30, gap 20 → dash {30,-20}, pattern 50, no device.
            bool ok30 = FaixaLinetype.TryParse("30x20", out var p30);
            Check("parse 30x20 ok", ok30 && p30 != null);
            // The && after ok30 short-circuits, so p30.Name is read only when parsing succeeded;
            // the detail uses p30?.Name for the same reason.
            Check("30x20 name", ok30 && p30.Name == "30x20", p30?.Name);
            Check("30x20 mark/gap", ok30 && Near(p30.Mark, 30) && Near(p30.Gap, 20));
            // The dash array holds the mark, then the gap as a negative value, so 30x20 becomes
            // {30, −20} and the pattern length is 30 + 20 = 50.
            Check("30x20 dash array", ok30 && p30.SupportsDashArray && p30.Dashes != null && p30.Dashes.Length == 2 && Near(p30.Dashes[0], 30) && Near(p30.Dashes[1], -20));
            Check("30x20 pattern length", ok30 && Near(p30.PatternLength, 50));
            Check("30x20 no device", ok30 && !p30.HasDevice);

            // Floats parse.
            bool okF = FaixaLinetype.TryParse("4.5x6", out var pF);
            Check("4.5x6 name", okF && pF.Name == "4.5x6", pF?.Name);
            Check("4.5x6 dash", okF && Near(pF.Dashes[0], 4.5) && Near(pF.Dashes[1], -6));

            // Case/whitespace normalization → canonical lowercase 'x'.
            bool okUp = FaixaLinetype.TryParse("  10X5 ", out var pUp);
            // Surrounding spaces are trimmed, and the upper-case X is expected to become a
            // lower-case x in the name.
            Check("10X5 normalized to 10x5", okUp && pUp.Name == "10x5", pUp?.Name);

            // Trailing device designator: drawn, but NOT dash-representable.
            bool okDev = FaixaLinetype.TryParse("1x2ta", out var pDev);
            // The separator is expected lower-case while the device code is expected upper-case,
            // which gives the name '1x2TA'.
            Check("1x2ta name", okDev && pDev.Name == "1x2TA", pDev?.Name);
            Check("1x2ta has device, no dash array", okDev && pDev.HasDevice && pDev.DeviceCode == "TA" && !pDev.SupportsDashArray);

            // Device-only (no dash segment at all).
            bool okTa = FaixaLinetype.TryParse("ta8", out var pTa);
            Check("ta8 device-only flagged", okTa && pTa.HasDevice && !pTa.SupportsDashArray && pTa.DeviceCode == "TA", pTa?.Name);

            // Invalid inputs are not matched.
            Check("empty rejected", !FaixaLinetype.TryParse("", out _));
            // A zero mark or a zero gap is expected to fail parsing, as is the empty string above.
            Check("zero gap rejected", !FaixaLinetype.TryParse("5x0", out _));
            Check("zero mark rejected", !FaixaLinetype.TryParse("0x5", out _));

            allPassed = fail == 0;
            lines.Insert(0, $"FaixaLinetypeSelfTest: {pass} passed, {fail} failed");
            return lines;
        }
    }
}
