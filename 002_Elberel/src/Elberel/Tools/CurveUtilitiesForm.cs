/*
 * A dialog that turns a radio-button choice into exactly one static call on CurveUtilitiesRunner,
 * passing the host and the option values read from the form. btnRun_Click picks the operation
 * through Selected, converts any numeric text with ParseNum, runs the call and reports progress,
 * success or the error message in lblStatus. The try/finally ensures the form is shown again
 * whether the call returns or throws. Controls are created only in InitializeComponent, so the
 * constructor must call it before any handler runs.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ElbeRel.Cad;
using ElbeRel.Ui;
namespace ElbeRel.Tools
{
    /// <summary><b>Polyline Utilities</b> dialog — the GUI for every command in
    /// <c>CurveUtilitiesRunner</c>: pick one operation, set its options, press Run. Covers all curve
    /// edits (explode, reverse, bboxes, dedupe, extract points, tessellate, overlaps, straights, join,
    /// area trim) in one place. It hides while the op captures geometry, then reappears.</summary>
    public class CurveUtilitiesForm : ElbeRelForm
    {
        /// <summary>
        /// Set once in the constructor and handed unchanged to every runner call.
        /// </summary>
        private readonly ICadHost _host;

        public CurveUtilitiesForm(ICadHost host)
        {
            _host = host;
            InitializeComponent();
        }

        private enum Op
        {
            Explode, Reverse, BBoxEach, BBoxAll, RemoveDuplicateVerts, ExtractPoints, Tesselate,
            CheckOverlaps, RemoveStraight, Join, AreaTrimInside, AreaTrimOutside,
        }

        /// <summary>
        /// Checks each radio button in turn and falls through to Explode when none of the others is
        /// checked. Explode is also the default checked button in the designer.
        /// </summary>
        private Op Selected()
        {
            if (rbReverse.Checked) return Op.Reverse;
            if (rbBBoxEach.Checked) return Op.BBoxEach;
            if (rbBBoxAll.Checked) return Op.BBoxAll;
            if (rbRemoveDup.Checked) return Op.RemoveDuplicateVerts;
            if (rbExtractPoints.Checked) return Op.ExtractPoints;
            if (rbTesselate.Checked) return Op.Tesselate;
            if (rbCheckOverlaps.Checked) return Op.CheckOverlaps;
            if (rbRemoveStraight.Checked) return Op.RemoveStraight;
            if (rbJoin.Checked) return Op.Join;
            if (rbAreaTrimInside.Checked) return Op.AreaTrimInside;
            if (rbAreaTrimOutside.Checked) return Op.AreaTrimOutside;
            return Op.Explode;
        }

        private void btnClose_Click(object sender, EventArgs e) => Close();

        private void btnRun_Click(object sender, EventArgs e)
        {
            Op op = Selected();
            try
            {
                // The operation name becomes the status text first, so a later failure message
                // keeps the same prefix.
                lblStatus.Text = op + "…";
                Hide();
                switch (op)
                {
                    case Op.Explode:
                        // A minimum extent that cannot be parsed becomes 0.
                        CurveUtilitiesRunner.ExplodeToSegments(_host,
                            chkIncludeArcs.Checked, chkIncludeLines.Checked,
                            ParseNum(txtMinExtent.Text, 0));
                        break;
                    case Op.Reverse: CurveUtilitiesRunner.Reverse(_host); break;
                    case Op.BBoxEach: CurveUtilitiesRunner.BoundingBoxEach(_host); break;
                    case Op.BBoxAll: CurveUtilitiesRunner.BoundingBoxAll(_host); break;
                    case Op.RemoveDuplicateVerts: CurveUtilitiesRunner.RemoveDuplicateVertices(_host); break;
                    case Op.ExtractPoints: CurveUtilitiesRunner.ExtractPoints(_host); break;
                    case Op.Tesselate:
                        CurveUtilitiesRunner.Tesselate(_host, ParseNum(txtTesselate.Text, 0.5));
                        break;
                    case Op.CheckOverlaps: CurveUtilitiesRunner.CheckOverlaps(_host); break;
                    case Op.RemoveStraight:
                        CurveUtilitiesRunner.RemoveRedundantStraightVertices(_host, ParseNum(txtAnglePrec.Text, 1.0));
                        break;
                    case Op.Join:
                        CurveUtilitiesRunner.JoinTouchingCurves(_host, ParseNum(txtGapTol.Text, 1e-3));
                        break;
                    case Op.AreaTrimInside:
                        // The same runner method serves both trims; the boolean is false here for
                        // Inside and true below for Outside, and both share the two Area Trim
                        // checkboxes.
                        CurveUtilitiesRunner.AreaTrim(_host, false, chkIncludeUntouched.Checked, chkCloseEdges.Checked);
                        break;
                    case Op.AreaTrimOutside:
                        CurveUtilitiesRunner.AreaTrim(_host, true, chkIncludeUntouched.Checked, chkCloseEdges.Checked);
                        break;
                }
                lblStatus.Text = op + " — done.";
            }
            catch (Exception ex)
            {
                // Any exception from the runner ends here with only its message shown; finally
                // still re-shows the form.
                lblStatus.Text = op + " — error: " + ex.Message;
            }
            finally { Show(); }
        }

        /// <summary>
        /// Normalises a text field to a double, or returns the fallback. Null becomes empty, and
        /// commas become dots before parsing with the invariant culture. For example, "0,25" parses
        /// as 0.25 and "2e-3" as 0.002. "1,000.5" becomes "1.000.5", which fails to parse, and ""
        /// also fails, so both return the fallback.
        /// </summary>
        private static double ParseNum(string s, double fallback)
        {
            s = (s ?? "").Trim().Replace(',', '.');
            return double.TryParse(s, System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture, out double v) ? v : fallback;
        }

        #region Designer

        private System.ComponentModel.IContainer? components = null;
        private GroupBox grpOps;
        private RadioButton rbExplode, rbReverse, rbBBoxEach, rbBBoxAll, rbRemoveDup, rbExtractPoints,
            rbTesselate, rbCheckOverlaps, rbRemoveStraight, rbJoin, rbAreaTrimInside, rbAreaTrimOutside;
        private GroupBox grpOptions;
        private CheckBox chkIncludeArcs, chkIncludeLines, chkIncludeUntouched, chkCloseEdges;
        private Label lblMinExtent, lblTesselate, lblAnglePrec, lblGapTol;
        private TextBox txtMinExtent, txtTesselate, txtAnglePrec, txtGapTol;
        private Button btnRun, btnClose;
        private Label lblStatus;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The text box defaults 0, 0.5, 1 and 0.001 are the same values btnRun_Click uses as
        /// fallbacks, so an empty or invalid field behaves like an untouched one.
        /// </summary>
        private void InitializeComponent()
        {
            this.grpOps = new System.Windows.Forms.GroupBox();
            this.rbExplode = new System.Windows.Forms.RadioButton();
            this.rbReverse = new System.Windows.Forms.RadioButton();
            this.rbBBoxEach = new System.Windows.Forms.RadioButton();
            this.rbBBoxAll = new System.Windows.Forms.RadioButton();
            this.rbRemoveDup = new System.Windows.Forms.RadioButton();
            this.rbExtractPoints = new System.Windows.Forms.RadioButton();
            this.rbTesselate = new System.Windows.Forms.RadioButton();
            this.rbCheckOverlaps = new System.Windows.Forms.RadioButton();
            this.rbRemoveStraight = new System.Windows.Forms.RadioButton();
            this.rbJoin = new System.Windows.Forms.RadioButton();
            this.rbAreaTrimInside = new System.Windows.Forms.RadioButton();
            this.rbAreaTrimOutside = new System.Windows.Forms.RadioButton();
            this.grpOptions = new System.Windows.Forms.GroupBox();
            this.chkIncludeArcs = new System.Windows.Forms.CheckBox();
            this.chkIncludeLines = new System.Windows.Forms.CheckBox();
            this.chkIncludeUntouched = new System.Windows.Forms.CheckBox();
            this.chkCloseEdges = new System.Windows.Forms.CheckBox();
            this.lblMinExtent = new System.Windows.Forms.Label();
            this.txtMinExtent = new System.Windows.Forms.TextBox();
            this.lblTesselate = new System.Windows.Forms.Label();
            this.txtTesselate = new System.Windows.Forms.TextBox();
            this.lblAnglePrec = new System.Windows.Forms.Label();
            this.txtAnglePrec = new System.Windows.Forms.TextBox();
            this.lblGapTol = new System.Windows.Forms.Label();
            this.txtGapTol = new System.Windows.Forms.TextBox();
            this.btnRun = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.lblStatus = new System.Windows.Forms.Label();
            this.grpOps.SuspendLayout();
            this.grpOptions.SuspendLayout();
            this.SuspendLayout();

            // grpOps
            this.grpOps.Controls.Add(this.rbExplode);
            this.grpOps.Controls.Add(this.rbReverse);
            this.grpOps.Controls.Add(this.rbBBoxEach);
            this.grpOps.Controls.Add(this.rbBBoxAll);
            this.grpOps.Controls.Add(this.rbRemoveDup);
            this.grpOps.Controls.Add(this.rbExtractPoints);
            this.grpOps.Controls.Add(this.rbTesselate);
            this.grpOps.Controls.Add(this.rbCheckOverlaps);
            this.grpOps.Controls.Add(this.rbRemoveStraight);
            this.grpOps.Controls.Add(this.rbJoin);
            this.grpOps.Controls.Add(this.rbAreaTrimInside);
            this.grpOps.Controls.Add(this.rbAreaTrimOutside);
            this.grpOps.Location = new System.Drawing.Point(12, 8);
            this.grpOps.Name = "grpOps";
            this.grpOps.Size = new System.Drawing.Size(312, 318);
            this.grpOps.TabIndex = 0;
            this.grpOps.TabStop = false;
            this.grpOps.Text = "Operation";

            // radio buttons
            this.rbExplode.Checked = true;
            this.rbExplode.Location = new System.Drawing.Point(16, 22);
            this.rbExplode.Name = "rbExplode";
            this.rbExplode.Size = new System.Drawing.Size(288, 22);
            this.rbExplode.TabIndex = 0;
            this.rbExplode.TabStop = true;
            this.rbExplode.Text = "Explode to segments";
            this.rbReverse.Location = new System.Drawing.Point(16, 46);
            this.rbReverse.Name = "rbReverse";
            this.rbReverse.Size = new System.Drawing.Size(288, 22);
            this.rbReverse.TabIndex = 1;
            this.rbReverse.Text = "Reverse";
            this.rbBBoxEach.Location = new System.Drawing.Point(16, 70);
            this.rbBBoxEach.Name = "rbBBoxEach";
            this.rbBBoxEach.Size = new System.Drawing.Size(288, 22);
            this.rbBBoxEach.TabIndex = 2;
            this.rbBBoxEach.Text = "Bounding box — each";
            this.rbBBoxAll.Location = new System.Drawing.Point(16, 94);
            this.rbBBoxAll.Name = "rbBBoxAll";
            this.rbBBoxAll.Size = new System.Drawing.Size(288, 22);
            this.rbBBoxAll.TabIndex = 3;
            this.rbBBoxAll.Text = "Bounding box — all (combined)";
            this.rbRemoveDup.Location = new System.Drawing.Point(16, 118);
            this.rbRemoveDup.Name = "rbRemoveDup";
            this.rbRemoveDup.Size = new System.Drawing.Size(288, 22);
            this.rbRemoveDup.TabIndex = 4;
            this.rbRemoveDup.Text = "Remove duplicate vertices";
            this.rbExtractPoints.Location = new System.Drawing.Point(16, 142);
            this.rbExtractPoints.Name = "rbExtractPoints";
            this.rbExtractPoints.Size = new System.Drawing.Size(288, 22);
            this.rbExtractPoints.TabIndex = 5;
            this.rbExtractPoints.Text = "Extract points (vertices)";
            this.rbTesselate.Location = new System.Drawing.Point(16, 166);
            this.rbTesselate.Name = "rbTesselate";
            this.rbTesselate.Size = new System.Drawing.Size(288, 22);
            this.rbTesselate.TabIndex = 6;
            this.rbTesselate.Text = "Tesselate (arcs → segments)";
            this.rbCheckOverlaps.Location = new System.Drawing.Point(16, 190);
            this.rbCheckOverlaps.Name = "rbCheckOverlaps";
            this.rbCheckOverlaps.Size = new System.Drawing.Size(288, 22);
            this.rbCheckOverlaps.TabIndex = 7;
            this.rbCheckOverlaps.Text = "Check overlapping / duplicates";
            this.rbRemoveStraight.Location = new System.Drawing.Point(16, 214);
            this.rbRemoveStraight.Name = "rbRemoveStraight";
            this.rbRemoveStraight.Size = new System.Drawing.Size(288, 22);
            this.rbRemoveStraight.TabIndex = 8;
            this.rbRemoveStraight.Text = "Remove redundant straight vertices";
            this.rbJoin.Location = new System.Drawing.Point(16, 238);
            this.rbJoin.Name = "rbJoin";
            this.rbJoin.Size = new System.Drawing.Size(288, 22);
            this.rbJoin.TabIndex = 9;
            this.rbJoin.Text = "Join touching curves";
            this.rbAreaTrimInside.Location = new System.Drawing.Point(16, 262);
            this.rbAreaTrimInside.Name = "rbAreaTrimInside";
            this.rbAreaTrimInside.Size = new System.Drawing.Size(288, 22);
            this.rbAreaTrimInside.TabIndex = 10;
            this.rbAreaTrimInside.Text = "Area Trim — Inside (remove inside the edge)";
            this.rbAreaTrimOutside.Location = new System.Drawing.Point(16, 286);
            this.rbAreaTrimOutside.Name = "rbAreaTrimOutside";
            this.rbAreaTrimOutside.Size = new System.Drawing.Size(288, 22);
            this.rbAreaTrimOutside.TabIndex = 11;
            this.rbAreaTrimOutside.Text = "Area Trim — Outside (remove outside the edge)";

            // grpOptions
            this.grpOptions.Controls.Add(this.chkIncludeArcs);
            this.grpOptions.Controls.Add(this.chkIncludeLines);
            this.grpOptions.Controls.Add(this.chkIncludeUntouched);
            this.grpOptions.Controls.Add(this.chkCloseEdges);
            this.grpOptions.Controls.Add(this.lblMinExtent);
            this.grpOptions.Controls.Add(this.txtMinExtent);
            this.grpOptions.Controls.Add(this.lblTesselate);
            this.grpOptions.Controls.Add(this.txtTesselate);
            this.grpOptions.Controls.Add(this.lblAnglePrec);
            this.grpOptions.Controls.Add(this.txtAnglePrec);
            this.grpOptions.Controls.Add(this.lblGapTol);
            this.grpOptions.Controls.Add(this.txtGapTol);
            this.grpOptions.Location = new System.Drawing.Point(12, 332);
            this.grpOptions.Name = "grpOptions";
            this.grpOptions.Size = new System.Drawing.Size(312, 238);
            this.grpOptions.TabIndex = 1;
            this.grpOptions.TabStop = false;
            this.grpOptions.Text = "Options";
            this.chkIncludeArcs.Checked = true;
            this.chkIncludeArcs.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkIncludeArcs.Location = new System.Drawing.Point(16, 22);
            this.chkIncludeArcs.Name = "chkIncludeArcs";
            this.chkIncludeArcs.Size = new System.Drawing.Size(288, 20);
            this.chkIncludeArcs.TabIndex = 0;
            this.chkIncludeArcs.Text = "Explode: include arcs";
            this.chkIncludeLines.Checked = true;
            this.chkIncludeLines.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkIncludeLines.Location = new System.Drawing.Point(16, 46);
            this.chkIncludeLines.Name = "chkIncludeLines";
            this.chkIncludeLines.Size = new System.Drawing.Size(288, 20);
            this.chkIncludeLines.TabIndex = 1;
            this.chkIncludeLines.Text = "Explode: include lines";
            this.chkIncludeUntouched.Checked = true;
            this.chkIncludeUntouched.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkIncludeUntouched.Location = new System.Drawing.Point(16, 70);
            this.chkIncludeUntouched.Name = "chkIncludeUntouched";
            this.chkIncludeUntouched.Size = new System.Drawing.Size(288, 20);
            this.chkIncludeUntouched.TabIndex = 2;
            this.chkIncludeUntouched.Text = "Area Trim: include untouched entities";
            this.chkCloseEdges.Checked = true;
            this.chkCloseEdges.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkCloseEdges.Location = new System.Drawing.Point(16, 94);
            this.chkCloseEdges.Name = "chkCloseEdges";
            this.chkCloseEdges.Size = new System.Drawing.Size(288, 20);
            this.chkCloseEdges.TabIndex = 3;
            this.chkCloseEdges.Text = "Area Trim: close open edge";
            this.lblMinExtent.Location = new System.Drawing.Point(16, 123);
            this.lblMinExtent.Name = "lblMinExtent";
            this.lblMinExtent.Size = new System.Drawing.Size(204, 18);
            this.lblMinExtent.TabIndex = 4;
            this.lblMinExtent.Text = "Explode min segment length";
            this.txtMinExtent.Location = new System.Drawing.Point(226, 120);
            this.txtMinExtent.Name = "txtMinExtent";
            this.txtMinExtent.Size = new System.Drawing.Size(70, 20);
            this.txtMinExtent.TabIndex = 5;
            this.txtMinExtent.Text = "0";
            this.lblTesselate.Location = new System.Drawing.Point(16, 151);
            this.lblTesselate.Name = "lblTesselate";
            this.lblTesselate.Size = new System.Drawing.Size(204, 18);
            this.lblTesselate.TabIndex = 6;
            this.lblTesselate.Text = "Tesselate max segment length";
            this.txtTesselate.Location = new System.Drawing.Point(226, 148);
            this.txtTesselate.Name = "txtTesselate";
            this.txtTesselate.Size = new System.Drawing.Size(70, 20);
            this.txtTesselate.TabIndex = 7;
            this.txtTesselate.Text = "0.5";
            this.lblAnglePrec.Location = new System.Drawing.Point(16, 179);
            this.lblAnglePrec.Name = "lblAnglePrec";
            this.lblAnglePrec.Size = new System.Drawing.Size(204, 18);
            this.lblAnglePrec.TabIndex = 8;
            this.lblAnglePrec.Text = "Remove straight: angle precision (°)";
            this.txtAnglePrec.Location = new System.Drawing.Point(226, 176);
            this.txtAnglePrec.Name = "txtAnglePrec";
            this.txtAnglePrec.Size = new System.Drawing.Size(70, 20);
            this.txtAnglePrec.TabIndex = 9;
            this.txtAnglePrec.Text = "1";
            this.lblGapTol.Location = new System.Drawing.Point(16, 207);
            this.lblGapTol.Name = "lblGapTol";
            this.lblGapTol.Size = new System.Drawing.Size(204, 18);
            this.lblGapTol.TabIndex = 10;
            this.lblGapTol.Text = "Join: gap tolerance";
            this.txtGapTol.Location = new System.Drawing.Point(226, 204);
            this.txtGapTol.Name = "txtGapTol";
            this.txtGapTol.Size = new System.Drawing.Size(70, 20);
            this.txtGapTol.TabIndex = 11;
            this.txtGapTol.Text = "0.001";

            // buttons
            this.btnRun.Location = new System.Drawing.Point(16, 578);
            this.btnRun.Name = "btnRun";
            this.btnRun.Size = new System.Drawing.Size(140, 28);
            this.btnRun.TabIndex = 2;
            this.btnRun.Text = "Run";
            this.btnRun.UseVisualStyleBackColor = true;
            this.btnRun.Click += new System.EventHandler(this.btnRun_Click);
            this.btnClose.Location = new System.Drawing.Point(184, 578);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(140, 28);
            this.btnClose.TabIndex = 3;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            this.lblStatus.ForeColor = System.Drawing.Color.DimGray;
            this.lblStatus.Location = new System.Drawing.Point(16, 614);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(308, 20);
            this.lblStatus.TabIndex = 4;

            // form
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(338, 642);
            this.Controls.Add(this.grpOps);
            this.Controls.Add(this.grpOptions);
            this.Controls.Add(this.btnRun);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.lblStatus);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CurveUtilitiesForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Polyline Utilities";
            this.grpOps.ResumeLayout(false);
            this.grpOptions.ResumeLayout(false);
            this.grpOptions.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
