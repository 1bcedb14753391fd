/*
 * Displays a shortcut table and a status line that the host supplies, and turns button clicks into
 * events without doing any file or path work itself. The host subscribes to the three events and
 * carries out activation, deactivation or opening. It then reports back through SetTable and
 * SetStatus. A click that has no subscriber does nothing.
 */
using ElbeRel.Ui;
using System;
using System.Windows.Forms;

namespace ElbeRel.Config;

/// <summary>
/// ELBEREL PGP panel: shows the shortcut table and raises events to activate or
/// deactivate the support folder's pgp file and to open that file.
/// </summary>
public partial class PgpForm : ElbeRelForm
{
    /// <summary>
    /// Raised with this form as sender and empty args, so a handler can call SetStatus on the
    /// sender to show its outcome.
    /// </summary>
    public event EventHandler? ActivateClicked;
    public event EventHandler? DeactivateClicked;
    public event EventHandler? OpenPgpClicked;

    public PgpForm()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Null becomes empty text; the box uses a fixed-width font without wrapping, so aligned
    /// columns stay aligned.
    /// </summary>
    public void SetTable(string text) => txtTable.Text = text ?? "";
    public void SetStatus(string text) => lblStatus.Text = text ?? "";

    private void btnActivate_Click(object sender, EventArgs e)
    {
        ActivateClicked?.Invoke(this, EventArgs.Empty);
    }

    private void btnDeactivate_Click(object sender, EventArgs e)
    {
        DeactivateClicked?.Invoke(this, EventArgs.Empty);
    }

    private void btnOpenPgp_Click(object sender, EventArgs e)
    {
        OpenPgpClicked?.Invoke(this, EventArgs.Empty);
    }

    private void btnClose_Click(object sender, EventArgs e) => Close();

    private void btnHow_Click(object sender, EventArgs e)
    {
        // Owned by this form so the message stays in front of it; it changes no settings.
        MessageBox.Show(this,
            "How it works: when activated, the ElbeRel Support folder is placed first in " +
            "the CAD support-path sequence, so its pgp file (shortcut definitions) takes " +
            "precedence. When deactivated, the CAD default folder comes first.\r\n\r\n" +
            "Changes take effect on the next CAD session (or run REINIT and tick PGP).",
            "ELBEREL PGP", MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    #region Designer
    private System.ComponentModel.IContainer? components = null;
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null)) { components.Dispose(); }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.txtTable = new System.Windows.Forms.TextBox();
        this.btnActivate = new System.Windows.Forms.Button();
        this.btnDeactivate = new System.Windows.Forms.Button();
        this.btnOpenPgp = new System.Windows.Forms.Button();
        this.btnHow = new System.Windows.Forms.Button();
        this.btnClose = new System.Windows.Forms.Button();
        this.lblStatus = new System.Windows.Forms.Label();
        this.SuspendLayout();

        this.txtTable.Location = new System.Drawing.Point(12, 12);
        this.txtTable.Size = new System.Drawing.Size(440, 380);
        this.txtTable.Multiline = true;
        this.txtTable.ReadOnly = true;
        this.txtTable.ScrollBars = System.Windows.Forms.ScrollBars.Both;
        this.txtTable.WordWrap = false;
        this.txtTable.Font = new System.Drawing.Font("Consolas", 9F);

        this.btnActivate.Location = new System.Drawing.Point(12, 402);
        this.btnActivate.Size = new System.Drawing.Size(104, 30);
        this.btnActivate.Text = "Activate";
        this.btnActivate.Click += new System.EventHandler(this.btnActivate_Click);

        this.btnDeactivate.Location = new System.Drawing.Point(122, 402);
        this.btnDeactivate.Size = new System.Drawing.Size(104, 30);
        this.btnDeactivate.Text = "Deactivate";
        this.btnDeactivate.Click += new System.EventHandler(this.btnDeactivate_Click);

        this.btnOpenPgp.Location = new System.Drawing.Point(232, 402);
        this.btnOpenPgp.Size = new System.Drawing.Size(104, 30);
        this.btnOpenPgp.Text = "Open pgp file";
        this.btnOpenPgp.Click += new System.EventHandler(this.btnOpenPgp_Click);

        this.btnHow.Location = new System.Drawing.Point(342, 402);
        this.btnHow.Size = new System.Drawing.Size(50, 30);
        this.btnHow.Text = "?";
        this.btnHow.Click += new System.EventHandler(this.btnHow_Click);

        this.btnClose.Location = new System.Drawing.Point(398, 402);
        this.btnClose.Size = new System.Drawing.Size(54, 30);
        this.btnClose.Text = "Close";
        this.btnClose.Click += new System.EventHandler(this.btnClose_Click);

        this.lblStatus.AutoSize = true;
        this.lblStatus.Location = new System.Drawing.Point(12, 440);
        this.lblStatus.Text = "";

        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(464, 462);
        this.Controls.AddRange(new System.Windows.Forms.Control[] {
            txtTable, btnActivate, btnDeactivate, btnOpenPgp, btnHow, btnClose, lblStatus });
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.ShowInTaskbar = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Name = "PgpForm";
        this.Text = "ELBEREL PGP";
        this.CancelButton = this.btnClose;
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    private System.Windows.Forms.TextBox txtTable;
    private System.Windows.Forms.Button btnActivate;
    private System.Windows.Forms.Button btnDeactivate;
    private System.Windows.Forms.Button btnOpenPgp;
    private System.Windows.Forms.Button btnHow;
    private System.Windows.Forms.Button btnClose;
    private System.Windows.Forms.Label lblStatus;
    #endregion
}
