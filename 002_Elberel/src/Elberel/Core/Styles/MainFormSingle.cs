/*
 * Builds the style editor window and holds its Info tab logic: the style's name and comments, and
 * a list of cloud styles that can be loaded, applied or used as a migration source. The
 * constructor creates the controls first and then runs one setup step per tab. The cloud list is
 * fetched by OnlineStyleService.GetList for the scope picked with two radio buttons. The full
 * result is kept in _onlineFull so the filter box can rebuild the list without fetching again.
 * Selecting an item enables the Load and Apply buttons and copies the name into the migration
 * source box. The Load, Apply and Migrate actions hand that name to the Info_*Requested methods.
 */
using ElbeRel.Core.Diagnostics;
using ElbeRel.Core.Export;
using ElbeRel.Ui;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace ElbeRel.Core.Styles
{
    public partial class MainFormSingle : Form
    {
        /// <summary>
        /// Optional CAD applier taken from the constructor and null by default; while it is null,
        /// lvOnline_SelectedIndexChanged keeps the Apply online button disabled even when an item
        /// is selected.
        /// </summary>
        private readonly IStyleApplier _styleApplier;
        private CapStyle _style;
        private readonly OnlineStyleService _onlineService = new OnlineStyleService();
        private readonly CapStyleService _service = new CapStyleService();
        private string _currentFilePath;
        private bool _isDirty;
        private bool _loadedToDwg = false;
        /// <summary>
        /// Returns "user" only when the User's radio exists and is checked. Before
        /// SetupCloudScopeRadios runs, or when it returned early because lvOnline had no parent,
        /// _rbCloudUser is null and the scope is "elberel".
        /// </summary>
        private string CloudScope => _rbCloudUser?.Checked == true ? "user" : "elberel";
        private System.Windows.Forms.RadioButton _rbCloudElberel;
        private System.Windows.Forms.RadioButton _rbCloudUser;
        private bool _populating = false;
        /// <summary>
        /// Unfiltered names from the last successful refresh; txtOnlineFilter_TextChanged rebuilds
        /// lvOnline from this list, so typing a filter never calls the service. A failed refresh
        /// leaves the previous contents here.
        /// </summary>
        private List<string> _onlineFull = new List<string>();
        private string _loadedFromOnlineName = null;
        private List<LayerEntry> _allLayers = new List<LayerEntry>();
        private List<LayerDomain> _l_domains = new List<LayerDomain>();
        private string _layerPrefix = "ELBEREL_";
        private bool _l_populating = false;
        private List<LayerDomain> _lD_domains = new List<LayerDomain>();
        private bool _lD_populating = false;
        private readonly ReportPreviewService _previewService = new ReportPreviewService();
        private List<ColumnDefinition> _availableFull = new List<ColumnDefinition>();
        private bool _vE_populatingAcao = false;

        private List<PlacaAttribute> _pA_available = new List<PlacaAttribute>();



        private Dictionary<string, FormatoEntry> _formatos = new Dictionary<string, FormatoEntry>();
        private string _currentKey = null;

        private bool _f_loading = false;
        private string _capstyleFolder;
        private Dictionary<string, ReportDefinition> _reports = new Dictionary<string, ReportDefinition>();
        private bool _r_loading = false;
        private string _currentReportKey = null;






        private bool _psetPopulating = false;
        private string _currentPsetKey = null;
        private List<ColumnDefinition> _psetAvailableFull = new List<ColumnDefinition>();

        // psetKey -> list of JSON-format items (lowercase keys)
        private Dictionary<string, List<PsetPropertyItem>> _psetData =
            new Dictionary<string, List<PsetPropertyItem>>();
        // psetKey -> user-facing name from JSON "name" field
        private Dictionary<string, string> _psetNames = new Dictionary<string, string>();
        // psetKey -> description from JSON "description" field
        private Dictionary<string, string> _psetDescriptions = new Dictionary<string, string>();

        // Raw JSON tab state
        private string _rawJsonOriginal    = "";
        private bool   _rawJsonDirty       = false;
        private bool   _rawJsonPopulating  = false;

        /// <summary>
        /// The handlers below dereference these control fields directly, so they must exist before
        /// any Init* method runs, which is why the constructor calls InitializeComponent first.
        /// </summary>
        private TabControl tabMain;
        private TabPage tabPageInfo;
        private TabPage tabPageGeral;
        private TabPage tabPageVerticalEstilo;
        private TabPage tabPageVerticalAtributos;
        private TabPage tabPageLayers;
        private Button btnLayerQa;
        private TabPage tabPageLayerDomains;
        private TabPage tabPageFormatos;
        private TabPage tabPageRelatorios;
        private TabPage tabPagePropertySets;
        private TabPage tabPageRawJson;
        private Panel pnlRawJsonTop;
        private CheckBox chkEnableJsonEdit;
        private Button btnRawJsonRefresh;
        private Button btnRawJsonDiff;
        private Label lblRawJsonStatus;
        private SplitContainer splitRawJson;
        private TextBox txtRawJson;
        private JsonTreeEditor jsonTreeEditor;
        private Panel pnlBottom;
        private Panel pnlLeft;
        private Panel pnlRight;
        private Button btnOpen;
        private Button btnNew;
        private Button btnApplyToDwg;
        private Button btnReset;
        private Button btnSaveAs;
        private Button btnSave;
        private Button btnUpdateDwg;
        private Button btnSaveInCloud;
        private TextBox lblStatus;
        private TableLayoutPanel tableLayoutPanel1;
        private Label i_label1;
        private TextBox txtName;
        private Label lblNameError;
        private Label i_label2;
        private TextBox txtComments;
        private ListView lvOnline;
        private Button btnRefresh;
        private Button btnLoadOnline;
        private Button buttonMigrate;
        private Button btnApplyOnline;
        private Label i_label3;
        private TextBox txtOnlineFilter;
        private TextBox txtMigrateSource;
        private Label i_label4;
        private Button btnMigrateSource;
        private Panel panel1;
        private Panel panel2;
        private TextBox txtKmFormat;
        private Label lblKmFormatError;
        private ComboBox cmbDecimalSeparator;
        private TextBox txtCtbFiles;
        private DataGridViewTextBoxColumn g_Name;
        private Label label17;
        private Label label15;
        private Label label14;
        private Label vE_lblHeightError;
        private ComboBox cmbPlacaEstilo;
        private ComboBox cmbPosicaoPlacaRemover;
        private ComboBox cmbRemoverStyle;
        private ComboBox cmbManterStyle;
        private TextBox txtPlacaAttributeHeight;
        private Label vE_label1;
        private Label vE_label2;
        private Label vE_label3;
        private Label vE_label4;
        private Label vE_label5;
        private Label vE_label6;
        private Label vE_label7;
        private ComboBox cmbImplantarStyle;
        private Label vE_lblAcaoStyles;
        private Label vE_lblAcaoError;
        private DataGridView vE_dgvAcaoStyles;
        private DataGridViewTextBoxColumn vE_colAcao;
        private DataGridViewComboBoxColumn vE_colAcaoStyle;
        private Label lblDesc;
        private ListView vA_lvAvailable;
        private Button vA_btnAdd;
        private Button vA_btnRemove;
        private Button vA_btnUp;
        private Button vA_btnDown;
        private TextBox txtCustomTag;
        private TextBox txtCustomPrompt;
        private Label vA_label1;
        private Label vA_label2;
        private TextBox txtHeight;
        private ComboBox cmbInvisibleFrom;
        private Label vA_lblHeightError;
        private Button btnAddCustom;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private ListView vA_lvUsing;
        private ColumnHeader columnHeader4;
        private ColumnHeader columnHeader5;
        private ColumnHeader columnHeader6;
        private Label vA_label3;
        private Label vA_label4;
        private ColumnHeader columnHeader7;
        private CheckBox chkFirstAttAboveSign;
        private Label vA_label5;
        private Label vA_label6;
        private Label vA_label7;
        private ComboBox comboBox_vertAtt_font;
        private RadioButton vA_radioButton1;
        private RadioButton vA_radioButton2;
        private RadioButton vA_radioButton3;
        private GroupBox vA_groupBox1;
        private RadioButton radioButton5;
        private RadioButton vA_radioButton4;
        private DataGridView l_dgv;
        private DataGridViewTextBoxColumn l_colName;
        private DataGridViewTextBoxColumn colDesc;
        private DataGridViewImageColumn l_colSwatch;
        private DataGridViewTextBoxColumn colLinetype;
        private DataGridViewCheckBoxColumn colPlotable;
        private DataGridViewTextBoxColumn colTrans;
        private DataGridViewTextBoxColumn colLW;
        private TextBox l_txtFilter;
        private Label l_label1;
        private TextBox txtPrefix;
        private Label l_label2;
        private Label lblCount;
        private DataGridViewTextBoxColumn l_Name;
        private DataGridViewComboBoxColumn Var;
        private DataGridViewTextBoxColumn Description;
        private DataGridViewImageColumn ColorSwatch;
        private DataGridViewTextBoxColumn Linetype;
        private DataGridViewCheckBoxColumn Plotable;
        private DataGridViewTextBoxColumn Transparency;
        private DataGridViewTextBoxColumn LineWeight;
        private Label l_label3;
        private Label lD_label1;
        private DataGridView lD_dgv;
        private Button lD_btnAdd;
        private Button lD_btnRemove;
        private Button lD_btnUp;
        private Button lD_btnDown;
        private Label lblHint;
        private DataGridViewImageColumn lD_colSwatch;
        private DataGridViewTextBoxColumn lD_colName;
        private ListBox lstFormatos;
        private Button f_btnAdd;
        private Button f_btnRemove;
        private Label f_label1;
        private TextBox txtKey;
        private Label f_label2;
        private TextBox txtBlockName;
        private Label f_label3;
        private TextBox txtVpLocation;
        private Label lblVpError;
        private Label f_label4;
        private TextBox txtNorthLocation;
        private Label f_label5;
        private TextBox txtDefaultWidth;
        private Label f_label6;
        private TextBox txtSetasVai;
        private Label lblNorthError;
        private Label f_label8;
        private TextBox txtSetasVem;
        private DataGridView dgvTitleOverrides;
        private DataGridViewTextBoxColumn AttrKey;
        private DataGridViewTextBoxColumn AttrValue;
        private Button btnPickVpLocation;
        private Button btnPickNorthLocation;
        private ListView r_lvAvailable;
        private ComboBox cmbReport;
        private Button r_btnAdd;
        private Button r_btnRemove;
        private ListView r_lvUsing;
        private Button r_btnUp;
        private Button r_btnDown;
        private TextBox txtCustomCol;
        private Label r_label1;
        private Button btnAddCol;
        private Label r_label2;
        private NumericUpDown nudStartLine;
        private TextBox txtTemplate;
        private Label r_label3;
        private Button btnBrowse;
        private Button btnPreview;
        private RadioButton r_radioButton1;
        private RadioButton r_radioButton2;
        private RadioButton r_radioButton3;
        private RadioButton r_radioButton4;
        private ColumnHeader colLetter;
        private ColumnHeader r_colName;
        private GroupBox r_groupBox1;
        private Label r_label4;
        private Label r_label5;
        private Label r_label6;
        private TextBox r_txtFilter;
        private Label lblColName;
        private Label lblColDataType;
        private Label lblColLabel;
        private Label lblColFormat;
        private Label r_label7;
        private Label r_label8;
        private Button btnPsetUp;
        private DataGridView dgvProperties;
        private Label label9;
        private ComboBox cmbModelspaceUnits;
        private DataGridView dgvDisciplines;
        private CheckBox chkUseMatchlinesPaper;
        private CheckBox chkUseMcinPaper;
        private CheckBox chkUseMatchlinesModel;
        private CheckBox chkUseMcinModel;
        private CheckBox chkUseWipeOuts;
        private CheckBox chkMultipleTitleFrames;
        private Label lblVpGapError;
        private Label g_label4;
        private Label g_label3;
        private Label label12;
        private Label label11;
        private Label label10;
        private Label g_label2;
        private Label g_label8;
        private Label g_label7;
        private Label g_label6;
        private Label g_label5;
        private Label lblScaleDefaultError;
        private ComboBox cmbPaperspaceUnits;
        private ComboBox cmbSheetNumbering;
        private ComboBox cmbSheetGroup;
        private ComboBox cmbSheetSplit;
        private TextBox txtScaleDefault;
        private TextBox txtUsualScales;
        private TextBox txtVpGap;
        private TextBox txtPsetFilter;
        private Label label1;
        private Label label2;
        private Label label3;
        private Button btnRemove;
        private Button btnAdd;
        private ListView lvPsetType;
        private ColumnHeader colPsetType;
        private Button btnPsetTypeAdd;
        private Button btnPsetTypeRemove;
        private Label lblPsetName;
        private TextBox txtPsetName;
        private Label lblPsetDescription;
        private TextBox txtPsetDescription;
        private ListView lvAvailable;
        private DataGridViewImageColumn colSwatch;
        private DataGridViewTextBoxColumn colPattern;
        private DataGridViewTextBoxColumn colName;
        private DataGridViewTextBoxColumn colColor;
        private Button btnPsetDown;
        private DataGridViewTextBoxColumn colVar;
        private DataGridViewTextBoxColumn pS_colName;
        private DataGridViewComboBoxColumn colType;
        private DataGridViewTextBoxColumn colDefault;
        private DataGridViewTextBoxColumn disName;
        private DataGridViewTextBoxColumn Suffix;
        private Button btnInstallPSets;
        private Button btnPsetsFromDwg;
        private Button btnOpenPsetManager;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The order of steps matters: the controls must exist before the per-tab setup, and
        /// InitTabInfo places the scope radios relative to lvOnline's position. A null styleApplier
        /// gives a form without a CAD applier. The constructor ends with SetControlsEnabled(false).
        /// </summary>
        public MainFormSingle(IStyleApplier styleApplier = null)
        {
            _styleApplier = styleApplier;
            InitializeComponent();
            WireGeralHandlers();
            InitTabInfo();
            InitTabVerticalEstilo();
            InitTabLayers();
            InitTabLayerDomains();
            InitTabFormatos();
            InitPropertySetsTab();
            InitRawJsonTab();
            SetTitle();
            SetControlsEnabled(false);
        }

        // =========================================================================
        // TAB: INFO
        // =========================================================================

        private void InitTabInfo()
        {
            // Load and Apply stay off until the user selects an item;
            // lvOnline_SelectedIndexChanged is the only place shown here that turns them back on.
            btnLoadOnline.Enabled  = false;
            btnApplyOnline.Enabled = false;
            SetCadFeaturesEnabled(_styleApplier != null);
            // Runs after InitializeComponent so lvOnline already has its parent and bounds to
            // measure from.
            SetupCloudScopeRadios();
        }

        /// <summary>
        /// Cria os dois radio buttons "ElbeRel" / "User's" e os posiciona acima do
        /// botão Refresh (canto superior direito de lvOnline). Reutiliza o container
        /// pai do lvOnline — não desloca nada do layout existente.
        /// </summary>
        private void SetupCloudScopeRadios()
        {
            // Without a parent container no radios are created, and CloudScope falls back to
            // "elberel".
            var container = lvOnline?.Parent;
            if (container == null) return;

            // Offsets are measured from lvOnline's right edge and 22 pixels above its top. For
            // example, with Right = 600 and Top = 100, ElbeRel sits at (430, 78) and User's at
            // (515, 78). ElbeRel starts checked, so the first list load uses the "elberel" scope.
            _rbCloudElberel = new System.Windows.Forms.RadioButton
            {
                Text    = "ElbeRel",
                AutoSize = true,
                Checked  = true,
                Location = new System.Drawing.Point(lvOnline.Right - 170, lvOnline.Top - 22)
            };
            _rbCloudUser = new System.Windows.Forms.RadioButton
            {
                Text     = "User's",
                AutoSize = true,
                Location = new System.Drawing.Point(lvOnline.Right - 85, lvOnline.Top - 22)
            };
            // Both radios are added to the same container, so WinForms makes them mutually
            // exclusive. BringToFront keeps them above any control that overlaps that spot.
            container.Controls.Add(_rbCloudElberel);
            container.Controls.Add(_rbCloudUser);
            _rbCloudElberel.BringToFront();
            _rbCloudUser.BringToFront();

            // Troca de escopo → recarrega a lista do escopo selecionado.
            EventHandler recarrega = (s, e) =>
            {
                // Switching scope fires CheckedChanged twice, once on the button that gets
                // unchecked and once on the one that gets checked. The Checked test lets only the
                // newly checked button trigger a refresh, so each switch fetches the list once.
                if ((s as System.Windows.Forms.RadioButton)?.Checked == true)
                    btnRefresh_Click(null, null);
            };
            _rbCloudElberel.CheckedChanged += recarrega;
            _rbCloudUser.CheckedChanged   += recarrega;
        }

        // =========================================================================
        // TAB: VERTICAL ESTILO
        // =========================================================================

        private void InitTabVerticalEstilo()
        {
            // These strings are the exact values the combo offers, and their order sets the item
            // indexes.
            cmbPlacaEstilo.Items.AddRange(new object[]
            {
                "ParalelaAoEixo_LinhaSuporteQuebrada",
                "ParalelaAoEixo_LinhaSuporteDireta",
                "PerpendicularAoEixo"
            });

            cmbPosicaoPlacaRemover.Items.AddRange(new object[] { "Detect", "AtLeft", "AtRigth", "Below", "Above" });

            cmbRemoverStyle.Items.AddRange(new object[] { "XShapedGray", "GrayShaded", "Normal" });
            cmbManterStyle.Items.AddRange(new object[]  { "GrayShaded", "XShapedGray", "Normal" });

            // The combo column offers the same choices as PlacaEstilos.
            vE_colAcaoStyle.Items.AddRange(PlacaEstilos);

            // A stored cell value that is not among the combo column's items raises DataError.
            // Setting ThrowException to false stops the grid from throwing for that cell.
            vE_dgvAcaoStyles.DataError += (s, e) => { e.ThrowException = false; };
        }

        // =========================================================================
        // TAB: LAYERS
        // =========================================================================

        private void InitTabLayers()
        {
            // Same suppression for the layer grid, so invalid cell values do not throw.
            l_dgv.DataError += (s, e) => { e.ThrowException = false; };
        }

        // =========================================================================
        // TAB: LAYER DOMAINS
        // =========================================================================

        private void InitTabLayerDomains()
        {
            lD_dgv.ShowCellToolTips     = true;
            lD_dgv.CellDoubleClick     += lD_Dgv_CellDoubleClick;
            // The name-based column lookup returns null when no column is called colColor, so the
            // hide step is skipped instead of failing.
            if (lD_dgv.Columns["colColor"] != null) lD_dgv.Columns["colColor"].Visible = false;
        }

        // =========================================================================
        // TAB: FORMATOS
        // =========================================================================

        private void InitTabFormatos()
        {
            // Sets the pick buttons' state once at startup, before any formato is selected.
            UpdatePickButtonsState();

            // Double-click no label "Usual Scales" (g_label8) lança um erro de teste —
            // exercita o caminho de erro do ElbeRelError.Guard.
            g_label8.DoubleClick += (s, e) => ElbeRel.Core.Diagnostics.ElbeRelError.Guard(() =>
            {
                throw new InvalidOperationException(
                    "Intentional error from the Usual Scales label — form error path (ElbeRelError.Guard).");
            }, "MainFormSingle.UsualScales");
        }

        // =========================================================================
        // MAIN FORM LIFECYCLE
        // =========================================================================

        private void MainFormSingle_Load(object sender, EventArgs e)
        {
            // Fallback: garante as regras de botao.
            try { ElbeRel.Ui.ElbeRelForm.GuardButtons(this); } catch { }
            // Fetches the cloud list as soon as the form loads, using the default scope unless the
            // user already changed it. If the fetch fails the user sees the warning box and the
            // list stays empty.
            btnRefresh_Click(null, null);
        }

        /// <summary>
        /// Keeps the Migrate button in step with every edit of the source box, including edits made
        /// in code by the selection and browse handlers.
        /// </summary>
        private void txtMigrateSource_TextChanged(object sender, EventArgs e)
            => UpdateMigrateButton();

        // =========================================================================
        // TAB: INFO — populate / collect / validate
        // =========================================================================

        public void PopulateInfo(CapStyle style)
        {
            // A null name or comment is shown as an empty box.
            txtName.Text     = style.Name     ?? "";
            txtComments.Text = style.Comments ?? "";
        }

        public void CollectInfo(CapStyle style)
        {
            // Values are trimmed when written back, so a round trip through PopulateInfo and
            // CollectInfo turns "  Road A " into "Road A".
            style.Name     = txtName.Text.Trim();
            style.Comments = txtComments.Text.Trim();
        }

        /// <summary>
        /// A name made only of whitespace fails, just like an empty one. Because CollectInfo trims,
        /// a name that passes here is never empty after collection. On failure the error label and
        /// a MistyRose background mark the box; on success both are reset.
        /// </summary>
        public bool ValidateInfo()
        {
            if (string.IsNullOrWhiteSpace(txtName.Text))
            {
                lblNameError.Text    = "Style name is required.";
                lblNameError.Visible = true;
                txtName.BackColor    = System.Drawing.Color.MistyRose;
                return false;
            }
            lblNameError.Visible = false;
            txtName.BackColor    = System.Drawing.SystemColors.Window;
            return true;
        }

        /// <summary>
        /// The fetch runs inline in the click handler. The list is cleared and Refresh and Load are
        /// disabled first, so no stale selection can be loaded while the request is running.
        /// </summary>
        private void btnRefresh_Click(object sender, EventArgs e)
        {
            lvOnline.Items.Clear();
            btnRefresh.Enabled = false;
            btnLoadOnline.Enabled = false;
            btnRefresh.Text = "Loading...";

            // The scope follows the radio buttons through CloudScope, so the same handler serves
            // both scopes.
            var result = _onlineService.GetList(CloudScope);

            btnRefresh.Enabled = true;
            btnRefresh.Text    = "Refresh";

            // On failure every error is joined one per line into a warning box. The list stays
            // empty while _onlineFull keeps its earlier names.
            if (!result.Success)
            {
                MessageBox.Show(
                    string.Join(Environment.NewLine, result.Errors),
                    "Could not load list",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            // Clearing the filter fires txtOnlineFilter_TextChanged when the box had text, and
            // that handler already refills lvOnline from the new _onlineFull. The second Clear
            // below removes that refill so the loop does not add each name twice.
            _onlineFull = result.Value.ToList();
            txtOnlineFilter.Clear();
            lvOnline.Items.Clear();
            foreach (var name in _onlineFull)
                lvOnline.Items.Add(new ListViewItem(name));
        }

        private void lvOnline_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Load needs only a selection, while Apply also needs an applier. The first selected
            // name is copied into the migration source box. UpdateMigrateButton is also called
            // directly, because TextChanged does not fire when the name equals the box's current
            // text.
            bool has = lvOnline.SelectedItems.Count > 0;
            btnLoadOnline.Enabled  = has;
            btnApplyOnline.Enabled = has && _styleApplier != null;
            if (has) txtMigrateSource.Text = lvOnline.SelectedItems[0].Text;
            UpdateMigrateButton();
        }

        private void btnLoadOnline_Click(object sender, EventArgs e)
        {
            // Guards against a click that arrives with nothing selected; the first selected item
            // is the one loaded.
            if (lvOnline.SelectedItems.Count == 0) return;
            var name = lvOnline.SelectedItems[0].Text;
            Info_LoadOnlineRequested(name);
        }

        private void txtName_TextChanged_1(object sender, EventArgs e)
        {
            // Typing clears the error marker left by ValidateInfo right away, before validation
            // runs again.
            lblNameError.Visible = false;
            txtName.BackColor    = System.Drawing.SystemColors.Window;
            i_RaiseChanged();
        }

        private void txtComments_TextChanged_1(object sender, EventArgs e)
            => i_RaiseChanged();

        /// <summary>
        /// Both Info text boxes route their edits into OnTabDataChanged.
        /// </summary>
        private void i_RaiseChanged()
            => OnTabDataChanged();

        private void buttonMigrate_Click(object sender, EventArgs e)
        {
            // Only the trimmed text is sent. It can be a cloud style name copied from the list or
            // a file path chosen with the browse button, and an empty or whitespace value is
            // ignored.
            var name = txtMigrateSource.Text.Trim();
            if (string.IsNullOrEmpty(name)) return;
            Info_MigrateRequested(name);
        }

        /// <summary>
        /// Runs the same steps as the Migrate button, so code outside the form can start a
        /// migration; an empty source is ignored here too.
        /// </summary>
        public void TriggerMigrate()
        {
            var name = txtMigrateSource.Text.Trim();
            if (string.IsNullOrEmpty(name)) return;
            Info_MigrateRequested(name);
        }

        /// <summary>
        /// Both assignments are fixed: Apply online is disabled and Migrate enabled whatever value
        /// is passed. Apply online is turned back on only by lvOnline_SelectedIndexChanged, when an
        /// item is selected and an applier exists.
        /// </summary>
        public void SetCadFeaturesEnabled(bool enabled)
        {
            btnApplyOnline.Enabled = false;
            buttonMigrate.Enabled  = true;
        }

        private void btnApplyOnline_Click(object sender, EventArgs e)
        {
            // Same guard as Load: the first selected name goes to Info_ApplyOnlineRequested.
            if (lvOnline.SelectedItems.Count == 0) return;
            var name = lvOnline.SelectedItems[0].Text;
            Info_ApplyOnlineRequested(name);
        }

        private void btnMigrateSource_Click(object sender, EventArgs e)
        {
            // The dialog is disposed by the using block. Cancelling leaves the source box
            // unchanged; OK puts the full file path there in place of any cloud name.
            using (var dlg = new OpenFileDialog
            {
                Title  = "Select source style",
                Filter = "CapStyle files (*.capstyle)|*.capstyle|All files (*.*)|*.*"
            })
            {
                if (dlg.ShowDialog() != DialogResult.OK) return;
                txtMigrateSource.Text = dlg.FileName;
                UpdateMigrateButton();
            }
        }

        private void UpdateMigrateButton()
        {
            // Whitespace-only text counts as empty and disables Migrate.
            buttonMigrate.Enabled = !string.IsNullOrWhiteSpace(txtMigrateSource.Text);
        }

        // ── Cloud list filter ──

        private void txtOnlineFilter_TextChanged(object sender, EventArgs e)
        {
            // Matching is a substring test with both sides lowercased, so it ignores case. For
            // example, the filter " Road" becomes "road" and matches "Main ROAD v2". An empty
            // filter shows every name in _onlineFull. Because the items are rebuilt each time, any
            // previous selection is lost.
            var filter = txtOnlineFilter.Text.Trim().ToLower();
            lvOnline.Items.Clear();

            var shown = string.IsNullOrEmpty(filter)
                ? _onlineFull
                : _onlineFull.Where(n => n.ToLower().Contains(filter)).ToList();

            foreach (var name in shown)
                lvOnline.Items.Add(new ListViewItem(name));
        }

        private void txtOnlineFilter_KeyDown(object sender, KeyEventArgs e)
        {
            // Clearing the box fires TextChanged with an empty filter, which restores the full
            // list.
            if (e.KeyCode == Keys.Escape)
                txtOnlineFilter.Clear();
        }

        private void i_label3_Click(object sender, EventArgs e)
        {
            // Only in dev mode does a click show an info dialog through ElbeRelDialog.ShowOk with
            // the btnSave resource string; otherwise the click does nothing.
            if (DevModeDesktop.IsDev)
                ElbeRelDialog.ShowOk(ElbeRel.Resources.Strings.btnSave, "", ElbeRelDialog.DialogType.Info);
        }
    }
}
