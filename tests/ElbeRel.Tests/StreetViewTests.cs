/*
 * Exercises the street-view commands end to end through the CadSession script host, checking the
 * palette text, the system variables and the arrow the commands draw. Run writes a two-vertex
 * alignment file into a fresh temp folder and can prefix the script with steps that configure a
 * project using that folder, UTM-23S and the alignment. It then runs the test's own lines with
 * licensing switched off. Arrow turns the single transient polyline into an anchor and a compass
 * heading, and LatLon formats the expected position text. Each test compares the host's output
 * with values computed separately through CoordinateConverter.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using CadHost;
using ElbeRel.Core.Coordinates;
using Teigha.DatabaseServices;
using Teigha.GraphicsInterface;
using Xunit;
using CadApp = Teigha.ApplicationServices.Application;

namespace ElbeRel.Tests
{
    /// <summary>Street View: the commands and the palette through the host, with a project whose coordinate system is
    /// UTM-23S and whose eixo runs north-east (heading 45°) through P.</summary>
    public class StreetViewTests
    {
        /// <summary>
        /// The alignment runs from (Px-100, Py-100) to (Px+100, Py+100), so P is its midpoint and
        /// the eixo rises equally in x and y, which is a heading of 45°.
        /// </summary>
        private const double Px = 333283.915, Py = 7394643.649;
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        private static string Run(bool withCs, params string[] lines)
        {
            // The GUID-named folder gives each call its own alignment file, so runs never share
            // one.
            string dir = Path.Combine(Path.GetTempPath(), "elberel_sv_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // The JSON holds one Curve with one CurveElement whose two vertices are the
            // alignment's ends at elevation 0.
            File.WriteAllText(Path.Combine(dir, "eixo.cap"),
                "{\"Geometry\":[{\"Object\":\"Curve\",\"Properties\":{},\"CurveElement\":[{\"Object\":\"CurveElement\",\"Properties\":{}," +
                "\"Coordinates\":[[" + (Px - 100) + "," + (Py - 100) + ",0],[" + (Px + 100) + "," + (Py + 100) + ",0]]}]}]}");
            // When withCs is false, the script starts with the test's lines and no coordinate
            // system is ever set. Pick_WithoutACoordinateSystem relies on this.
            var setup = withCs
                ? new[] { "ELBEREL_PROJECT_CONFIG", "@set txtFolder " + dir, "@set txtCoordSys UTM-23S", "@set txtAlignment eixo.cap", "@click btnOk",
                          "CCPROJECTITEMS", "@click btnDraw", "@close" }
                : new string[0];
            // The flag is static. Restoring it in finally keeps later scripts under enforcement
            // even if RunScript throws.
            Ares.AresLicense.EnforceLicensing = false;
            try { return CadSession.RunScript(new[] { typeof(StreetViewCommands).Assembly }, setup.Concat(lines)); }
            finally { Ares.AresLicense.EnforceLicensing = true; }
        }

        /// <summary>The arrow's anchor and the heading (degrees clockwise from north) it points along.</summary>
        private static (double X, double Y, double Heading) Arrow()
        {
            // Single() fails the test when the commands leave no transient polyline or more than
            // one.
            var pl = TransientManager.CurrentTransientManager.Transients.OfType<Polyline>().Single();
            var a = pl.GetPoint2dAt(0); var b = pl.GetPoint2dAt(1);
            // Passing dx first and dy second measures the angle clockwise from +Y (north) rather
            // than counter-clockwise from +X. For example, a=(0,0) and b=(1,1) give
            // atan2(1,1)=45°, and b=(0,-1) gives 180°.
            double h = Math.Atan2(b.X - a.X, b.Y - a.Y) * 180 / Math.PI;
            // Adding 360 and taking the remainder maps Atan2's -180..180 range to 0..360. For
            // example, -90 becomes 270.
            return (a.X, a.Y, (h + 360) % 360);
        }

        private static string LatLon(double x, double y)
        {
            Assert.True(CoordinateConverter.ProjectedToLatLng("UTM-23S", x, y, out double lat, out double lon));
            // Seven fixed decimals in invariant culture keep the expected text independent of the
            // test machine's culture.
            return lat.ToString("0.0000000", Inv) + ", " + lon.ToString("0.0000000", Inv);
        }

        [Fact]
        public void Pick_OnTheEixoShowsThePaletteAtItsLatLonLookingAlongTheEixo_AndDrawsTheArrow()
        {
            var t = Run(true, "CCSTREETVIEW_PICK", Px.ToString(Inv) + "," + Py.ToString(Inv), "ESC");
            // Carriage returns are removed so the two-line expectation matches whether the
            // transcript uses \r\n or \n.
            Assert.Contains("[dialog] \"Street View\" (StreetViewPalette, modeless)\n  Position: " + LatLon(Px, Py) + "\n  Heading: 45.0°", t.Replace("\r", ""));
            Assert.Contains("http://maps.google.com/maps?q=&layer=c&cbll=-23.55", t);
            var arrow = Arrow();
            // The anchor is compared exactly, but the heading is rounded to six decimals because
            // the atan2 and degree conversion need not land on 45.0 exactly.
            Assert.Equal((Px, Py, 45.0), (arrow.X, arrow.Y, Math.Round(arrow.Heading, 6)));
        }

        [Fact]
        public void GoToInThePalette_NavigatesThroughTheMailbox_AndMovearrowFollowsUsers4()
        {
            var t = Run(true, "CCSTREETVIEW_PICK", Px.ToString(Inv) + "," + Py.ToString(Inv), "ESC",
                        "@set txtGoTo -23.551,-46.634", "@set txtHeading 180", "@click btnGo");
            Assert.Contains("Command: CCSTREETVIEWNAVIGATE", t);
            // USERS1 keeps the lat,lon text exactly as it was typed into txtGoTo.
            Assert.Equal("-23.551,-46.634", CadApp.GetSystemVariable("USERS1"));
            var xy = CoordinateConverter.LatLngToProjected("UTM-23S", -23.551, -46.634);
            var arrow = Arrow();
            // Both sides are rounded to six decimals because the arrow's anchor goes through a
            // projection that the expected point computes separately.
            Assert.Equal((Math.Round(xy.X, 6), Math.Round(xy.Y, 6), 180.0), (Math.Round(arrow.X, 6), Math.Round(arrow.Y, 6), Math.Round(arrow.Heading, 6)));
        }
    
        [Fact]
        public void DriveFromThePalette_DrivesToTheUsers1PointAndTheArrowFollows()
        {
            var t = Run(true, "CCSTREETVIEW_PICK", Px.ToString(Inv) + "," + Py.ToString(Inv), "ESC",
                        "@click chkDrive", "@set txtGoTo -23.5505,-46.6335", "@set txtHeading 90", "@click btnGo", "@click chkDrive");
            var xy = CoordinateConverter.LatLngToProjected("UTM-23S", -23.5505, -46.6335);
            // The pattern fixes the order. Ticking chkDrive begins the drive, btnGo issues
            // DRIVE_TO and then MOVEARROW, and unticking ends it with DRIVE_END.
            Assert.Matches("Command: CCSTREETVIEW_DRIVE_BEGIN[^@]*@set txtGoTo.*\\s+@set.*\\s+@click btnGo\\s+Command: CCSTREETVIEW_DRIVE_TO\\s+Command: CCSTREETVIEW_MOVEARROW\\s+@click chkDrive\\s+Command: CCSTREETVIEW_DRIVE_END", t);
            // USERS4 carries "x,y,heading", with the projected point written in invariant
            // round-trip form.
            Assert.Equal(xy.X.ToString(Inv) + "," + xy.Y.ToString(Inv) + ",90", CadApp.GetSystemVariable("USERS4"));
            var arrow = Arrow();
            Assert.Equal((Math.Round(xy.X, 6), Math.Round(xy.Y, 6), 90.0), (Math.Round(arrow.X, 6), Math.Round(arrow.Y, 6), Math.Round(arrow.Heading, 6)));
        }

        [Fact]
        public void Pick_WithoutACoordinateSystemOpensTheConverterAndCancels()
        {
            // Without project setup, picking opens the modal converter instead of the palette, and
            // "@close" dismisses it.
            var t = Run(false, "CCSTREETVIEW_PICK", "@close");
            Assert.Contains("(ConverterForm, modal)", t);
            Assert.Contains("No coordinate system chosen", t);
            Assert.DoesNotContain("\"Street View\"", t);
        }
    
        [Fact]
        public void ThePlugInWiresTheGatesPreInsertChecks_AndTheGateStillRefuses()
        {
            string config = Path.GetTempFileName();
            File.WriteAllText(config, "{}");
            // A temp file holding "{}" gives this run empty preferences. The finally block resets
            // the path to null so later tests use the default.
            Core.UserPreferences.OverridePath = config;
            Licensing.LicensingGlobals.ResetSession();
            try
            {
                // The whole plug-in assembly is loaded with licensing still enforced. The gate
                // therefore asks about the license manager, "@click Cancel" answers it, and
                // ProjectItemsForm never opens.
                var t = CadSession.RunScript(new[] { typeof(ElbeRelPlugin).Assembly },
                                             new[] { "SETVAR INSUNITS 4", "CCPROJECTITEMS", "@click Cancel", "GETVAR PROXYNOTICE", "GETVAR INSUNITS" });
                Assert.Contains("Wish to open license manager?", t);
                Assert.DoesNotContain("ProjectItemsForm", t);
                // Even after the refusal, the plug-in has set PROXYNOTICE to 0 and changed
                // INSUNITS from the 4 set above to 6.
                Assert.Contains("PROXYNOTICE = 0", t);
                Assert.Contains("INSUNITS = 6", t);
            }
            finally { Core.UserPreferences.OverridePath = null; File.Delete(config); }
        }
    }
}
