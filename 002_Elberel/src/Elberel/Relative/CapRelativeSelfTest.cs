/*
 * Builds small documents and rectangles in memory, runs them through ReferencePlacer, ModuleSolver
 * and CapRelativeJson, and turns each expectation into a [PASS] or [FAIL] line instead of an
 * exception. Each case sits in its own brace block so variable names can repeat, and cases share
 * only the pass and fail counters that Check captures. The expected numbers imply a Y-up frame: a
 * 10x10 rect at the origin has its top edge at Y=10. The summary count is always the last line,
 * and allPassed is set only after every case has run.
 */
using System.Collections.Generic;
using System.Linq;

namespace ElbeRel.Relative;

/// <summary>
/// No-framework self-test for the relative module engine. Returns pass/fail
/// lines instead of throwing, so it can be invoked from a button, a test
/// runner, or a standalone console app.
/// </summary>
public static class CapRelativeSelfTest
{
    /// <summary>
    /// allPassed is true only when no Check failed, and the returned list keeps the lines in the
    /// order the cases ran.
    /// </summary>
    public static IReadOnlyList<string> Run(out bool allPassed)
    {
        var lines = new List<string>();
        int pass = 0, fail = 0;
        // Local function so it can update the captured counters; detail is appended only on
        // failure and usually carries the actual coordinates to compare with the expected ones.
        void Check(string name, bool ok, string? detail = null)
        {
            if (ok) { pass++; lines.Add("[PASS] " + name); }
            else { fail++; lines.Add("[FAIL] " + name + (detail is not null ? "  -- " + detail : "")); }
        }
        // Uses an absolute tolerance of 1e-9, so floating results such as 0.25 offsets don't need
        // exact equality.
        static bool Near(double a, double b, double tol = 1e-9) => System.Math.Abs(a - b) <= tol;
        // Checks all four components; W and H are included so a placement that also resized the
        // element fails.
        static bool Rect(RelRect r, double x, double y, double w, double h)
            => Near(r.X, x) && Near(r.Y, y) && Near(r.W, w) && Near(r.H, h);

        // ---- ReferencePlacer fixed math ----
        {
            var big = new RelRect(0, 0, 10, 10); var small = new RelRect(0, 0, 4, 4);
            // TopCenter of big is (5,10); putting small's BottomCenter there gives X = 5 - 4/2 = 3
            // and Y = 10.
            RelRect p = ReferencePlacer.Place(big, small, CapAlignment.TopCenter, CapAlignment.BottomCenter, 0, false, false, false);
            Check("single snap topCenter/bottomCenter", Rect(p, 3, 10, 4, 4), p.X + "," + p.Y);
        }
        {
            var big = new RelRect(0, 0, 10, 10); var small = new RelRect(0, 0, 4, 4);
            // The gap pushes away from the reference along the snap direction: Y = 10 + 2 = 12.
            RelRect p = ReferencePlacer.Place(big, small, CapAlignment.TopCenter, CapAlignment.BottomCenter, 2, false, false, false);
            Check("gap=2 gives total clearance 2", Rect(p, 3, 12, 4, 4), p.Y.ToString());
        }
        {
            var big = new RelRect(0, 0, 10, 10); var small = new RelRect(0, 0, 4, 4);
            // A gap of -4 pulls small back into big: Y = 10 - 4 = 6, so the two overlap by 4
            // units.
            RelRect p = ReferencePlacer.Place(big, small, CapAlignment.TopCenter, CapAlignment.BottomCenter, -4, false, false, false);
            Check("negative gap overlaps", Rect(p, 3, 6, 4, 4), p.Y.ToString());
        }
        {
            var big = new RelRect(0, 0, 10, 10); var small = new RelRect(0, 0, 4, 4);
            // TopRight (10,10) to BottomLeft would give (10,10); with onlyVertical only Y is
            // taken, so X stays at small's original 0.
            RelRect p = ReferencePlacer.Place(big, small, CapAlignment.TopRight, CapAlignment.BottomLeft, 0, false, true, false);
            Check("onlyVertical keeps X", Near(p.X, 0) && Near(p.Y, 10), p.X + "," + p.Y);
        }
        {
            var big = new RelRect(0, 0, 10, 10); var small = new RelRect(0, 0, 4, 4);
            // Mirror of the previous case: X becomes 10 and Y stays at small's original 0.
            RelRect p = ReferencePlacer.Place(big, small, CapAlignment.TopRight, CapAlignment.BottomLeft, 0, false, false, true);
            Check("onlyHorizontal keeps Y", Near(p.X, 10) && Near(p.Y, 0), p.X + "," + p.Y);
        }
        {
            var big = new RelRect(0, 0, 10, 10); var small = new RelRect(0, 0, 4, 4);
            // With useOpposite the TopLeft anchor passed here is expected to give way to the point
            // opposite TopCenter, so the result matches the plain TopCenter/BottomCenter snap at
            // (3,10).
            RelRect p = ReferencePlacer.Place(big, small, CapAlignment.TopCenter, CapAlignment.TopLeft, 0, true, false, false);
            Check("useOpposite topCenter->bottomCenter", Rect(p, 3, 10, 4, 4));
        }

        // ---- Compound referenceIds ----
        {
            var doc = new CapRelativeDocument();
            doc.Elements.Add(new Element { Id = "A", Width = 4, Height = 4 });
            // A has no relations and is expected at the origin; B goes to A's BottomRight (4,0)
            // plus OffsetX 6, so B's X is 10.
            doc.Elements.Add(new Element
            {
                Id = "B", Width = 4, Height = 4,
                Relations = { new Relation { ReferenceId = "A", PtRef = CapAlignment.BottomRight, PtAnchor = CapAlignment.BottomLeft, OffsetX = 6 } }
            });
            // C references A and B together, so its reference is their combined box spanning 0..14
            // by 0..4; TopCenter is (7,4), and C's BottomCenter there gives X = 7 - 1 = 6 and Y =
            // 4.
            doc.Elements.Add(new Element
            {
                Id = "C", Width = 2, Height = 2,
                Relations =
                {
                    new Relation { ReferenceIds = new List<string> { "A", "B" }, PtRef = CapAlignment.TopCenter, PtAnchor = CapAlignment.BottomCenter }
                }
            });
            var res = ModuleSolver.Solve(doc);
            Check("compound: B offset", Rect(res.Positions["B"], 10, 0, 4, 4), res.Positions["B"].X.ToString());
            var c = res.Positions["C"];
            Check("compound: C on combined bbox top-center", Rect(res.Positions["C"], 6, 4, 2, 2), c.X + "," + c.Y);
        }

        // ---- Multi-axis decomposition (onlyVertical + onlyHorizontal, different refs) ----
        {
            var doc = new CapRelativeDocument();
            doc.Elements.Add(new Element { Id = "A", Width = 10, Height = 10 });
            // A's TopLeft is (0,10); B's BottomLeft goes there plus OffsetX 20, putting B at
            // (20,10).
            doc.Elements.Add(new Element
            {
                Id = "B", Width = 10, Height = 10,
                Relations = { new Relation { ReferenceId = "A", PtRef = CapAlignment.TopLeft, PtAnchor = CapAlignment.BottomLeft, OffsetX = 20 } }
            });
            // C takes only X from A, where BottomCenter (5,0) minus half its width gives X = 4,
            // and only Y from B, whose TopCenter sits at Y = 20. The two relations cover different
            // axes, so no problem should be reported.
            doc.Elements.Add(new Element
            {
                Id = "C", Width = 2, Height = 2,
                Relations =
                {
                    new Relation { ReferenceId = "A", PtRef = CapAlignment.BottomCenter, PtAnchor = CapAlignment.BottomCenter, OnlyHorizontal = true },
                    new Relation { ReferenceId = "B", PtRef = CapAlignment.TopCenter, PtAnchor = CapAlignment.BottomCenter, OnlyVertical = true }
                }
            });
            var res = ModuleSolver.Solve(doc);
            var c = res.Positions["C"];
            Check("multi-axis: X from A, Y from B", Rect(c, 4, 20, 2, 2), c.X + "," + c.Y);
            Check("multi-axis: no 'unconstrained' problem flagged", res.Problems.Count == 0);
        }
        {
            // two relations on the same axes, to different refs
            var doc = new CapRelativeDocument();
            doc.Elements.Add(new Element { Id = "A", Width = 4, Height = 4 });
            doc.Elements.Add(new Element
            {
                Id = "B", Width = 4, Height = 4,
                Relations = { new Relation { ReferenceId = "A", PtRef = CapAlignment.BottomRight, PtAnchor = CapAlignment.BottomLeft } }
            });
            // Both relations set both axes of C, so the solver is expected to report at least one
            // problem; the test does not fix which relation wins or where C lands.
            doc.Elements.Add(new Element
            {
                Id = "C", Width = 2, Height = 2,
                Relations =
                {
                    new Relation { ReferenceId = "A", PtRef = CapAlignment.TopCenter, PtAnchor = CapAlignment.BottomCenter },
                    new Relation { ReferenceId = "B", PtRef = CapAlignment.TopCenter, PtAnchor = CapAlignment.BottomCenter }
                }
            });
            var res = ModuleSolver.Solve(doc);
            Check("two unconstrained relations flagged", res.Problems.Count >= 1);
        }

        // ---- Cycle detection ----
        {
            var doc = new CapRelativeDocument();
            // A references B and B references A, so neither can be placed first, and HasCycle must
            // detect this.
            doc.Elements.Add(new Element { Id = "A", Width = 4, Height = 4, Relations = { new Relation { ReferenceId = "B", PtRef = CapAlignment.TopCenter, PtAnchor = CapAlignment.BottomCenter } } });
            doc.Elements.Add(new Element { Id = "B", Width = 4, Height = 4, Relations = { new Relation { ReferenceId = "A", PtRef = CapAlignment.TopCenter, PtAnchor = CapAlignment.BottomCenter } } });
            Check("cycle detected", ModuleSolver.HasCycle(doc));
        }
        {
            var doc = new CapRelativeDocument();
            doc.Elements.Add(new Element { Id = "A", Width = 4, Height = 4 });
            doc.Elements.Add(new Element { Id = "B", Width = 4, Height = 4, Relations = { new Relation { ReferenceId = "A", PtRef = CapAlignment.TopCenter, PtAnchor = CapAlignment.BottomCenter } } });
            Check("acyclic not flagged", !ModuleSolver.HasCycle(doc));
            // WouldCreateCycle asks whether giving A the proposed reference set would close a
            // loop; B already references A, so A -> B does.
            Check("would-create-cycle: A->B closes loop", ModuleSolver.WouldCreateCycle(doc, "A", new[] { "B" }));
            // A reference to itself counts as a cycle.
            Check("would-create-cycle: A->A self ref", ModuleSolver.WouldCreateCycle(doc, "A", new[] { "A" }));
        }

        // ---- Module auto-sizing + respiro ----
        {
            var doc = new CapRelativeDocument();
            doc.Module.Respiro = 1;
            // A is at the origin with size 10x6; B's BottomCenter on A's TopCenter (5,6) puts B at
            // (3,6,4,4), so the content spans X 0..10 and Y 0..10.
            doc.Elements.Add(new Element { Id = "A", Width = 10, Height = 6 });
            doc.Elements.Add(new Element { Id = "B", Width = 4, Height = 4, Relations = { new Relation { ReferenceId = "A", PtRef = CapAlignment.TopCenter, PtAnchor = CapAlignment.BottomCenter } } });
            // B sits directly above A, no offset -> X extent = A width 10, Y extent = 6 + 4
            var res = ModuleSolver.Solve(doc);
            // respiro=1 expands both sides: X from -1 to 11, Y from -1 to 11
            Check("module hugs content + respiro", Rect(res.Module, -1, -1, 12, 12), res.Module.X + "," + res.Module.Y + " " + res.Module.W + "x" + res.Module.H);
            var a = res.Positions["A"]; var b = res.Positions["B"];
            // Only the margin changes between the two solves; the positions of A and B saved from
            // the first solve serve as the baseline.
            doc.Module.Respiro = 3;
            var res2 = ModuleSolver.Solve(doc);
            // Respiro 3 on each side makes X and Y start at -3 and the size 10 + 2*3 = 16.
            Check("respiro change reflows module only (module grows)", Rect(res2.Module, -3, -3, 16, 16));
            Check("respiro change leaves element A unmoved", Rect(res2.Positions["A"], a.X, a.Y, a.W, a.H));
            Check("respiro change leaves element B unmoved", Rect(res2.Positions["B"], b.X, b.Y, b.W, b.H));
        }

        // ---- Round-trip: save -> load -> save is byte-stable, semantics identical ----
        {
            var doc = new CapRelativeDocument();
            doc.Module.Respiro = 2.5;
            doc.Elements.Add(new Element { Id = "A", Width = 10, Height = 6 });
            // The values cover each serialised feature checked below: fractional respiro, element
            // Kind, negative gap, fractional offset, onlyVertical, compound references and
            // useOpposite.
            doc.Elements.Add(new Element { Id = "B", Width = 4, Height = 4, Kind = ElementKind.Box, Relations = { new Relation { ReferenceId = "A", PtRef = CapAlignment.TopCenter, PtAnchor = CapAlignment.BottomCenter, Gap = -1.5, OffsetX = 0.25, OnlyVertical = true } } });
            doc.Elements.Add(new Element { Id = "C", Width = 2, Height = 2, Relations = { new Relation { ReferenceIds = new List<string> { "A", "B" }, PtRef = CapAlignment.MiddleCenter, PtAnchor = CapAlignment.MiddleCenter, UseOpposite = true } } });
            ModuleSolver.Solve(doc);

            // Saving, loading and saving again must give an identical string, so any field that is
            // lost or reformatted on load shows up as a mismatch.
            string json1 = CapRelativeJson.Save(doc, true);
            CapRelativeDocument back = CapRelativeJson.Load(json1);
            string json2 = CapRelativeJson.Save(back, true);
            Check("round-trip: json stable", json1 == json2);
            Check("round-trip: element count", back.Elements.Count == 3);
            // Elements[2] is C, whose only relation uses the two-id ReferenceIds list.
            Check("round-trip: compound ref preserved", back.Elements[2].Relations[0].IsCompound && back.Elements[2].Relations[0].ReferenceIds.Count == 2);
            Check("round-trip: negative gap preserved", Near(back.Elements[1].Relations[0].Gap, -1.5));
            Check("round-trip: onlyVertical + offsetX preserved", back.Elements[1].Relations[0].OnlyVertical && Near(back.Elements[1].Relations[0].OffsetX, 0.25));
            // Both documents are solved and compared by id, so equal JSON is also checked to mean
            // equal layout.
            var solvedA = ModuleSolver.Solve(doc);
            var solvedB = ModuleSolver.Solve(back);
            bool posEqual = true;
            foreach (var kv in solvedA.Positions)
            {
                var o = solvedB.Positions[kv.Key];
                if (!Rect(o, kv.Value.X, kv.Value.Y, kv.Value.W, kv.Value.H)) posEqual = false;
            }
            Check("round-trip: solved positions identical", posEqual);
        }

        // The summary is added after all cases so it stays the last line.
        allPassed = fail == 0;
        lines.Add($"---- {pass} passed, {fail} failed ----");
        return lines;
    }
}
