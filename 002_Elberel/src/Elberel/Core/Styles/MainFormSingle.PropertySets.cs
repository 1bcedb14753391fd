/*
 * Runs the Psets tab and the layer grid of the style editor, and hooks up the raw JSON tab. Pset
 * state lives in three dictionaries keyed by pset key: _psetData holds property lists, _psetNames
 * holds display names and _psetDescriptions holds descriptions. dgvProperties shows only the list
 * for _currentPsetKey. PsetSaveCurrentDgv copies the grid back into _psetData before a switch,
 * reorder, collect or import, and PsetLoadType refills the grid while _psetPopulating is set so
 * the refill does not count as a user edit. CollectPropertySets turns the dictionaries into the
 * style's PropertySets. Layer handlers keep each row's LayerEntry Tag and _allLayers in step.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ElbeRel.Core.Styles
{
    public partial class MainFormSingle : Form
    {
        // ── Psets tab ─────────────────────────────────────────────────────────

        private void btnPsetTypeAdd_Click(object sender, EventArgs e)
        {
            // Nothing is added until a style is loaded. PromptForText returns null on Cancel,
            // which also ends the add here.
            if (_style == null) return;
            string name = PromptForText("Add custom pset category", "Pset name (letters, digits, underscores, dashes):", string.Empty, this);
            if (name == null) return;
            name = name.Trim();

            // A non-null result is an error message. It is shown to the user and the add stops.
            string validationError = PropertySetItem.ValidateName(name, 256);
            if (validationError != null)
            {
                ElbeRelDialog.ShowOk("That name is not acceptable — " + validationError, "Invalid pset name", ElbeRelDialog.DialogType.Warning);
                return;
            }
            // Three checks block a duplicate: an exact key already in _psetData, a built-in key in
            // PsetMap, or a listed name that differs only in case. For example, "doors" is refused
            // while "DOORS" is listed.
            if (_psetData.ContainsKey(name) || PsetMap.ContainsKey(name) || NameExistsCaseInsensitive(name))
            {
                ElbeRelDialog.ShowOk($"A pset category named '{name}' already exists.", "Duplicate pset name", ElbeRelDialog.DialogType.Warning);
                return;
            }

            // A new category starts empty, with its key as its display name. CollectPropertySets
            // skips empty lists, so the category reaches the style only once it has a property.
            _psetData[name] = new List<PsetPropertyItem>();
            _psetNames[name] = name;

            var item = new ListViewItem(name);
            lvPsetType.Items.Add(item);
            RefreshPsetTypeStyling();

            // Selecting the new item raises lvPsetType_SelectedIndexChanged. That handler saves
            // the outgoing grid and loads the new, empty category. The ordinal match also
            // deselects every other item.
            foreach (ListViewItem li in lvPsetType.Items)
                li.Selected = string.Equals(li.Text, name, StringComparison.Ordinal);
            item.EnsureVisible();
            PsetRaiseChanged();
        }

        private void btnPsetTypeRemove_Click(object sender, EventArgs e)
        {
            if (lvPsetType.SelectedItems.Count == 0) return;
            string key = lvPsetType.SelectedItems[0].Text;
            // Only the first selected item counts, and IsCustomPsetKey decides whether it may be
            // removed.
            if (!IsCustomPsetKey(key))
            {
                ElbeRelDialog.ShowOk("Built-in pset categories can't be removed — only custom ones.", "Cannot remove", ElbeRelDialog.DialogType.Info);
                return;
            }

            // A missing or null list counts as zero properties, which gives the shorter
            // confirmation text.
            int count = (_psetData.TryGetValue(key, out var lst) && lst != null) ? lst.Count : 0;
            string msg = count > 0
                ? $"Remove custom pset '{key}'? It currently has {count} property/ies — those will be lost."
                : $"Remove custom pset '{key}'?";
            if (!ElbeRelDialog.ShowYesNo(msg, "Confirm", ElbeRelDialog.DialogType.Warning)) return;

            _psetData.Remove(key);
            _psetNames.Remove(key);
            _psetDescriptions.Remove(key);
            // _currentPsetKey is cleared before the list item is removed. If it were not, the
            // selection change could run PsetSaveCurrentDgv and write the removed key back into
            // _psetData.
            if (string.Equals(_currentPsetKey, key, StringComparison.Ordinal)) _currentPsetKey = null;

            ListViewItem foundItem = null;
            foreach (ListViewItem li in lvPsetType.Items)
                if (string.Equals(li.Text, key, StringComparison.Ordinal))
                {
                    foundItem = li;
                    break;
                }
            if (foundItem != null)
                lvPsetType.Items.Remove(foundItem);

            // The first remaining category is selected, and that selection loads it into the grid.
            // With no categories left, the grid is emptied and Remove is disabled.
            if (lvPsetType.Items.Count > 0)
            {
                lvPsetType.Items[0].Selected = true;
                lvPsetType.Items[0].EnsureVisible();
            }
            else
            {
                dgvProperties.Rows.Clear();
                btnPsetTypeRemove.Enabled = false;
            }
            RefreshPsetTypeStyling();
            PsetRaiseChanged();
        }

        /// <summary>
        /// Compares only against the texts shown in lvPsetType, not against the dictionary keys.
        /// </summary>
        private bool NameExistsCaseInsensitive(string name)
        {
            foreach (ListViewItem li in lvPsetType.Items)
                if (string.Equals(li.Text, name, StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }

        /// <summary>
        /// Builds a modal text prompt. OK, or Enter through AcceptButton, returns the trimmed text,
        /// which is never null. Cancel, Esc or closing the window returns null.
        /// </summary>
        private static string PromptForText(string title, string prompt, string initialValue, Form parent)
        {
            using (var dlg = new Form())
            {
                dlg.Text = title;
                dlg.FormBorderStyle = FormBorderStyle.FixedDialog;
                dlg.StartPosition = FormStartPosition.CenterParent;
                dlg.MinimizeBox = false;
                dlg.MaximizeBox = false;
                dlg.ShowInTaskbar = false;
                dlg.ClientSize = new Size(400, 120);

                var lbl = new Label { Text = prompt, Left = 12, Top = 12, Width = 376, AutoSize = false };
                var txt = new TextBox { Left = 12, Top = 38, Width = 376, Text = initialValue ?? string.Empty };
                var ok = new Button { Text = "OK", Left = 232, Width = 75, Top = 78, DialogResult = DialogResult.OK };
                var cancel = new Button { Text = "Cancel", Left = 313, Width = 75, Top = 78, DialogResult = DialogResult.Cancel };
                dlg.Controls.AddRange(new Control[] { lbl, txt, ok, cancel });
                dlg.AcceptButton = ok;
                dlg.CancelButton = cancel;
                txt.Select();

                DialogResult result = dlg.ShowDialog(parent);
                // The textbox is read inside the using block, before the dialog is disposed.
                return result == DialogResult.OK ? (txt.Text ?? string.Empty).Trim() : null;
            }
        }

        private void CollectPropertySets(CapStyle style)
        {
            // Saves the current grid first, so edits in the pset on screen are included.
            // PropertySets is then rebuilt from scratch.
            PsetSaveCurrentDgv();
            style.PropertySets = new List<PropertySet>();

            foreach (var kv in _psetData)
            {
                // Categories with a null or empty list are not written.
                if (kv.Value == null || kv.Value.Count == 0) continue;

                if (!_psetNames.TryGetValue(kv.Key, out string psetDisplayName))
                {
                    // When no display name is stored, the key is used with dots turned into dashes
                    // and upper-cased. For example, "Pset.Door" becomes "PSET-DOOR".
                    psetDisplayName = kv.Key.Replace(".", "-").ToUpper();
                }

                // Description stays null when none is stored for this key.
                _psetDescriptions.TryGetValue(kv.Key, out string psetDescription);

                style.PropertySets.Add(new PropertySet
                {
                    Var = kv.Key,
                    Name = psetDisplayName,
                    Description = psetDescription,
                    Properties = kv.Value.Select(i => new PropertySetItem
                    {
                        Var = i.Var,
                        Name = i.Name,
                        Type = i.Type,
                        Default = i.Default,
                    }).ToList(),
                });
            }
        }

        private void btnPsetAdd_Click(object sender, EventArgs e)
        {
            // Only the first selected entry is added, and only when its Tag holds a
            // ColumnDefinition, which PsetRefreshAvailableList puts there.
            if (lvAvailable.SelectedItems.Count == 0) return;
            var item = lvAvailable.SelectedItems[0];
            if (!(item.Tag is ColumnDefinition colDef)) return;

            // A column whose name already appears in colVar is not added a second time.
            bool already = dgvProperties.Rows.Cast<DataGridViewRow>()
                .Any(r => r.Cells["colVar"].Value?.ToString() == colDef.Name);
            if (already) return;

            // The display name swaps dots for dashes, so "Area.Net" becomes "Area-Net". A missing
            // DataType becomes "text".
            PsetAddPropertyRow(new PsetPropertyItem
            {
                Var = colDef.Name,
                Name = colDef.Name.Replace(".", "-"),
                Type = colDef.DataType ?? "text",
                Default = "",
            });

            // The column leaves both the visible list and _psetAvailableFull, so clearing the
            // filter does not bring it back.
            lvAvailable.Items.Remove(item);
            _psetAvailableFull.RemoveAll(c => c.Name == colDef.Name);
            PsetRaiseChanged();
        }

        private void btnPsetRemove_Click(object sender, EventArgs e)
        {
            if (dgvProperties.SelectedRows.Count == 0) return;
            var row = dgvProperties.SelectedRows[0];
            string varName = row.Cells["colVar"].Value?.ToString() ?? "";

            dgvProperties.Rows.Remove(row);

            // Only columns found in the current pset's catalogue go back to the available list,
            // which is then re-sorted by name. Custom rows simply disappear.
            var cat = PsetGetCatalogueFor(_currentPsetKey);
            var colDef = cat.FirstOrDefault(c => c.Name == varName);
            if (colDef != null)
            {
                _psetAvailableFull.Add(colDef);
                _psetAvailableFull = _psetAvailableFull.OrderBy(c => c.Name).ToList();
                PsetRefreshAvailableList();
            }
            PsetRaiseChanged();
        }

        private void DgvProperties_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Cell writes made while the grid is being filled are not reported as edits.
            if (_psetPopulating) return;
            OnTabDataChanged();
        }

        /// <summary>
        /// Callers set _currentPsetKey to psetKey first. PsetAddPropertyRow styles rows by
        /// _currentPsetKey, not by this argument.
        /// </summary>
        private void PsetLoadType(string psetKey)
        {
            if (string.IsNullOrEmpty(psetKey)) return;
            // The flag mutes the TextChanged and cell handlers for every write below.
            _psetPopulating = true;

            // An empty stored name falls back to the key-derived name, as in CollectPropertySets.
            if (_psetNames.TryGetValue(psetKey, out string nameVal) && !string.IsNullOrEmpty(nameVal))
            {
                txtPsetName.Text = nameVal;
            }
            else
            {
                txtPsetName.Text = psetKey.Replace(".", "-").ToUpper();
            }

            _psetDescriptions.TryGetValue(psetKey, out string descVal);
            txtPsetDescription.Text = descVal ?? string.Empty;

            dgvProperties.Rows.Clear();
            if (_psetData.TryGetValue(psetKey, out var items))
            {
                foreach (var item in items)
                    PsetAddPropertyRow(item);
            }

            // The available list is the pset's catalogue minus the vars already in the grid,
            // sorted by name.
            var cat = PsetGetCatalogueFor(psetKey);
            var usedVars = new HashSet<string>(
                dgvProperties.Rows.Cast<DataGridViewRow>()
                    .Select(r => r.Cells["colVar"].Value?.ToString() ?? ""));

            _psetAvailableFull = cat.Where(c => !usedVars.Contains(c.Name)).OrderBy(c => c.Name).ToList();
            // The filter is reset so the new category's full available list is shown.
            txtPsetFilter.Clear();
            PsetRefreshAvailableList();

            _psetPopulating = false;
        }

        private void txtPsetName_TextChanged(object sender, EventArgs e)
        {
            if (_psetPopulating) return;
            if (string.IsNullOrEmpty(_currentPsetKey)) return;
            // Stores the text as typed, including an empty string. CollectPropertySets writes a
            // stored name as it is.
            _psetNames[_currentPsetKey] = txtPsetName.Text ?? string.Empty;
            PsetRaiseChanged();
        }

        private void txtPsetDescription_TextChanged(object sender, EventArgs e)
        {
            if (_psetPopulating) return;
            if (string.IsNullOrEmpty(_currentPsetKey)) return;
            // Stores the description as typed for the current key, including an empty string.
            _psetDescriptions[_currentPsetKey] = txtPsetDescription.Text ?? string.Empty;
            PsetRaiseChanged();
        }

        private void PsetAddPropertyRow(PsetPropertyItem item)
        {
            // Rows.Add returns the new row's index, which the styling below uses.
            int i = dgvProperties.Rows.Add(item.Var, item.Name, item.Type, item.Default);
            // A var that is not in the current pset's catalogue counts as custom. For a key
            // missing from PsetMap the catalogue is empty, so every row counts as custom.
            bool isCustom = !PsetGetCatalogueFor(_currentPsetKey).Any(c => c.Name == item.Var);
            if (isCustom)
            {
                // Custom rows are tinted orange-brown and keep every cell editable.
                dgvProperties.Rows[i].DefaultCellStyle.ForeColor = Color.FromArgb(180, 100, 0);
            }
            else
            {
                // Pset var and type are facts about the object's column, not choices
                // the user should make - make them read-only.
                dgvProperties.Rows[i].Cells["colVar"].ReadOnly = true;
                dgvProperties.Rows[i].Cells["colType"].ReadOnly = true;
            }
        }

        private void PsetSaveCurrentDgv()
        {
            // With no current key there is nothing to save to. The new list replaces the old one
            // instead of being edited in place.
            if (_currentPsetKey == null) return;
            // The new-row placeholder and rows with an empty Var are dropped. A null Type falls
            // back to "text", and the other fields fall back to "".
            _psetData[_currentPsetKey] = dgvProperties.Rows.Cast<DataGridViewRow>()
                .Where(r => !r.IsNewRow)
                .Select(r => new PsetPropertyItem
                {
                    Var = SafeCell(r, "colVar")?.ToString() ?? "",
                    Name = SafeCell(r, "pS_colName")?.ToString() ?? "",
                    Type = SafeCell(r, "colType")?.ToString() ?? "text",
                    Default = SafeCell(r, "colDefault")?.ToString() ?? "",
                })
                .Where(i => !string.IsNullOrEmpty(i.Var))
                .ToList();
            RefreshPsetTypeStyling();
        }

        private void PsetRefreshAvailableList()
        {
            // Matching is a case-insensitive substring test on the name. For example, "area"
            // matches "Net.Area".
            string filter = txtPsetFilter.Text.Trim().ToLower();
            lvAvailable.Items.Clear();
            var filtered = string.IsNullOrEmpty(filter)
                ? _psetAvailableFull
                : _psetAvailableFull.Where(c => c.Name.ToLower().Contains(filter)).ToList();
            foreach (var col in filtered)
            {
                // The Tag carries the ColumnDefinition that btnPsetAdd_Click reads back.
                var item = new ListViewItem(col.Name)
                {
                    Tag = col,
                };
                lvAvailable.Items.Add(item);
            }
        }

        private List<ColumnDefinition> PsetGetCatalogueFor(string psetKey)
        {
            // A null or empty key, or a key without a PsetMap entry, gets an empty catalogue.
            if (string.IsNullOrEmpty(psetKey)) return new List<ColumnDefinition>();
            if (!PsetMap.TryGetValue(psetKey, out var mapping)) return new List<ColumnDefinition>();

            var cat = GetCatalogueStatic(mapping.ReportColumn);
            // Keeps the report's columns whose names begin with one of the mapping's prefixes or
            // one of SharedPrefixes, using case-sensitive StartsWith.
            return cat.Where(c =>
                mapping.Prefixes.Any(p => c.Name.StartsWith(p)) ||
                SharedPrefixes.Any(p => c.Name.StartsWith(p))).ToList();
        }

        private static List<ColumnDefinition> GetCatalogueStatic(string reportKey)
        {
            // All Vertical variants share the full Vertical catalogue.
            if (reportKey == "Vertical.Cadastro" || reportKey == "Vertical.Total" ||
                reportKey == "Vertical" || reportKey == "Vertical.Aplicação" ||
                reportKey == "Vertical.Completa")
                return ReportCatalogue["Vertical"];

            // Any other report key uses its own catalogue entry, or an empty list when it has
            // none.
            if (ReportCatalogue.TryGetValue(reportKey, out var cols) && cols != null)
                return cols;

            return new List<ColumnDefinition>();
        }

        private void lvPsetType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Selection changes made while the grid is being filled are ignored.
            if (_psetPopulating) return;
            // The outgoing category's grid is saved before the key changes.
            if (_currentPsetKey != null) PsetSaveCurrentDgv();

            if (lvPsetType.SelectedItems.Count == 0)
            {
                btnPsetTypeRemove.Enabled = false;
                return;
            }

            _currentPsetKey = lvPsetType.SelectedItems[0].Text;
            // Remove is enabled only for custom categories.
            btnPsetTypeRemove.Enabled = IsCustomPsetKey(_currentPsetKey);
            PsetLoadType(_currentPsetKey);
        }

        /// <summary>
        /// The grid puts a fresh placeholder at the end once the user starts the new row, so the
        /// user's row is second to last. For example, 3 rows plus the placeholder make Count 5
        /// after the add, and the new row is index 3.
        /// </summary>
        private void DgvProperties_UserAddedRow(object sender, DataGridViewRowEventArgs e)
        {
            if (_psetPopulating) return;
            int newIdx = dgvProperties.Rows.Count - 2;
            if (newIdx < 0) return;

            // The defaults are written under the guard, so each cell write does not raise a
            // change, and one change is raised at the end.
            _psetPopulating = true;
            dgvProperties.Rows[newIdx].Cells["colVar"].Value = "";
            dgvProperties.Rows[newIdx].Cells["pS_colName"].Value = "";
            dgvProperties.Rows[newIdx].Cells["colType"].Value = "text";
            dgvProperties.Rows[newIdx].Cells["colDefault"].Value = "";
            // A row added by the user is custom, so it gets the same tint as custom rows in
            // PsetAddPropertyRow.
            dgvProperties.Rows[newIdx].DefaultCellStyle.ForeColor = Color.FromArgb(180, 100, 0);
            _psetPopulating = false;
            PsetRaiseChanged();
        }

        private void btnPsetUp_Click(object sender, EventArgs e)
        {
            if (dgvProperties.SelectedRows.Count == 0) return;
            int idx = dgvProperties.SelectedRows[0].Index;
            if (idx == 0) return;
            // The grid index is mapped to the saved-list index, because rows with an empty Var are
            // not in _psetData.
            int listIdx = PsetListIndexOf(idx);
            if (listIdx <= 0) return;

            // After the swap the grid is rebuilt from the list. Grid and list indexes then match,
            // so the row at listIdx - 1 is the moved one. For example, rows [A, empty, B] with B
            // selected give listIdx 1, the list becomes [B, A], and row 0 is selected.
            PsetSaveCurrentDgv();
            var list = _psetData[_currentPsetKey];
            var item = list[listIdx];
            list.RemoveAt(listIdx);
            list.Insert(listIdx - 1, item);
            PsetLoadType(_currentPsetKey);
            dgvProperties.Rows[listIdx - 1].Selected = true;
            PsetRaiseChanged();
        }

        private void btnPsetDown_Click(object sender, EventArgs e)
        {
            if (dgvProperties.SelectedRows.Count == 0) return;
            int idx = dgvProperties.SelectedRows[0].Index;
            // Count - 1 is the placeholder and Count - 2 is the last row, so neither can move
            // down.
            if (idx >= dgvProperties.Rows.Count - 2) return;
            int listIdx = PsetListIndexOf(idx);
            if (listIdx < 0) return;

            PsetSaveCurrentDgv();
            var list = _psetData[_currentPsetKey];
            // Checked again after the save, because dropped empty-Var rows can make the list
            // shorter than the grid.
            if (listIdx >= list.Count - 1) return;
            var item = list[listIdx];
            list.RemoveAt(listIdx);
            list.Insert(listIdx + 1, item);
            PsetLoadType(_currentPsetKey);
            dgvProperties.Rows[listIdx + 1].Selected = true;
            PsetRaiseChanged();
        }

        // Maps a grid row index to its index in the saved list (rows with an empty Var are not saved).
        private int PsetListIndexOf(int gridIdx)
        {
            var row = dgvProperties.Rows[gridIdx];
            // The placeholder and rows with an empty Var have no list position, so they map to -1.
            if (row.IsNewRow || string.IsNullOrEmpty(SafeCell(row, "colVar")?.ToString())) return -1;
            int n = 0;
            // Counts the earlier rows that will be saved. Their count is this row's position in
            // the saved list.
            for (int r = 0; r < gridIdx; r++)
                if (!dgvProperties.Rows[r].IsNewRow && !string.IsNullOrEmpty(SafeCell(dgvProperties.Rows[r], "colVar")?.ToString())) n++;
            return n;
        }

        /// <summary>
        /// Used by every pset edit, so changes made during population never reach OnTabDataChanged.
        /// </summary>
        private void PsetRaiseChanged() { if (_psetPopulating) return; OnTabDataChanged(); }

        // ── Layers (DataGridView interactions) ────────────────────────────────

        private void Dgv_VarCellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (_l_populating) return;
            if (e.RowIndex < 0) return;
            // Only edits to the Var column of a real row are handled here.
            if (l_dgv.Columns[e.ColumnIndex].Name != "Var") return;

            string selectedVar = l_dgv.Rows[e.RowIndex].Cells["Var"].Value?.ToString() ?? "";
            var layer = l_dgv.Rows[e.RowIndex].Tag as LayerEntry;
            if (layer == null) return;

            // The Tag's LayerEntry is updated before the catalogue lookup, so an unknown var is
            // still stored.
            layer.CapVar = selectedVar;
            if (string.IsNullOrEmpty(selectedVar)) return;

            // A matching catalogue entry copies its color, linetype ("Continuous" when missing),
            // description and plot flag. The name is filled only when it is empty, so a name the
            // user typed is kept.
            var template = LayerCatalogue.FirstOrDefault(c => c.CapVar == selectedVar);
            if (template == null)
            {
                l_RaiseChanged();
                return;
            }

            layer.ColorRaw = template.ColorRaw;
            layer.Linetype = template.Linetype ?? "Continuous";
            layer.Description = template.Description ?? "";
            layer.Plotable = template.Plotable;
            if (string.IsNullOrEmpty(layer.Name)) layer.Name = template.CapVar;

            // The cell writes run under the guard, so they do not re-enter this handler.
            _l_populating = true;
            l_dgv.Rows[e.RowIndex].Cells["l_Name"].Value = layer.Name;
            l_dgv.Rows[e.RowIndex].Cells["Description"].Value = layer.Description;
            l_dgv.Rows[e.RowIndex].Cells["Linetype"].Value = layer.Linetype;
            l_dgv.Rows[e.RowIndex].Cells["Plotable"].Value = layer.Plotable;
            RefreshRow(e.RowIndex, layer);
            _l_populating = false;
            l_RaiseChanged();
        }

        private void txtPsetFilter_TextChanged_1(object sender, EventArgs e) => PsetRefreshAvailableList();

        private void dgv_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            // Editing in dgvProperties is cancelled for every column whose name is not "colName".
            if (dgvProperties.Columns[e.ColumnIndex].Name != "colName") e.Cancel = true;
        }

        private void chkUseDefault_CheckedChanged(object sender, EventArgs e)
        {
            // Changes made while _r_loading is set are not reported.
            if (!_r_loading) r_RaiseChanged();
        }

        private void btnMigrate_Click(object sender, EventArgs e)
        {
            // The path is trimmed, and an empty path does nothing.
            string path = txtMigrateSource.Text.Trim();
            if (string.IsNullOrEmpty(path)) return;
            Info_MigrateRequested(path);
        }

        private void Dgv_CellValidating2(object sender, DataGridViewCellValidatingEventArgs e) { }

        private void Dgv_UserAddedRow(object sender, DataGridViewRowEventArgs e)
        {
            if (_l_populating) return;
            // As in the pset grid, the user's new row sits just above the fresh placeholder.
            int idx = l_dgv.Rows.Count - 2;
            if (idx < 0) return;

            // Each new layer gets a fresh GUID id, no color, the "Continuous" linetype and
            // plotting turned on.
            var entry = new LayerEntry
            {
                Id = Guid.NewGuid().ToString(),
                Name = "",
                ColorRaw = null,
                Linetype = "Continuous",
                Plotable = true,
                Description = "",
                CapVar = "",
            };

            _l_populating = true;
            // The Tag is set before RefreshRow, which receives the same entry.
            l_dgv.Rows[idx].Tag = entry;
            l_dgv.Rows[idx].Cells["l_Name"].Value = "";
            l_dgv.Rows[idx].Cells["Var"].Value = "";
            l_dgv.Rows[idx].Cells["Description"].Value = "";
            l_dgv.Rows[idx].Cells["Linetype"].Value = entry.Linetype;
            l_dgv.Rows[idx].Cells["Plotable"].Value = entry.Plotable;

            RefreshRow(idx, entry);
            _l_populating = false;

            // The editable entry is the row's Tag, not _allLayers - register it.
            _allLayers.Add(entry);

            l_RaiseChanged();
        }

        private void Dgv_UserDeletedRow(object sender, DataGridViewRowEventArgs e)
        {
            if (_l_populating) return;
            // Sync _allLayers from the remaining rows' Tags so a deleted row
            // is no longer written back on Save.
            _allLayers = l_dgv.Rows.Cast<DataGridViewRow>()
                .Where(r => !r.IsNewRow && r.Tag is LayerEntry)
                .Select(r => (LayerEntry)r.Tag)
                .ToList();
            l_RaiseChanged();
        }

        private void Dgv_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Grid data errors are swallowed instead of thrown, and nothing is shown to the user.
            e.ThrowException = false;
        }

        private void Dgv_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            if (l_dgv.CurrentCell == null) return;
            if (l_dgv.Columns[l_dgv.CurrentCell.ColumnIndex].Name != "Var") return;

            if (e.Control is ComboBox cmb)
            {
                // DropDownList limits the choice to the listed items. The leading blank item lets
                // the user clear the var.
                cmb.DropDownStyle = ComboBoxStyle.DropDownList;
                cmb.Items.Clear();
                cmb.Items.Add("");

                // Vars used by other rows are left out, so choosing through this editor gives each
                // CapVar to at most one row.
                var used = new HashSet<string>(
                    l_dgv.Rows.Cast<DataGridViewRow>()
                        .Where(r => !r.IsNewRow && r.Index != l_dgv.CurrentCell.RowIndex)
                        .Select(r => r.Cells["Var"].Value?.ToString() ?? "")
                        .Where(v => !string.IsNullOrEmpty(v)));

                foreach (var c in LayerCatalogue)
                    if (!used.Contains(c.CapVar)) cmb.Items.Add(c.CapVar);

                // The editing control is reused from one edit to the next. Removing before adding
                // keeps each handler attached once.
                cmb.Leave -= CmbVar_Leave;
                cmb.Leave += CmbVar_Leave;
                cmb.SelectionChangeCommitted -= CmbVar_SelectionChangeCommitted;
                cmb.SelectionChangeCommitted += CmbVar_SelectionChangeCommitted;
            }
        }

        private void btnOpenPsetManager_Click(object sender, EventArgs e)
        {
            // Without a style applier the user gets a status message instead of the manager.
            if (_styleApplier == null)
            {
                SetStatus("Pset manager isn't available in this host.", true);
                return;
            }
            _styleApplier.OpenPsetManager();
        }

        private void btnInstallPSets_Click(object sender, EventArgs e)
        {
            if (_styleApplier == null) return;
            // Saves first, using SaveAs when there is no file yet. If the form is still dirty
            // afterwards, for example because the save was cancelled, installation stops.
            if (string.IsNullOrEmpty(_currentFilePath)) SaveAs(); else Save();
            if (_isDirty) return;

            // Installs from the path that was just saved.
            _styleApplier.InstallPSets(_currentFilePath);
            SetStatus("PSets instalados no desenho.", false);
        }

        // Seed the Psets tab from the psets already defined in the open drawing —
        // the pset counterpart of "Layers from dwg". Psets whose name is already a
        // listed category, or a custom one already in this style, are skipped.
        private void btnPsetsFromDwg_Click(object sender, EventArgs e)
        {
            if (_style == null || _styleApplier == null) return;
            List<PropertySet> fromDwg = _styleApplier.ReadDwgPropertySets();
            // A null result means the reader is unavailable. An empty list means the drawing has
            // no definitions.
            if (fromDwg == null)
            {
                ElbeRelDialog.ShowOk("Reading pset definitions from the drawing requires Civil 3D.", "Not available", ElbeRelDialog.DialogType.Info);
                return;
            }
            if (fromDwg.Count == 0)
            {
                ElbeRelDialog.ShowOk("No property set definitions found in the current drawing.", "Nothing to add", ElbeRelDialog.DialogType.Info);
                return;
            }

            // Pending grid edits are stored before the category list changes.
            PsetSaveCurrentDgv();

            var added = new List<string>();
            var skipped = new List<string>();
            foreach (PropertySet ps in fromDwg)
            {
                // The pset's Name becomes its key. Nameless psets are skipped and are not listed
                // as skipped.
                string key = ps.Name ?? "";
                if (key.Length == 0) continue;
                // Besides keys and listed names, stored display names are checked
                // case-insensitively, so a renamed category also blocks the import.
                bool exists = _psetData.ContainsKey(key) || NameExistsCaseInsensitive(key) ||
                              _psetNames.Values.Any(n => string.Equals(n, key, StringComparison.OrdinalIgnoreCase));
                if (exists) { skipped.Add(key); continue; }

                // An empty Var falls back to the property's Name, and a missing Type becomes
                // "text".
                _psetData[key] = (ps.Properties ?? new List<PropertySetItem>())
                    .Select(p => new PsetPropertyItem
                    {
                        Var = string.IsNullOrEmpty(p.Var) ? (p.Name ?? "") : p.Var,
                        Name = p.Name ?? "",
                        Type = p.Type ?? "text",
                        Default = p.Default ?? "",
                    }).ToList();
                _psetNames[key] = key;
                if (!string.IsNullOrEmpty(ps.Description)) _psetDescriptions[key] = ps.Description;
                lvPsetType.Items.Add(new ListViewItem(key));
                added.Add(key);
            }
            RefreshPsetTypeStyling();

            if (added.Count > 0)
            {
                // Selecting the first added pset loads it through lvPsetType_SelectedIndexChanged.
                foreach (ListViewItem li in lvPsetType.Items)
                    li.Selected = string.Equals(li.Text, added[0], StringComparison.Ordinal);
                PsetRaiseChanged();
            }

            string msg = $"Added {added.Count} pset(s) from the drawing.";
            if (skipped.Count > 0)
                msg += "\n\nSkipped (name already in the style):\n  " + string.Join("\n  ", skipped);
            ElbeRelDialog.ShowOk(msg, "Psets from dwg", ElbeRelDialog.DialogType.Info);
        }

        // ── Raw JSON tab ──────────────────────────────────────────────────────

        private void InitRawJsonTab()
        {
            // Selecting runs before Selected. Calling this method twice would subscribe each
            // handler twice.
            tabMain.Selecting += TabMain_Selecting_RawJson;
            tabMain.Selected += TabMain_Selected_RawJson;
        }
    }
}
