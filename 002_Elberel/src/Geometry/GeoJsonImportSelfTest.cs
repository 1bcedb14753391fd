/*
 * Feeds inline GeoJSON strings to MultiCurve.FromGeoJson and checks how geometries are routed:
 * lines and polygon rings become curve elements, while points go to an optional Points collection.
 * It also checks that each feature's properties are copied onto the resulting curve or point. A
 * second part checks BngbSearch's URL builder and result parser on a sample FeatureCollection.
 * Each check adds a PASS/FAIL line, and the summary line is appended last.
 */
using System;
using System.Collections.Generic;
using ElbeRel.Gis;

namespace Geometry;

/// <summary>
/// GeoJSON import (feature properties → curve attributes) + BNGB name-search parsing.
/// </summary>
public static class GeoJsonImportSelfTest
{
	public static IReadOnlyList<string> Run(out bool allPassed)
	{
		var lines = new List<string>();
		int pass = 0, fail = 0;
		void Check(string name, bool ok, string? detail = null)
		{
			if (ok) { pass++; lines.Add("[PASS] " + name); } else { fail++; lines.Add("[FAIL] " + name + (detail != null ? "  -- " + detail : "")); }
		}

		// ---- FeatureCollection: one LineString + one Point, each with BNGB props ----
		const string fc = @"{
                  ""type"": ""FeatureCollection"",
                  ""features"": [
                    { ""type"": ""Feature"",
                      ""properties"": { ""idNomebngb"": 216001, ""nomeGeografico"": ""Rio Teste"" },
                      ""geometry"": { ""type"": ""LineString"",
                                      ""coordinates"": [[ -44.8, -2.9 ], [ -44.7, -2.8 ], [ -44.6, -2.85 ]] } },
                    { ""type"": ""Feature"",
                      ""properties"": { ""idNomebngb"": 216002, ""nomeGeografico"": ""Cidade Teste"" },
                      ""geometry"": { ""type"": ""Point"", ""coordinates"": [ -44.79, -2.95 ] } }
                  ] }";
		var curves = new MultiCurve();
		var pts = new Points();
		// The return value counts curves and points together: one LineString plus one Point gives
		// 2, even though curves receives only 1.
		int added = curves.FromGeoJson(fc, pts);
		Check("LineString+Point → 2 added", added == 2, "n=" + added);
		Check("1 curve, 1 point", curves.Count == 1 && pts.Count == 1, $"curves={curves.Count} pts={pts.Count}");
		// The LineString's three coordinate pairs become three vertices in the first element of
		// the single curve.
		Check("Curve has 3 vertices", curves.Count == 1 && curves.Curves[0].CurveElements[0].Vertices.Count == 3);
		// The numeric property 216001 is compared through ToString, so the check holds whatever
		// type stores it, as long as it prints as those digits.
		Check("Curve carries idNomebngb", curves.Count == 1
			&& curves.Curves[0].Properties.TryGetValue("idNomebngb", out var cv) && cv?.ToString() == "216001");
		Check("Point carries idNomebngb", pts.Count == 1
			&& pts.Item(0).Properties.TryGetValue("idNomebngb", out var pv) && pv?.ToString() == "216002");
		// GeoJSON orders a position as [lon, lat], so x must be -44.79 and y must be -2.95.
		Check("Point coords are lon/lat", pts.Count == 1 && Near(pts.Item(0).x, -44.79) && Near(pts.Item(0).y, -2.95));

		// ---- Polygon: outer ring + hole → 2 elements ----
		const string poly = @"{
                  ""type"": ""Feature"",
                  ""properties"": { ""name"": ""donut"" },
                  ""geometry"": { ""type"": ""Polygon"", ""coordinates"": [
                      [[0,0],[10,0],[10,10],[0,10],[0,0]],
                      [[3,3],[7,3],[7,7],[3,7],[3,3]] ] } }";
		var c2 = new MultiCurve();
		// No Points collection is passed; a polygon produces only curves.
		int n2 = c2.FromGeoJson(poly);
		Check("Polygon → 1 curve", n2 == 1 && c2.Count == 1);
		// Each ring of a Polygon becomes one element of a single curve, so the outer square and
		// its hole give 2; the detail prints the element count or "-" when no curve was made.
		Check("Polygon: 2 rings → 2 elements", c2.Count == 1 && c2.Curves[0].Count == 2, c2.Count == 1 ? c2.Curves[0].Count.ToString() : "-");

		// ---- MultiPolygon: 2 polygons → 2 elements in one curve ----
		const string mpoly = @"{
                  ""type"": ""Feature"", ""properties"": { ""sigla"": ""RJ"" },
                  ""geometry"": { ""type"": ""MultiPolygon"", ""coordinates"": [
                      [ [[0,0],[1,0],[1,1],[0,0]] ],
                      [ [[5,5],[6,5],[6,6],[5,5]] ] ] } }";
		var c3 = new MultiCurve();
		int n3 = c3.FromGeoJson(mpoly);
		// Each polygon of the MultiPolygon has one ring, and both rings land as elements of the
		// one curve made for the feature.
		Check("MultiPolygon → 1 curve, 2 elements", n3 == 1 && c3.Count == 1 && c3.Curves[0].Count == 2);

		// ---- bare MultiLineString geometry (no Feature wrapper) ----
		const string mls = @"{ ""type"": ""MultiLineString"",
                    ""coordinates"": [ [[0,0],[1,1]], [[2,2],[3,3]] ] }";
		var c4 = new MultiCurve();
		// A geometry without a Feature wrapper is still accepted, and each of its line strings
		// becomes one element.
		int n4 = c4.FromGeoJson(mls);
		Check("Bare MultiLineString → 1 curve, 2 elements", n4 == 1 && c4.Count == 1 && c4.Curves[0].Count == 2);

		// ---- garbage / unsupported ----
		Check("Garbage → 0", new MultiCurve().FromGeoJson("nope") == 0);
		Check("Feature without geometry → 0", new MultiCurve().FromGeoJson("{\"type\":\"Feature\",\"properties\":{}}") == 0);
		// Without a Points collection a Point is neither counted nor turned into a curve, so the
		// result must be 0.
		Check("Point without pointsOut → 0 (not lost silently into curves)", new MultiCurve().FromGeoJson("{\"type\":\"Point\",\"coordinates\":[1,2]}") == 0);

		// ---- BNGB search: url + FeatureCollection parse ----
		string url = BngbSearch.BuildSearchUrl("são benedito");
		// The search term must be percent-encoded as UTF-8 between a fixed prefix and suffix: "ã"
		// becomes %C3%A3 and the space becomes %20.
		Check("BNGB url shape", url.StartsWith("https://servicodados.ibge.gov.br/api/v1/bngb/padrao/")
			&& url.EndsWith("/nomesgeograficos") && url.Contains("s%C3%A3o%20benedito"), url);

		const string search = @"{
                  ""type"": ""FeatureCollection"",
                  ""features"": [
                    { ""type"": ""Feature"",
                      ""properties"": { ""idNomebngb"": 216001, ""nomeGeografico"": ""São João Batista"",
                                        ""categoria"": ""Limites e Localidades"", ""classe"": ""municipio, cidade"",
                                        ""latitude"": -2.958432, ""longitude"": -44.79761 },
                      ""geometry"": { ""type"": ""Point"", ""coordinates"": [ -44.79761, -2.958432 ] } }
                  ] }";
		// The parsed result exposes idNomebngb as the string "216001", although the JSON holds it
		// as a number.
		var res = BngbSearch.ParseResults(search);
		Check("BNGB parse: 1 result", res.Count == 1);
		// The guard keeps res[0] from throwing when the count check above has already failed.
		if (res.Count == 1)
		{
			var r = res[0];
			Check("BNGB fields read", r.IdNomebngb == "216001" && r.Nome == "São João Batista"
				&& r.Categoria == "Limites e Localidades" && r.Classe.StartsWith("municipio")
				&& Near(r.Latitude, -2.958432) && Near(r.Longitude, -44.79761));
		}
		// Non-JSON input must give an empty list.
		Check("BNGB garbage → empty", BngbSearch.ParseResults("x").Count == 0);

		allPassed = fail == 0;
		lines.Add($"\n=== GeoJsonImport: {pass} passed, {fail} failed ===");
		return lines;
	}

	/// <summary>
	/// Uses an absolute tolerance of 1e-9, so coordinates read from text are not failed by rounding
	/// in the last binary digits.
	/// </summary>
	internal static bool Near(double a, double b) => Math.Abs(a - b) < 1e-9;
}
