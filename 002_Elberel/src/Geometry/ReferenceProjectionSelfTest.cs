/*
 * Builds small geometric fixtures, feeds them to the production routines and compares each result
 * with expectations worked out by hand. Each Run keeps its own line list and pass and fail
 * counters in locals, and a non-static Check local function updates them, so no state is shared
 * between suites or between calls. A failing check never stops a run. Checks that index into a
 * result either sit inside a count test or rely on && short-circuiting, so a wrong count cannot
 * throw. The summary goes in at index 0 only after the last check, so its counts are final.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Geometry.Alignment;

namespace Geometry
{
    // ----------------------------------------------------------------------------------------------
    // Self-tests of the station-interval algebra, the ReferenceProjection combinators, the horizontal
    // gabarito, the Civil 3D alignment import and the profile visibility analysis. Each Run returns a
    // summary line followed by one PASS/FAIL line per check.
    // ----------------------------------------------------------------------------------------------

    /// <summary>Checks the station-interval algebra and the ReferenceProjection combinators, on a
    /// straight eixo and on an arc eixo.</summary>
    public static class ReferenceProjectionSelfTest
    {
        /// <summary>
        /// Every check uses a tolerance of 1e-06 as the merge epsilon. Every projection check also
        /// passes a maxOffset of 0, except the two calls written to test that limit.
        /// </summary>
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            var lines = new List<string>();
            int pass = 0, fail = 0;
            // OnArc reads this variable, so it must be assigned before the first call to OnArc.
            CurveElement arc;

            // ----- station-interval algebra -----
            var set = new List<StationInterval> { Iv(100, 300), Iv(250, 400), Iv(600, 700) };
            // The first two intervals overlap on [250,300] and merge into [100,400]. The third,
            // [600,700], touches nothing and is kept as it is.
            var union = StationIntervalMath.Union(set, 1e-06);
            Check("Union merges overlap, keeps isolated", Matches(union, new double[] { 100, 400, 600, 700 }), Format(union));
            // Only one stretch, [250,300], is covered twice, so that is the only interval expected
            // here.
            var overlap = StationIntervalMath.SelfOverlap(set, 1e-06);
            Check("SelfOverlap = the A∩B overlap only", Matches(overlap, new double[] { 250, 300 }), Format(overlap));
            // The stretches covered exactly once are [100,250], [300,400] and [600,700]. The
            // doubly covered [250,300] is cut out of the middle.
            var exactlyOne = StationIntervalMath.CoverageExactlyOne(set, 1e-06);
            Check("CoverageExactlyOne (LFO-4)", Matches(exactlyOne, new double[] { 100, 250, 300, 400, 600, 700 }), Format(exactlyOne));
            // The set is taken against the bounds [0,1000], which leaves [0,100], [400,600] and
            // [700,1000] uncovered.
            var complement = StationIntervalMath.Complement(set, 0, 1000, 1e-06);
            Check("Complement within [0,1000]", Matches(complement, new double[] { 0, 100, 400, 600, 700, 1000 }), Format(complement));
            // The only internal gap is 600 − 400 = 200. The gap is shorter than the threshold of
            // 250, so FillGaps returns it. The outer spans before 100 and after 700 are not gaps
            // and are not returned.
            var gaps250 = StationIntervalMath.FillGaps(set, 250, 1e-06);
            Check("FillGaps(250) emits the 200-long gap", Matches(gaps250, new double[] { 400, 600 }), Format(gaps250));
            // With a threshold of 150, the same 200-long gap is too wide, so the result is
            // expected to be empty.
            var gaps150 = StationIntervalMath.FillGaps(set, 150, 1e-06);
            Check("FillGaps(150) emits nothing (200 ≥ 150)", gaps150.Count == 0, Format(gaps150));

            var left = new List<StationInterval> { Iv(100, 400) };
            var right = new List<StationInterval> { Iv(250, 500) };
            // Subtracting [250,500] from [100,400] leaves [100,250]. The intersection is
            // [250,400]. The symmetric difference is the two outer pieces, [100,250] and
            // [400,500].
            Check("Subtract a\\b", Matches(StationIntervalMath.Subtract(left, right, 1e-06), new double[] { 100, 250 }));
            Check("Intersection a∩b", Matches(StationIntervalMath.Intersection(left, right, 1e-06), new double[] { 250, 400 }));
            Check("SymmetricDifference a△b", Matches(StationIntervalMath.SymmetricDifference(left, right, 1e-06), new double[] { 100, 250, 400, 500 }));

            // The cuts at 30 and 70 fall inside [0,100] and split it into three pieces. The cut at
            // 200 lies outside the interval and is ignored. Each pair of adjacent pieces shares
            // its boundary value.
            var parts = StationIntervalMath.Partition(new[] { Iv(0, 100) }, new double[] { 30, 70, 200 }, 1e-06);
            Check("Partition splits at interior cuts only", Matches(parts, new double[] { 0, 30, 30, 70, 70, 100 }), Format(parts));
            // An empty input and a zero-length interval must both give an empty list, not an
            // exception or a zero-width span.
            Check("Union of empty = empty", StationIntervalMath.Union(new List<StationInterval>(), 1e-06).Count == 0);
            Check("Union drops degenerate", StationIntervalMath.Union(new[] { Iv(50, 50) }, 1e-06).Count == 0);

            // ----- ReferenceProjection combinators on a straight eixo -----
            CurveElement eixo = StraightEixo();
            // The eixo runs along the x axis from 0 to 1000, so a figure's station equals its x
            // coordinate. All three figures run parallel to the eixo at y = 5, giving the same
            // station intervals as the algebra tests above.
            Curve figures = CurveOf(new[] { Segment(100, 300, 5), Segment(250, 400, 5), Segment(600, 700, 5) });

            // The two overlapping figures collapse into one element, which gives 2 elements in
            // place of the 3 inputs.
            Curve rtUnion = ReferenceProjection.Union(figures, eixo, 1e-06, 0);
            Check("RT Union → 2 elements", rtUnion.Count == 2, $"got {rtUnion.Count}");
            if (rtUnion.Count == 2)
            {
                // Results are ordered by x before the first span is taken, so the check does not
                // depend on the order in which elements are returned.
                CurveElement first = rtUnion.CurveElements.OrderBy(el => el.FirstVertex.X).First();
                // The checks on Y show that the output is placed on the eixo itself, not at the
                // figures' offset of 5.
                Check("RT Union first span 100→400 on the eixo (y=0)",
                    Near(first.FirstVertex.X, 100) && Near(first.LastVertex.X, 400) && Near(first.FirstVertex.Y, 0) && Near(first.LastVertex.Y, 0),
                    $"{first.FirstVertex.X},{first.FirstVertex.Y}→{first.LastVertex.X},{first.LastVertex.Y}");
            }

            // As with SelfOverlap, only the doubly covered [250,300] is expected.
            Curve rtIntersection = ReferenceProjection.Intersection(figures, eixo, 1e-06, 0);
            Check("RT Intersection (LFO-3) → 1 element [250,300]",
                rtIntersection.Count == 1 && Near(rtIntersection.CurveElements[0].FirstVertex.X, 250) && Near(rtIntersection.CurveElements[0].LastVertex.X, 300),
                rtIntersection.Count > 0 ? $"{rtIntersection.CurveElements[0].FirstVertex.X}→{rtIntersection.CurveElements[0].LastVertex.X}" : "empty");

            // The expected 3 elements are the three once-covered spans from CoverageExactlyOne:
            // [100,250], [300,400] and [600,700].
            Curve rtDifference = ReferenceProjection.Difference(figures, eixo, 1e-06, 0);
            Check("RT Difference (LFO-4) → 3 elements", rtDifference.Count == 3, $"got {rtDifference.Count}");

            // The complement is taken over the eixo's full length of 1000, which gives 3 spans, as
            // in the Complement check.
            Curve rtInverse = ReferenceProjection.AddInverse(figures, eixo, 1e-06, 0);
            Check("RT AddInverse → 3 complement spans", rtInverse.Count == 3, $"got {rtInverse.Count}");

            // The result holds only the filled gap [400,600], not the figures themselves.
            Curve rtFilled = ReferenceProjection.FillInGaps(figures, eixo, 250, 1e-06, 0);
            Check("RT FillInGaps(250) → 1 gap segment [400,600]",
                rtFilled.Count == 1 && Near(rtFilled.CurveElements[0].FirstVertex.X, 400) && Near(rtFilled.CurveElements[0].LastVertex.X, 600),
                $"got {rtFilled.Count}");

            // With a fill distance of 0, no gap is filled, so the result equals the two-element
            // Union.
            var rtConsolidated = ReferenceProjection.Consolidate(figures, eixo, 0, 1e-06, 0);
            Check("RT Consolidate (no fill) = Union → 2 elements", rtConsolidated.Count == 2, $"got {rtConsolidated.Count}");

            // With a fill distance of 250, the 200-long gap is bridged, so [100,400], [400,600]
            // and [600,700] join into one span [100,700].
            var rtConsolidatedFilled = ReferenceProjection.Consolidate(figures, eixo, 250, 1e-06, 0);
            Check("RT Consolidate(fill 250) → 1 merged span [100,700]",
                rtConsolidatedFilled.Count == 1 && Near(rtConsolidatedFilled.CurveElements[0].FirstVertex.X, 100) && Near(rtConsolidatedFilled.CurveElements[0].LastVertex.X, 700),
                $"got {rtConsolidatedFilled.Count}");

            // ----- crescente / decrescente operands -----
            Curve crescente = CurveOf(new[] { Segment(100, 400, 5) });
            // This figure sits at y = −5, on the opposite side of the eixo from the other operand
            // at y = +5. The operands therefore differ by side while their stations still overlap
            // on [250,400].
            Curve decrescente = CurveOf(new[] { Segment(250, 500, -5) });

            // The two operands cover [100,400] and [250,500], so their intersection is [250,400].
            Curve crossIntersection = ReferenceProjection.IntersectionOf(crescente, decrescente, eixo, 1e-06, 0);
            Check("RT cres∩decr → LFO-3 [250,400]",
                crossIntersection.Count == 1 && Near(crossIntersection.CurveElements[0].FirstVertex.X, 250) && Near(crossIntersection.CurveElements[0].LastVertex.X, 400),
                crossIntersection.Count > 0 ? $"{crossIntersection.CurveElements[0].FirstVertex.X}→{crossIntersection.CurveElements[0].LastVertex.X}" : "empty");

            // Two spans are expected, [100,250] and [400,500], the stations covered by only one
            // operand.
            Curve crossSymmetricDifference = ReferenceProjection.SymmetricDifferenceOf(crescente, decrescente, eixo, 1e-06, 0);
            Check("RT cres△decr → LFO-4 (2 spans)", crossSymmetricDifference.Count == 2, $"got {crossSymmetricDifference.Count}");

            // A lone figure must come back as one element over its own stations, 200 to 800.
            Curve single = ReferenceProjection.Union(CurveOf(new[] { Segment(200, 800, 5) }), eixo, 1e-06, 0);
            Check("RT Union of single curve → [200,800]",
                single.Count == 1 && Near(single.CurveElements[0].FirstVertex.X, 200) && Near(single.CurveElements[0].LastVertex.X, 800));

            // ----- maxOffset -----
            Curve farFigures = CurveOf(new[] { Segment(100, 300, 5), Segment(600, 700, 50) });
            // The second figure sits 50 units off the eixo. With maxOffset 0, no distance limit
            // applies and both figures project.
            Check("maxOffset 0 = no limit → 2 spans", ReferenceProjection.Union(farFigures, eixo, 1e-06, 0).Count == 2);
            // With maxOffset 10, the figure at offset 50 is dropped and only [100,300] survives.
            Check("maxOffset 10 rejects the far (offset-50) curve → 1 span", ReferenceProjection.Union(farFigures, eixo, 1e-06, 10).Count == 1);

            // ----- arc eixo -----
            arc = new CurveElement();
            // A third argument of 1 on the first vertex makes this the arc eixo, where the
            // straight eixo uses 0. The gabarito suite calls the circle centred at (100,0)
            // concentric with the same construction.
            arc.AppendVertXYB(0, 0, 1);
            arc.AppendVertXYB(200, 0, 0);
            // OnArc builds straight chords between arc points, so the figures do not lie on the
            // arc. Their measures [50,150] and [120,250] overlap.
            Curve arcFigures = CurveOf(new[] { OnArc(50, 150), OnArc(120, 250) });

            Curve arcUnion = ReferenceProjection.Union(arcFigures, arc, 1e-06, 0);
            Check("RT arc Union → 1 merged element", arcUnion.Count == 1, $"got {arcUnion.Count}");
            // The chords project to a merged span from measure 50 to 250. The length is checked
            // with a tolerance of 2 instead of the tight 0.0001.
            if (arcUnion.Count == 1)
                Check("RT arc Union arc-length ≈ 200 (station 50→250)", NearLoose(arcUnion.CurveElements[0].Length(), 200),
                    $"len={arcUnion.CurveElements[0].Length():0.##}");

            // The merged span [50,250] leaves two uncovered stretches, from the arc's start to 50
            // and from 250 to its full length.
            Curve arcInverse = ReferenceProjection.AddInverse(arcFigures, arc, 1e-06, 0);
            Check("RT arc AddInverse → 2 spans ([0,50] + [250,L])", arcInverse.Count == 2, $"got {arcInverse.Count}");

            allPassed = fail == 0;
            // The summary is inserted at index 0 last, after every Check has added its line.
            lines.Insert(0, $"ReferenceProjectionSelfTest: {pass} passed, {fail} failed");
            return lines;

            // ----- helpers -----

            void Check(string name, bool ok, string detail = "")
            {
                // This function captures lines, pass and fail, so it cannot be static like the
                // other helpers.
                if (ok) pass++; else fail++;
                lines.Add($"[{(ok ? "PASS" : "FAIL")}] {name}{(detail == "" ? "" : "  " + detail)}");
            }

            // Measures on the arc eixo are turned into points, and the straight chord between them
            // is returned. This gives a figure whose projection must be computed, not simply
            // copied.
            CurveElement OnArc(double fromMeasure, double toMeasure)
            {
                var from = arc.GetPointAtMeasure(fromMeasure, true);
                var to = arc.GetPointAtMeasure(toMeasure, true);
                var chord = new CurveElement();
                chord.AppendVertXYB(from.x, from.y, 0);
                chord.AppendVertXYB(to.x, to.y, 0);
                return chord;
            }

            // Exact-value checks use a tolerance of 0.0001. NearLoose allows 2 units, and the
            // arc-length check uses it.
            static bool Near(double value, double expected) => Math.Abs(value - expected) < 0.0001;

            static bool NearLoose(double value, double expected) => Math.Abs(value - expected) < 2;

            static StationInterval Iv(double start, double end) => new StationInterval(start, end);

            // The expected list is flat pairs of start and end. For example, {100,400,600,700}
            // means [100,400] and [600,700].
            static bool Matches(List<StationInterval> got, double[] flat)
            {
                // A count mismatch fails the check at once, before any pair is compared.
                if (got.Count * 2 != flat.Length) return false;
                // Results are sorted by start, so the check accepts intervals in any order.
                var sorted = got.OrderBy(iv => iv.Start).ToList();
                for (int k = 0; k < sorted.Count; k++)
                    if (!Near(sorted[k].Start, flat[2 * k]) || !Near(sorted[k].End, flat[2 * k + 1])) return false;
                return true;
            }

            // The output is sorted the same way Matches sorts, so a FAIL detail lines up with the
            // expected pairs.
            static string Format(List<StationInterval> intervals)
                => string.Join(",", intervals.OrderBy(iv => iv.Start).Select(iv => iv.ToString()));

            static CurveElement StraightEixo()
            {
                var straight = new CurveElement();
                straight.AppendVertXYB(0, 0, 0);
                straight.AppendVertXYB(1000, 0, 0);
                return straight;
            }

            // Builds a horizontal two-vertex segment at height y, with a third argument of 0 on
            // both vertices, as in StraightEixo.
            static CurveElement Segment(double x0, double x1, double y = 5)
            {
                var segment = new CurveElement();
                segment.AppendVertXYB(x0, y, 0);
                segment.AppendVertXYB(x1, y, 0);
                return segment;
            }

            // Elements are added in array order.
            static Curve CurveOf(CurveElement[] elements)
            {
                var curve = new Curve();
                foreach (CurveElement element in elements) curve.AddCurveElement(element);
                return curve;
            }
        }
    }

    /// <summary>Checks the horizontal gabarito (sight-clearance prohibition zones) for both directions,
    /// a parallel edge, an arc eixo and the degenerate inputs.</summary>
    public static class GabaritoHorizontalSelfTest
    {
        /// <summary>
        /// The degenerate checks at the end show the order of the numeric arguments of Analyze. The
        /// argument 10 is the step and 100 is the distance, and a zero in either slot gives an
        /// empty result. The boolean picks crescente (true) or decrescente (false).
        /// </summary>
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            var lines = new List<string>();
            int pass = 0, fail = 0;

            CurveElement eixo = StraightEixo();
            // The obstacle is a short edge at x = 500 running from y = −5 to 5, which crosses the
            // eixo.
            Curve obstacle = CrossEdge(500, -5, 5);

            // With a distance of 100 and a step of 10, the crescente zone is expected to start
            // about 110 before the obstacle, near 390, within a tolerance of 12. It is expected to
            // end near the obstacle, between 495 and 515.
            Curve crescente = GabaritoHorizontal.Analyze(eixo, obstacle, null, 10, 100, true, 0, 1e-06);
            Check("crescente: one prohibition zone", crescente.Count == 1, $"got {crescente.Count}");
            if (crescente.Count == 1)
            {
                double start = crescente.CurveElements[0].FirstVertex.X;
                double end = crescente.CurveElements[0].LastVertex.X;
                Check("crescente: zone starts ≈390 (leading-edge bracket)", Near(start, 390, 12), $"x0={start:0.#}");
                Check("crescente: zone ends ≈500–510", end >= 495 && end <= 515, $"x1={end:0.#}");
                Check("crescente: zone lies on the eixo (y≈0)", Near(crescente.CurveElements[0].FirstVertex.Y, 0, 1e-06));
            }

            // This edge runs alongside the eixo at y = 50 over its whole length and never crosses
            // it. It must produce no zone.
            var parallel = new Curve();
            var offsetEdge = new CurveElement();
            offsetEdge.AppendVertXYB(0, 50, 0);
            offsetEdge.AppendVertXYB(1000, 50, 0);
            parallel.AddCurveElement(offsetEdge);
            Curve parallelZones = GabaritoHorizontal.Analyze(eixo, parallel, null, 10, 100, true, 0, 1e-06);
            Check("parallel offset edge → no prohibition", parallelZones.Count == 0, $"got {parallelZones.Count}");

            // Reversing the direction moves the zone past the obstacle. It is expected to start
            // between 485 and 505 and end between 600 and 615.
            Curve decrescente = GabaritoHorizontal.Analyze(eixo, obstacle, null, 10, 100, false, 0, 1e-06);
            Check("decrescente: one zone, shifted ahead-of-obstacle", decrescente.Count == 1, $"got {decrescente.Count}");
            if (decrescente.Count == 1)
            {
                double start = decrescente.CurveElements[0].FirstVertex.X;
                double end = decrescente.CurveElements[0].LastVertex.X;
                Check("decrescente: zone in [≈490, ≈610]", start >= 485 && start <= 505 && end >= 600 && end <= 615, $"[{start:0.#},{end:0.#}]");
            }

            // This arc is built the same way as the arc eixo in the projection suite.
            var arcEixo = new CurveElement();
            arcEixo.AppendVertXYB(0, 0, 1);
            arcEixo.AppendVertXYB(200, 0, 0);
            var innerEdge = new Curve();
            // The circle is centred at (100,0) with radius 96, concentric with the arc. Only the
            // existence of a zone is checked here, not where it lies, using a step of 5 and a
            // distance of 80.
            innerEdge.AddCurveElement(CurveElement.CreateCircle(100, 0, 96));
            Curve arcZones = GabaritoHorizontal.Analyze(arcEixo, innerEdge, null, 5, 80, true, 0, 1e-06);
            Check("arc + concentric inner edge → at least one prohibition", arcZones.Count >= 1, $"got {arcZones.Count}");

            // Each degenerate input must give an empty Curve rather than throw. A null edge set
            // means nothing blocks the view.
            Check("dist<=0 → empty", GabaritoHorizontal.Analyze(eixo, obstacle, null, 10, 0, true, 0, 1e-06).Count == 0);
            Check("step<=0 → empty", GabaritoHorizontal.Analyze(eixo, obstacle, null, 0, 100, true, 0, 1e-06).Count == 0);
            Check("no edges → empty (nothing blocks)", GabaritoHorizontal.Analyze(eixo, null, null, 10, 100, true, 0, 1e-06).Count == 0);

            // As in the projection suite, allPassed and the summary are set only after every check
            // has run.
            allPassed = fail == 0;
            lines.Insert(0, $"GabaritoHorizontalSelfTest: {pass} passed, {fail} failed");
            return lines;

            // ----- helpers -----

            void Check(string name, bool ok, string detail = "")
            {
                if (ok) pass++; else fail++;
                lines.Add($"[{(ok ? "PASS" : "FAIL")}] {name}{(detail == "" ? "" : "  " + detail)}");
            }

            static bool Near(double value, double expected, double tolerance) => Math.Abs(value - expected) < tolerance;

            static CurveElement StraightEixo()
            {
                var straight = new CurveElement();
                straight.AppendVertXYB(0, 0, 0);
                straight.AppendVertXYB(1000, 0, 0);
                return straight;
            }

            static Curve CrossEdge(double x, double y0, double y1)
            {
                var edge = new CurveElement();
                edge.AppendVertXYB(x, y0, 0);
                edge.AppendVertXYB(x, y1, 0);
                var curve = new Curve();
                curve.AddCurveElement(edge);
                return curve;
            }
        }
    }

    /// <summary>Checks building an eixo from imported Civil 3D alignment data: vertex deduplication,
    /// name, design speeds, segment tags and the empty inputs.</summary>
    public static class CivilAlignmentImportSelfTest
    {
        /// <summary>
        /// Each check reads the built eixo through its IsValid flag, its Vertices and its
        /// Properties dictionary, or through GetVeloDiretrizFromKm.
        /// </summary>
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            var lines = new List<string>();
            int pass = 0, fail = 0;

            // The third vertex repeats the second one at (100,0). This duplicate is expected to be
            // removed, which leaves 3 vertices.
            var data = new CivilAlignmentData { Name = "EIXO-1" };
            data.Vertices.Add(new Vertex(0, 0, 0));
            data.Vertices.Add(new Vertex(100, 0, 0));
            data.Vertices.Add(new Vertex(100, 0, 0));
            data.Vertices.Add(new Vertex(200, 50, 0));
            // A speed entry applies from its starting km until the next entry. So km 500 falls
            // under the entry at 0 (speed 100), and km 1500 under the entry at 1200 (speed 80).
            data.DesignSpeeds.Add(new DesignSpeedEntry(0, 100));
            data.DesignSpeeds.Add(new DesignSpeedEntry(1200, 80));
            data.Segments.Add(new SegmentTag(0, "Tangent"));
            data.Segments.Add(new SegmentTag(150, "Spiral"));

            CurveElement eixo = CivilAlignmentImporter.Build(data);
            Check("valid eixo built", eixo.IsValid);
            Check("duplicate vertex collapsed (4→3)", eixo.Vertices.Count == 3, $"got {eixo.Vertices.Count}");
            Check("name property", eixo.Properties.TryGetValue("Name", out object name) && (string)name == "EIXO-1");
            Check("design speed @ km 500 = 100 (entry @0)", Near(eixo.GetVeloDiretrizFromKm(500), 100), eixo.GetVeloDiretrizFromKm(500).ToString());
            Check("design speed @ km 1500 = 80 (entry @1200)", Near(eixo.GetVeloDiretrizFromKm(1500), 80), eixo.GetVeloDiretrizFromKm(1500).ToString());
            // The segment tags are stored as one string under "C3dSegmentTypes". The check looks
            // only for each type name in it, not for order or separators.
            Check("segment tags stored", eixo.Properties.TryGetValue("C3dSegmentTypes", out object segmentTypes)
                && ((string)segmentTypes).Contains("Spiral") && ((string)segmentTypes).Contains("Tangent"));

            // Without speed entries the eixo must still be valid and must not carry a
            // VelocidadeDiretriz property at all.
            var noSpeedData = new CivilAlignmentData();
            noSpeedData.Vertices.Add(new Vertex(0, 0, 0));
            noSpeedData.Vertices.Add(new Vertex(10, 0, 0));
            CurveElement noSpeed = CivilAlignmentImporter.Build(noSpeedData);
            Check("no-speed eixo is valid", noSpeed.IsValid);
            Check("no-speed eixo has no VelocidadeDiretriz", !noSpeed.Properties.ContainsKey("VelocidadeDiretriz"));

            // A null input and an empty input must both return an invalid eixo instead of
            // throwing.
            Check("null data → empty, no throw", !CivilAlignmentImporter.Build(null).IsValid);
            Check("empty data → empty", !CivilAlignmentImporter.Build(new CivilAlignmentData()).IsValid);

            allPassed = fail == 0;
            lines.Insert(0, $"CivilAlignmentImportSelfTest: {pass} passed, {fail} failed");
            return lines;

            // ----- helpers -----

            void Check(string name, bool ok, string detail = "")
            {
                if (ok) pass++; else fail++;
                lines.Add($"[{(ok ? "PASS" : "FAIL")}] {name}{(detail == "" ? "" : "  " + detail)}");
            }

            static bool Near(double value, double expected) => Math.Abs(value - expected) < 1e-06;
        }
    }

    /// <summary>Checks the vertical-profile visibility analysis: crest, flat grade, sag, both
    /// directions and the degenerate inputs.</summary>
    public static class ProfileVisibilitySelfTest
    {
        /// <summary>
        /// The degenerate checks show the order of the numeric arguments of Analyze. The argument
        /// 200 is the distance and 10 is the step, and a zero in either slot gives an empty result.
        /// The boolean is true for the decreasing direction. The results are station intervals, not
        /// curves.
        /// </summary>
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            var lines = new List<string>();
            int pass = 0, fail = 0;

            // The crest rises from elevation 0 at station 0 to a peak of 30 at station 500, then
            // falls back to 0 at station 1000.
            CurveElement crest = Profile(new[] { (0.0, 0.0), (500.0, 30.0), (1000.0, 0.0) });
            // Zones in the increasing direction must total more than 50 in length. At least one
            // zone must reach before the peak at 500 and past station 350. No zone may start later
            // than 520, just beyond the peak.
            var crestZones = ProfileVisibility.Analyze(crest, 1.2, 200, false, 10, 0, 1e-06);
            Check("crest blocks somewhere", crestZones.Count >= 1 && TotalLength(crestZones) > 50,
                $"count={crestZones.Count} len={TotalLength(crestZones):0.#}");
            Check("crest zone straddles the approach to the peak", crestZones.Any(iv => iv.Start < 500 && iv.End > 350),
                string.Join(",", crestZones.Select(iv => iv.ToString())));
            Check("crest zone stays on the rising (approach) side (no block past peak)", crestZones.All(iv => iv.Start < 520),
                string.Join(",", crestZones.Select(iv => iv.ToString())));

            CurveElement flat = Profile(new[] { (0.0, 0.0), (1000.0, 0.0) });
            Check("flat grade → no prohibition", ProfileVisibility.Analyze(flat, 1.2, 200, false, 10, 0, 1e-06).Count == 0);

            // Neither a flat grade nor a valley, which runs from 30 down to 0 at station 500 and
            // back up, may produce any zone.
            CurveElement sag = Profile(new[] { (0.0, 30.0), (500.0, 0.0), (1000.0, 30.0) });
            Check("sag/valley → no prohibition", ProfileVisibility.Analyze(sag, 1.2, 200, false, 10, 0, 1e-06).Count == 0);

            // The same crest is run in the decreasing direction. Here only the presence of a zone
            // is required, not where it lies.
            var decreasingZones = ProfileVisibility.Analyze(crest, 1.2, 200, true, 10, 0, 1e-06);
            Check("crest also blocks in the decreasing direction", decreasingZones.Count >= 1, $"count={decreasingZones.Count}");

            // Each degenerate input, whether zero distance, zero step or a null profile, must give
            // an empty list rather than throw.
            Check("dist<=0 → empty", ProfileVisibility.Analyze(crest, 1.2, 0, false, 10, 0, 1e-06).Count == 0);
            Check("step<=0 → empty", ProfileVisibility.Analyze(crest, 1.2, 200, false, 0, 0, 1e-06).Count == 0);
            Check("null profile → empty", ProfileVisibility.Analyze(null, 1.2, 200, false, 10, 0, 1e-06).Count == 0);

            allPassed = fail == 0;
            lines.Insert(0, $"ProfileVisibilitySelfTest: {pass} passed, {fail} failed");
            return lines;

            // ----- helpers -----

            void Check(string name, bool ok, string detail = "")
            {
                if (ok) pass++; else fail++;
                lines.Add($"[{(ok ? "PASS" : "FAIL")}] {name}{(detail == "" ? "" : "  " + detail)}");
            }

            // Station becomes X and elevation becomes Y, with a third argument of 0 on every
            // vertex. Points are appended in the order given, so they must be passed in increasing
            // station.
            static CurveElement Profile((double Station, double Elevation)[] points)
            {
                var profile = new CurveElement();
                foreach (var point in points) profile.AppendVertXYB(point.Station, point.Elevation, 0);
                return profile;
            }

            // Overlapping zones would be counted twice in this sum. The crest check only needs the
            // total to pass 50.
            static double TotalLength(List<StationInterval> intervals) => intervals.Sum(iv => iv.Length);
        }
    }
}
