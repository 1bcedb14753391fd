/*
 * Shows a picked block's attribute tags and values in a two-column grid inside a fixed dialog, and
 * raises events instead of acting on the drawing itself. Host code subscribes to PickClicked and
 * ApplyClicked. After a pick it calls SetBlockName and LoadAttributes. On apply it reads
 * ReadValues and ApplyToAllRefs and reports back through SetStatus.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ElbeRel.Ui;

namespace ElbeRel.Blocks;

/// <summary>
/// Block attribute editor. Shows the attributes of a picked block in a
/// Tag/Value grid, lets the operator edit the values and raises events for
/// picking a block and applying the changes.
/// </summary>
public class CapAttributesForm : ElbeRelForm
{
    public event EventHandler? PickClicked;
    public event EventHandler? ApplyClicked;

    public CapAttributesForm() => InitializeComponent();

    /// <summary>True when apply should fan out to every reference of the block.</summary>
    public bool ApplyToAllRefs => chkAllRefs.Checked;

    /// <summary>
    /// A null name shows a dash in place of the block name.
    /// </summary>
    public void SetBlockName(string? name) => lblBlock.Text = "Block: " + (name ?? "—");
    public void SetStatus(string s) => lblStatus.Text = s ?? "";

    /// <summary>Populate the grid: one row per (tag, value) pair.</summary>
    public void LoadAttributes(IEnumerable<KeyValuePair<string, string>>? atts)
    {
        // Old rows are cleared first, so a repick replaces the list; a null sequence leaves the
        // grid empty.
        grid.Rows.Clear();
        if (atts != null)
            foreach (var kv in atts) grid.Rows.Add(kv.Key, kv.Value);
        // Apply is enabled only if at least one row was loaded, so an empty or null load disables
        // it.
        btnApply.Enabled = grid.Rows.Count > 0;
    }

    /// <summary>Read back the grid as (tag, value) pairs; rows with a blank tag are skipped.</summary>
    public List<KeyValuePair<string, string>> ReadValues()
    {
        var list = new List<KeyValuePair<string, string>>();
        foreach (DataGridViewRow row in grid.Rows)
        {
            if (row.IsNewRow) continue;
            string tag = row.Cells[0].Value?.ToString() ?? "";
            string val = row.Cells[1].Value?.ToString() ?? "";
            // Null cells become empty strings. A blank tag drops the row, but a blank value is
            // kept, so ("NAME", "") is returned; duplicate tags come back in grid order.
            if (tag.Length > 0) list.Add(new KeyValuePair<string, string>(tag, val));
        }
        return list;
    }

    private void btnPick_Click(object sender, EventArgs e) => PickClicked?.Invoke(this, EventArgs.Empty);
    private void btnApply_Click(object sender, EventArgs e) => ApplyClicked?.Invoke(this, EventArgs.Empty);
    private void btnClose_Click(object sender, EventArgs e) => Close();

    protected override void Dispose(bool disposing)
    {
        if (disposing && components is not null) components.Dispose();
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Tag is read-only and adding or deleting rows is off, so users edit only values and the rows
    /// stay as LoadAttributes set them.
    /// </summary>
    private void InitializeComponent()
    {
        lblBlock = new Label();
        grid = new DataGridView();
        colTag = new DataGridViewTextBoxColumn();
        colValue = new DataGridViewTextBoxColumn();
        chkAllRefs = new CheckBox();
        btnPick = new Button();
        btnApply = new Button();
        btnClose = new Button();
        lblStatus = new Label();

        ((System.ComponentModel.ISupportInitialize)grid).BeginInit();
        SuspendLayout();
        //
        // lblBlock
        //
        lblBlock.AutoSize = true;
        lblBlock.Location = new Point(12, 14);
        lblBlock.Text = "Block: —";
        //
        // btnPick
        //
        btnPick.Location = new Point(330, 9);
        btnPick.Size = new Size(110, 24);
        btnPick.Text = "Pick block";
        btnPick.Click += btnPick_Click;
        //
        // grid
        //
        grid.Location = new Point(12, 40);
        grid.Size = new Size(428, 280);
        grid.AllowUserToAddRows = false;
        grid.AllowUserToDeleteRows = false;
        grid.RowHeadersWidth = 24;
        colTag.HeaderText = "Tag";
        colTag.Width = 180;
        colTag.ReadOnly = true;
        colValue.HeaderText = "Value";
        colValue.Width = 210;
        grid.Columns.AddRange(colTag, colValue);
        //
        // chkAllRefs
        //
        chkAllRefs.AutoSize = true;
        chkAllRefs.Location = new Point(12, 328);
        chkAllRefs.Text = "Apply changes to all references of this block";
        //
        // btnApply
        //
        btnApply.Location = new Point(244, 352);
        btnApply.Size = new Size(110, 30);
        btnApply.Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold);
        btnApply.Text = "Apply";
        btnApply.Enabled = false;
        btnApply.Click += btnApply_Click;
        //
        // btnClose
        //
        btnClose.Location = new Point(360, 352);
        btnClose.Size = new Size(80, 30);
        btnClose.Text = "Close";
        btnClose.Click += btnClose_Click;
        //
        // lblStatus
        //
        lblStatus.AutoSize = true;
        lblStatus.Location = new Point(12, 360);
        lblStatus.ForeColor = Color.DimGray;
        lblStatus.Text = "";
        //
        // CapAttributesForm
        //
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(452, 394);
        Controls.AddRange(new Control[] { lblBlock, btnPick, grid, chkAllRefs, btnApply, btnClose, lblStatus });
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        Name = "CapAttributesForm";
        Text = "Cap Attributes";
        CancelButton = btnClose;
        ((System.ComponentModel.ISupportInitialize)grid).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }
    #endregion

    private Label lblBlock = null!;
    private DataGridView grid = null!;
    private DataGridViewTextBoxColumn colTag = null!;
    private DataGridViewTextBoxColumn colValue = null!;
    private CheckBox chkAllRefs = null!;
    private Button btnPick = null!;
    private Button btnApply = null!;
    private Button btnClose = null!;
    private Label lblStatus = null!;
    private System.ComponentModel.IContainer components = null!;
}
