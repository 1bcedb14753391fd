using System;
using System.Collections.Generic;
using System.Linq;

namespace Geometry.Alignment;

/// <summary>
/// Álgebra de intervalos unidimensionais: união, interseção, diferença e complemento sobre estações. Toda operação
/// nasce da contagem de cobertura sobre uma malha de subintervalos, de modo que cada uma é a mesma regra aplicada a um
/// predicado distinto.
/// </summary>
public static class StationIntervalMath
{
    /// <summary>Precisão padrão (coordenada/estação).</summary>
    public const double DefaultPrecision = 1e-6;

    /// <summary>
    /// Regiões cuja contagem de cobertura satisfaz o predicado: a contagem é constante em cada fatia entre extremidades
    /// consecutivas, então basta avaliá-la no ponto médio; fatias contíguas que casam o predicado fundem-se, inclusive
    /// encostando.
    /// </summary>
    public static List<StationInterval> CoverageRegions(IEnumerable<StationInterval> intervals, Func<int, bool> coverageMatches, double prec = DefaultPrecision)
    {
        List<StationInterval> valid = intervals.Where(iv => iv.Length > prec).ToList();
        List<StationInterval> result = new List<StationInterval>();
        if (valid.Count == 0) return result;

        List<double> cuts = new List<double>(valid.Count * 2);
        foreach (StationInterval iv in valid) { cuts.Add(iv.Start); cuts.Add(iv.End); }
        cuts.Sort();

        for (int i = 0; i < cuts.Count - 1; i++)
        {
            double lo = cuts[i], hi = cuts[i + 1];
            if (hi - lo <= prec) continue;
            double mid = (lo + hi) * 0.5;
            int coverage = valid.Count(iv => mid > iv.Start - prec && mid < iv.End + prec);
            if (!coverageMatches(coverage)) continue;
            if (result.Count > 0 && lo - result[^1].End <= prec) result[^1] = new StationInterval(result[^1].Start, hi);
            else result.Add(new StationInterval(lo, hi));
        }
        return result;
    }

    /// <summary>Cobertura por ao menos um intervalo: a união dos intervalos.</summary>
    public static List<StationInterval> Union(IEnumerable<StationInterval> intervals, double prec = DefaultPrecision) => CoverageRegions(intervals, c => c >= 1, prec);

    /// <summary>Cobertura por dois ou mais intervalos: onde eles se sobrepõem.</summary>
    public static List<StationInterval> SelfOverlap(IEnumerable<StationInterval> intervals, double prec = DefaultPrecision) => CoverageRegions(intervals, c => c >= 2, prec);

    /// <summary>Cobertura por exatamente um intervalo: as partes que nenhum outro cobre.</summary>
    public static List<StationInterval> CoverageExactlyOne(IEnumerable<StationInterval> intervals, double prec = DefaultPrecision) => CoverageRegions(intervals, c => c == 1, prec);

    /// <summary>
    /// Regiões onde o predicado sobre a presença em cada um dos dois conjuntos (cada um já unido) é verdadeiro: a
    /// presença é constante em cada fatia entre extremidades consecutivas, então basta avaliá-la no ponto médio.
    /// </summary>
    public static List<StationInterval> TwoSetRegions(IEnumerable<StationInterval> a, IEnumerable<StationInterval> b, Func<bool, bool, bool> predicate, double prec = DefaultPrecision)
    {
        List<StationInterval> ua = Union(a, prec);
        List<StationInterval> ub = Union(b, prec);
        List<StationInterval> result = new List<StationInterval>();
        if (ua.Count == 0 && ub.Count == 0) return result;

        List<double> cuts = new List<double>((ua.Count + ub.Count) * 2);
        foreach (StationInterval iv in ua) { cuts.Add(iv.Start); cuts.Add(iv.End); }
        foreach (StationInterval iv in ub) { cuts.Add(iv.Start); cuts.Add(iv.End); }
        cuts.Sort();

        for (int i = 0; i < cuts.Count - 1; i++)
        {
            double lo = cuts[i], hi = cuts[i + 1];
            if (hi - lo <= prec) continue;
            double mid = (lo + hi) * 0.5;
            bool inA = ua.Any(iv => mid > iv.Start - prec && mid < iv.End + prec);
            bool inB = ub.Any(iv => mid > iv.Start - prec && mid < iv.End + prec);
            if (!predicate(inA, inB)) continue;
            if (result.Count > 0 && lo - result[^1].End <= prec) result[^1] = new StationInterval(result[^1].Start, hi);
            else result.Add(new StationInterval(lo, hi));
        }
        return result;
    }

    /// <summary>Cobertura pelos dois conjuntos ao mesmo tempo.</summary>
    public static List<StationInterval> Intersection(IEnumerable<StationInterval> a, IEnumerable<StationInterval> b, double prec = DefaultPrecision) => TwoSetRegions(a, b, (inA, inB) => inA && inB, prec);

    /// <summary>A parte de <paramref name="a"/> coberta e <paramref name="b"/> não.</summary>
    public static List<StationInterval> Subtract(IEnumerable<StationInterval> a, IEnumerable<StationInterval> b, double prec = DefaultPrecision) => TwoSetRegions(a, b, (inA, inB) => inA && !inB, prec);

    /// <summary>Cobertura de exatamente um dos conjuntos.</summary>
    public static List<StationInterval> SymmetricDifference(IEnumerable<StationInterval> a, IEnumerable<StationInterval> b, double prec = DefaultPrecision) => TwoSetRegions(a, b, (inA, inB) => inA ^ inB, prec);

    /// <summary>Os vãos não cobertos pela união dentro de [<paramref name="lo"/>, <paramref name="hi"/>].</summary>
    public static List<StationInterval> Complement(IEnumerable<StationInterval> intervals, double lo, double hi, double prec = DefaultPrecision)
    {
        List<StationInterval> u = Union(intervals, prec);
        List<StationInterval> result = new List<StationInterval>();
        double cursor = lo;
        foreach (StationInterval iv in u)
        {
            double gapEnd = Math.Min(iv.Start, hi);
            if (gapEnd - cursor > prec) result.Add(new StationInterval(cursor, gapEnd));
            if (iv.End > cursor) cursor = iv.End;
        }
        if (hi - cursor > prec) result.Add(new StationInterval(cursor, hi));
        return result;
    }

    /// <summary>Os vãos da união menores que <paramref name="maxGap"/> (1 se não positivo); encostados (gap&lt;=prec) ficam de fora.</summary>
    public static List<StationInterval> FillGaps(IEnumerable<StationInterval> intervals, double maxGap, double prec = DefaultPrecision)
    {
        List<StationInterval> u = Union(intervals, prec);
        List<StationInterval> result = new List<StationInterval>();
        if (maxGap <= 0) maxGap = 1;
        for (int i = 0; i < u.Count - 1; i++)
        {
            double gapStart = u[i].End;
            double gapEnd = u[i + 1].Start;
            double gap = gapEnd - gapStart;
            if (gap > prec && gap < maxGap) result.Add(new StationInterval(gapStart, gapEnd));
        }
        return result;
    }

    /// <summary>
    /// Recorta cada intervalo nos pontos interiores de <paramref name="cuts"/>, sem apagar nada. Cortes nas fronteiras
    /// ou fora do intervalo não o recortam nem criam fatia de comprimento zero; intervalos degenerados são ignorados.
    /// </summary>
    public static List<StationInterval> Partition(IEnumerable<StationInterval> intervals, IEnumerable<double> cuts, double prec = DefaultPrecision)
    {
        List<double> cutList = cuts.Distinct().OrderBy(c => c).ToList();
        List<StationInterval> result = new List<StationInterval>();

        foreach (StationInterval iv in intervals)
        {
            if (iv.Length <= prec) continue;
            double cursor = iv.Start;
            foreach (double cut in cutList)
            {
                if (cut <= iv.Start + prec || cut >= iv.End - prec) continue;
                result.Add(new StationInterval(cursor, cut));
                cursor = cut;
            }
            result.Add(new StationInterval(cursor, iv.End));
        }

        return result;
    }
}
