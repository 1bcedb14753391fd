/*
 * Edits the layer and layer-domain settings of a style on this form, plus a few helpers for the
 * attribute list view. PopulateLayers takes the style's layer and domain lists into fields and
 * fills l_dgv, tagging each row with its LayerEntry; cell, combo and colour handlers then change
 * those same objects, and CollectLayers writes the grid back into the style. A row's colour comes
 * from its own value or, failing that, from the first domain whose wildcard pattern matches the
 * layer's var, and RefreshRow paints the swatch and tint for that case. The _l_populating flag
 * marks grid writes made by code, so leave handlers and change notifications stay quiet.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ElbeRel.Core.Utils;
using System.Linq;
using System.Text.RegularExpressions;

namespace ElbeRel.Core.Styles
{
    public partial class MainFormSingle : Form
    {
        /// <summary>
        /// Moves the selected item one place down by removing and reinserting it. With no
        /// selection, or when the last item is selected, nothing changes. Only the first selected
        /// item moves; it is selected again afterwards and the numbering in the first column is
        /// rebuilt.
        /// </summary>
        private static void MoveItemDown(ListView lv)
        {
            if (lv.SelectedItems.Count == 0) return;
            var item = lv.SelectedItems[0];
            int idx = item.Index;
            if (idx == lv.Items.Count - 1) return;
            lv.Items.RemoveAt(idx);
            lv.Items.Insert(idx + 1, item);
            item.Selected = true;
            RefreshIndices(lv);
        }

        /// <summary>
        /// Rewrites the first column with 1-based positions, so after a move the numbers follow
        /// display order: three items read 1, 2, 3 whatever order they had before.
        /// </summary>
        private static void RefreshIndices(ListView lv)
        {
            for (int i = 0; i < lv.Items.Count; i++)
                lv.Items[i].SubItems[0].Text = (i + 1).ToString();
        }

        /// <summary>
        /// Rebuilds the combo from vA_lvUsing: entry 0 is "(none)" and entry i+1 shows the
        /// attribute at list position i, e.g. "1 — &lt;tag&gt;". The previous index is kept when it
        /// still fits; if the list shrank below it, the selection falls back to "(none)". A
        /// previous index of -1 stays -1, leaving nothing selected.
        /// </summary>
        private void RefreshInvisibleFromCombo()
        {
            int sel = cmbInvisibleFrom.SelectedIndex;
            cmbInvisibleFrom.Items.Clear();
            cmbInvisibleFrom.Items.Add("(none)");
            for (int i = 0; i < vA_lvUsing.Items.Count; i++)
            {
                // Every item's Tag must hold a PlacaAttribute; the cast throws otherwise.
                var attr = (PlacaAttribute)vA_lvUsing.Items[i].Tag!;
                cmbInvisibleFrom.Items.Add($"{i + 1} — {attr.Tag}");
            }
            cmbInvisibleFrom.SelectedIndex = sel < cmbInvisibleFrom.Items.Count ? sel : 0;
        }

        /// <summary>
        /// Notifies the form directly, without the _l_populating check that l_RaiseChanged applies.
        /// </summary>
        private void vA_RaiseChanged()
        {
            OnTabDataChanged();
        }

        /// <summary>
        /// Edits the label of the selected attribute in a dialog seeded with its current label.
        /// Cancel, a null result, leaves everything untouched; OK stores the text, even an empty
        /// one, on the attribute and in the fourth column, then reports the change.
        /// </summary>
        private void lvUsing_DoubleClick(object? sender, EventArgs e)
        {
            if (vA_lvUsing.SelectedItems.Count == 0) return;
            var item = vA_lvUsing.SelectedItems[0];
            if (vA_lvUsing.FocusedItem == null) return;
            var attr = item.Tag as PlacaAttribute;
            if (attr == null) return;
            string? newLabel = vA_ShowInputDialog("Label for " + attr.Tag + ":", "Edit Label", attr.Label ?? "");
            if (newLabel == null) return;
            attr.Label = newLabel;
            item.SubItems[3].Text = newLabel;
            vA_RaiseChanged();
        }

        /// <summary>
        /// Builds a small modal prompt on the fly; Enter and Esc map to OK and Cancel through
        /// AcceptButton and CancelButton. Returns the typed text on OK and null on any other close,
        /// which lets callers tell cancel apart from an empty answer; l_ShowInputDialog returns an
        /// empty string instead.
        /// </summary>
        private static string? vA_ShowInputDialog(string prompt, string title, string defaultValue)
        {
            using var form = new Form
            {
                Text = title,
                Size = new Size(300, 130),
                StartPosition = FormStartPosition.CenterParent,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                MinimizeBox = false,
                MaximizeBox = false,
            };

            var lblPrompt = new Label { Text = prompt, Location = new Point(10, 10), AutoSize = true };
            var txtInput = new TextBox { Text = defaultValue, Location = new Point(10, 35), Width = 260 };

            var btnOk = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(110, 65), Width = 75 };
            var btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(195, 65), Width = 75 };

            form.Controls.AddRange(new Control[] { lblPrompt, txtInput, btnOk, btnCancel });
            form.AcceptButton = btnOk;
            form.CancelButton = btnCancel;

            return form.ShowDialog() == DialogResult.OK ? txtInput.Text : null;
        }

        private void label7_Click(object? sender, EventArgs e)
        {

        }

        /// <summary>
        /// Loads the layer tab from a style. The style's lists are taken by reference, so grid
        /// edits change the style's own LayerEntry objects; null lists become empty ones and a null
        /// prefix becomes "ELBEREL_". The flag is raised first so setting txtPrefix.Text and
        /// rebuilding the grid don't report a change.
        /// </summary>
        public void PopulateLayers(CapStyle style)
        {
            _l_populating = true;
            _allLayers = style.Layers ?? new List<LayerEntry>();
            _l_domains = style.LayerDomains ?? new List<LayerDomain>();
            _layerPrefix = style.LayerPrefix ?? "ELBEREL_";
            txtPrefix.Text = _layerPrefix;
            l_RebuildGrid(_allLayers);
            _l_populating = false;
        }

        /// <summary>
        /// Reads a cell by column name, giving null when the row is null, not in a grid, or the
        /// grid has no such column, so callers can fall back to the entry's current value with ??.
        /// </summary>
        private static object? SafeCell(DataGridViewRow row, string column) =>
            row?.DataGridView?.Columns.Contains(column) is true ? row.Cells[column].Value : null;

        /// <summary>
        /// Writes the shown rows back into their LayerEntry objects and hands the full list to the
        /// style. Rows without a LayerEntry tag, such as the new-row placeholder, are skipped. A
        /// null cell keeps the old text, but Plotable becomes false whenever its cell doesn't hold
        /// a bool.
        /// </summary>
        public void CollectLayers(CapStyle style)
        {
            // The grid may show a filtered subset: layers it hides are kept as they are.
            var inGrid = new List<LayerEntry>();

            foreach (DataGridViewRow row in l_dgv.Rows)
            {
                if (row.IsNewRow) continue;
                var layer = row.Tag as LayerEntry;
                if (layer == null) continue;

                layer.Name = SafeCell(row, "l_Name")?.ToString() ?? layer.Name;
                layer.Plotable = SafeCell(row, "Plotable") is bool pl ? pl : false;
                layer.Linetype = SafeCell(row, "Linetype")?.ToString() ?? layer.Linetype;
                layer.Description = SafeCell(row, "Description")?.ToString() ?? layer.Description;
                layer.CapVar = SafeCell(row, "Var")?.ToString() ?? layer.CapVar;

                inGrid.Add(layer);
            }

            // Layers not in the grid come first in their old order, then the grid rows in display
            // order, and any layer with a blank name is dropped. Example: all layers A, B, C with
            // only B shown gives A, C, B.
            _allLayers = _allLayers.Where(l => !inGrid.Contains(l)).Concat(inGrid)
                                   .Where(l => !string.IsNullOrWhiteSpace(l.Name)).ToList();
            style.Layers = _allLayers;
        }

        /// <summary>
        /// No layer check runs here; the method returns true.
        /// </summary>
        public bool ValidateLayers() => true;

        /// <summary>
        /// Rebuilds the grid from _allLayers with a case-insensitive substring match on name or
        /// description; an empty or blank filter shows every layer.
        /// </summary>
        private void l_txtFilter_TextChanged(object sender, EventArgs e)
        {
            // Cell edits live in the grid until written back: keep those of the rows shown now.
            foreach (DataGridViewRow row in l_dgv.Rows)
            {
                // Only name, plotability, linetype and description are copied back here; the Var
                // cell is not.
                if (row.Tag is not LayerEntry shown) continue;
                shown.Name = SafeCell(row, "l_Name")?.ToString() ?? shown.Name;
                shown.Plotable = SafeCell(row, "Plotable") is bool pl ? pl : false;
                shown.Linetype = SafeCell(row, "Linetype")?.ToString() ?? shown.Linetype;
                shown.Description = SafeCell(row, "Description")?.ToString() ?? shown.Description;
            }
            string filter = l_txtFilter.Text.Trim().ToLower();
            var filtered = string.IsNullOrEmpty(filter)
                ? (IEnumerable<LayerEntry>)_allLayers
                : _allLayers.Where(l => (l.Name ?? "").ToLower().Contains(filter) || (l.Description ?? "").ToLower().Contains(filter));
            l_RebuildGrid(filtered);
        }

        /// <summary>
        /// Rejects names that match InvalidLayerChars: setting e.Cancel keeps the user in the cell
        /// until the text changes, and the row shows the error. Empty names pass, other columns are
        /// not checked, and a valid value clears the row's error text.
        /// </summary>
        private void dgv_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (l_dgv.Columns[e.ColumnIndex].Name == "l_Name")
            {
                string? val = e.FormattedValue?.ToString();
                if (!string.IsNullOrEmpty(val) && InvalidLayerChars.IsMatch(val))
                {
                    e.Cancel = true;
                    l_dgv.Rows[e.RowIndex].ErrorText = "Invalid characters: < > / \\ \" : ; ? * | = '";
                }
                else
                {
                    l_dgv.Rows[e.RowIndex].ErrorText = "";
                }
            }
        }

        /// <summary>Applies the selected catalogue entry to the LayerEntry and grid row.</summary>
        private void CmbVar_SelectionChangeCommitted(object? sender, EventArgs e)
        {
            if (sender is not ComboBox cmb) return;

            // Works on the row of the grid's current cell, not on the combo itself; with no
            // current cell nothing happens.
            int rowIndex = l_dgv.CurrentCell?.RowIndex ?? -1;
            if (rowIndex < 0) return;

            string selectedVar = cmb.SelectedItem?.ToString()?.Trim() ?? "";
            if (string.IsNullOrEmpty(selectedVar)) return;

            var layer = l_dgv.Rows[rowIndex].Tag as LayerEntry;
            if (layer == null) return;

            // Only an exact, case-sensitive CapVar match in LayerCatalogue applies; an unknown
            // value leaves the layer as it is.
            var catalogEntry = LayerCatalogue.FirstOrDefault(c => c.CapVar == selectedVar);
            if (catalogEntry == null) return;

            // Catalogue values overwrite colour, linetype (defaulting to "Continuous"),
            // description and plotability; the name is filled in only when empty.
            layer.CapVar = catalogEntry.CapVar;
            layer.ColorRaw = catalogEntry.ColorRaw;
            layer.Linetype = catalogEntry.Linetype ?? "Continuous";
            layer.Description = catalogEntry.Description ?? "";
            layer.Plotable = catalogEntry.Plotable;
            if (string.IsNullOrEmpty(layer.Name))
                layer.Name = catalogEntry.CapVar;

            // Cell writes happen under _l_populating so Dgv_CellLeave, Dgv_RowLeave and
            // l_RaiseChanged ignore them; the flag is dropped before the single change
            // notification below.
            _l_populating = true;
            l_dgv.Rows[rowIndex].Cells["l_Name"].Value = layer.Name;
            l_dgv.Rows[rowIndex].Cells["Description"].Value = layer.Description;
            l_dgv.Rows[rowIndex].Cells["Linetype"].Value = layer.Linetype;
            l_dgv.Rows[rowIndex].Cells["Plotable"].Value = layer.Plotable;
            RefreshRow(rowIndex, layer);
            _l_populating = false;

            // Repaints the row at once instead of waiting for the next paint cycle.
            l_dgv.InvalidateRow(rowIndex);
            l_dgv.Update();

            l_RaiseChanged();
        }

        /// <summary>Applies typed var name to the current row and fills in catalogue defaults when known.</summary>
        private void CmbVar_Leave(object? sender, EventArgs e)
        {
            if (sender is not ComboBox cmb) return;

            // Find the row from the currently edited cell
            if (l_dgv.CurrentCell == null) return;
            int rowIndex = l_dgv.CurrentCell.RowIndex;
            if (rowIndex < 0) return;

            string typedValue = cmb.Text?.Trim() ?? "";
            if (string.IsNullOrEmpty(typedValue)) return;

            // Update combo items if new value not in list
            var dgvCombo = l_dgv.Columns["Var"] as DataGridViewComboBoxColumn;
            if (dgvCombo != null && !dgvCombo.Items.Contains(typedValue))
                dgvCombo.Items.Add(typedValue);

            // Restore the Var cell value in case the DropDown overwrote it
            l_dgv.Rows[rowIndex].Cells["Var"].Value = typedValue;

            var layer = l_dgv.Rows[rowIndex].Tag as LayerEntry;
            if (layer == null) return;

            // The typed var is kept even when the catalogue doesn't know it.
            layer.CapVar = typedValue;

            // Unknown vars get a tinted cell, as in l_RebuildGrid; known ones have the tint
            // cleared.
            bool isNewVar = LayerCatalogue.All(c => c.CapVar != typedValue);
            if (isNewVar)
            {
                l_dgv.Rows[rowIndex].Cells["Var"].Style.BackColor = Color.FromArgb(255, 235, 180);
            }
            else
            {
                l_dgv.Rows[rowIndex].Cells["Var"].Style.BackColor = Color.Empty;
            }

            var catalogEntry = LayerCatalogue.FirstOrDefault(c => c.CapVar == typedValue);
            if (catalogEntry != null)
            {
                layer.ColorRaw = catalogEntry.ColorRaw;
                layer.Linetype = catalogEntry.Linetype ?? "Continuous";
                layer.Description = catalogEntry.Description ?? "";
                layer.Plotable = catalogEntry.Plotable;

                // Unlike a committed selection, a name still starting with "NEW_LAYER_" is also
                // replaced by the catalogue var.
                if (string.IsNullOrEmpty(layer.Name) || layer.Name.StartsWith("NEW_LAYER_"))
                    layer.Name = catalogEntry.CapVar;

                _l_populating = true;
                l_dgv.Rows[rowIndex].Cells["l_Name"].Value = layer.Name;
                l_dgv.Rows[rowIndex].Cells["Description"].Value = layer.Description;
                l_dgv.Rows[rowIndex].Cells["Linetype"].Value = layer.Linetype;
                l_dgv.Rows[rowIndex].Cells["Plotable"].Value = layer.Plotable;
                RefreshRow(rowIndex, layer);
                _l_populating = false;
            }

            // A change is reported even when the var has no catalogue entry.
            l_RaiseChanged();
        }

        /// <summary>
        /// When a name cell loses focus, commits the edit and stores the text as the layer's name,
        /// empty text included. Skipped while code is writing cells and for every other column.
        /// </summary>
        private void Dgv_CellLeave(object? sender, DataGridViewCellEventArgs e)
        {
            if (_l_populating) return;
            if (e.RowIndex < 0) return;
            if (l_dgv.Columns[e.ColumnIndex].Name != "l_Name") return;

            var layer = l_dgv.Rows[e.RowIndex].Tag as LayerEntry;
            if (layer == null) return;

            l_dgv.EndEdit();
            string newName = l_dgv.Rows[e.RowIndex].Cells["l_Name"].Value?.ToString() ?? "";
            layer.Name = newName;

            // Re-apply domain derivation
            string varName = GetLayerVar(layer);
            var domain = GetMatchingDomain(varName);
            // If a domain matches and the explicit colour is "7", ColorRaw is cleared so the row
            // falls back to the domain colour; other explicit colours stay.
            if (domain != null && !string.IsNullOrEmpty(layer.Color))
            {
                if (layer.Color == "7")
                    layer.ColorRaw = null;
            }

            // The repaint also picks up a new domain match, since GetLayerVar falls back to the
            // name when CapVar and Var are empty.
            RefreshRow(e.RowIndex, layer);
        }

        /// <summary>Validates the color on a row when focus leaves — shows error if no domain and no color.</summary>
        private void Dgv_RowLeave(object? sender, DataGridViewCellEventArgs e)
        {
            // Marks the swatch cell and row with an error when the layer has neither its own
            // colour nor a matching domain, and clears both otherwise. The layer itself is not
            // changed; this only marks the row and doesn't stop the user leaving it.
            if (_l_populating) return;
            if (e.RowIndex < 0) return;
            if (l_dgv.Rows[e.RowIndex].IsNewRow) return;

            var layer = l_dgv.Rows[e.RowIndex].Tag as LayerEntry;
            if (layer == null) return;

            string varName = GetLayerVar(layer);
            var domain = GetMatchingDomain(varName);
            bool hasColor = !string.IsNullOrEmpty(layer.Color);

            if (domain == null && !hasColor)
            {
                l_dgv.Rows[e.RowIndex].Cells["ColorSwatch"].Style.BackColor = Color.MistyRose;
                l_dgv.Rows[e.RowIndex].ErrorText = "Color required — no domain match.";
            }
            else
            {
                l_dgv.Rows[e.RowIndex].Cells["ColorSwatch"].Style.BackColor = Color.Empty;
                l_dgv.Rows[e.RowIndex].ErrorText = "";
            }
        }

        /// <summary>
        /// Double-clicking a swatch picks a new explicit colour for the layer. The starting value
        /// is the layer's own colour or, when it has none, the matching domain's colour.
        /// </summary>
        private void l_Dgv_CellDoubleClick(object? sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0) return;
            if (l_dgv.Columns[e.ColumnIndex].Name != "ColorSwatch") return;

            var layer = l_dgv.Rows[e.RowIndex].Tag as LayerEntry;
            if (layer == null) return;

            string currentColor = layer.Color;
            if (string.IsNullOrEmpty(currentColor))
            {
                var derivedDomain = GetMatchingDomain(GetLayerVar(layer));
                if (derivedDomain != null) currentColor = derivedDomain.Color;
            }

            // A non-numeric start value such as "255,128,0" leaves acadIndex at 0 for the picker.
            int.TryParse(currentColor, out int acadIndex);
            string? result = null;

            // With a _styleApplier present its PickColor chooses the colour and a null result
            // means cancel; without one a text prompt is used instead.
            if (_styleApplier != null)
            {
                var acColor = _styleApplier.PickColor(acadIndex);
                if (acColor == null) return;
                result = acColor.ToColorString();
            }
            else
            {
                string? input = l_ShowInputDialog("Enter color index (1-255) or RGB (e.g. 255,128,0):", "Color", currentColor ?? "");
                // l_ShowInputDialog returns "" on cancel, so an empty answer and a cancel both end
                // here.
                if (string.IsNullOrEmpty(input)) return;
                // Accepts an index 1–255 or three comma-separated bytes; "0" or "256" is refused
                // with a warning.
                if (!l_IsValidColor(input))
                {
                    MessageBox.Show("Enter a color index (1-255) or RGB (e.g. 255,128,0).", "Invalid", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                result = input.Trim();
            }

            // Stores the choice as the layer's own colour, which RefreshRow then shows as an
            // override when a domain also matches.
            layer.ColorRaw = result;
            RefreshRow(e.RowIndex, layer);
            l_RaiseChanged();
        }

        /// <summary>
        /// On right-click, selects the row and, when the layer has its own colour and a domain
        /// matches, offers to drop that colour so the domain colour applies again. The menu label
        /// shows the domain colour with its name, or its pattern when unnamed.
        /// </summary>
        private void Dgv_CellMouseDown(object? sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button != System.Windows.Forms.MouseButtons.Right) return;
            if (e.RowIndex < 0) return;

            l_dgv.Rows[e.RowIndex].Selected = true;
            var layer = l_dgv.Rows[e.RowIndex].Tag as LayerEntry;
            if (layer == null) return;

            string varName = GetLayerVar(layer);
            var domain = GetMatchingDomain(varName);
            if (domain == null || string.IsNullOrEmpty(layer.Color)) return;

            var ctx = new ContextMenuStrip();
            var resetItem = new ToolStripMenuItem(
                $"Reset to domain color " +
                $"({domain.Color} — {domain.Name ?? domain.Pattern})");
                // The row index and layer are captured for the Click handler, which runs after
                // this event has returned.
                var rowIndex = e.RowIndex;
            resetItem.Click += (_, __) =>
            {
                layer.ColorRaw = null;
                RefreshRow(rowIndex, layer);
                l_RaiseChanged();
            };
            ctx.Items.Add(resetItem);
            // Shows the menu at the cursor position, converted into grid coordinates.
            ctx.Show(l_dgv, l_dgv.PointToClient(Cursor.Position));
        }

        /// <summary>
        /// Replaces every row with one per given layer, in order. Cell values follow the column
        /// order: name, var, description, an empty swatch that RefreshRow fills, linetype,
        /// plotable, transparency ("0" when null) and line weight as text.
        /// </summary>
        private void l_RebuildGrid(IEnumerable<LayerEntry> layers)
        {
            l_dgv.Rows.Clear();
            int count = 0;

            foreach (var layer in layers)
            {
                string varName = GetLayerVar(layer);
                int ri = l_dgv.Rows.Add(new object?[]
                {
                    layer.Name,
                    varName,
                    layer.Description,
                    null,
                    layer.Linetype,
                    layer.Plotable,
                    layer.Transparency ?? "0",
                    layer.LineWeight.ToString(),
                });
                // The Tag holds the LayerEntry itself; the layer handlers here find their entry
                // through it.
                l_dgv.Rows[ri].Tag = layer;
                RefreshRow(ri, layer);

                // A var that is set but absent from LayerCatalogue gets a tinted cell; an empty
                // var is left plain.
                bool isNewVar = !string.IsNullOrEmpty(varName) && LayerCatalogue.All(c => c.CapVar != varName);
                if (isNewVar)
                    l_dgv.Rows[ri].Cells["Var"].Style.BackColor = Color.FromArgb(255, 235, 180);

                count++;
            }

            // The count is of rows shown, so under a filter it is the filtered count.
            lblCount.Text = $"{count} layers";

            // The Var column's choices are reset to a blank entry followed by each catalogue var.
            var dgvCombo = l_dgv.Columns["Var"] as DataGridViewComboBoxColumn;
            if (dgvCombo != null)
            {
                dgvCombo.Items.Clear();
                dgvCombo.Items.Add("");
                foreach (var cat in LayerCatalogue)
                    dgvCombo.Items.Add(cat.CapVar);
            }
        }

        /// <summary>
        /// Shows a layer's effective colour and tints the row by case: a domain match without an
        /// explicit colour shows the domain colour prefixed with "~"; a match with an explicit
        /// colour shows that colour as an override; no match shows the layer's own colour.
        /// </summary>
        private void RefreshRow(int rowIndex, LayerEntry layer)
        {
            string varName = GetLayerVar(layer);
            var domain = GetMatchingDomain(varName);
            bool hasExplicit = !string.IsNullOrEmpty(layer.Color);

            string derivedColorValue;
            string derivedLabel;
            Color bgTint;
            string tipText;

            if (domain != null && !hasExplicit)
            {
                derivedColorValue = domain.Color;
                derivedLabel = $"~ {domain.Color}";
                bgTint = ColorDomainDerived;
                tipText = $"Domain: {domain.Pattern} → {domain.Color}" +
                          $"{(domain.Name != null ? $" ({domain.Name})" : "")} — derived";
            }
            else if (domain != null && hasExplicit)
            {
                derivedColorValue = layer.Color;
                derivedLabel = layer.Color;
                bgTint = ColorDomainOverride;
                tipText = $"Domain: {domain.Pattern} → {domain.Color} — overridden. Right-click to reset to domain.";
            }
            else
            {
                derivedColorValue = layer.Color ?? "";
                derivedLabel = layer.Color ?? "";
                bgTint = ColorNormal;
                tipText = "No domain match — explicit color";
            }

            // With no colour from either source the swatch cell keeps whatever value it had.
            if (!string.IsNullOrEmpty(derivedColorValue))
            {
                var displayColor = l_ParseColorString(derivedColorValue);
                l_dgv.Rows[rowIndex].Cells["ColorSwatch"].Value = l_CreateColorSwatch(displayColor, derivedLabel);
            }

            l_dgv.Rows[rowIndex].DefaultCellStyle.BackColor = bgTint;
            l_dgv.Rows[rowIndex].Cells["ColorSwatch"].ToolTipText = tipText;
        }

        /// <summary>
        /// Replaces the domain list (null becomes empty) and repaints every layer row so derived
        /// colours follow the new domains at once; layer data is not changed.
        /// </summary>
        public void UpdateDomains(List<LayerDomain> domains)
        {
            _l_domains = domains ?? new List<LayerDomain>();
            foreach (DataGridViewRow row in l_dgv.Rows)
            {
                if (row.IsNewRow) continue;
                var layer = row.Tag as LayerEntry;
                if (layer != null)
                    RefreshRow(row.Index, layer);
            }
        }

        /// <summary>
        /// Returns the first domain, in list order, whose non-empty pattern matches the var; null
        /// for an empty var, no domains or no match. Earlier domains therefore win when patterns
        /// overlap.
        /// </summary>
        private LayerDomain? GetMatchingDomain(string? varName)
        {
            if (string.IsNullOrEmpty(varName)) return null;
            if (_l_domains == null || _l_domains.Count == 0) return null;

            foreach (var domain in _l_domains)
            {
                if (string.IsNullOrEmpty(domain.Pattern)) continue;
                if (MatchesPattern(varName, domain.Pattern))
                    return domain;
            }
            return null;
        }

        /// <summary>
        /// Turns a wildcard pattern into an anchored, case-insensitive regex: Regex.Escape makes
        /// every character literal and its escaped asterisk is turned back into ".*". Example:
        /// "wall_*" becomes ^wall_.*$, which matches "WALL_EXT" but not "XWALL_1"; characters such
        /// as ? or . stay literal.
        /// </summary>
        private static bool MatchesPattern(string varName, string pattern)
        {
            string regex = "^" + Regex.Escape(pattern).Replace("\\*", ".*") + "$";
            return Regex.IsMatch(varName, regex, RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Picks the var used for domain matching: CapVar, else Var, else the name, else an empty
        /// string.
        /// </summary>
        private static string GetLayerVar(LayerEntry layer)
        {
            if (!string.IsNullOrEmpty(layer.CapVar)) return layer.CapVar;
            if (!string.IsNullOrEmpty(layer.Var)) return layer.Var;
            return layer.Name ?? "";
        }

        // ── Static helpers (L_) ──

        private static bool l_IsValidColor(string value)
        {
            // Accepts an index from 1 to 255 or exactly three comma-separated parts that each
            // parse as a byte: "7" and " 10, 20 ,30" pass, while "0", "1,2" and "300,0,0" fail.
            if (string.IsNullOrEmpty(value)) return false;
            if (int.TryParse(value.Trim(), out int index) && index >= 1 && index <= 255) return true;
            string[] parts = value.Split(',');
            return parts.Length == 3 && byte.TryParse(parts[0].Trim(), out _) && byte.TryParse(parts[1].Trim(), out _) && byte.TryParse(parts[2].Trim(), out _);
        }

        /// <summary>
        /// Turns a stored colour string into a display colour: three byte parts give that RGB, an
        /// index 1–255 goes through l_GetAcadIndexColor, and anything else, empty included, is
        /// gray. RGB is tried first, so "255,128,0" gives (255,128,0) and "3" gives (0,255,0).
        /// </summary>
        private static Color l_ParseColorString(string value)
        {
            if (string.IsNullOrEmpty(value)) return Color.Gray;
            string[] parts = value.Split(',');
            if (parts.Length == 3 && byte.TryParse(parts[0].Trim(), out byte r) && byte.TryParse(parts[1].Trim(), out byte g) && byte.TryParse(parts[2].Trim(), out byte b)) return Color.FromArgb(r, g, b);
            if (int.TryParse(value, out int index) && index >= 1 && index <= 255) return l_GetAcadIndexColor(index);
            return Color.Gray;
        }

        /// <summary>
        /// Draws a 70×18 swatch: a 16-pixel filled square at (1,1) with a gray outline, then the
        /// label in 8-point Segoe UI from x=22. DrawRectangle with size 15 covers 16 pixels, so the
        /// outline lies on the fill's edge. The bitmap goes to the caller, which stores it in a
        /// grid cell.
        /// </summary>
        private static Bitmap l_CreateColorSwatch(Color color, string label)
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
        /// Same prompt as vA_ShowInputDialog, but any close other than OK returns an empty string,
        /// so callers can't tell cancel from an empty answer.
        /// </summary>
        private static string? l_ShowInputDialog(string prompt, string title, string defaultValue)
        {
            using var form = new Form { Text = title, Size = new Size(300, 130), StartPosition = FormStartPosition.CenterParent, FormBorderStyle = FormBorderStyle.FixedDialog, MinimizeBox = false, MaximizeBox = false };
            var lbl = new Label { Text = prompt, Location = new Point(10, 10), AutoSize = true };
            var txt = new TextBox { Text = defaultValue, Location = new Point(10, 35), Width = 260 };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(110, 65), Width = 75 };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(195, 65), Width = 75 };
            form.Controls.AddRange(new Control[] { lbl, txt, ok, cancel });
            form.AcceptButton = ok; form.CancelButton = cancel;
            return form.ShowDialog() == DialogResult.OK ? txt.Text : "";
        }

        /// <summary>
        /// Returns fixed RGB values for the listed indices and sends every other index to
        /// l_GetAcadFullPaletteColor.
        /// </summary>
        private static Color l_GetAcadIndexColor(int index)
        {
            switch (index)
            {
                case 1: return Color.FromArgb(255, 0, 0);
                case 2: return Color.FromArgb(255, 255, 0);
                case 3: return Color.FromArgb(0, 255, 0);
                case 4: return Color.FromArgb(0, 255, 255);
                case 5: return Color.FromArgb(0, 0, 255);
                case 6: return Color.FromArgb(255, 0, 255);
                case 7: return Color.FromArgb(255, 255, 255);
                case 8: return Color.FromArgb(128, 128, 128);
                case 9: return Color.FromArgb(192, 192, 192);
                case 40: return Color.FromArgb(255, 191, 0);
                case 97: return Color.FromArgb(128, 255, 128);
                case 150: return Color.FromArgb(128, 255, 255);
                case 250: return Color.FromArgb(51, 51, 51);
                case 251: return Color.FromArgb(80, 80, 80);
                case 252: return Color.FromArgb(105, 105, 105);
                case 253: return Color.FromArgb(130, 130, 130);
                case 254: return Color.FromArgb(190, 190, 190);
                case 255: return Color.FromArgb(255, 255, 255);
                default: return l_GetAcadFullPaletteColor(index);
            }
        }

        /// <summary>
        /// Computes colours for indices 10–249 from HSV; other indices give gray. Each block of ten
        /// shares a hue that rises 15 degrees per block, and the position in the block picks
        /// saturation and value. Example: 25 gives block 1, position 5, so hue 15, saturation 0.6,
        /// value 0.7.
        /// </summary>
        private static Color l_GetAcadFullPaletteColor(int index)
        {
            if (index < 10 || index > 249) return Color.Gray;
            int group = (index - 10) / 10;
            int position = (index - 10) % 10;
            double hue = group * 15.0;
            double saturation, value;
            switch (position)
            {
                case 0: saturation = 1.0; value = 1.0; break;
                case 1: saturation = 0.8; value = 1.0; break;
                case 2: saturation = 0.6; value = 1.0; break;
                case 3: saturation = 1.0; value = 0.7; break;
                case 4: saturation = 0.8; value = 0.7; break;
                case 5: saturation = 0.6; value = 0.7; break;
                case 6: saturation = 1.0; value = 0.5; break;
                case 7: saturation = 0.8; value = 0.5; break;
                case 8: saturation = 0.6; value = 0.5; break;
                case 9: saturation = 1.0; value = 0.3; break;
                default: saturation = 1.0; value = 1.0; break;
            }
            return l_HsvToRgb(hue, saturation, value);
        }

        /// <summary>
        /// HSV-to-RGB with h in degrees and s, v in 0–1; channels are scaled by 255 and truncated.
        /// Continuing index 25: h/60 = 0.25 so sector 0, f = 0.25, p = 0.28, t = 0.385, giving
        /// (178, 98, 71).
        /// </summary>
        private static Color l_HsvToRgb(double h, double s, double v)
        {
            int i = (int)(h / 60.0) % 6;
            double f = h / 60.0 - Math.Floor(h / 60.0);
            double p = v * (1 - s), q = v * (1 - f * s), t = v * (1 - (1 - f) * s);
            double r, g, b;
            switch (i)
            {
                case 0: r = v; g = t; b = p; break;
                case 1: r = q; g = v; b = p; break;
                case 2: r = p; g = v; b = t; break;
                case 3: r = p; g = q; b = v; break;
                case 4: r = t; g = p; b = v; break;
                default: r = v; g = p; b = q; break;
            }
            return Color.FromArgb((int)(r * 255), (int)(g * 255), (int)(b * 255));
        }

        /// <summary>
        /// Reports a change unless rows are being written by code under _l_populating.
        /// </summary>
        private void l_RaiseChanged()
        {
            if (_l_populating) return;
            OnTabDataChanged();
        }

        /// <summary>
        /// Stores the prefix on each keystroke; PopulateLayers sets the text under the flag, so
        /// loading raises no change.
        /// </summary>
        private void txtPrefix_TextChanged(object sender, EventArgs e) { _layerPrefix = txtPrefix.Text; l_RaiseChanged(); }

        /// <summary>Validates the color on a layer row when focus leaves.</summary>
        private void dgv_RowLeave(object sender, DataGridViewCellEventArgs e)
        {
            // Same check as Dgv_RowLeave: error marks on the swatch and row when the layer has
            // neither its own colour nor a matching domain, cleared otherwise.
            if (_l_populating) return;
            if (e.RowIndex < 0) return;
            if (l_dgv.Rows[e.RowIndex].IsNewRow) return;

            var layer = l_dgv.Rows[e.RowIndex].Tag as LayerEntry;
            if (layer == null) return;

            string varName = GetLayerVar(layer);
            var domain = GetMatchingDomain(varName);
            bool hasColor = !string.IsNullOrEmpty(layer.Color);

            if (domain == null && !hasColor)
            {
                l_dgv.Rows[e.RowIndex].Cells["ColorSwatch"].Style.BackColor = Color.MistyRose;
                l_dgv.Rows[e.RowIndex].ErrorText = "Color required — no domain match.";
            }
            else
            {
                l_dgv.Rows[e.RowIndex].Cells["ColorSwatch"].Style.BackColor = Color.Empty;
                l_dgv.Rows[e.RowIndex].ErrorText = "";
            }
        }

        /// <summary>Clears the filter textbox on ESC.</summary>
        private void l_txtFilter_KeyDown(object sender, KeyEventArgs e)
        {
            // When the box holds text, clearing it raises TextChanged, which rebuilds the grid
            // with every layer.
            if (e.KeyCode == Keys.Escape) l_txtFilter.Clear();
        }

        // ==========================================
        // LAYER DOMAINS TAB LOGIC (LD_)
        // ==========================================

        public void PopulateLayerDomains(CapStyle style)
        {
            // The try/finally drops the flag even if the rebuild throws, so it can't stay set
            // after an exception.
            _lD_populating = true;
            try
            {
                // The style's domain list is used by reference, so the rows are tagged with the
                // style's own LayerDomain objects.
                _lD_domains = style.LayerDomains ?? new List<LayerDomain>();
                lD_RebuildGrid();
            }
            finally
            {
                _lD_populating = false;
            }
        }

        public void CollectLayerDomains(CapStyle style)
        {
            // Grid → store → style.
            SaveGridToDomains();
            style.LayerDomains = _lD_domains;
        }

        /// <summary>
        /// Returns true without checking anything.
        /// </summary>
        public bool ValidateLayerDomains()
        {
            return true;
        }

        // ── Grid Lifecycle (LD_) ──

        private void lD_RebuildGrid()
        {
            // One row per domain, in list order.
            lD_dgv.Rows.Clear();
            foreach (var domain in _lD_domains)
                AddDomainRow(domain);
        }

        private void AddDomainRow(LayerDomain domain)
        {
            // Empty strings stand in for null pattern, name and colour in the cells; the Tag,
            // swatch and tooltip are set right after.
            int rowIndex = lD_dgv.Rows.Add(new object?[]
            {
                null,
                domain.Pattern ?? "",
                domain.Name ?? "",
                domain.Color ?? ""
            });
            lD_dgv.Rows[rowIndex].Tag = domain;
            UpdateSwatch(rowIndex, domain.Color);
            UpdateTooltip(rowIndex, domain);
        }

        private void UpdateSwatch(int rowIndex, string? colorValue)
        {
            // A null colour is passed on to lD_ParseColorString, and the swatch label falls back
            // to an empty string.
            Color displayColor = lD_ParseColorString(colorValue);
            var swatch = lD_CreateColorSwatch(displayColor, colorValue ?? "");
            lD_dgv.Rows[rowIndex].Cells["colSwatch"].Value = swatch;
        }

        private void UpdateTooltip(int rowIndex, LayerDomain domain)
        {
            // Example: pattern "wall_*", colour "3" and name "Walls" give "Pattern: wall_* →
            // Color: 3 (Walls)", followed by a line about double-clicking the swatch.
            string tip = $"Pattern: {domain.Pattern} → Color: {domain.Color}";
            if (!string.IsNullOrEmpty(domain.Name))
                tip += $" ({domain.Name})";
            tip += "\nDouble-click swatch to change color.";
            lD_dgv.Rows[rowIndex].Cells["colSwatch"].ToolTipText = tip;
        }
    }
}
