/*
 * Runs fixed-input checks on GeoLinks and returns a report. URL builders are compared to exact
 * strings, and map links are parsed back to coordinates. Point KML is probed for its elements and
 * coordinate order, and the zoom and scale mappings are pinned at sample values. Every check goes
 * through the local Check, which bumps the shared counters; the summary line is inserted at the
 * top only after all checks have run.
 */
using System;
using System.Collections.Generic;

using ElbeRel.Core.Geo;

namespace Geometry
{
    /// <summary>
    /// Self-test do módulo puro GeoLinks (mesmo padrão dos demais *SelfTest).
    /// </summary>
    public static class GeoLinksSelfTest
    {
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            var lines = new List<string>();
            int pass = 0, fail = 0;

            // URLs geradas.
            double lat = -23.55, lon = -46.7;
            // The expected strings are exact, so any change in number formatting, parameter order
            // or scheme fails these checks. The static-map form writes coordinates with eight
            // decimals.
            Check("maps browser url",
                GeoLinks.MapsBrowserUrl(lat, lon, 17) == "https://www.google.com/maps/@-23.55,-46.7,17z",
                GeoLinks.MapsBrowserUrl(lat, lon, 17));
            Check("street view browser url",
                GeoLinks.StreetViewBrowserUrl(lat, lon) == "http://maps.google.com/maps?q=&layer=c&cbll=-23.55,-46.7",
                GeoLinks.StreetViewBrowserUrl(lat, lon));
            Check("static map url",
                GeoLinks.StaticMapUrl(lat, lon, 18, "1000x1000", "satellite", "YOUR_API_KEY")
                    == "https://maps.googleapis.com/maps/api/staticmap?center=-23.55000000,-46.70000000"
                       + "&zoom=18&size=1000x1000&maptype=satellite&key=YOUR_API_KEY",
                GeoLinks.StaticMapUrl(lat, lon, 18, "1000x1000", "satellite", "YOUR_API_KEY"));

            // Parse GMaps.
            string gu = GeoLinks.MapsBrowserUrl(lat, lon, 17);
            // Round trip: the URL built just above must parse back to -23.55, -46.7 within NearD's
            // tolerance, and its '17z' form must not be flagged as street view.
            bool ok = GeoLinks.TryParseGMapsUrl(gu, out double plat, out double plon, out bool isStreet);
            Check("parse maps url lat", ok && NearD(plat, lat), plat.ToString());
            Check("parse maps url lon", ok && NearD(plon, lon), plon.ToString());
            Check("parse maps url not streetview", ok && !isStreet);

            // This case expects the '3a,75y' form to be flagged as street view; only latitude and
            // the flag are checked.
            string stu = "https://www.google.com/maps/@-23.5543992,-46.7075253,3a,75y/data=!3m8";
            bool okS = GeoLinks.TryParseGMapsUrl(stu, out double slat, out double slon, out bool isStreetS);
            Check("parse streetview url", okS && NearD(slat, -23.5543992) && isStreetS, $"{slat}/{isStreetS}");

            Check("parse rejects junk", !GeoLinks.TryParseGMapsUrl("not a url", out _, out _, out _));

            // OSM (#map=Z/lat/lon).
            bool osmOk = GeoLinks.TryParseOsmUrl(
                "https://www.openstreetmap.org/#map=7/-2.789/-52.482", out double osmLat, out double osmLon);
            Check("parse osm url", osmOk && NearD(osmLat, -2.789) && NearD(osmLon, -52.482),
                $"{osmLat}/{osmLon}");

            // KML de ponto.
            string kml = GeoLinks.PointPlacemarkKml(lat, lon);
            Check("point kml structure",
                kml.Contains("<Placemark>") && kml.Contains("<Point>"));
            // KML puts longitude before latitude, so the check looks for '-46.7,-23.55,' with the
            // comma that precedes the next component.
            Check("point kml coords lon,lat", kml.Contains("-46.7,-23.55,"), kml);

            // Zoom por view_size.
            Check("zoom far-out = 1", GeoLinks.ZoomFromViewSize(10_000_000) == 1);
            // The expected values pin the curve: a hundredfold drop in view size, from 20000 to
            // 200, raises the zoom by five steps, from 12 to 17.
            Check("zoom mid", GeoLinks.ZoomFromViewSize(20000) == 12, GeoLinks.ZoomFromViewSize(20000).ToString());
            Check("zoom close = 20", GeoLinks.ZoomFromViewSize(20) == 20);
            Check("zoom 200 → 17", GeoLinks.ZoomFromViewSize(200) == 17, GeoLinks.ZoomFromViewSize(200).ToString());

            // Escala de georreferência por zoom.
            Check("scale z17", NearD(GeoLinks.GeoImageScaleForZoom(17), 0.690872573));
            // Each zoom step halves the scale: 0.690872573 / 2 = 0.3454362865 at 18, and three
            // halvings give 0.086359071625 at 20.
            Check("scale z18 = base/2", NearD(GeoLinks.GeoImageScaleForZoom(18), 0.3454362865));
            Check("scale z20 = base/8", NearD(GeoLinks.GeoImageScaleForZoom(20), 0.086359071625));

            allPassed = fail == 0;
            lines.Insert(0, $"GeoLinksSelfTest: {pass} passed, {fail} failed");
            return lines;

            void Check(string name, bool ok, string detail = "")
            {
                if (ok) pass++; else fail++;
                lines.Add($"[{(ok ? "PASS" : "FAIL")}] {name}" + (detail == "" ? "" : "  " + detail));
            }
        }

        /// <summary>
        /// The absolute tolerance of 1e-9 means a parsed coordinate must match to about nine
        /// decimal places.
        /// </summary>
        internal static bool NearD(double a, double b) => Math.Abs(a - b) < 1e-9;
    }
}
