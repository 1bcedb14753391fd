/*
 * Collects the settings for inserting one library block and packs them into an ItemInsertRequest.
 * The caller loads the project's library folders into the embedded block browser, may set a
 * preview provider, and then shows the form modally. Picking a thumbnail copies its name into the
 * item box, and double-clicking one triggers Insert. On Insert the item name is checked, the text
 * boxes go through a lenient number parser and the combo indexes are mapped to enums. The dialog
 * then closes with OK and Request holds the result.
 */
using ElbeRel.Core.Projects;
using ElbeRel.Ui;
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace ElbeRel.Items
{
    /// <summary>
    /// Dialog for inserting an item from the project library: lets the
    /// operator pick a block, a placement mode, a station / offset, a side
    /// and an angle option, and resolves it into an <see cref="ItemInsertRequest"/>.
    ///
    /// Items are DWG blocks from the library folders (project biblioteca +
    /// inscrições no pavimento, incl. subfolders); a thumbnail list
    /// ("Library (pick a block)") eases the identification.
    /// </summary>
    public class ItemInsertForm : ElbeRelForm
    {
        private System.Windows.Forms.Label lblItem;
        private System.Windows.Forms.TextBox txtItem;
        private System.Windows.Forms.Label lblMode;
        private System.Windows.Forms.ComboBox comboMode;
        private System.Windows.Forms.Label lblStation;
        private System.Windows.Forms.TextBox txtStation;
        private System.Windows.Forms.Label lblDeslocamento;
        private System.Windows.Forms.TextBox txtDeslocamento;
        private System.Windows.Forms.Label lblAfastamento;
        private System.Windows.Forms.TextBox txtAfastamento;
        private System.Windows.Forms.Label lblRotacao;
        private System.Windows.Forms.TextBox txtRotacao;
        private System.Windows.Forms.Label lblLado;
        private System.Windows.Forms.ComboBox comboLado;
        private System.Windows.Forms.Label lblAngle;
        private System.Windows.Forms.ComboBox comboAngle;
        private System.Windows.Forms.Label lblEscala;
        private System.Windows.Forms.TextBox txtEscala;
        private System.Windows.Forms.CheckBox chkDecrescente;
        private System.Windows.Forms.CheckBox chkApenasCarregar;
        private System.Windows.Forms.Button btnInsert;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label lblLibrary;
        private ElbeRel.Controls.SignBlockBrowser signBrowser;

        /// <summary>The resolved request once the user clicked Insert.</summary>
        public ItemInsertRequest Request { get; private set; }

        private System.ComponentModel.IContainer components = null;

        public ItemInsertForm()
        {
            InitializeComponent();

            // The item order must follow the ItemPlacementMode values, because btnInsert_Click
            // casts SelectedIndex straight to that enum; the default selection uses the same cast
            // in reverse.
            comboMode.Items.AddRange(new object[] { "Estação (typed)", "Estação a partir de ponto", "Ponto digitado",
                "Ponto real", "Ponto médio de linha", "Extremidade de curva" });
            comboMode.SelectedIndex = (int)ItemPlacementMode.RealPoint;

            // When the request is built, index 1 maps to ItemBordo.Esquerdo and any other index
            // maps to Direito.
            comboLado.Items.AddRange(new object[] { "Direito", "Esquerdo" });
            comboLado.SelectedIndex = 0;

            // Same rule as the placement list: the index is cast directly to ItemAngleMode, so
            // this order must match it.
            comboAngle.Items.AddRange(new object[] { "Paralela ao eixo", "Ortogonal ao eixo", "Livre" });
            comboAngle.SelectedIndex = 0;

            // Picking a block from the library fills the item box.
            signBrowser.SelectionChanged += (s, e) =>
            {
                // The browser also raises SelectionChanged after refilling a folder, when nothing
                // is selected; skipping the empty name keeps whatever the user typed or picked
                // before.
                if (signBrowser.SelectedSignName != "")
                    txtItem.Text = signBrowser.SelectedSignName;
            };
            // Double-click a thumbnail inserts straight away.
            signBrowser.SignActivated += (s, e) => btnInsert.PerformClick();
        }

        /// <summary>Preview provider for library files with no paired image.</summary>
        public Func<string, Image> DwgPreviewProvider
        {
            // Passes straight through to the browser, so it must be set before LoadLibraryFolders
            // if .dwg files without a paired image are to get a thumbnail.
            get { return signBrowser.DwgPreviewProvider; }
            set { signBrowser.DwgPreviewProvider = value; }
        }

        /// <summary>
        /// Loads the project's library folders (biblioteca + inscrições no
        /// pavimento) as the browser's roots, including their subfolders.
        /// </summary>
        public void LoadLibraryFolders(Project project)
        {
            var roots = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>();
            // With a null project the root list stays empty and the browser shows only its
            // placeholder node; empty or nonexistent folder paths are dropped by the browser
            // itself.
            if (project != null)
            {
                roots.Add(new System.Collections.Generic.KeyValuePair<string, string>("Biblioteca", project.PastaBibliotecaProject));
                roots.Add(new System.Collections.Generic.KeyValuePair<string, string>("Inscrições no pavimento", project.PastaInscrPav));
            }
            signBrowser.LoadRoots(roots);
        }

        private void btnInsert_Click(object sender, EventArgs e)
        {
            // The name comes from the text box, not from the browser, so a typed name that is not
            // in the library is accepted as it is.
            var item = txtItem.Text.Trim();
            if (item == "")
            {
                System.Windows.Forms.MessageBox.Show(this, "Select / enter an item.", "Insert Item",
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return;
            }

            // One scale factor is read once and used for both axes; an empty or unreadable entry
            // gives 1.0, while the other numeric fields fall back to 0.0.
            double sc = ParseD(txtEscala.Text, 1.0);
            // Request is assigned only here, so it stays null when the dialog is closed with
            // Cancel.
            Request = new ItemInsertRequest(item)
            {
                Mode = (ItemPlacementMode)comboMode.SelectedIndex,
                Station = ParseD(txtStation.Text, 0.0),
                Deslocamento = ParseD(txtDeslocamento.Text, 0.0),
                Afastamento = ParseD(txtAfastamento.Text, 0.0),
                Lado = comboLado.SelectedIndex == 1 ? ItemBordo.Esquerdo : ItemBordo.Direito,
                AngleMode = (ItemAngleMode)comboAngle.SelectedIndex,
                RotacaoGrausExtra = ParseD(txtRotacao.Text, 0.0),
                Decrescente = chkDecrescente.Checked,
                EscalaX = sc, EscalaY = sc,
                ApenasCarregar = chkApenasCarregar.Checked,
            };
            // Setting DialogResult before Close lets a ShowDialog caller see OK; Cancel returns
            // through the button's own DialogResult without touching Request.
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Tries the invariant culture first, then again with commas turned into points. Example:
        /// "2.5" parses on the first try. "2,5" fails there, because NumberStyles.Float allows no
        /// group separator, and then succeeds as 2.5 on the second try. Blank text or "abc" returns
        /// fallback.
        /// </summary>
        private static double ParseD(string s, double fallback)
        {
            if (string.IsNullOrWhiteSpace(s)) return fallback;
            if (double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var v)) return v;
            if (double.TryParse(s.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out v)) return v;
            return fallback;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a caption label in the left column, shifted down 3 pixels so its text lines up
        /// with the input placed at the same y; L("Item:", 15) lands at (15, 18).
        /// </summary>
        private System.Windows.Forms.Label L(string t, int y)
        {
            var l = new System.Windows.Forms.Label { AutoSize = true, Text = t };
            l.Location = new System.Drawing.Point(15, y + 3);
            return l;
        }

        /// <summary>
        /// Lays out two columns by hand: captions at x 15 and inputs at x 150 on a 33-pixel row
        /// step, with the browser from x 378 anchored on all sides. Insert is the AcceptButton, so
        /// Enter runs the same validation as a click. The numeric boxes start at 0 and the scale at
        /// 1, matching the parse fallbacks.
        /// </summary>
        private void InitializeComponent()
        {
            lblItem = L("Item:", 15);
            txtItem = new System.Windows.Forms.TextBox();
            lblMode = L("Placement:", 48);
            comboMode = new System.Windows.Forms.ComboBox();
            lblStation = L("Station:", 81);
            txtStation = new System.Windows.Forms.TextBox();
            lblDeslocamento = L("Deslocamento (along):", 114);
            txtDeslocamento = new System.Windows.Forms.TextBox();
            lblAfastamento = L("Afastamento (perp.):", 147);
            txtAfastamento = new System.Windows.Forms.TextBox();
            lblRotacao = L("Rotação extra (°):", 180);
            txtRotacao = new System.Windows.Forms.TextBox();
            lblLado = L("Lado:", 213);
            comboLado = new System.Windows.Forms.ComboBox();
            lblAngle = L("Ângulo:", 246);
            comboAngle = new System.Windows.Forms.ComboBox();
            lblEscala = L("Escala:", 279);
            txtEscala = new System.Windows.Forms.TextBox();
            chkDecrescente = new System.Windows.Forms.CheckBox();
            chkApenasCarregar = new System.Windows.Forms.CheckBox();
            btnInsert = new System.Windows.Forms.Button();
            btnCancel = new System.Windows.Forms.Button();
            // Library picker, right-hand column.
            lblLibrary = new System.Windows.Forms.Label { AutoSize = true, Text = "Library (pick a block):" };
            signBrowser = new ElbeRel.Controls.SignBlockBrowser();
            SuspendLayout();

            txtItem.Location = new System.Drawing.Point(150, 15); txtItem.Size = new System.Drawing.Size(215, 20);
            comboMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboMode.Location = new System.Drawing.Point(150, 48); comboMode.Size = new System.Drawing.Size(215, 21);
            txtStation.Location = new System.Drawing.Point(150, 81); txtStation.Size = new System.Drawing.Size(100, 20); txtStation.Text = "0";
            txtDeslocamento.Location = new System.Drawing.Point(150, 114); txtDeslocamento.Size = new System.Drawing.Size(100, 20); txtDeslocamento.Text = "0";
            txtAfastamento.Location = new System.Drawing.Point(150, 147); txtAfastamento.Size = new System.Drawing.Size(100, 20); txtAfastamento.Text = "0";
            txtRotacao.Location = new System.Drawing.Point(150, 180); txtRotacao.Size = new System.Drawing.Size(100, 20); txtRotacao.Text = "0";
            comboLado.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboLado.Location = new System.Drawing.Point(150, 213); comboLado.Size = new System.Drawing.Size(150, 21);
            comboAngle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboAngle.Location = new System.Drawing.Point(150, 246); comboAngle.Size = new System.Drawing.Size(150, 21);
            txtEscala.Location = new System.Drawing.Point(150, 279); txtEscala.Size = new System.Drawing.Size(100, 20); txtEscala.Text = "1";
            chkDecrescente.AutoSize = true; chkDecrescente.Location = new System.Drawing.Point(150, 308); chkDecrescente.Text = "Sentido decrescente";
            chkApenasCarregar.AutoSize = true; chkApenasCarregar.Location = new System.Drawing.Point(150, 331); chkApenasCarregar.Text = "Apenas carregar bloco";
            btnInsert.Location = new System.Drawing.Point(150, 362); btnInsert.Size = new System.Drawing.Size(105, 28); btnInsert.Text = "Insert"; btnInsert.Click += new System.EventHandler(btnInsert_Click);
            btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel; btnCancel.Location = new System.Drawing.Point(260, 362); btnCancel.Size = new System.Drawing.Size(105, 28); btnCancel.Text = "Cancel";

            lblLibrary.Location = new System.Drawing.Point(378, 12);
            signBrowser.Location = new System.Drawing.Point(378, 30);
            signBrowser.Size = new System.Drawing.Size(430, 360);
            signBrowser.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left |
                                 System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Bottom;

            AcceptButton = btnInsert; CancelButton = btnCancel; AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(820, 404);
            Controls.Add(lblLibrary); Controls.Add(signBrowser);
            Controls.Add(lblItem); Controls.Add(txtItem);
            Controls.Add(lblMode); Controls.Add(comboMode);
            Controls.Add(lblStation); Controls.Add(txtStation);
            Controls.Add(lblDeslocamento); Controls.Add(txtDeslocamento);
            Controls.Add(lblAfastamento); Controls.Add(txtAfastamento);
            Controls.Add(lblRotacao); Controls.Add(txtRotacao);
            Controls.Add(lblLado); Controls.Add(comboLado);
            Controls.Add(lblAngle); Controls.Add(comboAngle);
            Controls.Add(lblEscala); Controls.Add(txtEscala);
            Controls.Add(chkDecrescente); Controls.Add(chkApenasCarregar);
            Controls.Add(btnInsert); Controls.Add(btnCancel);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog; MaximizeBox = false; MinimizeBox = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent; Name = "ItemInsertForm"; Text = "Insert Item";
            ResumeLayout(false); PerformLayout();
        }
    }
}
