using System;
using System.Drawing;
using System.Windows.Forms;
using ElbeRel.Ui;
using Geometry.Marking;

namespace ElbeRel.Marking
{
    /// <summary>
    /// Non-modal <b>Zig-zag</b> dialog: the path selection method, the <see cref="ZigzagRequest"/>
    /// values and the layer; "Select path" raises <see cref="DesenharClicked"/> for
    /// <see cref="ZigzagController"/>.
    /// </summary>
    public class ZigzagForm : ElbeRelForm
    {
        public event EventHandler DesenharClicked;

        private readonly RadioButton rbPathAndPoint = Radio("rbPathAndPoint", "Path and start point", true),
            rbPointDirection = Radio("rbPointDirection", "Point and direction", false),
            rbEntirePath = Radio("rbEntirePath", "Entire path", false);
        private readonly TextBox txtLayer = new TextBox { Name = "txtLayer", Text = "SINA_HOR_BRANCA" };
        private readonly NumericUpDown numLineLength = Num("numLineLength", 0.1, 100), numOffset = Num("numOffset", -100, 100),
            numLineWidth = Num("numLineWidth", 0, 10), numInitialGap = Num("numInitialGap", 0, 100),
            numTerminalWidth = Num("numTerminalWidth", 0, 10), numSets = Num("numSets", 1, 1000, 0);
        private readonly CheckBox chkZag = Chk("chkZag", "Zag (start next to the offset)"), chkInvert = Chk("chkInvert", "Invert side"),
            chkInitialBlip = Chk("chkInitialBlip", "Initial terminal line"), chkFinalBlip = Chk("chkFinalBlip", "Final terminal line");
        private readonly Label lblStatus = new Label { Name = "lblStatus", AutoSize = false, Size = new Size(300, 34), ForeColor = Color.DimGray };
        private int _y = 10;

        public ZigzagForm()
        {
            Text = "Zig-zag";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterScreen;
            Add(rbPathAndPoint); Add(rbPointDirection); Add(rbEntirePath);
            Row("Layer", txtLayer);
            Row("Line length (m)", numLineLength);
            Row("Offset from the path (m)", numOffset);
            Row("Line width (m)", numLineWidth);
            Row("Initial gap (m)", numInitialGap);
            Row("Terminal lines width (m)", numTerminalWidth);
            Row("Sets", numSets);
            Add(chkZag); Add(chkInvert); Add(chkInitialBlip); Add(chkFinalBlip);
            var d = new ZigzagRequest();
            numLineLength.Value = (decimal)d.LineLength; numOffset.Value = (decimal)d.Offset; numLineWidth.Value = (decimal)d.LineWidth;
            numInitialGap.Value = (decimal)d.InitialGap; numTerminalWidth.Value = (decimal)d.TerminalLinesWidth; numSets.Value = d.Sets;
            chkZag.Checked = d.Zag; chkInvert.Checked = d.InvertSide;
            chkInitialBlip.Checked = d.IncludeInitialBlip; chkFinalBlip.Checked = d.IncludeFinalBlip;

            var draw = new Button { Name = "btnDesenhar", Text = "Select path", Location = new Point(10, _y), Size = new Size(145, 26) };
            draw.Click += (s, e) => DesenharClicked?.Invoke(this, EventArgs.Empty);
            var close = new Button { Name = "btnClose", Text = "Close", Location = new Point(165, _y), Size = new Size(145, 26) };
            close.Click += (s, e) => Close();
            Controls.Add(draw); Controls.Add(close);
            lblStatus.Location = new Point(10, _y + 32);
            Controls.Add(lblStatus);
            ClientSize = new Size(320, _y + 72);
        }

        public ZigzagSelectionMode Mode =>
            rbEntirePath.Checked ? ZigzagSelectionMode.EntirePath
            : rbPointDirection.Checked ? ZigzagSelectionMode.PointDirection : ZigzagSelectionMode.PathAndPoint;

        public string LayerName => txtLayer.Text.Trim();

        public void SetStatus(string text) => lblStatus.Text = text;

        public ZigzagRequest BuildRequest() => new ZigzagRequest
        {
            LineLength = (double)numLineLength.Value,
            Offset = (double)numOffset.Value,
            LineWidth = (double)numLineWidth.Value,
            InitialGap = (double)numInitialGap.Value,
            TerminalLinesWidth = (double)numTerminalWidth.Value,
            Sets = (int)numSets.Value,
            Zag = chkZag.Checked,
            InvertSide = chkInvert.Checked,
            IncludeInitialBlip = chkInitialBlip.Checked,
            IncludeFinalBlip = chkFinalBlip.Checked,
        };

        private static NumericUpDown Num(string name, double min, double max, int decimals = 3) => new NumericUpDown
        {
            Name = name, Minimum = (decimal)min, Maximum = (decimal)max, DecimalPlaces = decimals,
            Increment = decimals == 0 ? 1m : 0.05m, Size = new Size(110, 20),
        };

        private static CheckBox Chk(string name, string text) => FormRows.Chk(name, text);

        private static RadioButton Radio(string name, string text, bool on) => new RadioButton { Name = name, Text = text, Checked = on, Size = new Size(300, 20) };

        private void Row(string label, Control c) => FormRows.Row(this, ref _y, label, c);

        private void Add(Control c) => FormRows.Add(this, ref _y, c);
    }
}
