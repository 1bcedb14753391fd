using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Geometry.Export
{
    /// <summary>
    /// Curve geometry as a GeoJSON FeatureCollection: one LineString Feature per element, its
    /// properties copied through; arcs become ArcSamples chords; Projector maps every point.
    /// </summary>
    public class GeometryGeoJsonExporter
    {
        /// <summary>Chords an arc segment is cut into (an arc gives 1 + ArcSamples points).</summary>
        public int ArcSamples { get; set; } = 16;

        /// <summary>Maps each output (x, y); null = identity.</summary>
        public Func<double, double, (double, double)> Projector { get; set; }

        public string Export(CurveElement ce)
        {
            var features = new JArray();
            if (ce != null) features.Add(Feature(ce));
            return Collection(features);
        }

        public string Export(Curve cv)
        {
            var features = new JArray();
            if (cv?.CurveElements != null)
                foreach (CurveElement ce in cv.CurveElements)
                    if (ce != null) features.Add(Feature(ce));
            return Collection(features);
        }

        private static string Collection(JArray features)
            => new JObject { ["type"] = "FeatureCollection", ["features"] = features }.ToString();

        private JObject Feature(CurveElement ce)
        {
            var coords = new JArray();
            var vs = ce.Vertices;
            if (vs.Count > 0) coords.Add(Pt(vs[0].X, vs[0].Y));
            for (int i = 0; i + 1 < vs.Count; i++)
            {
                Vertex a = vs[i], b = vs[i + 1];
                if (a.B != 0.0 && CurveElement.ComputeArcGeometry(a, b, out _, out _, out double r,
                        out double cx, out double cy, out _))
                {
                    // Sweep from a to b about the centre: signed by the bulge (positive = CCW).
                    double t0 = Math.Atan2(a.Y - cy, a.X - cx);
                    double sweep = 4.0 * Math.Atan(a.B);
                    int n = Math.Max(1, ArcSamples);
                    for (int k = 1; k < n; k++)
                    {
                        double t = t0 + sweep * k / n;
                        coords.Add(Pt(cx + r * Math.Cos(t), cy + r * Math.Sin(t)));
                    }
                }
                coords.Add(Pt(b.X, b.Y));
            }

            var props = new JObject();
            if (ce.Properties != null)
                foreach (KeyValuePair<string, object> kv in ce.Properties)
                    props[kv.Key] = kv.Value == null ? JValue.CreateNull() : JToken.FromObject(kv.Value);

            return new JObject
            {
                ["type"] = "Feature",
                ["geometry"] = new JObject { ["type"] = "LineString", ["coordinates"] = coords },
                ["properties"] = props
            };
        }

        private JArray Pt(double x, double y)
        {
            if (Projector != null) (x, y) = Projector(x, y);
            return new JArray(x, y);
        }
    }
}
