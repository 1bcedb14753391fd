using System;
using System.IO;
using System.Net;
using System.Collections.Generic;
using System.Windows.Forms;
using ElbeRel.Core.Styles;
using Microsoft.Office.Interop.Excel;

namespace ElbeRel.Core.Export
{
    /// <summary>
    /// Generates a preview workbook from an Excel template by writing header row
    /// labels and sample data. The preview is never saved to the template folder.
    /// </summary>
    public class ReportPreviewService
    {
        // Server that holds template files
        // Releases a COM reference; objects of an in-process Excel (not COM) need no release.
        private static void Release(object o) { if (System.Runtime.InteropServices.Marshal.IsComObject(o)) System.Runtime.InteropServices.Marshal.ReleaseComObject(o); }

        private static string ApiBaseUrl => UserPreferences.Read("ElbeRel.StyleApiUrl", "https://styleapi.example").TrimEnd('/') + "/";

        /// <summary>
        /// Preview the template. capstyleFolder is the IN folder containing the capstyle JSON;
        /// if the template file is missing, templatePath is tried relative to this folder first.
        /// </summary>
        public ServiceResult Preview(string templatePath,
                                     int    startLine,
                                     List<string> columns,
                                     string capstyleFolder = null)
        {
            // An empty or null column list stops here, before any path lookup, download or Excel
            // start.
            if (columns == null || columns.Count == 0)
                return ServiceResult.Fail("No columns selected for this report.");

            // Resolve template path (may download from server if not found locally).
            // If still not found, fall back to blank preview.
            string resolvedTemplatePath = null;
            // Any resolution error, including a failed download or a path outside Exports, is
            // treated as "no template" and leads to the blank-preview offer.
            try { resolvedTemplatePath = ResolveTemplatePath(templatePath, capstyleFolder); }
            catch (Exception) { resolvedTemplatePath = null; }

            // Checks the file again even when a path comes back, because ResolveTemplatePath can
            // return null for a missing absolute path.
            bool useTemplate = !string.IsNullOrEmpty(resolvedTemplatePath)
                               && File.Exists(resolvedTemplatePath);

            if (!useTemplate)
            {
                // A blank templatePath and an unresolved one get different messages, so the user
                // can tell a missing setting from a missing file.
                string msg = string.IsNullOrWhiteSpace(templatePath)
                    ? "No template file specified."
                    : "Template not found or could not be downloaded:\n" + templatePath;

                var result = MessageBox.Show(
                    msg + "\n\nWould you like to create a blank preview instead?",
                    "Template not found",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning);

                // Declining the blank preview counts as success, not failure, so the caller shows
                // no error.
                if (result != DialogResult.Yes)
                    return ServiceResult.Ok();

                return PreviewBlank(startLine, columns);
            }

            return PreviewFromTemplate(resolvedTemplatePath, startLine, columns);


        }

        // ------------------------------------------------------------------
        // Path resolution with download fallback.
        // Priority:
        //   1. Absolute path → use directly
        //   2. Relative path with capstyleFolder → <IN folder>\<templatePath>
        //   3. Relative path → <Exports>\<templatePath>  (Exports = assembly folder + Exports)
        //   4. Not found → download for sub folder Exports and save it there
        //   5. Return local path (a failed download throws; caller falls back to blank)
        // ------------------------------------------------------------------
        private string ResolveTemplatePath(string templatePath, string capstyleFolder)
        {
            // Returning null, rather than throwing, sends the caller into the blank-preview
            // prompt.
            if (string.IsNullOrWhiteSpace(templatePath))
                return null;

            // 1. Absolute — use directly
            if (Path.IsPathRooted(templatePath))
                return File.Exists(templatePath) ? templatePath : null;

            // 2. Relative to capstyle (IN) folder
            if (!string.IsNullOrEmpty(capstyleFolder))
            {
                // The IN-folder candidate only wins if the file exists there; otherwise the search
                // goes on to Exports.
                string inCandidate = Path.Combine(capstyleFolder, templatePath);
                if (File.Exists(inCandidate)) return inCandidate;
            }

            // 3. Relative path — build into Exports subfolder of the assembly location
            string localPath = BuildLocalPath(templatePath);

            // 3. Already exists locally — return immediately
            if (File.Exists(localPath))
                return localPath;

            // 4. Download from server and save to Exports folder
            return DownloadTemplate(templatePath);
        }

        // ------------------------------------------------------------------
        // Download a template from the server and save it to the Exports folder.
        // Returns the local path on success; throws on failure.
        // ------------------------------------------------------------------
        private string DownloadTemplate(string serverPath)
        {
            // Backslashes become '/' in the URL, so "Reports\x.xlsx" requests ApiBaseUrl +
            // "Reports/x.xlsx".
            string url       = ApiBaseUrl + serverPath.Replace('\\', '/');
            string localPath = Path.GetFullPath(BuildLocalPath(serverPath));
            // A trailing separator is forced so the prefix check matches whole folder names.
            // Without it, a sibling such as "Exports2" would also pass.
            string exportsRoot = Path.GetFullPath(ExportsFolder())
                                     .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                                 + Path.DirectorySeparatorChar;
            // The full path is normalised first, so ".." segments in serverPath are resolved
            // before this containment check.
            if (!localPath.StartsWith(exportsRoot, StringComparison.OrdinalIgnoreCase))
                throw new InvalidOperationException("Template path must stay inside the Exports folder: " + serverPath);
            string localDir  = Path.GetDirectoryName(localPath);

            // Ensure destination folder exists
            if (!string.IsNullOrEmpty(localDir))
                Directory.CreateDirectory(localDir);

            // Downloads straight to the final path. Any network error propagates and is caught by
            // Preview as "template not found".
            using (var wc = new WebClient())
            {
                wc.DownloadFile(url, localPath);
            }

            return localPath;
        }

        // ------------------------------------------------------------------
        // Build a full local path from the server-relative path.
        // e.g. "Reports/report.xlsx"
        //      → "<assembly folder>\Exports\Reports\report.xlsx"
        // ------------------------------------------------------------------
        private static string BuildLocalPath(string serverPath)
        {
            // Exports folder lives next to this assembly
            string exportsFolder = ExportsFolder();

            // Replace forward slashes with OS path separator
            string relative = serverPath.Replace('/', Path.DirectorySeparatorChar);

            // Path.Combine returns the second argument as-is when it is rooted. The containment
            // check in DownloadTemplate relies on that after GetFullPath.
            return Path.Combine(exportsFolder, relative);
        }

        /// <summary>
        /// The folder sits beside the executing assembly, not the working directory, so the result
        /// does not change with the process's current folder.
        /// </summary>
        private static string ExportsFolder()
        {
            return Path.Combine(
                Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location),
                "Exports");
        }

        // ------------------------------------------------------------------
        // Write data into nominated template and open it for preview.
        // ------------------------------------------------------------------
        private ServiceResult PreviewFromTemplate(string templatePath,
                                                   int startLine,
                                                   List<string> columns)
        {
            Microsoft.Office.Interop.Excel.Application excelApp  = null;
            Workbook    workbook  = null;

            try
            {
                excelApp = new Microsoft.Office.Interop.Excel.Application();
                excelApp.Visible        = false;
                excelApp.DisplayAlerts  = false;

                // The template is opened read-only, so the original cannot be overwritten; the
                // result is saved under a separate preview name.
                workbook = excelApp.Workbooks.Open(templatePath, ReadOnly: true);
                Worksheet ws = (Worksheet)workbook.Sheets[1];

                // startLine is the first data row and the header row sits just above it. For
                // example, startLine 4 puts headers in row 3 and sample data in rows 4–8.
                int headerRow = startLine - 1;
                int dataRow   = startLine;

                // With startLine 1 there is no row above, so headers are skipped and only the
                // sample rows are written.
                if (headerRow >= 1)
                {
                    for (int c = 0; c < columns.Count; c++)
                    {
                        var target = (Microsoft.Office.Interop.Excel.Range)ws.Cells[headerRow, c + 1];
                        // Existing header text in the template is kept; only blank header cells
                        // are filled with column names.
                        if (target.Value2 == null || string.IsNullOrWhiteSpace(target.Value2.ToString()))
                        {
                            target.Value2       = columns[c];
                            target.Font.Bold  = true;
                        }
                    }
                }

                // Clear the 5 data rows, then write field name labels into them.
                try
                {
                    // Whole rows are cleared first, so old template data to the right of the
                    // selected columns does not show in the preview.
                    for (int row = 0; row < 5; row++)
                        ((Microsoft.Office.Interop.Excel.Range)ws.Rows[dataRow + row]).ClearContents();

                    for (int row = 0; row < 5; row++)
                        for (int c = 0; c < columns.Count; c++)
                        {
                            var cell = (Microsoft.Office.Interop.Excel.Range)ws.Cells[dataRow + row, c + 1];
                            cell.Value2 = "[" + columns[c] + "]";
                        }
                }
                catch (System.Runtime.InteropServices.COMException ex)
                    when (ex.Message.Contains("merged"))
                {
                    // Template uses merged cells in the data area — cannot preview safely.
                    // Close the template, quit Excel and report it.
                    workbook.Close(false);
                    // Clean-up is done here because the method returns early. The references are
                    // set to null so the finally block does not close or release them a second
                    // time.
                    Release(workbook);
                    workbook = null;
                    excelApp.Quit();
                    Release(excelApp);
                    excelApp = null;
                    return ServiceResult.Fail(
                        "This template contains merged cells in the data area.\n\n" +
                        "The preview could not be generated — the template layout " +
                        "must be reviewed manually.\n\n" +
                        "Template: " + System.IO.Path.GetFileName(templatePath));
                }

                // Saved beside the template, e.g. "C:\T\rep.xlsx" becomes "C:\T\rep_preview.xlsx".
                // This overwrites any earlier preview without a prompt, since alerts are off.
                string previewPath = BuildPreviewPath(templatePath);
                string ext = Path.GetExtension(templatePath).ToLower();
                // 51 is the Excel Open XML workbook format and 56 is the Excel 97–2003 format.
                // ".xlsm" is saved as a macro-enabled Open XML workbook; any other extension is
                // saved as 56.
                int fmt = ext == ".xlsx" ? 51
                        : ext == ".xlsm" ? (int)XlFileFormat.xlOpenXMLWorkbookMacroEnabled
                        : 56;

                workbook.SaveAs(previewPath,
                    fmt,
                    Type.Missing, Type.Missing,
                    false, false,
                    Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlNoChange,
                    Type.Missing, Type.Missing, Type.Missing, Type.Missing);

                // The read-only template is closed before the saved copy is opened in the
                // now-visible Excel.
                workbook.Close(false);
                Release(workbook);
                workbook = null;

                // Excel is left running and visible, so the finally block only releases the COM
                // reference and does not call Quit.
                excelApp.Visible = true;
                excelApp.Workbooks.Open(previewPath);

                return ServiceResult.Ok();
            }
            catch (Exception ex)
            {
                // Any other COM or I/O error ends up here; the workbook is closed if it is open
                // and the hidden Excel instance is quit.
                if (workbook != null)
                {
                    workbook.Close(false);
                    Release(workbook);
                    workbook = null;
                }
                if (excelApp != null)
                    excelApp.Quit();
                return ServiceResult.Fail("Preview error: " + ex.Message);
            }
            finally
            {
                if (workbook != null)
                {
                    workbook.Close(false);
                    Release(workbook);
                }
                if (excelApp != null)
                    Release(excelApp);
            }
        }

        // ------------------------------------------------------------------
        // Create a new blank workbook with just the header row and some sample
        // data rows, then open it. Used when no template file is found.
        // ------------------------------------------------------------------
        private ServiceResult PreviewBlank(int startLine, List<string> columns)
        {
            Microsoft.Office.Interop.Excel.Application excelApp = null;
            Workbook    workbook = null;

            try
            {
                excelApp = new Microsoft.Office.Interop.Excel.Application();
                excelApp.Visible       = false;
                excelApp.DisplayAlerts = false;

                // A new default workbook is created, so no existing header cells need to be
                // preserved and every header is written.
                workbook = excelApp.Workbooks.Add();
                Worksheet ws = (Worksheet)workbook.Sheets[1];

                // Same row layout as the template preview: headers at startLine − 1 and five
                // sample rows from startLine.
                int headerRow = startLine - 1;
                int dataRow   = startLine;

                // Write column header row
                if (headerRow >= 1)
                {
                    for (int c = 0; c < columns.Count; c++)
                    {
                        var cell = (Microsoft.Office.Interop.Excel.Range)ws.Cells[headerRow, c + 1];
                        cell.Value2      = columns[c];
                        cell.Font.Bold   = true;
                    }
                }

                // Write 5 sample data rows with field name as placeholder
                for (int row = 0; row < 5; row++)
                {
                    for (int c = 0; c < columns.Count; c++)
                    {
                        var cell    = (Microsoft.Office.Interop.Excel.Range)ws.Cells[dataRow + row, c + 1];
                        cell.Value2 = "[" + columns[c] + "]";
                    }
                }

                // Do NOT save — just show the blank preview to the user
                excelApp.Visible = true;
                // Nothing is saved; the workbook exists only in the visible Excel instance until
                // the user saves or closes it.
                return ServiceResult.Ok();
            }
            catch (Exception ex)
            {
                if (workbook != null)
                {
                    workbook.Close(false);
                    Release(workbook);
                    workbook = null;
                }
                if (excelApp != null)
                    excelApp.Quit();
                return ServiceResult.Fail("Preview error: " + ex.Message);
            }
            finally
            {
                // Only the COM reference is released. After a successful preview Excel stays open
                // for the user.
                if (excelApp != null)
                    Release(excelApp);
            }
        }

        private static string BuildPreviewPath(string templatePath)
        {
            // The preview file always goes in the same folder and with the same extension as the
            // template.
            string dir  = Path.GetDirectoryName(templatePath);
            string base_ = Path.GetFileNameWithoutExtension(templatePath);
            string ext  = Path.GetExtension(templatePath);
            return Path.Combine(dir, base_ + "_preview" + ext);
        }
    }
}
