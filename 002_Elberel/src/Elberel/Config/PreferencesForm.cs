/*
 * Shows and edits stored user preferences in a fixed dialog. The constructor builds the controls,
 * then LoadValues reads each key through UserPreferences and maps it onto a control. Save maps the
 * controls back, writes every key and closes with OK. Close writes nothing, while the advice
 * button and the file viewer act at once and report in the status label.
 */
using System;
using System.IO;
using System.Windows.Forms;
using ElbeRel.Core;

namespace ElbeRel.Config
{
    public class PreferencesForm : ElbeRel.Ui.ElbeRelForm
    {
        /// <summary>
        /// These are keys into the UserPreferences store. KeyStatusBar is only written here, never
        /// read, and it gets the same checkbox value as KeyModemacro.
        /// </summary>
        private const string KeyLanguage = "Language";
        private const string KeyStatusBar = "statusbarshow";
        private const string KeyModemacro = "ElbeRel.Modemacro";
        private const string KeyNoUpdateMsg = "do.not.show.update.message";
        private const string KeyPasteAssist = "copynpasteassist";

        private Label lblLanguage;
        private ComboBox cboLanguage;
        private CheckBox chkModemacro;
        private CheckBox chkNoUpdateMsg;
        private CheckBox chkPasteAssist;
        private Label lblDecimal;
        private Button btnAdvice;
        private Button btnViewFile;
        private Label lblFileCap;
        private Label lblFile;
        private Button btnSave;
        private Button btnClose;
        private Label lblStatus;
        private System.ComponentModel.IContainer components = null;

        public PreferencesForm()
        {
            InitializeComponent();
            // This must follow InitializeComponent, because LoadValues fills the controls that it
            // creates.
            LoadValues();
        }

        private void LoadValues()
        {
            cboLanguage.Items.AddRange(new object[] { "Country Profile Language", "Português", "English" });
            var lang = UserPreferences.Read(KeyLanguage, "");
            // A stored "Portuguese" shows as "Português" and "English" shows as itself. An empty,
            // missing or any other stored value falls to the country-profile entry.
            cboLanguage.Text = lang == "Portuguese" ? "Português"
                : lang == "English" ? "English"
                : "Country Profile Language";
            chkModemacro.Checked = ReadBool(KeyModemacro);
            chkNoUpdateMsg.Checked = ReadBool(KeyNoUpdateMsg);
            chkPasteAssist.Checked = ReadBool(KeyPasteAssist);

            string sep = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            // This is information only. Any separator other than "," is reported as point, and
            // nothing here changes it.
            lblDecimal.Text = "Decimal separator (Windows): " + (sep == "," ? "comma" : "point")
                + "   — change via Windows regional settings";
            lblFile.Text = UserPreferences.ConfigPath;
        }

        /// <summary>
        /// A missing or unparseable value reads as false. For example, "True" or "true" read as
        /// true, and "yes" reads as false.
        /// </summary>
        private static bool ReadBool(string key) => bool.TryParse(UserPreferences.Read(key, ""), out bool b) && b;

        private void btnSave_Click(object sender, EventArgs e)
        {
            UserPreferences.Write(KeyStatusBar, chkModemacro.Checked.ToString());
            UserPreferences.Write(KeyModemacro, chkModemacro.Checked.ToString());
            UserPreferences.Write(KeyNoUpdateMsg, chkNoUpdateMsg.Checked.ToString());
            UserPreferences.Write(KeyPasteAssist, chkPasteAssist.Checked.ToString());

            // This is the inverse of the load mapping, so the country-profile entry is stored as
            // an empty string and reloads as that same entry.
            var lang = cboLanguage.Text == "Português" ? "Portuguese"
                : cboLanguage.Text == "English" ? "English"
                : "";
            UserPreferences.Write(KeyLanguage, lang);
            // This is set before Close so that a ShowDialog caller sees OK. The Close button and
            // Escape leave every key unwritten.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btnClose_Click(object sender, EventArgs e) => this.Close();

        private void btnAdvice_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(this, "Re-enable all advice messages?", "User Preferences",
                MessageBoxButtons.YesNo) != DialogResult.Yes)
                return;
            int reset = 0;
            // Sets every key that starts with "advice." (in any case) to "False" and counts them.
            // With no such keys, the label reads "0 advice flag(s) reset."
            foreach (var key in UserPreferences.ReadAll().Keys)
                if (key.StartsWith("advice.", StringComparison.OrdinalIgnoreCase))
                {
                    UserPreferences.Write(key, "False");
                    reset++;
                }
            lblStatus.Text = $"{reset} advice flag(s) reset.";
        }

        private void btnViewFile_Click(object sender, EventArgs e)
        {
            try
            {
                // The path is quoted so that spaces stay one argument. A failure to start goes to
                // the status label instead of propagating.
                System.Diagnostics.Process.Start("notepad.exe", "\"" + UserPreferences.ConfigPath + "\"");
            }
            catch (Exception ex)
            {
                lblStatus.Text = "Open failed: " + ex.Message;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        #region Designer-style layout

        private void InitializeComponent()
        {
            lblLanguage = new Label();
            cboLanguage = new ComboBox();
            chkModemacro = new CheckBox();
            chkNoUpdateMsg = new CheckBox();
            chkPasteAssist = new CheckBox();
            lblDecimal = new Label();
            btnAdvice = new Button();
            btnViewFile = new Button();
            lblFileCap = new Label();
            lblFile = new Label();
            btnSave = new Button();
            btnClose = new Button();
            lblStatus = new Label();

            SuspendLayout();

            lblLanguage.AutoSize = true;
            lblLanguage.Location = new System.Drawing.Point(12, 16);
            lblLanguage.Text = KeyLanguage;

            cboLanguage.Location = new System.Drawing.Point(110, 12);
            cboLanguage.Size = new System.Drawing.Size(220, 23);
            cboLanguage.DropDownStyle = ComboBoxStyle.DropDownList;

            chkModemacro.AutoSize = true;
            chkModemacro.Location = new System.Drawing.Point(12, 48);
            chkModemacro.Text = "Show ElbeRel status bar info (MODEMACRO)";

            chkNoUpdateMsg.AutoSize = true;
            chkNoUpdateMsg.Location = new System.Drawing.Point(12, 74);
            chkNoUpdateMsg.Text = "Do not show the \"ElbeRel was updated\" message";

            chkPasteAssist.AutoSize = true;
            chkPasteAssist.Location = new System.Drawing.Point(12, 100);
            chkPasteAssist.Text = "Copy && paste assist";

            lblDecimal.AutoSize = true;
            lblDecimal.Location = new System.Drawing.Point(12, 132);
            lblDecimal.Text = "Decimal separator: …";

            btnAdvice.Location = new System.Drawing.Point(12, 158);
            btnAdvice.Size = new System.Drawing.Size(200, 28);
            btnAdvice.Text = "Re-enable advice messages";
            btnAdvice.Click += new EventHandler(this.btnAdvice_Click);

            btnViewFile.Location = new System.Drawing.Point(220, 158);
            btnViewFile.Size = new System.Drawing.Size(110, 28);
            btnViewFile.Text = "View config file";
            btnViewFile.Click += new EventHandler(this.btnViewFile_Click);

            lblFileCap.AutoSize = true;
            lblFileCap.Location = new System.Drawing.Point(12, 196);
            lblFileCap.Text = "File:";

            lblFile.Location = new System.Drawing.Point(12, 214);
            lblFile.Size = new System.Drawing.Size(420, 30);
            lblFile.Text = "";

            btnSave.Location = new System.Drawing.Point(228, 250);
            btnSave.Size = new System.Drawing.Size(96, 28);
            btnSave.Text = "Save";
            btnSave.Click += new EventHandler(this.btnSave_Click);

            btnClose.Location = new System.Drawing.Point(330, 250);
            btnClose.Size = new System.Drawing.Size(96, 28);
            btnClose.Text = "Close";
            btnClose.Click += new EventHandler(this.btnClose_Click);

            lblStatus.AutoSize = true;
            lblStatus.Location = new System.Drawing.Point(12, 256);
            lblStatus.Text = "";

            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(438, 288);
            Controls.AddRange(new Control[] {
                lblLanguage, cboLanguage, chkModemacro, chkNoUpdateMsg, chkPasteAssist,
                lblDecimal, btnAdvice, btnViewFile, lblFileCap, lblFile, btnSave, btnClose, lblStatus
            });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Name = "PreferencesForm";
            Text = "User Preferences";
            this.AcceptButton = btnSave;
            this.CancelButton = btnClose;
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
