/*
 * Stores one RGB colour, clamping each channel to 0..255, and converts it to "r,g,b" text, to and
 * from a packed COLORREF integer, and to a Euclidean distance.
 */
using System;

namespace Geometry.Coloring
{
    /// <summary>An 8-bit-per-channel RGB colour.</summary>
    public struct Rgb
    {
        public int R { get; }
        public int G { get; }
        public int B { get; }

        public Rgb(int r, int g, int b)
        {
            // For example, Rgb(300, -5, 16) stores (255, 0, 16).
            R = Clamp(r); G = Clamp(g); B = Clamp(b);
        }

        private static int Clamp(int v) => v < 0 ? 0 : v > 255 ? 255 : v;

        /// <summary>"r,g,b".</summary>
        public string ToRgbString() => R + "," + G + "," + B;

        /// <summary>COLORREF packing: r | g&lt;&lt;8 | b&lt;&lt;16.</summary>
        public int ToColorRef() => R | (G << 8) | (B << 16);

        /// <summary>
        /// Each byte is masked out, so bits above the third byte are ignored; (255, 0, 16) packs to
        /// 1048831 and unpacks back to the same colour.
        /// </summary>
        public static Rgb FromColorRef(int colorRef) =>
            new Rgb(colorRef & 0xFF, (colorRef >> 8) & 0xFF, (colorRef >> 16) & 0xFF);

        /// <summary>Euclidean distance in RGB space.</summary>
        public double DistanceTo(Rgb other)
        {
            double dr = R - other.R, dg = G - other.G, db = B - other.B;
            return Math.Sqrt(dr * dr + dg * dg + db * db);
        }
    }
}
