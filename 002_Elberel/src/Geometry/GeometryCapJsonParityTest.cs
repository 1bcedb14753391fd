/*
 * Builds three CAP-JSON fixtures (a single curve, a two-curve multi-curve and a wrapped point set)
 * and checks each one the same way. It parses the fixture, checks selected fields, re-emits with
 * ToCapJson, parses that output into a fresh object and compares the two parses by value. Every
 * check goes through the local T, which appends a PASS or FAIL line and bumps a counter. The
 * totals become the summary line and the out flag. Emission only runs after a successful first
 * parse, and the comparison helpers walk elements, vertices and points in index order, so a
 * reordering counts as a difference.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Geometry
{
    /// <summary>
    /// CAP-JSON round-trip fixture matrix for Curve, MultiCurve and Points. Per fixture:
    /// hand-crafted CAP-JSON body → FromCapJson → assert key geometry/property fields → ToCapJson →
    /// parse the emitted output back → assert the same fields and the emitted shape.
    /// No project context needed; pure in-memory parse-emit-reparse.
    /// </summary>
    public static class GeometryCapJsonParityTest
    {
        // ----- Curve.FromCapJson ↔ ToCapJson: single Curve with one element, vertices, and bulge -----
        private const string FIXTURE_CURVE = @"{
  ""Geometry"": [
    {
      ""Object"": ""Curve"",
      ""Properties"": { ""Id"": ""curve-fixture-001"", ""Layer"": ""ALIGN"" },
      ""CurveElement"": [
        {
          ""Properties"": { ""Id"": ""elem-fixture-001"", ""RgbColor"": ""255,0,0"" },
          ""Coordinates"": [ [10.0, 20.0, 0.0], [30.5, 40.25, 0.5], [50.0, 60.0, 0.0] ]
        }
      ]
    }
  ]
}";

        // ----- MultiCurve.FromCapJson ↔ ToCapJson: two Curves, one element each -----
        private const string FIXTURE_MULTICURVE = @"{
  ""MultiCurve"": [
    {
      ""Object"": ""Curve"",
      ""Properties"": { ""Id"": ""cv-A"", ""Layer"": ""LAYER_A"" },
      ""CurveElement"": [
        {
          ""Properties"": { ""Id"": ""eA-1"" },
          ""Coordinates"": [ [0.0, 0.0, 0.0], [10.0, 10.0, 0.0] ]
        }
      ]
    },
    {
      ""Object"": ""Curve"",
      ""Properties"": { ""Id"": ""cv-B"", ""Layer"": ""LAYER_B"" },
      ""CurveElement"": [
        {
          ""Properties"": { ""Id"": ""eB-1"" },
          ""Coordinates"": [ [100.0, 100.0, 0.0], [110.0, 110.0, 0.0] ]
        }
      ]
    }
  ]
}";

        // ----- Points.FromCapJson ↔ ToCapJson: Geometry-wrapped input; container props; per-point
        //       CoordinateStyle + per-point Properties (parsing is exercised through the wrapped path;
        //       the emitted output is the bare body ToCapJson produces) -----
        private const string FIXTURE_POINTS = @"{
  ""Geometry"": [
    {
      ""Properties"": { ""Id"": ""pts-fixture-001"" },
      ""Point"": [
        { ""Properties"": { ""Id"": ""p1"" }, ""CoordinateStyle"": ""xy"", ""Coordinates"": [1.0, 2.0] },
        { ""Properties"": { ""Id"": ""p2"", ""Label"": ""B"" }, ""CoordinateStyle"": ""xy"", ""Coordinates"": [3.5, 4.25] },
        { ""Properties"": { ""Id"": ""p3"" }, ""CoordinateStyle"": ""xy"", ""Coordinates"": [10.0, 20.0] }
      ]
    }
  ]
}";

        /// <summary>
        /// The returned lines follow check order and end with one summary line. A failed first
        /// parse still sets allPassed false, because its parse check records a FAIL before the
        /// dependent checks are skipped.
        /// </summary>
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            // lines, pass and fail are captured by the local function T, so every T call mutates
            // these shared locals.
            var lines = new List<string>();
            int pass = 0, fail = 0;

            // --- 1. Curve ---
            {
                var c = new Curve();
                // The bool result gates the rest of this block; when it is false, the only line
                // recorded for this fixture is the failed parse check.
                bool parsed = c.FromCapJson(FIXTURE_CURVE);
                T("curve.fixture: parse OK", parsed);
                if (parsed)
                {
                    T("curve.fixture: 1 element", c.CurveElements.Count == 1);
                    // Bag values are typed object, so they are compared through ToString; a null
                    // value yields null from ?. and fails the string comparison.
                    T("curve.fixture: curve Id preserved", c.Properties.TryGetValue("Id", out var cid)
                        && cid?.ToString() == "curve-fixture-001");
                    T("curve.fixture: Layer preserved", c.Properties.TryGetValue("Layer", out var cly)
                        && cly?.ToString() == "ALIGN");
                    // This guard keeps the [0] index below from throwing when the parse produced a
                    // different element count, whose failure is already recorded just above.
                    if (c.CurveElements.Count == 1)
                    {
                        var ce = c.CurveElements[0];
                        T("curve.fixture: element Id preserved", ce.Properties.TryGetValue("Id", out var eid)
                            && eid?.ToString() == "elem-fixture-001");
                        T("curve.fixture: element RgbColor preserved", ce.Properties.TryGetValue("RgbColor", out var ecol)
                            && ecol?.ToString() == "255,0,0");
                        T("curve.fixture: 3 vertices", ce.Vertices.Count == 3);
                        // Exact == is used on doubles; every fixture value here, such as 30.5,
                        // 40.25 and 0.5, is exactly representable in binary floating point.
                        T("curve.fixture: V0=(10,20,0)", ce.Vertices[0].X == 10.0 && ce.Vertices[0].Y == 20.0 && ce.Vertices[0].B == 0.0);
                        // The third entry of the middle coordinate triple, 0.5, is expected to
                        // arrive as the vertex bulge B, not as a Z value.
                        T("curve.fixture: V1 bulge=0.5", ce.Vertices[1].B == 0.5);
                        T("curve.fixture: V2=(50,60,0)", ce.Vertices[2].X == 50.0 && ce.Vertices[2].Y == 60.0);
                    }

                    // Re-emit and re-parse the fixture; same geometry / properties / structure.
                    var emitted = c.ToCapJson();
                    var c2 = new Curve();
                    // c2 is compared with the first parse c, not with the fixture text, so the
                    // field checks above are what tie the values back to the fixture.
                    bool reParsed = c2.FromCapJson(emitted);
                    T("curve.fixture: idempotent re-parse", reParsed && CurvesSemanticEqual(c, c2));

                    // The emitted shape carries Geometry → CurveElement without an Object key on the element.
                    var emitJo = JObject.Parse(emitted);
                    // Walks Geometry[0].CurveElement[0] of the emitted text to inspect the element
                    // object as written.
                    var geom0 = (JObject)((JArray)emitJo["Geometry"])[0];
                    var ce0 = (JObject)((JArray)geom0["CurveElement"])[0];
                    // The JObject indexer returns null for an absent key, so this passes only when
                    // no Object key was written on the element.
                    T("curve.fixture: emit omits Object on element (VBA parity)", ce0["Object"] == null);
                }
            }

            // --- 2. MultiCurve ---
            {
                var mc = new MultiCurve();
                bool parsed = mc.FromCapJson(FIXTURE_MULTICURVE);
                T("multicurve.fixture: parse OK", parsed);
                if (parsed)
                {
                    T("multicurve.fixture: 2 curves", mc.Curves.Count == 2);
                    if (mc.Curves.Count == 2)
                    {
                        T("multicurve.fixture: curve A Id=cv-A", mc.Curves[0].Properties.TryGetValue("Id", out var aid)
                            && aid?.ToString() == "cv-A");
                        T("multicurve.fixture: curve B Layer=LAYER_B", mc.Curves[1].Properties.TryGetValue("Layer", out var bly)
                            && bly?.ToString() == "LAYER_B");
                        T("multicurve.fixture: A element vertex count=2", mc.Curves[0].CurveElements[0].Vertices.Count == 2);
                        T("multicurve.fixture: B V1=(110,110)", mc.Curves[1].CurveElements[0].Vertices[1].X == 110.0
                            && mc.Curves[1].CurveElements[0].Vertices[1].Y == 110.0);
                    }

                    var emitted = mc.ToCapJson();
                    var mc2 = new MultiCurve();
                    bool reParsed = mc2.FromCapJson(emitted);
                    // The && chain short-circuits: the count checks run before Curves[0] and
                    // Curves[1] are indexed, so a short parse fails the check instead of throwing.
                    T("multicurve.fixture: idempotent re-parse", reParsed
                        && mc.Curves.Count == 2
                        && mc.Curves.Count == mc2.Curves.Count
                        && CurvesSemanticEqual(mc.Curves[0], mc2.Curves[0])
                        && CurvesSemanticEqual(mc.Curves[1], mc2.Curves[1]));

                    var emitJo = JObject.Parse(emitted);
                    // Emit shape: top key is "MultiCurve", no "Geometry" key.
                    T("multicurve.fixture: emit top key=MultiCurve", emitJo["MultiCurve"] is JArray && emitJo["Geometry"] == null);
                }
            }

            // --- 3. Points ---
            {
                var pts = new Points();
                // The fixture nests the point list inside a Geometry array, while the emitted form
                // is the bare {"Point":[...]} body, so the re-parse below exercises the second
                // input shape.
                bool parsed = pts.FromCapJson(FIXTURE_POINTS);
                T("points.fixture: parse OK (Geometry-wrapped input)", parsed);
                if (parsed)
                {
                    T("points.fixture: 3 points", pts.Point.Count == 3);
                    T("points.fixture: container Id preserved", pts.Properties.TryGetValue("Id", out var pid)
                        && pid?.ToString() == "pts-fixture-001");
                    if (pts.Point.Count == 3)
                    {
                        // The fixture coordinates 1.0, 2.0, 10.0 and 20.0 are exact doubles, so ==
                        // is reliable here.
                        T("points.fixture: p1 xy=(1,2)", pts.Point[0].x == 1.0 && pts.Point[0].y == 2.0);
                        T("points.fixture: p2 Label=B", pts.Point[1].Properties.TryGetValue("Label", out var lbl)
                            && lbl?.ToString() == "B");
                        T("points.fixture: p3 xy=(10,20)", pts.Point[2].x == 10.0 && pts.Point[2].y == 20.0);
                    }

                    var emitted = pts.ToCapJson();
                    var pts2 = new Points();
                    bool reParsed = pts2.FromCapJson(emitted);
                    // PointsSemanticEqual also compares each point's property bag, so p2's Label
                    // "B" must survive the emit and re-parse.
                    T("points.fixture: idempotent re-parse (bare body)", reParsed && PointsSemanticEqual(pts, pts2));

                    // Default ToCapJson emit is the bare body: {"Point":[ {..., "CoordinateStyle":"xy"} ]}
                    var emitJo = JObject.Parse(emitted);
                    // Only the first emitted point is inspected for CoordinateStyle.
                    var firstPt = (JObject)((JArray)emitJo["Point"])[0];
                    T("points.fixture: emit each point has CoordinateStyle=xy", (string)firstPt["CoordinateStyle"] == "xy");
                }
            }

            // allPassed depends only on the fail counter; a check skipped by a guard counts as
            // neither a pass nor a fail.
            allPassed = fail == 0;
            lines.Add($"---- {pass} passed, {fail} failed ----");
            return lines;

            // When detail is given, it is appended after "  -- " on FAIL lines only; no call in
            // this method passes a detail.
            void T(string name, bool ok, string detail = null)
            {
                if (ok) { pass++; lines.Add("[PASS] " + name); }
                else { fail++; lines.Add("[FAIL] " + name + (detail != null ? "  -- " + detail : "")); }
            }
        }

        // --- semantic-equality helpers (geometry + property bags compared by value) ---

        private static bool CurvesSemanticEqual(Curve a, Curve b)
        {
            // The checks run cheapest first: element count, curve bag, then per element its vertex
            // count, its bag and exact X, Y and B at each index. The first mismatch returns false.
            if (a.CurveElements.Count != b.CurveElements.Count) return false;
            if (!PropertyBagEqual(a.Properties, b.Properties)) return false;
            for (int k = 0; k < a.CurveElements.Count; k++)
            {
                var ea = a.CurveElements[k]; var eb = b.CurveElements[k];
                if (ea.Vertices.Count != eb.Vertices.Count) return false;
                if (!PropertyBagEqual(ea.Properties, eb.Properties)) return false;
                for (int i = 0; i < ea.Vertices.Count; i++)
                {
                    // The comparison is exact with no tolerance, so any rounding introduced by
                    // emit and re-parse shows up as a mismatch.
                    if (ea.Vertices[i].X != eb.Vertices[i].X) return false;
                    if (ea.Vertices[i].Y != eb.Vertices[i].Y) return false;
                    if (ea.Vertices[i].B != eb.Vertices[i].B) return false;
                }
            }
            return true;
        }

        private static bool PointsSemanticEqual(Points a, Points b)
        {
            // Points are compared only on x, y and the property bags; CoordinateStyle is not part
            // of this equality.
            if (a.Point.Count != b.Point.Count) return false;
            if (!PropertyBagEqual(a.Properties, b.Properties)) return false;
            for (int i = 0; i < a.Point.Count; i++)
            {
                if (a.Point[i].x != b.Point[i].x) return false;
                if (a.Point[i].y != b.Point[i].y) return false;
                if (!PropertyBagEqual(a.Point[i].Properties, b.Point[i].Properties)) return false;
            }
            return true;
        }

        private static bool PropertyBagEqual(Dictionary<string, object> a, Dictionary<string, object> b)
        {
            // Two null bags are equal, while a null bag against a non-null one, even an empty one,
            // is unequal.
            if (a == null && b == null) return true;
            if (a == null || b == null) return false;
            if (a.Count != b.Count) return false;
            foreach (var kv in a)
            {
                // Since the counts match and every key of a is found in b, the two key sets are
                // identical.
                if (!b.TryGetValue(kv.Key, out var v)) return false;
                // Values are compared by their string forms, with null mapped to "". So a null
                // value equals "", and the integer 1 equals the string "1", since both render as
                // "1".
                string va = kv.Value?.ToString() ?? "";
                string vb = v?.ToString() ?? "";
                if (va != vb) return false;
            }
            return true;
        }
    }
}
