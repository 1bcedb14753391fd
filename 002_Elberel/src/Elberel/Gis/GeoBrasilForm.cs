/*
 * Fills the zone and state lists at construction, then turns each button click into a
 * parameterless event. Handlers read the user's choices back through the public properties (Fuso,
 * Uf, Municipio, the zoom flags, SelectedHidroPreset, SearchTerm). Search runs in two steps: the
 * search event hands the term outward, SetSearchResults fills the list, and the draw event reads
 * SelectedSearchResult. Outside code reports progress through SetStatus and SetDetected.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using ElbeRel.Ui;

namespace ElbeRel.Gis
{
    /// <summary>
    /// Dialog for drawing Brazilian geographic data: states, municipalities, hydrography,
    /// streets and geographic-name search results. This form only collects the user's
    /// choices and raises events; the drawing itself is done by whoever handles them.
    /// </summary>
    public class GeoBrasilForm : ElbeRelForm
    {
        /// <summary>
        /// Sentinel entry placed last in the zone list; FusoIsDetect treats it, or an empty zone
        /// text, as a request to detect the zone.
        /// </summary>
        public const string Detect = "<Detect>";

        /// <summary>
        /// The list order is the order shown in the state combo; the constructor looks up "SP" here
        /// to pick the default.
        /// </summary>
        private static readonly string[] Ufs = { "AC","AL","AP","AM","BA","CE","DF","ES","GO","MA","MT","MS",
                                                 "MG","PA","PB","PR","PE","PI","RJ","RN","RS","RO","RR","SC",
                                                 "SP","SE","TO" };

        private Label lblFuso;
        private ComboBox cmbFuso;
        private Label lblDetectado;

        private GroupBox grpUf;
        private ComboBox cmbUf;
        private Button btnUf, btnUfTodas;
        private CheckBox chkZoomUf;

        private GroupBox grpMuni;
        private TextBox txtMunicipio;
        private Button btnMunicipio;
        private CheckBox chkZoomMuni;

        private GroupBox grpHidro;
        private RadioButton rdoHidroRios, rdoHidroRegioes, rdoHidroBacias;
        private Button btnHidro;

        private GroupBox grpLogra;
        private Button btnLogra;
        private CheckBox chkLograSingleLayer;

        private GroupBox grpBusca;
        private TextBox txtBusca;
        private Button btnBusca;
        private ListView lvBusca;
        private ColumnHeader colNome, colCategoria, colClasse;
        private Button btnBuscaDraw;
        private CheckBox chkZoomBusca;

        private Label lblStatus;
        private Button btnClose;

        public event EventHandler DrawUfClicked;
        public event EventHandler DrawAllUfsClicked;
        public event EventHandler DrawMunicipioClicked;
        public event EventHandler SearchClicked;
        public event EventHandler DrawSearchResultClicked;
        public event EventHandler DrawHidrografiaClicked;
        public event EventHandler DrawLogradourosClicked;

        private IContainer components = null;

        public GeoBrasilForm(string initialCs = null)
        {
            InitializeComponent();

            cmbUf.Items.AddRange(Ufs);
            // If "SP" were absent, IndexOf returns -1, which leaves the combo with no selection,
            // so Uf returns an empty string.
            cmbUf.SelectedIndex = Array.IndexOf(Ufs, "SP");

            // Adds eight entries, "UTM-18" through "UTM-25", before the Detect entry.
            for (var zone = 18; zone <= 25; zone++) cmbFuso.Items.Add("UTM-" + zone);
            cmbFuso.Items.Add(Detect);
            // The zone combo keeps the default editable style, so initialCs may be text that is
            // not in the list; a null or empty value falls back to Detect.
            cmbFuso.Text = string.IsNullOrEmpty(initialCs) ? Detect : initialCs;
        }

        /// <summary>The coordinate system the user picked, or Detect.</summary>
        public string Fuso { get { return (cmbFuso.Text ?? "").Trim(); } set { cmbFuso.Text = value; } }

        /// <summary>
        /// Fuso is trimmed first, so a text of only spaces also counts as detect.
        /// </summary>
        public bool FusoIsDetect { get { return Fuso == Detect || Fuso == ""; } }

        /// <summary>
        /// The state combo is a DropDownList, so this is always one of Ufs or empty.
        /// </summary>
        public string Uf { get { return cmbUf.Text; } }

        public string Municipio { get { return (txtMunicipio.Text ?? "").Trim(); } }

        public bool ZoomUf { get { return chkZoomUf.Checked; } }

        public bool ZoomMunicipio { get { return chkZoomMuni.Checked; } }

        public void SetStatus(string text) { lblStatus.Text = text ?? ""; }

        public void SetDetected(string text) { lblDetectado.Text = text ?? ""; }

        public HidroPreset SelectedHidroPreset
        {
            get
            {
                // Maps the radio buttons to preset indexes: rivers to 0, regions to 1, basins to
                // 2, and any other state to 0. CapLightFile.Presets therefore needs at least three
                // entries.
                return CapLightFile.Presets[rdoHidroRegioes.Checked ? 1 : (rdoHidroBacias.Checked ? 2 : 0)];
            }
        }
        public bool LogradourosSingleLayer { get { return chkLograSingleLayer.Checked; } }

        public string SearchTerm { get { return (txtBusca.Text ?? "").Trim(); } }
        public bool ZoomSearch { get { return chkZoomBusca.Checked; } }

        public void SetSearchResults(System.Collections.Generic.IEnumerable<BngbResult> results)
        {
            // Suspends redraw while the list is cleared and refilled; each call replaces the
            // earlier results completely.
            lvBusca.BeginUpdate();
            lvBusca.Items.Clear();
            foreach (var r in results)
            {
                // The result object is stored in Tag so that SelectedSearchResult can return it
                // later.
                var item = new ListViewItem(new[] { r.Nome, r.Categoria, r.Classe }) { Tag = r };
                lvBusca.Items.Add(item);
            }
            lvBusca.EndUpdate();
        }

        public BngbResult SelectedSearchResult
        {
            // MultiSelect is off, so at most one item is selected; the getter returns null when
            // nothing is selected or the Tag is not a BngbResult.
            get { return lvBusca.SelectedItems.Count > 0 ? lvBusca.SelectedItems[0].Tag as BngbResult : null; }
        }

        // ---------------- events ----------------

        private void btnUf_Click(object sender, EventArgs e)
        {
            // Every event sends EventArgs.Empty, so handlers must read the form's properties. With
            // no subscriber, the click does nothing.
            if (DrawUfClicked != null) DrawUfClicked(this, EventArgs.Empty);
        }

        private void btnUfTodas_Click(object sender, EventArgs e)
        {
            if (DrawAllUfsClicked != null) DrawAllUfsClicked(this, EventArgs.Empty);
        }

        private void btnMunicipio_Click(object sender, EventArgs e)
        {
            if (DrawMunicipioClicked != null) DrawMunicipioClicked(this, EventArgs.Empty);
        }

        private void btnBusca_Click(object sender, EventArgs e)
        {
            if (SearchClicked != null) SearchClicked(this, EventArgs.Empty);
        }

        private void btnHidro_Click(object sender, EventArgs e)
        {
            if (DrawHidrografiaClicked != null) DrawHidrografiaClicked(this, EventArgs.Empty);
        }

        private void btnLogra_Click(object sender, EventArgs e)
        {
            if (DrawLogradourosClicked != null) DrawLogradourosClicked(this, EventArgs.Empty);
        }

        private void btnBuscaDraw_Click(object sender, EventArgs e)
        {
            if (DrawSearchResultClicked != null) DrawSearchResultClicked(this, EventArgs.Empty);
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void txtBusca_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Enter) return;
            // Marks the Enter key as handled, so it runs the search exactly like the Search
            // button.
            e.SuppressKeyPress = true;
            if (SearchClicked != null) SearchClicked(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container only during explicit disposal; the base call
            // disposes the form and its controls.
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        #region Designer

        /// <summary>
        /// Sets absolute pixel positions for the sections, stacked vertically in a fixed 304×694
        /// tool window. StartPosition is Manual, so the caller must set Location. Layout is
        /// suspended while the controls are built and resumed at the end.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblFuso = new Label(); this.cmbFuso = new ComboBox(); this.lblDetectado = new Label();
            this.grpUf = new GroupBox(); this.cmbUf = new ComboBox(); this.btnUf = new Button();
            this.btnUfTodas = new Button(); this.chkZoomUf = new CheckBox();
            this.grpMuni = new GroupBox(); this.txtMunicipio = new TextBox(); this.btnMunicipio = new Button();
            this.chkZoomMuni = new CheckBox();
            this.grpHidro = new GroupBox(); this.rdoHidroRios = new RadioButton(); this.rdoHidroRegioes = new RadioButton();
            this.rdoHidroBacias = new RadioButton(); this.btnHidro = new Button();
            this.grpLogra = new GroupBox(); this.btnLogra = new Button(); this.chkLograSingleLayer = new CheckBox();
            this.grpBusca = new GroupBox(); this.txtBusca = new TextBox(); this.btnBusca = new Button();
            this.lvBusca = new ListView(); this.colNome = new ColumnHeader(); this.colCategoria = new ColumnHeader();
            this.colClasse = new ColumnHeader(); this.btnBuscaDraw = new Button(); this.chkZoomBusca = new CheckBox();
            this.lblStatus = new Label(); this.btnClose = new Button();
            this.grpUf.SuspendLayout(); this.grpMuni.SuspendLayout(); this.grpHidro.SuspendLayout();
            this.grpLogra.SuspendLayout(); this.grpBusca.SuspendLayout(); this.SuspendLayout();

            this.lblFuso.AutoSize = true; this.lblFuso.Location = new System.Drawing.Point(12, 15); this.lblFuso.Text = "Fuso (coordinate system):";
            this.cmbFuso.Location = new System.Drawing.Point(170, 12); this.cmbFuso.Size = new System.Drawing.Size(120, 23);
            this.lblDetectado.AutoSize = true; this.lblDetectado.ForeColor = System.Drawing.SystemColors.GrayText;
            this.lblDetectado.Location = new System.Drawing.Point(12, 40); this.lblDetectado.Text = "";

            this.grpUf.Text = "UFs (estados) — IBGE"; this.grpUf.Location = new System.Drawing.Point(12, 62); this.grpUf.Size = new System.Drawing.Size(280, 88);
            this.cmbUf.Location = new System.Drawing.Point(12, 24); this.cmbUf.Size = new System.Drawing.Size(70, 23); this.cmbUf.DropDownStyle = ComboBoxStyle.DropDownList;
            this.btnUf.Location = new System.Drawing.Point(92, 23); this.btnUf.Size = new System.Drawing.Size(80, 25); this.btnUf.Text = "Draw UF"; this.btnUf.Click += new EventHandler(this.btnUf_Click);
            this.btnUfTodas.Location = new System.Drawing.Point(178, 23); this.btnUfTodas.Size = new System.Drawing.Size(90, 25); this.btnUfTodas.Text = "All UFs"; this.btnUfTodas.Click += new EventHandler(this.btnUfTodas_Click);
            this.chkZoomUf.AutoSize = true; this.chkZoomUf.Location = new System.Drawing.Point(12, 56); this.chkZoomUf.Text = "Zoom to result"; this.chkZoomUf.Checked = true;
            this.grpUf.Controls.AddRange(new System.Windows.Forms.Control[] { this.cmbUf, this.btnUf, this.btnUfTodas, this.chkZoomUf });

            this.grpMuni.Text = "Município — IBGE"; this.grpMuni.Location = new System.Drawing.Point(12, 158); this.grpMuni.Size = new System.Drawing.Size(280, 88);
            this.txtMunicipio.Location = new System.Drawing.Point(12, 24); this.txtMunicipio.Size = new System.Drawing.Size(160, 23);
            this.btnMunicipio.Location = new System.Drawing.Point(178, 23); this.btnMunicipio.Size = new System.Drawing.Size(90, 25); this.btnMunicipio.Text = "Draw"; this.btnMunicipio.Click += new EventHandler(this.btnMunicipio_Click);
            this.chkZoomMuni.AutoSize = true; this.chkZoomMuni.Location = new System.Drawing.Point(12, 56); this.chkZoomMuni.Text = "Zoom to result"; this.chkZoomMuni.Checked = true;
            this.grpMuni.Controls.AddRange(new System.Windows.Forms.Control[] { this.txtMunicipio, this.btnMunicipio, this.chkZoomMuni });

            this.grpHidro.Text = "Hidrografia (área por 2 pontos)"; this.grpHidro.Location = new System.Drawing.Point(12, 254); this.grpHidro.Size = new System.Drawing.Size(280, 78);
            this.rdoHidroRios.AutoSize = true; this.rdoHidroRios.Location = new System.Drawing.Point(12, 22); this.rdoHidroRios.Text = "Rios e massas d'água"; this.rdoHidroRios.Checked = true;
            this.rdoHidroRegioes.AutoSize = true; this.rdoHidroRegioes.Location = new System.Drawing.Point(12, 46); this.rdoHidroRegioes.Text = "Regiões hidro.";
            this.rdoHidroBacias.AutoSize = true; this.rdoHidroBacias.Location = new System.Drawing.Point(130, 46); this.rdoHidroBacias.Text = "Bacias";
            this.btnHidro.Location = new System.Drawing.Point(190, 19); this.btnHidro.Size = new System.Drawing.Size(78, 25); this.btnHidro.Text = "Draw ▶"; this.btnHidro.Click += new EventHandler(this.btnHidro_Click);
            this.grpHidro.Controls.AddRange(new System.Windows.Forms.Control[] { this.rdoHidroRios, this.rdoHidroRegioes, this.rdoHidroBacias, this.btnHidro });

            this.grpLogra.Text = "Logradouros (área por 2 pontos)"; this.grpLogra.Location = new System.Drawing.Point(12, 340); this.grpLogra.Size = new System.Drawing.Size(280, 56);
            this.btnLogra.Location = new System.Drawing.Point(190, 19); this.btnLogra.Size = new System.Drawing.Size(78, 25); this.btnLogra.Text = "Draw ▶"; this.btnLogra.Click += new EventHandler(this.btnLogra_Click);
            this.chkLograSingleLayer.AutoSize = true; this.chkLograSingleLayer.Location = new System.Drawing.Point(12, 23); this.chkLograSingleLayer.Text = "Single layer (ELBEREL_LOGRADOUROS)"; this.chkLograSingleLayer.Checked = true;
            this.grpLogra.Controls.AddRange(new System.Windows.Forms.Control[] { this.chkLograSingleLayer, this.btnLogra });

            this.grpBusca.Text = "Busca por nome geográfico — BNGB"; this.grpBusca.Location = new System.Drawing.Point(12, 404); this.grpBusca.Size = new System.Drawing.Size(280, 222);
            this.txtBusca.Location = new System.Drawing.Point(12, 24); this.txtBusca.Size = new System.Drawing.Size(160, 23);
            this.txtBusca.KeyDown += new KeyEventHandler(this.txtBusca_KeyDown);
            this.btnBusca.Location = new System.Drawing.Point(178, 23); this.btnBusca.Size = new System.Drawing.Size(90, 25); this.btnBusca.Text = "Search"; this.btnBusca.Click += new EventHandler(this.btnBusca_Click);
            this.lvBusca.Location = new System.Drawing.Point(12, 54); this.lvBusca.Size = new System.Drawing.Size(256, 124);
            this.lvBusca.View = View.Details; this.lvBusca.FullRowSelect = true; this.lvBusca.HideSelection = false; this.lvBusca.MultiSelect = false;
            this.colNome.Text = "Nome"; this.colNome.Width = 110;
            this.colCategoria.Text = "Categoria"; this.colCategoria.Width = 70;
            this.colClasse.Text = "Classe"; this.colClasse.Width = 70;
            this.lvBusca.Columns.AddRange(new ColumnHeader[] { this.colNome, this.colCategoria, this.colClasse });
            this.btnBuscaDraw.Location = new System.Drawing.Point(12, 186); this.btnBuscaDraw.Size = new System.Drawing.Size(110, 26); this.btnBuscaDraw.Text = "Draw selected"; this.btnBuscaDraw.Click += new EventHandler(this.btnBuscaDraw_Click);
            this.chkZoomBusca.AutoSize = true; this.chkZoomBusca.Location = new System.Drawing.Point(136, 190); this.chkZoomBusca.Text = "Zoom"; this.chkZoomBusca.Checked = true;
            this.grpBusca.Controls.AddRange(new System.Windows.Forms.Control[] { this.txtBusca, this.btnBusca, this.lvBusca, this.btnBuscaDraw, this.chkZoomBusca });

            this.lblStatus.AutoSize = true; this.lblStatus.ForeColor = System.Drawing.SystemColors.GrayText;
            this.lblStatus.Location = new System.Drawing.Point(12, 634); this.lblStatus.Text = "IBGE/ArcGIS data, drawn in the selected fuso.";
            this.btnClose.Location = new System.Drawing.Point(212, 658); this.btnClose.Size = new System.Drawing.Size(80, 26); this.btnClose.Text = "Close"; this.btnClose.Click += new EventHandler(this.btnClose_Click);

            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(304, 694);
            this.Controls.AddRange(new System.Windows.Forms.Control[] { this.lblFuso, this.cmbFuso, this.lblDetectado, this.grpUf, this.grpMuni, this.grpHidro, this.grpLogra, this.grpBusca, this.lblStatus, this.btnClose });
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false; this.MinimizeBox = false; this.ShowInTaskbar = false; this.StartPosition = FormStartPosition.Manual;
            this.Name = "GeoBrasilForm"; this.Text = "Dados geográficos Brasil — IBGE";
            this.grpUf.ResumeLayout(false); this.grpUf.PerformLayout();
            this.grpMuni.ResumeLayout(false); this.grpMuni.PerformLayout();
            this.grpHidro.ResumeLayout(false); this.grpHidro.PerformLayout();
            this.grpLogra.ResumeLayout(false); this.grpLogra.PerformLayout();
            this.grpBusca.ResumeLayout(false); this.grpBusca.PerformLayout();
            this.ResumeLayout(false); this.PerformLayout();
        }

        #endregion
    }
}
