/*
 * Checks geographic-to-projected conversion against fixed eastings and northings for one São Paulo
 * point, then drives the converter and project windows by control name. CoordinatesTests calls
 * CoordinateConverter and CoordinateSystemRegistry directly. It covers named keys, ESRI WKT text,
 * a datum-shifted system, failure statuses, and a sweep over every listed system and several
 * national grid categories. ProjectWindowsTests fills text boxes, clicks buttons and reads labels
 * inside CadSession.OnUiThread. Its in-memory IProjectHost keeps drawing config items in a
 * dictionary, so the test can see what the project form wrote. The project tests work on a fresh
 * temporary folder holding one alignment file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DotSpatial.Projections;
using Elberel.Core.Coordinates;
using ElbeRel.Core.Coordinates;
using ElbeRel.Core.Geo;
using Xunit;

namespace ElbeRel.Tests
{
    /// <summary>Reprojection (DotSpatial stand-in over ProjNET), the converter, Project's coordinate system and the project windows.</summary>
    public class CoordinatesTests
    {
        // Sao Paulo; expected E/N computed independently (Krüger series; SAD69 via the EPSG
        // geocentric translation -57,1,-41 onto GRS 1967 Modified).
        private const double Lat = -23.55, Lng = -46.633333;

        [Fact]
        public void Utm23S_round_trip_matches_independent_values()
        {
            // A named key resolves to a result that carries its EPSG code along with X and Y, each
            // compared within 0.01 m.
            var r = CoordinateConverter.LatLngToProjected("UTM-23S", Lat, Lng);
            Assert.True(r.Ok, r.ToString());
            Assert.Equal(31983, r.Epsg);
            Assert.Equal(333283.915, r.X, 0.01);
            Assert.Equal(7394643.649, r.Y, 0.01);
            // The inverse call takes a different numeric code from the Epsg reported above. It
            // must still return the start point within 1e-7 degrees, so the test holds only while
            // both codes project identically at this precision.
            Assert.True(CoordinateConverter.ProjectedToLatLng(32723, r.X, r.Y, out double lat, out double lng));
            Assert.Equal(Lat, lat, 1e-7);
            Assert.Equal(Lng, lng, 1e-7);
        }

        [Fact]
        public void Sad69_applies_the_datum_shift()
        {
            // The datum-suffixed key has its own code. Its expected values sit about 39.5 m east
            // (333323.453 against 333283.915) and 44.5 m north (7394688.181 against 7394643.649)
            // of the plain UTM-23S result, so a conversion that skipped the datum shift would fall
            // far outside the 0.05 m band.
            var r = CoordinateConverter.LatLngToProjected("UTM-23S-SAD69", Lat, Lng);
            Assert.Equal(29193, r.Epsg);
            Assert.InRange(r.X, 333323.453 - 0.05, 333323.453 + 0.05);
            Assert.InRange(r.Y, 7394688.181 - 0.05, 7394688.181 + 0.05);
        }

        [Fact]
        public void Esri_prj_text_converts_like_the_epsg_code()
        {
            // The WKT has central meridian -45, scale 0.9996 and false northing 10000000, the same
            // parameters as the plain UTM-23S key, so the same easting is expected.
            const string prj = "PROJCS[\"SIRGAS_2000_UTM_Zone_23S\",GEOGCS[\"GCS_SIRGAS_2000\",DATUM[\"D_SIRGAS_2000\"," +
                "SPHEROID[\"GRS_1980\",6378137.0,298.257222101]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]]," +
                "PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"False_Easting\",500000.0],PARAMETER[\"False_Northing\",10000000.0]," +
                "PARAMETER[\"Central_Meridian\",-45.0],PARAMETER[\"Scale_Factor\",0.9996],PARAMETER[\"Latitude_Of_Origin\",0.0],UNIT[\"Meter\",1.0]]";
            var r = CoordinateConverter.LatLngToProjectedWkt(prj, Lat, Lng);
            Assert.True(r.Ok, r.ToString());
            Assert.Equal(333283.915, r.X, 0.01);
            // Only latitude is compared on the way back; longitude is discarded through out _.
            Assert.True(CoordinateConverter.ProjectedToLatLngWkt(prj, r.X, r.Y, out double lat, out _));
            Assert.Equal(Lat, lat, 1e-7);
        }

        [Fact]
        public void Unknown_systems_report_instead_of_throwing()
        {
            // An unknown numeric code and truncated WKT both give Error, while a DS: key naming a
            // missing system gives UseFallback. Callers can therefore tell "no such grid" apart
            // from a failure, and none of these calls may throw.
            Assert.Equal(CoordinateConverter.ConvertStatus.Error, CoordinateConverter.LatLngToProjected("EPSG:999999", Lat, Lng).Status);
            Assert.Equal(CoordinateConverter.ConvertStatus.Error, CoordinateConverter.LatLngToProjectedWkt("PROJCS[broken", Lat, Lng).Status);
            Assert.Equal(CoordinateConverter.ConvertStatus.UseFallback, CoordinateConverter.LatLngToProjected("DS:Nowhere/None", Lat, Lng).Status);
            // The inverse reports an unresolved key such as BNG as false rather than throwing.
            Assert.False(CoordinateConverter.ProjectedToLatLng("BNG", 1, 2, out _, out _));
        }

        [Fact]
        public void Every_curated_and_national_grid_system_converts()
        {
            // Failures are collected instead of asserted one at a time, so a single run names
            // every failing code with its note.
            var bad = new List<string>();
            foreach (var cs in CoordinateSystemRegistry.List())
            {
                var pi = CoordinateSystemRegistry.Get(cs.Epsg);
                // Each system is tried near its own origin, at its central meridian or 0. The
                // latitude is one degree north of its latitude of origin when that is set and
                // within 80 degrees, otherwise 10; for example, origin 0 is tried at latitude 1.
                var r = CoordinateConverter.LatLngToProjected(cs.Epsg, pi.LatitudeOfOrigin is double la && Math.Abs(la) < 80 ? la + 1 : 10, pi.CentralMeridian ?? 0);
                if (!r.Ok) bad.Add(cs.Epsg + " " + r.Note);
            }
            foreach (var country in new[] { "australia", "canada", "india", "japan", "new zealand", "norway", "sweden" })
            {
                // The country must map to a category that KnownSystems lists, and every system in
                // that category must be convertible; a shorter convertible list marks the whole
                // category bad.
                string cat = CoordinateSystemRegistry.NationalGridCategory(country);
                Assert.Contains(cat, KnownSystems.Categories());
                if (KnownSystems.ConvertibleSystems(cat).Count != KnownSystems.Systems(cat).Count) bad.Add(cat);
            }
            Assert.Empty(bad);
            // a listed system is loaded under its own datum
            var mexico = CoordinateSystemRegistry.List().Single(c => c.Name.StartsWith("Mexico ITRF2008 / LCC"));
            // The definition loaded by code must keep the listed name's datum prefix.
            Assert.StartsWith("Mexico ITRF2008", CoordinateSystemRegistry.Get(mexico.Epsg).Name);
            // a national grid by its DS key, both ways (Wellington in NZTM2000)
            var nz = KnownSystems.Systems("NationalGridsNewZealand")[0];
            // The first New Zealand system is addressed as "DS:" plus its Key in both directions,
            // and the latitude must survive within 1e-7 degrees.
            var w = CoordinateConverter.LatLngToProjected("DS:" + nz.Key, -41.2865, 174.7762);
            Assert.True(w.Ok, w.ToString());
            Assert.True(CoordinateConverter.ProjectedToLatLng("DS:" + nz.Key, w.X, w.Y, out double wl, out _));
            Assert.Equal(-41.2865, wl, 1e-7);
        }

        [Fact]
        public void Zoom_band_between_32_and_48_km_is_10()
        {
            // View sizes in metres on either side of the band: 50000 gives 9, 40000 inside it
            // gives 10, and 30000 gives 11, so a larger view gives a lower zoom.
            Assert.Equal(9, GeoLinks.ZoomFromViewSize(50000));
            Assert.Equal(10, GeoLinks.ZoomFromViewSize(40000));
            Assert.Equal(11, GeoLinks.ZoomFromViewSize(30000));
        }
    }


    /// <summary>The converter window, ELBEREL_PROJECT_CONFIG and CCPROJECTITEMS through their forms (in the build once Curve, CapStyle and ElbeRelForm are).</summary>
    public class ProjectWindowsTests
    {
        /// <summary>
        /// Config items live in the Dwg dictionary, and DrawCurve stores the curve's element count
        /// in Drawn. Path, name and Civil 3D members return empty or false, and both coordinate
        /// lookups fail with zeros.
        /// </summary>
        private sealed class Host : ElbeRel.Core.Projects.IProjectHost
        {
            public readonly Dictionary<string, string> Dwg = new Dictionary<string, string>();
            public int Drawn;
            /// <summary>
            /// A missing key reads as an empty string, not null.
            /// </summary>
            public string ReadDwgConfigItem(string key) => Dwg.TryGetValue(key, out var v) ? v : "";
            public bool WriteDwgConfigItem(string key, string value) { Dwg[key] = value; return true; }
            public IReadOnlyDictionary<string, string> ReadAllDwgConfigItems() => Dwg;
            public string LibraryLocalPath => "";
            public string DwgPath => "";
            public string DwgName => "";
            public bool IsDwgSaved => false;
            public bool UseCivil3DCoordSys => false;
            public string AcquireCivil3DCoordSys() => "";
            public int DrawCurve(Geometry.Curve curve) => Drawn = curve.CurveElements.Count;
            public bool TryGeoToLatLng(double x, double y, out double lat, out double lng) { lat = lng = 0; return false; }
            public bool TryLatLngToModel(double lat, double lng, out double x, out double y) { x = y = 0; return false; }
        }

        /// <summary>
        /// The search includes nested controls, and Single throws unless exactly one control has
        /// the name, so a renamed or duplicated control fails the test here.
        /// </summary>
        private static T Find<T>(Control form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();
        /// <summary>
        /// Invariant culture makes "." decimal text parse the same whatever the machine's culture
        /// is.
        /// </summary>
        private static double Num(string s) => double.Parse(s, System.Globalization.CultureInfo.InvariantCulture);

        [Fact]
        public void Converter_turns_typed_lat_lng_into_xy_and_back()
        {
            CadHost.CadSession.OnUiThread(() =>
            {
                using (var form = new ConverterForm())
                {
                    form.Show();
                    Find<RadioButton>(form, "rbCountry").Checked = true;
                    Find<ComboBox>(form, "cmbGroup").SelectedItem = "brazil";
                    var list = Find<ListBox>(form, "lstSystems");
                    // With the lat/lng box still empty, the click must report a parse failure.
                    Find<Button>(form, "btnLatLng").PerformClick();
                    Assert.Equal("lat,lng parse failed", Find<Label>(form, "lblOut").Text);
                    Find<TextBox>(form, "txtLatLng").Text = "-23.55,-46.633333";
                    Find<Button>(form, "btnLatLng").PerformClick();
                    // A valid pair with nothing chosen in the list makes the form ask for a system
                    // instead of converting.
                    Assert.Equal("select a system from the list", Find<Label>(form, "lblOut").Text);
                    // The entry is matched by its display text, and First throws if the brazil
                    // group lacks it.
                    list.SelectedItem = list.Items.Cast<object>().First(i => i.ToString() == "SIRGAS 2000 / UTM 23S");
                    Find<Button>(form, "btnLatLng").PerformClick();
                    string[] xy = Find<TextBox>(form, "txtXy").Text.Split(',');
                    Assert.Equal(333283.915, Num(xy[0]), 0.01);
                    Assert.Equal(7394643.649, Num(xy[1]), 0.01);
                    // Clearing the lat/lng box first proves the text that comes back was produced
                    // by the x,y conversion.
                    Find<TextBox>(form, "txtLatLng").Text = "";
                    Find<Button>(form, "btnXy").PerformClick();
                    string[] ll = Find<TextBox>(form, "txtLatLng").Text.Split(',');
                    Assert.Equal(-23.55, Num(ll[0]), 1e-7);
                    Assert.Equal(-46.633333, Num(ll[1]), 1e-7);
                }
            });
        }

        private static string NewProjectDir()
        {
            // A unique folder name per call keeps repeated and parallel runs apart.
            string dir = Path.Combine(Path.GetTempPath(), "elberel_coords_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // The file holds one curve whose CoordSys is UTM-22S, with a single two-point element.
            // It therefore differs from the UTM-23S the tests type by hand, and drawing it passes
            // one element to the host.
            File.WriteAllText(Path.Combine(dir, "eixo.cap"),
                "{\"Geometry\":[{\"Object\":\"Curve\",\"Properties\":{\"ElbeRel.CoordSys\":\"UTM-22S\"}," +
                "\"CurveElement\":[{\"Object\":\"CurveElement\",\"Properties\":{},\"Coordinates\":[[0,0,0],[10,0,0]]}]}]}");
            return dir;
        }

        [Fact]
        public void Project_config_sets_folder_and_coordinate_system_that_Project_reads_back()
        {
            CadHost.CadSession.OnUiThread(() =>
            {
                string dir = NewProjectDir();
                var host = new Host();
                using (var form = new ElbeRel.Core.Projects.ProjectManagerForm(new ElbeRel.Core.Projects.Project(host)))
                {
                    form.Show();
                    Find<TextBox>(form, "txtFolder").Text = dir;
                    // An unknown system must be refused with a status message and nothing written
                    // to the host's config.
                    Find<TextBox>(form, "txtCoordSys").Text = "UTM-99S";
                    Find<Button>(form, "btnOk").PerformClick();
                    Assert.StartsWith("Unknown coordinate system", Find<Label>(form, "lblStatus").Text);
                    Assert.Empty(host.Dwg);
                    Find<TextBox>(form, "txtCoordSys").Text = "UTM-23S";
                    Find<Button>(form, "btnOk").PerformClick();
                    Assert.Equal(DialogResult.OK, form.DialogResult);
                }
                // A new Project over the same host reads the value back, so the OK click must have
                // persisted it both through the host and into project.config.
                var p = new ElbeRel.Core.Projects.Project(host);
                Assert.Equal("UTM-23S", p.GetCoordinateSystem(out string from, true));
                Assert.Equal("user set", from);
                Assert.Contains("UTM-23S", File.ReadAllText(Path.Combine(dir, "project.config")));
                // the current alignment's own coordinate system comes first
                p.SetEixoFileName("eixo.cap");
                Assert.Equal("UTM-22S", p.GetCoordinateSystem(out from, true));
                Assert.Equal("alignment", from);
            });
        }

        [Fact]
        public void Project_items_lists_settings_and_alignment_files_and_draws_the_alignment()
        {
            CadHost.CadSession.OnUiThread(() =>
            {
                var host = new Host();
                var p = new ElbeRel.Core.Projects.Project(host);
                p.SetProjectFolder(NewProjectDir());
                p.SetEixoFileName("eixo.cap");
                using (var form = new ElbeRel.Core.Projects.ProjectItemsForm(p))
                {
                    form.Show();
                    // Each row is flattened to its second and third column texts joined by "=", so
                    // label and value can be matched as one string.
                    var rows = Find<ListView>(form, "lvItems").Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text + "=" + i.SubItems[2].Text).ToList();
                    Assert.Contains("Coordinate system=UTM-22S  (alignment)", rows);
                    Assert.Contains(rows, r => r.StartsWith("eixo.cap="));
                    Find<Button>(form, "btnDraw").PerformClick();
                    // Drawn holds the element count handed to DrawCurve, and the sample alignment
                    // has exactly one element.
                    Assert.Equal(1, host.Drawn);
                }
            });
        }
    }
}
