using System.Globalization;
using ElbeRel.Server;
using Geometry;
using Point = Geometry.Point;

namespace ElbeRel.Gis
{
    /// <summary>One polygon/line of a .caplight file: its layer and its x,y coordinates in a row.</summary>
    public class LightPoly
    {
        public string Layer { get; set; } = "";
        public List<double> Coords { get; } = new List<double>();
        public int VertexCount => Coords.Count / 2;
    }

    /// <summary>A hydrography download: the .caplight file and the largest area it may be drawn over (0 = any).</summary>
    public class HidroPreset
    {
        public string FileName { get; set; }
        public double MaxAreaSqKm { get; set; }
        public string Label { get; set; }
    }

    /// <summary>The .caplight light-geometry text format ("lightpoly v1.0", "coords", "layer:X", one number a line)
    /// and its downloads from the file server.</summary>
    public static class CapLightFile
    {
        public static readonly HidroPreset[] Presets =
        {
            new HidroPreset { FileName = "hidrografia.caplight", MaxAreaSqKm = 1_000_000, Label = "Rios e massas d'água" },
            new HidroPreset { FileName = "regioes_hidrograficas.caplight", MaxAreaSqKm = 0, Label = "Regiões hidro." },
            new HidroPreset { FileName = "bacias_hidrograficas.caplight", MaxAreaSqKm = 0, Label = "Bacias" },
        };

        public static List<LightPoly> Parse(string text)
        {
            var polys = new List<LightPoly>();
            LightPoly current = null;
            foreach (var raw in (text ?? "").Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string line = raw.Trim();
                if (line == "coords") { current = new LightPoly(); polys.Add(current); }
                else if (current != null && line.StartsWith("layer:")) current.Layer = line.Substring(6);
                else if (current != null && double.TryParse(line.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out double d))
                    current.Coords.Add(d);
            }
            foreach (var p in polys)
                if (p.Coords.Count % 2 == 1) p.Coords.RemoveAt(p.Coords.Count - 1);
            return polys.Where(p => p.VertexCount > 0).ToList();
        }

        /// <summary>The polygons with at least one vertex inside the box, each kept whole.</summary>
        public static List<LightPoly> FilterInsideBox(IEnumerable<LightPoly> polys, CurveElement box)
        {
            var kept = new List<LightPoly>();
            foreach (var p in polys)
                for (int i = 0; i + 1 < p.Coords.Count; i += 2)
                    if (box.Contains(new Point(p.Coords[i], p.Coords[i + 1]))) { kept.Add(p); break; }
            return kept;
        }

        public static CurveElement ToCurveElement(LightPoly poly)
        {
            var ce = new CurveElement();
            for (int i = 0; i + 1 < poly.Coords.Count; i += 2) ce.AppendVertXYB(poly.Coords[i], poly.Coords[i + 1]);
            return ce;
        }

        public static string BuildDownloadUrl(string fileName) =>
            CapServerFiles.BuildUrl(fileName, "samples");

        public static string LogradourosFileName(string geocode) => geocode + ".lightcurve";

        public static string BuildLogradourosUrl(string geocode) =>
            CapServerFiles.BuildUrl(LogradourosFileName(geocode), "IBGE_LOGRADOURO");
    }
}
