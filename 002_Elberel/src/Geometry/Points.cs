/*
 * Keeps an ordered list of points plus a property bag. It offers index-guarded editing, duplicate
 * removal, sorting by coordinate or by a stored on-curve evaluation, in-place transforms, bounding
 * boxes and a CAP-JSON body. ToCapJson goes through MapToCapJsonObject. FromCapJson first locates
 * the body in one of the accepted layouts, then hands it to HydrateFromBody, which clears and
 * refills the list. Each point's own properties and its ParametersOnCurve evaluations travel with
 * it; evaluations are written field by field and read back with defaults for missing fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Pt = Geometry.Point;

namespace Geometry
{
    /// <summary>Ordered collection of <see cref="Point"/>s with its own properties and CAP-JSON body.</summary>
    public class Points
    {
        /// <summary>
        /// K_PARENT is the wrapper key used when the body is nested. The other K_ keys name fields
        /// of the body and of each point, and V_ are the CoordinateStyle values.
        /// </summary>
        internal const string K_PARENT = "Geometry";
        internal const string K_PROPERTIES = "Properties";
        internal const string K_POINT = "Point";
        internal const string K_COORDINATE_STYLE = "CoordinateStyle";
        internal const string K_COORDINATES = "Coordinates";
        internal const string K_PARAMETERS_ON_CURVE = "ParametersOnCurve";
        internal const string V_XY = "xy";
        internal const string V_XYZ = "xyz";

        /// <summary>
        /// Default tolerance for the coordinate comparisons in duplicate removal and set equality.
        /// </summary>
        private const double FloatPrecision = 1e-06;

        /// <summary>
        /// The duplicate-removal and sorting methods assign a new list here, so a reference to the
        /// old list taken earlier no longer reflects this collection.
        /// </summary>
        public List<Pt> Point { get; set; } = new List<Pt>();
        public Dictionary<string, object> Properties { get; set; } = new Dictionary<string, object>();

        public int Count => Point.Count;

        // ── Access ───────────────────────────────────────────────────────

        /// <summary>Adds <paramref name="p"/> (an empty (0,0) point when null) before index <paramref name="beforeIndex0"/>; -1 appends.</summary>
        public Pt Add(Pt p = null, int beforeIndex0 = -1)
        {
            // The instance actually stored is returned, so a caller passing null gets the new
            // (0,0) point to edit.
            p = p ?? new Pt(0, 0);
            // A negative or past-the-end index appends. With 3 points, beforeIndex0 of 3 or 10
            // both append, and 0 inserts at the front.
            if (beforeIndex0 >= 0 && beforeIndex0 < Point.Count) Point.Insert(beforeIndex0, p);
            else Point.Add(p);
            return p;
        }

        /// <summary>Point at the 0-based index, null when out of range.</summary>
        public Pt Item(int index) => index >= 0 && index < Point.Count ? Point[index] : null;

        /// <summary>
        /// These accessors go through Item, so short lists give null instead of throwing; with one
        /// point, Second and SecondToLast are both null.
        /// </summary>
        public Pt First => Item(0);
        public Pt Second => Item(1);
        public Pt Last => Item(Point.Count - 1);
        public Pt SecondToLast => Item(Point.Count - 2);

        public void RemoveAt(int index)
        {
            // Out-of-range indices are ignored, so RemoveLast on an empty list calls RemoveAt(-1)
            // and does nothing.
            if (index >= 0 && index < Point.Count) Point.RemoveAt(index);
        }

        public void RemoveLast() => RemoveAt(Point.Count - 1);

        /// <summary>
        /// Matching is by reference, not by coordinates, so a copy with equal values is not found.
        /// </summary>
        public bool HasRef(Pt p) => Point.Any(q => ReferenceEquals(q, p));

        public bool RemoveByRef(Pt p)
        {
            // Only the first occurrence of the reference is removed.
            int i = Point.FindIndex(q => ReferenceEquals(q, p));
            if (i < 0) return false;
            Point.RemoveAt(i);
            return true;
        }

        public void Substitute(int index, Pt p)
        {
            // An out-of-range index or a null replacement leaves the list unchanged.
            if (index >= 0 && index < Point.Count && p != null) Point[index] = p;
        }

        public void Swap(int i, int j)
        {
            // Both indices are checked through Item, so if either is out of range nothing is
            // swapped.
            if (Item(i) == null || Item(j) == null) return;
            (Point[i], Point[j]) = (Point[j], Point[i]);
        }

        public void RemoveAllPoints() => Point.Clear();

        /// <summary>Removes coincident points anywhere in the list, keeping the later occurrence.</summary>
        public void RemoveDuplicates(double prec = FloatPrecision)
        {
            // Each point is compared with every later one, an O(n²) scan; a point is kept only if
            // no later point equals it within prec. For A, B, A′ with A ≈ A′, the result is B, A′.
            var kept = new List<Pt>();
            for (int i = 0; i < Point.Count; i++)
            {
                bool laterTwin = false;
                // The inner scan stops at the first later twin.
                for (int j = i + 1; j < Point.Count && !laterTwin; j++)
                    laterTwin = Point[i].Equal(Point[j], prec);
                if (!laterTwin) kept.Add(Point[i]);
            }
            Point = kept;
        }

        /// <summary>Collapses runs of adjacent coincident points into one.</summary>
        public void RemoveDuplicatesOrdered(double prec = FloatPrecision)
        {
            // Each point is compared only with the last point kept, not the whole list. A, A′, B,
            // A″ becomes A, B, A″, and points drifting within prec of the kept one collapse into
            // it.
            var kept = new List<Pt>();
            foreach (Pt p in Point)
                if (kept.Count == 0 || !kept[kept.Count - 1].Equal(p, prec)) kept.Add(p);
            Point = kept;
        }

        // ── Sorting ──────────────────────────────────────────────────────

        /// <summary>Sorts by distance from (x, y), by X, by Y or by polar angle around (x, y).</summary>
        public void SortByDistFromRefPoint(double x, double y, bool reverse = false,
            SortCoordsOption option = SortCoordsOption.DistFromRefPt)
        {
            Func<Pt, double> key;
            switch (option)
            {
                case SortCoordsOption.X: key = p => p.x; break;
                case SortCoordsOption.Y: key = p => p.y; break;
                case SortCoordsOption.PolarAngle:
                    // Atan2 lies in (-π, π]; adding 2π to negatives maps the key to [0, 2π). East
                    // of the reference sorts first and the order runs counterclockwise; a point
                    // straight below gets 3π/2.
                    key = p => { double a = Math.Atan2(p.y - y, p.x - x); return a < 0 ? a + 2 * Math.PI : a; };
                    break;
                // The default also catches any other option value, such as ExtensionAlongLine,
                // which here sorts by distance.
                default: key = p => Math.Sqrt((p.x - x) * (p.x - x) + (p.y - y) * (p.y - y)); break;
            }
            // OrderBy and OrderByDescending are stable, so ties keep their current relative order.
            Point = (reverse ? Point.OrderByDescending(key) : Point.OrderBy(key)).ToList();
        }

        /// <summary>
        /// Sorts by a parameter of the evaluation <paramref name="pocIndex"/> of each point
        /// (<see cref="SortCoordsOption.ExtensionAlongLine"/> or <see cref="SortCoordsOption.ExtensionToLine"/>).
        /// Points without that evaluation go last.
        /// </summary>
        /// <param name="signed">ExtensionToLine: use the signed distance.</param>
        /// <param name="breakTiesBySegment">Equal keys are ordered by <see cref="PointParamsOnCurve.FoundAtSegment"/>.</param>
        public void SortByPointOnCurveParameter(int pocIndex, SortCoordsOption option, bool reverse = false,
            bool signed = false, bool breakTiesBySegment = true)
        {
            // The key reads the evaluation at pocIndex from each point on every comparison the
            // sort needs.
            double Key(Pt p)
            {
                PointParamsOnCurve poc = p.ParametersOnCurveAt(pocIndex);
                // A point without that evaluation gets MaxValue ascending and MinValue descending,
                // so it ends up last in both directions.
                if (poc == null) return reverse ? double.MinValue : double.MaxValue;
                // Only ExtensionToLine uses a distance to the line; every other option sorts by
                // ExtensionAlongLine.
                if (option == SortCoordsOption.ExtensionToLine)
                    return signed ? poc.ExtensionToLineSigned : poc.ExtensionToLine;
                return poc.ExtensionAlongLine;
            }
            // Points without the evaluation tie-break as int.MaxValue. The tie-break is always
            // ascending, even when reverse is true.
            int Seg(Pt p) => p.ParametersOnCurveAt(pocIndex)?.FoundAtSegment ?? int.MaxValue;

            var ordered = reverse ? Point.OrderByDescending(Key) : Point.OrderBy(Key);
            // ThenBy only reorders points whose primary keys are exactly equal.
            if (breakTiesBySegment) ordered = ordered.ThenBy(Seg);
            Point = ordered.ToList();
        }

        // ── Geometry ─────────────────────────────────────────────────────

        /// <summary>Mean of the coordinates; null when empty.</summary>
        public Pt Centroid()
        {
            // The guard is required because Average throws on an empty sequence.
            if (Point.Count == 0) return null;
            // z is averaged too, though BoundingBox ignores z.
            return new Pt(Point.Average(p => p.x), Point.Average(p => p.y), Point.Average(p => p.z));
        }

        public Points TranslateXYAll(double dx, double dy)
        {
            // The transforms change the contained points in place and return this for chaining.
            // Points shared with another collection, for example through ToPointsInterval, move
            // there as well.
            foreach (Pt p in Point) p.TranslateXY(dx, dy);
            return this;
        }

        public Points RotateAll(double angle, Pt origin)
        {
            foreach (Pt p in Point) p.Rotate(angle, origin);
            return this;
        }

        public Points ScaleAll(double scaleX, double scaleY, Pt reference)
        {
            foreach (Pt p in Point) p.Scale(scaleX, scaleY, reference);
            return this;
        }

        public Points StandUpXAll(double angle, Pt origin)
        {
            foreach (Pt p in Point) p.StandUpX(angle, origin);
            return this;
        }

        /// <summary>Corners (minX, minY) and (maxX, maxY); false when empty.</summary>
        public bool BoundingBox(out Pt minCorner, out Pt maxCorner)
        {
            minCorner = null; maxCorner = null;
            if (Point.Count == 0) return false;
            // Minimum and maximum are taken per axis separately, so the corners need not be points
            // of the list.
            minCorner = new Pt(Point.Min(p => p.x), Point.Min(p => p.y));
            maxCorner = new Pt(Point.Max(p => p.x), Point.Max(p => p.y));
            return true;
        }

        /// <summary>Bounding box as a closed 5-vertex rectangle; null when empty.</summary>
        public CurveElement BoundingBoxReal()
        {
            if (!BoundingBox(out Pt lo, out Pt hi)) return null;
            // The rectangle runs lo, (hi.x, lo.y), hi, (lo.x, hi.y) and back to lo; the repeated
            // fifth vertex closes it.
            var ce = new CurveElement();
            ce.AppendVertXYB(lo.x, lo.y);
            ce.AppendVertXYB(hi.x, lo.y);
            ce.AppendVertXYB(hi.x, hi.y);
            ce.AppendVertXYB(lo.x, hi.y);
            ce.AppendVertXYB(lo.x, lo.y);
            return ce;
        }

        /// <summary>The points from <paramref name="from"/> to <paramref name="to"/> (inclusive, clamped), same references.</summary>
        public Points ToPointsInterval(int from, int to)
        {
            var r = new Points();
            // Bounds are clamped, so with 5 points (-2, 9) gives indices 0..4, while from > to or
            // an empty list gives an empty result.
            int a = Math.Max(0, from), b = Math.Min(Point.Count - 1, to);
            // The same point instances are added, not clones, and the property bag is not carried
            // over.
            for (int i = a; i <= b; i++) r.Point.Add(Point[i]);
            return r;
        }

        /// <summary>Same count and coincident points in the same order.</summary>
        public bool IsEqualSet(Points other, double prec = FloatPrecision)
        {
            // The comparison is order-sensitive, so the same points in a different order are not
            // equal.
            if (other == null || other.Count != Count) return false;
            for (int i = 0; i < Count; i++)
                if (!Point[i].Equal(other.Point[i], prec)) return false;
            return true;
        }

        public bool Equal(Points other, double prec = FloatPrecision) => IsEqualSet(other, prec);

        /// <summary>Deep copy: points and properties.</summary>
        public Points Clone()
        {
            // The property dictionary is a new copy of the pairs, but object values inside it
            // remain shared with the source.
            var r = new Points { Properties = new Dictionary<string, object>(Properties ?? new Dictionary<string, object>()) };
            foreach (Pt p in Point) r.Point.Add(p.Clone());
            return r;
        }

        /// <summary>Appends one point per row (x, y[, z]).</summary>
        public Points FromArray(double[,] xyz)
        {
            if (xyz == null) return this;
            // Fewer than two columns add nothing. The third column becomes z, any further columns
            // are ignored, and two columns give z = 0.
            int cols = xyz.GetLength(1);
            if (cols < 2) return this;
            for (int i = 0; i < xyz.GetLength(0); i++)
                Point.Add(new Pt(xyz[i, 0], xyz[i, 1], cols >= 3 ? xyz[i, 2] : 0.0));
            return this;
        }

        /// <summary>Appends one point per (x, y, z) triple.</summary>
        public Points FromArrayFlat(double[] xyz)
        {
            if (xyz == null) return this;
            // The i + 2 < Length test drops a trailing one or two values; a length of 7 gives two
            // points.
            for (int i = 0; i + 2 < xyz.Length; i += 3)
                Point.Add(new Pt(xyz[i], xyz[i + 1], xyz[i + 2]));
            return this;
        }

        // ── CAP-JSON ─────────────────────────────────────────────────────

        /// <summary>Bare body {"Properties":{..},"Point":[{"Properties","CoordinateStyle","Coordinates","ParametersOnCurve"}]}.</summary>
        public string ToCapJson(bool formatted = true)
            => MapToCapJsonObject().ToString(formatted ? Formatting.Indented : Formatting.None);

        /// <summary>Reads the bare body or {"Geometry":[body]}, replacing the points. True when the shape is recognised.</summary>
        public bool FromCapJson(string json)
        {
            // Blank or unparsable text returns false before anything is cleared, so the existing
            // points stay.
            if (string.IsNullOrWhiteSpace(json)) return false;
            JObject root;
            try { root = JObject.Parse(json); } catch { return false; }

            JObject body = null;
            // Layouts are tried in order: a Point array at the root, then the first entry of a
            // Geometry array (later entries are ignored), then a Geometry object.
            if (root[K_POINT] is JArray) body = root;
            else if (root[K_PARENT] is JArray arr && arr.Count > 0 && arr[0] is JObject first) body = first;
            else if (root[K_PARENT] is JObject single) body = single;
            // The chosen body must itself hold a Point array, or the call returns false with the
            // current points untouched.
            if (body == null || !(body[K_POINT] is JArray)) return false;

            HydrateFromBody(body);
            return true;
        }

        internal JObject MapToCapJsonObject()
        {
            var pts = new JArray();
            foreach (Pt p in Point)
            {
                var o = new JObject();
                o[K_PROPERTIES] = WriteScalarProperties(p.Properties);
                // z is written only when it is non-zero, so (1, 2, 0) is stored as "xy" [1, 2] and
                // reads back with z = 0.
                o[K_COORDINATE_STYLE] = p.z != 0 ? V_XYZ : V_XY;
                o[K_COORDINATES] = p.z != 0 ? new JArray(p.x, p.y, p.z) : new JArray(p.x, p.y);
                // ParametersOnCurve is omitted for points with no evaluations.
                if (p.ParametersOnCurve.Count > 0)
                {
                    var pocs = new JArray();
                    foreach (PointParamsOnCurve poc in p.ParametersOnCurve)
                        pocs.Add(WritePoc(poc));
                    o[K_PARAMETERS_ON_CURVE] = pocs;
                }
                pts.Add(o);
            }
            // Collection-level properties go through the same scalar filter as each point's
            // properties.
            return new JObject { [K_PROPERTIES] = WriteScalarProperties(Properties), [K_POINT] = pts };
        }

        internal void HydrateFromBody(JObject body)
        {
            // The list is cleared and Properties replaced before reading, so nothing from the
            // previous content survives.
            Point.Clear();
            Properties = JsonHelpers.ReadProperties(body[K_PROPERTIES] as JObject);
            if (!(body[K_POINT] is JArray arr)) return;
            foreach (JToken t in arr)
            {
                // Entries that are not objects, or that have fewer than two coordinates, are
                // skipped. CoordinateStyle is not consulted, and the coordinate count alone
                // decides whether z is read.
                if (!(t is JObject o) || !(o[K_COORDINATES] is JArray c) || c.Count < 2) continue;
                var p = new Pt(c[0].Value<double>(), c[1].Value<double>(), c.Count >= 3 ? c[2].Value<double>() : 0.0);
                p.Properties = JsonHelpers.ReadProperties(o[K_PROPERTIES] as JObject);
                if (o[K_PARAMETERS_ON_CURVE] is JArray pocs)
                    foreach (JToken pt in pocs)
                        if (pt is JObject po) p.ParametersOnCurve.Add(ReadPoc(po));
                Point.Add(p);
            }
        }

        // Object-valued properties (e.g. the "ref_curve" back-reference) are not data: only JSON-able scalars are written.
        private static JObject WriteScalarProperties(Dictionary<string, object> props)
        {
            // The filter keeps null, JToken, string, primitive types (numbers, bool, char) and
            // decimal. Values of any other type, including enums and DateTime, are dropped.
            var scalars = new Dictionary<string, object>();
            if (props != null)
                foreach (var kv in props)
                    if (kv.Value == null || kv.Value is JToken || kv.Value is string || kv.Value.GetType().IsPrimitive || kv.Value is decimal)
                        scalars[kv.Key] = kv.Value;
            return JsonHelpers.WriteProperties(scalars);
        }

        /// <summary>
        /// Keys come from nameof, so renaming a field changes the JSON key that ReadPoc expects.
        /// AcquisitionMethod is stored as its enum name.
        /// </summary>
        private static JObject WritePoc(PointParamsOnCurve poc) => new JObject
        {
            [nameof(poc.FoundAtSegment)] = poc.FoundAtSegment,
            [nameof(poc.BulgeOnSegFound)] = poc.BulgeOnSegFound,
            [nameof(poc.ArcRadius)] = poc.ArcRadius,
            [nameof(poc.ArcInternalAngle)] = poc.ArcInternalAngle,
            [nameof(poc.ExtensionAlongLine)] = poc.ExtensionAlongLine,
            [nameof(poc.AngleAlongLine)] = poc.AngleAlongLine,
            [nameof(poc.ExtensionToLine)] = poc.ExtensionToLine,
            [nameof(poc.ExtensionToLineSigned)] = poc.ExtensionToLineSigned,
            [nameof(poc.OnVertex)] = poc.OnVertex,
            [nameof(poc.OnVtxAngleIncoming)] = poc.OnVtxAngleIncoming,
            [nameof(poc.OnVtxAngleUpcoming)] = poc.OnVtxAngleUpcoming,
            [nameof(poc.AcquisitionMethod)] = poc.AcquisitionMethod.ToString(),
            [nameof(poc.WasFound)] = poc.WasFound,
        };

        private static PointParamsOnCurve ReadPoc(JObject o)
        {
            // Each missing field gets a default: FoundAtSegment -1, booleans false, and numbers 0.
            var poc = new PointParamsOnCurve
            {
                FoundAtSegment = o.Value<int?>(nameof(PointParamsOnCurve.FoundAtSegment)) ?? -1,
                BulgeOnSegFound = o.Value<double?>(nameof(PointParamsOnCurve.BulgeOnSegFound)) ?? 0.0,
                ArcRadius = o.Value<double?>(nameof(PointParamsOnCurve.ArcRadius)) ?? 0.0,
                ArcInternalAngle = o.Value<double?>(nameof(PointParamsOnCurve.ArcInternalAngle)) ?? 0.0,
                ExtensionAlongLine = o.Value<double?>(nameof(PointParamsOnCurve.ExtensionAlongLine)) ?? 0.0,
                AngleAlongLine = o.Value<double?>(nameof(PointParamsOnCurve.AngleAlongLine)) ?? 0.0,
                ExtensionToLine = o.Value<double?>(nameof(PointParamsOnCurve.ExtensionToLine)) ?? 0.0,
                ExtensionToLineSigned = o.Value<double?>(nameof(PointParamsOnCurve.ExtensionToLineSigned)) ?? 0.0,
                OnVertex = o.Value<bool?>(nameof(PointParamsOnCurve.OnVertex)) ?? false,
                OnVtxAngleIncoming = o.Value<double?>(nameof(PointParamsOnCurve.OnVtxAngleIncoming)) ?? 0.0,
                OnVtxAngleUpcoming = o.Value<double?>(nameof(PointParamsOnCurve.OnVtxAngleUpcoming)) ?? 0.0,
                WasFound = o.Value<bool?>(nameof(PointParamsOnCurve.WasFound)) ?? false,
            };
            // A missing or unrecognised name makes Enum.TryParse fail, leaving AcquisitionMethod
            // as the new object had it.
            if (Enum.TryParse(o.Value<string>(nameof(PointParamsOnCurve.AcquisitionMethod)), out AcquisitionMethod m))
                poc.AcquisitionMethod = m;
            return poc;
        }
    }
}
