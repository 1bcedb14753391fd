/*
 * Checks EsriFeatureQuery's query-URL builder, its SQL quoting and UTM-zone helpers, then
 * MultiCurve.FromEsriJsonFeatures and DetectZones on inline esri-JSON. URL checks look only for
 * substrings, so parameter order is not pinned. The reader checks build MultiCurve sets whose
 * curves feed DetectZones, so the zone checks depend on the parse checks before them. Each check
 * adds a PASS/FAIL line, with the summary last.
 */
using System;
using System.Collections.Generic;
using ElbeRel.Gis;

namespace Geometry;

/// <summary>
/// ArcGIS-REST query: WHERE clause, query URL, UTM zone detection and the
/// esri-JSON reader that makes each feature its own curve.
/// </summary>
public static class GisEsriQuerySelfTest
{
	public static IReadOnlyList<string> Run(out bool allPassed)
	{
		var lines = new List<string>();
		int pass = 0, fail = 0;
		void Check(string name, bool ok, string? detail = null)
		{
			if (ok) { pass++; lines.Add("[PASS] " + name); } else { fail++; lines.Add("[FAIL] " + name + (detail != null ? "  -- " + detail : "")); }
		}

		// ---- query URL ----
		string url = EsriFeatureQuery.BuildQueryUrl(
			"https://services1.arcgis.com/RTK5Unh1Z71JKIiR/ArcGIS/rest/services/estados_do_brasil/FeatureServer/0",
			"sigla='SP'", "sigla");
		// The layer URL must gain "/query?", with the parameters after it.
		Check("URL targets /query", url.Contains("/FeatureServer/0/query?"));
		// The where clause is percent-encoded: = becomes %3D and the apostrophe becomes %27.
		Check("URL encodes where", url.Contains("where=sigla%3D%27SP%27"), url);
		Check("URL asks WGS84 + json", url.Contains("outSR=4326") && url.Contains("f=json"));
		Check("URL has outFields", url.Contains("outFields=sigla"));
		// When no bbox arguments are given, no spatial-filter parameters may appear.
		Check("URL: no envelope by default", !url.Contains("geometryType"));

		string url2 = EsriFeatureQuery.BuildQueryUrl(
			"https://services1.arcgis.com/RTK5Unh1Z71JKIiR/ArcGIS/rest/services/estados_do_brasil/FeatureServer/0/",
			"1=1");
		// A trailing slash on the layer URL must be dropped before "/query" is added, so the path
		// never gets an empty segment.
		Check("Trailing slash normalised (no //query)", !url2.Contains("//query"));

		// bbox envelope
		string url3 = EsriFeatureQuery.BuildQueryUrl(
			"https://mapasinterativos.ibge.gov.br/arcgis/rest/services/atlas_mun/MapServer/0",
			"1=1", "*", -48.5, -20, -48.0, -19.5);
		// The four bbox numbers are joined by commas in the order passed and encoded as one value,
		// with -48.0 printed as "-48".
		Check("Envelope params present", url3.Contains("geometryType=esriGeometryEnvelope")
			&& url3.Contains("spatialRel=esriSpatialRelIntersects") && url3.Contains("inSR=4326")
			&& url3.Contains(Uri.EscapeDataString("-48.5,-20,-48,-19.5")), url3);

		// paginated windows
		string url4 = EsriFeatureQuery.BuildQueryUrl(
			"https://mapasinterativos.ibge.gov.br/arcgis/rest/services/atlas_mun/MapServer/0",
			"1=1", "*", null, null, null, null, resultRecordCount: 100, resultOffset: 200);
		// The four envelope slots are passed as null so paging can be tested without a spatial
		// filter.
		Check("Paging params present", url4.Contains("resultRecordCount=100") && url4.Contains("resultOffset=200"));

		// ---- helpers ----
		Check("SqlQuote plain", EsriFeatureQuery.SqlQuote("SP") == "'SP'");
		// The apostrophe is doubled, so the name stays a single SQL string literal.
		Check("SqlQuote apostrophe doubled", EsriFeatureQuery.SqlQuote("SANTA BÁRBARA D'OESTE") == "'SANTA BÁRBARA D''OESTE'");
		// The expected zones match floor((lon + 180) / 6) + 1: for -46.6, 133.4 / 6 = 22.23, which
		// gives 23; for -67.8, 112.2 / 6 = 18.7, which gives 19.
		Check("Zone for -46.6 = 23", EsriFeatureQuery.UtmZoneFromLongitude(-46.6) == 23, EsriFeatureQuery.UtmZoneFromLongitude(-46.6).ToString());
		Check("Zone for -67.8 = 19", EsriFeatureQuery.UtmZoneFromLongitude(-67.8) == 19);
		// At -48, (-48 + 180) / 6 is exactly 22, giving 23, so a boundary longitude goes to the
		// eastern zone.
		Check("Zone boundary: -48 → 23 (edge belongs to next zone)", EsriFeatureQuery.UtmZoneFromLongitude(-48.0) == 23, EsriFeatureQuery.UtmZoneFromLongitude(-48.0).ToString());
		Check("CS string from longitude", EsriFeatureQuery.CsStringFromLongitude(-46.6) == "UTM-23");

		// ---- esri-JSON reader: 2 features → 2 curves with their own attrs ----
		const string json = @"{
                  ""features"": [
                    { ""attributes"": { ""sigla"": ""SP"", ""objectid"": 1 },
                      ""geometry"": { ""rings"": [[[ -46.0, -23.0 ], [ -45.0, -23.0 ], [ -45.0, -22.0 ], [ -46.0, -23.0 ]]] } },
                    { ""attributes"": { ""sigla"": ""RJ"", ""objectid"": 2 },
                      ""geometry"": { ""rings"": [[[ -43.0, -22.9 ], [ -42.0, -22.9 ], [ -42.0, -22.0 ], [ -43.0, -22.9 ]],
                                                  [[ -43.5, -23.0 ], [ -43.4, -23.0 ], [ -43.4, -22.95 ], [ -43.5, -23.0 ]]] } }
                  ] }";

		var set = new MultiCurve();
		// append: true keeps any curves already in the set, and the return value is the number of
		// features read.
		int n = set.FromEsriJsonFeatures(json, append: true);
		Check("2 features → 2 curves", n == 2 && set.Count == 2, $"n={n} count={set.Count}");
		if (set.Count == 2)
		{
			Check("Curve 1 carries its own attributes", set.Curves[0].Properties.TryGetValue("sigla", out var s1) && s1?.ToString() == "SP");
			Check("Curve 2 carries its own attributes", set.Curves[1].Properties.TryGetValue("sigla", out var s2) && s2?.ToString() == "RJ");
			// Each ring becomes one element, so RJ's two rings give 2.
			Check("Curve 1 has 1 element (1 ring)", set.Curves[0].Count == 1);
			Check("Curve 2 has 2 elements (2 rings)", set.Curves[1].Count == 2);
			// The repeated closing coordinate is kept as a vertex, so a four-position ring yields
			// 4 vertices.
			Check("Vertices parsed (lon/lat)", set.Curves[0].CurveElements[0].Vertices.Count == 4
				&& Math.Abs(set.Curves[0].CurveElements[0].Vertices[0].X - (-46.0)) < 1e-12);
			// Per this check, the SP and RJ features together give a single zone, 23.
			var zones = EsriFeatureQuery.DetectZones(set);
			Check("DetectZones spans 23 only (SP -46, RJ -43 → both zone 23)", zones.Count == 1 && zones[0] == 23, string.Join(",", zones));
		}

		// One empty set is reused for both calls, and each call must return 0.
		var empty = new MultiCurve();
		Check("Garbage json → 0", empty.FromEsriJsonFeatures("not json", append: true) == 0);
		Check("Empty featureset → 0", empty.FromEsriJsonFeatures("{\"features\":[]}", append: true) == 0);

		// AC + SP → zones 19 and 23
		var acsp = new MultiCurve();
		acsp.FromEsriJsonFeatures(@"{
                  ""features"": [
                    { ""attributes"": { ""sigla"": ""AC"" }, ""geometry"": { ""rings"": [[[ -67.8, -9.9 ], [ -67.7, -9.9 ], [ -67.7, -9.8 ], [ -67.8, -9.9 ]]] } },
                    { ""attributes"": { ""sigla"": ""SP"" }, ""geometry"": { ""rings"": [[[ -46.6, -23.5 ], [ -46.5, -23.5 ], [ -46.5, -23.4 ], [ -46.6, -23.5 ]]] } }
                  ] }", append: true);
		var zones2 = EsriFeatureQuery.DetectZones(acsp);
		// Zones come back as distinct values in ascending order, 19 then 23.
		Check("AC+SP spans zones 19 and 23", zones2.Count == 2 && zones2[0] == 19 && zones2[1] == 23, string.Join(",", zones2));

		allPassed = fail == 0;
		lines.Add($"\n=== GisEsriQuery: {pass} passed, {fail} failed ===");
		return lines;
	}
}
