/*
 * Builds an Overpass QL query for OpenStreetMap ways inside a filter, posts it to the configured
 * server and turns the OSM-JSON answer into a GeoJSON FeatureCollection of LineStrings.
 * FetchToGeoJson drives the whole path: BuildQuery makes the text, the POST sends it as the form
 * field "data", and OsmJsonToGeoJson resolves each way's node ids into lon/lat pairs. LayerFor
 * maps a way's tags to a layer name, using Clean to make the tag value upper-case with
 * underscores.
 */
using System.Globalization;
using System.Text;
using ElbeRel.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ElbeRel.Gis
{
    /// <summary>OpenStreetMap ways through the Overpass API (setting Gis.OverpassUrl): the query text, the
    /// OSM-JSON to GeoJSON conversion and the layer a way's tags give.</summary>
    public static class OverpassQuery
    {
        /// <summary>
        /// The preference is read on every access, so a changed server address applies from the
        /// next fetch on.
        /// </summary>
        public static string ServiceUrl => UserPreferences.Read("Gis.OverpassUrl", "https://overpass-api.de/api/interpreter");

        /// <summary>The query for a filter ("s,w,n,e" or "around:r,lat,lon,..."); nothing chosen means all ways.</summary>
        public static string BuildQuery(string filter, bool linesAll, bool roadsOnly, bool buildings)
        {
            var sb = new StringBuilder("[out:json];(");
            // With neither roadsOnly nor buildings set, all ways are asked for. With both set, two
            // way statements form a union. Example: filter "s,w,n,e" with roadsOnly alone gives
            // [out:json];(way["highway"](s,w,n,e););out body;>;out skel qt;
            if (linesAll || (!roadsOnly && !buildings)) sb.Append("way(").Append(filter).Append(");");
            else
            {
                if (roadsOnly) sb.Append("way[\"highway\"](").Append(filter).Append(");");
                if (buildings) sb.Append("way[\"building\"](").Append(filter).Append(");");
            }
            // "out body" returns the ways with their tags, ">" recurses down to their nodes, and
            // "out skel qt" returns those nodes with coordinates only. Without the nodes,
            // OsmJsonToGeoJson could place no vertex.
            return sb.Append(");out body;>;out skel qt;").ToString();
        }

        /// <summary>Ways become LineString features with their tags as properties; "" on garbage or no ways.</summary>
        public static string OsmJsonToGeoJson(string osmJson)
        {
            try
            {
                // A missing "elements" array makes the foreach below throw, and the catch turns
                // that into "".
                var elements = (JArray)JObject.Parse(osmJson)["elements"];
                // The first pass indexes every node's [lon, lat] by id, so ways resolve their
                // references whatever order the elements arrive in.
                var nodes = new Dictionary<long, double[]>();
                foreach (var e in elements)
                    if ((string)e["type"] == "node") nodes[(long)e["id"]] = new[] { (double)e["lon"], (double)e["lat"] };
                var features = new JArray();
                foreach (var e in elements)
                {
                    if ((string)e["type"] != "way") continue;
                    var coords = new JArray();
                    // Node ids with no node in the answer are skipped, so a way can come out with
                    // fewer vertices than it lists.
                    foreach (var id in (JArray)e["nodes"] ?? new JArray())
                        if (nodes.TryGetValue((long)id, out var ll)) coords.Add(new JArray(ll[0], ll[1]));
                    // Fewer than two resolved points cannot form a LineString, so such a way is
                    // dropped rather than emitted.
                    if (coords.Count < 2) continue;
                    features.Add(new JObject
                    {
                        ["type"] = "Feature",
                        ["properties"] = e["tags"] ?? new JObject(),
                        ["geometry"] = new JObject { ["type"] = "LineString", ["coordinates"] = coords },
                    });
                }
                return features.Count == 0 ? "" : new JObject { ["type"] = "FeatureCollection", ["features"] = features }.ToString(Formatting.None);
            }
            catch { return ""; }
        }

        /// <summary>GIS_HIGHWAY_&lt;kind&gt;, GIS_BUILDING, GIS_WATERWAY_&lt;kind&gt; or GIS_OSM.</summary>
        public static string LayerFor(IDictionary<string, object> tags)
        {
            // Order decides: a way tagged with both highway and building gets the highway layer.
            // Only the key matters for building, never its value. Example: highway=residential
            // gives GIS_HIGHWAY_RESIDENTIAL.
            if (tags != null && tags.TryGetValue("highway", out var hw) && hw != null) return "GIS_HIGHWAY_" + Clean(hw);
            if (tags != null && tags.ContainsKey("building")) return "GIS_BUILDING";
            if (tags != null && tags.TryGetValue("waterway", out var ww) && ww != null) return "GIS_WATERWAY_" + Clean(ww);
            return "GIS_OSM";
        }

        /// <summary>Posts the query to the Overpass server and converts the answer.</summary>
        public static string FetchToGeoJson(string filter, bool linesAll, bool roadsOnly, bool buildings, int timeoutMs)
        {
            using (var client = new HttpClient { Timeout = TimeSpan.FromMilliseconds(timeoutMs) })
            {
                var body = new FormUrlEncodedContent(new[] { new KeyValuePair<string, string>("data", BuildQuery(filter, linesAll, roadsOnly, buildings)) });
                // A non-2xx status, a timeout or a network error throws to the caller, while an
                // unreadable body only yields "".
                var response = client.PostAsync(ServiceUrl, body).GetAwaiter().GetResult();
                response.EnsureSuccessStatusCode();
                return OsmJsonToGeoJson(Encoding.UTF8.GetString(response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult()));
            }
        }

        /// <summary>
        /// Example: "motorway_link" becomes "MOTORWAY_LINK" and "primary road" becomes
        /// "PRIMARY_ROAD", which keeps layer names free of spaces and punctuation.
        /// </summary>
        private static string Clean(object v) =>
            new string(Convert.ToString(v, CultureInfo.InvariantCulture).ToUpperInvariant().Select(c => char.IsLetterOrDigit(c) ? c : '_').ToArray());
    }
}
