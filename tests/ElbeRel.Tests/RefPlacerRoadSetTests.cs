/*
 * Covers the reference placer window, the road set window fed from a local HTTP catalogue, and the
 * pieces beneath them: DC catalogue URLs and listings, DC definition parsing, expression
 * evaluation, anchor helpers, module ordering and solving, and snap inference. Each instance makes
 * its own temp folder, points UserPreferences at a file inside it and clears the licence flag.
 * Dispose closes the catalogue server if one was started, restores both settings and deletes the
 * folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using ElbeRel.Ares;
using ElbeRel.Core;
using ElbeRel.LinearSet;
using ElbeRel.Relative;
using Xunit;

namespace ElbeRel.Tests
{
    /// <summary>The reference placer and the road set (ELBEREL_REREFENCE_PLACER, ELBEREL_ROAD_SET) through the host
    /// stand-in, with the DC catalogue stand-in, and the DC definition rules they rest on.</summary>
    [Collection("UserPreferences")]
    public class RefPlacerRoadSetTests : IDisposable
    {
        /// <summary>
        /// The GUID in "N" form (32 hex digits) gives each test instance a folder of its own, so
        /// files written by one test are never seen by another.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "elberel-refsets-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// This is set only by UseCatalog and stays null in other tests, which is why Dispose uses
        /// ?. on it.
        /// </summary>
        private HttpListener _server;

        public RefPlacerRoadSetTests()
        {
            Directory.CreateDirectory(_dir);
            // The preferences are redirected into the test folder, so the catalogue URL that
            // UseCatalog writes lives only as long as this test.
            UserPreferences.OverridePath = Path.Combine(_dir, "prefs.config");
            AresLicense.EnforceLicensing = false;
        }

        public void Dispose()
        {
            // The server is closed before the folder it serves is deleted; the recursive Delete
            // then removes the prefs file and any dc files too.
            _server?.Close();
            AresLicense.EnforceLicensing = true;
            UserPreferences.OverridePath = null;
            Directory.Delete(_dir, true);
        }

        private static string Run(params string[] lines) =>
            CadHost.CadSession.RunScript(new[] { typeof(AresLicense).Assembly }, lines);

        [Fact]
        public void RefPlacer_centres_the_movee_on_the_reference_then_moves_it_back()
        {
            // The 10 by 4 reference is 1C and the 2 by 2 movee is 1D, which starts at 20,20.
            // Between LISTs the script switches to Only X, then to All with grid button 8 and Gap,
            // and finally clicks Reset.
            var t = Run("PLINE 0,0 10,0 10,4 0,4 close", "PLINE 20,20 22,20 22,22 20,22 close",
                "ELBEREL_REREFENCE_PLACER", "@click btnSelectRef", "1C", "@click btnSelectMove", "1D", "LIST",
                "@click Only X", "LIST", "@click All", "@click pnlRefGrid[8]", "@click Gap", "@show", "LIST", "@click Reset", "LIST");
            // The four LIST positions split the transcript into slices. Each slice also holds the
            // window actions typed after its LIST, so the "Moved by" line from Gap lands in the
            // second slice.
            int first = t.IndexOf("Command: LIST", StringComparison.Ordinal), second = t.IndexOf("Command: LIST", first + 1, StringComparison.Ordinal);
            int third = t.IndexOf("Command: LIST", second + 1, StringComparison.Ordinal), fourth = t.IndexOf("Command: LIST", third + 1, StringComparison.Ordinal);
            // The reference centre is (5,2). Centring the 2 by 2 movee on it puts its first vertex
            // at 5-1, 2-1 = 4,1.
            Assert.Contains("vertex 0: 4,1\n", t.Substring(first, second - first));          // both axes: centre on centre
            Assert.Contains("vertex 0: 4,20\n", t.Substring(second, third - second));        // only X: back, then along X
            // top-right anchor of the reference (an unnamed grid button), the opposite on the movee, then a gap of 1
            Assert.Contains("Moved by 1, 1\n", t.Substring(second, third - second));
            // The reference's top-right corner is (10,4), and the movee's opposite corner goes
            // there. The gap of 1 on each axis then gives 11,5.
            Assert.Contains("vertex 0: 11,5\n", t.Substring(third, fourth - third));
            Assert.Contains("vertex 0: 20,20\n", t.Substring(fourth));                       // reset: where it was
        }

        [Fact]
        public void RoadSet_lists_the_served_definitions_and_draws_the_set_along_the_eixo_and_inverted()
        {
            Directory.CreateDirectory(Path.Combine(_dir, "dc", "FAIXAS"));
            // The file declares w = 0.12 and two stripes on SINA_HOR_AM; the second stripe has a
            // fifth field of 0.1.
            File.WriteAllText(Path.Combine(_dir, "dc", "FAIXAS", "EIXO_DUPLO.dc"),
                "# Eixo duplo\nvar w = 0.12\nf, SINA_HOR_AM, auto, w\nf, SINA_HOR_AM, auto, w, 0.1\n");
            UseCatalog();
            // The grid sets w to 0.2 before Apply, so the first listing shows width 0.2 instead of
            // the file's 0.12. The later Add statement and Update reload the grid from the text.
            var t = Run("PLINE 0,0 100,0", "ELBEREL_ROAD_SET", "@click Local", "@click TorsaRa", "@set cmbFolders FAIXAS",
                "@set lstContent EIXO_DUPLO.dc", "@set gridVars w;0.2", "@click btnApply", "1C", "LIST",
                "@click btnInvert", "LIST", "@click Editor", "@click Add statement", "@click btnDraw", "@click btnUpdate", "LIST",
                "@click rdoPolyline", "@click btnApply", "0,50", "100,50", "", "LIST", "@close");   // Enter ends the drawn polyline
            int first = t.IndexOf("Command: LIST", StringComparison.Ordinal), second = t.IndexOf("Command: LIST", first + 1, StringComparison.Ordinal);
            int third = t.IndexOf("Command: LIST", second + 1, StringComparison.Ordinal);
            Assert.Contains("layer SINA_HOR_AM  colour BYLAYER  open  width 0.2\n    vertex 0: 0,0.1\n", t.Substring(first, second - first));
            Assert.Contains("width 0.2\n    vertex 0: 0,0.4\n", t.Substring(first, second - first));
            // After Invert, the stripe lies on the -Y side and its first vertex is at x 100, so
            // the polyline now runs the other way. The line below checks that the +Y stripe is
            // gone.
            Assert.Contains("width 0.2\n    vertex 0: 100,-0.4\n", t.Substring(second, third - second));
            Assert.DoesNotContain("vertex 0: 0,0.4\n", t.Substring(second, third - second));
            // the DC editor adds a statement; its text reloads the grid (w back to 0.12)
            Assert.Contains("layer LAYER  colour BYLAYER  open  width 0.1\n    vertex 0: 100,0\n", t.Substring(third));
            // With w back at 0.12, the inverted stripe's offset is half of it: 0.06 on the -Y
            // side.
            Assert.Contains("width 0.12\n    vertex 0: 100,-0.06\n", t.Substring(third));
            Assert.Contains("width 0.1\n    vertex 0: 0,50\n    vertex 1: 100,50\n", t.Substring(t.LastIndexOf("Command: LIST", StringComparison.Ordinal)));
        }

        /// <summary>The DC catalogue stand-in on a free port, serving the test's dc folder; the setting pointing at it.</summary>
        private void UseCatalog()
        {
            // Port 0 lets the OS choose a free loopback port. The listener is stopped at once so
            // that the catalogue server can bind that same port.
            var l = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            l.Start(); int port = ((IPEndPoint)l.LocalEndpoint).Port; l.Stop();
            Stubs.Servers.DcCatalogServer.Root = Path.Combine(_dir, "dc");
            _server = Stubs.Servers.Program.Start(port);
            // The stored URL keeps a trailing slash after "catalog".
            UserPreferences.Write("dc.apiUrl", "http://127.0.0.1:" + port + "/catalog/");
        }

        [Fact]
        public void Catalogue_lists_folders_and_items_and_serves_a_definition()
        {
            Directory.CreateDirectory(Path.Combine(_dir, "dc", "BORDOS"));
            File.WriteAllText(Path.Combine(_dir, "dc", "BORDOS", "B1.dc"), "f, SINA_HOR_BR, 0, 0.1");
            UseCatalog();
            Func<string, string> fetch = url => ElbeRel.Gis.EsriFeatureQuery.Fetch(url, 5000);
            // With no arguments BuildUrl lists folders, with a folder it lists that folder's
            // files, and with a folder and a file it returns the file's raw text.
            Assert.Equal(new List<string> { "BORDOS" }, DcCatalog.ParseListing(fetch(DcCatalog.BuildUrl())));
            Assert.Equal(new List<string> { "B1.dc" }, DcCatalog.ParseListing(fetch(DcCatalog.BuildUrl("BORDOS"))));
            Assert.Equal("f, SINA_HOR_BR, 0, 0.1", fetch(DcCatalog.BuildUrl("BORDOS", "B1.dc")));
            // A folder name of "../.." must make the fetch throw rather than return content.
            Assert.ThrowsAny<Exception>(() => fetch(DcCatalog.BuildUrl("../..", "x")));
        }

        [Fact]
        public void Definition_reads_statements_variables_and_description_and_rewrites_variables()
        {
            // The input uses CRLF line endings. "# Bordo" becomes the description, "var w = 0,15"
            // stays as text with its comma, the f and b lines count as the two statements, and
            // "nonsense" is dropped.
            var d = DcDefinition.Parse("# Bordo\r\nvar w = 0,15\r\nf, SINA_HOR_BR, 0, w\r\nb, TACHA, auto, 0.1, 0.05\r\nnonsense\r\n");
            Assert.Equal(2, System.Linq.Enumerable.Count(d.Statements));
            Assert.Equal("Bordo", d.Description);
            Assert.Equal("0,15", d.Variables()["w"]);
            Assert.False(d.IsPontual);
            // A definition made only of a b statement is pontual; the mixed one above is not.
            Assert.True(DcDefinition.Parse("b, TACHA, 0, 0.1").IsPontual);
            // Only w is named in the map, so only its var line changes to 3. The h line and the
            // statement line keep their text, and the CRLF endings are kept.
            string text = DcDefinition.SubstituteVariables("var w = 1\r\nvar h = 2\r\nf, L, w, h", new Dictionary<string, string> { ["w"] = "3" });
            Assert.Equal("var w = 3\r\nvar h = 2\r\nf, L, w, h", text);
        }

        [Fact]
        public void Expressions_evaluate_arithmetic_with_variables_and_reject_what_they_cannot()
        {
            var vars = new Dictionary<string, double> { ["w"] = 3.5 };
            // The trace is -(3.5 + 0.5) / 2 * 3 = -4 / 2 * 3 = -6: the unary minus applies to the
            // parenthesised sum, and / and * run left to right.
            Assert.True(DcExpression.TryEvaluate("-(w + 0.5) / 2 * 3", vars, out double v));
            Assert.Equal(-6.0, v, 9);
            // An unknown name, a division by zero and an unclosed parenthesis each make
            // TryEvaluate return false instead of throwing.
            Assert.False(DcExpression.TryEvaluate("x + 1", vars, out _));
            Assert.False(DcExpression.TryEvaluate("w / 0", vars, out _));
            Assert.False(DcExpression.TryEvaluate("(w", vars, out _));
            // IsAuto ignores case and surrounding spaces, and an "auto" offset resolves to null
            // rather than to a number.
            Assert.True(DcExpression.IsAuto(" AUTO "));
            Assert.Null(new DcStatement { Offset = "auto" }.ResolveOffset(vars));
        }

        [Fact]
        public void Anchors_are_opposite_through_the_centre_and_round_trip_as_json()
        {
            Assert.Equal(CapAlignment.BottomCenter, CapAlignmentX.Opposite(CapAlignment.TopCenter));
            Assert.Equal(CapAlignment.TopRight, CapAlignmentX.Opposite(CapAlignment.BottomLeft));
            Assert.Equal(CapAlignment.MiddleCenter, CapAlignmentX.Opposite(CapAlignment.MiddleCenter));
            // Every enum value must survive ToJson and then Parse, and text that names no anchor
            // parses as MiddleCenter.
            foreach (CapAlignment a in Enum.GetValues(typeof(CapAlignment)))
                Assert.Equal(a, CapAlignmentX.Parse(CapAlignmentX.ToJson(a)));
            Assert.Equal(CapAlignment.MiddleCenter, CapAlignmentX.Parse("nowhere"));
        }

        [Fact]
        public void RefPlacer_enter_in_the_gap_box_leaves_the_gap_off_in_an_axis_mode()
        {
            // The form is built on the session's UI thread. Reflection reaches the private
            // rdoOnlyX and txtGap fields and the protected Control.OnKeyDown, so Enter is
            // delivered to the gap box as a key press would be.
            CadHost.CadSession.OnUiThread(() =>
            {
                using (var f = new ElbeRel.Utils.RefPlacerForm())
                {
                    var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
                    ((System.Windows.Forms.RadioButton)f.GetType().GetField("rdoOnlyX", flags).GetValue(f)).Checked = true;
                    var gap = (System.Windows.Forms.TextBox)f.GetType().GetField("txtGap", flags).GetValue(f);
                    typeof(System.Windows.Forms.Control).GetMethod("OnKeyDown", flags)
                        .Invoke(gap, new object[] { new System.Windows.Forms.KeyEventArgs(System.Windows.Forms.Keys.Enter) });
                    Assert.False(f.GapEnabled);
                }
            });
        }

        /// <summary>
        /// Every element is a 4 by 4 box, so the expected positions follow from whole-number anchor
        /// offsets.
        /// </summary>
        private static Element Box(string id, params Relation[] rels) =>
            new Element { Id = id, Width = 4, Height = 4, Relations = new List<Relation>(rels) };

        [Fact]
        public void Module_places_an_element_listed_before_its_reference_against_the_placed_reference()
        {
            var doc = new CapRelativeDocument();
            doc.Elements.Add(Box("A"));
            // C is listed before B, which it references. B sits right of A, so its left edge is at
            // x 4. C sits centred on B's top, which puts C at (4,4) only if B is placed first.
            doc.Elements.Add(Box("C", new Relation { ReferenceId = "B", PtRef = CapAlignment.TopCenter, PtAnchor = CapAlignment.BottomCenter }));
            doc.Elements.Add(Box("B", new Relation { ReferenceId = "A", PtRef = CapAlignment.MiddleRight, PtAnchor = CapAlignment.MiddleLeft }));
            var c = ModuleSolver.Solve(doc).Positions["C"];
            Assert.Equal(4, c.X, 9);
            Assert.Equal(4, c.Y, 9);
        }

        [Fact]
        public void Module_cycle_check_ends_on_a_loaded_document_that_already_loops()
        {
            var doc = new CapRelativeDocument();
            doc.Elements.Add(Box("A", new Relation { ReferenceId = "B" }));
            doc.Elements.Add(Box("B", new Relation { ReferenceId = "A" }));
            doc.Elements.Add(Box("C"));
            // The flag starts as true, so a thread that never finishes the call also fails the
            // assertion.
            bool closes = true;
            // The check runs on its own thread with a 256 KB stack and is joined with a 10 s
            // limit. A walk that never ends around the A–B loop then fails the test instead of
            // hanging it.
            var t = new System.Threading.Thread(() => closes = ModuleSolver.WouldCreateCycle(doc, "C", new[] { "A" }), 256 * 1024);
            t.Start();
            Assert.True(t.Join(10000) && !closes);      // ends, and C may take A: A does not depend on C
        }

        [Fact]
        public void Module_order_puts_the_reference_first_when_two_relations_name_it()
        {
            var doc = new CapRelativeDocument();
            // B names A in two relations and is listed first; after NormalizeOrder, A must be
            // first.
            doc.Elements.Add(Box("B", new Relation { ReferenceId = "A", OnlyHorizontal = true }, new Relation { ReferenceId = "A", OnlyVertical = true }));
            doc.Elements.Add(Box("A"));
            RelativeEditing.NormalizeOrder(doc);
            Assert.Equal("A", doc.Elements[0].Id);
        }

        [Fact]
        public void Snap_beside_two_stacked_targets_with_aligned_right_edges_takes_both()
        {
            // Read as x, y, width and height, both targets have their right edge at 10. The
            // candidate at x 12 spans y 6 to 14, beside both targets, and with a tolerance of 5 it
            // must take B and then A.
            var targets = new List<SnapTarget> { new SnapTarget("A", new RelRect(0, 10, 10, 10)), new SnapTarget("B", new RelRect(-6, 0, 16, 10)) };
            var cand = SnapInference.Infer(new RelRect(12, 6, 4, 8), targets, 5);
            Assert.Equal(new[] { "B", "A" }, cand.ReferenceIds);
        }
    }
}
