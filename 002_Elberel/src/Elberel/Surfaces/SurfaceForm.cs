/*
 * Collects terrain-surface settings on three tabs (TIN, section, contours) and hands each action
 * to the host through events. Every action button except Close goes through Raise, which first
 * rebuilds the three option objects from the current control values, so a handler reads fresh
 * settings from the form. The Load and Save buttons set LandXmlPath only when the file dialog
 * returns OK, and only then raise their event. SetInfo lets the host write the status line from
 * any thread.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ElbeRel.Ui;

namespace ElbeRel.Surfaces
{
    /// <summary>
    /// Panel for the terrain surface: TIN build, section and contours.
    /// It collects the options and raises events for the host.
    /// </summary>
    public class SurfaceForm : ElbeRelForm
    {
        private Label lblInfo;
        private TabControl tabs;
        private TabPage tabTin, tabSection, tabContours;

        // TIN
        private Label lblTinLayer;
        private TextBox txtTinLayer;
        private Label lblTinColor;
        private NumericUpDown numTinColor;
        private GroupBox grpDraw;
        private RadioButton rdoFaces, rdoMesh;
        private CheckBox chkBreaklines;

        // Section
        private Label lblVE;
        private NumericUpDown numVE;
        private GroupBox grpSampling;
        private RadioButton rdoExact, rdoStep;
        private NumericUpDown numStep;
        private Label lblSecLayer;
        private TextBox txtSecLayer;
        private Label lblSecColor;
        private NumericUpDown numSecColor;

        // Contours
        private Label lblInterval;
        private NumericUpDown numInterval;
        private Label lblBase;
        private NumericUpDown numBase;
        private Label lblPrefix;
        private TextBox txtPrefix;
        private Label lblConColor;
        private NumericUpDown numConColor;

        private System.ComponentModel.IContainer components = null;

        public SurfaceForm()
        {
            InitializeComponent();

            // Runs once so the initial state matches the default radio choice: rdoExact is
            // checked, so numStep starts disabled. Listening to rdoExact alone is enough because
            // both radios share grpSampling, so switching to either one fires rdoExact's
            // CheckedChanged.
            SyncStepEnabled();
            rdoExact.CheckedChanged += (s, e) => SyncStepEnabled();
        }

        /// <summary>Updates the status line (thread-safe).</summary>
        public void SetInfo(string text)
        {
            // Off the UI thread, BeginInvoke queues the assignment and returns at once, so the
            // label may change after SetInfo has returned.
            if (lblInfo.InvokeRequired)
                lblInfo.BeginInvoke(new Action(() => lblInfo.Text = text));
            else
                lblInfo.Text = text ?? "";
        }

        private void SyncStepEnabled() => numStep.Enabled = rdoStep.Checked;

        /// <summary>
        /// Builds new objects on every call, so a reference the host kept from an earlier event
        /// still holds the old values. The colour casts to short always fit, because each colour
        /// box is limited to 0–255. SampleStep is copied even when ExactCrossings is true.
        /// </summary>
        private void BuildOptions()
        {
            TinOptions = new SurfaceTinOptions
            {
                LayerName = Trim(txtTinLayer.Text, "ELBEREL_TIN"),
                ColorIndex = (short)numTinColor.Value,
                DrawMode = rdoMesh.Checked ? TinDrawMode.PolyFaceMesh : TinDrawMode.Faces3D,
                PromptBreaklines = chkBreaklines.Checked
            };
            SectionOptions = new SurfaceSectionOptions
            {
                VerticalExaggeration = (double)numVE.Value,
                ExactCrossings = rdoExact.Checked,
                SampleStep = (double)numStep.Value,
                LayerName = Trim(txtSecLayer.Text, "ELBEREL_SECTION"),
                ColorIndex = (short)numSecColor.Value
            };
            ContoursOptions = new SurfaceContoursOptions
            {
                Interval = (double)numInterval.Value,
                BaseElevation = (double)numBase.Value,
                LayerPrefix = Trim(txtPrefix.Text, "CONTOUR_"),
                ColorIndex = (short)numConColor.Value
            };
        }

        /// <summary>
        /// Null until the first button that goes through Raise is clicked.
        /// </summary>
        public SurfaceTinOptions TinOptions { get; private set; }
        public SurfaceSectionOptions SectionOptions { get; private set; }
        public SurfaceContoursOptions ContoursOptions { get; private set; }

        /// <summary>
        /// LandXML file selected in the last Load/Save click (empty if none).
        /// </summary>
        public string LandXmlPath { get; private set; } = "";

        public event EventHandler BuildPointsRequested;
        public event EventHandler ReadDrawingRequested;
        public event EventHandler SectionRequested;
        public event EventHandler ContoursRequested;
        public event EventHandler LoadXmlRequested;
        public event EventHandler SaveXmlRequested;

        private void btnBuildPoints_Click(object sender, EventArgs e) => Raise(BuildPointsRequested);
        private void btnReadDrawing_Click(object sender, EventArgs e) => Raise(ReadDrawingRequested);
        private void btnSection_Click(object sender, EventArgs e) => Raise(SectionRequested);
        private void btnContours_Click(object sender, EventArgs e) => Raise(ContoursRequested);
        private void btnClose_Click(object sender, EventArgs e) => Close();

        private void btnLoadXml_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Title = "Load LandXML surface";
                ofd.Filter = "LandXML (*.xml)|*.xml|All files (*.*)|*.*";
                // On cancel, LandXmlPath keeps the previous path and no event is raised.
                if (ofd.ShowDialog(this) != DialogResult.OK) return;
                LandXmlPath = ofd.FileName;
                Raise(LoadXmlRequested);
            }
        }

        private void btnSaveXml_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                sfd.Title = "Save surface as LandXML";
                sfd.Filter = "LandXML (*.xml)|*.xml";
                sfd.DefaultExt = "xml";
                // With DefaultExt set, a typed name without an extension gets one added, for
                // example "site" becomes "site.xml".
                sfd.AddExtension = true;
                if (sfd.ShowDialog(this) != DialogResult.OK) return;
                LandXmlPath = sfd.FileName;
                Raise(SaveXmlRequested);
            }
        }

        /// <summary>
        /// The options are rebuilt before the null check, so they are refreshed even when nothing
        /// has subscribed to the event.
        /// </summary>
        private void Raise(EventHandler handler)
        {
            BuildOptions();
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Blank or whitespace-only input falls back to the default name, for example "   " gives
        /// "ELBEREL_TIN". Other input is trimmed, for example " TOPO " gives "TOPO".
        /// </summary>
        private static string Trim(string s, string fallback)
        {
            s = (s ?? "").Trim();
            return s.Length == 0 ? fallback : s;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        #region Designer

        /// <summary>
        /// Creates an auto-sized label at a fixed pixel position.
        /// </summary>
        private static Label L(string text, int x, int y)
        {
            return new Label { AutoSize = true, Text = text, Location = new Point(x, y) };
        }

        /// <summary>
        /// Creates every control, including numStep and rdoStep, so it must run before the
        /// constructor calls SyncStepEnabled and attaches its handler.
        /// </summary>
        private void InitializeComponent()
        {
            // Tabs
            tabTin = new TabPage { Text = "Build TIN" };
            lblTinLayer = L("Output layer:", 12, 14);
            txtTinLayer = new TextBox { Location = new Point(100, 11), Size = new Size(218, 23), Text = "ELBEREL_TIN" };
            lblTinColor = L("Colour (ACI):", 12, 44);
            numTinColor = new NumericUpDown { Location = new Point(100, 41), Size = new Size(60, 23), Minimum = 0m, Maximum = 255m, Value = 8m };
            grpDraw = new GroupBox { Text = "Draw as", Location = new Point(12, 72), Size = new Size(330, 72) };
            rdoFaces = new RadioButton { AutoSize = true, Text = "3D faces (one per triangle)", Location = new Point(12, 20), Checked = true };
            rdoMesh = new RadioButton { AutoSize = true, Text = "Single PolyFaceMesh", Location = new Point(12, 44) };
            grpDraw.Controls.AddRange(new Control[] { rdoFaces, rdoMesh });
            chkBreaklines = new CheckBox { AutoSize = true, Text = "Prompt for breaklines", Location = new Point(12, 152), Checked = true };
            btnBuildPoints = B("Build from points ▶", 12, 178, 150, btnBuildPoints_Click);
            btnReadDrawing = B("From drawing…", 170, 178, 120, btnReadDrawing_Click);
            tabTin.Controls.AddRange(new Control[] { lblTinLayer, txtTinLayer, lblTinColor, numTinColor, grpDraw,
                chkBreaklines, btnBuildPoints, btnReadDrawing });

            tabSection = new TabPage { Text = "Section" };
            lblVE = L("Vertical exaggeration:", 12, 14);
            numVE = new NumericUpDown { Location = new Point(160, 11), Size = new Size(70, 23), DecimalPlaces = 2, Increment = 0.5m, Minimum = 0.1m, Maximum = 100m, Value = 1m };
            grpSampling = new GroupBox { Text = "Sampling", Location = new Point(12, 40), Size = new Size(330, 80) };
            rdoExact = new RadioButton { AutoSize = true, Text = "At terrain breaks (exact)", Location = new Point(12, 20), Checked = true };
            rdoStep = new RadioButton { AutoSize = true, Text = "Fixed step (m):", Location = new Point(12, 46) };
            numStep = new NumericUpDown { Location = new Point(140, 44), Size = new Size(70, 23), DecimalPlaces = 2, Increment = 0.5m, Minimum = 0.1m, Maximum = 1000m, Value = 1m };
            grpSampling.Controls.AddRange(new Control[] { rdoExact, rdoStep, numStep });
            lblSecLayer = L("Output layer:", 12, 130);
            txtSecLayer = new TextBox { Location = new Point(100, 127), Size = new Size(218, 23), Text = "ELBEREL_SECTION" };
            lblSecColor = L("Colour (ACI):", 12, 158);
            numSecColor = new NumericUpDown { Location = new Point(100, 155), Size = new Size(60, 23), Minimum = 0m, Maximum = 255m, Value = 3m };
            btnSection = B("Cut section ▶", 12, 184, 150, btnSection_Click);
            tabSection.Controls.AddRange(new Control[] { lblVE, numVE, grpSampling, lblSecLayer, txtSecLayer,
                lblSecColor, numSecColor, btnSection });

            tabContours = new TabPage { Text = "Contours" };
            lblInterval = L("Interval (m):", 12, 14);
            numInterval = new NumericUpDown { Location = new Point(140, 11), Size = new Size(80, 23), DecimalPlaces = 2, Increment = 0.5m, Minimum = 0.01m, Maximum = 10000m, Value = 1m };
            lblBase = L("Base elevation (m):", 12, 44);
            numBase = new NumericUpDown { Location = new Point(140, 41), Size = new Size(80, 23), DecimalPlaces = 2, Increment = 1m, Minimum = -100000m, Maximum = 100000m, Value = 0m };
            lblPrefix = L("Layer prefix:", 12, 74);
            txtPrefix = new TextBox { Location = new Point(140, 71), Size = new Size(180, 23), Text = "CONTOUR_" };
            lblConColor = L("Colour (ACI):", 12, 104);
            numConColor = new NumericUpDown { Location = new Point(140, 101), Size = new Size(60, 23), Minimum = 0m, Maximum = 255m, Value = 3m };
            btnContours = B("Draw contours ▶", 12, 136, 150, btnContours_Click);
            tabContours.Controls.AddRange(new Control[] { lblInterval, numInterval, lblBase, numBase,
                lblPrefix, txtPrefix, lblConColor, numConColor, btnContours });

            // Shell
            lblInfo = new Label
            {
                AutoSize = false,
                Location = new Point(12, 9),
                Size = new Size(360, 18),
                ForeColor = SystemColors.HotTrack
            };
            tabs = new TabControl
            {
                Location = new Point(12, 30),
                Size = new Size(360, 244)
            };
            tabs.Controls.AddRange(new Control[] { tabTin, tabSection, tabContours });

            btnLoadXml = B("Load LandXML…", 12, 282, 118, btnLoadXml_Click);
            btnSaveXml = B("Save LandXML…", 136, 282, 118, btnSaveXml_Click);
            btnClose = B("Close", 296, 282, 76, btnClose_Click);

            // Form
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(384, 322);
            Controls.AddRange(new Control[] { lblInfo, tabs, btnLoadXml, btnSaveXml, btnClose });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            CancelButton = btnClose;
            StartPosition = FormStartPosition.CenterParent;
            Name = "SurfaceForm";
            Text = "Terrain Surface";
        }

        /// <summary>
        /// Creates a button 28 pixels high and wires its Click handler, so each designer line makes
        /// one working button.
        /// </summary>
        private static Button B(string text, int x, int y, int w, EventHandler click)
        {
            Button b = new Button { Text = text, Location = new Point(x, y), Size = new Size(w, 28) };
            b.Click += click;
            return b;
        }

        private global::System.Windows.Forms.Button btnBuildPoints;
        private global::System.Windows.Forms.Button btnReadDrawing;
        private global::System.Windows.Forms.Button btnSection;
        private global::System.Windows.Forms.Button btnContours;
        private global::System.Windows.Forms.Button btnLoadXml;
        private global::System.Windows.Forms.Button btnSaveXml;
        private global::System.Windows.Forms.Button btnClose;

        #endregion
    }
}
