/*
 * Turns sign JSON into a drawable Space. FromSignJson parses the document, picks colors for the
 * first module and collects its line texts and largest font size. BuildModule then renders each
 * line with SignText, centers it on x=0, stacks the lines downward from y=0, and wraps them in a
 * hatched background rectangle plus an inset border rectangle. The gap and padding are derived
 * from the millimeter font size divided by 1000, while SignText scales glyphs by that size divided
 * by 100. Malformed JSON, no modules or no lines yields null.
 */
using System;
using System.Collections.Generic;
using Geometry.Rendering;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Geometry.Capsign
{
    /// <summary>
    /// Builds a flat text sign module from sign JSON, driven by the bundled Series-D font
    /// (SignFont). Gap factor = 0.75, block padding factor = 0.6.
    /// Color tables: colorScheme → backColor/detailColor/textColor.
    /// </summary>
    public static class SignCompose
    {
        private const double GAP_FACTOR = 0.75;
        private const double PAD_FACTOR = 0.6;
        private const double ORLA_INSET_FACTOR = 0.25;

        public static Space FromSignJson(string json, SignFont font)
        {
            if (string.IsNullOrWhiteSpace(json) || font == null) return null;
            JObject root;
            // A parse failure returns null, the same as blank input or a missing font, so the
            // caller sees a single "nothing to render" outcome.
            try { root = JObject.Parse(json); } catch { return null; }

            // Accepts both {"sign":{...}} and a bare sign object: when "sign" is not an object,
            // the root itself is read.
            JObject sign = root["sign"] as JObject ?? root;
            JArray modules = sign["modules"] as JArray;
            if (modules == null || modules.Count == 0) return null;
            // Only the first module is used; any further modules are ignored.
            JObject mod = modules[0] as JObject;   // schematic builds one flat-text module
            if (mod == null) return null;

            string schemeName = (string)sign["colorScheme"] ?? "";
            ResolveColors(schemeName, mod, out string bgRgb, out string detailRgb, out string textRgb);

            List<string> lines = new List<string>();
            double maxFontSize = 0;
            JArray jlines = mod["lines"] as JArray;
            if (jlines != null)
            {
                foreach (JToken jl in jlines)
                {
                    JObject o = jl as JObject;
                    if (o == null) continue;
                    lines.Add((string)o["text"] ?? "");
                    // Every line is later drawn at the single largest fontSize found, so lines at
                    // 100 and 150 both render at 150. A line without fontSize counts as 0.
                    double fs = o["fontSize"] != null ? (double)o["fontSize"] : 0;
                    if (fs > maxFontSize) maxFontSize = fs;
                }
            }
            if (lines.Count == 0) return null;
            // When no line gives a positive size, 150 mm is used.
            if (maxFontSize <= 0) maxFontSize = 150;

            return BuildModule(lines, maxFontSize, bgRgb, detailRgb, textRgb, font);
        }

        private static Space BuildModule(List<string> lines, double fontSizeMm,
            string bgRgb, string detailRgb, string textRgb, SignFont font)
        {
            // line gap = font size in meters * gap factor
            double fontSizeMeters = fontSizeMm / 1000.0;
            // For 150 mm: 0.15 × 0.75 = 0.1125 between one line's bottom and the next line's top.
            double gap = fontSizeMeters * GAP_FACTOR;

            List<MultiCurve> lineCurves = new List<MultiCurve>();
            double cursorY = 0;

            foreach (string text in lines)
            {
                MultiCurve line = SignText.RenderLine(text, fontSizeMm, font, out double lw, 1.0, textRgb);
                // A line with empty text or no drawable glyphs has no bounding box; it is skipped
                // and takes no vertical space.
                if (!BBox(line, out double minX, out double maxX, out double minY, out double maxY))
                {
                    continue;
                }
                // Center each line horizontally about x=0 using its bbox center
                TranslateMc(line, -(minX + maxX) / 2.0, 0);
                // Stack lines downward by each line's height (bbox height), so taller glyphs
                // never overlap the next line.
                double h = maxY - minY;          // glyph block height
                // Example: a first line with maxY 1.2 and minY 0 moves down by 1.2 so its top sits
                // at 0, and cursorY then becomes -(1.2 + 0.1125).
                TranslateMc(line, 0, cursorY - maxY);  // place top (max y) at cursorY
                cursorY -= h + gap;              // next line's top sits one line height plus gap below
                lineCurves.Add(line);
            }

            // If every line was skipped, the result is null.
            if (lineCurves.Count == 0) return null;

            if (!BBoxAll(lineCurves, out double mx0, out double mx1, out double my0, out double my1)) return null;
            // For 150 mm the padding is 0.15 × 0.6 = 0.09, added on each side of the combined
            // bounding box of all lines.
            double blockPad = fontSizeMeters * PAD_FACTOR;
            double x0 = mx0 - blockPad;
            double x1 = mx1 + blockPad;
            double y0 = my0 - blockPad;
            double y1 = my1 + blockPad;

            Space parent = new Space();
            // The background is added first with doHatch set, then the border rectangle, then the
            // text curves.
            parent.Add(Rect(x0, y0, x1, y1, bgRgb, doHatch: true));

            // The border sits a quarter of the padding inside the background edge (0.0225 for 150
            // mm) and is drawn in the detail color without hatch.
            double orlaInset = blockPad * ORLA_INSET_FACTOR;
            parent.Add(Rect(x0 + orlaInset, y0 + orlaInset, x1 - orlaInset, y1 - orlaInset,
                detailRgb, doHatch: false));

            foreach (MultiCurve mc in lineCurves) parent.Add(mc);
            return parent;
        }

        // ---------- colors ----------

        private static void ResolveColors(string colorScheme, JObject mod,
            out string bg, out string detail, out string text)
        {
            string cs = colorScheme ?? "";
            string backColor = (string)mod["backColor"];

            // A non-empty module backColor overrides the sign's colorScheme. Either way the key is
            // one of six names, and anything unrecognized becomes green.
            string key = !string.IsNullOrEmpty(backColor)
                ? BackColorKey(backColor)
                : SchemeKey(cs);

            switch (key)
            {
                case "blue":   bg = "0,58,101";   detail = "255,255,255"; text = "255,255,255"; break;
                case "brown":  bg = "107,79,53";  detail = "255,255,255"; text = "255,255,255"; break;
                case "yellow": bg = "234,139,0";  detail = "0,0,0";       text = "0,0,0"; break;
                case "white":  bg = "255,255,255";detail = "0,0,0";       text = "0,0,0"; break;
                case "red":    bg = "196,30,30";  detail = "255,255,255"; text = "255,255,255"; break;
                // The default branch also serves the "green" key, which has no case of its own.
                // Colors are "R,G,B" strings that later go into Acad.RgbColor properties.
                default:       bg = "0,88,63";    detail = "255,255,255";  text = "255,255,255"; break;
            }
        }

        private static string SchemeKey(string s)
        {
            // Input is trimmed and lowercased, and both accented and unaccented spellings are
            // listed, so the sample's "regulamentação" maps to white.
            switch ((s ?? "").Trim().ToLowerInvariant())
            {
                case "orientação": case "orientacao": return "green";
                case "indicativa": return "blue";
                case "turístico": case "turistico": return "brown";
                case "advertência": case "advertencia": return "yellow";
                case "regulamentação": case "regulamentacao": case "educativa": return "white";
                default: return "green";
            }
        }

        private static string BackColorKey(string b)
        {
            switch ((b ?? "").Trim().ToLowerInvariant())
            {
                case "green": case "blue": case "white": case "yellow": case "brown": case "red":
                    // Returns the trimmed lowercase form of a recognized name; for example, " Blue
                    // " becomes "blue".
                    return b.Trim().ToLowerInvariant();
                default: return "green";
            }
        }

        // ---------- geometry ----------

        private static CurveElement Rect(double x0, double y0, double x1, double y1, string rgb, bool doHatch)
        {
            CurveElement el = new CurveElement();
            // Five vertices with the first corner repeated give a closed rectangular ring.
            el.AppendVertXYB(x0, y0, 0);
            el.AppendVertXYB(x1, y0, 0);
            el.AppendVertXYB(x1, y1, 0);
            el.AppendVertXYB(x0, y1, 0);
            el.AppendVertXYB(x0, y0, 0);
            el.Properties["Acad.RgbColor"] = rgb;
            if (doHatch) el.Properties["doHatch"] = true;
            return el;
        }

        private static void TranslateMc(MultiCurve mc, double dx, double dy)
        {
            foreach (Curve cv in mc.Curves)
            {
                foreach (CurveElement el in cv.CurveElements)
                {
                    for (int i = 0; i < el.Vertices.Count; i++)
                    {
                        Vertex v = el.Vertices[i];
                        // Each vertex is rebuilt with X and Y shifted and its B unchanged.
                        el.Vertices[i] = new Vertex(v.X + dx, v.Y + dy, v.B);
                    }
                }
            }
        }

        private static bool BBox(MultiCurve mc, out double x0, out double x1, out double y0, out double y1)
            => GeometryRenderer.TryGetCombinedBBox(new object[] { mc }, out x0, out x1, out y0, out y1);

        private static bool BBoxAll(List<MultiCurve> mcs, out double x0, out double x1, out double y0, out double y1)
        {
            // The lines are passed as plain objects so the renderer's combined-bounding-box helper
            // covers every line at once.
            List<object> objs = new List<object>(mcs.ToArray()); // MultiCurve itself is renderable
            return GeometryRenderer.TryGetCombinedBBox(objs, out x0, out x1, out y0, out y1);
        }
    }
}
