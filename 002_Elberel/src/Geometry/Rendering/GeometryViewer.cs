/*
 * Keeps a list of drawables and a list of probe markers and paints them through Renderer and
 * Camera in three passes: fills, then lines and points, then probes on top. The mouse handlers
 * change the Camera (left-drag pans, the wheel zooms at the cursor, a middle click fits) and then
 * call Invalidate, as does every method that changes the lists. Camera viewport size is set from
 * ClientSize before fitting and before each paint, so the screen-to-world mapping follows resizes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Point = Geometry.Point;

namespace Geometry.Rendering
{
    /// <summary>
    /// WinForms view of geometry items (CurveElement, Curve, MultiCurve, Points, Point; a Space is
    /// added as its drawables) through <see cref="Camera"/> and <see cref="GeometryRenderer"/>:
    /// left-drag pans, the wheel zooms about the cursor, a middle click fits everything; probe
    /// markers overlay the drawing.
    /// </summary>
    public class GeometryViewer : Control
    {
        private readonly List<object> _items = new List<object>();
        /// <summary>
        /// Probes carry their own label; hit true draws a hit marker, false a foot marker, and
        /// their points count towards FitAll's bounds.
        /// </summary>
        private readonly List<(Point pt, string label, bool hit)> _probes = new List<(Point, string, bool)>();
        /// <summary>
        /// The previous mouse position during a left-drag; each move pans by the difference from
        /// it.
        /// </summary>
        private System.Drawing.Point _lastMouse;
        private bool _panning;

        public GeometryRenderer Renderer { get; } = new GeometryRenderer();
        public Camera Camera { get; } = new Camera();

        /// <summary>Called with the world coordinates under the mouse as it moves.</summary>
        public Action<double, double> CursorWorldChanged;

        public GeometryViewer()
        {
            // Double buffering with all painting in OnPaint avoids flicker, and ResizeRedraw
            // repaints the whole control on every resize.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        }

        public void Clear()
        {
            _items.Clear();
            _probes.Clear();
            Invalidate();
        }

        public void Add(object drawable)
        {
            if (drawable == null) return;
            // AddRange reads the Space's drawables now, so items added to that Space later are not
            // shown until it is added again.
            if (drawable is Space sp) _items.AddRange(sp.EnumerateDrawables());
            else _items.Add(drawable);
            Invalidate();
        }

        public void FitAll()
        {
            var all = new List<object>(_items);
            // Probe points are included so markers stay in view after fitting.
            foreach (var p in _probes) all.Add(p.pt);
            // Fit must see the current client size, which may have changed since the last paint.
            Camera.SetViewportSize(ClientSize.Width, ClientSize.Height);
            // When TryGetCombinedBBox returns false, the camera keeps its current view.
            if (GeometryRenderer.TryGetCombinedBBox(all, out double x0, out double x1, out double y0, out double y1))
                Camera.Fit(x0, x1, y0, y1);
            Invalidate();
        }

        public void ClearProbes()
        {
            _probes.Clear();
            Invalidate();
        }

        public void AddProbeHit(Point pt, string label) { if (pt != null) { _probes.Add((pt, label, true)); Invalidate(); } }

        public void AddProbeFoot(Point pt, string label) { if (pt != null) { _probes.Add((pt, label, false)); Invalidate(); } }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            Camera.SetViewportSize(ClientSize.Width, ClientSize.Height);
            Renderer.DrawBackground(g, Camera);
            // Fills for every item go first so no fill covers another item's lines.
            foreach (object d in _items) Renderer.DrawFills(g, Camera, d);
            foreach (object d in _items)
            {
                switch (d)
                {
                    // Only a CurveElement gets its colour resolved here, from its Properties with
                    // index 0; the other types are drawn without a colour argument.
                    case CurveElement ce: Renderer.Draw(g, Camera, ce, Renderer.ResolveColor(ce.Properties, 0)); break;
                    case Curve cv: Renderer.Draw(g, Camera, cv); break;
                    case MultiCurve mc: Renderer.Draw(g, Camera, mc); break;
                    case Points pts: Renderer.Draw(g, Camera, pts); break;
                    case Point pt: Renderer.DrawPoint(g, Camera, pt); break;
                }
            }
            foreach (var p in _probes)
            {
                if (p.hit) Renderer.DrawProbeHit(g, Camera, p.pt, p.label);
                else Renderer.DrawProbeFoot(g, Camera, p.pt, p.label);
            }
            base.OnPaint(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Taking focus lets the control receive the following wheel events.
            Focus();
            // A middle click only fits; it does not start a pan.
            if (e.Button == MouseButtons.Middle) { FitAll(); return; }
            if (e.Button == MouseButtons.Left) { _panning = true; _lastMouse = e.Location; }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Left) _panning = false;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_panning)
            {
                // Screen deltas, e.g. a move from (100,50) to (110,45) pans by (10,-5).
                Camera.PanByScreenPixels(e.X - _lastMouse.X, e.Y - _lastMouse.Y);
                _lastMouse = e.Location;
                Invalidate();
            }
            // The world position is reported on every move, panning or not.
            Camera.ScreenToWorld(e.X, e.Y, out double wx, out double wy);
            CursorWorldChanged?.Invoke(wx, wy);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            // Only the sign of Delta is used: each event zooms in by 1.2 or out by 1/1.2, so one
            // notch each way restores the scale, with the cursor pixel as the fixed point.
            Camera.ZoomBy(e.Delta > 0 ? 1.2 : 1 / 1.2, e.X, e.Y);
            Invalidate();
        }
    }
}
