using System;
using System.Collections.Generic;
using System.Linq;

namespace Geometry.Hatching
{
    /// <summary>
    /// Stripes/boxes hatch generation. Stripes are clipped to the drawn
    /// boundary and optionally shortened by a boundary gap; boxes are laid
    /// on a grid and optionally trimmed to the boundary.
    /// </summary>
    public static class HatchMaker
    {
        // Segment property carrying the constant width for DXF output.
        // Stripes set it to 0.0 so lines render thin.
        public const string PropConstWidth = "Acad.ConstantWidth";

        /// <summary>
        /// Generates full-length stripes clipped to the boundary polylines.
        /// hitsOut optionally receives the raw intersection coords pairs — used
        /// to compute offset directions for alternate-stripe cross pattern.
        /// </summary>
        public static Curve MakeStripes(CurveElement boundary, HatchAreaRequest req,
                                        List<Point> hitsOut = null)
        {
            Curve result = new Curve();
            if (boundary == null || !boundary.IsValid || req == null)
                return result;

            double step = req.EffectiveStep;
            if (step == 0) return result;

            CurveElement boundaryCCW = CloneGeometry(boundary);
            boundaryCCW.NormaliseToCCW();
            if (boundaryCCW.IsClockwise()) boundaryCCW.Reverse();

            boundaryCCW.GetBoundingBox(out _, out _, out _, out _,
                                       out double w, out double h);
            double diagExt   = Math.Max(w, h);
            double lineExt   = diagExt * 5;
            double lineLength = Math.Max(lineExt, h) * 5;
            if (lineLength <= 0) return result;

            double currentAngle = req.Angle;
            if (IsAxisAligned(currentAngle)) currentAngle += 0.001;

            // OffsetLine composes X±dist*cos, Y±dist*sin so it moves the line
            // PERPENDICULARLY in world space regardless of the line's angle.
            // Start long enough to cover the bounding-box projection, then step.
            double ext = Math.Max(lineExt, lineLength) * 2;
            CurveElement firstLine = CreateLineMid(req.OriginX, req.OriginY,
                                                   currentAngle, ext);
            CurveElement line;

            double accum;

            // Positive side
            line  = CloneGeometry(firstLine);
            accum = 0;
            do
            {
                AddStripes(result, line, line.DoInt(boundaryCCW,
                                   false, 1e-9),
                           req.LimitLength, hitsOut);
                accum += step;
                line = OffsetLine(line, step);
            } while (accum < lineLength);

            // Negative side
            line  = CloneGeometry(firstLine);
            accum = 0;
            double stepNeg = -step;
            double coveringLength = -lineLength;
            do
            {
                line  = OffsetLine(line, stepNeg);
                AddStripes(result, line, line.DoInt(boundaryCCW,
                                   false, 1e-9),
                           req.LimitLength, hitsOut);
                accum += stepNeg;
            } while (accum > coveringLength);

            // SetBoundaryGap: post-process stripes, shrink or drop
            if (req.BoundaryGap != 0)
                ApplyBoundaryGap(result, req.BoundaryGap);

            return result;
        }

        /// <summary>Stripes plus a second set of stripes from the cross request.</summary>
        public static Curve MakeCrossStripes(CurveElement boundary, HatchAreaRequest req,
                                             List<Point> hitsOut = null)
        {
            Curve result = new Curve();
            if (boundary == null || req == null) return result;

            foreach (CurveElement seg in MakeStripes(boundary, req, hitsOut).CurveElements)
                result.AddCurveElement(seg);

            HatchAreaRequest perpReq = req.CloneForCross();
            foreach (CurveElement seg in MakeStripes(boundary, perpReq, hitsOut).CurveElements)
                result.AddCurveElement(seg);

            return result;
        }

        /// <summary>Trim stripes against a reference curve.</summary>
        public static Curve TrimAgainst(Curve stripes, CurveElement trimRef)
        {
            if (stripes == null) return new Curve();
            if (trimRef == null || !trimRef.IsValid) return stripes;
            return stripes.AreaTrim(trimRef, false,
                                    true,
                                    true,
                                    false);
        }

        /// <summary>Axis-aligned boxes path</summary>
        public static Curve MakeBoxes(CurveElement boundary, HatchAreaRequest req)
        {
            Curve result = new Curve();
            if (boundary == null || !boundary.IsValid || req == null)
                return result;

            double stepX     = req.EffectiveStep;
            double stepY     = req.SpacingY > 0 ? req.SpacingY : req.Spacing;
            if (req.SpacingIsFreeGap) stepY += req.StripeWidth;

            if (stepX <= 0) stepX = stepY;
            if (stepY <= 0) stepY = stepX;
            if (stepX <= 0 || stepY <= 0) return result;

            boundary.GetBoundingBox(out double x0, out double x1, out double y0, out double y1,
                                    out double w, out double h);
            // Grid stays centred on the origin but reaches the boundary's farthest corner, at any angle.
            double reach = Math.Sqrt(Math.Pow(Math.Max(Math.Abs(x0 - req.OriginX), Math.Abs(x1 - req.OriginX)), 2)
                                   + Math.Pow(Math.Max(Math.Abs(y0 - req.OriginY), Math.Abs(y1 - req.OriginY)), 2));
            int nx = Math.Max((int)Math.Round(w / stepX) + 1, (int)Math.Ceiling(reach / stepX));
            int ny = Math.Max((int)Math.Round(h / stepY) + 1, (int)Math.Ceiling(reach / stepY));
            double cx = req.OriginX;
            double cy = req.OriginY;

            double minX = cx - nx * stepX;
            double maxX = cx + nx * stepX;
            double minY = cy - ny * stepY;
            double maxY = cy + ny * stepY;

            int rowIdx = 0;
            for (double y = minY; y <= maxY + 1e-9; y += stepY)
            {
                rowIdx++;
                int colIdx = 0;
                for (double x = minX; x <= maxX + 1e-9; x += stepX)
                {
                    colIdx++;
                    bool skip = (rowIdx % 2 != 0 ? (colIdx % 2 == 0)
                                                 : (colIdx % 2 != 0))
                                && req.RectanglesAlternate;
                    if (skip) continue;

                    result.AddCurveElement(
                        CurveElement.CreateRectangle(x, y, stepX, stepY));
                }
            }

            if (req.Angle != 0)
                result = result.RotateAll(req.Angle, cx, cy);

            if (req.RectanglesTrim)
                result = result.AreaTrim(boundary,
                                         true,
                                         true,
                                         true,
                                         false);

            return result;
        }

        /// <summary>
        /// Alternate segments along a line between boundary hit points.
        /// Odd segments are dropped, producing staggered cross patterns when
        /// called with an offset (perpendicular or shifted) line.
        /// </summary>
        public static List<CurveElement> AlternateSegs(CurveElement line,
                                                       List<Point> hits,
                                                       double limitLength = 0.01)
        {
            var result = new List<CurveElement>();
            if (line == null || hits == null || hits.Count < 2) return result;

            List<Point> sorted = SortAlongLine(hits, line);

            for (int i = 0; i + 1 < sorted.Count; i += 2)
            {
                CurveElement seg = line.DefSeg(sorted[i], sorted[i + 1], 1e-9);
                if (seg != null && seg.Length() >= limitLength)
                    result.Add(seg);
            }
            return result;
        }

        /// <summary>Translate line perpendicular to its angle by dist.
        /// leftSide=true offsets to the left of start->end; false to the right.</summary>
        public static CurveElement OffsetLine(CurveElement line, double dist,
                                              bool leftSide = true)
        {
            if (line == null || line.Vertices.Count < 2) return line;
            Vertex a = line.Vertices[0];
            Vertex b = line.Vertices[1];
            double theta = Math.Atan2(b.Y - a.Y, b.X - a.X);
            double offset = leftSide ? Math.PI / 2 : -Math.PI / 2;
            double dx = dist * Math.Cos(theta + offset);
            double dy = dist * Math.Sin(theta + offset);

            var result = new CurveElement();
            result.AppendVertXYB(a.X + dx, a.Y + dy, 0);
            result.AppendVertXYB(b.X + dx, b.Y + dy, 0);
            return result;
        }

        // ── private helpers ────────────────────────────────────────────────────

        private static void AddStripes(Curve result, CurveElement line,
                                       List<Point> hits,
                                       double limitLength,
                                       List<Point> hitsOut)
        {
            if (hits == null || hits.Count == 0) return;

            foreach (CurveElement seg in AlternateSegs(line, hits, limitLength))
            {
                seg.Properties[PropConstWidth] = 0.0;
                result.AddCurveElement(seg);
            }

            if (hitsOut != null && hits.Count == 2)
            {
                // Sort the pair so consumers see a stable left->right order along
                // the line rather than the raw intersection order.
                List<Point> ordered = SortAlongLine(hits, line);
                hitsOut.Add(ordered[0]);
                hitsOut.Add(ordered[1]);
            }
        }

        /// <summary>
        /// Sort points by their signed distance along the line's start->end axis.
        /// Ensures consumers of hitsOut get a deterministic left->right ordering
        /// regardless of the order in which the intersections were found.
        /// </summary>
        private static List<Point> SortAlongLine(List<Point> hits, CurveElement line)
        {
            Vertex a = line.Vertices[0];
            Vertex b = line.Vertices[1];
            double dx = b.X - a.X;
            double dy = b.Y - a.Y;
            double mag = Math.Sqrt(dx * dx + dy * dy);
            double ux = mag > 0 ? dx / mag : 1.0;
            double uy = mag > 0 ? dy / mag : 0.0;

            var keyed = new List<KeyValuePair<double, Point>>(hits.Count);
            foreach (Point hp in hits)
            {
                if (hp == null) continue;
                double t = (hp.x - a.X) * ux + (hp.y - a.Y) * uy;
                keyed.Add(new KeyValuePair<double, Point>(t, hp));
            }
            keyed.Sort(delegate(KeyValuePair<double, Point> p, KeyValuePair<double, Point> q)
                       { return p.Key.CompareTo(q.Key); });

            // Dedup: collapse adjacent duplicates (within 1e-9 units).
            var uniq = new List<Point>(keyed.Count);
            double lastT = double.NaN;
            foreach (KeyValuePair<double, Point> kv in keyed)
            {
                if (!double.IsNaN(lastT) && Math.Abs(kv.Key - lastT) < 1e-9)
                    continue;
                uniq.Add(kv.Value);
                lastT = kv.Key;
            }
            return uniq;
        }

        private static void ApplyBoundaryGap(Curve stripes, double gap)
        {
            for (int i = stripes.CurveElements.Count - 1; i >= 0; i--)
            {
                CurveElement seg = stripes.CurveElements[i];
                double len = seg.Length();
                if (len > gap * 2)
                    ShrinkAroundMidpoint(seg, len - gap * 2);
                else
                    stripes.CurveElements.RemoveAt(i);
            }
        }

        private static void ShrinkAroundMidpoint(CurveElement straight, double newLen)
        {
            Vertex a = straight.Vertices[0];
            Vertex b = straight.Vertices[straight.Vertices.Count - 1];
            double mx = (a.X + b.X) / 2, my = (a.Y + b.Y) / 2;
            double dx = b.X - a.X, dy = b.Y - a.Y;
            double mag = Math.Sqrt(dx * dx + dy * dy);
            if (mag == 0) return;
            double ux = dx / mag, uy = dy / mag;
            double half = newLen / 2;

            straight.Vertices.Clear();
            straight.AppendVertXYB(mx - ux * half, my - uy * half, 0);
            straight.AppendVertXYB(mx + ux * half, my + uy * half, 0);
        }

        private static CurveElement CreateLineMid(double cx, double cy,
                                                  double ang, double length)
        {
            double half = length / 2;
            double dx = Math.Cos(ang) * half;
            double dy = Math.Sin(ang) * half;
            var ce = new CurveElement();
            ce.AppendVertXYB(cx - dx, cy - dy, 0);
            ce.AppendVertXYB(cx + dx, cy + dy, 0);
            return ce;
        }

        private static CurveElement CloneGeometry(CurveElement src)
        {
            var ce = new CurveElement();
            foreach (Vertex v in src.Vertices)
                ce.Vertices.Add(new Vertex(v.X, v.Y, v.B));
            return ce;
        }

        private static bool IsAxisAligned(double ang)
        {
            double halfPi = Math.PI / 2;
            double m = ang % halfPi;
            return Math.Abs(m) < 1e-9
                || Math.Abs(Math.Abs(m) - halfPi) < 1e-9;
        }
    }
}
