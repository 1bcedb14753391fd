/*
 * Checks CapStyleService save, load and validation, the faixa layer-name parser, layer QA, the
 * report preview and the style-migrate command. NewStyleWithLayersAndPset builds the shared
 * fixture that StylesEditorTests also uses. It replaces a new style's default layers with two
 * known ones, one with an index colour and one with an RGB string, and adds one property set
 * holding one real property. The class belongs to the "UserPreferences" collection, so xUnit runs
 * it serially with other classes there; this matters because the last test changes the global
 * preferences path.
 */
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using ElbeRel.Core.Export;
using ElbeRel.Core.Styles;
using Xunit;

namespace ElbeRel.Tests
{
    [Collection("UserPreferences")]
    public class StylesTests
    {
        internal static CapStyle NewStyleWithLayersAndPset(CapStyleService svc)
        {
            var style = svc.CreateNew("ELBEREL_");
            // Take(0).ToList() gives an empty list of the same type, so the fixture's layers sit
            // at indexes 0 and 1.
            style.Layers = style.Layers.Take(0).ToList();
            style.Layers.Add(new LayerEntry { Id = "1", Name = "SINA_VERT_IMP", CapVar = "SINA_VERT_IMP", ColorRaw = 5, Linetype = "Continuous", Plotable = true });
            // ColorRaw takes either an index number or an "r,g,b" string. After loading, both come
            // back as text in Color.
            style.Layers.Add(new LayerEntry { Id = "2", Name = "DEF_MAN", CapVar = "DEF_MAN", ColorRaw = "255,128,0", Linetype = "DEFENSA", Plotable = false });
            style.PropertySets.Add(new PropertySet
            {
                Var = "pset.seguranca.defensa.corpo", Name = "DNIT_DEFENSA_CORPO",
                Properties = new System.Collections.Generic.List<PropertySetItem> { new PropertySetItem { Var = "def.comprimento", Name = "COMP", Type = "real", Default = "0.0" } },
            });
            return style;
        }

        [Fact]
        public void NewStyle_SavesAndLoadsBackEqual()
        {
            var svc = new CapStyleService();
            var style = NewStyleWithLayersAndPset(svc);
            string path = Path.Combine(Path.GetTempPath(), "styles-" + System.Guid.NewGuid() + ".capstyle");

            Assert.True(svc.Save(style, path).Success);
            var loaded = svc.Load(path);

            Assert.True(loaded.Success, string.Join("\n", loaded.Errors ?? new System.Collections.Generic.List<string>()));
            // Comparing the services' JSON of both styles covers every field without listing them
            // one by one.
            Assert.Equal(svc.ToJson(style).Value, svc.ToJson(loaded.Value).Value);
            Assert.Equal("255,128,0", loaded.Value.Layers[1].Color);
            Assert.Equal("5", loaded.Value.Layers[0].Color);
            // The file itself uses the camel-case key propertySets.
            Assert.Contains("\"propertySets\"", File.ReadAllText(path));
        }

        [Fact]
        public void Validation_ReportsBadLayerPsetAndSheetValues()
        {
            var svc = new CapStyleService();
            var style = NewStyleWithLayersAndPset(svc);
            // The added blank layer is the third, so its errors are reported under Layers[2].
            style.Layers.Add(new LayerEntry { Name = " ", Linetype = "" });
            style.PropertySets[0].Properties.Add(new PropertySetItem { Var = "x", Name = "bad name!", Type = "real", Default = "abc" });
            style.PropertySets[0].Properties.Add(new PropertySetItem { Var = "y", Name = "Y", Type = "color" });
            style.SheetDisciplines.Add(new SheetDiscipline { Name = "Sinalização", Suffix = "TOOLONG" });
            style.KmFormat = "km";

            // An invalid style is not saved. Save returns Success false and lists every problem,
            // not only the first.
            var result = svc.Save(style, Path.Combine(Path.GetTempPath(), "never.capstyle"));

            Assert.False(result.Success);
            string all = string.Join("\n", result.Errors);
            Assert.Contains("[Layers[2].Name]", all);
            Assert.Contains("[Layers[2].Linetype]", all);
            Assert.Contains("Name 'bad name!' is invalid", all);
            Assert.Contains("default 'abc' is not compatible with type 'real'", all);
            Assert.Contains("type 'color' is not one of", all);
            // The limit is five characters, and "TOOLONG" has seven.
            Assert.Contains("[SheetDisciplines[0].Suffix] Must be 5 characters or fewer.", all);
            Assert.Contains("[KmFormat]", all);
            // ValidateName returns null for a valid name. Hyphens, underscores and digits pass,
            // but 65 characters exceed the limit of 64.
            Assert.Null(PropertySetItem.ValidateName("DNIT-DEFENSA_1", 64));
            Assert.NotNull(PropertySetItem.ValidateName(new string('a', 65), 64));
        }

        [Fact]
        public void Validation_ChecksDefaultsWhateverTheTypesCase()
        {
            var svc = new CapStyleService();
            var style = NewStyleWithLayersAndPset(svc);
            style.PropertySets[0].Properties.Add(new PropertySetItem { Var = "x", Name = "X", Type = "Real", Default = "abc" });

            var result = svc.Save(style, Path.Combine(Path.GetTempPath(), "never.capstyle"));

            // The real check ignores the case of the type, while the message quotes the type as
            // written.
            Assert.Contains("default 'abc' is not compatible with type 'Real'", string.Join("\n", result.Errors));
        }

        [Fact]
        public void FaixaNames_ReadDeviceTokensAndMaterialAndRefuseOtherLinetypes()
        {
            // CTA20 is read as tacha with cadence 20, and CO10 as cone with cadence 10.
            var c = FaixaLayer.Parse("SINA_HOR_BR_CTA20_LFO3");
            Assert.Equal("tacha/20", c.Tacha + "/" + c.CadenciaTacha);
            var co = FaixaLayer.Parse("SINA_HOR_BR_CO10_LFO3");
            Assert.Equal("cone/10", co.Tacha + "/" + co.CadenciaTacha);
            // Rebuild replaces only the BR token with PR, keeping the rest whether or not a
            // dimension token such as 30x20 follows.
            Assert.Equal("SINA_HOR_PR_30x20_TER+30", FaixaLayer.Rebuild("SINA_HOR_BR_30x20_TER+30", "PR"));
            Assert.Equal("SINA_HOR_PR_TER+30", FaixaLayer.Rebuild("SINA_HOR_BR_TER+30", "PR"));

            // TryParse refuses linetypes outside its grammar, such as CONTINUOUS, and keeps the
            // name of accepted ones.
            Assert.False(FaixaLinetype.TryParse("CONTINUOUS", out _));
            Assert.True(FaixaLinetype.TryParse("TA0", out var ta) && ta.Name == "TA0");
        }

        [Fact]
        public void StyleText_LoadsBooleansAndNumbersAsText()
        {
            // The JSON gives sheetUseWipeOuts as a boolean, and formatoVpGapBetween and the layer
            // colour as numbers.
            var loaded = new CapStyleService().LoadFromJson(
                "{\"name\":\"s\",\"decimalSeparator\":\"Comma\",\"kmFormat\":\"0+000\",\"layerPrefix\":\"P_\",\"placaAttributeHeight\":1.5," +
                "\"sheetUseWipeOuts\":true,\"formatoVpGapBetween\":2,\"layers\":[{\"name\":\"A\",\"linetype\":\"Continuous\",\"color\":3}]}");

            Assert.True(loaded.Success);
            // These values load as their text, "true", "2" and "3", because the style keeps them
            // as strings.
            Assert.Equal("true", loaded.Value.SheetUseWipeOuts);
            Assert.Equal("2", loaded.Value.FormatoVpGapBetween);
            Assert.Equal("3", loaded.Value.Layers[0].Color);
            // The JSON has no layerDomains, yet the loaded style still has some.
            Assert.NotEmpty(loaded.Value.LayerDomains);
        }

        [Fact]
        public void LayerQa_ListsMissingExtraAndDifferentLayers()
        {
            var style = NewStyleWithLayersAndPset(new CapStyleService());
            // The first layer has the prefixed name of a style layer but colour 1 instead of 5.
            // ELBEREL_OLD has the prefix but no style entry, "0" lacks the prefix, and DEF_MAN is
            // absent.
            var drawing = new[]
            {
                new DrawingLayerInfo { Name = "ELBEREL_SINA_VERT_IMP", Color = "1", Linetype = "Continuous", Plottable = true },
                new DrawingLayerInfo { Name = "ELBEREL_OLD", Color = "7", Linetype = "Continuous", Plottable = true },
                new DrawingLayerInfo { Name = "0", Color = "7", Linetype = "Continuous", Plottable = true },
            };

            var issues = new LayerQaService().Compare(style, drawing);

            // A missing layer is reported by its unprefixed style name, and an extra layer by the
            // full drawing name.
            Assert.Contains(issues, i => i.Category == "Missing" && i.Subject == "DEF_MAN");
            Assert.Contains(issues, i => i.Category == "Extra" && i.Subject == "ELBEREL_OLD");
            Assert.Contains(issues, i => i.Category == "Color" && i.Subject == "ELBEREL_SINA_VERT_IMP");
            // Layers without the style's prefix are left out of the comparison.
            Assert.DoesNotContain(issues, i => i.Subject == "0");
            // An empty drawing yields a single Drawing issue rather than one Missing issue per
            // style layer.
            Assert.Equal("Drawing", new LayerQaService().Compare(style, new DrawingLayerInfo[0]).Single().Category);
        }

        [Fact]
        public void ReportPreview_WritesFilledCopyOfTemplate()
        {
            string dir = Path.Combine(Path.GetTempPath(), "preview-" + System.Guid.NewGuid());
            Directory.CreateDirectory(dir);
            string template = Path.Combine(dir, "rel.xlsx");
            // The template has one sheet with one header cell, A1 = "Código".
            using (var wb = new XLWorkbook()) { wb.AddWorksheet("R").Cell(1, 1).Value = "Código"; wb.SaveAs(template); }

            // The preview writes rel_preview.xlsx next to the template. The header row keeps A1
            // and gets "pos.km" in B1, and the rows below are filled with bracketed placeholders.
            var result = new ReportPreviewService().Preview("rel.xlsx", 2, new System.Collections.Generic.List<string> { "placa.codigo", "pos.km" }, dir);

            Assert.True(result.Success, string.Join("\n", result.Errors ?? new System.Collections.Generic.List<string>()));

            using (var wb = new XLWorkbook(Path.Combine(dir, "rel_preview.xlsx")))
            {
                var ws = wb.Worksheet(1);
                Assert.Equal("Código", ws.Cell(1, 1).GetString());
                Assert.Equal("pos.km", ws.Cell(1, 2).GetString());
                Assert.Equal("[placa.codigo]", ws.Cell(2, 1).GetString());
                // B6 holding "[pos.km]" shows the placeholders reach at least row 6.
                Assert.Equal("[pos.km]", ws.Cell(6, 2).GetString());
            }
            // Only the .xlsx preview is written, and no macro-enabled copy appears.
            Assert.False(File.Exists(Path.Combine(dir, "rel_preview.xlsm")));
        }

        [Fact]
        public void StyleMigrate_BringsTheDrawingsLayersToTheSavedStyle_FileOrCloud()
        {
            string path = Path.Combine(Path.GetTempPath(), "migrate-" + System.Guid.NewGuid().ToString("N") + ".capstyle");
            // The embedded sample style is copied to a temp file so the command can read it from a
            // path.
            using (var s = typeof(CapStyle).Assembly.GetManifestResourceStream("ElbeRel.sample.capstyle"))
            using (var f = File.Create(path)) s.CopyTo(f);
            // The dash form of the command takes the path on the command line. The existing layer
            // ELBEREL_SINA_HORIZ is changed to colour 2, and the style's ELBEREL_SINA_VERT_IMP
            // appears with colour 5.
            string t = CadHost.CadSession.RunScript(new[] { typeof(ElbeRel.Ares.AresStyleCommands).Assembly },
                new[] { "LAYER ELBEREL_SINA_HORIZ", "-ELBEREL_STYLE_MIGRATE " + path, "LAYERS" });
            Assert.Contains("ELBEREL_SINA_HORIZ  colour 2", t);
            Assert.Contains("ELBEREL_SINA_VERT_IMP  colour 5", t);

            // the editor's "Aplicar online em DWG" queues -ELBEREL_SETSTYLE with the cloud style's name
            StylesEditorTests.UseStyleApi();
            Assert.True(new OnlineStyleService().SaveToCloud("dois", File.ReadAllText(path)).Success);
            // With the file deleted, the second run can only get the style from the cloud.
            File.Delete(path);
            // The editor is refreshed, "dois" is selected in the online list, and the apply-online
            // button is clicked before the layers are listed.
            t = CadHost.CadSession.RunScript(new[] { typeof(ElbeRel.Ares.AresStyleCommands).Assembly }, new[] { "ELBEREL_CAPSTYLE_EDITOR",
                "@click Refresh", "@set lvOnline dois", "@click Aplicar online em DWG", "LAYERS", "@close" });
            Assert.Contains("ELBEREL_SINA_VERT_IMP  colour 5", t);
        }
    }
}
