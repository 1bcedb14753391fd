using System.Drawing;
using System.Windows.Forms;

namespace ElbeRel.Batch
{
    partial class BatchAlignmentItemsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.grid = new DataGridView();
            this.btnPaste = new Button();
            this.btnClear = new Button();
            this.lblHint = new Label();
            this.grpBlock = new GroupBox();
            this.rdoBlockColumn = new RadioButton();
            this.cboBlock = new ComboBox();
            this.rdoBlockFixed = new RadioButton();
            this.txtBlockName = new TextBox();
            this.grpMode = new GroupBox();
            this.rdoStation = new RadioButton();
            this.rdoCoords = new RadioButton();
            this.rdoXY = new RadioButton();
            this.rdoLatLon = new RadioButton();
            this.lblX = new Label();
            this.cboX = new ComboBox();
            this.lblY = new Label();
            this.cboY = new ComboBox();
            this.grpStation = new GroupBox();
            this.lblStationCol = new Label();
            this.cboStation = new ComboBox();
            this.lblOffsetCol = new Label();
            this.cboOffset = new ComboBox();
            this.lblLadoCol = new Label();
            this.cboLado = new ComboBox();
            this.lblUnit = new Label();
            this.cboUnit = new ComboBox();
            this.lblInitial = new Label();
            this.txtInitialStation = new TextBox();
            this.grpAtts = new GroupBox();
            this.gridAtts = new DataGridView();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.lblStatus = new Label();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridAtts)).BeginInit();
            this.grpBlock.SuspendLayout();
            this.grpMode.SuspendLayout();
            this.grpStation.SuspendLayout();
            this.grpAtts.SuspendLayout();
            this.SuspendLayout();
            //
            // lblHint
            //
            this.lblHint.AutoSize = true;
            this.lblHint.Location = new Point(12, 12);
            this.lblHint.Text = "Rows (paste tabbed text from Excel — Ctrl+V):";
            //
            // grid
            //
            this.grid.Location = new Point(12, 32);
            this.grid.Size = new Size(620, 200);
            //
            // btnPaste
            //
            this.btnPaste.Location = new Point(12, 238);
            this.btnPaste.Size = new Size(90, 26);
            this.btnPaste.Text = "Paste";
            this.btnPaste.Click += new System.EventHandler(this.btnPaste_Click);
            //
            // btnClear
            //
            this.btnClear.Location = new Point(108, 238);
            this.btnClear.Size = new Size(90, 26);
            this.btnClear.Text = "Clear";
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
            //
            // grpBlock
            //
            this.grpBlock.Controls.Add(this.rdoBlockColumn);
            this.grpBlock.Controls.Add(this.cboBlock);
            this.grpBlock.Controls.Add(this.rdoBlockFixed);
            this.grpBlock.Controls.Add(this.txtBlockName);
            this.grpBlock.Location = new Point(12, 272);
            this.grpBlock.Size = new Size(300, 86);
            this.grpBlock.Text = "Block";
            //
            // rdoBlockColumn
            //
            this.rdoBlockColumn.AutoSize = true;
            this.rdoBlockColumn.Checked = true;
            this.rdoBlockColumn.Location = new Point(10, 22);
            this.rdoBlockColumn.Text = "From column";
            //
            // cboBlock
            //
            this.cboBlock.Location = new Point(130, 20);
            this.cboBlock.Size = new Size(60, 23);
            //
            // rdoBlockFixed
            //
            this.rdoBlockFixed.AutoSize = true;
            this.rdoBlockFixed.Location = new Point(10, 52);
            this.rdoBlockFixed.Text = "Fixed name";
            //
            // txtBlockName
            //
            this.txtBlockName.Location = new Point(130, 50);
            this.txtBlockName.Size = new Size(160, 23);
            //
            // grpMode
            //
            this.grpMode.Controls.Add(this.rdoStation);
            this.grpMode.Controls.Add(this.rdoCoords);
            this.grpMode.Controls.Add(this.rdoXY);
            this.grpMode.Controls.Add(this.rdoLatLon);
            this.grpMode.Controls.Add(this.lblX);
            this.grpMode.Controls.Add(this.cboX);
            this.grpMode.Controls.Add(this.lblY);
            this.grpMode.Controls.Add(this.cboY);
            this.grpMode.Location = new Point(322, 272);
            this.grpMode.Size = new Size(310, 86);
            this.grpMode.Text = "Placement";
            //
            // rdoStation
            //
            this.rdoStation.AutoSize = true;
            this.rdoStation.Checked = true;
            this.rdoStation.Location = new Point(10, 22);
            this.rdoStation.Text = "Station + offset";
            //
            // rdoCoords
            //
            this.rdoCoords.AutoSize = true;
            this.rdoCoords.Location = new Point(130, 22);
            this.rdoCoords.Text = "Coordinates:";
            //
            // rdoXY
            //
            this.rdoXY.AutoSize = true;
            this.rdoXY.AutoCheck = false;
            this.rdoXY.Click += (s, e) => { this.rdoXY.Checked = true; this.rdoLatLon.Checked = false; };
            this.rdoXY.Checked = true;
            this.rdoXY.Location = new Point(10, 52);
            this.rdoXY.Text = "X / Y";
            //
            // rdoLatLon
            //
            this.rdoLatLon.AutoSize = true;
            this.rdoLatLon.AutoCheck = false;
            this.rdoLatLon.Click += (s, e) => { this.rdoLatLon.Checked = true; this.rdoXY.Checked = false; };
            this.rdoLatLon.Location = new Point(70, 52);
            this.rdoLatLon.Text = "Lat / Lon";
            //
            // lblX
            //
            this.lblX.AutoSize = true;
            this.lblX.Location = new Point(150, 54);
            this.lblX.Text = "X";
            //
            // cboX
            //
            this.cboX.Location = new Point(165, 50);
            this.cboX.Size = new Size(55, 23);
            //
            // lblY
            //
            this.lblY.AutoSize = true;
            this.lblY.Location = new Point(228, 54);
            this.lblY.Text = "Y";
            //
            // cboY
            //
            this.cboY.Location = new Point(243, 50);
            this.cboY.Size = new Size(55, 23);
            //
            // grpStation
            //
            this.grpStation.Controls.Add(this.lblStationCol);
            this.grpStation.Controls.Add(this.cboStation);
            this.grpStation.Controls.Add(this.lblOffsetCol);
            this.grpStation.Controls.Add(this.cboOffset);
            this.grpStation.Controls.Add(this.lblLadoCol);
            this.grpStation.Controls.Add(this.cboLado);
            this.grpStation.Controls.Add(this.lblUnit);
            this.grpStation.Controls.Add(this.cboUnit);
            this.grpStation.Controls.Add(this.lblInitial);
            this.grpStation.Controls.Add(this.txtInitialStation);
            this.grpStation.Location = new Point(322, 364);
            this.grpStation.Size = new Size(310, 116);
            this.grpStation.Text = "Station (picked alignment)";
            //
            // lblStationCol
            //
            this.lblStationCol.AutoSize = true;
            this.lblStationCol.Location = new Point(10, 24);
            this.lblStationCol.Text = "Station col";
            //
            // cboStation
            //
            this.cboStation.Location = new Point(90, 21);
            this.cboStation.Size = new Size(55, 23);
            //
            // lblOffsetCol
            //
            this.lblOffsetCol.AutoSize = true;
            this.lblOffsetCol.Location = new Point(160, 24);
            this.lblOffsetCol.Text = "Offset col";
            //
            // cboOffset
            //
            this.cboOffset.Location = new Point(240, 21);
            this.cboOffset.Size = new Size(55, 23);
            //
            // lblLadoCol
            //
            this.lblLadoCol.AutoSize = true;
            this.lblLadoCol.Location = new Point(10, 56);
            this.lblLadoCol.Text = "Side col (D/E)";
            //
            // cboLado
            //
            this.cboLado.Location = new Point(90, 53);
            this.cboLado.Size = new Size(55, 23);
            //
            // lblUnit
            //
            this.lblUnit.AutoSize = true;
            this.lblUnit.Location = new Point(160, 56);
            this.lblUnit.Text = "Unit";
            //
            // cboUnit
            //
            this.cboUnit.Location = new Point(240, 53);
            this.cboUnit.Size = new Size(55, 23);
            this.cboUnit.DropDownStyle = ComboBoxStyle.DropDownList;
            //
            // lblInitial
            //
            this.lblInitial.AutoSize = true;
            this.lblInitial.Location = new Point(10, 88);
            this.lblInitial.Text = "Initial station (at alignment start)";
            //
            // txtInitialStation
            //
            this.txtInitialStation.Location = new Point(240, 85);
            this.txtInitialStation.Size = new Size(55, 23);
            this.txtInitialStation.Text = "0";
            //
            // grpAtts
            //
            this.grpAtts.Controls.Add(this.gridAtts);
            this.grpAtts.Location = new Point(12, 364);
            this.grpAtts.Size = new Size(300, 150);
            this.grpAtts.Text = "Attributes (tag → column)";
            //
            // gridAtts
            //
            this.gridAtts.Location = new Point(10, 20);
            this.gridAtts.Size = new Size(280, 120);
            //
            // btnOk
            //
            this.btnOk.Location = new Point(322, 490);
            this.btnOk.Size = new Size(150, 34);
            this.btnOk.Font = new Font(System.Drawing.SystemFonts.DefaultFont, FontStyle.Bold);
            this.btnOk.Text = "Insert";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            //
            // btnCancel
            //
            this.btnCancel.Location = new Point(482, 490);
            this.btnCancel.Size = new Size(96, 34);
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            //
            // lblStatus
            //
            this.lblStatus.AutoSize = true;
            this.lblStatus.Location = new Point(12, 522);
            this.lblStatus.ForeColor = Color.Firebrick;
            this.lblStatus.Text = "";
            //
            // BatchAlignmentItemsForm
            //
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new Size(644, 546);
            this.Controls.Add(this.lblHint);
            this.Controls.Add(this.grid);
            this.Controls.Add(this.btnPaste);
            this.Controls.Add(this.btnClear);
            this.Controls.Add(this.grpBlock);
            this.Controls.Add(this.grpMode);
            this.Controls.Add(this.grpStation);
            this.Controls.Add(this.grpAtts);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.lblStatus);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BatchAlignmentItemsForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Batch alignment items";
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridAtts)).EndInit();
            this.grpBlock.ResumeLayout(false);
            this.grpBlock.PerformLayout();
            this.grpMode.ResumeLayout(false);
            this.grpMode.PerformLayout();
            this.grpStation.ResumeLayout(false);
            this.grpStation.PerformLayout();
            this.grpAtts.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
