using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Drawing.Text;
using NetTopologySuite.Operation.Union;
using System.Drawing.Imaging;
using NetTopologySuite.Noding;
using Geometry.Capsign;
using System.Drawing.Drawing2D;
using Space = Geometry.Space;

// =============================================================
//  MultiCurveCapJsonSelfTest  (29 apr 2026)
//
//  Round-trip self-test for the CapJSON wrapper-key symmetry on
//  MultiCurve. After the wrapper-key bug fix, MultiCurve.ToCapJson
//  emits `{ "MultiCurve": [ <Curve>, ... ] }`; this test verifies:
//    * every clip's emitted JSON is parseable + has the right
//      wrapper key
//    * FromCapJson accepts that wrapper key
//    * curve composition / order / per-curve element count survive
//    * backward compat: the old { "Geometry": [...] } input still
//      loads (FromCapJson falls back)
//    * malformed inputs return false
// =============================================================

namespace Geometry
{
    /// <summary>
    /// Round-trip self-tests for the MultiCurve CapJSON wrapper-key
    /// symmetry (29 apr 2026 — fix for the sketch's `FromCapJson`
    /// refusing emitted clips because the emitter wrapped children
    /// under `{ "Geometry": [...] }` while the parser expected
    /// `{ "MultiCurve": [...] }`).
    /// </summary>
    public static class MultiCurveCapJsonSelfTest
    {
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            var lines = new List<string>();
            int pass = 0, fail = 0;

            // ----- empty MultiCurve round-trip --------------------------
            {
                var mc = new MultiCurve();
                string j = mc.ToCapJson();
                var obj = Newtonsoft.Json.Linq.JObject.Parse(j);
                Check("empty: top-level key is MultiCurve",
                      obj["MultiCurve"] is Newtonsoft.Json.Linq.JArray);
                Check("empty: MultiCurve array is empty",
                      obj["MultiCurve"] is Newtonsoft.Json.Linq.JArray arr
                        && arr.Count == 0);
                Check("empty: NO 'Geometry' key at top",
                      obj["Geometry"] == null);

                var rt = new MultiCurve();
                bool theirs = rt.FromCapJson(j);
                Check("empty: FromCapJson returns false on empty list",
                      !theirs && rt.Curves.Count == 0);
            }

            // ----- one Curve round-trip ---------------------------------
            {
                var mc = new MultiCurve();
                mc.AddCurve(MakeCurve("ALIGN", elements: 2));
                string j = mc.ToCapJson();
                var rt = new MultiCurve();
                bool ok = rt.FromCapJson(j);
                Check("single: load returns true", ok);
                Check("single: 1 curve loaded", rt.Curves.Count == 1);
                if (rt.Curves.Count == 1)
                {
                    var c = rt.Curves[0];
                    Check("single: 2 elements preserved",
                          c.CurveElements.Count == 2);
                    Check("single: layer preserved",
                          c.Properties.TryGetValue("Layer", out var l)
                            && l?.ToString() == "ALIGN");
                    Check("single: E0 tag preserved",
                          c.CurveElements[0].Properties.TryGetValue("Tag", out var t)
                            && t?.ToString() == "ALIGN.E0");
                    Check("single: E1 bulge preserved",
                          c.CurveElements[1].Vertices[1].B == 0.25);
                }
            }

            // ----- multi-curve composition ------------------------------
            {
                var mc = new MultiCurve();
                mc.AddCurve(MakeCurve("L1", elements: 1));
                mc.AddCurve(MakeCurve("L2", elements: 1));
                mc.AddCurve(MakeCurve("L3", elements: 1));
                string j = mc.ToCapJson();
                var obj = Newtonsoft.Json.Linq.JObject.Parse(j);
                Check("multi: 3 curve bodies in the array",
                      obj["MultiCurve"] is Newtonsoft.Json.Linq.JArray arr
                        && arr.Count == 3);

                var rt = new MultiCurve();
                rt.FromCapJson(j);
                Check("multi: 3 curves round-tripped", rt.Curves.Count == 3);
                if (rt.Curves.Count == 3)
                {
                    Check("multi: order preserved L1,L2,L3",
                          (string)rt.Curves[0].Properties["Layer"] == "L1"
                            && (string)rt.Curves[1].Properties["Layer"] == "L2"
                            && (string)rt.Curves[2].Properties["Layer"] == "L3");
                }
            }

            // ----- each curve carries an "Object":"Curve" body ----------
            // Pin: the parser (Curve.FromCapJson) is what discriminates a
            // wrapper-array child body via the "Object":"Curve" field. The
            // emitter MUST set that or the parser drops every child.
            {
                var mc = new MultiCurve();
                mc.AddCurve(MakeCurve("X", elements: 1));
                string j = mc.ToCapJson();
                var obj = Newtonsoft.Json.Linq.JObject.Parse(j);
                Newtonsoft.Json.Linq.JObject body = (Newtonsoft.Json.Linq.JObject)((Newtonsoft.Json.Linq.JArray)obj["MultiCurve"])[0];
                Check("inner: body has Object=Curve",
                      (string)body["Object"] == "Curve");
                Check("inner: body has CurveElement array",
                      body["CurveElement"] is Newtonsoft.Json.Linq.JArray);
                Check("inner: body has Properties.Id",
                      body["Properties"]?["Id"] != null);
            }

            // ----- Geometry-key fallback (forward/backward compat) -----
            // The original CapJSON branch wrapped each child under "Geometry".
            // FromCapJson must still accept that shape as a fallback so any
            // older files keep loading.
            {
                var mc = new MultiCurve();
                mc.AddCurve(MakeCurve("GEOPARITY", elements: 1));
                string j = mc.ToCapJson();
                // Hand-build the legacy shape: take the array we just emitted,
                // wrap it under { "Geometry": ... } instead of { "MultiCurve": ... }.
                var obj = Newtonsoft.Json.Linq.JObject.Parse(j);
                var arrToken = (Newtonsoft.Json.Linq.JArray)obj["MultiCurve"];
                var legacy = new Newtonsoft.Json.Linq.JObject {
                    ["Geometry"] = arrToken
                };
                var rt = new MultiCurve();
                bool ok = rt.FromCapJson(legacy.ToString());
                Check("geometry-key: input accepted as fallback",
                      ok
                        && rt.Curves.Count == 1
                        && rt.Curves[0].Properties.TryGetValue("Layer", out var l)
                        && l?.ToString() == "GEOPARITY");
            }

            // ----- malformed input --------------------------------------
            {
                var t = new MultiCurve();
                Check("malformed: empty string false",
                      t.FromCapJson("") == false);
                Check("malformed: garbage false",
                      t.FromCapJson("not json") == false);
                Check("malformed: object without wrapper false",
                      t.FromCapJson("{\"Other\":[]}") == false);
            }

            allPassed = fail == 0;
            lines.Add($"---- {pass} passed, {fail} failed ----");
            return lines;

            void Check(string name, bool ok, string? detail = null)
            {
                if (ok) { pass++; lines.Add("[PASS] " + name); }
                else    { fail++; lines.Add("[FAIL] " + name + (detail is null ? "" : "  -- " + detail)); }
            }
        }

        // ----- builders ---------------------------------------------------

        internal static Geometry.Curve MakeCurve(string layer, int elements)
        {
            var c = new Geometry.Curve();
            c.Properties["Layer"] = layer;
            for (int i = 0; i < elements; i++)
            {
                var ce = new CurveElement();
                ce.AppendVertXYB(i * 10.0, 0,  0.0);
                ce.AppendVertXYB(i * 10.0 + 5, 5, 0.25);
                ce.Properties["Tag"] = layer + ".E" + i;
                c.AddCurveElement(ce);
            }
            return c;
        }
    }
}
