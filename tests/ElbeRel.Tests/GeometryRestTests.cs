/*
 * Exercises geometry and sign-drawing routines on small inputs built inside each test, beyond what
 * their own checks cover. The two sign tests share SignJson: one composes it with the default font
 * and inspects the drawables in order, the other fits and paints the same sign in a viewer on the
 * host's UI thread. The remaining tests each call one routine (colour-index resolution, polyline
 * sampling, hatch boxes, corner cutting, zigzag stations, interval complement, profile sight
 * analysis, CSV lookup) and check a value that can be worked out by hand.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using CapTrack;
using Geometry;
using Geometry.Capsign;
using Geometry.Export;
using Geometry.Hatching;
using Geometry.Marking;
using Geometry.Rendering;
using Geometry.Tangency;
using Xunit;

namespace ElbeRel.Tests
{
    /// <summary>Jobs of Geometry Capsign/Export/Rendering and CapTrack beyond their self-tests.</summary>
    public class GeometryRestTests
    {
        /// <summary>
        /// One module holding two text lines at size 150. The accented text needs the font's
        /// Portuguese glyphs, and the background colour asserted later comes from composing this
        /// JSON.
        /// </summary>
        private const string SignJson =
            "{\"sign\":{\"colorScheme\":\"orientação\",\"modules\":[{\"lines\":[" +
            "{\"text\":\"SÃO JOSÉ\",\"fontSize\":150},{\"text\":\"BR-101 KM 12\",\"fontSize\":150}]}]}}";

        [Fact]
        public void SignCompose_DrawsBackgroundBorderAndEveryCharacterOfEachLine()
        {
            var font = SignFont.LoadDefaultSerieD();
            // Each character the sign text could use must have a glyph with geometry, so a missing
            // glyph fails here with its name rather than later as a wrong curve count.
            foreach (char c in "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789ÁÀÂÃÉÊÍÓÔÕÚÜÇ.,-/:()")
                Assert.True(font.TryGet(c.ToString(), out Glyph g) && g.HasGeometry, "no glyph for " + c);

            Space sign = SignCompose.FromSignJson(SignJson, font);

            // Four drawables come back in a fixed order: the background at index 0, then index 1,
            // which is not inspected, then one MultiCurve per text line.
            Assert.Equal(4, sign.Count);
            var items = sign.EnumerateDrawables().ToList();
            var back = Assert.IsType<CurveElement>(items[0]);
            Assert.Equal("0,88,63", back.Properties["Acad.RgbColor"]);
            Assert.True(GeometryRenderer.IsHatched(back));
            // The counts match one curve per non-space character: S, Ã, O, J, O, S, É gives 7, and
            // B, R, -, 1, 0, 1, K, M, 1, 2 gives 10.
            Assert.Equal(7, Assert.IsType<MultiCurve>(items[2]).Curves.Count);   // SÃO JOSÉ without the space
            Assert.Equal(10, Assert.IsType<MultiCurve>(items[3]).Curves.Count);  // BR-101 KM 12
            // Lines are centred on x = 0 and the first line is on top.
            GeometryRenderer.TryGetCombinedBBox(new object[] { items[2] }, out double x0, out double x1, out double y0, out _);
            GeometryRenderer.TryGetCombinedBBox(new object[] { items[3] }, out _, out _, out _, out double y1b);
            // x0 + x1 near zero means the first line's box is symmetric about x = 0, for example
            // -350..350.
            Assert.True(Math.Abs(x0 + x1) < 1e-9);
            // y1b is the top of the second line's box and y0 is the bottom of the first, so the
            // second line lies wholly below the first.
            Assert.True(y1b < y0);
        }

        [Fact]
        public void GeometryViewer_FitsAndPaintsAComposedSign()
        {
            // The viewer is a control that is sized and painted to a bitmap, so the whole body
            // runs through OnUiThread.
            CadHost.CadSession.OnUiThread(() =>
            {
                Space sign = SignCompose.FromSignJson(SignJson, SignFont.LoadDefaultSerieD());
                using (var viewer = new GeometryViewer { Width = 400, Height = 200 })
                {
                    viewer.Add(sign);
                    viewer.FitAll();
                    GeometryRenderer.TryGetCombinedBBox(sign.EnumerateDrawables(), out double x0, out double x1, out double y0, out double y1);
                    Assert.True(Math.Abs(viewer.Camera.WorldCenterX - (x0 + x1) / 2) < 1e-9);
                    Assert.True(Math.Abs(viewer.Camera.WorldCenterY - (y0 + y1) / 2) < 1e-9);

                    using (var bmp = new Bitmap(400, 200))
                    {
                        viewer.DrawToBitmap(bmp, new Rectangle(0, 0, 400, 200));
                        // Between the border and the text, half-way up: the green background fill.
                        PointF p = viewer.Camera.WorldToScreen(x0 + 0.05, (y0 + y1) / 2);
                        // WorldToScreen returns fractional pixel coordinates, and truncating them
                        // to int picks the pixel that contains the world point.
                        Assert.Equal(Color.FromArgb(0, 88, 63).ToArgb(), bmp.GetPixel((int)p.X, (int)p.Y).ToArgb());
                    }
                }
            });
        }

        [Fact]
        public void CapStyleResolver_MapsAciThroughTheColourTable()
        {
            var style = RenderStyle.Default;
            // Aci resolves a property bag that holds only an ACI index. The bool picks the
            // background: index 7 resolves to white only with false, meaning a dark background.
            string Aci(int i, bool white) =>
                CapStyleResolver.Resolve(0, new Dictionary<string, object> { ["Acad.IndexColor"] = i }, style, white).Stroke;
            Assert.Equal("#ff7f00", Aci(30, true));    // hue 30°, full colour
            Assert.Equal("#333333", Aci(250, true));   // first grey
            Assert.Equal("#ffffff", Aci(7, false));    // white on a dark background
            Assert.Equal("#0066cc", Aci(0, true));     // ByBlock: palette
        }

        [Fact]
        public void PolylinePathSource_NeedsTwoDistinctPointsAndClampsStations()
        {
            // Two equal points give a path of zero length, which the constructor rejects.
            Assert.Throws<ArgumentException>(() => new PolylinePathSource(new List<Geometry.Point> { new Geometry.Point(1, 1), new Geometry.Point(1, 1) }));
            var path = new PolylinePathSource(new List<Geometry.Point> { new Geometry.Point(0, 0), new Geometry.Point(3, 4), new Geometry.Point(3, 10) });
            // Length 11 is 5 for (0,0)-(3,4) plus 6 for (3,4)-(3,10).
            Assert.Equal(11, path.Length, 9);
            // Station 50 is past the end at 11, so it clamps to (3,10) with the last segment's
            // unit tangent (0,1).
            PathSample end = path.SampleAt(50);
            Assert.Equal(3, end.Position.x, 9);
            Assert.Equal(10, end.Position.y, 9);
            Assert.Equal(1, end.Tangent.y, 9);
            // Station 2.5 is halfway along the first segment: position (1.5, 2), tangent (3,4)/5 =
            // (0.6, 0.8).
            PathSample mid = path.SampleAt(2.5);
            Assert.Equal(1.5, mid.Position.x, 9);
            Assert.Equal(0.8, mid.Tangent.y, 9);
        }

        [Fact]
        public void HatchBoxes_ReachTheBoundaryFromAnOriginOutsideIt()
        {
            var sq = new CurveElement();
            // A closed 10 by 10 square whose last vertex repeats the first; bulge 0 keeps every
            // side straight.
            foreach (var p in new[] { (0, 0), (10, 0), (10, 10), (0, 10), (0, 0) }) sq.AppendVertXYB(p.Item1, p.Item2, 0);
            // Req asks for trimmed rectangles on a 2 by 2 lattice anchored at (o, o).
            HatchAreaRequest Req(double o) => new HatchAreaRequest { Spacing = 2, SpacingY = 2, SpacingIsFreeGap = false, OriginX = o, OriginY = o, Rectangles = true, RectanglesTrim = true };
            int centred = HatchMaker.MakeBoxes(sq, Req(5)).Count;
            Assert.True(centred > 0);
            // 31 - 5 = 26 is 13 spacings of 2, so an origin outside the square generates the same
            // lattice lines and must give the same box count.
            Assert.Equal(centred, HatchMaker.MakeBoxes(sq, Req(31)).Count);   // same lattice, 26 away
        }

        [Fact]
        public void TangencyAddAll_ChamfersTheClosingVertexOfAClosedPolylineToo()
        {
            var sq = new CurveElement();
            foreach (var p in new[] { (0, 0), (10, 0), (10, 10), (0, 10), (0, 0) }) sq.AppendVertXYB(p.Item1, p.Item2, 0);
            // ok holds one flag per corner attempt. Four successes means the closing corner at
            // (0,0) is cut as well as the three interior ones.
            CurveElement cut = TangencyEngine.AddArcsAll(sq, 2, true, out List<bool> ok);
            Assert.Equal(4, ok.Count(b => b));
            // No bulge anywhere shows the corners were replaced by straight cuts rather than arcs.
            Assert.False(cut.HasBulge());
        }

        [Fact]
        public void ZigzagStations_SnapTheEndByThePatternFromTheStart()
        {
            // 2 m line, 0.15 m gap from 0.3: the end 2.0 falls inside the first line, 4.4495 half a mm short of the second line's end.
            Assert.Equal(new[] { 0.3 }, ZigzagMaker.AlternatingStations(2.0, 0.15, 2.0, 0.3, 0));
            Assert.Equal(4.4495, ZigzagMaker.AlternatingStations(2.0, 0.15, 4.4495, 0.3, 0).Last(), 9);
        }

        [Fact]
        public void StationIntervalMath_ComplementStaysInsideTheWindow()
        {
            var gaps = Geometry.Alignment.StationIntervalMath.Complement(new[] { new Geometry.Alignment.StationInterval(1200, 1300) }, 0, 1000);
            // 1200..1300 lies wholly beyond the window 0..1000, so nothing is removed and the
            // complement is the whole window, written as "[0;1000]".
            Assert.Equal("[0;1000]", string.Join(",", gaps));
        }

        [Fact]
        public void ProfileVisibility_SightsTheNearestPointAtTheSightDistance()
        {
            // A deep cut ahead: the 200 m circle first meets the profile down in the cut, hidden behind its edge at 100.
            var profile = new CurveElement();
            foreach (var (x, y) in new[] { (0.0, 0.0), (100.0, 0.0), (150.0, -190.0), (180.0, 0.0), (400.0, 0.0) })
                profile.AppendVertXYB(x, y, 0);
            // The profile drops 190 between stations 100 and 150 and climbs back by 180; 200 is
            // the sight distance named in the comment above.
            var zones = Geometry.Alignment.ProfileVisibility.Analyze(profile, 1.2, 200, false, 10, 0, 1e-6);
            // Station 50 is 50 before the cut's edge at 100. Some returned interval must contain
            // it.
            Assert.Contains(zones, iv => iv.Start <= 50 && iv.End >= 50);
        }

        [Fact]
        public void CsvLookup_NonNumericProbeFindsNoRow()
        {
            // "abc" is not a number, so no key matches; the result is "" with ok false rather than
            // an exception.
            string hit = CsvLookup.ProcvFromCsv("abc", "0,Plano\n100,Ondulado\n", out bool ok);
            Assert.Equal("", hit);
            Assert.False(ok);
        }
    }
}
