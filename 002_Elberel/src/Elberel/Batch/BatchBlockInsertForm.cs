/*
 * Collects a batch block-insert spec from a grid of pasted or typed rows. Combo boxes choose which
 * grid columns supply the block name, X, Y, angle and scale. A second grid maps attribute tags to
 * column letters. The column combos are refilled after a paste and whenever the data grid gains a
 * column, so they track the grid's current columns. On Insert the choices are checked in a fixed
 * order. Only when every check passes is the result stored in Spec and the dialog closed with OK;
 * otherwise lblStatus shows the first problem and the dialog stays open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ElbeRel.Batch
{
    /// <summary>Gathers the block-insert spec from tabular clipboard data.</summary>
    public class BatchBlockInsertForm : Ui.ElbeRelForm
    {
        private DataGridView grid;
        private Button btnPaste;
        private Button btnClear;
        private Label lblHint;
        private GroupBox grpBlock;
        private RadioButton rdoBlockColumn;
        private ComboBox cboBlock;
        private RadioButton rdoBlockFixed;
        private TextBox txtBlockName;
        private GroupBox grpCoords;
        private RadioButton rdoXY;
        private RadioButton rdoLatLon;
        private Label lblX;
        private ComboBox cboX;
        private Label lblY;
        private ComboBox cboY;
        private Label lblAngle;
        private ComboBox cboAngle;
        private Label lblScale;
        private ComboBox cboScale;
        private GroupBox grpAtts;
        private DataGridView gridAtts;
        private Button btnOk;
        private Button btnCancel;
        private Label lblStatus;

        /// <summary>
        /// Remains null unless Insert passes validation, so callers should read it only after an OK
        /// result.
        /// </summary>
        public BatchBlockSpec Spec { get; private set; }

        public BatchBlockInsertForm()
        {
            InitializeComponent();
            BatchGridHelper.Setup(grid);
            BatchGridHelper.Setup(gridAtts);
            // The shared setup is applied first, then its columns are replaced by exactly two: the
            // tag in column 0 and the column letter in column 1, which btnOk_Click reads by those
            // positions.
            gridAtts.Columns.Clear();
            gridAtts.Columns.Add("tag", "Attribute tag");
            gridAtts.Columns.Add("col", "Column");
            gridAtts.Columns[0].Width = 130;
            gridAtts.Columns[1].Width = 60;
            // Keeps the pickers in step when columns appear by any route, not only through the
            // Paste button.
            grid.ColumnAdded += delegate { RefreshCombos(); };
            RefreshCombos();
        }

        /// <summary>Fills column pickers with the letters actually present in the grid.</summary>
        private void RefreshCombos()
        {
            BatchGridHelper.FillLetterCombo(cboBlock, grid);
            BatchGridHelper.FillLetterCombo(cboX, grid);
            BatchGridHelper.FillLetterCombo(cboY, grid);
            BatchGridHelper.FillLetterCombo(cboAngle, grid);
            BatchGridHelper.FillLetterCombo(cboScale, grid);
        }

        private void btnPaste_Click(object sender, EventArgs e)
        {
            BatchGridHelper.PasteClipboard(grid, false);
            RefreshCombos();
        }

        /// <summary>
        /// Only rows are removed; columns stay, so the combo choices stay valid.
        /// </summary>
        private void btnClear_Click(object sender, EventArgs e) { grid.Rows.Clear(); }

        private void btnOk_Click(object sender, EventArgs e)
        {
            BatchBlockSpec spec = new BatchBlockSpec();
            spec.Rows = BatchGridHelper.ReadRows(grid);
            spec.LatLon = rdoLatLon.Checked;
            spec.ColX = BatchGridHelper.LetterToIndex(cboX.Text);
            spec.ColY = BatchGridHelper.LetterToIndex(cboY.Text);
            // Angle and scale are never checked, so an empty pick is stored exactly as
            // LetterToIndex returns it.
            spec.ColAngle = BatchGridHelper.LetterToIndex(cboAngle.Text);
            spec.ColScale = BatchGridHelper.LetterToIndex(cboScale.Text);
            // The checks run in this order: block-name source, then row count, then X/Y. The first
            // failure returns and leaves Spec untouched.
            if (rdoBlockFixed.Checked)
            {
                // Trimming makes a whitespace-only name count as empty.
                spec.FixedBlockName = txtBlockName.Text.Trim();
                if (spec.FixedBlockName.Length == 0)
                {
                    lblStatus.Text = "Enter the fixed block name.";
                    return;
                }
            }
            else
            {
                spec.ColBlock = BatchGridHelper.LetterToIndex(cboBlock.Text);
                if (spec.ColBlock < 0)
                {
                    lblStatus.Text = "Pick the block-name column.";
                    return;
                }
            }
            if (spec.Rows.Count == 0)
            {
                lblStatus.Text = "Paste or type rows first.";
                return;
            }
            if (spec.ColX < 0 || spec.ColY < 0)
            {
                lblStatus.Text = "Pick the X and Y columns.";
                return;
            }
            // Rows with a blank tag or an unresolvable column are skipped silently; a repeated tag
            // overwrites the earlier one, so the last row wins.
            foreach (DataGridViewRow row in gridAtts.Rows)
            {
                // Skips the grid's empty placeholder row for new entries.
                if (row.IsNewRow) continue;
                string tag = (row.Cells[0].Value != null ? row.Cells[0].Value.ToString() : "").Trim();
                int col = BatchGridHelper.LetterToIndex(row.Cells[1].Value != null ? row.Cells[1].Value.ToString() : null);
                if (tag.Length > 0 && col >= 0) spec.Attributes[tag] = col;
            }
            Spec = spec;
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Closes without setting DialogResult to OK, so Spec stays null.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e) { Close(); }

        private System.ComponentModel.IContainer components = null;
        protected override void Dispose(bool disposing) { if (disposing && components != null) { components.Dispose(); } base.Dispose(disposing); }

        private void InitializeComponent()
        {
            grid = new DataGridView(); btnPaste = new Button(); btnClear = new Button(); lblHint = new Label();
            grpBlock = new GroupBox(); rdoBlockColumn = new RadioButton(); cboBlock = new ComboBox(); rdoBlockFixed = new RadioButton(); txtBlockName = new TextBox();
            grpCoords = new GroupBox(); rdoXY = new RadioButton(); rdoLatLon = new RadioButton(); lblX = new Label(); cboX = new ComboBox();
            lblY = new Label(); cboY = new ComboBox(); lblAngle = new Label(); cboAngle = new ComboBox(); lblScale = new Label(); cboScale = new ComboBox();
            grpAtts = new GroupBox(); gridAtts = new DataGridView(); btnOk = new Button(); btnCancel = new Button(); lblStatus = new Label();
            ((System.ComponentModel.ISupportInitialize)grid).BeginInit();
            ((System.ComponentModel.ISupportInitialize)gridAtts).BeginInit();
            grpBlock.SuspendLayout(); grpCoords.SuspendLayout(); grpAtts.SuspendLayout();
            SuspendLayout();

            lblHint.AutoSize = true; lblHint.Location = new Point(12, 12); lblHint.Text = "Rows (paste tabbed text from Excel — Ctrl+V):";
            grid.Location = new Point(12, 32); grid.Size = new Size(620, 220);
            btnPaste.Location = new Point(12, 258); btnPaste.Size = new Size(90, 26); btnPaste.Text = "Paste"; btnPaste.Click += new EventHandler(btnPaste_Click);
            btnClear.Location = new Point(108, 258); btnClear.Size = new Size(90, 26); btnClear.Text = "Clear"; btnClear.Click += new EventHandler(btnClear_Click);

            grpBlock.Location = new Point(12, 292); grpBlock.Size = new Size(300, 86); grpBlock.Text = "Block";
            rdoBlockColumn.AutoSize = true; rdoBlockColumn.Location = new Point(10, 22); rdoBlockColumn.Text = "From column"; rdoBlockColumn.Checked = true;
            cboBlock.Location = new Point(130, 20); cboBlock.Size = new Size(60, 23);
            rdoBlockFixed.AutoSize = true; rdoBlockFixed.Location = new Point(10, 52); rdoBlockFixed.Text = "Fixed name";
            txtBlockName.Location = new Point(130, 50); txtBlockName.Size = new Size(160, 23);
            grpBlock.Controls.AddRange(new Control[] { rdoBlockColumn, cboBlock, rdoBlockFixed, txtBlockName });

            grpCoords.Location = new Point(322, 292); grpCoords.Size = new Size(310, 116); grpCoords.Text = "Coordinates";
            rdoXY.AutoSize = true; rdoXY.Location = new Point(10, 22); rdoXY.Text = "X / Y"; rdoXY.Checked = true;
            rdoLatLon.AutoSize = true; rdoLatLon.Location = new Point(80, 22); rdoLatLon.Text = "Lat / Lon (project coord system)";
            lblX.AutoSize = true; lblX.Location = new Point(10, 52); lblX.Text = "X / Lon"; cboX.Location = new Point(66, 49); cboX.Size = new Size(60, 23);
            lblY.AutoSize = true; lblY.Location = new Point(150, 52); lblY.Text = "Y / Lat"; cboY.Location = new Point(206, 49); cboY.Size = new Size(60, 23);
            lblAngle.AutoSize = true; lblAngle.Location = new Point(10, 84); lblAngle.Text = "Angle°"; cboAngle.Location = new Point(66, 81); cboAngle.Size = new Size(60, 23);
            lblScale.AutoSize = true; lblScale.Location = new Point(150, 84); lblScale.Text = "Scale"; cboScale.Location = new Point(206, 81); cboScale.Size = new Size(60, 23);
            grpCoords.Controls.AddRange(new Control[] { rdoXY, rdoLatLon, lblX, cboX, lblY, cboY, lblAngle, cboAngle, lblScale, cboScale });

            grpAtts.Location = new Point(12, 384); grpAtts.Size = new Size(300, 150); grpAtts.Text = "Attributes (tag → column)";
            gridAtts.Location = new Point(10, 20); gridAtts.Size = new Size(280, 120); grpAtts.Controls.Add(gridAtts);

            btnOk.Location = new Point(322, 420); btnOk.Size = new Size(150, 34); btnOk.Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold); btnOk.Text = "Insert"; btnOk.Click += new EventHandler(btnOk_Click);
            btnCancel.Location = new Point(482, 420); btnCancel.Size = new Size(96, 34); btnCancel.Text = "Cancel"; btnCancel.Click += new EventHandler(btnCancel_Click);
            lblStatus.AutoSize = true; lblStatus.Location = new Point(322, 470); lblStatus.ForeColor = Color.Firebrick; lblStatus.Text = "";

            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(644, 546);
            Controls.AddRange(new Control[] { lblHint, grid, btnPaste, btnClear, grpBlock, grpCoords, grpAtts, btnOk, btnCancel, lblStatus });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false; MinimizeBox = false; ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Name = "BatchBlockInsertForm"; Text = "Batch block insert";
            AcceptButton = btnOk; CancelButton = btnCancel;
            ((System.ComponentModel.ISupportInitialize)grid).EndInit();
            ((System.ComponentModel.ISupportInitialize)gridAtts).EndInit();
            grpBlock.ResumeLayout(false); grpBlock.PerformLayout();
            grpCoords.ResumeLayout(false); grpCoords.PerformLayout();
            grpAtts.ResumeLayout(false);
            ResumeLayout(false); PerformLayout();
        }
    }
}
