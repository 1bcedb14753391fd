using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ElbeRel.CurveAssistant;
using Geometry;
using Geometry.Tangency;
using Teigha.ApplicationServices;
using Teigha.DatabaseServices;
using Teigha.EditorInput;
using Teigha.Geometry;
using Teigha.GraphicsInterface;
using Point = Geometry.Point;

namespace ElbeRel.Ares
{
    /// <summary>
    /// Drives the Curve Assistant window on one polyline of the document: each edit reads the
    /// polyline, runs the <see cref="TangencyEngine"/> operation at the window's vertex and writes the
    /// vertices back into the same polyline; a transient circle marks the current vertex.
    /// </summary>
    public sealed class AresCurveAssistantController
    {
        private readonly Document _doc;
        private ObjectId _id = ObjectId.Null;
        private CurveElement? _ce;
        private Circle? _marker;

        public AresCurveAssistantController(Document doc) { _doc = doc; }

        public void PickCurve(CurveAssistantForm form)
        {
            PromptEntityOptions o = new PromptEntityOptions("\nSelect the polyline: ");
            o.SetRejectMessage("\nMust be a polyline.");
            o.AddAllowedClass(typeof(Polyline), true);
            PromptEntityResult r = _doc.Editor.GetEntity(o);
            if (r.Status != PromptStatus.OK) return;
            _id = r.ObjectId;
            Load(form);
            form.Vertex = 0;
            RefreshDisplay(form);
            form.ShowStatus("Polyline selected.");
        }

        public void Reset(CurveAssistantForm form)
        {
            _id = ObjectId.Null;
            _ce = null;
            ClearMarker();
            form.ShowCurve("", 0);
            form.ShowStatus("");
        }

        /// <summary>Reads the polyline again (after edits made by hand in the drawing).</summary>
        public void UpdateFromDrawing(CurveAssistantForm form)
        {
            if (!Load(form)) return;
            RefreshDisplay(form);
            form.ShowStatus("Read from the drawing.");
        }

        /// <summary>The readout of the window's vertex (position, bulge, radius and length of its
        /// segment, tangency of its arc) and the marker on it.</summary>
        public void RefreshDisplay(CurveAssistantForm form)
        {
            if (_ce == null) return;
            int i = form.Vertex;
            if (i < 0 || i > _ce.VertsUbound) return;
            Vertex v = _ce.Vertices[i];
            string text = "Vertex " + i + ": " + F(v.X) + ", " + F(v.Y) + "   bulge " + v.B.ToString("0.######", CultureInfo.InvariantCulture);
            if (i < _ce.VertsUbound)
            {
                double radius = TangencyEngine.SegmentRadius(_ce, i);
                text += "\nSegment: length " + F(TangencyEngine.SegmentLength(_ce, i)) + (radius > 0 ? "   radius " + F(radius) : "   straight");
                if (v.B != 0.0) text += "\nArc tangent to its lines: " + (TangencyEngine.IsTangentAtVertex(_ce, i) ? "yes" : "no");
            }
            form.ShowVertex(text);
            Mark(v);
        }

        /// <summary>The vertex nearest to a picked point becomes the window's vertex.</summary>
        public void AcquireVertex(CurveAssistantForm form)
        {
            if (!Ready(form)) return;
            Point? p = PickPoint("\nPick near the vertex: ");
            if (p == null) return;
            form.Vertex = _ce!.ClosestVertexIndex(p);
            RefreshDisplay(form);
        }

        /// <summary>A picked point becomes a vertex of the segment it falls on.</summary>
        public void AddVertex(CurveAssistantForm form)
        {
            if (!Ready(form)) return;
            Point? p = PickPoint("\nPick the new vertex: ");
            if (p == null) return;
            CurveElement work = Copy(_ce!);
            Save(form, work.AddVertexClosest(p.x, p.y) ? work : null, "Vertex added.", "The point is not beside the curve.");
        }

        public void RemoveVertex(CurveAssistantForm form)
        {
            if (!Ready(form)) return;
            CurveElement work = Copy(_ce!);
            bool ok = work.Vertices.Count > 2 && work.RemoveVertex(form.Vertex);
            Save(form, ok ? work : null, "Vertex " + form.Vertex + " removed.", "A polyline keeps at least two vertices.");
        }

        /// <summary>An arc of the window's radius at the vertex, tangent to both sides (an arc already there is replaced).</summary>
        public void ApplyRadius(CurveAssistantForm form) => Fillet(form, false);

        /// <summary>A straight cut at the vertex, where an arc of the window's radius would touch the sides.</summary>
        public void ChamferAt(CurveAssistantForm form) => Fillet(form, true);

        /// <summary>Re-fits the arc that starts at the vertex so that it is tangent to its lines, keeping its radius.</summary>
        public void MakeTangent(CurveAssistantForm form)
        {
            if (!Ready(form)) return;
            CurveElement edited = TangencyEngine.FixTangencyKeepRadius(_ce, form.Vertex, out bool done);
            Save(form, done ? edited : null, "Arc at vertex " + form.Vertex + " made tangent.", "No arc that can be made tangent starts at this vertex.");
        }

        /// <summary>The arc that starts at the vertex gives way to the corner where its lines meet.</summary>
        public void RemoveArcAt(CurveAssistantForm form)
        {
            if (!Ready(form)) return;
            CurveElement edited = TangencyEngine.RemoveArc(_ce, form.Vertex, out bool done);
            Save(form, done ? edited : null, "Arc at vertex " + form.Vertex + " removed.", "No arc between two lines starts at this vertex.");
        }

        /// <summary>The utility op of the window on the whole polyline.</summary>
        public void ApplyUtility(CurveAssistantForm form)
        {
            if (!Ready(form)) return;
            List<bool> results = new List<bool>();
            int count;
            CurveElement edited;
            switch (form.Utility)
            {
                case CurveAssistantUtility.AddRadiusAll:
                case CurveAssistantUtility.AddChamferAll:
                    if (form.Radius <= 0) { form.ShowStatus("Radius must be greater than zero."); return; }
                    edited = TangencyEngine.AddArcsAll(_ce, form.Radius, form.Utility == CurveAssistantUtility.AddChamferAll, out results);
                    break;
                case CurveAssistantUtility.TangencyAll: edited = TangencyEngine.MakeAllTangent(_ce, out results); break;
                case CurveAssistantUtility.RemoveArcsNewVtx: edited = TangencyEngine.RemoveAllArcs(_ce, out results); break;
                case CurveAssistantUtility.RemoveArcsChamfer:
                    edited = TangencyEngine.RemoveAllBulges(_ce, out count);
                    results.AddRange(Enumerable.Repeat(true, count));
                    break;
                case CurveAssistantUtility.RemoveCoincident:
                    edited = TangencyEngine.RemoveCoincident(_ce, out count);
                    results.AddRange(Enumerable.Repeat(true, count));
                    break;
                default: edited = TangencyEngine.Reverse(_ce); break;
            }
            string summary = form.Utility == CurveAssistantUtility.Reverse ? "Reversed."
                : form.Utility + ": " + results.Count(b => b) + " done" + (results.Contains(false) ? ", " + results.Count(b => !b) + " not possible." : ".");
            Save(form, edited, summary, summary);
        }

        /// <summary>Takes the vertex marker off the screen.</summary>
        public void ClearMarker()
        {
            if (_marker == null) return;
            TransientManager.CurrentTransientManager.EraseTransient(_marker, new IntegerCollection());
            _marker.Dispose();
            _marker = null;
        }

        private void Fillet(CurveAssistantForm form, bool chamfer)
        {
            if (!Ready(form)) return;
            if (form.Radius <= 0) { form.ShowStatus("Radius must be greater than zero."); return; }
            CurveElement? edited = TangencyEngine.FilletAtVertex(_ce, form.Radius, form.Vertex, chamfer, out _);
            Save(form, edited, (chamfer ? "Chamfer " : "Radius ") + F(form.Radius) + " at vertex " + form.Vertex + ".",
                "Not possible at vertex " + form.Vertex + ": an end, a straight corner, or the radius does not fit its sides.");
        }

        private bool Ready(CurveAssistantForm form)
        {
            if (_ce != null && Load(form)) return true;
            form.ShowStatus("Select a polyline first.");
            return false;
        }

        /// <summary>Reads the polyline into the working curve; false (and a reset) when it is gone.</summary>
        private bool Load(CurveAssistantForm form)
        {
            CurveElement? ce = null;
            if (!_id.IsNull && !_id.IsErased)
                using (_doc.LockDocument())
                using (Transaction tr = _doc.Database.TransactionManager.StartTransaction())
                {
                    ce = AresCurveConvert.FromObjectId(_id, tr);
                    tr.Commit();
                }
            if (ce == null)
            {
                if (!_id.IsNull) { Reset(form); form.ShowStatus("The polyline is no longer in the drawing."); }
                return false;
            }
            _ce = ce;
            form.ShowCurve("Polyline " + _id.Handle, ce.Vertices.Count);
            return true;
        }

        /// <summary>Writes the edited vertices into the polyline (same entity, layer and width) and shows the result.</summary>
        private void Save(CurveAssistantForm form, CurveElement? edited, string done, string failed)
        {
            if (edited == null || !edited.IsValid) { form.ShowStatus(failed); return; }
            using (_doc.LockDocument())
            using (Transaction tr = _doc.Database.TransactionManager.StartTransaction())
            {
                Polyline pl = (Polyline)tr.GetObject(_id, OpenMode.ForWrite);
                Polyline shape = AresCurveConvert.ToPolyline(edited);
                double width = pl.ConstantWidth;
                while (pl.NumberOfVertices > 0) pl.RemoveVertexAt(pl.NumberOfVertices - 1);
                for (int i = 0; i < shape.NumberOfVertices; i++)
                    pl.AddVertexAt(i, shape.GetPoint2dAt(i), shape.GetBulgeAt(i), width, width);
                pl.Closed = shape.Closed;
                tr.Commit();
            }
            Load(form);
            RefreshDisplay(form);
            form.ShowStatus(done);
            _doc.Editor.WriteMessage("\n" + done);
            _doc.Editor.UpdateScreen();
        }

        private void Mark(Vertex v)
        {
            double size = Math.Max(_ce!.BBoxDiagonal() / 100.0, 0.01);
            if (_marker == null)
            {
                _marker = new Circle(new Point3d(v.X, v.Y, 0), Vector3d.ZAxis, size) { ColorIndex = 1 };
                TransientManager.CurrentTransientManager.AddTransient(_marker, TransientDrawingMode.DirectTopmost, 128, new IntegerCollection());
            }
            else
            {
                _marker.Center = new Point3d(v.X, v.Y, 0);
                _marker.Radius = size;
                TransientManager.CurrentTransientManager.UpdateTransient(_marker, new IntegerCollection());
            }
            _doc.Editor.UpdateScreen();
        }

        private Point? PickPoint(string prompt)
        {
            PromptPointResult r = _doc.Editor.GetPoint(prompt);
            return r.Status == PromptStatus.OK ? new Point(r.Value.X, r.Value.Y) : null;
        }

        private static CurveElement Copy(CurveElement ce) =>
            new CurveElement { Vertices = new List<Vertex>(ce.Vertices), Properties = new Dictionary<string, object>(ce.Properties) };

        private static string F(double v) => v.ToString("0.###", CultureInfo.InvariantCulture);
    }
}
