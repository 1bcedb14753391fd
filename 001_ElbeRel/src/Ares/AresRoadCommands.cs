/*
 * Registers the licensed road-design commands of the Teigha host and runs each as a short
 * pipeline. It reads parameters from a WinForms dialog or command-line prompts, then picks or
 * selects drawing curves and converts them into the Geometry library's CurveElement and Curve
 * types. It hands those to an analysis or planning routine and writes the results back into model
 * space. Every public command first asks AresLicense, then runs a private body inside a catch that
 * routes failures to Fail. PickOneCurve, SelectCurves and DrawOnLayer open their own document lock
 * and transaction, while ModelSpace, InsertOne and the 3-D helpers work inside the caller's. The
 * only static state is the cached design-set window.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Teigha.ApplicationServices;
using Teigha.DatabaseServices;
using Teigha.EditorInput;
using Teigha.Geometry;
using Teigha.Runtime;
using ElbeRel.Analytics;
using ElbeRel.Batch;
using ElbeRel.Core.Projects;
using ElbeRel.CurveAssistant;
using ElbeRel.Divider;
using ElbeRel.LinearSet;
using ElbeRel.Vertical;
using ElbeRel.Utils;
using ElbeRel.Consolidado;
using Geometry;
using Geometry.Alignment;
using Geometry.Analytics;
using DatabaseServices = Teigha.DatabaseServices;
using Application = Teigha.ApplicationServices.Application;
using Curve = Geometry.Curve;
using Exception = System.Exception;

namespace ElbeRel.Ares {
    /// <summary>
    /// Road-design commands for the Teigha host. Plugin guard: a declined
    /// Ares license makes each command a silent no-op; failures are shown
    /// in a dialog.
    /// </summary>
    public class AresRoadCommands
    {
        /// <summary>Layer that holds the contrast ribbons.</summary>
        private const string ContrastLayer = "SINA_HOR_PRETA";

        /// <summary>
        /// Cached design-set window shared across ELBEREL_ROAD_SET runs. RoadSetBody rebuilds it
        /// only when it is null or disposed, so the handlers wired at creation are attached once
        /// per window instance.
        /// </summary>
        private static DesenhaConjuntoForm? _dcForm;

        /// <summary>Show a command failure; never throws.</summary>
        private static void Fail(string cmd, Exception ex)
        {
            // The dialog call itself is wrapped, so a failure while reporting cannot escape to the
            // host. The text shown is the command name plus the exception message, e.g.
            // "ELBEREL_DIVIDER failed: <message>".
            try
            {
                ElbeRel.Core.Styles.ElbeRelDialog.ShowOk(
                    cmd + " failed: " + ex.Message,
                    "ElbeRel",
                    ElbeRel.Core.Styles.ElbeRelDialog.DialogType.Error);
            }
            catch { /* even an error dialog must not throw out of a command */ }
        }

        [CommandMethod("ELBEREL_CURVE_ASSISTANT", CommandFlags.Session)]
        public void CurveAssistant()
        {
            // License gate: when Allow returns false the command returns without touching the
            // document or showing anything. The key is the command's own name, the same pattern
            // every command below follows.
            if (!AresLicense.Allow("ELBEREL_CURVE_ASSISTANT")) return;
            // Any exception from the body, whether from prompts, dialogs or transactions, is
            // turned into the error dialog instead of reaching the host.
            try { CurveAssistantBody(); } catch (Exception ex) { Fail("ELBEREL_CURVE_ASSISTANT", ex); }
        }

        /// <summary>Launch the (modeless) Curve Assistant window and wire its controller.</summary>
        private static void CurveAssistantBody()
        {
            // Commands work on the active MDI document only; with no document open the body simply
            // returns.
            Document mdiActiveDocument = Teigha.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (mdiActiveDocument == null)
            {
                return;
            }
            // Each launch builds its own controller and form, with the controller bound to the
            // document that was active at that moment.
            AresCurveAssistantController controller = new AresCurveAssistantController(mdiActiveDocument);
            CurveAssistantForm form = new CurveAssistantForm();
            // Each form event forwards to one controller method and passes the form, so the
            // controller can read and update the window it serves.
            form.SelectCurveClicked += delegate(object s, EventArgs e) { controller.PickCurve(form); };
            form.ResetClicked += delegate(object s, EventArgs e) { controller.Reset(form); };
            form.UpdateClicked += delegate(object s, EventArgs e) { controller.UpdateFromDrawing(form); };
            form.VertexChanged += delegate(object s, EventArgs e) { controller.RefreshDisplay(form); };
            form.AcquireVertexClicked += delegate(object s, EventArgs e) { controller.AcquireVertex(form); };
            form.AddVertexClicked += delegate(object s, EventArgs e) { controller.AddVertex(form); };
            form.RemoveVertexClicked += delegate(object s, EventArgs e) { controller.RemoveVertex(form); };
            form.ApplyRadiusClicked += delegate(object s, EventArgs e) { controller.ApplyRadius(form); };
            form.MakeTangentClicked += delegate(object s, EventArgs e) { controller.MakeTangent(form); };
            form.RemoveArcClicked += delegate(object s, EventArgs e) { controller.RemoveArcAt(form); };
            form.ChamferClicked += delegate(object s, EventArgs e) { controller.ChamferAt(form); };
            form.UtilityApplyClicked += delegate(object s, EventArgs e) { controller.ApplyUtility(form); };
            // ClearMarker runs whenever the window closes, whichever way it is closed.
            form.FormClosed += delegate(object s, FormClosedEventArgs e)
            {
                controller.ClearMarker();
            };
            // A modeless show with a null owner returns at once. After this the command has
            // finished, and the window lives on only through the handlers wired above.
            Application.ShowModelessDialog(null, (Form)(object)form, false);
        }

        /// <summary>Launch the (modeless) Divider window.</summary>
        [CommandMethod("ELBEREL_DIVIDER", CommandFlags.Session)]
        public void Divider()
        {
            // Same license gate and error routing as every other command.
            if (!AresLicense.Allow("ELBEREL_DIVIDER")) return;
            try { DividerBody(); } catch (Exception ex) { Fail("ELBEREL_DIVIDER", ex); }
        }

        /// <summary>Launch the (modeless) Divider window and wire its dialog.</summary>
        private static void DividerBody()
        {
            Document mdiActiveDocument = Teigha.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (mdiActiveDocument == null)
            {
                return;
            }
            // Same wiring pattern as the Curve Assistant: a per-launch controller bound to the
            // active document, driven by only two form events.
            AresDividerController controller = new AresDividerController(mdiActiveDocument);
            DividerForm form = new DividerForm();
            form.SelectPathClicked += delegate(object s, EventArgs e) { controller.PickPath(form); };
            // Every parameter change calls UpdateDiv, so the division is recomputed as the user
            // edits rather than on an explicit apply.
            form.ParamsChanged += delegate(object s, EventArgs e) { controller.UpdateDiv(form); };
            form.FormClosed += delegate(object s, FormClosedEventArgs e)
            {
                // OnClose runs on FormClosed, whichever way the window is closed.
                controller.OnClose();
            };
            Application.ShowModelessDialog(null, (Form)(object)form, false);
        }

        // ----- Consolidado -----

        [CommandMethod("ELBEREL_CONSOLIDADO_PROIBE", CommandFlags.Session)]
        public void Consolidado()
        {
            if (!AresLicense.Allow("ELBEREL_CONSOLIDADO_PROIBE")) return;
            try { ConsolidadoBody(); } catch (Exception ex) { Fail("ELBEREL_CONSOLIDADO_PROIBE", ex); }
        }

        /// <summary>Ares boundary consolidation: modal form, pick the
        /// reference eixo + the polylines, run the core ReferenceProjection
        /// operation, draw the result on the op's layer.</summary>
        private static void ConsolidadoBody()
        {
            Document doc = Teigha.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;
            // The using disposes the form once the modal dialog returns; all the work happens
            // inside RunClicked while the dialog is still open.
            using (CapConsolidadoForm form = new CapConsolidadoForm())
            {
                // The handler captures doc and form. Each Run click performs one full
                // pick-and-draw cycle, and the dialog stays open for further runs.
                form.RunClicked += delegate(object s, EventArgs e)
                    { ConsolidadoExecute(doc, form); };
                Application.ShowModalDialog(form);
            }
        }

        /// <summary>
        /// Runs one consolidation. It hides the modal form so the user can pick in the drawing,
        /// collects the reference and input curves, dispatches on form.Operation to a
        /// ReferenceProjection routine, and draws the result. Outcomes are reported in the form's
        /// status text. Exceptions become a status line rather than the error dialog, and the
        /// finally block re-shows the form on every path.
        /// </summary>
        private static void ConsolidadoExecute(Document doc, CapConsolidadoForm form)
        {
            Editor ed = doc.Editor;
            // Hidden so the editor prompts below can reach the drawing while the modal form is up;
            // the finally block undoes this.
            form.Hide();
            try
            {
                // Cancelling or picking something unreadable returns here. PickOneCurve has
                // already printed its message, and the form comes back through finally.
                if (!PickOneCurve(doc, ed,
                        "\nSelect the reference alignment (eixo): ", out CurveElement eixoElement))
                    return;
                ConsolidadoOp op = form.Operation;
                Curve result;
                // An empty output-layer box means the per-operation default layer, e.g. FillGaps
                // gives "PROIBE_CONSOLIDADO_GAPS".
                string layer = string.IsNullOrEmpty(form.OutputLayer)
                    ? ConsolidadoDefaultLayer(op) : form.OutputLayer;
                // The colour always follows the operation, even when the user typed a custom
                // layer.
                int aci = ConsolidadoDefaultColor(op);
                double maxOffset = form.MaxOffset;
                // Subtract is the only operation that needs two selections; all others work on a
                // single set of restriction curves.
                if (op == ConsolidadoOp.Subtract)
                {
                    if (!SelectCurves(doc, ed,
                            "\nSelect curves to KEEP (A): ", out Curve a)) return;
                    if (!SelectCurves(doc, ed,
                            "\nSelect curves to SUBTRACT (B): ", out Curve b)) return;
                    // A holds what survives and B what is removed, both measured against the
                    // picked eixo. The 1e-6 and maxOffset arguments are passed unchanged to every
                    // ReferenceProjection call in this method.
                    result = ReferenceProjection.Subtract(
                        a, b, eixoElement, 1e-6, maxOffset);
                }
                else
                {
                    if (!SelectCurves(doc, ed,
                            "\nSelect the restriction curves: ", out Curve restrictions))
                        return;
                    // Each case maps one ConsolidadoOp to one ReferenceProjection routine; any op
                    // not listed, including the plain consolidation, falls to default.
                    switch (op)
                    {
                        case ConsolidadoOp.OverlapLfo3:
                            result = ReferenceProjection.Intersection(
                                restrictions, eixoElement, 1e-6, maxOffset);
                            break;
                        case ConsolidadoOp.ExactlyOneLfo4:
                            result = ReferenceProjection.Difference(
                                restrictions, eixoElement, 1e-6, maxOffset);
                            break;
                        case ConsolidadoOp.Inverse:
                            result = ReferenceProjection.AddInverse(
                                restrictions, eixoElement, 1e-6, maxOffset);
                            break;
                        case ConsolidadoOp.FillGaps:
                            // FillGaps always receives a positive gap, because GapOrDefault turns
                            // a zero or negative form value into 1.
                            result = ReferenceProjection.FillInGaps(
                                restrictions, eixoElement, GapOrDefault(form.MinGap),
                                1e-6, maxOffset);
                            break;
                        default:
                            // Plain consolidation fills gaps only when AlsoFillGaps is ticked;
                            // otherwise 0 is passed as the gap.
                            result = ReferenceProjection.Consolidate(
                                restrictions, eixoElement,
                                form.AlsoFillGaps ? GapOrDefault(form.MinGap) : 0,
                                1e-6, maxOffset);
                            // The optional inverse is built from the same restriction curves and
                            // drawn at once on the Inverse layer and colour, in its own committed
                            // transaction. This happens before the main result is checked, so the
                            // inverse is drawn even when the main result turns out empty.
                            if (form.AlsoInverse)
                            {
                                Curve inverse = ReferenceProjection.AddInverse(
                                    restrictions, eixoElement, 1e-6, maxOffset);
                                DrawOnLayer(doc, inverse,
                                    ConsolidadoDefaultLayer(ConsolidadoOp.Inverse),
                                    ConsolidadoDefaultColor(ConsolidadoOp.Inverse),
                                    LineWeight.LineWeight060);
                            }
                            break;
                    }
                }
                // A null or empty result draws nothing and leaves an explanatory status; this
                // early return still passes through finally.
                if (result == null || result.Count == 0)
                {
                    form.SetStatus(
                        "Nothing produced — check the selection / reference.");
                    return;
                }
                // The result goes to the chosen layer with the operation's colour and the fixed
                // line weight, in a separate committed transaction.
                DrawOnLayer(doc, result, layer, aci, LineWeight.LineWeight060);
                // The count is the number of curve elements in the result. The layer name shown is
                // the one returned by AresLayers.Sanitize, not the raw text the user typed.
                form.SetStatus($"{result.Count} segment(s) drawn on " +
                    $"\"{AresLayers.Sanitize(layer)}\".");
            }
            catch (Exception ex)
            {
                // Errors from the picks, the projection or the drawing only change the status
                // text, so the form stays usable for another run.
                form.SetStatus("Failed: " + ex.Message);
            }
            finally
            {
                // Runs on every path out of the try, including the early returns after a cancelled
                // pick, so the modal form always reappears.
                form.Show();
            }
        }

        /// <summary>
        /// Default layer per operation, used when the form's output layer is empty and for the
        /// optional inverse. Any op not listed returns "PROIBE_CONSOLIDADO".
        /// </summary>
        private static string ConsolidadoDefaultLayer(ConsolidadoOp op)
        {
            switch (op)
            {
                case ConsolidadoOp.OverlapLfo3:
                    return "LFO-3";
                case ConsolidadoOp.ExactlyOneLfo4:
                    return "LFO-4";
                case ConsolidadoOp.Subtract:
                    return "CONSOLIDADO_SUBTRACT";
                case ConsolidadoOp.Inverse:
                    return "ELBEREL_CONSOLIDADO_INVERSE";
                case ConsolidadoOp.FillGaps:
                    return "PROIBE_CONSOLIDADO_GAPS";
                default:
                    return "PROIBE_CONSOLIDADO";
            }
        }

        /// <summary>
        /// ACI colour per operation, handed to AresLayers.Ensure whatever layer is in use. Any op
        /// not listed gets 1.
        /// </summary>
        private static int ConsolidadoDefaultColor(ConsolidadoOp op)
        {
            switch (op)
            {
                case ConsolidadoOp.OverlapLfo3:
                    return 6;
                case ConsolidadoOp.ExactlyOneLfo4:
                    return 2;
                case ConsolidadoOp.Subtract:
                    return 4;
                case ConsolidadoOp.Inverse:
                    return 92;
                case ConsolidadoOp.FillGaps:
                    return 30;
                default:
                    return 1;
            }
        }

        /// <summary>Minimum usable consolidation gap: a non-positive value
        /// falls back to 1.</summary>
        private static double GapOrDefault(double g)
        {
            // e.g. 0 gives 1, -2.5 gives 1, and 0.4 stays 0.4.
            return g > 0 ? g : 1;
        }

        // ----- Curvas (curve-class report, world space) -----

        [CommandMethod("ELBEREL_CURVAS_PROIBICOES", CommandFlags.Session)]
        public void IdentifyCurves()
        {
            if (!AresLicense.Allow("ELBEREL_CURVAS_PROIBICOES")) return;
            try { IdentifyCurvesBody(); } catch (Exception ex) { Fail("ELBEREL_CURVAS_PROIBICOES", ex); }
        }

        /// <summary>
        /// Curve-class report. It asks for the class criteria in a modal dialog, reads one picked
        /// alignment and runs CurvesAnalysis on it. It then draws every element of every signable
        /// group on a layer and colour chosen by its class, and prints a per-group summary. All
        /// drawing happens in one transaction that is committed only after the loop, so an
        /// exception part-way leaves nothing drawn.
        /// </summary>
        private static void IdentifyCurvesBody()
        {
            Document doc = Teigha.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;
            Editor ed = doc.Editor;
            // Ask the class angles.
            CurvesCriteria criteria;
            // CurvesForm is built with null; the criteria are copied out before the using disposes
            // the form.
            using (CurvesForm form = new CurvesForm(null))
            {
                Application.ShowModalDialog(form);
                // Any dialog result other than OK ends the command with nothing drawn.
                if (form.DialogResult != DialogResult.OK) return;
                criteria = form.Criteria;
            }
            // Select the alignment.
            PromptEntityOptions popts = new PromptEntityOptions("\nSelect the alignment: ");
            popts.SetRejectMessage("\nMust be a curve.");
            popts.AddAllowedClass(typeof(Teigha.DatabaseServices.Curve), false);
            // Only Curve-derived entities can be picked, per the AddAllowedClass call above;
            // cancelling ends the command.
            PromptEntityResult res = ed.GetEntity(popts);
            if (res.Status != PromptStatus.OK) return;
            Database db = doc.Database;
            try
            {
                // The lock and transaction cover both reading the alignment and writing the
                // result. The early returns inside dispose the transaction without committing it.
                using (DocumentLock _lock = doc.LockDocument())
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // Converts the picked entity into a world-space CurveElement; null means it
                    // could not be read.
                    CurveElement? alignment = AresCurveConvert.FromObjectId(res.ObjectId, tr);
                    if (alignment == null)
                    {
                        ed.WriteMessage("\nCould not read the alignment.");
                        return;
                    }
                    // The analysis takes a Curve, so the single element is wrapped in one.
                    Curve curve = new Curve();
                    curve.AddCurveElement(alignment);
                    // result.Count guards the drawing. The loop below then walks
                    // result.Groups.Curves, where each entry is one group of elements.
                    CurvesAnalysisResult result = CurvesAnalysis.AnalyseSignableCurves(curve, criteria);
                    if (result.Count == 0)
                    {
                        ed.WriteMessage("\nNo signable curves found.");
                        return;
                    }
                    // Model space is opened for write once, before the loop, since every element
                    // is appended to it.
                    BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                    BlockTableRecord ms = (BlockTableRecord)tr.GetObject(
                        bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                    int drawn = 0;
                    System.Text.StringBuilder report = new System.Text.StringBuilder();
                    report.AppendLine($"\n{result.Count} signable curve group(s):");
                    // gi is zero-based; the report labels groups from #1.
                    for (int gi = 0; gi < result.Groups.Curves.Count; gi++)
                    {
                        Curve cv = result.Groups.Curves[gi];
                        double len = 0;
                        foreach (CurveElement ce in cv.CurveElements)
                        {
                            // Each element's class picks its layer and colour, so one group can
                            // spread over several layers.
                            SignableCurveClass cls = CurvesAnalysis.ClassOf(ce);
                            CurveClassStyle(cls, out string layer, out short color);
                            // Ensure runs per element, so the layer exists before the new entity
                            // is placed on it.
                            AresLayers.Ensure(db, tr, layer, color);
                            // AppendTo adds the element to model space inside tr and returns its
                            // id; the entity is reopened for write to set its layer and colour.
                            ObjectId id = AresCurveConvert.AppendTo(ce, ms, tr);
                            Entity ent = (Entity)tr.GetObject(id, OpenMode.ForWrite);
                            ent.Layer = layer;
                            ent.ColorIndex = color;
                            // Polylines get a constant width of 10 drawing units. Other entity
                            // types keep their default width.
                            if (ent is Teigha.DatabaseServices.Polyline pl)
                                pl.ConstantWidth = 10;
                            drawn++;
                            // len sums element lengths for the group's report line; e.g. elements
                            // of 120.0 and 35.5 print as "155.5 m".
                            len += ce.Length();
                        }
                        // The group's "curvas" property supplies the curve count; when it is
                        // absent the ?? fallback prints 0.
                        cv.Properties.TryGetValue("curvas", out object qty);
                        report.AppendLine($"  #{gi + 1}: {qty ?? 0} curve(s), {len:0.0} m");
                    }
                    // Committed only after every group is drawn. An exception before this point
                    // discards everything and is reported by the catch below.
                    tr.Commit();
                    ed.WriteMessage(report.ToString());
                    ed.WriteMessage($"\nDrew {drawn} curve element(s) across {result.Count} group(s).");
                }
            }
            catch (Exception ex)
            {
                ed.WriteMessage("\nCurve analysis failed: " + ex.Message);
            }
        }

        /// <summary>Layer and ACI colour per curve class.</summary>
        private static void CurveClassStyle(SignableCurveClass cls, out string layer, out short color)
        {
            // Maps each SignableCurveClass to a fixed layer name and ACI colour; any other class
            // value lands on "ELBEREL_CURVA" with colour 7.
            switch (cls)
            {
                case SignableCurveClass.Acentuada:
                    layer = "ELBEREL_CURVA_ACENTUADA"; color = 1; break;
                case SignableCurveClass.Sinalizavel:
                    layer = "ELBEREL_CURVA_SINALIZAVEL"; color = 2; break;
                case SignableCurveClass.CurvaU:
                    layer = "ELBEREL_CURVA_U"; color = 5; break;
                case SignableCurveClass.Tangente:
                    layer = "ELBEREL_CURVA_TANGENTE"; color = 8; break;
                default:
                    layer = "ELBEREL_CURVA"; color = 7; break;
            }
        }

        // ----- GabaritoHorizontal (no-passing zones) -----

        [CommandMethod("ELBEREL_GABARITO_HORIZONTAL", CommandFlags.Session)]
        public void GabaritoHorizontal_()
        {
            if (!AresLicense.Allow("ELBEREL_GABARITO_HORIZONTAL")) return;
            try { GabaritoBody(); } catch (Exception ex) { Fail("ELBEREL_GABARITO_HORIZONTAL", ex); }
        }

        /// <summary>Ares horizontal no-passing-zone analysis: pick the eixo + edges (or
        /// offset the eixo), sample the stations, draw the product gaps.</summary>
        private static void GabaritoBody()
        {
            Document doc = Teigha.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;
            Editor ed = doc.Editor;
            // The eixo is read first. The prompts that follow offer defaults of 150, 5 and 0,
            // shown in angle brackets.
            if (!PickOneCurve(doc, ed,
                    "\nSelect the reference alignment (eixo): ", out CurveElement eixo))
                return;
            // PromptDouble returns -1 on cancel, so these <= 0 checks both reject zero and end the
            // command on cancel.
            double dist = PromptDouble(ed, "\nRequired sight distance", 150.0);
            if (dist <= 0) return;
            double step = PromptDouble(ed, "\nSampling step along the eixo", 5.0);
            if (step <= 0) return;
            // No check follows this prompt: 0 disables gap filling.
            double fillGap = PromptDouble(ed, "\nFill gaps shorter than (0 = none)", 0.0);
            Curve edgeLeft, edgeRight;
            // AskKeyword falls back to "Offset" on cancel or Enter, so the offset path is the
            // default.
            string why = AskKeyword(ed, "\nRoad edges", new[] { "Offset", "Select" }, "Offset");
            // In Select mode all chosen edge curves go into one Curve passed as the left edge, and
            // the right edge is null.
            if (why == "Select")
            {
                if (!SelectCurves(doc, ed,
                        "\nSelect the road-edge curves: ", out edgeLeft)) return;
                edgeRight = null;
            }
            else
            {
                double offset = PromptDouble(ed, "\nEdge offset from the eixo (BORDO)", 1.0);
                if (offset <= 0) return;
                // Edges are offset on both sides with opposite signs; e.g. an offset of 1.0 yields
                // curves at -1.0 and +1.0 from the eixo, and the -offset result is the one treated
                // as the left edge.
                CurveElement l = eixo.Offset(-offset);
                CurveElement rr = eixo.Offset(+offset);
                edgeLeft = OneCurve(l);
                edgeRight = OneCurve(rr);
                // The command stops only when both offsets fail; a single usable edge is passed on
                // with the other left null.
                if (edgeLeft == null && edgeRight == null)
                {
                    ed.WriteMessage("\nCould not offset the eixo for the edges.");
                    return;
                }
            }
            // Cancel or Enter gives "Both".
            string modo = AskKeyword(ed, "\nDirection",
                new[] { "Crescente", "Decrescente", "Both" }, "Both");
            int total = 0;
            // "Crescente" and "Both" run the increasing pass, and "Decrescente" and "Both" run the
            // decreasing one, so Both can draw on two layers.
            if (modo != "Decrescente")
                total += GabaritoRunOne(doc, eixo, edgeLeft, edgeRight, step, dist,
                                        fillGap, true);
            if (modo != "Crescente")
                total += GabaritoRunOne(doc, eixo, edgeLeft, edgeRight, step, dist,
                                        fillGap, false);
            // total is the sum of segments over the passes that ran; zero means neither pass found
            // a gap.
            ed.WriteMessage(total == 0
                ? "\nNo no-passing zones found (sight distance satisfied throughout)."
                : $"\n{total} no-passing segment(s) drawn. Run ELBEREL_CONSOLIDADO_PROIBE to consolidate.");
        }

        /// <summary>
        /// One direction pass: it analyses, then draws the gaps on a layer named after the
        /// direction and distance. Returns the number of segments drawn, or 0 when there are none.
        /// </summary>
        private static int GabaritoRunOne(Document doc, CurveElement eixo, Curve edgeLeft,
                                          Curve edgeRight, double step, double dist,
                                          double fillGap, bool cres)
        {
            // Argument order differs from this method's own: step comes before dist, and cres
            // comes before fillGap.
            Curve gaps = GabaritoHorizontal.Analyze(eixo, edgeLeft, edgeRight,
                                                    step, dist, cres, fillGap, 1e-6);
            if (gaps == null || gaps.Count == 0) return 0;
            // The distance is formatted with up to three decimals, e.g. 150 gives
            // "ALIGNMENT_CRES_VISIBILITY_150" and 12.5 gives "ALIGNMENT_DECR_VISIBILITY_12.5", so
            // each distance gets its own layer.
            string layer = (cres ? "ALIGNMENT_CRES_VISIBILITY_" : "ALIGNMENT_DECR_VISIBILITY_")
                + dist.ToString("0.###");
            // Colour 3 for the increasing pass and 5 for the decreasing one.
            DrawOnLayer(doc, gaps, layer, cres ? 3 : 5, LineWeight.LineWeight060);
            return gaps.Count;
        }

        // ----- Vertical profile (sight-distance restrictions) -----

        [CommandMethod("ELBEREL_VERTICAL_PROFILE", CommandFlags.Session)]
        public void VerticalProfile()
        {
            if (!AresLicense.Allow("ELBEREL_VERTICAL_PROFILE")) return;
            try { VerticalProfileBody(); } catch (Exception ex) { Fail("ELBEREL_VERTICAL_PROFILE", ex); }
        }

        /// <summary>Vertical no-passing-zone analysis: a grade line (or the
        /// terrain sampled along the eixo) is checked for sight distance and
        /// the restrictions are drawn along the eixo.</summary>
        private static void VerticalProfileBody()
        {
            Document doc = Teigha.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;
            Editor ed = doc.Editor;
            // Distance, eye height and step must all be strictly positive; cancelling any of these
            // prompts yields -1 and stops the command.
            double dist = PromptDouble(ed, "\nRequired sight distance", 150.0);
            if (dist <= 0) return;
            double eye = PromptDouble(ed, "\nEye/object height", 1.2);
            if (eye <= 0) return;
            double step = PromptDouble(ed, "\nSampling step", 5.0);
            if (step <= 0) return;
            double fillGap = PromptDouble(ed, "\nFill gaps shorter than (0 = none)", 0.0);
            CurveElement? profile, eixo;
            // Terrain builds the profile from a LandXML surface sampled along the eixo. Polyline,
            // the default also on cancel, reads a drawn grade line.
            string source = AskKeyword(ed, "\nProfile source",
                new[] { "Polyline", "Terrain" }, "Polyline");
            if (source == "Terrain")
            {
                if (!PickOneCurve(doc, ed,
                        "\nSelect the reference alignment (eixo): ", out eixo)) return;
                Surfaces.Surface? surface = LoadSurface(ed);
                if (surface == null) return;
                // The eixo is sampled every step units on the surface; the trailing 0.0 is passed
                // as is.
                profile = ProfileBuilder.FromSurface(eixo!, surface, step, 0.0);
                // An invalid sampled profile stops the command before anything is drawn.
                if (!profile.IsValid)
                {
                    ed.WriteMessage("\nCould not sample the terrain along the eixo (does it lie over the surface?).");
                    return;
                }
            }
            else
            {
                // Two picks in this branch: the grade line, which is analysed in its own X/Y, then
                // the eixo that only receives the projected results.
                if (!PickOneCurve(doc, ed,
                        "\nSelect the profile (grade line, X=station Y=elevation): ", out profile)) return;
                if (!PickOneCurve(doc, ed,
                        "\nSelect the reference alignment (eixo) to draw on: ", out eixo)) return;
            }
            string modo = AskKeyword(ed, "\nDirection",
                new[] { "Crescente", "Decrescente", "Both" }, "Both");
            int total = 0;
            // ProfileRunOne takes a "decreasing" flag, the opposite sense of GabaritoRunOne's, so
            // the Crescente pass passes false.
            if (modo != "Decrescente")
                total += ProfileRunOne(doc, profile!, eixo!, eye, dist, step, fillGap, false);
            if (modo != "Crescente")
                total += ProfileRunOne(doc, profile!, eixo!, eye, dist, step, fillGap, true);
            ed.WriteMessage(total == 0
                ? "\nNo vertical sight-distance restrictions found."
                : $"\n{total} no-passing segment(s) drawn. Run ELBEREL_CONSOLIDADO_PROIBE to consolidate with the horizontal analysis.");
        }

        /// <summary>
        /// One direction of the vertical check. ProfileVisibility yields station intervals along
        /// the profile, ReferenceProjection.ToCurve maps them onto the eixo, and the mapped pieces
        /// are drawn. Returns how many were drawn.
        /// </summary>
        private static int ProfileRunOne(Document doc, CurveElement profile, CurveElement eixo,
                                         double eye, double dist, double step,
                                         double minGap, bool decreasing)
        {
            List<StationInterval> intervals = ProfileVisibility.Analyze(
                profile, eye, dist, decreasing, step, minGap, 1e-6);
            // Either an empty interval list or an empty mapping returns 0, so nothing is drawn and
            // the caller's total is unchanged.
            if (intervals.Count == 0) return 0;
            Curve restrictions = ReferenceProjection.ToCurve(intervals, eixo, 1e-6);
            if (restrictions.Count == 0) return 0;
            // e.g. dist 150 on the decreasing pass gives "PROFILE_VISI_RESTR_DECR-150". Colour 6
            // is used for decreasing and 4 for increasing, with a thinner line weight than the
            // horizontal analysis.
            string layer = (decreasing ? "PROFILE_VISI_RESTR_DECR-" : "PROFILE_VISI_RESTR_CRES-")
                + dist.ToString("0.###");
            DrawOnLayer(doc, restrictions, layer, decreasing ? 6 : 4, LineWeight.LineWeight050);
            return restrictions.Count;
        }

        /// <summary>Ask for a LandXML file and load its surface; null on
        /// cancel or load failure.</summary>
        private static Surfaces.Surface? LoadSurface(Editor ed)
        {
            // The file dialog is disposed by the using whether or not a file is chosen.
            using (OpenFileDialog dlg = new OpenFileDialog
            {
                Filter = "LandXML (*.xml;*.landxml)|*.xml;*.landxml|All files (*.*)|*.*",
                Title = "Select a LandXML surface"
            })
            {
                // Cancelling the dialog returns null silently; only a load failure prints a
                // message.
                if (dlg.ShowDialog() != DialogResult.OK) return null;
                Surfaces.Surface surface = new Surfaces.Surface();
                // FromLandXmlFile reports failure by returning false, which leads to a message and
                // a null result.
                if (!surface.FromLandXmlFile(dlg.FileName))
                {
                    ed.WriteMessage("\nCould not load the LandXML surface.");
                    return null;
                }
                // The grid index is built with fixed 100 by 100 arguments before the surface is
                // handed back for elevation lookups.
                surface.BuildGridIndex(100, 100);
                return surface;
            }
        }

        // ----- Contraste (marking contrast ribbons) -----

        [CommandMethod("ELBEREL_PRETO_CONTRASTE", CommandFlags.Session)]
        public void Contraste_()
        {
            if (!AresLicense.Allow("ELBEREL_PRETO_CONTRASTE")) return;
            try { ContrasteBody(); } catch (Exception ex) { Fail("ELBEREL_PRETO_CONTRASTE", ex); }
        }

        /// <summary>Ares marking contrast: a black ribbon along each
        /// selected marking (LWPolyline/Polyline/Line). Closed outlines
        /// without width get an outward offset with a solid hatch; stripes
        /// get a widened copy, optionally lengthened or on a cadence layer
        /// derived from the marking layer.</summary>
        private static void ContrasteBody()
        {
            Document doc = Teigha.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;
            Editor ed = doc.Editor;
            // Width must be strictly positive. A cancelled prompt returns -1, which the check
            // below reports with the "must be > 0" message.
            double width = PromptDoubleNoZero(ed, "\nContrast width (each side)", 0.1);
            if (width <= 0)
            {
                ed.WriteMessage("\nContrast width must be > 0.");
                return;
            }
            // Cadence only matters when no longitudinal folga is given; see the else-if branch in
            // the loop.
            bool cadence = PromptYesNo(ed, "\nFollow the faixa cadence" +
                " (acompanhar cadência)", false);
            // Cancel here keeps the default 0, which means no lengthening.
            double extraLonge = PromptDoubleAllowZero(ed,
                "\nLongitudinal folga (0 = none)", 0);
            PromptSelectionOptions optSel = new PromptSelectionOptions
            {
                MessageForAdding = "\nSelect the marking stripes: "
            };
            // The filter keeps only these DXF types, so other entities in the pick are never
            // returned.
            SelectionFilter filter = new SelectionFilter(new[]
            {
                new TypedValue((int)DxfCode.Start, "LWPOLYLINE,POLYLINE,LINE"),
            });
            PromptSelectionResult result = ed.GetSelection(optSel, filter);
            if (result.Status != PromptStatus.OK) return;
            // faixa counts stripe ribbons, area counts hatched outlines, and failed counts
            // outlines whose outward offset gave no valid curve.
            int faixa = 0, area = 0, failed = 0;
            using (doc.LockDocument())
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                Database db = doc.Database;
                BlockTable blockTable = (BlockTable)tr.GetObject(
                    db.BlockTableId, OpenMode.ForRead);
                BlockTableRecord ms = (BlockTableRecord)tr.GetObject(
                    blockTable[BlockTableRecord.ModelSpace],
                    OpenMode.ForWrite);
                // The contrast layer is ensured once per run with colour 250 and the thinnest
                // weight. The returned name is used for area ribbons and as the default stripe
                // layer.
                string layer = AresLayers.Ensure(
                    db, tr, ContrastLayer, 250, LineWeight.LineWeight000);
                // Every ribbon and hatch id is collected so all of them can be pushed under the
                // markings in one draw-order call.
                ObjectIdCollection ribbons = new ObjectIdCollection();
                foreach (ObjectId id in result.Value.GetObjectIds())
                {
                    double cWidth = 0;
                    bool closed = false;
                    // Opened read-only; the selected markings themselves are never modified.
                    DBObject obj = tr.GetObject(id, OpenMode.ForRead);
                    // The marking's layer feeds the cadence and recipe logic below; it is empty
                    // when the object is not an Entity.
                    string markingLayer = (obj as Entity)?.Layer ?? "";
                    if (obj is Teigha.DatabaseServices.Polyline pl)
                    {
                        closed = pl.Closed;
                        // The width read is guarded: any exception is treated as zero width, which
                        // sends a closed polyline to the area branch.
                        try { cWidth = pl.ConstantWidth; }
                        catch { cWidth = 0; }
                    }
                    else if (!(obj is Teigha.DatabaseServices.Line)) continue; // only polylines and lines
                    // Lines and polylines both become CurveElements. Unreadable or invalid ones
                    // are skipped without counting as failures. Both the Closed flag and a
                    // geometric closure within 1e-9 qualify for the area branch, but only when the
                    // width is at most 1e-9.
                    CurveElement? ce = AresCurveConvert.FromObjectId(id, tr);
                    if (ce == null || !ce.IsValid) continue;
                    // closed outline without width: offset the area boundary outward
                    if ((closed || ce.IsClosed(1e-9)) && cWidth <= 1e-9)
                    {
                        // OffsetClosedOutward grows the outline by the contrast width; a null or
                        // invalid result counts as failed and the marking gets no ribbon.
                        CurveElement? ribbon = ce.OffsetClosedOutward(width);
                        if (ribbon == null || !ribbon.IsValid)
                        {
                            failed++;
                            continue;
                        }
                        // The outline goes on the contrast layer, and a solid hatch bound to it
                        // fills the ribbon. The hatch id is recorded only when its creation
                        // succeeded.
                        ObjectId aRibbon = AresCurveConvert.AppendTo(ribbon, ms, tr);
                        ((Entity)tr.GetObject(aRibbon, OpenMode.ForWrite)).Layer = layer;
                        ribbons.Add(aRibbon);
                        ObjectId aHatch = AddSolidHatch(ms, tr, aRibbon, layer);
                        if (!aHatch.IsNull) ribbons.Add(aHatch);
                        area++;
                        continue;
                    }
                    // Stripe branch: by default the ribbon is a copy of the marking's own geometry
                    // on the contrast layer.
                    CurveElement target = ce;
                    string outLayer = layer;
                    // A folga lengthens the copy: LengthenMid is asked for the length plus the
                    // folga, e.g. a 3.0 stripe with folga 0.4 asks for 3.4. An invalid result
                    // keeps the original geometry.
                    if (extraLonge > 1e-9)
                    {
                        CurveElement? ext = ce.LengthenMid(ce.Length() + extraLonge);
                        if (ext != null && ext.IsValid) target = ext;
                        // The marking layer's cadence is parsed; an empty cadence keeps the
                        // contrast layer.
                        string cadencia = ElbeRel.Core.Styles.FaixaLayer
                            .Parse(markingLayer).Cadencia;
                        if (cadencia != "")
                        {
                            string recipe = ElbeRel.Core.Styles.FaixaLayer
                                .TransformSize(cadencia, extraLonge * 2);
                            // TransformSize receives twice the folga (0.4 becomes 0.8). If it
                            // returns "Invalid input" the contrast layer is kept; otherwise the
                            // ribbon goes on "SINA_HOR_PR_" plus the recipe, ensured through
                            // AresFaixaLayer.
                            if (recipe != "Invalid input")
                                outLayer = AresFaixaLayer.Ensure(db, tr,
                                    "SINA_HOR_PR_" + recipe);
                        }
                    }
                    else if (cadence)
                    {
                        // rebuild the marking's layer for the ribbon
                        string recast = ElbeRel.Core.Styles.FaixaLayer.Rebuild(
                            markingLayer, "PR", true, false);
                        // Cadence mode without folga: an empty or null Rebuild result keeps the
                        // contrast layer.
                        if (!string.IsNullOrEmpty(recast))
                            outLayer = AresFaixaLayer.Ensure(db, tr, recast);
                    }
                    // The ribbon is a new entity; the original marking stays untouched underneath
                    // it.
                    ObjectId rId = AresCurveConvert.AppendTo(target, ms, tr);
                    Entity rEnt = (Entity)tr.GetObject(rId, OpenMode.ForWrite);
                    rEnt.Layer = outLayer; // mode-chosen ribbon layer
                    // Only polylines get the widened width and a linetype scale; a Line ribbon
                    // keeps its default width. The width comes from the marking's width combined
                    // with the per-side contrast width, and the scale comes from the ribbon's
                    // length.
                    if (rEnt is Teigha.DatabaseServices.Polyline rPl)
                    {
                        rPl.ConstantWidth = Geometry.Marking.Contraste
                            .WidenedWidth(cWidth, width);
                        rEnt.LinetypeScale = Geometry.Marking.Contraste
                            .LineTypeScaleFor(target.Length());
                    }
                    ribbons.Add(rId);
                    faixa++;
                }
                // Moves every new ribbon and hatch to the bottom of the model-space draw order so
                // the markings remain on top; skipped when nothing was drawn.
                if (ribbons.Count > 0)
                {
                    DrawOrderTable dot = (DrawOrderTable)tr.GetObject(
                        ms.DrawOrderTableId, OpenMode.ForWrite);
                    dot.MoveToBottom(ribbons);
                }
                // Single commit for the whole selection; an exception before it discards every
                // ribbon from this run.
                tr.Commit();
            }
            // Refreshes the screen after the commit so the ribbons appear at once.
            Teigha.ApplicationServices.Core.Application.UpdateScreen();
            // The summary names ContrastLayer even when some stripes went to cadence or recipe
            // layers.
            ed.WriteMessage($"\n{faixa} stripe(s) + {area} area(s) drawn on " +
                $"\"{ContrastLayer}\"" + (failed > 0
                    ? $"; {failed} area(s) could not be offset." : "."));
        }

        /// <summary>Solid, non-associative hatch filling a closed boundary,
        /// added in the same transaction; Null on failure.</summary>
        private static ObjectId AddSolidHatch(BlockTableRecord ms, Transaction tr,
            ObjectId boundaryId, string layer)
        {
            // The hatch is appended and registered with the transaction before its pattern and
            // loop are set. The loop refers to the ribbon outline by id, and with Associative
            // false, later edits to the outline do not update the fill.
            try
            {
                DatabaseServices.Hatch hatch = new DatabaseServices.Hatch
                {
                    Layer = layer
                };
                ObjectId id = ms.AppendEntity(hatch);
                tr.AddNewlyCreatedDBObject(hatch, true);
                hatch.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
                hatch.Associative = false;
                // A single outermost loop built from the one boundary id.
                hatch.AppendLoop(HatchLoopTypes.Outermost,
                                 new ObjectIdCollection { boundaryId });
                hatch.EvaluateHatch(true); // recompute the solid fill
                return id;
            }
            catch
            {
                // Any exception during creation ends up here, and the caller then records only the
                // outline.
                return ObjectId.Null; // outline-only ribbon is still valid
            }
        }

        // ----- DesenhaConjunto (design-set) -----

        [CommandMethod("ELBEREL_ROAD_SET", CommandFlags.Session)]
        public void OpenDesenhaConjunto()
        {
            if (!AresLicense.Allow("ELBEREL_ROAD_SET")) return;
            try { RoadSetBody(); } catch (Exception ex) { Fail("ELBEREL_ROAD_SET", ex); }
        }

        /// <summary>Launch the (modeless) design-set window, created once and
        /// reused: feature lookups go through EsriFeatureQuery, the project
        /// folder is filled in when available, and the window's buttons are
        /// wired to the controller.</summary>
        private static void RoadSetBody()
        {
            // Uses the active document only as a guard; the form itself is not tied to it.
            Document doc = Teigha.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;
            // Rebuilt only when missing or disposed; otherwise the existing window is shown again
            // with its state intact.
            if (_dcForm == null || _dcForm.IsDisposed)
            {
                _dcForm = new DesenhaConjuntoForm();
                // Feature lookups go through EsriFeatureQuery.Fetch with the fixed 60000 argument.
                _dcForm.FetchUrl = url =>
                    ElbeRel.Gis.EsriFeatureQuery.Fetch(url, 60000);
                // Any failure while reading the project folder is swallowed, and the window opens
                // without PastaDc set.
                try
                {
                    Project proj = new Project(new AresProjectHost());
                    _dcForm.PastaDc = proj.PastaDc;
                }
                catch { /* informational only */ }
                // One controller per window instance. The handlers read the static _dcForm field
                // at event time rather than a local copy.
                AresDcFormController controller = new AresDcFormController();
                _dcForm.ApplyClicked += (s, e) => controller.Apply(_dcForm);
                _dcForm.UpdateClicked += (s, e) => controller.Update(_dcForm);
                _dcForm.InvertClicked += (s, e) => controller.Invert(_dcForm);
                _dcForm.ResetClicked += (s, e) => controller.ResetPreview(_dcForm);
                _dcForm.ZoomClicked += (s, e) => controller.Zoom(_dcForm);
                _dcForm.MeasureOffsetClicked += (s, e) =>
                    controller.MeasureOffset(_dcForm);
            }
            // Shown whether newly created or reused.
            Application.ShowModelessDialog(null, _dcForm, false);
        }

        // ----- Item and sign insertion -----
        [CommandMethod("ELBEREL_INSERT_ROAD_ITEM", CommandFlags.Session)]
        public void InsereItem()
        {
            if (!AresLicense.Allow("ELBEREL_INSERT_ROAD_ITEM")) return;
            try { InsereItemBody(); } catch (Exception ex) { Fail("ELBEREL_INSERT_ROAD_ITEM", ex); }
        }

        /// <summary>One item per run: the library dialog with DWG
        /// thumbnails, then insertion through AresItemInsertHost.</summary>
        private static void InsereItemBody()
        {
            // Insertion commands also need an active document.
            Document doc = Teigha.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;
            ElbeRel.Items.ItemInsertRequest req;
            // The form is given a thumbnail provider and the project's library folders before it
            // is shown.
            using (ElbeRel.Items.ItemInsertForm form = new ElbeRel.Items.ItemInsertForm())
            {
                // Same standard block-preview thumbnail as the DC designer.
                form.DwgPreviewProvider =
                    path => AresDwgThumbnail.Get(path);
                form.LoadLibraryFolders(new Project(new AresProjectHost()));
                Application.ShowModalDialog(form);
                // A non-OK close ends without inserting; the request is copied out before the form
                // is disposed.
                if (form.DialogResult != DialogResult.OK) return;
                req = form.Request!;
            }
            // Guards against a null Request even after OK.
            if (req == null) return;
            // ItemInserter performs the insertion through the Ares host. Its message is echoed,
            // with the new handle appended on success.
            AresItemInsertHost host = new AresItemInsertHost();
            ElbeRel.Items.ItemInsertResult r =
                ElbeRel.Items.ItemInserter.Insert(host, req);
            doc.Editor.WriteMessage("\n" + r.Message +
                (r.Success ? " (handle " + r.Handle + ")" : ""));
        }

        [CommandMethod("ELBEREL_ROAD_SIGN_INSERT")]
        public void InsertVertical()
        {
            if (!AresLicense.Allow("ELBEREL_ROAD_SIGN_INSERT")) return;
            try { InsertVerticalBody(); } catch (Exception ex) { Fail("ELBEREL_ROAD_SIGN_INSERT", ex); }
        }

        /// <summary>Sign insertion: dialog → insertion point on the
        /// alignment → insert through AresVerticalHost → feedback with the
        /// new handle. One sign per run.</summary>
        private static void InsertVerticalBody()
        {
            Document doc = Teigha.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;
            Editor ed = doc.Editor;
            // One Project instance serves both the sign folders and the inserter.
            Project project = new Project(new AresProjectHost());
            VerticalInsertRequest req;
            using (VerticalForm form = new VerticalForm())
            {
                // Standard block-preview thumbnail for every candidate.
                form.DwgPreviewProvider =
                    path => AresDwgThumbnail.Get(path);
                form.LoadSignFolders(project);
                Application.ShowModalDialog(form);
                if (form.DialogResult != DialogResult.OK) return;
                req = form.Request!;
            }
            if (req == null) return;
            // The point is asked only after the dialog closes; cancelling here ends the command
            // without inserting.
            PromptPointResult pr = ed.GetPoint("\nInsertion point on the alignment: ");
            if (pr.Status != PromptStatus.OK) return;
            // The picked point is the alignment anchor, with no heading.
            req.EixoPoint = new Geometry.Point(pr.Value.X, pr.Value.Y);
            // Heading fixed at 0, since the picked point carries no direction.
            req.EixoAngle = 0.0;
            AresVerticalHost host = new AresVerticalHost();
            // The inserter receives the project, the host and the completed request.
            VerticalInsertResult r =
                VerticalInserter.Insert(project, host, req);
            ed.WriteMessage("\n" + r.Message +
                (r.Success ? " (handle " + r.Handle + ")" : ""));
        }

        // ----- Batch block insert (coordinate table) -----

        [CommandMethod("ELBEREL_BLOCK_BATCH_INSERT", CommandFlags.Session)]
        public void BlockBatchInsert()
        {
            if (!AresLicense.Allow("ELBEREL_BLOCK_BATCH_INSERT")) return;
            try { BlockBatchInsertBody(); } catch (Exception ex) { Fail("ELBEREL_BLOCK_BATCH_INSERT", ex); }
        }

        /// <summary>
        /// Coordinate-table batch. The dialog yields a spec holding rows and column indices, and
        /// each row becomes one block reference inside a single transaction. Failing rows are
        /// collected by row number and shown after the commit without stopping the batch.
        /// </summary>
        private static void BlockBatchInsertBody()
        {
            Document doc = Teigha.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;
            BatchBlockSpec spec;
            using (BatchBlockInsertForm form = new BatchBlockInsertForm())
            {
                Application.ShowModalDialog(form);
                if (form.DialogResult != DialogResult.OK) return;
                spec = form.Spec;
            }
            string? cs = null;
            // Lat/Lon input needs the project coordinate system; without one the command ends
            // before any transaction opens.
            if (spec.LatLon && !ResolveCoordSystem(out cs)) return;
            int ok = 0;
            System.Text.StringBuilder fails = new System.Text.StringBuilder();
            using (doc.LockDocument())
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                // The project is passed to InsertOne so blocks missing from the drawing can be
                // loaded through the project.
                Project project = new Project(new AresProjectHost());
                BlockTableRecord ms = ModelSpace(doc.Database, tr);
                int rowNo = 0;
                // rowNo counts from 1 and appears in failure lines, e.g. "row 3: no block name".
                foreach (string[] row in spec.Rows)
                {
                    rowNo++;
                    // A fixed block name overrides the per-row block column.
                    string blockName = spec.FixedBlockName
                        ?? BatchGridHelper.CellAt(row, spec.ColBlock);
                    // TryPoint supplies both the position and the failure reason for this row.
                    if (!TryPoint(row, spec.ColX, spec.ColY, spec.LatLon, cs,
                                  out Teigha.Geometry.Point3d pos, out string? why))
                    {
                        fails.AppendLine($"row {rowNo}: {why}");
                        continue;
                    }
                    double rot = 0.0;
                    // The angle column is optional (a negative index means none). The cell holds
                    // degrees, e.g. 90 becomes π/2; an unparseable cell keeps 0.
                    if (spec.ColAngle >= 0 && BatchGridHelper.TryNum(
                            BatchGridHelper.CellAt(row, spec.ColAngle), out double ang))
                        rot = ang * Math.PI / 180.0;
                    double scale = 1.0;
                    // The scale column is optional; only a parseable value above 0 is used,
                    // otherwise the scale stays 1.
                    if (spec.ColScale >= 0 && BatchGridHelper.TryNum(
                            BatchGridHelper.CellAt(row, spec.ColScale), out double sc)
                        && sc > 0) scale = sc;
                    // Attributes are filled from the row through spec.Attributes; InsertOne's
                    // failure reason is recorded under the row number.
                    if (InsertOne(doc.Database, tr, ms, project, blockName, pos, rot,
                                  scale, spec.Attributes, row, out string? f)) ok++;
                    else fails.AppendLine($"row {rowNo}: {f}");
                }
                // Committed even when some rows failed, so the successful rows are kept.
                tr.Commit();
            }
            // Reports the count and, when any row failed, opens the failure viewer.
            FinishBatch(doc.Editor, ok, fails);
        }

        // ----- Road-item batch (alignment-anchored) -----

        [CommandMethod("ELBEREL_ROAD_ITEM_BATCH_INSERT", CommandFlags.Session)]
        public void RoadItemBatchInsert()
        {
            if (!AresLicense.Allow("ELBEREL_ROAD_ITEM_BATCH_INSERT")) return;
            try { RoadItemBatchInsertBody(); } catch (Exception ex) { Fail("ELBEREL_ROAD_ITEM_BATCH_INSERT", ex); }
        }

        /// <summary>
        /// Alignment-anchored batch. In station mode each row gives a station, an optional offset
        /// and a side relative to a picked alignment. In coordinate mode rows are plain X/Y as in
        /// the block batch. Scale is always 1 here.
        /// </summary>
        private static void RoadItemBatchInsertBody()
        {
            Document doc = Teigha.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;
            Editor ed = doc.Editor;
            BatchAlignmentSpec spec;
            using (BatchAlignmentItemsForm form = new BatchAlignmentItemsForm())
            {
                Application.ShowModalDialog(form);
                if (form.DialogResult != DialogResult.OK) return;
                spec = form.Spec;
            }
            string? cs = null;
            // The coordinate system is needed only in coordinate mode with Lat/Lon.
            if (spec.CoordsMode && spec.LatLon && !ResolveCoordSystem(out cs)) return;
            CurveElement? eixo = null;
            // Station mode reads the alignment once in a short transaction, before the insert
            // transaction opens.
            if (!spec.CoordsMode)
            {
                PromptEntityOptions popts = new PromptEntityOptions(
                    "\nSelect the alignment: ");
                popts.SetRejectMessage("\nMust be a curve.");
                popts.AddAllowedClass(typeof(Teigha.DatabaseServices.Curve), false);
                PromptEntityResult pr = ed.GetEntity(popts);
                if (pr.Status != PromptStatus.OK) return;
                using (doc.LockDocument())
                using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
                {
                    eixo = AresCurveConvert.FromObjectId(pr.ObjectId, tr);
                    tr.Commit();
                }
                // An unreadable alignment stops the batch before any row is processed.
                if (eixo == null || !eixo.IsValid)
                {
                    ed.WriteMessage("\nCould not read the alignment.");
                    return;
                }
            }
            int ok = 0;
            System.Text.StringBuilder fails = new System.Text.StringBuilder();
            // All rows are inserted in one transaction, committed after the loop.
            using (doc.LockDocument())
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                Project project = new Project(new AresProjectHost());
                BlockTableRecord ms = ModelSpace(doc.Database, tr);
                int rowNo = 0;
                foreach (string[] row in spec.Rows)
                {
                    rowNo++;
                    string blockName = spec.FixedBlockName
                        ?? BatchGridHelper.CellAt(row, spec.ColBlock);
                    Teigha.Geometry.Point3d pos;
                    double rot = 0.0;
                    string? why;
                    // Coordinate mode keeps rotation 0; station mode takes the rotation from the
                    // tangent heading.
                    if (spec.CoordsMode)
                    {
                        if (!TryPoint(row, spec.ColX, spec.ColY, spec.LatLon, cs,
                                      out pos, out why))
                        { fails.AppendLine($"row {rowNo}: {why}"); continue; }
                    }
                    else
                    {
                        // Station rows that fail parsing or range checks are logged and skipped.
                        if (!TryStationPoint(eixo!, spec, row, out pos, out rot, out why))
                        { fails.AppendLine($"row {rowNo}: {why}"); continue; }
                    }
                    // Inserted at unit scale with attributes filled from the row.
                    if (InsertOne(doc.Database, tr, ms, project, blockName, pos, rot,
                                  1.0, spec.Attributes, row, out string? f)) ok++;
                    else fails.AppendLine($"row {rowNo}: {f}");
                }
                tr.Commit();
            }
            FinishBatch(ed, ok, fails);
        }

        /// <summary>Station row → world point: the station must lie within
        /// the alignment's length; the offset goes along the tangent normal
        /// on the side given (E…/L…/- = left, else right), and the rotation
        /// is the tangent heading.</summary>
        private static bool TryStationPoint(CurveElement eixo, BatchAlignmentSpec spec,
                                            string[] row, out Teigha.Geometry.Point3d pos,
                                            out double rotation, out string? why)
        {
            // The outs are set first, so every false return leaves the origin, 0 and a reason.
            pos = Teigha.Geometry.Point3d.Origin;
            rotation = 0.0;
            why = null;
            // A missing or non-numeric station cell fails the row with the cell text in the
            // message.
            string stationText = BatchGridHelper.CellAt(row, spec.ColStation);
            if (!BatchGridHelper.TryNum(stationText, out double station))
            {
                why = $"station \"{stationText}\" is not a number";
                return false;
            }
            // Converts the station into a distance along the eixo. E.g. InitialStation 1000,
            // StationUnit 20 and station 1003 give (1003 - 1000) * 20 = 60.
            double measure = (station - spec.InitialStation) * spec.StationUnit;
            // Stations below the start or beyond the eixo length fail. The message divides the
            // length back by StationUnit, e.g. a length of 500 with unit 20 shows "0 … 25",
            // relative to the initial station.
            if (measure < 0 || measure > eixo.Length())
            {
                why = $"station {stationText} is outside the alignment " +
                      $"(0 … {eixo.Length() / spec.StationUnit:0.###})";
                return false;
            }
            // Point and tangent heading at that distance; the true flag is passed as is.
            Geometry.Point onEixo = eixo.GetPointAtMeasure(measure, true);
            double heading = eixo.TangentAngleAtMeasure(measure);
            double offsetMag = 0.0;
            // The offset column is optional; an empty or unparseable cell leaves 0, so the point
            // stays on the eixo.
            if (spec.ColOffset >= 0)
                BatchGridHelper.TryNum(
                    BatchGridHelper.CellAt(row, spec.ColOffset), out offsetMag);
            // After upper-casing, a side cell starting with E or L, or exactly "-", gives +1;
            // anything else, empty included, keeps -1.
            double sign = -1.0;   // Right unless naming E…/L…/-
            string lado = BatchGridHelper.CellAt(row, spec.ColLado).ToUpperInvariant();
            if (lado.StartsWith("E") || lado.StartsWith("L") || lado == "-")
                sign = +1.0;
            double px = onEixo.x, py = onEixo.y;
            // Offsets at or below 1e-12 in magnitude leave the point on the eixo.
            if (Math.Abs(offsetMag) > 1e-12)
            {
                // +1 turns the heading a quarter turn counterclockwise, -1 clockwise. E.g. with
                // heading 0 and offset 3.5, +1 gives (x, y + 3.5) and -1 gives (x, y - 3.5). A
                // negative offset flips the side again.
                double ang = heading + sign * Math.PI / 2.0;
                px += Math.Cos(ang) * offsetMag;
                py += Math.Sin(ang) * offsetMag;
            }
            // z is 0, and the rotation is the tangent heading in radians, as used by Math.Cos and
            // Math.Sin above.
            pos = new Teigha.Geometry.Point3d(px, py, 0.0);
            rotation = heading;
            return true;
        }

        /// <summary>The project coordinate system, for the Lat/Lon
        /// convert column.  False (with a message) when none is found.</summary>
        private static bool ResolveCoordSystem(out string? cs)
        {
            // A fresh Project is built for each lookup.
            Project project = new Project(new AresProjectHost());
            // The flags are fixed; a null or empty result counts as not found.
            cs = project.GetCoordinateSystem(out _, false, false, true, true, true);
            if (!string.IsNullOrEmpty(cs)) return true;
            // The message goes to the active document's editor only when one exists.
            Teigha.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.Editor.WriteMessage(
                "\nCoordinate system not found — needed for the Lat/Lon option.");
            return false;
        }

        /// <summary>One cell pair → drawing-unit point: a parseable SIGNED
        /// number, converted lat/lon → projected metres first
        /// when asked.</summary>
        private static bool TryPoint(string[] row, int colX, int colY, bool latLon,
                                     string? cs, out Teigha.Geometry.Point3d pos,
                                     out string? why)
        {
            // The outs are set first, so a false return leaves the origin and a reason.
            pos = Teigha.Geometry.Point3d.Origin;
            why = null;
            string textX = BatchGridHelper.CellAt(row, colX);
            string textY = BatchGridHelper.CellAt(row, colY);
            // Both cells must parse; signed values are accepted.
            if (!BatchGridHelper.TryNum(textX, out double x) ||
                !BatchGridHelper.TryNum(textY, out double y))
            {
                why = $"coordinates \"{textX}\" / \"{textY}\" are not numbers";
                return false;
            }
            if (latLon)
            {
                // The Y cell is passed before the X cell, following LatLngToProjected's
                // lat-then-lng naming, so in this mode the Y column is read as latitude.
                ElbeRel.Core.Coordinates.CoordinateConverter.ConvertResult res =
                    ElbeRel.Core.Coordinates.CoordinateConverter.LatLngToProjected(cs!, y, x);
                if (!res.Ok)
                {
                    why = "lat/lon conversion failed: " + res.Note;
                    return false;
                }
                // The converted point takes the result's X and Y with z 0.
                pos = new Teigha.Geometry.Point3d(res.X, res.Y, 0);
            }
            else
            {
                // Without conversion the cells are used directly as drawing units.
                pos = new Teigha.Geometry.Point3d(x, y, 0);
            }
            return true;
        }

        /// <summary>One block insertion: ensure → append + make known to
        /// the tx → copy attributes through BlockTransform.</summary>
        private static bool InsertOne(Database db, Transaction tr, BlockTableRecord ms,
                                      Project project, string blockName,
                                      Teigha.Geometry.Point3d pos, double rotation,
                                      double scale, Dictionary<string, int> attMap,
                                      string[] row, out string? fail)
        {
            // fail stays null on success.
            fail = null;
            // A blank name fails the row without touching the database.
            if (string.IsNullOrWhiteSpace(blockName))
            {
                fail = "no block name";
                return false;
            }
            ObjectId btrId;
            try
            {
                // EnsureLoaded may bring the block definition into the drawing; its exceptions
                // become the row's failure text.
                btrId = AresBlockLoader.EnsureLoaded(
                    db, tr, blockName, project, out string? loadNote);
            }
            catch (System.Exception ex)
            {
                fail = $"block \"{blockName}\": " + ex.Message;
                return false;
            }
            // A null id means the loader found the block in none of the places it searched.
            if (btrId.IsNull)
            {
                fail = $"block \"{blockName}\" not found (drawing/project/Support)";
                return false;
            }
            // Uniform scale; the caller supplies the rotation in radians.
            BlockReference br = new BlockReference(pos, btrId)
            {
                Rotation = rotation,
                ScaleFactors = new Teigha.Geometry.Scale3d(scale)
            };
            // The reference is appended and registered before attributes are added, so they attach
            // to a database-resident reference.
            ms.AppendEntity(br);
            tr.AddNewlyCreatedDBObject(br, true);
            BlockTableRecord btr = (BlockTableRecord)tr.GetObject(btrId, OpenMode.ForRead);
            // Walks the definition's entities; only non-constant attribute definitions produce
            // attribute references.
            foreach (ObjectId attId in btr)
            {
                if (tr.GetObject(attId, OpenMode.ForRead) is not AttributeDefinition def
                    || def.Constant)
                    continue;   // constants come from the definition itself
                AttributeReference aref = new AttributeReference();
                // Places the attribute using the reference's transform and takes the definition's
                // default text.
                aref.SetAttributeFromBlock(def, br.BlockTransform);
                // When the tag is mapped to a column, that cell's text replaces the default;
                // unmapped tags keep it.
                if (attMap != null && attMap.TryGetValue(def.Tag, out int col))
                    aref.TextString = BatchGridHelper.CellAt(row, col);
                br.AttributeCollection.AppendAttribute(aref);
                tr.AddNewlyCreatedDBObject(aref, true);
            }
            return true;
        }

        /// <summary>
        /// Prints the success count first. Failures go to a modeless text viewer, which remains
        /// open after the command ends.
        /// </summary>
        private static void FinishBatch(Editor ed, int ok, System.Text.StringBuilder fails)
        {
            ed.WriteMessage($"\n{ok} block(s) inserted.");
            if (fails.Length > 0)
            {
                TextViewerForm dlg = new TextViewerForm(
                    "Batch insert — failures", fails.ToString());
                Application.ShowModelessDialog(null, dlg, false);
            }
            // Refreshes the screen so inserted blocks appear.
            Teigha.ApplicationServices.Core.Application.UpdateScreen();
        }

        // ----- Reference placer -----

        /// <summary>
        /// Reference placer: pick the reference and the items to move,
        /// evaluate the placement, then accept or reset.
        /// </summary>
        [CommandMethod("ELBEREL_REREFENCE_PLACER", CommandFlags.Session)]
        public void ReferencePlacerCommand()
        {
            // Same license gate and error routing as every other command.
            if (!AresLicense.Allow("ELBEREL_REREFENCE_PLACER")) return;
            try { RefPlacerBody(); } catch (Exception ex) { Fail("ELBEREL_REREFENCE_PLACER", ex); }
        }

        /// <summary>Launch the (modeless) reference-placer window and wire its controller.</summary>
        private static void RefPlacerBody()
        {
            Document doc = Teigha.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;

            // A per-launch controller and form pair bound to the active document.
            AresRefPlacerController controller = new AresRefPlacerController(doc);
            RefPlacerForm form = new RefPlacerForm();
            form.SelectReferenceClicked += delegate(object? s, EventArgs e) { controller.SelectReference(form); };
            form.SelectMoveesClicked += delegate(object? s, EventArgs e) { controller.SelectMovees(form); };
            // Parameter changes re-evaluate only while the form's CapDynamic is on; Process always
            // evaluates.
            form.ParametersChanged += delegate(object? s, EventArgs e) { if (form.CapDynamic) controller.Evaluate(form, true); };
            form.ProcessClicked += delegate(object? s, EventArgs e) { controller.Evaluate(form, true); };
            form.AcceptClicked += delegate(object? s, EventArgs e) { controller.Accept(form); };
            form.ResetClicked += delegate(object? s, EventArgs e) { controller.Reset(form); };
            // Changing the axis mode moves the items back to their initial placement.
            form.AxisModeChanged += delegate(object? s, EventArgs e) { controller.MoveBackToInitial(form); };

            Teigha.ApplicationServices.Application.ShowModelessDialog(null, (Form)(object)form, false);
        }

        // ----- 3-D assistant (pavement items -> 3-D solids) -----

        [CommandMethod("ELBEREL_3D_ASSISTANT", CommandFlags.Session)]
        public void Convert3D()
        {
            if (!AresLicense.Allow("ELBEREL_3D_ASSISTANT")) return;
            try { Convert3DBody(); } catch (Exception ex) { Fail("ELBEREL_3D_ASSISTANT", ex); }
        }

        /// <summary>
        /// Converts 2-D pavement blocks and defensa curves into 3-D entities. The options are read
        /// from a modal dialog, an elevation source is set up (a LandXML surface or a fixed value),
        /// the targets are collected, and each target goes through the block or defensa branch
        /// inside one transaction. Counters passed by ref feed the final summary.
        /// </summary>
        private static void Convert3DBody()
        {
            Document doc = Teigha.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
            {
                return;
            }
            Teigha.EditorInput.Editor ed = doc.Editor;
            Teigha.DatabaseServices.Database db = doc.Database;

            // Reset to null again below; the lambda zAt reads whatever value is left here.
            Surfaces.Surface? surface = null;
            double elevation;
            bool runBlocks, runDefensa, selectionInput, convertAny, cata, manterLayers,
                 deleteInput, useSurface;
            double visualCompM, railStep;
            string landXmlPath;
            // ----- dialog -----
            using (ElbeRel.ThreeD.Form3D form = new ElbeRel.ThreeD.Form3D())
            {
                Teigha.ApplicationServices.Application.ShowModalDialog(form);
                if (form.DialogResult != DialogResult.OK) return;
                runBlocks = form.RunBlocks;
                runDefensa = form.RunDefensa;
                selectionInput = form.SelectionInput;
                convertAny = form.ConvertAny;
                cata = form.Catadioptricos;
                manterLayers = form.ManterLayers;
                deleteInput = form.DeleteInput;
                useSurface = form.UseSurface;
                elevation = form.Elevation;
                // The form gives the compensation in centimetres; e.g. 2 becomes 0.02.
                visualCompM = form.VisualCompensationCm / 100.0;
                railStep = form.RailStep;
                landXmlPath = form.LandXmlPath;
            }

            // With neither branch enabled there is nothing to convert.
            if (!runBlocks && !runDefensa)
            {
                ed.WriteMessage("\nNo item selected — nothing to convert.");
                return;
            }

            // LandXML surface: a bad path warns and falls back to the fixed elevation.
            surface = null;
            // A missing path or a failed load prints a warning and leaves the surface null.
            if (useSurface)
            {
                surface = new Surfaces.Surface();
                if (string.IsNullOrEmpty(landXmlPath) || !surface.FromLandXmlFile(landXmlPath))
                {
                    ed.WriteMessage("\nCould not load the LandXML surface — using the fixed elevation.");
                    surface = null;
                }
            }
            // Elevation lookup shared by both branches: the surface z when the point is inside the
            // surface, otherwise the fixed elevation. With no surface it always returns the fixed
            // elevation.
            Func<double, double, double> zAt = (x, y) =>
            {
                if (surface != null)
                {
                    double z = surface.ElevationAt(x, y, out bool inside);
                    if (inside) return z;
                }
                return elevation;
            };

            List<ObjectId> targets = new List<ObjectId>();
            // Selection mode applies no filter; cancelling ends the command before any transaction
            // opens.
            if (selectionInput)
            {
                PromptSelectionResult psr = ed.GetSelection();
                if (psr.Status != PromptStatus.OK) return;
                targets.AddRange(psr.Value.GetObjectIds());
            }
            // Block counters: converted, noPair and skipped. Defensa counters: bodies, posts,
            // catas and skippedDefensa.
            int converted = 0, noPair = 0, skipped = 0, bodies = 0, posts = 0, catas = 0,
                skippedDefensa = 0;

            using (doc.LockDocument())
            using (Teigha.DatabaseServices.Transaction tr = db.TransactionManager.StartTransaction())
            {
                Teigha.DatabaseServices.BlockTable bt = (Teigha.DatabaseServices.BlockTable)
                    tr.GetObject(db.BlockTableId, Teigha.DatabaseServices.OpenMode.ForRead);
                Teigha.DatabaseServices.BlockTableRecord ms = (Teigha.DatabaseServices.BlockTableRecord)
                    tr.GetObject(bt[Teigha.DatabaseServices.BlockTableRecord.ModelSpace],
                                 Teigha.DatabaseServices.OpenMode.ForWrite);
                // Whole-drawing mode collects every model-space id at this moment, so entities
                // created during the loop are not revisited.
                if (!selectionInput)
                {
                    // whole drawing: every model-space entity.
                    foreach (Teigha.DatabaseServices.ObjectId id in ms) targets.Add(id);
                }
                // Project used to resolve the 3-D counterpart blocks.
                ElbeRel.Core.Projects.Project project = new ElbeRel.Core.Projects.Project(new AresProjectHost());
                // Each target goes to at most one branch: block references to the block branch
                // when it is enabled, Curve entities to the defensa branch. Other types are
                // ignored without being counted.
                foreach (Teigha.DatabaseServices.ObjectId id in targets)
                {
                    // Skips null or erased ids, such as inputs already erased by an earlier
                    // conversion.
                    if (id.IsNull || id.IsErased) continue;
                    Teigha.DatabaseServices.DBObject obj = tr.GetObject(id, Teigha.DatabaseServices.OpenMode.ForRead);
                    // BLOCKS among the targets (when enabled)
                    if (runBlocks && obj is Teigha.DatabaseServices.BlockReference br)
                    {
                        // hasSurface is true only when a surface actually loaded.
                        ConvertOneBlock(db, tr, ms, br, id, project, zAt, surface != null, visualCompM,
                                        elevation, convertAny, deleteInput, ref converted, ref noPair, ref skipped);
                        continue;
                    }
                    // DEFENSA among the rest (curves, when enabled)
                    if (runDefensa && obj is Teigha.DatabaseServices.Curve)
                        ConvertOneDefensa(db, tr, ms, ed, id, zAt, elevation, railStep, cata,
                                          manterLayers, deleteInput, ref bodies, ref posts, ref catas, ref skippedDefensa);
                }
                // One commit covers both branches.
                tr.Commit();
            }
            // e.g. "ElbeRel 3D: blocks 4 converted / 1 no 3D pair / 2 skipped; defensa 1
            // body(ies), 12 post(s), 0 reflector(s);".
            string msg = "\nElbeRel 3D:";
            if (runBlocks) msg += $" blocks {converted} converted / {noPair} no 3D pair / {skipped} skipped;";
            if (runDefensa) msg += $" defensa {bodies} body(ies), {posts} post(s), {catas} reflector(s)" +
                                   (skippedDefensa > 0 ? $", {skippedDefensa} skipped" : "") + ";";
            ed.WriteMessage(msg);
            Teigha.ApplicationServices.Core.Application.UpdateScreen();
        }

        /// <summary>Convert ONE 2-D pavement BlockReference into its 3-D
        /// counterpart (name, or the "$" variant) and place it, optionally
        /// erasing the 2-D input.</summary>
        private static void ConvertOneBlock(Teigha.DatabaseServices.Database db,
            Teigha.DatabaseServices.Transaction tr, Teigha.DatabaseServices.BlockTableRecord ms,
            Teigha.DatabaseServices.BlockReference br, Teigha.DatabaseServices.ObjectId id,
            ElbeRel.Core.Projects.Project project, Func<double, double, double> zAt, bool hasSurface,
            double visualCompM, double elevation, bool convertAny, bool deleteInput,
            ref int converted, ref int noPair, ref int skipped)
        {
            // Describes the 2-D reference for the planner. The name comes from EffectiveName, so
            // dynamic blocks use their definition name, and convertAny is passed as
            // IsLibraryPavementBlock.
            Geometry.ThreeD.Block3DInput input = new Geometry.ThreeD.Block3DInput
            {
                Name = EffectiveName(br, tr),
                InsertX = br.Position.X,
                InsertY = br.Position.Y,
                Rotation = br.Rotation,
                Layer = br.Layer,
                FlipState = ReadFlipState(br),
                IsLibraryPavementBlock = convertAny
            };

            // The lookup falls back to the fixed elevation outside the surface.
            double surfaceZ = zAt(input.InsertX, input.InsertY);
            // True only when a surface is loaded and the lookup differs from the fixed elevation.
            // E.g. with elevation 0 and a surface z of 12.3 it is true; outside the surface, where
            // the lookup returns 0, it is false.
            bool zFromSurface = hasSurface
                && Math.Abs(surfaceZ - elevation) > double.Epsilon;
            // The compensation is added after that check, e.g. 12.3 + 0.02 = 12.32. Without a
            // surface, surfaceZ stays the fixed elevation.
            if (hasSurface) surfaceZ += visualCompM;   // visual compensation over the surface

            // The plan decides whether to convert and supplies the counterpart names and final
            // placement; 0.05 is passed as is.
            Geometry.ThreeD.Block3DPlan plan = Geometry.ThreeD.Block3DConversion.Plan(
                input, surfaceZ, zFromSurface, 0.05);
            if (!plan.ShouldConvert)
            {
                skipped++;
                return;
            }

            // The counterpart is first searched under its plain name.
            Teigha.DatabaseServices.ObjectId btrId = AresBlockLoader.EnsureLoaded(
                db, tr, plan.Counterpart3DName, project, out string? _);
            // If that fails, the "$" variant is tried, again through the project.
            if (btrId.IsNull)
                btrId = AresBlockLoader.EnsureLoaded(
                    db, tr, plan.Counterpart3DNameDollar, project, out _);
            // No counterpart under either name: counted as noPair, and the 2-D input is left
            // untouched.
            if (btrId.IsNull)
            {
                noPair++;   // no 3D counterpart anywhere (source/project/Support)
                return;
            }

            // The new reference uses the plan's position, z, rotation and layer, with default
            // scale.
            Teigha.DatabaseServices.BlockReference nb = new Teigha.DatabaseServices.BlockReference(
                new Teigha.Geometry.Point3d(plan.InsertX, plan.InsertY, plan.InsertZ), btrId)
            {
                Rotation = plan.Rotation,
                Layer = plan.Layer
            };
            ms.AppendEntity(nb);
            tr.AddNewlyCreatedDBObject(nb, true);
            converted++;
            // The 2-D input is erased only after a successful placement.
            if (deleteInput)
            {
                Teigha.DatabaseServices.BlockReference del = (Teigha.DatabaseServices.BlockReference)
                    tr.GetObject(id, Teigha.DatabaseServices.OpenMode.ForWrite);
                del.Erase();
            }
        }

        /// <summary>The name used for the 3D counterpart search: the dynamic
        /// block's definition name when there is one, else the reference
        /// name.</summary>
        private static string EffectiveName(Teigha.DatabaseServices.BlockReference br,
                                            Teigha.DatabaseServices.Transaction tr)
        {
            try
            {
                // A dynamic reference's own name can differ from its definition's, so the
                // definition record is read when it exists.
                if (br.IsDynamicBlock && !br.DynamicBlockTableRecord.IsNull)
                {
                    Teigha.DatabaseServices.BlockTableRecord dyn = (Teigha.DatabaseServices.BlockTableRecord)
                        tr.GetObject(br.DynamicBlockTableRecord, Teigha.DatabaseServices.OpenMode.ForRead);
                    return dyn.Name;
                }
            }
            catch { /* fall through to the reference name */ }
            // Reached for non-dynamic blocks and when reading the dynamic definition threw.
            return br.Name;
        }

        /// <summary>The dynamic block's "Flip state" value, else its
        /// "Flip state1" value; empty when none.</summary>
        private static string ReadFlipState(Teigha.DatabaseServices.BlockReference br)
        {
            try
            {
                // Non-dynamic blocks have no flip properties.
                if (!br.IsDynamicBlock) return "";
                string flipState = "", flipState1 = "";
                foreach (Teigha.DatabaseServices.DynamicBlockReferenceProperty p in br.DynamicBlockReferencePropertyCollection)
                {
                    if (p.PropertyName == "Flip state") flipState = p.Value?.ToString() ?? "";
                    else if (p.PropertyName == "Flip state1") flipState1 = p.Value?.ToString() ?? "";
                }
                // "Flip state" wins when non-empty, then "Flip state1"; empty when neither is set.
                return flipState != "" ? flipState : flipState1;
            }
            catch { return ""; }
        }

        /// <summary>Defensa branch for ONE curve on a DEFENSA/BARREIRA layer:
        /// post boxes, reflector boxes and the swept rail body.</summary>
        private static void ConvertOneDefensa(Teigha.DatabaseServices.Database db,
            Teigha.DatabaseServices.Transaction tr, Teigha.DatabaseServices.BlockTableRecord ms,
            Teigha.EditorInput.Editor ed, Teigha.DatabaseServices.ObjectId id,
            Func<double, double, double> zAt, double elevation, double railStep,
            bool cata, bool manterLayers, bool deleteInput,
            ref int bodies, ref int posts, ref int catas, ref int skipped)
        {
            // The layer is read before conversion; an empty string means the object was not an
            // Entity.
            string layer = (tr.GetObject(id, OpenMode.ForRead) as Teigha.DatabaseServices.Entity)?.Layer ?? "";
            CurveElement? src = AresCurveConvert.FromObjectId(id, tr);
            // Unreadable curves count as skipped, like off-layer ones.
            if (src == null || !src.IsValid) { skipped++; return; }
            // Only layers containing DEFENSA or BARREIRA, ignoring case, are converted; e.g.
            // "ELB_Defensa_Metalica" qualifies and "EIXO" is skipped.
            if (layer.IndexOf("DEFENSA", StringComparison.OrdinalIgnoreCase) < 0
             && layer.IndexOf("BARREIRA", StringComparison.OrdinalIgnoreCase) < 0)
            { skipped++; return; }

            // The planner gets the curve, its layer, the fixed fallback elevation, the reflector
            // flag and the rail step, plus zAt for terrain heights.
            Geometry.ThreeD.Defensa3DPlan plan = Geometry.ThreeD.Defensa3DPlanner.Plan(
                src, layer, new Geometry.ThreeD.Defensa3DRequest
                {
                    ElevationDefault = elevation,
                    CatadioptricoInserir = cata,
                    LinearStep = railStep
                }, zAt);

            // keep the 2-D layer when asked, else the plan's suggested layer.
            string bodyLayer = manterLayers && layer != "" ? layer : plan.SuggestedLayer;
            // All three layers are ensured for every qualifying curve, even when no post or
            // reflector is planned.
            AresLayers.Ensure(db, tr, bodyLayer, 8);
            AresLayers.Ensure(db, tr, "ELBEREL_3D_DEFENSA_SUPORTE", 8);
            AresLayers.Ensure(db, tr, "ELBEREL_3D_EPS_CATADIOPTRICO", 2);

            // apoios first.
            foreach (Geometry.ThreeD.PostPlacement p in plan.Posts)
            {
                // CreateBox builds the box centred on the origin, so the displacement below lifts
                // it by half its height to rest its base on ZBase.
                Teigha.DatabaseServices.Solid3d box = new Teigha.DatabaseServices.Solid3d();
                box.CreateBox(p.Width, p.Depth, p.Height);
                // Displacement * Rotation applies the rotation about Z at the origin first, then
                // the move to (X, Y, ZBase + Height/2); e.g. Height 1.0 and ZBase 10 put the
                // centre at z 10.5.
                Teigha.Geometry.Matrix3d xform =
                    Teigha.Geometry.Matrix3d.Displacement(
                        new Teigha.Geometry.Vector3d(p.X, p.Y, p.ZBase + p.Height / 2.0)) *
                    Teigha.Geometry.Matrix3d.Rotation(p.Angle, Teigha.Geometry.Vector3d.ZAxis,
                                                      Teigha.Geometry.Point3d.Origin);
                box.TransformBy(xform);
                // Posts keep the 2-D layer when asked, otherwise they go to the support layer.
                box.Layer = (manterLayers && layer != "") ? layer
                          : "ELBEREL_3D_DEFENSA_SUPORTE";
                ms.AppendEntity(box);
                tr.AddNewlyCreatedDBObject(box, true);
                posts++;
            }
            // reflector boxes, shifted sideways off the rail line.
            foreach (Geometry.ThreeD.CataPlacement c in plan.Catadioptricos)
            {
                // The shift is perpendicular to the placement angle; e.g. Angle 0 with
                // LateralShift 0.1 gives (X, Y + 0.1).
                double cx = c.X + c.LateralShift * Math.Cos(c.Angle + Math.PI / 2.0);
                double cy = c.Y + c.LateralShift * Math.Sin(c.Angle + Math.PI / 2.0);
                Teigha.DatabaseServices.Solid3d box = new Teigha.DatabaseServices.Solid3d();
                // Square Lado by Lado face with Espessura thickness. The lift of Lado/2 rests its
                // base at Z + ElevationAboveZ.
                box.CreateBox(c.Lado, c.Espessura, c.Lado);
                Teigha.Geometry.Matrix3d xform =
                    Teigha.Geometry.Matrix3d.Displacement(
                        new Teigha.Geometry.Vector3d(cx, cy, c.Z + c.ElevationAboveZ + c.Lado / 2.0)) *
                    Teigha.Geometry.Matrix3d.Rotation(c.Angle, Teigha.Geometry.Vector3d.ZAxis,
                                                      Teigha.Geometry.Point3d.Origin);
                box.TransformBy(xform);
                box.Layer = "ELBEREL_3D_EPS_CATADIOPTRICO";
                ms.AppendEntity(box);
                tr.AddNewlyCreatedDBObject(box, true);
                catas++;
            }
            // the body: 3-D path + profile sweep.
            Teigha.DatabaseServices.Solid3d? body = BuildRail(plan, tr, ms, ed);
            // A failed sweep leaves body null and uncounted, while the posts and reflectors
            // already added stay.
            if (body != null)
            {
                body.Layer = bodyLayer;
                bodies++;
            }

            // The input is erased even when the rail sweep failed, once the plan has been drawn.
            if (deleteInput)
            {
                Teigha.DatabaseServices.Entity del = (Teigha.DatabaseServices.Entity)
                    tr.GetObject(id, OpenMode.ForWrite);
                del.Erase();
            }
        }

        /// <summary>Sweep the rail profile (as a region) along a 3-D polyline
        /// built from the plan's rail path. Returns null on failure with a
        /// console note; the path is kept.</summary>
        private static Teigha.DatabaseServices.Solid3d? BuildRail(Geometry.ThreeD.Defensa3DPlan plan,
            Teigha.DatabaseServices.Transaction tr, Teigha.DatabaseServices.BlockTableRecord ms,
            Teigha.EditorInput.Editor ed)
        {
            // A profile and at least two path points are needed to sweep.
            if (plan.Profile == null || plan.RailPath.Count < 2) return null;
            // 1) 3-D polyline path (points raised by the profile raise).
            Teigha.DatabaseServices.Polyline3d path = new Teigha.DatabaseServices.Polyline3d();
            // The path is appended and registered before vertices are added, so it is
            // database-resident when AppendVertex runs; it stays in model space on every return
            // below.
            ms.AppendEntity(path);
            tr.AddNewlyCreatedDBObject(path, true);
            for (int i = 0; i < plan.RailPath.Count; i++)
            {
                Geometry.Point gp = plan.RailPath.Item(i);
                // Each vertex is raised by the plan's ProfileRaise above its planned z.
                Teigha.DatabaseServices.PolylineVertex3d v = new Teigha.DatabaseServices.PolylineVertex3d(
                    new Teigha.Geometry.Point3d(gp.x, gp.y, gp.z + plan.ProfileRaise));
                path.AppendVertex(v);
                tr.AddNewlyCreatedDBObject(v, true);
            }
            // 2) closed profile polyline.
            Teigha.DatabaseServices.Polyline profPl = AresCurveConvert.ToPolyline(plan.Profile);
            // Closed so Region.CreateFromCurves can make a region. The polyline is never added to
            // the database and is disposed by the using below.
            profPl.Closed = true;
            // 3) sweep a region made from the profile along the 3-D path.
            Teigha.DatabaseServices.Solid3d? body = null;
            try
            {
                using (profPl)
                {
                    Teigha.DatabaseServices.DBObjectCollection curves = new Teigha.DatabaseServices.DBObjectCollection();
                    curves.Add(profPl);
                    // Regions are built from the single closed profile.
                    Teigha.DatabaseServices.DBObjectCollection regions =
                        Teigha.DatabaseServices.Region.CreateFromCurves(curves);
                    // No region means no body; the path stays in the drawing.
                    if (regions.Count == 0) return null;
                    // Only the first region is swept, and it is disposed after the sweep.
                    using (Teigha.DatabaseServices.Region reg = (Teigha.DatabaseServices.Region)regions[0])
                    {
                        // The profile is aligned to the path with banking, using the origin as the
                        // base point.
                        Teigha.DatabaseServices.SweepOptionsBuilder sb = new Teigha.DatabaseServices.SweepOptionsBuilder
                        {
                            Align = Teigha.DatabaseServices.SweepOptionsAlignOption.AlignSweepEntityToPath,
                            BasePoint = Teigha.Geometry.Point3d.Origin,
                            Bank = true
                        };
                        body = new Teigha.DatabaseServices.Solid3d();
                        // Builds the solid from the region along the 3-D path, then appends it.
                        body.CreateSweptSolid(reg, path, sb.ToSweepOptions());
                        ms.AppendEntity(body);
                        tr.AddNewlyCreatedDBObject(body, true);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // The failure is reported on the command line; the path remains for inspection.
                ed.WriteMessage("\nRail sweep failed (path kept for inspection): " + ex.Message);
                // Disposes whatever body was created before the exception.
                body?.Dispose();
                return null;
            }
            return body;
        }

        // ----- small prompt/selection helpers -----

        /// <summary>Prompt for and read ONE curve into a world-space
        /// CurveElement.  Returns false (with a message) on cancel/invalid.</summary>
        private static bool PickOneCurve(Document doc, Editor ed, string prompt,
                                         out CurveElement? ce)
        {
            // ce is null on every false return.
            ce = null;
            PromptEntityOptions options = new PromptEntityOptions(prompt);
            options.SetRejectMessage("\nMust be a line, polyline or arc.");
            // Any Curve-derived entity is accepted; other picks show the reject message and the
            // prompt repeats.
            options.AddAllowedClass(typeof(Teigha.DatabaseServices.Curve), false);
            PromptEntityResult r = ed.GetEntity(options);
            if (r.Status != PromptStatus.OK) return false;
            // Opens its own lock and transaction, committed right after the read.
            using (doc.LockDocument())
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                ce = AresCurveConvert.FromObjectId(r.ObjectId, tr);
                tr.Commit();
            }
            // Invalid geometry is treated like an unreadable curve.
            if (ce == null || !ce.IsValid)
            {
                ed.WriteMessage("\nCould not read the curve.");
                return false;
            }
            return true;
        }

        /// <summary>Multi-select Line/Polyline/Arc/Spline into one world-
        /// space Curve.</summary>
        private static bool SelectCurves(Document doc, Editor ed, string msg, out Curve cv)
        {
            // cv is never null on return; it is empty when the selection is cancelled.
            cv = new Curve();
            PromptSelectionOptions options = new PromptSelectionOptions
            {
                MessageForAdding = msg
            };
            // Accepts more types than the contrast command: ARC and SPLINE are added.
            SelectionFilter filter = new SelectionFilter(new[]
            {
                new TypedValue((int)DxfCode.Start, "LWPOLYLINE,POLYLINE,LINE,ARC,SPLINE"),
            });
            PromptSelectionResult r = ed.GetSelection(options, filter);
            if (r.Status != PromptStatus.OK) return false;
            using (doc.LockDocument())
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                // All selected ids are read in one transaction.
                foreach (ObjectId id in r.Value.GetObjectIds())
                {
                    CurveElement? ce = AresCurveConvert.FromObjectId(id, tr);
                    // Unreadable or invalid entities are dropped silently.
                    if (ce != null && ce.IsValid) cv.AddCurveElement(ce);
                }
                tr.Commit();
            }
            // Success needs at least one usable element; otherwise a message is printed.
            if (cv.Count == 0)
            {
                ed.WriteMessage("\nNo valid curves selected.");
                return false;
            }
            return true;
        }

        /// <summary>A Curve from one already world-space CurveElement; null
        /// when unusable.</summary>
        private static Curve OneCurve(CurveElement? ce)
        {
            // Returns null for a null or invalid element, which GabaritoBody checks for both
            // edges.
            if (ce == null || !ce.IsValid) return null;
            Curve curve = new Curve();
            curve.AddCurveElement(ce);
            return curve;
        }

        /// <summary>
        /// Shows the default in brackets with up to three decimals, and Enter accepts it. Negatives
        /// are rejected by the editor. Any status other than OK returns -1, which callers treat as
        /// a signal to stop.
        /// </summary>
        private static double PromptDouble(Editor ed, string msg, double def)
        {
            PromptDoubleOptions o = new PromptDoubleOptions(
                msg + $" <{def:0.###}>")
            {
                DefaultValue = def,
                UseDefaultValue = true,
                AllowNegative = false
            };
            PromptDoubleResult r = ed.GetDouble(o);
            return r.Status == PromptStatus.OK ? r.Value : -1;
        }

        /// <summary>Strictly positive prompt; -1 on cancel.</summary>
        private static double PromptDoubleNoZero(Editor ed, string msg, double def)
        {
            // Same as PromptDouble, but zero is rejected too.
            PromptDoubleOptions o = new PromptDoubleOptions(
                msg + $" <{def:0.###}>")
            {
                DefaultValue = def,
                UseDefaultValue = true,
                AllowNegative = false,
                AllowZero = false
            };
            PromptDoubleResult r = ed.GetDouble(o);
            return r.Status == PromptStatus.OK ? r.Value : -1;
        }

        /// <summary>Non-negative prompt — 0 allowed; the default on cancel.</summary>
        private static double PromptDoubleAllowZero(Editor ed, string msg, double def)
        {
            // Unlike the other double prompts, cancel returns the default rather than -1.
            PromptDoubleOptions o = new PromptDoubleOptions(
                msg + $" <{def:0.###}>")
            {
                DefaultValue = def,
                UseDefaultValue = true,
                AllowNegative = false,
                AllowZero = true
            };
            PromptDoubleResult r = ed.GetDouble(o);
            return r.Status == PromptStatus.OK ? r.Value : def;
        }

        /// <summary>
        /// Appends "[Yes/No]" and the default to the message.
        /// </summary>
        private static bool PromptYesNo(Editor ed, string msg, bool def)
        {
            PromptKeywordOptions o = new PromptKeywordOptions(
                msg + (def ? " [Yes/No] <Yes>" : " [Yes/No] <No>"));
            o.Keywords.Add("Yes");
            o.Keywords.Add("No");
            o.Keywords.Default = def ? "Yes" : "No";
            o.AllowNone = true;
            PromptResult r = ed.GetKeywords(o);
            // Any status other than OK, cancel included, yields the default.
            if (r.Status != PromptStatus.OK) return def;
            return r.StringResult == "Yes";
        }

        /// <summary>
        /// Unlike PromptYesNo, adds no bracket text to the message.
        /// </summary>
        private static string AskKeyword(Editor ed, string msg, string[] keys, string def)
        {
            PromptKeywordOptions o = new PromptKeywordOptions(msg);
            foreach (string k in keys) o.Keywords.Add(k);
            o.Keywords.Default = def;
            o.AllowNone = true;
            PromptResult r = ed.GetKeywords(o);
            // Cancel or an empty reply returns def.
            return r.Status == PromptStatus.OK ? r.StringResult : def;
        }

        /// <summary>
        /// Opens model space for write in the caller's transaction and takes no lock itself.
        /// </summary>
        private static BlockTableRecord ModelSpace(Database db, Transaction tr)
        {
            BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
            return (BlockTableRecord)tr.GetObject(
                bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
        }

        /// <summary>Append a curve's elements to model space on the given
        /// layer, in its own committed transaction.</summary>
        private static void DrawOnLayer(Document doc, Curve cv, string layer,
            int aci, LineWeight lineWeight)
        {
            // Each call takes its own lock and transaction and commits on its own. The Consolidado
            // inverse drawing therefore stays even if a later step fails.
            using (DocumentLock _lock = doc.LockDocument())
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                Database db = doc.Database;
                BlockTableRecord ms = ModelSpace(db, tr);
                // Entities get the name Ensure returns, not necessarily the requested text.
                string layerName = AresLayers.Ensure(db, tr, layer, aci, lineWeight);
                foreach (CurveElement ce in cv.CurveElements)
                {
                    // Null or invalid elements are skipped without a message.
                    if (ce == null || !ce.IsValid) continue;
                    ObjectId id = AresCurveConvert.AppendTo(ce, ms, tr);
                    Entity ent = (Entity)tr.GetObject(id, OpenMode.ForWrite);
                    ent.Layer = layerName;
                }
                tr.Commit();
            }
            // Refreshes the screen after the commit so the new entities show.
            Teigha.ApplicationServices.Core.Application.UpdateScreen();
        }
    }
}
