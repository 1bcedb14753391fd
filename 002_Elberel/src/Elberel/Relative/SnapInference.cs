/*
 * Infers where a dragged rectangle should snap. It compares each of the dragged rectangle's nine
 * anchors with each of the nine anchors of every target and takes the closest pair within a
 * threshold. Infer may instead propose a compound reference when the dragged rectangle straddles
 * the gap between neighbouring targets whose facing edges line up. Hysteresis biases that choice
 * toward the kind of the previous candidate. Each candidate carries the anchor pair and a signed
 * gap measured from where the rectangle currently sits, ready for
 * RelativeEditing.SetRelationFromSnap.
 */
using System;
using System.Collections.Generic;

namespace ElbeRel.Relative
{
public sealed class SnapTarget
    {
        public readonly string Id;
        public readonly RelRect Rect;
        public SnapTarget(string id, RelRect rect) { Id = id; Rect = rect; }
    }

    /// <summary>
    /// RefPoint and AnchorPoint are the two matched anchor points at the moment of inference;
    /// IsMulti holds for two or more references.
    /// </summary>
    public sealed class SnapCandidate
    {
        public List<string> ReferenceIds = new List<string>();
        public CapAlignment PtRef;
        public CapAlignment PtAnchor;
        public double Gap;
        public RelRect ReferenceRect;
        public RelPoint RefPoint;
        public RelPoint AnchorPoint;

        public bool IsMulti => ReferenceIds.Count >= 2;
    }

    public static class SnapInference
    {
        /// <summary>
        /// Search order matters because ties keep the first pair found.
        /// </summary>
        static readonly CapAlignment[] All9 = new[] {
            CapAlignment.BottomLeft, CapAlignment.BottomCenter, CapAlignment.BottomRight,
            CapAlignment.MiddleLeft, CapAlignment.MiddleCenter, CapAlignment.MiddleRight,
            CapAlignment.TopLeft, CapAlignment.TopCenter, CapAlignment.TopRight };

        /// <summary>
        /// Returns null when there are no targets or the closest anchor pair is farther than
        /// threshold; a distance equal to the threshold still snaps.
        /// </summary>
        public static SnapCandidate Infer(RelRect dragged, IList<SnapTarget> targets,
            double threshold, double hysteresis = 0, SnapCandidate previous = null)
        {
            if (targets == null || targets.Count == 0) return null;

            // 9x9 nearest anchor point distances
            double best = double.MaxValue;
            int bestIdx = -1;
            CapAlignment bestMob = CapAlignment.MiddleCenter, bestTrg = CapAlignment.MiddleCenter;
            for (int t = 0; t < targets.Count; t++)
            {
                RelRect tr = targets[t].Rect;
                foreach (CapAlignment a in All9)
                {
                    RelPoint pm = dragged.Anchor(a);
                    foreach (CapAlignment b in All9)
                    {
                        RelPoint pt = tr.Anchor(b);
                        double d = Dist(pm, pt);
                        // Strict comparison keeps the earliest target and the earliest alignments
                        // in All9 order on ties.
                        if (d < best)
                        {
                            best = d; bestIdx = t; bestMob = a; bestTrg = b;
                        }
                    }
                }
            }
            if (best > threshold) return null;

            SnapCandidate single = MakeCandidate(
                new List<string> { targets[bestIdx].Id }, targets[bestIdx].Rect,
                dragged, bestTrg, bestMob);

            double spanMargin;
            SnapCandidate multi = TryMulti(dragged, targets, bestIdx, threshold, out spanMargin);
            if (multi == null) return single;

            // A multi candidate is chosen when its margin exceeds hysteresis, or exceeds
            // -hysteresis if the previous candidate was multi. With hysteresis 3 and a margin of
            // 2, the result is single after a single candidate but multi after a multi one.
            double hyst = previous != null && previous.IsMulti ? -hysteresis : hysteresis;
            return (spanMargin > hyst) ? multi : single;
        }

        // fallback: best single target regardless of the threshold
        public static SnapCandidate NearestSingle(RelRect dragged, IList<SnapTarget> targets)
        {
            if (targets == null || targets.Count == 0) return null;

            double best = double.MaxValue;
            int bestIdx = -1;
            CapAlignment bestMob = CapAlignment.MiddleCenter, bestTrg = CapAlignment.MiddleCenter;

            for (int t = 0; t < targets.Count; t++)
            {
                RelRect tr = targets[t].Rect;
                foreach (CapAlignment a in All9)
                {
                    RelPoint pm = dragged.Anchor(a);
                    foreach (CapAlignment b in All9)
                    {
                        double d = Dist(pm, tr.Anchor(b));
                        if (d < best)
                        {
                            best = d; bestIdx = t; bestMob = a; bestTrg = b;
                        }
                    }
                }
            }

            return MakeCandidate(
                new List<string> { targets[bestIdx].Id }, targets[bestIdx].Rect,
                dragged, bestTrg, bestMob);
        }

        static SnapCandidate TryMulti(RelRect m, IList<SnapTarget> targets, int bestIndex,
            double threshold, out double spanMargin)
        {
            spanMargin = double.NegativeInfinity;
            RelRect best = targets[bestIndex].Rect;

            // The dominant axis of the offset between the centres decides stacking: vertical when
            // the vertical offset is at least as large, so ties count as vertical.
            double dvx = Center(m).X - Center(best).X;
            double dvy = Center(m).Y - Center(best).Y;
            bool vertical = Math.Abs(dvy) >= Math.Abs(dvx);

            var line = new List<int>();
            // The edge compared is the best target's side facing the dragged rectangle, its top
            // when the rectangle is above it, or its right edge when it is to the right.
            bool positiveSide = vertical ? dvy >= 0 : dvx >= 0;
            double bestEdge = RefEdge(best, vertical, positiveSide);
            for (int i = 0; i < targets.Count; i++)
                if (Math.Abs(RefEdge(targets[i].Rect, vertical, positiveSide) - bestEdge) <= threshold)
                    line.Add(i);

            // Candidates whose facing edge lies within threshold of the best target's edge are
            // sorted along the cross axis.
            line.Sort((a, b) => CrossMin(targets[a].Rect, vertical).CompareTo(CrossMin(targets[b].Rect, vertical)));
            int pos = line.IndexOf(bestIndex);
            if (pos < 0) return null;

            // The run grows outward from the best target while the gap between neighbours is at
            // most threshold; overlaps count as negative gaps.
            int lo = pos, hi = pos;
            while (lo > 0 && CrossMin(targets[line[lo]].Rect, vertical) - CrossMax(targets[line[lo - 1]].Rect, vertical) <= threshold) lo--;
            while (hi < line.Count - 1 && CrossMin(targets[line[hi + 1]].Rect, vertical) - CrossMax(targets[line[hi]].Rect, vertical) <= threshold) hi++;

            // Only targets overlapping the dragged rectangle's cross extent, with strict
            // inequalities, are kept.
            double mCMin = CrossMin(m, vertical), mCMax = CrossMax(m, vertical);
            var sel = new List<int>();
            for (int i = lo; i <= hi; i++)
            {
                int idx = line[i];
                if (CrossMin(targets[idx].Rect, vertical) < mCMax && CrossMax(targets[idx].Rect, vertical) > mCMin)
                    sel.Add(idx);
            }
            if (sel.Count < 2) return null;

            // For each adjacent pair, bb is the midpoint of the gap between them, and the dragged
            // rectangle must straddle it. The margin is the distance from bb to its nearer end.
            // Example: targets spanning X 0–10 and 14–30 with the dragged rectangle spanning 5–20
            // give bb = 12 and margin min(7, 8) = 7. The smallest margin becomes spanMargin.
            double minMargin = double.PositiveInfinity;
            bool interiorOk = false;
            for (int i = 0; i + 1 < sel.Count; i++)
            {
                double bb = (CrossMax(targets[sel[i]].Rect, vertical) + CrossMin(targets[sel[i + 1]].Rect, vertical)) / 2;
                if (mCMin < bb && mCMax > bb)
                {
                    interiorOk = true;
                    double margin = Math.Min(bb - mCMin, mCMax - bb);
                    if (margin < minMargin) minMargin = margin;
                }
            }
            if (!interiorOk) return null;
            spanMargin = minMargin;

            var rects = new List<RelRect>();
            var ids = new List<string>();
            foreach (int s in sel) { rects.Add(targets[s].Rect); ids.Add(targets[s].Id); }
            // The anchor pair is searched again against the combined box of the selected targets,
            // without a threshold.
            RelRect combined = RelRect.CombinedBBox(rects);

            double bestD = double.MaxValue;
            CapAlignment bm = CapAlignment.MiddleCenter, bt = CapAlignment.MiddleCenter;
            foreach (CapAlignment a in All9)
            {
                RelPoint pm = m.Anchor(a);
                foreach (CapAlignment b in All9)
                {
                    double d = Dist(pm, combined.Anchor(b));
                    if (d < bestD) { bestD = d; bm = a; bt = b; }
                }
            }
            return MakeCandidate(ids, combined, m, bt, bm);
        }

        /// <summary>
        /// Places the dragged rectangle at the exact anchor match with no gap, then measures how
        /// far it currently sits from that spot along the dominant axis. The sign is positive when
        /// it lies farther from the reference. Example: reference (0,0,10,10) and dragged
        /// (0,13,10,5) with TopLeft to BottomLeft give p.Y = 10, so gap = 3. Placing again with gap
        /// 3 reproduces Y = 13.
        /// </summary>
        static SnapCandidate MakeCandidate(List<string> ids, RelRect refRect,
            RelRect dragged, CapAlignment ptRef, CapAlignment ptAnchor)
        {
            RelRect p = ReferencePlacer.Place(refRect, dragged, ptRef, ptAnchor);
            double dcx = Center(dragged).X - Center(refRect).X;
            double dcy = Center(dragged).Y - Center(refRect).Y;
            bool vertical = Math.Abs(dcy) >= Math.Abs(dcx);
            // A zero centre offset is treated as the positive side, so the sign is never zero.
            double gap = vertical ? (dragged.Y - p.Y) * Math.Sign(dcy == 0 ? 1 : dcy)
                                  : (dragged.X - p.X) * Math.Sign(dcx == 0 ? 1 : dcx);
            return new SnapCandidate
            {
                ReferenceIds = ids,
                ReferenceRect = refRect,
                PtRef = ptRef,
                PtAnchor = ptAnchor,
                Gap = gap,
                RefPoint = refRect.Anchor(ptRef),
                AnchorPoint = dragged.Anchor(ptAnchor)
            };
        }

        static double Dist(RelPoint a, RelPoint b)
        {
            double dx = a.X - b.X, dy = a.Y - b.Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        static RelPoint Center(RelRect r) => r.Anchor(CapAlignment.MiddleCenter);

        /// <summary>
        /// Returns the reference edge facing the dragged rectangle on the chosen axis.
        /// </summary>
        static double RefEdge(RelRect r, bool vertical, bool positiveSide)
        {
            if (vertical) return positiveSide ? r.Top : r.Y;
            return positiveSide ? r.Right : r.X;
        }

        /// <summary>
        /// Extent across the stacking direction: horizontal extent for vertical stacking, vertical
        /// extent otherwise.
        /// </summary>
        static double CrossMin(RelRect r, bool vertical) => vertical ? r.X : r.Y;
        static double CrossMax(RelRect r, bool vertical) => vertical ? r.Right : r.Top;
    }
}
