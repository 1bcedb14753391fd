/*
 * Exercises the curve assistant and the divider in two ways. In the first, scripted commands go
 * through CadSession.RunScript, where "@click", "@set" and "@close" lines drive the window and
 * LIST prints the resulting entities. In the second, the controllers are called directly on a
 * fresh drawing with their real forms. The constructor points user preferences at a temporary file
 * and turns licence enforcement off; Dispose restores both, resets editor input and deletes the
 * folder. These are shared statics, hence the UserPreferences collection. Prompts are answered
 * with entity handles: 1C is the first entity drawn, 1D the second.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ElbeRel.Ares;
using ElbeRel.Core;
using ElbeRel.CurveAssistant;
using ElbeRel.Divider;
using Teigha.ApplicationServices;
using Teigha.DatabaseServices;
using Teigha.EditorInput;
using Teigha.Geometry;
using Xunit;
using CadApp = Teigha.ApplicationServices.Application;

namespace ElbeRel.Tests
{
    /// <summary>ELBEREL_CURVE_ASSISTANT and ELBEREL_DIVIDER: the commands through the host stand-in, and their
    /// controllers driven directly with the stand-in's document and the real windows on the UI thread.</summary>
    [Collection("UserPreferences")]
    public class CurveAssistantDividerTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "elberel-cadiv-" + Guid.NewGuid().ToString("N"));

        public CurveAssistantDividerTests()
        {
            Directory.CreateDirectory(_dir);
            UserPreferences.OverridePath = Path.Combine(_dir, "ElbeRel.config");
            AresLicense.EnforceLicensing = false;
        }

        public void Dispose()
        {
            AresLicense.EnforceLicensing = true;
            UserPreferences.OverridePath = null;
            // Every later prompt is answered with null, so no queued answer leaks into the next
            // test.
            Editor.Input = prompt => null;
            Directory.Delete(_dir, true);
        }

        private static string Run(params string[] lines) =>
            CadHost.CadSession.RunScript(new[] { typeof(AresLicense).Assembly }, lines);

        [Fact]
        public void CurveAssistant_window_changes_a_vertex_radius_and_makes_a_corner_tangent()
        {
            // The first polyline has a square corner at 100,0. The second has a bulge 0.5 arc from
            // 90,0 to 100,20. Radius 20 and then 30 is applied to the first, and the second's
            // existing arc is made tangent.
            var t = Run("PLINE 0,0 100,0 100,100 200,100", "PLINE 0,0 90,0,0.5 100,20 100,100", "ELBEREL_CURVE_ASSISTANT",
                "@click Select curve", "1C", "@set numVertex 1", "@set txtRadius 20", "@click Apply radius",
                "@set txtRadius 30", "@click Apply radius",
                "@click Select curve", "1D", "@set numVertex 1", "@click Make tangent", "@close", "LIST");
            // Radius 30 at a 90° corner puts the tangent points 30 from the corner, at 70,0 and
            // 100,30, with quarter-arc bulge tan(90°/4) = 0.414214. The second arc has chord √500
            // ≈ 22.36 and angle 4·atan(0.5) ≈ 106.26°, so its radius is 22.36 / (2·sin 53.13°) ≈
            // 13.975425. Kept tangent at the square corner, that radius gives 100 − 13.975425 =
            // 86.024575.
            Assert.Contains("handle 1C  layer 0  colour BYLAYER  open\n    vertex 0: 0,0\n    vertex 1: 70,0  bulge 0.414214\n    vertex 2: 100,30\n    vertex 3: 100,100", t);
            Assert.Contains("handle 1D  layer 0  colour BYLAYER  open\n    vertex 0: 0,0\n    vertex 1: 86.024575,0  bulge 0.414214\n    vertex 2: 100,13.975425\n    vertex 3: 100,100", t);
        }

        [Fact]
        public void Divider_window_places_the_preset_blocks_along_the_path()
        {
            // The path runs 100 east and then 30 north. The closed 2 by 2 square (handle 1D)
            // becomes the DISTANCE_MARKER block, and the preset places it every 50 along the path.
            var t = Run("PLINE 0,0 100,0 100,30", "PLINE -1,-1 1,-1 1,1 -1,1 close", "BLOCK DISTANCE_MARKER 0,0 1D", "ELBEREL_DIVIDER",
                "@click Select path", "1C", "@set cmbPreset DISTANCE MARKER", "@set txtSegment 50", "@close", "LIST");
            // Markers land at 50 and 100. The next one, at 150, would pass the 130 end. The three
            // listed objects are the path and these two blocks, since the square is no longer
            // listed.
            Assert.Contains("block DISTANCE_MARKER at 50,0 rotation 270 scale 1", t);
            Assert.Contains("block DISTANCE_MARKER at 100,0 rotation 270 scale 1", t);
            Assert.Contains("3 object(s).", t);
        }

        // ---- the controllers on the stand-in's document ----------------------------------------------

        /// <summary>A fresh drawing whose prompts are answered from <paramref name="input"/>; the body runs on the UI thread.</summary>
        private static void OnDrawing(IEnumerable<string> input, Action<Document> body)
        {
            // The queue is filled before the UI thread starts, and once it runs dry every prompt
            // gets null.
            var answers = new Queue<string>(input);
            CadHost.CadSession.OnUiThread(() =>
            {
                // Resetting the application and clearing transients gives each test an empty
                // drawing with no markers left over from an earlier one.
                CadApp.Reset();
                Teigha.GraphicsInterface.TransientManager.CurrentTransientManager.Transients.Clear();
                Editor.Output = TextWriter.Null;
                Editor.Input = prompt => answers.Count > 0 ? answers.Dequeue() : null;
                body(CadApp.DocumentManager.MdiActiveDocument);
            });
        }

        /// <summary>
        /// Reads flat x, y, bulge triples, one per vertex; the integer division drops any
        /// incomplete trailing triple. The polyline is committed to the current space in its own
        /// transaction, and the returned object is read again after the controller has edited it.
        /// </summary>
        private static Polyline Pline(Document doc, bool closed, params double[] xyb)
        {
            var pl = new Polyline();
            for (int i = 0; i < xyb.Length / 3; i++) pl.AddVertexAt(i, new Point2d(xyb[3 * i], xyb[3 * i + 1]), xyb[3 * i + 2], 0, 0);
            pl.Closed = closed;
            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                var ms = (BlockTableRecord)tr.GetObject(doc.Database.CurrentSpaceId, OpenMode.ForWrite);
                ms.AppendEntity(pl);
                tr.AddNewlyCreatedDBObject(pl, true);
                tr.Commit();
            }
            return pl;
        }

        /// <summary>
        /// Prints x,y,bulge per vertex with up to 3 and 4 decimals in invariant culture, so
        /// 0.414214 prints as 0.4142 and whole numbers lose their decimals.
        /// </summary>
        private static string Vertices(Polyline pl) => string.Join(" ", Enumerable.Range(0, pl.NumberOfVertices)
            .Select(i => FormattableString.Invariant($"{pl.GetPoint2dAt(i).X:0.###},{pl.GetPoint2dAt(i).Y:0.###},{pl.GetBulgeAt(i):0.####}")));

        /// <summary>
        /// Takes the first nested control with the name.
        /// </summary>
        private static string Text(Form f, string name) => f.Controls.Find(name, true)[0].Text;

        private static void Set(Form f, string name, string value) => f.Controls.Find(name, true)[0].Text = value;

        [Fact]
        public void CurveAssistant_controller_edits_the_picked_polyline_in_place()
        {
            // The single queued answer is what PickCurve's prompt reads.
            OnDrawing(new[] { "1C" }, doc =>
            {
                var pl = Pline(doc, false, 0, 0, 0, 100, 0, 0, 100, 100, 0, 200, 100, 0);
                var c = new AresCurveAssistantController(doc);
                using (var form = new CurveAssistantForm())
                {
                    c.PickCurve(form);
                    form.Vertex = 1;
                    Set(form, "txtRadius", "20");
                    c.ApplyRadius(form);
                    Set(form, "txtRadius", "30");
                    c.ApplyRadius(form);                       // the arc at vertex 1 gets the new radius
                    Assert.Equal("0,0,0 70,0,0.4142 100,30,0 100,100,0 200,100,0", Vertices(pl));
                    Assert.Contains("radius 30", Text(form, "lblVertex"));
                    Assert.Contains("tangent to its lines: yes", Text(form, "lblVertex"));

                    Set(form, "txtRadius", "200");              // does not fit the 100 m sides: nothing changes
                    c.ApplyRadius(form);
                    Assert.StartsWith("Not possible", Text(form, "lblStatus"));
                    Assert.Equal("0,0,0 70,0,0.4142 100,30,0 100,100,0 200,100,0", Vertices(pl));

                    c.RemoveArcAt(form);                        // back to the corner
                    Assert.Equal("0,0,0 100,0,0 100,100,0 200,100,0", Vertices(pl));
                    form.Close();
                }
                // No transient graphics may remain once ClearMarker has run.
                c.ClearMarker();
                Assert.Empty(Teigha.GraphicsInterface.TransientManager.CurrentTransientManager.Transients);
            });
        }

        [Fact]
        public void CurveAssistant_controller_makes_a_corner_tangent_and_runs_the_utilities_on_a_closed_polyline()
        {
            OnDrawing(new[] { "1C", "1D" }, doc =>
            {
                var bent = Pline(doc, false, 0, 0, 0, 90, 0, 0.5, 100, 20, 0, 100, 100, 0);
                // A closed 50 by 50 square, whose four corners the utilities round and then
                // straighten.
                var square = Pline(doc, true, 0, 0, 0, 50, 0, 0, 50, 50, 0, 0, 50, 0);
                var c = new AresCurveAssistantController(doc);
                using (var form = new CurveAssistantForm())
                {
                    c.PickCurve(form);
                    form.Vertex = 1;
                    c.MakeTangent(form);                        // same radius, now tangent to both lines
                    Assert.Equal("0,0,0 86.025,0,0.4142 100,13.975,0 100,100,0", Vertices(bent));

                    // This second pick takes 1D from the queue and switches the controller to the
                    // square.
                    c.PickCurve(form);
                    Set(form, "txtRadius", "5");
                    ((ComboBox)form.Controls.Find("cmbUtility", true)[0]).SelectedItem = "AddRadiusAll";
                    c.ApplyUtility(form);
                    Assert.True(square.Closed);
                    // Each corner splits into two tangent points joined by a quarter arc, so 4
                    // vertices become 8 and exactly 4 of them carry bulge 0.4142.
                    Assert.Equal(8, square.NumberOfVertices);
                    Assert.Equal(4, Enumerable.Range(0, 8).Count(i => Math.Abs(square.GetBulgeAt(i) - 0.4142) < 1e-4));

                    ((ComboBox)form.Controls.Find("cmbUtility", true)[0]).SelectedItem = "RemoveArcsChamfer";
                    // The chamfer utility straightens the arcs without removing vertices: there
                    // are still 8, all with bulge 0.
                    c.ApplyUtility(form);
                    Assert.Equal(8, square.NumberOfVertices);
                    Assert.True(Enumerable.Range(0, 8).All(i => square.GetBulgeAt(i) == 0));
                    form.Close();
                }
            });
        }

        [Fact]
        public void Divider_readout_is_the_segment_of_the_lengthened_path()
        {
            var path = Geometry.CurveElement.CreateLine(0, 0, 100, 0);
            // In Divide mode, 4 divisions with lengthen factor 1.2 treat the 100 line as 120, so
            // each part is 120 / 4 = 30, and that is both the first measure and the readout.
            var plan = Geometry.DividerAssistant.Plan(path, new Geometry.DividerAssistantRequest
                { SpacingMode = Geometry.DividerSpacingMode.Divide, SegmentOrDivisions = 4, LengthenFactor = 1.2 });
            Assert.Equal(30, plan.Placements[0].Measure, 6);
            Assert.Equal(30, plan.Readout, 6);
        }

        [Fact]
        public void Divider_controller_redraws_on_each_change_and_keeps_the_last_on_close()
        {
            OnDrawing(new[] { "1C" }, doc =>
            {
                Pline(doc, false, 0, 0, 0, 100, 0, 0);
                var c = new AresDividerController(doc);
                using (var form = new DividerForm())
                {
                    // Hooking ParamsChanged to UpdateDiv makes each later text or selection change
                    // recompute and redraw.
                    form.ParamsChanged += (s, e) => c.UpdateDiv(form);
                    Set(form, "txtSegment", "25");
                    // Until a path is picked the controller only reports that one is missing.
                    Assert.Equal("Select a path.", Text(form, "lblStatus"));
                    c.PickPath(form);
                    // Segment 25 on the 100 line gives 4 parts and 4 points.
                    Assert.Equal("4 point(s).", Text(form, "lblStatus"));
                    Assert.Equal("Parts: 4", Text(form, "lblReadout"));

                    ((ComboBox)form.Controls.Find("cmbPreset", true)[0]).SelectedItem = "DISTANCE MARKER";
                    // This drawing defines no DISTANCE_MARKER block, so choosing the preset
                    // reports it as not found.
                    Assert.StartsWith("Block \"DISTANCE_MARKER\" not found", Text(form, "lblStatus"));

                    // With the block name cleared, sectionate mode at 40 cuts the 100 line into
                    // 40, 40 and 20.
                    Set(form, "txtBlock", "");
                    ((RadioButton)form.Controls.Find("rbSectionate", true)[0]).Checked = true;
                    Set(form, "txtSegment", "40");
                    Assert.Equal("3 section(s).", Text(form, "lblStatus"));
                    c.OnClose();
                    form.Close();
                }
                // Collects the non-erased entities of the current space in order; the first is the
                // picked path and the rest are read as polylines.
                var ents = ((BlockTableRecord)doc.Database.CurrentSpaceId.Object).Cast<ObjectId>().Select(i => i.Object).OfType<Entity>().Where(e => !e.IsErased).ToList();
                Assert.Equal(4, ents.Count);                    // the path and its three sections, nothing of the earlier runs
                // Each section's length is taken as the x span of its first two vertices, which is
                // valid because the path is horizontal.
                Assert.Equal(new[] { 40.0, 40.0, 20.0 }, ents.Skip(1).Cast<Polyline>().Select(p => p.GetPoint2dAt(1).X - p.GetPoint2dAt(0).X));
            });
        }
    }
}
