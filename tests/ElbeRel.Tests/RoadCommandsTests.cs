/*
 * Runs the road commands through the scripted CAD session on small drawings and checks the LIST,
 * LAYERS and message text. It then calls the helpers directly on a Database: curve conversion
 * between CurveElement and Polyline, and layer naming and creation. Each instance creates a temp
 * folder and clears the licence flag. Dispose restores the flag, resets the preferences path that
 * the productivity test sets, and deletes the folder.
 */
using System;
using System.IO;
using ElbeRel.Ares;
using ElbeRel.Core;
using Geometry;
using Teigha.DatabaseServices;
using Xunit;

namespace ElbeRel.Tests
{
    /// <summary>The ARES road commands typed at the host stand-in on small PLINE drawings, and the adapter rules they rest on.</summary>
    [Collection("UserPreferences")]
    public class RoadCommandsTests : IDisposable
    {
        /// <summary>
        /// The alignment is a straight run to 200,0, an arc, a straight run up x 250, a second arc
        /// and a last straight. In a polyline, bulge is tan(sweep/4), so 0.414214 gives a 90° arc
        /// of radius 50 and 0.176327 gives a 40° arc.
        /// </summary>
        private const string Eixo = "PLINE 0,0 200,0,0.414214 250,50 250,250,0.176327 226.6044,314.2788 130.1865,429.1851";
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "elberel-road-" + Guid.NewGuid().ToString("N"));

        public RoadCommandsTests()
        {
            Directory.CreateDirectory(_dir);
            AresLicense.EnforceLicensing = false;
        }

        public void Dispose()
        {
            AresLicense.EnforceLicensing = true;
            UserPreferences.OverridePath = null;
            Directory.Delete(_dir, true);
        }

        private static string Run(params string[] lines) =>
            CadHost.CadSession.RunScript(new[] { typeof(AresLicense).Assembly }, lines);

        [Fact]
        public void Consolidado_draws_the_overlap_on_LFO3_and_the_single_side_on_LFO4()
        {
            var t = Run("PLINE 0,0 200,0", "PLINE 20,3 120,3", "PLINE 80,-3 180,-3", "ELBEREL_CONSOLIDADO_PROIBE",
                "@click Overlap → LFO-3 (both directions)", "@click Run", "1C", "1D 1E",
                "@click Exactly one → LFO-4 (single direction)", "@click Run", "1C", "1D 1E", "@click Close", "LIST", "LAYERS");
            Assert.Contains("layer LFO-3  colour BYLAYER  open\n    vertex 0: 80,0\n    vertex 1: 120,0", t);
            Assert.Contains("layer LFO-4  colour BYLAYER  open\n    vertex 0: 20,0\n    vertex 1: 80,0", t);
            Assert.Contains("layer LFO-4  colour BYLAYER  open\n    vertex 0: 120,0\n    vertex 1: 180,0", t);
            // LAYERS must show LFO-3 created with colour 6 and lineweight 060.
            Assert.Contains("LFO-3  colour 6  linetype Continuous  lineweight LineWeight060", t);
        }

        [Fact]
        public void Curvas_draws_each_signable_curve_on_its_class_layer()
        {
            // The 90° arc is listed on ELBEREL_CURVA_ACENTUADA with colour 1, and the 40° arc on
            // ELBEREL_CURVA_SINALIZAVEL with colour 2, each with width 10.
            var t = Run(Eixo, "ELBEREL_CURVAS_PROIBICOES", "@click OK", "1C", "LIST");
            Assert.Contains("layer ELBEREL_CURVA_ACENTUADA  colour 1  open  width 10\n    vertex 0: 200,0  bulge 0.414214\n    vertex 1: 250,50", t);
            Assert.Contains("layer ELBEREL_CURVA_SINALIZAVEL  colour 2  open  width 10\n    vertex 0: 250,250  bulge 0.176327", t);
        }

        [Fact]
        public void Gabarito_draws_the_no_passing_zones_per_direction()
        {
            // The prompts are answered with 1C, 100, 5, 0, Offset, 3.5 and Both. The 100 reappears
            // in the layer names, and the two directions get colours 3 and 5.
            var t = Run(Eixo, "ELBEREL_GABARITO_HORIZONTAL", "1C", "100", "5", "0", "Offset", "3.5", "Both", "LAYERS");
            Assert.Contains("4 no-passing segment(s) drawn.", t);
            Assert.Contains("ALIGNMENT_CRES_VISIBILITY_100  colour 3", t);
            Assert.Contains("ALIGNMENT_DECR_VISIBILITY_100  colour 5", t);
        }

        [Fact]
        public void Contraste_draws_black_ribbons_and_a_hatch_behind_the_markings()
        {
            var t = Run("PLINE 0,0 30,0", "PLINE 0,5 3,5 3,8 0,8 close", "ELBEREL_PRETO_CONTRASTE", "0.1", "No", "0", "all", "LIST");
            Assert.Contains("1 stripe(s) + 1 area(s) drawn on \"SINA_HOR_PRETA\".", t);
            int ribbon = t.IndexOf("layer SINA_HOR_PRETA  colour BYLAYER  open  width 0.2", StringComparison.Ordinal);
            int hatch = t.IndexOf("pattern SOLID, 1 loop(s)", StringComparison.Ordinal);
            int marking = t.IndexOf("Polyline  handle 1C", t.IndexOf("Command: LIST", StringComparison.Ordinal), StringComparison.Ordinal);
            // The order in the listing is checked: the ribbon first, then the SOLID hatch, then
            // the marking 1C. The search for the marking starts at the LIST, and ribbon > 0
            // requires that the ribbon text was found.
            Assert.True(ribbon > 0 && hatch > ribbon && marking > hatch, t);
        }

        [Fact]
        public void Block_batch_inserts_rows_with_attributes_and_lists_the_bad_rows()
        {
            // Grid rows are separated by | and cells by ;. Columns A to D map to block, X, Y and
            // the NOME attribute. Row 1 is valid, row 2 has a non-numeric X, and row 3 names a
            // block that does not exist.
            var t = Run("ATTDEF NOME SIGN 0,0", "PLINE -1,-1 1,-1 1,1 -1,1 close", "BLOCK PLACA 0,0 all", "ELBEREL_BLOCK_BATCH_INSERT",
                "@set grid PLACA;10;20;R-1|PLACA;x;5;R-2|NOPE;1;1;A-3", "@set cboBlock A", "@set cboX B", "@set cboY C",
                "@set gridAtts NOME;D", "@click Insert", "@close", "LIST");
            Assert.Contains("block PLACA at 10,20 rotation 0 scale 1\n    attribute NOME = R-1", t);
            Assert.Contains("row 2: coordinates \"x\" / \"5\" are not numbers", t);
            Assert.Contains("row 3: block \"NOPE\" not found (drawing/project/Support)", t);
        }

        [Fact]
        public void Road_item_batch_places_blocks_by_station_offset_and_side()
        {
            // The axis 1C runs along x 0 to 100. Rows give block, station, offset, side and the
            // EST value. Side D puts the block on -Y (20,-5), side E puts it on +Y (40,3), and
            // station 150 lies beyond the axis end and is reported.
            var t = Run("PLINE 0,0 100,0", "ATTDEF EST 0 0,0", "PLINE -1,-1 1,-1 1,1 -1,1 close", "BLOCK", "MARCO", "0,0", "1D 1E",
                "ELBEREL_ROAD_ITEM_BATCH_INSERT", "@set grid MARCO;20;5;D;20|MARCO;40;3;E;40|MARCO;150;0;D;150",
                "@set cboBlock A", "@set cboStation B", "@set cboOffset C", "@set cboLado D", "@set cboUnit m",
                "@set gridAtts EST;E", "@click Insert", "1C", "@close", "LIST");
            Assert.Contains("block MARCO at 20,-5 rotation 0 scale 1\n    attribute EST = 20", t);
            Assert.Contains("block MARCO at 40,3 rotation 0 scale 1", t);
            Assert.Contains("row 3: station 150 is outside the alignment (0 … 100)", t);
        }

        [Fact]
        public void Road_item_batch_keeps_coordinates_mode_when_X_Y_is_picked()
        {
            // Clicking X / Y after the mode must keep columns B and C as coordinates, so the block
            // lands at 10,20.
            var t = Run("PLINE -1,-1 1,-1 1,1 -1,1 close", "BLOCK", "MARCO", "0,0", "1C",
                "ELBEREL_ROAD_ITEM_BATCH_INSERT", "@set grid MARCO;10;20", "@set cboBlock A", "@click Coordinates:",
                "@click X / Y", "@set cboX B", "@set cboY C", "@click Insert", "@close", "LIST");
            Assert.Contains("block MARCO at 10,20 rotation 0 scale 1", t);
        }

        [Fact]
        public void Insert_road_item_takes_the_block_from_the_library_and_places_it_along_the_eixo()
        {
            Directory.CreateDirectory(Path.Combine(_dir, "lib", "sinais"));
            File.WriteAllBytes(Path.Combine(_dir, "lib", "sinais", "R-1.dwg"), new byte[64]);
            // The project points at the temp folder and at the library that holds sinais/R-1.dwg.
            // The picked point 30,7 projects to station 30 on the axis, and the block lands 4 from
            // it on the +Y side.
            var t = Run("PLINE 0,0 100,0", "ELBEREL_PROJECT_CONFIG", "@set txtFolder " + _dir, "@set txtLibrary " + Path.Combine(_dir, "lib"),
                "@click OK", "ELBEREL_INSERT_ROAD_ITEM", "@set txtItem R-1", "@set comboMode Estação a partir de ponto",
                "@set txtAfastamento 4", "@set comboLado Esquerdo", "@click btnInsert", "1C", "30,7", "LIST");
            Assert.Contains("Inserted. (handle", t);
            Assert.Contains("block R-1 at 30,4 rotation 0 scale 1", t);
        }

        [Fact]
        public void Productivity_shows_the_pgp_table_with_the_MNL_comments_and_activates_the_support_folder()
        {
            UserPreferences.OverridePath = Path.Combine(_dir, "elberel.config");
            Directory.CreateDirectory(Path.Combine(_dir, "Support"));
            // Only aliases after the ";;;ELBEREL" line count, so "L, *LINE" is left out.
            // ";Measuring" starts a section that is printed in upper case.
            File.WriteAllText(Path.Combine(_dir, "Support", "acad.pgp"),
                "L, *LINE\n;;;ELBEREL\n;Measuring\nSA, *ELBEREL_DIST\nCC, *ELBEREL_CONSOLIDADO_PROIBE\n");
            // The MNL comment line just before a defun gives SA its description. CC has none, so
            // it shows its command name instead.
            File.WriteAllText(Path.Combine(_dir, "ELBEREL.MNL"), ";Distance along the eixo\n(defun c:ELBEREL_DIST () (princ))\n");
            var t = Run("ELBEREL_PRODUCTIVITY", "@click Activate", "@click Close");
            Assert.Contains("=== MEASURING ===\n  SA\tDistance along the eixo\n  CC\tELBEREL_CONSOLIDADO_PROIBE", t.Replace("\r", ""));
            // ELBEREL_ is removed before the search, so any LINE found can only come from outside
            // ELBEREL command names.
            Assert.DoesNotContain("LINE", t.Substring(t.IndexOf("ELBEREL PGP", StringComparison.Ordinal)).Replace("ELBEREL_", ""));
            var prefs = (Teigha.ApplicationServices.PreferencesStandIn)Teigha.ApplicationServices.Application.Preferences;
            // Activate must put the Support folder at the start of the host's support path.
            Assert.StartsWith(Path.Combine(_dir, "Support"), prefs.Files.SupportPath);
        }

        [Fact]
        public void Curve_elements_and_polylines_keep_vertices_bulges_and_closure_both_ways()
        {
            var db = new Database();
            var ce = new CurveElement();
            // The last vertex repeats the first, so AppendTo makes a closed polyline of 3
            // vertices. Reading it back restores the repeated vertex with bulge 0.
            ce.AppendVertXYB(0, 0, 0.5);
            ce.AppendVertXYB(10, 0, 0);
            ce.AppendVertXYB(10, 10, -0.25);
            ce.AppendVertXYB(0, 0);
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var ms = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                var id = AresCurveConvert.AppendTo(ce, ms, tr);
                var pl = (Polyline)tr.GetObject(id, OpenMode.ForRead);
                Assert.True(pl.Closed);
                Assert.Equal(3, pl.NumberOfVertices);
                Assert.Equal(-0.25, pl.GetBulgeAt(2));
                var back = AresCurveConvert.FromObjectId(id, tr);
                Assert.Equal(new[] { 0.0, 10, 10, 0 }, back.Vertices.ConvertAll(v => v.X));
                Assert.Equal(new[] { 0.5, 0, -0.25, 0 }, back.Vertices.ConvertAll(v => v.B));

                // A quarter arc of radius 5 from 0 to π/2 becomes one bulged vertex, with bulge
                // tan(π/8), ending at (0,5). Text has no curve form, so it converts to null.
                var arc = new Arc(new Teigha.Geometry.Point3d(0, 0, 0), 5, 0, Math.PI / 2);
                var arcId = ms.AppendEntity(arc);
                var fromArc = AresCurveConvert.FromObjectId(arcId, tr);
                Assert.Equal(Math.Tan(Math.PI / 8), fromArc.Vertices[0].B, 9);
                Assert.Equal(5, fromArc.Vertices[1].Y, 9);
                Assert.Null(AresCurveConvert.FromObjectId(ms.AppendEntity(new DBText()), tr));
            }
        }

        [Fact]
        public void Layer_names_are_sanitized_and_new_layers_get_their_colour_lineweight_and_faixa_linetype()
        {
            // Sanitize trims spaces, turns a comma into a dot, and removes <>/\":;?*|=`
            // characters. A name with nothing left becomes "0".
            Assert.Equal("VISIBILITY_150.5", AresLayers.Sanitize(" VISIBILITY_150,5 "));
            Assert.Equal("AB", AresLayers.Sanitize("A<>/\\\":;?*|=`B"));
            Assert.Equal("0", AresLayers.Sanitize("?*"));
            var db = new Database();
            using (var tr = db.TransactionManager.StartTransaction())
            {
                Assert.Equal("LFO.3", AresLayers.Ensure(db, tr, "LFO,3", 6, LineWeight.LineWeight060));
                var lt = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
                var layer = (LayerTableRecord)tr.GetObject(lt["LFO.3"], OpenMode.ForRead);
                Assert.Equal(6, layer.Color.ColorIndex);
                Assert.Equal(LineWeight.LineWeight060, layer.LineWeight);
                // When the layer already exists, Ensure returns its name and leaves colour 6 in
                // place; the colour 1 passed here is not applied.
                Assert.Equal("LFO.3", AresLayers.Ensure(db, tr, "LFO.3", 1));
                Assert.Equal(6, layer.Color.ColorIndex);

                // A faixa layer is created with colour 250 and a linetype named 20x5, the last
                // part of the layer name.
                Assert.Equal("SINA_HOR_PR_20x5", AresFaixaLayer.Ensure(db, tr, "SINA_HOR_PR_20x5"));
                var faixa = (LayerTableRecord)tr.GetObject(lt["SINA_HOR_PR_20x5"], OpenMode.ForRead);
                Assert.Equal(250, faixa.Color.ColorIndex);
                Assert.Equal("20x5", ((LinetypeTableRecord)tr.GetObject(faixa.LinetypeObjectId, OpenMode.ForRead)).Name);
            }
        }
    }
}
