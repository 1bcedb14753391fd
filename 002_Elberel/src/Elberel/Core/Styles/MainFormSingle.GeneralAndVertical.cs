/*
 * Moves one CapStyle between the settings controls and the style object for three tabs: general
 * settings, vertical style and vertical attributes. Each tab has a Populate method that fills its
 * controls from the style, a Collect method that writes them back, and a Validate method that
 * marks bad fields with a MistyRose background and an error label, then returns false. Change
 * handlers clear a field's error marker when it is edited and report the edit through
 * OnTabDataChanged. Both vertical Collect methods write PlacaAttributeHeight from different text
 * boxes, so the one called last decides the stored value.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace ElbeRel.Core.Styles
{
    public partial class MainFormSingle
    {
        // ------------------------------------------------------------------ Geral
        public void PopulateGeral(CapStyle style)
        {
            // Choices are added only while the split combo is still empty, so calling this again
            // does not duplicate them. The group and numbering combos are filled in the same step,
            // so only the split combo is checked.
            if (cmbSheetSplit.Items.Count == 0)
            {
                cmbSheetSplit.Items.AddRange(new object[] { "none", "bottom", "double", "upper" });
                cmbSheetGroup.Items.AddRange(new object[] { "none", "custom", "byAlignment" });
                cmbSheetNumbering.Items.AddRange(new object[] { "global", "withinGroup" });
            }
            // Null style values fall back to these defaults, so a style without them shows
            // "Comma", "meters", "millimeters" and a gap of "0" instead of blank fields.
            txtKmFormat.Text = style.KmFormat ?? "";
            cmbDecimalSeparator.Text = style.DecimalSeparator ?? "Comma";
            // CTB files are shown joined by ';', the same separator CollectGeral splits on, so a
            // round trip keeps the list.
            txtCtbFiles.Text = style.CtbFiles != null ? string.Join(";", style.CtbFiles) : "";

            cmbModelspaceUnits.Text = style.FormatoModelspaceUnits ?? "meters";
            cmbPaperspaceUnits.Text = style.FormatoPaperspaceUnits ?? "millimeters";
            txtVpGap.Text = style.FormatoVpGapBetween ?? "0";
            txtScaleDefault.Text = style.FormatoScaleDefault ?? "";

            // Sheets
            chkMultipleTitleFrames.Checked = style.MultipleTitleFramesPerLayout == "true";
            // Flags are stored as strings, and only an exact lowercase "true" checks a box, so
            // "True" or null shows unchecked.
            chkUseMcinModel.Checked = style.SheetUseMcinModel == "true";
            chkUseMcinPaper.Checked = style.SheetUseMcinPaper == "true";
            chkUseWipeOuts.Checked = style.SheetUseWipeOuts == "true";
            chkUseMatchlinesModel.Checked = style.SheetUseMatchlinesModel == "true";
            chkUseMatchlinesPaper.Checked = style.SheetUseMatchlinesPaper == "true";

            // g_SetCombo selects the first item for a value not in the list. A stored SheetSplit
            // of "top" would show as "none", and CollectGeral would then write "none" back.
            g_SetCombo(cmbSheetSplit, style.SheetSplit ?? "none");
            g_SetCombo(cmbSheetGroup, style.SheetGroup ?? "none");
            g_SetCombo(cmbSheetNumbering, style.SheetNumbering ?? "global");

            // Scales are shown comma-joined, so [500, 1000] becomes "500,1000", matching the comma
            // split in CollectGeral.
            txtUsualScales.Text = style.SheetUsualScales != null
                ? string.Join(",", style.SheetUsualScales)
                : "";

            // Disciplines
            dgvDisciplines.Rows.Clear();
            if (style.SheetDisciplines != null)
            {
                foreach (var disc in style.SheetDisciplines)
                {
                    // Cells are filled by position, name first and suffix second, while
                    // CollectGeral reads them by column name. Column order and column names must
                    // therefore stay in step.
                    dgvDisciplines.Rows.Add(disc.Name, disc.Suffix);
                }
            }
        }


        public void CollectGeral(CapStyle style)
        {
            // Text values are trimmed on the way back; the three sheet combo texts below are taken
            // as they are.
            style.KmFormat = txtKmFormat.Text.Trim();
            style.DecimalSeparator = cmbDecimalSeparator.Text.Trim();
            // The split drops empty pieces but not blank ones. "a.ctb; ;b.ctb" gives "a.ctb", ""
            // and "b.ctb", because the middle piece is trimmed only after the split.
            style.CtbFiles = txtCtbFiles.Text
                .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Trim()).ToList();

            style.FormatoModelspaceUnits = cmbModelspaceUnits.Text.Trim();
            style.FormatoPaperspaceUnits = cmbPaperspaceUnits.Text.Trim();
            style.FormatoVpGapBetween = txtVpGap.Text.Trim();
            style.FormatoScaleDefault = txtScaleDefault.Text.Trim();

            // Checkboxes are written back as the strings "true" and "false", the same forms
            // PopulateGeral compares with.
            style.MultipleTitleFramesPerLayout = chkMultipleTitleFrames.Checked ? "true" : "false";
            style.SheetUseMcinModel = chkUseMcinModel.Checked ? "true" : "false";
            style.SheetUseMcinPaper = chkUseMcinPaper.Checked ? "true" : "false";
            style.SheetUseWipeOuts = chkUseWipeOuts.Checked ? "true" : "false";
            style.SheetUseMatchlinesModel = chkUseMatchlinesModel.Checked ? "true" : "false";
            style.SheetUseMatchlinesPaper = chkUseMatchlinesPaper.Checked ? "true" : "false";

            style.SheetSplit = cmbSheetSplit.Text;
            style.SheetGroup = cmbSheetGroup.Text;
            style.SheetNumbering = cmbSheetNumbering.Text;

            // Any piece that fails to parse or is not positive is dropped, so "500, x, -2, 1000"
            // gives [500, 1000]. Duplicates and order are kept.
            style.SheetUsualScales = txtUsualScales.Text
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => { int.TryParse(x.Trim(), out int v); return v; })
                .Where(v => v > 0).ToList();

            // The placeholder new row is skipped, and rows with a blank name are dropped, so a
            // suffix without a name is lost. The grid's row order becomes the list order.
            style.SheetDisciplines = dgvDisciplines.Rows
                .Cast<DataGridViewRow>()
                .Where(r => !r.IsNewRow)
                .Select(r => new SheetDiscipline
                {
                    Name = SafeCell(r, "disName")?.ToString() ?? "",
                    Suffix = SafeCell(r, "Suffix")?.ToString() ?? ""
                })
                .Where(d => !string.IsNullOrWhiteSpace(d.Name))
                .ToList();
        }

        /// <summary>
        /// Runs all three checks even after a failure, so every bad field is marked at once, and
        /// clears the marker on each field that passes.
        /// </summary>
        public bool ValidateGeral()
        {
            bool valid = true;

            // The km format must be digits, '+', then digits, with nothing else. "0+000" and
            // "12+5" pass, while an empty box or "0+" fails, so this field is required.
            if (!System.Text.RegularExpressions.Regex.IsMatch(
                    txtKmFormat.Text.Trim(), @"^\d+\+\d+$"))
            {
                lblKmFormatError.Text = "Must match pattern 0+000.";
                lblKmFormatError.Visible = true;
                txtKmFormat.BackColor = System.Drawing.Color.MistyRose;
                valid = false;
            }
            else
            {
                lblKmFormatError.Visible = false;
                txtKmFormat.BackColor = System.Drawing.SystemColors.Window;
            }

            // An empty scale is allowed; otherwise it must be digits, ':', then digits, as in
            // "1:1000". The empty test uses the untrimmed text, so a box holding only spaces
            // counts as filled and then fails the pattern.
            if (!string.IsNullOrEmpty(txtScaleDefault.Text) &&
                !System.Text.RegularExpressions.Regex.IsMatch(
                    txtScaleDefault.Text.Trim(), @"^\d+:\d+$"))
            {
                lblScaleDefaultError.Text = "Must match pattern 1:1000.";
                lblScaleDefaultError.Visible = true;
                txtScaleDefault.BackColor = System.Drawing.Color.MistyRose;
                valid = false;
            }
            else
            {
                lblScaleDefaultError.Visible = false;
                txtScaleDefault.BackColor = System.Drawing.SystemColors.Window;
            }

            // An empty gap is allowed; otherwise it must parse as a double in the current culture
            // and be zero or more. "-1" and "abc" fail, and a box of only spaces fails as well.
            if (!string.IsNullOrEmpty(txtVpGap.Text) &&
                (!double.TryParse(txtVpGap.Text.Trim(), out double gap) || gap < 0))
            {
                lblVpGapError.Text = "Must be a non-negative number.";
                lblVpGapError.Visible = true;
                txtVpGap.BackColor = System.Drawing.Color.MistyRose;
                valid = false;
            }
            else
            {
                lblVpGapError.Visible = false;
                txtVpGap.BackColor = System.Drawing.SystemColors.Window;
            }

            return valid;
        }

        // ---- change handlers
        private void txtKmFormat_TextChanged(object sender, EventArgs e)
        {
            // Editing a field hides its error marker at once; the next validation run decides
            // whether the marker returns.
            lblKmFormatError.Visible = false;
            txtKmFormat.BackColor = System.Drawing.SystemColors.Window;
            g_RaiseChanged();
        }

        private void txtScaleDefault_TextChanged(object sender, EventArgs e)
        {
            lblScaleDefaultError.Visible = false;
            txtScaleDefault.BackColor = System.Drawing.SystemColors.Window;
            g_RaiseChanged();
        }

        private void txtVpGap_TextChanged(object sender, EventArgs e)
        {
            lblVpGapError.Visible = false;
            txtVpGap.BackColor = System.Drawing.SystemColors.Window;
            g_RaiseChanged();
        }

        /// <summary>
        /// Each of these passes its control's change to OnTabDataChanged, with no work specific to
        /// the field.
        /// </summary>
        private void txtLinetypeFile_TextChanged(object sender, EventArgs e) => g_RaiseChanged();
        private void txtCtbFiles_TextChanged(object sender, EventArgs e) => g_RaiseChanged();
        private void txtUsualScales_TextChanged(object sender, EventArgs e) => g_RaiseChanged();
        private void cmbDecimalSeparator_SelectedIndexChanged(object sender, EventArgs e) => g_RaiseChanged();
        private void cmbModelspaceUnits_SelectedIndexChanged(object sender, EventArgs e) => g_RaiseChanged();
        private void cmbPaperspaceUnits_SelectedIndexChanged(object sender, EventArgs e) => g_RaiseChanged();
        private void cmbSheetSplit_SelectedIndexChanged(object sender, EventArgs e) => g_RaiseChanged();
        private void cmbSheetGroup_SelectedIndexChanged(object sender, EventArgs e) => g_RaiseChanged();
        private void cmbSheetNumbering_SelectedIndexChanged(object sender, EventArgs e) => g_RaiseChanged();
        private void chkMultipleTitleFrames_CheckedChanged(object sender, EventArgs e) => g_RaiseChanged();
        private void chkUseMcinModel_CheckedChanged(object sender, EventArgs e) => g_RaiseChanged();
        private void chkUseMcinPaper_CheckedChanged(object sender, EventArgs e) => g_RaiseChanged();
        private void chkUseWipeOuts_CheckedChanged(object sender, EventArgs e) => g_RaiseChanged();
        private void chkUseMatchlinesModel_CheckedChanged(object sender, EventArgs e) => g_RaiseChanged();
        private void chkUseMatchlinesPaper_CheckedChanged(object sender, EventArgs e) => g_RaiseChanged();
        private void dgvDisciplines_CellValueChanged(object sender, DataGridViewCellEventArgs e) => g_RaiseChanged();
        private void dgvDisciplines_UserAddedRow(object sender, DataGridViewRowEventArgs e) => g_RaiseChanged();
        private void dgvDisciplines_UserDeletedRow(object sender, DataGridViewRowEventArgs e) => g_RaiseChanged();

        // ---- helpers
        private static void g_SetCombo(ComboBox cmb, string value)
        {
            // With no items there is nothing to select, so the combo is left as it is; a value not
            // in the list selects the first item.
            if (cmb.Items.Count == 0) return;
            int idx = cmb.Items.IndexOf(value);
            cmb.SelectedIndex = idx >= 0 ? idx : 0;
        }

        private void g_RaiseChanged() => OnTabDataChanged();

        /// <summary>
        /// These pass on to the handlers above, so either handler name gives the same behaviour.
        /// </summary>
        private void txtCtbFiles_TextChanged_1(object sender, EventArgs e) => txtCtbFiles_TextChanged(sender, e);

        private void cmbDecimalSeparator_SelectedIndexChanged_1(object sender, EventArgs e) => cmbDecimalSeparator_SelectedIndexChanged(sender, e);

        private void txtKmFormat_TextChanged_1(object sender, EventArgs e) => txtKmFormat_TextChanged(sender, e);

        // The Geral controls the designer leaves unwired.
        private void WireGeralHandlers()
        {
            // Call this only once: each += adds another subscription, so a second call would
            // report every change twice.
            txtScaleDefault.TextChanged += txtScaleDefault_TextChanged;
            txtVpGap.TextChanged += txtVpGap_TextChanged;
            txtUsualScales.TextChanged += txtUsualScales_TextChanged;
            cmbModelspaceUnits.SelectedIndexChanged += cmbModelspaceUnits_SelectedIndexChanged;
            cmbPaperspaceUnits.SelectedIndexChanged += cmbPaperspaceUnits_SelectedIndexChanged;
            cmbSheetSplit.SelectedIndexChanged += cmbSheetSplit_SelectedIndexChanged;
            cmbSheetGroup.SelectedIndexChanged += cmbSheetGroup_SelectedIndexChanged;
            cmbSheetNumbering.SelectedIndexChanged += cmbSheetNumbering_SelectedIndexChanged;
            chkMultipleTitleFrames.CheckedChanged += chkMultipleTitleFrames_CheckedChanged;
            chkUseMcinModel.CheckedChanged += chkUseMcinModel_CheckedChanged;
            chkUseMcinPaper.CheckedChanged += chkUseMcinPaper_CheckedChanged;
            chkUseWipeOuts.CheckedChanged += chkUseWipeOuts_CheckedChanged;
            chkUseMatchlinesModel.CheckedChanged += chkUseMatchlinesModel_CheckedChanged;
            chkUseMatchlinesPaper.CheckedChanged += chkUseMatchlinesPaper_CheckedChanged;
            dgvDisciplines.CellValueChanged += dgvDisciplines_CellValueChanged;
            dgvDisciplines.UserAddedRow += dgvDisciplines_UserAddedRow;
            dgvDisciplines.UserDeletedRow += dgvDisciplines_UserDeletedRow;
        }

        private void txtLayerPrefix_TextChanged_1(object sender, EventArgs e)
        {

        }

        private void label2_Click(object sender, EventArgs e)
        {

        }

        // ------------------------------------------------------------------ Vertical
        //         — Estilo

        public void PopulateVerticalEstilo(CapStyle style)
        {
            // When DataTypes is null, the style and remove-position combos keep whatever items and
            // selection they already had.
            if (style.DataTypes != null)
            {
                // A list under "Placa.Estilo" replaces the combo's items. Without that list, only
                // the selection is set among the existing items, falling back to the first.
                if (style.DataTypes.TryGetValue("Placa.Estilo", out var estilos))
                    ReloadCombo(cmbPlacaEstilo, estilos.ToArray(), style.PlacaEstilo);
                else
                    vE_SetCombo(cmbPlacaEstilo, style.PlacaEstilo ?? "");

                if (style.DataTypes.TryGetValue("PosicaoPlacaRemover", out var removerList))
                    ReloadCombo(cmbPosicaoPlacaRemover, removerList.ToArray(), style.PosicaoPlacaRemover);
                else
                    vE_SetCombo(cmbPosicaoPlacaRemover, style.PosicaoPlacaRemover ?? "");
            }

            // The three action-style combos are always rebuilt from PlacaEstilos, and an empty or
            // unknown name selects the first item.
            ReloadCombo(cmbRemoverStyle, PlacaEstilos, style.PlacaRemoverStyle ?? "");
            ReloadCombo(cmbManterStyle, PlacaEstilos, style.PlacaManterStyle ?? "");
            ReloadCombo(cmbImplantarStyle, PlacaEstilos, style.PlacaImplantarStyle ?? "");

            vE_PopulateAcaoStyles(style);

            // ToString uses the current culture, which matches the double.TryParse calls used when
            // collecting and validating.
            txtPlacaAttributeHeight.Text = style.PlacaAttributeHeight.ToString();
        }

        /// <summary>
        /// Rebuilds the action-style grid from the PlacaAcaoStyles dictionary, one row per key and
        /// style, in the dictionary's enumeration order.
        /// </summary>
        private void vE_PopulateAcaoStyles(CapStyle style)
        {
            // The flag makes the grid's change handlers ignore events raised while the rows are
            // cleared and refilled. The finally block resets it even when the method returns early
            // on a null dictionary.
            _vE_populatingAcao = true;
            try
            {
                vE_dgvAcaoStyles.Rows.Clear();
                if (style.PlacaAcaoStyles == null) return;
                foreach (var kv in style.PlacaAcaoStyles)
                {
                    // Each stored style is added to the column's choices before its row is added,
                    // so the cell value is among the listed items.
                    if (!string.IsNullOrEmpty(kv.Value) && !vE_colAcaoStyle.Items.Contains(kv.Value))
                        vE_colAcaoStyle.Items.Add(kv.Value);
                    vE_dgvAcaoStyles.Rows.Add(kv.Key, kv.Value);
                }
            }
            finally { _vE_populatingAcao = false; }
        }


        public void CollectVerticalEstilo(CapStyle style)
        {
            // Combo texts are stored as shown, without trimming.
            style.PlacaEstilo = cmbPlacaEstilo.Text;
            style.PosicaoPlacaRemover = cmbPosicaoPlacaRemover.Text;
            style.PlacaRemoverStyle = cmbRemoverStyle.Text;
            style.PlacaManterStyle = cmbManterStyle.Text;
            style.PlacaImplantarStyle = cmbImplantarStyle.Text;

            var dict = new Dictionary<string, string>();
            foreach (DataGridViewRow row in vE_dgvAcaoStyles.Rows)
            {
                if (row.IsNewRow) continue;
                string key = (row.Cells[0].Value?.ToString() ?? "").Trim();
                string val = (row.Cells[1].Value?.ToString() ?? "").Trim();
                if (key.Length == 0) continue; // empty rows silently skipped
                // A later row with the same key overwrites an earlier one. Keys are compared
                // case-sensitively here, while vE_AcaoStylesError ignores case, so "Remover" and
                // "remover" would both be stored but fail validation.
                dict[key] = val;
            }
            // An empty grid stores null instead of an empty dictionary, and vE_PopulateAcaoStyles
            // treats null as no rows.
            style.PlacaAcaoStyles = dict.Count > 0 ? dict : null;

            // If the text does not parse, the previous PlacaAttributeHeight is kept.
            // CollectVerticalAtributos writes the same property from txtHeight.
            if (double.TryParse(txtPlacaAttributeHeight.Text.Trim(), out double ph))
                style.PlacaAttributeHeight = ph;
        }


        public bool ValidateVerticalEstilo()
        {
            bool valid = true;

            // The height must be a number above zero, so "0", "-3" and an empty box all fail.
            if (!double.TryParse(txtPlacaAttributeHeight.Text.Trim(), out double h) || h <= 0)
            {
                vE_lblHeightError.Text = "Must be a positive number.";
                vE_lblHeightError.Visible = true;
                txtPlacaAttributeHeight.BackColor = System.Drawing.Color.MistyRose;
                valid = false;
            }
            else
            {
                vE_lblHeightError.Visible = false;
                txtPlacaAttributeHeight.BackColor = System.Drawing.SystemColors.Window;
            }

            // The grid error label shows only for a non-null message; when the grid passes, its
            // text is reset to empty and it is hidden.
            string acaoErr = vE_AcaoStylesError();
            vE_lblAcaoError.Text = acaoErr ?? "";
            vE_lblAcaoError.Visible = acaoErr != null;
            if (acaoErr != null) valid = false;

            return valid;
        }

        /// <summary>
        /// Returns the first problem found, or null when all rows pass. For example, rows
        /// ("Remover", "S1") and ("remover", "S2") give the duplicated message for 'remover',
        /// because the set ignores case.
        /// </summary>
        private string vE_AcaoStylesError()
        {
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (DataGridViewRow row in vE_dgvAcaoStyles.Rows)
            {
                if (row.IsNewRow) continue;
                string key = (row.Cells[0].Value?.ToString() ?? "").Trim();
                string val = (row.Cells[1].Value?.ToString() ?? "").Trim();
                // A key without a style, or a style without a key, is an error. Row numbers in the
                // message are one-based.
                if (key.Length == 0 && val.Length == 0) continue; // fully empty: skip silently
                if (key.Length == 0) return $"Estilos por ação, row {row.Index + 1}: ação is required.";
                if (val.Length == 0) return $"Estilos por ação, ação '{key}': style is required.";
                if (!seen.Add(key)) return $"Estilos por ação: ação '{key}' is duplicated.";
            }
            return null;
        }


        // ---- change handlers
        private void cmbPlacaEstilo_SelectedIndexChanged(object sender, EventArgs e) => vE_RaiseChanged();
        private void cmbPosicaoPlacaRemover_SelectedIndexChanged(object sender, EventArgs e) => vE_RaiseChanged();
        private void cmbRemoverStyle_SelectedIndexChanged(object sender, EventArgs e) => vE_RaiseChanged();
        private void cmbManterStyle_SelectedIndexChanged(object sender, EventArgs e) => vE_RaiseChanged();
        private void cmbImplantarStyle_SelectedIndexChanged(object sender, EventArgs e) => vE_RaiseChanged();

        private void vE_dgvAcaoStyles_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Returns early while vE_PopulateAcaoStyles is rebuilding the grid, so filling it is
            // not reported as an edit.
            if (_vE_populatingAcao) return;
            vE_lblAcaoError.Visible = false;
            vE_RaiseChanged();
        }

        private void vE_dgvAcaoStyles_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            if (_vE_populatingAcao) return;
            vE_lblAcaoError.Visible = false;
            vE_RaiseChanged();
        }
        private void txtPlacaAttributeHeight_TextChanged(object sender, EventArgs e)
        {
            vE_lblHeightError.Visible = false;
            txtPlacaAttributeHeight.BackColor = System.Drawing.SystemColors.Window;
            vE_RaiseChanged();
        }

        // ---- helpers
        private static void vE_SetCombo(ComboBox cmb, string value)
        {
            // With no match and no items, the selection is left unchanged; otherwise an unknown
            // value selects the first item.
            int idx = cmb.Items.IndexOf(value);
            if (idx >= 0) cmb.SelectedIndex = idx;
            else if (cmb.Items.Count > 0) cmb.SelectedIndex = 0;
        }
        /// <summary>
        /// Replaces all items, then selects the given value or the first item. A null selection is
        /// treated as an empty name.
        /// </summary>
        private static void ReloadCombo(ComboBox cmb, string[] items, string selected)
        {
            cmb.Items.Clear();
            cmb.Items.AddRange(items);
            vE_SetCombo(cmb, selected ?? "");
        }
        private void vE_RaiseChanged() => OnTabDataChanged();
        private void cmbPlacaEstilo_SelectedIndexChanged_1(object sender, EventArgs e)
        {

        }

        private void cmbPosicaoPlacaRemover_SelectedIndexChanged_1(object sender, EventArgs e)
        {

        }

        private void cmbRemoverStyle_SelectedIndexChanged_1(object sender, EventArgs e)
        {

        }

        private void cmbManterStyle_SelectedIndexChanged_1(object sender, EventArgs e)
        {

        }

        private void txtPlacaAttributeHeight_TextChanged_1(object sender, EventArgs e)
        {

        }

        private void label1_Click(object sender, EventArgs e)
        {

        }
        //         — Atributos

        public void PopulateVerticalAtributos(CapStyle style)
        {
            // Visible attributes come first and invisible ones after, each in stored order, so the
            // boundary between the two parts equals the visible count.
            var combined = new List<PlacaAttribute>();
            if (style.PlacaAttributes != null)
                combined.AddRange(style.PlacaAttributes);

            if (style.PlacaAttributesInvisible != null)
            {
                foreach (var a in style.PlacaAttributesInvisible)
                {
                    // Sets IsInvisible on the style's own objects as they are added, so populating
                    // changes the style's invisible entries.
                    a.IsInvisible = true;
                    combined.Add(a);
                }
            }

            // lvUsing — all saved attributes (visible + invisible), in order
            vA_lvUsing.Items.Clear();
            foreach (var attr in combined)
                vA_lvUsing.Items.Add(MakeListItem(attr));

            // lvAvailable — full MasterCatalogue minus everything already used.
            vA_lvAvailable.Items.Clear();
            // Tags are matched exactly and case-sensitively, and any catalogue entry whose tag is
            // already used is left out of the available list.
            var usedTags = new HashSet<string>(combined.Select(a => a.Tag));

            foreach (var catalogue in MasterCatalogue)
            {
                if (usedTags.Contains(catalogue.Tag)) continue;
                vA_lvAvailable.Items.Add(MakeListItem(catalogue));
            }

            RefreshInvisibleFromCombo();
            // The combo is refreshed before the index is set, because the index is checked against
            // its item count. With 4 visible and 2 invisible attributes, index 4 is selected; if
            // the combo has 4 or fewer items, index 0 is chosen instead, which
            // CollectVerticalAtributos reads as all visible.
            int invisIdx = style.PlacaAttributes?.Count ?? 0;
            cmbInvisibleFrom.SelectedIndex =
                invisIdx < cmbInvisibleFrom.Items.Count ? invisIdx : 0;

            txtHeight.Text = style.PlacaAttributeHeight.ToString();
            RefreshIndices(vA_lvUsing);
            RefreshIndices(vA_lvAvailable);
            SortAvailable(vA_lvAvailable);
        }

        public void CollectVerticalAtributos(CapStyle style)
        {
            // Reads the attributes back from each item's Tag, in display order.
            var items = vA_lvUsing.Items
                .Cast<ListViewItem>()
                .Select(i => (PlacaAttribute)i.Tag)
                .ToList();

            // Index 0 means there is no invisible part; any other index n keeps the first n items
            // visible and the rest invisible. Six items with index 4 give 4 visible and 2
            // invisible. With nothing selected the index is -1, so Take returns none, Skip returns
            // all, and every item becomes invisible.
            int invisIdx = cmbInvisibleFrom.SelectedIndex;
            if (invisIdx == 0)
            {
                style.PlacaAttributes = items.ToList();
                style.PlacaAttributesInvisible = new List<PlacaAttribute>();
            }
            else
            {
                style.PlacaAttributes = items.Take(invisIdx).ToList();
                style.PlacaAttributesInvisible = items.Skip(invisIdx).ToList();
            }

            // An unparsable height leaves the previous PlacaAttributeHeight in place.
            if (double.TryParse(txtHeight.Text.Trim(), out double height))
                style.PlacaAttributeHeight = height;
        }

        public bool ValidateVerticalAtributos()
        {
            // Only the height is checked; text that does not parse, or a value of zero or below,
            // fails.
            if (!double.TryParse(txtHeight.Text.Trim(), out double h) || h <= 0)
            {
                vA_lblHeightError.Text = "Must be > 0";
                vA_lblHeightError.Visible = true;
                txtHeight.BackColor = System.Drawing.Color.MistyRose;
                return false;
            }
            vA_lblHeightError.Visible = false;
            txtHeight.BackColor = System.Drawing.SystemColors.Window;
            return true;
        }

        private void vA_btnAdd_Click(object sender, EventArgs e)
        {
            // Only the first selected available item moves per click, and the available list is
            // re-sorted afterwards.
            MoveSelected(vA_lvAvailable, vA_lvUsing);
            SortAvailable(vA_lvAvailable);
            RefreshInvisibleFromCombo();
            vA_RaiseChanged();
        }

        /// <summary>
        /// Sorts by the attribute tag, or by the item text when Tag holds no attribute, using the
        /// default culture-aware string order. The list is then rebuilt with the same item objects.
        /// </summary>
        private static void SortAvailable(ListView lv)
        {
            var sorted = lv.Items
                .Cast<ListViewItem>()
                .OrderBy(i => (i.Tag as PlacaAttribute)?.Tag ?? i.Text)
                .ToList();
            lv.Items.Clear();
            foreach (var item in sorted) lv.Items.Add(item);
        }

        private void vA_btnRemove_Click(object sender, EventArgs e)
        {
            MoveSelected(vA_lvUsing, vA_lvAvailable);
            // Remove custom (non-catalogue) items from available pool
            var toRemove = vA_lvAvailable.Items
                .Cast<ListViewItem>()
                .Where(i =>
                {
                    var attr = i.Tag as PlacaAttribute;
                    // Tag comparison is exact, so an item counts as custom when no catalogue entry
                    // has the identical tag. Removing a custom attribute therefore discards it.
                    return attr != null &&
                           !MasterCatalogue.Any(c => c.Tag == attr.Tag);
                })
                .ToList();
            foreach (var item in toRemove)
                vA_lvAvailable.Items.Remove(item);
            SortAvailable(vA_lvAvailable);
            RefreshInvisibleFromCombo();
            vA_RaiseChanged();
        }

        private void vA_btnUp_Click(object sender, EventArgs e)
        {
            // Reordering changes which attributes fall before the invisible-from index, so the
            // combo is refreshed after each move.
            MoveItemUp(vA_lvUsing);
            RefreshInvisibleFromCombo();
            vA_RaiseChanged();
        }

        private void vA_btnDown_Click(object sender, EventArgs e)
        {
            MoveItemDown(vA_lvUsing);
            RefreshInvisibleFromCombo();
            vA_RaiseChanged();
        }

        private void btnAddCustom_Click(object sender, EventArgs e)
        {
            // Tags are trimmed and upper-cased, so " dist " becomes "DIST"; the prompt is only
            // trimmed.
            string tag = txtCustomTag.Text.Trim().ToUpper();
            string prompt = txtCustomPrompt.Text.Trim();
            if (string.IsNullOrEmpty(tag))
            {
                MessageBox.Show("Tag is required for a custom attribute.",
                    "Validation", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Both lists are checked with exact comparison, so the upper-cased tag must not
            // already appear in either.
            bool duplInUsing = vA_lvUsing.Items.Cast<ListViewItem>()
                .Any(i => ((PlacaAttribute)i.Tag).Tag == tag);
            bool duplInAvail = vA_lvAvailable.Items.Cast<ListViewItem>()
                .Any(i => ((PlacaAttribute)i.Tag).Tag == tag);

            if (duplInUsing || duplInAvail)
            {
                MessageBox.Show($"Tag '{tag}' already exists.",
                    "Duplicate", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The new attribute goes to the end of the used list. MakeListItem colors it as custom
            // if its tag is not in MasterCatalogue.
            var custom = new PlacaAttribute { Tag = tag, Prompt = prompt };
            vA_lvUsing.Items.Add(MakeListItem(custom));
            txtCustomTag.Clear();
            txtCustomPrompt.Clear();
            RefreshInvisibleFromCombo();
            RefreshIndices(vA_lvUsing);
            vA_RaiseChanged();
        }

        private void cmbInvisibleFrom_SelectedIndexChanged(object sender, EventArgs e)
            => vA_RaiseChanged();
        private void txtHeight_TextChanged(object sender, EventArgs e)
        {
            vA_lblHeightError.Visible = false;
            txtHeight.BackColor = System.Drawing.SystemColors.Window;
            vA_RaiseChanged();
        }

        // ---- helpers
        private static ListViewItem MakeListItem(PlacaAttribute attr)
        {
            // The first column is left empty, and the attribute object is kept in Tag, which the
            // collect, sort and duplicate checks read back.
            var item = new ListViewItem(new[] { "", attr.Tag, attr.Prompt ?? "", attr.Label ?? "" });
            item.Tag = attr;
            bool isCustom = !MasterCatalogue.Any(a => a.Tag == attr.Tag);
            if (isCustom) item.ForeColor = CustomAttributeColor;
            return item;
        }

        private static void MoveSelected(ListView from, ListView to)
        {
            // Only the first selected item moves, and nothing happens when no item is selected.
            if (from.SelectedItems.Count == 0) return;
            var item = from.SelectedItems[0];
            from.Items.Remove(item);
            to.Items.Add(item);
            RefreshIndices(from);
            RefreshIndices(to);
        }

        private static void MoveItemUp(ListView lv)
        {
            if (lv.SelectedItems.Count == 0) return;
            var item = lv.SelectedItems[0];
            int idx = item.Index;
            // The top item cannot move up. After being reinserted one place higher, the item is
            // selected again, so repeated clicks keep moving it.
            if (idx == 0) return;
            lv.Items.RemoveAt(idx);
            lv.Items.Insert(idx - 1, item);
            item.Selected = true;
            RefreshIndices(lv);
        }

    }
}
