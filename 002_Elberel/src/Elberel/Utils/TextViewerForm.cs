/*
 * Shows a report as read-only monospace text in a resizable window. Copy all puts the text on the
 * clipboard and Save… writes it to a file. The label at the bottom shows whether each action
 * worked or why it failed, and no exception escapes.
 */
using System;
using System.IO;
using System.Windows.Forms;
using ElbeRel.Ui;

namespace ElbeRel.Utils
{
    /// <summary>
    /// Simple text viewer for a command's printed report: a read-only,
    /// selectable, monospace text area with Copy all and Save….
    /// </summary>
    public partial class TextViewerForm : ElbeRelForm
    {
        public TextViewerForm(string title, string content)
        {
            InitializeComponent();
            // An empty or null title falls back to "ElbeRel".
            Text = string.IsNullOrEmpty(title) ? "ElbeRel" : title;
            txtContent.Text = content ?? "";
        }

        private void btnCopy_Click(object sender, EventArgs e)
        {
            try
            {
                // Clipboard.SetText throws on an empty string, so empty content is copied as a
                // single space.
                Clipboard.SetText(txtContent.Text.Length == 0 ? " " : txtContent.Text);
                lblStatus.Text = "Copied to clipboard.";
            }
            catch (Exception ex)
            {
                lblStatus.Text = "Copy failed: " + ex.Message;
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // The window title is offered as the file name.
            using var dlg = new SaveFileDialog
            {
                Filter = "Text files (*.txt)|*.txt|CSV files (*.csv)|*.csv|All files (*.*)|*.*",
                FileName = Text
            };
            if (dlg.ShowDialog(this) != DialogResult.OK) return;
            try
            {
                // The text is written as shown in the box; choosing CSV changes only the file
                // name, not the content.
                File.WriteAllText(dlg.FileName, txtContent.Text);
                lblStatus.Text = "Saved.";
            }
            catch (Exception ex)
            {
                lblStatus.Text = "Save failed: " + ex.Message;
            }
        }

        private void btnClose_Click(object sender, EventArgs e) => Close();
    }
}
