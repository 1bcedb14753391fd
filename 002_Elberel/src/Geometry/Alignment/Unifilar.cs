namespace Geometry.Alignment;

/// <summary>
/// Unifilar: leva cada vértice à curva de referência pela <see cref="Point.EvaluateOnCurve"/>, virando (estação ao
/// longo da referência, afastamento sinalizado + <c>offsetAdd</c>). <c>tesselateSegmentLength</c> &gt; 0 densifica o
/// elemento antes; vértices sem projeção ou além de <c>maxOffset</c> quebram o elemento em trechos, e trechos com
/// menos de dois vértices são descartados. <c>negateOffset</c> inverte o sinal do afastamento.
/// </summary>
public static class Unifilar
{
    public static Curve ToUnifilar(Curve cv, CurveElement reference, double offsetAdd = 0, double tesselateSegmentLength = 0, double maxOffset = 0, bool negateOffset = true, double prec = 1e-6)
    {
        Curve result = new Curve();
        if (cv == null || reference == null || !reference.IsValid) return result;
        foreach (CurveElement ce in cv.CurveElements)
        {
            System.Collections.Generic.List<CurveElement> runs = ToUnifilarElement(ce, reference, offsetAdd, tesselateSegmentLength, maxOffset, negateOffset, prec);
            foreach (CurveElement run in runs) result.AddCurveElement(run);
        }
        return result;
    }

    /// <summary>
    /// One <b>CurveElement</b>: optionally tessellate it, then split into its unifilar runs, broken wherever a vertex
    /// does not project onto the reference or falls beyond <c>maxOffset</c> from it.
    /// </summary>
    public static System.Collections.Generic.List<CurveElement> ToUnifilarElement(CurveElement ce, CurveElement reference, double offsetAdd = 0, double tesselateSegmentLength = 0, double maxOffset = 0, bool negateOffset = true, double prec = 1e-6)
    {
        System.Collections.Generic.List<CurveElement> runs = new System.Collections.Generic.List<CurveElement>();
        if (ce == null || !ce.IsValid || reference == null || !reference.IsValid) return runs;
        CurveElement src = tesselateSegmentLength > 0d ? ce.TesselateBySegmentLength(tesselateSegmentLength) : ce;
        CurveElement current = new CurveElement();
        foreach (Vertex v in src.Vertices)
        {
            PointParamsOnCurve hit = new Point(v.X, v.Y).EvaluateOnCurve(reference, prec);
            bool within = hit.WasFound && (maxOffset <= 0d || hit.ExtensionToLine <= maxOffset + prec);
            if (!within)
            {
                if (current.Vertices.Count >= 2) runs.Add(current);
                current = new CurveElement();
                continue;
            }
            // Path along the line, signed distance off it; negateOffset flips the sign.
            double offset = (negateOffset ? -hit.ExtensionToLineSigned : hit.ExtensionToLineSigned) + offsetAdd;
            current.AppendVertXYB(hit.ExtensionAlongLine, offset, 0d);
        }
        if (current.Vertices.Count >= 2) runs.Add(current);
        return runs;
    }
}
