using System;
using System.Drawing;

namespace ElbeRel.Ui
{
    /// <summary>
    /// The single colour vocabulary of the ElbeRel UI — the "CSS tokens" the app
    /// reads instead of hardcoding Color.Something. To switch themes you swap the
    /// provider (<see cref="For"/> hands out Dark or Light); no window code
    /// changes. It carries the surface / hover / text tokens a window needs.
    /// </summary>
    public sealed class CapPalette
    {
        // -- implementation ----------------------------------------

        /// <summary>True for the Dark instance (the default theme). Drives the
        /// Win11 immersive-dark titlebar via DwmSetWindowAttribute.</summary>
        public bool IsDark;

        // Whole-window surface (outside the Mica region) — VB "darker gray".
        public Color Window;
        // Field / panel / card surface, slightly lifted off the window.
        public Color Surface;
        // Pressed / hover lift over a Surface.
        public Color SurfaceHover;
        // Keylines, grid lines, inactive tab outlines.
        public Color Border;

        // Primary / secondary text over a Surface.
        public Color Text;
        public Color SubtleText;

        // Brand / accent fill (primary buttons, active-state rings) and its
        // hover lift + the high-contrast text that sits legibly on it.
        public Color Accent;
        public Color AccentHover;
        public Color AccentText;

        // Destructive (rare in ElbeRel) / error.
        public Color Danger;

        /// <summary>Palette for the active variant — the single provider lookup.</summary>
        public static CapPalette For(CapThemeVariant variant, Color accent)
            => variant == CapThemeVariant.Dark ? Dark(accent) : Light(accent);

        /// <summary>Dark (Win11) tokens — the project default.</summary>
        public static CapPalette Dark(Color accent) => new CapPalette
        {
            IsDark         = true,
            Window         = Color.FromArgb(0x20, 0x20, 0x20),   // opaque under Mica(dark)
            Surface        = Color.FromArgb(0x2B, 0x2B, 0x2B),
            SurfaceHover   = Color.FromArgb(0x3A, 0x3A, 0x3A),
            Border         = Color.FromArgb(0x40, 0x40, 0x40),
            Text           = Color.FromArgb(0xF0, 0xF0, 0xF0),
            SubtleText     = Color.FromArgb(0xA0, 0xA0, 0xA0),
            Accent         = accent,
            AccentHover    = Lighten(accent, 0.16),
            AccentText     = ContrastText(accent),               // white on blue, dark on golden
            Danger         = Color.FromArgb(0xC4, 0x2B, 0x1C),
        };

        /// <summary>
        /// Light tokens. "Windows 11 light": a saturated accent on a near-white
        /// canvas, hover/border dropped to a grey that reads on white.
        /// </summary>
        public static CapPalette Light(Color accent) => new CapPalette
        {
            IsDark         = false,
            Window         = Color.FromArgb(0xF3, 0xF3, 0xF3),
            Surface        = Color.White,
            SurfaceHover   = Color.FromArgb(0xEA, 0xEA, 0xEA),
            Border         = Color.FromArgb(0xD2, 0xD2, 0xD2),
            Text           = Color.FromArgb(0x1C, 0x1C, 0x1C),
            SubtleText     = Color.FromArgb(0x6E, 0x6E, 0x6E),
            Accent         = accent,
            AccentHover    = Darken(accent, 0.12),
            AccentText     = ContrastText(accent),
            Danger         = Color.FromArgb(0xE8, 0x11, 0x23),
        };

        /// <summary>White or near-black — whichever reads on the given fill.</summary>
        public static Color ContrastText(Color bg)
        {
            double l = (0.299 * bg.R + 0.587 * bg.G + 0.114 * bg.B) / 255.0;
            return l > 0.6 ? Color.FromArgb(0x14, 0x14, 0x14) : Color.White;
        }

        public static Color Lighten(Color c, double f) => Mix(c, Color.White, f);

        public static Color Darken(Color c, double f) => Mix(c, Color.Black, f);

        private static Color Mix(Color a, Color b, double t)
        {
            if (t < 0) t = 0; if (t > 1) t = 1;
            int R = (int)Math.Round(a.R + (b.R - a.R) * t);
            int G = (int)Math.Round(a.G + (b.G - a.G) * t);
            int B = (int)Math.Round(a.B + (b.B - a.B) * t);
            return Color.FromArgb(a.A, R, G, B);
        }
    }
}
