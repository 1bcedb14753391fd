/*
 * Exercises the DataSource table API in-app and returns a report with one PASS or FAIL line per
 * assertion plus a closing totals line; allPassed is set only when nothing failed. The local W
 * helper updates the shared pass and fail counters and the lines list. Most groups build a fresh
 * MakeSample table because filters, sorts and column operations change the table they run on.
 */
namespace ElbeRel.Data;

/// <summary>In-app functional test of the DataSource API (Playground “Self-test DataSource”).</summary>
public static class DataSourceSelfTest
{
    public static IReadOnlyList<string> Run(out bool allPassed)
    {
        var lines = new List<string>();
        int pass = 0, fail = 0;

        // GetData / GetDataFormatted / ToDouble
        W("GetData: scalar string", DataSource.GetData("hi") == "hi");
        // Swapping comma for dot lets the check pass whatever decimal separator the current
        // culture prints.
        W("GetData: scalar double", DataSource.GetData(2.5).Replace(',', '.') == "2.5");
        W("GetData: null → empty", DataSource.GetData(null) == "");
        W("GetData: DataCell unwraps", DataSource.GetData(new DataCell(7, null, null)) == "7");
        W("GetDataFormatted: applies 0.0",
            DataSource.GetDataFormatted(new DataCell(2.0, "0.0", null)).Replace(',', '.') == "2.0");
        W("GetDataFormatted: applies 0 (integer)",
            DataSource.GetDataFormatted(new DataCell(3.4, "0", null)) == "3");
        // A comma is expected to act as the decimal separator, and unparseable text is expected to
        // yield 0 rather than throw.
        W("ToDouble: comma decimal", Close(DataSource.ToDouble("1,5"), 1.5));
        W("ToDouble: junk → 0", Close(DataSource.ToDouble("xyz"), 0));

        // Base ops
        var ds = MakeSample();
        // Rows are numbered from 1, so row 1 is the first sample row and row 99 lies beyond the
        // five rows.
        W("RowsCount = 5", ds.RowsCount() == 5);
        W("GetCellData(1, item)", ds.GetCellData(1, "item") == "Placa A");
        W("GetCell(2, area) = 1.5", Close(DataSource.ToDouble(ds.GetCell(2, "area")), 1.5));
        ds.SetCellData(2, "area", 9.0);
        W("SetCellData", Close(DataSource.ToDouble(ds.GetCell(2, "area")), 9.0));
        var hdr = ds.GetHeaderItems();
        W("GetHeaderItems order = item,trecho,area", hdr.SequenceEqual(new[] { "item", "trecho", "area" }), string.Join(",", hdr));
        W("IsValid", ds.IsValid());
        W("not jagged", !ds.IsJagged());
        W("GetRow(99) out of range → null", ds.GetRow(99) == null);

        // Sum
        var s1 = MakeSample();
        // 2.0 + 1.5 + 2.0 + 3.0 + 0.5 = 9.0.
        W("Sum(area) = 9.0", Close(s1.Sum("area"), 9.0));

        // FilterDouble
        var f1 = MakeSample();
        // The filter removes rows from the table it runs on; the areas 2.0, 2.0 and 3.0 should
        // remain.
        f1.FilterDouble("area", 2.0, ComparisonType.GreaterThanOrEqual, 0);
        W("FilterDouble >= 2.0 → 3 rows", f1.RowsCount() == 3, $"got {f1.RowsCount()}");
        var f2 = MakeSample();
        // Inclusive bounds keep 2.0, 1.5 and 2.0 and drop 3.0 and 0.5.
        f2.FilterDouble("area", 1.0, ComparisonType.BetweenInclusive, 2.0);
        W("FilterDouble between [1,2] → 3 rows", f2.RowsCount() == 3, $"got {f2.RowsCount()}");

        // FilterLike
        var f3 = MakeSample();
        // With the last argument false, only the two Placa B rows contain an uppercase B; with it
        // true, placa a is expected to match the three Placa A rows regardless of case.
        f3.FilterLike("item", "B", false);
        W("FilterLike 'B' → 2 rows", f3.RowsCount() == 2, $"got {f3.RowsCount()}");
        var f4 = MakeSample();
        f4.FilterLike("item", "placa a", true);
        W("FilterLike case-insensitive → 3 rows", f4.RowsCount() == 3, $"got {f4.RowsCount()}");

        // Sort (lexicographic)
        var so = MakeSample();
        // The expected first row, Placa A with trecho 01, means ascending order by item and then
        // by trecho.
        so.Sort(new[] { "item", "trecho" }, false);
        W("Sort: first row item = Placa A", so.GetCellData(1, "item") == "Placa A");
        W("Sort: stable within key", so.GetCellData(1, "trecho") == "01");

        // SortFloat
        var sf = new DataSource();
        sf.AddRow(("v", "10")); sf.AddRow(("v", "2")); sf.AddRow(("v", "1"));
        // Compared as text, 10 would sort before 2, so only a numeric sort yields 1, 2, 10.
        sf.SortFloat("v");
        W("SortFloat: numeric order 1,2,10",
            sf.GetCellData(1, "v") == "1" && sf.GetCellData(2, "v") == "2" && sf.GetCellData(3, "v") == "10");

        // Extract_Merge_Sum
        var mg = MakeSample().ExtractMergeSum(
            new[] { "item", "trecho" }, new[] { "area" }, Array.Empty<string>(), false, "qtd");
        // Grouping by item and trecho gives A/01 from rows 1 and 3 (2.0 + 2.0 = 4.0, count 2),
        // A/02 (3.0, count 1) and B/01 (1.5 + 0.5 = 2.0, count 2), in that order, with the count
        // placed in the qtd column.
        W("ExtractMergeSum: 3 groups", mg.RowsCount() == 3, $"got {mg.RowsCount()}");
        if (mg.RowsCount() == 3)
        {
            W("merge: A/01 area = 4.0", Close(DataSource.ToDouble(mg.GetCell(1, "area")), 4.0), mg.GetCellData(1, "area"));
            W("merge: A/01 qty = 2", mg.GetCellData(1, "qtd") == "2");
            W("merge: A/02 area = 3.0", Close(DataSource.ToDouble(mg.GetCell(2, "area")), 3.0));
            W("merge: A/02 qty = 1", mg.GetCellData(2, "qtd") == "1");
            W("merge: B/01 area = 2.0", Close(DataSource.ToDouble(mg.GetCell(3, "area")), 2.0));
            W("merge: B/01 qty = 2", mg.GetCellData(3, "qtd") == "2");
            W("merge: summed cell is formatted DataCell", mg.GetCell(1, "area") is DataCell);
            W("merge: total area preserved (9.0)", Close(mg.Sum("area"), 9.0));
        }

        // The added trailing arguments are expected to make area print as an integer, so the A/01
        // sum of 4.0 must read 4.
        var mgInt = MakeSample().ExtractMergeSum(
            new[] { "item", "trecho" }, new[] { "area" }, null, false, "qtd", true, new[] { "area" });
        W("merge: integer format → '4' not '4.0'", mgInt.GetCellData(1, "area") == "4", mgInt.GetCellData(1, "area"));

        // Source unchanged
        var src = MakeSample();
        // ExtractMergeSum builds a new table, so the source must keep all five rows.
        src.ExtractMergeSum(new[] { "item" }, new[] { "area" });
        W("merge: source table unchanged", src.RowsCount() == 5);

        // Column ops
        var c1 = MakeSample();
        c1.DeleteColumnsKeeping(new[] { "item", "area" });
        W("DeleteColumnsKeeping: 2 cols", c1.GetHeaderItems().SequenceEqual(new[] { "item", "area" }));
        var c2 = MakeSample();
        c2.DeleteColumns(new[] { "trecho" });
        W("DeleteColumns: trecho gone", !c2.GetHeaderItems().Contains("trecho"));
        var c3 = MakeSample();
        // When the flag is true, an unknown name such as novo becomes a new empty column, and a
        // column left out of the list, here trecho, is expected to disappear.
        c3.RearrangeColumns(new[] { "area", "item", "novo" }, true);
        W("RearrangeColumns: order area,item,novo", c3.GetHeaderItems().SequenceEqual(new[] { "area", "item", "novo" }));
        W("RearrangeColumns: novo empty created", c3.GetCellData(1, "novo") == "");
        var c4 = MakeSample();
        c4.DuplicateColumn("item", "item2");
        W("DuplicateColumn", c4.GetCellData(1, "item2") == "Placa A");
        var c5 = MakeSample();
        // Numbering starts at 1, so the third row holds 3.
        c5.ColumnAddNumber("n");
        W("ColumnAddNumber: row 3 = 3", c5.GetCellData(3, "n") == "3");
        var c6 = MakeSample();
        c6.DeleteRow(1);
        W("DeleteRow: 4 rows", c6.RowsCount() == 4);
        var c7 = MakeSample();
        c7.FindReplaceAllColumn("item", "Placa", "Sign", true);
        W("FindReplaceAllColumn", c7.GetCellData(1, "item") == "Sign A");

        // Column layer tag
        var cl = MakeSample();
        // Tagging a layer wraps the column's cells in DataCell, while GetCellData still returns
        // the plain value.
        cl.SetColumnLayer("item", "L-SIGNS");
        W("SetColumnLayer promotes to DataCell + layer",
            cl.GetCell(1, "item") is DataCell && cl.GetColumnLayer("item") == "L-SIGNS");
        W("SetColumnLayer keeps data intact", cl.GetCellData(1, "item") == "Placa A");

        // Import round-trip
        var cv = new DataSource();
        // The first line is consumed as column names, which leaves two data rows.
        cv.FromCsv("item,area\nPlaca A,2.0\nPlaca B,1.5", true);
        W("FromCsv: 2 rows", cv.RowsCount() == 2);
        W("FromCsv: header", cv.GetCellData(1, "item") == "Placa A");
        W("FromCsv: value", cv.GetCellData(2, "area") == "1.5");
        var tb = new DataSource();
        tb.FromTabbed("a\tb\n1\t2", true);
        W("FromTabbed", tb.GetCellData(1, "b") == "2");
        var tx = new DataSource();
        // Without a header, columns are named col0, col1 and so on by position.
        tx.FromText("1,2,3", ",", "\n", false);
        W("FromText no-header: col0..col2", tx.GetCellData(1, "col0") == "1" && tx.GetCellData(1, "col2") == "3");

        var js = new DataSource();
        W("FromJsonString ok", js.FromJsonString("[{\"item\":\"X\",\"area\":2},{\"item\":\"Y\",\"area\":3}]"));
        W("FromJsonString: 2 rows", js.RowsCount() == 2);
        W("FromJsonString: value", js.GetCellData(2, "item") == "Y");
        // Malformed JSON must come back as false, because an exception here would end Run before
        // any report is returned.
        W("FromJsonString: bad json → false", !new DataSource().FromJsonString("{not json"));

        var ec = new DataSource();
        ec.FromCollection(new[] { new Dictionary<string, object> { ["k"] = "v1" }, new Dictionary<string, object> { ["k"] = "v2" } });
        W("FromCollection", ec.RowsCount() == 2 && ec.GetCellData(2, "k") == "v2");

        // Export round-trip
        var x1 = new DataSource();
        x1.AddRow(("item", "Placa A"), ("area", 2.0));
        x1.AddRow(("item", "Placa B"), ("area", 1.5));
        // Each exported text is read back with the matching importer to check that the values
        // survive.
        string csv = x1.ToTextCsv();
        var back = new DataSource();
        back.FromCsv(csv, true);
        W("CSV round-trip: 2 rows", back.RowsCount() == 2);
        W("CSV round-trip: value", back.GetCellData(1, "item") == "Placa A");
        string json = x1.ToJsonString();
        var backJ = new DataSource();
        backJ.FromJsonString(json);
        W("JSON round-trip: 2 rows", backJ.RowsCount() == 2);
        W("JSON round-trip: value", backJ.GetCellData(2, "item") == "Placa B");
        // Called without arguments, ToArray is expected to include the header row, giving 3 rows
        // for 2 data rows.
        var arr = x1.ToArray();
        W("ToArray: dims [3,2]", arr.GetLength(0) == 3 && arr.GetLength(1) == 2);
        W("ToArray: header cell", arr[0, 0] == "item");
        W("ToArray: data cell", arr[1, 0] == "Placa A");
        W("ToTextTabbed contains tab", x1.ToTextTabbed().Contains("\t"));

        // Clone independence (DataSource.Clone() deep-copy regression guard)
        var orig = MakeSample();
        var cloned = orig.Clone();
        cloned.SetCellData(1, "item", "MUTATED");
        cloned.AddRow(("item", "extra"));
        W("Clone: original row count unchanged", orig.RowsCount() == 5, null);
        W("Clone: original cell unchanged", orig.GetCellData(1, "item") == "Placa A", null);
        W("Clone: clone mutated independently", cloned.GetCellData(1, "item") == "MUTATED", null);

        // The totals line is appended after all assertion lines.
        allPassed = fail == 0;
        lines.Add($"--- {pass} passed, {fail} failed ---");
        return lines;

        // Counts each result and records one line; the detail text is appended only to failures.
        void W(string name, bool ok, string? detail = null)
        {
            if (ok) { pass++; lines.Add("[PASS] " + name); }
            else { fail++; lines.Add("[FAIL] " + name + (detail != null ? $"  -- {detail}" : "")); }
        }
    }

    /// <summary>
    /// The tolerance is absolute, so values must agree to within 1e-9 whatever their size.
    /// </summary>
    internal static bool Close(double a, double b, double tol = 1e-9) => Math.Abs(a - b) <= tol;

    /// <summary>Fixed 5-row sample:
    /// Placa A|01|2.0, Placa B|01|1.5, Placa A|01|2.0(dup), Placa A|02|3.0, Placa B|01|0.5.</summary>
    internal static DataSource MakeSample()
    {
        // The areas total 9.0, and rows 1 and 3 are identical, so merges and filters meet a
        // duplicate.
        var d = new DataSource();
        d.AddRow(("item", "Placa A"), ("trecho", "01"), ("area", 2.0));
        d.AddRow(("item", "Placa B"), ("trecho", "01"), ("area", 1.5));
        d.AddRow(("item", "Placa A"), ("trecho", "01"), ("area", 2.0));
        d.AddRow(("item", "Placa A"), ("trecho", "02"), ("area", 3.0));
        d.AddRow(("item", "Placa B"), ("trecho", "01"), ("area", 0.5));
        return d;
    }
}
