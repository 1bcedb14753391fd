using System;
using System.Collections.Generic;
using System.Linq;

namespace Geometry.Alignment;

/// <summary>
/// Ponte entre as formas em alinhamento e a álgebra de intervalos: projeta cada curva na estação da referência e
/// devolve a mesma geometria como os intervalos que ela cobre (e, no sentido oposto, reconstrói a curva a partir
/// deles).
/// </summary>
public static class ReferenceProjection
{
    /// <summary>Precisão padrão (em estação).</summary>
    public const double DefaultPrecision = 1e-6;

    /// <summary>
    /// Estações na referência que cada ramo da forma cobre, da primeira à última ponta. Um ramo é ignorado se alguma
    /// ponta não projeta ou se as duas estações coincidem. Com <paramref name="maxOffset"/> &gt; 0 as duas pontas também
    /// precisam estar a no máximo essa distância da referência.
    /// </summary>
    public static List<StationInterval> ToIntervals(Curve cv, CurveElement reference, double prec = DefaultPrecision, double maxOffset = 0)
    {
        List<StationInterval> result = new List<StationInterval>();
        if (cv == null || reference == null || !reference.IsValid) return result;
        foreach (CurveElement ce in cv.CurveElements)
        {
            if (ce == null || !ce.IsValid) continue;
            Point start = new Point(ce.FirstVertex.X, ce.FirstVertex.Y);
            Point end = new Point(ce.LastVertex.X, ce.LastVertex.Y);
            double s1 = reference.PointToMeasure(start, out bool hit);
            double s2 = reference.PointToMeasure(end, out hit);
            if (double.IsNaN(s1) || double.IsNaN(s2)) continue;
            if (Math.Abs(s2 - s1) <= prec) continue;
            if (maxOffset > 0)
            {
                Point f1 = reference.GetPointAtMeasure(s1, true);
                Point f2 = reference.GetPointAtMeasure(s2, true);
                if (f1 == null || f2 == null) continue;
                double off1 = Offset(start, f1), off2 = Offset(end, f2);
                if (off1 > maxOffset || off2 > maxOffset) continue;
            }
            result.Add(new StationInterval(s1, s2));
        }
        return result;
    }

    private static double Offset(Point p, Point foot)
    {
        double dx = p.x - foot.x, dy = p.y - foot.y;
        return System.Math.Sqrt(dx * dx + dy * dy);
    }

    /// <summary>
    /// Curva no alinhamento reconstruída dos intervalos, na ordem dada: cada intervalo vira o trecho da referência
    /// entre as suas estações.
    /// </summary>
    public static Curve ToCurve(IEnumerable<StationInterval> intervals, CurveElement reference, double prec = DefaultPrecision)
    {
        Curve result = new Curve();
        if (reference == null || !reference.IsValid) return result;
        foreach (StationInterval iv in intervals)
        {
            CurveElement seg = reference.SubByMeasure(iv.Start, iv.End, prec);
            if (seg != null) result.AddCurveElement(seg);
        }
        return result;
    }

    // Operações sobre a forma: a aritmética de intervalos numa vista só, com a conversão e a volta embutidas.
    public static Curve Union(Curve cv, CurveElement reference, double prec = DefaultPrecision, double maxOffset = 0) => ToCurve(StationIntervalMath.Union(ToIntervals(cv, reference, prec, maxOffset), prec), reference, prec);

    public static Curve Intersection(Curve cv, CurveElement reference, double prec = DefaultPrecision, double maxOffset = 0) => ToCurve(StationIntervalMath.SelfOverlap(ToIntervals(cv, reference, prec, maxOffset), prec), reference, prec);

    public static Curve Difference(Curve cv, CurveElement reference, double prec = DefaultPrecision, double maxOffset = 0) => ToCurve(StationIntervalMath.CoverageExactlyOne(ToIntervals(cv, reference, prec, maxOffset), prec), reference, prec);

    public static Curve Subtract(Curve main, Curve toSubtract, CurveElement reference, double prec = DefaultPrecision, double maxOffset = 0) => ToCurve(StationIntervalMath.Subtract(ToIntervals(main, reference, prec, maxOffset), ToIntervals(toSubtract, reference, prec, maxOffset), prec), reference, prec);

    public static Curve IntersectionOf(Curve a, Curve b, CurveElement reference, double prec = DefaultPrecision, double maxOffset = 0) => ToCurve(StationIntervalMath.Intersection(ToIntervals(a, reference, prec, maxOffset), ToIntervals(b, reference, prec, maxOffset), prec), reference, prec);

    public static Curve SymmetricDifferenceOf(Curve a, Curve b, CurveElement reference, double prec = DefaultPrecision, double maxOffset = 0) => ToCurve(StationIntervalMath.SymmetricDifference(ToIntervals(a, reference, prec, maxOffset), ToIntervals(b, reference, prec, maxOffset), prec), reference, prec);

    public static Curve FillInGaps(Curve cv, CurveElement reference, double maxGap, double prec = DefaultPrecision, double maxOffset = 0) => ToCurve(StationIntervalMath.FillGaps(ToIntervals(cv, reference, prec, maxOffset), maxGap, prec), reference, prec);

    public static Curve AddInverse(Curve cv, CurveElement reference, double prec = DefaultPrecision, double maxOffset = 0) => ToCurve(StationIntervalMath.Complement(ToIntervals(cv, reference, prec, maxOffset), 0, reference?.Length() ?? 0, prec), reference, prec);

    /// <summary>
    /// Consolidate: a união dos intervalos, com os vãos menores que <paramref name="fillGapMaxGap"/> preenchidos quando
    /// este é positivo.
    /// </summary>
    public static Curve Consolidate(Curve cv, CurveElement reference, double fillGapMaxGap = 0, double prec = DefaultPrecision, double maxOffset = 0)
    {
        List<StationInterval> union = StationIntervalMath.Union(ToIntervals(cv, reference, prec, maxOffset), prec);
        if (fillGapMaxGap > 0)
        {
            List<StationInterval> filled = StationIntervalMath.FillGaps(union, fillGapMaxGap, prec);
            if (filled.Count > 0) union = StationIntervalMath.Union(union.Concat(filled), prec);
        }
        return ToCurve(union, reference, prec);
    }

    /// <summary>
    /// Fatia a forma nas estações da referência onde os pontos de corte projetam; a partição não apaga nada.
    /// </summary>
    public static Curve Partitionate(Curve cv, IEnumerable<Point> cutPoints, CurveElement reference, double prec = DefaultPrecision, double maxOffset = 0)
    {
        List<double> cuts = new List<double>();
        if (reference != null && reference.IsValid && cutPoints != null)
            foreach (Point p in cutPoints)
            {
                if (p == null) continue;
                double s = reference.PointToMeasure(p, out _);
                if (!double.IsNaN(s)) cuts.Add(s);
            }
        return ToCurve(StationIntervalMath.Partition(ToIntervals(cv, reference, prec, maxOffset), cuts, prec), reference, prec);
    }
}
