/*
 * Runs a fixed list of assertions against Block3DConversion's name helpers and its Plan decision
 * rule, using only string and numeric inputs, and reports each result as a PASS or FAIL line. The
 * local Check closure updates the shared pass/fail counters and appends to lines, so all checks
 * run before allPassed and the summary are computed at the end. Plan is given an input record, a
 * surface Z, a surface-found flag and an elevation increment, and each case asserts the expected
 * counterpart name, skip reason or Z.
 */
using System;
using System.Collections.Generic;
using Geometry.ThreeD;

namespace Geometry
{
    /// <summary>
    /// Pure-logic self-test for the <see cref="Block3DConversion"/> domain layer.
    /// No host-document access — exercises the suffix detection, canonical
    /// mapping (with the SETA_* flip-state refinement) and the full Plan()
    /// decision rule.
    /// </summary>
    public static class Block3DConversionSelfTest
    {
        /// <summary>
        /// Returns the PASS/FAIL lines followed by one summary line; allPassed is true only when no
        /// check failed, so a caller can act on the flag without parsing the text.
        /// </summary>
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            int pass = 0, fail = 0;
            var lines = new List<string>();

            // On failure the optional detail is appended after '  -- ' so the actual value shows
            // in the report; a null detail adds nothing.
            void Check(string name, bool ok, string? detail = null)
            {
                if (ok) { pass++; lines.Add("[PASS] " + name); }
                else { fail++; lines.Add("[FAIL] " + name + (detail != null ? "  -- " + detail : "")); }
            }

            // ---- Suffix detection (case-insensitive, both spellings) ----
            Check("IsBlock3DSuffix -3D", Block3DConversion.IsBlock3DSuffix("PEM-F_5-3D"));
            // Both the '-3D' and '$3D' spellings are expected to count as a 3D suffix, and the
            // lower-case 'foo-3d' check below confirms that case is ignored.
            Check("IsBlock3DSuffix $3D", Block3DConversion.IsBlock3DSuffix("PEM-F_5$3D"));
            Check("IsBlock3DSuffix case-insensitive", Block3DConversion.IsBlock3DSuffix("foo-3d"));
            Check("IsBlock3DSuffix false", !Block3DConversion.IsBlock3DSuffix("PEM-F_5"));

            // ---- Pure-string catalogued detection ----
            Check("IsLegendaName LEGENDA_", Block3DConversion.IsLegendaName("LEGENDA_PARE"));
            Check("IsLegendaName ROAD_MARK_", Block3DConversion.IsLegendaName("ROAD_MARK_STOP"));
            Check("IsLegendaName false", !Block3DConversion.IsLegendaName("PEM-F_5"));
            // The accented, mixed-case 'Tachão' is expected to match just like the plain
            // upper-case form.
            Check("IsTachaName tacha", Block3DConversion.IsTachaName("TACHA"));
            Check("IsTachaName tachão", Block3DConversion.IsTachaName("Tachão"));
            Check("IsTachaName false", !Block3DConversion.IsTachaName("LEGENDA_X"));

            // ---- Canonical normalization (flip-state path) ----
            Check("SETA_CURVA2_7.5 flip 0 → PEM_CD_7.5",
                Block3DConversion.Normalize("SETA_CURVA2_7.5", "0") == "PEM_CD_7.5",
                Block3DConversion.Normalize("SETA_CURVA2_7.5", "0"));
            // Only the flip argument differs from the previous check, yet the expected name
            // changes from PEM_CD_7.5 to PEM_CE_7.5, so Normalize must read the flip value and not
            // just the name; the third argument prints the actual result on failure.
            Check("SETA_CURVA2_7.5 flip '' → PEM_CE_7.5",
                Block3DConversion.Normalize("SETA_CURVA2_7.5", "") == "PEM_CE_7.5",
                Block3DConversion.Normalize("SETA_CURVA2_7.5", ""));
            Check("SETA_LADO_5 flip 0 → PEM-D_5",
                Block3DConversion.Normalize("SETA_LADO_5", "0") == "PEM-D_5");
            Check("SETA_MOF_7.5 flip 1 → MOF_E_7.5",
                Block3DConversion.Normalize("SETA_MOF_7.5", "1") == "MOF_E_7.5");
            // Names with no flip-dependent mapping are passed an empty flip and are still expected
            // to map to a fixed canonical name.
            Check("DE_PREF_6 → SIP_6",
                Block3DConversion.Normalize("DE_PREF_6", "") == "SIP_6");
            Check("SETA_ESQ_DIR_5 → PEM-ED_5",
                Block3DConversion.Normalize("SETA_ESQ_DIR_5", "") == "PEM-ED_5");
            Check("STO_ANDRE_2.4 → SIF_2.4",
                Block3DConversion.Normalize("STO_ANDRE_2.4", "") == "SIF_2.4");

            // ---- Unknown / unparseable name falls through unchanged ----
            Check("Unknown bare name '7.5' passthrough (no extension strip)",
                Block3DConversion.Normalize("CICLOVIA_1.95", "") == "CICLOVIA_1.95",
                Block3DConversion.Normalize("CICLOVIA_1.95", ""));
            // A LEGENDA name is expected to come back from Normalize unchanged, which matches the
            // 'LEGENDA_PARE-3D' counterpart asserted for Plan further down.
            Check("LEGENDA_PARE passthrough",
                Block3DConversion.Normalize("LEGENDA_PARE", "") == "LEGENDA_PARE");

            // ---- Counterpart-3D name suggestions ----
            var names = Block3DConversion.Counterpart3DNames("PEM-ED_5");
            // Exactly two suggestions are expected, and their order matters: the '-3D' form comes
            // first, then '$3D'.
            Check("Counterpart names = [-3D, $3D]",
                names.Length == 2 && names[0] == "PEM-ED_5-3D" && names[1] == "PEM-ED_5$3D");

            // ---- Plan() decision rule ----
            var planSkip3D = Block3DConversion.Plan(new Block3DInput { Name = "PEM-F_5-3D" },
                0, false, 0.05);
            // The name already carries a -3D suffix, so Plan is expected to report AlreadyThreeD
            // and not convert; the Z arguments play no part in this case.
            Check("Plan: already-3D → skip", !planSkip3D.ShouldConvert &&
                planSkip3D.SkipReason == Block3DSkipReason.AlreadyThreeD);

            // IsLibraryPavementBlock is left at its default and the name matches none of the
            // catalogued patterns, so the block is expected to be skipped as NotPavementBlock.
            var planSkipNotPav = Block3DConversion.Plan(new Block3DInput { Name = "SOME_RANDOM_BLOCK" },
                0, false, 0.05);
            Check("Plan: non-pavement → skip", !planSkipNotPav.ShouldConvert &&
                planSkipNotPav.SkipReason == Block3DSkipReason.NotPavementBlock);

            var planSkipNoName = Block3DConversion.Plan(new Block3DInput { Name = "" },
                0, false, 0.05);
            // For the empty name only the skip reason is checked; ShouldConvert is not asserted
            // here.
            Check("Plan: empty name → skip", planSkipNoName.SkipReason == Block3DSkipReason.NoName);

            // Worked case: surface Z 100, surfaceFound true and increment 0.05 should give InsertZ
            // 100.05, with X, Y, rotation and layer copied straight from the input.
            var planOk = Block3DConversion.Plan(
                new Block3DInput { Name = "TACHA", InsertX = 10, InsertY = 20, Rotation = 1.5, Layer = "SINA_HOR" },
                surfaceZ: 100.0, surfaceFound: true, elevationAdd: 0.05);
            Check("Plan: TACHA converts", planOk.ShouldConvert);
            Check("Plan: TACHA counterpart = TACHA-3D", planOk.Counterpart3DName == "TACHA-3D");
            // Compared within 1e-9 rather than with == because 100 + 0.05 is not exact in binary
            // floating point; the formatted Z is shown on failure.
            Check("Plan: Z = elevation + 0.05", Math.Abs(planOk.InsertZ - 100.05) < 1e-9,
                planOk.InsertZ.ToString("0.###"));
            Check("Plan: XY/rotation/layer carried through",
                planOk.InsertX == 10 && planOk.InsertY == 20
                && Math.Abs(planOk.Rotation - 1.5) < 1e-9
                && planOk.Layer == "SINA_HOR");
            Check("Plan: surfaceFound flag set", planOk.SurfaceFound);

            // SETA with flip 0 → PEM-D name, no surface → fall back to +0.05.
            var planFlip0 = Block3DConversion.Plan(
                new Block3DInput { Name = "SETA_LADO_5", FlipState = "0", IsLibraryPavementBlock = true },
                surfaceZ: 5.0, surfaceFound: false, elevationAdd: 0.05);
            Check("Plan: catalogued SETA converts via normalized name",
                planFlip0.ShouldConvert && planFlip0.Counterpart3DName == "PEM-D_5-3D",
                planFlip0.Counterpart3DName);
            // Although surfaceFound is false, the expected Z is still surfaceZ + elevationAdd = 5
            // + 0.05 = 5.05, and SurfaceFound must stay false in the result.
            Check("Plan: default elevation path (Z = 5 + 0.05)",
                Math.Abs(planFlip0.InsertZ - 5.05) < 1e-9 && !planFlip0.SurfaceFound);

            // LEGENDA / TACHA detection is pure-string and works even when the
            // caller leaves IsLibraryPavementBlock false.
            var planLegenda = Block3DConversion.Plan(new Block3DInput { Name = "LEGENDA_PARE" },
                0, false, 0.05);
            // Unlike SOME_RANDOM_BLOCK above, a LEGENDA name converts even with
            // IsLibraryPavementBlock false, because the name test alone decides it.
            Check("Plan: LEGENDA converts (pure-string)", planLegenda.ShouldConvert
                && planLegenda.Counterpart3DName == "LEGENDA_PARE-3D");

            allPassed = fail == 0;
            // The summary is appended after all checks and starts with a newline, so it stands
            // apart from the PASS/FAIL lines.
            lines.Add($"\n=== Block3DConversion: {pass} passed, {fail} failed ===");
            return lines;
        }
    }
}
