/*
 * Holds drawables, possibly nested Spaces, and converts them to and from a JSON object whose
 * "Space" array has one body per item, each tagged under "Object". ToCapJson walks the items
 * through MapItems, recursing into nested spaces, and FromCapJson feeds the parsed array to
 * Hydrate, which builds an item from each body by its tag. EnumerateDrawables flattens the nesting
 * for viewers.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Geometry
{
    /// <summary>Heterogeneous container of drawables (CurveElement, Curve, MultiCurve, Points, nested Space) with a CAP-JSON body.</summary>
    public class Space
    {
        internal const string K_SPACE = "Space";
        internal const string K_OBJECT_TYPE = "Object";
        internal const string K_PROPERTIES = "Properties";
        internal const string V_MULTI_CURVE = "MultiCurve";
        internal const string V_POINTS = "Points";

        /// <summary>
        /// Items is exposed directly, so objects added here bypass Add's type check; MapItems skips
        /// any type it does not know.
        /// </summary>
        public List<object> Items { get; } = new List<object>();

        public int Count => Items.Count;

        /// <summary>Adds a CurveElement, Curve, MultiCurve, Points or Space; anything else is ignored.</summary>
        public void Add(object item)
        {
            // Any other type, and null, is dropped without error.
            if (item is CurveElement || item is Curve || item is MultiCurve || item is Points || item is Space)
                Items.Add(item);
        }

        /// <summary>Every drawable, nested spaces flattened; never yields a Space.</summary>
        public IEnumerable<object> EnumerateDrawables()
        {
            foreach (object item in Items)
            {
                // Depth-first and in order: [A, Space[B, Space[C]], D] yields A, B, C, D.
                if (item is Space inner)
                {
                    foreach (object d in inner.EnumerateDrawables()) yield return d;
                }
                else yield return item;
            }
        }

        /// <summary>{"Space":[ child bodies, each with "Object" ]}.</summary>
        public string ToCapJson(bool formatted = true)
            => new JObject { [K_SPACE] = MapItems() }.ToString(formatted ? Formatting.Indented : Formatting.None);

        /// <summary>Replaces the items from {"Space":[...]}; false for empty text, bad JSON or a missing "Space" array.</summary>
        public bool FromCapJson(string json)
        {
            if (string.IsNullOrWhiteSpace(json)) return false;
            JObject root;
            // Parse errors return false with Items untouched.
            try { root = JObject.Parse(json); } catch { return false; }
            if (!(root[K_SPACE] is JArray arr)) return false;
            // Items are cleared only once the JSON and its "Space" array have been accepted, so a
            // rejected input leaves the old content.
            Items.Clear();
            Hydrate(arr);
            return true;
        }

        private JArray MapItems()
        {
            var arr = new JArray();
            foreach (object item in Items)
            {
                switch (item)
                {
                    // The element's own body is added unchanged.
                    case CurveElement ce:
                        arr.Add(ce.MapToCapJsonObject(true));
                        break;
                    case Curve cv:
                        // A Curve maps to an object holding an array under Curve.K_PARENT; its
                        // first element is taken as the body.
                        arr.Add(((JArray)cv.MapToCapJsonObject()[Curve.K_PARENT])[0]);
                        break;
                    case MultiCurve mc:
                        JObject mcBody = mc.MapToCapJsonObject();
                        // A new body is built with the tag and Properties, copying only the
                        // MultiCurve member from the MultiCurve's own output.
                        arr.Add(new JObject
                        {
                            [K_OBJECT_TYPE] = V_MULTI_CURVE,
                            [K_PROPERTIES] = JsonHelpers.WriteProperties(mc.Properties),
                            [MultiCurve.K_MULTI_CURVE] = mcBody[MultiCurve.K_MULTI_CURVE],
                        });
                        break;
                    case Points pts:
                        JObject ptsBody = pts.MapToCapJsonObject();
                        // AddFirst puts the tag ahead of the body's other properties.
                        ptsBody.AddFirst(new JProperty(K_OBJECT_TYPE, V_POINTS));
                        arr.Add(ptsBody);
                        break;
                    case Space sp:
                        // A nested Space writes its own tag and a recursively mapped array.
                        arr.Add(new JObject { [K_OBJECT_TYPE] = K_SPACE, [K_SPACE] = sp.MapItems() });
                        break;
                }
            }
            return arr;
        }

        private void Hydrate(JArray arr)
        {
            foreach (JToken t in arr)
            {
                // Non-object entries are skipped.
                if (!(t is JObject body)) continue;
                // A missing "Object" member casts to null, and neither null nor an unknown tag
                // matches a case, so that entry is skipped.
                switch ((string)body[K_OBJECT_TYPE])
                {
                    case CurveElement.V_OBJECT_CURVE_ELEMENT:
                        var ce = new CurveElement();
                        ce.HydrateFromBody(body);
                        Items.Add(ce);
                        break;
                    case Curve.V_OBJECT_CURVE:
                        var cv = new Curve();
                        cv.HydrateFromBody(body);
                        Items.Add(cv);
                        break;
                    case V_MULTI_CURVE:
                        var mc = new MultiCurve();
                        // MultiCurve is read through its own FromCapJson by wrapping its member in
                        // a fresh JSON text.
                        mc.FromCapJson(new JObject { [MultiCurve.K_MULTI_CURVE] = body[MultiCurve.K_MULTI_CURVE] }.ToString());
                        // Properties come from the tagged body, since the wrapped text carries
                        // only the MultiCurve member.
                        mc.Properties = JsonHelpers.ReadProperties(body[K_PROPERTIES] as JObject);
                        Items.Add(mc);
                        break;
                    case V_POINTS:
                        var pts = new Points();
                        pts.HydrateFromBody(body);
                        Items.Add(pts);
                        break;
                    case K_SPACE:
                        var sp = new Space();
                        // A nested Space without a "Space" array is still added, empty.
                        if (body[K_SPACE] is JArray inner) sp.Hydrate(inner);
                        Items.Add(sp);
                        break;
                }
            }
        }
    }
}
