/*
 * Collects pasted spreadsheet rows and column choices, then builds one placement spec when the
 * user confirms. The column combos are refilled from the main grid whenever a column is added or
 * rows are pasted, so the letters they offer match the pasted data. Insert copies every control
 * into a new spec and validates it in a fixed order, stopping at the first failure. Spec is set
 * and the dialog closes with OK only when every check passes.
 */
using System;
using System.Windows.Forms;
using ElbeRel.Ui;

namespace ElbeRel.Batch
{
    /// <summary>
    /// Configuration + paste form for batch-inserting block items placed along an
    /// alignment (by station + offset).
    /// </summary>
    public partial class BatchAlignmentItemsForm : ElbeRelForm
    {
        private DataGridView grid;
        private Button btnPaste;
        private Button btnClear;
        private Label lblHint;

        private GroupBox grpBlock;
        private RadioButton rdoBlockColumn, rdoBlockFixed;
        private ComboBox cboBlock;
        private TextBox txtBlockName;

        private GroupBox grpMode;
        private RadioButton rdoStation, rdoCoords, rdoXY, rdoLatLon;
        private Label lblX, lblY;
        private ComboBox cboX, cboY;

        private GroupBox grpStation;
        private Label lblStationCol, lblOffsetCol, lblLadoCol, lblUnit, lblInitial;
        private ComboBox cboStation;
        private ComboBox cboOffset;
        private ComboBox cboLado;
        private ComboBox cboUnit;
        private TextBox txtInitialStation;

        private GroupBox grpAtts;
        private DataGridView gridAtts;

        private Button btnOk;
        private Button btnCancel;
        /// <summary>
        /// Shows why Insert was refused while the form stays open.
        /// </summary>
        private Label lblStatus;

        /// <summary>The assembled spec. Valid when the dialog result is OK.</summary>
        public BatchAlignmentSpec Spec { get; private set; }

        public BatchAlignmentItemsForm()
        {
            InitializeComponent();
            BatchGridHelper.Setup(grid);
            BatchGridHelper.Setup(gridAtts);
            // The shared grid setup runs first, then the columns are replaced so the attribute
            // grid has exactly one tag column and one column-letter column.
            gridAtts.Columns.Clear();
            gridAtts.Columns.Add("tag", "Attribute tag");
            gridAtts.Columns.Add("col", "Column");
            gridAtts.Columns[0].Width = 130;
            gridAtts.Columns[1].Width = 60;

            // The box is a drop-down list with a fixed item list, so the unit text read at Insert
            // is always km or m, with km preselected.
            cboUnit.Items.AddRange(new object[] { "km", "m" });
            cboUnit.SelectedIndex = 0;

            // Keeps the letter combos matched to the columns a paste creates; the direct call
            // fills them for the empty grid.
            grid.ColumnAdded += (s, e) => RefreshCombos();
            RefreshCombos();
        }

        private void RefreshCombos()
        {
            BatchGridHelper.FillLetterCombo(cboBlock, grid);
            BatchGridHelper.FillLetterCombo(cboX, grid);
            BatchGridHelper.FillLetterCombo(cboY, grid);
            BatchGridHelper.FillLetterCombo(cboStation, grid);
            BatchGridHelper.FillLetterCombo(cboOffset, grid);
            BatchGridHelper.FillLetterCombo(cboLado, grid);
        }

        private void btnPaste_Click(object sender, EventArgs e)
        {
            BatchGridHelper.PasteClipboard(grid, false);
            RefreshCombos();
        }

        /// <summary>
        /// Only rows are removed, so the columns and the letters already picked stay.
        /// </summary>
        private void btnClear_Click(object sender, EventArgs e) => grid.Rows.Clear();

        private void btnOk_Click(object sender, EventArgs e)
        {
            // Column picks become indices for every mode; a negative index means no column, and it
            // is rejected below only where the chosen mode needs that column.
            var spec = new BatchAlignmentSpec
            {
                Rows = BatchGridHelper.ReadRows(grid),
                CoordsMode = rdoCoords.Checked,
                LatLon = rdoLatLon.Checked,
                ColX = BatchGridHelper.LetterToIndex(cboX.Text),
                ColY = BatchGridHelper.LetterToIndex(cboY.Text),
                ColStation = BatchGridHelper.LetterToIndex(cboStation.Text),
                ColOffset = BatchGridHelper.LetterToIndex(cboOffset.Text),
                ColLado = BatchGridHelper.LetterToIndex(cboLado.Text),
                StationUnit = cboUnit.Text == "m" ? 1.0 : 1000.0
            };

            // InitialStation is passed by out, so it must be a field of the spec, not a property.
            if (!BatchGridHelper.TryNum(txtInitialStation.Text, out spec.InitialStation)
                && (txtInitialStation.Text ?? "").Trim().Length > 0)
            {
                lblStatus.Text = "Enter a number for the initial station.";
                return;
            }

            if (rdoBlockFixed.Checked)
            {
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

            // This check comes after the block check, so an empty grid with no block chosen
            // reports the block message first.
            if (spec.Rows.Count == 0)
            {
                lblStatus.Text = "Paste or type rows first.";
                return;
            }

            // Coordinates mode needs both X and Y; otherwise only the station column is required,
            // and the offset and side columns may stay unpicked.
            if (spec.CoordsMode)
            {
                if (spec.ColX < 0 || spec.ColY < 0) { lblStatus.Text = "Pick the X and Y columns."; return; }
            }
            else if (spec.ColStation < 0)
            {
                lblStatus.Text = "Pick the station (km) column.";
                return;
            }

            foreach (DataGridViewRow r in gridAtts.Rows)
            {
                // Skips the grid's blank entry row; rows without a tag or a valid column letter
                // are dropped without a message.
                if (r.IsNewRow) continue;
                var tag = (r.Cells[0].Value?.ToString() ?? "").Trim();
                var col = BatchGridHelper.LetterToIndex(r.Cells[1].Value?.ToString());
                if (tag.Length > 0 && col >= 0) spec.Attributes[tag] = col;
            }

            // Spec is assigned only on this path, so closing with Cancel leaves it unset.
            Spec = spec;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e) => Close();
    }
}
