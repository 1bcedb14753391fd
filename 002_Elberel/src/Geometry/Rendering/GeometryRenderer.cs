using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Geometry.Export;

// renderer for Curve, Curve Element, Points, and MultiCurve data types from JSON files.

namespace Geometry.Rendering
{
    public class GeometryRenderer
    {
        public RenderOptions Options { get; set; } = new RenderOptions();
/// Export layer cap/convention style used by ResolveColor through
/// CapStyleResolver.Resolve; the renderer never re-implements colour logic.
private readonly RenderStyle _capStyle = RenderStyle.Default;

        public Color ResolveColor(IDictionary<string, object> props, int paletteIndex)
        {
            var color = Options.PaletteCurves[Mod(paletteIndex, Options.PaletteCurves.Length)];
            try
            {
                var s = CapStyleResolver.Resolve(paletteIndex, props, _capStyle, false);
                if (s != null && !string.IsNullOrEmpty(s.Stroke))
                    return ColorTranslator.FromHtml(s.Stroke);
            }
            catch { /* never break line art on a bad cap style */ }
            return color;
        }

        public static bool IsHatched(CurveElement ce)
        {
            if (ce?.Properties == null) return false;
            return Truthy(ce.Properties, "doHatch") || Truthy(ce.Properties, "DoHatch");
        }

        public void DrawBackground(Graphics g, Camera cam)
        {
            using (var br = new SolidBrush(Options.BackgroundColor))
                g.FillRectangle(br, 0, 0, cam.ViewportWidth, cam.ViewportHeight);

            if (!Options.DrawAxes) return;
            using (var pAxis = new Pen(Options.AxisColor, 1.0f))
            {
                var o = cam.WorldToScreen(0.0, 0.0);
                if (o.Y >= 0 && o.Y <= cam.ViewportHeight)
                    g.DrawLine(pAxis, 0, o.Y, cam.ViewportWidth, o.Y);
                if (o.X >= 0 && o.X <= cam.ViewportWidth)
                    g.DrawLine(pAxis, o.X, 0, o.X, cam.ViewportHeight);
            }
        }

        // -------- CurveElement --------

        public void Draw(Graphics g, Camera cam, CurveElement ce, Color color)
        {
            if (ce == null || ce.Vertices.Count == 0) return;

            using (var pen = new Pen(color, Options.CurveLineWidthPx))
            {
                pen.StartCap = LineCap.Round;
                pen.EndCap = LineCap.Round;
                for (int i = 0; i < ce.Vertices.Count - 1; i++)
                    DrawSegment(g, cam, ce.Vertices[i], ce.Vertices[i + 1], pen);
            }

            if (Options.DrawVertexMarkers)
            {
                using (var br = new SolidBrush(Options.VertexMarkerColor))
                {
                    foreach (var v in ce.Vertices)
                        FillDot(g, cam, v.X, v.Y, Options.VertexMarkerRadiusPx, br);
                }
            }
        }

        // -------- Curve --------

        public void Draw(Graphics g, Camera cam, Curve cv)
        {
            if (cv == null) return;
            int idx = 0;
            foreach (var ce in cv.CurveElements)
            {
                Draw(g, cam, ce, ResolveColor(ce.Properties, idx));
                idx++;
            }
        }

        // -------- MultiCurve --------

        public void Draw(Graphics g, Camera cam, MultiCurve mc)
        {
            if (mc == null) return;
            int idx = 0;
            foreach (var cv in mc.Curves)
            {
                foreach (var ce in cv.CurveElements)
                    Draw(g, cam, ce, ResolveColor(ce.Properties, idx));
                idx++;
            }
        }

        // -------- Filled / hatched closed curves --------
        //
        // Every CurveElement with doHatch=true (or DoHatch=true) is painted
        // as a filled polygon, in the same element color as its outline.
        // Draw this BEFORE Draw() so the outline strokes on top.
        public void DrawFills(Graphics g, Camera cam, object drawable)
        {
            switch (drawable)
            {
                case CurveElement ce:
                    if (IsHatched(ce)) FillCurveElement(g, cam, ce,
                        ResolveColor(ce.Properties, 0));
                    break;
                case Curve cv:
                {
                    int idx = 0;
                    foreach (var ce in cv.CurveElements)
                    {
                        if (IsHatched(ce)) FillCurveElement(g, cam, ce,
                            ResolveColor(ce.Properties, idx));
                        idx++;
                    }
                    break;
                }
                case MultiCurve mc:
                {
                    int idx = 0;
                    foreach (var cv in mc.Curves)
                    {
                        foreach (var ce in cv.CurveElements)
                            if (IsHatched(ce)) FillCurveElement(g, cam, ce,
                                ResolveColor(ce.Properties, idx));
                        idx++;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Tesselates first (resolving any B-bulge arcs to polylines) and
        /// paints the resulting polygon with a solid brush in the fill color.
        /// </summary>
        public void FillCurveElement(Graphics g, Camera cam, CurveElement ce, Color color)
        {
            if (ce == null || ce.Vertices.Count < 3) return;
            var tess = ce.Tesselate(0.05);
            if (tess.Vertices.Count < 3) return;

            var pts = new PointF[tess.Vertices.Count];
            for (int i = 0; i < tess.Vertices.Count; i++)
                pts[i] = cam.WorldToScreen(tess.Vertices[i].X, tess.Vertices[i].Y);

            using (var br = new SolidBrush(color))
                g.FillPolygon(br, pts);
        }

        // -------- Points (single colour for all points) --------

        public void Draw(Graphics g, Camera cam, Points pts)
        {
            if (pts == null) return;
            using (var br = new SolidBrush(Options.PointColor))
            {
                foreach (var p in pts.Point)
                    FillDot(g, cam, p.x, p.y, Options.PointMarkerRadiusPx, br);
            }
        }

        // -------- Single Point --------

        public void DrawPoint(Graphics g, Camera cam, Point pt)
        {
            if (pt == null) return;
            using (var br = new SolidBrush(Options.PointColor))
                FillDot(g, cam, pt.x, pt.y, Options.PointMarkerRadiusPx, br);
        }

        // -------- Probe markers --------
        //
        // Small crosses/dots at the points a snap probe computes, so you can
        // see where the snap landed. Colours come from RenderOptions (Probe*).

        /// <summary>Probe origin — the point you click.</summary>
        public void DrawProbeOrigin(Graphics g, Camera cam, Point pt, string label = null)
            => DrawProbeMarker(g, cam, pt, Options.ProbeOriginColor, label, isCross: true);

        /// <summary>A snapfind result: the point a snap method actually resolved to.</summary>
        public void DrawProbeFoot(Graphics g, Camera cam, Point pt, string label = null)
            => DrawProbeMarker(g, cam, pt, Options.ProbeFootColor, label, isCross: false);

        /// <summary>A find result: a candidate point a method produced before it was resolved.</summary>
        public void DrawProbeHit(Graphics g, Camera cam, Point pt, string label = null)
            => DrawProbeMarker(g, cam, pt, Options.ProbeHitColor, label, isCross: true);

        /// <summary>The query point passed an area test.</summary>
        public void DrawProbeInside(Graphics g, Camera cam, Point pt, string label = null)
            => DrawProbeMarker(g, cam, pt, Options.ProbeInsideColor, label, isCross: true);

        /// <summary>The query point failed an area test.</summary>
        public void DrawProbeOutside(Graphics g, Camera cam, Point pt, string label = null)
            => DrawProbeMarker(g, cam, pt, Options.ProbeOutsideColor, label, isCross: true);

        /// <summary>Dashed segment from the probe origin to a found/snapped point.</summary>
        public void DrawProbeConnector(Graphics g, Camera cam, Point from, Point to)
        {
            if (from == null || to == null) return;
            using (var pen = new Pen(Options.ProbeFootColor, 1.0f) { DashStyle = DashStyle.Dash })
            {
                var a = cam.WorldToScreen(from.x, from.y);
                var b = cam.WorldToScreen(to.x, to.y);
                g.DrawLine(pen, a, b);
            }
        }

        // -------- helpers --------

        // A B-bulge marks a circular arc between two vertices; it is drawn as
        // an arc, not a straight chord. The arc math is shared via
        // CurveElement.ComputeArcGeometry.
	    private void DrawSegment(Graphics g, Camera cam, Vertex v1, Vertex v2, Pen pen)
        {
            if (v1.B == 0.0)
            {
                // straight segment
                var screenPt1 = cam.WorldToScreen(v1.X, v1.Y);
                var screenPt2 = cam.WorldToScreen(v2.X, v2.Y);
                g.DrawLine(pen, screenPt1, screenPt2);
                return;
            }

            // Arc geometry via the shared math (CurveElement.ComputeArcGeometry).
            bool ok = CurveElement.ComputeArcGeometry(v1, v2,
                out double absB, out double sweepAbs, out double r, out double cx,
                out double cy, out double th1);
            if (!ok)
            {
                // degenerate arc — fall back to straight
                var screenPt1 = cam.WorldToScreen(v1.X, v1.Y);
                var screenPt2 = cam.WorldToScreen(v2.X, v2.Y);
                g.DrawLine(pen, screenPt1, screenPt2);
                return;
            }

            // parametric arc
            // convert center and radius to screen space
            PointF centerScreen = cam.WorldToScreen(cx, cy);
            float radiusScreen = cam.WorldScalarToScreen(r);

            // define rectangle for DrawArc
            RectangleF rect = new RectangleF(
                centerScreen.X - radiusScreen,
                centerScreen.Y - radiusScreen,
                2 * radiusScreen,
                2 * radiusScreen
            );

            // compute start and sweep angles in degrees
            float startAngleDeg = (float)((-th1) * 180.0 / Math.PI);
            float sweepAngleDeg = (float)((-Math.Sign(v1.B) * sweepAbs) * 180.0 / Math.PI);


            // draw arc
            g.DrawArc(pen, rect, startAngleDeg, sweepAngleDeg);
        }

        private void FillDot(Graphics g, Camera cam, double wx, double wy, float radiusPx, Brush brush)
        {
            var s = cam.WorldToScreen(wx, wy);
            g.FillEllipse(brush, s.X - radiusPx, s.Y - radiusPx, 2 * radiusPx, 2 * radiusPx);
        }

        /// <summary>
        /// Core probe marker: a small cross (find/snapfind candidates) or a
        /// plain dot (chosen endpoint), plus a label when DrawProbeLabels is on.
        /// </summary>
        private void DrawProbeMarker(Graphics g, Camera cam, Point pt, Color color, string label, bool isCross)
        {
            if (pt == null) return;

            var s = cam.WorldToScreen(pt.x, pt.y);
            float r = Options.ProbeMarkerRadiusPx;

            using (var pen = new Pen(color, Options.ProbeLineWidthPx))
            {
                if (isCross)
                {
                    g.DrawLine(pen, s.X - r, s.Y - r, s.X + r, s.Y + r);
                    g.DrawLine(pen, s.X + r, s.Y - r, s.X - r, s.Y + r);
                }
                using (var br = new SolidBrush(color))
                    g.FillEllipse(br, s.X - 2, s.Y - 2, 4, 4);
            }

            if (Options.DrawProbeLabels && !string.IsNullOrEmpty(label))
                DrawLabel(g, label, s.X + 6, s.Y - 6);
        }

        private void DrawLabel(Graphics g, string text, float x, float y)
        {
            var size = g.MeasureString(text, Options.LabelFont);
            var box = new RectangleF(x - 1, y - 1, size.Width + 2, size.Height + 2);
            using (var bgBrush = new SolidBrush(Options.LabelBgColor))
                g.FillRectangle(bgBrush, box);
            using (var textBrush = new SolidBrush(Options.LabelColor))
                g.DrawString(text, Options.LabelFont, textBrush, x, y);
        }

        // A flag is true when stored as a boolean true, or as any value whose
        // text bool.TryParse reads as true.
        private static bool Truthy(IDictionary<string, object> p, string key)
        {
            if (p != null && p.TryGetValue(key, out var v) && v != null)
            {
                if (v is bool) return (bool)v;
                return bool.TryParse(v.ToString(), out var b) && b;
            }
            return false;
        }
        private static int Mod(int a, int n) { int m = a % n; return m < 0 ? m + n : m; }

        // ------------------------------------------------------------------
        // Bounding box helpers  (kept separate from drawing — pure math)
        // ------------------------------------------------------------------

        /// <summary>
        /// Try to get the combined bounding box across all loaded drawables.
        /// Returns false if no drawable has any geometry (all empty).
        /// </summary>
        public static bool TryGetCombinedBBox(
            IEnumerable<object> drawables,
            out double xmin, out double xmax,
            out double ymin, out double ymax)
        {
            double gxmin = double.PositiveInfinity; double gxmax = double.NegativeInfinity;
            double gymin = double.PositiveInfinity; double gymax = double.NegativeInfinity;
            bool found = false;

            foreach (var d in drawables)
            {
                switch (d)
                {
                    case CurveElement ce:
                    {
                        if (ce.Vertices.Count == 0) break;
                        ce.GetBoundingBox(out double mn, out double mx, out double nn,
                            out double xx, out _, out _);
                        if (mn < gxmin) gxmin = mn;
                        if (mx > gxmax) gxmax = mx;
                        if (nn < gymin) gymin = nn;
                        if (xx > gymax) gymax = xx;
                        found = true;
                        break;
                    }
                    case Curve cv:
                        foreach (var ce in cv.CurveElements)
                        {
                            if (ce.Vertices.Count == 0) continue;
                            ce.GetBoundingBox(out double mn, out double mx, out double nn,
                                out double xx, out _, out _);
                            if (mn < gxmin) gxmin = mn;
                            if (mx > gxmax) gxmax = mx;
                            if (nn < gymin) gymin = nn;
                            if (xx > gymax) gymax = xx;
                            found = true;
                        }
                        break;
                    case MultiCurve mc:
                        foreach (var cv in mc.Curves)
                            foreach (var ce in cv.CurveElements)
                            {
                                if (ce.Vertices.Count == 0) continue;
                                ce.GetBoundingBox(out double mn, out double mx, out double nn,
                                    out double xx, out _, out _);
                                if (mn < gxmin) gxmin = mn;
                                if (mx > gxmax) gxmax = mx;
                                if (nn < gymin) gymin = nn;
                                if (xx > gymax) gymax = xx;
                                found = true;
                            }
                        break;
                    case Points pts:
                        foreach (var p in pts.Point)
                        {
                            if (p.x < gxmin) gxmin = p.x; if (p.x > gxmax) gxmax = p.x;
                            if (p.y < gymin) gymin = p.y; if (p.y > gymax) gymax = p.y;
                            found = true;
                        }
                        break;
                    case Point pt:
                        if (pt.x < gxmin) gxmin = pt.x; if (pt.x > gxmax) gxmax = pt.x;
                        if (pt.y < gymin) gymin = pt.y; if (pt.y > gymax) gymax = pt.y;
                        found = true;
                        break;
                }
            }

            xmin = gxmin; xmax = gxmax;
            ymin = gymin; ymax = gymax;
            return found;
        }
    }
}
