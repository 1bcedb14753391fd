/*
 * Checks DividerAssistant.Plan, which turns a path and a DividerAssistantRequest into a result
 * holding point placements, cut pieces, a processed path, an Ok flag and a numeric readout. Each
 * numbered case builds a fresh straight line with the local Line helper, plans once, and checks
 * the result through the local Check, which shares the pass and fail counters and the log list
 * with every case. The preset case is separate: DividerPresets.Find looks up a preset by display
 * name, and ApplyTo writes its values into an existing request. The summary line, labelled with
 * the class under test, is added last.
 */
using System;
using System.Collections.Generic;

namespace Geometry
{
    public static class DividerAssistantSelfTest
    {
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            var lines = new List<string>();
            int pass = 0, fail = 0;
            void Check(string name, bool ok, string? detail = null)
            {
                if (ok) { pass++; lines.Add("[PASS] " + name); }
                else { fail++; lines.Add("[FAIL] " + name + (detail != null ? "  -- " + detail : "")); }
            }
            // Default tolerance 1e-6, the same as in the curve divider tests.
            bool Near(double a, double b, double tol = 1e-6) => Math.Abs(a - b) <= tol;
            // Both vertices get bulge 0, so every case runs on a straight segment whose tangent is
            // the line direction.
            CurveElement Line(double x1, double y1, double x2, double y2)
            {
                var c = new CurveElement(); c.AppendVertXYB(x1, y1, 0); c.AppendVertXYB(x2, y2, 0); return c;
            }

            // 1. Measure mode: 100 m line, segment 25 → stops at l = 25..100.
            var r1 = DividerAssistant.Plan(Line(0, 0, 100, 0), new DividerAssistantRequest { SegmentOrDivisions = 25 });
            // SpacingMode is left unset here, and 25 acts as a spacing: 100 / 25 yields stops at
            // 25, 50, 75 and 100.
            Check("measure: ok + 4 point placements", r1.Ok && r1.Placements.Count == 4, $"ok={r1.Ok} n={r1.Placements.Count}");
            if (r1.Placements.Count >= 4)
            {
                Check("measure: first at (25,0)", Near(r1.Placements[0].X, 25) && Near(r1.Placements[0].Y, 0));
                Check("measure: last at (100,0)", Near(r1.Placements[3].X, 100) && Near(r1.Placements[3].Y, 0));
            }
            // In measure mode the readout is the division count: 100 / 25 = 4.
            Check("measure: readout = 4 divisions", Near(r1.Readout, 4));

            // 2. Divide mode: n=4 equal cuts → 4 stops at 25/50/75/100 and readout = 25.
            var r2 = DividerAssistant.Plan(Line(0, 0, 100, 0),
                new DividerAssistantRequest { SpacingMode = DividerSpacingMode.Divide, SegmentOrDivisions = 4 });
            Check("divide: 4 placements at 25/50/75/100", r2.Placements.Count == 4, $"n={r2.Placements.Count}");
            if (r2.Placements.Count >= 1) Check("divide: first at (25,0)", Near(r2.Placements[0].X, 25));
            // In divide mode the readout is the piece length instead: 100 / 4 = 25.
            Check("divide: readout = 25 (segment length)", Near(r2.Readout, 25));

            // 3. Offset: stops shifted perpendicular to the tangent (left = +Y for an
            //    eastward line).
            var r3 = DividerAssistant.Plan(Line(0, 0, 100, 0), new DividerAssistantRequest { SegmentOrDivisions = 25, Offset = 5 });
            // The first stop keeps x = 25 and only its y moves by the offset; the detail text
            // reports the actual y, or notes that no stops came back.
            Check("offset: stops shifted to y=+5", r3.Placements.Count == 4 && Near(r3.Placements[0].Y, 5) && Near(r3.Placements[0].X, 25), r3.Placements.Count > 0 ? $"y={r3.Placements[0].Y}" : "no stops");

            // 4. Block object: name/scale/angle carried through; rotate → angle = tangent.
            var r4 = DividerAssistant.Plan(Line(0, 0, 100, 0),
                new DividerAssistantRequest { SegmentOrDivisions = 25, Object = DividerObject.Block, BlockName = "DISTANCE_MARKER", BlockScale = 2, AngleAddRad = Math.PI / 2 });
            // On an eastward line the tangent is 0, so the expected angle equals AngleAddRad, π/2,
            // while the block name and scale pass through unchanged.
            Check("block: name/scale/angle carried", r4.Placements.Count == 4 && r4.Placements[0].BlockName == "DISTANCE_MARKER" && Near(r4.Placements[0].Scale, 2) && Near(r4.Placements[0].Angle, Math.PI / 2));

            // 5. Block, rotate=false → angle is just the add value (tangent ignored).
            var r5 = DividerAssistant.Plan(Line(0, 0, 0, 100),
                new DividerAssistantRequest { SegmentOrDivisions = 25, Object = DividerObject.Block, Rotate = false, AngleAddRad = 0.3 });
            // The line runs north, so its tangent is π/2; with Rotate off the angle stays at the
            // added 0.3 rather than π/2 + 0.3.
            Check("rotate=false: angle ignores tangent", r5.Placements.Count == 4 && Near(r5.Placements[0].Angle, 0.3));

            // 6. AddInitial/AddFinal: 5 stops, first at L0.
            var r6 = DividerAssistant.Plan(Line(0, 0, 100, 0), new DividerAssistantRequest { SegmentOrDivisions = 25, AddInitial = true, AddFinal = true });
            // AddInitial adds the start vertex to the four regular stops, and AddFinal adds
            // nothing because the last regular stop already lies on the end vertex at 100.
            Check("add-init/final: 5 stops incl. V0", r6.Placements.Count == 5, $"n={r6.Placements.Count}");
            if (r6.Placements.Count >= 1) Check("add-init: first stop at (0,0) measure 0", Near(r6.Placements[0].X, 0) && Near(r6.Placements[0].Measure, 0));

            // 7. Negative start shift → measure offset negative (extends path beyond V0).
            //    Path extended: first = L0 + div + shift = 0 + 25 + (-10) = 15.
            var r7 = DividerAssistant.Plan(Line(0, 0, 100, 0), new DividerAssistantRequest { SegmentOrDivisions = 25, StartAt = -10 });
            Check("neg-start: path extended, first stop at x=15", r7.Ok && r7.Placements.Count >= 1 && Near(r7.Placements[0].X, 15), r7.Placements.Count > 0 ? $"x={r7.Placements[0].X}" : "no stops");
            // A length of 110 = 100 + 10 shows that the extension is added to the path being
            // divided, not just to the measures.
            Check("neg-start: processed path length ≈ 110", r7.ProcessedPath != null && Near(r7.ProcessedPath!.Length(), 110));

            // 8. Sectionate: 4 pieces of 25 cut the 100 m line.
            var r8 = DividerAssistant.Plan(Line(0, 0, 100, 0), new DividerAssistantRequest { SegmentOrDivisions = 25, Object = DividerObject.Sectionate });
            // Summing the piece lengths checks that the four pieces together account for the full
            // 100.
            double pieceLen = 0; foreach (var p in r8.Pieces) pieceLen += p.Length();
            Check("sectionate: 4 pieces", r8.Pieces.Count == 4, $"n={r8.Pieces.Count}");
            Check("sectionate: pieces sum to 100", Near(pieceLen, 100), $"total={pieceLen}");
            // Sectionate yields pieces in place of point placements.
            Check("sectionate: no point placements", r8.Placements.Count == 0);

            // 9. OnlyOne → exactly 1 stop.
            var r9 = DividerAssistant.Plan(Line(0, 0, 100, 0), new DividerAssistantRequest { SegmentOrDivisions = 25, OnlyOne = true });
            Check("only-one: exactly 1 placement", r9.Placements.Count == 1, $"n={r9.Placements.Count}");

            // 10. LengthenFactor: 100 m line × 1.2 → processed length ≈ 120.
            var r10 = DividerAssistant.Plan(Line(0, 0, 100, 0), new DividerAssistantRequest { SegmentOrDivisions = 25, LengthenFactor = 1.2 });
            // A factor of 1.2 scales the processed length: 100 × 1.2 = 120.
            Check("lengthen-factor: processed length ≈ 120", r10.ProcessedPath != null && Near(r10.ProcessedPath!.Length(), 120));

            // 11. Invalid: segment <= 0 → Ok false, no placements.
            var r11 = DividerAssistant.Plan(Line(0, 0, 100, 0), new DividerAssistantRequest { SegmentOrDivisions = 0 });
            // Invalid input is reported through Ok and an empty placement list, not an exception.
            Check("invalid: segment 0 → not ok, no stops", !r11.Ok && r11.Placements.Count == 0);

            // 12. Preset: DISTANCE_MARKER → angle 270°, block "DISTANCE_MARKER".
            var r12req = new DividerAssistantRequest();
            // The lookup uses the name with a space, while the block name it applies has an
            // underscore.
            var dist = DividerPresets.Find("DISTANCE MARKER");
            Check("preset: DISTANCE MARKER found", dist != null);
            if (dist != null)
            {
                // ApplyTo changes the request passed in, so the following check reads r12req
                // itself.
                dist.ApplyTo(r12req);
                Check("preset: block + angle 270° + block object", r12req.BlockName == "DISTANCE_MARKER" && Near(r12req.AngleAddRad, 4.71238898038469) && r12req.Object == DividerObject.Block);
            }

            // allPassed is true exactly when no check in this run failed.
            allPassed = fail == 0;
            lines.Add($"--- DividerAssistant: {pass} passed, {fail} failed ---");
            return lines;
        }
    }
}
