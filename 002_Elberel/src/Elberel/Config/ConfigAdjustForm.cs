/*
 * Shows a read-only summary of the settings to be applied and two opt-in boxes, both checked by
 * default. The caller shows it modally and, on OK, reads ApplyCursorSize and ApplyDisplayPaper.
 */
using ElbeRel.Ui;
using System.Windows.Forms;

namespace ElbeRel.Config;

/// <summary>
/// Confirm-then-apply form for the suggested CAD system settings.
/// </summary>
public partial class ConfigAdjustForm : ElbeRelForm
{
    public ConfigAdjustForm()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Read after ShowDialog returns; Close does not dispose a modal form, so the checkbox state
    /// can still be read.
    /// </summary>
    public bool ApplyCursorSize => chkCursorSize.Checked;
    public bool ApplyDisplayPaper => chkDisplayPaper.Checked;

    private void btnOk_Click(object sender, System.EventArgs e)
    {
        DialogResult = System.Windows.Forms.DialogResult.OK;
        Close();
    }

    /// <summary>
    /// Closing a modal form with no DialogResult set yields Cancel, the same result Escape gives
    /// through CancelButton.
    /// </summary>
    private void btnCancel_Click(object sender, System.EventArgs e) => Close();

    #region Designer
    private System.ComponentModel.IContainer? components = null;
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null)) { components.Dispose(); }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.txtInfo = new System.Windows.Forms.TextBox();
        this.chkCursorSize = new System.Windows.Forms.CheckBox();
        this.chkDisplayPaper = new System.Windows.Forms.CheckBox();
        this.btnOk = new System.Windows.Forms.Button();
        this.btnCancel = new System.Windows.Forms.Button();
        this.SuspendLayout();

        this.txtInfo.Location = new System.Drawing.Point(12, 12);
        this.txtInfo.Size = new System.Drawing.Size(440, 190);
        this.txtInfo.Multiline = true;
        this.txtInfo.ReadOnly = true;
        this.txtInfo.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
        this.txtInfo.Text = "Applies the ElbeRel-recommended CAD configuration:\r\n\r\n" +
                            "• Selection: OSMODE 33, AUTOSNAP 33 (no polar/extension tracking), PICKADD 2, PICKBOX 4, PEDITACCEPT 1\r\n" +
                            "• Display: view cube + nav bar off, lineweight + transparency display on, no layer-lock/xref fading\r\n" +
                            "• General: DYNMODE 0, QPMODE -1, PDMODE 3, VISRETAIN 1, EXPERT 5, SAVETIME 10\r\n" +
                            "• Linetypes: LTSCALE 1, MSLTSCALE 0, PSLTSCALE 0, PLINEGEN 1\r\n" +
                            "• Workspace: ribbon + command line + status bar on, menu bar off, UCS icon on\r\n";

        this.chkCursorSize.AutoSize = true;
        this.chkCursorSize.Location = new System.Drawing.Point(12, 212);
        this.chkCursorSize.Text = "Full-screen crosshair cursor (CURSORSIZE 100)";
        this.chkCursorSize.Checked = true;

        this.chkDisplayPaper.AutoSize = true;
        this.chkDisplayPaper.Location = new System.Drawing.Point(12, 236);
        this.chkDisplayPaper.Text = "Hide layout paper background / shadow / margins";
        this.chkDisplayPaper.Checked = true;

        this.btnOk.Location = new System.Drawing.Point(256, 268);
        this.btnOk.Size = new System.Drawing.Size(96, 28);
        this.btnOk.Text = "Apply";
        this.btnOk.Click += new System.EventHandler(this.btnOk_Click);

        this.btnCancel.Location = new System.Drawing.Point(358, 268);
        this.btnCancel.Size = new System.Drawing.Size(96, 28);
        this.btnCancel.Text = "Cancel";
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);

        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(464, 306);
        this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.txtInfo, this.chkCursorSize, this.chkDisplayPaper, this.btnOk, this.btnCancel });
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.ShowInTaskbar = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Name = "ConfigAdjustForm";
        this.Text = "Suggested CAD configuration";
        this.AcceptButton = this.btnOk;
        this.CancelButton = this.btnCancel;
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    private System.Windows.Forms.TextBox txtInfo;
    private System.Windows.Forms.CheckBox chkCursorSize;
    private System.Windows.Forms.CheckBox chkDisplayPaper;
    private System.Windows.Forms.Button btnOk;
    private System.Windows.Forms.Button btnCancel;
    #endregion
}
