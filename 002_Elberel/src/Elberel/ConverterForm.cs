/*
 * Runs a dialog that converts points between latitude/longitude and projected X,Y, choosing the
 * coordinate system from a categorized or country-filtered list or from pasted WKT. The mode
 * radios decide which list feeds the group combo. The group and filter text decide which
 * SystemItem rows fill the systems list. The convert buttons read the highlighted row, or the WKT
 * box in raw mode, and write each result into the opposite text box. When the constructor is given
 * a point picker and a project, picking a point and saving the selected system are enabled too.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Elberel.Core.Coordinates;
using ElbeRel.Core;
using ElbeRel.Core.Coordinates;
using ElbeRel.Core.Projects;
using ElbeRel.Ui;

namespace ElbeRel
{
    // Coordinate converter between lat,lng and projected X,Y. Systems are picked by category
    // or by country/region, or given as a raw WKT. Inside CAD a point can be picked in the
    // drawing and the selected system can be saved to the project.
    public class ConverterForm : ElbeRelForm
    {
        /// <summary>
        /// The stored value is a Mode member name written by mode_CheckedChanged, so renaming a
        /// Mode member changes what the constructor's switch can match.
        /// </summary>
        private const string PrefKey = "CCConvert.Mode";
        /// <summary>
        /// Sentinel first entry of the group combo meaning "no group filter"; RefreshSystems
        /// compares the selected item against it by string equality.
        /// </summary>
        private const string AllItem = "<all>";

        /// <summary>
        /// When null, the pick button is disabled and PickInCad reports that picking is
        /// unavailable.
        /// </summary>
        private readonly ElbeRel.Core.Coordinates.ICadPointPicker _picker; // null outside CAD
        private readonly Project _project;                                 // null outside CAD

        private enum Mode { Category, Country, RawWkt }

        // EPSG code or DS key for a list entry, plus a display name.
        private sealed class SystemItem
        {
            public string Name;
            public int? Epsg;
            public string Key;
            public override string ToString() => Name;
        }

        /// <summary>
        /// InitializeComponent must run before the mode radio is set, because checking a radio
        /// raises CheckedChanged, which saves the preference and runs ApplyMode; that chain is what
        /// fills the lists the first time.
        /// </summary>
        public ConverterForm(ElbeRel.Core.Coordinates.ICadPointPicker picker = null, Project project = null)
        {
            _picker = picker;
            _project = project;
            InitializeComponent();
            if (_picker == null) btnPick.Enabled = false;
            if (_project == null) btnSaveToProject.Enabled = false;

            // Any missing or unrecognized stored value falls back to Country mode.
            switch (UserPreferences.Read(PrefKey, "Country"))
            {
                case "Category": rbCategory.Checked = true; break;
                case "RawWkt": rbRawWkt.Checked = true; break;
                default: rbCountry.Checked = true; break;
            }
        }

        /// <summary>
        /// Country is the fallback when neither Category nor Raw WKT is checked.
        /// </summary>
        private Mode CurrentMode()
            => rbCategory.Checked ? Mode.Category : (rbRawWkt.Checked ? Mode.RawWkt : Mode.Country);

        // Toggling the radio switches both the left label and the group list; nothing conversion-related changes.
        private void mode_CheckedChanged(object sender, EventArgs e)
        {
            // Checking one radio unchecks another, and both raise CheckedChanged; this guard
            // ignores the unchecking event, so the preference is written and the lists rebuilt
            // only once.
            if (!(sender is RadioButton rb) || !rb.Checked) return;
            UserPreferences.Write(PrefKey, CurrentMode().ToString());
            ApplyMode();
        }

        // Re-fills the group list for the current mode: the system categories, or the
        // countries/regions. Raw WKT only swaps the WKT box in for the group, filter and
        // systems list; the conversion rows stay as they are.
        private void ApplyMode()
        {
            Mode m = CurrentMode();
            bool raw = m == Mode.RawWkt;
            lblGroup.Visible = !raw;
            cmbGroup.Visible = !raw;
            lblFilter.Visible = !raw;
            txtFilter.Visible = !raw;
            lstSystems.Visible = !raw;
            txtWkt.Visible = raw;
            // Returns before the group combo is refilled, so its items stay as they were; leaving
            // raw mode runs ApplyMode again and rebuilds them.
            if (raw) { lblOut.Text = "Raw WKT mode: paste a WKT below, then convert."; return; }
            cmbGroup.BeginUpdate();
            cmbGroup.Items.Clear();
            cmbGroup.Items.Add(AllItem);
            if (m == Mode.Category)
            {
                foreach (string c in KnownSystems.Categories()) cmbGroup.Items.Add(c);
            }
            else
            {
                foreach (string r in CoordinateSystemRegistry.CountriesAndRegions()) cmbGroup.Items.Add(r);
            }
            cmbGroup.EndUpdate();
            // Clear reset the selection to -1, so selecting index 0 (the <all> entry) raises
            // SelectedIndexChanged, which runs RefreshSystems.
            if (cmbGroup.Items.Count > 0) cmbGroup.SelectedIndex = 0;
            else { lstSystems.Items.Clear(); lblOut.Text = "(nothing to list)"; }
        }

        // Regions render bold in Country mode.
        private void cmbGroup_DrawItem(object sender, DrawItemEventArgs e)
        {
            // The combo is owner-drawn (OwnerDrawFixed), so its items show up only because this
            // handler paints them.
            e.DrawBackground();
            // Index is -1 when no item is being drawn; only the background and focus rectangle are
            // painted then.
            if (e.Index >= 0)
            {
                string text = cmbGroup.Items[e.Index].ToString();
                bool bold = CurrentMode() == Mode.Country && CoordinateSystemRegistry.IsRegion(text);
                // A bold font is created for each draw and disposed in the finally block; e.Font
                // belongs to the event and is never disposed here.
                Font f = bold ? new Font(e.Font, FontStyle.Bold) : e.Font;
                try
                {
                    TextRenderer.DrawText(e.Graphics, text, f, e.Bounds, e.ForeColor, TextFormatFlags.VerticalCenter);
                }
                finally
                {
                    if (bold) f.Dispose();
                }
            }
            e.DrawFocusRectangle();
        }

        private void cmbGroup_SelectedIndexChanged(object sender, EventArgs e)
        {
            RefreshSystems();
        }

        private void txtFilter_TextChanged(object sender, EventArgs e)
        {
            RefreshSystems();
        }

        // Fills the systems list for the selected group, filtered by the textbox
        // (runs on every keystroke).
        private void RefreshSystems()
        {
            if (CurrentMode() == Mode.RawWkt) return;
            // The combo accepts typed text, so SelectedItem can be null; the list is then emptied.
            if (!(cmbGroup.SelectedItem is string group)) { lstSystems.Items.Clear(); return; }
            // The filter is trimmed, and an empty filter lets every entry through.
            string filter = (txtFilter.Text ?? "").Trim();

            lstSystems.BeginUpdate();
            lstSystems.Items.Clear();
            int shown = 0;
            // Country mode lists from CoordinateSystemRegistry; Category mode lists from
            // KnownSystems.
            if (CurrentMode() == Mode.Country)
            {
                IReadOnlyList<CoordinateSystemRegistry.CoordinateSystemInfo> list = group == AllItem
                    ? CoordinateSystemRegistry.List()
                    : CoordinateSystemRegistry.ByCountry(group);
                foreach (CoordinateSystemRegistry.CoordinateSystemInfo cs in list)
                {
                    // Entries in the "Geographic" group are left out of the list.
                    if (cs.Group == "Geographic") continue;
                    // Case-insensitive substring match on cs.Search; for example, the filter "utm"
                    // keeps any entry whose Search text contains "UTM".
                    if (filter.Length > 0 && cs.Search.IndexOf(filter, StringComparison.OrdinalIgnoreCase) < 0) continue;
                    lstSystems.Items.Add(new SystemItem { Name = cs.Name, Epsg = cs.Epsg });
                    shown++;
                }
                // Add the country's national grid systems known to the converter, by DS key
                // when they have no EPSG code.
                if (group != AllItem)
                {
                    // Null means the country has no national-grid category, and only the registry
                    // entries above are listed.
                    string nat = CoordinateSystemRegistry.NationalGridCategory(group);
                    if (nat != null)
                    {
                        foreach (KnownSystems.Entry ke in KnownSystems.ConvertibleSystems(nat))
                        {
                            if (filter.Length > 0 && ke.Name.IndexOf(filter, StringComparison.OrdinalIgnoreCase) < 0) continue;
                            // An Epsg of zero or less becomes null, so conversions for this row go
                            // through its DS key.
                            lstSystems.Items.Add(new SystemItem { Name = ke.Name, Key = ke.Key, Epsg = ke.Epsg > 0 ? (int?)ke.Epsg : null });
                            shown++;
                        }
                    }
                }
            }
            else
            {
                IReadOnlyList<KnownSystems.Entry> list = group == AllItem
                    ? KnownSystems.AllSystems()
                    : KnownSystems.Systems(group);
                foreach (KnownSystems.Entry en in list)
                {
                    if (filter.Length > 0 && en.Name.IndexOf(filter, StringComparison.OrdinalIgnoreCase) < 0) continue;
                    lstSystems.Items.Add(new SystemItem { Name = en.Name, Key = en.Key, Epsg = en.Epsg > 0 ? (int?)en.Epsg : null });
                    shown++;
                }
            }
            lstSystems.EndUpdate();
            // Shows how many rows passed the group and filter, for example "12 system(s) — pick
            // one."
            lblOut.Text = shown == 0 ? "No systems match." : $"{shown} system(s) — pick one.";
        }

        private bool IsRawMode() => rbRawWkt.Checked; // same as CurrentMode() == Mode.RawWkt

        // The SystemItem behind the current list highlight (null when nothing is selected).
        private SystemItem SelectedSystem() => lstSystems.SelectedItem as SystemItem;

        // The WKT in the raw-WKT box (used as the conversion CS). Null if the box is empty.
        private string RawWkt()
        {
            // A box holding only whitespace counts as empty and yields null.
            string t = txtWkt.Text?.Trim();
            return string.IsNullOrEmpty(t) ? null : t;
        }

        private void btnSaveToProject_Click(object sender, EventArgs e)
        {
            // Conversion still works without a project; only saving needs one.
            if (_project == null) { lblOut.Text = "no project (run CCCONVERT in CAD)"; return; }
            SystemItem cur = SelectedSystem();
            string token = null;
            if (cur != null)
            {
                // EPSG takes precedence: Epsg 32633 gives "EPSG:32633"; otherwise a non-empty Key
                // gives "DS:" + Key.
                if (cur.Epsg.HasValue && cur.Epsg.Value > 0) token = "EPSG:" + cur.Epsg.Value;
                else if (!string.IsNullOrEmpty(cur.Key)) token = "DS:" + cur.Key;
            }
            if (token == null)
            {
                lblOut.Text = "select a system from the list (raw WKT can't be saved as a CS).";
                return;
            }
            // Reaching this line means token is non-null, which also means cur is non-null for the
            // message below.
            _project.SetCoordinateSystem(token);
            lblOut.Text = $"Saved coordinate system {token} ({cur.Name}).";
        }

        /// <summary>
        /// Splits on commas and parses only the first two parts with the invariant culture, so
        /// "35.6, 139.7" gives 35.6 and 139.7, "1.5,2,9" gives 1.5 and 2 with the rest ignored, and
        /// "1,5" gives 1 and 5; false on blank input or fewer than two parts.
        /// </summary>
        private static bool Parse2(string s, out double a, out double b)
        {
            a = 0; b = 0;
            if (string.IsNullOrWhiteSpace(s)) return false;
            string[] p = s.Split(',');
            if (p.Length < 2) return false;
            CultureInfo inv = CultureInfo.InvariantCulture;
            return double.TryParse(p[0].Trim(), NumberStyles.Float, inv, out a)
                && double.TryParse(p[1].Trim(), NumberStyles.Float, inv, out b);
        }

        private void lnkContact_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // UseShellExecute is needed for the mailto target to open the default mail handler; if
            // that fails, the address is shown in the output label.
            try { Process.Start(new ProcessStartInfo("mailto:team@contact.example") { UseShellExecute = true }); }
            catch { lblOut.Text = "team@contact.example"; }
        }

        private void btnLatLng_Click(object sender, EventArgs e) => LatLngToXy();
        private void btnXy_Click(object sender, EventArgs e) => XyToLatLng();
        private void btnPick_Click(object sender, EventArgs e) => PickInCad();

        /// <summary>
        /// Raw mode converts with the WKT; otherwise it uses the selected row's EPSG code, or "DS:"
        /// + Key when the row has none.
        /// </summary>
        private void LatLngToXy()
        {
            if (!Parse2(txtLatLng.Text, out double lat, out double lng))
            {
                lblOut.Text = "lat,lng parse failed";
                return;
            }
            CoordinateConverter.ConvertResult r;
            if (IsRawMode())
            {
                string wkt = RawWkt();
                if (wkt == null) { lblOut.Text = "no WKT"; return; }
                r = CoordinateConverter.LatLngToProjectedWkt(wkt, lat, lng);
            }
            else
            {
                SystemItem cur = SelectedSystem();
                if (cur == null)
                {
                    lblOut.Text = zoneNeedsChoice;
                    return;
                }
                r = cur.Epsg.HasValue
                    ? CoordinateConverter.LatLngToProjected(cur.Epsg.Value, lat, lng)
                    : CoordinateConverter.LatLngToProjected("DS:" + cur.Key, lat, lng);
            }
            // On failure, the converter's Note is shown, and the X,Y box is left unchanged.
            if (!r.Ok) { lblOut.Text = "convert: " + r.Note; return; }
            lblOut.Text = $"X = {r.X:F4}\nY = {r.Y:F4}";
            // Writes with the invariant culture so the comma stays the only separator and
            // XyToLatLng's Parse2 can read the pair straight back.
            txtXy.Text = r.X.ToString(CultureInfo.InvariantCulture) + "," + r.Y.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Mirror of LatLngToXy, except that the converter reports success as a bool and returns
        /// the result through out parameters.
        /// </summary>
        private void XyToLatLng()
        {
            if (!Parse2(txtXy.Text, out double x, out double y))
            {
                lblOut.Text = "X,Y parse failed";
                return;
            }
            bool ok;
            double la, ln;
            if (IsRawMode())
            {
                string wkt = RawWkt();
                if (wkt == null) { lblOut.Text = "no WKT"; return; }
                ok = CoordinateConverter.ProjectedToLatLngWkt(wkt, x, y, out la, out ln);
            }
            else
            {
                SystemItem cur = SelectedSystem();
                if (cur == null)
                {
                    lblOut.Text = zoneNeedsChoice;
                    return;
                }
                ok = cur.Epsg.HasValue
                    ? CoordinateConverter.ProjectedToLatLng(cur.Epsg.Value, x, y, out la, out ln)
                    : CoordinateConverter.ProjectedToLatLng("DS:" + cur.Key, x, y, out la, out ln);
            }
            if (!ok) { lblOut.Text = "inverse failed (check system / WKT)"; return; }
            // Degrees are shown with eight decimals, while the text box receives full precision.
            lblOut.Text = $"lat = {la:F8}\nlng = {ln:F8}";
            txtLatLng.Text = la.ToString(CultureInfo.InvariantCulture) + "," + ln.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Shared by both conversion directions when no row is highlighted.
        /// </summary>
        private const string zoneNeedsChoice =
            "select a system from the list";

        // Lets the user click a point in CAD, puts it into the X,Y box and then reuses
        // XyToLatLng to convert it.
        private void PickInCad()
        {
            // The picker returns a nullable tuple, and null means the user cancelled.
            if (_picker == null)
            {
                lblOut.Text = "point picking unavailable (no CAD host)";
                return;
            }
            (double lat, double lng)? pick = _picker.PickPoint("\nPick a point: ");
            if (pick == null)
            {
                lblOut.Text = "pick cancelled";
                return;
            }
            // The tuple's two values go into the X,Y box in order and are parsed again by
            // XyToLatLng, so the pick is converted with whatever system or WKT is selected at that
            // moment.
            txtXy.Text = pick.Value.lat.ToString(CultureInfo.InvariantCulture) + "," + pick.Value.lng.ToString(CultureInfo.InvariantCulture);
            XyToLatLng();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // base.Dispose also disposes the controls added to the form's Controls collection.
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;

        private RadioButton rbCategory, rbCountry, rbRawWkt;
        private Label lblGroup;
        private ComboBox cmbGroup;
        private Label lblFilter;
        private TextBox txtFilter;
        private ListBox lstSystems;
        private TextBox txtWkt;
        private Label lblLatLng;
        private TextBox txtLatLng;
        private Button btnLatLng;
        private Label lblXy;
        private TextBox txtXy;
        private Button btnXy;
        private Button btnPick, btnSaveToProject;
        private Label lblOut;
        private LinkLabel lnkContact;

        /// <summary>
        /// Creates, places and wires every control; txtWkt and lstSystems share the same bounds,
        /// and ApplyMode toggles which one is visible. The radios' CheckedChanged handlers are
        /// attached here, which is why the constructor calls this before checking any radio.
        /// </summary>
        private void InitializeComponent()
        {
            this.rbCategory = new RadioButton();
            this.rbCountry = new RadioButton();
            this.rbRawWkt = new RadioButton();
            this.lblGroup = new Label();
            this.cmbGroup = new ComboBox();
            this.lblFilter = new Label();
            this.txtFilter = new TextBox();
            this.lstSystems = new ListBox();
            this.txtWkt = new TextBox();
            this.lblLatLng = new Label();
            this.txtLatLng = new TextBox();
            this.btnLatLng = new Button();
            this.lblXy = new Label();
            this.txtXy = new TextBox();
            this.btnXy = new Button();
            this.btnPick = new Button();
            this.btnSaveToProject = new Button();
            this.lblOut = new Label();
            this.lblOut.BorderStyle = BorderStyle.FixedSingle;
            this.lnkContact = new LinkLabel();
            this.SuspendLayout();

            // Mode selector
            this.rbCategory.AutoSize = true; this.rbCategory.Location = new Point(12, 13); this.rbCategory.Name = "rbCategory"; this.rbCategory.Size = new Size(72, 19); this.rbCategory.TabIndex = 0; this.rbCategory.Text = "Category"; this.rbCategory.UseVisualStyleBackColor = true; this.rbCategory.CheckedChanged += new EventHandler(mode_CheckedChanged);
            this.rbCountry.AutoSize = true; this.rbCountry.Location = new Point(100, 13); this.rbCountry.Name = "rbCountry"; this.rbCountry.Size = new Size(112, 19); this.rbCountry.TabIndex = 1; this.rbCountry.Text = "Country/regions"; this.rbCountry.UseVisualStyleBackColor = true; this.rbCountry.CheckedChanged += new EventHandler(mode_CheckedChanged);
            this.rbRawWkt.AutoSize = true; this.rbRawWkt.Location = new Point(228, 13); this.rbRawWkt.Name = "rbRawWkt"; this.rbRawWkt.Size = new Size(74, 19); this.rbRawWkt.TabIndex = 2; this.rbRawWkt.Text = "Raw WKT"; this.rbRawWkt.UseVisualStyleBackColor = true; this.rbRawWkt.CheckedChanged += new EventHandler(mode_CheckedChanged);

            // Group (left column label + right column combo)
            this.lblGroup.AutoSize = true; this.lblGroup.Location = new Point(12, 43); this.lblGroup.Name = "lblGroup"; this.lblGroup.Size = new Size(45, 15); this.lblGroup.TabIndex = 3; this.lblGroup.Text = "Group:";
            this.cmbGroup.DrawMode = DrawMode.OwnerDrawFixed; this.cmbGroup.DropDownStyle = ComboBoxStyle.DropDown; this.cmbGroup.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            this.cmbGroup.AutoCompleteSource = AutoCompleteSource.ListItems; this.cmbGroup.Location = new Point(156, 40); this.cmbGroup.Name = "cmbGroup"; this.cmbGroup.Size = new Size(340, 24); this.cmbGroup.TabIndex = 4;
            this.cmbGroup.DrawItem += new DrawItemEventHandler(cmbGroup_DrawItem); this.cmbGroup.SelectedIndexChanged += new EventHandler(cmbGroup_SelectedIndexChanged);

            this.lblFilter.AutoSize = true; this.lblFilter.Location = new Point(12, 73); this.lblFilter.Name = "lblFilter"; this.lblFilter.Size = new Size(36, 15); this.lblFilter.TabIndex = 5; this.lblFilter.Text = "Filter:";
            this.txtFilter.Location = new Point(156, 70); this.txtFilter.Name = "txtFilter"; this.txtFilter.Size = new Size(340, 23); this.txtFilter.TabIndex = 6; this.txtFilter.TextChanged += new EventHandler(txtFilter_TextChanged);

            this.lstSystems.FormattingEnabled = true; this.lstSystems.IntegralHeight = false; this.lstSystems.ItemHeight = 15; this.lstSystems.Location = new Point(156, 100); this.lstSystems.Name = "lstSystems"; this.lstSystems.Size = new Size(340, 96); this.lstSystems.TabIndex = 7;
            // Raw WKT paste box — occupies the same region as the systems list, shown only in Raw WKT mode.
            this.txtWkt.Location = new Point(156, 100); this.txtWkt.Multiline = true; this.txtWkt.Name = "txtWkt"; this.txtWkt.ScrollBars = ScrollBars.Vertical; this.txtWkt.Size = new Size(340, 96); this.txtWkt.TabIndex = 8; this.txtWkt.Visible = false;

            // Conversion rows (lat,lng <-> X,Y) + pick
            this.lblLatLng.AutoSize = true; this.lblLatLng.Location = new Point(12, 208); this.lblLatLng.Name = "lblLatLng"; this.lblLatLng.Size = new Size(50, 15); this.lblLatLng.TabIndex = 9; this.lblLatLng.Text = "lat , lng:";
            this.txtLatLng.Location = new Point(156, 205); this.txtLatLng.Name = "txtLatLng"; this.txtLatLng.Size = new Size(220, 23); this.txtLatLng.TabIndex = 10;
            this.btnLatLng.Location = new Point(386, 204); this.btnLatLng.Name = "btnLatLng"; this.btnLatLng.Size = new Size(110, 23); this.btnLatLng.TabIndex = 11; this.btnLatLng.Text = "-> X,Y"; this.btnLatLng.UseVisualStyleBackColor = true; this.btnLatLng.Click += new EventHandler(btnLatLng_Click);

            this.lblXy.AutoSize = true; this.lblXy.Location = new Point(12, 238); this.lblXy.Name = "lblXy"; this.lblXy.Size = new Size(34, 15); this.lblXy.TabIndex = 12; this.lblXy.Text = "X , Y:";
            this.txtXy.Location = new Point(156, 235); this.txtXy.Name = "txtXy"; this.txtXy.Size = new Size(220, 23); this.txtXy.TabIndex = 13;
            this.btnXy.Location = new Point(386, 234); this.btnXy.Name = "btnXy"; this.btnXy.Size = new Size(110, 23); this.btnXy.TabIndex = 14; this.btnXy.Text = "-> lat,lng"; this.btnXy.UseVisualStyleBackColor = true; this.btnXy.Click += new EventHandler(btnXy_Click);

            this.btnPick.Location = new Point(156, 265); this.btnPick.Name = "btnPick"; this.btnPick.Size = new Size(220, 23); this.btnPick.TabIndex = 15; this.btnPick.Text = "Pick point in CAD -> lat,lng"; this.btnPick.UseVisualStyleBackColor = true; this.btnPick.Click += new EventHandler(btnPick_Click);
            this.btnSaveToProject.Location = new Point(386, 265); this.btnSaveToProject.Name = "btnSaveToProject"; this.btnSaveToProject.Size = new Size(110, 23); this.btnSaveToProject.TabIndex = 16; this.btnSaveToProject.Text = "Save → project"; this.btnSaveToProject.UseVisualStyleBackColor = true; this.btnSaveToProject.Click += new EventHandler(btnSaveToProject_Click);

            this.lblOut.Location = new Point(12, 298); this.lblOut.Name = "lblOut"; this.lblOut.Size = new Size(484, 60); this.lblOut.TabIndex = 17; this.lblOut.TextAlign = ContentAlignment.MiddleLeft;

            this.lnkContact.AutoSize = true; this.lnkContact.Location = new Point(12, 364); this.lnkContact.Name = "lnkContact"; this.lnkContact.Size = new Size(300, 15); this.lnkContact.TabIndex = 18;
            this.lnkContact.TabStop = true; this.lnkContact.Text = "Coordinate system missing? Contact us at team@contact.example"; this.lnkContact.LinkClicked += new LinkLabelLinkClickedEventHandler(lnkContact_LinkClicked);

            this.AutoScaleDimensions = new SizeF(7F, 15F); this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(508, 392);
            this.Controls.Add(this.lnkContact); this.Controls.Add(this.lblOut); this.Controls.Add(this.btnSaveToProject);
            this.Controls.Add(this.btnPick); this.Controls.Add(this.btnXy); this.Controls.Add(this.txtXy); this.Controls.Add(this.lblXy);
            this.Controls.Add(this.btnLatLng); this.Controls.Add(this.txtLatLng); this.Controls.Add(this.lblLatLng);
            this.Controls.Add(this.txtWkt); this.Controls.Add(this.lstSystems); this.Controls.Add(this.txtFilter); this.Controls.Add(this.lblFilter);
            this.Controls.Add(this.cmbGroup); this.Controls.Add(this.lblGroup);
            this.Controls.Add(this.rbRawWkt); this.Controls.Add(this.rbCountry); this.Controls.Add(this.rbCategory);
            this.Font = new Font("Segoe UI", 9F);
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow; this.Name = "ConverterForm"; this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "ElbeRel Coordinate Converter";
            this.ResumeLayout(false); this.PerformLayout();
        }
    }
}
