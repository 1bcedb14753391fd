using System.Windows.Forms;

namespace ElbeRel.Core.Styles
{
    public partial class MainFormSingle : Form
    {
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainFormSingle));
            tabMain = new System.Windows.Forms.TabControl();
            tabPageInfo = new System.Windows.Forms.TabPage();
            btnMigrateSource = new System.Windows.Forms.Button();
            i_label4 = new System.Windows.Forms.Label();
            txtMigrateSource = new System.Windows.Forms.TextBox();
            txtOnlineFilter = new System.Windows.Forms.TextBox();
            buttonMigrate = new System.Windows.Forms.Button();
            btnApplyOnline = new System.Windows.Forms.Button();
            btnLoadOnline = new System.Windows.Forms.Button();
            btnRefresh = new System.Windows.Forms.Button();
            lvOnline = new System.Windows.Forms.ListView();
            tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            i_label1 = new System.Windows.Forms.Label();
            txtName = new System.Windows.Forms.TextBox();
            lblNameError = new System.Windows.Forms.Label();
            i_label2 = new System.Windows.Forms.Label();
            txtComments = new System.Windows.Forms.TextBox();
            i_label3 = new System.Windows.Forms.Label();
            tabPageGeral = new System.Windows.Forms.TabPage();
            panel2 = new System.Windows.Forms.Panel();
            lblKmFormatError = new System.Windows.Forms.Label();
            label17 = new System.Windows.Forms.Label();
            label15 = new System.Windows.Forms.Label();
            label14 = new System.Windows.Forms.Label();
            cmbDecimalSeparator = new System.Windows.Forms.ComboBox();
            txtCtbFiles = new System.Windows.Forms.TextBox();
            txtKmFormat = new System.Windows.Forms.TextBox();
            tabPageVerticalEstilo = new System.Windows.Forms.TabPage();
            vE_dgvAcaoStyles = new System.Windows.Forms.DataGridView();
            vE_colAcao = new System.Windows.Forms.DataGridViewTextBoxColumn();
            vE_colAcaoStyle = new System.Windows.Forms.DataGridViewComboBoxColumn();
            vE_lblAcaoStyles = new System.Windows.Forms.Label();
            vE_lblAcaoError = new System.Windows.Forms.Label();
            cmbImplantarStyle = new System.Windows.Forms.ComboBox();
            txtPlacaAttributeHeight = new System.Windows.Forms.TextBox();
            cmbManterStyle = new System.Windows.Forms.ComboBox();
            cmbRemoverStyle = new System.Windows.Forms.ComboBox();
            cmbPosicaoPlacaRemover = new System.Windows.Forms.ComboBox();
            cmbPlacaEstilo = new System.Windows.Forms.ComboBox();
            vE_label7 = new System.Windows.Forms.Label();
            vE_label6 = new System.Windows.Forms.Label();
            vE_label5 = new System.Windows.Forms.Label();
            vE_label4 = new System.Windows.Forms.Label();
            vE_label3 = new System.Windows.Forms.Label();
            vE_label2 = new System.Windows.Forms.Label();
            vE_label1 = new System.Windows.Forms.Label();
            vE_lblHeightError = new System.Windows.Forms.Label();
            tabPageVerticalAtributos = new System.Windows.Forms.TabPage();
            vA_groupBox1 = new System.Windows.Forms.GroupBox();
            radioButton5 = new System.Windows.Forms.RadioButton();
            vA_radioButton4 = new System.Windows.Forms.RadioButton();
            vA_radioButton3 = new System.Windows.Forms.RadioButton();
            vA_radioButton2 = new System.Windows.Forms.RadioButton();
            vA_radioButton1 = new System.Windows.Forms.RadioButton();
            comboBox_vertAtt_font = new System.Windows.Forms.ComboBox();
            chkFirstAttAboveSign = new System.Windows.Forms.CheckBox();
            cmbInvisibleFrom = new System.Windows.Forms.ComboBox();
            vA_label6 = new System.Windows.Forms.Label();
            vA_label5 = new System.Windows.Forms.Label();
            vA_label7 = new System.Windows.Forms.Label();
            vA_label4 = new System.Windows.Forms.Label();
            vA_lblHeightError = new System.Windows.Forms.Label();
            vA_label2 = new System.Windows.Forms.Label();
            vA_label3 = new System.Windows.Forms.Label();
            vA_label1 = new System.Windows.Forms.Label();
            txtHeight = new System.Windows.Forms.TextBox();
            txtCustomPrompt = new System.Windows.Forms.TextBox();
            txtCustomTag = new System.Windows.Forms.TextBox();
            btnAddCustom = new System.Windows.Forms.Button();
            vA_btnDown = new System.Windows.Forms.Button();
            vA_btnRemove = new System.Windows.Forms.Button();
            vA_btnUp = new System.Windows.Forms.Button();
            vA_btnAdd = new System.Windows.Forms.Button();
            vA_lvUsing = new System.Windows.Forms.ListView();
            columnHeader4 = new System.Windows.Forms.ColumnHeader();
            columnHeader5 = new System.Windows.Forms.ColumnHeader();
            columnHeader6 = new System.Windows.Forms.ColumnHeader();
            columnHeader7 = new System.Windows.Forms.ColumnHeader();
            vA_lvAvailable = new System.Windows.Forms.ListView();
            columnHeader1 = new System.Windows.Forms.ColumnHeader();
            columnHeader2 = new System.Windows.Forms.ColumnHeader();
            columnHeader3 = new System.Windows.Forms.ColumnHeader();
            lblDesc = new System.Windows.Forms.Label();
            tabPageLayers = new System.Windows.Forms.TabPage();
            btnLayerQa = new System.Windows.Forms.Button();
            l_label3 = new System.Windows.Forms.Label();
            lblCount = new System.Windows.Forms.Label();
            l_label2 = new System.Windows.Forms.Label();
            l_label1 = new System.Windows.Forms.Label();
            txtPrefix = new System.Windows.Forms.TextBox();
            l_txtFilter = new System.Windows.Forms.TextBox();
            l_dgv = new System.Windows.Forms.DataGridView();
            l_Name = new System.Windows.Forms.DataGridViewTextBoxColumn();
            Var = new System.Windows.Forms.DataGridViewComboBoxColumn();
            Description = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ColorSwatch = new System.Windows.Forms.DataGridViewImageColumn();
            Linetype = new System.Windows.Forms.DataGridViewTextBoxColumn();
            Plotable = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            Transparency = new System.Windows.Forms.DataGridViewTextBoxColumn();
            LineWeight = new System.Windows.Forms.DataGridViewTextBoxColumn();
            tabPageLayerDomains = new System.Windows.Forms.TabPage();
            lD_btnDown = new System.Windows.Forms.Button();
            lD_btnUp = new System.Windows.Forms.Button();
            lD_btnRemove = new System.Windows.Forms.Button();
            lD_btnAdd = new System.Windows.Forms.Button();
            lD_dgv = new System.Windows.Forms.DataGridView();
            colSwatch = new System.Windows.Forms.DataGridViewImageColumn();
            colPattern = new System.Windows.Forms.DataGridViewTextBoxColumn();
            colName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            colColor = new System.Windows.Forms.DataGridViewTextBoxColumn();
            lblHint = new System.Windows.Forms.Label();
            lD_label1 = new System.Windows.Forms.Label();
            tabPageFormatos = new System.Windows.Forms.TabPage();
            dgvDisciplines = new System.Windows.Forms.DataGridView();
            disName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            Suffix = new System.Windows.Forms.DataGridViewTextBoxColumn();
            chkUseMatchlinesPaper = new System.Windows.Forms.CheckBox();
            chkUseMcinPaper = new System.Windows.Forms.CheckBox();
            chkUseMatchlinesModel = new System.Windows.Forms.CheckBox();
            chkUseMcinModel = new System.Windows.Forms.CheckBox();
            chkUseWipeOuts = new System.Windows.Forms.CheckBox();
            chkMultipleTitleFrames = new System.Windows.Forms.CheckBox();
            lblVpGapError = new System.Windows.Forms.Label();
            g_label4 = new System.Windows.Forms.Label();
            g_label3 = new System.Windows.Forms.Label();
            label12 = new System.Windows.Forms.Label();
            label11 = new System.Windows.Forms.Label();
            label10 = new System.Windows.Forms.Label();
            g_label2 = new System.Windows.Forms.Label();
            g_label8 = new System.Windows.Forms.Label();
            g_label7 = new System.Windows.Forms.Label();
            g_label6 = new System.Windows.Forms.Label();
            g_label5 = new System.Windows.Forms.Label();
            lblScaleDefaultError = new System.Windows.Forms.Label();
            cmbPaperspaceUnits = new System.Windows.Forms.ComboBox();
            cmbSheetNumbering = new System.Windows.Forms.ComboBox();
            cmbSheetGroup = new System.Windows.Forms.ComboBox();
            cmbSheetSplit = new System.Windows.Forms.ComboBox();
            txtScaleDefault = new System.Windows.Forms.TextBox();
            txtUsualScales = new System.Windows.Forms.TextBox();
            txtVpGap = new System.Windows.Forms.TextBox();
            label9 = new System.Windows.Forms.Label();
            cmbModelspaceUnits = new System.Windows.Forms.ComboBox();
            dgvTitleOverrides = new System.Windows.Forms.DataGridView();
            AttrKey = new System.Windows.Forms.DataGridViewTextBoxColumn();
            AttrValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            txtSetasVai = new System.Windows.Forms.TextBox();
            txtVpLocation = new System.Windows.Forms.TextBox();
            f_label6 = new System.Windows.Forms.Label();
            lblNorthError = new System.Windows.Forms.Label();
            lblVpError = new System.Windows.Forms.Label();
            txtSetasVem = new System.Windows.Forms.TextBox();
            txtDefaultWidth = new System.Windows.Forms.TextBox();
            f_label8 = new System.Windows.Forms.Label();
            f_label3 = new System.Windows.Forms.Label();
            f_label5 = new System.Windows.Forms.Label();
            txtBlockName = new System.Windows.Forms.TextBox();
            txtNorthLocation = new System.Windows.Forms.TextBox();
            f_label2 = new System.Windows.Forms.Label();
            f_label4 = new System.Windows.Forms.Label();
            txtKey = new System.Windows.Forms.TextBox();
            f_label1 = new System.Windows.Forms.Label();
            f_btnRemove = new System.Windows.Forms.Button();
            btnPickNorthLocation = new System.Windows.Forms.Button();
            btnPickVpLocation = new System.Windows.Forms.Button();
            f_btnAdd = new System.Windows.Forms.Button();
            lstFormatos = new System.Windows.Forms.ListBox();
            tabPageRelatorios = new System.Windows.Forms.TabPage();
            lblColFormat = new System.Windows.Forms.Label();
            lblColLabel = new System.Windows.Forms.Label();
            lblColDataType = new System.Windows.Forms.Label();
            lblColName = new System.Windows.Forms.Label();
            r_txtFilter = new System.Windows.Forms.TextBox();
            r_groupBox1 = new System.Windows.Forms.GroupBox();
            r_radioButton1 = new System.Windows.Forms.RadioButton();
            r_radioButton4 = new System.Windows.Forms.RadioButton();
            btnAddCol = new System.Windows.Forms.Button();
            r_radioButton3 = new System.Windows.Forms.RadioButton();
            txtCustomCol = new System.Windows.Forms.TextBox();
            r_radioButton2 = new System.Windows.Forms.RadioButton();
            r_label1 = new System.Windows.Forms.Label();
            nudStartLine = new System.Windows.Forms.NumericUpDown();
            r_label6 = new System.Windows.Forms.Label();
            r_label4 = new System.Windows.Forms.Label();
            r_label8 = new System.Windows.Forms.Label();
            r_label7 = new System.Windows.Forms.Label();
            r_label2 = new System.Windows.Forms.Label();
            r_label5 = new System.Windows.Forms.Label();
            r_label3 = new System.Windows.Forms.Label();
            txtTemplate = new System.Windows.Forms.TextBox();
            r_btnDown = new System.Windows.Forms.Button();
            r_btnUp = new System.Windows.Forms.Button();
            btnBrowse = new System.Windows.Forms.Button();
            btnPreview = new System.Windows.Forms.Button();
            r_btnRemove = new System.Windows.Forms.Button();
            r_btnAdd = new System.Windows.Forms.Button();
            cmbReport = new System.Windows.Forms.ComboBox();
            r_lvUsing = new System.Windows.Forms.ListView();
            colLetter = new System.Windows.Forms.ColumnHeader();
            r_colName = new System.Windows.Forms.ColumnHeader();
            r_lvAvailable = new System.Windows.Forms.ListView();
            tabPagePropertySets = new System.Windows.Forms.TabPage();
            btnInstallPSets = new System.Windows.Forms.Button();
            btnPsetsFromDwg = new System.Windows.Forms.Button();
            btnOpenPsetManager = new System.Windows.Forms.Button();
            txtPsetFilter = new System.Windows.Forms.TextBox();
            label1 = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            label3 = new System.Windows.Forms.Label();
            btnRemove = new System.Windows.Forms.Button();
            btnAdd = new System.Windows.Forms.Button();
            lvPsetType = new System.Windows.Forms.ListView();
            colPsetType = new System.Windows.Forms.ColumnHeader();
            btnPsetTypeAdd = new System.Windows.Forms.Button();
            btnPsetTypeRemove = new System.Windows.Forms.Button();
            lblPsetName = new System.Windows.Forms.Label();
            txtPsetName = new System.Windows.Forms.TextBox();
            lblPsetDescription = new System.Windows.Forms.Label();
            txtPsetDescription = new System.Windows.Forms.TextBox();
            lvAvailable = new System.Windows.Forms.ListView();
            dgvProperties = new System.Windows.Forms.DataGridView();
            colVar = new System.Windows.Forms.DataGridViewTextBoxColumn();
            pS_colName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            colType = new System.Windows.Forms.DataGridViewComboBoxColumn();
            colDefault = new System.Windows.Forms.DataGridViewTextBoxColumn();
            btnPsetDown = new System.Windows.Forms.Button();
            btnPsetUp = new System.Windows.Forms.Button();
            tabPageRawJson = new System.Windows.Forms.TabPage();
            splitRawJson = new System.Windows.Forms.SplitContainer();
            txtRawJson = new System.Windows.Forms.TextBox();
            jsonTreeEditor = new JsonTreeEditor();
            pnlRawJsonTop = new System.Windows.Forms.Panel();
            lblRawJsonStatus = new System.Windows.Forms.Label();
            btnRawJsonDiff = new System.Windows.Forms.Button();
            btnRawJsonRefresh = new System.Windows.Forms.Button();
            chkEnableJsonEdit = new System.Windows.Forms.CheckBox();
            pnlBottom = new System.Windows.Forms.Panel();
            lblStatus = new System.Windows.Forms.TextBox();
            pnlRight = new System.Windows.Forms.Panel();
            btnApplyToDwg = new System.Windows.Forms.Button();
            btnUpdateDwg = new System.Windows.Forms.Button();
            pnlLeft = new System.Windows.Forms.Panel();
            btnReset = new System.Windows.Forms.Button();
            btnSaveInCloud = new System.Windows.Forms.Button();
            btnSaveAs = new System.Windows.Forms.Button();
            btnSave = new System.Windows.Forms.Button();
            btnNew = new System.Windows.Forms.Button();
            btnOpen = new System.Windows.Forms.Button();
            tabMain.SuspendLayout();
            tabPageInfo.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            tabPageGeral.SuspendLayout();
            panel2.SuspendLayout();
            tabPageVerticalEstilo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)vE_dgvAcaoStyles).BeginInit();
            tabPageVerticalAtributos.SuspendLayout();
            vA_groupBox1.SuspendLayout();
            tabPageLayers.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)l_dgv).BeginInit();
            tabPageLayerDomains.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)lD_dgv).BeginInit();
            tabPageFormatos.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)dgvDisciplines).BeginInit();
            ((System.ComponentModel.ISupportInitialize)dgvTitleOverrides).BeginInit();
            tabPageRelatorios.SuspendLayout();
            r_groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)nudStartLine).BeginInit();
            tabPagePropertySets.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)dgvProperties).BeginInit();
            tabPageRawJson.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)splitRawJson).BeginInit();
            splitRawJson.Panel1.SuspendLayout();
            splitRawJson.Panel2.SuspendLayout();
            splitRawJson.SuspendLayout();
            pnlRawJsonTop.SuspendLayout();
            pnlBottom.SuspendLayout();
            pnlRight.SuspendLayout();
            pnlLeft.SuspendLayout();
            SuspendLayout();
            // 
            // tabMain
            // 
            tabMain.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            tabMain.Controls.Add(tabPageInfo);
            tabMain.Controls.Add(tabPageGeral);
            tabMain.Controls.Add(tabPageVerticalEstilo);
            tabMain.Controls.Add(tabPageVerticalAtributos);
            tabMain.Controls.Add(tabPageLayers);
            tabMain.Controls.Add(tabPageLayerDomains);
            tabMain.Controls.Add(tabPageFormatos);
            tabMain.Controls.Add(tabPageRelatorios);
            tabMain.Controls.Add(tabPagePropertySets);
            tabMain.Controls.Add(tabPageRawJson);
            tabMain.Font = new System.Drawing.Font("Segoe UI", 10F);
            tabMain.Location = new System.Drawing.Point(0, 0);
            tabMain.Name = "tabMain";
            tabMain.SelectedIndex = 0;
            tabMain.Size = new System.Drawing.Size(1076, 614);
            tabMain.TabIndex = 0;
            // 
            // tabPageInfo
            // 
            tabPageInfo.Controls.Add(btnMigrateSource);
            tabPageInfo.Controls.Add(i_label4);
            tabPageInfo.Controls.Add(txtMigrateSource);
            tabPageInfo.Controls.Add(txtOnlineFilter);
            tabPageInfo.Controls.Add(buttonMigrate);
            tabPageInfo.Controls.Add(btnApplyOnline);
            tabPageInfo.Controls.Add(btnLoadOnline);
            tabPageInfo.Controls.Add(btnRefresh);
            tabPageInfo.Controls.Add(lvOnline);
            tabPageInfo.Controls.Add(tableLayoutPanel1);
            tabPageInfo.Controls.Add(i_label3);
            tabPageInfo.Location = new System.Drawing.Point(4, 26);
            tabPageInfo.Name = "tabPageInfo";
            tabPageInfo.Padding = new System.Windows.Forms.Padding(3);
            tabPageInfo.Size = new System.Drawing.Size(1068, 584);
            tabPageInfo.TabIndex = 0;
            tabPageInfo.Text = "Info";
            tabPageInfo.UseVisualStyleBackColor = true;
            // 
            // btnMigrateSource
            // 
            btnMigrateSource.Location = new System.Drawing.Point(909, 533);
            btnMigrateSource.Name = "btnMigrateSource";
            btnMigrateSource.Size = new System.Drawing.Size(34, 23);
            btnMigrateSource.TabIndex = 9;
            btnMigrateSource.Text = "...";
            btnMigrateSource.UseVisualStyleBackColor = true;
            btnMigrateSource.Click += btnMigrateSource_Click;
            // 
            // i_label4
            // 
            i_label4.Location = new System.Drawing.Point(285, 539);
            i_label4.Name = "i_label4";
            i_label4.Size = new System.Drawing.Size(433, 18);
            i_label4.TabIndex = 8;
            i_label4.Text = "Estilo base para migração de layers (opcional)";
            i_label4.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // txtMigrateSource
            // 
            txtMigrateSource.Location = new System.Drawing.Point(724, 536);
            txtMigrateSource.Name = "txtMigrateSource";
            txtMigrateSource.Size = new System.Drawing.Size(179, 25);
            txtMigrateSource.TabIndex = 7;
            // 
            // txtOnlineFilter
            // 
            txtOnlineFilter.Location = new System.Drawing.Point(49, 269);
            txtOnlineFilter.Name = "txtOnlineFilter";
            txtOnlineFilter.Size = new System.Drawing.Size(189, 25);
            txtOnlineFilter.TabIndex = 6;
            txtOnlineFilter.TextChanged += txtOnlineFilter_TextChanged;
            txtOnlineFilter.KeyDown += txtOnlineFilter_KeyDown;
            // 
            // buttonMigrate
            // 
            buttonMigrate.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            buttonMigrate.Location = new System.Drawing.Point(717, 632);
            buttonMigrate.Name = "buttonMigrate";
            buttonMigrate.Size = new System.Drawing.Size(75, 41);
            buttonMigrate.TabIndex = 5;
            buttonMigrate.Text = "Atualizar DWG";
            buttonMigrate.UseVisualStyleBackColor = true;
            buttonMigrate.Click += buttonMigrate_Click;
            // 
            // btnApplyOnline
            // 
            btnApplyOnline.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            btnApplyOnline.Location = new System.Drawing.Point(47, 650);
            btnApplyOnline.Name = "btnApplyOnline";
            btnApplyOnline.Size = new System.Drawing.Size(167, 23);
            btnApplyOnline.TabIndex = 0;
            btnApplyOnline.Text = "Aplicar online em DWG";
            btnApplyOnline.Click += btnApplyOnline_Click;
            // 
            // btnLoadOnline
            // 
            btnLoadOnline.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            btnLoadOnline.Location = new System.Drawing.Point(270, 257);
            btnLoadOnline.Name = "btnLoadOnline";
            btnLoadOnline.Size = new System.Drawing.Size(114, 41);
            btnLoadOnline.TabIndex = 0;
            btnLoadOnline.Text = "Carregar online no editor";
            btnLoadOnline.Click += btnLoadOnline_Click;
            // 
            // btnRefresh
            // 
            btnRefresh.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            btnRefresh.Location = new System.Drawing.Point(868, 650);
            btnRefresh.Name = "btnRefresh";
            btnRefresh.Size = new System.Drawing.Size(75, 23);
            btnRefresh.TabIndex = 1;
            btnRefresh.Text = "Refresh";
            btnRefresh.Click += btnRefresh_Click;
            // 
            // lvOnline
            // 
            lvOnline.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            lvOnline.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lvOnline.FullRowSelect = true;
            lvOnline.HideSelection = false;
            lvOnline.Location = new System.Drawing.Point(49, 304);
            lvOnline.MultiSelect = false;
            lvOnline.Name = "lvOnline";
            lvOnline.Size = new System.Drawing.Size(860, 223);
            lvOnline.TabIndex = 2;
            lvOnline.UseCompatibleStateImageBehavior = false;
            lvOnline.View = System.Windows.Forms.View.List;
            lvOnline.SelectedIndexChanged += lvOnline_SelectedIndexChanged;
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 2;
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 140F));
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel1.Controls.Add(i_label1, 0, 0);
            tableLayoutPanel1.Controls.Add(txtName, 1, 0);
            tableLayoutPanel1.Controls.Add(lblNameError, 1, 1);
            tableLayoutPanel1.Controls.Add(i_label2, 0, 2);
            tableLayoutPanel1.Controls.Add(txtComments, 1, 2);
            tableLayoutPanel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            tableLayoutPanel1.Location = new System.Drawing.Point(41, 51);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 3;
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33F));
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 7.692307F));
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 59.1716F));
            tableLayoutPanel1.Size = new System.Drawing.Size(885, 131);
            tableLayoutPanel1.TabIndex = 3;
            // 
            // i_label1
            // 
            i_label1.AutoSize = true;
            i_label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            i_label1.Location = new System.Drawing.Point(3, 0);
            i_label1.Name = "i_label1";
            i_label1.Size = new System.Drawing.Size(85, 15);
            i_label1.TabIndex = 0;
            i_label1.Text = "Nome Estilo";
            // 
            // txtName
            // 
            txtName.Dock = System.Windows.Forms.DockStyle.Fill;
            txtName.Location = new System.Drawing.Point(143, 3);
            txtName.Name = "txtName";
            txtName.Size = new System.Drawing.Size(739, 21);
            txtName.TabIndex = 1;
            txtName.TextChanged += txtName_TextChanged_1;
            // 
            // lblNameError
            // 
            lblNameError.AutoSize = true;
            lblNameError.Location = new System.Drawing.Point(143, 43);
            lblNameError.Name = "lblNameError";
            lblNameError.Size = new System.Drawing.Size(0, 10);
            lblNameError.TabIndex = 2;
            // 
            // i_label2
            // 
            i_label2.AutoSize = true;
            i_label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            i_label2.Location = new System.Drawing.Point(3, 53);
            i_label2.Name = "i_label2";
            i_label2.Size = new System.Drawing.Size(88, 15);
            i_label2.TabIndex = 3;
            i_label2.Text = "Comentários";
            // 
            // txtComments
            // 
            txtComments.Dock = System.Windows.Forms.DockStyle.Fill;
            txtComments.Location = new System.Drawing.Point(143, 56);
            txtComments.Multiline = true;
            txtComments.Name = "txtComments";
            txtComments.Size = new System.Drawing.Size(739, 72);
            txtComments.TabIndex = 4;
            txtComments.TextChanged += txtComments_TextChanged_1;
            // 
            // i_label3
            // 
            i_label3.AutoSize = true;
            i_label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            i_label3.Location = new System.Drawing.Point(46, 242);
            i_label3.Name = "i_label3";
            i_label3.Size = new System.Drawing.Size(164, 15);
            i_label3.TabIndex = 4;
            i_label3.Text = "Biblioteca Estilos Online";
            i_label3.Click += i_label3_Click;
            // 
            // tabPageGeral
            // 
            tabPageGeral.Controls.Add(panel2);
            tabPageGeral.Location = new System.Drawing.Point(4, 26);
            tabPageGeral.Name = "tabPageGeral";
            tabPageGeral.Padding = new System.Windows.Forms.Padding(3);
            tabPageGeral.Size = new System.Drawing.Size(1068, 584);
            tabPageGeral.TabIndex = 0;
            tabPageGeral.Text = "Geral";
            tabPageGeral.UseVisualStyleBackColor = true;
            // 
            // panel2
            // 
            panel2.Controls.Add(lblKmFormatError);
            panel2.Controls.Add(label17);
            panel2.Controls.Add(label15);
            panel2.Controls.Add(label14);
            panel2.Controls.Add(cmbDecimalSeparator);
            panel2.Controls.Add(txtCtbFiles);
            panel2.Controls.Add(txtKmFormat);
            panel2.Location = new System.Drawing.Point(40, 36);
            panel2.Name = "panel2";
            panel2.Size = new System.Drawing.Size(911, 397);
            panel2.TabIndex = 0;
            // 
            // lblKmFormatError
            // 
            lblKmFormatError.AutoSize = true;
            lblKmFormatError.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblKmFormatError.Location = new System.Drawing.Point(335, 107);
            lblKmFormatError.Name = "lblKmFormatError";
            lblKmFormatError.Size = new System.Drawing.Size(13, 15);
            lblKmFormatError.TabIndex = 2;
            lblKmFormatError.Text = "x";
            // 
            // label17
            // 
            label17.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label17.Location = new System.Drawing.Point(122, 104);
            label17.Name = "label17";
            label17.Size = new System.Drawing.Size(77, 18);
            label17.TabIndex = 2;
            label17.Text = "CTB File";
            label17.TextAlign = System.Drawing.ContentAlignment.TopRight;
            label17.Click += label2_Click;
            // 
            // label15
            // 
            label15.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label15.Location = new System.Drawing.Point(43, 78);
            label15.Name = "label15";
            label15.Size = new System.Drawing.Size(156, 18);
            label15.TabIndex = 2;
            label15.Text = "Separador decimal";
            label15.TextAlign = System.Drawing.ContentAlignment.TopRight;
            label15.Click += label2_Click;
            // 
            // label14
            // 
            label14.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label14.Location = new System.Drawing.Point(105, 45);
            label14.Name = "label14";
            label14.Size = new System.Drawing.Size(94, 18);
            label14.TabIndex = 2;
            label14.Text = "Formato Km";
            label14.TextAlign = System.Drawing.ContentAlignment.TopRight;
            label14.Click += label2_Click;
            // 
            // cmbDecimalSeparator
            // 
            cmbDecimalSeparator.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            cmbDecimalSeparator.FormattingEnabled = true;
            cmbDecimalSeparator.Location = new System.Drawing.Point(205, 75);
            cmbDecimalSeparator.Name = "cmbDecimalSeparator";
            cmbDecimalSeparator.Size = new System.Drawing.Size(121, 23);
            cmbDecimalSeparator.TabIndex = 1;
            cmbDecimalSeparator.SelectedIndexChanged += cmbDecimalSeparator_SelectedIndexChanged_1;
            // 
            // txtCtbFiles
            // 
            txtCtbFiles.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            txtCtbFiles.Location = new System.Drawing.Point(205, 104);
            txtCtbFiles.Name = "txtCtbFiles";
            txtCtbFiles.Size = new System.Drawing.Size(124, 21);
            txtCtbFiles.TabIndex = 0;
            txtCtbFiles.TextChanged += txtCtbFiles_TextChanged_1;
            // 
            // txtKmFormat
            // 
            txtKmFormat.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            txtKmFormat.Location = new System.Drawing.Point(205, 48);
            txtKmFormat.Name = "txtKmFormat";
            txtKmFormat.Size = new System.Drawing.Size(121, 21);
            txtKmFormat.TabIndex = 0;
            txtKmFormat.TextChanged += txtKmFormat_TextChanged_1;
            // 
            // tabPageVerticalEstilo
            // 
            tabPageVerticalEstilo.Controls.Add(vE_dgvAcaoStyles);
            tabPageVerticalEstilo.Controls.Add(vE_lblAcaoStyles);
            tabPageVerticalEstilo.Controls.Add(vE_lblAcaoError);
            tabPageVerticalEstilo.Controls.Add(cmbImplantarStyle);
            tabPageVerticalEstilo.Controls.Add(txtPlacaAttributeHeight);
            tabPageVerticalEstilo.Controls.Add(cmbManterStyle);
            tabPageVerticalEstilo.Controls.Add(cmbRemoverStyle);
            tabPageVerticalEstilo.Controls.Add(cmbPosicaoPlacaRemover);
            tabPageVerticalEstilo.Controls.Add(cmbPlacaEstilo);
            tabPageVerticalEstilo.Controls.Add(vE_label7);
            tabPageVerticalEstilo.Controls.Add(vE_label6);
            tabPageVerticalEstilo.Controls.Add(vE_label5);
            tabPageVerticalEstilo.Controls.Add(vE_label4);
            tabPageVerticalEstilo.Controls.Add(vE_label3);
            tabPageVerticalEstilo.Controls.Add(vE_label2);
            tabPageVerticalEstilo.Controls.Add(vE_label1);
            tabPageVerticalEstilo.Controls.Add(vE_lblHeightError);
            tabPageVerticalEstilo.Location = new System.Drawing.Point(4, 26);
            tabPageVerticalEstilo.Name = "tabPageVerticalEstilo";
            tabPageVerticalEstilo.Padding = new System.Windows.Forms.Padding(3);
            tabPageVerticalEstilo.Size = new System.Drawing.Size(1068, 584);
            tabPageVerticalEstilo.TabIndex = 0;
            tabPageVerticalEstilo.Text = "Vertical Aparência";
            tabPageVerticalEstilo.UseVisualStyleBackColor = true;
            // 
            // vE_dgvAcaoStyles
            // 
            vE_dgvAcaoStyles.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            vE_dgvAcaoStyles.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { vE_colAcao, vE_colAcaoStyle });
            vE_dgvAcaoStyles.Location = new System.Drawing.Point(588, 113);
            vE_dgvAcaoStyles.Name = "vE_dgvAcaoStyles";
            vE_dgvAcaoStyles.RowHeadersWidth = 51;
            vE_dgvAcaoStyles.RowTemplate.Height = 24;
            vE_dgvAcaoStyles.Size = new System.Drawing.Size(440, 308);
            vE_dgvAcaoStyles.TabIndex = 4;
            vE_dgvAcaoStyles.CellValueChanged += vE_dgvAcaoStyles_CellValueChanged;
            vE_dgvAcaoStyles.RowsRemoved += vE_dgvAcaoStyles_RowsRemoved;
            // 
            // vE_colAcao
            // 
            vE_colAcao.HeaderText = "Ação";
            vE_colAcao.MinimumWidth = 6;
            vE_colAcao.Name = "vE_colAcao";
            vE_colAcao.Width = 170;
            // 
            // vE_colAcaoStyle
            // 
            vE_colAcaoStyle.HeaderText = "Style";
            vE_colAcaoStyle.MinimumWidth = 6;
            vE_colAcaoStyle.Name = "vE_colAcaoStyle";
            vE_colAcaoStyle.Width = 200;
            // 
            // vE_lblAcaoStyles
            // 
            vE_lblAcaoStyles.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            vE_lblAcaoStyles.Location = new System.Drawing.Point(584, 87);
            vE_lblAcaoStyles.Name = "vE_lblAcaoStyles";
            vE_lblAcaoStyles.Size = new System.Drawing.Size(440, 20);
            vE_lblAcaoStyles.TabIndex = 0;
            vE_lblAcaoStyles.Text = "Estilos por ação";
            // 
            // vE_lblAcaoError
            // 
            vE_lblAcaoError.AutoSize = true;
            vE_lblAcaoError.ForeColor = System.Drawing.Color.DarkRed;
            vE_lblAcaoError.Location = new System.Drawing.Point(588, 428);
            vE_lblAcaoError.Name = "vE_lblAcaoError";
            vE_lblAcaoError.Size = new System.Drawing.Size(15, 19);
            vE_lblAcaoError.TabIndex = 0;
            vE_lblAcaoError.Text = "x";
            vE_lblAcaoError.Visible = false;
            // 
            // cmbImplantarStyle
            // 
            cmbImplantarStyle.FormattingEnabled = true;
            cmbImplantarStyle.Location = new System.Drawing.Point(217, 113);
            cmbImplantarStyle.Name = "cmbImplantarStyle";
            cmbImplantarStyle.Size = new System.Drawing.Size(161, 25);
            cmbImplantarStyle.TabIndex = 3;
            cmbImplantarStyle.SelectedIndexChanged += cmbImplantarStyle_SelectedIndexChanged;
            // 
            // txtPlacaAttributeHeight
            // 
            txtPlacaAttributeHeight.Location = new System.Drawing.Point(216, 244);
            txtPlacaAttributeHeight.Name = "txtPlacaAttributeHeight";
            txtPlacaAttributeHeight.Size = new System.Drawing.Size(162, 25);
            txtPlacaAttributeHeight.TabIndex = 2;
            txtPlacaAttributeHeight.TextChanged += txtPlacaAttributeHeight_TextChanged_1;
            // 
            // cmbManterStyle
            // 
            cmbManterStyle.FormattingEnabled = true;
            cmbManterStyle.Location = new System.Drawing.Point(216, 144);
            cmbManterStyle.Name = "cmbManterStyle";
            cmbManterStyle.Size = new System.Drawing.Size(162, 25);
            cmbManterStyle.TabIndex = 1;
            cmbManterStyle.SelectedIndexChanged += cmbManterStyle_SelectedIndexChanged_1;
            // 
            // cmbRemoverStyle
            // 
            cmbRemoverStyle.FormattingEnabled = true;
            cmbRemoverStyle.Location = new System.Drawing.Point(216, 173);
            cmbRemoverStyle.Name = "cmbRemoverStyle";
            cmbRemoverStyle.Size = new System.Drawing.Size(162, 25);
            cmbRemoverStyle.TabIndex = 1;
            cmbRemoverStyle.SelectedIndexChanged += cmbRemoverStyle_SelectedIndexChanged_1;
            // 
            // cmbPosicaoPlacaRemover
            // 
            cmbPosicaoPlacaRemover.FormattingEnabled = true;
            cmbPosicaoPlacaRemover.Location = new System.Drawing.Point(216, 301);
            cmbPosicaoPlacaRemover.Name = "cmbPosicaoPlacaRemover";
            cmbPosicaoPlacaRemover.Size = new System.Drawing.Size(162, 25);
            cmbPosicaoPlacaRemover.TabIndex = 1;
            cmbPosicaoPlacaRemover.SelectedIndexChanged += cmbPosicaoPlacaRemover_SelectedIndexChanged_1;
            // 
            // cmbPlacaEstilo
            // 
            cmbPlacaEstilo.FormattingEnabled = true;
            cmbPlacaEstilo.Location = new System.Drawing.Point(216, 390);
            cmbPlacaEstilo.Name = "cmbPlacaEstilo";
            cmbPlacaEstilo.Size = new System.Drawing.Size(339, 25);
            cmbPlacaEstilo.TabIndex = 1;
            cmbPlacaEstilo.SelectedIndexChanged += cmbPlacaEstilo_SelectedIndexChanged_1;
            // 
            // vE_label7
            // 
            vE_label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            vE_label7.Location = new System.Drawing.Point(156, 87);
            vE_label7.Name = "vE_label7";
            vE_label7.Size = new System.Drawing.Size(174, 20);
            vE_label7.TabIndex = 0;
            vE_label7.Text = "Aparência placas";
            vE_label7.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            vE_label7.Click += label1_Click;
            // 
            // vE_label6
            // 
            vE_label6.Location = new System.Drawing.Point(36, 115);
            vE_label6.Name = "vE_label6";
            vE_label6.Size = new System.Drawing.Size(174, 20);
            vE_label6.TabIndex = 0;
            vE_label6.Text = "Placa implantar";
            vE_label6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            vE_label6.Click += label1_Click;
            // 
            // vE_label5
            // 
            vE_label5.Location = new System.Drawing.Point(77, 244);
            vE_label5.Name = "vE_label5";
            vE_label5.Size = new System.Drawing.Size(133, 20);
            vE_label5.TabIndex = 0;
            vE_label5.Text = "Altura atributo";
            vE_label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            vE_label5.Click += label1_Click;
            // 
            // vE_label4
            // 
            vE_label4.Location = new System.Drawing.Point(36, 144);
            vE_label4.Name = "vE_label4";
            vE_label4.Size = new System.Drawing.Size(174, 20);
            vE_label4.TabIndex = 0;
            vE_label4.Text = "Placa manter";
            vE_label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            vE_label4.Click += label1_Click;
            // 
            // vE_label3
            // 
            vE_label3.Location = new System.Drawing.Point(36, 173);
            vE_label3.Name = "vE_label3";
            vE_label3.Size = new System.Drawing.Size(174, 20);
            vE_label3.TabIndex = 0;
            vE_label3.Text = "Placa remover";
            vE_label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            vE_label3.Click += label1_Click;
            // 
            // vE_label2
            // 
            vE_label2.Location = new System.Drawing.Point(77, 390);
            vE_label2.Name = "vE_label2";
            vE_label2.Size = new System.Drawing.Size(133, 20);
            vE_label2.TabIndex = 0;
            vE_label2.Text = "Estilo suporte";
            vE_label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            vE_label2.Click += label1_Click;
            // 
            // vE_label1
            // 
            vE_label1.Location = new System.Drawing.Point(36, 304);
            vE_label1.Name = "vE_label1";
            vE_label1.Size = new System.Drawing.Size(174, 20);
            vE_label1.TabIndex = 0;
            vE_label1.Text = "Posição placa substituir";
            vE_label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            vE_label1.Click += label1_Click;
            // 
            // vE_lblHeightError
            // 
            vE_lblHeightError.AutoSize = true;
            vE_lblHeightError.Location = new System.Drawing.Point(384, 247);
            vE_lblHeightError.Name = "vE_lblHeightError";
            vE_lblHeightError.Size = new System.Drawing.Size(15, 19);
            vE_lblHeightError.TabIndex = 0;
            vE_lblHeightError.Text = "x";
            // 
            // tabPageVerticalAtributos
            // 
            tabPageVerticalAtributos.Controls.Add(vA_groupBox1);
            tabPageVerticalAtributos.Controls.Add(vA_radioButton3);
            tabPageVerticalAtributos.Controls.Add(vA_radioButton2);
            tabPageVerticalAtributos.Controls.Add(vA_radioButton1);
            tabPageVerticalAtributos.Controls.Add(comboBox_vertAtt_font);
            tabPageVerticalAtributos.Controls.Add(chkFirstAttAboveSign);
            tabPageVerticalAtributos.Controls.Add(cmbInvisibleFrom);
            tabPageVerticalAtributos.Controls.Add(vA_label6);
            tabPageVerticalAtributos.Controls.Add(vA_label5);
            tabPageVerticalAtributos.Controls.Add(vA_label7);
            tabPageVerticalAtributos.Controls.Add(vA_label4);
            tabPageVerticalAtributos.Controls.Add(vA_lblHeightError);
            tabPageVerticalAtributos.Controls.Add(vA_label2);
            tabPageVerticalAtributos.Controls.Add(vA_label3);
            tabPageVerticalAtributos.Controls.Add(vA_label1);
            tabPageVerticalAtributos.Controls.Add(txtHeight);
            tabPageVerticalAtributos.Controls.Add(txtCustomPrompt);
            tabPageVerticalAtributos.Controls.Add(txtCustomTag);
            tabPageVerticalAtributos.Controls.Add(btnAddCustom);
            tabPageVerticalAtributos.Controls.Add(vA_btnDown);
            tabPageVerticalAtributos.Controls.Add(vA_btnRemove);
            tabPageVerticalAtributos.Controls.Add(vA_btnUp);
            tabPageVerticalAtributos.Controls.Add(vA_btnAdd);
            tabPageVerticalAtributos.Controls.Add(vA_lvUsing);
            tabPageVerticalAtributos.Controls.Add(vA_lvAvailable);
            tabPageVerticalAtributos.Controls.Add(lblDesc);
            tabPageVerticalAtributos.Location = new System.Drawing.Point(4, 26);
            tabPageVerticalAtributos.Name = "tabPageVerticalAtributos";
            tabPageVerticalAtributos.Padding = new System.Windows.Forms.Padding(3);
            tabPageVerticalAtributos.Size = new System.Drawing.Size(1068, 584);
            tabPageVerticalAtributos.TabIndex = 0;
            tabPageVerticalAtributos.Text = "Vertical Atributos";
            tabPageVerticalAtributos.UseVisualStyleBackColor = true;
            // 
            // vA_groupBox1
            // 
            vA_groupBox1.Controls.Add(radioButton5);
            vA_groupBox1.Controls.Add(vA_radioButton4);
            vA_groupBox1.Location = new System.Drawing.Point(774, 407);
            vA_groupBox1.Name = "vA_groupBox1";
            vA_groupBox1.Size = new System.Drawing.Size(200, 100);
            vA_groupBox1.TabIndex = 9;
            vA_groupBox1.TabStop = false;
            vA_groupBox1.Text = "groupBox1";
            // 
            // radioButton5
            // 
            radioButton5.AutoSize = true;
            radioButton5.Location = new System.Drawing.Point(16, 56);
            radioButton5.Name = "radioButton5";
            radioButton5.Size = new System.Drawing.Size(115, 23);
            radioButton5.TabIndex = 8;
            radioButton5.TabStop = true;
            radioButton5.Text = "imp, man, rem";
            radioButton5.UseVisualStyleBackColor = true;
            // 
            // vA_radioButton4
            // 
            vA_radioButton4.AutoSize = true;
            vA_radioButton4.Location = new System.Drawing.Point(16, 31);
            vA_radioButton4.Name = "vA_radioButton4";
            vA_radioButton4.Size = new System.Drawing.Size(88, 23);
            vA_radioButton4.TabIndex = 8;
            vA_radioButton4.TabStop = true;
            vA_radioButton4.Text = "col, ex, ret";
            vA_radioButton4.UseVisualStyleBackColor = true;
            // 
            // vA_radioButton3
            // 
            vA_radioButton3.AutoSize = true;
            vA_radioButton3.Location = new System.Drawing.Point(199, 516);
            vA_radioButton3.Name = "vA_radioButton3";
            vA_radioButton3.Size = new System.Drawing.Size(52, 23);
            vA_radioButton3.TabIndex = 8;
            vA_radioButton3.TabStop = true;
            vA_radioButton3.Text = "IMP";
            vA_radioButton3.UseVisualStyleBackColor = true;
            // 
            // vA_radioButton2
            // 
            vA_radioButton2.AutoSize = true;
            vA_radioButton2.Location = new System.Drawing.Point(199, 491);
            vA_radioButton2.Name = "vA_radioButton2";
            vA_radioButton2.Size = new System.Drawing.Size(86, 23);
            vA_radioButton2.TabIndex = 8;
            vA_radioButton2.TabStop = true;
            vA_radioButton2.Text = "Implantar";
            vA_radioButton2.UseVisualStyleBackColor = true;
            // 
            // vA_radioButton1
            // 
            vA_radioButton1.AutoSize = true;
            vA_radioButton1.Location = new System.Drawing.Point(199, 466);
            vA_radioButton1.Name = "vA_radioButton1";
            vA_radioButton1.Size = new System.Drawing.Size(101, 23);
            vA_radioButton1.TabIndex = 8;
            vA_radioButton1.TabStop = true;
            vA_radioButton1.Text = "IMPLANTAR";
            vA_radioButton1.UseVisualStyleBackColor = true;
            // 
            // comboBox_vertAtt_font
            // 
            comboBox_vertAtt_font.FormattingEnabled = true;
            comboBox_vertAtt_font.Location = new System.Drawing.Point(199, 422);
            comboBox_vertAtt_font.Name = "comboBox_vertAtt_font";
            comboBox_vertAtt_font.Size = new System.Drawing.Size(121, 25);
            comboBox_vertAtt_font.TabIndex = 7;
            // 
            // chkFirstAttAboveSign
            // 
            chkFirstAttAboveSign.AutoSize = true;
            chkFirstAttAboveSign.Location = new System.Drawing.Point(578, 375);
            chkFirstAttAboveSign.Name = "chkFirstAttAboveSign";
            chkFirstAttAboveSign.Size = new System.Drawing.Size(171, 23);
            chkFirstAttAboveSign.TabIndex = 6;
            chkFirstAttAboveSign.Text = "Primeiro atributo acima";
            chkFirstAttAboveSign.UseVisualStyleBackColor = true;
            // 
            // cmbInvisibleFrom
            // 
            cmbInvisibleFrom.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            cmbInvisibleFrom.FormattingEnabled = true;
            cmbInvisibleFrom.Location = new System.Drawing.Point(578, 346);
            cmbInvisibleFrom.Name = "cmbInvisibleFrom";
            cmbInvisibleFrom.Size = new System.Drawing.Size(265, 23);
            cmbInvisibleFrom.TabIndex = 5;
            // 
            // vA_label6
            // 
            vA_label6.AutoSize = true;
            vA_label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            vA_label6.Location = new System.Drawing.Point(460, 86);
            vA_label6.Name = "vA_label6";
            vA_label6.Size = new System.Drawing.Size(185, 15);
            vA_label6.TabIndex = 4;
            vA_label6.Text = "Atributos definidos na placa";
            // 
            // vA_label5
            // 
            vA_label5.AutoSize = true;
            vA_label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            vA_label5.Location = new System.Drawing.Point(70, 86);
            vA_label5.Name = "vA_label5";
            vA_label5.Size = new System.Drawing.Size(139, 15);
            vA_label5.TabIndex = 4;
            vA_label5.Text = "Atributos disponíveis";
            // 
            // vA_label7
            // 
            vA_label7.AutoSize = true;
            vA_label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            vA_label7.Location = new System.Drawing.Point(155, 430);
            vA_label7.Name = "vA_label7";
            vA_label7.Size = new System.Drawing.Size(38, 15);
            vA_label7.TabIndex = 4;
            vA_label7.Text = "Fonte";
            vA_label7.TextAlign = System.Drawing.ContentAlignment.TopRight;
            vA_label7.Click += label7_Click;
            // 
            // vA_label4
            // 
            vA_label4.AutoSize = true;
            vA_label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            vA_label4.Location = new System.Drawing.Point(94, 378);
            vA_label4.Name = "vA_label4";
            vA_label4.Size = new System.Drawing.Size(99, 15);
            vA_label4.TabIndex = 4;
            vA_label4.Text = "Altura do atributo";
            vA_label4.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // vA_lblHeightError
            // 
            vA_lblHeightError.AutoSize = true;
            vA_lblHeightError.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            vA_lblHeightError.Location = new System.Drawing.Point(317, 381);
            vA_lblHeightError.Name = "vA_lblHeightError";
            vA_lblHeightError.Size = new System.Drawing.Size(13, 15);
            vA_lblHeightError.TabIndex = 4;
            vA_lblHeightError.Text = "x";
            // 
            // vA_label2
            // 
            vA_label2.AutoSize = true;
            vA_label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            vA_label2.Location = new System.Drawing.Point(480, 471);
            vA_label2.Name = "vA_label2";
            vA_label2.Size = new System.Drawing.Size(91, 15);
            vA_label2.TabIndex = 4;
            vA_label2.Text = "Custom prompt";
            // 
            // vA_label3
            // 
            vA_label3.AutoSize = true;
            vA_label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            vA_label3.Location = new System.Drawing.Point(464, 349);
            vA_label3.Name = "vA_label3";
            vA_label3.Size = new System.Drawing.Size(107, 15);
            vA_label3.TabIndex = 4;
            vA_label3.Text = "Invisível a partir de";
            // 
            // vA_label1
            // 
            vA_label1.AutoSize = true;
            vA_label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            vA_label1.Location = new System.Drawing.Point(503, 444);
            vA_label1.Name = "vA_label1";
            vA_label1.Size = new System.Drawing.Size(69, 15);
            vA_label1.TabIndex = 4;
            vA_label1.Text = "Custom tag";
            // 
            // txtHeight
            // 
            txtHeight.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            txtHeight.Location = new System.Drawing.Point(199, 375);
            txtHeight.Name = "txtHeight";
            txtHeight.Size = new System.Drawing.Size(100, 21);
            txtHeight.TabIndex = 3;
            txtHeight.TextChanged += txtHeight_TextChanged;
            // 
            // txtCustomPrompt
            // 
            txtCustomPrompt.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            txtCustomPrompt.Location = new System.Drawing.Point(578, 465);
            txtCustomPrompt.Name = "txtCustomPrompt";
            txtCustomPrompt.Size = new System.Drawing.Size(100, 21);
            txtCustomPrompt.TabIndex = 3;
            // 
            // txtCustomTag
            // 
            txtCustomTag.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            txtCustomTag.Location = new System.Drawing.Point(578, 438);
            txtCustomTag.Name = "txtCustomTag";
            txtCustomTag.Size = new System.Drawing.Size(100, 21);
            txtCustomTag.TabIndex = 3;
            // 
            // btnAddCustom
            // 
            btnAddCustom.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            btnAddCustom.Location = new System.Drawing.Point(684, 453);
            btnAddCustom.Name = "btnAddCustom";
            btnAddCustom.Size = new System.Drawing.Size(52, 23);
            btnAddCustom.TabIndex = 2;
            btnAddCustom.Text = "add";
            btnAddCustom.UseVisualStyleBackColor = true;
            btnAddCustom.Click += btnAddCustom_Click;
            // 
            // vA_btnDown
            // 
            vA_btnDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            vA_btnDown.Location = new System.Drawing.Point(910, 209);
            vA_btnDown.Name = "vA_btnDown";
            vA_btnDown.Size = new System.Drawing.Size(34, 35);
            vA_btnDown.TabIndex = 2;
            vA_btnDown.Text = "↓";
            vA_btnDown.UseVisualStyleBackColor = true;
            vA_btnDown.Click += vA_btnDown_Click;
            // 
            // vA_btnRemove
            // 
            vA_btnRemove.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            vA_btnRemove.Location = new System.Drawing.Point(423, 209);
            vA_btnRemove.Name = "vA_btnRemove";
            vA_btnRemove.Size = new System.Drawing.Size(34, 23);
            vA_btnRemove.TabIndex = 2;
            vA_btnRemove.Text = "←";
            vA_btnRemove.UseVisualStyleBackColor = true;
            vA_btnRemove.Click += vA_btnRemove_Click;
            // 
            // vA_btnUp
            // 
            vA_btnUp.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            vA_btnUp.Location = new System.Drawing.Point(910, 168);
            vA_btnUp.Name = "vA_btnUp";
            vA_btnUp.Size = new System.Drawing.Size(34, 35);
            vA_btnUp.TabIndex = 2;
            vA_btnUp.Text = "↑";
            vA_btnUp.UseVisualStyleBackColor = true;
            vA_btnUp.Click += vA_btnUp_Click;
            // 
            // vA_btnAdd
            // 
            vA_btnAdd.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            vA_btnAdd.Location = new System.Drawing.Point(423, 180);
            vA_btnAdd.Name = "vA_btnAdd";
            vA_btnAdd.Size = new System.Drawing.Size(34, 23);
            vA_btnAdd.TabIndex = 2;
            vA_btnAdd.Text = "→";
            vA_btnAdd.UseVisualStyleBackColor = true;
            vA_btnAdd.Click += vA_btnAdd_Click;
            // 
            // vA_lvUsing
            // 
            vA_lvUsing.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { columnHeader4, columnHeader5, columnHeader6, columnHeader7 });
            vA_lvUsing.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            vA_lvUsing.FullRowSelect = true;
            vA_lvUsing.GridLines = true;
            vA_lvUsing.HideSelection = false;
            vA_lvUsing.Location = new System.Drawing.Point(463, 113);
            vA_lvUsing.MultiSelect = false;
            vA_lvUsing.Name = "vA_lvUsing";
            vA_lvUsing.Size = new System.Drawing.Size(441, 227);
            vA_lvUsing.TabIndex = 1;
            vA_lvUsing.UseCompatibleStateImageBehavior = false;
            vA_lvUsing.View = System.Windows.Forms.View.Details;
            vA_lvUsing.DoubleClick += lvUsing_DoubleClick;
            // 
            // columnHeader4
            // 
            columnHeader4.Text = "#";
            columnHeader4.Width = 30;
            // 
            // columnHeader5
            // 
            columnHeader5.Text = "Tag ";
            columnHeader5.Width = 137;
            // 
            // columnHeader6
            // 
            columnHeader6.Text = "Prompt ";
            columnHeader6.Width = 200;
            // 
            // columnHeader7
            // 
            columnHeader7.Text = "Label";
            // 
            // vA_lvAvailable
            // 
            vA_lvAvailable.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { columnHeader1, columnHeader2, columnHeader3 });
            vA_lvAvailable.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            vA_lvAvailable.FullRowSelect = true;
            vA_lvAvailable.GridLines = true;
            vA_lvAvailable.HideSelection = false;
            vA_lvAvailable.Location = new System.Drawing.Point(64, 113);
            vA_lvAvailable.MultiSelect = false;
            vA_lvAvailable.Name = "vA_lvAvailable";
            vA_lvAvailable.Size = new System.Drawing.Size(353, 227);
            vA_lvAvailable.TabIndex = 1;
            vA_lvAvailable.UseCompatibleStateImageBehavior = false;
            vA_lvAvailable.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            columnHeader1.Text = "#";
            columnHeader1.Width = 0;
            // 
            // columnHeader2
            // 
            columnHeader2.Text = "Tag ";
            columnHeader2.Width = 160;
            // 
            // columnHeader3
            // 
            columnHeader3.Text = "Prompt ";
            columnHeader3.Width = 333;
            // 
            // lblDesc
            // 
            lblDesc.AutoSize = true;
            lblDesc.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblDesc.Location = new System.Drawing.Point(36, 33);
            lblDesc.Name = "lblDesc";
            lblDesc.Size = new System.Drawing.Size(380, 15);
            lblDesc.TabIndex = 0;
            lblDesc.Text = "Defina os atributos que acompanham uma placa (visíveis e invisíveis";
            // 
            // tabPageLayers
            // 
            tabPageLayers.Controls.Add(btnLayerQa);
            tabPageLayers.Controls.Add(l_label3);
            tabPageLayers.Controls.Add(lblCount);
            tabPageLayers.Controls.Add(l_label2);
            tabPageLayers.Controls.Add(l_label1);
            tabPageLayers.Controls.Add(txtPrefix);
            tabPageLayers.Controls.Add(l_txtFilter);
            tabPageLayers.Controls.Add(l_dgv);
            tabPageLayers.Location = new System.Drawing.Point(4, 26);
            tabPageLayers.Name = "tabPageLayers";
            tabPageLayers.Padding = new System.Windows.Forms.Padding(3);
            tabPageLayers.Size = new System.Drawing.Size(1068, 584);
            tabPageLayers.TabIndex = 0;
            tabPageLayers.Text = "Layers";
            tabPageLayers.UseVisualStyleBackColor = true;
            // 
            // btnLayerQa
            // 
            btnLayerQa.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnLayerQa.Location = new System.Drawing.Point(880, 559);
            btnLayerQa.Name = "btnLayerQa";
            btnLayerQa.Size = new System.Drawing.Size(175, 25);
            btnLayerQa.TabIndex = 4;
            btnLayerQa.Text = "QA: comparar com DWG";
            btnLayerQa.UseVisualStyleBackColor = true;
            btnLayerQa.Click += btnLayerQa_Click;
            // 
            // l_label3
            // 
            l_label3.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            l_label3.AutoSize = true;
            l_label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            l_label3.Location = new System.Drawing.Point(455, 566);
            l_label3.Name = "l_label3";
            l_label3.Size = new System.Drawing.Size(0, 13);
            l_label3.TabIndex = 3;
            // 
            // lblCount
            // 
            lblCount.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            lblCount.AutoSize = true;
            lblCount.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblCount.ForeColor = System.Drawing.Color.Gray;
            lblCount.Location = new System.Drawing.Point(8, 593);
            lblCount.Name = "lblCount";
            lblCount.Size = new System.Drawing.Size(13, 15);
            lblCount.TabIndex = 0;
            lblCount.Text = "x";
            // 
            // l_label2
            // 
            l_label2.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            l_label2.AutoSize = true;
            l_label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            l_label2.Location = new System.Drawing.Point(238, 564);
            l_label2.Name = "l_label2";
            l_label2.Size = new System.Drawing.Size(38, 15);
            l_label2.TabIndex = 1;
            l_label2.Text = "Prefix";
            // 
            // l_label1
            // 
            l_label1.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            l_label1.AutoSize = true;
            l_label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            l_label1.Location = new System.Drawing.Point(8, 564);
            l_label1.Name = "l_label1";
            l_label1.Size = new System.Drawing.Size(34, 15);
            l_label1.TabIndex = 2;
            l_label1.Text = "Filter";
            // 
            // txtPrefix
            // 
            txtPrefix.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            txtPrefix.BackColor = System.Drawing.SystemColors.Window;
            txtPrefix.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            txtPrefix.Location = new System.Drawing.Point(282, 564);
            txtPrefix.Name = "txtPrefix";
            txtPrefix.Size = new System.Drawing.Size(167, 21);
            txtPrefix.TabIndex = 2;
            txtPrefix.TextChanged += txtPrefix_TextChanged;
            // 
            // l_txtFilter
            // 
            l_txtFilter.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            l_txtFilter.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            l_txtFilter.Location = new System.Drawing.Point(60, 561);
            l_txtFilter.Name = "l_txtFilter";
            l_txtFilter.Size = new System.Drawing.Size(166, 21);
            l_txtFilter.TabIndex = 1;
            l_txtFilter.TextChanged += l_txtFilter_TextChanged;
            l_txtFilter.KeyDown += l_txtFilter_KeyDown;
            // 
            // l_dgv
            // 
            l_dgv.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            l_dgv.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            l_dgv.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { l_Name, Var, Description, ColorSwatch, Linetype, Plotable, Transparency, LineWeight });
            l_dgv.Location = new System.Drawing.Point(0, 0);
            l_dgv.MultiSelect = false;
            l_dgv.Name = "l_dgv";
            l_dgv.RowHeadersWidth = 25;
            l_dgv.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            l_dgv.Size = new System.Drawing.Size(1060, 551);
            l_dgv.TabIndex = 0;
            l_dgv.CellDoubleClick += l_Dgv_CellDoubleClick;
            l_dgv.CellLeave += Dgv_CellLeave;
            l_dgv.CellValidating += dgv_CellValidating;
            l_dgv.CellValueChanged += Dgv_VarCellValueChanged;
            l_dgv.RowLeave += dgv_RowLeave;
            l_dgv.UserAddedRow += Dgv_UserAddedRow;
            l_dgv.UserDeletedRow += Dgv_UserDeletedRow;
            // 
            // l_Name
            // 
            l_Name.HeaderText = "Layer CAD";
            l_Name.MinimumWidth = 6;
            l_Name.Name = "l_Name";
            l_Name.Width = 200;
            // 
            // Var
            // 
            Var.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.Nothing;
            Var.HeaderText = "Variável ElbeRel";
            Var.MinimumWidth = 6;
            Var.Name = "Var";
            Var.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            Var.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            Var.Width = 180;
            // 
            // Description
            // 
            Description.HeaderText = "Description";
            Description.MinimumWidth = 6;
            Description.Name = "Description";
            Description.Width = 220;
            // 
            // ColorSwatch
            // 
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.NullValue = null;
            ColorSwatch.DefaultCellStyle = dataGridViewCellStyle1;
            ColorSwatch.HeaderText = "Colour";
            ColorSwatch.MinimumWidth = 6;
            ColorSwatch.Name = "ColorSwatch";
            ColorSwatch.ReadOnly = true;
            ColorSwatch.Width = 80;
            // 
            // Linetype
            // 
            Linetype.HeaderText = "Linetype";
            Linetype.MinimumWidth = 6;
            Linetype.Name = "Linetype";
            Linetype.ReadOnly = true;
            Linetype.Width = 125;
            // 
            // Plotable
            // 
            Plotable.HeaderText = "Plot?";
            Plotable.MinimumWidth = 6;
            Plotable.Name = "Plotable";
            Plotable.Width = 45;
            // 
            // Transparency
            // 
            Transparency.HeaderText = "Transparency";
            Transparency.MinimumWidth = 6;
            Transparency.Name = "Transparency";
            Transparency.ReadOnly = true;
            Transparency.Visible = false;
            Transparency.Width = 125;
            // 
            // LineWeight
            // 
            LineWeight.HeaderText = "LineWeight";
            LineWeight.MinimumWidth = 6;
            LineWeight.Name = "LineWeight";
            LineWeight.ReadOnly = true;
            LineWeight.Visible = false;
            LineWeight.Width = 125;
            // 
            // tabPageLayerDomains
            // 
            tabPageLayerDomains.Controls.Add(lD_btnDown);
            tabPageLayerDomains.Controls.Add(lD_btnUp);
            tabPageLayerDomains.Controls.Add(lD_btnRemove);
            tabPageLayerDomains.Controls.Add(lD_btnAdd);
            tabPageLayerDomains.Controls.Add(lD_dgv);
            tabPageLayerDomains.Controls.Add(lblHint);
            tabPageLayerDomains.Controls.Add(lD_label1);
            tabPageLayerDomains.Location = new System.Drawing.Point(4, 26);
            tabPageLayerDomains.Name = "tabPageLayerDomains";
            tabPageLayerDomains.Padding = new System.Windows.Forms.Padding(3);
            tabPageLayerDomains.Size = new System.Drawing.Size(1068, 584);
            tabPageLayerDomains.TabIndex = 0;
            tabPageLayerDomains.Text = "Layer Domains";
            tabPageLayerDomains.UseVisualStyleBackColor = true;
            // 
            // lD_btnDown
            // 
            lD_btnDown.Location = new System.Drawing.Point(985, 211);
            lD_btnDown.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            lD_btnDown.Name = "lD_btnDown";
            lD_btnDown.Size = new System.Drawing.Size(40, 27);
            lD_btnDown.TabIndex = 2;
            lD_btnDown.Text = "▼";
            lD_btnDown.UseVisualStyleBackColor = true;
            lD_btnDown.Click += lD_btnDown_Click;
            // 
            // lD_btnUp
            // 
            lD_btnUp.Location = new System.Drawing.Point(985, 178);
            lD_btnUp.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            lD_btnUp.Name = "lD_btnUp";
            lD_btnUp.Size = new System.Drawing.Size(40, 27);
            lD_btnUp.TabIndex = 2;
            lD_btnUp.Text = "▲";
            lD_btnUp.UseVisualStyleBackColor = true;
            lD_btnUp.Click += lD_btnUp_Click;
            // 
            // lD_btnRemove
            // 
            lD_btnRemove.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            lD_btnRemove.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lD_btnRemove.Location = new System.Drawing.Point(192, 440);
            lD_btnRemove.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            lD_btnRemove.Name = "lD_btnRemove";
            lD_btnRemove.Size = new System.Drawing.Size(88, 27);
            lD_btnRemove.TabIndex = 2;
            lD_btnRemove.Text = "remove";
            lD_btnRemove.UseVisualStyleBackColor = true;
            lD_btnRemove.Click += lD_btnRemove_Click;
            // 
            // lD_btnAdd
            // 
            lD_btnAdd.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            lD_btnAdd.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lD_btnAdd.Location = new System.Drawing.Point(98, 440);
            lD_btnAdd.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            lD_btnAdd.Name = "lD_btnAdd";
            lD_btnAdd.Size = new System.Drawing.Size(88, 27);
            lD_btnAdd.TabIndex = 2;
            lD_btnAdd.Text = "add";
            lD_btnAdd.UseVisualStyleBackColor = true;
            lD_btnAdd.Click += lD_btnAdd_Click;
            // 
            // lD_dgv
            // 
            lD_dgv.AllowUserToAddRows = false;
            lD_dgv.AllowUserToDeleteRows = false;
            lD_dgv.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            lD_dgv.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { colSwatch, colPattern, colName, colColor });
            lD_dgv.Location = new System.Drawing.Point(40, 91);
            lD_dgv.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            lD_dgv.Name = "lD_dgv";
            lD_dgv.RowHeadersWidth = 51;
            lD_dgv.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            lD_dgv.Size = new System.Drawing.Size(897, 290);
            lD_dgv.TabIndex = 1;
            lD_dgv.CellValueChanged += lD_dgv_CellValueChanged;
            // 
            // colSwatch
            // 
            colSwatch.HeaderText = "";
            colSwatch.MinimumWidth = 6;
            colSwatch.Name = "colSwatch";
            colSwatch.ReadOnly = true;
            colSwatch.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            colSwatch.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            colSwatch.Width = 80;
            // 
            // colPattern
            // 
            colPattern.HeaderText = "Pattern (Var)";
            colPattern.MinimumWidth = 6;
            colPattern.Name = "colPattern";
            colPattern.Width = 220;
            // 
            // colName
            // 
            colName.HeaderText = "Name_";
            colName.MinimumWidth = 6;
            colName.Name = "colName";
            colName.Width = 300;
            // 
            // colColor
            // 
            colColor.HeaderText = "Color";
            colColor.MinimumWidth = 6;
            colColor.Name = "colColor";
            colColor.Width = 70;
            // 
            // lblHint
            // 
            lblHint.AutoSize = true;
            lblHint.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblHint.Location = new System.Drawing.Point(94, 400);
            lblHint.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            lblHint.Name = "lblHint";
            lblHint.Size = new System.Drawing.Size(158, 15);
            lblHint.TabIndex = 0;
            lblHint.Text = "Duplo clique para editar cor";
            // 
            // lD_label1
            // 
            lD_label1.AutoSize = true;
            lD_label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lD_label1.Location = new System.Drawing.Point(132, 59);
            lD_label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            lD_label1.Name = "lD_label1";
            lD_label1.Size = new System.Drawing.Size(452, 15);
            lD_label1.TabIndex = 0;
            lD_label1.Text = "Define parâmetros globais para conjunto de layers, prioridade de cima para baixo";
            // 
            // tabPageFormatos
            // 
            tabPageFormatos.Controls.Add(dgvDisciplines);
            tabPageFormatos.Controls.Add(chkUseMatchlinesPaper);
            tabPageFormatos.Controls.Add(chkUseMcinPaper);
            tabPageFormatos.Controls.Add(chkUseMatchlinesModel);
            tabPageFormatos.Controls.Add(chkUseMcinModel);
            tabPageFormatos.Controls.Add(chkUseWipeOuts);
            tabPageFormatos.Controls.Add(chkMultipleTitleFrames);
            tabPageFormatos.Controls.Add(lblVpGapError);
            tabPageFormatos.Controls.Add(g_label4);
            tabPageFormatos.Controls.Add(g_label3);
            tabPageFormatos.Controls.Add(label12);
            tabPageFormatos.Controls.Add(label11);
            tabPageFormatos.Controls.Add(label10);
            tabPageFormatos.Controls.Add(g_label2);
            tabPageFormatos.Controls.Add(g_label8);
            tabPageFormatos.Controls.Add(g_label7);
            tabPageFormatos.Controls.Add(g_label6);
            tabPageFormatos.Controls.Add(g_label5);
            tabPageFormatos.Controls.Add(lblScaleDefaultError);
            tabPageFormatos.Controls.Add(cmbPaperspaceUnits);
            tabPageFormatos.Controls.Add(cmbSheetNumbering);
            tabPageFormatos.Controls.Add(cmbSheetGroup);
            tabPageFormatos.Controls.Add(cmbSheetSplit);
            tabPageFormatos.Controls.Add(txtScaleDefault);
            tabPageFormatos.Controls.Add(txtUsualScales);
            tabPageFormatos.Controls.Add(txtVpGap);
            tabPageFormatos.Controls.Add(label9);
            tabPageFormatos.Controls.Add(cmbModelspaceUnits);
            tabPageFormatos.Controls.Add(dgvTitleOverrides);
            tabPageFormatos.Controls.Add(txtSetasVai);
            tabPageFormatos.Controls.Add(txtVpLocation);
            tabPageFormatos.Controls.Add(f_label6);
            tabPageFormatos.Controls.Add(lblNorthError);
            tabPageFormatos.Controls.Add(lblVpError);
            tabPageFormatos.Controls.Add(txtSetasVem);
            tabPageFormatos.Controls.Add(txtDefaultWidth);
            tabPageFormatos.Controls.Add(f_label8);
            tabPageFormatos.Controls.Add(f_label3);
            tabPageFormatos.Controls.Add(f_label5);
            tabPageFormatos.Controls.Add(txtBlockName);
            tabPageFormatos.Controls.Add(txtNorthLocation);
            tabPageFormatos.Controls.Add(f_label2);
            tabPageFormatos.Controls.Add(f_label4);
            tabPageFormatos.Controls.Add(txtKey);
            tabPageFormatos.Controls.Add(f_label1);
            tabPageFormatos.Controls.Add(f_btnRemove);
            tabPageFormatos.Controls.Add(btnPickNorthLocation);
            tabPageFormatos.Controls.Add(btnPickVpLocation);
            tabPageFormatos.Controls.Add(f_btnAdd);
            tabPageFormatos.Controls.Add(lstFormatos);
            tabPageFormatos.Location = new System.Drawing.Point(4, 26);
            tabPageFormatos.Name = "tabPageFormatos";
            tabPageFormatos.Padding = new System.Windows.Forms.Padding(3);
            tabPageFormatos.Size = new System.Drawing.Size(1068, 584);
            tabPageFormatos.TabIndex = 0;
            tabPageFormatos.Text = "Formatos";
            tabPageFormatos.UseVisualStyleBackColor = true;
            // 
            // dgvDisciplines
            // 
            dgvDisciplines.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dgvDisciplines.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { disName, Suffix });
            dgvDisciplines.Location = new System.Drawing.Point(644, 401);
            dgvDisciplines.Name = "dgvDisciplines";
            dgvDisciplines.RowHeadersWidth = 51;
            dgvDisciplines.Size = new System.Drawing.Size(359, 103);
            dgvDisciplines.TabIndex = 38;
            // 
            // disName
            // 
            disName.HeaderText = "Name";
            disName.MinimumWidth = 6;
            disName.Name = "disName";
            disName.Width = 125;
            // 
            // Suffix
            // 
            Suffix.HeaderText = "Suffix";
            Suffix.MinimumWidth = 6;
            Suffix.Name = "Suffix";
            Suffix.Width = 125;
            // 
            // chkUseMatchlinesPaper
            // 
            chkUseMatchlinesPaper.AutoSize = true;
            chkUseMatchlinesPaper.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            chkUseMatchlinesPaper.Location = new System.Drawing.Point(454, 404);
            chkUseMatchlinesPaper.Name = "chkUseMatchlinesPaper";
            chkUseMatchlinesPaper.Size = new System.Drawing.Size(147, 19);
            chkUseMatchlinesPaper.TabIndex = 37;
            chkUseMatchlinesPaper.Text = "Use Matchlines Paper";
            chkUseMatchlinesPaper.UseVisualStyleBackColor = true;
            // 
            // chkUseMcinPaper
            // 
            chkUseMcinPaper.AutoSize = true;
            chkUseMcinPaper.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            chkUseMcinPaper.Location = new System.Drawing.Point(454, 333);
            chkUseMcinPaper.Name = "chkUseMcinPaper";
            chkUseMcinPaper.Size = new System.Drawing.Size(117, 19);
            chkUseMcinPaper.TabIndex = 36;
            chkUseMcinPaper.Text = "Use Mc in Paper";
            chkUseMcinPaper.UseVisualStyleBackColor = true;
            // 
            // chkUseMatchlinesModel
            // 
            chkUseMatchlinesModel.AutoSize = true;
            chkUseMatchlinesModel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            chkUseMatchlinesModel.Location = new System.Drawing.Point(454, 379);
            chkUseMatchlinesModel.Name = "chkUseMatchlinesModel";
            chkUseMatchlinesModel.Size = new System.Drawing.Size(149, 19);
            chkUseMatchlinesModel.TabIndex = 35;
            chkUseMatchlinesModel.Text = "Use Matchlines Model";
            chkUseMatchlinesModel.UseVisualStyleBackColor = true;
            // 
            // chkUseMcinModel
            // 
            chkUseMcinModel.AutoSize = true;
            chkUseMcinModel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            chkUseMcinModel.Location = new System.Drawing.Point(454, 310);
            chkUseMcinModel.Name = "chkUseMcinModel";
            chkUseMcinModel.Size = new System.Drawing.Size(119, 19);
            chkUseMcinModel.TabIndex = 34;
            chkUseMcinModel.Text = "Use Mc in Model";
            chkUseMcinModel.UseVisualStyleBackColor = true;
            // 
            // chkUseWipeOuts
            // 
            chkUseWipeOuts.AutoSize = true;
            chkUseWipeOuts.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            chkUseWipeOuts.Location = new System.Drawing.Point(454, 356);
            chkUseWipeOuts.Name = "chkUseWipeOuts";
            chkUseWipeOuts.Size = new System.Drawing.Size(107, 19);
            chkUseWipeOuts.TabIndex = 33;
            chkUseWipeOuts.Text = "Use Wipe Outs";
            chkUseWipeOuts.UseVisualStyleBackColor = true;
            // 
            // chkMultipleTitleFrames
            // 
            chkMultipleTitleFrames.AutoSize = true;
            chkMultipleTitleFrames.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            chkMultipleTitleFrames.Location = new System.Drawing.Point(454, 287);
            chkMultipleTitleFrames.Name = "chkMultipleTitleFrames";
            chkMultipleTitleFrames.Size = new System.Drawing.Size(141, 19);
            chkMultipleTitleFrames.TabIndex = 32;
            chkMultipleTitleFrames.Text = "Multiple Title Frames";
            chkMultipleTitleFrames.UseVisualStyleBackColor = true;
            // 
            // lblVpGapError
            // 
            lblVpGapError.AutoSize = true;
            lblVpGapError.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblVpGapError.Location = new System.Drawing.Point(424, 314);
            lblVpGapError.Name = "lblVpGapError";
            lblVpGapError.Size = new System.Drawing.Size(13, 15);
            lblVpGapError.TabIndex = 30;
            lblVpGapError.Text = "x";
            // 
            // g_label4
            // 
            g_label4.AutoSize = true;
            g_label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            g_label4.Location = new System.Drawing.Point(659, 383);
            g_label4.Name = "g_label4";
            g_label4.Size = new System.Drawing.Size(61, 15);
            g_label4.TabIndex = 29;
            g_label4.Text = "Discipline";
            // 
            // g_label3
            // 
            g_label3.AutoSize = true;
            g_label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            g_label3.Location = new System.Drawing.Point(297, 375);
            g_label3.Name = "g_label3";
            g_label3.Size = new System.Drawing.Size(45, 15);
            g_label3.TabIndex = 28;
            g_label3.Text = "Sheets";
            // 
            // label12
            // 
            label12.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label12.Location = new System.Drawing.Point(188, 311);
            label12.Name = "label12";
            label12.Size = new System.Drawing.Size(106, 18);
            label12.TabIndex = 25;
            label12.Text = "Scale Default";
            label12.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label11
            // 
            label11.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label11.Location = new System.Drawing.Point(226, 285);
            label11.Name = "label11";
            label11.Size = new System.Drawing.Size(68, 18);
            label11.TabIndex = 24;
            label11.Text = "Vp Gap";
            label11.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label10
            // 
            label10.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label10.Location = new System.Drawing.Point(144, 261);
            label10.Name = "label10";
            label10.Size = new System.Drawing.Size(150, 18);
            label10.TabIndex = 31;
            label10.Text = "Paperspace Units";
            label10.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // g_label2
            // 
            g_label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            g_label2.Location = new System.Drawing.Point(297, 233);
            g_label2.Name = "g_label2";
            g_label2.Size = new System.Drawing.Size(65, 18);
            g_label2.TabIndex = 22;
            g_label2.Text = "Formato";
            g_label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // g_label8
            // 
            g_label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            g_label8.Location = new System.Drawing.Point(142, 493);
            g_label8.Name = "g_label8";
            g_label8.Size = new System.Drawing.Size(143, 18);
            g_label8.TabIndex = 21;
            g_label8.Text = "Usual Scales";
            g_label8.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // g_label7
            // 
            g_label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            g_label7.Location = new System.Drawing.Point(142, 461);
            g_label7.Name = "g_label7";
            g_label7.Size = new System.Drawing.Size(143, 18);
            g_label7.TabIndex = 20;
            g_label7.Text = "Sheet Numbering";
            g_label7.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // g_label6
            // 
            g_label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            g_label6.Location = new System.Drawing.Point(142, 407);
            g_label6.Name = "g_label6";
            g_label6.Size = new System.Drawing.Size(143, 18);
            g_label6.TabIndex = 19;
            g_label6.Text = "Sheet Split";
            g_label6.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // g_label5
            // 
            g_label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            g_label5.Location = new System.Drawing.Point(142, 434);
            g_label5.Name = "g_label5";
            g_label5.Size = new System.Drawing.Size(143, 18);
            g_label5.TabIndex = 18;
            g_label5.Text = "Sheet Group";
            g_label5.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblScaleDefaultError
            // 
            lblScaleDefaultError.AutoSize = true;
            lblScaleDefaultError.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblScaleDefaultError.Location = new System.Drawing.Point(424, 288);
            lblScaleDefaultError.Name = "lblScaleDefaultError";
            lblScaleDefaultError.Size = new System.Drawing.Size(13, 15);
            lblScaleDefaultError.TabIndex = 17;
            lblScaleDefaultError.Text = "x";
            // 
            // cmbPaperspaceUnits
            // 
            cmbPaperspaceUnits.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            cmbPaperspaceUnits.FormattingEnabled = true;
            cmbPaperspaceUnits.Location = new System.Drawing.Point(300, 258);
            cmbPaperspaceUnits.Name = "cmbPaperspaceUnits";
            cmbPaperspaceUnits.Size = new System.Drawing.Size(121, 23);
            cmbPaperspaceUnits.TabIndex = 15;
            // 
            // cmbSheetNumbering
            // 
            cmbSheetNumbering.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            cmbSheetNumbering.FormattingEnabled = true;
            cmbSheetNumbering.Location = new System.Drawing.Point(300, 453);
            cmbSheetNumbering.Name = "cmbSheetNumbering";
            cmbSheetNumbering.Size = new System.Drawing.Size(121, 23);
            cmbSheetNumbering.TabIndex = 14;
            // 
            // cmbSheetGroup
            // 
            cmbSheetGroup.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            cmbSheetGroup.FormattingEnabled = true;
            cmbSheetGroup.Location = new System.Drawing.Point(300, 426);
            cmbSheetGroup.Name = "cmbSheetGroup";
            cmbSheetGroup.Size = new System.Drawing.Size(121, 23);
            cmbSheetGroup.TabIndex = 13;
            // 
            // cmbSheetSplit
            // 
            cmbSheetSplit.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            cmbSheetSplit.FormattingEnabled = true;
            cmbSheetSplit.Location = new System.Drawing.Point(300, 399);
            cmbSheetSplit.Name = "cmbSheetSplit";
            cmbSheetSplit.Size = new System.Drawing.Size(121, 23);
            cmbSheetSplit.TabIndex = 12;
            // 
            // txtScaleDefault
            // 
            txtScaleDefault.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            txtScaleDefault.Location = new System.Drawing.Point(300, 311);
            txtScaleDefault.Name = "txtScaleDefault";
            txtScaleDefault.Size = new System.Drawing.Size(118, 21);
            txtScaleDefault.TabIndex = 10;
            // 
            // txtUsualScales
            // 
            txtUsualScales.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            txtUsualScales.Location = new System.Drawing.Point(300, 488);
            txtUsualScales.Name = "txtUsualScales";
            txtUsualScales.Size = new System.Drawing.Size(100, 21);
            txtUsualScales.TabIndex = 9;
            // 
            // txtVpGap
            // 
            txtVpGap.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            txtVpGap.Location = new System.Drawing.Point(300, 285);
            txtVpGap.Name = "txtVpGap";
            txtVpGap.Size = new System.Drawing.Size(118, 21);
            txtVpGap.TabIndex = 8;
            // 
            // label9
            // 
            label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label9.Location = new System.Drawing.Point(142, 341);
            label9.Name = "label9";
            label9.Size = new System.Drawing.Size(152, 18);
            label9.TabIndex = 6;
            label9.Text = "Modelspace Units";
            label9.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // cmbModelspaceUnits
            // 
            cmbModelspaceUnits.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            cmbModelspaceUnits.FormattingEnabled = true;
            cmbModelspaceUnits.Location = new System.Drawing.Point(300, 338);
            cmbModelspaceUnits.Name = "cmbModelspaceUnits";
            cmbModelspaceUnits.Size = new System.Drawing.Size(121, 23);
            cmbModelspaceUnits.TabIndex = 5;
            // 
            // dgvTitleOverrides
            // 
            dgvTitleOverrides.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dgvTitleOverrides.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { AttrKey, AttrValue });
            dgvTitleOverrides.Location = new System.Drawing.Point(644, 129);
            dgvTitleOverrides.Name = "dgvTitleOverrides";
            dgvTitleOverrides.RowHeadersWidth = 51;
            dgvTitleOverrides.Size = new System.Drawing.Size(359, 174);
            dgvTitleOverrides.TabIndex = 4;
            dgvTitleOverrides.CellValueChanged += dgvTitleOverrides_CellValueChanged;
            dgvTitleOverrides.UserAddedRow += dgvTitleOverrides_UserAddedRow;
            dgvTitleOverrides.UserDeletedRow += dgvTitleOverrides_UserDeletedRow;
            // 
            // AttrKey
            // 
            AttrKey.HeaderText = "AttrKey";
            AttrKey.MinimumWidth = 6;
            AttrKey.Name = "AttrKey";
            AttrKey.Width = 125;
            // 
            // AttrValue
            // 
            AttrValue.HeaderText = "AttrValue";
            AttrValue.MinimumWidth = 6;
            AttrValue.Name = "AttrValue";
            AttrValue.Width = 125;
            // 
            // txtSetasVai
            // 
            txtSetasVai.Location = new System.Drawing.Point(300, 152);
            txtSetasVai.Name = "txtSetasVai";
            txtSetasVai.Size = new System.Drawing.Size(263, 25);
            txtSetasVai.TabIndex = 3;
            txtSetasVai.TextChanged += txtSetasVai_TextChanged;
            // 
            // txtVpLocation
            // 
            txtVpLocation.Location = new System.Drawing.Point(300, 71);
            txtVpLocation.Name = "txtVpLocation";
            txtVpLocation.Size = new System.Drawing.Size(263, 25);
            txtVpLocation.TabIndex = 3;
            txtVpLocation.TextChanged += txtVpLocation_TextChanged;
            // 
            // f_label6
            // 
            f_label6.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            f_label6.Location = new System.Drawing.Point(177, 152);
            f_label6.Name = "f_label6";
            f_label6.Size = new System.Drawing.Size(106, 13);
            f_label6.TabIndex = 2;
            f_label6.Text = "SetasVai";
            f_label6.TextAlign = System.Drawing.ContentAlignment.TopRight;
            f_label6.Click += f_label3_Click;
            // 
            // lblNorthError
            // 
            lblNorthError.AutoSize = true;
            lblNorthError.Location = new System.Drawing.Point(610, 96);
            lblNorthError.Name = "lblNorthError";
            lblNorthError.Size = new System.Drawing.Size(15, 19);
            lblNorthError.TabIndex = 2;
            lblNorthError.Text = "x";
            lblNorthError.Click += f_label3_Click;
            // 
            // lblVpError
            // 
            lblVpError.AutoSize = true;
            lblVpError.Location = new System.Drawing.Point(610, 74);
            lblVpError.Name = "lblVpError";
            lblVpError.Size = new System.Drawing.Size(15, 19);
            lblVpError.TabIndex = 2;
            lblVpError.Text = "x";
            lblVpError.Click += f_label3_Click;
            // 
            // txtSetasVem
            // 
            txtSetasVem.Location = new System.Drawing.Point(300, 178);
            txtSetasVem.Name = "txtSetasVem";
            txtSetasVem.Size = new System.Drawing.Size(263, 25);
            txtSetasVem.TabIndex = 3;
            txtSetasVem.TextChanged += txtSetasVem_TextChanged;
            // 
            // txtDefaultWidth
            // 
            txtDefaultWidth.Location = new System.Drawing.Point(300, 126);
            txtDefaultWidth.Name = "txtDefaultWidth";
            txtDefaultWidth.Size = new System.Drawing.Size(263, 25);
            txtDefaultWidth.TabIndex = 3;
            txtDefaultWidth.TextChanged += txtDefaultWidth_TextChanged;
            // 
            // f_label8
            // 
            f_label8.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            f_label8.Location = new System.Drawing.Point(177, 178);
            f_label8.Name = "f_label8";
            f_label8.Size = new System.Drawing.Size(106, 13);
            f_label8.TabIndex = 2;
            f_label8.Text = "SetasVem";
            f_label8.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // f_label3
            // 
            f_label3.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            f_label3.Location = new System.Drawing.Point(177, 71);
            f_label3.Name = "f_label3";
            f_label3.Size = new System.Drawing.Size(106, 20);
            f_label3.TabIndex = 2;
            f_label3.Text = "VpLocation";
            f_label3.TextAlign = System.Drawing.ContentAlignment.TopRight;
            f_label3.Click += f_label3_Click;
            // 
            // f_label5
            // 
            f_label5.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            f_label5.Location = new System.Drawing.Point(177, 126);
            f_label5.Name = "f_label5";
            f_label5.Size = new System.Drawing.Size(106, 13);
            f_label5.TabIndex = 2;
            f_label5.Text = "DefaultWidth";
            f_label5.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // txtBlockName
            // 
            txtBlockName.Location = new System.Drawing.Point(300, 45);
            txtBlockName.Name = "txtBlockName";
            txtBlockName.Size = new System.Drawing.Size(263, 25);
            txtBlockName.TabIndex = 3;
            txtBlockName.TextChanged += txtBlockName_TextChanged;
            // 
            // txtNorthLocation
            // 
            txtNorthLocation.Location = new System.Drawing.Point(300, 100);
            txtNorthLocation.Name = "txtNorthLocation";
            txtNorthLocation.Size = new System.Drawing.Size(263, 25);
            txtNorthLocation.TabIndex = 3;
            txtNorthLocation.TextChanged += txtNorthLocation_TextChanged;
            // 
            // f_label2
            // 
            f_label2.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            f_label2.Location = new System.Drawing.Point(177, 45);
            f_label2.Name = "f_label2";
            f_label2.Size = new System.Drawing.Size(106, 13);
            f_label2.TabIndex = 2;
            f_label2.Text = "BlockName";
            f_label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // f_label4
            // 
            f_label4.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            f_label4.Location = new System.Drawing.Point(177, 100);
            f_label4.Name = "f_label4";
            f_label4.Size = new System.Drawing.Size(106, 13);
            f_label4.TabIndex = 2;
            f_label4.Text = "NorthLocation";
            f_label4.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // txtKey
            // 
            txtKey.Location = new System.Drawing.Point(300, 19);
            txtKey.Name = "txtKey";
            txtKey.Size = new System.Drawing.Size(263, 25);
            txtKey.TabIndex = 3;
            txtKey.TextChanged += txtKey_TextChanged;
            // 
            // f_label1
            // 
            f_label1.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            f_label1.Location = new System.Drawing.Point(177, 19);
            f_label1.Name = "f_label1";
            f_label1.Size = new System.Drawing.Size(106, 13);
            f_label1.TabIndex = 2;
            f_label1.Text = "Key";
            f_label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // f_btnRemove
            // 
            f_btnRemove.Location = new System.Drawing.Point(53, 286);
            f_btnRemove.Name = "f_btnRemove";
            f_btnRemove.Size = new System.Drawing.Size(75, 23);
            f_btnRemove.TabIndex = 1;
            f_btnRemove.Text = "remove";
            f_btnRemove.UseVisualStyleBackColor = true;
            f_btnRemove.Click += f_btnRemove_Click;
            // 
            // btnPickNorthLocation
            // 
            btnPickNorthLocation.Location = new System.Drawing.Point(569, 96);
            btnPickNorthLocation.Name = "btnPickNorthLocation";
            btnPickNorthLocation.Size = new System.Drawing.Size(35, 23);
            btnPickNorthLocation.TabIndex = 1;
            btnPickNorthLocation.Text = "⊕";
            btnPickNorthLocation.UseVisualStyleBackColor = true;
            btnPickNorthLocation.Click += btnPickNorthLocation_Click;
            // 
            // btnPickVpLocation
            // 
            btnPickVpLocation.Location = new System.Drawing.Point(569, 66);
            btnPickVpLocation.Name = "btnPickVpLocation";
            btnPickVpLocation.Size = new System.Drawing.Size(35, 23);
            btnPickVpLocation.TabIndex = 1;
            btnPickVpLocation.Text = "⊕";
            btnPickVpLocation.UseVisualStyleBackColor = true;
            btnPickVpLocation.Click += btnPickVpLocation_Click;
            // 
            // f_btnAdd
            // 
            f_btnAdd.Location = new System.Drawing.Point(53, 257);
            f_btnAdd.Name = "f_btnAdd";
            f_btnAdd.Size = new System.Drawing.Size(75, 23);
            f_btnAdd.TabIndex = 1;
            f_btnAdd.Text = "add";
            f_btnAdd.UseVisualStyleBackColor = true;
            f_btnAdd.Click += f_btnAdd_Click;
            // 
            // lstFormatos
            // 
            lstFormatos.FormattingEnabled = true;
            lstFormatos.ItemHeight = 17;
            lstFormatos.Location = new System.Drawing.Point(32, 37);
            lstFormatos.Name = "lstFormatos";
            lstFormatos.Size = new System.Drawing.Size(128, 157);
            lstFormatos.TabIndex = 0;
            lstFormatos.SelectedIndexChanged += lstFormatos_SelectedIndexChanged;
            // 
            // tabPageRelatorios
            // 
            tabPageRelatorios.Controls.Add(lblColFormat);
            tabPageRelatorios.Controls.Add(lblColLabel);
            tabPageRelatorios.Controls.Add(lblColDataType);
            tabPageRelatorios.Controls.Add(lblColName);
            tabPageRelatorios.Controls.Add(r_txtFilter);
            tabPageRelatorios.Controls.Add(r_groupBox1);
            tabPageRelatorios.Controls.Add(nudStartLine);
            tabPageRelatorios.Controls.Add(r_label6);
            tabPageRelatorios.Controls.Add(r_label4);
            tabPageRelatorios.Controls.Add(r_label8);
            tabPageRelatorios.Controls.Add(r_label7);
            tabPageRelatorios.Controls.Add(r_label2);
            tabPageRelatorios.Controls.Add(r_label5);
            tabPageRelatorios.Controls.Add(r_label3);
            tabPageRelatorios.Controls.Add(txtTemplate);
            tabPageRelatorios.Controls.Add(r_btnDown);
            tabPageRelatorios.Controls.Add(r_btnUp);
            tabPageRelatorios.Controls.Add(btnBrowse);
            tabPageRelatorios.Controls.Add(btnPreview);
            tabPageRelatorios.Controls.Add(r_btnRemove);
            tabPageRelatorios.Controls.Add(r_btnAdd);
            tabPageRelatorios.Controls.Add(cmbReport);
            tabPageRelatorios.Controls.Add(r_lvUsing);
            tabPageRelatorios.Controls.Add(r_lvAvailable);
            tabPageRelatorios.Location = new System.Drawing.Point(4, 26);
            tabPageRelatorios.Name = "tabPageRelatorios";
            tabPageRelatorios.Padding = new System.Windows.Forms.Padding(3);
            tabPageRelatorios.Size = new System.Drawing.Size(1068, 584);
            tabPageRelatorios.TabIndex = 0;
            tabPageRelatorios.Text = "Relatórios";
            tabPageRelatorios.UseVisualStyleBackColor = true;
            // 
            // lblColFormat
            // 
            lblColFormat.AutoSize = true;
            lblColFormat.Location = new System.Drawing.Point(768, 457);
            lblColFormat.Name = "lblColFormat";
            lblColFormat.Size = new System.Drawing.Size(0, 19);
            lblColFormat.TabIndex = 10;
            // 
            // lblColLabel
            // 
            lblColLabel.AutoSize = true;
            lblColLabel.Location = new System.Drawing.Point(768, 429);
            lblColLabel.Name = "lblColLabel";
            lblColLabel.Size = new System.Drawing.Size(0, 19);
            lblColLabel.TabIndex = 10;
            // 
            // lblColDataType
            // 
            lblColDataType.AutoSize = true;
            lblColDataType.Location = new System.Drawing.Point(768, 403);
            lblColDataType.Name = "lblColDataType";
            lblColDataType.Size = new System.Drawing.Size(0, 19);
            lblColDataType.TabIndex = 10;
            // 
            // lblColName
            // 
            lblColName.AutoSize = true;
            lblColName.Location = new System.Drawing.Point(768, 379);
            lblColName.Name = "lblColName";
            lblColName.Size = new System.Drawing.Size(0, 19);
            lblColName.TabIndex = 10;
            // 
            // r_txtFilter
            // 
            r_txtFilter.Location = new System.Drawing.Point(114, 59);
            r_txtFilter.Name = "r_txtFilter";
            r_txtFilter.Size = new System.Drawing.Size(100, 25);
            r_txtFilter.TabIndex = 9;
            r_txtFilter.TextChanged += r_txtFilter_TextChanged;
            r_txtFilter.KeyDown += r_txtFilter_KeyDown;
            // 
            // r_groupBox1
            // 
            r_groupBox1.Controls.Add(r_radioButton1);
            r_groupBox1.Controls.Add(r_radioButton4);
            r_groupBox1.Controls.Add(btnAddCol);
            r_groupBox1.Controls.Add(r_radioButton3);
            r_groupBox1.Controls.Add(txtCustomCol);
            r_groupBox1.Controls.Add(r_radioButton2);
            r_groupBox1.Controls.Add(r_label1);
            r_groupBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            r_groupBox1.Location = new System.Drawing.Point(768, 144);
            r_groupBox1.Name = "r_groupBox1";
            r_groupBox1.Size = new System.Drawing.Size(239, 228);
            r_groupBox1.TabIndex = 8;
            r_groupBox1.TabStop = false;
            r_groupBox1.Text = "Adicionar coluna";
            // 
            // r_radioButton1
            // 
            r_radioButton1.AutoSize = true;
            r_radioButton1.Checked = true;
            r_radioButton1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            r_radioButton1.Location = new System.Drawing.Point(46, 39);
            r_radioButton1.Name = "r_radioButton1";
            r_radioButton1.Size = new System.Drawing.Size(91, 19);
            r_radioButton1.TabIndex = 7;
            r_radioButton1.TabStop = true;
            r_radioButton1.Text = "Placeholder";
            r_radioButton1.UseVisualStyleBackColor = true;
            // 
            // r_radioButton4
            // 
            r_radioButton4.AutoSize = true;
            r_radioButton4.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            r_radioButton4.Location = new System.Drawing.Point(46, 64);
            r_radioButton4.Name = "r_radioButton4";
            r_radioButton4.Size = new System.Drawing.Size(127, 19);
            r_radioButton4.TabIndex = 7;
            r_radioButton4.Text = "Propriedade linear";
            r_radioButton4.UseVisualStyleBackColor = true;
            // 
            // btnAddCol
            // 
            btnAddCol.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            btnAddCol.Location = new System.Drawing.Point(44, 185);
            btnAddCol.Name = "btnAddCol";
            btnAddCol.Size = new System.Drawing.Size(156, 26);
            btnAddCol.TabIndex = 3;
            btnAddCol.Text = "+";
            btnAddCol.UseVisualStyleBackColor = true;
            btnAddCol.Click += btnAddCol_Click;
            // 
            // r_radioButton3
            // 
            r_radioButton3.AutoSize = true;
            r_radioButton3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            r_radioButton3.Location = new System.Drawing.Point(46, 114);
            r_radioButton3.Name = "r_radioButton3";
            r_radioButton3.Size = new System.Drawing.Size(59, 19);
            r_radioButton3.TabIndex = 7;
            r_radioButton3.Text = "XData";
            r_radioButton3.UseVisualStyleBackColor = true;
            // 
            // txtCustomCol
            // 
            txtCustomCol.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            txtCustomCol.Location = new System.Drawing.Point(100, 155);
            txtCustomCol.Name = "txtCustomCol";
            txtCustomCol.Size = new System.Drawing.Size(100, 21);
            txtCustomCol.TabIndex = 4;
            // 
            // r_radioButton2
            // 
            r_radioButton2.AutoSize = true;
            r_radioButton2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            r_radioButton2.Location = new System.Drawing.Point(46, 89);
            r_radioButton2.Name = "r_radioButton2";
            r_radioButton2.Size = new System.Drawing.Size(66, 19);
            r_radioButton2.TabIndex = 7;
            r_radioButton2.Text = "Atributo";
            r_radioButton2.UseVisualStyleBackColor = true;
            // 
            // r_label1
            // 
            r_label1.AutoSize = true;
            r_label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            r_label1.Location = new System.Drawing.Point(41, 155);
            r_label1.Name = "r_label1";
            r_label1.Size = new System.Drawing.Size(44, 15);
            r_label1.TabIndex = 5;
            r_label1.Text = "Nome:";
            // 
            // nudStartLine
            // 
            nudStartLine.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            nudStartLine.Location = new System.Drawing.Point(768, 106);
            nudStartLine.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            nudStartLine.Name = "nudStartLine";
            nudStartLine.Size = new System.Drawing.Size(120, 21);
            nudStartLine.TabIndex = 6;
            nudStartLine.Value = new decimal(new int[] { 2, 0, 0, 0 });
            nudStartLine.ValueChanged += nudStartLine_ValueChanged;
            // 
            // r_label6
            // 
            r_label6.AutoSize = true;
            r_label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            r_label6.Location = new System.Drawing.Point(55, 57);
            r_label6.Name = "r_label6";
            r_label6.Size = new System.Drawing.Size(34, 15);
            r_label6.TabIndex = 5;
            r_label6.Text = "Filter";
            // 
            // r_label4
            // 
            r_label4.AutoSize = true;
            r_label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            r_label4.Location = new System.Drawing.Point(55, 33);
            r_label4.Name = "r_label4";
            r_label4.Size = new System.Drawing.Size(44, 15);
            r_label4.TabIndex = 5;
            r_label4.Text = "Report";
            // 
            // r_label8
            // 
            r_label8.AutoSize = true;
            r_label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            r_label8.Location = new System.Drawing.Point(481, 83);
            r_label8.Name = "r_label8";
            r_label8.Size = new System.Drawing.Size(125, 15);
            r_label8.TabIndex = 5;
            r_label8.Text = "Colunas aplicadas";
            // 
            // r_label7
            // 
            r_label7.AutoSize = true;
            r_label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            r_label7.Location = new System.Drawing.Point(55, 83);
            r_label7.Name = "r_label7";
            r_label7.Size = new System.Drawing.Size(135, 15);
            r_label7.TabIndex = 5;
            r_label7.Text = "Colunas disponíveis";
            // 
            // r_label2
            // 
            r_label2.AutoSize = true;
            r_label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            r_label2.Location = new System.Drawing.Point(765, 85);
            r_label2.Name = "r_label2";
            r_label2.Size = new System.Drawing.Size(244, 15);
            r_label2.TabIndex = 5;
            r_label2.Text = "Início dados na linha (excluindo cabeçario):";
            // 
            // r_label5
            // 
            r_label5.AutoSize = true;
            r_label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            r_label5.Location = new System.Drawing.Point(55, 475);
            r_label5.Name = "r_label5";
            r_label5.Size = new System.Drawing.Size(624, 15);
            r_label5.TabIndex = 5;
            r_label5.Text = "Obs. Mesmo que não selecionadas, todas informações seráo adicionadas aos relatórios nas colunas excedentes";
            // 
            // r_label3
            // 
            r_label3.AutoSize = true;
            r_label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            r_label3.Location = new System.Drawing.Point(28, 519);
            r_label3.Name = "r_label3";
            r_label3.Size = new System.Drawing.Size(125, 15);
            r_label3.TabIndex = 5;
            r_label3.Text = "Arquivo modelo Excel";
            // 
            // txtTemplate
            // 
            txtTemplate.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            txtTemplate.Location = new System.Drawing.Point(195, 516);
            txtTemplate.Name = "txtTemplate";
            txtTemplate.Size = new System.Drawing.Size(501, 21);
            txtTemplate.TabIndex = 4;
            txtTemplate.TextChanged += txtTemplate_TextChanged;
            // 
            // r_btnDown
            // 
            r_btnDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            r_btnDown.Location = new System.Drawing.Point(720, 203);
            r_btnDown.Name = "r_btnDown";
            r_btnDown.Size = new System.Drawing.Size(31, 23);
            r_btnDown.TabIndex = 3;
            r_btnDown.Text = "↓";
            r_btnDown.UseVisualStyleBackColor = true;
            r_btnDown.Click += r_btnDown_Click;
            // 
            // r_btnUp
            // 
            r_btnUp.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            r_btnUp.Location = new System.Drawing.Point(720, 174);
            r_btnUp.Name = "r_btnUp";
            r_btnUp.Size = new System.Drawing.Size(31, 23);
            r_btnUp.TabIndex = 3;
            r_btnUp.Text = "↑";
            r_btnUp.UseVisualStyleBackColor = true;
            r_btnUp.Click += r_btnUp_Click;
            // 
            // btnBrowse
            // 
            btnBrowse.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            btnBrowse.Location = new System.Drawing.Point(720, 516);
            btnBrowse.Name = "btnBrowse";
            btnBrowse.Size = new System.Drawing.Size(75, 23);
            btnBrowse.TabIndex = 3;
            btnBrowse.Text = "...";
            btnBrowse.UseVisualStyleBackColor = true;
            btnBrowse.Click += btnBrowse_Click;
            // 
            // btnPreview
            // 
            btnPreview.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            btnPreview.Location = new System.Drawing.Point(820, 514);
            btnPreview.Name = "btnPreview";
            btnPreview.Size = new System.Drawing.Size(119, 26);
            btnPreview.TabIndex = 3;
            btnPreview.Text = "Testar no Excel";
            btnPreview.UseVisualStyleBackColor = true;
            btnPreview.Click += btnPreview_Click;
            // 
            // r_btnRemove
            // 
            r_btnRemove.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            r_btnRemove.Location = new System.Drawing.Point(438, 203);
            r_btnRemove.Name = "r_btnRemove";
            r_btnRemove.Size = new System.Drawing.Size(30, 23);
            r_btnRemove.TabIndex = 3;
            r_btnRemove.Text = "←";
            r_btnRemove.UseVisualStyleBackColor = true;
            r_btnRemove.Click += r_btnRemove_Click;
            // 
            // r_btnAdd
            // 
            r_btnAdd.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            r_btnAdd.Location = new System.Drawing.Point(438, 174);
            r_btnAdd.Name = "r_btnAdd";
            r_btnAdd.Size = new System.Drawing.Size(30, 23);
            r_btnAdd.TabIndex = 3;
            r_btnAdd.Text = "→";
            r_btnAdd.UseVisualStyleBackColor = true;
            r_btnAdd.Click += r_btnAdd_Click;
            // 
            // cmbReport
            // 
            cmbReport.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            cmbReport.FormattingEnabled = true;
            cmbReport.Location = new System.Drawing.Point(114, 30);
            cmbReport.Name = "cmbReport";
            cmbReport.Size = new System.Drawing.Size(306, 23);
            cmbReport.TabIndex = 1;
            cmbReport.SelectedIndexChanged += cmbReport_SelectedIndexChanged;
            // 
            // r_lvUsing
            // 
            r_lvUsing.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { colLetter, r_colName });
            r_lvUsing.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            r_lvUsing.FullRowSelect = true;
            r_lvUsing.HideSelection = false;
            r_lvUsing.Location = new System.Drawing.Point(484, 106);
            r_lvUsing.MultiSelect = false;
            r_lvUsing.Name = "r_lvUsing";
            r_lvUsing.Size = new System.Drawing.Size(230, 356);
            r_lvUsing.TabIndex = 0;
            r_lvUsing.UseCompatibleStateImageBehavior = false;
            r_lvUsing.View = System.Windows.Forms.View.Details;
            // 
            // colLetter
            // 
            colLetter.Text = "";
            colLetter.Width = 35;
            // 
            // r_colName
            // 
            r_colName.Text = "";
            r_colName.Width = 100;
            // 
            // r_lvAvailable
            // 
            r_lvAvailable.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            r_lvAvailable.FullRowSelect = true;
            r_lvAvailable.HideSelection = false;
            r_lvAvailable.Location = new System.Drawing.Point(58, 106);
            r_lvAvailable.MultiSelect = false;
            r_lvAvailable.Name = "r_lvAvailable";
            r_lvAvailable.Size = new System.Drawing.Size(362, 356);
            r_lvAvailable.TabIndex = 0;
            r_lvAvailable.UseCompatibleStateImageBehavior = false;
            r_lvAvailable.View = System.Windows.Forms.View.List;
            r_lvAvailable.SelectedIndexChanged += lvAvailable_SelectedIndexChanged;
            // 
            // tabPagePropertySets
            // 
            tabPagePropertySets.Controls.Add(btnInstallPSets);
            tabPagePropertySets.Controls.Add(btnPsetsFromDwg);
            tabPagePropertySets.Controls.Add(btnOpenPsetManager);
            tabPagePropertySets.Controls.Add(txtPsetFilter);
            tabPagePropertySets.Controls.Add(label1);
            tabPagePropertySets.Controls.Add(label2);
            tabPagePropertySets.Controls.Add(label3);
            tabPagePropertySets.Controls.Add(btnRemove);
            tabPagePropertySets.Controls.Add(btnAdd);
            tabPagePropertySets.Controls.Add(lvPsetType);
            tabPagePropertySets.Controls.Add(btnPsetTypeAdd);
            tabPagePropertySets.Controls.Add(btnPsetTypeRemove);
            tabPagePropertySets.Controls.Add(lblPsetName);
            tabPagePropertySets.Controls.Add(txtPsetName);
            tabPagePropertySets.Controls.Add(lblPsetDescription);
            tabPagePropertySets.Controls.Add(txtPsetDescription);
            tabPagePropertySets.Controls.Add(lvAvailable);
            tabPagePropertySets.Controls.Add(dgvProperties);
            tabPagePropertySets.Controls.Add(btnPsetDown);
            tabPagePropertySets.Controls.Add(btnPsetUp);
            tabPagePropertySets.Location = new System.Drawing.Point(4, 26);
            tabPagePropertySets.Name = "tabPagePropertySets";
            tabPagePropertySets.Padding = new System.Windows.Forms.Padding(3);
            tabPagePropertySets.Size = new System.Drawing.Size(1068, 584);
            tabPagePropertySets.TabIndex = 0;
            tabPagePropertySets.Text = "Property Sets";
            tabPagePropertySets.UseVisualStyleBackColor = true;
            // 
            // btnInstallPSets
            // 
            btnInstallPSets.Location = new System.Drawing.Point(451, 426);
            btnInstallPSets.Name = "btnInstallPSets";
            btnInstallPSets.Size = new System.Drawing.Size(98, 54);
            btnInstallPSets.TabIndex = 18;
            btnInstallPSets.Text = "Aplicar em dwg";
            btnInstallPSets.UseVisualStyleBackColor = true;
            btnInstallPSets.Click += btnInstallPSets_Click;
            // 
            // btnPsetsFromDwg
            // 
            btnPsetsFromDwg.Location = new System.Drawing.Point(681, 426);
            btnPsetsFromDwg.Name = "btnPsetsFromDwg";
            btnPsetsFromDwg.Size = new System.Drawing.Size(120, 54);
            btnPsetsFromDwg.TabIndex = 33;
            btnPsetsFromDwg.Text = "Trazer do dwg";
            btnPsetsFromDwg.UseVisualStyleBackColor = true;
            btnPsetsFromDwg.Click += btnPsetsFromDwg_Click;
            // 
            // btnOpenPsetManager
            // 
            btnOpenPsetManager.Location = new System.Drawing.Point(555, 426);
            btnOpenPsetManager.Name = "btnOpenPsetManager";
            btnOpenPsetManager.Size = new System.Drawing.Size(120, 54);
            btnOpenPsetManager.TabIndex = 32;
            btnOpenPsetManager.Text = "Pset Manager...";
            btnOpenPsetManager.UseVisualStyleBackColor = true;
            btnOpenPsetManager.Click += btnOpenPsetManager_Click;
            // 
            // txtPsetFilter
            // 
            txtPsetFilter.Location = new System.Drawing.Point(82, 195);
            txtPsetFilter.Name = "txtPsetFilter";
            txtPsetFilter.Size = new System.Drawing.Size(100, 25);
            txtPsetFilter.TabIndex = 17;
            txtPsetFilter.TextChanged += txtPsetFilter_TextChanged_1;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label1.Location = new System.Drawing.Point(23, 193);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(34, 15);
            label1.TabIndex = 14;
            label1.Text = "Filter";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label2.Location = new System.Drawing.Point(23, 28);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(44, 15);
            label2.TabIndex = 15;
            label2.Text = "Report";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            label3.Location = new System.Drawing.Point(23, 219);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(135, 15);
            label3.TabIndex = 16;
            label3.Text = "Colunas disponíveis";
            // 
            // btnRemove
            // 
            btnRemove.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            btnRemove.Location = new System.Drawing.Point(406, 362);
            btnRemove.Name = "btnRemove";
            btnRemove.Size = new System.Drawing.Size(30, 23);
            btnRemove.TabIndex = 12;
            btnRemove.Text = "←";
            btnRemove.UseVisualStyleBackColor = true;
            btnRemove.Click += btnPsetRemove_Click;
            // 
            // btnAdd
            // 
            btnAdd.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            btnAdd.Location = new System.Drawing.Point(406, 333);
            btnAdd.Name = "btnAdd";
            btnAdd.Size = new System.Drawing.Size(30, 23);
            btnAdd.TabIndex = 13;
            btnAdd.Text = "→";
            btnAdd.UseVisualStyleBackColor = true;
            btnAdd.Click += btnPsetAdd_Click;
            // 
            // lvPsetType
            // 
            lvPsetType.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { colPsetType });
            lvPsetType.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lvPsetType.FullRowSelect = true;
            lvPsetType.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            lvPsetType.HideSelection = false;
            lvPsetType.Location = new System.Drawing.Point(82, 25);
            lvPsetType.MultiSelect = false;
            lvPsetType.Name = "lvPsetType";
            lvPsetType.Size = new System.Drawing.Size(306, 165);
            lvPsetType.TabIndex = 11;
            lvPsetType.UseCompatibleStateImageBehavior = false;
            lvPsetType.View = System.Windows.Forms.View.Details;
            lvPsetType.SelectedIndexChanged += lvPsetType_SelectedIndexChanged;
            // 
            // colPsetType
            // 
            colPsetType.Text = "";
            colPsetType.Width = 300;
            // 
            // btnPsetTypeAdd
            // 
            btnPsetTypeAdd.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            btnPsetTypeAdd.Location = new System.Drawing.Point(394, 25);
            btnPsetTypeAdd.Name = "btnPsetTypeAdd";
            btnPsetTypeAdd.Size = new System.Drawing.Size(30, 30);
            btnPsetTypeAdd.TabIndex = 30;
            btnPsetTypeAdd.Text = "+";
            btnPsetTypeAdd.UseVisualStyleBackColor = true;
            btnPsetTypeAdd.Click += btnPsetTypeAdd_Click;
            // 
            // btnPsetTypeRemove
            // 
            btnPsetTypeRemove.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            btnPsetTypeRemove.Location = new System.Drawing.Point(394, 60);
            btnPsetTypeRemove.Name = "btnPsetTypeRemove";
            btnPsetTypeRemove.Size = new System.Drawing.Size(30, 30);
            btnPsetTypeRemove.TabIndex = 31;
            btnPsetTypeRemove.Text = "−";
            btnPsetTypeRemove.UseVisualStyleBackColor = true;
            btnPsetTypeRemove.Click += btnPsetTypeRemove_Click;
            // 
            // lblPsetName
            // 
            lblPsetName.AutoSize = true;
            lblPsetName.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblPsetName.Location = new System.Drawing.Point(455, 13);
            lblPsetName.Name = "lblPsetName";
            lblPsetName.Size = new System.Drawing.Size(73, 15);
            lblPsetName.TabIndex = 19;
            lblPsetName.Text = "PSet Name:";
            // 
            // txtPsetName
            // 
            txtPsetName.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            txtPsetName.Location = new System.Drawing.Point(540, 10);
            txtPsetName.Name = "txtPsetName";
            txtPsetName.Size = new System.Drawing.Size(475, 21);
            txtPsetName.TabIndex = 20;
            txtPsetName.TextChanged += txtPsetName_TextChanged;
            // 
            // lblPsetDescription
            // 
            lblPsetDescription.AutoSize = true;
            lblPsetDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblPsetDescription.Location = new System.Drawing.Point(455, 43);
            lblPsetDescription.Name = "lblPsetDescription";
            lblPsetDescription.Size = new System.Drawing.Size(72, 15);
            lblPsetDescription.TabIndex = 21;
            lblPsetDescription.Text = "Description:";
            // 
            // txtPsetDescription
            // 
            txtPsetDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            txtPsetDescription.Location = new System.Drawing.Point(540, 40);
            txtPsetDescription.Name = "txtPsetDescription";
            txtPsetDescription.Size = new System.Drawing.Size(475, 21);
            txtPsetDescription.TabIndex = 22;
            txtPsetDescription.TextChanged += txtPsetDescription_TextChanged;
            // 
            // lvAvailable
            // 
            lvAvailable.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lvAvailable.FullRowSelect = true;
            lvAvailable.HideSelection = false;
            lvAvailable.Location = new System.Drawing.Point(26, 242);
            lvAvailable.MultiSelect = false;
            lvAvailable.Name = "lvAvailable";
            lvAvailable.Size = new System.Drawing.Size(362, 290);
            lvAvailable.TabIndex = 10;
            lvAvailable.UseCompatibleStateImageBehavior = false;
            lvAvailable.View = System.Windows.Forms.View.List;
            // 
            // dgvProperties
            // 
            dgvProperties.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dgvProperties.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { colVar, pS_colName, colType, colDefault });
            dgvProperties.Location = new System.Drawing.Point(451, 101);
            dgvProperties.Name = "dgvProperties";
            dgvProperties.RowHeadersWidth = 51;
            dgvProperties.RowTemplate.Height = 24;
            dgvProperties.Size = new System.Drawing.Size(564, 294);
            dgvProperties.TabIndex = 2;
            dgvProperties.CellValueChanged += pS_dgv_CellValueChanged;
            dgvProperties.RowPrePaint += dgv_RowPrePaint;
            dgvProperties.UserAddedRow += DgvProperties_UserAddedRow;
            // 
            // colVar
            // 
            colVar.HeaderText = "Var";
            colVar.MinimumWidth = 6;
            colVar.Name = "colVar";
            colVar.Width = 125;
            // 
            // pS_colName
            // 
            pS_colName.HeaderText = "Name";
            pS_colName.MinimumWidth = 6;
            pS_colName.Name = "pS_colName";
            pS_colName.Width = 125;
            // 
            // colType
            // 
            colType.HeaderText = "Type";
            colType.MinimumWidth = 6;
            colType.Name = "colType";
            colType.Width = 125;
            // 
            // colDefault
            // 
            colDefault.HeaderText = "Default";
            colDefault.MinimumWidth = 6;
            colDefault.Name = "colDefault";
            colDefault.Width = 125;
            // 
            // btnPsetDown
            // 
            btnPsetDown.Location = new System.Drawing.Point(1021, 208);
            btnPsetDown.Name = "btnPsetDown";
            btnPsetDown.Size = new System.Drawing.Size(28, 23);
            btnPsetDown.TabIndex = 1;
            btnPsetDown.Text = "↓";
            btnPsetDown.UseVisualStyleBackColor = true;
            btnPsetDown.Click += btnPsetDown_Click;
            // 
            // btnPsetUp
            // 
            btnPsetUp.Location = new System.Drawing.Point(1021, 179);
            btnPsetUp.Name = "btnPsetUp";
            btnPsetUp.Size = new System.Drawing.Size(28, 23);
            btnPsetUp.TabIndex = 1;
            btnPsetUp.Text = "↑";
            btnPsetUp.UseVisualStyleBackColor = true;
            btnPsetUp.Click += btnPsetUp_Click;
            // 
            // tabPageRawJson
            // 
            tabPageRawJson.Controls.Add(splitRawJson);
            tabPageRawJson.Controls.Add(pnlRawJsonTop);
            tabPageRawJson.Location = new System.Drawing.Point(4, 26);
            tabPageRawJson.Name = "tabPageRawJson";
            tabPageRawJson.Padding = new System.Windows.Forms.Padding(3);
            tabPageRawJson.Size = new System.Drawing.Size(1068, 584);
            tabPageRawJson.TabIndex = 1;
            tabPageRawJson.Text = "Raw JSON";
            tabPageRawJson.UseVisualStyleBackColor = true;
            // 
            // splitRawJson
            // 
            splitRawJson.Dock = System.Windows.Forms.DockStyle.Fill;
            splitRawJson.Location = new System.Drawing.Point(3, 39);
            splitRawJson.Name = "splitRawJson";
            // 
            // splitRawJson.Panel1
            // 
            splitRawJson.Panel1.Controls.Add(txtRawJson);
            // 
            // splitRawJson.Panel2
            // 
            splitRawJson.Panel2.Controls.Add(jsonTreeEditor);
            splitRawJson.Size = new System.Drawing.Size(1062, 542);
            splitRawJson.SplitterDistance = 529;
            splitRawJson.TabIndex = 0;
            // 
            // txtRawJson
            // 
            txtRawJson.AcceptsReturn = true;
            txtRawJson.AcceptsTab = true;
            txtRawJson.Dock = System.Windows.Forms.DockStyle.Fill;
            txtRawJson.Font = new System.Drawing.Font("Consolas", 9F);
            txtRawJson.HideSelection = false;
            txtRawJson.Location = new System.Drawing.Point(0, 0);
            txtRawJson.Multiline = true;
            txtRawJson.Name = "txtRawJson";
            txtRawJson.ReadOnly = true;
            txtRawJson.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            txtRawJson.Size = new System.Drawing.Size(529, 542);
            txtRawJson.TabIndex = 0;
            txtRawJson.WordWrap = false;
            txtRawJson.TextChanged += txtRawJson_TextChanged;
            txtRawJson.Leave += txtRawJson_Leave;
            // 
            // jsonTreeEditor
            // 
            jsonTreeEditor.BackColor = System.Drawing.Color.FromArgb(245, 246, 247);
            jsonTreeEditor.Dock = System.Windows.Forms.DockStyle.Fill;
            jsonTreeEditor.Font = new System.Drawing.Font("Segoe UI", 9.5F);
            jsonTreeEditor.Location = new System.Drawing.Point(0, 0);
            jsonTreeEditor.Name = "jsonTreeEditor";
            jsonTreeEditor.ReadOnly = true;
            jsonTreeEditor.Size = new System.Drawing.Size(529, 542);
            jsonTreeEditor.TabIndex = 0;
            jsonTreeEditor.JsonChanged += jsonTreeEditor_JsonChanged;
            // 
            // pnlRawJsonTop
            // 
            pnlRawJsonTop.Controls.Add(lblRawJsonStatus);
            pnlRawJsonTop.Controls.Add(btnRawJsonDiff);
            pnlRawJsonTop.Controls.Add(btnRawJsonRefresh);
            pnlRawJsonTop.Controls.Add(chkEnableJsonEdit);
            pnlRawJsonTop.Dock = System.Windows.Forms.DockStyle.Top;
            pnlRawJsonTop.Location = new System.Drawing.Point(3, 3);
            pnlRawJsonTop.Name = "pnlRawJsonTop";
            pnlRawJsonTop.Padding = new System.Windows.Forms.Padding(6);
            pnlRawJsonTop.Size = new System.Drawing.Size(1062, 36);
            pnlRawJsonTop.TabIndex = 1;
            // 
            // lblRawJsonStatus
            // 
            lblRawJsonStatus.AutoSize = true;
            lblRawJsonStatus.ForeColor = System.Drawing.Color.Gray;
            lblRawJsonStatus.Location = new System.Drawing.Point(140, 11);
            lblRawJsonStatus.Name = "lblRawJsonStatus";
            lblRawJsonStatus.Size = new System.Drawing.Size(0, 19);
            lblRawJsonStatus.TabIndex = 0;
            // 
            // btnRawJsonDiff
            // 
            btnRawJsonDiff.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            btnRawJsonDiff.Location = new System.Drawing.Point(966, 6);
            btnRawJsonDiff.Name = "btnRawJsonDiff";
            btnRawJsonDiff.Size = new System.Drawing.Size(90, 24);
            btnRawJsonDiff.TabIndex = 1;
            btnRawJsonDiff.Text = "Show diff";
            btnRawJsonDiff.UseVisualStyleBackColor = true;
            btnRawJsonDiff.Click += btnRawJsonDiff_Click;
            // 
            // btnRawJsonRefresh
            // 
            btnRawJsonRefresh.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            btnRawJsonRefresh.Location = new System.Drawing.Point(870, 6);
            btnRawJsonRefresh.Name = "btnRawJsonRefresh";
            btnRawJsonRefresh.Size = new System.Drawing.Size(90, 24);
            btnRawJsonRefresh.TabIndex = 2;
            btnRawJsonRefresh.Text = "Refresh";
            btnRawJsonRefresh.UseVisualStyleBackColor = true;
            btnRawJsonRefresh.Click += btnRawJsonRefresh_Click;
            // 
            // chkEnableJsonEdit
            // 
            chkEnableJsonEdit.AutoSize = true;
            chkEnableJsonEdit.Location = new System.Drawing.Point(12, 10);
            chkEnableJsonEdit.Name = "chkEnableJsonEdit";
            chkEnableJsonEdit.Size = new System.Drawing.Size(114, 23);
            chkEnableJsonEdit.TabIndex = 3;
            chkEnableJsonEdit.Text = "Enable editing";
            chkEnableJsonEdit.UseVisualStyleBackColor = true;
            chkEnableJsonEdit.CheckedChanged += chkEnableJsonEdit_CheckedChanged;
            // 
            // pnlBottom
            // 
            pnlBottom.Controls.Add(lblStatus);
            pnlBottom.Controls.Add(pnlRight);
            pnlBottom.Controls.Add(pnlLeft);
            pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            pnlBottom.Location = new System.Drawing.Point(0, 614);
            pnlBottom.Name = "pnlBottom";
            pnlBottom.Size = new System.Drawing.Size(1076, 50);
            pnlBottom.TabIndex = 1;
            // 
            // lblStatus
            // 
            lblStatus.BackColor = System.Drawing.SystemColors.Control;
            lblStatus.BorderStyle = System.Windows.Forms.BorderStyle.None;
            lblStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            lblStatus.ForeColor = System.Drawing.Color.Gray;
            lblStatus.Location = new System.Drawing.Point(600, 0);
            lblStatus.Multiline = true;
            lblStatus.Name = "lblStatus";
            lblStatus.ReadOnly = true;
            lblStatus.Size = new System.Drawing.Size(266, 50);
            lblStatus.TabIndex = 2;
            lblStatus.Text = "No file loaded.";
            // 
            // pnlRight
            // 
            pnlRight.Controls.Add(btnApplyToDwg);
            pnlRight.Controls.Add(btnUpdateDwg);
            pnlRight.Dock = System.Windows.Forms.DockStyle.Right;
            pnlRight.Location = new System.Drawing.Point(866, 0);
            pnlRight.Name = "pnlRight";
            pnlRight.Size = new System.Drawing.Size(210, 50);
            pnlRight.TabIndex = 1;
            // 
            // btnApplyToDwg
            // 
            btnApplyToDwg.Dock = System.Windows.Forms.DockStyle.Right;
            btnApplyToDwg.Enabled = false;
            btnApplyToDwg.Location = new System.Drawing.Point(0, 0);
            btnApplyToDwg.Name = "btnApplyToDwg";
            btnApplyToDwg.Size = new System.Drawing.Size(110, 50);
            btnApplyToDwg.TabIndex = 2;
            btnApplyToDwg.Text = "Aplicar local em DWG";
            btnApplyToDwg.Click += btnApplyToDwg_Click;
            // 
            // btnUpdateDwg
            // 
            btnUpdateDwg.Dock = System.Windows.Forms.DockStyle.Right;
            btnUpdateDwg.Location = new System.Drawing.Point(110, 0);
            btnUpdateDwg.Name = "btnUpdateDwg";
            btnUpdateDwg.Size = new System.Drawing.Size(100, 50);
            btnUpdateDwg.TabIndex = 3;
            btnUpdateDwg.Text = "Atualizar DWG";
            btnUpdateDwg.Click += btnUpdateDwg_Click;
            // 
            // pnlLeft
            // 
            pnlLeft.Controls.Add(btnReset);
            pnlLeft.Controls.Add(btnSaveInCloud);
            pnlLeft.Controls.Add(btnSaveAs);
            pnlLeft.Controls.Add(btnSave);
            pnlLeft.Controls.Add(btnNew);
            pnlLeft.Controls.Add(btnOpen);
            pnlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            pnlLeft.Location = new System.Drawing.Point(0, 0);
            pnlLeft.Name = "pnlLeft";
            pnlLeft.Size = new System.Drawing.Size(600, 50);
            pnlLeft.TabIndex = 0;
            // 
            // btnReset
            // 
            btnReset.Dock = System.Windows.Forms.DockStyle.Left;
            btnReset.ForeColor = System.Drawing.Color.DarkRed;
            btnReset.Location = new System.Drawing.Point(500, 0);
            btnReset.Name = "btnReset";
            btnReset.Size = new System.Drawing.Size(100, 50);
            btnReset.TabIndex = 0;
            btnReset.Text = "Resetar";
            btnReset.Click += btnReset_Click;
            // 
            // btnSaveInCloud
            // 
            btnSaveInCloud.Dock = System.Windows.Forms.DockStyle.Left;
            btnSaveInCloud.Location = new System.Drawing.Point(400, 0);
            btnSaveInCloud.Name = "btnSaveInCloud";
            btnSaveInCloud.Size = new System.Drawing.Size(100, 50);
            btnSaveInCloud.TabIndex = 4;
            btnSaveInCloud.Text = "Salvar na nuvem";
            btnSaveInCloud.Click += btnSaveInCloud_Click;
            // 
            // btnSaveAs
            // 
            btnSaveAs.Dock = System.Windows.Forms.DockStyle.Left;
            btnSaveAs.Location = new System.Drawing.Point(300, 0);
            btnSaveAs.Name = "btnSaveAs";
            btnSaveAs.Size = new System.Drawing.Size(100, 50);
            btnSaveAs.TabIndex = 1;
            btnSaveAs.Text = "Salvar como...";
            btnSaveAs.Click += btnSaveAs_Click;
            // 
            // btnSave
            // 
            btnSave.Dock = System.Windows.Forms.DockStyle.Left;
            btnSave.Location = new System.Drawing.Point(200, 0);
            btnSave.Name = "btnSave";
            btnSave.Size = new System.Drawing.Size(100, 50);
            btnSave.TabIndex = 2;
            btnSave.Text = "Salvar";
            btnSave.Click += btnSave_Click;
            // 
            // btnNew
            // 
            btnNew.Dock = System.Windows.Forms.DockStyle.Left;
            btnNew.Location = new System.Drawing.Point(100, 0);
            btnNew.Name = "btnNew";
            btnNew.Size = new System.Drawing.Size(100, 50);
            btnNew.TabIndex = 1;
            btnNew.Text = "Novo";
            btnNew.Click += btnNew_Click;
            // 
            // btnOpen
            // 
            btnOpen.Dock = System.Windows.Forms.DockStyle.Left;
            btnOpen.Location = new System.Drawing.Point(0, 0);
            btnOpen.Name = "btnOpen";
            btnOpen.Size = new System.Drawing.Size(100, 50);
            btnOpen.TabIndex = 0;
            btnOpen.Text = "Abrir...";
            btnOpen.Click += btnOpen_Click;
            // 
            // MainFormSingle
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(1076, 664);
            Controls.Add(tabMain);
            Controls.Add(pnlBottom);
            Font = new System.Drawing.Font("Segoe UI", 9F);
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            MinimumSize = new System.Drawing.Size(900, 600);
            this.Name = "MainFormSingle";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "CapStyle Editor";
            FormClosing += MainFormSingle_FormClosing;
            Load += MainFormSingle_Load;
            tabMain.ResumeLayout(false);
            tabPageInfo.ResumeLayout(false);
            tabPageInfo.PerformLayout();
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            tabPageGeral.ResumeLayout(false);
            panel2.ResumeLayout(false);
            panel2.PerformLayout();
            tabPageVerticalEstilo.ResumeLayout(false);
            tabPageVerticalEstilo.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)vE_dgvAcaoStyles).EndInit();
            tabPageVerticalAtributos.ResumeLayout(false);
            tabPageVerticalAtributos.PerformLayout();
            vA_groupBox1.ResumeLayout(false);
            vA_groupBox1.PerformLayout();
            tabPageLayers.ResumeLayout(false);
            tabPageLayers.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)l_dgv).EndInit();
            tabPageLayerDomains.ResumeLayout(false);
            tabPageLayerDomains.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)lD_dgv).EndInit();
            tabPageFormatos.ResumeLayout(false);
            tabPageFormatos.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)dgvDisciplines).EndInit();
            ((System.ComponentModel.ISupportInitialize)dgvTitleOverrides).EndInit();
            tabPageRelatorios.ResumeLayout(false);
            tabPageRelatorios.PerformLayout();
            r_groupBox1.ResumeLayout(false);
            r_groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)nudStartLine).EndInit();
            tabPagePropertySets.ResumeLayout(false);
            tabPagePropertySets.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)dgvProperties).EndInit();
            tabPageRawJson.ResumeLayout(false);
            splitRawJson.Panel1.ResumeLayout(false);
            splitRawJson.Panel1.PerformLayout();
            splitRawJson.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)splitRawJson).EndInit();
            splitRawJson.ResumeLayout(false);
            pnlRawJsonTop.ResumeLayout(false);
            pnlRawJsonTop.PerformLayout();
            pnlBottom.ResumeLayout(false);
            pnlBottom.PerformLayout();
            pnlRight.ResumeLayout(false);
            pnlLeft.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
