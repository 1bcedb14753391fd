/*
 * Lets the user narrow profiles by region, pick one, see its driving side and menu group, and set
 * the library folder and download options. Activation and downloading are done by whoever handles
 * ActivateClicked and DownloadClicked, reading SelectedProfile, LibraryFolder and the download
 * flags; SetCurrent and SetStatus feed text back. Selection flows from the filter to Repopulate,
 * then the profile list, then ShowCharacteristics, each step driven by a SelectedIndexChanged
 * handler.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ElbeRel.Core;
using ElbeRel.Core.Profiles;
using ElbeRel.Ui;

namespace ElbeRel.Profiles
{
    /// <summary>
    /// The ElbeRel Profiles dialog: region filter -> profile list -> characteristics -> Activate;
    /// the library target folder; and the CapServer download options (2D signs, Dwg library,
    /// skip files already the same size, sync, set as project folder).
    /// </summary>
    public class CapProfilesForm : ElbeRelForm
    {
        private Label lblFilter; private ComboBox cboFilter;
        private Label lblProfile; private ComboBox cboProfile;
        private Label lblCurrent; private Label lblChar;
        private Button btnActivate;
        private Label lblLibrary; private TextBox txtLibrary; private Button btnBrowse;
        private GroupBox grpItems; private CheckBox chkSigns, chkDwg, chkSkip, chkSync;
        private CheckBox chkSetFolder;
        private Button btnDownload, btnClose; private Label lblStatus;

        public event EventHandler ActivateClicked;
        public event EventHandler DownloadClicked;

        private System.ComponentModel.IContainer components = null;

        public CapProfilesForm()
        {
            InitializeComponent();

            cboFilter.Items.AddRange(new object[]
            {
                "All", "Generic ones", "Africa", "Americas", "Asia", "Europe", "Oceania",
                "Spanish America", "Portuguese Speaker"
            });
            // Handlers are attached before the filter is set below, so that assignment fills the
            // profile list when the dialog opens.
            cboFilter.SelectedIndexChanged += (s, e) => Repopulate();
            cboProfile.SelectedIndexChanged += (s, e) => ShowCharacteristics();

            // The default target is a ElbeRel\library folder under the user's local application
            // data.
            txtLibrary.Text = System.IO.Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "ElbeRel", "library");

            // Selecting "All" raises Repopulate, which selects the first profile and shows its
            // characteristics.
            cboFilter.SelectedItem = "All";

            // Reflect the profile that is already active.
            try
            {
                // The "subprofile" preference wins; when it is unset, "LastUsedProfile" is used,
                // then an empty string. Any failure here is swallowed so the dialog still opens
                // with the first profile selected.
                var active = ProfileCatalog.ByConfigValue(
                    UserPreferences.Read("subprofile",
                        UserPreferences.Read("LastUsedProfile", "")));
                if (active != null) cboProfile.SelectedItem = active.DisplayName;
            }
            catch { }
        }

        private void Repopulate()
        {
            cboProfile.Items.Clear();
            foreach (var p in ProfileCatalog.Filter(cboFilter.Text)) cboProfile.Items.Add(p.DisplayName);
            // An empty list raises no index change, so the text and the characteristics label are
            // cleared by hand.
            if (cboProfile.Items.Count > 0) cboProfile.SelectedIndex = 0;
            else { cboProfile.Text = ""; ShowCharacteristics(); }
        }

        private void ShowCharacteristics()
        {
            var p = SelectedProfile;
            // For example, a left-hand profile with menu group "X" shows "Drives on left   ·
            // menu: X"; without a menu group only the side is shown.
            lblChar.Text = p == null ? ""
                : "Drives on " + (p.DriveLeft ? "left" : "right") +
                  (string.IsNullOrEmpty(p.MenuGroup) ? "" : "   ·   menu: " + p.MenuGroup);
        }

        /// <summary>The selected profile, or null.</summary>
        public CultureProfile SelectedProfile { get { return ProfileCatalog.ByDisplayName(cboProfile.Text); } }

        /// <summary>
        /// Trimmed, so spaces typed around the path are dropped; the result may be empty.
        /// </summary>
        public string LibraryFolder { get { return (txtLibrary.Text ?? "").Trim(); } }

        public bool DownloadSigns { get { return chkSigns.Checked; } }
        public bool DownloadDwg { get { return chkDwg.Checked; } }
        public bool SkipSameSize { get { return chkSkip.Checked; } }
        public bool Sync { get { return chkSync.Checked; } }
        public bool SetProjectFolder { get { return chkSetFolder.Checked; } }

        public void SetStatus(string s) { lblStatus.Text = s ?? ""; }
        /// <summary>
        /// A null name is shown as "—", matching the label's initial text.
        /// </summary>
        public void SetCurrent(string s) { lblCurrent.Text = "Current: " + (s ?? "—"); }

        private void btnBrowse_Click(object s, EventArgs e)
        {
            using (var dlg = new FolderBrowserDialog())
            {
                // The current path is preselected only when it exists; cancelling the browser
                // leaves the text unchanged.
                if (!string.IsNullOrWhiteSpace(txtLibrary.Text) && System.IO.Directory.Exists(txtLibrary.Text))
                    dlg.SelectedPath = txtLibrary.Text;
                if (dlg.ShowDialog() == DialogResult.OK) txtLibrary.Text = dlg.SelectedPath;
            }
        }

        private void btnActivate_Click(object s, EventArgs e)
        {
            if (ActivateClicked != null) ActivateClicked(this, EventArgs.Empty);
        }

        private void btnDownload_Click(object s, EventArgs e)
        {
            if (DownloadClicked != null) DownloadClicked(this, EventArgs.Empty);
        }

        private void btnClose_Click(object s, EventArgs e) { Close(); }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            lblFilter = new Label();
            cboFilter = new ComboBox();
            lblProfile = new Label();
            cboProfile = new ComboBox();
            lblCurrent = new Label();
            lblChar = new Label();
            btnActivate = new Button();
            lblLibrary = new Label();
            txtLibrary = new TextBox();
            btnBrowse = new Button();
            grpItems = new GroupBox();
            chkSigns = new CheckBox();
            chkDwg = new CheckBox();
            chkSkip = new CheckBox();
            chkSync = new CheckBox();
            chkSetFolder = new CheckBox();
            btnDownload = new Button();
            btnClose = new Button();
            lblStatus = new Label();
            grpItems.SuspendLayout();
            SuspendLayout();

            lblFilter.AutoSize = true;
            lblFilter.Location = new Point(12, 15);
            lblFilter.Text = "Region / language:";

            cboFilter.Location = new Point(130, 12);
            cboFilter.Size = new Size(230, 23);
            cboFilter.DropDownStyle = ComboBoxStyle.DropDownList;

            lblProfile.AutoSize = true;
            lblProfile.Location = new Point(12, 45);
            lblProfile.Text = "Profile:";

            cboProfile.Location = new Point(130, 42);
            cboProfile.Size = new Size(230, 23);
            cboProfile.DropDownStyle = ComboBoxStyle.DropDownList;

            lblChar.AutoSize = true;
            lblChar.Location = new Point(130, 70);
            lblChar.ForeColor = Color.DimGray;
            lblChar.Text = "";

            lblCurrent.AutoSize = true;
            lblCurrent.Location = new Point(12, 70);
            lblCurrent.Text = "Current: —";

            btnActivate.Location = new Point(130, 92);
            btnActivate.Size = new Size(120, 28);
            btnActivate.Text = "Activate profile";
            btnActivate.Click += btnActivate_Click;

            lblLibrary.AutoSize = true;
            lblLibrary.Location = new Point(12, 134);
            lblLibrary.Text = "Library folder:";

            txtLibrary.Location = new Point(130, 131);
            txtLibrary.Size = new Size(160, 23);

            btnBrowse.Location = new Point(296, 130);
            btnBrowse.Size = new Size(64, 24);
            btnBrowse.Text = "Browse…";
            btnBrowse.Click += btnBrowse_Click;

            grpItems.Location = new Point(12, 162);
            grpItems.Size = new Size(348, 116);
            grpItems.Text = "Download from CapServer";

            chkSigns.AutoSize = true;
            chkSigns.Location = new Point(12, 22);
            chkSigns.Text = "2D signs";
            chkSigns.Checked = true;

            chkDwg.AutoSize = true;
            chkDwg.Location = new Point(120, 22);
            chkDwg.Text = "Dwg library";

            chkSkip.AutoSize = true;
            chkSkip.Location = new Point(12, 46);
            chkSkip.Text = "Skip files already same size (faster)";
            chkSkip.Checked = true;

            chkSync.AutoSize = true;
            chkSync.Location = new Point(12, 68);
            chkSync.Text = "Sync: delete local files not on the server";

            chkSetFolder.AutoSize = true;
            chkSetFolder.Location = new Point(12, 90);
            chkSetFolder.Text = "Set as the active project's folder";

            grpItems.Controls.AddRange(new Control[] { chkSigns, chkDwg, chkSkip, chkSync, chkSetFolder });

            btnDownload.Location = new Point(130, 286);
            btnDownload.Size = new Size(140, 30);
            btnDownload.Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold);
            btnDownload.Text = "Download libraries";
            btnDownload.Click += btnDownload_Click;

            btnClose.Location = new Point(280, 286);
            btnClose.Size = new Size(80, 30);
            btnClose.Text = "Close";
            btnClose.Click += btnClose_Click;

            lblStatus.AutoSize = true;
            lblStatus.Location = new Point(12, 322);
            lblStatus.ForeColor = Color.DimGray;
            lblStatus.Text = "";

            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(372, 352);
            Controls.AddRange(new Control[] { lblFilter, cboFilter, lblProfile, cboProfile, lblCurrent, lblChar, btnActivate, lblLibrary, txtLibrary, btnBrowse, grpItems, btnDownload, btnClose, lblStatus });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Name = "CapProfilesForm";
            Text = "ElbeRel Profiles";
            CancelButton = btnClose;

            grpItems.ResumeLayout(false);
            grpItems.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
