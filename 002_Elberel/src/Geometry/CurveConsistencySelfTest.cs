#nullable disable
using System;
using System.Collections.Generic;

namespace Geometry;

/// <summary>Self-test da Fase A1.9 — artigos puros de consistência/interior/
/// bisetor do <see cref="CurveElement"/>. Sem port do VBA (não há teste desses
/// artigos); oráculo = geometria computada à mão (só os TRÊS desvios C1/C2/C3
/// servem de referência — insistir no que o VBA erra seria registrar bug).</summary>
public static class CurveConsistencySelfTest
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

        // ---- C1: autointerseção agora detecta de verdade ----
        var sq = CurveElement.CreateRectangle(0, 0, 10, 10);
        T("selfInt: square clean", !sq.IntersectItself() && sq.IsConsistent());
        var bow = new CurveElement();
        bow.FromXYList(new double[] { 0, 0, 10, 10, 10, 0, 0, 10 });
        bow.CloseWithStraightLine(true);   // 2 crossings (diagonals)
        T("selfInt: bow-tie detected", bow.IntersectItself() && !bow.IsConsistent());
        var cross = new CurveElement();
        cross.FromXYList(new double[] { 0, 0, 10, 0, 10, 5, 5, -5 }); // open; closer crosses
        T("selfInt: open self-crossing detected", cross.IntersectItself());
        var openOk = new CurveElement();
        openOk.FromXYList(new double[] { 0, 0, 10, 0, 10, 10, 0, 10 });
        T("selfInt: open chain clean", !openOk.IntersectItself());

        // ---- C2: vértices repetidos detectam mesmo quando não-consecutivos ----
        var rep = new CurveElement();
        rep.FromXYList(new double[] { 0, 0, 5, 0, 5, 0, 10, 0 });
        T("repeated: consecutive dup detected", rep.HasRepeatedCoords());
        var clean = CurveElement.CreateLine(0, 0, 10, 0);
        T("repeated: clean line", !clean.HasRepeatedCoords());
        var closedSq = CurveElement.CreateRectangle(0, 0, 5, 5);
        T("repeated: closed dup (non-consecutive) not flagged", !closedSq.HasRepeatedCoords());

        // ---- C3: coincidência vizinho-a-vizinho comparando os dois lados ----
        var c1 = new CurveElement();
        c1.FromXYBList(new double[] { 0, 0, 0.3, 10, 0, 0, 20, 5, 0 });
        var c2 = new CurveElement();
        c2.FromXYBList(new double[] { 0, 0, 0.3, 10, 0, 0, 20, 5, 0 });
        T("coincident: identical true", c1.IsCoincidentWith(c2));
        var c3 = new CurveElement();   // nudge 1mm
        c3.FromXYBList(new double[] { 0, 0, 0.3, 10, 0.001, 0, 20, 5, 0 });
        T("coincident: nudged false", !c1.IsCoincidentWith(c3));
        T("coincident: nudged true at loose precision", c1.IsCoincidentWith(c3, 1e-2));
        var c4 = new CurveElement();   // mesmos pontos, bulge diferente
        c4.FromXYBList(new double[] { 0, 0, 0.4, 10, 0, 0, 20, 5, 0 });
        T("coincident: bulge differs false", !c1.IsCoincidentWith(c4));
        T("coincident: count differs false", !c1.IsCoincidentWith(CurveElement.CreateLine(0, 0, 1, 1)));

        // ---- C7: sobreposição completa (percurso dobrado) ----
        var bend = new CurveElement();
        bend.FromXYList(new double[] { 0, 0, 10, 0, 0, 0 });      // vai e volta colinear
        T("overlap: double-back detected (inverted seg)", bend.DoesOverlapItselfCompletely());
        var overlapSq = CurveElement.CreateRectangle(0, 0, 10, 10);
        T("overlap: square clean", !overlapSq.DoesOverlapItselfCompletely());

        // ---- D8: removeBulges → polilinear; D9: perímetro vira soma de cordas ----
        var circ = CurveElement.CreateCircle(0, 0, 5);
        double diameter = 10;
        circ.RemoveBulges();
        T("removeBulges: no bulges remain", !circ.HasBulge());
        T("removeBulges: length = chords", NearA(circ.Length(), 2 * diameter, 1e-9));
        T("removeBulges: no longer IsCircle", !circ.IsCircle());

        // ---- D15: retangularidade será sobre IsQuadrilatero (4 lados) ----
        var rect = CurveElement.CreateRectangle(0, 0, 10, 5);
        T("quad: rectangle is quadrilatero", rect.IsQuadrilatero());
        T("rect: axis-aligned detected", rect.IsRectangleReal());
        var tri = new CurveElement();
        tri.FromXYList(new double[] { 0, 0, 10, 0, 5, 8 });
        tri.CloseWithStraightLine(true);
        T("quad: triangle is not", !tri.IsQuadrilatero() && !tri.IsRectangleReal());

        // ---- D16: VBA parity — rotated-but-4-sided ⇒ NOT a rectangle ----
        var rot = CurveElement.CreateRectangle(0, 0, 10, 5);
        rot.Rotate(Math.PI / 6, 0, 0);             // 30°, still 4-sided
        T("rect: rotated NOT detected (VBA parity quirk)", !rot.IsRectangleReal());

        // ---- D10: interior angle (signed r·π, 0..2π, CCW positive) + NaN patches ----
        var ccw = CurveElement.CreateRectangle(0, 0, 10, 10);   // CCW traversal
        bool allCorners = true;
        for (int v = 0; v < 4; v++)
            if (!NearA(ccw.InteriorAngleVtx(v), Math.PI / 2)) allCorners = false;
        T("interior: CCW square corners = π/2", allCorners);
        T("interior: duplicate-closer folds to corner 0", NearA(ccw.InteriorAngleVtx(4), Math.PI / 2));
        var cw = CurveElement.CreateRectangle(0, 0, 10, 10); cw.Reverse();   // CW traversal
        T("interior: CW square corners = π/2", NearA(cw.InteriorAngleVtx(1), Math.PI / 2), $"got {cw.InteriorAngleVtx(1)}");
        var reflex = new CurveElement();   // L-shape, corner (5,5) is REFLEX
        reflex.FromXYList(new double[] { 0, 0, 10, 0, 10, 5, 5, 5, 5, 10, 0, 10 });
        reflex.CloseWithStraightLine(true);
        T("interior: reflex notch = 3π/2", NearA(reflex.InteriorAngleVtx(3), 3 * Math.PI / 2), $"got {reflex.InteriorAngleVtx(3)}");
        var open = new CurveElement();
        open.FromXYList(new double[] { 0, 0, 10, 0, 10, 10 });
        T("interior: open endpoints NaN", double.IsNaN(open.InteriorAngleVtx(0)) && double.IsNaN(open.InteriorAngleVtx(2)));
        T("interior: open mid left-turn = π/2", NearA(open.InteriorAngleVtx(1), Math.PI / 2));

        // ---- D11/D12: bisetor = incoming + interior/2 (D11: vtx 0 WRAPS; diag DIFFERS) ----
        var bq = CurveElement.CreateRectangle(0, 0, 10, 10);
        T("bisector: vertex 1 = π/4", NearA(bq.BisectorAngle(1), Math.PI / 4), $"got {bq.BisectorAngle(1)}");
        T("bisector: vertex 0 wraps incoming = 7π/4", NearA(bq.BisectorAngle(0), 7 * Math.PI / 4), $"got {bq.BisectorAngle(0)}");
        T("bisectorOpposite: vertex 1 = 7π/4", NearA(bq.BisectorAngleXYOpposite(1), 7 * Math.PI / 4), $"got {bq.BisectorAngleXYOpposite(1)}");

        // ---- D13: chord-form repair MCD table ----
        int facL;
        T("mcct: open → null", CurveElement.CreateLine(0, 0, 10, 0).MinimumConsistentClosedCurveTesslation(out facL) == null && facL == -1);
        T("mcct: arc-free closed → factor 0", CurveElement.CreateRectangle(0, 0, 10, 10).MinimumConsistentClosedCurveTesslation(out facL) == null && facL == 0);
        var chordClean = CurveElement.CreateCircle(0, 0, 5);
        T("mcct: chord-form-clean → null", chordClean.MinimumConsistentClosedCurveTesslation(out facL) == null && facL == -1);
        var broken = new CurveElement();                                          // arc, but original bow-tied
        broken.FromXYList(new double[] { 0, 0, 10, 10, 10, 0, 0, 10 });
        broken.CloseWithStraightLine(true);
        T("mcct: broken original → null", broken.MinimumConsistentClosedCurveTesslation(out facL) == null && facL == -1);

        allPassed = fail == 0;
        lines.Add($"--- {pass} passed, {fail} failed ---");
        return lines;
    }


    private static bool NearA(double a, double b, double tol = 1e-9) => Math.Abs(a - b) <= tol;
}
