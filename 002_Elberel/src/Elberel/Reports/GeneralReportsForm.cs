/*
 * Runs one of a fixed set of named reports on the CAD host's current selection, shows the rows in
 * a read-only grid and writes the last result to a file. The constructor fills the list from the
 * report dictionary. Run asks the host for the selection, calls the chosen function and keeps its
 * output in _lastResult. Export reads only that stored result, so it has nothing to write until a
 * Run has produced rows.
 */
using ElbeRel.Data;
using ElbeRel.Ui;
using Geometry;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace ElbeRel.Reports;

/// <summary>
/// Generic report runner.
/// Lists built-in DataSource-producing reports that run against the current CAD selection,
/// shows the result grid and exports it.
/// </summary>
public partial class GeneralReportsForm : ElbeRelForm
{
    /// <summary>
    /// May be null; Run then stops with a status message before it asks for a selection.
    /// </summary>
    private readonly IReportsHost? _host;
    /// <summary>Report name → function that builds a DataSource from the supplied space.</summary>
    private readonly Dictionary<string, Func<Space, DataSource>> _reports;
    /// <summary>
    /// Replaced only when a report function returns; a function that throws leaves the earlier
    /// result in place for Export.
    /// </summary>
    private DataSource? _lastResult;

    public GeneralReportsForm(IReportsHost? host)
    {
        _host = host;
        InitializeComponent();

        // The keys are also the list items, so Run looks up the selected text directly.
        _reports = new Dictionary<string, Func<Space, DataSource>>
        {
            ["Defensa — detalhe"] = sp => DefensaReport.Run(sp),
            ["Defensa — resumo"] = sp => DefensaReport.Summarize(DefensaReport.Run(sp)),
        };

        foreach (string name in _reports.Keys) listReports.Items.Add(name);
        // Preselecting the first report lets Run work without a click on the list.
        if (listReports.Items.Count > 0) listReports.SelectedIndex = 0;
    }

    private void btnRun_Click(object sender, EventArgs e)
    {
        if (listReports.SelectedItem is not string name) return;
        if (!_reports.TryGetValue(name, out Func<Space, DataSource>? run)) return;

        if (_host == null) { SetStatus("No CAD host."); return; }
        Space? sel = _host.GetSelectionSpace();
        if (sel == null || sel.Count == 0) { SetStatus("Nothing selected."); return; }

        try
        {
            // A null result becomes an empty DataSource, so the grid and the row count never see
            // null.
            _lastResult = run(sel) ?? new DataSource();
            PopulateGrid(_lastResult);
            SetStatus($"{_lastResult.RowsCount()} row(s).");
        }
        catch (Exception ex)
        {
            SetStatus("Report failed: " + ex.Message);
            _host.Error("Report failed: " + ex.Message);
        }
    }

    private void btnExport_Click(object sender, EventArgs e)
    {
        if (_lastResult == null || _lastResult.RowsCount() == 0)
        {
            SetStatus("Nothing to export — run a report first.");
            return;
        }

        using var dlg = new SaveFileDialog
        {
            Filter = "CSV (*.csv)|*.csv|Excel workbook (*.xlsx)|*.xlsx|Text (*.txt)|*.txt",
            FileName = "report.csv",
        };
        if (dlg.ShowDialog(this) != DialogResult.OK) return;

        try
        {
            string ext = (Path.GetExtension(dlg.FileName) ?? "").ToLowerInvariant();
            if (ext == ".xlsx" || ext == ".xls")
            {
                // Typed names ending in .xls take this path as well; any other extension,
                // including none, gets CSV text.
                ExcelExportResult res = _lastResult.ToExcel(dlg.FileName, true, true, true, true);
                SetStatus(res.Success ? res.Message : "Export failed: " + res.Message);
            }
            else
            {
                File.WriteAllText(dlg.FileName, _lastResult.ToTextCsv(true));
                SetStatus("Exported: " + dlg.FileName);
            }
        }
        catch (Exception ex)
        {
            SetStatus("Export failed: " + ex.Message);
        }
    }

    /// <summary>
    /// Rebuilds the grid as a new table of string columns. DataSource rows are read from 1 to
    /// RowsCount, so 3 rows gives r = 1, 2, 3, and each cell is looked up by its header name. A
    /// repeated header name makes Columns.Add throw, and Run's catch then reports the report as
    /// failed.
    /// </summary>
    private void PopulateGrid(DataSource ds)
    {
        var table = new DataTable();
        List<string> cols = ds.GetHeaderItems();
        foreach (string c in cols) table.Columns.Add(c, typeof(string));
        for (int r = 1; r <= ds.RowsCount(); r++)
        {
            DataRow row = table.NewRow();
            foreach (string c in cols)
                row[c] = DataSource.GetDataFormatted(ds.GetCell(r, c));
            table.Rows.Add(row);
        }
        grid.DataSource = table;
    }

    private void SetStatus(string s) => lblStatus.Text = s;

    #region Designer
    private System.ComponentModel.IContainer components = null;
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null)) { components.Dispose(); }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.listReports = new System.Windows.Forms.ListBox();
        this.btnRun = new System.Windows.Forms.Button();
        this.grid = new System.Windows.Forms.DataGridView();
        this.btnExport = new System.Windows.Forms.Button();
        this.lblStatus = new System.Windows.Forms.Label();
        ((System.ComponentModel.ISupportInitialize)this.grid).BeginInit();
        this.SuspendLayout();

        this.listReports.Location = new System.Drawing.Point(12, 12);
        this.listReports.Size = new System.Drawing.Size(190, 368);
        this.listReports.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Bottom;

        this.btnRun.Location = new System.Drawing.Point(12, 388);
        this.btnRun.Size = new System.Drawing.Size(190, 30);
        this.btnRun.Text = "Run on selection";
        this.btnRun.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Bottom;
        this.btnRun.Click += new System.EventHandler(this.btnRun_Click);

        this.grid.Location = new System.Drawing.Point(210, 12);
        this.grid.Size = new System.Drawing.Size(498, 368);
        this.grid.AllowUserToAddRows = false;
        this.grid.ReadOnly = true;
        this.grid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
        this.grid.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Bottom;

        this.lblStatus.AutoSize = true;
        this.lblStatus.Location = new System.Drawing.Point(210, 395);
        this.lblStatus.Text = "Select entities, pick a report, Run.";
        this.lblStatus.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Bottom;

        this.btnExport.Location = new System.Drawing.Point(608, 388);
        this.btnExport.Size = new System.Drawing.Size(100, 30);
        this.btnExport.Text = "Export CSV…";
        this.btnExport.Anchor = System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Bottom;
        this.btnExport.Click += new System.EventHandler(this.btnExport_Click);

        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(720, 430);
        this.Controls.Add(this.listReports);
        this.Controls.Add(this.btnRun);
        this.Controls.Add(this.grid);
        this.Controls.Add(this.lblStatus);
        this.Controls.Add(this.btnExport);
        this.MinimumSize = new System.Drawing.Size(560, 360);
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Name = "GeneralReportsForm";
        this.Text = "ElbeRel Reports";
        ((System.ComponentModel.ISupportInitialize)this.grid).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    private System.Windows.Forms.ListBox listReports;
    private System.Windows.Forms.Button btnRun;
    private System.Windows.Forms.DataGridView grid;
    private System.Windows.Forms.Button btnExport;
    private System.Windows.Forms.Label lblStatus;
    #endregion
}
