using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using ElbeRel.Ares;
using ElbeRel.Surfaces;
using Xunit;
using Point = Geometry.Point;

namespace ElbeRel.Tests
{
    /// <summary>The terrain jobs (vertical profile, 3D assistant) at the host stand-in, and the TIN rules they rest on.</summary>
    [Collection("UserPreferences")]
    public class SurfacesTests : IDisposable
    {
        private readonly string _hill = Path.Combine(Path.GetTempPath(), "elberel-hill-" + Guid.NewGuid().ToString("N") + ".xml");

        public SurfacesTests()
        {
            AresLicense.EnforceLicensing = false;
            // A TIN over x 0..300, y -30..30 (10 m grid): a 30 m hill centred at x = 150.
            var pts = new StringBuilder();
            var faces = new StringBuilder();
            // The grid has 31 columns (x = 0..300) and 7 rows (y = -30..30), which is 217 points
            // with ids i*7+j+1, running from 1 to 217.
            for (int i = 0; i <= 30; i++)
                for (int j = 0; j <= 6; j++)
                {
                    // z = 30·exp(-((x-150)/50)²) gives 30 at x=150, about 11.04 at x=100 or x=200,
                    // and about 0.0037 at x=0 or x=300.
                    double x = i * 10, z = 30 * Math.Exp(-Math.Pow((x - 150) / 50, 2));
                    // Invariant formatting keeps '.' as the decimal point whatever the test
                    // culture.
                    pts.Append(FormattableString.Invariant($"<P id=\"{i * 7 + j + 1}\">{x} {j * 10 - 30} {z}</P>"));
                    if (i < 30 && j < 6)
                    {
                        // a is point (i, j) and b is the same row one column on. Each cell splits
                        // into the faces (a, b, b+1) and (a, b+1, a+1), giving 30×6×2 = 360 faces.
                        int a = i * 7 + j + 1, b = a + 7;
                        faces.Append($"<F>{a} {b} {b + 1}</F><F>{a} {b + 1} {a + 1}</F>");
                    }
                }
            File.WriteAllText(_hill, "<LandXML xmlns=\"http://www.landxml.org/schema/LandXML-1.2\" version=\"1.2\"><Surfaces>"
                + "<Surface name=\"hill\"><Definition surfType=\"TIN\"><Pnts>" + pts + "</Pnts><Faces>" + faces
                + "</Faces></Definition></Surface></Surfaces></LandXML>");
        }

        public void Dispose()
        {
            AresLicense.EnforceLicensing = true;
            File.Delete(_hill);
        }

        private static string Run(params string[] lines) =>
            CadHost.CadSession.RunScript(new[] { typeof(AresLicense).Assembly }, lines);

        [Fact]
        public void Vertical_profile_over_a_LandXML_hill_draws_the_restrictions_on_both_directions()
        {
            // The polyline runs along y=0 from x=10 to x=290, across the crest at x=150, and
            // "last" hands it to the profile command. The LandXML file is chosen in the open
            // dialog.
            var t = Run("PLINE 10,0 290,0", "ELBEREL_VERTICAL_PROFILE 150 1.2 5 0 Terrain last",
                        "@set filename " + _hill, "@click Open", "LIST");
            // One no-passing segment is drawn for each direction of travel over the crest.
            Assert.Contains("2 no-passing segment(s) drawn.", t);
            Assert.Contains("layer PROFILE_VISI_RESTR_CRES-150", t);   // approaching the crest going up the stations
            Assert.Contains("layer PROFILE_VISI_RESTR_DECR-150", t);
        }

        [Fact]
        public void Assistant_3D_sets_the_block_pair_on_the_surface_and_sweeps_the_guard_rail()
        {
            // SETA and SETA-3D are defined as blocks, and SETA is inserted at (150,5) on the hill
            // top. A rail line on DEFENSA_SIMPLES is drawn at y=-10, and the assistant then runs
            // with block conversion and the LandXML surface enabled.
            var t = Run("PLINE 0,0 1,0 1,1 close", "BLOCK SETA 0,0 last", "PLINE 0,0 2,0 2,2 close", "BLOCK SETA-3D 0,0 last",
                        "INSERT SETA 150,5 1 0", "LAYER DEFENSA_SIMPLES", "PLINE 140,-10 160,-10", "ELBEREL_3D_ASSISTANT",
                        "@set chkConvertAny 1", "@set chkSurface 1", "@set txtLandXml " + _hill, "@click OK", "all", "LIST");
            Assert.Contains("blocks 1 converted / 0 no 3D pair / 0 skipped; defensa 1 body(ies), 6 post(s), 1 reflector(s);", t);
            Assert.Contains("block SETA-3D at 150,5,30.055", t);                 // hill top + 0.5 cm + 5 cm
            Assert.Contains("layer ELBEREL_3D_DEFENSA_SUPORTE", t);
            Assert.Contains("vertex 150,-10,30.5", t);                           // rail path over the surface
            Assert.Contains("swept REGION along POLYLINE", t);
        }

        private static Point P(double x, double y, double z) => new Point(x, y, z);

        [Fact]
        public void Breakline_is_an_edge_of_the_TIN_and_the_terrain_follows_it()
        {
            // A 5x5 grid at z = 0 and a ridge at z = 5 that crosses several Delaunay edges.
            var grid = new List<Point>();
            // The grid has 25 points on x, y = 0..4, all at z=0.
            for (int i = 0; i <= 4; i++) for (int j = 0; j <= 4; j++) grid.Add(P(i, j, 0));
            var s = new Surface();
            // The ridge from (0.2,0.5) to (3.8,3.3) at z=5 is passed as a breakline, not as plain
            // points.
            Assert.True(s.FromPoints(grid, new List<IEnumerable<Point>> { new[] { P(0.2, 0.5, 5), P(3.8, 3.3, 5) } }));
            // Stepping f by 0.125 samples 9 points from end to end. Each reads 5 to nine decimals
            // only if the ridge is a TIN edge; otherwise interpolation would mix in the z=0 grid.
            for (double f = 0; f <= 1; f += 0.125)
            {
                double z = s.ElevationAt(0.2 + 3.6 * f, 0.5 + 2.8 * f, out bool found);
                Assert.True(found);
                Assert.Equal(5, z, 9);
            }
            // Without the breakline the same line dips between the grid points.
            var plain = new Surface();
            // Here the ridge ends are only two more points, so Delaunay triangles can join them
            // through the flat grid.
            plain.FromPoints(grid.Concat(new[] { P(0.2, 0.5, 5), P(3.8, 3.3, 5) }).ToList());
            // (2,1.9) is on the ridge line: f = (2-0.2)/3.6 = 0.5 gives y = 0.5+2.8·0.5 = 1.9.
            // There the plain surface stays below 4.
            Assert.True(plain.ElevationAt(2, 1.9, out _) < 4);
        }

        [Fact]
        public void Elevation_is_not_found_outside_the_hull_nor_in_a_notch_of_the_TIN()
        {
            // An L-shaped surface: the box corner (8, 8) lies inside the extent but on no triangle.
            var s = new Surface();
            // The first triangle covers (0,0), (10,0) and (0,10). The second, with y ≤ 4, covers
            // (10,0), (10,4) and (4,4), so the bounding box spans 0..10 in both axes.
            s.AddTriangle(new TinTriangle(0, 0, 1, 10, 0, 1, 0, 10, 1));
            s.AddTriangle(new TinTriangle(10, 0, 1, 10, 4, 1, 4, 4, 1));
            // (5,5) lies on the first triangle's hypotenuse x+y=10, so it still counts as found,
            // at z=1.
            Assert.Equal(1, s.ElevationAt(5, 5, out bool onEdge), 9);
            Assert.True(onEdge);
            // (8,8) lies inside the bounding box, but x+y=16 is past the first triangle and y=8 is
            // above the second.
            s.ElevationAt(8, 8, out bool inNotch);
            s.ElevationAt(-1, 5, out bool outside);
            Assert.False(inNotch);
            Assert.False(outside);
            var eixo = new Geometry.CurveElement();
            eixo.AppendVertXYB(1, 1); eixo.AppendVertXYB(9, 9);
            // The line from (1,1) to (9,9) leaves the first triangle at (5,5). Every draped point
            // beyond x=5.01 must carry the fallback -99, the small margin allowing for a sample on
            // the edge.
            Assert.DoesNotContain(s.Drape(eixo, 1, 0, -99).Point, p => p.x > 5.01 && p.z != -99);
        }

        [Fact]
        public void LandXML_round_trip_is_exact_and_culture_independent()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // pt-BR writes decimals with a comma, so culture-dependent writing or reading would
            // break the round trip.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");
            try
            {
                var s = new Surface();
                // Values such as 1/3, 2/7 and 1e-7 need full precision, since the triangles are
                // compared with exact double equality.
                s.FromPoints(new List<Point> { P(0.1, 0.2, 1.0 / 3), P(10.7, 0.3, 2.0 / 7), P(5.55, 9.1, 1e-7), P(4, 4, 123456.789) });
                var back = new Surface();
                Assert.True(back.FromLandXmlString(s.ToLandXmlString("site")));
                Assert.Equal(s.Triangles.Count, back.Triangles.Count);
                for (int i = 0; i < s.Triangles.Count; i++)
                {
                    TinTriangle a = s.Triangles[i], b = back.Triangles[i];
                    // The triangle order and the vertex order within each triangle must come back
                    // unchanged.
                    Assert.Equal(new[] { a.P1X, a.P1Y, a.P1Z, a.P2X, a.P2Y, a.P2Z, a.P3X, a.P3Y, a.P3Z },
                                 new[] { b.P1X, b.P1Y, b.P1Z, b.P2X, b.P2Y, b.P2Z, b.P3X, b.P3Y, b.P3Z });
                }
                // The four input points come back as four distinct vertices, so vertices shared by
                // triangles are not duplicated on reading.
                Assert.Equal(4, back.DistinctVertexCount());
            }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
        }
    }
}
