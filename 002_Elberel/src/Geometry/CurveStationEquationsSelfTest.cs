/*
 * Runs nine groups of headless checks on the station-equation layer of a single straight
 * CurveElement and returns one PASS/FAIL line per check plus a summary line. Each group builds a
 * fresh tangent, so no state carries over between groups. Equations are (raw break, delta) pairs
 * whose deltas accumulate along the raw distance. The groups cover the storage lifecycle, delta
 * lookup, raw-to-station conversion and its inverse, the ahead-station helper, JSON persistence,
 * the LengthRealToNormalised branch, mark generation and point projection. The out flag is true
 * only when the fail count stays zero.
 */
using System;
using System.Collections.Generic;

// CurveStationEquationsSelfTest
// -----------------------------
// Headless invariants for the AlinhamentoV2 station-equation layer
// (CurveElement.GetDeltaAtRaw / RawToStation / StationToRaw and the
// related public members).
//
// The layer is additive: without equation storage the classic
// LengthRealToNormalised path must come out unchanged.

namespace Geometry
{
    public static class CurveStationEquationsSelfTest
    {
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            var lines = new List<string>();
            int pass = 0, fail = 0;

            // Local helper that closes over pass, fail and lines; the detail text is appended only
            // to failures.
            void Check(string name, bool ok, string detail = null)
            {
                if (ok) { pass++; lines.Add($"[PASS] {name}"); }
                else    { fail++; lines.Add($"[FAIL] {name}" +
                                            (detail != null ? $"  -- {detail}" : "")); }
            }
            const double tol = 1e-9;
            // Tolerance is inclusive, so a difference of exactly eps still passes; the default
            // 1e-9 suits the exact arithmetic used here.
            bool Near(double a, double b, double eps = tol) => Math.Abs(a - b) <= eps;

            // Straight tangent, N → N+len.
            CurveElement MkTangent(double len = 1000)
            {
                // The tangent runs along +X from the origin, so raw distance equals the X
                // coordinate; groups 8 and 9 rely on this to locate points.
                var ce = new CurveElement();
                ce.AppendVertXYB(0, 0, 0);
                ce.AppendVertXYB(len, 0, 0);
                return ce;
            }

            // ---- 1. Lifecycle: absent key vs present-but-empty --------
            {
                var ce = MkTangent();
                Check("lifecycle: no equations initially",
                    !ce.HasStationEquations());
                // Ensure is expected to create an empty store, so "has equations" and "zero
                // equations" are separate states.
                ce.EnsureStationEquations();
                Check("lifecycle: ensure creates the entry",
                    ce.HasStationEquations());
                Check("lifecycle: empty after ensure",
                    ce.GetStationEquations().Count == 0);
                // Delete returns true only when a store existed; the second call below must return
                // false.
                Check("lifecycle: delete removes",
                    ce.DeleteStationEquations() && !ce.HasStationEquations());
                Check("lifecycle: delete on absent returns false",
                    !ce.DeleteStationEquations());
            }

            // ---- 2. GetDeltaAt: piecewise-constant covering-sum -------
            {
                var ce = MkTangent();
                ce.AddStationEquation(100, 50);
                ce.AddStationEquation(400, -30);

                // With +50 at raw 100 and -30 at raw 400, the delta is the sum of every break at
                // or before raw: 0 at 99.9, 50 at exactly 100 (break inclusive), 50 at 250, and
                // 50-30=20 at 500.
                Check("delta: before first eq = 0",
                    Near(ce.GetDeltaAtRaw(99.9), 0));
                Check("delta: at first eq boundary (raw=100) applies",
                    Near(ce.GetDeltaAtRaw(100), 50));
                Check("delta: between eqs = 50",
                    Near(ce.GetDeltaAtRaw(250), 50));
                Check("delta: after both = 20",
                    Near(ce.GetDeltaAtRaw(500), 20));
            }

            // ---- 3. RawToStation: base + delta ------------------------
            {
                var ce = MkTangent();
                ce.AddStationEquation(100, 50);

                // Without the LengthInitialValue key the base is zero: 200 + 50 = 250.
                Check("rawToStation: no base key → raw + delta",
                    Near(ce.RawToStation(200), 250));
                // The base is read from the Properties key, stored here as a double; 1000 + 200 +
                // 50 = 1250.
                ce.Properties["LengthInitialValue"] = 1000.0;
                Check("rawToStation: literal base key applied",
                    Near(ce.RawToStation(200), 1250));
                // Setting LengthInitial must not move the result, which stays at 1250.
                ce.LengthInitial = 99999.0;
                Check("rawToStation: Curve.Initial ignored (VBA parity)",
                    Near(ce.RawToStation(200), 1250));
            }

            // ---- 4. Inversion round-trip (incl. ambiguous band) -------
            {
                var ce = MkTangent();                 // raw 0..1000
                ce.Properties["LengthInitialValue"] = 1000.0;
                ce.AddStationEquation(100, 50);       // break at raw 100
                ce.AddStationEquation(400, -30);      // break at raw 400

                // Expected stations: raw 50 → 1050, 150 → 1200, 450 → 1470 (delta 20), 900 → 1920;
                // each must invert back to its raw.
                foreach (var raw in new[] { 50.0, 150.0, 450.0, 900.0 })
                {
                    double sta = ce.RawToStation(raw);
                    double back = ce.StationToRaw(sta);
                    Check($"inversion: raw {raw} survives round-trip",
                        Near(back, raw), $"sta={sta} back={back}");
                }

                // Ambiguous band: station 1449 is reached at raw 399 and
                // again at raw 429. StationToRaw must return a raw that
                // re-stations to the SAME station (defined inverse) —
                // and the chosen solution is the LATER raw (VBA
                // bidirectional arrival-at-destination semantics).
                double staA = ce.RawToStation(399);
                // Raw 399 gives 1000+399+50 = 1449 and raw 429 gives 1000+429+20 = 1449, so
                // station 1449 has two raw solutions.
                double rawB = ce.StationToRaw(staA);
                Check("inversion: ambiguous band — station invariant holds",
                    Near(ce.RawToStation(rawB), staA),
                    $"sta={staA} back={rawB} restation={ce.RawToStation(rawB)}");
                // The check requires the later solution, 429, not merely any raw that re-stations
                // correctly.
                Check("inversion: ambiguous band resolves to later raw (VBA parity)",
                    Near(rawB, 429), $"got {rawB}");
            }

            // ---- 5. AddEquationByAhead: station at the break = S ------
            {
                var ce = MkTangent();
                ce.Properties["LengthInitialValue"] = 1000.0;
                // The ahead station is taken as the station wanted at raw 300, which implies a
                // delta of 5000 - (1000+300) = 3700; raw 400 then gives 5100.
                ce.AddEquationByAhead(300, 5000);
                Check("byAhead: station at the jump = 5000",
                    Near(ce.RawToStation(300), 5000));
                Check("byAhead: 100 past the jump = 5100",
                    Near(ce.RawToStation(400), 5100));
                Check("byAhead: before the jump unaffected",
                    Near(ce.RawToStation(200), 1200));   // 200+1000+0
            }

            // ---- 6. JSON round-trip ------------------------------------
            {
                var ce = MkTangent();
                ce.AddStationEquation(100, 50);
                ce.AddStationEquation(400, -30);
                // Serialises both equations; the 0 passed to FromCapJson below is an argument
                // whose meaning the checks do not test.
                string json = ce.ToCapJson();

                var re = new CurveElement();
                bool parsed = re.FromCapJson(json, 0);
                Check("roundtrip: parse ok", parsed);
                Check("roundtrip: equations survive",
                    re.HasStationEquations() && re.GetStationEquations().Count == 2);
                Check("roundtrip: values intact",
                    re.GetStationEquations()[0].RawBreak == 100
                    && re.GetStationEquations()[0].Delta == 50
                    && re.GetStationEquations()[1].RawBreak == 400
                    && re.GetStationEquations()[1].Delta == -30);
                Check("roundtrip: math identical post-hydration",
                    Near(re.GetDeltaAtRaw(500), 20));
                // Appending after parsing must extend the restored list: delta at 900 = 50 - 30 +
                // 7 = 27.
                re.AddStationEquation(800, 7);
                Check("roundtrip: append after hydration",
                    re.GetStationEquations().Count == 3
                    && Near(re.GetDeltaAtRaw(900), 27));
            }

            // ---- 7. LengthRealToNormalised branch: equations win ------
            {
                var ce = MkTangent();
                ce.LengthFactor  = 0.97;
                ce.LengthInitial = 46483.8985;
                // Equations present and a literal base present, so the factor 0.97 and
                // LengthInitial are both bypassed.
                ce.Properties["LengthInitialValue"] = 2000.0;  // literal base wins
                ce.AddStationEquation(100, 50);

                // Classic would give 46483.8985 + 200*0.97;
                // the equations branch gives 2000 + 200 + 50 = 2250.
                Check("LRTN: equations branch wins",
                    Near(ce.LengthRealToNormalised(200), 2250));

                bool threw = false;
                // The second argument requests the inverted conversion, which must throw
                // NotSupportedException while equations exist.
                try { ce.LengthRealToNormalised(200, true); }
                catch (NotSupportedException) { threw = true; }
                Check("LRTN: inverted + equations throws (VBA Stop parity)", threw);

                // Once the store is removed the classic formula returns: 46483.8985 + 200 × 0.97 =
                // 46677.8985.
                ce.DeleteStationEquations();
                Check("LRTN: classic path restored after delete",
                    Near(ce.LengthRealToNormalised(200),
                         46483.8985 + 200 * 0.97));
            }

            // ---- 8. Estaq through equations ---------------------------
            // Step/mark generation runs through RawToStation, so the
            // mark at the jump raw carries the jumped station.
            {
                var ce = MkTangent();                 // raw 0..1000
                ce.LengthFactor = 1.0;
                // No base key, so the station at raw 500 is 500 + 1000 = 1500 and later marks
                // carry the jump.
                ce.AddStationEquation(500, 1000);     // jump +1000 at raw 500

                var marks = ce.Estaq(new StationOptions
                    { MinorInterval = 100, MajorInterval = 1000 });
                Check("estaq+eq: marks produced", marks.Count > 0);

                StationMark m500 = null;
                // Matches on X because X equals raw distance on this tangent; if several marks
                // matched, the last one would be kept.
                foreach (var m in marks)
                    if (Near(m.X, 500, 1e-6)) m500 = m;
                Check("estaq+eq: mark at raw 500 exists", m500 != null);
                if (m500 != null)
                    Check("estaq+eq: station at the jump = 1500", Near(m500.Station, 1500),
                        $"got {m500.Station}");
            }

            // ---- 9. KmFromPointEquation: net station, both sides ------
            {
                var ce = MkTangent();
                ce.Properties["LengthInitialValue"] = 1000.0;
                ce.AddStationEquation(100, 50);
                // The point lies 10 units to the +Y side of the tangent at raw 200; the station is
                // 1000 + 200 + 50 = 1250.
                double km = ce.KmFromPointEquation(new Point(200, 10),
                    out var ok, out var side, 0);
                Check("kmFromPt: success", ok);
                Check("kmFromPt: station = 200 + 1000 + 50", Near(km, 1250, 1e-6),
                    $"got {km}");
                // A point on +Y, the left side of a +X tangent, must report a negative offset.
                Check("kmFromPt: left offset is negative (VBA sign)",
                    Near(side, -10, 1e-6), $"got {side}");
                var km2 = ce.KmFromPointEquation(new Point(200, -10),
                    out var ok2, out var side2, 0);
                Check("kmFromPt: right offset is positive",
                    ok2 && Near(side2, 10, 1e-6), $"got {side2}");
                // Mirroring the point across the tangent must change only the sign of the offset,
                // never the station.
                Check("kmFromPt: same station from either side",
                    Near(km2, km, 1e-6));
            }

            allPassed = fail == 0;
            lines.Add($"--- {pass} passed, {fail} failed ---");
            return lines;
        }
    }
}
