using System.Collections.Generic;
using ElbeRel.Surfaces;

namespace Geometry.Alignment;

/// <summary>
/// O perfil de um alinhamento: vértices (estação, cota), com a cota vinda da superfície (<c>ElevationAt</c>) em cada
/// ponto do divisor.
/// </summary>
public static class ProfileBuilder
{
    /// <summary>
    /// Divide o eixo por <paramref name="step"/>, com as extremidades incluídas, e em cada ponto que a superfície cobre
    /// acrescenta o vértice (startStation + medida, cota); pontos fora da superfície são omitidos.
    /// </summary>
    public static CurveElement FromSurface(CurveElement eixo, Surface surface, double step, double startStation = 0d)
    {
        CurveElement profile = new CurveElement();
        if (eixo == null || !eixo.IsValid || surface == null || step <= 0) return profile;

        IReadOnlyList<DividerSample> samples = eixo.Divider(step, new DividerOptions { AddInitialPoint = true, AddFinalPoint = true });
        foreach (DividerSample s in samples)
        {
            double z = surface.ElevationAt(s.X, s.Y, out bool found);
            if (!found) continue;
            profile.AppendVertXYB(startStation + s.Measure, z, 0d);
        }
        profile.RemoveDuplicateVertices();
        return profile;
    }
}
