using System;
using System.Collections.Generic;

namespace Geometry.Marking
{
    /// <summary>
    /// Pedido de zig-zag de aproximação (marca longitudinal), em geometria pura —
    /// uma 'Curve' de strokes; nada de AutoCAD aqui.
    /// </summary>
    public sealed class ZigzagRequest
    {
        /// <summary>Comprimento das linhas (1 ou 2 m).</summary>
        public double LineLength = 2.0;
        /// <summary>Afastamento do eixo (defeito 0,2 m).</summary>
        public double Offset = 0.2;
        /// <summary>Espessura das linhas (0,05 ou 0,1 m).</summary>
        public double LineWidth = 0.1;
        /// <summary>Vão inicial (defeito 0,15 m).</summary>
        public double InitialGap = 0.15;
        /// <summary>Linhas terminais (defeito ligado).</summary>
        public bool IncludeFinalBlip = true;
        public bool IncludeInitialBlip = true;
        /// <summary>Largura das linhas terminais (defeito 0,2 m).</summary>
        public double TerminalLinesWidth = 0.2;
        /// <summary>Nº de conjuntos (defeito 4).</summary>
        public int Sets = 4;
        /// <summary>True = zag (começa junto ao afastamento), false = zig (começa no afastamento + amplitude).</summary>
        public bool Zag;
        /// <summary>Inverter o lado do zig-zag.</summary>
        public bool InvertSide;
    }

    /// <summary>
    /// Geração do zig-zag ao longo de um percurso. O comprimento exigido vale
    /// 2,5&nbsp;&times;&nbsp;LineLength&nbsp;&times;&nbsp;Sets.
    /// </summary>
    public static class ZigzagMaker
    {
        /// <summary>Recuo de cada ponta de stroke (0,05 m).</summary>
        public const double StrokeEndGap = 0.05;
        public const double BetweenLines = 0.15;
        public const double Amplitude = 0.5;
        public const double TerminalLineLength = 0.5499999999999999;
        public const double TerminalGapWithLine = 0.05;
        public const string PropConstWidth = "Acad.ConstantWidth";

        /// <summary>Comprimento do percurso exigido por um zig-zag com LineLength e Sets.</summary>
        public static double RequiredPathLength(double lineLength, int sets) => lineLength * sets * 2.5;

        /// <summary>
        /// Estações (m) ao longo do arco, alternando seg1/seg2:
        /// começa em startFrom, termina em curveLength - subtractFromLength, e regista a última se o
        /// encaixe for exato.
        /// </summary>
        public static List<double> AlternatingStations(double seg1, double seg2, double curveLength,
            double startFrom, double subtractFromLength)
        {
            var stations = new List<double>();
            if (seg1 <= 0 || seg2 <= 0) return stations;
            double end = curveLength - subtractFromLength;
            if (end < startFrom) return stations;

            double x = startFrom;
            double seg = seg1;
            while (x <= end + 1e-9)
            {
                stations.Add(x);
                x += seg;
                seg = (seg == seg1) ? seg2 : seg1;
            }
            if (Math.Abs(Mod(end - startFrom, seg1 + seg2) - seg1) < 1e-3
                && (stations.Count == 0 || Math.Abs(stations[stations.Count - 1] - end) > 1e-6))
                stations.Add(end);
            return stations;
        }

        private static double Mod(double a, double b) => a - Math.Floor(a / b) * b;

        /// <summary>
        /// Geometria do zig-zag sobre o percurso do pedido, a partir do início do percurso.
        /// </summary>
        public static Curve Make(CurveElement path, ZigzagRequest req)
        {
            var result = new Curve();
            if (path == null || !path.IsValid || req == null) return result;
            if (req.LineLength <= 0) return result;

            double startFrom = req.InitialGap + req.TerminalLinesWidth + StrokeEndGap;

            double d1, d2;
            if (req.Zag)
            {
                d1 = req.Offset;
                d2 = req.Offset + Amplitude;
            }
            else
            {
                d1 = req.Offset + Amplitude;
                d2 = req.Offset;
            }
            if (!req.InvertSide)
            {
                d1 = -d1;
                d2 = -d2;
            }

            var stations = AlternatingStations(req.LineLength, BetweenLines, path.Length(),
                startFrom, req.TerminalLinesWidth / 2.0 + StrokeEndGap);

            int count = stations.Count;
            int i = 0;
            for (; i + 3 < count; i += 4)
            {
                AddStroke(result, path, stations[i], stations[i + 1], d1, d2, req.LineWidth);
                AddStroke(result, path, stations[i + 2], stations[i + 3], d2, d1, req.LineWidth);
            }

            bool exact = i >= count;
            int lastSegmentStart = exact ? count - 1 : i;
            double normalToEnd = req.InvertSide ? Math.PI / 2.0 : -Math.PI / 2.0;

            if (req.IncludeFinalBlip && lastSegmentStart >= 0)
            {
                double end = stations[lastSegmentStart];
                if (exact) end += req.TerminalLinesWidth / 2.0 + StrokeEndGap;
                AddBlip(result, path, end, req.Offset, normalToEnd, req.TerminalLinesWidth);
            }

            if (req.IncludeInitialBlip)
            {
                double end = req.InitialGap + req.TerminalLinesWidth / 2.0;
                AddBlip(result, path, end, req.Offset, normalToEnd, req.TerminalLinesWidth);
            }
            return result;
        }

        private static void AddStroke(Curve result, CurveElement path,
            double m1, double m2, double d1, double d2, double width)
        {
            Point p1 = path.GetPointAtMeasure(m1, true);
            Point p2 = path.GetPointAtMeasure(m2, true);
            if (p1 == null || p2 == null) return;

            double a1 = path.TangentAngleAtMeasure(m1);
            double a2 = path.TangentAngleAtMeasure(m2);

            double x1 = p1.x + Math.Cos(a1 + Math.PI / 2.0) * d1;
            double y1 = p1.y + Math.Sin(a1 + Math.PI / 2.0) * d1;
            double x2 = p2.x + Math.Cos(a2 + Math.PI / 2.0) * d2;
            double y2 = p2.y + Math.Sin(a2 + Math.PI / 2.0) * d2;

            double angle = Math.Atan2(y1 - y2, x1 - x2);
            var stroke = new CurveElement();
            stroke.AppendVertXYB(x2 + Math.Cos(angle) * StrokeEndGap, y2 + Math.Sin(angle) * StrokeEndGap, 0.0);
            stroke.AppendVertXYB(x1 - Math.Cos(angle) * StrokeEndGap, y1 - Math.Sin(angle) * StrokeEndGap, 0.0);
            stroke.Properties[PropConstWidth] = width;
            result.AddCurveElement(stroke);
        }

        private static void AddBlip(Curve result, CurveElement path,
            double m, double offset, double angToAdd, double width)
        {
            Point p = path.GetPointAtMeasure(m, false);
            if (p == null) return;
            double angle = path.TangentAngleAtMeasure(m) + angToAdd;
            double bx = p.x + Math.Cos(angle) * offset;
            double by = p.y + Math.Sin(angle) * offset;

            var blip = new CurveElement();
            blip.AppendVertXYB(bx, by, 0.0);
            blip.AppendVertXYB(bx + Math.Cos(angle) * TerminalLineLength, by + Math.Sin(angle) * TerminalLineLength, 0.0);
            blip.Properties[PropConstWidth] = width;
            result.AddCurveElement(blip);
        }
    }
}
