/*
 * Keeps the raw JSON tab's textbox and tree editor in step with the loaded style, and pushes
 * accepted edits back into that style. Loading serializes the style into both views while
 * _rawJsonPopulating is set, then records the text as _rawJsonOriginal. User edits in either view
 * set _rawJsonDirty. The tree copies its JSON into the textbox on every change, while the textbox
 * pushes into the tree only when focus leaves it. Leaving the tab, or flushing before a save,
 * parses the textbox into the style and blocks the action on a parse error. The recorded snapshot
 * backs both the diff dialog and the refresh.
 */
namespace ElbeRel.Core.Styles
{
    public partial class MainFormSingle : System.Windows.Forms.Form
    {
        #region Event Handlers

        /// <summary>
        /// Selecting fires while the old tab is still selected, so this only acts when leaving the
        /// raw JSON page with pending edits; a parse failure cancels the switch and keeps the user
        /// on the tab.
        /// </summary>
        private void TabMain_Selecting_RawJson(object sender, System.Windows.Forms.TabControlCancelEventArgs e)
        {
            if (!(System.Object.ReferenceEquals(this.tabMain.SelectedTab, this.tabPageRawJson))) return;
            if (!_rawJsonDirty) return;

            string error;
            if (!this.TryParseRawJsonIntoStyle(out error))
            {
                this.SetRawJsonStatus("Cannot leave: " + error, isError: true);
                e.Cancel = true;
            }
            else
            {
                // The accepted text becomes the new baseline, so a diff right after shows both
                // sides equal.
                _rawJsonOriginal = this.txtRawJson.Text;
                _rawJsonDirty    = false;
                this.SetRawJsonStatus("Synced.", isError: false);
            }
        }

        private void TabMain_Selected_RawJson(object sender, System.Windows.Forms.TabControlEventArgs e)
        {
            // Entering the tab always reserializes the current style, so changes made on the other
            // tabs appear here.
            if (!(System.Object.ReferenceEquals(e.TabPage, this.tabPageRawJson))) return;
            this.LoadRawJsonFromStyle();
        }

        #endregion

        #region Methods

        private void LoadRawJsonFromStyle()
        {
            string json = _style == null ? string.Empty : _service.SerializeToJson(_style);
            // The flag stops the TextChanged and JsonChanged handlers from treating these
            // programmatic writes as user edits; the finally clears it even if an assignment
            // throws.
            _rawJsonPopulating = true;
            try
            {
                this.txtRawJson.Text = json;
                try { this.jsonTreeEditor.LoadJson(json); }
                catch { /* preserve loaded snapshot even if initial tree parse fails */ }
            }
            finally
            {
                _rawJsonPopulating = false;
            }
            // For a null style the snapshot is the empty string and the status reads "(no style
            // loaded)".
            _rawJsonOriginal = json;
            _rawJsonDirty    = false;
            this.SetRawJsonStatus(_style == null ? "(no style loaded)" : string.Empty, isError: false);
        }

        /// <summary>
        /// Ignored while populating, because LoadJson on the tree would otherwise echo back into
        /// the textbox.
        /// </summary>
        private void jsonTreeEditor_JsonChanged(object sender, System.EventArgs e)
        {
            if (_rawJsonPopulating) return;
            string json = this.jsonTreeEditor.GetJson();
            _rawJsonPopulating = true;
            // The textbox write runs under the guard so its TextChanged is skipped, and the dirty
            // flag is set explicitly below instead.
            try { this.txtRawJson.Text = json; }
            finally { _rawJsonPopulating = false; }
            _rawJsonDirty = true;
            this.SetRawJsonStatus("* unsaved JSON changes", isError: false);
        }

        private void txtRawJson_Leave(object sender, System.EventArgs e)
        {
            // Push the (possibly user-edited) text into the tree.
            if (_rawJsonPopulating) return;
            // Blank text is not pushed, so the tree keeps whatever it showed before.
            if (System.String.IsNullOrWhiteSpace(this.txtRawJson.Text)) return;
            try
            {
                _rawJsonPopulating = true;
                try { this.jsonTreeEditor.LoadJson(this.txtRawJson.Text); }
                finally { _rawJsonPopulating = false; }
            }
            catch (System.Exception ex)
            {
                // On failure the tree keeps its older content, but the textbox text is still what
                // gets parsed into the style.
                this.SetRawJsonStatus("Tree out of sync — JSON parse error: " + ex.Message, isError: true);
            }
        }

        /// <summary>
        /// If the raw JSON tab is active with unsaved edits, parse the textbox
        /// into the style so a subsequent save sees the latest values.
        /// </summary>
        private bool FlushRawJsonIfActive()
        {
            // Returns true when there is nothing to flush: the tab is missing or not selected, or
            // no edits are pending. It returns false only when parsing fails, which tells the
            // caller to stop the save.
            if (this.tabPageRawJson == null || !this.tabMain.TabPages.Contains(this.tabPageRawJson)) return true;
            if (!(System.Object.ReferenceEquals(this.tabMain.SelectedTab, this.tabPageRawJson))) return true;
            if (!_rawJsonDirty) return true;

            string error;
            if (!TryParseRawJsonIntoStyle(out error))
            {
                this.SetRawJsonStatus("Cannot save: " + error, isError: true);
                return false;
            }
            _rawJsonOriginal = this.txtRawJson.Text;
            _rawJsonDirty    = false;
            this.SetRawJsonStatus("Synced.", isError: false);
            return true;
        }

        private bool TryParseRawJsonIntoStyle(out string error)
        {
            error = null;
            // A null Text is treated as empty. Only the first reported error is surfaced, with a
            // fallback message when none is given.
            ServiceResult<CapStyle> result = _service.LoadFromJson(this.txtRawJson.Text ?? string.Empty);
            if (!result.Success)
            {
                error = (result.Errors != null && result.Errors.Count > 0) ? result.Errors[0] : "Unknown parse error.";
                return false;
            }
            // Replaces the whole style object, refreshes every tab from it and marks the form
            // itself as unsaved.
            _style = result.Value;
            this.PopulateTabs();
            _isDirty = true;
            this.SetTitle();
            return true;
        }

        private void chkEnableJsonEdit_CheckedChanged(object sender, System.EventArgs e)
        {
            bool enable = this.chkEnableJsonEdit.Checked;
            // Both views switch together, so neither one can be edited while the other is locked.
            this.txtRawJson.ReadOnly   = !enable;
            this.jsonTreeEditor.ReadOnly = !enable;
            // Turning editing off keeps the unsaved marker when edits are pending, because those
            // edits still exist.
            if (enable)
                this.SetRawJsonStatus("Editing enabled.", isError: false);
            else
                this.SetRawJsonStatus(_rawJsonDirty ? "* unsaved JSON changes" : string.Empty, isError: false);
        }

        private void btnRawJsonRefresh_Click(object sender, System.EventArgs e)
        {
            // The user is asked only when edits are pending; answering no keeps them untouched.
            if (_rawJsonDirty)
            {
                bool proceed = ElbeRelDialog.ShowYesNo(
                    "Discard unsaved JSON edits and reload from the form's data?",
                    "Refresh raw JSON",
                    ElbeRelDialog.DialogType.Warning);
                if (!proceed) return;
            }
            this.LoadRawJsonFromStyle();
        }

        private void btnRawJsonDiff_Click(object sender, System.EventArgs e)
        {
            // The baseline is the text from the last load or successful sync, not the last saved
            // file.
            string original = _rawJsonOriginal ?? string.Empty;
            string current  = this.txtRawJson.Text ?? string.Empty;
            ShowJsonDiff(original, current);
        }

        private void txtRawJson_TextChanged(object sender, System.EventArgs e)
        {
            if (_rawJsonPopulating) return;
            _rawJsonDirty = true;
            this.SetRawJsonStatus("* unsaved JSON changes", isError: false);
        }

        private void SetRawJsonStatus(string text, bool isError)
        {
            // The label may be null, so status updates are skipped rather than failing.
            if (this.lblRawJsonStatus == null) return;
            this.lblRawJsonStatus.Text      = text ?? string.Empty;
            this.lblRawJsonStatus.ForeColor = isError
                ? System.Drawing.Color.DarkRed
                : System.Drawing.Color.Gray;
        }

        /// <summary>
        /// Builds a throwaway modal window with the two texts side by side; the using block
        /// disposes it after it closes.
        /// </summary>
        private static void ShowJsonDiff(string original, string current)
        {
            using (var dlg = new System.Windows.Forms.Form())
            {
                dlg.Text              = "Raw JSON — original vs current";
                dlg.StartPosition     = System.Windows.Forms.FormStartPosition.CenterParent;
                dlg.ClientSize        = new System.Drawing.Size(960, 620);
                dlg.MinimumSize       = new System.Drawing.Size(500, 320);

                var split = new System.Windows.Forms.SplitContainer
                {
                    Dock        = System.Windows.Forms.DockStyle.Fill,
                    Orientation = System.Windows.Forms.Orientation.Vertical,
                };
                // The splitter is centred only once the window is shown and has its real width,
                // for example about 480 for the 960-wide client area; any exception from the
                // assignment is ignored.
                dlg.Shown += delegate (object sender, System.EventArgs _) {
                    try { split.SplitterDistance = split.Width / 2; } catch { }
                };

                var origBox = CreateReadOnlyTextBox(original);
                var curBox  = CreateReadOnlyTextBox(current);

                split.Panel1.Controls.Add(origBox);
                split.Panel1.Controls.Add(CreateHeaderLabel("Original (last loaded / refreshed)"));
                split.Panel2.Controls.Add(curBox);
                split.Panel2.Controls.Add(CreateHeaderLabel("Current (textbox)"));

                dlg.Controls.Add(split);
                dlg.ShowDialog();
            }
        }

        /// <summary>
        /// Disposes the designer's component container on an explicit dispose before the base form
        /// cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }
        #endregion
    }
}
