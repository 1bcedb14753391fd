/*
 * Persists the values of named WinForms controls to an indented JSON file and restores them later.
 * Save walks the form's control tree depth-first with CollectState and builds a flat dictionary
 * keyed by control name, then writes it. Load reads that dictionary back, and ApplyState walks the
 * tree the same way, matching entries by name. Because keys are bare names, two controls with the
 * same Name in different containers share one entry, and the one visited later wins on save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace ElbeRel.Core.UI
{
    /// <summary>
    /// Save and restore form control states (text, checked, selection) to a JSON file.
    /// Apply to any dialog by calling Save on FormClosing and Load after InitializeComponent.
    /// Exclude controls that should not persist (e.g. grid toggle buttons) via excludeControls.
    /// </summary>
    public static class FormStateManager
    {
        /// <summary>
        /// Save form state to a JSON file. Call from Form.FormClosing.
        /// </summary>
        /// <param name="excludeControls">Optional: control names to skip; e.g. grid enable buttons.</param>
        public static void Save(Form form, string filePath, IEnumerable<string>? excludeControls = null)
        {
            // Exclusions match case-insensitively, so "btnGrid" also skips a control named
            // "BTNGRID".
            var exclude = excludeControls != null ? new HashSet<string>(excludeControls, StringComparer.OrdinalIgnoreCase) : new HashSet<string>();
            var state = new Dictionary<string, object?>();
            CollectState(form.Controls, state, exclude);
            var dir = Path.GetDirectoryName(filePath);
            // A bare file name such as "state.json" yields an empty directory, so nothing is
            // created; CreateDirectory does nothing if the folder already exists.
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            // Overwrites the whole file; unlike Load, any IO failure here reaches the caller.
            File.WriteAllText(filePath, JsonConvert.SerializeObject(state, Formatting.Indented));
        }

        /// <summary>
        /// Restore form state from a JSON file. Call after InitializeComponent, before ShowDialog.
        /// </summary>
        public static void Load(Form form, string filePath, IEnumerable<string>? excludeControls = null)
        {
            // With no saved file, every control keeps the value it was given at construction.
            if (!File.Exists(filePath)) return;

            var exclude = excludeControls != null ? new HashSet<string>(excludeControls, StringComparer.OrdinalIgnoreCase) : new HashSet<string>();
            try
            {
                var json = File.ReadAllText(filePath);
                // Deserializing into object leaves JSON booleans as bool, integers as long,
                // fractions as double, strings as string and arrays as JArray, so the apply cases
                // convert rather than cast.
                var state = JsonConvert.DeserializeObject<Dictionary<string, object?>>(json);
                if (state != null)
                    ApplyState(form.Controls, state, exclude);
            }
            catch
            {
                // Ignore malformed or missing file; dialog uses defaults
            }
        }

        private static void CollectState(Control.ControlCollection controls, Dictionary<string, object?> state, HashSet<string> exclude)
        {
            foreach (Control c in controls)
            {
                // An excluded or unnamed container is not stored, but its children are still
                // visited and saved under their own names.
                if (string.IsNullOrEmpty(c.Name) || exclude.Contains(c.Name))
                {
                    if (c.HasChildren) CollectState(c.Controls, state, exclude);
                    continue;
                }

                // Controls with no matching case, such as labels or buttons, store nothing but are
                // still searched for children below.
                switch (c)
                {
                    case TextBox tb:
                        state[c.Name] = tb.Text;
                        break;
                    case CheckBox cb:
                        state[c.Name] = cb.Checked;
                        break;
                    case RadioButton rb:
                        state[c.Name] = rb.Checked;
                        break;
                    case ComboBox cmb:
                        // Stores the selected item's text, or null when nothing is selected; a
                        // null is skipped on restore.
                        state[c.Name] = cmb.SelectedItem?.ToString();
                        break;
                    case NumericUpDown nud:
                        state[c.Name] = nud.Value;
                        break;
                    // Saves the text of every selected item, e.g. ["A","C"].
                    case ListBox lb:
                        var selected = new List<string?>();
                        foreach (var item in lb.SelectedItems)
                            selected.Add(item?.ToString());
                        state[c.Name] = selected;
                        break;
                    case TrackBar tbar:
                        state[c.Name] = tbar.Value;
                        break;
                }

                if (c.HasChildren)
                    CollectState(c.Controls, state, exclude);
            }
        }

        private static void ApplyState(Control.ControlCollection controls, Dictionary<string, object?> state, HashSet<string> exclude)
        {
            foreach (Control c in controls)
            {
                if (string.IsNullOrEmpty(c.Name) || exclude.Contains(c.Name))
                {
                    if (c.HasChildren) ApplyState(c.Controls, state, exclude);
                    continue;
                }
                // A missing key or a null value leaves the control as it is.
                if (!state.TryGetValue(c.Name, out var value) || value == null)
                {
                    if (c.HasChildren) ApplyState(c.Controls, state, exclude);
                    continue;
                }

                // Errors are caught per control, so a value that will not convert, e.g. "abc" for
                // a checkbox, skips only that control and its children are still visited.
                try
                {
                    switch (c)
                    {
                        case TextBox tb:
                            tb.Text = value.ToString() ?? "";
                            break;
                        case CheckBox cb:
                            cb.Checked = Convert.ToBoolean(value);
                            break;
                        case RadioButton rb:
                            // A stored false is ignored; only the button saved as true is set.
                            if (Convert.ToBoolean(value)) rb.Checked = true;
                            break;
                        case ComboBox cmb:
                            var itemStr = value.ToString();
                            // FindStringExact matches item text without regard to case; if the
                            // saved item is gone, idx is -1 and the selection is unchanged.
                            var idx = cmb.FindStringExact(itemStr!);
                            if (idx >= 0) cmb.SelectedIndex = idx;
                            break;
                        case NumericUpDown nud:
                            var dec = Convert.ToDecimal(value);
                            // Clamped to the control's range, e.g. a saved 150 with Maximum 100
                            // restores as 100, since an out-of-range Value throws.
                            nud.Value = Math.Max(nud.Minimum, Math.Min(nud.Maximum, dec));
                            break;
                        case ListBox lb:
                            if (value is Newtonsoft.Json.Linq.JArray arr)
                            {
                                // Clearing first leaves only the saved items selected; saved texts
                                // no longer in the list are dropped.
                                lb.ClearSelected();
                                foreach (var tok in arr)
                                {
                                    var s = tok.ToString();
                                    var i = lb.FindStringExact(s);
                                    if (i >= 0) lb.SetSelected(i, true);
                                }
                            }
                            break;
                        case TrackBar tbar:
                            var iVal = Convert.ToInt32(value);
                            // Same clamping as NumericUpDown, e.g. a saved 15 with Maximum 10
                            // restores as 10.
                            tbar.Value = Math.Max(tbar.Minimum, Math.Min(tbar.Maximum, iVal));
                            break;
                    }
                }
                catch
                {
                    // Skip applying this control's state on error
                }

                if (c.HasChildren)
                    ApplyState(c.Controls, state, exclude);
            }
        }
    }
}
