/*
 * Checks OverpassQuery against fixed expectations in three areas. The first is the Overpass QL
 * text BuildQuery produces for each filter combination. The second is the conversion of an OSM
 * JSON response into GeoJSON, read back through MultiCurve.FromGeoJson. The third is the mapping
 * from tags to layer names. The ok helper counts passes and failures and records a PASS/FAIL line
 * per check. The summary goes to the top once all checks have run, and allPassed reports whether
 * none failed.
 */
using System;
using System.Collections.Generic;
using Geometry;
using ElbeRel.Gis;
namespace Geometry
{
    // Plain-data checks of the Overpass/OSM query + the OSM -> GeoJSON conversion + layer
    // mapping. Run via `--selftest`.
    public static class OverpassQuerySelfTest
    {
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            var lines = new List<string>();
            int pass = 0, fail = 0;
            void ok(string name, bool cond, string detail = "")
            {
                if (cond) pass++; else fail++;
                lines.Add($"[{(cond ? "PASS" : "FAIL")}] {name}" + (detail == "" ? "" : "  " + detail));
            }

            // --- query text: combinations ---
            ok("query: all → way(bbox)",
               OverpassQuery.BuildQuery("-23.6,-46.7,-23.5,-46.6", linesAll: true, roadsOnly: false, buildings: false)
               == "[out:json];(way(-23.6,-46.7,-23.5,-46.6););out body;>;out skel qt;");
            ok("query: highway only",
               OverpassQuery.BuildQuery("-23.6,-46.7,-23.5,-46.6", linesAll: false, roadsOnly: true, buildings: false)
               == "[out:json];(way[\"highway\"](-23.6,-46.7,-23.5,-46.6););out body;>;out skel qt;");
            // Each enabled filter adds its own way clause to the union, so roads plus buildings
            // gives two clauses with the same area.
            ok("query: highway + building",
               OverpassQuery.BuildQuery("-23.6,-46.7,-23.5,-46.6", linesAll: false, roadsOnly: true, buildings: true)
               == "[out:json];(way[\"highway\"](-23.6,-46.7,-23.5,-46.6);way[\"building\"](-23.6,-46.7,-23.5,-46.6););out body;>;out skel qt;");
            // With every flag false, the query is expected to fall back to the unfiltered way
            // clause, the same text as linesAll.
            ok("query: none → forced all",
               OverpassQuery.BuildQuery("-23.6,-46.7,-23.5,-46.6", linesAll: false, roadsOnly: false, buildings: false)
               == "[out:json];(way(-23.6,-46.7,-23.5,-46.6););out body;>;out skel qt;");
            // The area string is not parsed as a bounding box; an "around:radius,lat,lon" filter
            // passes through unchanged.
            ok("query: around corridor passes through",
               OverpassQuery.BuildQuery("around:50,-23.5,-46.6", linesAll: true, roadsOnly: false, buildings: false)
               == "[out:json];(way(around:50,-23.5,-46.6););out body;>;out skel qt;");

            // --- OSM JSON -> GeoJSON: geometry + tags -> properties ---
            string osm = "{ \"elements\": [\n" +
                "                { \"type\": \"node\", \"id\": 1, \"lon\": -46.60, \"lat\": -23.50 },\n" +
                "                { \"type\": \"node\", \"id\": 2, \"lon\": -46.59, \"lat\": -23.51 },\n" +
                "                { \"type\": \"node\", \"id\": 3, \"lon\": -46.58, \"lat\": -23.52 },\n" +
                "                { \"type\": \"way\", \"id\": 100, \"nodes\": [1,2,3],\n" +
                "                  \"tags\": { \"highway\": \"residential\", \"name\": \"Rua A\" } },\n" +
                "                { \"type\": \"node\", \"id\": 9, \"lon\": 0, \"lat\": 0, \"tags\": {\"amenity\":\"bench\"} }\n" +
                "              ] }";
            string gj = OverpassQuery.OsmJsonToGeoJson(osm);
            ok("osm→geojson: non-empty", gj.Length > 0);

            var multi = new MultiCurve();
            // cnt counts curves added. The way's three node references must resolve to one line
            // with three vertices.
            int cnt = multi.FromGeoJson(gj);
            ok("osm→geojson: 1 feature (way only, node-POI skipped)", cnt == 1, $"got {cnt}");
            ok("osm→geojson: way → 3-vertex curve",
               multi.Curves.Count == 1 && multi.Curves[0].CurveElements.Count == 1
               && multi.Curves[0].CurveElements[0].Vertices.Count == 3,
               multi.Curves.Count == 0 ? "no curve" : "");
            if (multi.Curves.Count == 1)
            {
                var v0 = multi.Curves[0].CurveElements[0].Vertices[0];
                // Node 1 has lon -46.60 and lat -23.50, so the first vertex must be (-46.6,
                // -23.5). GeoJSON positions are lon then lat, and FromGeoJson reads them as X then
                // Y.
                ok("osm→geojson: lon,lat order (x=lon, y=lat)", Math.Abs(v0.X - (-46.6)) < 1e-9 && Math.Abs(v0.Y - (-23.5)) < 1e-9, $"({v0.X},{v0.Y})");
                // Way tags are expected as feature properties, which FromGeoJson copies into
                // Curve.Properties.
                ok("osm→geojson: tags carried (highway=residential)",
                   multi.Curves[0].Properties.TryGetValue("highway", out var hw) && hw?.ToString() == "residential");
            }

            // --- tag → layer naming ---
            ok("layer: highway → GIS_HIGHWAY_RESIDENTIAL",
               OverpassQuery.LayerFor(new Dictionary<string, object> { ["highway"] = "residential" }) == "GIS_HIGHWAY_RESIDENTIAL");
            ok("layer: building → GIS_BUILDING",
               OverpassQuery.LayerFor(new Dictionary<string, object> { ["building"] = "yes" }) == "GIS_BUILDING");
            ok("layer: waterway → GIS_WATERWAY_RIVER",
               OverpassQuery.LayerFor(new Dictionary<string, object> { ["waterway"] = "river" }) == "GIS_WATERWAY_RIVER");
            ok("layer: untagged → GIS_OSM",
               OverpassQuery.LayerFor(new Dictionary<string, object>()) == "GIS_OSM");

            // --- guards: garbage / empty ---
            ok("guard: garbage → empty", OverpassQuery.OsmJsonToGeoJson("xxx") == "");
            ok("guard: no ways → empty",
               OverpassQuery.OsmJsonToGeoJson("{ \"elements\": [ {\"type\":\"node\",\"id\":1,\"lon\":0,\"lat\":0} ] }") == "");

            bool all = fail == 0;
            lines.Insert(0, $"OverpassQuerySelfTest: {pass} passed, {fail} failed");
            allPassed = all;
            return lines;
        }
    }
}
