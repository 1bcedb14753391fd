/*
 * Exercises the .caplight reader and its helpers without a host. It runs CapLightFile.Parse on
 * in-memory text, FilterInsideBox against a closed square CurveElement, ToCurveElement, the
 * Presets table, the download URL builders, and EsriFeatureQuery's response parser and query-URL
 * builder. Each expectation goes through Check, which bumps one of two counters owned by Run and
 * appends a [PASS] or [FAIL] line, so a failed check never stops the ones after it. Run sets
 * allPassed only when the fail counter stays at zero, and it ends the list with a totals line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRel.Gis;

namespace Geometry
{
    /// <summary>Parser/filter/URL checks for the .caplight light-geometry format.</summary>
    public static class CapLightSelfTest
    {
        /// <summary>Runs the checks and returns the "[PASS]/[FAIL] …" lines, setting
        /// <paramref name="allPassed"/> when none fail.</summary>
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            var lines = new List<string>();
            int pass = 0, fail = 0;

            // --- the reference sample: a 2-vertex line and a 3-vertex polygon --------------
            const string sample =
                "lightpoly v1.0\r" +
                "coords\r" +
                "layer:RIOS-RIOS_PRINCIPAIS\r" +
                "-36.12\r-5.10\r-36.10\r-5.08\r" +
                "coords\r" +
                "layer:MASSAS_DE_ÁGUA-LAGUNAS\r" +
                "-40.5\r-10.5\r-40.4\r-10.4\r-40.3\r-10.45";
            // The sample uses CR line endings. After the header, each "coords" line starts a
            // polygon and the "layer:" line names it. The numbers that follow are read as x,y
            // pairs, so 4 numbers give 2 vertices and 6 numbers give 3.
            var polys = CapLightFile.Parse(sample);

            Check("2 polys parsed", polys.Count == 2, "n=" + polys.Count, ref pass, ref fail, lines);
            // Every check that indexes polys first tests polys.Count == 2. The && short-circuits,
            // so a parse that yields fewer polygons records a FAIL instead of throwing an index
            // exception that would abort Run.
            Check("Poly 1 layer (no 'layer:' prefix)",
                  polys.Count == 2 && polys[0].Layer == "RIOS-RIOS_PRINCIPAIS",
                  polys.Count == 2 ? polys[0].Layer : "-", ref pass, ref fail, lines);
            Check("Poly 1 has 2 vertices", polys.Count == 2 && polys[0].VertexCount == 2, null, ref pass, ref fail, lines);
            Check("Poly 2 has 3 vertices", polys.Count == 2 && polys[1].VertexCount == 3, null, ref pass, ref fail, lines);
            // Coords is flat (x,y,x,y…), so Coords[0] + 36.12 being near zero confirms that the
            // first number, -36.12, went to X. The 1e-12 tolerance absorbs binary rounding of the
            // decimal text.
            Check("Coords read (x first)",
                  polys.Count == 2 && Math.Abs(polys[0].Coords[0] + 36.12) < 1e-12, null, ref pass, ref fail, lines);

            // --- LF endings + comma decimals (PT-BR) --------------------------------------
            const string ptbr = "lightpoly v1.0\ncoords\nlayer:L\n-1,5\n2,5\n";
            // The same format with LF endings and comma decimals. "-1,5" and "2,5" are expected to
            // read as -1.5 and 2.5, giving a single vertex.
            var ptPolys = CapLightFile.Parse(ptbr);
            Check("LF + comma-decimal tolerated",
                  ptPolys.Count == 1 && Math.Abs(ptPolys[0].Coords[0] + 1.5) < 1e-12
                  && Math.Abs(ptPolys[0].Coords[1] - 2.5) < 1e-12, null, ref pass, ref fail, lines);

            // --- odd trailing coordinate is dropped ---------------------------------------
            const string odd = "coords\rlayer:L\r1\r2\r3\r";
            // This input has no header line and three numbers. The check expects one polygon
            // holding only the pair (1,2), with Coords.Count equal to 2 and the lone 3 discarded.
            var oddPolys = CapLightFile.Parse(odd);
            Check("Odd trailing coordinate dropped",
                  oddPolys.Count == 1 && oddPolys[0].Coords.Count == 2, null, ref pass, ref fail, lines);

            // --- garbage in → empty out ---------------------------------------------------
            Check("Empty → empty", CapLightFile.Parse("").Count == 0, null, ref pass, ref fail, lines);
            // A header with no "coords" line is expected to yield no polygon at all.
            Check("Header-only → empty", CapLightFile.Parse("lightpoly v1.0").Count == 0, null, ref pass, ref fail, lines);

            // --- box filter (any-vertex-inside; poly kept whole) --------------------------
            var el = new CurveElement();
            // FromXYList takes flat x,y pairs, here the four corners of a 10×10 square starting at
            // (0,0).
            el.FromXYList(new[] { 0d, 0d, 10, 0, 10, 10, 0, 10 });
            // Appending (0,0) again repeats the first corner so the outline closes back on itself.
            el.AppendVertXYB(0, 0, 0); // closed box
            var inside = new LightPoly { Layer = "A", Coords = { 5, 5, 50, 50 } }; // 1 vertex in
            var cross  = new LightPoly { Layer = "B", Coords = { -5, -5, 5, 5 } }; // 1 vertex in
            var outside= new LightPoly { Layer = "C", Coords = { 20, 20, 30, 30 } }; // 0 vertices in
            // The expected rule is that a polygon is kept if any vertex falls in the box. inside
            // has (5,5) in and (50,50) out, and cross has (5,5) in and (-5,-5) out. outside has
            // both points beyond 10, so 2 of 3 survive.
            var kept = CapLightFile.FilterInsideBox(new[] { inside, cross, outside }, el);
            Check("Any-vertex filter keeps 2 of 3", kept.Count == 2, "n=" + kept.Count, ref pass, ref fail, lines);
            Check("Outside poly excluded", !kept.Contains(outside), null, ref pass, ref fail, lines);
            // The list holds the same instance, so a VertexCount of 2 shows that the outside
            // vertex (50,50) was not trimmed off.
            Check("Whole poly kept (incl. its outside vertices)",
                  kept.Contains(inside) && inside.VertexCount == 2, null, ref pass, ref fail, lines);

            // --- LightPoly → CurveElement --------------------------------------------------
            var cev = CapLightFile.ToCurveElement(new LightPoly { Layer = "L", Coords = { 1, 2, 3, 4, 5, 6 } });
            // Six coords map to three vertices, and Vertices[1] must come from the second pair,
            // (3,4).
            Check("ToCurveElement: 3 vertices", cev.Vertices.Count == 3, null, ref pass, ref fail, lines);
            Check("ToCurveElement: coords mapped",
                  cev.Vertices[1].X == 3 && cev.Vertices[1].Y == 4, null, ref pass, ref fail, lines);

            // --- presets + URL -------------------------------------------------------------
            Check("3 presets", CapLightFile.Presets.Length == 3, null, ref pass, ref fail, lines);
            // Presets[0] is expected to name hidrografia.caplight with a MaxAreaSqKm of 1,000,000.
            // Presets[1] and [2] carry 0, which the check titles treat as unlimited.
            Check("Rios preset has the 1M km² limit",
                  CapLightFile.Presets[0].FileName == "hidrografia.caplight"
                  && CapLightFile.Presets[0].MaxAreaSqKm == 1_000_000, null, ref pass, ref fail, lines);
            Check("Regiões/bacias unlimited",
                  CapLightFile.Presets[1].MaxAreaSqKm == 0 && CapLightFile.Presets[2].MaxAreaSqKm == 0, null, ref pass, ref fail, lines);

            string url = CapLightFile.BuildDownloadUrl("hidrografia.caplight");
            // The actual URL is passed as the detail, so a mismatch prints what was built in the
            // FAIL line.
            Check("Download URL = checkupdate2 + samples",
                  url == "https://updates.example/checkupdate2?file=hidrografia.caplight&cad=samples", url, ref pass, ref fail, lines);

            // The file name is the given code plus ".lightcurve". The URL check expects the same
            // name with a different cad value.
            Check("Logradouros file name", CapLightFile.LogradourosFileName("3550308") == "3550308.lightcurve", null, ref pass, ref fail, lines);
            Check("Logradouros URL = checkupdate2 + IBGE_LOGRADOURO",
                  CapLightFile.BuildLogradourosUrl("3550308")
                  == "https://updates.example/checkupdate2?file=3550308.lightcurve&cad=IBGE_LOGRADOURO",
                  CapLightFile.BuildLogradourosUrl("3550308"), ref pass, ref fail, lines);

            // ESRI query-response parse (no network in tests) + query-URL shape
            const string esriSample = "{ \"features\": [ { \"attributes\": { \"CD_GEOCODM\": 3507506 } } ] }";
            // The attribute is a JSON number, but it is expected back as the string "3507506",
            // taken from the first feature.
            Check("ParseFirstAttribute reads CD_GEOCODM",
                  EsriFeatureQuery.ParseFirstAttribute(esriSample, "CD_GEOCODM") == "3507506", null, ref pass, ref fail, lines);
            // An empty features array and non-JSON input must both come back as "", not null or an
            // exception.
            Check("ParseFirstAttribute empty on no features",
                  EsriFeatureQuery.ParseFirstAttribute("{ \"features\": [] }", "CD_GEOCODM") == "", null, ref pass, ref fail, lines);
            Check("ParseFirstAttribute empty on garbage",
                  EsriFeatureQuery.ParseFirstAttribute("x", "CD_GEOCODM") == "", null, ref pass, ref fail, lines);
            // The min and max coordinates are equal, so the envelope collapses to a point. The
            // false argument is expected to surface as returnGeometry=false in the URL.
            string gq = EsriFeatureQuery.BuildQueryUrl(
                "https://mapasinterativos.ibge.gov.br/arcgis/rest/services/atlas_mun/MapServer/0", "1=1",
                "CD_GEOCODM", -46.6, -23.5, -46.6, -23.5, 0, 0, false);
            Check("Geocode query: returnGeometry=false + point envelope",
                  gq.Contains("returnGeometry=false") && gq.Contains("geometryType=esriGeometryEnvelope"), null, ref pass, ref fail, lines);

            allPassed = fail == 0;
            // The totals line goes last, and its leading newline separates it from the check
            // lines.
            lines.Add($"\n=== CapLight: {pass} passed, {fail} failed ===");
            return lines;
        }

        /// <summary>
        /// Check never throws. It appends detail only to failures, and only when detail is
        /// non-null.
        /// </summary>
        private static void Check(string name, bool ok, string detail, ref int pass, ref int fail, List<string> outLines)
        {
            if (ok) { pass++; outLines.Add("[PASS] " + name); }
            else { fail++; outLines.Add("[FAIL] " + name + (detail != null ? "  -- " + detail : "")); }
        }
    }
}
