/*
 * Runs a battery of checks over the CSV station-lookup helpers and the curve-element station,
 * offset, CSV-property and report methods, and records one result line per check. Most sections
 * build a straight 1000-unit element along +X from the origin, so each expected station can be
 * worked out by hand. Checks run in order, and some sections keep changing the same object, so
 * moving a check can change what it sees. A local recorder counts passes and failures, and the
 * caller gets every line, a summary row and an all-passed flag.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Geometry
{
    /// <summary>Batch D self-test — the station-CSV lookup parity battery, runnable in-repl.

    /// <code>using Geometry; System.Console.WriteLine(string.Join("\n", CurveAlignmentDataSelfTest.Run(out bool ok)));</code>

    /// Mirrors the prvCurve.cls core contract (PtToKm / Get_Csv_* / GetKm_*). Results via
    /// List&lt;string&gt;. No xUnit/NUnit — plain asserts.</summary>
    public static class CurveAlignmentDataSelfTest
    {
        /// <summary>
        /// Each check is recorded and the run keeps going after a failure, so one call reports the
        /// whole battery. allPassed is true only when the fail counter is still zero at the end.
        /// </summary>
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            var lines = new List<string>();
            int pass = 0, fail = 0;
            // Shared recorder that bumps the pass or fail counter. The optional detail text is
            // appended after "  -- " only on failure, so passing lines stay short.
            void tf(string name, bool ok, string detail = null) { if (ok) { pass++; lines.Add("[PASS] " + name); } else { fail++; lines.Add("[FAIL] " + name + (detail != null ? "  -- " + detail : "")); } }

            // ---- CsvLookup.IsCsvText ---------------------------------------------------------
            tf("isCsv: numeric ascending multi-line", CsvLookup.IsCsvText("0,Plano\n33113,Ondulado\n37105,Montanhoso\n"));
            tf("isCsv: CRLF form accepted", CsvLookup.IsCsvText("0,a\r\n100,b\r\n"));
            tf("isCsv: one-line with comma", CsvLookup.IsCsvText("0,2;2"));
            tf("isCsv: plain word rejected", !CsvLookup.IsCsvText("Plano"));
            // Thresholds must strictly increase: this descending case and the equal-threshold case
            // below must both be rejected.
            tf("isCsv: descending thresholds rejected", !CsvLookup.IsCsvText("100,a\n0,b\n"));
            tf("isCsv: equal thresholds rejected", !CsvLookup.IsCsvText("5,a\n5,b\n"));
            tf("isCsv: line without comma rejected", !CsvLookup.IsCsvText("0,a\nbroken\n"));
            tf("isCsv: empty / null rejected", !CsvLookup.IsCsvText("") && !CsvLookup.IsCsvText(null));
            tf("isCsv: non-numeric first col rejected (default mode)", !CsvLookup.IsCsvText("a,1\nb,2\n"));
            // The second argument switches off the numeric check on the first column, which lets
            // keyed tables like this pass.
            tf("isCsv: non-numeric ok when flag off", CsvLookup.IsCsvText("a,1\nb,2\n", false));

            // ---- CsvLookup.ProcvFromCsv (ProcvFromCsvTxt parity) -----------------------------
            const string terreno = "0,Plano\n33113,Ondulado\n37105,Montanhoso\n";
            // The bands are 0, 33113 and 37105, and a key falls in the last band whose threshold
            // is at or below it. So 0 and 20000 give Plano, and 35000 gives Ondulado because 33113
            // ≤ 35000 < 37105.
            tf("procv: at first threshold", CsvLookup.ProcvFromCsv(0, terreno) == "Plano");
            tf("procv: mid-band", CsvLookup.ProcvFromCsv(20000, terreno) == "Plano");
            tf("procv: second band", CsvLookup.ProcvFromCsv(35000, terreno) == "Ondulado");
            tf("procv: at-or-past last threshold", CsvLookup.ProcvFromCsv(37105, terreno) == "Montanhoso" && CsvLookup.ProcvFromCsv(999999, terreno) == "Montanhoso");
            // A key below the first threshold (-5 < 0) matches no band: the value comes back as an
            // empty string and the success flag is false.
            string v = CsvLookup.ProcvFromCsv(-5, terreno, out bool ok0);
            tf("procv: before first threshold → empty + !success", v == "" && !ok0);
            tf("procv: string mode exact match (case-insensitive)", CsvLookup.ProcvFromCsv("b", "a,1\nB,2\n", false) == "2");
            // Only the text between the first and second comma is returned, so "0,foo,bar" yields
            // "foo".
            tf("procv: value truncates at second comma (VBA parity)", CsvLookup.ProcvFromCsv(0, "0,foo,bar\n10,x\n") == "foo");
            // Both lookup helpers accept a JObject that wraps the table text in its "Data"
            // property, as well as a plain string.
            var jo = JObject.Parse("{ \"Data\": \"0,Plano\\n33113,Ondulado\\n\" }");
            tf("procv: JObject Data wrapper", CsvLookup.ProcvFromCsv(35000, jo) == "Ondulado");
            tf("isCsv: JObject Data wrapper", CsvLookup.IsCsvText(jo));

            // ---- CurveElement.GetKmFromPoint parity ------------------------------------------
            var seg = new CurveElement(); seg.AppendVertXYB(0, 0); seg.AppendVertXYB(1000, 0); seg.LengthFactor = 1.0; seg.LengthInitial = 46483.8985;
            // A probe 200 along the element and 10 to the side gives station 46483.8985 + 200 ×
            // LengthFactor 1.0 = 46683.8985.
            double km = seg.GetKmFromPoint(new Point(200, 10), out bool succ, out double off, out double ang);
            tf("kmFromPt: success", succ);
            tf("kmFromPt: station = initial + 200", Feq(km, 46683.8985), $"got {km}");
            // The probe lies at +Y, which is left of the +X direction, and the expected offset is
            // -10, so left offsets are negative.
            tf("kmFromPt: left offset negative (VBA sign)", Feq(off, -10), $"got {off}");
            tf("kmFromPt: tangent angle = 0 on +X line", Feq(ang, 0));
            tf("ptToKm: shorthand agrees", Feq(seg.PtToKm(new Point(200, 10)), km));
            // 46683.8985 is formatted as whole kilometres plus metres rounded to three digits:
            // "46+684".
            tf("kmFormatted: 0+000 string", seg.GetKmFromPointFormatted(new Point(200, 10)) == "46+684", "got '" + seg.GetKmFromPointFormatted(new Point(200, 10)) + "'");
            // The probe sits 10 units from the line, so a limit of 5 must make the search report
            // failure.
            seg.GetKmFromPoint(new Point(200, 10), out bool succLim, out _, out _, limit: 5);
            tf("kmFromPt: limit excludes distant probe", !succLim);
            seg.AddStationEquation(100, 50);
            double kmEq = seg.GetKmFromPoint(new Point(200, 10), out bool succE, out double offE, out _);
            // With an equation added, the expected result is 250 (raw distance 200 plus the 50
            // delta), not a value based on LengthInitial.
            tf("kmFromPt: equations branch (raw 200 + delta 50)", succE && Feq(kmEq, 250), $"got {kmEq}");
            tf("kmFromPt: equations branch keeps offset sign", Feq(offE, -10));

            // ---- GetCsvInformation parity ----------------------------------------------------
            var cv = new CurveElement(); cv.AppendVertXYB(0, 0); cv.AppendVertXYB(1000, 0); cv.LengthFactor = 1.0;
            // This element leaves LengthInitial unset, and the expected values treat station and
            // distance along the line as the same.
            cv.Properties["Terreno"] = "0,Plano\n300,Ondulado\n700,Montanhoso\n";
            tf("getCsv: value at km 100", cv.GetCsvInformation(100, "Terreno") == "Plano");
            // At station 500 the bands are 0, 300 and 700, and 300 ≤ 500 < 700, so the result is
            // Ondulado.
            tf("getCsv: value at km 500", cv.GetCsvInformation(500, "Terreno") == "Ondulado");
            cv.GetCsvInformation(500, "Terreno", out bool rk, out bool re);
            tf("getCsv: out flags set", rk && re);
            cv.GetCsvInformation(500, "Inexistente", out bool rk2, out bool re2);
            // A key absent from Properties sets both out flags false and returns an empty string.
            tf("getCsv: missing item → flags false + empty", !rk2 && !re2 && cv.GetCsvInformation(500, "Inexistente") == "");
            // The point (500,5) projects to station 500 and so gets the same answer as the station
            // lookup above.
            tf("getCsvPoint: click lookup", cv.GetCsvInformationPoint(new Point(500, 5), "Terreno") == "Ondulado");

            // ---- Batch E (E.1) preset getters + double variant -------------------------------
            cv.Properties["VelocidadeDiretriz"] = "0,80\n400,60\n";
            tf("getCsvDouble: numeric parse", Feq(cv.GetCsvInformationDouble(100, "VelocidadeDiretriz"), 80.0));
            // The preset getter reads the VelocidadeDiretriz table set just above: 500 is past the
            // threshold 400, so it returns 60.
            tf("preset: GetVeloDiretrizFromKm", Feq(cv.GetVeloDiretrizFromKm(500), 60.0));
            cv.Properties["VDM"] = "0,1000\n";
            tf("preset: GetVdmFromKm", Feq(cv.GetVdmFromKm(10), 1000.0));

            // ---- Batch F (F.3) parent fallback in GetCsvInformation --------------------------
            var parent = new Curve();
            // The parent Curve owns the SNV table, and the child starts without one, so its
            // lookups must come from the parent.
            parent.Properties["SNV"] = "0,010BTO0185\n92100,010BTO0190\n";
            var childL = new CurveElement(); childL.AppendVertXYB(0, 0); childL.AppendVertXYB(1000, 0); childL.LengthFactor = 1.0;
            parent.AddCurveElement(childL);                                        // auto-wires Parent
            tf("parent: AddCurveElement wires Parent", childL.Parent == parent);
            tf("parent: fallback finds SNV on the Curve", childL.GetCsvInformation(50000, "SNV") == "010BTO0185");
            // A third argument of false turns off the parent retry, so a key missing on the child
            // yields "".
            tf("parent: fallback disabled → empty", childL.GetCsvInformation(50000, "SNV", false) == "");
            childL.Properties["SNV"] = "60000,CHILD-A\n80000,CHILD-B\n";
            tf("parent: child hit wins when in range", childL.GetCsvInformation(70000, "SNV") == "CHILD-A");
            // The child's table starts at 60000, so 50000 misses there and the parent's 0 band
            // supplies the value. A child miss does not end the search.
            tf("parent: child miss (before band) retries parent", childL.GetCsvInformation(50000, "SNV") == "010BTO0185");

            // ---- Batch F (F.1) hydration wires Parent ----------------------------------------
            var curv = new Curve();
            curv.Properties["Terreno"] = "0,Plano\n500,Serra\n";
            var childH = new CurveElement(); childH.AppendVertXYB(0, 0); childH.AppendVertXYB(1000, 0); childH.LengthFactor = 1.0;
            curv.AddCurveElement(childH);
            // The serialise and parse round trip has to rebuild the element-to-Curve link, or the
            // parent lookup below would find nothing.
            string capH = curv.ToCapJson();
            var curvH = new Curve();
            bool okH = curvH.FromCapJson(capH);
            tf("hydration: parse ok", okH && curvH.CurveElements.Count == 1);
            tf("hydration: Parent wired on hydrated element", curvH.CurveElements[0].Parent == curvH);
            tf("hydration: parent fallback works post-round-trip", curvH.CurveElements[0].GetCsvInformation(600, "Terreno") == "Serra");

            // ---- Batch F (F.2) RetrieveCsvInformationAll -------------------------------------
            var rep = new CurveElement(); rep.AppendVertXYB(0, 0); rep.AppendVertXYB(1000, 0); rep.LengthFactor = 1.0; rep.LengthInitial = 0;
            // Of the four keys, only Terreno and Curve.Name should show up in the report, each for
            // its own reason.
            rep.Properties["Terreno"] = "0,Plano\n300,Ondulado\n";
            rep.Properties["Acad.Layer"] = "EIXO";          // sub-bag → skipped
            rep.Properties["Id"] = "abc";                    // top-level but skipped id
            rep.Properties["Curve.Name"] = "BR-010";         // plain scalar → listed
            string rp = rep.RetrieveCsvInformationAll(new Point(500, 3), out double relK);
            tf("report: not 'not found'", rp != "not found");
            // LengthInitial is 0, and (500,3) projects 500 along the line, so the station is 500.
            tf("report: estaca = 500.0", Feq(relK, 500), $"got {relK}");
            tf("report: Km header present", rp.StartsWith("Km: 500.0"));
            tf("report: CSV prop evaluated at the station", rp.Contains("Terreno = Ondulado"));
            tf("report: scalar listed", rp.Contains("Curve.Name = BR-010"));
            tf("report: Acad.* skipped", !rp.Contains("Acad.Layer"));
            tf("report: Id skipped", !rp.Contains("Id = abc"));
            // An element with no vertices cannot project a point, so the report is the literal
            // "not found".
            tf("report: off-curve point → 'not found'", new CurveElement().RetrieveCsvInformationAll(new Point(0, 0), out _) == "not found");

            // ---- Batch E (E.4) AreaLinear ---------------------------------------------------
            var al = new CurveElement(); al.AppendVertXYB(0, 0); al.AppendVertXYB(100, 0);
            // For a 100-long line, area is length × width: 0 with no width, 100 × 0.4 = 40 with
            // the default, and 100 × 0.05 = 5 once Acad.ConstantWidth is set.
            tf("areaLinear: no width, no default → 0", Feq(al.AreaLinear(0), 0));
            tf("areaLinear: default width used", Feq(al.AreaLinear(0.4), 40));
            al.Properties["Acad.ConstantWidth"] = 0.05;          // sub-bag wins
            tf("areaLinear: ConstantWidth wins over default", Feq(al.AreaLinear(0.4), 5));

            allPassed = fail == 0;
            lines.Add($"--- {pass} passed, {fail} failed ---");
            return lines;
        }

        /// <summary>
        /// Absolute tolerance of 1e-6, looser than the 1e-9 used by the edit and creation checks.
        /// </summary>
        internal static bool Feq(double a, double b, double tol = 1e-6) => Math.Abs(a - b) <= tol;
    }
}
