/*
 * Lets the user pick a definition from a remote listing (through FetchUrl), from a local folder
 * (PastaDc) or from favourites, and loads its text for the host command. Choosing a category
 * rebuilds the folder combo. Choosing a folder fills the item list, and choosing an item loads its
 * text into _dcText and fills the variables grid. DcTextResolved later merges the grid's edited
 * values back into that text. The offset, the input mode and the checkboxes are read by the host
 * through properties, and the action buttons only raise events for the host to handle. The
 * constructor already runs ReloadFolders, so at that point the cloud category lists only
 * *FAVORITES* while FetchUrl is still null.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using ElbeRel.Ui;

namespace ElbeRel.LinearSet;

/// <summary>The dc study view: dc category listings, variables grid, offsets, Editor opener,
/// Longitudinal/Transversal tabs and Apply/Update/Invert/Reset/Zoom/favorite plumbing.</summary>
public class DesenhaConjuntoForm : ElbeRelForm
{
    public enum DcInputMode { SegmentFromGeometry, ConvertSelected, DrawPolyline }

    /// <summary>HTTP indirection: the command side assigns the fetch function.</summary>
    public Func<string, string>? FetchUrl;

    /// <summary>
    /// rdoSelect is tested before rdoPolyline, and any other state, including the default-checked
    /// rdoDefSeg, maps to SegmentFromGeometry.
    /// </summary>
    public DcInputMode InputMode => rdoSelect.Checked ? DcInputMode.ConvertSelected : rdoPolyline.Checked ? DcInputMode.DrawPolyline : DcInputMode.SegmentFromGeometry;
    public bool VerticeDirection => chkVerticeDirection.Checked;
    public bool DeleteInput => chkDeleteInput.Checked;
    /// <summary>
    /// Unparseable text yields 0, and a comma is taken as the decimal point, so "1,5" gives 1.5.
    /// </summary>
    public double Offset => Num(txtOffset.Text, 0);

    /// <summary>
    /// Root of the local library, passed to every local listing and load call and replaced by the
    /// folder browser.
    /// </summary>
    public string PastaDc = "";
    /// <summary>
    /// Raw text of the last loaded definition; the grid rows are rebuilt from it on every load.
    /// </summary>
    private string _dcText = "";

    public DesenhaConjuntoForm()
    {
        InitializeComponent();
        ReloadFolders();
    }

    /// <summary>Variables-substituted dc definition.</summary>
    public string DcTextResolved()
    {
        // Rows with an empty name or an empty value are skipped, so their placeholders are left as
        // they are. When no row qualifies, the raw text is returned without calling
        // SubstituteVariables.
        var vars = new Dictionary<string, string>();
        foreach (DataGridViewRow r in gridVars.Rows)
        {
            string k = r.Cells[0].Value?.ToString() ?? "";
            string v = r.Cells[1].Value?.ToString() ?? "";
            if (k != "" && v != "") vars[k] = v;
        }
        return vars.Count > 0 ? DcDefinition.SubstituteVariables(_dcText ?? "", vars) : (_dcText ?? "");
    }

    public string DcTextRaw => _dcText ?? "";
    public void SetStatus(string text) => lblStatus.Text = text ?? "";
    /// <summary>
    /// Formats in invariant culture with up to three decimals, so 1.23456 shows as "1.235", which
    /// Offset reads back.
    /// </summary>
    public void SetOffset(double value) => txtOffset.Text = value.ToString("0.###", CultureInfo.InvariantCulture);

    // ---- category selector (cloud / local) ----------------------------------

    private void category_Changed(object? sender, EventArgs e) => ReloadFolders();

    /// <summary>
    /// *FAVORITES* is always index 0. After Clear, setting SelectedIndex to 0 fires
    /// cmbFolders_Changed, so the item list is refreshed even when the listing throws.
    /// </summary>
    private void ReloadFolders()
    {
        cmbFolders.Items.Clear();
        cmbFolders.Items.Add("*FAVORITES*");
        try
        {
            if (rdoLocal.Checked)
                foreach (var f in DcCatalog.ListLocalFolders(PastaDc)) cmbFolders.Items.Add(f);
            else if (FetchUrl != null)
            {
                // Empty folder and item request the top-level listing.
                var listing = FetchUrl(DcCatalog.BuildUrl("", ""));
                foreach (var f in DcCatalog.ParseListing(listing)) cmbFolders.Items.Add(f);
            }
        }
        catch (Exception ex) { SetStatus("Folder list failed: " + ex.Message); }
        cmbFolders.SelectedIndex = 0;
    }

    /// <summary>
    /// Rebuilds the item list for the chosen folder. The favourites view does not depend on the
    /// category radios.
    /// </summary>
    private void cmbFolders_Changed(object? sender, EventArgs e)
    {
        lstContent.Items.Clear();
        string folder = cmbFolders.Text;
        try
        {
            if (folder == "*FAVORITES*")
                foreach (var entry in DcCatalog.ListFavorites()) lstContent.Items.Add(entry);
            else if (rdoLocal.Checked)
                foreach (var file in DcCatalog.ListLocalFiles(PastaDc, folder)) lstContent.Items.Add(file);
            else if (FetchUrl != null)
            {
                var listing = FetchUrl(DcCatalog.BuildUrl(folder, ""));
                foreach (var n in DcCatalog.ParseListing(listing)) lstContent.Items.Add(n);
            }
        }
        catch (Exception ex) { SetStatus("Listing failed: " + ex.Message); }
    }

    private void lstContent_Changed(object? sender, EventArgs e)
    {
        string name = lstContent.SelectedItem?.ToString() ?? "";
        if (name == "") return;
        string folder = cmbFolders.Text;
        bool local = rdoLocal.Checked;
        string item = name;
        // A favourite carries its own local flag, folder and item, which override the current
        // radio and combo values.
        if (folder == "*FAVORITES*" && !DcCatalog.TryParseFavorite(name, out local, out folder, out item))
        { SetStatus("Malformed favorite: " + name); return; }
        try
        {
            // In the cloud category with FetchUrl unset, the text is empty and the status reads
            // "Empty definition.".
            string? text = local ? DcCatalog.LoadLocal(PastaDc, folder, item)
                                 : (FetchUrl != null ? FetchUrl(DcCatalog.BuildUrl(folder, item)) : "");
            LoadDcText(text, item);
        }
        catch (Exception ex) { SetStatus("Load failed: " + ex.Message); }
    }

    /// <summary>
    /// Replaces the grid completely, so values edited for the previous definition are lost, and
    /// sets the status with the statement and variable counts.
    /// </summary>
    public void LoadDcText(string? text, string name = "")
    {
        _dcText = text ?? "";
        gridVars.Rows.Clear();
        var def = DcDefinition.Parse(_dcText);
        var vars = def.Variables();
        foreach (var kv in vars) gridVars.Rows.Add(kv.Key, kv.Value);
        SetStatus(_dcText == "" ? "Empty definition." : $"{name}: {def.Statements.Count()} statement(s), {vars.Count} var(s).");
    }

    /// <summary>
    /// Builds folder\item, with a leading backslash for local entries. For example, local "Roads"
    /// and "a.dc" give "\Roads\a.dc", and the cloud gives "Roads\a.dc". Inside the favourites view
    /// the stored entry is returned as it is.
    /// </summary>
    private string CurrentFavoriteEntry()
    {
        string folder = cmbFolders.Text;
        string item = lstContent.SelectedItem?.ToString() ?? "";
        if (item == "" || folder == "") return "";
        if (folder == "*FAVORITES*") return item;
        string entry = folder + "\\" + item;
        return rdoLocal.Checked ? "\\" + entry : entry;
    }

    private void btnAddFavorite_Click(object? sender, EventArgs e)
    {
        string entry = CurrentFavoriteEntry();
        if (entry == "") { SetStatus("Select an item first."); return; }
        DcCatalog.AddFavorite(entry);
        SetStatus("Favorited: " + entry);
    }

    private void btnRemoveFavorite_Click(object? sender, EventArgs e)
    {
        // Removal needs the favourites view, because only there is the selected text the stored
        // entry. Afterwards the handler is called directly to refresh the list.
        if (cmbFolders.Text != "*FAVORITES*") { SetStatus("Open *FAVORITES* to remove."); return; }
        string entry = lstContent.SelectedItem?.ToString() ?? "";
        if (entry == "") return;
        DcCatalog.RemoveFavorite(entry);
        cmbFolders_Changed(this, EventArgs.Empty);
    }

    private void btnBrowseFolder_Click(object? sender, EventArgs e)
    {
        using var dlg = new FolderBrowserDialog { Description = "Local dc library folder", SelectedPath = PastaDc };
        if (dlg.ShowDialog(this) == DialogResult.OK)
        {
            PastaDc = dlg.SelectedPath;
            // Checking Local unchecks TorsaRa, which already triggers ReloadFolders. The explicit
            // call also covers the case where Local was already checked.
            rdoLocal.Checked = true;
            ReloadFolders();
        }
    }

    private void btnEditor_Click(object? sender, EventArgs e)
    {
        // The editor is modal, and its text is loaded only on OK, which rebuilds the grid.
        using var editor = new LinearSetForm();
        editor.SetText(_dcText);
        if (editor.ShowDialog(this) == DialogResult.OK) LoadDcText(editor.GetText(), "(editor)");
    }

    // ---- offsets ------------------------------------------------------------

    // "ℓ" — asks the command to measure the offset.
    private void btnOffsetLen_Click(object? sender, EventArgs e) => MeasureOffsetClicked?.Invoke(this, EventArgs.Empty);

    /// <summary>
    /// Keys are tried in order and the first parseable value wins. The value comes from the
    /// definition text, not the grid. For example, w = "0,75" with sign -1 sets "-0.75".
    /// </summary>
    private void SetOffsetFromWidthVar(double sign)
    {
        var vars = DcDefinition.Parse(_dcText ?? "").Variables();
        foreach (string key in new[] { "w", "width", "largura" })
        {
            if (vars.TryGetValue(key, out string? v) && double.TryParse((v ?? "").Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out double w))
            { SetOffset(sign * w); return; }
        }
        SetStatus("No w/width/largura variable in the definition.");
    }

    private void btnOffsetW_Click(object? sender, EventArgs e) => SetOffsetFromWidthVar(1);
    private void btnOffsetWNeg_Click(object? sender, EventArgs e) => SetOffsetFromWidthVar(-1);
    private void btnOffsetZero_Click(object? sender, EventArgs e) => SetOffset(0);

    /// <summary>
    /// The form does no drawing work itself; each button below only raises one of these events to
    /// the subscribed host.
    /// </summary>
    public event EventHandler? ApplyClicked;
    public event EventHandler? UpdateClicked;
    public event EventHandler? InvertClicked;
    public event EventHandler? ResetClicked;
    public event EventHandler? ZoomClicked;
    public event EventHandler? MeasureOffsetClicked;

    private void btnApply_Click(object? sender, EventArgs e) => ApplyClicked?.Invoke(this, EventArgs.Empty);
    private void btnUpdate_Click(object? sender, EventArgs e) => UpdateClicked?.Invoke(this, EventArgs.Empty);
    private void btnInvert_Click(object? sender, EventArgs e) => InvertClicked?.Invoke(this, EventArgs.Empty);
    private void btnReset_Click(object? sender, EventArgs e) => ResetClicked?.Invoke(this, EventArgs.Empty);
    private void btnZoom_Click(object? sender, EventArgs e) => ZoomClicked?.Invoke(this, EventArgs.Empty);

    /// <summary>
    /// Trims the text and turns a comma into a point before the invariant parse; null or
    /// unparseable text returns fallback.
    /// </summary>
    private static double Num(string s, double fallback)
    {
        s = (s ?? "").Trim().Replace(',', '.');
        return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double v) ? v : fallback;
    }

    // ---- layout -------------------------------------------------------------

    private System.ComponentModel.IContainer? components = null;
    private Label lblCategory = null!, lblItem = null!, lblOffset = null!, lblStatus = null!, lblTransversalSoon = null!;
    private RadioButton rdoTorsaRa = null!, rdoLocal = null!, rdoDefSeg = null!, rdoSelect = null!, rdoPolyline = null!;
    private CheckBox chkEixoAtivo = null!, chkVerticeDirection = null!, chkDeleteInput = null!;
    private Button btnBrowseFolder = null!, btnRemoveFavorite = null!, btnAddFavorite = null!, btnEditor = null!;
    private Button btnOffsetLen = null!, btnOffsetW = null!, btnOffsetWNeg = null!, btnOffsetZero = null!;
    private Button btnReset = null!, btnZoom = null!, btnUpdate = null!, btnInvert = null!, btnApply = null!;
    private ComboBox cmbFolders = null!;
    private ListBox lstContent = null!;
    private TabControl tabs = null!;
    private TabPage tabLongitudinal = null!, tabTransversal = null!;
    private TextBox txtOffset = null!;
    private GroupBox grpVars = null!;
    private DataGridView gridVars = null!;
    private DataGridViewTextBoxColumn colVar = null!, colValue = null!;

    /// <summary>
    /// Releases the designer container, if any, before the base form's disposal.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null) components.Dispose();
        base.Dispose(disposing);
    }

    /// <summary>
    /// Only rdoTorsaRa has a CheckedChanged handler, and that is enough because switching to either
    /// category changes TorsaRa's state. The mode radios sit inside the tab page, so they form a
    /// separate group from the category radios. The grid forbids adding and deleting rows and its
    /// name column is read-only, so only values can be edited.
    /// </summary>
    private void InitializeComponent()
    {
        this.lblCategory = new Label();
        this.rdoTorsaRa = new RadioButton();
        this.rdoLocal = new RadioButton();
        this.btnBrowseFolder = new Button();
        this.cmbFolders = new ComboBox();
        this.lblItem = new Label();
        this.btnRemoveFavorite = new Button();
        this.btnAddFavorite = new Button();
        this.lstContent = new ListBox();
        this.tabs = new TabControl();
        this.tabLongitudinal = new TabPage();
        this.tabTransversal = new TabPage();
        this.rdoDefSeg = new RadioButton();
        this.chkEixoAtivo = new CheckBox();
        this.chkVerticeDirection = new CheckBox();
        this.rdoSelect = new RadioButton();
        this.chkDeleteInput = new CheckBox();
        this.rdoPolyline = new RadioButton();
        this.lblTransversalSoon = new Label();
        this.btnEditor = new Button();
        this.lblOffset = new Label();
        this.txtOffset = new TextBox();
        this.btnOffsetLen = new Button();
        this.btnOffsetW = new Button();
        this.btnOffsetWNeg = new Button();
        this.btnOffsetZero = new Button();
        this.btnReset = new Button();
        this.btnZoom = new Button();
        this.btnUpdate = new Button();
        this.btnInvert = new Button();
        this.btnApply = new Button();
        this.lblStatus = new Label();
        this.grpVars = new GroupBox();
        this.gridVars = new DataGridView();
        this.colVar = new DataGridViewTextBoxColumn();
        this.colValue = new DataGridViewTextBoxColumn();
        this.tabs.SuspendLayout();
        this.tabLongitudinal.SuspendLayout();
        this.tabTransversal.SuspendLayout();
        this.grpVars.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.gridVars)).BeginInit();
        this.SuspendLayout();

        // left column — category selector + item list
        this.lblCategory.AutoSize = true; this.lblCategory.Location = new Point(12, 14); this.lblCategory.Text = "Category";
        this.rdoTorsaRa.AutoSize = true; this.rdoTorsaRa.Location = new Point(82, 12); this.rdoTorsaRa.Text = "TorsaRa"; this.rdoTorsaRa.Checked = true; this.rdoTorsaRa.CheckedChanged += new EventHandler(this.category_Changed);
        this.rdoLocal.AutoSize = true; this.rdoLocal.Location = new Point(170, 12); this.rdoLocal.Text = "Local";
        this.btnBrowseFolder.Location = new Point(12, 40); this.btnBrowseFolder.Size = new Size(34, 25); this.btnBrowseFolder.Text = "..."; this.btnBrowseFolder.Click += new EventHandler(this.btnBrowseFolder_Click);
        this.cmbFolders.Location = new Point(52, 41); this.cmbFolders.Size = new Size(186, 23); this.cmbFolders.DropDownStyle = ComboBoxStyle.DropDownList; this.cmbFolders.SelectedIndexChanged += new EventHandler(this.cmbFolders_Changed);
        this.lblItem.AutoSize = true; this.lblItem.Location = new Point(12, 74); this.lblItem.Text = "Item";
        this.btnRemoveFavorite.Location = new Point(118, 70); this.btnRemoveFavorite.Size = new Size(120, 24); this.btnRemoveFavorite.Text = "Remove favorite"; this.btnRemoveFavorite.Click += new EventHandler(this.btnRemoveFavorite_Click);
        this.btnAddFavorite.Location = new Point(12, 422); this.btnAddFavorite.Size = new Size(226, 24); this.btnAddFavorite.Text = "★ Add to favorites"; this.btnAddFavorite.Click += new EventHandler(this.btnAddFavorite_Click);
        this.lstContent.Location = new Point(12, 98); this.lstContent.Size = new Size(226, 320); this.lstContent.SelectedIndexChanged += new EventHandler(this.lstContent_Changed);

        // tabs — Longitudinal active, Transversal "em breve"
        this.tabs.Location = new Point(250, 12); this.tabs.Size = new Size(290, 196);
        this.tabLongitudinal.Text = "Longitudinal"; this.tabTransversal.Text = "Transversal";
        this.tabs.Controls.Add(this.tabLongitudinal);
        this.tabs.Controls.Add(this.tabTransversal);
        this.rdoDefSeg.AutoSize = true; this.rdoDefSeg.Location = new Point(10, 10); this.rdoDefSeg.Text = "Segment from geometry"; this.rdoDefSeg.Checked = true;
        this.chkEixoAtivo.AutoSize = true; this.chkEixoAtivo.Location = new Point(28, 34); this.chkEixoAtivo.Text = "Use active alignment"; this.chkEixoAtivo.Enabled = false;
        this.chkVerticeDirection.AutoSize = true; this.chkVerticeDirection.Location = new Point(28, 56); this.chkVerticeDirection.Text = "Vertice direction";
        this.rdoSelect.AutoSize = true; this.rdoSelect.Location = new Point(10, 84); this.rdoSelect.Text = "Convert selected entities";
        this.chkDeleteInput.AutoSize = true; this.chkDeleteInput.Location = new Point(28, 108); this.chkDeleteInput.Text = "Delete input";
        this.rdoPolyline.AutoSize = true; this.rdoPolyline.Location = new Point(10, 136); this.rdoPolyline.Text = "Draw Polyline";
        this.tabLongitudinal.Controls.AddRange(new Control[] { this.rdoDefSeg, this.chkEixoAtivo, this.chkVerticeDirection, this.rdoSelect, this.chkDeleteInput, this.rdoPolyline });
        this.lblTransversalSoon.AutoSize = true; this.lblTransversalSoon.ForeColor = SystemColors.GrayText; this.lblTransversalSoon.Location = new Point(10, 12); this.lblTransversalSoon.Text = "Transversal — em breve.";
        this.tabTransversal.Controls.Add(this.lblTransversalSoon);

        this.btnEditor.Location = new Point(330, 216); this.btnEditor.Size = new Size(130, 26); this.btnEditor.Text = "Editor"; this.btnEditor.Click += new EventHandler(this.btnEditor_Click);
        this.lblOffset.AutoSize = true; this.lblOffset.Location = new Point(250, 254); this.lblOffset.Text = "Offset";
        this.txtOffset.Location = new Point(296, 251); this.txtOffset.Size = new Size(64, 23); this.txtOffset.Text = "0";
        this.btnOffsetLen.Location = new Point(372, 250); this.btnOffsetLen.Size = new Size(32, 25); this.btnOffsetLen.Text = "ℓ"; this.btnOffsetLen.Click += new EventHandler(this.btnOffsetLen_Click);
        this.btnOffsetW.Location = new Point(408, 250); this.btnOffsetW.Size = new Size(32, 25); this.btnOffsetW.Text = "w"; this.btnOffsetW.Click += new EventHandler(this.btnOffsetW_Click);
        this.btnOffsetWNeg.Location = new Point(444, 250); this.btnOffsetWNeg.Size = new Size(36, 25); this.btnOffsetWNeg.Text = "-w"; this.btnOffsetWNeg.Click += new EventHandler(this.btnOffsetWNeg_Click);
        this.btnOffsetZero.Location = new Point(484, 250); this.btnOffsetZero.Size = new Size(32, 25); this.btnOffsetZero.Text = "0"; this.btnOffsetZero.Click += new EventHandler(this.btnOffsetZero_Click);
        this.btnReset.Location = new Point(250, 288); this.btnReset.Size = new Size(64, 26); this.btnReset.Text = "Reset"; this.btnReset.Click += new EventHandler(this.btnReset_Click);
        this.btnZoom.Location = new Point(318, 288); this.btnZoom.Size = new Size(64, 26); this.btnZoom.Text = "Zoom"; this.btnZoom.Click += new EventHandler(this.btnZoom_Click);
        this.btnUpdate.Location = new Point(386, 288); this.btnUpdate.Size = new Size(64, 26); this.btnUpdate.Text = "Update"; this.btnUpdate.Click += new EventHandler(this.btnUpdate_Click);
        this.btnInvert.Location = new Point(454, 288); this.btnInvert.Size = new Size(64, 26); this.btnInvert.Text = "Invert"; this.btnInvert.Click += new EventHandler(this.btnInvert_Click);
        this.btnApply.Location = new Point(250, 324); this.btnApply.Size = new Size(268, 38); this.btnApply.Text = "Apply (select base) ▶"; this.btnApply.Font = new Font("Segoe UI", 10F, FontStyle.Bold); this.btnApply.Click += new EventHandler(this.btnApply_Click);
        this.lblStatus.AutoSize = true; this.lblStatus.ForeColor = SystemColors.GrayText; this.lblStatus.Location = new Point(250, 372); this.lblStatus.Text = "Pick a definition, then Apply on a base line.";

        // variables grid
        this.grpVars.Text = "Variables"; this.grpVars.Location = new Point(556, 12); this.grpVars.Size = new Size(240, 434);
        this.gridVars.Location = new Point(8, 20); this.gridVars.Size = new Size(224, 406);
        this.gridVars.AllowUserToAddRows = false; this.gridVars.AllowUserToDeleteRows = false; this.gridVars.RowHeadersVisible = false; this.gridVars.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        this.colVar.HeaderText = "Var"; this.colVar.ReadOnly = true;
        this.colValue.HeaderText = "Valor";
        this.gridVars.Columns.AddRange(new DataGridViewColumn[] { this.colVar, this.colValue });
        this.grpVars.Controls.Add(this.gridVars);

        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new Size(808, 458);
        this.Controls.AddRange(new Control[] {
            this.lblCategory, this.rdoTorsaRa, this.rdoLocal, this.btnBrowseFolder, this.cmbFolders, this.lblItem,
            this.btnRemoveFavorite, this.btnAddFavorite, this.lstContent, this.tabs, this.btnEditor, this.lblOffset,
            this.txtOffset, this.btnOffsetLen, this.btnOffsetW, this.btnOffsetWNeg, this.btnOffsetZero, this.btnReset,
            this.btnZoom, this.btnUpdate, this.btnInvert, this.btnApply, this.lblStatus, this.grpVars });
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false; this.MinimizeBox = false; this.ShowInTaskbar = false; this.StartPosition = FormStartPosition.CenterParent;
        this.Name = "DesenhaConjuntoForm"; this.Text = "Desenha Conjunto";
        this.tabs.ResumeLayout(false); this.tabLongitudinal.ResumeLayout(false); this.tabLongitudinal.PerformLayout();
        this.tabTransversal.ResumeLayout(false); this.tabTransversal.PerformLayout();
        this.grpVars.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.gridVars)).EndInit();
        this.ResumeLayout(false); this.PerformLayout();
    }
}
