/*
 * Parses a glyph table JSON into Glyphs keyed by character string. Each glyph gets Before, After
 * and Body spacing values plus contours read from the first geometry curve. LoadDefaultSerieD
 * reads the embedded despla_serieD.json resource (exact name first, otherwise the first manifest
 * name ending with that file name), LoadFile reads from disk, and both go through Load. TryGet is
 * the per-character lookup SignText relies on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace Geometry.Capsign
{
    /// <summary>Loads a Series-D JSON font.</summary>
    public class SignFont
    {
        public bool TryGet(string ch, out Glyph g) => Glyphs.TryGetValue(ch, out g);

        public static SignFont LoadFile(string path) => Load(File.ReadAllText(path));

        /// <summary>
        /// Load the embedded Series-D font from this assembly (ElbeRel.Capsign.Fonts.despla_serieD.json).
        /// </summary>
        public static SignFont LoadDefaultSerieD()
        {
            System.Reflection.Assembly asm = typeof(SignFont).Assembly;
            string resName = "ElbeRel.Capsign.Fonts.despla_serieD.json";
            string[] names = asm.GetManifestResourceNames();
            if (Array.IndexOf(names, resName) < 0)
            {
                resName = null;
                foreach (string n in names)
                {
                    if (n.EndsWith("despla_serieD.json", StringComparison.OrdinalIgnoreCase))
                    {
                        resName = n;
                        break;
                    }
                }
                if (resName == null)
                    throw new FileNotFoundException("Embedded Series D font not found in elberel.core.");
            }

            // StreamReader defaults to UTF-8 with byte-order-mark detection here, whereas
            // CapsignResources passes UTF-8 explicitly.
            using (Stream s = asm.GetManifestResourceStream(resName))
            using (StreamReader r = new StreamReader(s))
            {
                return Load(r.ReadToEnd());
            }
        }

        public static SignFont Load(string json)
        {
            // Defensive: tolerate a leading non-JSON preamble.
            int b = json.IndexOf('{');
            // Anything before the first '{' is cut off. If there is no '{' at all, IndexOf returns
            // -1 and the whole text goes to Parse.
            if (b > 0) json = json.Substring(b);

            JObject root = JObject.Parse(json);
            SignFont f = new SignFont();
            foreach (JProperty prop in root.Properties())
            {
                // Only object-valued top-level properties become glyphs, and the property name
                // (for example "A") is the glyph key.
                if (!(prop.Value is JObject g)) continue;
                Glyph glyph = new Glyph
                {
                    Before = D(g["before"]),
                    After = D(g["after"]),
                    Body = D(g["body"]),
                };

                // Accepts both "geometry" and "Geometry", and only the first curve object in that
                // array is read.
                JToken geom = g["geometry"] ?? g["Geometry"];
                if (geom is JArray a && a.Count > 0 && a[0] is JObject curve)
                {
                    // Contours come from the curve's "CurveElement" array, or from "Coordinates"
                    // if that is absent. Each element needs its own "Coordinates" array of [x, y]
                    // or [x, y, b] points.
                    JToken ce = curve["CurveElement"] ?? curve["Coordinates"];
                    if (ce is JArray arr)
                    {
                        foreach (JToken celEl in arr)
                        {
                            if (!(celEl is JObject cel)) continue;
                            if (!(cel["Coordinates"] is JArray ptsOuter)) continue;
                            List<Vertex> pts = new List<Vertex>();
                            foreach (JToken p in ptsOuter)
                            {
                                // Points with fewer than two values are dropped, and a missing
                                // third value becomes 0.
                                if (!(p is JArray xyz) || xyz.Count < 2) continue;
                                pts.Add(new Vertex(D(xyz[0]), D(xyz[1]), xyz.Count >= 3 ? D(xyz[2]) : 0));
                            }
                            // Contours with fewer than two points are discarded.
                            if (pts.Count >= 2) glyph.Contours.Add(pts);
                        }
                    }
                }
                // Glyphs without any contours are still stored, so their spacing still advances
                // the cursor in SignText.
                f.Glyphs[prop.Name] = glyph;
            }
            return f;
        }

        private static double D(JToken t)
        {
            if (t == null) return 0;
            // Numeric tokens are read directly, and strings such as "0.5" are parsed with the
            // invariant culture. Anything unparsable becomes 0.
            if (t.Type == JTokenType.Float || t.Type == JTokenType.Integer) return t.Value<double>();
            double v;
            double.TryParse(t.ToString(), System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture, out v);
            return v;
        }

        public Dictionary<string, Glyph> Glyphs = new Dictionary<string, Glyph>(StringComparer.Ordinal);
    }
}
