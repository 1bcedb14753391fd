namespace ElbeRel.Utils
{
    partial class RefPlacerForm
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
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
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnSelectRef = new System.Windows.Forms.Button();
            this.chkPointRef = new System.Windows.Forms.CheckBox();
            this.btnSelectMove = new System.Windows.Forms.Button();
            this.grpRefAnchor = new System.Windows.Forms.GroupBox();
            this.pnlRefGrid = new System.Windows.Forms.Panel();
            this.rdoAll = new System.Windows.Forms.RadioButton();
            this.rdoOnlyX = new System.Windows.Forms.RadioButton();
            this.rdoOnlyY = new System.Windows.Forms.RadioButton();
            this.grpMoveAnchor = new System.Windows.Forms.GroupBox();
            this.pnlMoveGrid = new System.Windows.Forms.Panel();
            this.chkUseOpposite = new System.Windows.Forms.CheckBox();
            this.chkGap = new System.Windows.Forms.CheckBox();
            this.txtGap = new System.Windows.Forms.TextBox();
            this.btnAccept = new System.Windows.Forms.Button();
            this.btnReset = new System.Windows.Forms.Button();
            this.btnProcess = new System.Windows.Forms.Button();
            this.chkCapDynamic = new System.Windows.Forms.CheckBox();
            this.lblStatus = new System.Windows.Forms.Label();
            this.grpRefAnchor.SuspendLayout();
            this.grpMoveAnchor.SuspendLayout();
            this.SuspendLayout();
            //
            // btnSelectRef
            //
            this.btnSelectRef.Location = new System.Drawing.Point(28, 14);
            this.btnSelectRef.Size = new System.Drawing.Size(150, 44);
            this.btnSelectRef.Font = new System.Drawing.Font(System.Drawing.SystemFonts.DefaultFont, System.Drawing.FontStyle.Bold);
            this.btnSelectRef.Text = "Select reference\nobjects";
            this.btnSelectRef.Click += new System.EventHandler(this.btnSelectRef_Click);
            //
            // chkPointRef
            //
            this.chkPointRef.AutoSize = true;
            this.chkPointRef.Location = new System.Drawing.Point(42, 64);
            this.chkPointRef.Text = "Point as reference";
            this.chkPointRef.Click += new System.EventHandler(this.chkPointRef_Click);
            //
            // btnSelectMove
            //
            this.btnSelectMove.Location = new System.Drawing.Point(28, 92);
            this.btnSelectMove.Size = new System.Drawing.Size(150, 44);
            this.btnSelectMove.Font = new System.Drawing.Font(System.Drawing.SystemFonts.DefaultFont, System.Drawing.FontStyle.Bold);
            this.btnSelectMove.Text = "Select objects\nto move";
            this.btnSelectMove.Click += new System.EventHandler(this.btnSelectMove_Click);
            //
            // grpRefAnchor
            //
            this.grpRefAnchor.Location = new System.Drawing.Point(14, 148);
            this.grpRefAnchor.Size = new System.Drawing.Size(180, 110);
            this.grpRefAnchor.Text = "ref anchor";
            //
            // pnlRefGrid
            //
            this.pnlRefGrid.Location = new System.Drawing.Point(8, 18);
            this.pnlRefGrid.Size = new System.Drawing.Size(100, 84);
            //
            // rdoAll / rdoOnlyX / rdoOnlyY
            //
            this.rdoAll.AutoSize = true;
            this.rdoAll.Location = new System.Drawing.Point(112, 22);
            this.rdoAll.Text = "All";
            this.rdoAll.Checked = true;
            this.rdoAll.CheckedChanged += new System.EventHandler(this.axis_Changed);
            this.rdoOnlyX.AutoSize = true;
            this.rdoOnlyX.Location = new System.Drawing.Point(112, 48);
            this.rdoOnlyX.Text = "Only X";
            this.rdoOnlyX.CheckedChanged += new System.EventHandler(this.axis_Changed);
            this.rdoOnlyY.AutoSize = true;
            this.rdoOnlyY.Location = new System.Drawing.Point(112, 74);
            this.rdoOnlyY.Text = "Only Y";
            this.rdoOnlyY.CheckedChanged += new System.EventHandler(this.axis_Changed);
            this.grpRefAnchor.Controls.AddRange(new System.Windows.Forms.Control[] { this.pnlRefGrid, this.rdoAll, this.rdoOnlyX, this.rdoOnlyY });
            //
            // grpMoveAnchor
            //
            this.grpMoveAnchor.Location = new System.Drawing.Point(14, 266);
            this.grpMoveAnchor.Size = new System.Drawing.Size(180, 142);
            this.grpMoveAnchor.Text = "move anchor";
            //
            // pnlMoveGrid
            //
            this.pnlMoveGrid.Location = new System.Drawing.Point(8, 18);
            this.pnlMoveGrid.Size = new System.Drawing.Size(100, 84);
            //
            // chkUseOpposite
            //
            this.chkUseOpposite.AutoSize = true;
            this.chkUseOpposite.Location = new System.Drawing.Point(12, 110);
            this.chkUseOpposite.Text = "Use opposite";
            this.chkUseOpposite.Checked = true;
            this.chkUseOpposite.Click += new System.EventHandler(this.chkUseOpposite_Click);
            this.grpMoveAnchor.Controls.AddRange(new System.Windows.Forms.Control[] { this.pnlMoveGrid, this.chkUseOpposite });
            //
            // chkGap / txtGap
            //
            this.chkGap.AutoSize = true;
            this.chkGap.Location = new System.Drawing.Point(28, 420);
            this.chkGap.Text = "Gap";
            this.chkGap.Click += new System.EventHandler(this.chkGap_Click);
            this.txtGap.Location = new System.Drawing.Point(92, 417);
            this.txtGap.Size = new System.Drawing.Size(64, 23);
            this.txtGap.Text = "1";
            this.txtGap.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtGap_KeyDown);
            //
            // btnAccept / btnReset
            //
            this.btnAccept.Location = new System.Drawing.Point(28, 450);
            this.btnAccept.Size = new System.Drawing.Size(72, 28);
            this.btnAccept.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnAccept.FlatAppearance.BorderSize = 0;
            this.btnAccept.ForeColor = System.Drawing.Color.Green;
            this.btnAccept.Font = new System.Drawing.Font(System.Drawing.SystemFonts.DefaultFont, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic);
            this.btnAccept.Text = "Accept";
            this.btnAccept.Click += new System.EventHandler(this.btnAccept_Click);
            this.btnReset.Location = new System.Drawing.Point(106, 450);
            this.btnReset.Size = new System.Drawing.Size(72, 28);
            this.btnReset.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnReset.FlatAppearance.BorderSize = 0;
            this.btnReset.ForeColor = System.Drawing.Color.Orange;
            this.btnReset.Font = new System.Drawing.Font(System.Drawing.SystemFonts.DefaultFont, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic);
            this.btnReset.Text = "Reset";
            this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
            //
            // btnProcess / chkCapDynamic
            //
            this.btnProcess.Location = new System.Drawing.Point(28, 482);
            this.btnProcess.Size = new System.Drawing.Size(150, 28);
            this.btnProcess.Text = "Process";
            this.btnProcess.Visible = false;
            this.btnProcess.Click += new System.EventHandler(this.btnProcess_Click);
            this.chkCapDynamic.AutoSize = true;
            this.chkCapDynamic.Location = new System.Drawing.Point(50, 516);
            this.chkCapDynamic.Font = new System.Drawing.Font(System.Drawing.SystemFonts.DefaultFont, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic);
            this.chkCapDynamic.ForeColor = System.Drawing.Color.Gray;
            this.chkCapDynamic.Text = "CapDynamic";
            this.chkCapDynamic.Checked = true;
            this.chkCapDynamic.Click += new System.EventHandler(this.chkCapDynamic_Click);
            //
            // lblStatus
            //
            this.lblStatus.AutoSize = true;
            this.lblStatus.Location = new System.Drawing.Point(14, 544);
            this.lblStatus.Text = "";
            //
            // RefPlacerForm
            //
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(208, 566);
            this.Controls.AddRange(new System.Windows.Forms.Control[]
            {
            this.btnSelectRef, this.chkPointRef, this.btnSelectMove,
            this.grpRefAnchor, this.grpMoveAnchor,
            this.chkGap, this.txtGap, this.btnAccept, this.btnReset,
            this.btnProcess, this.chkCapDynamic, this.lblStatus
            });
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Name = "RefPlacerForm";
            this.Text = "Reference Placer";
            // the 9-anchor grids (designer can't loop)
            this._refGrid = BuildGrid(this.pnlRefGrid, new System.EventHandler(this.refGrid_Changed));
            this._moveGrid = BuildGrid(this.pnlMoveGrid, new System.EventHandler(this.moveGrid_Changed));
            this.grpRefAnchor.ResumeLayout(false);
            this.grpRefAnchor.PerformLayout();
            this.grpMoveAnchor.ResumeLayout(false);
            this.grpMoveAnchor.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button btnSelectRef;
        private System.Windows.Forms.CheckBox chkPointRef;
        private System.Windows.Forms.Button btnSelectMove;
        private System.Windows.Forms.GroupBox grpRefAnchor;
        private System.Windows.Forms.Panel pnlRefGrid;
        private System.Windows.Forms.RadioButton rdoAll;
        private System.Windows.Forms.RadioButton rdoOnlyX;
        private System.Windows.Forms.RadioButton rdoOnlyY;
        private System.Windows.Forms.GroupBox grpMoveAnchor;
        private System.Windows.Forms.Panel pnlMoveGrid;
        private System.Windows.Forms.CheckBox chkUseOpposite;
        private System.Windows.Forms.CheckBox chkGap;
        private System.Windows.Forms.TextBox txtGap;
        private System.Windows.Forms.Button btnAccept;
        private System.Windows.Forms.Button btnReset;
        private System.Windows.Forms.Button btnProcess;
        private System.Windows.Forms.CheckBox chkCapDynamic;
        private System.Windows.Forms.Label lblStatus;
    }
}
