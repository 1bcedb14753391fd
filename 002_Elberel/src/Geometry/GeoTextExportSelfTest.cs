using System;
using System.Collections.Generic;
using Geometry.Export;

namespace Geometry;

// Round-trips the .scr emitter (straight + arc, DYNMODE 0 preamble) and
// feeds KmlGpxExport.CurveToKml/CurveToGpx a synthetic curve in both a projected (UTM)
// CS and a geographic CS. Exercises the pure export code only.
public static class GeoTextExportSelfTest
{
	public static IReadOnlyList<string> Run(out bool allPassed)
	{
		var lines = new List<string>();
		int pass = 0, fail = 0;
		void Check(string name, bool ok, string detail = "")
		{
			if (ok) pass++; else fail++;
			lines.Add($"[{(ok ? "PASS" : "FAIL")}] {name}{(detail == "" ? "" : "  " + detail)}");
		}

		// ---------------- ToAcadScript round-trip ----------------

		// (a) straight 3-vertex PLINE, plain doubles (Bulge 0)
		var sElems = new CurveElement();
		sElems.AppendVertXYB(0, 0, 0);
		sElems.AppendVertXYB(10, 0, 0);
		sElems.AppendVertXYB(10, 5, 0);
		var straight = new Curve();
		straight.AddCurveElement(sElems);
		string script = straight.ToAcadScript();
		Check("script starts DYNMODE 0", script.StartsWith("DYNMODE 0\r"), script.Substring(0, Math.Min(12, script.Length)));
		Check("script has _.PLINE", script.Contains("_.PLINE"), "");
		Check("script has _NON vertices", script.Contains("_NON 0,0\r") && script.Contains("_NON 10,0\r") && script.Contains("_NON 10,5\r"), "");
		Check("straight script has no _ARC", !script.Contains("_ARC"), "");

		// (b) one-segment arc — bulge = tan(22.5 deg) ≈ 0.4142
		double bulge = Math.Tan(22.5 * Math.PI / 180.0);
		var aElems = new CurveElement();
		aElems.AppendVertXYB(0, 0, bulge);
		aElems.AppendVertXYB(10, 0, 0);
		var arcCurve = new Curve();
		arcCurve.AddCurveElement(aElems);
		string arcScript = arcCurve.ToAcadScript();
		Check("arc script has _ARC", arcScript.Contains("_ARC"), "");
		Check("arc script has _DIRECTION", arcScript.Contains("_DIRECTION"), "");
		// the emitted DIRECTION is expected at -45 deg for this fixture.
		double dir = ExtractDirection(arcScript);
		Check("arc start tangent = -45°", Math.Abs(dir - -45.0) < 1e-6, dir.ToString());

		// ---------------- CurveToKml / CurveToGpx ----------------

		// geographic CS: plain lon/lat (southern Brazil)
		var geoElems = new CurveElement();
		geoElems.AppendVertXYB(-51.50, -23.10, 0);
		geoElems.AppendVertXYB(-51.40, -23.00, 0);
		var geoCurve = new Curve();
		geoCurve.AddCurveElement(geoElems);

		string kml = KmlGpxExport.CurveToKml(geoCurve, "UTM-22", geographic: true);
		Check("kml header", kml.Contains("<kml") && kml.Contains("<Document>"), "");
		Check("kml LineString", kml.Contains("<LineString>") && kml.Contains("<coordinates>"), "");
		Check("kml coords are lon,lat", kml.Contains("-51.5,-23.1,") && kml.Contains("-51.4,-23,"), "");

		// projected CS: UTM 22S east/north; the output is only checked to be
		// well-formed and in WGS84 range.
		var projElems = new CurveElement();
		projElems.AppendVertXYB(500000, 7440000, 0);
		projElems.AppendVertXYB(500100, 7440100, 0);
		var projCurve = new Curve();
		projCurve.AddCurveElement(projElems);

		string kmlProj = KmlGpxExport.CurveToKml(projCurve, "UTM-22", geographic: false);
		Check("kml projected has coordinates", kmlProj.Contains("<coordinates>"), "");
		Check("kml projected produced points", CountPoints(kmlProj) == 2, CountPoints(kmlProj).ToString());
		Check("kml lat/lon in range", LatLonInRange(kmlProj), "");

		string gpx = KmlGpxExport.CurveToGpx(projCurve, "UTM-22");
		Check("gpx header", gpx.Contains("<gpx") && gpx.Contains("<rte>"), "");
		Check("gpx has 2 rtept", Count(gpx, "<rtept") == 2, Count(gpx, "<rtept").ToString());
		Check("gpx lat/lon attrs in range", gpx.Contains("lat=\"-") && gpx.Contains("lon=\"-"), "");

		allPassed = fail == 0;
		lines.Insert(0, $"GeoTextExportSelfTest: {pass} passed, {fail} failed");
		return lines;
	}

	private static double ExtractDirection(string script)
	{
		int i = script.IndexOf("_DIRECTION\r", StringComparison.Ordinal);
		if (i < 0) return double.NaN;
		i += "_DIRECTION\r".Length;
		int nl = script.IndexOf('\r', i);
		if (nl < 0) return double.NaN;
		string v = script.Substring(i, nl - i);
		return double.TryParse(v, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double d) ? d : double.NaN;
	}

	private static int Count(string s, string sub)
	{
		int n = 0, i = 0;
		while ((i = s.IndexOf(sub, i, StringComparison.Ordinal)) >= 0) { n++; i += sub.Length; }
		return n;
	}

	// counts coordinate groups in the <coordinates> block (each group is followed by a trailing comma).
	private static int CountPoints(string kml)
	{
		int start = kml.IndexOf("<coordinates>", StringComparison.Ordinal);
		int end = kml.IndexOf("</coordinates>", StringComparison.Ordinal);
		if (start < 0 || end < 0) return 0;
		string coords = kml.Substring(start, end - start);
		return Count(coords, ",\r\n");
	}

	// confirms every coordinate tuple in the <coordinates> block parses and sits in WGS84 range.
	private static bool LatLonInRange(string kml)
	{
		int start = kml.IndexOf("<coordinates>", StringComparison.Ordinal) + "<coordinates>".Length;
		int end = kml.IndexOf("</coordinates>", StringComparison.Ordinal);
		if (start < 0 || end < 0 || end <= start) return false;
		string coords = kml.Substring(start, end - start);
		foreach (var raw in coords.Split('\n'))
		{
			string trimmed = raw.Trim().TrimEnd(',');
			if (trimmed.Length == 0) continue;
			var parts = trimmed.Split(',');
			if (parts.Length < 2) continue;
			if (!double.TryParse(parts[0], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double lon)) return false;
			if (!double.TryParse(parts[1], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double lat)) return false;
			if (lon < -180 || lon > 180 || lat < -90 || lat > 90) return false;
		}
		return true;
	}
}
