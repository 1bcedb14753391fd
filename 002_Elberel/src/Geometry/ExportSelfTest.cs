using System;
using System.Collections.Generic;
using System.Linq;
using Geometry.Export;
using Newtonsoft.Json.Linq;

namespace Geometry
{
    /// <summary>
    /// Self-tests for the SVG + GeoJSON exporters. Each <code>rc</code>
    /// records a pass/fail line. Tests cover the straight and arc draw
    /// paths, multi-element multi-palette SVG, the GeoJSON
    /// FeatureCollection shape, properties pass-through, projectors,
    /// the CAD-aware pen styles and the <c>scale(1,-1)</c> Y-flip wrapper.
    /// </summary>
    public static class ExportSelfTest
    {
        /// <summary>
        /// Run the export-self-test suite. Returns a list of human-readable lines
        /// describing each check. <paramref name="allPassed"/> is set to true iff
        /// every assertion holds.
        /// </summary>
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            var lines = new List<string>();
            int pass = 0, fail = 0;

            void rc(string name, bool ok, string? detail = null)
            {
                if (ok) { pass++; lines.Add($"[PASS] {name}"); }
                else { fail++; lines.Add($"[FAIL] {name}" + (detail != null ? "  -- " + detail : "")); }
            }

            // ---- 1. SVG: a single straight line renders as <path d="M x1 y1 L x2 y2"> ----
            {
                var c = new CurveElement();
                c.AppendVertXYB(0.0, 0.0, 0.0);
                c.AppendVertXYB(10.0, 0.0, 0.0);
                var svg = new GeometrySvgRenderer().Render(c);
                rc("svg straight: starts with <svg", svg.StartsWith("<svg"));
                rc("svg straight: has viewBox attr", svg.Contains("viewBox=\""));
                rc("svg straight: emits <path", svg.Contains("<path"));
                // Straight segments must NOT use <line> — every polyline
                // element emits as <path>.
                rc("svg straight: no <line element", !svg.Contains("<line"));
                rc("svg straight: path uses L command",
                   svg.Contains("d=\"M 0 0 L 10 0\""), "got: " + Pluck(svg, "d=\""));
                rc("svg straight: Y-flip wrapper present", svg.Contains("transform=\"scale(1,-1)\""));
                rc("svg straight: non-scaling-stroke attribute", svg.Contains("vector-effect=\"non-scaling-stroke\""));
                rc("svg straight: closes </svg>", svg.TrimEnd().EndsWith("</svg>"));
            }

            // ---- 2. SVG: an arc bulge renders as a <path d with an A command per segment> ----
            // Bulge=tan(PI/8) gives a 90° arc of radius 10 from (10,0) to
            // (0,10); after the Y-flip it is written with sweep=1.
            {
                double bulge = Math.Tan(Math.PI / 8.0);
                var c = new CurveElement();
                c.AppendVertXYB(10.0, 0.0, bulge);
                c.AppendVertXYB(0.0, 10.0, 0.0);
                var svg = new GeometrySvgRenderer().Render(c);
                rc("svg arc: emits <path", svg.Contains("<path"));
                rc("svg arc: path-d M 10 0 A 10 10 0 0 1 0 10 (sweep=1)",
                   svg.Contains("d=\"M 10 0 A 10 10 0 0 1 0 10\""),
                   "got: " + Pluck(svg, "d=\""));
            }

            // ---- 2a. SVG: semicircle bulge+ (CCW in Y-up) ----
            {
                const double bulge = 1.0; // bulge=1 → a CCW semicircle.
                var c = new CurveElement();
                c.AppendVertXYB(5.0, 0.0, bulge);
                c.AppendVertXYB(-5.0, 0.0, 0.0);
                // Chord = 10; half-chord = 5; r = 5 * (1 + 1)/(2 * 1) = 5.
                var svg = new GeometrySvgRenderer().Render(c);
                rc("svg semicircle CCW: M 5 0 A 5 5 0 0 1 -5 0",
                   svg.Contains("d=\"M 5 0 A 5 5 0 0 1 -5 0\""),
                   "got: " + Pluck(svg, "d=\""));
            }

            // ---- 2b. SVG: reflex-sweep bulge+ (CCW in Y-up) — large-arc-flag=1 sweep=1 ----
            {
                const double bulge = 2.0; // bulge=2 → reflex CCW (sweep > π in Y-up),
                                          // so the renderer must emit large=1
                                          // sweep=1 after the Y-flip. half=5, |2|. r = 5 * (1+4)/(2*2) = 6.25.
                var c = new CurveElement();
                c.AppendVertXYB(0.0, 0.0, bulge);
                c.AppendVertXYB(10.0, 0.0, 0.0);
                var svg = new GeometrySvgRenderer().Render(c);
                // a flag: 0 = minor, 1 = reflex.
                rc("svg reflex CCW: large=1 sweep=1",
                   svg.Contains(" 0 1 1 "), "got: " + Pluck(svg, "d=\""));
            }

            // ---- 2c. SVG: semicircle bulge- (CW in Y-up) sweeps with sweep=0 after Y-flip ----
            {
                const double bulge = -1.0;
                var c = new CurveElement();
                c.AppendVertXYB(5.0, 0.0, bulge);
                c.AppendVertXYB(-5.0, 0.0, 0.0);
                var svg = new GeometrySvgRenderer().Render(c);
                rc("svg semicircle CW: sweep=0",
                   svg.Contains(" 0 0 0 "), "got: " + Pluck(svg, "d=\""));
            }

            // ---- 2d. SVG: 3-element curve picks 3 distinct palette colours ----
            {
                var cu = new Curve();
                for (int i = 0; i < 3; ++i)
                {
                    var el = new CurveElement();
                    el.AppendVertXYB(i * 10.0, 0.0, 0.0);
                    el.AppendVertXYB(i * 10.0 + 5.0, 0.0, 0.0);
                    cu.AddCurveElement(el);
                }
                var svg = new GeometrySvgRenderer().Render(cu);
                // Index 0..2 map to distinct RGB strokes.
                rc("svg palette: 3 distinct stroke colours used",
                   svg.Contains("#0066cc") && svg.Contains("#cc0000") && svg.Contains("#009953"));
                int pathCount = CountSubstring(svg, "<path");
                rc("svg palette: 3 <path> nodes (one per CurveElement)",
                   pathCount == 3, $"got {pathCount}");
            }

            // ---- 2e. SVG: same-element polyline emits ONE <path> when an arc and a line coexist ----
            // A mixed-segment element emits a single path node whose d
            // carries both L and A commands.
            {
                double bulge = Math.Tan(Math.PI / 8.0);
                var c = new CurveElement();
                c.AppendVertXYB(0.0, 0.0, 0.0);
                c.AppendVertXYB(10.0, 0.0, bulge);  // arc anchored on (10, 0)
                c.AppendVertXYB(10.0, 10.0, 0.0);
                var svg = new GeometrySvgRenderer().Render(c);
                int pathCount = CountSubstring(svg, "<path");
                rc("svg mixed: single <path> for line+arc element", pathCount == 1,
                   $"got {pathCount}");
                rc("svg mixed: path-d contains both L and A",
                   svg.Contains(" L ") && svg.Contains(" A "));
            }

            // ---- 3. GeoJSON: a single straight line yields FeatureCollection / 1 Feature / LineString ----
            {
                var c = new CurveElement();
                c.AppendVertXYB(1.0, 2.0, 0.0);
                c.AppendVertXYB(3.0, 4.0, 0.0);
                var json = new GeometryGeoJsonExporter().Export(c);
                var doc = JObject.Parse(json);
                rc("geojson straight: type=FeatureCollection", (string)doc["type"] == "FeatureCollection");
                var features = (JArray)doc["features"];
                rc("geojson straight: 1 feature", features.Count == 1);
                if (features.Count == 1)
                {
                    var geom = features[0]["geometry"];
                    rc("geojson straight: geometry type=LineString", (string)geom["type"] == "LineString");
                    var coords = (JArray)geom["coordinates"];
                    rc("geojson straight: 2 coords", coords.Count == 2);
                    rc("geojson straight: first = [1,2]",
                        (double)coords[0][0] == 1.0 && (double)coords[0][1] == 2.0);
                }
            }

            // ---- 4. GeoJSON arc → densified samples (16 samples → 17 total points) ----
            {
                double bulge = Math.Tan(Math.PI / 8.0);
                var c = new CurveElement();
                c.AppendVertXYB(10.0, 0.0, bulge);
                c.AppendVertXYB(0.0, 10.0, 0.0);

                var samplesJson = new GeometryGeoJsonExporter { ArcSamples = 16 };
                var json = samplesJson.Export(c);
                var doc = JObject.Parse(json);
                var coords = (JArray)doc["features"][0]["geometry"]["coordinates"];
                rc("geojson arc: 17 coords (1 start + 16 samples)", coords.Count == 17);
                rc("geojson arc: first = [10,0]",
                    (double)coords[0][0] == 10.0 && (double)coords[0][1] == 0.0);
                double xEnd = (double)coords[16][0], yEnd = (double)coords[16][1];
                rc("geojson arc: last sample at V2 ≈ (0,10)",
                    Math.Abs(xEnd - 0.0) < 1e-9 && Math.Abs(yEnd - 10.0) < 1e-9);
            }

            // ---- 5. GeoJSON properties carried through (Layer, Acad.IndexColor) ----
            {
                var c = new CurveElement();
                c.AppendVertXYB(0.0, 0.0, 0.0);
                c.AppendVertXYB(1.0, 0.0, 0.0);
                c.Properties["Layer"] = "ALIGN";
                c.Properties["Acad.IndexColor"] = 1;
                var json = new GeometryGeoJsonExporter().Export(c);
                var doc = JObject.Parse(json);
                var props = doc["features"][0]["properties"];
                rc("geojson properties: Layer preserved",
                   (string)props["Layer"] == "ALIGN");
                rc("geojson properties: Acad.IndexColor preserved",
                   (int)props["Acad.IndexColor"] == 1);
            }

            // ---- 6. Monochrome style paints every stroke #222 ----
            {
                var c = new CurveElement();
                c.AppendVertXYB(0.0, 0.0, 0.0);
                c.AppendVertXYB(10.0, 0.0, 0.0);
                var render = new GeometrySvgRenderer { Style = RenderStyle.Monochrome("#222") };
                var svg = render.Render(c);
                rc("svg monochrome: uses #222 stroke", svg.Contains("stroke=\"#222\""));
                rc("svg monochrome: no palette colours", !svg.Contains("#0066cc"));
            }

            // ---- 7. GeoJSON without a projector passes coordinates through unchanged ----
            {
                // A straight line with two real points produces a 2-coord LineString.
                var c1 = new CurveElement();
                c1.AppendVertXYB(100.0, 200.0, 0.0);
                c1.AppendVertXYB(300.0, 400.0, 0.0);
                var ex1 = new GeometryGeoJsonExporter();
                var doc1 = JObject.Parse(ex1.Export(c1));
                var coords1 = (JArray)doc1["features"][0]["geometry"]["coordinates"];
                rc("geojson identity-projector: first = [100,200]",
                    (double)coords1[0][0] == 100.0 && (double)coords1[0][1] == 200.0);
            }

            // ---- 8. GeoJSON Projector applies per-vertex (lat/lon swap) ----
            {
                // Custom projector swaps the axes: emit (Y_dxf, X_dxf).
                var c = new CurveElement();
                c.AppendVertXYB(100.0, 200.0, 0.0);
                c.AppendVertXYB(300.0, 400.0, 0.0);
                var ex = new GeometryGeoJsonExporter
                {
                    Projector = (x, y) => (y, x),
                };
                var doc = JObject.Parse(ex.Export(c));
                var coords = (JArray)doc["features"][0]["geometry"]["coordinates"];
                rc("geojson projector: swap applied to V1",
                    (double)coords[0][0] == 200.0 && (double)coords[0][1] == 100.0);
                rc("geojson projector: swap applied to V2",
                    (double)coords[1][0] == 400.0 && (double)coords[1][1] == 300.0);
            }

            // ---- 9. GeoJSON arc Projector applied across densification ----
            {
                // Bulge=tan(π/8) → 90° arc from (10,0) to (0,10).
                // The projector halves every densified sample's X and Y.
                // With ArcSamples=8 the output has 9 points ([first, …, last]).
                double bulge = System.Math.Tan(System.Math.PI / 8.0);
                var c = new CurveElement();
                c.AppendVertXYB(10.0, 0.0, bulge);
                c.AppendVertXYB(0.0, 10.0, 0.0);
                var ex = new GeometryGeoJsonExporter
                {
                    ArcSamples = 8,
                    Projector = (x, y) => (x * 0.5, y * 0.5),
                };
                var doc = JObject.Parse(ex.Export(c));
                var coords = (JArray)doc["features"][0]["geometry"]["coordinates"];
                rc("geojson projector across arc: 9 points (1 start + 8 samples)",
                    coords.Count == 9);
                rc("geojson projector across arc: V1 halved → [5, 0]",
                    (double)coords[0][0] == 5.0 && (double)coords[0][1] == 0.0);
                rc("geojson projector across arc: last sample halved",
                    System.Math.Abs((double)coords[8][0] - 0.0) < 1e-9
                        && System.Math.Abs((double)coords[8][1] - 5.0) < 1e-9);
            }

            // ---- 10. SVG: per-Feature pen colour when Properties carry an AutoCAD colour ----
            {
                var c = new CurveElement();
                c.AppendVertXYB(0.0, 0.0, 0.0);
                c.AppendVertXYB(1.0, 0.0, 0.0);
                c.Properties["Acad.RgbColor"] = "255,128,0";
                var render = new GeometrySvgRenderer { Style = RenderStyle.CapStyleAware() };
                var svg = render.Render(c);
                // #ff8000 = (255,128,0)
                rc("capstyle RgbColor: stroke = #ff8000",
                   svg.Contains("stroke=\"#ff8000\""), "got: " + Pluck(svg, "stroke=\""));
            }

            // ---- 11. SVG: ACI colour — 1=red, 7 (white fg) hits the "white-bg ⇒ black" fallback ----
            {
                var c = new CurveElement();
                c.AppendVertXYB(0.0, 0.0, 0.0);
                c.AppendVertXYB(1.0, 0.0, 0.0);
                c.Properties["Acad.IndexColor"] = 1;
                var render = new GeometrySvgRenderer { Style = RenderStyle.CapStyleAware() };
                var svg = render.Render(c);
                rc("capstyle ACI 1 → #ff0000", svg.Contains("stroke=\"#ff0000\""));

                c = new CurveElement();
                c.AppendVertXYB(0.0, 0.0, 0.0);
                c.AppendVertXYB(1.0, 0.0, 0.0);
                c.Properties["Acad.IndexColor"] = 7;
                svg = new GeometrySvgRenderer { Style = RenderStyle.CapStyleAware() }.Render(c);
                rc("capstyle ACI 7 → #000000 (black for white bg)", svg.Contains("stroke=\"#000000\""));
            }

            // ---- 11b. SVG: ACI = 256 (ByLayer) falls through to palette ----
            {
                var c = new CurveElement();
                c.AppendVertXYB(0.0, 0.0, 0.0);
                c.AppendVertXYB(1.0, 0.0, 0.0);
                c.Properties["Acad.IndexColor"] = 256;
                var svg = new GeometrySvgRenderer { Style = RenderStyle.CapStyleAware() }.Render(c);
                rc("capstyle ACI 256 (ByLayer) → palette fallback (#0066cc for idx 0)",
                   svg.Contains("stroke=\"#0066cc\""));
            }

            // ---- 12. SVG: linetype "DASHED" → SVG stroke-dasharray="8 4" ----
            {
                var c = new CurveElement();
                c.AppendVertXYB(0.0, 0.0, 0.0);
                c.AppendVertXYB(1.0, 0.0, 0.0);
                c.Properties["Acad.Linetype"] = "DASHED";
                var svg = new GeometrySvgRenderer { Style = RenderStyle.CapStyleAware() }.Render(c);
                rc("capstyle DASHED → stroke-dasharray=\"8 4\"",
                   svg.Contains("stroke-dasharray=\"8 4\""), "got: " + Pluck(svg, "dasharray=\""));
            }

            // ---- 12b. SVG: linetype scale halves the dasharray components ----
            {
                var c = new CurveElement();
                c.AppendVertXYB(0.0, 0.0, 0.0);
                c.AppendVertXYB(1.0, 0.0, 0.0);
                c.Properties["Acad.Linetype"] = "DASHED";
                c.Properties["Acad.LinetypeScale"] = 0.5;
                var svg = new GeometrySvgRenderer { Style = RenderStyle.CapStyleAware() }.Render(c);
                rc("capstyle LinetypeScale 0.5: dash = \"4 2\"",
                   svg.Contains("stroke-dasharray=\"4 2\""), "got: " + Pluck(svg, "dasharray=\""));
            }

            // ---- 13. SVG: two CurveElements with the same Acad.Layer get the same stroke ----
            {
                var c1 = new CurveElement();
                c1.AppendVertXYB(0.0, 0.0, 0.0);
                c1.AppendVertXYB(1.0, 0.0, 0.0);
                c1.Properties["Acad.Layer"] = "ALIGN";
                var c2 = new CurveElement();
                c2.AppendVertXYB(0.0, 1.0, 0.0);
                c2.AppendVertXYB(1.0, 1.0, 0.0);
                c2.Properties["Acad.Layer"] = "ALIGN";
                var cu = new Curve();
                cu.AddCurveElement(c1);
                cu.AddCurveElement(c2);

                var render = new GeometrySvgRenderer { Style = RenderStyle.CapStyleAware() };
                var svg = render.Render(cu);

                // Collect every `stroke="..."` value in document order.
                var strokes = new List<string>();
                int idx = 0;
                while ((idx = svg.IndexOf("stroke=\"", idx, StringComparison.Ordinal)) >= 0)
                {
                    int valueStart = idx + "stroke=\"".Length;
                    int valueEnd = svg.IndexOf('"', valueStart);
                    if (valueEnd > valueStart) strokes.Add(svg.Substring(valueStart, valueEnd - valueStart));
                    idx = valueEnd;
                }
                // The first two stroke values must match.
                bool same = strokes.Count >= 2 && strokes[0] == strokes[1];
                rc("capstyle same-layer: both ALIGN elements get the same colour",
                    same, "strokes: " + string.Join(",", strokes));
            }

            // ---- 14. SVG: a plain (no-prop) CurveElement falls back to the palette colour ----
            {
                var c = new CurveElement();
                c.AppendVertXYB(0.0, 0.0, 0.0);
                c.AppendVertXYB(1.0, 0.0, 0.0);
                var svg = new GeometrySvgRenderer { Style = RenderStyle.CapStyleAware() }.Render(c);
                rc("capstyle plain geometry → palette colour (#0066cc)",
                   svg.Contains("stroke=\"#0066cc\""));
            }

            allPassed = (fail == 0);
            lines.Add($"---- {pass} passed, {fail} failed ----");
            return lines;
        }

        private static string Pluck(string haystack, string needle)
        {
            int i = haystack.IndexOf(needle, StringComparison.Ordinal);
            if (i < 0) return "(needle not found)";
            int end = Math.Min(haystack.Length, i + 80);
            return haystack.Substring(i, end - i);
        }

        private static int CountSubstring(string haystack, string needle)
        {
            int count = 0, i = 0;
            while ((i = haystack.IndexOf(needle, i, StringComparison.Ordinal)) >= 0)
            {
                count++;
                i += needle.Length;
            }
            return count;
        }
    }
}
