using System;
using System.Collections.Generic;
using System.Linq;

namespace Geometry.Marking
{
    /// <summary>
    /// Resultado do limpador:
    ///  - Clean,  Inverse=false → REMOVE o miolo entre as duas interseções
    ///  - Clean,  Inverse=true → MANTÉM só o MIOLO, jogando fora as duas pontas
    ///  - Break,  ...        → parte, SEM descartar NADA, nas duas interseções
    /// </summary>
    public sealed class RoadCleanResult
    {
        public bool Affected;                       // houve algo a aplicar
        public List<CurveElement> Pieces = new(); // pedaços de saída (Clean: pontas · Clean Inverse: miolo · Break: todas)
    }

    /// <summary>Limpar/Quebrar. Recorta a Curve entre as projeções de dois pontos.</summary>
    public static class RoadCleaner
    {
        /// <summary>Limpa/Quebra a curve pelos dois pontos — limite de distância por ponto
        /// (<paramref name="maxDistance"/>, 0 = sem limite); <paramref name="scale"/> é o
        /// comprimento mínimo de um pedaço.</summary>
        public static RoadCleanResult Clean(
            CurveElement ce, Point pt1, Point pt2, RoadCleanMode mode,
            bool inverse = false, double distance = 0.0, double maxDistance = 0.0, double scale = 1e-9)
        {
            double folga = distance, limit = maxDistance, prec = scale;
            var r = new RoadCleanResult();
            if (ce == null || !ce.IsValid || pt1 == null || pt2 == null) return r;

            double length = ce.Length();
            if (length <= prec) return r;

            // Projeção dos pontos na curve; o limite rejeita projeções distantes demais.
            PointParamsOnCurve h1 = pt1.EvaluateOnCurve(ce, 1e-6);
            PointParamsOnCurve h2 = pt2.EvaluateOnCurve(ce, 1e-6);
            bool found1 = h1 != null && h1.WasFound
                          && (limit <= 0.0 || Math.Abs(h1.ExtensionToLineSigned) <= limit);
            bool found2 = h2 != null && h2.WasFound
                          && (limit <= 0.0 || Math.Abs(h2.ExtensionToLineSigned) <= limit);
            if (!found1 && !found2) return r;

            // Ponto não achado: o primeiro usa o início (m=0), o segundo o fim (m=L).
            double ma = found1 ? h1.ExtensionAlongLine : 0.0;
            double mb = found2 ? h2.ExtensionAlongLine : length;
            double lo = Math.Min(ma, mb);
            double hi = Math.Max(ma, mb);

            // 'lo' e 'hi' alargados pela margem simétrica.
            if (folga != 0.0) { lo -= folga; hi += folga; }
            lo = Clamp(lo, 0.0, length);
            hi = Clamp(hi, 0.0, length);

            // Miolo nulo num Clean sem inversão: nada a fazer.
            if (hi - lo <= prec && mode == RoadCleanMode.Trim && !inverse) return r;

            if (mode == RoadCleanMode.Break)
            {
                AddSub(r.Pieces, ce, 0.0, lo, prec);
                AddSub(r.Pieces, ce, lo, hi, prec);
                AddSub(r.Pieces, ce, hi, length, prec);
            }
            else if (inverse)
            {
                AddSub(r.Pieces, ce, lo, hi, prec);
            }
            else
            {
                AddSub(r.Pieces, ce, 0.0, lo, prec);              // pedaço inicial
                AddSub(r.Pieces, ce, hi, length, prec);           // pedaço final
            }

            r.Affected = true;
            return r;
        }

        private static void AddSub(List<CurveElement> into, CurveElement ce, double mFrom, double mTo, double prec)
        {
            if (mTo - mFrom <= prec) return;      // pedaço pequeno demais → fora
            CurveElement sub = ce.SubByMeasure(mFrom, mTo, 1e-9);
            if (sub != null && sub.IsValid) into.Add(sub);
        }

        private static double Clamp(double v, double lo, double hi)
            => v < lo ? lo : (v > hi ? hi : v);
    }
}
