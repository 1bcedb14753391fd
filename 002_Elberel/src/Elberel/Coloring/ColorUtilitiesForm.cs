/*
 * Collects region-coloring options: a palette from a fixed drop-down list, cycle or random
 * assignment, and a background to avoid. Host code subscribes to ColorClicked and, in the handler,
 * reads SchemeName, UseRandom and Background, then reports through SetStatus. Defaults are the
 * first palette, palette cycle and no background.
 */
using System;
using System.Windows.Forms;
using ElbeRel.Ui;

namespace ElbeRel.Coloring;

/// <summary>
/// Compact palette-driven region coloring: pick a palette, an assignment
/// mode (palette cycle or random) and a background to avoid, then click
/// "Pick &amp; color regions" to start coloring.
/// </summary>
public class ColorUtilitiesForm : ElbeRelForm
{
    public event EventHandler? ColorClicked;

    public ColorUtilitiesForm()
    {
        InitializeComponent();
        cboScheme.Items.Add("Pastel tones");
        cboScheme.Items.Add("Vivid");
        // This must follow the Adds, since index 0 needs an item; it also means SchemeName starts
        // as the first palette, not empty.
        cboScheme.SelectedIndex = 0;
    }

    /// <summary>Selected palette name.</summary>
    public string SchemeName => cboScheme.Text;

    /// <summary>True when the assignment mode is "Random" (else palette cycle).</summary>
    public bool UseRandom => rdoRandom.Checked;

    /// <summary>Background the random mode should avoid.</summary>
    public ColorBackground Background => rdoBgWhite.Checked ? ColorBackground.White
                                       : rdoBgBlack.Checked ? ColorBackground.Black
                                       : ColorBackground.None;

    /// <summary>
    /// A null message clears the label.
    /// </summary>
    public void SetStatus(string s) { lblStatus.Text = s ?? ""; }

    /// <summary>
    /// The event carries no options; handlers read the properties, which reflect the controls at
    /// click time.
    /// </summary>
    private void btnColor_Click(object sender, EventArgs e) => ColorClicked?.Invoke(this, EventArgs.Empty);
    private void btnClose_Click(object sender, EventArgs e) => Close();

    protected override void Dispose(bool disposing)
    {
        if (disposing && components is not null) components.Dispose();
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// The doubled &amp;&amp; in the color button's text displays as one ampersand, because a
    /// single &amp; marks a keyboard mnemonic.
    /// </summary>
    private void InitializeComponent()
    {
        lblScheme = new Label();
        cboScheme = new ComboBox();
        grpMode = new GroupBox();
        rdoCycle = new RadioButton();
        rdoRandom = new RadioButton();
        grpBg = new GroupBox();
        rdoBgNone = new RadioButton();
        rdoBgWhite = new RadioButton();
        rdoBgBlack = new RadioButton();
        btnColor = new Button();
        btnClose = new Button();
        lblStatus = new Label();

        grpMode.SuspendLayout();
        grpBg.SuspendLayout();
        SuspendLayout();
        //
        // lblScheme
        //
        lblScheme.AutoSize = true;
        lblScheme.Location = new System.Drawing.Point(12, 15);
        lblScheme.Text = "Color scheme:";
        //
        // cboScheme
        //
        cboScheme.Location = new System.Drawing.Point(100, 12);
        cboScheme.Size = new System.Drawing.Size(160, 23);
        cboScheme.DropDownStyle = ComboBoxStyle.DropDownList;
        //
        // grpMode
        //
        grpMode.Location = new System.Drawing.Point(12, 46);
        grpMode.Size = new System.Drawing.Size(248, 50);
        grpMode.Text = "Assign";
        rdoCycle.AutoSize = true;
        rdoCycle.Location = new System.Drawing.Point(12, 20);
        rdoCycle.Text = "Palette cycle";
        rdoCycle.Checked = true;
        rdoRandom.AutoSize = true;
        rdoRandom.Location = new System.Drawing.Point(130, 20);
        rdoRandom.Text = "Random";
        grpMode.Controls.AddRange(new Control[] { rdoCycle, rdoRandom });
        //
        // grpBg
        //
        grpBg.Location = new System.Drawing.Point(12, 102);
        grpBg.Size = new System.Drawing.Size(248, 50);
        grpBg.Text = "Avoid background (random)";
        rdoBgNone.AutoSize = true;
        rdoBgNone.Location = new System.Drawing.Point(12, 20);
        rdoBgNone.Text = "None";
        rdoBgNone.Checked = true;
        rdoBgWhite.AutoSize = true;
        rdoBgWhite.Location = new System.Drawing.Point(90, 20);
        rdoBgWhite.Text = "White";
        rdoBgBlack.AutoSize = true;
        rdoBgBlack.Location = new System.Drawing.Point(168, 20);
        rdoBgBlack.Text = "Black";
        grpBg.Controls.AddRange(new Control[] { rdoBgNone, rdoBgWhite, rdoBgBlack });
        //
        // btnColor
        //
        btnColor.Location = new System.Drawing.Point(12, 162);
        btnColor.Size = new System.Drawing.Size(160, 30);
        btnColor.Font = new System.Drawing.Font(System.Drawing.SystemFonts.DefaultFont, System.Drawing.FontStyle.Bold);
        btnColor.Text = "Pick && color regions";
        btnColor.Click += btnColor_Click;
        //
        // btnClose
        //
        btnClose.Location = new System.Drawing.Point(180, 162);
        btnClose.Size = new System.Drawing.Size(80, 30);
        btnClose.Text = "Close";
        btnClose.Click += btnClose_Click;
        //
        // lblStatus
        //
        lblStatus.AutoSize = true;
        lblStatus.Location = new System.Drawing.Point(12, 200);
        lblStatus.ForeColor = System.Drawing.Color.DimGray;
        lblStatus.Text = "";
        //
        // ColorUtilitiesForm
        //
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new System.Drawing.Size(272, 226);
        Controls.AddRange(new Control[] { lblScheme, cboScheme, grpMode, grpBg, btnColor, btnClose, lblStatus });
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        Name = "ColorUtilitiesForm";
        Text = "Color Utilities";
        CancelButton = btnClose;
        grpMode.ResumeLayout(false);
        grpMode.PerformLayout();
        grpBg.ResumeLayout(false);
        grpBg.PerformLayout();
        ResumeLayout(false);
        PerformLayout();
    }
    #endregion

    private Label lblScheme = null!;
    private ComboBox cboScheme = null!;
    private GroupBox grpMode = null!;
    private RadioButton rdoCycle = null!;
    private RadioButton rdoRandom = null!;
    private GroupBox grpBg = null!;
    private RadioButton rdoBgNone = null!;
    private RadioButton rdoBgWhite = null!;
    private RadioButton rdoBgBlack = null!;
    private Button btnColor = null!;
    private Button btnClose = null!;
    private Label lblStatus = null!;
    private System.ComponentModel.IContainer components = null!;
}
