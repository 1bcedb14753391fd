/*
 * Runs a fixed series of numeric checks against CurveElement and reports each outcome as one text
 * line. Every check block builds its own curve from (x, y, bulge) vertices, calls one or more
 * CurveElement members, and passes a boolean verdict to the local function rr. rr counts passes
 * and failures and appends a "[PASS]" or "[FAIL]" line to the shared list. Floating-point results
 * are compared through rt, using an absolute tolerance. The checks treat the bulge stored on a
 * vertex as belonging to the segment that starts at that vertex, so the last vertex's bulge is
 * expected to stay 0. After the last check a tally line is appended and the out flag reports
 * whether nothing failed.
 */
using System;
using System.Collections.Generic;

namespace Geometry
{
    public static class CurveElementMathSelfTest
    {
        /// <summary>
        /// Default absolute tolerance for rt. It is also passed as the distance tolerance to
        /// IsClosed and RemoveDuplicateVertices, so those predicates treat points closer than 1e-9
        /// as equal.
        /// </summary>
        private const double Eps = 1e-9;

        /// <summary>
        /// Returns every report line in the order the checks ran, ending with the tally line.
        /// allPassed is true only when the fail counter is still 0 after the last check, so it is
        /// also true if no check ran.
        /// </summary>
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            // Shared output list that rr appends to. It is captured by the local function, so no
            // list is passed around.
            List<string> lines = new List<string>();
            // Both counters are modified only inside rr, which can write to them because it is a
            // local function capturing these locals.
            int pass = 0, fail = 0;

            // -------------------------------------------------------
            // Length() canonical checks
            // -------------------------------------------------------

            { CurveElement c = new CurveElement();
              // Each check sits in its own brace block, so the name c can be reused and every
              // check starts from a new CurveElement with nothing carried over. An empty curve has
              // no segment, so its length is expected to be exactly 0.
              rr("length: empty curve = 0", c.Length() == 0.0); }

            { CurveElement c = new CurveElement();
              c.AppendVertXYB(5, 7, 0);
              // One vertex gives zero segments, so the bulge argument has nothing to act on and
              // the length must still be 0.
              rr("length: single-vertex curve = 0", c.Length() == 0.0); }

            { CurveElement c = new CurveElement();
              // Reversing an empty curve is expected to neither throw nor add vertices.
              c.Reverse();
              rr("reverse: empty no-op", c.Vertices.Count == 0); }

            { CurveElement c = new CurveElement();
              c.AppendVertXYB(5, 7, 0);
              c.Reverse();
              // Exact equality is enough here because one vertex can only be reordered, not
              // recomputed.
              rr("reverse: single-vertex no-op", c.Vertices.Count == 1
                  && c.Vertices[0].X == 5 && c.Vertices[0].Y == 7); }

            { CurveElement c = new CurveElement();
              c.AppendVertXYB(0, 0, 0);
              c.AppendVertXYB(3, 4, 0);
              // Chord from (0,0) to (3,0)... to (3,4) gives sqrt(9 + 16) = 5. With bulge 0 the
              // whole length must be counted as line length and none as arc length.
              rr("length: 3-4 straight = 5", rt(c.Length(), 5.0));
              rr("lengthLines: 5", rt(c.LengthLines(), 5.0));
              rr("lengthArcs: 0", rt(c.LengthArcs(), 0.0)); }

            // Quarter circle: bulge = tan(theta/4) for theta = π/2, i.e. tan(π/8).
            { double bulge = Math.Tan(Math.PI / 8.0);
              CurveElement c = new CurveElement();
              // The chord from (10,0) to (0,10) is 10·√2. For a 90° sweep the radius is chord /
              // (2·sin 45°) = 10, so the expected arc length is 10·π/2 ≈ 15.708.
              c.AppendVertXYB(10, 0, bulge);
              c.AppendVertXYB(0, 10, 0);
              double expected = Math.PI * 10.0 / 2.0;
              rr("length: quarter circle r=10 = π·r/2", rt(c.Length(), expected),
                 $"got {c.Length():R}, expected {expected:R}");
              rr("lengthArcs: quarter = whole length", rt(c.LengthArcs(), expected));
              rr("lengthLines: quarter = 0", rt(c.LengthLines(), 0.0)); }

            // Half circle: bulge = tan(π/4) = 1.
            { CurveElement c = new CurveElement();
              // Bulge 1 means a 180° sweep. The chord from (5,0) to (-5,0) is 10, so r = 5 and the
              // length is 5π ≈ 15.708.
              c.AppendVertXYB(5, 0, 1.0);
              c.AppendVertXYB(-5, 0, 0);
              double expected = Math.PI * 5.0;
              rr("length: half circle r=5 = π·r", rt(c.Length(), expected)); }

            // Full circle (3 verts, last = first)
            { CurveElement c = new CurveElement();
              // Two bulge-1 segments give two half circles on the same diameter of 14, each 7π
              // long. They close back on the first point, and the total is 14π ≈ 43.98.
              c.AppendVertXYB(-7, 0, 1.0);
              c.AppendVertXYB( 7, 0, 1.0);
              c.AppendVertXYB(-7, 0, 0);
              double expected = 2.0 * Math.PI * 7.0;
              rr("length: full circle r=7 = 2π·r", rt(c.Length(), expected)); }

            // Mixed line + arc + line
            { double bulge2 = Math.Tan(Math.PI / 8.0);
              CurveElement c = new CurveElement();
              c.AppendVertXYB(0, 0, 0);
              // Segment (0,0)→(3,0) is a line of length 3. The bulge on (3,0) makes (3,0)→(7,4) a
              // quarter arc: chord 4·√2, radius 4, length 2π. The segment (7,4)→(7,9) is a line of
              // length 5. The total is 8 + 2π ≈ 14.283.
              c.AppendVertXYB(3, 0, bulge2);
              c.AppendVertXYB(7, 4, 0);
              c.AppendVertXYB(7, 9, 0);
              double expected = 3.0 + 5.0 + Math.PI * 4.0 / 2.0;
              rr("length: mix line+arc+line", rt(c.Length(), expected),
                 $"got {c.Length():R}, expected {expected:R}");
              rr("lengthLines: mix = 3 + 5", rt(c.LengthLines(), 8.0));
              rr("lengthArcs: mix = π·r/2", rt(c.LengthArcs(), Math.PI * 4.0 / 2.0));
              // Cross-checks that the two partial sums split the same segments: every segment must
              // land in exactly one of the line and arc totals.
              rr("lengthLines + lengthArcs = length", rt(c.LengthLines() + c.LengthArcs(), c.Length())); }

            // -------------------------------------------------------
            // Reverse() invariants
            // -------------------------------------------------------

            // Straight, 1-seg: vertices swap, no bulges set
            { CurveElement c = new CurveElement();
              c.AppendVertXYB(0, 0, 0);
              c.AppendVertXYB(10, 0, 0);
              c.Reverse();
              // With only zero bulges, reversing must swap the endpoints exactly and must not
              // create any bulge.
              rr("reverse: straight V0 = (10,0)", c.Vertices[0].X == 10 && c.Vertices[0].Y == 0);
              rr("reverse: straight V1 = (0,0)", c.Vertices[1].X == 0 && c.Vertices[1].Y == 0);
              rr("reverse: straight bulges still 0", c.Vertices[0].B == 0 && c.Vertices[1].B == 0); }

            // 2-segment with bulges, 3 vertices
            // Build: V0 -(0.5)-> V1 -(-0.3)-> V2
            // After reverse the vertex order flips and each bulge moves to the
            // reversed segment with its sign negated.
            { CurveElement c = new CurveElement();
              c.AppendVertXYB(0, 0, 0.5);
              c.AppendVertXYB(10, 0, -0.3);
              c.AppendVertXYB(20, 0, 0);
              c.Reverse();
              rr("reverse: bulged V0 = (20,0)", c.Vertices[0].X == 20 && c.Vertices[0].Y == 0);
              rr("reverse: bulged V1 = (10,0)", c.Vertices[1].X == 10 && c.Vertices[1].Y == 0);
              rr("reverse: bulged V2 = (0,0)", c.Vertices[2].X == 0 && c.Vertices[2].Y == 0);
              // Old segment V1→V2 (bulge -0.3) becomes the new first segment (20,0)→(10,0).
              // Reversing its direction negates the bulge, giving +0.3. Likewise old 0.5 becomes
              // -0.5 on the new second segment.
              rr("reverse: bulged seg0 bulge = +0.3", rt(c.Vertices[0].B, 0.3));
              rr("reverse: bulged seg1 bulge = -0.5", rt(c.Vertices[1].B, -0.5));
              rr("reverse: last vertex bulge = 0", c.Vertices[2].B == 0); }

            // Reverse twice = identity
            { CurveElement c = new CurveElement();
              c.AppendVertXYB(1, 2, 0.25);
              c.AppendVertXYB(5, 8, -0.7);
              c.AppendVertXYB(9, 4, 0);
              c.AppendVertXYB(12, 1, 0);
              // The coordinates and bulges are copied into separate lists of doubles before
              // reversing. The later comparison therefore does not depend on whether Reverse moves
              // or modifies the vertex objects themselves.
              List<double> xs = c.Vertices.ConvertAll(v => v.X);
              List<double> ys = c.Vertices.ConvertAll(v => v.Y);
              List<double> bs = c.Vertices.ConvertAll(v => v.B);
              c.Reverse(); c.Reverse();
              // The count is checked first so the index loops cannot run past the end of a list
              // that shrank. The `ok &&` in each loop condition stops at the first mismatch.
              bool ok = c.Vertices.Count == xs.Count;
              for (int i = 0; ok && i < xs.Count; i++)
                  if (c.Vertices[i].X != xs[i]) ok = false;
              for (int i = 0; ok && i < ys.Count; i++)
                  if (c.Vertices[i].Y != ys[i]) ok = false;
              for (int i = 0; ok && i < bs.Count; i++)
                  if (!rt(c.Vertices[i].B, bs[i])) ok = false;
              rr("reverse·reverse = identity", ok); }

            // Reverse preserves length
            { double bulge = Math.Tan(Math.PI / 8.0);
              CurveElement c = new CurveElement();
              c.AppendVertXYB(0, 0, 0);
              c.AppendVertXYB(8, 0, bulge);
              c.AppendVertXYB(14, 6, -0.4);
              c.AppendVertXYB(20, 12, 0);
              // This curve mixes a quarter arc with bulge tan(π/8) and a second arc with bulge
              // -0.4. The total length must not depend on the direction in which the segments are
              // walked.
              double before = c.Length();
              c.Reverse();
              double after = c.Length();
              rr("length invariant under Reverse", rt(before, after),
                 $"before={before:R}, after={after:R}"); }

            // -------------------------------------------------------
            // Predicates
            // -------------------------------------------------------

            // 2-vertex straight
            { CurveElement c = new CurveElement();
              c.AppendVertXYB(0, 0, 0);
              c.AppendVertXYB(10, 0, 0);
              // Two vertices and zero bulge form a single straight segment, which must count as a
              // line and not as an arc.
              rr("predicate: IsLine on 2-vert straight", c.IsLine());
              rr("predicate: !IsArc on 2-vert straight", !c.IsArc()); }

            // 2-vertex bulged → IsArc true, IsLine false
            { CurveElement c = new CurveElement();
              c.AppendVertXYB(0, 0, 0.5);
              c.AppendVertXYB(10, 0, 0);
              // The same two points with a nonzero start bulge must flip both predicates, so the
              // bulge alone decides line versus arc.
              rr("predicate: IsArc on 2-vert bulged", c.IsArc());
              rr("predicate: !IsLine on 2-vert bulged", !c.IsLine()); }

            // Point
            { CurveElement c = new CurveElement();
              c.AppendVertXYB(5, 5, 0);
              // One vertex is expected to count as a point.
              rr("predicate: IsPoint on 1-vert", c.IsPoint()); }

            // Closed circle (3-vert, bulges 1)
            { CurveElement c = new CurveElement();
              c.AppendVertXYB(-5, 0, 1.0);
              c.AppendVertXYB( 5, 0, 1.0);
              c.AppendVertXYB(-5, 0, 0);
              // Three vertices, first equal to last, and bulge 1 on both segments form two half
              // circles of radius 5. That combination is what IsCircle is expected to recognise.
              rr("predicate: IsCircle on 3-vert b=1,1", c.IsCircle());
              rr("predicate: HasArc on circle", c.HasArc());
              // Closure is tested with the Eps distance tolerance. Here the first and last
              // vertices are identical, so any non-negative tolerance should pass.
              rr("predicate: IsClosed on circle (3-vert first=last)", c.IsClosed(Eps)); }

            // Closed square (4-vert, first=last, B=0)
            { CurveElement c = new CurveElement();
              c.AppendVertXYB(0, 0, 0);
              c.AppendVertXYB(5, 0, 0);
              c.AppendVertXYB(5, 5, 0);
              c.AppendVertXYB(0, 0, 0);
              // The last vertex repeats the first, so the square is closed even though every bulge
              // is 0.
              rr("predicate: IsClosed on 4-vert closed square", c.IsClosed(Eps)); }

            // Open 4-vert polyline
            { CurveElement c = new CurveElement();
              c.AppendVertXYB(0, 0, 0);
              c.AppendVertXYB(5, 0, 0);
              c.AppendVertXYB(5, 5, 0);
              c.AppendVertXYB(0, 5, 0);
              // The last point (0,5) is 5 units from (0,0), far beyond Eps, so the curve must be
              // reported as open.
              rr("predicate: !IsClosed on open 4-vert", !c.IsClosed(Eps)); }

            // -------------------------------------------------------
            // GetBoundingBox + Centroid
            // -------------------------------------------------------

            // Straight 10×8
            { CurveElement c = new CurveElement();
              c.AppendVertXYB(2, 3, 0);
              c.AppendVertXYB(12, 3, 0);
              c.AppendVertXYB(12, 11, 0);
              c.AppendVertXYB(2, 11, 0);
              double xmin, xmax, ymin, ymax, w, h;
              // The out parameters come in the order xmin, xmax, ymin, ymax, width, height. Width
              // is 12 - 2 = 10 and height is 11 - 3 = 8.
              c.GetBoundingBox(out xmin, out xmax, out ymin, out ymax, out w, out h);
              rr("bbox: xmin/xmax/ymin/ymax", xmin == 2 && xmax == 12 && ymin == 3 && ymax == 11);
              rr("bbox: w=10 h=8", w == 10 && h == 8);
              Point ctr = c.Centroid();
              // Centroid is expected to equal the bounding-box midpoint: ((2+12)/2, (3+11)/2) =
              // (7,7). Both values are exact in double, so == is used.
              rr("centroid: bbox midpoint = (7,7)", ctr.x == 7 && ctr.y == 7); }

            // -------------------------------------------------------
            // Translate / TranslateAngle
            // -------------------------------------------------------

            { CurveElement c = new CurveElement();
              c.AppendVertXYB(1, 2, 0.3);
              c.AppendVertXYB(4, 6, 0);
              // A shift of (10,-1) moves (1,2) to (11,1) and (4,6) to (14,5). Bulges are ratios,
              // so a pure shift must leave them as they are.
              c.Translate(10, -1);
              rr("translate: V0 = (11,1)", c.Vertices[0].X == 11 && c.Vertices[0].Y == 1);
              rr("translate: V1 = (14,5)", c.Vertices[1].X == 14 && c.Vertices[1].Y == 5);
              // Only the first vertex carries a nonzero bulge, so only that one is checked.
              rr("translate: bulges unchanged", rt(c.Vertices[0].B, 0.3)); }

            { // Translate by angle PI/2 (90° CCW): direction becomes (0, 1) → (0,5)
              CurveElement c = new CurveElement();
              c.AppendVertXYB(0, 0, 0);
              c.AppendVertXYB(1, 0, 0);
              // Moves by distance 5 along the direction at angle π/2. 5·cos(π/2) is about 3e-16
              // rather than 0, so X is checked at 1e-12, which is tighter than Eps but still
              // passes.
              c.TranslateAngle(5, Math.PI / 2.0);
              rr("translateAngle: V0 = (0,5)", rt(c.Vertices[0].X, 0.0, 1e-12) && rt(c.Vertices[0].Y, 5.0)); }

            // -------------------------------------------------------
            // Rotate / Scale / Reflection
            // -------------------------------------------------------

            { // Rotate by 90° CCW about the origin: (1,0) -> (0,1), (2,0) -> (0,2).
              // cos(PI/2) is not exactly zero, so X is checked at 1e-12.
              // The bulge is kept as it is.
              CurveElement c = new CurveElement();
              c.AppendVertXYB(1, 0, 0.4);
              c.AppendVertXYB(2, 0, 0);
              c.Rotate(Math.PI/2.0, 0, 0);
              rr("rotate 90° about origin: V0 ≈ (0,1)", rt(c.Vertices[0].X, 0.0, 1e-12) && rt(c.Vertices[0].Y, 1.0));
              rr("rotate: V1 ≈ (0,2)", rt(c.Vertices[1].X, 0.0, 1e-12) && rt(c.Vertices[1].Y, 2.0));
              rr("rotate: bulge preserved", rt(c.Vertices[0].B, 0.4)); }

            { CurveElement c = new CurveElement();
              c.AppendVertXYB(2, 3, 0.2);
              c.AppendVertXYB(4, 6, 0);
              // A uniform ×3 scale about the origin maps (2,3) to (6,9) exactly. Scaling every
              // length equally keeps each arc's sweep angle, so the bulge must not change.
              c.Scale(3, 3, 0, 0);
              rr("scale ×3 about origin: V0 = (6,9)", c.Vertices[0].X == 6 && c.Vertices[0].Y == 9);
              rr("scale: bulge preserved (uniform)", rt(c.Vertices[0].B, 0.2)); }

            { CurveElement c = new CurveElement();
              c.AppendVertXYB(3, 4, 0.5);
              c.AppendVertXYB(7, 8, 0);
              // Reflecting across the x axis maps (3,4) to (3,-4). A mirror turns a
              // counter-clockwise arc into a clockwise one, so the bulge 0.5 must become -0.5.
              c.Reflection(true, false, 0, 0);
              rr("reflection xAxis: V0 = (3,-4)", c.Vertices[0].X == 3 && c.Vertices[0].Y == -4);
              rr("reflection xAxis: bulge negated", rt(c.Vertices[0].B, -0.5)); }

            // -------------------------------------------------------
            // PointAlongSegment — arc-aware tessellation
            // -------------------------------------------------------

            // Straight: midpoint
            { Point p = CurveElement.PointAlongSegment(new Vertex(0, 0, 0), new Vertex(10, 0, 0), 5.0);
              // Called statically with the two segment end vertices and a distance from the first
              // one. Half of a 10-long straight segment lands exactly on (5,0).
              rr("pointAlongSeg: straight midpoint = (5,0)", p.x == 5 && p.y == 0); }

            // Quarter circle r=10 at half its length (45°)
            { double bulge = Math.Tan(Math.PI / 8.0);
              // The quarter arc of radius 10 is 5π long, so a distance of 5π/2 is half-way. Half
              // of the 90° sweep from angle 0 is 45°, which gives (10·cos 45°, 10·sin 45°) ≈
              // (7.071, 7.071).
              Point p = CurveElement.PointAlongSegment(new Vertex(10, 0, bulge), new Vertex(0, 10, 0), 5.0*Math.PI/2.0);
              double ex = 10.0 * Math.Cos(Math.PI/4.0);
              double ey = 10.0 * Math.Sin(Math.PI/4.0);
              rr("pointAlongSeg: quarter circle midpoint", rt(p.x, ex) && rt(p.y, ey),
                 $"got ({p.x:R},{p.y:R}), expected ({ex:R},{ey:R})"); }

            // Half circle r=5 at half its length → (0,5)
            { CurveElement probe = new CurveElement();
              probe.AppendVertXYB(5, 0, 1.0);
              probe.AppendVertXYB(-5, 0, 0);
              // The vertices are taken from a built curve instead of constructed directly. The
              // half circle of radius 5 is 5π long, and a quarter turn along it from (5,0)
              // counter-clockwise reaches (0,5).
              Point p = CurveElement.PointAlongSegment(probe.Vertices[0], probe.Vertices[1], Math.PI*5.0/2.0);
              rr("pointAlongSeg: half circle midpoint = (0,5)", rt(p.x, 0.0) && rt(p.y, 5.0),
                 $"got ({p.x:R},{p.y:R})"); }

            // -------------------------------------------------------
            // GetPointAtMeasure
            // -------------------------------------------------------

            // No-clamp (clamp=false) returns null for out-of-range m.
            // Two straight segments: (0,0) → (10,0) → (10,5).
            // Total measure = 10 + 5 = 15.
            { CurveElement c = new CurveElement();
              c.AppendVertXYB(0, 0, 0);
              c.AppendVertXYB(10, 0, 0);
              c.AppendVertXYB(10, 5, 0);
              // Each GetPointAtMeasure call is made twice, once per coordinate. Exact comparison
              // works for these endpoints and straight-segment points.
              rr("GPAM: m=0 → V0", c.GetPointAtMeasure(0, false).x == 0 && c.GetPointAtMeasure(0, false).y == 0);
              rr("GPAM: m=length → LastVertex", rt(c.GetPointAtMeasure(c.Length(), false).x, 10) && rt(c.GetPointAtMeasure(c.Length(), false).y, 5));
              rr("GPAM: m=5 → (5,0)", c.GetPointAtMeasure(5, false).x == 5 && c.GetPointAtMeasure(5, false).y == 0);
              // Measure 12 uses all 10 units of the first segment, then 2 units up the second from
              // (10,0), giving (10,2).
              rr("GPAM: m=12 → (10,2)", c.GetPointAtMeasure(12, false).x == 10 && c.GetPointAtMeasure(12, false).y == 2);
              // With clamp false, measures outside [0, length] are expected to produce null rather
              // than a point.
              rr("GPAM: m<0 returns null (no clamp)", c.GetPointAtMeasure(-1, false) == null);
              rr("GPAM: m>length returns null (no clamp)", c.GetPointAtMeasure(100, false) == null);
              // With clamp true, -1 is expected to snap to the start point. Only X is checked.
              rr("GPAM: m<0 clamp → V0", c.GetPointAtMeasure(-1, true).x == 0);
              // For this curve the half length is 7.5, so both sides should give (7.5, 0).
              rr("MiddlePoint: equal to GPAM(length/2)", rt(c.MiddlePoint().x, c.GetPointAtMeasure(c.Length()/2.0, false).x) && rt(c.MiddlePoint().y, c.GetPointAtMeasure(c.Length()/2.0, false).y)); }

            // -------------------------------------------------------
            // PointToMeasure
            // -------------------------------------------------------

            // Straight 2-segment polyline.
            { CurveElement c = new CurveElement();
              c.AppendVertXYB(0, 0, 0);
              c.AppendVertXYB(10, 0, 0);
              c.AppendVertXYB(10, 10, 0);
              Point pt1 = new Point(3, 0); bool in1;
              // PointToMeasure returns the distance along the curve to the point and reports
              // through the out flag whether the point projected inside a segment. (3,0) lies on
              // the first segment at 3.
              double m1 = c.PointToMeasure(pt1, out in1);
              rr("PTM: point on first seg → m=3", in1 && rt(m1, 3));
              Point pt2 = new Point(10, 4); bool in2;
              double m2 = c.PointToMeasure(pt2, out in2);
              // (10,4) lies on the second segment, so its measure is the full 10 of the first
              // segment plus 4.
              rr("PTM: point on second seg → m=14", in2 && rt(m2, 14)); }

            // -------------------------------------------------------
            // ToSegments
            // -------------------------------------------------------

            // Mixed line + arc polyline → 3 segments
            { CurveElement c = new CurveElement();
              c.AppendVertXYB(0, 0, 0);
              c.AppendVertXYB(5, 0, 0.5);
              c.AppendVertXYB(10, 0, 0);
              c.AppendVertXYB(10, 5, 0);
              Curve segs = c.ToSegments(true, true);
              rr("toSegments: 3 segments emitted", segs.CurveElements.Count == 3);
              rr("toSegments: each is 2-vertex", segs.CurveElements.TrueForAll(s => s.Vertices.Count == 2));
              // arcs only — only seg containing the bulge is kept
              Curve arcOnly = c.ToSegments(true, false);
              rr("toSegments: arcs-only = 1 segment", arcOnly.CurveElements.Count == 1);
              // lines only — segments where source bulge is 0
              Curve lineOnly = c.ToSegments(false, true);
              rr("toSegments: lines-only = 2 segments", lineOnly.CurveElements.Count == 2);
              // length conservation
              double total = 0;
              foreach (var s in segs.CurveElements) total += s.Length();
              // Adding the lengths of the split pieces must reproduce the length of the whole
              // curve within Eps. This only holds if each piece keeps its bulge.
              rr("toSegments: length conservation", rt(total, c.Length())); }

            // -------------------------------------------------------
            // PointToMeasure on a bulged arc
            // -------------------------------------------------------

            // Quarter circle r=10 centred (0,0). Probe point at θ=π/4, outside
            // the arc → measure = π·10/4.
            { double bulge = Math.Tan(Math.PI / 8.0);
              CurveElement probe = new CurveElement();
              probe.AppendVertXYB(10, 0, bulge);
              probe.AppendVertXYB(0, 10, 0);
              // The probe lies at radius 15 on the 45° ray from the arc centre. Projecting it onto
              // the radius-10 arc lands mid-sweep, at measure 10·π/4 ≈ 7.854.
              double px = 15.0 * Math.Cos(Math.PI / 4.0);
              double py = 15.0 * Math.Sin(Math.PI / 4.0);
              Point pt = new Point(px, py);
              bool inside; double midPick;
              midPick = probe.PointToMeasure(pt, out inside);
              double expected = Math.PI * 10.0 / 4.0;
              rr("PTM arc: foot inside arc (outside ring)", inside);
              rr("PTM arc: measure ≈ π·r/4", rt(midPick, expected),
                  $"got {midPick:R}, expected {expected:R}");
              // Round-trip
              Point fromPoint = probe.GetPointAtMeasure(expected, false);
              double roundBack; bool _o;
              // The out flag of the round trip is not checked.
              roundBack = probe.PointToMeasure(fromPoint, out _o);
              rr("PTM·GPAM round-trip on arc", rt(midPick, roundBack)); }

            // Probe outside the angular range (off-arc) at (20, -5)
            { double bulge = Math.Tan(Math.PI / 8.0);
              CurveElement probe = new CurveElement();
              probe.AppendVertXYB(10, 0, bulge);  // V0 = (10, 0), B = bulge
              probe.AppendVertXYB(0, 10, 0);      // V1 = (0, 10)
              Point pt = new Point(20, -5);
              double outM;
              bool outInside;
              outM = probe.PointToMeasure(pt, out outInside);
              // (20,-5) lies at a negative angle, outside the 0°…90° sweep. Its projection
              // therefore falls off the arc, and the expected result is the start point (10,0) at
              // measure 0 with inside false. That start point is about 11.2 away, against 25 for
              // the end (0,10).
              rr("PTM arc: off-angular-range → endpoint, !inside", !outInside
                 && rt(outM, 0.0)); }

            // -------------------------------------------------------
            // GetBoundingBox — arc-aware bbox for a full circle and half-circle
            // -------------------------------------------------------

            // Half-circle r=5 from (5,0) to (-5,0), bulge=1 (CCW).
            // Arc covers E,N,W half → bbox should be x:[-5,5], y:[0,5], w=10, h=5.
            { CurveElement h = new CurveElement();
              h.AppendVertXYB(5, 0, 1.0);
              h.AppendVertXYB(-5, 0, 0);
              // The height output is named h2 because h already names the curve in this block.
              double xmin, xmax, ymin, ymax, w, h2;
              // Both vertices have y = 0, so a box built from vertices alone would have ymax = 0.
              // Reaching ymax = 5 requires the top of the arc at (0,5) to be included.
              h.GetBoundingBox(out xmin, out xmax, out ymin, out ymax, out w, out h2);
              rr("bbox arc: half-circle ymax = 5", rt(ymax, 5.0), $"got ymax={ymax:R}");
              rr("bbox arc: half-circle ymin = 0", rt(ymin, 0.0));
              rr("bbox arc: half-circle xmin=-5 xmax=5", rt(xmin, -5.0) && rt(xmax, 5.0)); }

            // Full circle r=7 centred (0,0): 3 verts, bulges=1 each.
            { CurveElement full = new CurveElement();
              full.AppendVertXYB(-7, 0, 1.0);
              full.AppendVertXYB(7, 0, 1.0);
              full.AppendVertXYB(-7, 0, 0);
              double xmin, xmax, ymin, ymax, w, h;
              full.GetBoundingBox(out xmin, out xmax, out ymin, out ymax, out w, out h);
              // The vertices only span y = 0, so the 14 × 14 result depends on every extreme of
              // both half-circle arcs being counted.
              rr("bbox arc: full circle bbox = 2r × 2r",
                 rt(w, 14.0) && rt(h, 14.0),
                 $"got w={w:R} h={h:R}");
              rr("bbox arc: circle centred", rt((xmin+xmax)/2.0, 0.0) && rt((ymin+ymax)/2.0, 0.0)); }

            // -------------------------------------------------------
            // RemoveDuplicateVertices — adjacent-vertex dedup
            // -------------------------------------------------------

            // 5 vertices with two adjacent duplicate pairs; the survivor carries
            // the later duplicate's bulge.
            { CurveElement c = new CurveElement();
              c.AppendVertXYB(0, 0, 0.5);
              c.AppendVertXYB(0, 0, 0);     // dup of survivor
              c.AppendVertXYB(10, 0, 0);
              c.AppendVertXYB(10, 0, 0);     // dup of survivor
              c.AppendVertXYB(10, 5, 0);
              // The return value is the number of vertices removed: (0,0) and (10,0) each lose one
              // copy, 5 - 2 = 3 remain. Only the first survivor's bulge is checked, because both
              // copies of (10,0) have bulge 0.
              rr("dedup: 5 → 3 after dedup", c.RemoveDuplicateVertices(Eps) == 2 && c.Vertices.Count == 3);
              rr("dedup: survivor at (0,0) carries the LATER duplicate's bulge (0)",
                 rt(c.Vertices[0].B, 0.0)); }

            // No duplicates → 0 removed
            { CurveElement c = new CurveElement();
              c.AppendVertXYB(0, 0, 0);
              c.AppendVertXYB(1, 0, 0);
              // Points 1 unit apart are far outside Eps, so nothing is removed and the return
              // value is 0.
              rr("dedup: no duplicates → 0 removed",
                 c.RemoveDuplicateVertices(Eps) == 0 && c.Vertices.Count == 2); }

            // -------------------------------------------------------
            // SignedArea / Area / IsCounterClockwise / IsClockwise / NormaliseToCCW
            // -------------------------------------------------------

            // CCW unit square (0,0)->(1,0)->(1,1)->(0,1)->(0,0): straight chord-only,
            // no bulges, no arcs. SignedArea = shoelace = +1. Area = 1. CCW detected.
            { CurveElement c = new CurveElement();
              c.AppendVertXYB(0, 0, 0);
              c.AppendVertXYB(1, 0, 0);
              c.AppendVertXYB(1, 1, 0);
              c.AppendVertXYB(0, 1, 0);
              c.AppendVertXYB(0, 0, 0);   // closing vertex (3+ verts, last==first)
              // Shoelace over the closed ring: the sum of x_i·y_{i+1} - x_{i+1}·y_i is 0 + 1 + 1 +
              // 0 = 2, and half of that is +1.
              rr("signedArea: CCW unit square = +1", rt(c.SignedArea(), 1.0));
              rr("area: |CCW unit square| = 1", rt(c.Area(), 1.0));
              rr("orient: CCW square is CCW", c.IsCounterClockwise());
              rr("orient: CCW square is NOT CW", !c.IsClockwise()); }

            // CW unit square (same points, reverse traversal): SignedArea = -1.
            { CurveElement c = new CurveElement();
              c.AppendVertXYB(0, 0, 0);
              c.AppendVertXYB(0, 1, 0);
              c.AppendVertXYB(1, 1, 0);
              c.AppendVertXYB(1, 0, 0);
              c.AppendVertXYB(0, 0, 0);   // closing vertex
              rr("signedArea: CW unit square = -1", rt(c.SignedArea(), -1.0));
              rr("orient: CW square is CW", c.IsClockwise()); }

            // CW reversed → NormaliseToCCW makes it CCW
            { CurveElement c = new CurveElement();
              c.AppendVertXYB(0, 0, 0);
              c.AppendVertXYB(0, 1, 0);
              c.AppendVertXYB(1, 1, 0);
              c.AppendVertXYB(1, 0, 0);
              c.AppendVertXYB(0, 0, 0);
              // NormaliseToCCW reports through its return value whether it had to reverse the
              // curve; a clockwise input must give true.
              bool rev = c.NormaliseToCCW();
              rr("normalise: CW → reversed = true", rev);
              rr("normalise: now CCW", c.IsCounterClockwise()); }

            // CCW already → NormaliseToCCW returns false.
            { CurveElement c = new CurveElement();
              c.AppendVertXYB(0, 0, 0);
              c.AppendVertXYB(1, 0, 0);
              c.AppendVertXYB(1, 1, 0);
              c.AppendVertXYB(0, 1, 0);
              c.AppendVertXYB(0, 0, 0);
              bool rev = c.NormaliseToCCW();
              // An input that is already counter-clockwise must be left alone and report false.
              rr("normalise: CCW → no-op (reversed=false)", !rev); }

            // CCW square (0,0)->(1,0)->(1,1)->(0,1)->(0,0) with bulge=1 on V0->V1
            // (semicircle, chord=1, r=0.5, lens area=π/8). The arc bulges
            // outward, away from the interior. Total = 1 + π/8 ≈ 1.39269910.
            { CurveElement c = new CurveElement();
              c.AppendVertXYB(0, 0, 1.0);
              c.AppendVertXYB(1, 0, 0);
              c.AppendVertXYB(1, 1, 0);
              c.AppendVertXYB(0, 1, 0);
              c.AppendVertXYB(0, 0, 0);
              double expected = 1.0 + Math.PI / 8.0;
              // The bulge on V0 turns the bottom edge into a semicircle on chord 1. Its half-disc
              // area, π·0.5²/2, is added to the straight shoelace value.
              rr("signedArea: CCW square + outward semicircle = 1 + π/8",
                 rt(c.SignedArea(), expected),
                 $"got {c.SignedArea():R}, expected {expected:R}"); }

            // Negative bulge of the same magnitude bulges inward and takes the
            // lens out of the square: 1 − π/8 ≈ 0.60730092.
            { CurveElement c = new CurveElement();
              c.AppendVertXYB(0, 0, -1.0);
              c.AppendVertXYB(1, 0, 0);
              c.AppendVertXYB(1, 1, 0);
              c.AppendVertXYB(0, 1, 0);
              c.AppendVertXYB(0, 0, 0);
              double expected = 1.0 - Math.PI / 8.0;
              rr("signedArea: CCW square + inward semicircle = 1 - π/8",
                 rt(c.SignedArea(), expected),
                 $"got {c.SignedArea():R}, expected {expected:R}"); }

            // Area is invariant under Reverse(); the signed area flips sign.
            { CurveElement c = new CurveElement();
              c.AppendVertXYB(0, 0, 0.3);
              c.AppendVertXYB(4, 0, -0.2);
              c.AppendVertXYB(4, 3, 0);
              c.AppendVertXYB(0, 3, 0);
              c.AppendVertXYB(0, 0, 0);
              // The rectangle's shoelace part is 4·3 = 12, and the two bulged edges add or remove
              // lens areas. Reversing must keep the magnitude and only negate SignedArea.
              double areaBefore = c.Area();
              double saBefore = c.SignedArea();
              c.Reverse();
              double areaAfter = c.Area();
              double saAfter = c.SignedArea();
              rr("area: invariant under Reverse", rt(areaBefore, areaAfter));
              rr("signedArea: flips sign under Reverse", rt(saBefore, -saAfter)); }

            // -------------------------------------------------------
            // AreaCentroid (straight shoelace branch)
            // -------------------------------------------------------

            // Unit square CCW with all bulges == 0: AreaCentroid = centroid = (0.5, 0.5).
            { CurveElement c = new CurveElement();
              c.AppendVertXYB(0, 0, 0);
              c.AppendVertXYB(1, 0, 0);
              c.AppendVertXYB(1, 1, 0);
              c.AppendVertXYB(0, 1, 0);
              c.AppendVertXYB(0, 0, 0);
              Point ac = c.AreaCentroid();
              // ac != null is checked first, so a null result counts as a failure instead of
              // throwing when x is read.
              rr("areaCentroid: unit square = (0.5, 0.5)",
                 ac != null && rt(ac.x, 0.5) && rt(ac.y, 0.5)); }

            // Right triangle (0,0)->(3,0)->(0,3)->(0,0): area = 4.5,
            // shoelace-centroid = (1, 1).
            { CurveElement c = new CurveElement();
              c.AppendVertXYB(0, 0, 0);
              c.AppendVertXYB(3, 0, 0);
              c.AppendVertXYB(0, 3, 0);
              c.AppendVertXYB(0, 0, 0);
              // The centroid of a triangle is the mean of its corners: ((0+3+0)/3, (0+0+3)/3) =
              // (1,1). The doubled closing vertex must not pull it away.
              Point ac = c.AreaCentroid();
              rr("areaCentroid: right tri (0,0)-(3,0)-(0,3) = (1, 1)",
                 ac != null && rt(ac.x, 1.0) && rt(ac.y, 1.0)); }

            // -------------------------------------------------------
            // AppendCoord / AppendCoords
            // -------------------------------------------------------

            { CurveElement c = new CurveElement();
              // AppendCoord takes a point and the bulge for the segment that starts at it, so 0.25
              // is expected on V0.
              c.AppendCoord(new Point(1, 2), 0.25);
              c.AppendCoord(new Point(3, 4), 0);
              rr("appendCoord: 2 verts added", c.Vertices.Count == 2);
              rr("appendCoord: V0 bulge = 0.25", rt(c.Vertices[0].B, 0.25)); }

            { CurveElement c = new CurveElement();
              // Only the count is checked. The bulge that AppendCoords gives each point is not
              // tested here.
              c.AppendCoords(new Point[] { new Point(0, 0), new Point(5, 0), new Point(5, 5) });
              rr("appendCoords: 3 verts added", c.Vertices.Count == 3); }

            // -------------------------------------------------------
            // Tally
            // -------------------------------------------------------

            allPassed = fail == 0;
            // The tally is appended after every check line, so it is always the last entry in the
            // returned list.
            lines.Add($"---- {pass} passed, {fail} failed ----");
            return lines;

            // Declared after the return statement, which C# allows for local functions. The detail
            // text is added only to failing lines, but the caller builds it on every call.
            void rr(string name, bool ok, string detail = null)
            {
                // A failure does not stop the run; every later check still executes, so one report
                // lists all outcomes.
                if (ok) { pass++; lines.Add("[PASS] " + name); }
                else    { fail++; lines.Add("[FAIL] " + name + (detail != null ? "  -- " + detail : "")); }
            }
        }

        // Tolerance helper used by the checks above.
        internal static bool rt(double a, double b, double tol = Eps)
        {
            // Absolute, inclusive comparison: 5.0000000005 versus 5 differs by 5e-10 ≤ 1e-9 and
            // passes. Because the tolerance is not scaled, values near 44 get the same 1e-9 margin
            // as values near 0. Any NaN makes the comparison false.
            return Math.Abs(a - b) <= tol;
        }
    }
}
