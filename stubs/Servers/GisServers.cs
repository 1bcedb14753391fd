// Stand-in for the map web services the GIS commands call, evaluated on small stored data under <files>/gis/:
//   /overpass/interpreter      Overpass API: way / way["highway"] / way["building"] with a (s,w,n,e) or
//                              (around:r,lat,lon,...: within r metres of that polyline) filter, evaluated against osm.json; answers the ways and their nodes
//   /arcgis/<layer>/query      ArcGIS REST feature query on <layer>.json (esri JSON): where "1=1" or "FIELD='value'",
//                              envelope intersection, resultOffset/resultRecordCount, outFields, returnGeometry
//   /bngb/<term>/nomesgeograficos   IBGE BNGB name search over bngb.json (accent- and case-insensitive substring)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.Servers
{
    public static class GisServers
    {
        private static JObject Load(string name) => JObject.Parse(File.ReadAllText(Path.Combine(FileServer.Root, "gis", name + ".json")));

        public static (int, string) Overpass(HttpListenerRequest request, string service)
        {
            string query = request.QueryString["data"];
            if (query == null && request.HasEntityBody)
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    query = WebUtility.UrlDecode(reader.ReadToEnd().Split('&').Select(p => p.Split(new[] { '=' }, 2))
                        .FirstOrDefault(p => p[0] == "data")?.ElementAtOrDefault(1) ?? "");
            var osm = Load("osm");
            var nodes = osm["elements"].Where(e => (string)e["type"] == "node").ToDictionary(e => (long)e["id"]);
            var ways = new List<JToken>();
            // Only way statements with no tag filter or one key-only filter such as ["highway"]
            // are read; node and relation statements and key=value filters are skipped, whereas
            // the Overpass API evaluates them.
            foreach (Match m in Regex.Matches(query ?? "", @"way(\[""(\w+)""\])?\(([^)]*)\)"))
            {
                string tag = m.Groups[2].Value;
                Func<double, double, bool> inside = Filter(m.Groups[3].Value);
                foreach (var w in osm["elements"].Where(e => (string)e["type"] == "way"))
                    if ((tag == "" || w["tags"]?[tag] != null) && !ways.Contains(w)
                        && w["nodes"].Any(id => nodes.TryGetValue((long)id, out var n) && inside((double)n["lat"], (double)n["lon"])))
                        ways.Add(w);
            }
            var used = ways.SelectMany(w => w["nodes"].Select(id => (long)id)).Distinct().Where(nodes.ContainsKey).Select(id => nodes[id]);
            // The answer is always JSON with the matched ways followed by their nodes, whatever
            // the query's out statements ask for.
            return (200, new JObject { ["elements"] = new JArray(ways.Concat(used)) }.ToString(Formatting.None));
        }

        /// <summary>"s,w,n,e" or "around:r,lat,lon,lat,lon,..." as a lat/lon test.</summary>
        private static Func<double, double, bool> Filter(string f)
        {
            bool around = f.StartsWith("around:");
            double[] v = f.Substring(around ? 7 : 0).Split(',').Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
            if (!around) return (lat, lon) => lat >= v[0] && lat <= v[2] && lon >= v[1] && lon <= v[3];
            return (lat, lon) =>       // distance to the polyline through the points, in metres (local flat approximation)
            {
                double k = 111320 * Math.Cos(lat * Math.PI / 180);
                for (int i = 1; i + 1 < v.Length; i += 2)
                {
                    int j = i + 2 < v.Length ? i + 2 : i;
                    double ax = (v[i + 1] - lon) * k, ay = (v[i] - lat) * 110574, bx = (v[j + 1] - lon) * k, by = (v[j] - lat) * 110574;
                    double dx = bx - ax, dy = by - ay, len = dx * dx + dy * dy;
                    double t = len == 0 ? 0 : Math.Max(0, Math.Min(1, -(ax * dx + ay * dy) / len));
                    double px = ax + t * dx, py = ay + t * dy;
                    if (px * px + py * py <= v[0] * v[0]) return true;
                }
                return false;
            };
        }

        public static (int, string) ArcGis(HttpListenerRequest request, string service)
        {
            string[] parts = service.Trim('/').Split('/');
            if (parts.Length < 2 || parts[parts.Length - 1] != "query") return (404, "{\"error\":{\"code\":404,\"message\":\"unknown service\"}}");
            var q = request.QueryString;
            var features = Load(parts[0])["features"].AsEnumerable();
            string where = (q["where"] ?? "1=1").Trim();
            if (where != "1=1")
            {
                // Any where clause other than 1=1 or a single FIELD='value' equality gets a 400
                // here, whereas ArcGIS accepts general SQL clauses.
                var m = Regex.Match(where, @"^(\w+)\s*=\s*'((?:[^']|'')*)'$");
                if (!m.Success) return (400, "{\"error\":{\"code\":400,\"message\":\"unsupported where\"}}");
                string field = m.Groups[1].Value, value = m.Groups[2].Value.Replace("''", "'");
                features = features.Where(f => string.Equals((string)f["attributes"]?[field], value, StringComparison.OrdinalIgnoreCase));
            }
            if (q["geometry"] != null)
            {
                double[] env = q["geometry"].Split(',').Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
                features = features.Where(f =>
                {
                    // A feature passes when the bounding box of its rings overlaps the envelope,
                    // so a polygon whose box touches the envelope while its shape does not is
                    // still returned; geometryType and spatialRel are ignored, whereas ArcGIS
                    // tests the geometry itself.
                    var xy = f["geometry"]["rings"].SelectMany(r => r).Select(p => new[] { (double)p[0], (double)p[1] }).ToList();
                    return xy.Min(p => p[0]) <= env[2] && xy.Max(p => p[0]) >= env[0] && xy.Min(p => p[1]) <= env[3] && xy.Max(p => p[1]) >= env[1];
                });
            }
            int offset = int.TryParse(q["resultOffset"], out int o) ? o : 0;
            features = features.Skip(offset);
            if (int.TryParse(q["resultRecordCount"], out int count) && count > 0) features = features.Take(count);
            string[] fields = (q["outFields"] ?? "*").Split(',');
            var outFeatures = new JArray(features.Select(f =>
            {
                var attrs = new JObject(((JObject)f["attributes"]).Properties().Where(p => fields.Contains("*") || fields.Contains(p.Name)));
                var feature = new JObject { ["attributes"] = attrs };
                if (q["returnGeometry"] != "false") feature["geometry"] = f["geometry"];
                return feature;
            }));
            return (200, new JObject { ["features"] = outFeatures }.ToString(Formatting.None));
        }

        public static (int, string) Bngb(HttpListenerRequest request, string service)
        {
            string[] parts = service.Trim('/').Split('/');
            if (parts.Length != 2 || parts[1] != "nomesgeograficos") return (404, "unknown service");
            string term = Fold(Uri.UnescapeDataString(parts[0]));
            var found = Load("bngb")["features"].Where(f => Fold((string)f["properties"]["nomeGeografico"]).Contains(term));
            return (200, new JObject { ["type"] = "FeatureCollection", ["features"] = new JArray(found) }.ToString(Formatting.None));
        }

        private static string Fold(string s) =>
            new string((s ?? "").Normalize(NormalizationForm.FormD).Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark).ToArray()).ToLowerInvariant();
    }
}
