/*
 * Resolve starts from the palette entry for the element's index at the default width. It then
 * overrides the stroke with the first colour property that parses, and adds a dash array when the
 * linetype name is known. AciToRgb and HueRgb turn an index colour into channels, and TryGet reads
 * any property value as invariant text. StableHash with Mod picks a palette slot from a layer
 * name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Geometry.Export
{
    /// <summary>
    /// Element style from the AutoCAD properties an element carries: Acad.RgbColor, then
    /// Acad.IndexColor (ACI 1..255), then one palette colour per Acad.Layer, else the palette
    /// by index; Acad.Linetype (scaled by Acad.LinetypeScale) gives the dash array.
    /// </summary>
    public static class CapStyleResolver
    {
        public static ElementStyle Resolve(int index, IDictionary<string, object> props, RenderStyle style, bool whiteBackground)
        {
            // A null style falls back to RenderStyle.Default, including its palette and width.
            style = style ?? RenderStyle.Default;
            string[] pal = style.Palette;
            // Mod keeps negative indices in range; with an 8-entry palette, index -1 uses slot 7.
            var s = new ElementStyle { Stroke = pal[Mod(index, pal.Length)], StrokeWidthPx = style.DefaultStrokeWidthPx };
            // With no properties, the palette-by-index stroke and the default width stand.
            if (props == null) return s;

            // An RgbColor that does not parse does not end the chain, and IndexColor is tried
            // next. ACI 7 becomes black or white depending on the background. An empty layer name
            // keeps the colour picked by index.
            if (TryGet(props, "Acad.RgbColor", out string rgb) && TryRgb(rgb, out string hex))
                s.Stroke = hex;
            else if (TryGet(props, "Acad.IndexColor", out string aci)
                     && int.TryParse(aci, NumberStyles.Integer, CultureInfo.InvariantCulture, out int ci) && ci >= 1 && ci <= 255)
                s.Stroke = ci == 7 ? (whiteBackground ? "#000000" : "#ffffff") : Hex(AciToRgb(ci));
            else if (TryGet(props, "Acad.Layer", out string layer) && layer.Length > 0)
                s.Stroke = pal[Mod(StableHash(layer), pal.Length)];

            // The name is trimmed and upper-cased, so " dashed " matches DASHED; unknown names
            // leave DashArray unset, giving a solid line.
            if (TryGet(props, "Acad.Linetype", out string lt) && Dashes.TryGetValue(lt.Trim().ToUpperInvariant(), out double[] dash))
            {
                double scale = 1.0;
                // A missing, unparsable, zero or negative scale keeps 1.0.
                if (TryGet(props, "Acad.LinetypeScale", out string ls)
                    && double.TryParse(ls, NumberStyles.Float, CultureInfo.InvariantCulture, out double v) && v > 0) scale = v;
                var parts = new string[dash.Length];
                // For example, DASHED at scale 2.5 gives "20 10", and CENTER at 0.5 gives "6 1.5
                // 1.5 1.5".
                for (int i = 0; i < dash.Length; i++) parts[i] = (dash[i] * scale).ToString("0.###", CultureInfo.InvariantCulture);
                s.DashArray = string.Join(" ", parts);
            }
            return s;
        }

        /// <summary>Dash patterns in pixels of the common AutoCAD linetypes.</summary>
        private static readonly Dictionary<string, double[]> Dashes = new Dictionary<string, double[]>
        {
            ["DASHED"] = new double[] { 8, 4 },
            ["HIDDEN"] = new double[] { 4, 2 },
            ["CENTER"] = new double[] { 12, 3, 3, 3 },
            ["DASHDOT"] = new double[] { 8, 3, 2, 3 },
            ["DOT"] = new double[] { 1, 3 },
            ["PHANTOM"] = new double[] { 12, 3, 3, 3, 3, 3 },
        };

        /// <summary>
        /// AutoCAD Color Index → RGB. 1..9 are fixed; 10..249 are 24 hues (15° apart) in 10 shades
        /// (even: full colour, odd: half-way to white; each pair darker by the next factor);
        /// 250..255 are greys.
        /// </summary>
        public static int[] AciToRgb(int aci)
        {
            switch (aci)
            {
                case 1: return new[] { 255, 0, 0 };
                case 2: return new[] { 255, 255, 0 };
                case 3: return new[] { 0, 255, 0 };
                case 4: return new[] { 0, 255, 255 };
                case 5: return new[] { 0, 0, 255 };
                case 6: return new[] { 255, 0, 255 };
                case 7: return new[] { 255, 255, 255 };
                case 8: return new[] { 128, 128, 128 };
                case 9: return new[] { 192, 192, 192 };
            }
            if (aci >= 250 && aci <= 255)
            {
                // 250 is the darkest grey and 255 is pure white.
                int g = new[] { 51, 91, 132, 173, 214, 255 }[aci - 250];
                return new[] { g, g, g };
            }
            // Indices outside 1..255, such as 0 or 256, come back white; Resolve only passes
            // 1..255.
            if (aci < 10 || aci > 249) return new[] { 255, 255, 255 };
            // For example, ACI 25 gives hue 1 (15°) and shade 5.
            int hue = (aci - 10) / 10, shade = (aci - 10) % 10;
            double[] c = HueRgb(hue * 15.0);
            // shade / 2 picks the factor, so shades 0–1 use 1.0 and shades 8–9 use 0.15.
            double f = new[] { 1.0, 0.65, 0.5, 0.3, 0.15 }[shade / 2];
            var r = new int[3];
            for (int k = 0; k < 3; k++)
            {
                // Odd shades move each channel half-way to 1 before scaling. ACI 11 traces as
                // HueRgb(0) = {1, 0, 0}, then {1, 0.5, 0.5}, giving 255,127,127. ACI 12 uses
                // factor 0.65 and gives 165,0,0.
                double v = (shade % 2 == 1) ? (c[k] + 1.0) / 2.0 : c[k];
                r[k] = (int)Math.Floor(255.0 * v * f);
            }
            return r;
        }

        private static double[] HueRgb(double h)
        {
            // x rises or falls linearly inside each 60° sector; h = 15 gives x = 0.25, so {1,
            // 0.25, 0}, and h = 90 gives x = 0.5, so {0.5, 1, 0}.
            double x = 1 - Math.Abs(h / 60.0 % 2 - 1);
            if (h < 60) return new[] { 1, x, 0 };
            if (h < 120) return new[] { x, 1, 0 };
            if (h < 180) return new[] { 0, 1, x };
            if (h < 240) return new[] { 0, x, 1 };
            if (h < 300) return new[] { x, 0, 1 };
            return new[] { 1, 0, x };
        }

        private static bool TryRgb(string s, out string hex)
        {
            hex = null;
            // There must be exactly three comma-separated integers in 0..255, spaces allowed.
            // "255, 0,128" gives "#ff0080", while "256,0,0" and "1,2" are rejected.
            string[] p = s.Split(',');
            if (p.Length != 3) return false;
            var c = new int[3];
            for (int i = 0; i < 3; i++)
                if (!int.TryParse(p[i].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out c[i]) || c[i] < 0 || c[i] > 255) return false;
            hex = Hex(c);
            return true;
        }

        /// <summary>
        /// Produces two lower-case hex digits per channel.
        /// </summary>
        private static string Hex(int[] c) => "#" + c[0].ToString("x2") + c[1].ToString("x2") + c[2].ToString("x2");

        private static bool TryGet(IDictionary<string, object> p, string key, out string value)
        {
            // A key holding null counts as missing. Other values are converted with the invariant
            // culture, so an int 3 reads "3" and a double 0.5 reads "0.5".
            value = p.TryGetValue(key, out object o) && o != null ? Convert.ToString(o, CultureInfo.InvariantCulture) : null;
            return value != null;
        }

        private static int StableHash(string s)
        {
            // The hash is built only from the characters, so a given layer name always lands on
            // the same palette slot; the final mask clears the sign bit.
            int h = 17;
            foreach (char ch in s) h = unchecked(h * 31 + ch);
            return h & 0x7fffffff;
        }

        /// <summary>
        /// C# % keeps the dividend's sign, so the correction is needed; -3 mod 5 gives -3, then 2.
        /// </summary>
        private static int Mod(int a, int n) { int m = a % n; return m < 0 ? m + n : m; }
    }
}
