/*
 * Collects the settings for inserting one vertical sign and packs them into a VerticalInsertRequest.
 * The caller sets the preview provider, loads the project's sign folders (conventional, common,
 * proposed) into the sign browser and shows the form modally. Picking a thumbnail copies its name
 * into the sign box and shows the description from the .txt beside the drawing; double-clicking
 * inserts. Insert checks the name, parses the numbers leniently and closes with OK.
 */
using ElbeRel.Core.Projects;
using ElbeRel.Ui;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace ElbeRel.Vertical
{
    /// <summary>Dialog for inserting a vertical sign beside the eixo: sign, side, offset, placement, scale and station.</summary>
    public class VerticalForm : ElbeRelForm
    {
        private Label lblSign, lblLado, lblAfastamento, lblLocacao, lblEscala, lblStation, lblDescription, lblSigns;
        private TextBox txtSign, txtAfastamento, txtEscala, txtStation;
        private ComboBox comboLado, comboLocacao;
        private Button btnInsert, btnCancel;
        private ElbeRel.Controls.SignBlockBrowser signBrowser;

        /// <summary>The request once the user clicked Insert (null on Cancel).</summary>
        public VerticalInsertRequest Request { get; private set; }

        public VerticalForm()
        {
            InitializeComponent();
            // Index order follows BordoLado and PlacaLocacao (Undef left out: index + 1).
            comboLado.Items.AddRange(new object[] { "Direito", "Esquerdo" });
            comboLado.SelectedIndex = 0;
            comboLocacao.Items.AddRange(new object[] { "Paralela ao eixo (suporte quebrado)",
                "Paralela ao eixo (suporte direto)", "Perpendicular ao eixo" });
            comboLocacao.SelectedIndex = 1;
            signBrowser.SelectionChanged += (s, e) =>
            {
                if (signBrowser.SelectedSignName == "") return;
                txtSign.Text = signBrowser.SelectedSignName;
                lblDescription.Text = Description(signBrowser.SelectedSignPath);
            };
            signBrowser.SignActivated += (s, e) => btnInsert.PerformClick();
        }

        /// <summary>Preview provider for sign drawings with no paired image; set before LoadSignFolders.</summary>
        public Func<string, Image> DwgPreviewProvider
        {
            get { return signBrowser.DwgPreviewProvider; }
            set { signBrowser.DwgPreviewProvider = value; }
        }

        /// <summary>Loads the project's sign folders (conventional, common, proposed) as the browser's roots.</summary>
        public void LoadSignFolders(Project project)
        {
            var roots = new List<KeyValuePair<string, string>>();
            if (project != null)
            {
                roots.Add(new KeyValuePair<string, string>("Placas convencionais", project.PlacasConvencionais()));
                roots.Add(new KeyValuePair<string, string>("Placas comuns", project.PlacasComuns()));
                roots.Add(new KeyValuePair<string, string>("Placas propostas", project.PlacasPropostas()));
            }
            signBrowser.LoadRoots(roots);
        }

        // The sign's description from the .txt beside its drawing ("" when there is none).
        private static string Description(string signPath)
        {
            string txt = string.IsNullOrEmpty(signPath) ? "" : Path.ChangeExtension(signPath, ".txt");
            return txt != "" && File.Exists(txt) ? SignDescriptionResolver.FromTxtContent(File.ReadAllText(txt)) : "";
        }

        private void btnInsert_Click(object sender, EventArgs e)
        {
            string name = txtSign.Text.Trim();
            if (name == "")
            {
                MessageBox.Show(this, "Select / enter a sign.", "Insert Sign", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            Request = new VerticalInsertRequest(name)
            {
                Lado = comboLado.SelectedIndex == 1 ? BordoLado.Esquerdo : BordoLado.Direito,
                Afastamento = ParseD(txtAfastamento.Text, 0.0),
                Locacao = (PlacaLocacao)(comboLocacao.SelectedIndex + 1),
                Escala = ParseD(txtEscala.Text, 1.0),
                Station = txtStation.Text.Trim(),
            };
            DialogResult = DialogResult.OK;
            Close();
        }

        // Invariant culture first, then with commas as points; blank or unreadable gives fallback.
        private static double ParseD(string s, double fallback)
        {
            if (string.IsNullOrWhiteSpace(s)) return fallback;
            if (double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var v)) return v;
            if (double.TryParse(s.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out v)) return v;
            return fallback;
        }

        private static Label L(string t, int y) => new Label { AutoSize = true, Text = t, Location = new System.Drawing.Point(15, y + 3) };

        private void InitializeComponent()
        {
            lblSign = L("Placa:", 15); txtSign = new TextBox();
            lblLado = L("Lado:", 48); comboLado = new ComboBox();
            lblAfastamento = L("Afastamento:", 81); txtAfastamento = new TextBox();
            lblLocacao = L("Locação:", 114); comboLocacao = new ComboBox();
            lblEscala = L("Escala:", 147); txtEscala = new TextBox();
            lblStation = L("Estaca:", 180); txtStation = new TextBox();
            lblDescription = new Label { AutoSize = false, Location = new System.Drawing.Point(15, 213), Size = new Size(350, 60) };
            lblSigns = new Label { AutoSize = true, Text = "Placas (pick a sign):", Location = new System.Drawing.Point(378, 12) };
            signBrowser = new ElbeRel.Controls.SignBlockBrowser();
            btnInsert = new Button(); btnCancel = new Button();
            SuspendLayout();

            txtSign.Location = new System.Drawing.Point(120, 15); txtSign.Size = new Size(245, 20);
            comboLado.DropDownStyle = ComboBoxStyle.DropDownList; comboLado.Location = new System.Drawing.Point(120, 48); comboLado.Size = new Size(150, 21);
            txtAfastamento.Location = new System.Drawing.Point(120, 81); txtAfastamento.Size = new Size(100, 20); txtAfastamento.Text = "0";
            comboLocacao.DropDownStyle = ComboBoxStyle.DropDownList; comboLocacao.Location = new System.Drawing.Point(120, 114); comboLocacao.Size = new Size(245, 21);
            txtEscala.Location = new System.Drawing.Point(120, 147); txtEscala.Size = new Size(100, 20); txtEscala.Text = "1";
            txtStation.Location = new System.Drawing.Point(120, 180); txtStation.Size = new Size(100, 20);
            btnInsert.Location = new System.Drawing.Point(150, 285); btnInsert.Size = new Size(105, 28); btnInsert.Text = "Insert"; btnInsert.Click += btnInsert_Click;
            btnCancel.DialogResult = DialogResult.Cancel; btnCancel.Location = new System.Drawing.Point(260, 285); btnCancel.Size = new Size(105, 28); btnCancel.Text = "Cancel";
            signBrowser.Location = new System.Drawing.Point(378, 30); signBrowser.Size = new Size(430, 285);
            signBrowser.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;

            AcceptButton = btnInsert; CancelButton = btnCancel; AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(820, 327);
            Controls.AddRange(new Control[] { lblSigns, signBrowser, lblSign, txtSign, lblLado, comboLado, lblAfastamento, txtAfastamento,
                lblLocacao, comboLocacao, lblEscala, txtEscala, lblStation, txtStation, lblDescription, btnInsert, btnCancel });
            FormBorderStyle = FormBorderStyle.FixedDialog; MaximizeBox = false; MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent; Name = "VerticalForm"; Text = "Insert Vertical Sign";
            ResumeLayout(false); PerformLayout();
        }
    }
}
