/*
 * Checks that Space.ToCapJson output is read back by Space.FromCapJson. The cases cover a
 * top-level "Space" key holding an array of child bodies, item order and runtime types across four
 * kinds of geometry, Spaces nested inside Spaces, and false results on malformed text. Each case
 * builds its input with the builders at the bottom, serialises it, parses it into a fresh Space
 * and inspects Count and Items. Results flow through the local Check into the returned lines and
 * the allPassed flag. The nested case also expects EnumerateDrawables to flatten inner Spaces down
 * to their leaf items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Drawing.Text;
using NetTopologySuite.Operation.Union;
using System.Drawing.Imaging;
using NetTopologySuite.Noding;
using System.Drawing;
using Geometry.Capsign;
using System.Drawing.Drawing2D;
using Space = Geometry.Space;

// =============================================================
//  SpaceCapJsonSelfTest  (29 apr 2026)
//
//  Round-trip self-test for Space's CapJSON wrapper symmetry. The
//  bug being pinned: before this fix, Space.FromCapJson did
//  `var root = jo["Space"] as JObject` — but the emitter wrote
//  `"Space": [ ... ]` (an array). The cast returned null, the
//  method returned false immediately, and the sketch reported
//  "save fail — cs.FromCapJson refused the text (shape)" on
//  every per-clip clipboard-save path.
//
//  Round-trip wrapped:
//      Space s = ...;
//      string capJson = s.ToCapJson();
//      Space t = new Space();
//      bool ok = t.FromCapJson(capJson);
//
//  ok should be true, t.Count should equal s.Count, and the
//  Object payloads should survive.
// =============================================================

namespace Geometry
{
    /// <summary>
    /// Round-trip self-tests for Space's CapJSON wrapper symmetry
    /// (29 apr 2026 — fix).
    /// </summary>
    public static class SpaceCapJsonSelfTest
    {
        /// <summary>
        /// Returns one line per Check plus the summary line; allPassed is true only when no Check
        /// failed.
        /// </summary>
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            var lines = new List<string>();
            int pass = 0, fail = 0;

            // ----- empty Space round-trip -------------------------------
            {
                var sp = new Space();
                string j = sp.ToCapJson();
                var obj = Newtonsoft.Json.Linq.JObject.Parse(j);
                Check("empty: top-level key is Space",
                      obj["Space"] is Newtonsoft.Json.Linq.JArray);
                Check("empty: Space array is empty",
                      obj["Space"] is Newtonsoft.Json.Linq.JArray arr && arr.Count == 0);

                var rt = new Space();
                bool ok = rt.FromCapJson(j);
                // An empty array must still count as a successful parse that yields zero items.
                Check("empty: well-formed empty parses true with 0 items",
                      ok && rt.Count == 0);
            }

            // ----- single CurveElement wrap -----------------------------
            {
                var sp = new Space();
                // Tag CE0, with vertices (0,0) and (5,5) and bulge 0.5 on the second vertex. 0.5
                // is exact in binary, so the == comparison below is exact.
                sp.Add(MakeCurveElement("CE0", dx: 0, bulge: 0.5));
                string j = sp.ToCapJson();

                // Sanity: child body has Object:"CurveElement".
                var obj = Newtonsoft.Json.Linq.JObject.Parse(j);
                // These casts assume the "Space" array exists and that its first element is an
                // object; if the shape differs, this line throws instead of recording a failed
                // Check.
                var first = (Newtonsoft.Json.Linq.JObject)((Newtonsoft.Json.Linq.JArray)obj["Space"])[0];
                Check("inline-CE: item carries Object=CurveElement",
                      (string)first["Object"] == "CurveElement");
                Check("inline-CE: item carries Coordinates",
                      first["Coordinates"] is Newtonsoft.Json.Linq.JArray);

                // Round-trip.
                var rt = new Space();
                // The return value is ignored here; the Count and type checks below carry the
                // result.
                rt.FromCapJson(j);
                Check("inline-CE: 1 item loaded", rt.Count == 1);
                Check("inline-CE: item is CurveElement",
                      rt.Items[0] is CurveElement);
                if (rt.Items[0] is CurveElement ce)
                {
                    Check("inline-CE: 2 vertices", ce.Vertices.Count == 2);
                    Check("inline-CE: bulge preserved", ce.Vertices[1].B == 0.5);
                    Check("inline-CE: Tag preserved",
                          ce.Properties.TryGetValue("Tag", out var t) && t?.ToString() == "CE0");
                }
            }

            // ----- heterogeneous mixed wrap ----------------------------
            {
                var mc  = new MultiCurve();
                mc.AddCurve(MakeCurve("MC.A", 1));
                mc.AddCurve(MakeCurve("MC.B", 2));
                var sp = new Space();
                sp.Add(MakeCurveElement("lead", 0, 0));
                sp.Add(MakeCurve("CURVE", 3));
                sp.Add(mc);
                // Four items of four kinds in a fixed order: a CurveElement, a Curve of 3
                // elements, a MultiCurve with curves of 1 and 2 elements, and Points (1,1) and
                // (2,2). The index checks below expect that order back.
                sp.Add(MakePoints(new double[] { 1, 1, 2, 2 }));

                string j = sp.ToCapJson();
                var rt = new Space();
                bool ok = rt.FromCapJson(j);
                Check("hetero: parse ok", ok);
                Check("hetero: 4 items", rt.Count == 4);
                // Index checks run only when the count matches, so a short result records failures
                // instead of indexing out of range.
                if (rt.Count == 4)
                {
                    Check("hetero: [0] CurveElement", rt.Items[0] is CurveElement);
                    Check("hetero: [1] Curve", rt.Items[1] is Curve);
                    Check("hetero: [2] MultiCurve", rt.Items[2] is MultiCurve);
                    Check("hetero: [3] Points", rt.Items[3] is Points);
                    Check("hetero: Curve kept 3 elements",
                          rt.Items[1] is Curve c && c.CurveElements.Count == 3);
                    Check("hetero: MultiCurve kept 2 curves",
                          rt.Items[2] is MultiCurve mc2 && mc2.Curves.Count == 2);
                    // The second curve is MC.B, which was built with 2 elements.
                    Check("hetero: MultiCurve 2nd curve has 2 elements",
                          rt.Items[2] is MultiCurve mc3 && mc3.Curves[1].CurveElements.Count == 2);
                    Check("hetero: Points kept 2 points",
                          rt.Items[3] is Points p && p.Point.Count == 2);
                }
            }

            // ----- nested Space (inner Space nested inside outer Space) -
            {
                var inner = new Space();
                inner.Add(MakeCurveElement("inner.CE", 7, 0));
                inner.Add(MakeCurve("inner.CV", 1));

                var outer = new Space();
                outer.Add(MakeCurveElement("outer.CE", 0, 0));
                // Outer holds a CurveElement and an inner Space of two items, giving three
                // non-Space leaves in total.
                outer.Add(inner);

                string j = outer.ToCapJson();
                var rt = new Space();
                rt.FromCapJson(j);
                Check("nested: 2 outer items", rt.Count == 2);
                Check("nested: [1] is a Space",
                      rt.Count == 2 && rt.Items[1] is Space);
                if (rt.Count == 2 && rt.Items[1] is Space rtInner)
                {
                    Check("nested: inner has 2 items", rtInner.Count == 2);
                    Check("nested: inner [0] CurveElement",
                          rtInner.Items[0] is CurveElement);
                    Check("nested: inner [1] Curve",
                          rtInner.Items[1] is Curve);
                }

                // EnumerateDrawables flattens recursively.
                var flat = rt.EnumerateDrawables().ToList();
                // A Curve counts as one leaf here rather than as its elements; the expected 3 are
                // outer.CE, inner.CE and inner.CV.
                Check("nested: EnumerateDrawables yields 3 leaves",
                      flat.Count == 3);
                Check("nested: no Space leaks through flatten",
                      flat.All(x => !(x is Space)));
            }

            // ----- malformed input --------------------------------------
            {
                // One instance is reused, and each call must return false regardless of the calls
                // before it.
                var t = new Space();
                Check("malformed: empty string false",
                      t.FromCapJson("") == false);
                Check("malformed: garbage false",
                      t.FromCapJson("not json") == false);
                Check("malformed: object without Space key false",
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

        internal static CurveElement MakeCurveElement(string tag, double dx, double bulge)
        {
            // Builds a two-vertex element from (dx,0) to (dx+5,5); the bulge goes on the second
            // vertex and the first keeps 0.
            var ce = new CurveElement();
            ce.AppendVertXYB(dx,                0,  0.0);
            ce.AppendVertXYB(dx + 5.0, 5, bulge);
            ce.Properties["Tag"] = tag;
            return ce;
        }

        /// <summary>
        /// Element i starts at x = 10·i, is tagged layer.E{i} and has bulge 0.25. For example,
        /// MakeCurve("CURVE", 3) spans x 0–5, 10–15 and 20–25.
        /// </summary>
        internal static Geometry.Curve MakeCurve(string layer, int elements)
        {
            var c = new Geometry.Curve();
            c.Properties["Layer"] = layer;
            for (int i = 0; i < elements; i++)
                c.AddCurveElement(MakeCurveElement(layer + ".E" + i, i * 10.0, 0.25));
            return c;
        }

        internal static Points MakePoints(double[] xy)
        {
            var p = new Points();
            // Reads x,y pairs only while a full pair remains, so an odd trailing value is ignored
            // and an empty array yields no points.
            for (int i = 0; i + 1 < xy.Length; i += 2)
                p.Point.Add(new Point(xy[i], xy[i + 1]));
            return p;
        }
    }
}
