using System;
using System.Collections.Generic;

namespace Geometry
{
    /// <summary>
    /// Self-test for the Curve* wrapper methods: AnyHasBulge, AreAllClosed, BoundingBoxAll, CentroidAll,
    /// BoundingBoxAllRect, ReverseAll, RotateAllCentroid, CloneCurve, and FromEsriJsonItem /
    /// FromEsriJsonWhole / ToEsriJson — including the closing vertex being dropped on Esri output and
    /// kept on Esri input. Synthesized fixtures, no project or data files.
    /// </summary>
    public static class CurveWrappersSelfTest
    {
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            var lines = new List<string>();
            int pass = 0, fail = 0;

            // 1 — AnyHasBulge / AreAllClosed: two closed rects, no bulge. A circle adds a bulge;
            //     an open segment breaks closure.
            {
                var c = TestCurve();
                Tr("anyBulge: squares false", !c.AnyHasBulge());
                c.AddCurveElement(CurveElement.CreateCircle(50, 0, 5));
                Tr("anyBulge: with circle true", c.AnyHasBulge());
                Tr("allClosed: all closed true", c.AreAllClosed());
                c.AddCurveElement(CurveElement.CreateLine(0, 0, 1, 1));
                Tr("allClosed: open line breaks it", !c.AreAllClosed());
            }

            // 2 — BBAll: two 10×10 squares at x∈[0,10] and x∈[20,30] → combined [0, 30] × [0, 10]
            {
                var c = TestCurve();
                Tr("bboxAll: extents", c.BoundingBoxAll(out double gx0, out double gx1, out double gy0, out double gy1)
                    && Ts(gx0, 0) && Ts(gx1, 30) && Ts(gy0, 0) && Ts(gy1, 10));
            }

            // BBAll: empty curve → false (no bbox)
            Tr("bboxAll: empty curve false", !new Curve().BoundingBoxAll(out _, out _, out _, out _));

            // 3 — CentroidAll = bbox midpoint = ((0+30)/2, (0+10)/2) = (15, 5)
            {
                var c = TestCurve();
                var ct = c.CentroidAll();
                Tr("centroidAll: bbox midpoint", Ts(ct.x, 15) && Ts(ct.y, 5));
            }

            // 4 — BBAllRect: (0, 0, 30, 10) closed axis-aligned rect; Area = (30−0)·(10−0) = 300
            {
                var c = TestCurve();
                var planar = c.BoundingBoxAllRect(0);
                Tr("bboxAllRect: closed rect area 300", planar != null && Ts(planar.Area(), 300));
            }

            // 5 — ReverseAll: single line (0,0)-(10,0) → (10,0)-(0,0)
            {
                var c = new Curve();
                var ce = CurveElement.CreateLine(0, 0, 10, 0);
                c.AddCurveElement(ce);
                c.ReverseAll();
                Tr("reverseAll: vertices flipped", c.CurveElements[0].Vertices[0].X == 10);
            }

            // 6 — RotateAllCentroid π: combined bbox (0..30)×(0..10), centroid (15,5).
            //     Rotated 180° about the centroid, the first square lands where the second one was.
            {
                var c = TestCurve();
                c.RotateAllCentroid(Math.PI);
                c.CurveElements[0].GetBoundingBox(out double r1x0, out double r1x1, out double r1y0, out double r1y1, out _, out _);
                Tr("rotateAllCentroid: square 1 onto square 2",
                    Ts(r1x0, 20) && Ts(r1x1, 30) && Ts(r1y0, 0) && Ts(r1y1, 10));
            }

            // 7 — Clone: deep copy.
            //     Mutating the clone must NOT affect the original.
            {
                var origC = TestCurve();
                origC.Properties["Curve.Name"] = "orig";
                var cloneC = origC.CloneCurve();
                cloneC.CurveElements[0].Vertices[0] = new Vertex(99, 99, 0);
                cloneC.Properties["Curve.Name"] = "copy";
                Tr("clone: vertices independent", origC.CurveElements[0].Vertices[0].X == 0);
                Tr("clone: properties independent", (string)origC.Properties["Curve.Name"] == "orig");
                Tr("clone: Parent wired", ReferenceEquals(cloneC.CurveElements[0].Parent, cloneC));
            }

            // ---------- FromEsriJson / ToEsriJson ----------

            // 8 — EsriIn rings: two rings, 5-vertex closed (repeated V0). The closing vertex is kept.
            {
                string js = @"{ ""rings"": [
                    [[0,0],[10,0],[10,10],[0,10],[0,0]],
                    [[20,0],[30,0],[30,10],[20,10],[20,0]]
                ]}";
                var c = new Curve();
                Tr("esriIn: rings parsed", c.FromEsriJsonItem(js) && c.CurveElements.Count == 2);
                Tr("esriIn: ring is closed (Esri input repeats V0)", c.CurveElements[0].IsClosed());
                Tr("esriIn: coords land", c.CurveElements[1].Vertices[0].X == 20);
            }

            // 9 — EsriIn paths (polyline)
            {
                string js = @"{ ""paths"": [[[0,0],[5,5],[10,0]]] }";
                var c = new Curve();
                Tr("esriIn: paths parsed", c.FromEsriJsonItem(js) && c.CurveElements.Count == 1
                    && c.CurveElements[0].Vertices.Count == 3);
            }

            // 10 — EsriIn unsupported shape or invalid text → false
            {
                Tr("esriIn: unknown tag rejected", !new Curve().FromEsriJsonItem("{ \"foo\": 1 }"));
                Tr("esriIn: garbage rejected", !new Curve().FromEsriJsonItem("not json"));
            }

            // 11 — EsriIn feature (geometry + attributes): attributes land in the curve's Properties
            {
                string js = @"{
                    ""geometry"": { ""paths"": [[[0,0],[10,0]]] },
                    ""attributes"": { ""NAME"": ""BR-010"", ""KM"": 46.5 }
                }";
                var c = new Curve();
                Tr("esriIn: feature geometry parsed", c.FromEsriJsonItem(js) && c.CurveElements.Count == 1);
                Tr("esriIn: attributes → curve Properties",
                    (string)c.Properties["NAME"] == "BR-010" && Convert.ToDouble(c.Properties["KM"]) == 46.5);
                var noAttr = new Curve();
                noAttr.FromEsriJsonItem(js, addFeaturesAttributesAsProperties: false);
                Tr("esriIn: attributes skippable", !noAttr.Properties.ContainsKey("NAME"));
            }

            // 12 — FromEsriJsonWhole: features container collects each item's curve
            {
                string js = @"{ ""features"": [
                    { ""geometry"": { ""paths"": [[[0,0],[1,0]]] } },
                    { ""geometry"": { ""paths"": [[[2,0],[3,0]]] } }
                ]}";
                var c = new Curve();
                Tr("esriWhole: features container", c.FromEsriJsonWhole(js) == 2 && c.CurveElements.Count == 2);

                // A bare item (no "features") is parsed directly
                string bare = @"{ ""paths"": [[[0,0],[1,0]]] }";
                var c2 = new Curve();
                Tr("esriWhole: bare item fallback", c2.FromEsriJsonWhole(bare) == 1);
            }

            // 13 — EsriOut polygon for closed-by-area curve. The closing vertex is dropped on output.
            {
                var c = TestCurve();        // two closed rects
                string outJson = c.ToEsriJson(forcePolyline: false, formatted: false,
                    featurePostService: false);

                Tr("esriOut: polygon type for closed curve",
                    outJson.Contains("esriGeometryPolygon"));
                Tr("esriOut: rings tag", outJson.Contains("\"rings\""));

                // Each ring should now have 4 points after dropping the closing 5th
                var jo = Newtonsoft.Json.Linq.JObject.Parse(outJson);
                var ring0 = (Newtonsoft.Json.Linq.JArray)jo["geometries"][0]["rings"][0];
                Tr("esriOut: closing vertex dropped (VBA parity)", ring0.Count == 4,
                    $"got {ring0.Count}");
            }

            // 14 — EsriOut polyline for an open curve (forcePolyline false). Open curve → polyline.
            {
                var c = new Curve();
                c.AddCurveElement(CurveElement.CreateLine(0, 0, 10, 0));
                string outJson = c.ToEsriJson(forcePolyline: false, formatted: false,
                    featurePostService: false);
                Tr("esriOut: polyline for open", outJson.Contains("esriGeometryPolyline"));
            }

            // 15 — EsriOut forcePolyline=true forces polyline even for closed curves
            {
                var c = TestCurve();
                string outJson = c.ToEsriJson(forcePolyline: true, formatted: false,
                    featurePostService: false);
                Tr("esriOut: forcePolyline override", outJson.Contains("esriGeometryPolyline"));
            }

            // 16 — EsriOut featurePost=true uses "attributes"+"geometry" (no "geometries" wrapper)
            {
                var c = TestCurve();
                string outJson = c.ToEsriJson(forcePolyline: false, formatted: false,
                    featurePostService: true);
                Tr("esriOut: featurePost shape",
                    outJson.Contains("\"attributes\"") && outJson.Contains("\"geometry\"")
                    && !outJson.Contains("\"geometries\""));
            }

            // 17 — Round-trip: a polyline curve through EsriOut → EsriIn produces the same vertex count
            {
                var c = new Curve();
                c.AddCurveElement(CurveElement.CreateLine(0, 0, 10, 0));
                string outJson = c.ToEsriJson(forcePolyline: false, formatted: false,
                    featurePostService: false);

                var roundtrip = new Curve();
                roundtrip.FromEsriJsonWhole(outJson);
                Tr("esriOut: polyline round-trips", roundtrip.CurveElements.Count == 1
                    && roundtrip.CurveElements[0].Vertices.Count == 2);
            }

            allPassed = fail == 0;
            lines.Add($"--- {pass} passed, {fail} failed ---");
            return lines;

            void Tr(string name, bool ok, string detail = null)
            {
                if (ok) { pass++; lines.Add("[PASS] " + name); }
                else { fail++; lines.Add("[FAIL] " + name + (detail != null ? "  -- " + detail : "")); }
            }
        }

        internal static bool Ts(double a, double b, double tol = 1e-9) => Math.Abs(a - b) <= tol;

        // Two 10×10 rectangular closed elements: [0,0]-[10,10] and [20,0]-[30,10]
        internal static Curve TestCurve()
        {
            var c = new Curve();
            c.AddCurveElement(CurveElement.CreateRectangle(0, 0, 10, 10));
            c.AddCurveElement(CurveElement.CreateRectangle(20, 0, 10, 10));
            return c;
        }
    }
}
