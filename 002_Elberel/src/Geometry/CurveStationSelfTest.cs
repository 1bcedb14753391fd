using System;
using System.Collections.Generic;
using System.Linq;

namespace Geometry
{
    /// <summary>
    /// Self-tests for the Curve.Factor / Curve.Initial Properties Bag,
    /// the station formula, and the LengthNormalized() /
    /// LengthRealToNormalised() / LengthNormalisedToReal() triple API.
    ///
    /// Default Factor = 0 must read as a 1:1 identity scale via the
    /// EffectiveLengthFactor accessor.
    /// </summary>
    public static class CurveStationSelfTest
    {
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            var lines = new List<string>();
            int pass = 0, fail = 0;
            void Rec(string name, bool ok, string detail = null)
            {
                if (ok) { pass++; lines.Add("[PASS] " + name); }
                else { fail++; lines.Add("[FAIL] " + name + (detail != null ? "  -- " + detail : "")); }
            }

            // ---- 1. Default curve (no factor, no initial) ----
            var straight = new CurveElement();
            straight.AppendVertXYB(0, 0, 0);
            straight.AppendVertXYB(100, 0, 0);  // bulge=0 = straight
            Rec("default: LengthFactor = 0", straight.LengthFactor == 0);
            Rec("default: LengthInitial = 0", straight.LengthInitial == 0);
            Rec("default: LengthFinal = 0 (factor 0)", straight.LengthFinal == 0);
            Rec("default: EffectiveLengthFactor = 1 (0→1 rule)",
                straight.EffectiveLengthFactor == 1.0);
            Rec("default: LengthNormalized = Length",
                D(straight.LengthNormalized(), 100));

            // ---- 2. Set per-curve factor / initial via Properties ----
            var c = new CurveElement();
            c.AppendVertXYB(0, 0, 0);
            c.AppendVertXYB(100, 0, 0);          // straight, length 100
            c.LengthFactor = 0.97;
            c.LengthInitial = 46483.8985353041;
            Rec("setter: Curve.Factor stored in Properties bag",
                c.Properties.ContainsKey("Curve.Factor")
                && Convert.ToDouble(c.Properties["Curve.Factor"]) == 0.97);
            Rec("setter: Curve.Initial stored in Properties bag",
                c.Properties.ContainsKey("Curve.Initial")
                && Convert.ToDouble(c.Properties["Curve.Initial"]) == 46483.8985353041);
            Rec("getter: LengthFactor reads back", c.LengthFactor == 0.97);
            Rec("getter: LengthInitial reads back", c.LengthInitial == 46483.8985353041);
            double finalExpected = 46580.8985353041;
            Rec("LengthFinal: factor·L + initial",
                D(c.LengthFinal, finalExpected));

            // ---- 3. Properties robustness: null, string, garbage, default fallback ----
            var robust = new CurveElement();
            robust.AppendVertXYB(0, 0, 0);
            robust.AppendVertXYB(10, 0, 0);
            robust.Properties["Curve.Factor"] = null;
            Rec("read null: returns 0", robust.LengthFactor == 0);
            robust.Properties["Curve.Factor"] = "1.5";
            Rec("read string '1.5': returns 1.5", robust.LengthFactor == 1.5);
            robust.Properties["Curve.Factor"] = "not a number";
            Rec("read garbage: returns 0", robust.LengthFactor == 0);
            robust.Properties["Curve.Factor"] = 1L;
            Rec("read long: returns 1.0", robust.LengthFactor == 1.0);
            robust.Properties["Curve.Factor"] = 0.97;
            Rec("read double: returns 0.97", robust.LengthFactor == 0.97);

            // ---- 4. Real → Normalised / Normalised → Real round-trip ----
            var transformed = new CurveElement();
            transformed.AppendVertXYB(0, 0, 0);
            transformed.AppendVertXYB(100, 0, 0);  // straight, length 100
            transformed.LengthFactor = 0.97;
            transformed.LengthInitial = 46483.8985;
            // Real station 42 m along → 46483.8985 + 0.97 * 42 = 46524.6385
            double realMetres = 42.0;
            double normNM = transformed.LengthRealToNormalised(realMetres, inverted: false);
            Rec("real→norm: 42 m → 46524.7385 (initial + 0.97·42)",
                D(normNM, 46524.6385, 1e-9));
            // Round-trip back
            double back = transformed.LengthNormalisedToReal(normNM, inverted: false);
            Rec("norm→real round-trip: returns 42.0", D(back, realMetres, 1e-9));
            // End of curve (full Length) maps to LengthFinal exactly
            double endNM = transformed.LengthRealToNormalised(100, inverted: false);
            Rec("real→norm at V_last = LengthFinal",
                D(endNM, transformed.LengthFinal, 1e-9));
            // Beyond end → -1 sentinel (out of range)
            double beyond = transformed.LengthRealToNormalised(101, inverted: false);
            Rec("real→norm > Length → -1", beyond == -1);
            // Negative → -1 sentinel
            double neg = transformed.LengthRealToNormalised(-1, inverted: false);
            Rec("real→norm negative → -1", neg == -1);
            // Within tiny epsilon of end → still mapped (not -1)
            double nearEnd = transformed.LengthRealToNormalised(
                100.000000000001, inverted: false);
            Rec("real→norm L + tiny ε tolerated",
                !D(nearEnd, -1, 1e-9) /* nearEnd should be ≈ 46580.898..., not the -1 sentinel */);

            // Inverted: measured back from the curve end → initial + 0.97·(100 − 30)
            double realInv = 30;
            double normInv = transformed.LengthRealToNormalised(realInv, inverted: true);
            Rec("real→norm inverted", D(normInv, 46551.798500000004, 1e-9));

            // ---- 5. Factor = 0 with EffectiveLengthFactor = 1 ----
            var noFactor = new CurveElement();
            noFactor.AppendVertXYB(0, 0, 0);
            noFactor.AppendVertXYB(50, 0, 0);
            noFactor.LengthInitial = 1000;
            // Factor = 0 with (0→1 rule) → Factor effectively 1 → LengthNormalized = Length + Initial
            Rec("factor=0: EffectiveLengthFactor = 1",
                noFactor.EffectiveLengthFactor == 1.0);
            Rec("factor=0: LengthNormalized uses 1",
                D(noFactor.LengthNormalized(), 50 + 1000));
            Rec("factor=0: real→norm uses 1",
                D(noFactor.LengthRealToNormalised(25, inverted: false), 25 + 1000));
            Rec("factor=0: norm→real uses 1",
                D(noFactor.LengthNormalisedToReal(1025, inverted: false), 25));
            // Raw Property untouched: factor=0 stays the 0→1-rule marker.
            Rec("factor=0: raw LengthFactor unchanged", noFactor.LengthFactor == 0);

            // ---- 6. SetLengthFinalChangeFactor ----
            // Set a new absolute end-station target; the implementation adjusts
            // Factor so (Factor · L) + Initial = target.
            var adjFac = new CurveElement();
            adjFac.AppendVertXYB(0, 0, 0);
            adjFac.AppendVertXYB(100, 0, 0);
            adjFac.LengthInitial = 50000.0;
            adjFac.LengthFactor = 1.0;
            // Input target = factor·L + initial where L=100:
            // 0.97·100 + 50000 = 50097
            adjFac.SetLengthFinalChangeFactor(50097.0);
            Rec("SetFinalChangeFactor: factor adjusted to 0.97",
                D(adjFac.LengthFactor, 0.97));
            Rec("SetFinalChangeFactor: LengthFinal hits target",
                D(adjFac.LengthFinal, 50097.0));
            // ---- 7. SetLengthFinalChangeInitial ----
            var adjIni = new CurveElement();
            adjIni.AppendVertXYB(0, 0, 0);
            adjIni.AppendVertXYB(100, 0, 0);
            adjIni.LengthFactor = 0.97;
            adjIni.LengthInitial = 1000.0;
            double oldFinal = adjIni.LengthFinal;  // = 0.97·100 + 1000 = 1097
            // Expected new Initial = oldFinal − 50
            adjIni.SetLengthFinalChangeInitial(50.0);
            Rec("SetFinalChangeInitial: new initial = oldFinal - 50",
                D(adjIni.LengthInitial, oldFinal - 50));

            // ---- 8. ToCapJson round-trips Factor + Initial through the parser ----
            // Hand-write a CurveElement with both factor and initial set,
            // serialise it, parse it back, verify both values survive.
            var origCe = new CurveElement();
            origCe.AppendVertXYB(0, 0, 0);
            origCe.AppendVertXYB(100, 0, 0);
            origCe.LengthFactor = 0.97;
            origCe.LengthInitial = 46483.8985353041;
            string json = origCe.ToCapJson(formatted: true);
            var rtCe = new CurveElement();
            bool rtOk = rtCe.FromCapJson(json, curveSeqIndex: 0);
            Rec("capjson: round-trip parse succeeds", rtOk);
            Rec("capjson: LengthFactor survives round-trip",
                rtCe.LengthFactor == 0.97);
            Rec("capjson: LengthInitial survives round-trip",
                rtCe.LengthInitial == 46483.8985353041);
            Rec("capjson: LengthFinal matches across round-trip",
                D(rtCe.LengthFinal, origCe.LengthFinal));

            // ---- 9. Payload shape: a sample skeleton element loads correctly ----
            // Curve.Factor: 1 (integer JSON literal), Curve.Initial:
            // 46483.8985353041, Id: typical GUID.
            string payloadShaped = @"{
                  ""Geometry"": [{
                    ""Object"": ""Curve"",
                    ""Properties"": { ""Id"": ""sample-curve"" },
                    ""CurveElement"": [{
                      ""Properties"": {
                        ""Curve.Factor"": 1,
                        ""Curve.Initial"": 46483.8985353041,
                        ""Id"": ""b9aefa92-ae39-4358-8fe6-7a1f8fcc79ab""
                      },
                      ""Coordinates"": [[0,0,0],[100,0,0]]
                    }]
                  }]
                }";
            var rt2Ce = new CurveElement();
            bool rt2Ok = rt2Ce.FromCapJson(payloadShaped, 0);
            Rec("payload-shaped: parse OK", rt2Ok);
            Rec("payload-shaped: LengthFactor = 1", rt2Ce.LengthFactor == 1.0);
            Rec("payload-shaped: LengthInitial = 46483.8985353041",
                rt2Ce.LengthInitial == 46483.8985353041);
            Rec("payload-shaped: LengthFinal = Initial + Length",
                D(rt2Ce.LengthFinal, 46483.8985353041 + 100));

            // ---- 10. StationAtPoint / PointAtStation round-trip ----
            // Curve from (0,0) → (100,0) with Factor 0.97, Initial 1000.
            // Click at (42, 0). Expected station = 1000 + 0.97·42 = 1040.74.
            var stPt = new CurveElement();
            stPt.AppendVertXYB(0, 0, 0);
            stPt.AppendVertXYB(100, 0, 0);
            stPt.LengthFactor = 0.97;
            stPt.LengthInitial = 1000.0;
            double st = stPt.StationAtPoint(42.0, 0.0, out bool stIsOn);
            Rec("StationAtPoint: on-curve click hits expected station",
                D(st, 1040.74, 1e-9));
            Rec("StationAtPoint: on-curve flag is true", stIsOn);

            // Off-curve click projects to same station.
            double stOff = stPt.StationAtPoint(42.0, 10.0, out bool stOffOn);
            Rec("StationAtPoint: off-curve click projects to same station",
                D(stOff, 1040.74, 1e-9));

            // Round-trip via PointAtStation.
            var rndPt = new CurveElement();
            rndPt.AppendVertXYB(0, 0, 0);
            rndPt.AppendVertXYB(100, 0, 0);
            rndPt.LengthFactor = 0.97;
            rndPt.LengthInitial = 1000.0;
            var backPt = rndPt.PointAtStation(1040.74);
            Rec("PointAtStation: returns non-null in range", backPt != null);
            Rec("PointAtStation: x ≈ 42", backPt != null && D(backPt.x, 42, 1e-9));
            Rec("PointAtStation: y ≈ 0", backPt != null && D(backPt.y, 0, 1e-9));

            // Out-of-range → null.
            var backNull = rndPt.PointAtStation(50000);
            Rec("PointAtStation: out-of-range returns null", backNull == null);

            // ---- 11. StationAtPoint round-trip at production-scale numbers ----
            // Proves the (station → point → station) round-trip is stable at
            // large station magnitudes.
            var bigInit = new CurveElement();
            bigInit.AppendVertXYB(0, 0, 0);
            bigInit.AppendVertXYB(100, 0, 0);
            bigInit.LengthFactor = 0.97;
            bigInit.LengthInitial = 46483.8985353041;
            // A handful of sample stations across the curve's station range
            // [LengthInitial, LengthFinal] = [46483.90, 46580.90].
            double[] samples = { 46484, 46500, 46550, 46580 };
            foreach (double stationIn in samples)
            {
                var pt = bigInit.PointAtStation(stationIn);
                if (pt == null)
                {
                    Rec($"round-trip station {stationIn}: PointAtStation not null",
                        false, "got null");
                    continue;
                }
                double backStation = bigInit.StationAtPoint(pt.x, pt.y, out _);
                Rec($"round-trip station {stationIn}: back-station matches",
                    D(backStation, stationIn, 1e-6),
                    $"got {backStation}");
            }

            allPassed = fail == 0;
            lines.Add($"--- {pass} passed, {fail} failed ---");
            return lines;
        }

        internal static bool D(double a, double b, double tol = 1e-9) => Math.Abs(a - b) <= tol;
    }
}
