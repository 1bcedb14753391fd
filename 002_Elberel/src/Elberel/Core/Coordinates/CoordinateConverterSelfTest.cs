namespace ElbeRel.Core.Coordinates;

/// <summary>
/// Dev self-test entry point for the parity confirmation. Confirms (a) the native
/// resolver+reproject agrees with the oracle values for 23S and 22, (b) each case
/// round-trips back to its lat/lng, and (c) unrecognized/custom systems yield
/// UseFallback (so the JS fallback applies, no behavior change).
/// </summary>
public static class CoordinateConverterSelfTest
{
    // Sample lat/lng with oracle projected values.
    private sealed class ParityCase { public string Cs, Label; public double Lat, Lon, OracleE, OracleN; }

    private static readonly List<ParityCase> ParityCases = new()
    {
        new ParityCase { Label = "23S",        Cs = "UTM-23S",  Lat = -9.52391,   Lon = -47.78625,  OracleE = 194090.808301573, OracleN = 8945993.53397955 },
        new ParityCase { Label = "22 (22S)",   Cs = "UTM-22",   Lat = -10.172504, Lon = -48.307449, OracleE = 795037.015,       OracleN = 8874289.7737 },
    };

    private static readonly string[] MustFallback = { "UTM-23N", "internal:active", "", "BNG" };

    // 0.5 m tolerance for cross-implementation comparison on a scaled UTM map.
    private const double ToleranceMeters = 0.5;

    /// <summary>
    /// Run every self-test case. Returns the per-line log lines (with PASS/FAIL)
    /// and sets <paramref name="allPassed"/>.
    /// </summary>
    public static IReadOnlyList<string> Run(out bool allPassed)
    {
        var log = new List<string>();
        int pass = 0, fail = 0;

        foreach (var c in ParityCases)
        {
            try
            {
                var r = CoordinateConverter.LatLngToProjected(c.Cs, c.Lat, c.Lon);
                if (!r.Ok)
                {
                    fail++; log.Add($"[FAIL] parity {c.Label}: expected Converted, got {r}"); continue;
                }
                double dE = Math.Abs(r.X - c.OracleE);
                double dN = Math.Abs(r.Y - c.OracleN);
                bool ok = dE <= ToleranceMeters && dN <= ToleranceMeters;
                if (ok) pass++; else fail++;
                log.Add($"[{(ok ? "PASS" : "FAIL")}] parity {c.Label}: " +
                        $"DotSpatial=(E={r.X:F3},N={r.Y:F3})  " +
                        $"oracle=(E={c.OracleE:F3},N={c.OracleN:F3})  " +
                        $"dE={dE:F3}m dN={dN:F3}m  tol={ToleranceMeters}m");
            }
            catch (Exception ex)
            {
                fail++; log.Add($"[FAIL] parity {c.Label} threw {ex.GetType().Name}: {ex.Message}{(ex.InnerException != null ? " | inner: " + ex.InnerException.Message : "")}");
            }
        }

        // Roundtrip-to-lat/lng inverse check. For each parity case: forward (lat,lng) → projected,
        // then reverse → lat/lng, and confirm it returns to the inputs to ~1e-6°.
        foreach (var c in ParityCases)
        {
            try
            {
                var fwd = CoordinateConverter.LatLngToProjected(c.Cs, c.Lat, c.Lon);
                if (!fwd.Ok) { continue; }
                bool ok2 = CoordinateConverter.ProjectedToLatLng(c.Cs, fwd.X, fwd.Y, out double bLat, out double bLng);
                double dLat = Math.Abs(bLat - c.Lat);
                double dLng = Math.Abs(bLng - c.Lon);
                bool ok = ok2 && dLat <= 1e-6 && dLng <= 1e-6;
                if (ok) pass++; else fail++;
                log.Add($"[{(ok ? "PASS" : "FAIL")}] roundtrip {c.Label}: " +
                        $"back=({bLat:F8},{bLng:F8})  dLat={dLat:E2} dLng={dLng:E2}");
            }
            catch (Exception ex)
            {
                fail++; log.Add($"[FAIL] roundtrip {c.Label} threw {ex.GetType().Name}: {ex.Message}");
            }
        }

        foreach (var cs in MustFallback)
        {
            try
            {
                var r = CoordinateConverter.LatLngToProjected(cs, -9.52391, -47.78625);
                bool ok = !r.Ok;
                if (ok) pass++; else fail++;
                log.Add($"[{(ok ? "PASS" : "FAIL")}] discipline \"{cs}\": got {r}  " +
                        $"expected UseFallback (no conversion)");
            }
            catch (Exception ex)
            {
                fail++; log.Add($"[FAIL] discipline \"{cs}\" threw {ex.GetType().Name}: {ex.Message}");
            }
        }

        allPassed = fail == 0;
        log.Add($"---- {pass} passed, {fail} failed ----");
        return log;
    }
}
