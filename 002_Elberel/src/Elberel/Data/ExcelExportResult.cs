/*
 * Carries an Excel write outcome: Ok sets success, path and message; Fail sets only the message
 * and leaves FilePath null.
 */
namespace ElbeRel.Data;

/// <summary>Outcome of a <see cref="DataSource.ToExcel"/> write.</summary>
public sealed class ExcelExportResult
{
    public bool Success;
    public string? Message;
    public string? FilePath;

    public static ExcelExportResult Ok(string path, string msg) =>
        new() { Success = true, FilePath = path, Message = msg };

    public static ExcelExportResult Fail(string msg) =>
        new() { Success = false, Message = msg };
}
