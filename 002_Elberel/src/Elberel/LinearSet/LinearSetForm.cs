/*
 * Keeps a raw definition text box and a read-only grid in sync. Every text change reparses the
 * whole text through DcDefinition.Parse and rebuilds the grid rows and summary label, whether the
 * change is typed, set by SetText, appended by Add or loaded from a file. The summary label also
 * shows load and save results until the next edit. Confirming only closes with OK, so the caller
 * reads the final text back through GetText.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace ElbeRel.LinearSet
{
    /// <summary>
    /// Dialog to view / edit / load-save a line (dctext) definition and
    /// draw it along an alignment.  The grid shows the parsed statements live
    /// as the raw text changes.
    /// </summary>
    public class LinearSetForm : ElbeRel.Ui.ElbeRelForm
    {
        public LinearSetForm()
        {
            InitializeComponent();
            // The handler is subscribed before the first call, so every later change reparses. The
            // explicit call fills the grid for the initial empty text.
            txtRaw.TextChanged += (s, e) => RefreshParse();
            RefreshParse();
        }

        public void SetText(string dctext) { txtRaw.Text = dctext ?? ""; }
        public string GetText() { return txtRaw.Text; }

        private void RefreshParse()
        {
            var d = DcDefinition.Parse(txtRaw.Text);
            // The grid is rebuilt from scratch on each change, with one row per statement in Type,
            // Layer, Offset, Width order.
            grid.Rows.Clear();
            foreach (var s in d.Statements)
                grid.Rows.Add(s.Type.ToString(), s.Layer, s.Offset, s.Width);
            int vars = d.Variables().Count;
            // Example: two linear statements, one variable and no description give "2 statement(s)
            // • linear • 1 var(s)".
            lblInfo.Text = d.Statements.Count() + " statement(s)   •   " +
                           (d.IsPontual ? "pontual" : "linear") +
                           (vars > 0 ? "   •   " + vars + " var(s)" : "") +
                           (string.IsNullOrEmpty(d.Description) ? "" : "   •   " + d.Description);
        }

        private void btnDraw_Click(object sender, EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            // A CRLF is added only when the text is non-empty and its last line is unterminated.
            // So "a" becomes "a\r\nf, LAYER, 0, 0.10", while "" or "a\r\n" take the sample
            // directly.
            string sep = (txtRaw.Text.Length > 0 && !txtRaw.Text.EndsWith("\n")) ? "\r\n" : "";
            txtRaw.AppendText(sep + "f, LAYER, 0, 0.10");
        }

        private void btnLoad_Click(object sender, EventArgs e)
        {
            using (var ofd = new OpenFileDialog())
            {
                ofd.Filter = "LinearSet (*.dc)|*.dc|Text (*.txt)|*.txt|All|*.*";
                if (ofd.ShowDialog(this) != DialogResult.OK) return;
                // A successful read replaces the text, which reparses and overwrites lblInfo. On
                // failure the text is kept and the error shows there instead.
                try { txtRaw.Text = File.ReadAllText(ofd.FileName); }
                catch (Exception ex) { lblInfo.Text = "Load failed: " + ex.Message; }
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            using (var sfd = new SaveFileDialog())
            {
                sfd.Filter = "LinearSet (*.dc)|*.dc|Text (*.txt)|*.txt";
                sfd.FileName = "definition.dc";
                if (sfd.ShowDialog(this) != DialogResult.OK) return;
                // Saving leaves the text unchanged, so the "Saved:" message stays until the next
                // edit.
                try { File.WriteAllText(sfd.FileName, txtRaw.Text); lblInfo.Text = "Saved: " + sfd.FileName; }
                catch (Exception ex) { lblInfo.Text = "Save failed: " + ex.Message; }
            }
        }

        // ---- layout (Designer-equivalent) ----
        private void InitializeComponent()
        {
            grid = new DataGridView();
            colType = new DataGridViewTextBoxColumn();
            colLayer = new DataGridViewTextBoxColumn();
            colOffset = new DataGridViewTextBoxColumn();
            colWidth = new DataGridViewTextBoxColumn();
            lblInfo = new Label();
            lblRaw = new Label();
            txtRaw = new TextBox();
            btnAdd = new Button();
            btnDraw = new Button();
            btnLoad = new Button();
            btnSave = new Button();
            ((System.ComponentModel.ISupportInitialize)grid).BeginInit();
            SuspendLayout();

            grid.Location = new Point(12, 12);
            grid.Size = new Size(560, 180);
            grid.AllowUserToAddRows = false;
            grid.ReadOnly = true;
            grid.RowHeadersVisible = false;
            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            grid.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            grid.Columns.AddRange(new DataGridViewColumn[] { colType, colLayer, colOffset, colWidth });
            colType.HeaderText = "Type"; colLayer.HeaderText = "Layer";
            colOffset.HeaderText = "Offset"; colWidth.HeaderText = "Width";

            lblInfo.AutoSize = true;
            lblInfo.Location = new Point(12, 198);
            lblInfo.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            lblInfo.Text = "";

            lblRaw.AutoSize = true; lblRaw.Location = new Point(12, 222);
            lblRaw.Text = "Definition (dctext):"; lblRaw.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;

            txtRaw.Location = new Point(12, 240);
            txtRaw.Size = new Size(560, 160);
            txtRaw.Multiline = true; txtRaw.ScrollBars = ScrollBars.Both;
            txtRaw.WordWrap = false;
            txtRaw.AcceptsReturn = true;
            txtRaw.Font = new Font("Consolas", 9f);
            txtRaw.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;

            btnAdd.Location = new Point(12, 410);
            btnAdd.Size = new Size(120, 28);
            btnAdd.Text = "Add statement";
            btnAdd.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            btnAdd.Click += btnAdd_Click;

            btnDraw.Location = new Point(150, 410);
            btnDraw.Size = new Size(150, 28);
            btnDraw.Text = "Draw on alignment ▶";
            btnDraw.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            btnDraw.Click += btnDraw_Click;

            btnLoad.Location = new Point(392, 410);
            btnLoad.Size = new Size(85, 28);
            btnLoad.Text = "Load…";
            btnLoad.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnLoad.Click += btnLoad_Click;

            btnSave.Location = new Point(487, 410);
            btnSave.Size = new Size(85, 28);
            btnSave.Text = "Save…";
            btnSave.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnSave.Click += btnSave_Click;

            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(584, 450);
            Controls.Add(grid);
            Controls.Add(lblInfo);
            Controls.Add(lblRaw);
            Controls.Add(txtRaw);
            Controls.Add(btnAdd);
            Controls.Add(btnDraw);
            Controls.Add(btnLoad);
            Controls.Add(btnSave);
            this.MinimumSize = new Size(440, 360);
            StartPosition = FormStartPosition.CenterParent;
            Name = "LinearSetForm";
            Text = "Linear Set — Line Definition";
            ((System.ComponentModel.ISupportInitialize)grid).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        private System.Windows.Forms.DataGridView grid;
        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.Label lblRaw;
        private System.Windows.Forms.TextBox txtRaw;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.Button btnDraw;
        private System.Windows.Forms.Button btnLoad;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.DataGridViewTextBoxColumn colType;
        private System.Windows.Forms.DataGridViewTextBoxColumn colLayer;
        private System.Windows.Forms.DataGridViewTextBoxColumn colOffset;
        private System.Windows.Forms.DataGridViewTextBoxColumn colWidth;
        private System.ComponentModel.IContainer components = null;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }
    }
}
