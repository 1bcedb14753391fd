/*
 * Turns curve elements, curves, multi-curves and point sets into a standalone SVG string. Each
 * public Render overload first computes a world-space bounding box, then hands RenderInternal a
 * callback. RenderInternal writes the svg root with a padded viewBox, an optional background rect
 * and a Y-flipping group, and runs the callback inside that group. The callbacks walk the geometry
 * in order and ask Style.ElementStyleResolver for a style per drawn item, passing a running cap
 * index. Curve elements become path elements with line and arc commands built from vertex bulges,
 * and points become small circles.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Geometry.Export
{
    /// <summary>
    /// Renders the elberel.core native geometry types (<c>Geometry.CurveElement</c>, <c>Geometry.Curve</c>,
    /// <c>Geometry.MultiCurve</c>, <c>Geometry.Points</c>) into a native <c>&lt;svg&gt;</c> document.
    ///
    /// Design rules:
    ///   - Pure-logic renderer. No OpenGL, no Windows Forms, no assembly reflection.
    ///   - Style decisions (colour, stroke, dash, opacity per cap-slot) are delegated
    ///     to the element style resolver of <see cref="Style"/>.
    /// </summary>
    public class GeometrySvgRenderer
    {
        /// <summary>
        /// Supplies the per cap-slot <see cref="ElementStyle"/> and the optional background colour.
        /// </summary>
        public RenderStyle Style { get; set; } = RenderStyle.Default;

        /// <summary>
        /// Axis-aligned padding (in world units) added around the geometry bounding box before the
        /// viewBox is computed. 0.05 = 5 % on each side by default.
        /// </summary>
        public double MarginFraction { get; set; } = 0.05;

        public int ArcSamplesFallback { get; set; } = 64;

        /// <summary>
        /// All numbers go through D with this culture, so the decimal separator is a dot whatever
        /// the thread culture, as SVG attribute syntax needs.
        /// </summary>
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        // ------------------------------------------------------------------
        // Public API
        // ------------------------------------------------------------------

        public string Render(CurveElement ce)
        {
            // The box is taken before the null and vertex-count check, so a single-vertex element
            // still sizes the viewBox even though nothing is drawn.
            BBox bbox = SingleBBox(ce);
            return RenderInternal(bbox, w =>
            {
                if (ce == null || ce.Vertices.Count < 2) return;
                ElementStyle s = Style.ElementStyleResolver(0, ce.Properties);
                EmitCurveElement(w, ce, s, capIndex: 0);
            });
        }

        public string Render(Curve cv)
        {
            List<CurveElement> elems = cv?.CurveElements;
            BBox bbox = MultiBBox(elems);
            return RenderInternal(bbox, w =>
            {
                if (elems == null) return;
                // Elements with fewer than two vertices are skipped without using up a slot, so
                // the cap index equals the number of paths emitted so far, not the list position.
                int capIndex = 0;
                for (int i = 0; i < elems.Count; i++)
                {
                    if (elems[i].Vertices.Count < 2) continue;
                    ElementStyle s = Style.ElementStyleResolver(capIndex, elems[i].Properties);
                    EmitCurveElement(w, elems[i], s, capIndex);
                    capIndex++;
                }
            });
        }

        public string Render(MultiCurve mc)
        {
            BBox bbox = MultiCurveBBox(mc);
            return RenderInternal(bbox, w =>
            {
                if (mc == null) return;
                // The cap index runs on across curve boundaries, so slots are numbered over the
                // whole multi-curve; two curves of three drawable elements each yield indices 0 to
                // 5.
                int capIndex = 0;
                foreach (Curve cv in mc.Curves)
                {
                    foreach (CurveElement ce in cv.CurveElements)
                    {
                        if (ce.Vertices.Count < 2) continue;
                        ElementStyle s = Style.ElementStyleResolver(capIndex, ce.Properties);
                        EmitCurveElement(w, ce, s, capIndex);
                        capIndex++;
                    }
                }
            });
        }

        public string Render(Points pts)
        {
            // Null or empty input still returns a valid document, with the fixed fallback viewBox
            // from RenderInternal and an empty group.
            if (pts == null || pts.Point.Count == 0)
            {
                BBox empty = new BBox { Has = false };
                return RenderInternal(empty, _ => { });
            }

            // The extent is seeded from the first point and widened by the rest, so no sentinel
            // start values are needed.
            double xMin = pts.Point[0].x, xMax = xMin;
            double yMin = pts.Point[0].y, yMax = yMin;
            for (int i = 1; i < pts.Point.Count; i++)
            {
                Point p = pts.Point[i];
                if (p.x < xMin) xMin = p.x;
                if (p.x > xMax) xMax = p.x;
                if (p.y < yMin) yMin = p.y;
                if (p.y > yMax) yMax = p.y;
            }
            BBox bbox = new BBox { Has = true, XMin = xMin, XMax = xMax, YMin = yMin, YMax = yMax };

            return RenderInternal(bbox, w =>
            {
                // Unlike the curve overloads, no point is skipped, so every point gets its own
                // slot.
                int capIndex = 0;
                foreach (Point p in pts.Point)
                {
                    ElementStyle s = Style.ElementStyleResolver(capIndex, p.Properties);
                    EmitPointMarker(w, p.x, p.y, s, capIndex);
                    capIndex++;
                }
            });
        }

        // ------------------------------------------------------------------
        // Private renderers
        // ------------------------------------------------------------------
        private string RenderInternal(BBox bbox, Action<StringBuilder> emit)
        {
            StringBuilder sb = new StringBuilder(1024);

            double x0, y0, w, h;
            // With no geometry, a fixed 20 by 20 box centred on the origin is used.
            if (!bbox.Has)
            {
                x0 = -10; y0 = -10;
                w = 20; h = 20;
            }
            else
            {
                double dx = bbox.XMax - bbox.XMin;
                double dy = bbox.YMax - bbox.YMin;
                // A zero-width or zero-height extent, such as a single point or an axis-parallel
                // line, is widened to one unit so the viewBox never collapses; a single point then
                // gets a 1.1 by 1.1 box with the default margin.
                if (dx < 1e-12) dx = 1.0;
                if (dy < 1e-12) dy = 1.0;
                // Padding is a fraction of each extent, not a fixed distance. With x from 0 to 10,
                // y from 0 to 4 and margin 0.05: padX 0.5, padY 0.2, viewBox -0.5 -4.2 11 4.4.
                double pad = MarginFraction;
                double padX = dx * pad;
                double padY = dy * pad;
                x0 = bbox.XMin - padX;
                y0 = -(bbox.YMax + padY); // Y-up -> SVG top (when we apply scale(1,-1))
                w  = dx + 2 * padX;
                h  = dy + 2 * padY;
            }

            sb.Append("<svg xmlns=\"http://www.w3.org/2000/svg\" ")
              .Append("viewBox=\"")
              .Append(D(x0)).Append(' ').Append(D(y0)).Append(' ')
              .Append(D(w)).Append(' ').Append(D(h))
              .Append("\" preserveAspectRatio=\"xMidYMid meet\">\n");

            // The background rect sits outside the flipped group, so it uses viewBox coordinates
            // directly and covers the viewBox exactly.
            if (!string.IsNullOrEmpty(Style.BackgroundColor))
            {
                sb.Append("  <rect x=\"")
                  .Append(D(x0)).Append("\" y=\"").Append(D(y0))
                  .Append("\" width=\"").Append(D(w))
                  .Append("\" height=\"").Append(D(h))
                  .Append("\" fill=\"").Append(Style.BackgroundColor).Append("\" />\n");
            }

            // Content is written in world coordinates with Y up, and this flip maps world y to -y,
            // which is why y0 is the negated top edge: in the example above, world y 0 to 4 lands
            // at 0 to -4, inside -4.2 to 0.2.
            sb.Append("  <g transform=\"scale(1,-1)\">\n");
            emit(sb);
            sb.Append("  </g>\n");
            sb.Append("</svg>");

            return sb.ToString();
        }

        /// <summary>
        /// Builds one path whose d string moves to the first vertex, then adds one command per
        /// consecutive vertex pair using the bulge B of the segment's start vertex; the last
        /// vertex's B is never read.
        /// </summary>
        private void EmitCurveElement(StringBuilder w, CurveElement ce, ElementStyle s, int capIndex)
        {
            if (ce == null || ce.Vertices.Count < 2)
                return;

            Vertex v0 = ce.Vertices[0];
            StringBuilder d = new StringBuilder();
            d.Append("M ").Append(D(v0.X)).Append(' ').Append(D(v0.Y));

            for (int i = 0; i < ce.Vertices.Count - 1; i++)
            {
                Vertex a = ce.Vertices[i];
                Vertex b = ce.Vertices[i + 1];
                // Only an exact zero counts as straight; any tiny non-zero bulge goes through the
                // arc computation.
                if (a.B == 0.0)
                {
                    // Straight segment: B == 0.
                    d.Append(" L ").Append(D(b.X)).Append(' ').Append(D(b.Y));
                    continue;
                }

                // Non-zero B means an arc.
                if (!CurveElement.ComputeArcGeometry(a, b,
                        out double dilSegLen, out double signedTheta, out double radius,
                        out double cx, out double cy, out double tanDist))
                {
                    // Degenerate: fall back to a straight line. Never draw nothing.
                    d.Append(" L ").Append(D(b.X)).Append(' ').Append(D(b.Y));
                    continue;
                }

                // largeArc: theta > pi
                int largeArc = (signedTheta > 3.141592654589793) ? 1 : 0;

                //   B > 0  =>  sweep=1
                //   B <= 0 =>  sweep=0
                int sweep = a.B > 0.0 ? 1 : 0;

                d.Append(" A ")
                 .Append(D(radius)).Append(' ').Append(D(radius)).Append(" 0 ")
                 .Append(largeArc).Append(' ').Append(sweep).Append(' ')
                 .Append(D(b.X)).Append(' ').Append(D(b.Y));
            }

            // non-scaling-stroke keeps StrokeWidthPx in screen pixels however large the viewBox
            // is, and data-cap-index lets a consumer map the path back to its style slot.
            w.Append("    <path d=\"").Append(d).Append("\"")
             .Append(" stroke=\"").Append(s.Stroke).Append("\"")
             .Append(" stroke-width=\"").Append(D(s.StrokeWidthPx)).Append("\"")
             .Append(" fill=\"none\" vector-effect=\"non-scaling-stroke\"")
             .Append(" data-cap-index=\"").Append(capIndex).Append("\"");
            // Dash and opacity attributes are written only when set; otherwise SVG defaults apply.
            AppendDash(w, s);
            AppendOpacity(w, s);
            w.Append(" />\n");
        }

        /// <summary>
        /// The circle radius is written in user units, unlike the non-scaling path strokes. The
        /// default 3.5 gives a radius of 1.75 world units, so the marker scales with the viewBox.
        /// The fill reuses the stroke colour.
        /// </summary>
        private void EmitPointMarker(StringBuilder w, double x, double y, ElementStyle s,
            int capIndex, double rPx = 3.5)
        {
            w.Append("    <circle cx=\"").Append(D(x)).Append("\" cy=\"").Append(D(y))
             .Append("\" r=\"").Append(D(rPx * 0.5)).Append("\"")
             .Append(" fill=\"").Append(s.Stroke).Append("\"")
             .Append(" data-cap-index=\"").Append(capIndex).Append("\"")
             .Append(" />\n");
        }

        private void AppendDash(StringBuilder w, ElementStyle s)
        {
            if (!string.IsNullOrEmpty(s.DashArray))
                w.Append(" stroke-dasharray=\"").Append(s.DashArray).Append('"');
        }

        private void AppendOpacity(StringBuilder w, ElementStyle s)
        {
            if (s.Opacity.HasValue)
                w.Append(" stroke-opacity=\"").Append(D(s.Opacity.Value)).Append('"');
        }

        /// <summary>
        /// Writes at most six decimals and drops trailing zeros: 2.0 gives 2, 1.5 gives 1.5, and
        /// 0.1234567 gives 0.123457.
        /// </summary>
        private static string D(double v)
        {
            return v.ToString("0.######", Inv);
        }

        /// <summary>
        /// Has false marks an empty box; its min and max fields then carry no meaning, and the
        /// union code ignores them.
        /// </summary>
        private struct BBox
        {
            public bool Has;
            public double XMin, XMax, YMin, YMax;
        }

        /// <summary>
        /// Zero vertices yield an empty box, while one vertex already goes to GetBoundingBox, whose
        /// last two outputs are discarded.
        /// </summary>
        private static BBox SingleBBox(CurveElement ce)
        {
            if (ce == null || ce.Vertices.Count == 0)
                return new BBox { Has = false };

            double xMin, yMin, xMax, yMax;
            ce.GetBoundingBox(out xMin, out xMax, out yMin, out yMax, out _, out _);
            return new BBox { Has = true, XMin = xMin, XMax = xMax, YMin = yMin, YMax = yMax };
        }

        /// <summary>
        /// Unions the boxes of all elements that have one. The first non-empty box seeds the
        /// result, which as a struct is a copy, and each later box can only widen it. A null or
        /// all-empty list gives an empty box.
        /// </summary>
        private static BBox MultiBBox(IList<CurveElement> ces)
        {
            BBox first = new BBox { Has = false };
            if (ces == null) return first;

            foreach (CurveElement ce in ces)
            {
                BBox b = SingleBBox(ce);
                if (!b.Has) continue;
                if (!first.Has) { first = b; continue; }
                if (b.XMin < first.XMin) first.XMin = b.XMin;
                if (b.XMax > first.XMax) first.XMax = b.XMax;
                if (b.YMin < first.YMin) first.YMin = b.YMin;
                if (b.YMax > first.YMax) first.YMax = b.YMax;
            }
            return first;
        }

        /// <summary>
        /// Same union as MultiBBox one level up, taken over each curve's element union.
        /// </summary>
        private static BBox MultiCurveBBox(MultiCurve mc)
        {
            BBox first = new BBox { Has = false };
            if (mc == null) return first;
            foreach (Curve cv in mc.Curves)
            {
                BBox b = MultiBBox(cv.CurveElements);
                if (!b.Has) continue;
                if (!first.Has) { first = b; continue; }
                if (b.XMin < first.XMin) first.XMin = b.XMin;
                if (b.XMax > first.XMax) first.XMax = b.XMax;
                if (b.YMin < first.YMin) first.YMin = b.YMin;
                if (b.YMax > first.YMax) first.YMax = b.YMax;
            }
            return first;
        }
    }

    /// <summary>
    /// Style for one drawn item: Stroke is also the fill of point markers, StrokeWidthPx becomes
    /// the path stroke-width, and a null DashArray or Opacity leaves that attribute out.
    /// </summary>
    public class ElementStyle
    {
        public string Stroke { get; set; } = "#0066cc";
        public double StrokeWidthPx { get; set; } = 1.5;
        public string DashArray { get; set; } = null;
        public double? Opacity { get; set; } = null;
        public string Fill { get; set; } = null;
    }
}
