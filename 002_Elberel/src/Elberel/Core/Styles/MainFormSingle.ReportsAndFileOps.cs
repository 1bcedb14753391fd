/*
 * Drives the editor's Reports and Property Sets tabs, the file commands and the hand-off of a
 * style to the drawing. A loaded style lives in _style, with its on-disk path in _currentFilePath
 * and its unsaved state in _isDirty; opening, creating and loading from the cloud all reset these,
 * then call PopulateTabs, SetControlsEnabled and SetTitle in that order. Saving runs the reverse
 * path: raw JSON is flushed, CollectFromTabs copies the tab controls back into _style, the tab and
 * service validators run, and only then is the file written. Once saved, the style may be sent to
 * the drawing through _styleApplier, which sets _loadedToDwg so later saves re-apply it without
 * asking.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace ElbeRel.Core.Styles
{
    public partial class MainFormSingle : Form
    {
        // ═══════════════════════════════════════════════════════════════
        // Reports tab logic
        // ═══════════════════════════════════════════════════════════════

        private void LoadReport(string key)
        {
            // Raised before the lists are rebuilt and lowered on both exit paths, so other
            // handlers can tell these list changes come from loading.
            _r_loading = true;

            // An unknown key leaves the lists and detail panel as they were.
            if (!_reports.TryGetValue(key, out var def))
            {
                _r_loading = false;
                return;
            }

            // Clear info label and search filter
            lblColName.Text     = "";
            lblColDataType.Text = "";
            lblColLabel.Text    = "";
            lblColFormat.Text   = "";

            // Both lists are emptied before refilling, so items from the previously shown report
            // never carry over.
            r_lvUsing.Items.Clear();
            r_lvAvailable.Items.Clear();

            // Guard against null in case a .capstyle slot has no "columns" key.
            var inUse = new HashSet<string>(def.Columns ?? new List<string>());

            // Using list — order is significant, keep it
            int order = 0;
            // Each used column gets its position as an index, so the saved order can be rebuilt
            // from the list as shown.
            if (def.Columns != null)
                foreach (var colStr in def.Columns)
                    r_lvUsing.Items.Add(MakeUsingItem(colStr, order++));

            // Available list — alphabetical, exclude what is already in use
            var catalogue = GetCatalogueFor(key);
            // The catalogue minus the in-use names, sorted by name; a report using every catalogue
            // column leaves this list empty.
            var available = catalogue
                .Where(c => !inUse.Contains(c.Name))
                .OrderBy(c => c.Name)
                .ToList();
            // The unfiltered list is kept so the filter box can narrow it and restore it later
            // without asking the catalogue again.
            _availableFull = available;
            // The filter is cleared before the list is filled, so the new report starts with its
            // full available list.
            r_txtFilter.Clear();
            r_lvAvailable.Items.Clear();
            foreach (var col in available)
            {
                var item = new ListViewItem(col.Name);
                // The ColumnDefinition rides in the Tag so the selection handler can show its
                // type, label and format.
                item.Tag = col;
                r_lvAvailable.Items.Add(item);
            }

            // Detail panel
            txtTemplate.Text  = def.Template ?? "";
            // Clamps the start line to 1..9999 to fit the numeric box; a stored 0 shows as 1,
            // 12000 as 9999 and 25 stays 25.
            nudStartLine.Value = Math.Max(1, Math.Min(def.StartLine, 9999));

            _r_loading = false;
        }

        // A column is custom when the current report's catalogue does not know its name.
        private bool IsCustomColumn(string name)
        {
            // With no current report nothing counts as custom.
            if (_currentReportKey == null) return false;
            var catalogue = GetCatalogueFor(_currentReportKey);
            // The test is an exact, case-sensitive name match against the catalogue.
            return !catalogue.Any(c => c.Name == name);
        }

        // ─────────────────────────────────────────────────────────────
        // SaveCurrentReport — persist UI state into _reports[key]
        // ─────────────────────────────────────────────────────────────

        private void SaveCurrentReport(string key)
        {
            // Empty keys and keys missing from _reports are ignored, so nothing is saved for a
            // report that no longer exists.
            if (string.IsNullOrEmpty(key)) return;
            if (!_reports.TryGetValue(key, out var def)) return;

            // Columns are rebuilt in the on-screen order of the Using list; each name comes from
            // the item's Tag, or from its second column's text when the Tag is null.
            def.Columns = r_lvUsing.Items
                .Cast<ListViewItem>()
                .Select(i => i.Tag?.ToString() ?? i.SubItems[1].Text)
                .ToList();
            // The template is stored trimmed; the start line is copied as the whole-number value
            // of the numeric box.
            def.Template  = txtTemplate.Text.Trim();
            def.StartLine = (int)nudStartLine.Value;
        }

        // ── Renderer event ────────────────────────────────────────────────
        private void r_RaiseChanged() => OnTabDataChanged();

        // ─────────────────────────────────────────────────────────────
        // btnPreview_Click
        // ─────────────────────────────────────────────────────────────
        // Persists the current UI state, then hands the template + ordered
        // column list to the shared ReportPreviewService.

        private void btnPreview_Click(object sender, EventArgs e)
        {
            // Without a selected report there is nothing to preview, so the user is warned and
            // nothing is sent.
            if (cmbReport.SelectedItem == null)
            {
                MessageBox.Show(
                    "Please select a report first.",
                    "No report selected",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            // The current report's UI state is written into _reports first, so the preview below
            // reads the latest edits rather than the last-loaded values.
            if (!string.IsNullOrEmpty(_currentReportKey)) SaveCurrentReport(_currentReportKey);

            // The definition is read again by the combo's text, after the save above has updated
            // it.
            var key = cmbReport.SelectedItem.ToString();
            if (!_reports.TryGetValue(key, out var def)) return;

            // A null template becomes an empty string; for a relative name such as report.tpl the
            // result is that name inside _capstyleFolder, while a rooted path is passed on
            // unchanged.
            var template = def.Template ?? "";
            // Relative template names resolve against the capstyle/ folder,
            // not the drawing.
            if (!System.IO.Path.IsPathRooted(template) && !string.IsNullOrEmpty(_capstyleFolder))
                template = System.IO.Path.Combine(_capstyleFolder, template);

            // The service gets the resolved template, the start line, the ordered columns (an
            // empty list when none) and the capstyle folder.
            var result = _previewService.Preview(
                template,
                def.StartLine,
                def.Columns ?? new List<string>(),
                _capstyleFolder);

            // Success shows nothing here; on failure every error message is joined one per line
            // into a single warning box.
            if (!result.Success)
                MessageBox.Show(string.Join(Environment.NewLine, result.Errors),
                    "Preview failed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        // ── Available filter ──────────────────────────────────────────────

        private void r_txtFilter_TextChanged(object sender, EventArgs e)
        {
            // Matching is case-insensitive because both filter and names are lowercased;
            // surrounding spaces in the box are ignored.
            string filter = r_txtFilter.Text.Trim().ToLower();
            // Cleared and refilled on each keystroke from _availableFull, never from the list's
            // current contents.
            r_lvAvailable.Items.Clear();

            // An empty filter shows the whole stored list; otherwise a column matches when the
            // filter appears anywhere in its name or label, so "len" matches a column named
            // Length.
            var cols = string.IsNullOrEmpty(filter)
                ? _availableFull
                : _availableFull.Where(c =>
                    c.Name.ToLower().Contains(filter) ||
                    (c.Label ?? "").ToLower().Contains(filter)).ToList();

            foreach (var col in cols)
            {
                var li = new ListViewItem(col.Name);
                // The Tag is kept here too, so the detail labels still work on filtered items.
                li.Tag  = col;
                r_lvAvailable.Items.Add(li);
            }
        }

        private void lvAvailable_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Losing the selection blanks all four detail labels at once.
            if (r_lvAvailable.SelectedItems.Count == 0)
            {
                lblColName.Text = lblColDataType.Text = lblColLabel.Text = lblColFormat.Text = "";
                return;
            }
            var item = r_lvAvailable.SelectedItems[0];
            // Items carrying a ColumnDefinition show its fields; any other item is shown as
            // custom, with its text as the name.
            if (item.Tag is ColumnDefinition col)
            {
                lblColName.Text     = $"Name: {col.Name}";
                lblColDataType.Text = $"Type: {col.DataType}";
                lblColLabel.Text    = $"Label: {col.Label}";
                // The format label stays blank rather than showing an empty "Format:" line.
                lblColFormat.Text   = string.IsNullOrEmpty(col.Format) ? "" : $"Format: {col.Format}";
            }
            else // custom entry
            {
                lblColName.Text     = item.Text;
                lblColDataType.Text = "custom";
                lblColLabel.Text    = "";
                lblColFormat.Text   = "";
            }
        }

        private void r_txtFilter_KeyDown(object sender, KeyEventArgs e)
        {
            // Clearing the box raises TextChanged, which in turn refills the available list with
            // every column.
            if (e.KeyCode == Keys.Escape)
            {
                // Esc clears filter
                r_txtFilter.Clear();
            }
        }

        // ═══════════════════════════════════════════════════════════════
        // Main toolbar, file ops and drawing actions
        // ═══════════════════════════════════════════════════════════════

        private void btnOpen_Click(object sender, EventArgs e) => OpenFile();
        private void btnNew_Click(object sender, EventArgs e) => NewFile();

        private void btnApplyToDwg_Click(object sender, EventArgs e) => ApplyToDrawing();

        private void btnReset_Click(object sender, EventArgs e) => Reset();

        private void btnSaveAs_Click(object sender, EventArgs e) => SaveAs();

        private void btnSave_Click(object sender, EventArgs e) => Save();

        // ---- Update DWG environment meta + both consumers ------------------

        private void btnUpdateDwg_Click(object sender, EventArgs e) => SaveApplyAndUpdateDwg();

        // Save, then migrate the drawing's layers to the saved style.
        private void SaveApplyAndUpdateDwg()
        {
            // Needs both a style and a drawing link; without either the button does nothing.
            if (_style == null || _styleApplier == null) return;

            // Save first. Save() also offers to apply to the drawing when it isn't loaded into one.
            if (string.IsNullOrEmpty(_currentFilePath)) SaveAs(); else Save();
            // Save and SaveAs return nothing, so success is inferred: still dirty or still without
            // a path means the save was canceled or failed, and migration must not run on an
            // unsaved style.
            if (_isDirty || string.IsNullOrEmpty(_currentFilePath)) return;   // save canceled

            // Only a style already loaded into the drawing is migrated.
            if (!_loadedToDwg) return;

            // The migrate source box wins; fall back to the current file.
            string source = txtMigrateSource.Text.Trim();
            // An empty source box falls back to the file just saved, so migration always has a
            // source path.
            if (string.IsNullOrEmpty(source)) source = _currentFilePath;

            // Reached only after a successful save with the style loaded into the drawing; when
            // the save offered to apply and the user agreed, ApplyToDrawing set _loadedToDwg, so
            // migration also runs on that first save.
            _styleApplier.MigrateStyle(source);
            SetStatus($"Estilo aplicado e desenho atualizado em {_styleApplier.CurrentDrawingName}.");
        }

        private void btnLayerQa_Click(object sender, EventArgs e)
        {
            // Without a drawing link the QA has nothing to compare against, so it returns
            // silently.
            if (_styleApplier == null) return;
            if (_style == null)
            {
                SetStatus("Nenhum estilo carregado.", isError: true);
                return;
            }

            // UI edits are copied into _style first so the comparison reflects the screen, even
            // though nothing is saved.
            CollectFromTabs();
            SetStatus("Executando QA de camadas…");
            try
            {
                var drawing = _styleApplier.ReadDrawingLayers();
                var issues = new LayerQaService().Compare(_style, drawing);

                // The results dialog is modal and disposed when closed; the status summary is
                // written only after the user closes it.
                using (var dialog = new Forms.LayerQaResultsDialog(issues))
                    dialog.ShowDialog(this);

                // Any severity that is neither Error nor Warning is counted as info, so the three
                // counts always add up to the number of issues.
                int err = 0, warn = 0, info = 0;
                foreach (var x in issues)
                {
                    if (x.Severity == LayerQaService.Severity.Error) err++;
                    else if (x.Severity == LayerQaService.Severity.Warning) warn++;
                    else info++;
                }
                SetStatus($"QA de camadas — {err} erro(s), {warn} aviso(s), {info} info.");
            }
            catch (Exception ex)
            {
                // Any failure while reading layers or comparing is reported in the status bar with
                // the exception's type name instead of propagating.
                SetStatus("QA de camadas falhou — " + ex.GetType().Name + ": " + ex.Message, isError: true);
            }
        }

        private void btnSaveInCloud_Click(object sender, EventArgs e)
        {
            if (_style == null) return;
            string targetScope = CloudScope;
            // The public "elberel" scope only accepts writes in dev mode; other scopes continue.
            if (targetScope == "elberel" && !DevModeDesktop.IsDev)
            {
                SetStatus("Public ElbeRel styles are read-only. Switch to \"User's\" to save your own.", isError: true);
                return;
            }
            // Tabs are collected and validated before the name is read, so the name typed in the
            // UI is the one checked.
            CollectFromTabs();
            if (!ValidateTabs()) return;

            string name = _style.Name?.Trim();
            if (string.IsNullOrEmpty(name))
            {
                SetStatus("Style must have a name before saving to cloud.", isError: true);
                return;
            }

            // Check for name conflict — name lists now live in CloudFileTree.
            bool nameExists = _onlineFull.Any(n =>
                string.Equals(n, name, StringComparison.OrdinalIgnoreCase));

            if (nameExists)
            {
                bool overwrite = ElbeRelDialog.ShowYesNo(
                    "'" + name + "' already exists in cloud. Overwrite?",
                    ElbeRel.Resources.Constants.Message,
                    ElbeRelDialog.DialogType.Warning);
                if (!overwrite) return;
            }

            // The style is serialized here, and the JSON string is what goes to the cloud.
            string json     = _service.SerializeToJson(_style);
            var    result   = _onlineService.SaveToCloud(name, json, targetScope);
            if (!result.Success)
            {
                ShowErrors("Could not save to cloud", result.Errors);
                return;
            }

            // The second argument is the isError flag, so this is shown as a normal message.
            SetStatus("'" + name + "' saved to cloud.", false);
            // Refresh the tree so the new entry shows up immediately.
            btnRefresh_Click(null, null);
        }

        private void Info_LoadOnlineRequested(string name)
        {
            // Unsaved edits are only discarded after confirmation; declining keeps the current
            // style.
            if (_isDirty && !ConfirmDiscard(ElbeRel.Resources.Strings.openAnotherFile)) return;

            // The wait cursor covers only the load call and is restored before any error dialog
            // appears.
            Cursor = Cursors.WaitCursor;
            var result = _onlineService.LoadByName(name, _service,
                Server.GetAtributLocalizacao);
            Cursor = Cursors.Default;

            // A failed load leaves the current style, path and dirty state untouched.
            if (!result.Success)
            {
                ShowErrors("Could not load '" + name + "'", result.Errors);
                return;
            }

            _style           = result.Value;
            // With no file path, a later Save routes to SaveAs, which proposes the online name as
            // the file name.
            _currentFilePath = null;
            _isDirty         = false;
            PopulateTabs();
            SetControlsEnabled(true);
            SetTitle();
            SetStatus("Online style '" + name + "' loaded — save to keep a local copy.", false);
            // Keep online name as context for potential "save to cloud" or "save as"
            _loadedFromOnlineName = name;
        }

        // One-click apply from the cloud tree's right-click menu — the fast path
        // for users who just want a cloud style on their drawing.
        private void Info_ApplyOnlineRequested(string name)
        {
            if (_styleApplier == null) return;
            // Passes the cloud name straight to the applier without loading it into the editor or
            // touching _loadedToDwg.
            _styleApplier.ApplyStyleToDrawing(name);
        }

        private void Info_MigrateRequested(string source)
        {
            if (_styleApplier == null) return;
            // The same save-first sequence as SaveApplyAndUpdateDwg, but the migration here does
            // not require the style to be loaded into the drawing.
            if (string.IsNullOrEmpty(_currentFilePath)) SaveAs(); else Save();
            // Still dirty or still unnamed means the save did not happen, so nothing is migrated.
            if (_isDirty || string.IsNullOrEmpty(_currentFilePath)) return;   // save was canceled
            _styleApplier.MigrateStyle(source);
        }

        // ---- UI helpers ----------------------------------------------

        private void SetTitle()
        {
            // For example, a dirty style saved at a path ending in roads.capstyle gives "CapStyle
            // Editor — roads.capstyle *".
            string file = string.IsNullOrEmpty(_currentFilePath)
                ? "No file"
                : Path.GetFileName(_currentFilePath);
            string dirty = _isDirty ? " *" : "";
            Text = $"CapStyle Editor — {file}{dirty}";
        }

        private void SetControlsEnabled(bool enabled)
        {
            btnSave.Enabled       = enabled;
            btnSaveAs.Enabled     = enabled;
            btnReset.Enabled      = enabled;
            // Drawing-related buttons also need a drawing link, so they stay disabled when the
            // editor runs without one.
            btnApplyToDwg.Enabled = enabled && _styleApplier != null;
            btnUpdateDwg.Enabled  = enabled && _styleApplier != null;
            btnSaveInCloud.Enabled = enabled;
            btnPsetTypeAdd.Enabled = enabled;
            // Remove stays disabled until the user picks a PSet. A disabled button
            // immediately after populate is correct — user must select before removing.
            if (!enabled) btnPsetTypeRemove.Enabled = false;
            btnOpenPsetManager.Enabled = enabled && _styleApplier != null;
            btnInstallPSets.Enabled = enabled && _styleApplier != null;
            btnPsetsFromDwg.Enabled = enabled && _styleApplier != null;
            btnLayerQa.Enabled          = enabled && _styleApplier != null;
        }

        private void SetStatus(string message, bool isError = false)
        {
            lblStatus.Text      = message;
            // Errors are dark red, everything else gray.
            lblStatus.ForeColor = isError ? Color.DarkRed : Color.Gray;
        }

        private void OnTabDataChanged()
        {
            // Change events fired while tabs are being filled are ignored, so loading a style
            // never marks it dirty.
            if (_populating) return;
            if (_style == null) return;
            _isDirty = true;
            SetTitle();
            // The title and status follow the dirty flag at once, so the asterisk appears with the
            // first edit.
            SetStatus("Unsaved changes.", isError: false);
        }

        // ---- File ops ------------------------------------------------

        private void OpenFile()
        {
            // Declining the discard prompt cancels the open entirely.
            if (_isDirty && !ConfirmDiscard(ElbeRel.Resources.Strings.openAnotherFile))
                return;

            // A DWG always knows its own style — prefer what it recorded over a file dialog.
            string recorded = _styleApplier?.ReadDwgConfigItem("elberel.dwg.style");
            // The recorded style is offered only when it looks like a path, exists on disk and is
            // not the file already open (compared ignoring case).
            if (LooksLikeStylePath(recorded)
                && File.Exists(recorded)
                && !string.Equals(recorded, _currentFilePath, StringComparison.OrdinalIgnoreCase))
            {
                var choice = MessageBox.Show(
                    "This drawing references a style file:\n\n" + recorded + "\n\nOpen this style?",
                    "Style recorded in DWG",
                    MessageBoxButtons.YesNoCancel,
                    MessageBoxIcon.Question);
                // Cancel stops the whole open; Yes loads the recorded file; No goes on to the file
                // dialog.
                if (choice == DialogResult.Cancel) return;
                if (choice == DialogResult.Yes) { LoadFile(recorded); return; }
                // No → fall through to the manual dialog.
            }

            using (var dialog = new OpenFileDialog
            {
                Title  = "Open CapStyle file",
                Filter = "CapStyle files (*.capstyle)|*.capstyle|JSON files (*.json)|*.json|All files (*.*)|*.*"
            })
            {
                // A dismissed dialog leaves the current style as it is.
                if (dialog.ShowDialog() != DialogResult.OK) return;
                LoadFile(dialog.FileName);
            }
        }

        /// <summary>
        /// A value counts as a path when it contains a slash or backslash or ends in .capstyle in
        /// any case; "style.capstyle" passes, while a bare "Default" or a blank string does not.
        /// </summary>
        private static bool LooksLikeStylePath(string s)
        {
            if (string.IsNullOrWhiteSpace(s)) return false;
            return s.IndexOfAny(new[] { '\\', '/' }) >= 0 || s.EndsWith(".capstyle", StringComparison.OrdinalIgnoreCase);
        }

        private void LoadFile(string filePath)
        {
            // On failure the errors are shown and all editor state is left as it was.
            var result = _service.Load(filePath);
            if (!result.Success) { ShowErrors("Could not load file", result.Errors); return; }

            // File ops detach from any previously loaded DWG.
            _loadedToDwg     = false;
            _style           = result.Value;
            _currentFilePath = filePath;
            _loadedFromOnlineName = null;   // going local now; online context ends
            _isDirty         = false;
            // The order matters: tabs are filled from the new _style before controls are enabled
            // and the title reflects the path.
            PopulateTabs();
            SetControlsEnabled(true);
            SetTitle();
            SetStatus("Loaded: " + filePath);
        }

        private void Save()
        {
            if (_style == null) return;

            // Without a path there is nowhere to write, so Save becomes SaveAs.
            if (string.IsNullOrEmpty(_currentFilePath))
            {
                SaveAs();
                return;
            }

            // Order matters: raw JSON is flushed first, then the tabs are collected into _style,
            // then the tab checks and the service check run, and the file is written only when all
            // of them pass.
            if (!FlushRawJsonIfActive()) return;   // bad raw JSON blocks the save
            CollectFromTabs();
            if (!ValidateTabs()) return;
            if (!ValidateStyleData()) return;

            var result = _service.Save(_style, _currentFilePath);
            if (!result.Success) { ShowErrors("Could not save file", result.Errors); return; }

            // Cleared only after a successful write; callers check this flag to tell whether the
            // save went through.
            _isDirty = false;
            SetTitle();
            SetStatus("Saved: " + _currentFilePath);
            // A style not yet in the drawing is offered for applying; one already loaded is
            // re-applied silently so the drawing follows the saved file.
            if (_styleApplier != null && !_loadedToDwg)
            {
                string _msg = "Estilo salvo. Deseja aplicá-lo ao desenho atual agora?";
                bool _opt = ElbeRelDialog.ShowYesNo(_msg);
                if (_opt) ApplyToDrawing(silent: true);
            }
            else if (_loadedToDwg && _styleApplier != null)
            {
                ApplyToDrawing(silent: true);
            }
        }

        private bool ValidateTabs()
        {
            // Uses &= rather than && so every tab's validator runs even after one fails, letting
            // each report its own problems in one pass.
            bool ok = true;
            ok &= ValidateInfo();
            ok &= ValidateGeral();
            ok &= ValidateVerticalEstilo();
            ok &= ValidateVerticalAtributos();
            ok &= ValidateLayers();
            ok &= ValidateLayerDomains();
            ok &= ValidateFormatos();
            ok &= ValidateRelatorios();
            ok &= ValidatePropertySets();

            // A single status line sums up all failures.
            if (!ok)
                SetStatus("Fix validation errors before saving.", isError: true);

            return ok;
        }

        private bool ValidateStyleData()
        {
            // A null style cannot be validated and counts as invalid.
            if (_style == null) return false;

            // Runs the service's own checks on the collected style, after the per-tab checks
            // passed.
            var result = _service.Validate(_style);
            if (result.Success) return true;

            // Every service error is shown in one popup, and the status bar gets the same message
            // ValidateTabs uses.
            ShowErrors("Cannot save — fix these first:", result.Errors);
            SetStatus("Fix validation errors before saving.", isError: true);
            return false;
        }

        private void NewFile()
        {
            // The same discard confirmation as opening a file.
            if (_isDirty && !ConfirmDiscard(ElbeRel.Resources.Strings.openAnotherFile))
                return;

            // New style — detach from any loaded DWG; it is a pure editor document.
            _loadedToDwg     = false;
            // The new style is created by the service with the given name prefix and has no path,
            // so its first save goes through SaveAs.
            _style           = _service.CreateNew("ELBEREL_");
            _currentFilePath = null;
            _isDirty         = false;
            PopulateTabs();
            SetControlsEnabled(true);
            SetTitle();
            SetStatus("New style created — save to a file when ready.");
        }

        private void SaveAs()
        {
            if (_style == null) return;

            // Same flush, collect and validate steps as Save, all done before the dialog opens so
            // an invalid style never reaches the file picker.
            if (!FlushRawJsonIfActive()) return;   // bad raw JSON blocks the save
            CollectFromTabs();
            if (!ValidateTabs()) return;
            if (!ValidateStyleData()) return;
            using (var dialog = new SaveFileDialog
            {
                Title            = "Save CapStyle file as",
                Filter           = "CapStyle files (*.capstyle)|*.capstyle|JSON files (*.json)|*.json",
                FileName         = _loadedFromOnlineName != null ? _loadedFromOnlineName + ".capstyle" : Path.GetFileName(_currentFilePath ?? ""),
                InitialDirectory = _lastSaveFolder ?? (string.IsNullOrEmpty(_currentFilePath)
                    ? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)
                    : Path.GetDirectoryName(_currentFilePath))
            })
            {
                if (dialog.ShowDialog() != DialogResult.OK) return;

                // The style is written to the chosen path; on failure the old path and dirty state
                // are kept.
                var result = _service.SaveAs(_style, dialog.FileName);
                if (!result.Success) { ShowErrors("Could not save file", result.Errors); return; }

                _currentFilePath = dialog.FileName;
                // Remembered so the next SaveAs opens in the same folder.
                _lastSaveFolder  = Path.GetDirectoryName(_currentFilePath);
                _loadedFromOnlineName = null;   // explicitly saved — drop redundant online context
                _isDirty         = false;
                SetTitle();
                SetStatus("Saved as: " + _currentFilePath);
                // Same post-save behaviour as Save: ask before the first apply, re-apply silently
                // when already loaded.
                if (_styleApplier != null && !_loadedToDwg)
                {
                    string _msg = "Estilo salvo. Deseja aplicá-lo ao desenho atual agora?";
                    bool _opt = ElbeRelDialog.ShowYesNo(_msg);
                    if (_opt) ApplyToDrawing(silent: true);
                }
                else if (_loadedToDwg && _styleApplier != null)
                {
                    ApplyToDrawing(silent: true);
                }
            }
        }

        private void Reset()
        {
            // Reset needs a file on disk to reload from.
            if (_style == null || string.IsNullOrEmpty(_currentFilePath)) return;
            // ConfirmDiscard returns true without asking when there are no unsaved changes, so a
            // clean style reloads directly.
            if (!ConfirmDiscard("reset to the last saved version")) return;
            // Reloading through LoadFile also clears _loadedToDwg and the online name.
            LoadFile(_currentFilePath);
        }

        // ---- Tab helpers --------------------------------------------

        // _populating suppresses change events while loading.
        private void PopulateTabs()
        {
            // The finally block lowers the flag even if a populate call throws, otherwise later
            // edits would never mark the style dirty.
            _populating = true;
            try
            {
                // The style's folder is passed only to the reports tab; it is null for a style
                // that has never been saved.
                string folder = string.IsNullOrEmpty(_currentFilePath) ? null : Path.GetDirectoryName(_currentFilePath);
                PopulateInfo(_style);
                PopulateGeral(_style);
                PopulateVerticalEstilo(_style);
                PopulateVerticalAtributos(_style);
                PopulateLayers(_style);
                PopulateLayerDomains(_style);
                PopulateFormatos(_style);
                PopulateRelatorios(_style, folder);
                PopulatePropertySets(_style);
            }
            finally { _populating = false; }
        }

        /// <summary>
        /// Writes every tab back into _style, which must not be null; each caller checks that
        /// first.
        /// </summary>
        private void CollectFromTabs()
        {
            CollectInfo(_style);
            CollectGeral(_style);
            CollectVerticalEstilo(_style);
            CollectVerticalAtributos(_style);
            CollectLayers(_style);
            CollectLayerDomains(_style);
            // The collected layer domains are pushed on right after being read and before the
            // formats tab is collected.
            UpdateDomains(_style.LayerDomains);
            CollectFormatos(_style);
            CollectRelatorios(_style);
            CollectPropertySets(_style);
        }

        // Route errors through Core/ElbeRelDialog — the standard app-wide popup.
        public void ShowErrors(string title, IEnumerable<string> errors)
        {
            // A null or empty error list shows no popup at all.
            var lines = errors?.ToList() ?? new List<string>();
            if (!lines.Any()) return;

            string text = string.Join(Environment.NewLine, lines);
            ElbeRelDialog.ShowOk(text, title, ElbeRelDialog.DialogType.Warning);
        }

        private bool ConfirmDiscard(string action)
        {
            // A clean editor needs no confirmation.
            if (!_isDirty) return true;
            string msg   = "Você tem alterações não salvas. Deseja " + action + "?\nAs alterações não salvas serão perdidas.";
            string title = "Alterações não salvas";
            // Returns the user's answer: true means go ahead and lose the changes.
            return ElbeRelDialog.ShowYesNo(msg, title, ElbeRelDialog.DialogType.Warning);
        }

        private void MainFormSingle_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Setting Cancel keeps the form open when the user declines to drop unsaved changes.
            if (_isDirty && !ConfirmDiscard("exit"))
                e.Cancel = true;
        }

        private void LoadExample()
        {
            // The sample is looked up in a Samples folder next to the running assembly.
            string dll = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            string src = Path.Combine(dll, "Samples", "sample.capstyle");

            // A missing sample is reported before the discard prompt, so the user is never asked
            // to drop edits for nothing.
            if (!File.Exists(src))
            {
                ElbeRelDialog.ShowOk("Example file not found at:\n" + src, "Not found", ElbeRelDialog.DialogType.Warning);
                return;
            }
            if (_isDirty && !ConfirmDiscard(ElbeRel.Resources.Strings.openAnotherFile)) return;

            // Copy to the Exports\ sandbox so the sample itself stays untouched.
            string exportsDir = Path.Combine(dll, "Exports");
            try
            {
                if (!Directory.Exists(exportsDir))
                    Directory.CreateDirectory(exportsDir);
                string sandboxDest = Path.Combine(exportsDir, "sample.capstyle");
                // Overwrites any earlier copy, so each load starts from the pristine sample, and
                // saving it later writes to the copy.
                File.Copy(src, sandboxDest, overwrite: true);
                LoadFile(sandboxDest);
                SetStatus("Example loaded as sandbox copy: " + sandboxDest);
            }
            catch (Exception ex)
            {
                // Any failure creating the folder, copying or loading ends in a warning dialog
                // rather than an exception.
                ElbeRelDialog.ShowOk("Could not create copy:\n" + ex.Message, "Error", ElbeRelDialog.DialogType.Warning);
            }
        }

        private void ApplyToDrawing(bool silent = false)
        {
            if (_style == null || _styleApplier == null) return;

            // Silent mode, used after a save, skips both the save prompt and the confirmation.
            if (!silent)
            {
                // Force save before applying
                if (_isDirty || string.IsNullOrEmpty(_currentFilePath))
                {
                    string _msg = "O estilo deve ser salvo antes de ser carregado no desenho.\n\nSalvar agora?";
                    bool _opt = ElbeRelDialog.ShowYesNo(_msg);
                    if (!_opt) return;

                    if (string.IsNullOrEmpty(_currentFilePath)) SaveAs();
                    else Save();

                    // Save/SaveAs applies the style itself (or offers to) once saved.
                    return;
                }

                // Both names are only used for the confirmation text; fallbacks keep the message
                // readable when either is missing.
                string drawingName = _styleApplier.CurrentDrawingName ?? "current drawing";
                string styleName = string.IsNullOrEmpty(_currentFilePath)
                    ? _style.Name ?? "new.style"
                    : Path.GetFileNameWithoutExtension(_currentFilePath);

                string confirmMsg = $"Carregar estilo '{styleName}' no {drawingName}?";
                bool confirm = ElbeRelDialog.ShowYesNo(confirmMsg);
                if (!confirm) return;
            }

            try
            {
                // Sends the saved file's path, not the in-memory style.
                _styleApplier.ApplyStyleToDrawing(_currentFilePath);
                // Marked as loaded only if the apply call did not throw, which is what makes later
                // saves re-apply silently.
                _loadedToDwg = true;
                SetStatus($"Style sent to {_styleApplier.CurrentDrawingName}.");
            }
            catch (Exception ex)
            {
                // A failure leaves _loadedToDwg as it was and is reported in a dialog.
                ElbeRelDialog.ShowOk("Error loading style:\n" + ex.Message, "Error", ElbeRelDialog.DialogType.Warning);
            }
        }

        // ═══════════════════════════════════════════════════════════════
        // Property sets tab
        // ═══════════════════════════════════════════════════════════════

        private void InitPropertySetsTab()
        {
            // Users add and delete property rows directly in the grid.
            dgvProperties.AllowUserToAddRows    = true;
            dgvProperties.AllowUserToDeleteRows = true;
            // Remove stays disabled until a PropertySet is selected.
            btnPsetTypeRemove.Enabled = false;

            dgvProperties.CellValueChanged     += DgvProperties_CellValueChanged;
            // Grid data errors are silenced, so a cell value the combo list does not contain
            // doesn't raise an exception dialog.
            dgvProperties.DataError             += (s, e) => e.ThrowException = false;
            dgvProperties.UserAddedRow         += DgvProperties_UserAddedRow;
            dgvProperties.UserDeletedRow       += (s, e) => PsetRaiseChanged();

            // Populate the type dropdown from PsetValidTypes.
            if (dgvProperties.Columns["colType"] is DataGridViewComboBoxColumn combo)
                foreach (var t in PsetValidTypes) combo.Items.Add(t);
        }

        // ---- Populate ------------------------------------------------

        private void PopulatePropertySets(CapStyle style)
        {
            // The flag is raised for the rebuild; all three lookup tables and the left list are
            // emptied first.
            _psetPopulating = true;
            _psetData.Clear();
            _psetNames.Clear();
            _psetDescriptions.Clear();
            // Row fonts made by RefreshPsetTypeStyling are disposed before clearing; the list's
            // own font is shared and is skipped.
            foreach (ListViewItem it in lvPsetType.Items)
                if (!ReferenceEquals(it.Font, lvPsetType.Font)) it.Font.Dispose();
            lvPsetType.Items.Clear();

            // Seed with the built-in sets — always show them in the left list.
            foreach (string kde in PsetMap.Keys)
                lvPsetType.Items.Add(new ListViewItem(kde));

            // Overlay the .capstyle content on top. An entry with the same key
            // replaces the default; a custom entry is added as a new left-list row.
            if (style.PropertySets != null)
            {
                foreach (var pset in style.PropertySets)
                {
                    // The key is the set's Var, falling back to its Name; sets with neither are
                    // skipped, and a later set with the same key replaces an earlier one.
                    string key = pset.Var ?? pset.Name;
                    if (string.IsNullOrEmpty(key)) continue;

                    // Null property fields become empty strings, a missing type becomes "text",
                    // and a set without properties gets an empty list.
                    _psetData[key] = pset.Properties?.Select(p => new PsetPropertyItem {
                        Var     = p.Var ?? "",
                        Name    = p.Name ?? "",
                        Type    = p.Type ?? "text",
                        Default = p.Default ?? ""
                    }).ToList() ?? new List<PsetPropertyItem>();
                    // Name and description are stored only when non-empty.
                    if (!string.IsNullOrEmpty(pset.Name))        _psetNames[key]        = pset.Name;
                    if (!string.IsNullOrEmpty(pset.Description)) _psetDescriptions[key]  = pset.Description;
                }
            }

            // Every built-in set gets a (possibly empty) list so the left
            // list stays consistent after tab switches and save cycles.
            foreach (string kde in PsetMap.Keys)
                if (!_psetData.ContainsKey(kde))
                    _psetData[kde] = new List<PsetPropertyItem>();

            // Add any custom keys from the file; the case-sensitive check
            // keeps exact duplicate keys from being added twice.
            foreach (string key in _psetData.Keys)
            {
                // Built-in keys already have rows from the seeding step.
                if (PsetMap.ContainsKey(key)) continue;  // already added above
                // The ordinal comparison means keys differing only in case each get their own row.
                bool dup = false;
                foreach (ListViewItem existing in lvPsetType.Items)
                    if (string.Equals(existing.Text, key, StringComparison.Ordinal))
                    { dup = true; break; }
                if (!dup)
                    lvPsetType.Items.Add(new ListViewItem(key));
            }

            // Fonts are applied once all rows exist, so every row's style reflects the final data.
            RefreshPsetTypeStyling();

            // Lowered before the first row is selected, so that selection is not made while the
            // flag is set.
            _psetPopulating = false;

            // Select the first PropertySet so the grid is not empty.
            if (lvPsetType.Items.Count > 0)
            {
                // Selecting the first row keeps the grid from starting empty.
                lvPsetType.Items[0].Selected = true;
                lvPsetType.Items[0].EnsureVisible();
            }
        }

        // Italic + bold on rows: italic = custom (not built-in), bold = non-empty.
        private void RefreshPsetTypeStyling()
        {
            // Nothing to style when the list is missing or empty.
            if (lvPsetType == null || lvPsetType.Items.Count == 0) return;
            foreach (ListViewItem it in lvPsetType.Items)
            {
                string key = it.Text;
                bool custom = !PsetMap.ContainsKey(key);
                bool hasProps = _psetData.TryGetValue(key, out var l) && l != null && l.Count > 0;
                // For example, a built-in set with no properties stays Regular, while a custom set
                // with two properties becomes Bold and Italic.
                FontStyle fs = FontStyle.Regular;
                if (hasProps) fs |= FontStyle.Bold;
                if (custom)   fs |= FontStyle.Italic;
                Font old = it.Font;
                // Each pass builds a new Font per row; the old one is disposed unless it is the
                // list's shared font, which other rows still use.
                it.Font = new Font(lvPsetType.Font, fs);
                if (!ReferenceEquals(old, lvPsetType.Font)) old.Dispose();
            }
        }

        /// <summary>
        /// Null or empty keys are never custom; any other key not in PsetMap is.
        /// </summary>
        private static bool IsCustomPsetKey(string key)
            => !string.IsNullOrEmpty(key) && !PsetMap.ContainsKey(key);

        // Property sets need no extra validation.
        public bool ValidatePropertySets() => true;

        /// <summary>
        /// Any cell edit is forwarded to PsetRaiseChanged.
        /// </summary>
        private void pS_dgv_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            PsetRaiseChanged();
        }

        // ---- Paint: highlight rows that are set ---------------------

        private static readonly Font _setRowFont = new Font("Segoe UI", 9f, FontStyle.Bold);

        private void dgv_RowPrePaint(object sender, DataGridViewRowPrePaintEventArgs e)
        {
            // Only rows whose Tag is a PropertyRow marked as set are restyled; other rows keep
            // whatever style they already have.
            if (dgvProperties.Rows[e.RowIndex].Tag is PropertyRow pr && pr.IsSet)
            {
                dgvProperties.Rows[e.RowIndex].DefaultCellStyle.BackColor = Color.FromArgb(230, 240, 255); // very light blue
                dgvProperties.Rows[e.RowIndex].DefaultCellStyle.Font      = _setRowFont;
                dgvProperties.Rows[e.RowIndex].DefaultCellStyle.ForeColor = Color.SteelBlue;
            }
        }
    }
}
