/*
 * Holds a list of Curve objects plus a property bag, loads them from ESRI JSON, GeoJSON or CAP
 * JSON, and writes them back as CAP JSON. ESRI items are parsed by Curve.FromEsriJsonItem. GeoJSON
 * is walked here: each geometry is dispatched by type to AddLinear, which builds one Curve, or to
 * AddPoint, which fills a separate Points collection. The ESRI and GeoJSON loaders add to Curves
 * and return how many items they added, while FromCapJson calls Reset first, which also empties
 * Properties. Malformed JSON makes the loaders return 0 or false instead of throwing.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Geometry
{
    public class MultiCurve : ICurve, IGeometry
    {
        /// <summary>
        /// These keys name the top-level array in CAP JSON. "Geometry" is also the key inside each
        /// Curve's own CAP object, which MapToCapJsonObject unwraps.
        /// </summary>
        internal const string K_MULTI_CURVE = "MultiCurve";
        internal const string K_GEOMETRY = "Geometry";

        // ESRI JSON (ArcGIS REST query, f=json):
        //   { "features": [ { "geometry": { "paths": [ [ [x, y], ... ], ... ] }, "attributes": { ... } }, ... ] }
        //   A "geometries" array is accepted in place of "features".
        //   Without either array the root itself is read as a single item.
        //   Every item that yields a non-empty Curve is added (after the Curves held, unless append is false);
        //   returns the number of Curves added.
        public int FromEsriJsonFeatures(string json, bool addFeaturesAttributesAsProperties = true, bool append = true)
        {
            // Clearing happens before parsing, so with append false even malformed json leaves
            // Curves empty.
            if (!append) Curves.Clear();
            JObject root;
            try
            {
                root = JObject.Parse(json);
            }
            catch (JsonException)
            {
                return 0;
            }

            // "features" takes priority; "geometries" is used only when "features" is missing or
            // not an array.
            JArray features = root["features"] as JArray ?? root["geometries"] as JArray;
            int added = 0;
            if (features == null)
            {
                // Single feature or a bare geometry.
                Curve single = new Curve();
                // An item is kept only when parsing succeeds and yields at least one element, so
                // an empty paths array adds nothing.
                if (single.FromEsriJsonItem(root, addFeaturesAttributesAsProperties) && single.Count > 0)
                {
                    AddCurve(single);
                    added++;
                }
                return added;
            }

            foreach (JToken tok in features)
            {
                // Entries that are not objects, such as nulls or numbers, are skipped and not
                // counted.
                if (!(tok is JObject feat)) { continue; }

                Curve c = new Curve();
                if (c.FromEsriJsonItem(feat, addFeaturesAttributesAsProperties) && c.Count > 0)
                {
                    AddCurve(c);
                    added++;
                }
            }
            return added;
        }

        // GeoJSON / RFC 7946:
        //   { "type": "FeatureCollection", "features": [
        //       { "type": "Feature", "geometry": { "type": "LineString", "coordinates": [ [x,y], ... ] },
        //         "properties": { ... } }, ... ] }
        //   Also accepted: a single "Feature", a bare geometry ({ "type": "Polygon", ... }) and
        //   MultiLineString / MultiPolygon / GeometryCollection.
        //   Position order is X then Y = (longitude, latitude); no transform is applied.
        //   Polygon: exterior and interior rings become the elements of one Curve.
        //   MultiPolygon: the rings of all polygons are merged into one Curve.
        //   pointsOut!=null ⇒ Point geometry (and each MultiPoint position) is added to it.
        public int FromGeoJson(string json, Points pointsOut = null)
        {
            JObject root;
            try
            {
                root = JObject.Parse(json);
            }
            catch (JsonException)
            {
                return 0;
            }

            // A missing "type" gives null, which falls through to AddGeoJsonGeometry and returns 0
            // unless the root has a recognised geometry type.
            string type = root["type"]?.ToString();
            if (type == "FeatureCollection")
            {
                int added = 0;
                if (root["features"] is JArray features)
                {
                    foreach (JToken f in features)
                    {
                        // The total counts Curves and points added, not features. For example, one
                        // LineString feature plus one MultiPoint of three positions returns 1 + 3
                        // = 4 when pointsOut is given.
                        if (f is JObject feat) added += AddGeoJsonFeature(feat, pointsOut);
                    }
                }
                return added;
            }
            if (type == "Feature") return AddGeoJsonFeature(root, pointsOut);
            return AddGeoJsonGeometry(root, null, pointsOut);
        }

        private int AddGeoJsonFeature(JObject feature, Points pointsOut)
        {
            JObject geometry = feature["geometry"] as JObject;
            // A Feature whose geometry is null or not an object contributes nothing.
            if (geometry == null) return 0;
            JObject properties = feature["properties"] as JObject;
            return AddGeoJsonGeometry(geometry, properties, pointsOut);
        }

        private int AddGeoJsonGeometry(JObject geometry, JObject properties, Points pointsOut)
        {
            string gType = geometry["type"]?.ToString();
            JToken coords = geometry["coordinates"];

            switch (gType)
            {
                case "LineString":
                    // LineString coordinates are a single list of positions, so they are wrapped
                    // in an array to take the same shape as a one-line MultiLineString.
                    return AddLinear(new JArray { coords }, properties);
                case "MultiLineString":
                case "Polygon":
                    // Polygon rings and MultiLineString lines are both arrays of position lists,
                    // so both go to AddLinear unchanged.
                    return AddLinear(coords as JArray, properties);
                case "MultiPolygon":
                    // Flattening turns [[ring,...],[ring,...]] into [ring,...]. Two polygons that
                    // each have one hole therefore give one Curve of four elements.
                    JArray flat = new JArray();
                    if (coords is JArray polys)
                    {
                        foreach (JToken poly in polys)
                        {
                            if (poly is JArray rings)
                            {
                                foreach (JToken ring in rings) flat.Add(ring);
                            }
                        }
                    }
                    return AddLinear(flat, properties);
                case "Point":
                    return AddPoint(coords as JArray, properties, pointsOut);
                case "MultiPoint":
                    int n = 0;
                    if (coords is JArray pts)
                    {
                        foreach (JToken p in pts) n += AddPoint(p as JArray, properties, pointsOut);
                    }
                    return n;
                case "GeometryCollection":
                    int total = 0;
                    if (geometry["geometries"] is JArray geoms)
                    {
                        foreach (JToken g in geoms)
                        {
                            // Recursion passes the same properties to every member, so nested
                            // collections are also handled and each member carries the feature's
                            // properties.
                            if (g is JObject go) total += AddGeoJsonGeometry(go, properties, pointsOut);
                        }
                    }
                    return total;
                default:
                    return 0;
            }
        }

        private static int AddPoint(JArray coords, JObject properties, Points pointsOut)
        {
            // Points are ignored when pointsOut is null. A third (Z) value in a position is not
            // read; only X and Y are kept.
            if (pointsOut == null || coords == null || coords.Count < 2) return 0;
            Point p = new Point(coords[0].Value<double>(), coords[1].Value<double>());
            CopyProperties(properties, p.Properties);
            pointsOut.Add(p, -1);
            return 1;
        }

        // One CurveElement per line; every coordinate pair kept as a vertex with zero bulge,
        // point order preserved. Multi-line inputs merge into one Curve.
        private int AddLinear(JArray paths, JObject properties)
        {
            if (paths == null) return 0;
            Curve curve = new Curve();

            foreach (JToken pt in paths)
            {
                // Entries that are not arrays are skipped. Positions with fewer than two values
                // are skipped without ending the line.
                if (!(pt is JArray pair)) continue;

                CurveElement el = new CurveElement();
                foreach (JToken p in pair)
                {
                    if (!(p is JArray xy) || xy.Count < 2) continue;
                    el.AppendVertXYB(xy[0].Value<double>(), xy[1].Value<double>(), 0);
                }
                // A line with no valid position is dropped. If no line remains, no Curve is added
                // and 0 is returned.
                if (el.Vertices.Count > 0) curve.AddCurveElement(el);
            }

            if (curve.Count == 0) return 0;

            // One Curve receives the properties however many lines it holds, so the return value
            // is 0 or 1.
            CopyProperties(properties, curve.Properties);
            AddCurve(curve);
            return 1;
        }

        private static void CopyProperties(JObject properties, Dictionary<string, object> target)
        {
            if (properties == null) return;
            foreach (JProperty prop in properties.Properties())
            {
                // Only scalar values are copied; nested objects, arrays and JSON nulls are
                // skipped. An existing key in target is overwritten.
                if (!(prop.Value is JValue val)) continue;
                if (val.Value == null) continue;
                target[prop.Name] = val.Value;
            }
        }

        public void AddCurve(Curve cv)
        {
            if (cv != null)
            {
                Curves.Add(cv);
            }
        }

        public List<Curve> Curves { get; set; } = new List<Curve>();
        public Dictionary<string, object> Properties { get; set; } = new Dictionary<string, object>();

        public int Count
        {
            get
            {
                return Curves.Count;
            }
        }

        public void Reset()
        {
            Curves.Clear();
            Properties.Clear();
        }

        public string ToCapJson(bool formatted = true)
        {
            JObject root = MapToCapJsonObject();
            return root.ToString(formatted ? Formatting.Indented : Formatting.None);
        }

        public bool ToCapJsonFile(string path, bool formatted = true)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return false;
            }
            try
            {
                // Any write error, such as a missing directory, gives false with no further
                // detail.
                File.WriteAllText(path, ToCapJson(formatted));
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>Reads CAP JSON (a "MultiCurve" or "Geometry" array), replacing Curves.</summary>
        public bool FromCapJson(string json, int elementIndex1Based = 0, bool detectLegacy = true)
        {
            if (string.IsNullOrWhiteSpace(json)) { return false; }

            JObject root;
            try
            {
                root = JObject.Parse(json);
            }
            catch
            {
                return false;
            }

            JArray arr = null;
            // "MultiCurve" wins when both keys exist. "Geometry" is read only when detectLegacy is
            // true.
            if (root[K_MULTI_CURVE] is JArray mc) arr = mc;
            else if (detectLegacy && root[K_GEOMETRY] is JArray g) arr = g;
            if (arr == null) return false;

            // Reset runs only after a usable array is found, so a failed parse or a missing key
            // leaves the current Curves and Properties untouched.
            Reset();
            int idx = 0;
            foreach (var tok in arr)
            {
                idx++;
                // idx counts every entry, including non-objects, so elementIndex1Based is a
                // position in the array. With three entries and index 2, only the second is
                // loaded; 0 or less loads all of them.
                if (elementIndex1Based > 0 && idx != elementIndex1Based) continue;
                if (!(tok is JObject featObj)) continue;
                var c = new Curve();
                c.HydrateFromBody(featObj, 0);
                // Curves with no elements are dropped, so the result is true only if at least one
                // loaded curve has elements.
                if (c.CurveElements.Count > 0) Curves.Add(c);
            }
            return Curves.Count > 0;
        }

        public bool FromCapJsonFile(string path, int elementIndex1Based = 0, bool detectLegacy = true)
        {
            // A missing file returns false before any read. Read errors are caught here, and parse
            // errors are already turned into false by FromCapJson.
            if (string.IsNullOrWhiteSpace(path) || !File.Exists(path)) return false;
            try
            {
                return FromCapJson(File.ReadAllText(path), elementIndex1Based, detectLegacy);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Each Curve serializes as {"Geometry":[feature]}, and only that first feature is taken.
        /// Curves whose array is missing or empty are left out, so the output can hold fewer
        /// entries than Curves. The result is the "MultiCurve" array that FromCapJson reads back.
        /// </summary>
        internal JObject MapToCapJsonObject()
        {
            JArray features = new JArray();
            foreach (Curve cv in Curves)
            {
                JObject single = cv.MapToCapJsonObject();
                if (single[K_GEOMETRY] is JArray g && g.Count > 0 && g[0] is JObject featObj)
                {
                    features.Add(featObj);
                }
            }
            return new JObject { [K_MULTI_CURVE] = features };
        }
    }
}
