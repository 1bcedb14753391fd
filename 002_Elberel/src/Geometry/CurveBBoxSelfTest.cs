/*
 * Checks CurveElement's bounding-box, nine-point, segment-extraction and vertex-append members
 * against hand-worked numbers, and returns one report line per check plus a closing tally. Every
 * check goes through the local recorder T, which bumps the pass or fail counter and logs the line.
 * allPassed is set only after the last check. The groups build their own curves, except that the
 * append group reuses right for both onto-empty cases.
 */
#nullable disable
using System;
using System.Collections.Generic;

namespace Geometry;

/// <summary>Self-test da Fase A1.10 — bbox/segsTo/append puros. Unitários via
/// números cheios (sem VBA). Sem RemoveBulges.</summary>
public static class CurveBBoxSelfTest
{
    public static IReadOnlyList<string> Run(out bool allPassed)
    {
        var lines = new List<string>();
        int pass = 0, fail = 0;
        void T(string name, bool ok, string detail = null)
        {
            if (ok) { pass++; lines.Add($"[PASS] {name}"); }
            else { fail++; lines.Add($"[FAIL] {name}" + (detail != null ? "  -- " + detail : "")); }
        }

        // ---- C5 BBOX ----
        var arc = new CurveElement();   // abaulado: chega em y ≈ 5 antes de voltar
        // The values are x, y, bulge triplets. A bulge of 1 on the first vertex bends the 10-unit
        // chord into a half circle of radius 5, so the arc leaves the chord by 5.
        arc.FromXYBList(new double[] { 0, 0, 1, 10, 0, 0 });
        var box = arc.BoundingBoxRect();
        T("bboxRect: closed rectangle", box != null && box.IsClosed() && box.Vertices.Count == 5);
        // An area of 50 (10 by 5) holds only if the box reaches the arc's apex. A box around the
        // chord alone would have area 0.
        bool apexSeen = BNear(box.Area(), 50.0, 1e-6);   // a caixa inclui o apex do arco
        T("bboxRect: arc apex included (height 5)", apexSeen, $"area={box?.Area()}");
        T("bboxRect: width/height/diagonal", BNear(arc.BboxWidth(), 10) && BNear(arc.BboxHeight(), 5) && BNear(arc.BBoxDiagonal(), Math.Sqrt(125.0)));
        T("bboxRect: invalid → null", new CurveElement().BoundingBoxRect() == null);
        // cópia de Properties sob demanda
        arc.Properties["Acad.Layer"] = "X";
        // Passing true as the second argument asks for the source's Properties to be carried onto
        // the box, so the layer value must read back.
        T("bboxRect: properties copied on request", ((string)arc.BoundingBoxRect(0, true).Properties["Acad.Layer"]) == "X");
        var aligned = CurveElement.CreateLine(0, 0, 10, 10);
        // Rotating by −π/4 lays the 45° diagonal onto the x axis. Its oriented box then collapses
        // to zero height, so the area falls below 1e-6.
        var orient = aligned.BoundingBoxRect(-Math.PI / 4);  // diagonal → horizontal projection
        T("oriented: produced", orient != null);
        T("oriented: degenerate for the diagonal line", orient != null && orient.Area() < 1e-6, $"area={orient?.Area()}");
        // Building the oriented box must leave the source alone: its end vertex still reads
        // (10,10).
        T("oriented: SOURCE not mutated (VBA bug fixed)", BNear(aligned.Vertices[1].X, 10) && BNear(aligned.Vertices[1].Y, 10));

        // ---- nine-point read-only (retangular) ----
        var b9 = CurveElement.CreateRectangle(2, 3, 10, 4); // x∈[2,12], y∈[3,7]
        // Expected corners follow width 10 and height 4 from (2,3), so the centre is (7,5).
        T("9pt: BottomLeft", BNear(b9.BottomLeft().x, 2) && BNear(b9.BottomLeft().y, 3));
        T("9pt: TopRight", BNear(b9.TopRight().x, 12) && BNear(b9.TopRight().y, 7));
        T("9pt: MiddleCenter", BNear(b9.MiddleCenter().x, 7) && BNear(b9.MiddleCenter().y, 5));
        T("9pt: BottomCenter", BNear(b9.BottomCenter().x, 7) && BNear(b9.BottomCenter().y, 3));
        T("9pt: MiddleRight", BNear(b9.MiddleRight().x, 12) && BNear(b9.MiddleRight().y, 5));
        T("9pt: TopLeft / TopCenter", BNear(b9.TopLeft().x, 2) && BNear(b9.TopCenter().x, 7) && BNear(b9.TopCenter().y, 7));

        // ---- C6 SEGSTO pure ----
        var many = new CurveElement();   // 3 segmentos, 4 vértices (meio com bulge)
        // Four vertices at x 0, 10, 20, 30 give segments 0..2. The 0.4 bulge sits on vertex 1,
        // which is where segment 1 starts.
        many.FromXYBList(new double[] { 0, 0, 0, 10, 0, 0.4, 20, 0, 0, 30, 0, 0 });
        many.Properties["Acad.Layer"] = "EIXO";
        var seg = many.SegsToCurveElement(1, 2);   // segmentos 1..2 → 3 vértices (10..30)
        T("segsTo: 2 segments = 3 vertices", seg != null && seg.Vertices.Count == 3);
        T("segsTo: starts at vertex 1, bulge carried", seg.Vertices[0].X == 10 && seg.Vertices[0].B == 0.4);
        T("segsTo: properties copied", ((string)seg.Properties["Acad.Layer"]) == "EIXO");
        // With only segments 0..2, an end index of 5 and a start of −1 are both out of range, and
        // each must give null.
        T("segsTo: bad range → null", many.SegsToCurveElement(2, 5) == null && many.SegsToCurveElement(-1, 1) == null);

        // ---- C18 APPEND sem duplicação ----
        var left = CurveElement.CreateLine(0, 0, 10, 0);       // termina em (10,0)
        var right = new CurveElement();                         // começa exatamente em (10,0)
        right.FromXYBList(new double[] { 10, 0, 0.5, 20, 10, 0 });
        // left ends at (10,0), exactly where right starts, so the shared point is kept once: 2 + 2
        // − 1 = 3 vertices. right's 0.5 bulge must land on that joint vertex.
        left.AppendCurveVtxs(right, false);
        T("append: shared vertex fused (3 verts)", left.Vertices.Count == 3, $"got {left.Vertices.Count}");
        T("append: joint bulge carried", left.Vertices[1].B == 0.5);
        T("append: tail appended", left.Vertices[2].X == 20 && left.Vertices[2].Y == 10);
        var far = CurveElement.CreateLine(0, 0, 5, 0);
        var far2 = CurveElement.CreateLine(7, 0, 9, 0);        // disjunto de verdade
        // The end (5,0) and the start (7,0) differ, so nothing fuses: 2 + 2 = 4 vertices.
        far.AppendCurveVtxs(far2, false);
        T("append: disjoint concatenates (4 verts)", far.Vertices.Count == 4);
        // onto empty: CopyPropertiesFromObj needs the correct arc flag (VBA bug fixed)
        var emptyHost = new CurveElement();
        // With the flag true, both of right's vertices, including the 0.5 bulge, land in the empty
        // host.
        emptyHost.AppendCurveVtxs(right, true);                 // empty + arc flag ⇒ copy
        T("append: onto-empty keeps everything", emptyHost.Vertices.Count == 2 && emptyHost.Vertices[0].B == 0.5);
        var emptyNoFlag = new CurveElement();
        emptyNoFlag.AppendCurveVtxs(right, false);              // empty, no flag ⇒ no-op
        T("append: onto-empty without flag is a no-op", emptyNoFlag.Vertices.Count == 0);

        allPassed = fail == 0;
        lines.Add($"--- {pass} passed, {fail} failed ---");
        return lines;
    }

    /// <summary>
    /// Uses an inclusive absolute tolerance. The default of 1e-9 is tight, so the area check passes
    /// 1e-6 instead.
    /// </summary>
    private static bool BNear(double a, double b, double tol = 1e-9) => Math.Abs(a - b) <= tol;
}
