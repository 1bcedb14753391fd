// EixoProperties JSON persistence tests.
//
// Runtime-free, pass/fail display.
// Exercises: linear + non-numeric series round-trip; multiple breakpoints,
// step-hold lookup and ascending order after a round trip; empty output and
// tolerant parsing of null/garbage/CSV-string input; point series round-trip
// alongside linear ones; and values cross-checked against the CSV round trip
// for the same series.

namespace Geometry;

using Geometry.Alignment;

public static class EixoPropertiesJsonSelfTest
{
    public static IReadOnlyList<string> Run(out bool allPassed)
    {
        var lines = new List<string>();
        int pass = 0, fail = 0;
        void Check(string name, bool ok, string detail = "")
        {
            if (ok) pass++; else fail++;
            lines.Add($"[{(ok ? "PASS" : "FAIL")}] {name}{(detail == "" ? "" : "  " + detail)}");
        }

        // ---- 1. linear + non-numeric round-trip, value lookup, step-hold ----
        var ep0 = BuildSample();
        string json0 = ep0.ToJson(pretty: false);
        var back = EixoProperties.FromJson(json0);
        Check("round-trip: 3 items", back.Series.Count == 3, $"got {back.Series.Count}");
        Check("round-trip: VD has 2 breakpoints",
              back.GetSeries("VelocidadeDiretriz")?.Count == 2);
        Check("round-trip: VD@0 = 100", back.Get(0.0, "VelocidadeDiretriz") == "100");
        Check("round-trip: VD@1500 = 80 (step holds)",
              back.Get(1500.0, "VelocidadeDiretriz") == "80");
        Check("round-trip: largura = 7.2", back.Get(0.0, "LarguraPista") == "7.2");

        // Non-numeric, step-only series.
        var ep1 = BuildSample();
        var backN = EixoProperties.FromJson(ep1.ToJson(pretty: false));
        Check("non-numeric: Terreno@0 = Plano", backN.Get(0.0, "Terreno") == "Plano");
        Check("non-numeric: Terreno@6000 = Ondulado", backN.Get(6000.0, "Terreno") == "Ondulado");

        // Ordering invariant survives the round trip (breakpoints sorted ascending).
        var ep2 = new EixoProperties();
        ep2.Set("X", 500, "b");
        ep2.Set("X", 0, "a");
        ep2.Set("X", 100, "mid");
        var rt2 = EixoProperties.FromJson(ep2.ToJson(pretty: false));
        var bps2 = rt2.GetSeries("X")!.Breakpoints;
        Check("ordering: ascending stations",
              bps2.Count == 3 && bps2[0].Station == 0 && bps2[1].Station == 100 && bps2[2].Station == 500);

        // ---- 2. empty: lone "{}" and tolerant null/garbage ----
        var empty = new EixoProperties();
        Check("empty: ToJson is {}", empty.ToJson(pretty: false) == "{}", empty.ToJson(pretty: false));
        Check("empty: FromJson({}) empty", EixoProperties.FromJson("{}").Series.Count == 0);
        Check("tolerant: null → empty", EixoProperties.FromJson(null).Series.Count == 0);
        Check("tolerant: garbage → empty", EixoProperties.FromJson("not json").Series.Count == 0);

        // CSV-string-valued series (hand-edited-file style, "s,v" lines) also parse.
        var csvBranch = EixoProperties.FromJson("{ \"VDM\": \"0,1000\\n2000,1500\" }");
        Check("tolerant: CSV-string value parsed",
              csvBranch.GetSeries("VDM") != null && csvBranch.Get(0, "VDM") == "1000"
              && csvBranch.Get(2000, "VDM") == "1500",
              csvBranch.GetSeries("VDM") == null ? "no series" : "");

        // ---- 3. point series round-trip alongside linear series ----
        var ep3 = BuildSample();
        ep3.SetPoint("OAE", 5300.0, "Ponte Rio X");
        ep3.SetPoint("OAE", 12000.0, "Viaduto Y");
        ep3.SetPoint("Nota", 800.0, "início obra");
        string json3 = ep3.ToJson(pretty: false);
        Check("point: json has both sections",
              json3.Contains("\"linear\"") && json3.Contains("\"point\""),
              json3[..Math.Min(40, json3.Length)]);
        var back3 = EixoProperties.FromJson(json3);
        Check("point: linear untouched (3 items)", back3.Series.Count == 3, $"got {back3.Series.Count}");
        Check("point: 2 point items", back3.Points.Count == 2, $"got {back3.Points.Count}");
        Check("point: OAE has 2 pins", back3.GetPointSeries("OAE")?.Count == 2);
        Check("point: OAE@5300 value", back3.GetPointSeries("OAE") != null
              && back3.GetPointSeries("OAE")!.Breakpoints[0].Value == "Ponte Rio X");
        Check("point: PointCount = 3", back3.PointCount == 3, $"got {back3.PointCount}");
        // Point items are NOT in Series.
        Check("point: OAE not in linear Series",
              back3.GetSeries("OAE") == null);
        // Flat back-compat: unrecognised top-level key → linear.
        var flat = EixoProperties.FromJson("{ \"VelocidadeDiretriz\": [ {\"s\":0,\"v\":\"100\"} ] }");
        Check("flat back-compat: read as linear",
              flat.Series.Count == 1 && flat.Points.Count == 0
              && flat.Get(0, "VelocidadeDiretriz") == "100");

        // ---- 4. JSON value agrees with CSV round-trip for the same series ----
        var ep4 = BuildSample();
        var viaJson = EixoProperties.FromJson(ep4.ToJson(pretty: false));
        string csv = ep4.GetSeries("VelocidadeDiretriz")!.ToCsv("\n");
        var viaCsv = StationSeries.FromCsv(csv);
        bool found;
        Check("json vs csv: same value @1200",
              viaJson.Get(1200.0, "VelocidadeDiretriz") == viaCsv.ValueAt(1200.0, out found));

        allPassed = fail == 0;
        lines.Insert(0, $"EixoPropertiesJsonSelfTest: {pass} passed, {fail} failed");
        return lines;
    }

    internal static EixoProperties BuildSample()
    {
        var ep = new EixoProperties();
        ep.Set("VelocidadeDiretriz", 0, "100");
        ep.Set("VelocidadeDiretriz", 1200, "80");
        ep.Set("LarguraPista", 0, "7.2");
        ep.Set("Terreno", 0, "Plano");
        ep.Set("Terreno", 5000, "Ondulado");
        return ep;
    }
}
