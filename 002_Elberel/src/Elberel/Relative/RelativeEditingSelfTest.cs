/*
 * Exercises RelativeEditing on small in-memory documents: snap-driven re-parenting, deletion and
 * order normalisation, each checked through the document's element list and through ModuleSolver.
 * Results come back as [PASS]/[FAIL] lines through the same captured-counter Check pattern used by
 * the other self-tests, with a summary line last. Rejection cases also check that the relations
 * are unchanged, and deletion cases compare solved positions before and after, so an edit that
 * moves surviving elements fails.
 */
using System.Collections.Generic;

namespace ElbeRel.Relative;

/// <summary>
/// No-framework self-test for the relation-aware editing layer
/// (<see cref="RelativeEditing"/>).
/// </summary>
public static class RelativeEditingSelfTest
{
    /// <summary>
    /// allPassed is true only when no Check failed.
    /// </summary>
    public static IReadOnlyList<string> Run(out bool allPassed)
    {
        var lines = new List<string>();
        int pass = 0, fail = 0;
        void Check(string name, bool ok, string? detail = null)
        {
            if (ok) { pass++; lines.Add("[PASS] " + name); }
            else { fail++; lines.Add("[FAIL] " + name + (detail is not null ? "  -- " + detail : "")); }
        }
        // Absolute tolerance; the positions here are whole numbers, so it only absorbs floating
        // noise.
        static bool Near(double a, double b, double tol = 1e-9) => System.Math.Abs(a - b) <= tol;

        // ---- Move: reject live on a root ----
        {
            var doc = new CapRelativeDocument();
            doc.Elements.Add(E("A", 10, 10));
            doc.Elements.Add(E("B", 4, 4));
            doc.Elements[1].Relations.Add(new Relation { ReferenceId = "A", PtRef = CapAlignment.MiddleRight, PtAnchor = CapAlignment.MiddleLeft, Gap = 2 });
            // The candidate would make A reference B, which already references A, so this snap
            // would also close a loop.
            var cand = new SnapCandidate { ReferenceIds = { "B" }, PtRef = CapAlignment.MiddleRight, PtAnchor = CapAlignment.MiddleLeft, Gap = 1 };

            // No relations, so "A" is the root — moving it must be rejected
            // without mutating the document at all.
            bool ok = RelativeEditing.SetRelationFromSnap(doc, "A", cand);
            // Rejection is checked both by the return value and by A still having no relations.
            Check("move: root move rejected", !ok && doc.Elements[0].Relations.Count == 0);
        }

        // ---- Move: reject cycle-creating snap ----
        {
            var doc = new CapRelativeDocument();
            doc.Elements.Add(E("A", 10, 10));
            doc.Elements.Add(E("B", 4, 4));
            doc.Elements[1].Relations.Add(new Relation { ReferenceId = "A", PtRef = CapAlignment.MiddleRight, PtAnchor = CapAlignment.MiddleLeft });
            doc.Elements.Add(E("C", 4, 4));
            doc.Elements[2].Relations.Add(new Relation { ReferenceId = "B", PtRef = CapAlignment.MiddleRight, PtAnchor = CapAlignment.MiddleLeft });

            // B currently references A. A snap for B referencing C (where C
            // references B) would close the loop B -> C -> B.
            var cand = new SnapCandidate { ReferenceIds = { "C" }, PtRef = CapAlignment.MiddleRight, PtAnchor = CapAlignment.MiddleLeft, Gap = 0 };
            bool ok = RelativeEditing.SetRelationFromSnap(doc, "B", cand);
            Check("move: cycle rejected", !ok);
            // After a rejected snap, B's original relation must still be first and point at A.
            Check("move: B still references A after reject", doc.FindById("B")!.Relations[0].ReferenceId == "A");
        }

        // ---- Move: valid snap reorders ----
        {
            var doc = new CapRelativeDocument();
            doc.Elements.Add(E("A", 10, 10));
            doc.Elements.Add(E("B", 4, 4));
            doc.Elements.Add(E("C", 4, 4));
            doc.Elements[1].Relations.Add(new Relation { ReferenceId = "A", PtRef = CapAlignment.TopLeft, PtAnchor = CapAlignment.BottomLeft });
            doc.Elements[2].Relations.Add(new Relation { ReferenceId = "A", PtRef = CapAlignment.TopRight, PtAnchor = CapAlignment.BottomRight });
            // B and C both hang off A; once B references C, C is expected to come before B in
            // Elements, which the test treats as the required order for the new reference.
            var cand = new SnapCandidate { ReferenceIds = { "C" }, PtRef = CapAlignment.MiddleRight, PtAnchor = CapAlignment.MiddleLeft, Gap = 1 };
            bool ok = RelativeEditing.SetRelationFromSnap(doc, "B", cand);
            int ci = doc.Elements.FindIndex(e => e.Id == "C");
            int bi = doc.Elements.FindIndex(e => e.Id == "B");
            Check("move: accepted", ok);
            Check("move: C now precedes B", ci < bi, $"C@{ci} B@{bi}");
            Check("move: A still root", doc.Elements[0].Id == "A");
            Check("move: no cycle", !ModuleSolver.HasCycle(doc));
        }

        // ---- Delete leaf: clean ----
        {
            var doc = new CapRelativeDocument();
            doc.Elements.Add(E("A", 10, 10));
            doc.Elements.Add(E("B", 4, 10));
            doc.Elements.Add(E("C", 4, 10));
            doc.Elements[1].Relations.Add(new Relation { ReferenceId = "A", PtRef = CapAlignment.MiddleRight, PtAnchor = CapAlignment.MiddleLeft, Gap = 2 });
            // A is at the origin; B's MiddleLeft at A's MiddleRight (10,5) plus gap 2 puts B at X
            // 12, and C placed the same way off B lands at X 18.
            doc.Elements[2].Relations.Add(new Relation { ReferenceId = "B", PtRef = CapAlignment.MiddleRight, PtAnchor = CapAlignment.MiddleLeft, Gap = 2 });

            var solvedBefore = ModuleSolver.Solve(doc);
            var cBefore = solvedBefore.Positions["C"];

            // Deleting the middle element must re-point C at A while C keeps its solved position,
            // so C's new relation has to absorb B's width and both gaps.
            bool ok = RelativeEditing.DeleteElement(doc, "B");
            Check("delete: accepted", ok);
            Check("delete: B gone", doc.FindById("B") is null);

            var solvedAfter = ModuleSolver.Solve(doc);
            var cAfter = solvedAfter.Positions["C"];
            Check("delete: C stays put (x)", Near(cBefore.X, cAfter.X), $"{cBefore.X} -> {cAfter.X}");
            Check("delete: C stays put (y)", Near(cBefore.Y, cAfter.Y), $"{cBefore.Y} -> {cAfter.Y}");
            Check("delete: C now references A (root)", doc.FindById("C")!.Relations[0].ReferenceId == "A");
        }

        // ---- Delete root with relations: orphans preserved ----
        {
            var doc = new CapRelativeDocument();
            doc.Elements.Add(E("A", 10, 10));
            doc.Elements.Add(E("B", 6, 6));
            doc.Elements.Add(E("C", 4, 4));
            doc.Elements[1].Relations.Add(new Relation { ReferenceId = "A", PtRef = CapAlignment.TopLeft, PtAnchor = CapAlignment.BottomLeft, Gap = 2 });
            // B's BottomLeft sits 2 above A's TopLeft, putting B at (0,12); C's MiddleLeft is 1
            // right of B's MiddleRight (6,15), giving C at (7,13), an offset of (7,1) from B.
            doc.Elements[2].Relations.Add(new Relation { ReferenceId = "B", PtRef = CapAlignment.MiddleRight, PtAnchor = CapAlignment.MiddleLeft, Gap = 1 });

            var solved = ModuleSolver.Solve(doc);
            var bBefore = solved.Positions["B"];
            var cBefore = solved.Positions["C"];
            double dxBC = cBefore.X - bBefore.X, dyBC = cBefore.Y - bBefore.Y;

            // Once A is removed B has no reference, so it becomes the root and may move; only the
            // C-to-B offset is required to survive.
            bool ok = RelativeEditing.DeleteElement(doc, "A");
            Check("delete-root: accepted", ok);
            Check("delete-root: A gone", doc.FindById("A") is null);
            Check("delete-root: B is new root (no relations)", doc.Elements[0].Id == "B" && doc.Elements[0].Relations.Count == 0);

            var solvedAfter = ModuleSolver.Solve(doc);
            var bAfter = solvedAfter.Positions["B"];
            var cAfter = solvedAfter.Positions["C"];
            Check("delete-root: C-B relative offset preserved",
                Near(cAfter.X - bAfter.X, dxBC) && Near(cAfter.Y - bAfter.Y, dyBC),
                $"({dxBC},{dyBC}) -> ({cAfter.X - bAfter.X},{cAfter.Y - bAfter.Y})");
            Check("delete-root: no cycle", !ModuleSolver.HasCycle(doc));
        }

        // ---- NormalizeOrder: already-valid doc is untouched ----
        {
            var doc = new CapRelativeDocument();
            doc.Elements.Add(E("A", 10, 10));
            doc.Elements.Add(E("B", 4, 4));
            doc.Elements[1].Relations.Add(new Relation { ReferenceId = "A", PtRef = CapAlignment.MiddleRight, PtAnchor = CapAlignment.MiddleLeft });
            // An order that already lists each reference before its dependents is expected to be
            // kept as it is.
            RelativeEditing.NormalizeOrder(doc);
            Check("normalize: order unchanged when already valid", doc.Elements[0].Id == "A" && doc.Elements[1].Id == "B");
        }

        allPassed = fail == 0;
        lines.Add($"---- {pass} passed, {fail} failed ----");
        return lines;
    }

    /// <summary>
    /// Builds an element with no relations; the cases add relations afterwards by index into
    /// Elements.
    /// </summary>
    private static Element E(string id, double w, double h) => new() { Id = id, Width = w, Height = h };
}
