/*
 * Edits the relative document in place. The edits turn a snap candidate into an element's only
 * relation, delete an element while pinning its direct dependents by fixed offsets, and reorder
 * the element list so each element follows those it references. The first element in the list acts
 * as the layout root: SetRelationFromSnap never gives it a relation, and deleting it makes the
 * next element the root.
 */
using System.Collections.Generic;

namespace ElbeRel.Relative
{
public static class RelativeEditing
    {
        /// <summary>
        /// Returns false and leaves the document unchanged when the element is missing, is the
        /// root, or the snap has no references. It also does so when a reference is the element
        /// itself or unknown, or when the new relation would form a cycle. On success, all previous
        /// relations of the element are replaced by one.
        /// </summary>
        public static bool SetRelationFromSnap(CapRelativeDocument doc, string elementId, SnapCandidate snap)
        {
            if (doc == null) throw new System.ArgumentNullException(nameof(doc));
            if (snap == null) return false;
            Element el = doc.FindById(elementId);
            if (el == null) return false;
            if (doc.Elements.Count > 0 && doc.Elements[0].Id == elementId) return false;

            if (snap.ReferenceIds == null || snap.ReferenceIds.Count == 0) return false;
            foreach (string rid in snap.ReferenceIds)
            {
                if (rid == elementId) return false;
                if (doc.FindById(rid) == null) return false;
            }

            // This checks only the new references; the whole-graph check below runs after the
            // swap.
            if (ModuleSolver.WouldCreateCycle(doc, elementId, snap.ReferenceIds)) return false;

            var rel = new Relation
            {
                PtRef = snap.PtRef,
                PtAnchor = snap.PtAnchor,
                Gap = snap.Gap,
            };
            // Multi snaps copy the id list so later changes to the snap do not reach the relation.
            if (snap.IsMulti) rel.ReferenceIds = new List<string>(snap.ReferenceIds);
            else rel.ReferenceId = snap.ReferenceIds[0];

            // The old list is kept so it can be restored, and the order recomputed, if the full
            // graph still contains a cycle.
            var saved = el.Relations;
            el.Relations = new List<Relation> { rel };
            NormalizeOrder(doc);
            if (ModuleSolver.HasCycle(doc))
            {
                el.Relations = saved;
                NormalizeOrder(doc);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Solves before removing so every survivor's absolute position is known. Then every
        /// element that directly referenced the deleted one is re-anchored to the root with offsets
        /// that keep it where it was.
        /// </summary>
        public static bool DeleteElement(CapRelativeDocument doc, string elementId)
        {
            if (doc == null) throw new System.ArgumentNullException(nameof(doc));
            Element victim = doc.FindById(elementId);
            if (victim == null) return false;
            // The last remaining element is never deleted.
            if (doc.Elements.Count <= 1) return false;

            SolveResult solved = ModuleSolver.Solve(doc);
            bool deletingFirst = doc.Elements[0].Id == elementId;
            doc.Elements.Remove(victim);
            Element rebase = deletingFirst ? doc.Elements[0] : doc.Elements[0];
            // When the root itself is deleted, the next element becomes root and loses its
            // relations, which leaves it at the origin.
            if (deletingFirst) rebase.Relations.Clear();

            solved.Positions.TryGetValue(rebase.Id, out RelRect P0);
            // Example: a dependent solved at (30, 40) with the root at (10, 0) gets
            // BottomLeft-to-BottomLeft offsets (20, 40). Elements that depended only indirectly
            // keep their relations.
            foreach (Element n in doc.Elements)
            {
                if (n.Id == rebase.Id) continue;
                if (!DependsOnId(n, elementId)) continue;
                if (!solved.Positions.TryGetValue(n.Id, out RelRect npos)) continue;
                n.Relations = new List<Relation> { new Relation {
                    ReferenceId = rebase.Id,
                    PtRef = CapAlignment.BottomLeft, PtAnchor = CapAlignment.BottomLeft,
                    OffsetX = npos.X - P0.X, OffsetY = npos.Y - P0.Y } };
            }
            NormalizeOrder(doc);
            return true;
        }

        /// <summary>
        /// Kahn-style topological sort in which indeg counts the distinct known references of each
        /// element. The ready list stays sorted by original index, so elements with no ordering
        /// constraint keep their relative order. If a cycle leaves elements unplaced, the list is
        /// left as it was.
        /// </summary>
        public static void NormalizeOrder(CapRelativeDocument doc)
        {
            if (doc == null) throw new System.ArgumentNullException(nameof(doc));
            int n = doc.Elements.Count;
            if (n <= 1) return;

            var idToIndex = new Dictionary<string, int>();
            for (int k = 0; k < n; k++) idToIndex[doc.Elements[k].Id] = k;

            int[] indeg = new int[n];
            var dependents = new List<int>[n];
            for (int k = 0; k < n; k++)
            {
                dependents[k] = new List<int>();
                foreach (Relation rel in doc.Elements[k].Relations)
                {
                    foreach (string dep in rel.Dependencies())
                    {
                        // Duplicate references are counted once, and ids not in the document are
                        // ignored.
                        if (idToIndex.TryGetValue(dep, out int d) && !dependents[k].Contains(d))
                        {
                            dependents[k].Add(d);
                            indeg[k]++;
                        }
                    }
                }
            }

            var ready = new List<int>();
            for (int i = 0; i < n; i++) if (indeg[i] == 0) ready.Add(i);

            var ordered = new List<Element>(n);
            var done = new bool[n];
            while (ready.Count > 0)
            {
                int pick = ready[0];
                ready.RemoveAt(0);
                done[pick] = true;
                ordered.Add(doc.Elements[pick]);
                // Picking an element releases every not-yet-placed element that references it;
                // this is a full scan per pick, so quadratic in the element count.
                for (int j = 0; j < n; j++)
                {
                    if (done[j]) continue;
                    if (dependents[j].Contains(pick))
                    {
                        if (--indeg[j] == 0) InsertOrdered(ready, j);
                    }
                }
            }

            if (ordered.Count != n) return;
            doc.Elements.Clear();
            doc.Elements.AddRange(ordered);
        }

        /// <summary>
        /// Keeps ready ascending, so ready[0] is always the lowest original index available.
        /// </summary>
        static void InsertOrdered(List<int> ready, int value)
        {
            int i = 0;
            while (i < ready.Count && ready[i] < value) i++;
            ready.Insert(i, value);
        }

        /// <summary>
        /// Checks direct references only, not transitive ones.
        /// </summary>
        static bool DependsOnId(Element el, string targetId)
        {
            foreach (Relation r in el.Relations)
                foreach (string dep in r.Dependencies())
                    if (dep == targetId) return true;
            return false;
        }
    }
}
