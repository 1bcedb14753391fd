/*
 * Checks three parts of IFC export without any UI. IfcPsetMapper turns flat CapPsetData values
 * into typed IFC properties by way of a style definition. IfcStepWriter produces STEP text for one
 * element. IfcStepWriter.ToIfcGuid produces 22-character ids. TestStyle supplies the style that
 * both mapping sections use, and DeterministicGuids together with a fixed timestamp make the
 * writer's output reproducible, so two runs can be compared as strings. Every expectation goes
 * through Check, which updates the shared ref counters and appends a PASS or FAIL line.
 */
using System.Collections.Generic;
using System.Linq;
using ElbeRel.Core.Ifc;
using ElbeRel.Core.Psets;
using ElbeRel.Core.Styles;

namespace Geometry;

/// <summary>
/// Self-test: IFC writer correctness, the PT-BR → IFC4 property
/// mapping, and the guaranteed-valid IfcGloballyUniqueId encoding. No UI
/// prerequisite.
/// </summary>
public static class IfcExportSelfTest
{
    /// <summary>Returns (allPassed, lines).</summary>
    public static IReadOnlyList<string> Run(out bool allPassed)
    {
        var lines = new List<string>();
        int pass = 0, fail = 0;

        // ---- Pset mapping ---------------------------------------------------
        var data = new CapPsetData();
        // All six values share one pset variable. Five of them match PropertySetItem vars in
        // TestStyle; custom.prop has no entry there.
        data.Set("pset.seguranca.defensa.corpo", "def.material", "AÇO");
        // Uses a PT-BR decimal comma, which the mapper must read as 12.5.
        data.Set("pset.seguranca.defensa.corpo", "def.comprimento", "12,5");
        data.Set("pset.seguranca.defensa.corpo", "def.postes", "8");
        // Has type km in TestStyle; the check below expects 12.3 to be stored as 12300.0 metres.
        data.Set("pset.seguranca.defensa.corpo", "pos.km", "12.3");
        data.Set("pset.seguranca.defensa.corpo", "def.area", "2.5");
        data.Set("pset.seguranca.defensa.corpo", "custom.prop", "livre");

        // The resulting pset takes the style's Name (DNIT_DEFENSA_CORPO), not its var, and each
        // property likewise takes its item's Name.
        List<IfcPset> psets = IfcPsetMapper.Map(data, TestStyle());
        Check("one pset", psets.Count == 1, "", ref pass, ref fail, lines);
        Check("pset uses display name", psets[0].Name == "DNIT_DEFENSA_CORPO", "",
            ref pass, ref fail, lines);
        List<IfcProperty> props = psets[0].Properties;
        Check("text → IfcText",
            props.First(p => p.Name == "MATERIAL").IfcType == "IFCTEXT", "",
            ref pass, ref fail, lines);
        IfcProperty comp = props.First(p => p.Name == "COMP");
        // Number is nullable; the ! assumes a real-typed property carries a value. The comparison
        // uses a tolerance rather than ==.
        Check("real parses PT-BR comma",
            comp.IfcType == "IFCREAL" && System.Math.Abs(comp.Number!.Value - 12.5) < 1e-9, "",
            ref pass, ref fail, lines);
        Check("integer → IfcInteger",
            props.First(p => p.Name == "POSTES").IfcType == "IFCINTEGER", "",
            ref pass, ref fail, lines);
        IfcProperty km = props.First(p => p.Name == "KM");
        Check("km → IfcLengthMeasure in metres",
            km.IfcType == "IFCLENGTHMEASURE" && System.Math.Abs(km.Number!.Value - 12300.0) < 1e-6, "",
            ref pass, ref fail, lines);
        Check("area → IfcAreaMeasure",
            props.First(p => p.Name == "AREA").IfcType == "IFCAREAMEASURE", "",
            ref pass, ref fail, lines);
        // A var with no style item still appears, as an IfcLabel named by its raw var.
        Check("custom prop → IfcLabel under var name",
            props.First(p => p.Name == "custom.prop").IfcType == "IFCLABEL", "",
            ref pass, ref fail, lines);

        // Unparseable km degrades to IfcLabel, never fails.
        IfcProperty badKm = IfcPsetMapper.MapProperty("KM", "km", "12+300");
        Check("unparseable km degrades to IfcLabel",
            badKm.IfcType == "IFCLABEL" && badKm.Text == "12+300", "",
            ref pass, ref fail, lines);
        // 3.7 is numeric but not integral, so it fails the integer type and falls back to a label.
        IfcProperty badInt = IfcPsetMapper.MapProperty("N", "integer", "3.7");
        Check("non-integral integer degrades to IfcLabel",
            badInt.IfcType == "IFCLABEL", "", ref pass, ref fail, lines);
        IfcProperty noSchema = IfcPsetMapper.MapProperty("X", null, "abc");
        Check("no schema → IfcLabel",
            noSchema.IfcType == "IFCLABEL", "", ref pass, ref fail, lines);

        // ---- STEP writer ----------------------------------------------------
        var data2 = new CapPsetData();
        data2.Set("pset.seguranca.defensa.corpo", "def.material", "AÇO");
        data2.Set("pset.seguranca.defensa.corpo", "def.comprimento", "12.5");
        // Only two values are set, which the single-value count check below relies on.
        var element = new IfcExportElement
        {
            Name = "O'Brien sign",  // apostrophe must be doubled, not truncate
            Tag = "1A2B",
            X = 10.0,
            Y = 20.0,
            Z = 1.5,
            PropertySets = IfcPsetMapper.Map(data2, TestStyle()),
        };
        // The injected timestamp and Guid factory stand in for clock time and random ids, so
        // identical inputs must produce identical text.
        string step = IfcStepWriter.Write("Projeto", "Site", new[] { element },
            "test.ifc", "2026-07-03T00:00:00", DeterministicGuids());

        Check("header schema is IFC4X3", step.Contains("FILE_SCHEMA(('IFC4X3_ADD2'));"), "",
            ref pass, ref fail, lines);
        Check("has IfcProject", step.Contains("IFCPROJECT("), "", ref pass, ref fail, lines);
        Check("has IfcSign", step.Contains("IFCSIGN("), "", ref pass, ref fail, lines);
        Check("element carries handle tag", step.Contains("'1A2B'"), "",
            ref pass, ref fail, lines);
        // STEP strings are delimited by apostrophes, so an embedded apostrophe must be written
        // twice.
        Check("apostrophe doubled", step.Contains("'O''Brien sign'"), "", ref pass, ref fail, lines);
        // Non-ASCII characters use the STEP \X2\ hex escape; Ç is U+00C7.
        Check("Ç encoded as \\X2\\", step.Contains("\\X2\\00C7\\X0\\"), "", ref pass, ref fail, lines);
        // Count finds non-overlapping matches; each of the two mapped properties yields one
        // IFCPROPERTYSINGLEVALUE.
        Check("two single values", Count(step, "IFCPROPERTYSINGLEVALUE(") == 2, "",
            ref pass, ref fail, lines);
        Check("one pset + one rel",
            Count(step, "IFCPROPERTYSET(") == 1 && Count(step, "IFCRELDEFINESBYPROPERTIES(") == 1, "",
            ref pass, ref fail, lines);
        Check("contained in site", step.Contains("IFCRELCONTAINEDINSPATIALSTRUCTURE("), "",
            ref pass, ref fail, lines);
        // The number must be written with a dot, even though PT-BR input may use a comma.
        Check("real keeps decimal point", step.Contains("IFCREAL(12.5)"), "",
            ref pass, ref fail, lines);
        Check("placement at element point", step.Contains("IFCCARTESIANPOINT((10.0,20.0,1.5))"), "",
            ref pass, ref fail, lines);

        // Determinism: same injected guids + timestamp ⇒ identical output.
        string step2 = IfcStepWriter.Write("Projeto", "Site", new[] { element },
            "test.ifc", "2026-07-03T00:00:00", DeterministicGuids());
        Check("deterministic with injected guids", step == step2, "",
            ref pass, ref fail, lines);

        // ---- GUID encoding --------------------------------------------------
        string guid0 = IfcStepWriter.ToIfcGuid(System.Guid.Empty);
        // The length must be 22 for any input. The all-zero and all-ones inputs pin the lowest and
        // highest symbols of the encoding.
        Check("guid is 22 chars", guid0.Length == 22, "", ref pass, ref fail, lines);
        Check("empty guid is all zeros", guid0 == new string('0', 22), "", ref pass, ref fail, lines);
        string guidMax = IfcStepWriter.ToIfcGuid(new System.Guid("ffffffff-ffff-ffff-ffff-ffffffffffff"));
        Check("max guid uses top symbol", guidMax.Length == 22 && guidMax.EndsWith("$$$$"), "",
            ref pass, ref fail, lines);
        var sample = new System.Guid("12345678-9abc-def0-1234-56789abcdef0");
        // Checks only that the same input gives the same result; no particular encoded value is
        // asserted.
        Check("guid deterministic", IfcStepWriter.ToIfcGuid(sample) == IfcStepWriter.ToIfcGuid(sample),
            "", ref pass, ref fail, lines);

        allPassed = fail == 0;
        // Unlike the other self-test, this summary is appended after the detail lines rather than
        // inserted first.
        lines.Add($"IfcExportSelfTest: {pass} passed, {fail} failed.");
        return lines;
    }

    /// <summary>
    /// Counts non-overlapping ordinal matches. After each hit the search resumes past the whole
    /// token, so "aaa" with the token "aa" counts 1.
    /// </summary>
    private static int Count(string text, string token)
    {
        int n = 0, i = 0;
        while ((i = text.IndexOf(token, i, System.StringComparison.Ordinal)) >= 0)
        {
            n++;
            i += token.Length;
        }
        return n;
    }

    private static void Check(string name, bool ok, string detail,
        ref int pass, ref int fail, List<string> lines)
    {
        if (ok) pass++; else fail++;
        lines.Add($"[{(ok ? "PASS" : "FAIL")}] {name}{(detail == "" ? "" : "  " + detail)}");
    }

    /// <summary>
    /// The single pset definition used by both mapping sections. custom.prop has no item here,
    /// which the IfcLabel fallback check depends on.
    /// </summary>
    internal static CapStyle TestStyle() => new()
    {
        PropertySets = new List<PropertySet>
        {
            new()
            {
                Var = "pset.seguranca.defensa.corpo",
                Name = "DNIT_DEFENSA_CORPO",
                Properties = new List<PropertySetItem>
                {
                    new() { Var = "def.material", Name = "MATERIAL", Type = "text" },
                    new() { Var = "def.comprimento", Name = "COMP", Type = "real" },
                    new() { Var = "def.postes", Name = "POSTES", Type = "integer" },
                    new() { Var = "pos.km", Name = "KM", Type = "km" },
                    new() { Var = "def.area", Name = "AREA", Type = "area" },
                },
            },
        },
    };

    /// <summary>
    /// Each call returns a new closure with its own counter. The Guids it produces are zero except
    /// for the first byte, which runs 1, 2, 3 and so on. In the default unchecked context that byte
    /// wraps to 0 after 255 ids.
    /// </summary>
    internal static System.Func<System.Guid> DeterministicGuids()
    {
        byte counter = 0;
        return () =>
        {
            var bytes = new byte[16];
            bytes[0] = ++counter;
            return new System.Guid(bytes);
        };
    }
}
