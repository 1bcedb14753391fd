using ElbeRel.Cad;
using Geometry;
using Point = Geometry.Point;

namespace ElbeRel.Tools
{
    /// <summary>
    /// The interactive adapter for the curve-editing / utility tools.
    ///
    /// Each method here is a thin glue layer between the user (pick entities off the canvas) and
    /// the implementations that live on the geometry and <see cref="Curve"/> classes.
    ///
    /// Interactive helpers: <c>PickAsCurve</c> gathers picked curve ELEMENTS into a transient
    /// <see cref="Curve"/> (it owns none of them). Every method ends with <c>h.DrawAll</c> /
    /// <c>h.Draw</c> / <c>h.MarkPoint</c> for new or modified geometry and <c>h.Info</c> to report.
    /// </summary>
    public static class CurveUtilitiesRunner
    {
        // -------------------------------------------------------------------------------------
        // Explode
        // -------------------------------------------------------------------------------------

        /// <summary>
        /// <c>Modify Entity &gt; Explode</c>. Explodes a polyline (a curve element of curve
        /// elements) into its individual segments - arcs stay arcs, straight runs become lines.
        /// Segments shorter than <paramref name="minExtent"/> are dropped when it is non-zero.
        /// </summary>
        public static void ExplodeToSegments(ICadHost h, bool includeArcs = true,
            bool includeLines = true, double minExtent = 0)
        {
            Curve picked = PickAsCurve(h, "Select polylines to explode into segments", remember: false);
            if (picked.Count == 0) return;

            Curve segments = picked.ToSegmentsAll(includeArcs, includeLines);
            if (minExtent != 0)
            {
                for (int i = segments.Count - 1; i >= 0; i--)
                    if (segments.CurveElements[i].Length() < minExtent) segments.CurveElements.RemoveAt(i);
            }

            h.DrawAll(segments.CurveElements);
            h.Info($"Exploded into {segments.Count} segment(s).");
        }

        // -------------------------------------------------------------------------------------
        // Reverse
        // -------------------------------------------------------------------------------------

        /// <summary>
        /// <c>Reverse</c>. Reverses the run vertex order of every picked curve element, flipping
        /// the direction it is drawn without moving any vertex point.
        /// </summary>
        public static void Reverse(ICadHost h)
        {
            Curve picked = PickAsCurve(h, "Select polylines to reverse");
            if (picked.Count == 0) return;

            picked.ReverseAll();
            h.DrawAll(picked.CurveElements);
            h.EraseAllPicked();
        }

        // -------------------------------------------------------------------------------------
        // Boundary Box
        // -------------------------------------------------------------------------------------

        /// <summary>
        /// <c>Construction Geometry &gt; Boundary Box each</c> - a rectangular bounding box around
        /// each selected entity's own extents. The source entities are kept.
        /// </summary>
        public static void BoundingBoxEach(ICadHost h)
        {
            Curve picked = PickAsCurve(h, "Select entities for a bounding box each", remember: false);
            if (picked.Count == 0) return;

            Curve boxes = picked.BoundingBoxEach();
            h.DrawAll(boxes.CurveElements);
        }

        /// <summary>
        /// <c>Construction Geometry &gt; Boundary Box all</c> - one rectangle around the UNION of
        /// every selected entity's extents.
        /// </summary>
        public static void BoundingBoxAll(ICadHost h)
        {
            Curve picked = PickAsCurve(h, "Select entities for one combined bounding box", remember: false);
            if (picked.Count == 0) return;

            CurveElement box = picked.BoundingBoxAllRect(0);
            if (box != null) h.Draw(box);
        }

        // -------------------------------------------------------------------------------------
        // Clean data: duplicate / redundant vertices
        // -------------------------------------------------------------------------------------

        /// <summary>
        /// <c>Remove Duplicate Nodes</c> on the picked polylines: collapses consecutive identical
        /// vertices. The cleaned geometry is drawn, then the originals are erased.
        /// </summary>
        public static void RemoveDuplicateVertices(ICadHost h)
        {
            Curve picked = PickAsCurve(h, "Select polylines to clean duplicate vertices");
            if (picked.Count == 0) return;

            picked.RemoveDuplicateVerticesAll();
            h.DrawAll(picked.CurveElements);
            h.EraseAllPicked();
        }

        /// <summary>
        /// <c>Remove Redundant Straight Vertices</c> on the picked polylines: deletes vertices that
        /// merely continue a straight run.
        /// </summary>
        public static void RemoveRedundantStraightVertices(ICadHost h, double anglePrecisionDegrees)
        {
            Curve picked = PickAsCurve(h, "Select polylines to remove redundant straight vertices");
            if (picked.Count == 0) return;

            int removed = picked.RemoveCollinearVerticesAll(
                anglePrecisionDegrees <= 0 ? 1.0 : anglePrecisionDegrees);

            h.DrawAll(picked.CurveElements);
            h.EraseAllPicked();
            h.Info(removed == 0 ? "No redundant vertices found."
                                : $"Removed {removed} redundant straight vertex(es).");
        }

        // -------------------------------------------------------------------------------------
        // Extract Points + Tesselate
        // -------------------------------------------------------------------------------------

        /// <summary>
        /// <c>Extract Points</c> on the picked polylines. The source polylines are NOT deleted.
        /// </summary>
        public static void ExtractPoints(ICadHost h)
        {
            Curve picked = PickAsCurve(h, "Select polylines to extract vertices as points",
                                       remember: false);
            if (picked.Count == 0) return;

            Points extracted = picked.ToPointsAll(true);
            foreach (Point p in extracted.Point) h.MarkPoint(p);
            h.Info($"Extracted {extracted.Point.Count} point(s).");
        }

        /// <summary>
        /// <c>Tesselate</c> on the picked polylines with the given max-segment-length.
        /// </summary>
        public static void Tesselate(ICadHost h, double maxSegmentLength)
        {
            if (maxSegmentLength <= 0)
            {
                double? entered = h.PromptDouble("Max segment length", 0.5);
                if (entered is null || entered <= 0) return;
                maxSegmentLength = entered.Value;
            }

            Curve picked = PickAsCurve(h, "Select arc polylines to tesselate");
            if (picked.Count == 0) return;

            foreach (var c in picked.CurveElements)
            {
                CurveElement poly = c.Tesselate(maxSegmentLength);
                if (poly != null && poly.IsValid) h.Draw(poly);
            }
            h.EraseAllPicked();
        }

        // -------------------------------------------------------------------------------------
        // IsCoincident check
        // -------------------------------------------------------------------------------------

        /// <summary>
        /// Duplicate / coincident audit - pairwise <c>IsCoincidentWith</c> over the picked
        /// geometry.
        /// </summary>
        public static void CheckOverlaps(ICadHost h)
        {
            Curve picked = PickAsCurve(h, "Select entities to check for duplicates", false);
            if (picked.Count == 0) return;

            int dupes = 0;
            for (int i = 0; i < picked.Count; i++)
                for (int j = i + 1; j < picked.Count; j++)
                    if (picked.CurveElements[i].IsCoincidentWith(picked.CurveElements[j]))
                        dupes++;
            h.Info(dupes == 0 ? "No coincident duplicates found."
                              : $"{dupes} coincident duplicate pair(s) found.");
        }

        // -------------------------------------------------------------------------------------
        // Join Touching Curves
        // -------------------------------------------------------------------------------------

        /// <summary>
        /// <c>Modify Entity &gt; Join Touching Curves</c>: merges polylines that meet end-to-end
        /// within a gap into single polylines.
        /// </summary>
        public static void JoinTouchingCurves(ICadHost h, double gapTolerance)
        {
            Curve picked = PickAsCurve(h, "Select lines / polylines to join");
            if (picked.Count == 0) return;

            Curve joined = picked.JoinTouchingCurves(gapTolerance <= 0 ? 0.001 : gapTolerance);
            h.DrawAll(joined.CurveElements);
            h.EraseAllPicked();
            h.Info($"Joined into {joined.Count} polyline(s).");
        }

        // -------------------------------------------------------------------------------------
        // Area Trim
        // -------------------------------------------------------------------------------------

        /// <summary>
        /// <c>Area Trim</c>: works with TWO selections - the EDGE (a closed boundary) picked
        /// first, then the entities to cut. <paramref name="trimOutside"/>/<paramref name="includeUntouched"/>
        /// select the half kept and the nothing-selected default; <paramref name="closeEdgeIfOpen"/>
        /// auto-closes a single-element edge. Cut entities are erased, their surviving parts added.
        /// </summary>
        public static void AreaTrim(ICadHost h,
                                    bool trimOutside, bool includeUntouched,
                                    bool closeEdgeIfOpen)
        {
            CurveElement edge = h.PickCurve("Select the EDGE (closed boundary)", false);
            if (edge is null) return;
            if (edge.IsLine())
            {
                h.Warning("The edge must be a closed boundary, not a single straight line.");
                return;
            }

            Curve picked = PickAsCurve(h, "Select entities to trim");
            if (picked.Count == 0) return;

            Curve results = picked.AreaTrim(edge, trimOutside, includeUntouched, closeEdgeIfOpen);
            h.DrawAll(results.CurveElements);
            h.EraseAllPicked();
            h.Info($"Area Trim {(trimOutside ? "Outside" : "Inside")}: kept {results.Count} part(s).");
        }

        // -------------------------------------------------------------------------------------
        // Split
        // -------------------------------------------------------------------------------------

        /// <summary>
        /// <c>Split</c> (ELBEREL_SPLIT / ELBEREL_SPLIT_2_PTS): cuts the picked polyline at
        /// <paramref name="pointCount"/> picked points with the element's own split; a closed one
        /// cut at two points gives its two open pieces. The pieces replace the original.
        /// </summary>
        public static void Split(ICadHost h, int pointCount)
        {
            CurveElement c = h.PickCurve("Select the polyline to split");
            if (c is null) return;

            var points = new List<Point>();
            for (int i = 1; i <= pointCount; i++)
            {
                Point p = h.PickPoint(pointCount == 1 ? "Split point" : $"Split point {i} of {pointCount}");
                if (p is null) return;
                points.Add(p);
            }

            List<CurveElement> pieces = c.IsClosed() && points.Count == 2
                ? c.SplitClosedAtPoints(points[0], points[1])
                : c.SplitAtPoints(points.ToArray());
            if (pieces.Count < 2)
            {
                h.Warning("The point(s) do not cut the polyline.");
                return;
            }
            h.DrawAll(pieces);
            h.EraseLastPicked();
        }

        // -------------------------------------------------------------------------------------
        // shared
        // -------------------------------------------------------------------------------------

        /// <summary>Gathers all picked curve ELEMENTS into one transient multi-element Curve; the
        /// ELEMENTS themselves keep belonging to their container.</summary>
        private static Curve PickAsCurve(ICadHost h, string prompt, bool remember = true)
        {
            Curve all = new Curve();
            foreach (CurveElement c in h.PickCurves(prompt, remember)) all.AddCurveElement(c);
            return all;
        }
    }
}
