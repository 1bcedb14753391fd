/*
 * Collects the settings for one no-overtaking consolidation run and hands control back through
 * RunClicked; the dialog does no geometry itself. A subscriber reacts to Run by reading Operation,
 * MinGap, MaxOffset, the two extra-option flags and OutputLayer, and can report progress back
 * through SetStatus. The two extra-option check boxes are enabled only while the consolidate
 * choice is selected.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using ElbeRel.Ui;

namespace ElbeRel.Consolidado
{
    /// <summary>
    /// Dialog that picks the consolidation operation along the eixo and its parameters.
    /// </summary>
    public class CapConsolidadoForm : ElbeRelForm
    {
        private GroupBox grpOp;
        private RadioButton rbUnion, rbLfo3, rbLfo4, rbSubtract, rbInverse, rbFillGaps;
        private Label lblGap;
        private TextBox txtGap;
        private Label lblMaxOffset;
        private TextBox txtMaxOffset;
        private CheckBox chkFill, chkInverse;
        private Label lblLayer;
        private TextBox txtLayer;
        private Label lblSina;
        private Button btnRun, btnClose;
        private Label lblStatus;

        public event EventHandler RunClicked;

        private System.ComponentModel.IContainer components = null;

        public CapConsolidadoForm()
        {
            InitializeComponent();

            // Only rbUnion is watched: radio buttons in one group uncheck each other, so moving
            // the selection onto or off rbUnion always raises its CheckedChanged.
            rbUnion.CheckedChanged += (s, e) => SyncEnabled();
            // Run once so the check boxes match the design-time selection before the user changes
            // anything.
            SyncEnabled();
        }

        /// <summary>The operation currently selected.</summary>
        public ConsolidadoOp Operation
        {
            // The checks run in a fixed order and fall back to Consolidate, which covers rbUnion
            // and also the case where no button is checked.
            get
            {
                if (rbLfo3.Checked) return ConsolidadoOp.OverlapLfo3;
                if (rbLfo4.Checked) return ConsolidadoOp.ExactlyOneLfo4;
                if (rbSubtract.Checked) return ConsolidadoOp.Subtract;
                if (rbInverse.Checked) return ConsolidadoOp.Inverse;
                if (rbFillGaps.Checked) return ConsolidadoOp.FillGaps;
                return ConsolidadoOp.Consolidate;
            }
        }

        /// <summary>Minimum allowed gap / tangent; 0 when blank or negative.</summary>
        public double MinGap
        {
            // A failed parse leaves v at 0; for example "2,5" becomes "2.5" and gives 2.5, while
            // "-3" is clamped to 0.
            get { double v; double.TryParse(Val(txtGap), NumberStyles.Any, CultureInfo.InvariantCulture, out v); return v < 0 ? 0 : v; }
        }

        /// <summary>Offset limit; 0 when blank or negative.</summary>
        public double MaxOffset
        {
            get { double v; double.TryParse(Val(txtMaxOffset), NumberStyles.Any, CultureInfo.InvariantCulture, out v); return v < 0 ? 0 : v; }
        }

        /// <summary>Also fill gaps below the minimum.</summary>
        public bool AlsoFillGaps { get { return chkFill.Checked; } }

        public bool AlsoInverse { get { return chkInverse.Checked; } }

        /// <summary>Target layer, trimmed (empty = default).</summary>
        public string OutputLayer { get { return (txtLayer.Text ?? "").Trim(); } }

        /// <summary>Status line.</summary>
        public void SetStatus(string s) { lblStatus.Text = s ?? ""; }

        private void SyncEnabled()
        {
            bool overlap = rbUnion.Checked;
            chkFill.Enabled = overlap;
            chkInverse.Enabled = overlap;
        }

        private void btnRun_Click(object s, EventArgs e)
        {
            if (RunClicked != null) RunClicked(this, EventArgs.Empty);
        }

        private void btnClose_Click(object s, EventArgs e) { Close(); }

        /// <summary>
        /// Commas become dots so either decimal separator parses under the invariant culture; a
        /// null box gives an empty string, which then parses to 0.
        /// </summary>
        private static string Val(TextBox t) { return t == null ? "" : (t.Text ?? "").Replace(',', '.'); }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            grpOp = new GroupBox();
            rbUnion = new RadioButton();
            rbLfo3 = new RadioButton();
            rbLfo4 = new RadioButton();
            rbSubtract = new RadioButton();
            rbInverse = new RadioButton();
            rbFillGaps = new RadioButton();
            lblGap = new Label();
            txtGap = new TextBox();
            lblMaxOffset = new Label();
            txtMaxOffset = new TextBox();
            chkFill = new CheckBox();
            chkInverse = new CheckBox();
            lblLayer = new Label();
            txtLayer = new TextBox();
            lblSina = new Label();
            btnRun = new Button();
            btnClose = new Button();
            lblStatus = new Label();
            grpOp.SuspendLayout();
            SuspendLayout();

            grpOp.Location = new Point(12, 10);
            grpOp.Size = new Size(330, 168);
            grpOp.Text = "Operation (along the eixo)";

            rbUnion.AutoSize = true;
            rbUnion.Location = new Point(14, 24);
            rbUnion.Checked = true;
            rbUnion.Text = "Consolidate (union of prohibitions)";

            rbLfo3.AutoSize = true;
            rbLfo3.Location = new Point(14, 47);
            rbLfo3.Text = "Overlap → LFO-3 (both directions)";

            rbLfo4.AutoSize = true;
            rbLfo4.Location = new Point(14, 70);
            rbLfo4.Text = "Exactly one → LFO-4 (single direction)";

            rbSubtract.AutoSize = true;
            rbSubtract.Location = new Point(14, 93);
            rbSubtract.Text = "Subtract  A \\ B  (two selections)";

            rbInverse.AutoSize = true;
            rbInverse.Location = new Point(14, 116);
            rbInverse.Text = "Inverse (overtaking-permitted zones)";

            rbFillGaps.AutoSize = true;
            rbFillGaps.Location = new Point(14, 139);
            rbFillGaps.Text = "Fill gaps (segments below the minimum)";

            grpOp.Controls.AddRange(new Control[] { rbUnion, rbLfo3, rbLfo4, rbSubtract, rbInverse, rbFillGaps });

            lblGap.AutoSize = true;
            lblGap.Location = new Point(12, 190);
            lblGap.Text = "Min tangent / gap:";

            txtGap.Location = new Point(132, 187);
            txtGap.Size = new Size(56, 23);
            txtGap.Text = "0";

            lblMaxOffset.AutoSize = true;
            lblMaxOffset.Location = new Point(196, 190);
            lblMaxOffset.Text = "Offset limit:";

            txtMaxOffset.Location = new Point(268, 187);
            txtMaxOffset.Size = new Size(74, 23);

            chkFill.AutoSize = true;
            chkFill.Location = new Point(14, 218);
            chkFill.Text = "Also fill gaps below the minimum";

            chkInverse.AutoSize = true;
            chkInverse.Location = new Point(14, 240);
            chkInverse.Text = "Also draw the inverse (permitted) zones";

            lblLayer.AutoSize = true;
            lblLayer.Location = new Point(12, 266);
            lblLayer.Text = "Output layer (blank = default):";

            txtLayer.Location = new Point(190, 263);
            txtLayer.Size = new Size(152, 23);

            lblSina.AutoSize = true;
            lblSina.Location = new Point(12, 294);
            lblSina.ForeColor = Color.DimGray;
            lblSina.Text = "Sinalizar (LFO-2/3/4 + R-7): em desenvolvimento.";

            btnRun.Location = new Point(132, 318);
            btnRun.Size = new Size(120, 30);
            btnRun.Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold);
            btnRun.Text = "Run";
            btnRun.Click += btnRun_Click;

            btnClose.Location = new Point(262, 318);
            btnClose.Size = new Size(80, 30);
            btnClose.Text = "Close";
            btnClose.Click += btnClose_Click;

            lblStatus.AutoSize = true;
            lblStatus.Location = new Point(12, 354);
            lblStatus.ForeColor = Color.DimGray;
            lblStatus.Text = "";

            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(354, 384);
            Controls.AddRange(new Control[] { grpOp, lblGap, txtGap, lblMaxOffset, txtMaxOffset, chkFill, chkInverse, lblLayer, txtLayer, lblSina, btnRun, btnClose, lblStatus });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Name = "CapConsolidadoForm";
            Text = "Consolidar proibição de ultrapassagem";
            CancelButton = btnClose;

            grpOp.ResumeLayout(false);
            grpOp.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
