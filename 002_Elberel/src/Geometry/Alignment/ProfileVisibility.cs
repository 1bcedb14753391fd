using System.Collections.Generic;
using System.Linq;

namespace Geometry.Alignment;

/// <summary>
/// Visibilidade no perfil vertical: em cada estação do perfil, o ponto alvo é o do perfil à distância
/// <c>sightDistance</c>, à frente ou atrás; a linha de visada, elevada em <c>eyeHeight</c> nas duas pontas, é testada
/// contra o perfil. As estações em que ela corta o perfil, com o trecho seguinte e o anterior, são unidas em faixas,
/// com os vãos menores que <c>minGap</c> preenchidos.
/// </summary>
public static class ProfileVisibility
{
    /// <param name="profile">Perfil (estação, cota).</param>
    /// <param name="eyeHeight">Altura somada à cota nas duas pontas da linha de visada.</param>
    /// <param name="sightDistance">Distância de visada.</param>
    /// <param name="decreasing">True: alvo atrás (estação decrescente); false: à frente.</param>
    /// <param name="step">Espaçamento entre estações do perfil.</param>
    /// <param name="minGap">Maior vão a preencher entre faixas; 0 não preenche.</param>
    public static List<StationInterval> Analyze(CurveElement profile, double eyeHeight, double sightDistance, bool decreasing, double step, double minGap = 0, double prec = ReferenceProjection.DefaultPrecision)
    {
        List<StationInterval> visible = new List<StationInterval>();
        if (profile == null || !profile.IsValid || sightDistance <= 0 || step <= 0) return visible;

        IReadOnlyList<DividerSample> verts = profile.Divider(step);
        if (verts.Count < 2) return visible;

        for (int i = 0; i < verts.Count - 1; i++)
        {
            Point P = new Point(verts[i].X, verts[i].Y);
            if (!IsBlocked(profile, P, eyeHeight, sightDistance, decreasing, prec)) continue;
            visible.Add(new StationInterval(verts[i].X, verts[i + 1].X));
            // O trecho anterior à estação também entra.
            if (i > 0) visible.Add(new StationInterval(verts[i - 1].X, verts[i].X));
        }

        List<StationInterval> union = StationIntervalMath.Union(visible, prec);
        if (minGap > 0)
        {
            List<StationInterval> filled = StationIntervalMath.FillGaps(union, minGap, prec);
            if (filled.Count > 0) union = StationIntervalMath.Union(union.Concat(filled), prec);
        }
        return union;
    }

    /// <summary>
    /// Procura o ponto do perfil à distância de visada de P, à frente (ou atrás, se decreasing), e diz se a linha de
    /// visada elevada em eyeHeight corta o perfil; sem alvo, false.
    /// </summary>
    private static bool IsBlocked(CurveElement profile, Point P, double eyeHeight, double sightDistance, bool decreasing, double prec)
    {
        CurveElement circle = CurveElement.CreateCircle(P.x, P.y, sightDistance);
        Point target = null;
        double best = decreasing ? double.NegativeInfinity : double.PositiveInfinity;
        foreach (Point q in profile.DoInt(circle, false, 1e-09))
        {
            if (decreasing ? (q.x < P.x - prec && q.x > best) : (q.x > P.x + prec && q.x < best))
            {
                best = q.x;
                target = q;
            }
        }
        if (target == null) return false;

        CurveElement probe = new CurveElement();
        probe.AppendVertXYB(P.x, P.y + eyeHeight, 0d);
        probe.AppendVertXYB(target.x, target.y + eyeHeight, 0d);
        return profile.DoInt(probe, false, prec).Count > 0;
    }
}
