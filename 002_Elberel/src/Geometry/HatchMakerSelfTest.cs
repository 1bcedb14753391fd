/*
 * Runs a fixed series of geometry checks against HatchMaker and returns one PASS or FAIL text line
 * per check, followed by a summary line. Most checks build a fresh 10×10 square with Square(),
 * fill in a HatchAreaRequest, call one HatchMaker method, and compare counts, lengths or vertex
 * positions within a tolerance using Near. The local ok helper updates pass and fail counters that
 * every check shares. allPassed is set from the fail counter only after the last check has run.
 * Checks build their own inputs, except the trim check, which reuses one stripe fill, and the box
 * variants, which compare against the first grid's count.
 */
using System;
using Geometry;
using Geometry.Hatching;

namespace Geometry
{
    /// <summary>
    /// Geometry checks for the hatch sweep (<see cref="HatchMaker.MakeStripes"/>),
    /// cross-hatching, island trimming and the box grid.
    /// </summary>
    public static class HatchMakerSelfTest
    {
        /// <summary>
        /// Report lines come back in the order the checks run, with the summary appended last;
        /// allPassed is true exactly when no check failed.
        /// </summary>
        public static System.Collections.Generic.IReadOnlyList<string> Run(out bool allPassed)
        {
            var lines = new System.Collections.Generic.List<string>();
            int pass = 0, fail = 0;
            // The detail text is appended, after "  -- ", only to failing lines, so passing lines
            // carry just the check name.
            void ok(string name, bool cond, string detail = null)
            {
                if (cond) { pass++; lines.Add("[PASS] " + name); }
                else { fail++; lines.Add("[FAIL] " + name + (detail != null ? "  -- " + detail : "")); }
            }

            // 1) OffsetLine moves a +x line sideways by the signed distance.
            var seg = new CurveElement();
            // A 10-unit segment running along +x from (0,0) to (10,0), with no bulge; the
            // OffsetLine checks use it as their reference.
            seg.AppendVertXYB(0, 0, 0); seg.AppendVertXYB(10, 0, 0);

            // The test expects a positive distance to land at y=+2, which is the left-hand side of
            // a line running in the +x direction.
            var up = HatchMaker.OffsetLine(seg, 2.0, true);
            ok("OffsetLine +2 moves a +x line to y=+2",
                Near(up.Vertices[0].Y, 2, 1e-9) && Near(up.Vertices[1].Y, 2, 1e-9),
                up.Vertices[0].Y.ToString("0.###"));

            var down = HatchMaker.OffsetLine(seg, -2.0, true);
            ok("OffsetLine -2 moves it to y=-2", Near(down.Vertices[0].Y, -2, 1e-9));
            ok("OffsetLine keeps x endpoints", Near(up.Vertices[0].X, 0, 1e-9) &&
                                               Near(up.Vertices[1].X, 10, 1e-9));

            // 2) AlternateSegs — even taken, odd dropped (not on the line).
            var h = new CurveElement();
            // A long horizontal line spanning x = -100..100, so that every hit point given below
            // lies on it.
            h.AppendVertXYB(-100, 0, 0); h.AppendVertXYB(100, 0, 0);
            // The hits are listed out of order (8, then 2); the expected stripe length of 6 shows
            // that AlternateSegs sorts hits along the line before pairing them.
            var ah = new System.Collections.Generic.List<Point> {
                new Point(8, 0), new Point(2, 0) };
            var stripes = HatchMaker.AlternateSegs(h, ah, 0.01);
            ok("AlternateSegs: 2 hits → 1 stripe", stripes.Count == 1, "n=" + stripes.Count);
            ok("AlternateSegs: stripe length = 6 (sorted 2..8)",
                stripes.Count == 1 && Near(stripes[0].Length(), 6, 1e-9),
                stripes.Count == 1 ? stripes[0].Length().ToString("0.###") : "-");

            var h2 = new CurveElement();
            h2.AppendVertXYB(-100, 0, 0); h2.AppendVertXYB(100, 0, 0);
            var ah2 = new System.Collections.Generic.List<Point> {
                new Point(0, 0), new Point(2, 0), new Point(5, 0), new Point(9, 0) };
            // Hits at x = 0, 2, 5, 9 pair up as (0,2) and (5,9), giving lengths 2 and 4; the odd
            // span from 2 to 5 is the gap between them.
            var stripes2 = HatchMaker.AlternateSegs(h2, ah2, 0.01);
            ok("AlternateSegs: 4 hits → 2 stripes (even-odd)", stripes2.Count == 2,
                "n=" + stripes2.Count);
            ok("AlternateSegs: stripes are (0..2)=2 and (5..9)=4",
                stripes2.Count == 2 && Near(stripes2[0].Length(), 2, 1e-9) &&
                Near(stripes2[1].Length(), 4, 1e-9));

            // 5 hits → unpaired 5th is dropped, not stretched to something wrong.
            ah2.Add(new Point(12, 0));
            // ah2 now holds five hits because x=12 was appended; the fifth has no partner, and the
            // test expects the same two stripes as before.
            var stripes5 = HatchMaker.AlternateSegs(h2, ah2, 0.01);
            ok("AlternateSegs: 5 hits → still 2 stripes (unpaired dropped)",
                stripes5.Count == 2);

            // 3) Square sweep, 0 degrees.
            var req = new HatchAreaRequest
            {
                Spacing = 2.0, SpacingIsFreeGap = false, StripeWidth = 0.4,
                Angle = 0.0, OriginX = 5.0, OriginY = 5.0, BoundaryGap = 0.0
            };
            // The crossings list is filled by MakeStripes with the boundary hit points it finds.
            var crossings = new System.Collections.Generic.List<Point>();
            var curve = HatchMaker.MakeStripes(Square(), req, crossings);
            // The expected 5 matches lines at y = 1, 3, 5, 7, 9: steps of 2 from the origin y=5
            // that fall inside 0..10. Each line crosses the full width (≈10) and hits the boundary
            // twice.
            ok("Square sweep: 5 stripes", curve.Count == 5, "n=" + curve.Count);

            bool allLen = curve.Count == 5;
            double total = 0;
            foreach (var s in curve.CurveElements)
            {
                total += s.Length();
                allLen &= Near(s.Length(), 10.0, 0.05);
            }
            ok("Square sweep: every stripe ≈ 10 long", allLen, "total=" + total.ToString("0.0"));
            ok("Square sweep: crossing points collected (2 per stripe)",
                crossings.Count == 10, "hits=" + crossings.Count);

            // 4) Área livre widens the step — with the stripe width held fixed.
            var atBorder = new HatchAreaRequest
            {
                Spacing = 2.0, StripeWidth = 2.0, Angle = 0.0,
                OriginX = 5.0, OriginY = 5.0, BoundaryGap = 0.0
            };
            // Setting SpacingIsFreeGap to false after the initializer gives the same request as
            // setting it inside it; this is the centre-to-centre baseline.
            atBorder.SpacingIsFreeGap = false;
            // Passing null for crossings shows that collecting hit points is optional.
            int center = HatchMaker.MakeStripes(Square(), atBorder, null).Count;

            var free = new HatchAreaRequest
            {
                Spacing = 2.0, StripeWidth = 2.0, Angle = 0.0,
                OriginX = 5.0, OriginY = 5.0, BoundaryGap = 0.0, SpacingIsFreeGap = true
            };
            int freeN = HatchMaker.MakeStripes(Square(), free, null).Count;
            // With StripeWidth 2 and a free gap of 2, the step between stripes is larger than the
            // centre-to-centre spacing of 2, so fewer stripes fit in the same square.
            ok("Área livre widens the step (fewer stripes than centre-to-centre)",
                freeN < center, "free=" + freeN + " center=" + center);

            // A boundary gap shortens every stripe at both ends.
            var atBorderFree = new HatchAreaRequest
            {
                Spacing = 2.0, SpacingIsFreeGap = false, Angle = 0.0,
                OriginX = 5.0, OriginY = 5.0, BoundaryGap = 1.0
            };
            // A boundary gap of 1 on each side leaves 10 − 2×1 = 8 of every stripe; StripeWidth is
            // left at its default here.
            var curveGap = HatchMaker.MakeStripes(Square(), atBorderFree, null);
            bool marginKept = curveGap.Count > 0;
            foreach (var s in curveGap.CurveElements) marginKept &= Near(s.Length(), 8.0, 0.05);
            ok("Boundary gap 1 → stripes ≈ 8 long",
                marginKept, curveGap.Count > 0 ? curveGap.CurveElements[0].Length().ToString("0.###") : "none");

            // 5) 45 degrees.
            var rot = new HatchAreaRequest
            {
                Spacing = 2.0, SpacingIsFreeGap = false, Angle = Math.PI / 4.0,
                OriginX = 5.0, OriginY = 5.0
            };
            // Angle is given in radians; π/4 is a 45° sweep.
            var curveRot = HatchMaker.MakeStripes(Square(), rot, null);
            ok("Diagonal sweep produces stripes", curveRot.Count > 0, "n=" + curveRot.Count);

            // Every vertex must lie within the square's 0..10 bounds, allowing 1e-6 for rounding
            // at the diagonal intersections.
            bool inside = curveRot.Count > 0;
            foreach (var s in curveRot.CurveElements)
                foreach (var v in s.Vertices)
                    inside &= v.X >= -1e-6 && v.X <= 10 + 1e-6 && v.Y >= -1e-6 && v.Y <= 10 + 1e-6;
            ok("Diagonal sweep: all stripe vertices within the square", inside);

            // A null boundary with a default request must yield an empty result rather than fail.
            ok("Null boundary → empty", HatchMaker.MakeStripes(null, new HatchAreaRequest(), null).Count == 0);

            // Spacing and stripe width are both zero, and the test expects no stripes.
            var zero = new HatchAreaRequest { Spacing = 0, SpacingIsFreeGap = false, StripeWidth = 0 };
            ok("Zero spacing → empty", HatchMaker.MakeStripes(Square(), zero, null).Count == 0);

            // 6) Cross-hatch: stripes in both directions.
            var xreq = new HatchAreaRequest
            {
                Spacing = 2.0, SpacingIsFreeGap = false, StripeWidth = 0.4,
                Angle = 0.0, OriginX = 5.0, OriginY = 5.0
            };
            // A single-direction fill with the same settings; its count is the baseline for the
            // cross-hatch checks.
            int singleN = HatchMaker.MakeStripes(Square(), xreq, null).Count;

            var xreq2 = new HatchAreaRequest
            {
                Spacing = 2.0, SpacingIsFreeGap = false, StripeWidth = 0.4,
                Angle = 0.0, OriginX = 5.0, OriginY = 5.0,
                CrossHatch = true, SpacingY = 2.0
            };
            // On a square with SpacingY equal to Spacing, the second direction should give as many
            // stripes as the first.
            var both = HatchMaker.MakeCrossStripes(Square(), xreq2, null);
            ok("Cross-hatch: 2× the single-line stripes (both directions)",
                both.Count == singleN * 2, "cross=" + both.Count + " single=" + singleN);

            // Each stripe is classified by the dominant axis between its first and last vertex; a
            // tie counts as vertical.
            int horiz = 0, vert = 0;
            foreach (var s in both.CurveElements)
            {
                var v0 = s.Vertices[0];
                var v1 = s.Vertices[s.Vertices.Count - 1];
                if (Math.Abs(v1.X - v0.X) > Math.Abs(v1.Y - v0.Y)) horiz++; else vert++;
            }
            ok("Cross-hatch: equal horizontal + vertical stripes",
                horiz == singleN && vert == singleN, "horiz=" + horiz + " vert=" + vert);

            // SpacingY of 0 falls back to Spacing.
            var xreqAuto = new HatchAreaRequest
            {
                Spacing = 2.0, SpacingIsFreeGap = false, StripeWidth = 0.4,
                Angle = 0.0, OriginX = 5.0, OriginY = 5.0,
                CrossHatch = true, SpacingY = 0.0
            };
            // A SpacingY of 0 is expected to give the same doubled count as SpacingY 2, so the
            // second direction uses Spacing.
            ok("Cross-hatch: SpacingY=0 reuses Spacing",
                HatchMaker.MakeCrossStripes(Square(), xreqAuto, null).Count == singleN * 2);

            // 7) TrimAgainst — the fill is cut by an island (ilha).
            var trimReq = new HatchAreaRequest
            {
                Spacing = 2.0, SpacingIsFreeGap = false, StripeWidth = 0.4,
                Angle = 0.0, OriginX = 5.0, OriginY = 5.0
            };
            // A single-direction fill of the outer square, measured before and after trimming.
            var fill = HatchMaker.MakeStripes(Square(), trimReq, null);

            double lenBefore = 0;
            foreach (var s in fill.CurveElements) lenBefore += s.Length();

            // A closed inner square from 2 to 8 (its first vertex repeated) used as the island
            // that cuts the fill.
            var sq2 = new CurveElement();
            sq2.AppendVertXYB(2, 2, 0); sq2.AppendVertXYB(8, 2, 0);
            sq2.AppendVertXYB(8, 8, 0); sq2.AppendVertXYB(2, 8, 0);
            sq2.AppendVertXYB(2, 2, 0);

            var trimmed = HatchMaker.TrimAgainst(fill, sq2);
            double lenAfter = 0;
            foreach (var s in trimmed.CurveElements) lenAfter += s.Length();

            ok("Trim ilha: total fill length reduced",
                lenAfter < lenBefore - 1e-6, "before=" + lenBefore.ToString("0.0") +
                " after=" + lenAfter.ToString("0.0"));
            ok("Trim ilha: some fill remains", trimmed.Count > 0, "n=" + trimmed.Count);

            // Nothing of the trimmed result may sit strictly inside the hole.
            bool outsideHole = true;
            // The bounds are inset by 0.1 from the island edges, so trimmed ends that lie exactly
            // on x or y = 2 or 8 still count as outside.
            foreach (var s in trimmed.CurveElements)
                foreach (var v in s.Vertices)
                    if (v.X > 2.1 && v.X < 7.9 && v.Y > 2.1 && v.Y < 7.9) outsideHole = false;
            ok("Trim ilha: no fill strictly inside the hole", outsideHole);

            // With a null island, the fill is expected to come back with its stripe count
            // unchanged.
            ok("Trim ilha: null reference → unchanged",
                HatchMaker.TrimAgainst(fill, null).Count == fill.Count);

            // 8) GRADE QUADRICULAS (Retângulos quadrículas) — MakeBoxes.
            var boxReq = new HatchAreaRequest
            {
                Spacing = 2.0, SpacingY = 2.0, SpacingIsFreeGap = false,
                Angle = 0.0, OriginX = 5.0, OriginY = 5.0,
                Rectangles = true, RectanglesTrim = true, RectanglesAlternate = false
            };
            // MakeBoxes takes no crossings list; the grid here is 2×2 cells, trimmed to the
            // square.
            var boxes = HatchMaker.MakeBoxes(Square(), boxReq);
            ok("Boxes: grid produced", boxes.Count > 0, "n=" + boxes.Count);

            // Box vertices may exceed the 0..10 bounds by at most 0.01.
            bool boxesInside = boxes.Count > 0;
            foreach (var b in boxes.CurveElements)
                foreach (var v in b.Vertices)
                    if (v.X < -0.01 || v.X > 10.01 || v.Y < -0.01 || v.Y > 10.01)
                        boxesInside = false;
            ok("Boxes: all geometry within the trimmed boundary", boxesInside);

            // --- Alternate xadrez: half the boxes ---
            var boxesAlt = new HatchAreaRequest
            {
                Spacing = 2.0, SpacingY = 2.0, SpacingIsFreeGap = false,
                Angle = 0.0, OriginX = 5.0, OriginY = 5.0,
                Rectangles = true, RectanglesTrim = true, RectanglesAlternate = true
            };
            // The checkerboard variant should draw some boxes, but fewer than the full grid above.
            int altCount = HatchMaker.MakeBoxes(Square(), boxesAlt).Count;
            ok("Boxes: xadrez (alternate) draws fewer than the full grid",
                altCount > 0 && altCount < boxes.Count,
                "alt=" + altCount + " full=" + boxes.Count);

            // --- Untrimmed grid: cells that poke past the edge are kept. ---
            var boxesNoTrim = new HatchAreaRequest
            {
                Spacing = 2.0, SpacingY = 2.0, SpacingIsFreeGap = false,
                Angle = 0.0, OriginX = 5.0, OriginY = 5.0,
                Rectangles = true, RectanglesTrim = false
            };
            // Without trimming, cells that cross the edge are kept whole, so the count is compared
            // with the trimmed grid's count.
            ok("Boxes: untrimmed grid is larger than the trimmed one",
                HatchMaker.MakeBoxes(Square(), boxesNoTrim).Count > boxes.Count);

            allPassed = (fail == 0);
            // The leading newline sets the summary apart from the last check line.
            lines.Add($"\n=== HatchMaker: {pass} passed, {fail} failed ===");
            return lines;
        }

        /// <summary>
        /// Inclusive comparison (≤ tol), unlike the strict &lt; in TangencySelfTest.Near.
        /// </summary>
        internal static bool Near(double a, double b, double tol) => Math.Abs(a - b) <= tol;

        /// <summary>
        /// Returns a new closed 10×10 square on each call, running counter-clockwise from the
        /// origin with its last vertex repeating the first, so no check sees changes made to
        /// another check's input.
        /// </summary>
        internal static CurveElement Square()
        {
            var c = new CurveElement();
            c.AppendVertXYB(0, 0, 0); c.AppendVertXYB(10, 0, 0);
            c.AppendVertXYB(10, 10, 0); c.AppendVertXYB(0, 10, 0);
            c.AppendVertXYB(0, 0, 0);
            return c;
        }
    }
}
