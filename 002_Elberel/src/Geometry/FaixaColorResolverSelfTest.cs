/*
 * Asserts the color index that FaixaColorResolver.Resolve returns for a set of SINA_HOR layer
 * names. It covers several color codes, the _MAN and _REM variants, lower-case input, and a
 * non-faixa layer that must give no value. Each Check updates shared pass/fail counters and adds a
 * report line, and the summary is inserted at the top once all checks have run.
 */
using System.Collections.Generic;
using ElbeRel.Core.Styles;

namespace Geometry
{
    public static class FaixaColorResolverSelfTest
    {
        public static System.Collections.Generic.IReadOnlyList<string> Run(out bool allPassed)
        {
            var lines = new List<string>(); int pass = 0, fail = 0;
            // The detail is appended only when it is non-empty; here the default is an empty
            // string rather than null.
            void Check(string name, bool ok, string detail = "") { if (ok) pass++; else fail++; lines.Add($"[{(ok ? "PASS" : "FAIL")}] {name}" + (detail != "" ? "  " + detail : "")); }

            // BR implantar → 255, manter → 253, remover → 10.
            Check("BR implantar → 255",
                FaixaColorResolver.Resolve("SINA_HOR_BR_30x20_LFO3", null).GetValueOrDefault() == 255,
                $"{FaixaColorResolver.Resolve("SINA_HOR_BR_30x20_LFO3", null)}");
            // BR and AM are both expected to give 253 with _MAN, so that suffix decides the value
            // regardless of the color code.
            Check("BR manter → 253",
                FaixaColorResolver.Resolve("SINA_HOR_BR_30x20_LFO3_MAN", null).GetValueOrDefault() == 253,
                $"{FaixaColorResolver.Resolve("SINA_HOR_BR_30x20_LFO3_MAN", null)}");
            Check("BR remover → 10",
                FaixaColorResolver.Resolve("SINA_HOR_BR_LCO_REM", null).GetValueOrDefault() == 10);

            // AM implantar → 40, manter → 253.
            Check("AM implantar → 40",
                FaixaColorResolver.Resolve("SINA_HOR_AM_30x20_LFO3", null).GetValueOrDefault() == 40);
            Check("AM manter → 253",
                FaixaColorResolver.Resolve("SINA_HOR_AM_LFO3_MAN", null).GetValueOrDefault() == 253);

            // PR → 250 ; VM → 1 ; AZ → 5.
            Check("PR → 250", FaixaColorResolver.Resolve("SINA_HOR_PR_30x20", null).GetValueOrDefault() == 250);
            Check("VM → 1",   FaixaColorResolver.Resolve("SINA_HOR_VM_LFO3", null).GetValueOrDefault() == 1);
            Check("AZ → 5",   FaixaColorResolver.Resolve("SINA_HOR_AZ_LFO3", null).GetValueOrDefault() == 5);

            // Case-insensitive.
            Check("case-insensitive", FaixaColorResolver.Resolve("sina_hor_pr_30x20", null).GetValueOrDefault() == 250);

            // Non-faixa layer → null.
            Check("non-faixa → null", !FaixaColorResolver.Resolve("EIXO", null).HasValue);
            // ResolveOr is expected to return the supplied default 7 for EIXO, where Resolve gives
            // no value.
            Check("ResolveOr fallback", FaixaColorResolver.ResolveOr("EIXO", 7, null) == 7);

            allPassed = fail == 0;
            // Inserted at index 0, so the summary comes before the PASS/FAIL lines.
            lines.Insert(0, $"FaixaColorResolverSelfTest: {pass} passed, {fail} failed");
            return lines;
        }
    }
}
