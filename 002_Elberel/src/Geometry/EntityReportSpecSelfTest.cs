/*
 * Runs EntityReportSpec.ParseColumnList on fixed inputs and records one PASS or FAIL line per
 * expectation, with no UI needed. Each case parses a string and passes a boolean outcome to Check.
 * Check updates the pass and fail counters, which are shared by ref, and appends a line. The
 * summary line is inserted only after every check has run, so its counts are final.
 */
using System.Collections.Generic;
using ElbeRel.Reports;

namespace Geometry;

/// <summary>
/// Self-test of the SELECTIONSET/COUNT field-expression SYNTAX
/// (<see cref="EntityReportSpec.ParseColumnList"/>). No UI prerequisite — pure
/// parser. Covers: quoted and bare comma-separated items; quoted segments
/// containing commas or spaces; case-insensitive " as " aliasing with trimming;
/// empty/blank input.
/// Modelled on <see cref="IfcExportSelfTest"/>.
/// </summary>
public static class EntityReportSpecSelfTest
{
    /// <summary>Returns (allPassed, lines).</summary>
    public static IReadOnlyList<string> Run(out bool allPassed)
    {
        var lines = new List<string>();
        int pass = 0, fail = 0;

        // -- Quoted comma-separated items, one aliased.
        var mixed = EntityReportSpec.ParseColumnList(
            "\"código\",\"ação\",\"área\" as \"área total\"");
        Check("parse: 3 items", mixed.Count == 3, $"got {mixed.Count}", ref pass, ref fail, lines);
        // Each index access is guarded by a Count test first. Because && short-circuits, a wrong
        // item count gives a FAIL line instead of an ArgumentOutOfRangeException that would abort
        // the run.
        Check("parse: [0]=código", mixed.Count > 0 && mixed[0].Column == "código" && mixed[0].Alias == null,
            "", ref pass, ref fail, lines);
        Check("parse: [2] column área", mixed.Count > 2 && mixed[2].Column == "área",
            "", ref pass, ref fail, lines);
        // When an alias is present, Effective must equal it: here "área total", not the column
        // "área".
        Check("parse: [2] alias área total",
            mixed.Count > 2 && mixed[2].Alias == "área total" && mixed[2].Effective == "área total",
            "", ref pass, ref fail, lines);

        // Spaces around bare items must be trimmed, so " Length " becomes "Length".
        var bare = EntityReportSpec.ParseColumnList("Layer, Length ,qtd");
        Check("bare: 3 trimmed items", bare.Count == 3 && bare[0].Column == "Layer"
            && bare[1].Column == "Length" && bare[2].Column == "qtd",
            "", ref pass, ref fail, lines);

        // A comma inside quotes belongs to the name, so this input gives the two items "a,b" and
        // "c", not three.
        var commadQuoted = EntityReportSpec.ParseColumnList("\"a,b\",c");
        Check("quoted comma: 2 items", commadQuoted.Count == 2, $"got {commadQuoted.Count}", ref pass, ref fail, lines);
        Check("quoted comma: [0]=a,b", commadQuoted.Count > 0 && commadQuoted[0].Column == "a,b",
            "", ref pass, ref fail, lines);

        // Quoted name containing " as ": one column, no alias.
        var multiWord = EntityReportSpec.ParseColumnList("\"medida as built\"");
        Check("as-in-quotes: single column", multiWord.Count == 1
            && multiWord[0].Column == "medida as built" && multiWord[0].Alias == null,
            "", ref pass, ref fail, lines);

        // -- Case-insensitive " as " aliasing + trimming.
        var aliased = EntityReportSpec.ParseColumnList("area AS total");
        Check("AS uppercase: aliased", aliased.Count == 1
            && aliased[0].Column == "area" && aliased[0].Alias == "total",
            "", ref pass, ref fail, lines);

        // -- Empty / blank input.
        Check("empty string → none", EntityReportSpec.ParseColumnList("").Count == 0,
            "", ref pass, ref fail, lines);
        // The input holds only separators and spaces, so every token is blank and must be dropped,
        // leaving zero columns.
        Check("blank tokens skipped", EntityReportSpec.ParseColumnList(" , ,, ").Count == 0,
            "", ref pass, ref fail, lines);
        Check("null-ish whitespace → none", EntityReportSpec.ParseColumnList("   ").Count == 0,
            "", ref pass, ref fail, lines);

        allPassed = fail == 0;
        // Inserted at index 0 so the summary comes before the per-check lines.
        lines.Insert(0, $"EntityReportSpecSelfTest: {pass} passed, {fail} failed");
        return lines;
    }

    private static void Check(string name, bool ok, string detail,
        ref int pass, ref int fail, List<string> lines)
    {
        if (ok) pass++; else fail++;
        // The detail follows two spaces only when it is non-empty; for example, a failed count
        // check prints "[FAIL] parse: 3 items  got 2".
        lines.Add($"[{(ok ? "PASS" : "FAIL")}] {name}{(detail == "" ? "" : "  " + detail)}");
    }
}
