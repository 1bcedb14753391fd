/*
 * Backs three tabs of the style editor: a grid of layer domains, a list of named formats and a
 * two-list column picker for reports. Domain rows carry their LayerDomain in the row Tag, so cell
 * edits and colour picks update those objects directly; a reorder first copies the grid back into
 * _lD_domains and then rebuilds the grid. Formats and reports share one pattern: Populate* loads a
 * dictionary from the style, a selection change saves the outgoing entry before loading the next,
 * and Collect* saves the shown entry and writes the dictionary back. Every edit reports through
 * lD_RaiseChanged, f_RaiseChanged or r_RaiseChanged to OnTabDataChanged, and the loading flags
 * silence programmatic updates.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Point = System.Drawing.Point;
namespace ElbeRel.Core.Styles;

/// <summary>
/// Single combined style editor form — replaces per-tab pop-out dialogs.
/// </summary>
public partial class MainFormSingle : Form
{
    /// <summary>
    /// Rebuilds _lD_domains from the grid rows in display order, so list indexes match row indexes
    /// afterwards. The new-row placeholder is skipped and null cells become empty strings.
    /// </summary>
    private void SaveGridToDomains()
    {
        _lD_domains.Clear();
        foreach (DataGridViewRow row in lD_dgv.Rows)
        {
            if (row.IsNewRow) continue;
            _lD_domains.Add(new LayerDomain
            {
                Pattern = SafeCell(row, "colPattern")?.ToString() ?? "",
                Name    = SafeCell(row, "colName")?.ToString()    ?? "",
                // Store what was typed/picked — not the resolved AutoCAD color
                Color   = SafeCell(row, "colColor")?.ToString()   ?? ""
            });
        }
    }

    private void lD_btnAdd_Click(object sender, EventArgs e)
    {
        // The placeholder pattern is meant to be typed over, and "7" is the index that
        // lD_GetAcadIndexColor draws as white. The domain is added to both the list and the grid.
        var d = new LayerDomain { Pattern = "SINA_XXX_*", Name = "", Color = "7" };
        _lD_domains.Add(d);
        AddDomainRow(d);
        // Focuses the pattern cell of the last row and opens it for editing, so the user can
        // overwrite the placeholder at once.
        int row = lD_dgv.Rows.Count - 1;
        lD_dgv.CurrentCell = lD_dgv.Rows[row].Cells["colPattern"];
        lD_dgv.BeginEdit(true);
        lD_RaiseChanged();
    }

    private void lD_btnRemove_Click(object sender, EventArgs e)
    {
        // Only the first selected row is removed, and only from the grid. _lD_domains follows the
        // grid the next time SaveGridToDomains runs.
        if (lD_dgv.SelectedRows.Count == 0) return;
        int idx = lD_dgv.SelectedRows[0].Index;
        lD_dgv.Rows.RemoveAt(idx);
        lD_RaiseChanged();
    }

    private void lD_btnUp_Click(object sender, EventArgs e)
    {
        if (lD_dgv.SelectedRows.Count == 0) return;
        int idx = lD_dgv.SelectedRows[0].Index;
        if (idx == 0) return;
        // Syncing from the grid first makes idx point at the same domain in _lD_domains. For
        // example, with idx 2 the domain moves to index 1, the grid is rebuilt from the list, and
        // row 1 is selected.
        SaveGridToDomains();
        var tmp = _lD_domains[idx];
        _lD_domains.RemoveAt(idx);
        _lD_domains.Insert(idx - 1, tmp);
        lD_RebuildGrid();
        lD_dgv.Rows[idx - 1].Selected = true;
        lD_RaiseChanged();
    }

    private void lD_btnDown_Click(object sender, EventArgs e)
    {
        if (lD_dgv.SelectedRows.Count == 0) return;
        int idx = lD_dgv.SelectedRows[0].Index;
        // The last row cannot move down. Otherwise the domain moves from idx to idx+1 by the same
        // sync, move and rebuild steps as the up button.
        if (idx >= lD_dgv.Rows.Count - 1) return;
        SaveGridToDomains();
        var tmp = _lD_domains[idx];
        _lD_domains.RemoveAt(idx);
        _lD_domains.Insert(idx + 1, tmp);
        lD_RebuildGrid();
        lD_dgv.Rows[idx + 1].Selected = true;
        lD_RaiseChanged();
    }

    // ── Colour swatch double-click — AutoCAD ACI picker ──────────────────────
    private void lD_Dgv_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
    {
        // Header clicks (row -1) and clicks outside the swatch column are ignored.
        if (e.RowIndex < 0) return;
        if (lD_dgv.Columns[e.ColumnIndex].Name != "colSwatch") return;

        // Rows without a LayerDomain Tag have nothing to update.
        var domain   = lD_dgv.Rows[e.RowIndex].Tag as LayerDomain;
        if (domain == null) return;

        string currentColor = domain.Color ?? "";
        int currentIndex = 0;
        // Only a plain ACI index parses here. An RGB string such as "255,128,0" leaves
        // currentIndex at 0 when it is handed to the picker.
        int.TryParse(currentColor, out currentIndex);

        string? newColor = null;

        // If running inside ElbeRel with StyleApplier, use ACI picker
        if (_styleApplier != null)
        {
            // A null result means the picker was cancelled, and nothing changes. Otherwise the
            // picked colour is turned into the same string form the grid stores.
            var picked = _styleApplier.PickColor(currentIndex);
            if (picked == null) return;   // cancelled
            newColor = picked.ToColorString();
        }
        else
        {
            // Fallback when not inside ElbeRel (standalone use)
            string input = lD_ShowInputDialog(
                "Enter color index (1-255) or RGB (e.g. 255,128,0):",
                "Color", currentColor);
            // lD_ShowInputDialog returns "" on cancel, so an empty answer leaves the colour
            // untouched.
            if (string.IsNullOrEmpty(input)) return;
            if (!lD_IsValidColor(input))
            {
                string msg = "Formato de cor inválido.Por favor, insira um número(1 - 255) ou valores RGB separados por vírgulas.";
                // An invalid entry shows a warning and returns without changing the domain or the
                // cell.
                ElbeRelDialog.ShowOk(msg, "Invalid Color", ElbeRelDialog.DialogType.Warning);
                return;
            }
            newColor = input.Trim();
        }

        // The domain is updated first. The colour cell, swatch and tooltip are then refreshed to
        // match the same string.
        domain.Color = newColor;

        // Update apenas a célula Color (texto) e o swatch visual
        lD_dgv.Rows[e.RowIndex].Cells["colColor"].Value = newColor;
        UpdateSwatch(e.RowIndex, newColor);
        UpdateTooltip(e.RowIndex, domain);
        lD_RaiseChanged();
    }

    /// <summary>
    /// Copies each edited cell into the row's LayerDomain, keyed by column name, and refreshes the
    /// tooltip. A colour edit also redraws the swatch. Every edit raises a change, unless
    /// _lD_populating is set.
    /// </summary>
    private void lD_dgv_CellValueChanged(object sender, DataGridViewCellEventArgs e)
    {
        if (e.RowIndex < 0) return;
        var domain    = lD_dgv.Rows[e.RowIndex].Tag as LayerDomain;
        if (domain == null) return;

        string colName = lD_dgv.Columns[e.ColumnIndex].Name;
        if (colName == "colPattern")
        {
            domain.Pattern = lD_dgv.Rows[e.RowIndex].Cells["colPattern"].Value?.ToString() ?? "";
            UpdateTooltip(e.RowIndex, domain);
        }
        else if (colName == "colName")
        {
            domain.Name = lD_dgv.Rows[e.RowIndex].Cells["colName"].Value?.ToString() ?? "";
            UpdateTooltip(e.RowIndex, domain);
        }
        else if (colName == "colColor")
        {
            var raw = lD_dgv.Rows[e.RowIndex].Cells["colColor"].Value?.ToString() ?? "";
            // The raw text such as "5" or "255,0,0" is kept, so it round-trips to the grid
            // unchanged.
            domain.Color = raw;   // store raw, not resolved AutoCAD color
            UpdateSwatch(e.RowIndex, raw);
            UpdateTooltip(e.RowIndex, domain);
        }
        lD_RaiseChanged();
    }

    /// <summary>
    /// Accepts an ACI index from 1 to 255, or exactly three comma-separated bytes. For example, "0"
    /// and "256" fail, "255, 128,0" passes, and "1,2" fails on the count.
    /// </summary>
    static bool lD_IsValidColor(string value)
    {
        if (string.IsNullOrEmpty(value)) return false;
        if (int.TryParse(value.Trim(), out int idx))
            return idx >= 1 && idx <= 255;
        var parts = value.Split(',');
        return parts.Length == 3
            && byte.TryParse(parts[0].Trim(), out _)
            && byte.TryParse(parts[1].Trim(), out _)
            && byte.TryParse(parts[2].Trim(), out _);
    }

    /// <summary>
    /// The RGB triple is tried before the index, so "255,0,0" becomes that exact colour. A lone "5"
    /// goes through the ACI table, and anything else, such as "" or "300", is drawn gray.
    /// </summary>
    static Color lD_ParseColorString(string value)
    {
        if (string.IsNullOrEmpty(value)) return Color.Gray;
        var parts = value.Split(',');
        if (parts.Length == 3
            && byte.TryParse(parts[0].Trim(), out byte r)
            && byte.TryParse(parts[1].Trim(), out byte g)
            && byte.TryParse(parts[2].Trim(), out byte b))
            return Color.FromArgb(r, g, b);
        if (int.TryParse(value, out int idx) && idx >= 1 && idx <= 255)
            return lD_GetAcadIndexColor(idx);
        return Color.Gray;
    }

    /// <summary>
    /// Draws a 70×18 bitmap with a 16×16 filled square at (1,1), a gray outline and the label text
    /// from x=22. The returned bitmap belongs to the caller.
    /// </summary>
    static Bitmap lD_CreateColorSwatch(Color color, string label)
    {
        var bmp = new Bitmap(70, 18);
        using (var g = Graphics.FromImage(bmp))
        {
            g.Clear(Color.Transparent);
            using (var brush = new SolidBrush(color))
                g.FillRectangle(brush, 1, 1, 16, 16);
            g.DrawRectangle(Pens.Gray, 1, 1, 15, 15);
            using (var font = new Font("Segoe UI", 8))
                g.DrawString(label, font, Brushes.Black, 22, 2);
        }
        return bmp;
    }

    /// <summary>
    /// Builds a small modal prompt. It returns the typed text on OK and "" on Cancel or close, and
    /// callers treat "" as cancel. The using declaration disposes the form after ShowDialog.
    /// </summary>
    static string lD_ShowInputDialog(string prompt, string title, string defaultValue)
    {
        using var f = new Form
        {
            Text = title, Size = new Size(300, 130),
            StartPosition = FormStartPosition.CenterParent,
            FormBorderStyle = FormBorderStyle.FixedDialog,
            MinimizeBox = false, MaximizeBox = false
        };
        var lbl = new Label { Text = prompt, Location = new Point(10, 10), AutoSize = true };
        var txt = new TextBox { Text = defaultValue, Location = new Point(10, 35), Width = 260 };
        var ok  = new Button { Text = "OK",     DialogResult = DialogResult.OK,     Location = new Point(110, 65), Width = 75 };
        var can = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(195, 65), Width = 75 };
        f.Controls.AddRange(new Control[] { lbl, txt, ok, can });
        // Enter presses OK and Escape presses Cancel.
        f.AcceptButton = ok; f.CancelButton = can;
        return f.ShowDialog() == DialogResult.OK ? txt.Text : "";
    }

    /// <summary>Convert a standard AutoCAD ACI index (1-255) to a System.Drawing.Color.</summary>
    static Color lD_GetAcadIndexColor(int index)
    {
        // Standard AutoCAD ACI palette (approximate RGB values)
        switch (index)
        {
            // Indices 1 to 9, 40 and 250 to 255 have fixed RGB values here. All other indices fall
            // through to the computed palette.
            case 1:  return Color.FromArgb(255, 0, 0);       // Red
            case 2:  return Color.FromArgb(255, 255, 0);     // Yellow
            case 3:  return Color.FromArgb(0, 255, 0);       // Green
            case 4:  return Color.FromArgb(0, 255, 255);     // Cyan
            case 5:  return Color.FromArgb(0, 0, 255);       // Blue
            case 6:  return Color.FromArgb(255, 0, 255);     // Magenta
            case 7:  return Color.FromArgb(255, 255, 255);   // White
            case 8:  return Color.FromArgb(128, 128, 128);   // Dark Gray
            case 9:  return Color.FromArgb(192, 192, 192);   // Gray
            // Simplified approximations for common colors
            case 40: return Color.FromArgb(255, 191, 0);     // Orange-yellow
            case 250: return Color.FromArgb(51, 51, 51);     // Dark gray
            case 251: return Color.FromArgb(80, 80, 80);     // Gray
            case 252: return Color.FromArgb(105, 105, 105);  // Light gray
            case 253: return Color.FromArgb(130, 130, 130);  // Gray
            case 254: return Color.FromArgb(190, 190, 190);  // Light gray
            case 255: return Color.FromArgb(255, 255, 255);  // White
            // Unlisted indices, including any outside 1 to 255, are handed to
            // lD_GetAcadFullPaletteColor, which returns gray for out-of-range values.
            default:  break;
        }

        // For other colors, approximate using a basic mapping
        return lD_GetAcadFullPaletteColor(index);
    }

    /// <summary>
    /// Approximate the full AutoCAD ACI palette for indices 10-249.
    /// Each group of 10 indices shares a hue (15° apart), with 10 levels of saturation/brightness.
    /// </summary>
    static Color lD_GetAcadFullPaletteColor(int index)
    {
        // Anything outside 10 to 249, such as 0, 5 or 250, returns gray.
        if (index < 10 || index > 249) return Color.Gray;

        // 24 hues × 10 tints/shades = 240 colors mapped to indices 10-249
        int hueIdx = (index - 10) / 10;
        // Worked example: index 47 gives hueIdx 3 (hue 45°) and shadeIdx 7 (sat 0.8, value 0.5).
        // lD_HsvToRgb then returns (127,102,25).
        int shadeIdx = (index - 10) % 10;

        double hue = hueIdx * 15.0; // 0, 15, 30, ... 345

        // Saturation and brightness based on shade
        double sat;
        // lit is passed as the HSV value, that is brightness, not HSL lightness.
        double lit;
        switch (shadeIdx)
        {
            case 0: sat = 1.0; lit = 1.0; break;   // Fully saturated, full brightness
            case 1: sat = 0.8; lit = 1.0; break;   // Slightly desaturated, full brightness
            case 2: sat = 0.6; lit = 1.0; break;   // More desaturated, full brightness
            case 3: sat = 1.0; lit = 0.7; break;   // Fully saturated, 70% brightness
            case 4: sat = 0.8; lit = 0.7; break;   // Slightly desaturated, 70%
            case 5: sat = 0.6; lit = 0.7; break;   // More desaturated, 70%
            case 6: sat = 1.0; lit = 0.5; break;   // Fully saturated, half brightness
            case 7: sat = 0.8; lit = 0.5; break;   // Slightly desaturated, half
            case 8: sat = 0.6; lit = 0.5; break;   // More desaturated, half
            case 9: sat = 1.0; lit = 0.3; break;   // Fully saturated, dark
            // shadeIdx is always 0 to 9 here. The default branch only gives sat and lit a definite
            // assignment.
            default: sat = 1.0; lit = 1.0; break;
        }

        return lD_HsvToRgb(hue, sat, lit);
    }

    /// <summary>Convert HSV color to System.Drawing.Color.</summary>
    static Color lD_HsvToRgb(double h, double s, double v)
    {
        // hi is the 60° sector from 0 to 5, and the modulo wraps a hue of 360 to sector 0. f is
        // the position inside that sector. For h=45, hi=0 and f=0.75.
        int hi = (int)(h / 60.0) % 6;
        double f = (h / 60.0) - Math.Floor(h / 60.0);

        // For h=45, s=0.8 and v=0.5, these give p=0.1, q=0.2 and t=0.4.
        double p = v * (1.0 - s);
        double q = v * (1.0 - f * s);
        double t = v * (1.0 - (1.0 - f) * s);

        double r, g, b;
        switch (hi)
        {
            case 0: r = v; g = t; b = p; break;
            case 1: r = q; g = v; b = p; break;
            case 2: r = p; g = v; b = t; break;
            case 3: r = p; g = q; b = v; break;
            case 4: r = t; g = p; b = v; break;
            default: r = v; g = p; b = q; break;
        }

        // Channels are truncated, not rounded, so 0.5×255=127.5 becomes 127.
        return Color.FromArgb((int)(r * 255), (int)(g * 255), (int)(b * 255));
    }

    /// <summary>
    /// Changes made while _lD_populating is set do not notify the form.
    /// </summary>
    private void lD_RaiseChanged() { if (!_lD_populating) OnTabDataChanged(); }

    // ═════════════════════════════════════════════════════════════════════════
    // Tab 5: Formatos
    // ═════════════════════════════════════════════════════════════════════════
    private void UpdatePickButtonsState()
    {
        // Both point pickers need the host applier. Without it, as in standalone use, they are
        // disabled.
        btnPickVpLocation.Enabled    = _styleApplier != null;
        btnPickNorthLocation.Enabled = _styleApplier != null;
    }

    /// <summary>
    /// Edits go into the style's own Formato dictionary. A new dictionary is used when Formato is
    /// null, and it is attached to the style only by CollectFormatos. _currentKey is cleared first
    /// so the selection change below does not write the previous style's fields into this
    /// dictionary.
    /// </summary>
    public void PopulateFormatos(CapStyle style)
    {
        _currentKey = null;
        _formatos = style.Formato ?? new();
        lstFormatos.Items.Clear();
        foreach (var key in _formatos.Keys) lstFormatos.Items.Add(key);
        if (lstFormatos.Items.Count > 0) lstFormatos.SelectedIndex = 0;
    }

    public void CollectFormatos(CapStyle style)
    {
        // Saves the shown entry first. Without that step, edits made since the last selection
        // change would be lost.
        if (!string.IsNullOrEmpty(_currentKey)) SaveCurrentToDict(_currentKey);
        style.Formato = _formatos;
    }

    /// <summary>
    /// Empty fields are accepted. Non-empty text must split into exactly 4 numbers (viewport) or 2
    /// numbers (north). For example, "10,20,300,200" passes while "10,20,300" flags the viewport
    /// field.
    /// </summary>
    public bool ValidateFormatos()
    {
        bool ok = true;
        if (!string.IsNullOrEmpty(txtVpLocation.Text) && !IsValidLocation(txtVpLocation.Text, 4))
        {
            lblVpError.Text    = "Must be 4 comma-separated numbers.";
            lblVpError.Visible = true;
            txtVpLocation.BackColor = Color.MistyRose;
            ok = false;
        }
        else { lblVpError.Visible = false; txtVpLocation.BackColor = SystemColors.Window; }

        if (!string.IsNullOrEmpty(txtNorthLocation.Text) && !IsValidLocation(txtNorthLocation.Text, 2))
        {
            lblNorthError.Text    = "Must be 2 comma-separated numbers.";
            lblNorthError.Visible = true;
            txtNorthLocation.BackColor = Color.MistyRose;
            ok = false;
        }
        else { lblNorthError.Visible = false; txtNorthLocation.BackColor = SystemColors.Window; }

        return ok;
    }

    private void btnPickVpLocation_Click(object sender, EventArgs e)
    {
        if (_styleApplier == null) return;

        // The form is minimized so the drawing is visible while points are picked, and restored
        // after each exit path.
        var form = FindForm();
        if (form != null) form.WindowState = FormWindowState.Minimized;

        var tl = _styleApplier.PickPoint("\nFormatoVpLocation — click top-left corner: ");
        // A null point means the pick was cancelled. The form is restored and the text is left
        // unchanged.
        if (tl == null)
        {
            if (form != null) { form.WindowState = FormWindowState.Normal; form.BringToFront(); }
            return;
        }

        var br = _styleApplier.PickPoint("\nFormatoVpLocation — click bottom-right corner: ");
        if (form != null) { form.WindowState = FormWindowState.Normal; form.BringToFront(); }
        if (br == null) return;

        // The two corners are turned into origin plus size, so either click order works. For
        // example, clicks at (100,50) and (20,200) give "20.00,50.00,80.00,150.00".
        double minX = Math.Min(tl.Value.Item1, br.Value.Item1);
        double minY = Math.Min(tl.Value.Item2, br.Value.Item2);
        double width = Math.Abs(br.Value.Item1 - tl.Value.Item1);
        double height = Math.Abs(br.Value.Item2 - tl.Value.Item2);
        txtVpLocation.Text = $"{minX:F2},{minY:F2},{width:F2},{height:F2}";
        f_RaiseChanged();
    }

    private void btnPickNorthLocation_Click(object sender, EventArgs e)
    {
        if (_styleApplier == null) return;

        var form = FindForm();
        if (form != null) form.WindowState = FormWindowState.Minimized;
        // Writes the single picked point as "X,Y" with two decimals, the format ValidateFormatos
        // expects with 2 parts.
        var pt = _styleApplier.PickPoint("\nFormatoNorthLocation — click north arrow position: ");
        if (form != null) { form.WindowState = FormWindowState.Normal; form.BringToFront(); }
        if (pt == null) return;
        txtNorthLocation.Text = $"{pt.Value.Item1:F2},{pt.Value.Item2:F2}";
        f_RaiseChanged();
    }

    private void lstFormatos_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (lstFormatos.SelectedItem == null) return;
        // Saves the outgoing entry before _currentKey moves to the new one. That save may rename
        // the outgoing key.
        if (!string.IsNullOrEmpty(_currentKey)) SaveCurrentToDict(_currentKey);
        _currentKey = lstFormatos.SelectedItem.ToString()!;
        LoadEntry(_currentKey);
    }

    private void f_btnAdd_Click(object sender, EventArgs e)
    {
        // Starts at Count+1 and counts up to the first unused name. For example, with NewFormat1
        // and NewFormat3 present, 3 is taken, so NewFormat4 is added.
        int n = _formatos.Count + 1;
        while (_formatos.ContainsKey($"NewFormat{n}")) n++;
        string key = $"NewFormat{n}";
        _formatos[key] = new FormatoEntry { BlockName = "", Setas = new FormatoSetas { Vai = "", Vem = "" } };
        lstFormatos.Items.Add(key);
        // Selecting the new item runs lstFormatos_SelectedIndexChanged, which saves the previous
        // entry and loads the blank one.
        lstFormatos.SelectedIndex = lstFormatos.Items.Count - 1;
        f_RaiseChanged();
    }

    private void f_btnRemove_Click(object sender, EventArgs e)
    {
        if (lstFormatos.SelectedItem == null) return;
        string key = lstFormatos.SelectedItem.ToString()!;
        // Only a Yes answer removes the entry.
        var result = MessageBox.Show("Remove format '" + key + "'?",
            "Confirm", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        if (result != DialogResult.Yes) return;
        _formatos.Remove(key);
        // _currentKey is cleared so the selection change that follows does not save the shown
        // fields under any key.
        _currentKey = null;
        lstFormatos.Items.Remove(key);
        if (lstFormatos.Items.Count > 0) lstFormatos.SelectedIndex = 0;
        f_RaiseChanged();
    }

    // Auto-save fields
    private void txtKey_TextChanged(object sender, EventArgs e)        { if (!_f_loading) f_RaiseChanged(); }
    private void txtBlockName_TextChanged(object sender, EventArgs e)   { if (!_f_loading) f_RaiseChanged(); }
    private void txtVpLocation_TextChanged(object sender, EventArgs e)  { if (!_f_loading) f_RaiseChanged(); }
    private void txtNorthLocation_TextChanged(object sender, EventArgs e) { if (!_f_loading) f_RaiseChanged(); }
    private void txtDefaultWidth_TextChanged(object sender, EventArgs e){ if (!_f_loading) f_RaiseChanged(); }
    private void txtSetasVai_TextChanged(object sender, EventArgs e)    { if (!_f_loading) f_RaiseChanged(); }
    private void txtSetasVem_TextChanged(object sender, EventArgs e)    { if (!_f_loading) f_RaiseChanged(); }
    private void dgvTitleOverrides_CellValueChanged(object sender, DataGridViewCellEventArgs e)
    { if (!_f_loading) f_RaiseChanged(); }
    /// <summary>
    /// No _f_loading check is needed here, since these grid events fire only for user row additions
    /// and deletions. Rows added in code by LoadEntry do not raise them.
    /// </summary>
    private void dgvTitleOverrides_UserAddedRow(object s, DataGridViewRowEventArgs e)   => f_RaiseChanged();
    private void dgvTitleOverrides_UserDeletedRow(object s, DataGridViewRowEventArgs e) => f_RaiseChanged();

    private void LoadEntry(string key)
    {
        // _f_loading stays set while fields are filled, so their TextChanged handlers do not raise
        // changes.
        _f_loading = true;
        // An unknown key clears the flag again and leaves the fields as they were.
        if (!_formatos.TryGetValue(key, out var entry)) { _f_loading = false; return; }

        txtKey.Text           = key;
        txtBlockName.Text     = entry.BlockName ?? "";
        txtVpLocation.Text    = entry.FormatoVpLocation ?? "";
        txtNorthLocation.Text = entry.FormatoNorthLocation ?? "";
        txtDefaultWidth.Text  = entry.DefaultWidth ?? "";
        txtSetasVai.Text      = entry.Setas?.Vai ?? "";
        txtSetasVem.Text      = entry.Setas?.Vem ?? "";

        dgvTitleOverrides.Rows.Clear();
        // Each title-block attribute becomes one grid row of key and value.
        if (entry.TitleBlockAttributes != null)
            foreach (var kvp in entry.TitleBlockAttributes)
                dgvTitleOverrides.Rows.Add(kvp.Key, kvp.Value.Value);

        _f_loading = false;
    }

    /// <summary>
    /// Writes the fields back into the existing entry object in _formatos, trimming text. An empty
    /// width becomes null and Setas is replaced by a new object. Missing or empty keys are ignored.
    /// </summary>
    private void SaveCurrentToDict(string key)
    {
        if (string.IsNullOrEmpty(key)) return;
        if (!_formatos.ContainsKey(key)) return;

        string newKey  = txtKey.Text.Trim();
        var    entry   = _formatos[key];

        entry.BlockName           = txtBlockName.Text.Trim();
        entry.FormatoVpLocation   = txtVpLocation.Text.Trim();
        entry.FormatoNorthLocation = txtNorthLocation.Text.Trim();
        entry.DefaultWidth        = string.IsNullOrEmpty(txtDefaultWidth.Text) ? null : txtDefaultWidth.Text.Trim();
        entry.Setas               = new FormatoSetas { Vai = txtSetasVai.Text.Trim(), Vem = txtSetasVem.Text.Trim() };

        // Rows with an empty AttrKey are dropped, and a repeated key keeps its last row's value.
        // For example, rows A=1 and A=2 store A:"2".
        var attrs = dgvTitleOverrides.Rows.Cast<DataGridViewRow>()
            .Where(r => !r.IsNewRow && !string.IsNullOrEmpty(SafeCell(r, "AttrKey")?.ToString()))
            .GroupBy(r => SafeCell(r, "AttrKey").ToString())
            .ToDictionary(
                grp => grp.Key,
                grp => new TitleBlockAttribute { Value = SafeCell(grp.Last(), "AttrValue")?.ToString() ?? "" });
        // An empty set of overrides is stored as null, not as an empty dictionary.
        entry.TitleBlockAttributes = attrs.Any() ? attrs : null;

        // Key rename
        if (newKey != key && !string.IsNullOrEmpty(newKey) && !_formatos.ContainsKey(newKey))
        {
            // Renaming happens only when txtKey holds a different, non-empty key that is not yet
            // used. Otherwise the entry stays under its old key. The list item is replaced in
            // place, so its position is kept.
            _formatos.Remove(key);
            _formatos[newKey] = entry;
            int idx = lstFormatos.Items.IndexOf(key);
            if (idx >= 0) lstFormatos.Items[idx] = newKey;
            _currentKey = newKey;
        }
    }

    /// <summary>
    /// The piece count must match exactly and every piece must parse as a double. An empty piece,
    /// as in "1,,2", fails.
    /// </summary>
    private static bool IsValidLocation(string val, int parts)
    {
        var p = val.Split(',');
        return p.Length == parts && p.All(s => double.TryParse(s.Trim(), out _));
    }

    /// <summary>
    /// Unlike lD_RaiseChanged, this does not check a loading flag. The callers check _f_loading
    /// themselves.
    /// </summary>
    private void f_RaiseChanged() => OnTabDataChanged();

    private void f_label3_Click(object sender, EventArgs e) { }

    // ═════════════════════════════════════════════════════════════════════════
    // Tab 6: Relatórios
    // ═════════════════════════════════════════════════════════════════════════
    private List<ColumnDefinition> GetCatalogueFor(string? reportKey)
    {
        // All the Vertical variants share the "Vertical" catalogue entry. The indexer needs that
        // key to be present in ReportCatalogue.
        if (reportKey == "Vertical.Cadastro" ||
            reportKey == "Vertical.Completa" ||
            reportKey == "Vertical.Aplicação" ||
            reportKey == "Vertical")
            return ReportCatalogue["Vertical"];

        if (reportKey != null && ReportCatalogue.TryGetValue(reportKey, out var cat) && cat != null)
            return cat;

        // Null or unknown keys get an empty list, so callers can search it without null checks.
        return new List<ColumnDefinition>();
    }

    private ListViewItem MakeUsingItem(string col, int index)
    {
        // The item text is the spreadsheet column letter. The sub-item and the Tag both hold the
        // column name, and the Tag is what removal reads back. Custom columns get their own
        // colour.
        var item = new ListViewItem(GetExcelColumn(index));
        item.SubItems.Add(col);
        item.Tag = col;
        if (IsCustomColumn(col)) item.ForeColor = CustomColumnColor;
        return item;
    }

    /// <summary>
    /// Converts a zero-based index to letters in bijective base 26. Examples: 0→A, 25→Z, 26→AA (27,
    /// then 'A' with 1 left, then 'A'), 27→AB.
    /// </summary>
    private static string GetExcelColumn(int index)
    {
        string s = "";
        index++;
        while (index > 0)
        {
            index--;
            s = (char)('A' + index % 26) + s;
            index /= 26;
        }
        return s;
    }

    /// <summary>
    /// Re-letters every row after an add, removal or move, so the letters always follow the row
    /// positions.
    /// </summary>
    private void RefreshLetters()
    {
        for (int i = 0; i < r_lvUsing.Items.Count; i++)
            r_lvUsing.Items[i].Text = GetExcelColumn(i);
    }

    public void PopulateRelatorios(CapStyle style, string capstyleFolder)
    {
        // Clears all report controls. _currentReportKey is nulled so the selection change below
        // does not save into the new style.
        _capstyleFolder     = capstyleFolder;
        _currentReportKey   = null;
        _reports            = new();
        r_lvAvailable.Items.Clear();
        r_lvUsing.Items.Clear();
        txtTemplate.Text    = "";
        nudStartLine.Value  = 2;
        cmbReport.Items.Clear();

        _reports = style.Reports ?? new Dictionary<string, ReportDefinition>();

        // Ensure all catalogue items are represented
        foreach (var k in ReportCatalogue.Keys)
            if (!_reports.ContainsKey(k))
                _reports[k] = new ReportDefinition { Key = k, Columns = new List<string>(), StartLine = 1 };

        // Returns early only when neither the style nor the catalogue has any report.
        if (_reports.Count == 0) return;

        foreach (var kvp in _reports) cmbReport.Items.Add(kvp.Key);
        // Selecting the first report runs cmbReport_SelectedIndexChanged, which loads it.
        if (cmbReport.Items.Count > 0) cmbReport.SelectedIndex = 0;
    }

    public void CollectRelatorios(CapStyle style)
    {
        // Saves the report on screen before handing _reports to the style, in the same way as
        // CollectFormatos.
        if (!string.IsNullOrEmpty(_currentReportKey)) SaveCurrentReport(_currentReportKey);
        style.Reports = _reports;
    }

    public bool ValidateRelatorios() => true;

    private void cmbReport_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (cmbReport.SelectedItem == null) return;
        string key = cmbReport.SelectedItem.ToString()!;
        // The outgoing report is saved only when the key actually changes.
        if (!string.IsNullOrEmpty(_currentReportKey) && _currentReportKey != key)
            SaveCurrentReport(_currentReportKey);
        _currentReportKey = key;
        LoadReport(key);
    }

    private void r_btnAdd_Click(object sender, EventArgs e)
    {
        if (r_lvAvailable.SelectedItems.Count == 0) return;
        var item   = r_lvAvailable.SelectedItems[0];
        // The column is moved out of the available list and appended at the end of the used list.
        // Its letter is then assigned from its position.
        string col = item.Text;
        r_lvAvailable.Items.Remove(item);
        r_lvUsing.Items.Add(MakeUsingItem(col, r_lvUsing.Items.Count));
        RefreshLetters();
        r_RaiseChanged();
    }

    private void r_btnRemove_Click(object sender, EventArgs e)
    {
        if (r_lvUsing.SelectedItems.Count == 0) return;
        var item = r_lvUsing.SelectedItems[0];
        // Reads the name from the Tag, falling back to the sub-item text.
        string col  = item.Tag?.ToString() ?? item.SubItems[1].Text;
        r_lvUsing.Items.Remove(item);

        // Restore to available only if in current report's catalogue
        var catalogue = GetCatalogueFor(_currentReportKey ?? "");
        // Only catalogue columns return to the available list, with the ColumnDefinition as the
        // Tag. Custom columns are dropped.
        var def = catalogue.FirstOrDefault(c => c.Name == col);
        if (def != null)
        {
            var avail = new ListViewItem(def.Name) { Tag = def };
            r_lvAvailable.Items.Add(avail);
        }
        RefreshLetters();
        r_RaiseChanged();
    }

    private void r_btnUp_Click(object sender, EventArgs e)
    {
        if (r_lvUsing.SelectedItems.Count == 0) return;
        var item = r_lvUsing.SelectedItems[0];
        int i    = item.Index;
        if (i == 0) return;
        // The same ListViewItem is reinserted one place up and reselected, and then all letters
        // are refreshed.
        r_lvUsing.Items.RemoveAt(i);
        r_lvUsing.Items.Insert(i - 1, item);
        item.Selected = true;
        RefreshLetters();
        r_RaiseChanged();
    }

    private void r_btnDown_Click(object sender, EventArgs e)
    {
        if (r_lvUsing.SelectedItems.Count == 0) return;
        var item = r_lvUsing.SelectedItems[0];
        int i    = item.Index;
        // The last item cannot move down.
        if (i == r_lvUsing.Items.Count - 1) return;
        r_lvUsing.Items.RemoveAt(i);
        r_lvUsing.Items.Insert(i + 1, item);
        item.Selected = true;
        RefreshLetters();
        r_RaiseChanged();
    }

    private void btnAddCol_Click(object sender, EventArgs e)
    {
        // Blank input is ignored. The trimmed name is appended as a used column and the text box
        // is cleared.
        string col = txtCustomCol.Text.Trim();
        if (string.IsNullOrEmpty(col)) return;
        r_lvUsing.Items.Add(MakeUsingItem(col, r_lvUsing.Items.Count));
        RefreshLetters();
        txtCustomCol.Clear();
        r_RaiseChanged();
    }

    private void btnBrowse_Click(object sender, EventArgs e)
    {
        using var dlg  = new OpenFileDialog();
        dlg.Title      = "Select Excel template";
        dlg.Filter     = "Excel files (*.xls;*.xlsx)|*.xls;*.xlsx|All files (*.*)|*.*";
        // Only a confirmed choice replaces the template path.
        if (dlg.ShowDialog() == DialogResult.OK)
        {
            txtTemplate.Text = dlg.FileName;
            r_RaiseChanged();
        }
    }

    /// <summary>
    /// Changes made while _r_loading is set do not notify the form.
    /// </summary>
    private void nudStartLine_ValueChanged(object sender, EventArgs e) { if (!_r_loading) r_RaiseChanged(); }
    private void txtTemplate_TextChanged(object sender, EventArgs e)   { if (!_r_loading) r_RaiseChanged(); }
}
