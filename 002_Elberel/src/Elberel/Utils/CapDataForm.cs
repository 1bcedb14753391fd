/*
 * Collects a property name, a value, a layer filter and options, and turns button clicks into
 * events for the host. The host does the drawing work and pushes results back through
 * SetProperties, SetValues, SetReport and SetStatus. The host reads input through the trimmed
 * read-only properties, so entries made only of whitespace count as blank. Attach and select-all
 * check their fields first; when input is missing they show a status message instead of raising an
 * event. Each activation of the window and each click on the system-data option raise
 * RefreshRequested so the lists can be refilled.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ElbeRel.Utils
{
    /// <summary>
    /// "Extended data manager" — attach CAD properties (XData) to entities and
    /// report/select entities by them. The form only collects input and raises
    /// events; the host performs the CAD operations.
    /// </summary>
    public class CapDataForm : ElbeRel.Ui.ElbeRelForm
    {
        /// <summary>Raised when the user asks to attach the typed property/value to the selection.</summary>
        public event EventHandler AttachClicked;
        /// <summary>Raised to select every entity with the typed property (and optional value).</summary>
        public event EventHandler SelectAllClicked;
        /// <summary>Raised to apply the current layer filter.</summary>
        public event EventHandler ApplyFilterClicked;
        /// <summary>Raised to deselect all entities.</summary>
        public event EventHandler DeselectClicked;
        /// <summary>Raised to hide the selected entities.</summary>
        public event EventHandler HideClicked;
        /// <summary>Raised to unhide all entities.</summary>
        public event EventHandler UnhideClicked;
        /// <summary>Raised when the form is activated or the system-data option is clicked — the host refills the lists.</summary>
        public event EventHandler RefreshRequested;

        private Label lblTitle;
        private Label lblProperty;
        private ComboBox cboProperty;
        private Label lblValue;
        private ComboBox cboValue;
        private Label lblDataType;
        private ComboBox cboDataType;
        private Label lblTypeHint;
        private Button btnAttach;
        private Button btnSelectAll;
        private CheckBox chkKeepSelected;
        private Label lblBlankHint;
        private Label lblLayerFilter;
        private TextBox txtLayerFilter;
        private Button btnApplyFilter;
        private Button btnDeselect;
        private Button btnHide;
        private Button btnUnhide;
        private Label lblValues;
        private ListBox lstValues;
        private Label lblReport;
        private TextBox txtReport;
        private CheckBox chkIncludeCap;
        private Button btnDismiss;
        private Label lblStatus;
        private System.ComponentModel.IContainer components = null;

        public CapDataForm()
        {
            InitializeComponent();
            // Fires on every activation, including the first show and each return of focus, so the
            // lists can follow whichever drawing is active at that moment. With no handler
            // attached, nothing happens.
            Activated += (s, e) => RefreshRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Property name typed in the form.</summary>
        public string PropertyName => cboProperty.Text.Trim();
        /// <summary>Property value typed in the form (possibly empty).</summary>
        public string PropertyValue => cboValue.Text.Trim();
        /// <summary>Whether "Keep selected" is checked.</summary>
        public bool KeepSelected => chkKeepSelected.Checked;
        /// <summary>The layer-filter term currently in the form.</summary>
        public string LayerFilter => txtLayerFilter.Text.Trim();
        /// <summary>Whether the values list was asked to include ElbeRel's own data.</summary>
        public bool IncludeSystemData => chkIncludeCap.Checked;

        /// <summary>Host pushes the distinct XData property names it found in the active drawing.</summary>
        /// <param name="names">The distinct property names.</param>
        public void SetProperties(IEnumerable<string> names)
        {
            // Replaces the whole list. Names are added in the order given, and duplicates are
            // kept.
            cboProperty.Items.Clear();
            foreach (var n in names) cboProperty.Items.Add(n);
        }

        /// <summary>Host pushes the distinct property/value pairs found in the active drawing.</summary>
        /// <param name="pairs">The property→value pairs.</param>
        public void SetValues(IEnumerable<KeyValuePair<string, string>> pairs)
        {
            lstValues.Items.Clear();
            foreach (var p in pairs)
                lstValues.Items.Add(p.Key + "  =  " + p.Value);
        }

        /// <summary>The report text area.</summary>
        public void SetReport(string text) => txtReport.Text = text ?? "";

        /// <summary>The status line.</summary>
        public void SetStatus(string text) => lblStatus.Text = text ?? "";

        private void btnAttach_Click(object sender, EventArgs e)
        {
            // Both fields are required after trimming, so a value of "  " is rejected here and no
            // event is raised.
            if (PropertyName == "" || PropertyValue == "")
            {
                SetStatus("Fill in the property and value first.");
                return;
            }
            AttachClicked?.Invoke(this, EventArgs.Empty);
        }

        private void btnSelectAll_Click(object sender, EventArgs e)
        {
            // Only the property is required. A blank value is passed on, which the hint label
            // describes as selecting every entity that has that property.
            if (PropertyName == "")
            {
                SetStatus("Fill in the property first.");
                return;
            }
            SelectAllClicked?.Invoke(this, EventArgs.Empty);
        }

        private void btnApplyFilter_Click(object sender, EventArgs e) =>
            ApplyFilterClicked?.Invoke(this, EventArgs.Empty);

        private void btnDeselect_Click(object sender, EventArgs e) =>
            DeselectClicked?.Invoke(this, EventArgs.Empty);

        private void btnHide_Click(object sender, EventArgs e) =>
            HideClicked?.Invoke(this, EventArgs.Empty);

        private void btnUnhide_Click(object sender, EventArgs e) =>
            UnhideClicked?.Invoke(this, EventArgs.Empty);

        private void btnDismiss_Click(object sender, EventArgs e) => this.Close();

        /// <summary>
        /// Raises the same refresh as activation. The checkbox has already toggled by the time
        /// Click fires, so IncludeSystemData returns the new state.
        /// </summary>
        private void chkIncludeCap_Click(object sender, EventArgs e) =>
            RefreshRequested?.Invoke(this, EventArgs.Empty);

        private void txtLayerFilter_Changed(object sender, EventArgs e) =>
            btnApplyFilter.Enabled = txtLayerFilter.Text.Trim().Length > 0;

        private void cboProperty_Changed(object sender, EventArgs e)
        {
            // Well-known properties pre-fill their usual candidate values.
            cboValue.Items.Clear();
            // This is wired to SelectedIndexChanged, so it runs only when an item is picked from
            // the list, not while typing. The candidates are cleared first, so a property not
            // listed here leaves the value list empty. Only pintura_material also sets the data
            // type; the other cases leave it as it was.
            switch (cboProperty.Text)
            {
                case "pintura_material":
                    cboValue.Items.AddRange(new object[] { "Tinta acrílica", "Termoplástico", "Plástico a frio" });
                    cboDataType.Text = "pintura_horizontal";
                    break;
                case "pintura_largura":
                    cboValue.Items.AddRange(new object[] { "0.10", "0.15", "0.20" });
                    break;
                case "pintura_espessura":
                    cboValue.Items.AddRange(new object[] { "0.5", "0.6", "1.5" });
                    break;
                case "tacha_refletividade":
                    cboValue.Items.AddRange(new object[] { "Monodirecional", "Bidirecional" });
                    break;
                case "película":
                    cboValue.Items.AddRange(new object[] { "I", "II", "III", "X" });
                    break;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        #region Designer-style layout

        /// <summary>
        /// Places the controls at fixed positions and wires the handlers. StartPosition is Manual,
        /// so the opening position depends on whoever sets Location. No accept or cancel button is
        /// assigned, so Enter and Escape trigger nothing here.
        /// </summary>
        private void InitializeComponent()
        {
            lblTitle = new Label();
            lblProperty = new Label();
            cboProperty = new ComboBox();
            lblValue = new Label();
            cboValue = new ComboBox();
            lblDataType = new Label();
            cboDataType = new ComboBox();
            lblTypeHint = new Label();
            btnAttach = new Button();
            btnSelectAll = new Button();
            chkKeepSelected = new CheckBox();
            lblBlankHint = new Label();
            lblLayerFilter = new Label();
            txtLayerFilter = new TextBox();
            btnApplyFilter = new Button();
            btnDeselect = new Button();
            btnHide = new Button();
            btnUnhide = new Button();
            lblValues = new Label();
            lstValues = new ListBox();
            lblReport = new Label();
            txtReport = new TextBox();
            chkIncludeCap = new CheckBox();
            btnDismiss = new Button();
            lblStatus = new Label();

            SuspendLayout();

            lblTitle.AutoSize = true;
            lblTitle.Location = new System.Drawing.Point(12, 10);
            lblTitle.ForeColor = System.Drawing.Color.Blue;
            lblTitle.Font = new System.Drawing.Font(System.Drawing.SystemFonts.DefaultFont, System.Drawing.FontStyle.Bold);
            lblTitle.Text = "eXtended Data Manager: set custom properties for any CAD";

            lblProperty.AutoSize = true;
            lblProperty.Location = new System.Drawing.Point(12, 38);
            lblProperty.Font = new System.Drawing.Font(System.Drawing.SystemFonts.DefaultFont, System.Drawing.FontStyle.Bold);
            lblProperty.Text = "Property";

            cboProperty.Location = new System.Drawing.Point(12, 58);
            cboProperty.Size = new System.Drawing.Size(150, 23);
            cboProperty.SelectedIndexChanged += new EventHandler(this.cboProperty_Changed);

            lblValue.AutoSize = true;
            lblValue.Location = new System.Drawing.Point(180, 38);
            lblValue.Font = new System.Drawing.Font(System.Drawing.SystemFonts.DefaultFont, System.Drawing.FontStyle.Bold);
            lblValue.Text = "Value";

            cboValue.Location = new System.Drawing.Point(180, 58);
            cboValue.Size = new System.Drawing.Size(150, 23);

            lblDataType.AutoSize = true;
            lblDataType.Location = new System.Drawing.Point(348, 38);
            lblDataType.Font = new System.Drawing.Font(System.Drawing.SystemFonts.DefaultFont, System.Drawing.FontStyle.Bold);
            lblDataType.Text = "DataType";

            cboDataType.Location = new System.Drawing.Point(348, 58);
            cboDataType.Size = new System.Drawing.Size(130, 23);

            lblTypeHint.AutoSize = true;
            lblTypeHint.Location = new System.Drawing.Point(12, 84);
            lblTypeHint.Text = "type in any value";

            btnAttach.Location = new System.Drawing.Point(12, 106);
            btnAttach.Size = new System.Drawing.Size(210, 40);
            btnAttach.Font = new System.Drawing.Font(System.Drawing.SystemFonts.DefaultFont, System.Drawing.FontStyle.Bold);
            btnAttach.Text = "Attach property/value\nto selection";
            btnAttach.Click += new EventHandler(this.btnAttach_Click);

            btnSelectAll.Location = new System.Drawing.Point(248, 106);
            btnSelectAll.Size = new System.Drawing.Size(230, 40);
            btnSelectAll.Text = "Select all property and value";
            btnSelectAll.Click += new EventHandler(this.btnSelectAll_Click);

            chkKeepSelected.AutoSize = true;
            chkKeepSelected.Location = new System.Drawing.Point(12, 152);
            chkKeepSelected.Text = "Keep selected";

            lblBlankHint.Location = new System.Drawing.Point(248, 150);
            lblBlankHint.Size = new System.Drawing.Size(230, 32);
            lblBlankHint.Text = "If value is blank will select all with that property";

            lblLayerFilter.AutoSize = true;
            lblLayerFilter.Location = new System.Drawing.Point(12, 186);
            lblLayerFilter.Font = new System.Drawing.Font(System.Drawing.SystemFonts.DefaultFont, System.Drawing.FontStyle.Bold);
            lblLayerFilter.Text = "Layer Filter";

            txtLayerFilter.Location = new System.Drawing.Point(12, 206);
            txtLayerFilter.Size = new System.Drawing.Size(210, 23);
            txtLayerFilter.TextChanged += new EventHandler(this.txtLayerFilter_Changed);

            btnApplyFilter.Location = new System.Drawing.Point(248, 202);
            btnApplyFilter.Size = new System.Drawing.Size(110, 28);
            btnApplyFilter.Text = "Apply filter";
            btnApplyFilter.Enabled = false;
            btnApplyFilter.Click += new EventHandler(this.btnApplyFilter_Click);

            btnDeselect.Location = new System.Drawing.Point(368, 202);
            btnDeselect.Size = new System.Drawing.Size(110, 28);
            btnDeselect.Text = "Deselect All";
            btnDeselect.Click += new EventHandler(this.btnDeselect_Click);

            btnHide.Location = new System.Drawing.Point(248, 236);
            btnHide.Size = new System.Drawing.Size(110, 28);
            btnHide.Text = "Hide selection";
            btnHide.Click += new EventHandler(this.btnHide_Click);

            btnUnhide.Location = new System.Drawing.Point(368, 236);
            btnUnhide.Size = new System.Drawing.Size(110, 28);
            btnUnhide.Text = "Unhide";
            btnUnhide.Click += new EventHandler(this.btnUnhide_Click);

            lblValues.AutoSize = true;
            lblValues.Location = new System.Drawing.Point(12, 274);
            lblValues.Text = "Values:";

            lstValues.Location = new System.Drawing.Point(12, 294);
            lstValues.Size = new System.Drawing.Size(466, 140);

            lblReport.AutoSize = true;
            lblReport.Location = new System.Drawing.Point(12, 444);
            lblReport.Text = "Report";

            txtReport.Location = new System.Drawing.Point(12, 464);
            txtReport.Size = new System.Drawing.Size(466, 130);
            txtReport.Multiline = true;
            txtReport.ReadOnly = true;
            txtReport.ScrollBars = ScrollBars.Both;
            txtReport.WordWrap = false;

            chkIncludeCap.AutoSize = true;
            chkIncludeCap.Location = new System.Drawing.Point(12, 606);
            chkIncludeCap.Text = "Include ElbeRel System Data";
            chkIncludeCap.Click += new EventHandler(this.chkIncludeCap_Click);

            btnDismiss.Location = new System.Drawing.Point(388, 600);
            btnDismiss.Size = new System.Drawing.Size(90, 28);
            btnDismiss.Text = "Dismiss";
            btnDismiss.Click += new EventHandler(this.btnDismiss_Click);

            lblStatus.AutoSize = true;
            lblStatus.Location = new System.Drawing.Point(12, 634);
            lblStatus.Text = "";

            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(492, 656);
            Controls.AddRange(new Control[] {
                lblTitle, lblProperty, cboProperty, lblValue, cboValue, lblDataType, cboDataType,
                lblTypeHint, btnAttach, btnSelectAll, chkKeepSelected, lblBlankHint,
                lblLayerFilter, txtLayerFilter, btnApplyFilter, btnDeselect, btnHide, btnUnhide,
                lblValues, lstValues, lblReport, txtReport, chkIncludeCap, btnDismiss, lblStatus
            });
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Name = "CapDataForm";
            Text = "CAD XData Manager";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
