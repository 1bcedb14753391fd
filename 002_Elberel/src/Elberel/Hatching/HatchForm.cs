/*
 * Lays out the hatch dialog top to bottom with a running _y offset, then wires the layer box and
 * every numeric box and check box, except the bisector, to Changed. Changed raises
 * ParametersChanged unless _quiet is set. Writes made by code (LoadDefaults, the OriginX/OriginY
 * setters, SetAngleDegrees) run through Quiet, so they are not taken for user edits. The bisector
 * box raises BisectorVertexChanged with its 1-based value instead. BuildRequest reads the controls
 * back into a HatchAreaRequest, turning degrees into radians.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ElbeRel.Ui;
using Geometry.Hatching;

namespace ElbeRel.Hatching
{
    /// <summary>
    /// Non-modal <b>Zebrado</b> (hatched area) dialog: stripe parameters, origin, layer and the
    /// buttons that <see cref="HatchController"/> listens to. Every parameter edit raises
    /// <see cref="ParametersChanged"/> so the live preview follows it.
    /// </summary>
    public class HatchForm : ElbeRelForm
    {
        public event EventHandler SelecionarClicked, ParametersChanged, AceitarClicked, ResetClicked,
            FuroClicked, LimparFuroClicked;
        /// <summary>The 1-based boundary vertex whose bisector becomes the stripe angle.</summary>
        public event EventHandler<int> BisectorVertexChanged;

        private bool _quiet;     // values set by code raise no ParametersChanged
        private readonly TextBox txtLayer = new TextBox { Name = "txtLayer" };
        /// <summary>
        /// Boxes keep three decimals by default. The bisector has none and a minimum of 0, so 0
        /// stands for no vertex chosen.
        /// </summary>
        private readonly NumericUpDown numSpacing = Num("numSpacing", 0, 1000), numStripeWidth = Num("numStripeWidth", 0, 100),
            numBoundaryGap = Num("numBoundaryGap", 0, 100), numAngle = Num("numAngle", -360, 360),
            numOriginX = Num("numOriginX", -1e9, 1e9), numOriginY = Num("numOriginY", -1e9, 1e9),
            numSpacingY = Num("numSpacingY", 0, 1000), numBisector = Num("numBisector", 0, 10000, 0);
        private readonly CheckBox chkFreeGap = Chk("chkFreeGap", "Spacing is the free gap"), chkCross = Chk("chkCross", "Cross-hatch"),
            chkRectangles = Chk("chkRectangles", "Rectangles"), chkRectAlternate = Chk("chkRectAlternate", "Rectangles: alternate"),
            chkRectTrim = Chk("chkRectTrim", "Rectangles: trim at the boundary");
        private readonly Label lblStatus = new Label { Name = "lblStatus", AutoSize = false, Size = new Size(300, 34), ForeColor = Color.DimGray };
        /// <summary>
        /// This is the top of the next free row. Row, Add and Buttons advance it by ref, so it must
        /// be final before the status label is placed and ClientSize is computed.
        /// </summary>
        private int _y = 10;

        public HatchForm()
        {
            Text = "Zebrado area";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterScreen;
            Row("Layer", txtLayer);
            Row("Spacing", numSpacing);
            Add(chkFreeGap);
            Row("Stripe width", numStripeWidth);
            Row("Boundary gap", numBoundaryGap);
            Row("Angle (°)", numAngle);
            Row("Bisector of vertex (1..n)", numBisector);
            Row("Origin X", numOriginX);
            Row("Origin Y", numOriginY);
            Add(chkCross);
            Row("Cross spacing (0 = spacing)", numSpacingY);
            Add(chkRectangles); Add(chkRectAlternate); Add(chkRectTrim);
            // Each Buttons call lays out one row of up to two buttons.
            Buttons(("btnSelecionar", "Select boundary", () => SelecionarClicked?.Invoke(this, EventArgs.Empty)),
                    ("btnAceitar", "Accept", () => AceitarClicked?.Invoke(this, EventArgs.Empty)));
            Buttons(("btnFuro", "Hole", () => FuroClicked?.Invoke(this, EventArgs.Empty)),
                    ("btnLimparFuro", "Clear hole", () => LimparFuroClicked?.Invoke(this, EventArgs.Empty)));
            Buttons(("btnReset", "Reset", () => ResetClicked?.Invoke(this, EventArgs.Empty)),
                    ("btnClose", "Close", Close));
            lblStatus.Location = new Point(10, _y);
            Controls.Add(lblStatus);
            // The height is the position below the status label plus 40 px, which leaves room for
            // its 34 px height.
            ClientSize = new Size(320, _y + 40);

            // This runs only after every control has been added. It walks the form's own Controls
            // collection, so only its direct children get wired.
            foreach (Control c in Controls)
            {
                // The bisector is excluded because choosing a vertex must raise
                // BisectorVertexChanged, not a parameter change.
                if (c is NumericUpDown n && n != numBisector) n.ValueChanged += Changed;
                else if (c is CheckBox k) k.CheckedChanged += Changed;
            }
            // The layer text box is neither a NumericUpDown nor a CheckBox, so the loop misses it
            // and it is wired here.
            txtLayer.TextChanged += Changed;
            numBisector.ValueChanged += (s, e) =>
            {
                // Setting the value back to 0 raises nothing, and a value set while quiet raises
                // nothing either.
                if (!_quiet && numBisector.Value > 0) BisectorVertexChanged?.Invoke(this, (int)numBisector.Value);
            };
            // The initial values are filled inside Quiet, so opening the dialog raises no
            // ParametersChanged. The layer starts as "0".
            LoadDefaults("0");
        }

        /// <summary>
        /// The setters clamp to the control's range and round to its decimals, because
        /// NumericUpDown.Value throws ArgumentOutOfRangeException outside Minimum..Maximum.
        /// Example: 2e9 becomes 1e9.
        /// </summary>
        public double OriginX { get => (double)numOriginX.Value; set => Quiet(() => numOriginX.Value = Clamp(numOriginX, value)); }
        public double OriginY { get => (double)numOriginY.Value; set => Quiet(() => numOriginY.Value = Clamp(numOriginY, value)); }
        public string LayerName => txtLayer.Text.Trim();

        public void SetStatus(string text) => lblStatus.Text = text;

        /// <summary>
        /// Example: 400 degrees is clamped to 360, and -500 to -360.
        /// </summary>
        public void SetAngleDegrees(double degrees) => Quiet(() => numAngle.Value = Clamp(numAngle, degrees));

        /// <summary>The request the controller hands to HatchMaker (angle in radians).</summary>
        public HatchAreaRequest BuildRequest() => new HatchAreaRequest
        {
            Spacing = (double)numSpacing.Value,
            SpacingIsFreeGap = chkFreeGap.Checked,
            StripeWidth = (double)numStripeWidth.Value,
            BoundaryGap = (double)numBoundaryGap.Value,
            Angle = (double)numAngle.Value * Math.PI / 180.0,
            OriginX = OriginX,
            OriginY = OriginY,
            CrossHatch = chkCross.Checked,
            SpacingY = (double)numSpacingY.Value,
            Rectangles = chkRectangles.Checked,
            RectanglesAlternate = chkRectAlternate.Checked,
            RectanglesTrim = chkRectTrim.Checked,
        };

        /// <summary>Puts the request's own defaults and the given layer in the controls.</summary>
        public void LoadDefaults(string layer) => Quiet(() =>
        {
            var d = new HatchAreaRequest();
            txtLayer.Text = layer;
            numSpacing.Value = (decimal)d.Spacing;
            chkFreeGap.Checked = d.SpacingIsFreeGap;
            numStripeWidth.Value = (decimal)d.StripeWidth;
            numBoundaryGap.Value = (decimal)d.BoundaryGap;
            // The request holds radians, so the value is turned back to degrees. Unlike the
            // setters, these writes are not clamped, so each default must lie within its control's
            // range. Origin X/Y and the bisector keep their current values.
            numAngle.Value = (decimal)(d.Angle * 180.0 / Math.PI);
            chkCross.Checked = d.CrossHatch;
            numSpacingY.Value = (decimal)d.SpacingY;
            chkRectangles.Checked = d.Rectangles;
            chkRectAlternate.Checked = d.RectanglesAlternate;
            chkRectTrim.Checked = d.RectanglesTrim;
        });

        private void Changed(object sender, EventArgs e)
        {
            if (!_quiet) ParametersChanged?.Invoke(this, EventArgs.Empty);
        }

        private void Quiet(Action a)
        {
            _quiet = true;
            // The finally clears the flag even if a setter throws, so later user edits still raise
            // events.
            try { a(); } finally { _quiet = false; }
        }

        /// <summary>
        /// The value is rounded first, then bounded. Example: 12.34567 with three decimals becomes
        /// 12.346, and 5000 on a 0..1000 box becomes 1000.
        /// </summary>
        private static decimal Clamp(NumericUpDown n, double v) =>
            Math.Max(n.Minimum, Math.Min(n.Maximum, (decimal)Math.Round(v, n.DecimalPlaces)));

        /// <summary>
        /// Integer boxes step by 1, and the others by 0.1.
        /// </summary>
        private static NumericUpDown Num(string name, double min, double max, int decimals = 3) => new NumericUpDown
        {
            Name = name, Minimum = (decimal)min, Maximum = (decimal)max, DecimalPlaces = decimals,
            Increment = decimals == 0 ? 1m : 0.1m, Size = new Size(110, 20),
        };

        private static CheckBox Chk(string name, string text) => FormRows.Chk(name, text);

        private void Row(string label, Control c) => FormRows.Row(this, ref _y, label, c);

        private void Add(Control c) => FormRows.Add(this, ref _y, c);

        private void Buttons(params (string name, string text, Action click)[] buttons)
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                // There are two columns per row: button 0 at x=10 and button 1 at x=165.
                var b = new Button { Name = buttons[i].name, Text = buttons[i].text, Location = new Point(10 + i * 155, _y), Size = new Size(145, 26) };
                // The per-iteration copy is what the lambda captures. A lambda reading buttons[i]
                // would see i after the loop ended, which is out of range.
                Action click = buttons[i].click;
                b.Click += (s, e) => click();
                Controls.Add(b);
            }
            // Every button row takes 32 px.
            _y += 32;
        }
    }
}
