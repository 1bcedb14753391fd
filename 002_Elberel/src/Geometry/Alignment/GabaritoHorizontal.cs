using System.Collections.Generic;

namespace Geometry.Alignment;

/// <summary>
/// Análise do gabarito horizontal: em cada vértice do eixo dividido por <c>step</c>, um círculo de raio <c>dist</c>
/// acha o ponto alvo do eixo mais próximo adiante (crescente) ou atrás (decrescente) do vértice. Se a linha de visada
/// entre o vértice e o alvo cruza um dos limites, o trecho do eixo até o vértice seguinte entra no resultado (com o
/// trecho anterior ao iniciar uma nova sequência); <see cref="ReferenceProjection.Consolidate"/> funde os trechos
/// contínuos, com fillGap para os vãos.
/// </summary>
public static class GabaritoHorizontal
{
    /// <param name="alignment">Eixo (dividido por step).</param>
    /// <param name="edgeLeft">Limite utilizável esquerdo.</param>
    /// <param name="edgeRight">Limite utilizável direito.</param>
    /// <param name="step">Espaçamento entre vertices sondados.</param>
    /// <param name="dist">Raio do circulo de busca.</param>
    /// <param name="crescente">True: alvo a frente do vertice (distancia crescente); false: atras, decrescente.</param>
    /// <param name="fillGap">MaxGap para encostar os vãos que a busca não resolve; 0 desliga.</param>
    public static Curve Analyze(CurveElement alignment, Curve edgeLeft, Curve edgeRight, double step, double dist, bool crescente, double fillGap = 0, double prec = ReferenceProjection.DefaultPrecision)
    {
        Curve runs = new Curve();
        if (alignment == null || !alignment.IsValid || step <= 0 || dist <= 0) return runs;

        IReadOnlyList<DividerSample> verts = alignment.Divider(step);
        if (verts.Count < 2) return runs;

        bool broke = true;
        for (int i = 0; i < verts.Count - 1; i++)
        {
            DividerSample v = verts[i];
            Point vPt = new Point(v.X, v.Y);
            CurveElement circle = CurveElement.CreateCircle(v.X, v.Y, dist);
            Point target = null;
            double best = crescente ? double.PositiveInfinity : double.NegativeInfinity;
            foreach (Point p in alignment.DoInt(circle, false, 1e-09))
            {
                double m = alignment.PointToMeasure(p, out _);
                if (double.IsNaN(m)) continue;
                if (crescente ? (m > v.Measure + prec && m < best) : (m < v.Measure - prec && m > best))
                {
                    best = m;
                    target = p;
                }
            }
            if (target == null)
            {
                broke = true;
                continue;
            }

            CurveElement sight = new CurveElement();
            sight.AppendVertXYB(vPt.x, vPt.y, 0d);
            sight.AppendVertXYB(target.x, target.y, 0d);
            bool crosses = CrossesEdge(sight, edgeLeft, prec) || CrossesEdge(sight, edgeRight, prec);
            if (crosses)
            {
                if (broke && i > 0)
                {
                    Point prev = new Point(verts[i - 1].X, verts[i - 1].Y);
                    CurveElement connector = alignment.DefSeg(prev, vPt, 1e-09);
                    if (connector != null) runs.AddCurveElement(connector);
                }
                broke = false;
                CurveElement next = alignment.DefSeg(vPt, new Point(verts[i + 1].X, verts[i + 1].Y), 1e-09);
                if (next != null) runs.AddCurveElement(next);
            }
            else broke = true;
        }

        return ReferenceProjection.Consolidate(runs, alignment, fillGap, prec);
    }

    private static bool CrossesEdge(CurveElement sight, Curve edge, double prec)
    {
        if (edge == null) return false;
        foreach (CurveElement e in edge.CurveElements)
            if (e != null && e.IsValid && sight.DoInt(e, false, prec).Count > 0) return true;
        return false;
    }
}
