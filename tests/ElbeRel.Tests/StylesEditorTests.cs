/*
 * Drives the style editor MainFormSingle on the host's UI thread by invoking its private click
 * handlers and reading its private fields through reflection. FakeApplier stands in for the
 * drawing side and records what gets applied. UseStyleApi starts the stub style API server on a
 * free loopback port with its own data folder, then points a fresh temp preferences file at it, so
 * cloud save, list and load run against a local server. Tests that need confirmations replace the
 * static ElbeRelDialog.ModalShower so every dialog clicks its accept button once shown.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ElbeRel.Core;
using ElbeRel.Core.Styles;
using Xunit;

namespace ElbeRel.Tests
{
    // The CapStyle editor (ELBEREL_CAPSTYLE_EDITOR) through its buttons' handlers, with a recording host.
    public class StylesEditorTests
    {
        /// <summary>
        /// Applied keeps the last applied path and AppliedCount counts the calls, so a double apply
        /// is visible. Layers is the list that ReadDrawingLayers hands to the layer QA. The pick
        /// and read members return null or empty, so paths that need a picked point, colour or
        /// config item get nothing.
        /// </summary>
        private class FakeApplier : IStyleApplier
        {
            public string Applied;
            public int AppliedCount;
            public List<DrawingLayerInfo> Layers = new List<DrawingLayerInfo>();
            public void ApplyStyleToDrawing(string filePath) { Applied = filePath; AppliedCount++; }
            public IReadOnlyList<DrawingLayerInfo> ReadDrawingLayers() => Layers;
            public void MigrateStyle(string styleInputName) { }
            public string CurrentDrawingName => "test.dwg";
            public (double X, double Y)? PickPoint(string prompt) => null;
            public AcColor PickColor(int currentColorIndex) => null;
            public string ReadDwgConfigItem(string key) => null;
            public void InstallPSets(string capstylePath) { }
            public List<PropertySet> ReadDwgPropertySets() => new List<PropertySet>();
            public void OpenPsetManager() { }
        }

        /// <summary>
        /// If the handler is renamed, GetMethod returns null and Invoke throws, so the test fails
        /// rather than skipping the step. An overloaded name would make GetMethod throw
        /// AmbiguousMatchException.
        /// </summary>
        private static object Call(Form f, string method, params object[] args) =>
            typeof(MainFormSingle).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, args);
        private static object Field(Form f, string name) =>
            typeof(MainFormSingle).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
        private static void SetField(Form f, string name, object v) =>
            typeof(MainFormSingle).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(f, v);

        // The style API stand-in on a free port, with the settings pointing at it.
        internal static void UseStyleApi()
        {
            // Binding to port 0 lets the OS choose a free port.
            var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            // The listener is stopped straight away and only its number is kept, so the stub
            // server can bind that port itself.
            l.Start(); int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port; l.Stop();
            // A GUID-named root per call keeps stored styles apart, which lets a list see only the
            // styles that this test saved.
            string data = Path.Combine(Path.GetTempPath(), "styleapi-" + System.Guid.NewGuid());
            Stubs.Servers.StyleApiServer.Root = data;
            Stubs.Servers.Program.Start(port);
            // Each call writes a new preferences file, so the URL and user set here replace
            // whatever an earlier test configured.
            UserPreferences.OverridePath = Path.Combine(Path.GetTempPath(), "styles-" + System.Guid.NewGuid() + ".config");
            UserPreferences.Write("ElbeRel.StyleApiUrl", "http://127.0.0.1:" + port + "/styleapi");
            UserPreferences.Write("ElbeRel.User", "ana");
        }

        [Fact]
        public void Editor_NewSaveOpenQaApply()
        {
            // The form and its controls are created and driven inside the host's UI-thread
            // callback.
            CadHost.CadSession.OnUiThread(() =>
            {
                // Every ElbeRel dialog is answered with its first button (OK / Yes).
                ElbeRelDialog.ModalShower = d => { d.Shown += (s, e) => ((Button)d.AcceptButton).PerformClick(); d.ShowDialog(); return true; };
                // The style API is prepared before the form is built, so anything the form reads
                // from preferences sees the stub's URL.
                UseStyleApi();
                var applier = new FakeApplier();
                string path = Path.Combine(Path.GetTempPath(), "editor-" + System.Guid.NewGuid() + ".capstyle");
                using (var form = new MainFormSingle(applier))
                {
                    form.Show();
                    Call(form, "btnNew_Click", null, System.EventArgs.Empty);
                    var style = (CapStyle)Field(form, "_style");
                    // A new style starts with the layer prefix "ELBEREL_".
                    Assert.Equal("ELBEREL_", style.LayerPrefix);

                    ((TextBox)form.Controls.Find("txtKmFormat", true)[0]).Text = "0+00";
                    // Changing a bound text box marks the form dirty; no explicit save state is
                    // set here.
                    Assert.True((bool)Field(form, "_isDirty"));

                    // With _currentFilePath set directly, btnSave_Click writes to this path, as
                    // the File.Exists check confirms.
                    SetField(form, "_currentFilePath", path);
                    Call(form, "btnSave_Click", null, System.EventArgs.Empty);
                    Assert.True(File.Exists(path));
                    Assert.Equal(path, applier.Applied);       // "apply to the drawing now?" answered Yes
                    // Reloading through a separate CapStyleService shows that the typed km format
                    // reached the file itself.
                    Assert.Equal("0+00", new CapStyleService().Load(path).Value.KmFormat);

                    Call(form, "LoadFile", path);
                    // LoadFile replaces _style, so the layer count is compared with the reference
                    // taken before saving.
                    Assert.Equal(style.Layers.Count, ((CapStyle)Field(form, "_style")).Layers.Count);

                    // This drawing layer has colour 6 and is not plottable. The QA status must
                    // then report warnings.
                    applier.Layers.Add(new DrawingLayerInfo { Name = "ELBEREL_EIXO", Color = "6", Linetype = "Continuous", Plottable = false });
                    // The QA handler opens LayerQaResultsDialog. A WinForms Timer ticks on the
                    // same UI thread, closing any open results dialog every 300 ms so that
                    // btnLayerQa_Click returns.
                    var t = new Timer { Interval = 300 };
                    // ToList copies OpenForms first, because closing a form changes that
                    // collection during enumeration.
                    t.Tick += (s, e) => { foreach (var d in Application.OpenForms.OfType<Core.Styles.Forms.LayerQaResultsDialog>().ToList()) d.Close(); };
                    t.Start();
                    Call(form, "btnLayerQa_Click", null, System.EventArgs.Empty);
                    t.Stop();
                    string status = form.Controls.Find("lblStatus", true)[0].Text;
                    Assert.StartsWith("QA de camadas", status);
                    Assert.Contains("aviso(s)", status);
                }
            });
        }

        [Fact]
        public void Editor_ApplyingAnUnsavedStyleSavesAndAppliesItOnce()
        {
            CadHost.CadSession.OnUiThread(() =>
            {
                ElbeRelDialog.ModalShower = d => { d.Shown += (s, e) => ((Button)d.AcceptButton).PerformClick(); d.ShowDialog(); return true; };
                UseStyleApi();
                var applier = new FakeApplier();
                string path = Path.Combine(Path.GetTempPath(), "apply-" + System.Guid.NewGuid() + ".capstyle");
                using (var form = new MainFormSingle(applier))
                {
                    form.Show();
                    Call(form, "btnNew_Click", null, System.EventArgs.Empty);
                    ((TextBox)form.Controls.Find("txtKmFormat", true)[0]).Text = "0+00";
                    SetField(form, "_currentFilePath", path);

                    // Applying a dirty style that has a path but was never saved must save it to
                    // that path and apply it.
                    Call(form, "btnApplyToDwg_Click", null, System.EventArgs.Empty);

                    Assert.True(File.Exists(path));
                    // Exactly one apply is required, even though saving is part of this path and
                    // the shower answers Yes to every prompt.
                    Assert.Equal(1, applier.AppliedCount);
                }
            });
        }

        [Fact]
        public void Editor_TabsKeepTheirEntriesWhole()
        {
            CadHost.CadSession.OnUiThread(() =>
            {
                UseStyleApi();
                using (var form = new MainFormSingle(new FakeApplier()))
                {
                    form.Show();
                    Call(form, "btnNew_Click", null, System.EventArgs.Empty);
                    var style = (CapStyle)Field(form, "_style");

                    // Formatos: a repeated title-block key and a rename onto another format's key
                    Call(form, "f_btnAdd_Click", null, System.EventArgs.Empty);
                    // Two adds create NewFormat1 and NewFormat2. The key box and overrides grid
                    // then edit the second, which the assertion on NewFormat2 confirms.
                    Call(form, "f_btnAdd_Click", null, System.EventArgs.Empty);
                    var overrides = (DataGridView)form.Controls.Find("dgvTitleOverrides", true)[0];
                    // Two rows share the key TITULO. Only the later value, "b", must survive.
                    overrides.Rows.Add("TITULO", "a");
                    overrides.Rows.Add("TITULO", "b");
                    ((TextBox)form.Controls.Find("txtKey", true)[0]).Text = "NewFormat1";
                    // CollectFormatos copies the tab's controls into style.Formato, and the
                    // asserts read that result.
                    form.CollectFormatos(style);
                    Assert.Equal(new[] { "NewFormat1", "NewFormat2" }, style.Formato.Keys.OrderBy(k => k));
                    Assert.Equal("b", style.Formato["NewFormat2"].TitleBlockAttributes["TITULO"].Value);

                    // Reports: reloading a report while a filter is typed lists each column once
                    var filter = (TextBox)form.Controls.Find("r_txtFilter", true)[0];
                    var available = (ListView)form.Controls.Find("r_lvAvailable", true)[0];
                    // The filter is typed before the report loads. Reloading with an active filter
                    // must not add a column twice.
                    filter.Text = "placa";
                    Call(form, "LoadReport", "Vertical");
                    var names = available.Items.Cast<ListViewItem>().Select(i => i.Text).ToList();
                    Assert.NotEmpty(names);
                    // Equal counts before and after Distinct prove no name is repeated.
                    Assert.Equal(names.Distinct().Count(), names.Count);

                    // Cloud list: refreshing while a filter is typed lists each style once
                    Assert.True(new OnlineStyleService().SaveToCloud("dois", new CapStyleService().SerializeToJson(style)).Success);
                    ((TextBox)form.Controls.Find("txtOnlineFilter", true)[0]).Text = "do";
                    Call(form, "btnRefresh_Click", null, System.EventArgs.Empty);
                    // Refreshing with the filter typed must show "dois" exactly once.
                    Assert.Single(((ListView)form.Controls.Find("lvOnline", true)[0]).Items);

                    // Layers: a cell edited before the filter is typed reaches its layer
                    var layerGrid = (DataGridView)form.Controls.Find("l_dgv", true)[0];
                    // Each row's Tag holds its LayerEntry, so the edit can be checked on the
                    // object itself.
                    var first = (LayerEntry)layerGrid.Rows[0].Tag;
                    layerGrid.Rows[0].Cells["Description"].Value = "editada";
                    ((TextBox)form.Controls.Find("l_txtFilter", true)[0]).Text = "zz";
                    Assert.Equal("editada", first.Description);

                    // Property sets: moving a row up below a row with no Var moves that row
                    var data = (Dictionary<string, List<MainFormSingle.PsetPropertyItem>>)Field(form, "_psetData");
                    // Key "x" gets three properties whose Vars are a, b and c and whose Names are
                    // A, B and C.
                    data["x"] = new[] { "a", "b", "c" }.Select(v => new MainFormSingle.PsetPropertyItem { Var = v, Name = v.ToUpper(), Type = "text", Default = "" }).ToList();
                    SetField(form, "_currentPsetKey", "x");
                    // PsetLoadType fills dgvProperties from _psetData["x"], so rows 0 to 2 are a,
                    // b and c.
                    Call(form, "PsetLoadType", "x");
                    var grid = (DataGridView)form.Controls.Find("dgvProperties", true)[0];
                    // Clearing the first row's Var leaves b and c as the only rows with a Var.
                    grid.Rows[0].Cells["colVar"].Value = "";
                    grid.ClearSelection();
                    grid.Rows[2].Selected = true;
                    Call(form, "btnPsetUp_Click", null, System.EventArgs.Empty);
                    // After moving row c up, the data holds two items, c before b. The row whose
                    // Var was cleared is no longer in the list.
                    Assert.Equal(new[] { "c", "b" }, data["x"].Select(i => i.Var));
                }
            });
        }

        [Fact]
        public void CloudStyle_SaveListLoadThroughStyleApi()
        {
            // This test needs no form, so it calls the style services directly against the stub
            // server.
            UseStyleApi();
            var svc = new CapStyleService();
            var style = StylesTests.NewStyleWithLayersAndPset(svc);
            var online = new OnlineStyleService();

            Assert.True(online.SaveToCloud("obra1", svc.SerializeToJson(style), "user").Success);
            // The list for "user" shows the style it saved, while the list for "elberel" is empty,
            // so lists are kept per owner.
            Assert.Equal(new[] { "obra1" }, online.GetList("user").Value);
            Assert.Empty(online.GetList("elberel").Value);
            var loaded = online.LoadByName("obra1", svc, ElbeRel.Core.Styles.Server.GetAtributLocalizacao);

            Assert.True(loaded.Success, string.Join("\n", loaded.Errors ?? new List<string>()));
            // Comparing the services' JSON of both styles checks that the load through the API is
            // complete.
            Assert.Equal(svc.ToJson(style).Value, svc.ToJson(loaded.Value).Value);
            // Loading a name that was never saved fails instead of returning an empty style.
            Assert.False(online.LoadByName("other", svc, "ana").Success);
        }
    }
}
