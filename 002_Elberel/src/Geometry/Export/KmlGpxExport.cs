/*
 * Writes a curve's elements as KML or GPX text, with one placemark or route per valid element.
 * Both exporters read each element through ToXYList as flat x, y pairs and convert each pair to
 * latitude and longitude with CoordinateConverter.ProjectedToLatLng for the given coordinate
 * system; the KML path can instead treat the pairs as already geographic. Pairs that fail
 * conversion are dropped silently, so an output line can be shorter than its element, or even
 * empty.
 */
using System.Globalization;
using System.Text;
using ElbeRel.Core.Coordinates;

namespace Geometry.Export
{
    public static class KmlGpxExport
    {
        /// <summary>
        /// Lines end with CRLF in both formats.
        /// </summary>
        private const string Nl = "\r\n";

        public static string CurveToKml(Curve cv, string coordSys, bool geographic = false)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>").Append(Nl);
            sb.Append("<kml xmlns=\"http://www.opengis.net/kml/2.2\">").Append(Nl);
            sb.Append("  <Document>").Append(Nl);
            sb.Append("    <name>ElbeRel</name>").Append(Nl);
            sb.Append("    <description>ElbeRel Generated KML</description>").Append(Nl);

            // Styles
            sb.Append("    <Style id=\"elberelLine\">").Append(Nl);
            sb.Append("      <LineStyle>").Append(Nl);
            sb.Append("        <color>7fff0000</color>").Append(Nl); // aabbggrr: blue with 50% alpha
            sb.Append("        <width>4</width>").Append(Nl);
            sb.Append("      </LineStyle>").Append(Nl);
            sb.Append("      <PolyStyle><color>0000ff00</color></PolyStyle>").Append(Nl);
            sb.Append("    </Style>").Append(Nl);

            if (cv?.CurveElements != null)
            {
                // The counter only rises for emitted placemarks, so names run 0, 1, 2 without gaps
                // even when elements are skipped.
                int count = 0;
                foreach (CurveElement ce in cv.CurveElements)
                {
                    if (ce == null || !ce.IsValid) continue;

                    sb.Append("    <Placemark>").Append(Nl);
                    sb.Append("      <name>").Append(count++).Append("</name>").Append(Nl);
                    sb.Append("      <styleUrl>#elberelLine</styleUrl>").Append(Nl);
                    sb.Append("      <LineString>").Append(Nl);
                    sb.Append("        <tessellate>1</tessellate>").Append(Nl);
                    sb.Append("        <altitudeMode>relativeToGround</altitudeMode>").Append(Nl);
                    sb.Append("        <coordinates>").Append(Nl);

                    // The array alternates x and y; stepping by two while i + 1 < Length ignores a
                    // trailing unpaired value.
                    double[] pts = ce.ToXYList();
                    for (int i = 0; i + 1 < pts.Length; i += 2)
                    {
                        if (!ToLatLon(pts[i], pts[i + 1], coordSys, geographic, out double lat, out double lon))
                            continue;
                        // KML coordinate tuples are longitude first, then latitude. Num uses the
                        // general invariant format, so there is no fixed decimal count, unlike
                        // GPX.
                        sb.Append("          ").Append(Num(lon)).Append(',').Append(Num(lat)).Append(',').Append(Nl);
                    }

                    sb.Append("        </coordinates>").Append(Nl);
                    sb.Append("      </LineString>").Append(Nl);
                    sb.Append("    </Placemark>").Append(Nl);
                }
            }

            sb.Append("  </Document>").Append(Nl);
            sb.Append("</kml>").Append(Nl);
            return sb.ToString();
        }

        public static string CurveToGpx(Curve cv, string coordSys)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\"?>").Append(Nl);
            sb.Append("<gpx xmlns=\"http://www.topografix.com/GPX/1/1\" version=\"1.1\" creator=\"ElbeRel\">").Append(Nl);
            sb.Append("<metadata><copyright author=\"ElbeRel\"></copyright></metadata>").Append(Nl);

            if (cv?.CurveElements != null)
            {
                // Every valid element becomes its own route with the same name, so routes differ
                // only by their order.
                foreach (CurveElement ce in cv.CurveElements)
                {
                    if (ce == null || !ce.IsValid) continue;

                    sb.Append("<rte>").Append(Nl);
                    sb.Append("<name>ElbeRel</name>").Append(Nl);

                    double[] pts = ce.ToXYList();
                    for (int i = 0; i + 1 < pts.Length; i += 2)
                    {
                        AppendRtept(sb, pts[i], pts[i + 1], coordSys);
                    }

                    sb.Append("</rte>").Append(Nl);
                }
            }

            sb.Append("</gpx>").Append(Nl);
            return sb.ToString();
        }

        /// <summary>
        /// Unlike the KML path there is no geographic option here: every pair is projected, a
        /// failed pair adds no rtept, and coordinates get a fixed eight decimals.
        /// </summary>
        private static void AppendRtept(StringBuilder s, double x, double y, string coordSys)
        {
            if (!CoordinateConverter.ProjectedToLatLng(coordSys, x, y, out double lat, out double lon))
                return;

            s.Append("<rtept lat=\"")
             .Append(lat.ToString("0.00000000", CultureInfo.InvariantCulture))
             .Append("\" lon=\"")
             .Append(lon.ToString("0.00000000", CultureInfo.InvariantCulture))
             .Append("\"></rtept>").Append(Nl);
        }

        /// <summary>
        /// When alreadyLatLon is set, x is taken as longitude and y as latitude, and coordSys is
        /// ignored; for example (13.7, 51.05) gives lon 13.7, lat 51.05.
        /// </summary>
        private static bool ToLatLon(double x, double y, string coordSys, bool alreadyLatLon,
            out double lat, out double lon)
        {
            if (alreadyLatLon)
            {
                lon = x; lat = y;
                return true;
            }
            return CoordinateConverter.ProjectedToLatLng(coordSys, x, y, out lat, out lon);
        }

        private static string Num(double v) =>
            v.ToString(CultureInfo.InvariantCulture);
    }
}
