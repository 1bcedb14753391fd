/*
 * Runs the marking commands (zebra area, zigzag, the two splits and the polyline tools window)
 * through a scripted CAD session and checks the polylines that the final LIST prints. Each test
 * hands Run a script in which plain lines are typed at the command line and lines starting with @
 * drive the open window: they click a control, set a value or close it. Listed then turns the
 * transcript after the last LIST into layer and vertex pairs. The constructor clears the licence
 * check flag before each test, and Dispose sets it again afterwards.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using ElbeRel.Ares;
using Xunit;

namespace ElbeRel.Tests
{
    /// <summary>The marking and polyline-tool commands typed at the host stand-in on PLINE drawings, their windows driven by script.</summary>
    [Collection("UserPreferences")]
    public class MarkingToolsTests : IDisposable
    {
        public MarkingToolsTests() { AresLicense.EnforceLicensing = false; }
        public void Dispose() => AresLicense.EnforceLicensing = true;

        /// <summary>
        /// The session gets the assembly that holds AresLicense together with the script lines, and
        /// returns the whole transcript as one string, which is all the tests assert on.
        /// </summary>
        private static string Run(params string[] lines) =>
            CadHost.CadSession.RunScript(new[] { typeof(AresLicense).Assembly }, lines);

        /// <summary>The polylines of the last LIST: layer and vertices.</summary>
        private static List<(string Layer, double[][] V)> Listed(string transcript)
        {
            // Only the last LIST counts, so listings printed earlier in the script are ignored. If
            // the script has no LIST, LastIndexOf returns -1 and Substring throws.
            var list = transcript.Substring(transcript.LastIndexOf("Command: LIST", StringComparison.Ordinal));
            // Each match is a "Polyline  handle … layer X" header, with two spaces, followed by
            // one or more indented vertex lines. Coordinates are parsed with the invariant
            // culture, so "vertex 0: 200,0  bulge 0.414214" yields [200, 0] and drops the bulge.
            return Regex.Matches(list, @"Polyline  handle \w+  layer (\S+)[^\n]*\n((?:\s+vertex \d+: [^\n]+\n)+)").Cast<Match>()
                .Select(m => (m.Groups[1].Value, Regex.Matches(m.Groups[2].Value, @"vertex \d+: ([-\d.]+),([-\d.]+)").Cast<Match>()
                    .Select(v => new[] { double.Parse(v.Groups[1].Value, CultureInfo.InvariantCulture), double.Parse(v.Groups[2].Value, CultureInfo.InvariantCulture) })
                    .ToArray())).ToList();
        }

        [Fact]
        public void Zebrado_preview_follows_the_angle_and_Accept_leaves_the_stripes_on_the_layer()
        {
            // The angle is changed only after the boundary is picked, so the listed stripes must
            // be the ones redrawn for 90, and Accept must keep them once the window closes.
            var t = Run("PLINE 0,0 20,0 20,10 0,10 close", "ELBEREL_ZEBRADO_AREA", "@click Select boundary", "last",
                "@set numAngle 90", "@click Accept", "@close", "LIST");
            var stripes = Listed(t).Where(p => p.Layer == "SINA_HOR_AM_ZPA").ToList();
            // Eight is only a lower bound, so the test does not depend on the exact stripe
            // spacing.
            Assert.True(stripes.Count >= 8, t);
            Assert.All(stripes, s => Assert.True(Math.Abs(s.V[0][0] - s.V[1][0]) < 0.05, t));   // all vertical (the maker nudges axis angles by 0.001 rad): the 0° preview is gone
            Assert.Contains("width 0.4", t);
        }

        [Fact]
        public void Zebrado_new_boundary_erases_the_old_preview()
        {
            // The rectangles are picked by handle, first 1C and then 1D. After Accept, every
            // stripe vertex must lie at x ≥ 100 (with 1e-6 of slack), on the second rectangle's
            // side, so nothing drawn for 1C may survive.
            var t = Run("PLINE 0,0 20,0 20,10 0,10 close", "PLINE 100,0 120,0 120,10 100,10 close", "ELBEREL_ZEBRADO_AREA",
                "@click Select boundary", "1C", "@click Select boundary", "1D", "@click Accept", "@close", "LIST");
            var stripes = Listed(t).Where(p => p.Layer == "SINA_HOR_AM_ZPA").ToList();
            Assert.NotEmpty(stripes);
            Assert.All(stripes, s => Assert.True(s.V.All(v => v[0] >= 100 - 1e-6), t));
        }

        [Fact]
        public void Zigzag_is_drawn_along_the_picked_path_from_the_picked_point_for_its_sets()
        {
            var t = Run("PLINE 0,0 40,0", "ELBEREL_ZIGZAG", "@set numSets 2", "@click Select path", "last", "10,0", "@close", "LIST");
            var strokes = Listed(t).Where(p => p.Layer == "SINA_HOR_BRANCA").ToList();
            Assert.True(strokes.Count >= 6, t);
            // 2 sets of 2 m lines need 10 m of path: from x=10 to x=20, on the right side (-Y) within offset + amplitude
            Assert.All(strokes.SelectMany(s => s.V), v => Assert.True(v[0] >= 10 && v[0] <= 20 && v[1] < 0 && v[1] > -1.5, t));
        }

        [Fact]
        public void Split_at_one_and_at_two_points_gives_two_and_three_polylines()
        {
            // Cutting 0,0 30,0 30,10 at 10,0 leaves the first listed piece ending at the cut. The
            // second run cuts also at 30,5, which lies on the vertical segment, so the third piece
            // starts there.
            var one = Listed(Run("PLINE 0,0 30,0 30,10", "ELBEREL_SPLIT", "last", "10,0", "LIST"));
            Assert.Equal(2, one.Count);
            Assert.Equal(new[] { 10.0, 0.0 }, one[0].V.Last());
            var two = Listed(Run("PLINE 0,0 30,0 30,10", "ELBEREL_SPLIT_2_PTS", "last", "10,0", "30,5", "LIST"));
            Assert.Equal(3, two.Count);
            Assert.Equal(new[] { 30.0, 5.0 }, two[2].V[0]);
        }

        [Fact]
        public void Split_of_a_closed_polyline_at_two_points_gives_its_two_open_pieces()
        {
            // The square's perimeter is 40 and the cuts sit at the midpoints of the bottom and top
            // edges, so each open piece measures 5 + 10 + 5 = 20. Summing straight distances
            // between vertices is exact here because the square has no bulges.
            var t = Run("PLINE 0,0 10,0 10,10 0,10 close", "ELBEREL_SPLIT_2_PTS", "last", "5,0", "5,10", "LIST");
            var pieces = Listed(t);
            Assert.Equal(2, pieces.Count);
            Assert.All(pieces, p => Assert.Equal(20.0, Enumerable.Range(1, p.V.Length - 1)
                .Sum(i => Math.Sqrt(Math.Pow(p.V[i][0] - p.V[i - 1][0], 2) + Math.Pow(p.V[i][1] - p.V[i - 1][1], 2))), 6));
        }

        [Fact]
        public void Split_at_an_end_point_warns_and_keeps_the_polyline()
        {
            // A cut at the first vertex leaves nothing to split. The command shows a warning, OK
            // dismisses it, and the drawing still holds its one polyline.
            var t = Run("PLINE 0,0 30,0", "ELBEREL_SPLIT", "last", "0,0", "@click OK", "LIST");
            Assert.Contains("do not cut the polyline", t);
            Assert.Single(Listed(t));
        }

        [Fact]
        public void Polyline_tools_window_reverses_the_selected_polyline()
        {
            // Reverse must turn 0,0 30,0 30,10 into 30,10 30,0 0,0; "all" answers the selection
            // prompt after Run.
            var t = Run("PLINE 0,0 30,0 30,10", "ELBEREL_POLYLINE_TOOLS", "@click rbReverse", "@click Run", "all", "@close", "LIST");
            var p = Assert.Single(Listed(t));
            Assert.Equal(new[] { 30.0, 10.0 }, p.V[0]);
            Assert.Equal(new[] { 0.0, 0.0 }, p.V[2]);

            t = Run("PLINE 0,0 20,0 20,10 0,10 close", "PLINE -5,5 25,5", "ELBEREL_POLYLINE_TOOLS", "@click rbAreaTrimOutside", "@click Run",
                "1C", "1D", "@click OK", "@close", "LIST");
            Assert.Equal(2, Listed(t).Count);
            Assert.Contains(Listed(t), l => l.V.Length == 4);                                     // the edge stays
        }
    }
}
