namespace ElbeRel.Data;

/// <summary>
/// In-app functional test of the Excel side of the DataSource API, mirroring
/// <see cref="DataSourceSelfTest"/>; covers the grid shape, the format dispatch
/// and the failure path of the export.
/// </summary>
public static class DataSourceExcelSelfTest
{
    public static IReadOnlyList<string> Run(out bool allPassed)
    {
        var lines = new List<string>();
        int pass = 0, fail = 0;

        // 1. ToArray grid shape.
        var ds = new DataSource();
        ds.AddRow(("Layer", "EIXO"), ("Comprimento", "123.5"));
        ds.AddRow(("Layer", "DEFENSA"), ("Comprimento", "40"));
        var grid = ds.ToArray(true);
        W("grid is 3×2", grid.GetLength(0) == 3 && grid.GetLength(1) == 2, $"{grid.GetLength(0)}×{grid.GetLength(1)}");
        W("grid header row", grid[0, 0] == "Layer" && grid[0, 1] == "Comprimento");
        W("grid data rows", grid[1, 0] == "EIXO" && grid[2, 0] == "DEFENSA");
        var noHdr = ds.ToArray(false);
        W("grid without header is 2×2", noHdr.GetLength(0) == 2 && noHdr.GetLength(1) == 2);

        // 2. Extension → FileFormat dispatch contract.
        W(".xlsx → 51", DataSource.FileFormatFor(@"c:\r.xlsx") == 51);
        W(".XLS → 56 (case-insensitive)", DataSource.FileFormatFor(@"c:\r.XLS") == 56);
        W("unknown ext → 51 default", DataSource.FileFormatFor(@"c:\r.dat") == 51);
        W("null path → 51 default", DataSource.FileFormatFor(null) == 51);

        // 3. Failure path — empty source must return Fail, not throw.
        var err = new DataSource().ToExcel(null);
        W("empty source → Fail, no throw", err != null && !err.Success, err?.Message ?? "null");

        allPassed = fail == 0;
        lines.Insert(0, $"DataSourceExcelSelfTest: {pass} passed, {fail} failed");
        return lines;

        void W(string name, bool ok, string detail = "")
        {
            if (ok) pass++; else fail++;
            lines.Add($"[{(ok ? "PASS" : "FAIL")}] {name}{(detail == "" ? "" : "  " + detail)}");
        }
    }
}
