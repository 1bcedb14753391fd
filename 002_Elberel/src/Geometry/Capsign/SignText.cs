using System.Collections.Generic;

namespace Geometry.Capsign
{
    /// <summary>
    /// Renders one plain text string with a SignFont into a ElbeRel MultiCurve.
    /// Glyphs are built in normalized units, scaled by size(mm), accumulated left to right
    /// with per-glyph before/after offsets; a RgbColor property is applied once to every
    /// curve element; the line is left-aligned (x starts 0).
    /// Vertical placement (each line's baseline) is handled by the caller.
    /// </summary>
    public static class SignText
    {
        /// <param name="text">Plain text (uppercased to match glyph keys).</param>
        /// <param name="fontSizeMm">size scalar in mm.</param>
        /// <param name="font">Font table.</param>
        /// <param name="width">Out: total line advance width in mm.</param>
        /// <param name="factorX">Horizontal scale (1.0 = none).</param>
        /// <param name="rgb">Optional "R,G,B" color property applied to the geometry.</param>
        public static MultiCurve RenderLine(string text, double fontSizeMm, SignFont font,
            out double width, double factorX = 1.0, string rgb = null)
        {
            MultiCurve outCurves = new MultiCurve();
            width = 0;
            if (string.IsNullOrEmpty(text) || font == null) return outCurves;

            double size = fontSizeMm / 100.0;
            if (factorX == 0) factorX = 1.0;

            string s = text.ToUpperInvariant();
            double cursorX = 0;

            for (int i = 0; i < s.Length; i++)
            {
                string ch = s[i].ToString();
                Glyph g;
                if (!font.TryGet(ch, out g))
                {
                    if (!font.TryGet("?", out g)) continue;
                }

                string prev = (i > 0) ? s[i - 1].ToString() : "";
                double before = g.Before * size * factorX;
                double after = g.After * size * factorX;
                double body = g.Body * size * factorX;

                // No extra spacing for whitespace
                if (i > 0 && prev == " ") before = 0;
                if (i < s.Length - 1 && s[i + 1] == ' ') after = 0;

                if (ch != " " && g.HasGeometry)
                {
                    Curve glyph = BuildGlyph(g, size * factorX, size, rgb);
                    double px = cursorX + (i != 0 ? before : 0.0);
                    Translate(glyph, px, 0);
                    if (i != 0) cursorX += before;
                    outCurves.AddCurve(glyph);
                }

                cursorX = cursorX + body + after;
            }

            width = cursorX;
            return outCurves;
        }

        private static Curve BuildGlyph(Glyph g, double sx, double sy, string rgb)
        {
            Curve cv = new Curve();
            foreach (List<Vertex> ring in g.Contours)
            {
                CurveElement el = new CurveElement();
                foreach (Vertex v in ring)
                {
                    el.AppendVertXYB(v.X * sx, v.Y * sy, v.B);
                }
                if (rgb != null) el.Properties["Acad.RgbColor"] = rgb;
                cv.AddCurveElement(el);
            }
            return cv;
        }

        private static void Translate(Curve cv, double dx, double dy)
        {
            foreach (CurveElement el in cv.CurveElements)
            {
                for (int i = 0; i < el.Vertices.Count; i++)
                {
                    Vertex v = el.Vertices[i];
                    el.Vertices[i] = new Vertex(v.X + dx, v.Y + dy, v.B);
                }
            }
        }
    }
}
