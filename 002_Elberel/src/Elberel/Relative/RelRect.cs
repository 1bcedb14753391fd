/*
 * Lays out rectangles relative to one another in a plane where Y grows upward, so "bottom" anchors
 * sit at Y and "top" anchors at Y + H. An element's position comes from its relations:
 * ReferencePlacer moves it so one of its nine anchor points lands on an anchor of a reference
 * rectangle, or on the combined box of several references. ModuleSolver seeds every element at the
 * origin and visits them so references come before dependents. It applies each element's relations
 * in list order, so a later relation overrides an earlier one on the axes it moves. It then writes
 * the padded bounding box back into the document as the module size, and CapRelativeJson saves and
 * loads the model as JSON.
 */
using System;
using System.Collections.Generic;

namespace ElbeRel.Relative
{
/// <summary>
/// Immutable axis-aligned rectangle given by its lower-left corner (X, Y) and its size; every
/// operation returns a new value.
/// </summary>
public struct RelRect
    {
        public readonly double X;
        public readonly double Y;
        public readonly double W;
        public readonly double H;

        public RelRect(double x, double y, double w, double h)
        {
            X = x;
            Y = y;
            W = w;
            H = h;
        }

        /// <summary>
        /// Far edges: for X=10, W=40, Right is 50, and for Y=20, H=10, Top is 30.
        /// </summary>
        public double Right => X + W;
        public double Top => Y + H;

        /// <summary>
        /// Maps each of the nine alignments to a point on the rectangle; any other enum value falls
        /// back to the centre. With (10, 20, 40, 10), TopRight gives (50, 30) and MiddleCenter
        /// gives (30, 25).
        /// </summary>
        public RelPoint Anchor(CapAlignment a)
        {
            switch (a)
            {
                case CapAlignment.BottomLeft: return new RelPoint(X, Y);
                case CapAlignment.BottomCenter: return new RelPoint(X + W / 2, Y);
                case CapAlignment.BottomRight: return new RelPoint(X + W, Y);
                case CapAlignment.MiddleLeft: return new RelPoint(X, Y + H / 2);
                case CapAlignment.MiddleCenter: return new RelPoint(X + W / 2, Y + H / 2);
                case CapAlignment.MiddleRight: return new RelPoint(X + W, Y + H / 2);
                case CapAlignment.TopLeft: return new RelPoint(X, Y + H);
                case CapAlignment.TopCenter: return new RelPoint(X + W / 2, Y + H);
                case CapAlignment.TopRight: return new RelPoint(X + W, Y + H);
                default: return new RelPoint(X + W / 2, Y + H / 2);
            }
        }

        /// <summary>
        /// Grows the rectangle by d on every side, so width and height grow by 2d: Offset(1) of (0,
        /// 0, 10, 10) is (-1, -1, 12, 12). A negative d shrinks it.
        /// </summary>
        public RelRect Offset(double d)
        {
            return new RelRect(X - d, Y - d, W + 2 * d, H + 2 * d);
        }

        public RelRect Translated(double dx, double dy)
        {
            return new RelRect(X + dx, Y + dy, W, H);
        }

        /// <summary>
        /// Smallest rectangle enclosing all inputs. The first rectangle seeds the extremes, so no
        /// sentinel values are needed.
        /// </summary>
        public static RelRect CombinedBBox(IEnumerable<RelRect> rects)
        {
            bool any = false;
            double minX = 0, minY = 0, maxX = 0, maxY = 0;
            foreach (var r in rects)
            {
                if (!any)
                {
                    minX = r.X; minY = r.Y; maxX = r.Right; maxY = r.Top;
                    any = true;
                }
                else
                {
                    if (r.X < minX) minX = r.X;
                    if (r.Y < minY) minY = r.Y;
                    if (r.Right > maxX) maxX = r.Right;
                    if (r.Top > maxY) maxY = r.Top;
                }
            }
            // An empty sequence yields a zero-size rectangle at the origin rather than an inverted
            // box.
            if (!any) return new RelRect(0, 0, 0, 0);
            return new RelRect(minX, minY, maxX - minX, maxY - minY);
        }
    }

    public static class ReferencePlacer
    {
        /// <summary>
        /// Returns movee translated so that its ptAnchor point coincides with reference's ptRef
        /// point, keeping movee's size. For a nonzero gap, both rectangles are inflated by gap/2
        /// before their anchors are taken, so facing edges end up gap apart. Example: reference
        /// (0,0,10,10), movee (0,0,4,4), TopLeft to BottomLeft, gap 2: the anchors are (-1,11) and
        /// (-1,-1), so movee moves by (0,12) to Y=12, two units above the top edge.
        /// </summary>
        public static RelRect Place(RelRect reference, RelRect movee,
            CapAlignment ptRef, CapAlignment ptAnchor,
            double gap = 0, bool useOpposite = false,
            bool onlyVertical = false, bool onlyHorizontal = false)
        {
            RelRect refR = reference;
            RelRect mov = movee;
            if (gap != 0)
            {
                refR = reference.Offset(gap / 2);
                mov = movee.Offset(gap / 2);
            }

            // With useOpposite, the caller's ptAnchor is ignored and replaced by whatever
            // CapAlignmentX.Opposite returns for ptRef.
            if (useOpposite) ptAnchor = CapAlignmentX.Opposite(ptRef);

            RelPoint refP = refR.Anchor(ptRef);
            RelPoint anchP = mov.Anchor(ptAnchor);
            double dx = anchP.X;
            double dy = anchP.Y;
            // Copying the reference coordinate into dx makes pdx zero, so onlyVertical keeps
            // movee's X and moves it only along Y. onlyHorizontal likewise keeps Y. With both
            // flags set, movee does not move.
            if (onlyVertical) dx = refP.X;
            if (onlyHorizontal) dy = refP.Y;
            double pdx = refP.X - dx;
            double pdy = refP.Y - dy;
            // The translation is applied to the original movee, not the inflated copy, so the gap
            // never changes its size.
            return movee.Translated(pdx, pdy);
        }
    }

    /// <summary>
    /// One positioning rule for an element, naming either a single ReferenceId or a list of
    /// ReferenceIds. The list is used only when it has at least two entries.
    /// </summary>
    public sealed class Relation
    {
        public string ReferenceId;
        public List<string> ReferenceIds;
        public CapAlignment PtRef;
        public CapAlignment PtAnchor;
        public double Gap;
        public bool OnlyVertical;
        public bool OnlyHorizontal;
        public bool UseOpposite;
        public double OffsetX;
        public double OffsetY;

        public bool IsCompound => ReferenceIds != null && ReferenceIds.Count >= 2;

        /// <summary>
        /// Lazily yields the ids this relation reads. When the relation is not compound, only
        /// ReferenceId counts, even if ReferenceIds holds one entry; a null or empty ReferenceId
        /// yields nothing.
        /// </summary>
        public IEnumerable<string> Dependencies()
        {
            if (IsCompound)
            {
                foreach (string id in ReferenceIds) yield return id;
            }
            else if (!string.IsNullOrEmpty(ReferenceId))
            {
                yield return ReferenceId;
            }
        }
    }

    /// <summary>
    /// A layout element. Width and Height are its fixed size, and Relations start empty and are
    /// applied in list order by the solver.
    /// </summary>
    public sealed class Element
    {
        public string Id;
        public double Width;
        public double Height;
        public ElementKind Kind = ElementKind.Box;
        public IDictionary<string, object> Payload;
        public List<Relation> Relations = new List<Relation>();
    }

    /// <summary>
    /// Respiro is the margin added on every side of the elements' bounding box; Width and Height
    /// are overwritten by ModuleSolver.Solve.
    /// </summary>
    public sealed class ModuleInfo
    {
        public double Respiro;
        public double Width;
        public double Height;
    }

    public sealed class CapRelativeDocument
    {
        public ModuleInfo Module = new ModuleInfo();
        public List<Element> Elements = new List<Element>();

        /// <summary>
        /// Linear scan returning the first element with a matching id, or null.
        /// </summary>
        public Element FindById(string id)
        {
            foreach (var e in Elements)
                if (e.Id == id) return e;
            return null;
        }
    }

    public sealed class SolveResult
    {
        public RelRect Module;
        public Dictionary<string, RelRect> Positions = new Dictionary<string, RelRect>();
        public List<string> Problems = new List<string>();
    }

    public static class ModuleSolver
    {
        /// <summary>
        /// Computes absolute rectangles for all elements without moving any Element object. The
        /// only change to doc is the module size written at the end. Structural issues are
        /// collected in Problems instead of thrown, except for missing or duplicate ids.
        /// </summary>
        public static SolveResult Solve(CapRelativeDocument doc)
        {
            if (doc == null) throw new ArgumentNullException(nameof(doc));
            var result = new SolveResult();

            // seed: every element at origin with its own size
            foreach (var e in doc.Elements)
            {
                // Positions is keyed by id, so ids must be non-empty and unique; the check runs
                // before any placement.
                if (string.IsNullOrEmpty(e.Id)) throw new InvalidOperationException("element without id");
                if (result.Positions.ContainsKey(e.Id))
                    throw new InvalidOperationException("duplicate element id: " + e.Id);
                result.Positions[e.Id] = new RelRect(0, 0, e.Width, e.Height);
            }

            var order = new List<Element>();
            var seen = new HashSet<string>();
            // Depth-first ordering places every referenced element before the elements that refer
            // to it, as long as no cycle exists.
            foreach (var e in doc.Elements) AddInOrder(doc, e, seen, order);

            foreach (var e in order)
            {
                // Elements without relations keep their seeded origin position.
                if (e.Relations == null || e.Relations.Count == 0) continue;

                // check relation structure
                int unconstrained = 0;
                foreach (var r in e.Relations)
                    if (!r.OnlyVertical && !r.OnlyHorizontal) unconstrained++;
                // More than one relation that moves both axes is reported, but all of them are
                // still applied and the last one decides the position.
                if (unconstrained > 1)
                    result.Problems.Add("element '" + e.Id + "' has " + unconstrained + " unconstrained relations (max 1).");

                foreach (var rel in e.Relations)
                {
                    // A relation with an unknown reference is skipped, and the element keeps
                    // whatever position earlier relations gave it.
                    if (!TryResolveReference(rel, result.Positions, out RelRect refRect))
                    {
                        result.Problems.Add("element '" + e.Id + "' references an unknown element.");
                        continue;
                    }
                    // Starting from the element's current rectangle means an axis-constrained
                    // relation keeps the coordinate set by an earlier relation. For example, an
                    // onlyVertical relation after a full one keeps the X it produced.
                    RelRect moved = ReferencePlacer.Place(
                        refRect, result.Positions[e.Id],
                        rel.PtRef, rel.PtAnchor, rel.Gap,
                        rel.UseOpposite, rel.OnlyVertical, rel.OnlyHorizontal);
                    // Offsets are added after anchoring, so they shift the element away from the
                    // exact anchor match.
                    if (rel.OffsetX != 0 || rel.OffsetY != 0)
                        moved = moved.Translated(rel.OffsetX, rel.OffsetY);
                    result.Positions[e.Id] = moved;
                }
            }

            // module bbox
            var all = new List<RelRect>();
            foreach (var e in doc.Elements) all.Add(result.Positions[e.Id]);
            RelRect bbox = RelRect.CombinedBBox(all);
            double respiro = doc.Module != null ? doc.Module.Respiro : 0;
            // Example: a bounding box (0, 0, 100, 50) with respiro 5 gives a module of (-5, -5,
            // 110, 60).
            result.Module = bbox.Offset(respiro);
            if (doc.Module != null)
            {
                doc.Module.Width = result.Module.W;
                doc.Module.Height = result.Module.H;
            }
            return result;
        }

        /// <summary>
        /// Post-order depth-first search: an element is appended only after everything it
        /// references. It is marked seen before recursing, so cycles terminate, but then one
        /// element in the cycle is placed against a reference still at its seed position. Ids not
        /// found in the document are skipped.
        /// </summary>
        static void AddInOrder(CapRelativeDocument doc, Element e, HashSet<string> seen, List<Element> order)
        {
            if (!seen.Add(e.Id)) return;
            if (e.Relations != null)
            {
                foreach (var rel in e.Relations)
                {
                    foreach (string dep in rel.Dependencies())
                    {
                        var d = doc.FindById(dep);
                        if (d != null) AddInOrder(doc, d, seen, order);
                    }
                }
            }
            order.Add(e);
        }

        /// <summary>
        /// A compound relation resolves to the bounding box of all referenced positions and fails
        /// if any id is unknown. A single relation looks up its one id. Every document element is
        /// seeded, so only ids absent from the document fail.
        /// </summary>
        static bool TryResolveReference(Relation rel, Dictionary<string, RelRect> positions, out RelRect rect)
        {
            rect = default;
            if (rel.IsCompound)
            {
                var list = new List<RelRect>();
                foreach (string id in rel.ReferenceIds)
                {
                    if (!positions.TryGetValue(id, out RelRect r)) return false;
                    list.Add(r);
                }
                rect = RelRect.CombinedBBox(list);
                return true;
            }
            if (string.IsNullOrEmpty(rel.ReferenceId)) return false;
            return positions.TryGetValue(rel.ReferenceId, out rect);
        }

        /// <summary>
        /// Builds an adjacency list from each element to the ids it references, then runs a
        /// three-state depth-first search: 0 is unvisited, 1 is on the current path, and 2 is
        /// finished.
        /// </summary>
        public static bool HasCycle(CapRelativeDocument doc)
        {
            var graph = new Dictionary<string, List<string>>();
            foreach (var e in doc.Elements) graph[e.Id] = new List<string>();
            foreach (var e in doc.Elements)
            {
                foreach (var rel in e.Relations)
                {
                    foreach (string dep in rel.Dependencies())
                        graph[e.Id].Add(dep);
                }
            }
            var state = new Dictionary<string, int>();
            foreach (var k in graph.Keys) state[k] = 0;
            foreach (var k in graph.Keys)
            {
                // Only unvisited roots are started, so each node is explored once.
                if (state[k] == 0 && Visit(k, graph, state)) return true;
            }
            return false;
        }

        /// <summary>
        /// Reaching a node still in state 1 means the path has looped back on itself, which is a
        /// cycle.
        /// </summary>
        static bool Visit(string id, Dictionary<string, List<string>> graph, Dictionary<string, int> state)
        {
            state[id] = 1;
            if (graph.TryGetValue(id, out var deps))
            {
                foreach (string dep in deps)
                {
                    // Edges to ids that are not elements have no state entry and are ignored.
                    if (!state.TryGetValue(dep, out int s)) continue;
                    if (s == 1) return true;
                    if (s == 0 && Visit(dep, graph, state)) return true;
                }
            }
            state[id] = 2;
            return false;
        }

        /// <summary>
        /// Reports whether making moveeId refer to the candidates would close a loop. That happens
        /// when a candidate is the movee itself, or when a candidate already depends on the movee
        /// directly or through other elements.
        /// </summary>
        public static bool WouldCreateCycle(CapRelativeDocument doc, string moveeId, IEnumerable<string> candidateRefs)
        {
            foreach (string cand in candidateRefs)
            {
                if (cand == moveeId) return true;
                if (DependsOn(doc, cand, moveeId)) return true;
            }
            return false;
        }

        static bool DependsOn(CapRelativeDocument doc, string fromId, string targetId)
        {
            return DependsOn(doc, fromId, targetId, new HashSet<string>());
        }

        /// <summary>
        /// Depth-first walk over references. A node already visited returns false because its
        /// branch was explored from its first visit.
        /// </summary>
        static bool DependsOn(CapRelativeDocument doc, string fromId, string targetId, HashSet<string> visited)
        {
            if (!visited.Add(fromId)) return false;
            var n = doc.FindById(fromId);
            if (n == null) return false;
            foreach (var rel in n.Relations)
            {
                foreach (string dep in rel.Dependencies())
                {
                    if (dep == targetId) return true;
                    if (DependsOn(doc, dep, targetId, visited)) return true;
                }
            }
            return false;
        }
    }

    public static class CapRelativeJson
    {
        /// <summary>
        /// Writes fixed header fields, then the module if present, then each element. Kind is
        /// written only when it is not Box, as a lower-case name that ParseKind reads back, and
        /// payload only when it is non-empty.
        /// </summary>
        public static string Save(CapRelativeDocument doc, bool formatted = true)
        {
            var root = new Newtonsoft.Json.Linq.JObject();
            root["$schema"] = "capjson/v1";
            root["$id"] = "CapRelative";
            root["version"] = "1.0";

            if (doc.Module != null)
            {
                var mod = new Newtonsoft.Json.Linq.JObject();
                mod["respiro"] = doc.Module.Respiro;
                mod["width"] = doc.Module.Width;
                mod["height"] = doc.Module.Height;
                root["module"] = mod;
            }

            var elements = new Newtonsoft.Json.Linq.JArray();
            foreach (var e in doc.Elements)
            {
                var jo = new Newtonsoft.Json.Linq.JObject();
                jo["id"] = e.Id;
                jo["width"] = e.Width;
                jo["height"] = e.Height;
                if (e.Kind != ElementKind.Box) jo["kind"] = e.Kind.ToString().ToLowerInvariant();
                if (e.Payload != null && e.Payload.Count > 0)
                    jo["payload"] = Newtonsoft.Json.Linq.JObject.FromObject(e.Payload);

                if (e.Relations != null && e.Relations.Count > 0)
                {
                    var relArr = new Newtonsoft.Json.Linq.JArray();
                    foreach (var rel in e.Relations)
                        relArr.Add(SaveRelation(rel));
                    jo["relations"] = relArr;
                }
                elements.Add(jo);
            }
            root["elements"] = elements;

            return root.ToString(formatted ? Newtonsoft.Json.Formatting.Indented : Newtonsoft.Json.Formatting.None);
        }

        /// <summary>
        /// Flags and numbers equal to their defaults are omitted; LoadRelation falls back to the
        /// same defaults (0 and false), so they survive a round trip.
        /// </summary>
        static Newtonsoft.Json.Linq.JObject SaveRelation(Relation rel)
        {
            var jr = new Newtonsoft.Json.Linq.JObject();
            if (rel.IsCompound)
            {
                var arr = new Newtonsoft.Json.Linq.JArray();
                foreach (string rid in rel.ReferenceIds) arr.Add(rid);
                jr["referenceIds"] = arr;
            }
            else
            {
                jr["referenceId"] = rel.ReferenceId;
            }
            jr["ptRef"] = CapAlignmentX.ToJson(rel.PtRef);
            jr["ptAnchor"] = CapAlignmentX.ToJson(rel.PtAnchor);
            if (rel.Gap != 0) jr["gap"] = rel.Gap;
            if (rel.OnlyVertical) jr["onlyVertical"] = true;
            if (rel.OnlyHorizontal) jr["onlyHorizontal"] = true;
            if (rel.UseOpposite) jr["useOpposite"] = true;
            if (rel.OffsetX != 0) jr["offsetX"] = rel.OffsetX;
            if (rel.OffsetY != 0) jr["offsetY"] = rel.OffsetY;
            return jr;
        }

        /// <summary>
        /// Missing numbers load as 0. Without a module object, the default empty ModuleInfo stays
        /// in place. A missing id loads as null, which Solve later rejects.
        /// </summary>
        public static CapRelativeDocument Load(string json)
        {
            var root = Newtonsoft.Json.Linq.JObject.Parse(json);
            var doc = new CapRelativeDocument();

            if (root["module"] is Newtonsoft.Json.Linq.JObject mod)
            {
                doc.Module = new ModuleInfo
                {
                    Respiro = (double?)mod["respiro"] ?? 0,
                    Width = (double?)mod["width"] ?? 0,
                    Height = (double?)mod["height"] ?? 0
                };
            }

            if (root["elements"] is Newtonsoft.Json.Linq.JArray elements)
            {
                foreach (var je in elements)
                {
                    var e = new Element
                    {
                        Id = (string)je["id"],
                        Width = (double?)je["width"] ?? 0,
                        Height = (double?)je["height"] ?? 0,
                        Kind = ParseKind((string)je["kind"])
                    };
                    if (je["payload"] is Newtonsoft.Json.Linq.JObject pay)
                    {
                        e.Payload = pay.ToObject<Dictionary<string, object>>();
                    }
                    if (je["relations"] is Newtonsoft.Json.Linq.JArray relArr)
                    {
                        foreach (var jr in relArr)
                        {
                            // Each relations entry is cast to an object, so a non-object entry
                            // makes the load throw.
                            e.Relations.Add(LoadRelation((Newtonsoft.Json.Linq.JObject)jr));
                        }
                    }
                    doc.Elements.Add(e);
                }
            }
            return doc;
        }

        static Relation LoadRelation(Newtonsoft.Json.Linq.JObject jr)
        {
            var rel = new Relation
            {
                PtRef = CapAlignmentX.Parse((string)jr["ptRef"]),
                PtAnchor = CapAlignmentX.Parse((string)jr["ptAnchor"]),
                Gap = (double?)jr["gap"] ?? 0,
                OnlyVertical = (bool?)jr["onlyVertical"] ?? false,
                OnlyHorizontal = (bool?)jr["onlyHorizontal"] ?? false,
                UseOpposite = (bool?)jr["useOpposite"] ?? false,
                OffsetX = (double?)jr["offsetX"] ?? 0,
                OffsetY = (double?)jr["offsetY"] ?? 0
            };

            // When referenceIds is present, referenceId is not read. A one-entry array gives a
            // relation that IsCompound treats as single, while ReferenceId stays null.
            if (jr["referenceIds"] is Newtonsoft.Json.Linq.JArray arr)
            {
                rel.ReferenceIds = new List<string>();
                foreach (var jt in arr)
                    rel.ReferenceIds.Add((string)jt);
            }
            else
            {
                rel.ReferenceId = (string)jr["referenceId"];
            }
            return rel;
        }

        /// <summary>
        /// Matching ignores case and surrounding whitespace; null or any unrecognised name becomes
        /// Box.
        /// </summary>
        static ElementKind ParseKind(string s)
        {
            switch (s?.Trim().ToLowerInvariant())
            {
                case "text": return ElementKind.Text;
                case "picto": return ElementKind.Picto;
                case "arrow": return ElementKind.Arrow;
                default: return ElementKind.Box;
            }
        }
    }
}
