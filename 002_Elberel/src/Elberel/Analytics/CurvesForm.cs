/*
 * Criteria dialog of the signable-curves analysis (ELBEREL_CURVAS_PROIBICOES): the culture, the
 * tangent/segment minimums and the radius/angle limits of each curve class. Angles are shown in
 * degrees and kept in radians in CurvesCriteria. OK closes with the criteria read back; a value
 * that does not parse keeps the value it started with.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using ElbeRel.Ui;
using Geometry.Analytics;

namespace ElbeRel.Analytics
{
    /// <summary>Dialog that edits a <see cref="CurvesCriteria"/>.</summary>
    public class CurvesForm : ElbeRelForm
    {
        private readonly ComboBox cmbCulture = new ComboBox { Name = "cmbCulture", DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly CheckBox chkLessOrEqual = new CheckBox { Name = "chkLessOrEqual", AutoSize = true, Text = "Criterion 2: angle ≤ limit" };
        /// <summary>
        /// One entry per numeric row: its box, whether it shows degrees, and the getter and setter
        /// that Read uses for the fallback value and for writing the parsed value.
        /// </summary>
        private readonly List<(TextBox box, bool angle, Func<CurvesCriteria, double> get, Action<CurvesCriteria, double> set)> _fields =
            new List<(TextBox, bool, Func<CurvesCriteria, double>, Action<CurvesCriteria, double>)>();

        /// <summary>The criteria the dialog was closed with (the initial ones until OK).</summary>
        public CurvesCriteria Criteria { get; private set; }

        /// <param name="initial">Starting criteria; null gives the CONTRAN defaults.</param>
        public CurvesForm(CurvesCriteria? initial)
        {
            // Set before any Row call, because each row takes its starting text from Criteria; it
            // stays the starting object until OK is pressed.
            Criteria = initial ?? CurvesCriteria.Contran();
            Text = "Signable curves — criteria";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(330, 470);

            int y = 12;
            Controls.Add(new Label { AutoSize = true, Location = new Point(12, y + 3), Text = "Culture:" });
            cmbCulture.Items.AddRange(new object[] { AnalysisCulture.Brasil.ToString(), AnalysisCulture.Peru.ToString() });
            // Selects by casting the culture to int, which relies on the items being added in the
            // enum's order.
            cmbCulture.SelectedIndex = (int)Criteria.Culture;
            cmbCulture.Location = new Point(200, y);
            cmbCulture.Size = new Size(110, 23);
            Controls.Add(cmbCulture);
            y += 30;
            // Each Row adds a label and a box at the current y and moves y down 28 pixels, so the
            // order of these calls is the order on screen.
            Row(ref y, "MinTangent", "Min tangent (m)", false, c => c.MinTangent, (c, v) => c.MinTangent = v);
            Row(ref y, "MinSegmentLength", "Min segment length (m)", false, c => c.MinSegmentLength, (c, v) => c.MinSegmentLength = v);
            Row(ref y, "A1Raio1", "Acentuada: radius 1 (m)", false, c => c.A1Raio1, (c, v) => c.A1Raio1 = v);
            Row(ref y, "A1Angulo1", "Acentuada: angle 1 (°)", true, c => c.A1Angulo1, (c, v) => c.A1Angulo1 = v);
            Row(ref y, "A1Raio2", "Acentuada: radius 2 (m)", false, c => c.A1Raio2, (c, v) => c.A1Raio2 = v);
            Row(ref y, "A1Angulo2", "Acentuada: angle 2 (°)", true, c => c.A1Angulo2, (c, v) => c.A1Angulo2 = v);
            Row(ref y, "A2Raio1", "Sinalizável: radius 1 (m)", false, c => c.A2Raio1, (c, v) => c.A2Raio1 = v);
            Row(ref y, "A2Raio2", "Sinalizável: radius 2 (m)", false, c => c.A2Raio2, (c, v) => c.A2Raio2 = v);
            Row(ref y, "A2Angulo1", "Sinalizável: angle 1 (°)", true, c => c.A2Angulo1, (c, v) => c.A2Angulo1 = v);
            Row(ref y, "A2Angulo2", "Sinalizável: angle 2 (°)", true, c => c.A2Angulo2, (c, v) => c.A2Angulo2 = v);
            Row(ref y, "A2Criterio2Raio", "Criterion 2: radius (m)", false, c => c.A2Criterio2Raio, (c, v) => c.A2Criterio2Raio = v);
            Row(ref y, "A2Criterio2Angulo", "Criterion 2: angle (°)", true, c => c.A2Criterio2Angulo, (c, v) => c.A2Criterio2Angulo = v);
            chkLessOrEqual.Checked = Criteria.A2Criterio2AngleLessOrEqual;
            chkLessOrEqual.Location = new Point(12, y);
            Controls.Add(chkLessOrEqual);
            // The check box takes 26 pixels, where a row takes 28.
            y += 26;
            Row(ref y, "CurvaUAngulo", "Curva U: angle (°)", true, c => c.CurvaUAngulo, (c, v) => c.CurvaUAngulo = v);

            // OK has no DialogResult of its own; its click handler reads the boxes first, then
            // sets OK and closes, so Criteria is replaced only here. Cancel and the close box
            // leave it as it was.
            Button ok = new Button { Name = "btnOk", Text = "OK", Location = new Point(154, y + 8), Size = new Size(75, 26) };
            Button cancel = new Button { Name = "btnCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(235, y + 8), Size = new Size(75, 26) };
            ok.Click += (s, e) => { Criteria = Read(); DialogResult = DialogResult.OK; Close(); };
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        private void Row(ref int y, string name, string label, bool angle,
                         Func<CurvesCriteria, double> get, Action<CurvesCriteria, double> set)
        {
            double v = get(Criteria);
            // Angles are stored in radians and shown in degrees with up to three decimals, so
            // 0.5235988 shows as "30".
            if (angle) v = CurvesCriteria.RadToDeg(v);
            TextBox box = new TextBox
            {
                Name = "txt" + name,
                Location = new Point(200, y),
                Size = new Size(110, 23),
                Text = v.ToString("0.###", CultureInfo.InvariantCulture)
            };
            Controls.Add(new Label { AutoSize = true, Location = new Point(12, y + 3), Text = label });
            Controls.Add(box);
            _fields.Add((box, angle, get, set));
            y += 28;
        }

        /// <summary>A new criteria object from the controls; unreadable boxes keep their start value.</summary>
        private CurvesCriteria Read()
        {
            // Fields without a row take the values of a new CurvesCriteria, not those of the
            // starting criteria.
            CurvesCriteria c = new CurvesCriteria
            {
                Culture = (AnalysisCulture)Math.Max(0, cmbCulture.SelectedIndex),
                A2Criterio2AngleLessOrEqual = chkLessOrEqual.Checked
            };
            foreach (var f in _fields)
            {
                // The fallback is the value in Criteria, which is still the starting one because
                // OK assigns the result only after Read returns.
                double v = f.get(Criteria);
                // A decimal comma is accepted, so "12,5" reads as 12.5; but "1,234.5" becomes
                // "1.234.5", fails to parse and keeps the start value.
                if (double.TryParse((f.box.Text ?? "").Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out double typed))
                    v = f.angle ? CurvesCriteria.DegToRad(typed) : typed;
                f.set(c, v);
            }
            return c;
        }
    }
}
