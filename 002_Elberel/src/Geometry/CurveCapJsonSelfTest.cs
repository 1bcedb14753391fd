/*
 * Exercises the cap-JSON round trip of Curve and CurveElement with five fixed cases: an empty
 * curve, a single element with vertices and properties, picking elements from a three-element
 * curve, caller-supplied Ids, and malformed input. Each assertion goes through Check, which
 * appends a PASS or FAIL line to a shared tally. Run returns those lines plus a closing count
 * line, and sets allPassed when no check failed. Run has no try/catch, so an exception from the
 * code under test reaches the caller instead of being counted as a failure.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Geometry
{
    /// <summary>
    /// Pure-data round-trip tests for <see cref="Curve.ToCapJson"/>, <see cref="Curve.FromCapJson"/>,
    /// <see cref="CurveElement.ToCapJson"/>, and <see cref="CurveElement.FromCapJson"/>. No UI.
    /// Callers print the returned lines and decide pass/fail.
    /// </summary>
    public static class CurveCapJsonSelfTest
    {
        /// <summary>
        /// This is a struct, so Check must receive it by ref; if it were passed by value, the pass
        /// and fail counts would be lost after each call.
        /// </summary>
        struct TestTally { public System.Collections.Generic.List<string> lines; public int pass, fail; }

        public static System.Collections.Generic.IReadOnlyList<string> Run(out bool allPassed)
        {
            var tally = default(TestTally);
            tally.lines = new System.Collections.Generic.List<string>(); tally.pass = 0; tally.fail = 0;
            // ---- Case 1: empty curve emits empty CurveElement array, Id auto-injected ----
            var emptyCurve = new Curve();
            // Unformatted output keeps the emitted text compact; the checks below parse it back
            // with JObject.Parse rather than comparing strings.
            string emptyJson = emptyCurve.ToCapJson(formatted: false);
            var emptyDoc = JObject.Parse(emptyJson);
            string geometryArrayCheck = "empty: top-level Geometry array";
            var emptyGeom = emptyDoc["Geometry"] as JArray;
            // The emitted document must hold exactly one Geometry entry even when the curve has no
            // elements.
            Check(geometryArrayCheck, emptyGeom != null && emptyGeom.Count == 1, null, ref tally);
            var emptyFirst = (JObject)emptyGeom[0];
            Check("empty: Object == Curve", (string)emptyFirst["Object"] == "Curve", null, ref tally);
            string emptyElementsCheck = "empty: CurveElement is empty array";
            var emptyEls = emptyFirst["CurveElement"] as JArray;
            Check(emptyElementsCheck, emptyEls != null && emptyEls.Count == 0, null, ref tally);
            Check("empty: Properties.Id auto-injected on emit",
               emptyFirst["Properties"]?["Id"] != null && !string.IsNullOrEmpty((string)emptyFirst["Properties"]["Id"]), null, ref tally);
            // Round trip empty: load returns false (nothing to load) but top-level Id still gets back-filled.
            var emptyLoaded = new Curve();
            // An index of 0 asks for every element. With none present, the load must report false
            // but still bring back the top-level Properties, including the injected Id.
            bool emptyOk = emptyLoaded.FromCapJson(emptyJson, elementIndex1Based: 0, detectLegacy: true);
            Check("empty: FromCapJson returns false when no elements", !emptyOk && emptyLoaded.Properties.ContainsKey("Id"), null, ref tally);

            // ---- Case 2: single-element curve, vertex + property preservation ----
            var single = new Curve();
            single.Properties["Layer"] = "ALIGN";
            var ce0 = new CurveElement();
            // The third argument is the bulge; the middle vertex gets 0.5 so that a non-zero bulge
            // is carried through the round trip.
            ce0.AppendVertXYB(10, 20, 0.0);
            ce0.AppendVertXYB(30.5, 40.25, 0.5);
            ce0.AppendVertXYB(50, 60, 0.0);
            ce0.Properties["RgbColor"] = "255,0,0";
            single.AddCurveElement(ce0);
            string singleJson = single.ToCapJson(formatted: false);
            var singleLoaded = new Curve();
            bool singleOk = singleLoaded.FromCapJson(singleJson, 0, detectLegacy: true);
            Check("single: load returns true", singleOk, null, ref tally);
            Check("single: 1 element loaded", singleLoaded.CurveElements.Count == 1, null, ref tally);
            // Guarded so that a wrong element count records one failure instead of an index
            // exception in the checks inside.
            if (singleLoaded.CurveElements.Count == 1)
            {
                var got = singleLoaded.CurveElements[0];
                Check("single: 3 vertices preserved", got.Vertices.Count == 3, null, ref tally);
                Check("single: V0 xy", got.Vertices[0].X == 10 && got.Vertices[0].Y == 20, null, ref tally);
                Check("single: V1 bulge preserved", got.Vertices[1].B == 0.5, null, ref tally);
                Check("single: V2 xy", got.Vertices[2].X == 50 && got.Vertices[2].Y == 60, null, ref tally);
                // Comparing through ToString checks the text of the value whatever CLR type it was
                // read back as.
                Check("single: element RgbColor preserved", got.Properties.TryGetValue("RgbColor", out var rgb) && (rgb?.ToString() ?? null) == "255,0,0", null, ref tally);
                Check("single: element Id auto-injected", got.Properties.ContainsKey("Id"), null, ref tally);
            }
            Check("single: curve-level Layer preserved", singleLoaded.Properties.TryGetValue("Layer", out var lyr) && (lyr?.ToString() ?? null) == "ALIGN", null, ref tally);

            // ---- Case 3: multi-element, indexed single-element pick ----
            var multi = new Curve();
            for (int i = 0; i < 3; i++)
            {
                var ce = new CurveElement();
                // Element i starts at x = 10i and carries Tag Ei, so element 0 is E0 at x 0,
                // element 1 is E1 at x 10, and element 2 is E2 at x 20.
                ce.AppendVertXYB(i * 10.0, 0, 0.0);
                ce.AppendVertXYB(i * 10.0 + 5, 5, 0.0);
                ce.Properties["Tag"] = "E" + i;
                multi.AddCurveElement(ce);
            }
            string multiJson = multi.ToCapJson(formatted: false);

            // Pick the SECOND element (1-based) via Curve.FromCapJson.
            var multiPick = new Curve();
            // elementIndex1Based counts from 1, so 2 selects the element tagged E1.
            bool multiPicked = multiPick.FromCapJson(multiJson, elementIndex1Based: 2, detectLegacy: true);
            Check("multi: Curve.FromCapJson elementIndex1Based=2 picks 1 element", multiPicked && multiPick.CurveElements.Count == 1, null, ref tally);
            if (multiPick.CurveElements.Count == 1)
                Check("multi: picked element has Tag=E1", multiPick.CurveElements[0].Properties.TryGetValue("Tag", out var tag) && (tag?.ToString() ?? null) == "E1", null, ref tally);

            // Same pick via CurveElement.FromCapJson with curveSeqIndex=0 (seq form).
            var singleElem = new CurveElement();
            // curveSeqIndex counts from 0, so 0 selects the first element, E0, unlike the 1-based
            // pick above.
            bool singleSelFromCurve = singleElem.FromCapJson(multiJson, curveSeqIndex: 0);
            Check("multi: CurveElement.FromCapJson curveSeqIndex=0 → E0",
               singleSelFromCurve && singleElem.Properties.TryGetValue("Tag", out var tag0) && (tag0?.ToString() ?? null) == "E0", null, ref tally);

            // Load-all: Curve.FromCapJson with loadAll=true must bring all 3.
            var multiAll = new Curve();
            // Index 0 again means load every element, so all three must arrive.
            bool allOk = multiAll.FromCapJson(multiJson, elementIndex1Based: 0, detectLegacy: true);
            Check("multi: load-all returns 3 elements", allOk && multiAll.CurveElements.Count == 3, null, ref tally);

            // ---- Case 4: caller-supplied Id flows through (no overwrite) ----
            var idCurve = new Curve();
            // Preset Ids on both levels must survive emission unchanged, unlike the empty case,
            // where an Id is generated.
            idCurve.Properties["Id"] = "FIXED-CURVE-ID";
            var idElem = new CurveElement();
            idElem.Properties["Id"] = "FIXED-ELEM-ID";
            idElem.AppendVertXYB(0, 0, 0.0);
            idElem.AppendVertXYB(1, 1, 0.0);
            idCurve.AddCurveElement(idElem);
            string idJson = idCurve.ToCapJson(formatted: false);
            var idDoc = JObject.Parse(idJson);
            var idFirst = (JObject)((JArray)idDoc["Geometry"])[0];
            Check("id: curve Id preserved", (string)idFirst["Properties"]["Id"] == "FIXED-CURVE-ID", null, ref tally);
            Check("id: element Id preserved", (string)((JArray)idFirst["CurveElement"])[0]["Properties"]["Id"] == "FIXED-ELEM-ID", null, ref tally);

            // ---- Case 5: malformed inputs are rejected cleanly ----
            var bad = new Curve();
            // Each malformed input must make FromCapJson return false; the same Curve instance is
            // reused for all three.
            Check("malformed: empty string returns false", !bad.FromCapJson("", 0, true), null, ref tally);
            Check("malformed: garbage returns false", !bad.FromCapJson("not json {{{", 0, true), null, ref tally);
            Check("malformed: object without Geometry returns false", !bad.FromCapJson("{\"Other\":[]}", 0, true), null, ref tally);

            allPassed = tally.fail == 0;
            // The summary line goes last, after every PASS and FAIL line.
            tally.lines.Add($"---- {tally.pass} passed, {tally.fail} failed ----");
            return tally.lines;
        }

        /// <summary>
        /// detail is appended only to failure lines and only when it is not null; every call in Run
        /// passes null.
        /// </summary>
        static void Check(string name, bool ok, string detail, ref TestTally tally)
        {
            if (ok) { tally.pass++; tally.lines.Add("[PASS] " + name); }
            else { tally.fail++; tally.lines.Add("[FAIL] " + name + (detail != null ? "  -- " + detail : "")); }
        }
    }
}
