using System.Globalization;
using System.Net;
using System.Text;
using Geometry;
using Newtonsoft.Json.Linq;

namespace ElbeRel.Gis
{
    /// <summary>ArcGIS REST feature queries: the /query URL, WHERE quoting, the HTTP fetch and UTM-zone helpers.</summary>
    public static class EsriFeatureQuery
    {
        /// <summary>The layer's /query URL asking WGS84 esri-JSON; an envelope (lon/lat) and paging when given.</summary>
        public static string BuildQueryUrl(string layerUrl, string where, string outFields = "*",
            double? xmin = null, double? ymin = null, double? xmax = null, double? ymax = null,
            int resultRecordCount = 0, int resultOffset = 0, bool returnGeometry = true)
        {
            var sb = new StringBuilder(layerUrl.TrimEnd('/'));
            sb.Append("/query?where=").Append(Uri.EscapeDataString(where ?? "1=1"));
            sb.Append("&outFields=").Append(Uri.EscapeDataString(outFields ?? "*"));
            sb.Append("&returnGeometry=").Append(returnGeometry ? "true" : "false");
            if (xmin.HasValue && ymin.HasValue && xmax.HasValue && ymax.HasValue)
            {
                string env = string.Join(",", F(xmin.Value), F(ymin.Value), F(xmax.Value), F(ymax.Value));
                sb.Append("&geometry=").Append(Uri.EscapeDataString(env));
                sb.Append("&geometryType=esriGeometryEnvelope&spatialRel=esriSpatialRelIntersects&inSR=4326");
            }
            if (resultRecordCount > 0) sb.Append("&resultRecordCount=").Append(resultRecordCount);
            if (resultOffset > 0) sb.Append("&resultOffset=").Append(resultOffset);
            sb.Append("&outSR=4326&f=json");
            return sb.ToString();
        }

        /// <summary>A SQL string literal: quotes around, inner apostrophes doubled.</summary>
        public static string SqlQuote(string value) => "'" + (value ?? "").Replace("'", "''") + "'";

        public static int UtmZoneFromLongitude(double lon) => (int)Math.Floor((lon + 180.0) / 6.0) + 1;

        public static string CsStringFromLongitude(double lon) => "UTM-" + UtmZoneFromLongitude(lon);

        /// <summary>The UTM zones of the curves' bounding-box centres, ascending.</summary>
        public static List<int> DetectZones(MultiCurve set)
        {
            var zones = new SortedSet<int>();
            foreach (var curve in set.Curves)
            {
                double min = double.MaxValue, max = double.MinValue;
                foreach (var ce in curve.CurveElements)
                    foreach (var v in ce.Vertices) { min = Math.Min(min, v.X); max = Math.Max(max, v.X); }
                if (max >= min) zones.Add(UtmZoneFromLongitude((min + max) / 2));
            }
            return zones.ToList();
        }

        /// <summary>The given attribute of the first feature of a query response; "" when absent or unreadable.</summary>
        public static string ParseFirstAttribute(string json, string field)
        {
            try
            {
                var token = JObject.Parse(json)["features"]?.FirstOrDefault()?["attributes"]?[field];
                return token == null || token.Type == JTokenType.Null ? "" : Convert.ToString(((JValue)token).Value, CultureInfo.InvariantCulture);
            }
            catch { return ""; }
        }

        /// <summary>GETs the URL as UTF-8 text; throws on a failed request.</summary>
        public static string Fetch(string url, int timeoutMs)
        {
            using (var client = new HttpClient { Timeout = TimeSpan.FromMilliseconds(timeoutMs) })
            {
                var response = client.GetAsync(url).GetAwaiter().GetResult();
                response.EnsureSuccessStatusCode();
                return Encoding.UTF8.GetString(response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult());
            }
        }

        private static string F(double v) => v.ToString("R", CultureInfo.InvariantCulture);
    }
}
