/*
 * Runs a fixed sequence of checks over StationSeries and EixoProperties and returns one PASS or
 * FAIL line per check, with a summary line at the end and an allPassed flag. A series is built
 * from CSV rows of "station,value" and read as a step function. Its answers are compared with
 * CsvLookup.ProcvFromCsv and CurveElement.GetCsvInformation, and round-tripped through CSV text, a
 * data source and a curve element's Properties. A local Check function holds the pass and fail
 * counters for every check, and most groups build their own fixtures.
 */
using System;
using System.Collections.Generic;
using Geometry;                    // CurveElement, Curve, CsvLookup
using Geometry.Alignment;          // StationSeries, EixoProperties

namespace Geometry
{
    /// <summary>
    /// Headless checks for station-based alignment properties. Call
    /// <c>Geometry.EixoPropertiesSelfTest.Run(out bool allPassed)</c> from the C# interactive window.
    /// </summary>
    public static class EixoPropertiesSelfTest
    {
        /// <summary>
        /// Returns the report lines in run order. allPassed is true only when no check failed, and
        /// there is no try/catch here, so an exception from any call ends the run.
        /// </summary>
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            var lines = new List<string>();
            int pass = 0, fail = 0;
            // Check both counts and logs each result. A detail string is added only to failures,
            // after two spaces and "--".
            void Check(string name, bool ok, string detail = null) { if (ok) { pass++; lines.Add("[PASS] " + name); } else { fail++; lines.Add("[FAIL] " + name + (detail != null ? "  -- " + detail : "")); } }
            // Uses an absolute tolerance with a default of 1e-9, so Near(7.5000000001, 7.5)
            // passes.
            bool Near(double a, double b, double tol = 1e-9) => Math.Abs(a - b) <= tol;

            // --- StationSeries parse + lookup ---
            var s = StationSeries.FromCsv("0,80\n12000,60\n37105,40\n");
            // The CSV text has breakpoints at stations 0, 12000 and 37105.
            Check("FromCsv parses 3 breakpoints", s != null && s.Count == 3);
            Check("ValueAt(0) = 80", s.ValueAt(0) == "80");
            // Step lookup: a station between breakpoints takes the value of the last breakpoint at
            // or below it, so 5000 falls under station 0 and gives "80".
            Check("ValueAt(5000) = 80 (step holds)", s.ValueAt(5000) == "80");
            // A station exactly on a breakpoint takes that breakpoint's value, not the previous
            // one.
            Check("ValueAt(12000) = 60 (at threshold)", s.ValueAt(12000) == "60");
            Check("ValueAt(20000) = 60", s.ValueAt(20000) == "60");
            Check("ValueAt(99999) = 40 (past last)", s.ValueAt(99999) == "40");
            // Only the found flag is checked for a station below the first breakpoint; the
            // returned string is discarded.
            s.ValueAt(-1, out bool foundBefore);
            Check("ValueAt before first → not found", !foundBefore);

            // --- consistency with the legacy CsvLookup.ProcvFromCsv ---
            bool consistent = true;
            // The probes cover below-first, exact breakpoints, between breakpoints and past-last,
            // so both value and found flag are compared in every region.
            foreach (double probe in new double[] { -1, 0, 5000, 12000, 20000, 37105, 99999 })
            {
                string legacy = CsvLookup.ProcvFromCsv(probe, "0,80\n12000,60\n37105,40\n", out bool lf, true);
                string mine = s.ValueAt(probe, out bool mf);
                if (legacy != mine || lf != mf) consistent = false;
            }
            Check("StationSeries matches ProcvFromCsv across probes", consistent);

            // --- AddBreakpoint keeps sorted order ---
            var built = new StationSeries();
            // Breakpoints are added out of order and with mixed string and double values, to show
            // that insertion sorts by station.
            built.AddBreakpoint(100, "B");
            built.AddBreakpoint(0, "A");
            built.AddBreakpoint(50, 7.5);
            Check("AddBreakpoint keeps sorted", built.Breakpoints[0].Station == 0 && built.Breakpoints[1].Station == 50 && built.Breakpoints[2].Station == 100);
            // Station 60 lies between 50 and 100, so the step lookup returns 7.5 from the
            // station-50 breakpoint.
            Check("ValueAtDouble(60) = 7.5", Near(built.ValueAtDouble(60), 7.5));

            // same-station replaces in place (no duplicate)
            built.AddBreakpoint(50, "REPLACED");
            // Count must stay at 3, showing the second add at station 50 overwrote rather than
            // appended.
            Check("AddBreakpoint replaces same station", built.Count == 3 && built.ValueAt(50) == "REPLACED");

            // --- ToCsv round-trip ---
            var terrain = StationSeries.FromCsv("0,Plano\n33113,Ondulado\n37105,Montanhoso\n");
            // ToCsv with a "\n" separator must produce text that FromCsv reads back. Probes 20000,
            // 35000 and 40000 each land in a different step.
            var rt = StationSeries.FromCsv(terrain.ToCsv("\n"));
            Check("CSV round-trip preserves count + lookups",
                rt != null && rt.Count == 3 && rt.ValueAt(20000) == "Plano" && rt.ValueAt(35000) == "Ondulado" && rt.ValueAt(40000) == "Montanhoso");

            // --- not-CSV ⇒ null ---
            Check("FromCsv null on scalar", StationSeries.FromCsv("hello") == null);
            Check("FromCsv null on empty", StationSeries.FromCsv("") == null);
            // The first column is not numeric, so this text is not expected to parse as a station
            // series.
            Check("FromCsv null on string-mode csv", StationSeries.FromCsv("LFO2,red\nLFO3,blue\n") == null); // 'n' column, not station

            // --- FromCurveElement wrapping ---
            var ce = new CurveElement();
            ce.AppendVertXYB(0, 0, 0);
            ce.AppendVertXYB(50000, 0, 0);
            // Only property values that parse as station CSV are expected to become series; the
            // two scalar properties below should be skipped.
            ce.Properties["VelocidadeDiretriz"] = "0,80\n12000,60\n";
            ce.Properties["Terreno"] = "0,Plano\n33113,Ondulado\n";
            ce.Properties["Acad.Layer"] = "EIXO"; // scalar — excluded
            ce.Properties["Id"] = "guid-123";      // scalar — excluded
            var ep = ce.GetEixoProperties();
            Check("FromCurveElement picks up 2 CSV series", ep.Series.Count == 2 && ep.Series.ContainsKey("VelocidadeDiretriz") && ep.Series.ContainsKey("Terreno"));
            Check("non-CSV props excluded", !ep.Series.ContainsKey("Acad.Layer") && !ep.Series.ContainsKey("Id"));

            // --- Get (structured) vs the legacy string getter ---
            Check("Get(12000, VelocidadeDiretriz) = 60", ep.Get(12000, "VelocidadeDiretriz") == "60");
            Check("GetDouble(20000, VelocidadeDiretriz) = 60", Near(ep.GetDouble(20000, "VelocidadeDiretriz"), 60));
            // Reads through the legacy getter at the exact breakpoint 33113, which must agree with
            // the structured Get.
            string legacyVal = ce.GetCsvInformation(33113, "Terreno");
            Check("structured Get matches GetCsvInformation", ep.Get(33113, "Terreno") == legacyVal && legacyVal == "Ondulado");

            // --- typed hierarchy fallback: parent (Curve) holds the diretriz series ---
            var parent = new Curve();
            parent.Properties["VDM"] = "0,5000\n10000,8000\n";
            parent.Properties["LarguraPista"] = "0,7.0\n";
            var ce2 = new CurveElement();
            ce2.AppendVertXYB(0, 0, 0);
            ce2.AppendVertXYB(50000, 0, 0);
            // Parent is assigned before GetEixoProperties so the built properties can link the
            // parent's series as a fallback.
            ce2.Parent = parent;
            ce2.Properties["LarguraPista"] = "0,12.0\n"; // child overrides parent for the same item
            var ep2 = ce2.GetEixoProperties();
            Check("child series present", ep2.Series.ContainsKey("LarguraPista"));
            Check("parent wired as fallback", ep2.Parent != null && ep2.Parent.Series.ContainsKey("VDM"));
            // VDM exists only on the parent. Station 10000 hits its second breakpoint, "8000".
            Check("VDM resolves via parent fallback", ep2.Get(10000, "VDM") == "8000");
            // Both child and parent define LarguraPista, and the lookup at 5000 must use the
            // child's 12.0, not the parent's 7.0.
            Check("child overrides parent for LarguraPista", ep2.GetDouble(5000, "LarguraPista") == 12); // child (12) beats parent (7)

            // missing item ⇒ not found
            ep2.Get(0, "DoesNotExist", out bool fnd);
            Check("missing item → not found", !fnd);

            // --- Set + query ---
            var built2 = new EixoProperties();
            // Set returns the same EixoProperties so calls chain, and the first Set for a name
            // creates the series. Station 25000 is past 20000, giving 9000.
            built2.Set("VDM", 0, 5000).Set("VDM", 20000, 9000);
            Check("Set creates series + breakpoints", built2.GetSeries("VDM").Count == 2 && built2.Get(0, "VDM") == "5000" && built2.GetDouble(25000, "VDM") == 9000);

            // --- DataSource interop: ToDataSource → FromDataSource round-trip ---
            var dsEp = new EixoProperties();
            dsEp.Set("VelocidadeDiretriz", 0, 80).Set("VelocidadeDiretriz", 12000, 60);
            dsEp.Set("VDM", 0, 5000);
            var ds = dsEp.ToDataSource();
            // Long format has one row per breakpoint across all series: two for VelocidadeDiretriz
            // plus one for VDM makes 3.
            Check("ToDataSource: 3 rows", ds.RowsCount() == 3, $"got {ds.RowsCount()}"); // 2 + 1
            Check("ToDataSource: long columns", ds.GetHeaderItems().Contains("Item") && ds.GetHeaderItems().Contains("Station") && ds.GetHeaderItems().Contains("Value"));
            var back = EixoProperties.FromDataSource(ds);
            // Station 20000 is past the 12000 breakpoint, so the round-tripped series must give
            // "60".
            Check("FromDataSource round-trip preserves lookups", back.Get(20000, "VelocidadeDiretriz") == "60" && back.Get(0, "VDM") == "5000");

            // --- WriteBackToCurveElement round-trip ---
            var ep3 = new EixoProperties();
            ep3.Set("VelocidadeDiretriz", 0, 80).Set("VelocidadeDiretriz", 12000, 60);
            var ce3 = new CurveElement();
            ce3.AppendVertXYB(0, 0, 0);
            ce3.AppendVertXYB(50000, 0, 0);
            // Each series is expected to be stored as a CSV string under its item name, so the
            // legacy GetCsvInformation can read it.
            ep3.WriteBackToCurveElement(ce3);
            Check("WriteBack stores a CSV string", ce3.Properties.ContainsKey("VelocidadeDiretriz") && ce3.Properties["VelocidadeDiretriz"] is string);
            Check("legacy ProcvFromCsv reads written CSV", ce3.GetCsvInformation(20000, "VelocidadeDiretriz") == "60");

            // The summary line is added after allPassed is set, so it is always the last report
            // line.
            allPassed = fail == 0;
            lines.Add($"--- {pass} passed, {fail} failed ---");
            return lines;
        }
    }
}
