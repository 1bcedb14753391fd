using ElbeRel.Cad;
using Geometry;
using Geometry.Hatching;
using System;

namespace ElbeRel.Hatching
{
    /// <summary>
    /// Glues the non-modal <see cref="HatchForm"/> to the host: the form asks for the
    /// boundary, the host picks it, and every parameter change regenerates a live preview.
    /// Trim holes are picked too.
    /// </summary>
    public sealed class HatchController
    {
        readonly ILivePreviewHost _host;
        readonly HatchForm _form;
        CurveElement _boundary;
        CurveElement _trimRef;
        IDrawnBatch _previewBatch;
        /// <summary>Builds the controller from the host and its (already opened) form.</summary>
        public HatchController(ILivePreviewHost host, HatchForm form)
        {
            _host = host;
            _form = form;

            form.SelecionarClicked += (s, e) => PickBoundary();
            form.ParametersChanged += (s, e) => Update();
            form.AceitarClicked += (s, e) => Accept();
            form.ResetClicked += (s, e) => ResetPreview();
            form.BisectorVertexChanged += (s, vtx) => ApplyBisector(vtx);
            form.FuroClicked += (s, e) => PickTrim();
            form.LimparFuroClicked += (s, e) => ClearTrim();
            form.FormClosed += (s, e) => ResetPreview();
        }

        void PickBoundary()
        {
            _form.Hide();
            try
            {
                CurveElement c = _host.PickCurve("Select the closed boundary");
                if (c == null || !c.IsValid)
                {
                    _form.SetStatus("Could not read the boundary.");
                    _boundary = null;
                    return;
                }

                _boundary = c;
                // Default the hatch origin to the bounding-box center
                _boundary.GetBoundingBox(out double minX, out double maxX,
                                         out double minY, out double maxY,
                                         out _, out _);
                _form.OriginX = (minX + maxX) / 2.0;
                _form.OriginY = (minY + maxY) / 2.0;
                _trimRef = null;
                ResetPreview();         // the old boundary's preview goes with it
                Update();
            }
            finally
            {
                _form.Show();           // always restore the dialog
            }
        }

        void ApplyBisector(int vertex1Based)
        {
            if (_boundary == null) return;
            double a = _boundary.BisectorAngle(vertex1Based - 1);
            if (double.IsNaN(a)) return;          // degenerate vertex — leave the angle alone
            _form.SetAngleDegrees(a * 180.0 / Math.PI);
            Update();
        }

        void PickTrim()
        {
            if (_boundary == null)
            {
                _form.SetStatus("Pick a boundary first.");
                return;
            }
            _form.Hide();
            try
            {
                CurveElement t = _host.PickCurve("Select the hole / ilha to cut out");
                if (t == null || !t.IsValid)
                {
                    _form.SetStatus("Could not read the hole — trim unchanged.");
                    return;
                }
                _trimRef = t;
                Update();
            }
            finally
            {
                _form.Show();
            }
        }

        void ClearTrim()
        {
            _trimRef = null;
            Update();
        }

        void Update()
        {
            if (_boundary == null) return;
            HatchAreaRequest req = _form.BuildRequest();
            string layer = _form.LayerName;
            double cw = req.StripeWidth;
            try
            {
                // Erase the previous preview and draw the new one in one step
                _host.Erase(_previewBatch);
                Geometry.Curve curve;
                if (req.Rectangles)
                    curve = HatchMaker.MakeBoxes(_boundary, req);
                else if (req.CrossHatch)
                    curve = HatchMaker.MakeCrossStripes(_boundary, req);
                else
                    curve = HatchMaker.MakeStripes(_boundary, req);
                if (_trimRef != null) curve = HatchMaker.TrimAgainst(curve, _trimRef);
                // Give each stripe the requested constant width
                if (cw > 0)
                    foreach (CurveElement ce in curve.CurveElements)
                        ce.Properties["Acad.ConstantWidth"] = cw;
                _previewBatch = _host.DrawBatch(curve.CurveElements, layer);
                _host.Refresh();
                _form.SetStatus($"{curve.Count} stripe(s).");
            }
            catch (Exception ex)
            {
                _form.SetStatus("Preview failed: " + ex.Message);
            }
        }

        void Accept()
        {
            _previewBatch = null;       // shape stays in the scene
            _boundary = null;
            _trimRef = null;
            _form.SetStatus("Accepted. Select a new boundary.");
        }

        void ResetPreview()
        {
            try
            {
                _host.Erase(_previewBatch);
                _host.Refresh();
            }
            catch { /* host may already be gone */ }
            _previewBatch = null;
        }
    }
}
