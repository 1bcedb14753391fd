/*
 * Checks CurveElement's cutting members against lengths worked out by hand. The members covered
 * are piece-by-measure extraction, splitting open curves by a list of measures or by projected
 * points, DefSeg extraction between two off-curve points, and the two-way partition of a closed
 * curve. Open cuts are judged by their partial lengths within 1e-6, and closed cuts by pieces that
 * add up to the whole perimeter. Each check reports through the local T, which counts passes and
 * failures and logs a line; the tally and allPassed follow the last check. L100 is rebuilt before
 * each group, so every group starts from a freshly made 100-unit line.
 */
#nullable disable
using System;
using System.Collections.Generic;

namespace Geometry;

/// <summary>Self-test da Fase A1.11 — C8/C17 (split) + C11 (intenção no aberto).
/// Oráculo de corte = conservação do comprimento parcial (±1e-6); no fechado,
/// preservação total do perímetro.</summary>
public static class CurveSplitSelfTest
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
        var L100 = Line100();

        // ---------- subByMeasure: caso completo ----------
        var mid = L100.SubByMeasure(25, 75);
        T("subByMeasure: piece length = 50", mid != null && Near(mid.Length(), 50));
        T("subByMeasure: endpoints at 25 and 75", Near(mid.Vertices[0].X, 25) && Near(mid.Vertices[mid.Vertices.Count - 1].X, 75));
        // The range −10..200 runs past both ends of the 0..100 line. The expected piece is the
        // whole line, length 100.
        T("subByMeasure: clamps over-range", L100.SubByMeasure(-10, 200) != null && Near(L100.SubByMeasure(-10, 200).Length(), 100));
        // Giving the measures in reverse order must still yield the same 50-unit piece as 25..75.
        T("subByMeasure: swaps reversed args", Near(L100.SubByMeasure(75, 25).Length(), 50));

        // ---------- split em N: lista de cortes ----------
        L100 = Line100();
        // One cut at 30 on the 100-unit line gives pieces of 30 and 70.
        var two = L100.SplitAtMeasures(new double[] { 30 });
        T("split1: 2 pieces", two.Count == 2, $"got {two.Count}");
        T("split1: lengths 30 + 70", Near(two[0].Length(), 30) && Near(two[1].Length(), 70));
        T("split1: total length preserved", Near(two[0].Length() + two[1].Length(), 100));
        // The last vertex of the first piece and the first vertex of the second must share x, so
        // no gap opens at the cut.
        T("split1: pieces meet at the cut", Near(two[0].Vertices[two[0].Vertices.Count - 1].X, two[1].Vertices[0].X));
        L100 = Line100();
        // Two cuts give three pieces: 0..40, 40..70 and 70..100.
        var three = L100.SplitAtMeasures(new double[] { 40, 70 });
        T("split2: 3 pieces", three.Count == 3, $"got {three.Count}");
        T("split2: lengths 40 + 30 + 30", Near(three[0].Length(), 40) && Near(three[1].Length(), 30) && Near(three[2].Length(), 30));
        // casos degenerados: fora de faixa é desconsiderado; sem cortes ⇒ inteira
        L100 = Line100();
        // A cut at 150 lies past the end of the line, so it is dropped and the line stays in one
        // piece.
        var degenerate = L100.SplitAtMeasures(new double[] { 150 });
        T("split: out-of-range cut ignored → whole", degenerate.Count == 1);
        T("split: no cuts → whole", L100.SplitAtMeasures(new double[0]).Count == 1);
        // The repeated cut at 50 counts only once, so the result is two pieces, not three.
        T("split: duplicate cuts collapse", L100.SplitAtMeasures(new double[] { 50, 50 }).Count == 2);
        // Cuts listed as 70 then 30 still give three pieces, so the input order must not matter.
        T("split: unsorted cuts handled", L100.SplitAtMeasures(new double[] { 70, 30 }).Count == 3);

        // ---------- splitcurves at points: projeção nos segmentos ----------
        L100 = Line100();
        // Both points sit 5 above the line. Their feet at x 25 and x 60 split it into lengths 25,
        // 35 and 40.
        var pieces = L100.SplitAtPoints(new Point[] { new Point(25, 5), new Point(60, 5) });
        T("splitPts: 3 pieces", pieces.Count == 3);
        T("splitPts: lengths 25 + 35 + 40", Near(pieces[0].Length(), 25) && Near(pieces[1].Length(), 35) && Near(pieces[2].Length(), 40));

        // ---------- arco: quarto de círculo (bulge tan(π/8)) cortado no meio ----------
        double quarterBulge = Math.Tan(Math.PI / 8);
        var halfo = new CurveElement();
        // A bulge of tan(π/8) makes a quarter arc of the unit circle from (1,0) to (0,1), so
        // fullLen is π/2 ≈ 1.5708.
        halfo.FromXYBList(new double[] { 1, 0, quarterBulge, 0, 1, 0 });
        double fullLen = halfo.Length();
        // Cutting at half the arc length lands at 45°. The later check reads that point as x =
        // √2/2, within 1e-5.
        var ph = halfo.SplitAtMeasures(new double[] { fullLen / 2 });
        T("arc split: 2 pieces", ph.Count == 2);
        T("arc split: halves equal arc length", Near(ph[0].Length(), fullLen / 2) && Near(ph[1].Length(), fullLen / 2));
        T("arc split: total preserved", Near(ph[0].Length() + ph[1].Length(), fullLen));
        // Both halves must remain arcs rather than turning into straight chords.
        T("arc split: pieces keep a bulge (still arcs)", ph[0].HasBulge() && ph[1].HasBulge());
        // o meio do quarto de arco fica em (√2/2, √2/2)
        T("arc split: cut at (√2/2, √2/2)", Near(ph[0].Vertices[ph[0].Vertices.Count - 1].X, Math.Sqrt(2) / 2, 1e-5));

        // ---------- C8 DEFSEG: reparo defensivo (extrai na mesma direção) ----------
        L100 = Line100();
        // One point sits 3 above the line and the other 3 below. Their feet at x 20 and x 80 bound
        // a 60-unit piece, which must start at 20.
        var repaired = L100.DefSeg(new Point(20, 3), new Point(80, -3));   // feet off-curve
        T("defSeg: still extracts the middle [20..80]", repaired != null && Near(repaired.Length(), 60));
        T("defSeg: direction follows p1→p2", Near(repaired.Vertices[0].X, 20));
        // Giving the same span as 80 then 20 must produce a piece that starts at 80.
        var repairedRev = L100.DefSeg(new Point(80, 0), new Point(20, 0));   // intenção invertida
        T("defSeg: reversed intent → starts at 80", repairedRev != null && Near(repairedRev.Vertices[0].X, 80));

        // ============================================================
        // A1.17 — partição do FECHADO
        // ============================================================
        var sq = CurveElement.CreateRectangle(0, 0, 10, 10);   // perímetro 40, vértices de CANTO pra cuts
        T("closed: is closed", sq.IsClosed());
        // The perimeter is 40. Cuts at (5,0) and (10,5) enclose the corner (10,0): 5 + 5 = 10 for
        // the short piece, leaving 40 − 10 = 30 for the other.
        var arcs = sq.SplitClosedAtPoints(new Point(5, 0), new Point(10, 5));
        T("closed: 2 complementary arcs", arcs.Count == 2, $"got {arcs.Count}");
        // The guard keeps a wrong count to a single logged failure. Without it, indexing arcs[1]
        // would throw.
        if (arcs.Count == 2)
        {
            T("closed: inner arc length 10", Near(arcs[0].Length(), 10), $"got {arcs[0].Length()}");
            T("closed: outer arc length 30", Near(arcs[1].Length(), 30), $"got {arcs[1].Length()}");
            T("closed: arcs sum to perimeter", Near(arcs[0].Length() + arcs[1].Length(), 40));
            T("closed: inner is open (not closed)", !arcs[0].IsClosed());
            T("closed: outer is open (not closed)", !arcs[1].IsClosed());
            // arcs[1] vai de (10,5) por (10,10), (0,10) e (0,0) até (5,0)
            bool wrapsSeam = false;
            // The 30-unit piece must pass through (0,0), where the rectangle's vertex order starts
            // and ends. This proves the split carries across that point.
            foreach (Vertex v in arcs[1].Vertices)
                if (Near(v.X, 0) && Near(v.Y, 0)) wrapsSeam = true;
            T("closed: outer arc wraps the seam (0,0)", wrapsSeam);
        }
        // DefSegClosedCurve selector parity with the Open DefSeg contract
        var innerSel = sq.DefSegClosedCurve(new Point(5, 0), new Point(10, 5), false);
        // A third argument of false picks the 10-unit piece and true picks the 30-unit piece,
        // matching the order that SplitClosedAtPoints returns.
        T("defSegClosed: inner via selector", innerSel != null && Near(innerSel.Length(), 10));
        var outerSel = sq.DefSegClosedCurve(new Point(5, 0), new Point(10, 5), true);
        T("defSegClosed: outer via selector (inverse)", outerSel != null && Near(outerSel.Length(), 30));
        // order of cuts along the param axis doesn't change the partition
        var swapped = sq.SplitClosedAtPoints(new Point(10, 5), new Point(5, 0));
        T("closed: point order doesn't change the partition",
          swapped.Count == 2 && Near(swapped[0].Length(), 10) && Near(swapped[1].Length(), 30));
        // not-closed curve → can't cut closed
        T("closed: open curve → no arcs", CurveElement.CreateLine(0, 0, 10, 0).SplitClosedAtPoints(new Point(2, 0), new Point(8, 0)).Count == 0);
        // pés coincidentes → nenhum arco
        T("closed: coincident feet → no arcs", sq.SplitClosedAtPoints(new Point(5, 0), new Point(5, 0)).Count == 0);
        // círculo cortado em dois pontos opostos: as duas metades ≈ 5π e continuam arcos
        var circ = CurveElement.CreateCircle(0, 0, 5);
        // Opposite points on a radius-5 circle leave two halves of 5π ≈ 15.708 each, checked
        // within 1e-4.
        var cArcs = circ.SplitClosedAtPoints(new Point(5, 0), new Point(-5, 0));
        T("circle: 2 arcs", cArcs.Count == 2);
        if (cArcs.Count == 2)
        {
            double half = 5 * Math.PI;   // semicircle: 5π
            T("circle: each half ≈ 5π", Near(cArcs[0].Length(), half, 1e-4) && Near(cArcs[1].Length(), half, 1e-4),
              $"a={cArcs[0].Length()} b={cArcs[1].Length()}");
            T("circle: halves still curved", cArcs[0].HasBulge() && cArcs[1].HasBulge());
        }
        allPassed = fail == 0;
        lines.Add($"--- {pass} passed, {fail} failed ---");
        return lines;
    }

    /// <summary>
    /// The default tolerance of 1e-6 is looser than the 1e-9 used by the bounding-box checks.
    /// </summary>
    private static bool Near(double a, double b, double tol = 1e-6) => Math.Abs(a - b) <= tol;
    /// <summary>
    /// Builds a new 0..100 line along the x axis on every call.
    /// </summary>
    private static CurveElement Line100() => CurveElement.CreateLine(0, 0, 100, 0);
}
