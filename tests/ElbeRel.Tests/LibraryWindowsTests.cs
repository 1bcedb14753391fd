/*
 * Opens library windows directly on the host's UI thread and works their private controls by field
 * name through C, then checks what each window reports or writes. Preference-writing tests go
 * through WithPrefs, which swaps in a temporary preference file and restores the previous path
 * afterwards. The tracing test draws a PNG, traces it into closed regions, and measures its
 * enclosed cell, deleting the file even on failure. The language test invokes the private Load to
 * read what a later session would start with.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ElbeRel.Core;
using ElbeRel.Relative.Editor;
using Geometry;
using Xunit;

namespace ElbeRel.Tests
{
    // Windows of 002 that no command opens yet (geo formats, JSON editor, preferences, event-only dialogs),
    // image tracing, and the relative editor's language.
    [Collection("UserPreferences")]
    public class LibraryWindowsTests
    {
        /// <summary>
        /// Reads a private instance field by name through reflection. A misspelt name makes
        /// GetField return null, and the call fails with a NullReferenceException.
        /// </summary>
        private static T C<T>(object form, string field) =>
            (T)form.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

        private static void WithPrefs(System.Action work)
        {
            // The previous override is kept and restored, not cleared, so a caller's own override
            // survives.
            string old = UserPreferences.OverridePath;
            UserPreferences.OverridePath = Path.Combine(Path.GetTempPath(), "libwin-" + System.Guid.NewGuid().ToString("N") + ".config");
            try { work(); }
            finally { File.Delete(UserPreferences.OverridePath); UserPreferences.OverridePath = old; }
        }

        [Fact]
        public void GeoFormats_CurveInUtm23SToKmlAndGeoJsonBack()
        {
            CadHost.CadSession.OnUiThread(() =>
            {
                // The converter's own check point: (194090.808, 8945993.534) in UTM-23S is lat -9.52391, lon -47.78625.
                var ce = new CurveElement();
                ce.AppendVertXYB(194090.808301573, 8945993.53397955);
                ce.AppendVertXYB(194190.808301573, 8946093.53397955);
                var cv = new Curve(); cv.AddCurveElement(ce);
                using (var f = new ElbeRel.Geo.EntityGeoFormatsForm { InputCurve = cv })
                {
                    f.Show();
                    // Choosing the coordinate system and then KML regenerates txtContent, which
                    // the lines below read.
                    C<ComboBox>(f, "cmbCoordSys").SelectedItem = "UTM-23";
                    C<RadioButton>(f, "rdoKml").Checked = true;
                    string kml = C<TextBox>(f, "txtContent").Text;
                    // Takes the text after the first <coordinates> tag, up to the first comma or
                    // newline. That is the first longitude, since KML lists lon,lat.
                    string first = kml.Split(new[] { "<coordinates>" }, System.StringSplitOptions.None)[1].Trim().Split(new[] { ',', '\n' })[0];
                    Assert.Equal(-47.78625, double.Parse(first, System.Globalization.CultureInfo.InvariantCulture), 4);
                    Assert.Contains("-9.5239", kml);

                    // Reading GeoJSON and pasting it back in text-to-entities mode makes a round
                    // trip through both formats.
                    C<RadioButton>(f, "rdoGeoJson").Checked = true;
                    string geojson = C<TextBox>(f, "txtContent").Text;
                    C<RadioButton>(f, "rdoTextToEnts").Checked = true;
                    C<TextBox>(f, "txtContent").Text = geojson;
                    C<Button>(f, "btnAction").PerformClick();
                    Assert.True(f.ImportRequested);
                    var back = f.ResultCurve.CurveElements[0].Vertices;
                    // Two decimals of tolerance, because the coordinates pass through lat/lon and
                    // back.
                    Assert.Equal(194090.808, back[0].X, 2);
                    Assert.Equal(8946093.534, back[1].Y, 2);
                }
            });
        }

        [Fact]
        public void DrawnPng_TracedIntoClosedCurvesAndItsCellBoxed()
        {
            string png = Path.Combine(Path.GetTempPath(), "libwin-" + System.Guid.NewGuid().ToString("N") + ".png");
            using (var bmp = new Bitmap(100, 80))
            {
                using (var g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.White);
                    // A 40 by 30 black block with a 10 by 10 white square inside forms a ring with
                    // one hole; the ellipse to the right is a separate region with none.
                    g.FillRectangle(Brushes.Black, 10, 10, 40, 30);   // a square ring: hole below
                    g.FillRectangle(Brushes.White, 20, 18, 10, 10);
                    g.FillEllipse(Brushes.Black, 60, 20, 30, 30);
                }
                bmp.Save(png, ImageFormat.Png);
            }
            try
            {
                // TargetWidth equals the bitmap width, so traced coordinates stay in pixels.
                var regions = ElbeRel.Vectorize.ImageTracer.Trace(png, new ElbeRel.Vectorize.TraceOptions { TargetWidth = 100 });
                Assert.Equal(2, regions.Count);
                Assert.All(regions, r => Assert.True(r.Outer.IsClosed()));
                var ring = regions.Single(r => r.Holes.Count == 1);
                ring.Outer.GetBoundingBox(out double xmin, out double xmax, out double ymin, out double ymax, out _, out _);
                // The block covers pixels 10..49 across. Rows 10..39 flip to heights 40..70 in an
                // 80-pixel-high image, giving ymax 70.
                Assert.Equal(10, xmin, 0); Assert.Equal(49, xmax, 0); Assert.Equal(70, ymax, 0);   // image Y flipped
                Assert.True(ring.Holes[0].IsClosed());
                // CapBoxesCv boxes the light cells enclosed by ink: the ring's hole, in 0..1 units.
                var cell = ElbeRel.CapBoxes.CapBoxesCv.Measure(png, ElbeRel.CapBoxes.CapBoxesCv.BoxMode.RawBlobs).Boxes.Single();
                // The hole spans pixels 20..29 of 100 across: x = 20/100 = 0.2, width 10/100 =
                // 0.1.
                Assert.Equal(0.2, cell.X, 2); Assert.Equal(0.1, cell.Width, 2);
            }
            finally { File.Delete(png); }
            // The PNG is already deleted, so tracing the same path must throw
            // FileNotFoundException.
            Assert.Throws<FileNotFoundException>(() => ElbeRel.Vectorize.ImageTracer.Trace(png));
        }

        [Fact]
        public void EditorStrings_LanguageIsKeptInThePreferences()
        {
            WithPrefs(() =>
            {
                // Load is private and static; invoking it reads the stored language from the
                // preference file.
                var load = typeof(EditorStrings).GetMethod("Load", BindingFlags.NonPublic | BindingFlags.Static);
                EditorStrings.Set("en");
                Assert.Equal("Text", EditorStrings.BtnText);
                Assert.Equal("en", load.Invoke(null, null));           // what the next session starts with
                EditorStrings.Set("fr");
                // "fr" gives the Portuguese button text.
                Assert.Equal("Texto", EditorStrings.BtnText);
                UserPreferences.Write(EditorStrings.PrefKey, "xx");
                // An unknown stored code "xx" loads as "pt".
                Assert.Equal("pt", load.Invoke(null, null));
            });
        }

        [Fact]
        public void FormJson_OpensTheEmbeddedStyleInTheJsonEditor()
        {
            CadHost.CadSession.OnUiThread(() =>
            {
                using (var f = new FormJson())
                {
                    f.Show();
                    // button1 opens a JsonEditorForm; Single fails unless exactly one is open.
                    C<Button>(f, "button1").PerformClick();
                    var editor = Application.OpenForms.OfType<JsonEditorForm>().Single();
                    string json = editor.GetJson();
                    editor.Close();
                    // The editor's text must load as a valid style.
                    Assert.True(new ElbeRel.Core.Styles.CapStyleService().LoadFromJson(json).Success);
                }
            });
        }

        [Fact]
        public void Preferences_SaveWritesTheChosenValues()
        {
            CadHost.CadSession.OnUiThread(() => WithPrefs(() =>
            {
                using (var f = new ElbeRel.Config.PreferencesForm())
                {
                    f.Show();
                    C<ComboBox>(f, "cboLanguage").Text = "English";
                    C<CheckBox>(f, "chkModemacro").Checked = true;
                    C<Button>(f, "btnSave").PerformClick();
                    Assert.Equal(DialogResult.OK, f.DialogResult);
                }
                Assert.Equal("English", UserPreferences.Read("Language"));
                // The checkbox state is stored as its bool text, "True".
                Assert.Equal("True", UserPreferences.Read("ElbeRel.Modemacro"));
                // A second form must show the saved language on opening, which shows the values
                // were read back from the file.
                using (var g = new ElbeRel.Config.PreferencesForm())
                    Assert.Equal("English", C<ComboBox>(g, "cboLanguage").Text);
            }));
        }

        [Fact]
        public void EventDialogs_HandTheInputToTheirHost()
        {
            CadHost.CadSession.OnUiThread(() =>
            {
                var got = new List<string>();
                using (var a = new ElbeRel.Blocks.CapAttributesForm())
                {
                    a.Show();
                    a.LoadAttributes(new[] { new KeyValuePair<string, string>("EST", "1+200") });
                    C<DataGridView>(a, "grid").Rows[0].Cells[1].Value = "1+250";
                    // The handler is attached after the grid edit and before the click, so it sees
                    // the edited value 1+250.
                    a.ApplyClicked += (s, e) => got.AddRange(a.ReadValues().Select(kv => kv.Key + "=" + kv.Value));
                    C<Button>(a, "btnApply").PerformClick();
                }
                using (var c = new ElbeRel.Coloring.ColorUtilitiesForm())
                {
                    c.Show();
                    C<ComboBox>(c, "cboScheme").SelectedItem = "Vivid";
                    C<RadioButton>(c, "rdoBgBlack").Checked = true;
                    // The handler records the chosen scheme's colour count and the background: 6
                    // for Vivid on black.
                    c.ColorClicked += (s, e) => got.Add(Geometry.Coloring.ColorScheme.ByName(c.SchemeName).Length + " " + c.Background);
                    C<Button>(c, "btnColor").PerformClick();
                }
                using (var d = new ElbeRel.Utils.CapDataForm())
                {
                    d.Show();
                    d.AttachClicked += (s, e) => got.Add(d.PropertyName + ":" + d.PropertyValue);
                    C<ComboBox>(d, "cboProperty").Text = "EST";
                    // With no value, no AttachClicked is raised, so only one EST entry reaches
                    // got. The second value's surrounding spaces are trimmed to "1+200".
                    C<Button>(d, "btnAttach").PerformClick();          // no value: refused
                    C<ComboBox>(d, "cboValue").Text = " 1+200 ";
                    C<Button>(d, "btnAttach").PerformClick();
                }
                using (var k = new ElbeRel.Config.ConfigAdjustForm())
                {
                    k.Show();
                    C<CheckBox>(k, "chkDisplayPaper").Checked = false;
                    C<Button>(k, "btnOk").PerformClick();
                    // Only the paper option was unchecked, so cursor size stays True and paper is
                    // False.
                    got.Add(k.DialogResult + " " + k.ApplyCursorSize + " " + k.ApplyDisplayPaper);
                }
                // The expected order matches the order the four dialogs were driven.
                Assert.Equal(new[] { "EST=1+250", "6 Black", "EST:1+200", "OK True False" }, got);
            });
        }
    }
}
