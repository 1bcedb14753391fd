/*
 * Checks ColorScheme and Rgb without a host: tone-set sizes, ByName lookup with its Pastel
 * fallback, the string and COLORREF forms, channel clamping, index cycling, and seeded random
 * picks kept away from a background. Each Check adds one [PASS] or [FAIL] line and bumps a
 * counter. The summary line is inserted at index 0 after all checks have run, so it heads the
 * returned list.
 */
using System;
using System.Collections.Generic;

namespace Geometry
{
    /// <summary>Headless checks for <see cref="Geometry.Coloring.ColorScheme"/>—the tone sets,
    /// the RGB handling (string + COLORREF), the index cycle and the background-avoiding
    /// random pick.</summary>
    public static class ColorSchemeSelfTest
    {
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            var lines = new List<string>(); int pass = 0, fail = 0;

            Check("pastel: 11 tones", Geometry.Coloring.ColorScheme.Pastel.Length == 11, $"got {Geometry.Coloring.ColorScheme.Pastel.Length}", ref lines, ref pass, ref fail);
            Check("vivid: 6 colors", Geometry.Coloring.ColorScheme.Vivid.Length == 6, $"got {Geometry.Coloring.ColorScheme.Vivid.Length}", ref lines, ref pass, ref fail);
            // ByName("Vivid") must return the very array Vivid refers to. Any unrecognised name,
            // such as "whatever", is expected to fall back to Pastel.
            Check("byName: vivid", Geometry.Coloring.ColorScheme.ByName("Vivid") == Geometry.Coloring.ColorScheme.Vivid, "", ref lines, ref pass, ref fail);
            Check("byName: default → pastel", Geometry.Coloring.ColorScheme.ByName("whatever") == Geometry.Coloring.ColorScheme.Pastel, "", ref lines, ref pass, ref fail);

            // String form + COLORREF pack (r | g<<8 | b<<16).
            var anth = new Geometry.Coloring.Rgb(1, 222, 179);
            Check("rgb: string", anth.ToRgbString() == "1,222,179", anth.ToRgbString(), ref lines, ref pass, ref fail);
            // Packing puts R in the low byte: 1 + 222×256 + 179×65536 = 1 + 56832 + 11730944 =
            // 11787777.
            var cr = anth.ToColorRef();   // 1 | 222<<8 | 179<<16
            Check("rgb: colorref pack", cr == 11787777, cr.ToString(), ref lines, ref pass, ref fail);
            var back = Geometry.Coloring.Rgb.FromColorRef(cr);
            Check("rgb: colorref round-trip", back.R == 1 && back.G == 222 && back.B == 179, "", ref lines, ref pass, ref fail);
            // Channels are expected to clamp into 0..255, so 300 becomes 255 and -5 becomes 0.
            Check("rgb: clamp over/under", new Geometry.Coloring.Rgb(300, -5, 128).R == 255 && new Geometry.Coloring.Rgb(300, -5, 128).G == 0, "", ref lines, ref pass, ref fail);

            // Cycle: 0-based, wraps, negative-safe, empty → default.
            var vivid = Geometry.Coloring.ColorScheme.Vivid;
            Check("cycle: 0", Geometry.Coloring.ColorScheme.Cycle(vivid, 0).Equals(vivid[0]) || SameRgb(Geometry.Coloring.ColorScheme.Cycle(vivid, 0), vivid[0]), "", ref lines, ref pass, ref fail);
            // Cycle wraps by the length 6, so index 6 gives 0, 7 gives 1, and -1 gives 5, counting
            // back from the end. An empty array yields default(Rgb).
            Check("cycle: wraps at length", SameRgb(Geometry.Coloring.ColorScheme.Cycle(vivid, 6), vivid[0]), "", ref lines, ref pass, ref fail);
            Check("cycle: 7 → index 1", SameRgb(Geometry.Coloring.ColorScheme.Cycle(vivid, 7), vivid[1]), "", ref lines, ref pass, ref fail);
            Check("cycle: negative wraps", SameRgb(Geometry.Coloring.ColorScheme.Cycle(vivid, -1), vivid[5]), "", ref lines, ref pass, ref fail);
            Check("cycle: empty → default", SameRgb(Geometry.Coloring.ColorScheme.Cycle(new Geometry.Coloring.Rgb[0], 3), default), "", ref lines, ref pass, ref fail);

            // Random pick: stays ≥ minDistance from the background; seeded for repeatability.
            var rnd = new Random(12345);
            // A null background leaves nothing to avoid. The R ≤ 255 test only confirms that a
            // value came back.
            var colour = Geometry.Coloring.ColorScheme.Random(rnd, null, 60);
            Check("random: no-avoid returns a value", colour.R <= 255, "", ref lines, ref pass, ref fail);

            var dark = new Geometry.Coloring.Rgb(0, 0, 0);
            var rnd2 = new Random(999);
            // The fixed seeds make the picks repeatable. The result must lie at least 40 from
            // black as measured by DistanceTo.
            var avoided = Geometry.Coloring.ColorScheme.Random(rnd2, dark, 40, 100);
            Check("random: avoids background (≥ min)", avoided.DistanceTo(dark) >= 40, avoided.DistanceTo(dark).ToString("0"), ref lines, ref pass, ref fail);

            allPassed = fail == 0;
            lines.Insert(0, $"{nameof(ColorSchemeSelfTest)}: {pass} passed, {fail} failed");
            return lines;
        }

        static void Check(string name, bool ok, string detail, ref List<string> lines, ref int pass, ref int fail)
        { if (ok) pass++; else fail++; lines.Add($"[{(ok ? "PASS" : "FAIL")}] {name}{(detail == "" ? "" : "  " + detail)}"); }

        /// <summary>
        /// SameRgb compares the three channels directly, so these checks do not depend on how Rgb
        /// implements Equals.
        /// </summary>
        internal static bool SameRgb(Geometry.Coloring.Rgb a, Geometry.Coloring.Rgb b) => a.R == b.R && a.G == b.G && a.B == b.B;
    }
}
