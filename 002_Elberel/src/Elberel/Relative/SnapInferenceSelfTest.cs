using System.Collections.Generic;
using System.Linq;

namespace ElbeRel.Relative;

/// <summary>
/// No-framework self-test for <see cref="SnapInference"/>. Checks that the
/// inferred relation reproduces the dragged position through the same
/// relation math, and that single/multi reference selection with hysteresis
/// behaves as designed.
/// </summary>
public static class SnapInferenceSelfTest
{
    public static IReadOnlyList<string> Run(out bool allPassed)
    {
        var lines = new List<string>();
        int pass = 0, fail = 0;
        void Check(string name, bool ok, string? detail = null)
        {
            if (ok) { pass++; lines.Add("[PASS] " + name); }
            else { fail++; lines.Add("[FAIL] " + name + (detail is not null ? "  -- " + detail : "")); }
        }
        static bool Near(double a, double b, double tol = 1e-9) => System.Math.Abs(a - b) <= tol;
        static bool Rect(RelRect r, double x, double y, double w, double h)
            => Near(r.X, x) && Near(r.Y, y) && Near(r.W, w) && Near(r.H, h);

        const double max = 5;

        // ---------------- Single-ref regression ----------------
        // dragged sits just beside A's right edge; nothing else exists
        {
            var a = new SnapTarget("A", new RelRect(0, 0, 10, 10));
            var dragged = new RelRect(12, 3, 4, 4);
            var cand = SnapInference.Infer(dragged, new List<SnapTarget> { a }, max, 0, null);
            Check("single: not null", cand is not null);
            if (cand is not null)
            {
                Check("single: refs A only", cand.ReferenceIds.Count == 1 && cand.ReferenceIds[0] == "A");
                Check("single: gap ~ 2", Near(cand.Gap, 2), cand.Gap.ToString());
                // Round-trip through the existing relation math (same as live)
                RelRect placed = ReferencePlacer.Place(a.Rect, new RelRect(0, 0, 4, 4), cand.PtRef, cand.PtAnchor, cand.Gap, false, false, false);
                Check("single: relation reproduces dragged", Rect(placed, 12, 3, 4, 4), placed.X + "," + placed.Y);
            }
        }

        // ---------------- Detached / nothing close ----------------
        {
            var a = new SnapTarget("A", new RelRect(0, 0, 10, 10));
            var far = new RelRect(100, 100, 4, 4);            // nowhere near A
            var cand = SnapInference.Infer(far, new List<SnapTarget> { a }, max, 0, null);
            Check("detached: null when nothing in range", cand is null);
        }

        // ---------------- Multi-ref upgrade ----------------
        // A and B side-by-side above dragged, which spans both.
        {
            var a = new SnapTarget("A", new RelRect(0, 0, 10, 10));
            var b = new SnapTarget("B", new RelRect(10, 0, 10, 10));
            var all = new List<SnapTarget> { a, b };
            var dragged = new RelRect(6, 12, 8, 4);
            var cand = SnapInference.Infer(dragged, all, max, 0, null);
            Check("multi: not null", cand is not null);
            if (cand is not null)
            {
                Check("multi: is multi (2 refs)", cand.IsMulti && cand.ReferenceIds.Count == 2);
                Check("multi: refs A and B", cand.ReferenceIds.Contains("A") && cand.ReferenceIds.Contains("B"));
                Check("multi: combined bbox 0,0,20,10", Rect(cand.ReferenceRect, 0, 0, 20, 10));
                Check("multi: ptRef topCenter", cand.PtRef == CapAlignment.TopCenter);
                Check("multi: gap ~ 2", Near(cand.Gap, 2), cand.Gap.ToString());
                // material-ization reproduces on the same math
                RelRect placed = ReferencePlacer.Place(cand.ReferenceRect, new RelRect(0, 0, 8, 4), cand.PtRef, cand.PtAnchor, cand.Gap, false, false, false);
                Check("multi: relation reproduces dragged", Rect(placed, 6, 12, 8, 4), placed.X + "," + placed.Y);
            }
        }

        // ---------------- Regression: dragged over a single element ----------------
        // dragged lies within A's span only, so it stays single.
        {
            var a = new SnapTarget("A", new RelRect(0, 0, 10, 10));
            var b = new SnapTarget("B", new RelRect(10, 0, 10, 10));
            var all = new List<SnapTarget> { a, b };
            var dragged = new RelRect(1, 12, 6, 4);
            var cand = SnapInference.Infer(dragged, all, max, 0, null);
            Check("no-multi: stays single over one element", cand is not null && !cand.IsMulti && cand.ReferenceIds[0] == "A");
        }

        // ---------------- Hysteresis near the boundary ----------------
        // Same geometry; the previous candidate decides whether it stays single or multi.
        {
            var a = new SnapTarget("A", new RelRect(0, 0, 10, 10));
            var b = new SnapTarget("B", new RelRect(10, 0, 10, 10));
            var all = new List<SnapTarget> { a, b };
            var dragged = new RelRect(9.5, 12, 1, 4);
            var prevSingle = new SnapCandidate { ReferenceIds = { "A" } };
            var prevMulti = new SnapCandidate { ReferenceIds = { "A", "B" } };
            var fromSingle = SnapInference.Infer(dragged, all, max, 1, prevSingle);
            var fromMulti = SnapInference.Infer(dragged, all, max, 1, prevMulti);
            Check("hysteresis: from single stays single near boundary", fromSingle is not null && !fromSingle.IsMulti);
            Check("hysteresis: from multi stays multi near boundary", fromMulti is not null && fromMulti.IsMulti);
        }

        allPassed = fail == 0;
        lines.Add($"---- {pass} passed, {fail} failed ----");
        return lines;
    }
}
