/*
 * Modeless window of the Divider (ELBEREL_DIVIDER): what to place along a path (points, blocks or
 * the path cut in sections), the spacing and the placement options, with the built-in presets of
 * DividerPresets. Every change raises ParamsChanged; the host's controller then plans the division
 * (DividerAssistant.Plan on Request) and redraws it, and writes back the readout and the status.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using ElbeRel.Ui;
using Geometry;
using Point = System.Drawing.Point;

namespace ElbeRel.Divider
{
    /// <summary>Divider window: the request of <see cref="DividerAssistant.Plan"/> and its presets.</summary>
    public class DividerForm : ElbeRelForm
    {
        /// <summary>
        /// ParamsChanged fires on every user edit, and once after a preset is loaded.
        /// </summary>
        public event EventHandler? SelectPathClicked, ParamsChanged;

        /// <summary>
        /// Index 0 of the preset list stands for hand-entered values.
        /// </summary>
        private const string Custom = "(custom)";
        private readonly ComboBox cmbPreset = new ComboBox { Name = "cmbPreset", DropDownStyle = ComboBoxStyle.DropDownList, Size = new Size(200, 23) };
        private readonly RadioButton rbPoint = new RadioButton { Name = "rbPoint", Text = "Points", AutoSize = true, Checked = true };
        private readonly RadioButton rbBlock = new RadioButton { Name = "rbBlock", Text = "Blocks", AutoSize = true };
        private readonly RadioButton rbSectionate = new RadioButton { Name = "rbSectionate", Text = "Sections", AutoSize = true };
        /// <summary>
        /// rbPoint and rbMeasure both start checked because they sit in different group boxes, and
        /// each group box is its own exclusive set.
        /// </summary>
        private readonly RadioButton rbMeasure = new RadioButton { Name = "rbMeasure", Text = "Measure (segment)", AutoSize = true, Checked = true };
        private readonly RadioButton rbDivide = new RadioButton { Name = "rbDivide", Text = "Divide (parts)", AutoSize = true };
        private readonly TextBox txtSegment = Box("txtSegment", "10"), txtStartAt = Box("txtStartAt", "0"), txtOffset = Box("txtOffset", "0"),
            txtLengthen = Box("txtLengthen", "0"), txtFactor = Box("txtFactor", "1"), txtAngle = Box("txtAngle", "0"),
            txtBlock = Box("txtBlock", ""), txtScale = Box("txtScale", "1"), txtLayer = Box("txtLayer", "");
        private readonly CheckBox chkOnlyOne = Chk("chkOnlyOne", "Only one"), chkAddInitial = Chk("chkAddInitial", "Add initial point"),
            chkAddFinal = Chk("chkAddFinal", "Add final point"), chkRotate = Chk("chkRotate", "Rotate along the path");
        private readonly Label lblReadout = new Label { Name = "lblReadout", Size = new Size(340, 20) };
        private readonly Label lblStatus = new Label { Name = "lblStatus", Size = new Size(340, 36) };
        /// <summary>
        /// While true, Changed raises nothing, so LoadPreset can set many controls and raise a
        /// single event.
        /// </summary>
        private bool _loading;

        public DividerForm()
        {
            Text = "Divider";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(364, 470);
            cmbPreset.Items.Add(Custom);
            foreach (DividerPreset p in DividerPresets.BuiltIns) cmbPreset.Items.Add(p.Name);
            // The index is set before the handler is attached, so building the form loads no
            // preset.
            cmbPreset.SelectedIndex = 0;
            // LoadPreset returns at once when Find gives null, so choosing an entry with no preset
            // leaves the fields as they are.
            cmbPreset.SelectedIndexChanged += (s, e) => LoadPreset(DividerPresets.Find(cmbPreset.Text));

            Button select = new Button { Name = "btnSelectPath", Text = "Select path", Size = new Size(110, 26), Location = new Point(12, 10) };
            select.Click += (s, e) => SelectPathClicked?.Invoke(this, EventArgs.Empty);
            Controls.Add(select);
            Row(44, "Preset:", cmbPreset);
            // Putting each radio set in its own GroupBox is what lets one object kind and one
            // spacing mode be checked at the same time.
            GroupBox obj = Group("Place", 72, rbPoint, rbBlock, rbSectionate);
            GroupBox mode = Group("Spacing", 120, rbMeasure, rbDivide);
            Controls.AddRange(new Control[] { obj, mode });
            // The rows start at y = 170 and step 26 px, so the nine rows bring y to 404, where the
            // check boxes go.
            int y = 170;
            foreach (var (label, box) in new[] { ("Segment / parts:", txtSegment), ("Start at (m):", txtStartAt), ("Offset (m):", txtOffset),
                ("Lengthen to (m, 0 = no):", txtLengthen), ("Length factor:", txtFactor), ("Angle added (°):", txtAngle),
                ("Block:", txtBlock), ("Block scale:", txtScale), ("Layer (empty = current):", txtLayer) })
            {
                Row(y, label, box);
                y += 26;
            }
            chkOnlyOne.Location = new Point(12, y); chkAddInitial.Location = new Point(180, y);
            chkAddFinal.Location = new Point(12, y + 22); chkRotate.Location = new Point(180, y + 22);
            Controls.AddRange(new Control[] { chkOnlyOne, chkAddInitial, chkAddFinal, chkRotate });
            lblReadout.Location = new Point(12, y + 48);
            lblStatus.Location = new Point(12, y + 70);
            Controls.AddRange(new Control[] { lblReadout, lblStatus });

            foreach (RadioButton r in new[] { rbPoint, rbBlock, rbSectionate, rbMeasure, rbDivide })
                r.CheckedChanged += (s, e) => { if (((RadioButton)s).Checked) Changed(); };
            foreach (TextBox t in new[] { txtSegment, txtStartAt, txtOffset, txtLengthen, txtFactor, txtAngle, txtBlock, txtScale, txtLayer })
                t.TextChanged += (s, e) => Changed();
            foreach (CheckBox c in new[] { chkOnlyOne, chkAddInitial, chkAddFinal, chkRotate })
                c.CheckedChanged += (s, e) => Changed();
        }

        /// <summary>The division the window asks for; unreadable numbers count as 0 (factor 1, scale 1).</summary>
        public DividerAssistantRequest Request => new DividerAssistantRequest
        {
            Object = rbBlock.Checked ? DividerObject.Block : rbSectionate.Checked ? DividerObject.Sectionate : DividerObject.Point,
            SpacingMode = rbDivide.Checked ? DividerSpacingMode.Divide : DividerSpacingMode.Measure,
            SegmentOrDivisions = Num(txtSegment, 0),
            StartAt = Num(txtStartAt, 0),
            Offset = Num(txtOffset, 0),
            LengthenAbsolute = Num(txtLengthen, 0),
            LengthenFactor = Num(txtFactor, 1),
            AngleAddRad = Num(txtAngle, 0) * Math.PI / 180.0,
            BlockName = txtBlock.Text.Trim(),
            BlockScale = Num(txtScale, 1),
            OnlyOne = chkOnlyOne.Checked,
            AddInitial = chkAddInitial.Checked,
            AddFinal = chkAddFinal.Checked,
            Rotate = chkRotate.Checked,
        };

        /// <summary>Layer of the placed objects; empty = the current layer.</summary>
        public string Layer => txtLayer.Text.Trim();

        /// <summary>Readout of the plan: parts in Measure mode, segment length in Divide mode.</summary>
        public void ShowResult(double readout, string status)
        {
            // A readout of 0 or less blanks the line. Otherwise the label follows the current
            // spacing mode, rounded to three decimals with a dot: in Divide mode, 2.5 gives
            // "Segment length: 2.5 m", and in Measure mode, 4 gives "Parts: 4".
            lblReadout.Text = readout <= 0 ? "" : rbDivide.Checked
                ? "Segment length: " + readout.ToString("0.###", CultureInfo.InvariantCulture) + " m"
                : "Parts: " + readout.ToString("0.###", CultureInfo.InvariantCulture);
            lblStatus.Text = status;
        }

        /// <summary>Fills the controls from a preset (blocks along the path), then one ParamsChanged.</summary>
        private void LoadPreset(DividerPreset? preset)
        {
            if (preset == null) return;
            // The preset fills a fresh request, so any field it leaves untouched keeps the
            // request's default value.
            DividerAssistantRequest r = new DividerAssistantRequest();
            preset.ApplyTo(r);
            _loading = true;
            try
            {
                rbBlock.Checked = r.Object == DividerObject.Block;
                // Both spacing buttons are set explicitly, so the group ends on the preset's mode
                // whichever button was checked before.
                rbDivide.Checked = r.SpacingMode == DividerSpacingMode.Divide;
                rbMeasure.Checked = !rbDivide.Checked;
                txtSegment.Text = Fmt(r.SegmentOrDivisions);
                txtStartAt.Text = Fmt(r.StartAt);
                txtOffset.Text = Fmt(r.Offset);
                // Lengthen and factor go back to their neutral values, 0 (no lengthening) and 1,
                // instead of being read from the request.
                txtLengthen.Text = "0";
                txtFactor.Text = "1";
                // The angle is read from the preset in degrees, because the request holds it in
                // radians and the box expects degrees.
                txtAngle.Text = Fmt(preset.AngleAddDeg);
                txtBlock.Text = r.BlockName;
                txtScale.Text = Fmt(r.BlockScale);
                // A null layer becomes empty, which means the current layer.
                txtLayer.Text = preset.Layer ?? "";
                chkOnlyOne.Checked = r.OnlyOne;
                chkAddInitial.Checked = r.AddInitial;
                chkAddFinal.Checked = r.AddFinal;
                chkRotate.Checked = r.Rotate;
            }
            finally { _loading = false; }
            // This is raised after the finally block, once _loading is false again, so it is the
            // single notification for the whole load.
            ParamsChanged?.Invoke(this, EventArgs.Empty);
        }

        private void Changed()
        {
            if (!_loading) ParamsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gives at most six decimals with a dot and drops trailing zeros, e.g. 2.0 gives "2" and
        /// 0.125 gives "0.125", so Num reads the text back as the same value.
        /// </summary>
        private static string Fmt(double v) => v.ToString("0.######", CultureInfo.InvariantCulture);

        /// <summary>
        /// A comma is turned into a dot, so "1,5" reads as 1.5. Blank or unreadable text, such as
        /// "1.000,5", which becomes "1.000.5", returns the fallback instead.
        /// </summary>
        private static double Num(TextBox t, double fallback) =>
            double.TryParse((t.Text ?? "").Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out double v) ? v : fallback;

        private static TextBox Box(string name, string text) => new TextBox { Name = name, Text = text, Size = new Size(150, 23) };

        private static CheckBox Chk(string name, string text) => new CheckBox { Name = name, Text = text, AutoSize = true };

        private void Row(int y, string label, Control c)
        {
            // The label is drawn 3 px lower than the control so its text lines up with the
            // control's text; controls start at x = 200.
            Controls.Add(new Label { AutoSize = true, Location = new Point(12, y + 3), Text = label });
            c.Location = new Point(200, y);
            Controls.Add(c);
        }

        /// <summary>
        /// Lays the options out left to right inside a 340 px box. Text longer than 10 characters
        /// takes 150 px and shorter text takes 100 px. For example, "Measure (segment)" sits at 10
        /// and "Divide (parts)" at 160, while Points, Blocks and Sections sit at 10, 110 and 210.
        /// </summary>
        private static GroupBox Group(string text, int y, params RadioButton[] options)
        {
            GroupBox g = new GroupBox { Text = text, Location = new Point(12, y), Size = new Size(340, 44) };
            int x = 10;
            foreach (RadioButton r in options)
            {
                r.Location = new Point(x, 18);
                g.Controls.Add(r);
                x += r.Text.Length > 10 ? 150 : 100;
            }
            return g;
        }
    }
}
