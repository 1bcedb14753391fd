/*
 * Builds map, street-view and static-image URLs and a one-point KML from latitude and longitude,
 * and parses coordinates back out of map URLs. It also turns a view size in metres into a map zoom
 * level, and a zoom level into a raster overlay scale. All numbers are written and read with
 * invariant culture, so a comma-decimal locale never leaks into the URLs.
 */
using System;
using System.Globalization;
namespace ElbeRel.Core.Geo
{
    /// <summary>
    /// Deep-link/servizi geografici.
    /// </summary>
    public static class GeoLinks
    {
        /// <summary>
        /// This key is appended by the static-map and street-view image URLs when the caller passes
        /// none.
        /// </summary>
        public const string GoogleApiKey = "YOUR_GOOGLE_API_KEY";

        public static string MapsBrowserUrl(double lat, double lon, int zoom) =>
            "https://www.google.com/maps/@" + Num(lat) + "," + Num(lon) + "," + zoom + "z";

        /// <summary>
        /// Coordinates go into cbll as lat,lon, with an empty query.
        /// </summary>
        public static string StreetViewBrowserUrl(double lat, double lon) =>
            "http://maps.google.com/maps?q=&layer=c&cbll=" + Num(lat) + "," + Num(lon);

        /// <summary>
        /// Centre coordinates always have eight decimals, e.g. 45.5 becomes "45.50000000"; size and
        /// maptype are inserted as given, such as "640x640".
        /// </summary>
        public static string StaticMapUrl(double lat, double lon, int zoom,
            string size, string maptype, string key = GoogleApiKey) =>
            "https://maps.googleapis.com/maps/api/staticmap?center=" +
            Num8(lat) + "," + Num8(lon) + "&zoom=" + zoom + "&size=" + size +
            "&maptype=" + maptype + "&key=" + key;

        public static string StreetViewImageUrl(double lat, double lon, double heading,
            string size = "600x400", string key = GoogleApiKey) =>
            "https://maps.googleapis.com/maps/api/streetview?size=" + size +
            "&location=" + Num(lat) + "," + Num(lon) + "&heading=" + Num(heading) +
            "&pitch=-0.76&key=" + key;

        /// <summary>Estrae lat/lon dall'URL @lat,lon (Google). false se non riconosciuto.</summary>
        public static bool TryParseGMapsUrl(string url, out double lat, out double lon,
            out bool wasStreetView)
        {
            lat = 0; lon = 0; wasStreetView = false;
            if (string.IsNullOrEmpty(url))
                return false;
            if (url.IndexOf("/www.google", StringComparison.OrdinalIgnoreCase) < 0
                && url.IndexOf("/maps/", StringComparison.OrdinalIgnoreCase) < 0
                && url.IndexOf('@') < 0)
                return false;
            // Coordinates come from the first two comma-separated fields after the first @, e.g.
            // ".../@45.07,7.68,15z" gives 45.07 and 7.68; later fields such as the zoom are
            // ignored.
            int at = url.IndexOf('@');
            if (at < 0)
                return false;
            string[] parts = url.Substring(at + 1).Split(',');
            if (parts.Length < 2)
                return false;
            if (!TryNum(parts[0], out lat) || !TryNum(parts[1], out lon))
                return false;
            // The URL is flagged as street view whenever "data" appears anywhere in it, ignoring
            // case.
            wasStreetView = url.IndexOf("data", StringComparison.OrdinalIgnoreCase) >= 0;
            return true;
        }

        /// <summary>URL OSM: .../lat/lon con due componenti finali numeriche (tolleranza).</summary>
        public static bool TryParseOsmUrl(string url, out double lat, out double lon)
        {
            lat = 0; lon = 0;
            if (string.IsNullOrEmpty(url))
                return false;
            // The last two path segments must both parse, e.g. ".../18/45.07/7.68" gives 45.07 and
            // 7.68. A trailing slash leaves an empty last segment, and parsing fails.
            string[] parts = url.Split('/');
            if (parts.Length < 3)
                return false;
            return TryNum(parts[parts.Length - 2], out lat)
                && TryNum(parts[parts.Length - 1], out lon);
        }

        /// <summary>KML con un placemark al punto (per apertura in Google Earth).</summary>
        public static string PointPlacemarkKml(double lat, double lon)
        {
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>"
                + "<kml xmlns=\"http://earth.google.com/kml/2.0\"> <Document><Placemark>"
                + " <Point>  <coordinates> " + Num(lon) + "," + Num(lat) + ", 0.   </coordinates> </Point>"
                + "</Placemark></Document> </kml>";
        }

        /// <summary>
        /// Zoom Google dalla dimensione della vista in metri.
        /// </summary>
        public static int ZoomFromViewSize(double f)
        {
            // Thresholds are tested from large to small, and each true test overwrites z, so the
            // last passing test wins. For example, f = 1000 passes up to < 1500, giving 16, then
            // fails < 250 and returns 16; f of 4096000 or more stays at 1.
            int z = 1;
            if (f < 4096000) z = 3;
            if (f < 2048000) z = 4;
            if (f < 1024000) z = 5;
            if (f < 512000) z = 6;
            if (f < 256000) z = 7;
            if (f < 128000) z = 8;
            if (f < 64000) z = 9;
            if (f < 48000) z = 10;
            if (f < 32000) z = 11;
            if (f < 24000) z = 12;
            if (f < 12000) z = 13;
            if (f < 6000) z = 14;
            if (f < 3000) z = 15;
            if (f < 1500) z = 16;
            if (f < 250) z = 17;
            if (f < 100) z = 18;
            if (f < 75) z = 19;
            if (f < 33) z = 20;
            return z;
        }

        /// <summary>Scala dell'overlay raster per zoom.</summary>
        public static double GeoImageScaleForZoom(int zoom)
        {
            // The base scale applies up to zoom 17. Zooms 18, 19 and 20 use a half, a quarter and
            // an eighth of it, and any other zoom, including above 20, gets the base.
            double r = 0.690872573;
            if (zoom == 18) r /= 2;
            else if (zoom == 19) r /= 4;
            else if (zoom == 20) r /= 8;
            return r;
        }

        private static string Num(double v) => v.ToString(CultureInfo.InvariantCulture);
        private static string Num8(double v) => v.ToString("0.00000000", CultureInfo.InvariantCulture);
        /// <summary>
        /// Commas become dots before parsing, so "7,68" reads as 7.68. Surrounding spaces are
        /// trimmed, and null parses as empty and fails.
        /// </summary>
        private static bool TryNum(string s, out double v) =>
            double.TryParse((s ?? "").Trim().Replace(",", "."),
                NumberStyles.Any, CultureInfo.InvariantCulture, out v);
    }
}
