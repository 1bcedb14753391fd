/*
 * Checks how FaixaLayer parses, resizes, builds and rebuilds layer names against exact expected
 * values. Each result goes through the local Assert into a list of report lines. The summary count
 * line is inserted at index 0 after all checks, and allPassed reports whether none failed.
 */
using System;
using System.Collections.Generic;
using ElbeRel.Core.Styles;

namespace Geometry
{
    /// <summary>
    /// Console-runnable sanity checks for Styles.FaixaLayer.
    /// </summary>
    public static class FaixaLayerSelfTest
    {
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            var lines = new List<string>();
            int pass = 0, fail = 0;

            // Counts the outcome and appends one report line. The detail follows two spaces only
            // when it is non-empty, and callers compute it even when the check passes.
            void Assert(string name, bool ok, string detail = "")
            {
                if (ok) { pass++; } else { fail++; }
                lines.Add($"[{(ok ? "PASS" : "FAIL")}] {name}{(detail == "" ? "" : "  " + detail)}");
            }

            // ---------------- parse ----------------
            var p1 = FaixaLayer.Parse("SINA_HOR_AM_30x20_LFO3");
            // The two-letter colour code must also be mapped to its full name in Cor. A name with
            // no material segment leaves Material as an empty string, not null.
            Assert("parse sigla AM", p1.CorSigla == "AM" && p1.Cor == "amarela", p1.CorSigla + "/" + p1.Cor);
            Assert("parse cadencia 30x20", p1.Cadencia == "30x20", p1.Cadencia);
            Assert("parse code LFO3", p1.Codigo == "LFO3", p1.Codigo);
            Assert("parse no material", p1.Material == "", p1.Material);
            Assert("parse IsSinaHor", p1.IsSinaHor);

            var p2 = FaixaLayer.Parse("ELBEREL_FOO");
            // The ELBEREL_ prefix is expected to be removed first, so the remainder FOO becomes
            // both Original and Codigo.
            Assert("parse ELBEREL_ strip", p2.Original == "FOO" && p2.Codigo == "FOO", p2.Codigo);

            var p3 = FaixaLayer.Parse("SINA_HOR_BR_30x20_TER+30_LFO3_MAN");
            // The action suffix keeps its leading underscore, and a material segment between
            // cadence and code must not be taken for the code.
            Assert("parse acao MAN", p3.Acao == "_MAN", p3.Acao);
            Assert("parse material TER+30", p3.Material == "TER+30", p3.Material);
            Assert("parse code w/ material", p3.Codigo == "LFO3", p3.Codigo);

            var p4 = FaixaLayer.Parse("SINA_HOR_BR_TA4_LMS2");
            Assert("parse device tacha", p4.Tacha == "tacha" && p4.SoTacha, $"{p4.Tacha}/{p4.SoTacha}");

            // ---------------- TransformSize ----------------
            Assert("TransformSize 30x20 +0.1", FaixaLayer.TransformSize("30x20", 0.1) == "30.1x19.9", FaixaLayer.TransformSize("30x20", 0.1));
            // The delta is added to the first dimension and subtracted from the second, so 30x20
            // with 0.1 gives 30.1x19.9. A zero delta keeps integer formatting, and unparseable
            // input returns the text Invalid input instead of throwing.
            Assert("TransformSize integer stays integer", FaixaLayer.TransformSize("30x20", 0.0) == "30x20", FaixaLayer.TransformSize("30x20", 0.0));
            Assert("TransformSize invalid", FaixaLayer.TransformSize("abc", 1.0) == "Invalid input");

            // ---------------- Build ----------------
            Assert("Build basic", FaixaLayer.Build("AM", "30x20", "LFO3", "", "") == "SINA_HOR_AM_30x20_LFO3", FaixaLayer.Build("AM", "30x20", "LFO3", "", ""));
            // Build must accept either the colour code or its full name and give the same layer.
            // An empty cadence drops that segment entirely, and a material goes between cadence
            // and code.
            Assert("Build accepts full name", FaixaLayer.Build("amarela", "30x20", "LFO3", "", "") == "SINA_HOR_AM_30x20_LFO3", FaixaLayer.Build("amarela", "30x20", "LFO3", "", ""));
            Assert("Build no cadence", FaixaLayer.Build("PR", "", "LCO", "", "") == "SINA_HOR_PR_LCO", FaixaLayer.Build("PR", "", "LCO", "", ""));
            Assert("Build with material", FaixaLayer.Build("BR", "30x20", "LFO3", "TER+30", "") == "SINA_HOR_BR_30x20_TER+30_LFO3", FaixaLayer.Build("BR", "30x20", "LFO3", "TER+30", ""));

            // ---------------- Rebuild ----------------
            Assert("Rebuild identity", FaixaLayer.Rebuild("SINA_HOR_AM_30x20_LFO3") == "SINA_HOR_AM_30x20_LFO3", FaixaLayer.Rebuild("SINA_HOR_AM_30x20_LFO3"));
            Assert("Rebuild recolour to PR", FaixaLayer.Rebuild("SINA_HOR_AM_30x20_LFO3", "PR") == "SINA_HOR_PR_30x20_LFO3", FaixaLayer.Rebuild("SINA_HOR_AM_30x20_LFO3", "PR"));
            // An empty colour argument keeps the parsed colour, so only the flags change the
            // result here.
            Assert("Rebuild noCode", FaixaLayer.Rebuild("SINA_HOR_AM_30x20_LFO3", "", noCode: true) == "SINA_HOR_AM_30x20", FaixaLayer.Rebuild("SINA_HOR_AM_30x20_LFO3", "", noCode: true));
            Assert("Rebuild noMaterial drops material", FaixaLayer.Rebuild("SINA_HOR_BR_30x20_TER+30_LFO3", "", noMaterial: true) == "SINA_HOR_BR_30x20_LFO3", FaixaLayer.Rebuild("SINA_HOR_BR_30x20_TER+30_LFO3", "", noMaterial: true));
            // Names outside the SINA_HOR family are expected to rebuild to an empty string, not to
            // pass through unchanged.
            Assert("Rebuild non-SINA_HOR → empty", FaixaLayer.Rebuild("SOME_OTHER_LAYER") == "");

            allPassed = fail == 0;
            lines.Insert(0, $"FaixaLayerSelfTest: {pass} passed, {fail} failed");
            return lines;
        }
    }
}
