using System;
using System.Collections.Generic;
using System.Globalization;

namespace Geometry.Alignment
{
    /// <summary>Parâmetros de <see cref="AcessoFeeder.Feed"/>.</summary>
    public class AcessoFeederOptions
    {
        /// <summary>Distância máxima (m) entre a ponta de uma via e o eixo para contar como junção em T.</summary>
        public double JunctionThreshold = 10.0;
        /// <summary>Comprimento (m) do traço desenhado para cada acesso.</summary>
        public double LegLength = 15.0;
    }

    /// <summary>Resultado de <see cref="AcessoFeeder.Feed"/>: acessos por estação e o registro do que foi descartado.</summary>
    public class AcessoFeederResult
    {
        public List<AcessoFlow> Acessos { get; } = new List<AcessoFlow>();
        public List<string> Log { get; } = new List<string>();
        public int Count => Acessos.Count;
    }

    /// <summary>
    /// Detecta os acessos de um eixo num corredor de vias OSM: cada cruzamento com o eixo, ou ponta de via a até
    /// <see cref="AcessoFeederOptions.JunctionThreshold"/> dele, vira uma junção. A perna segue a via a partir da
    /// junção (no cruzamento, no sentido em que a via foi digitalizada); a mão única decide saída/entrada, mão dupla é saída.
    /// </summary>
    public static class AcessoFeeder
    {
        // Ângulo mínimo (graus) entre a via e o eixo; abaixo disso a via é quase paralela e é descartada.
        private const double MinCrossingAngleDeg = 10.0;

        public static AcessoFeederResult Feed(CurveElement host, MultiCurve corridor, AcessoFeederOptions options = null)
        {
            options = options ?? new AcessoFeederOptions();
            var result = new AcessoFeederResult();
            if (host == null || !host.IsValid || corridor == null) return result;

            foreach (Curve cv in corridor.Curves)
            {
                if (cv == null) continue;
                string name = Prop(cv.Properties, "name");
                foreach (CurveElement way in cv.CurveElements)
                {
                    if (way == null || !way.IsValid) continue;
                    foreach ((Point junction, double wayMeasure) in Junctions(host, way, options.JunctionThreshold))
                        AddFlow(result, host, cv, way, name, junction, wayMeasure, options);
                }
            }
            result.Acessos.Sort((a, b) => a.Station.CompareTo(b.Station));
            return result;
        }

        // Cruzamentos com o eixo; sem cruzamento, a ponta da via mais próxima do eixo dentro do limiar (junção em T).
        private static IEnumerable<(Point, double)> Junctions(CurveElement host, CurveElement way, double threshold)
        {
            var found = new List<(Point, double)>();
            foreach (Point p in host.DoInt(way))
                found.Add((p, way.PointToMeasure(p, out _)));
            if (found.Count > 0) return found;

            double wayLen = way.Length();
            double bestDist = double.PositiveInfinity;
            foreach (double m in new[] { 0.0, wayLen })
            {
                Point end = way.GetPointAtMeasure(m, true);
                double hm = host.PointToMeasure(end, out _);
                if (double.IsNaN(hm)) continue;
                Point foot = host.GetPointAtMeasure(hm, true);
                double d = Dist(end, foot);
                if (d <= threshold && d < bestDist && hm > 0 && hm < host.Length())
                {
                    bestDist = d;
                    found.Clear();
                    found.Add((foot, m));
                }
            }
            return found;
        }

        private static void AddFlow(AcessoFeederResult result, CurveElement host, Curve cv, CurveElement way, string name,
            Point junction, double wayMeasure, AcessoFeederOptions options)
        {
            double station = host.PointToMeasure(junction, out _);
            double wayLen = way.Length();
            // perna para o fim da via; se a junção já é o fim, para o início
            int legSign = wayLen - wayMeasure > 1e-6 ? 1 : -1;
            double reach = Math.Min(options.LegLength, legSign > 0 ? wayLen - wayMeasure : wayMeasure);
            Point far = way.GetPointAtMeasure(wayMeasure + legSign * reach, true);
            if (far == null || Dist(far, junction) < 1e-9) return;
            double angle = Math.Atan2(far.y - junction.y, far.x - junction.x);

            double hostAngle = host.TangentAngleAtMeasure(station);
            double skew = Math.Abs(Math.Sin(angle - hostAngle));
            string label = (name == "" ? "(sem nome)" : name) + " @ " + station.ToString("0.0", CultureInfo.InvariantCulture);
            if (skew < Math.Sin(MinCrossingAngleDeg * Math.PI / 180.0))
            {
                result.Log.Add("near-parallel: " + label);
                return;
            }

            string oneway = Prop(cv.Properties, "oneway");
            int flowSign = OnewaySign(oneway);
            AcessoDirection dir = flowSign == 0 || flowSign * legSign > 0 ? AcessoDirection.Out : AcessoDirection.In;
            result.Acessos.Add(new AcessoFlow(junction, angle, dir, options.LegLength)
            {
                Name = name,
                Road = name,
                Highway = Prop(cv.Properties, "highway"),
                Oneway = oneway,
                Station = station,
            });
        }

        // OSM "oneway": yes/true/1 no sentido da via, -1/reverse contra; o resto é mão dupla.
        private static int OnewaySign(string oneway)
        {
            switch ((oneway ?? "").Trim().ToLowerInvariant())
            {
                case "yes": case "true": case "1": return 1;
                case "-1": case "reverse": return -1;
                default: return 0;
            }
        }

        private static string Prop(Dictionary<string, object> props, string key)
            => props != null && props.TryGetValue(key, out object v) ? Convert.ToString(v, CultureInfo.InvariantCulture) ?? "" : "";

        private static double Dist(Point a, Point b) => Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
    }
}
