/*
 * Modeless window of the Curve Assistant (ELBEREL_CURVE_ASSISTANT). It only raises events: the
 * host's controller picks the polyline, reads the vertex number, radius and utility op from the
 * window, edits the curve (TangencyEngine) and writes back the vertex readout and the status line.
 * Vertices are numbered from 0, as the curve stores them.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using ElbeRel.Ui;

namespace ElbeRel.CurveAssistant
{
    /// <summary>Curve Assistant window: vertices, radius, tangency, arc removal, chamfer and the utility ops.</summary>
    public class CurveAssistantForm : ElbeRelForm
    {
        public event EventHandler? SelectCurveClicked, ResetClicked, UpdateClicked, VertexChanged, AcquireVertexClicked,
            AddVertexClicked, RemoveVertexClicked, ApplyRadiusClicked, MakeTangentClicked, RemoveArcClicked,
            ChamferClicked, UtilityApplyClicked;

        private readonly NumericUpDown numVertex = new NumericUpDown { Name = "numVertex", Minimum = 0, Maximum = 0, Size = new Size(70, 23) };
        private readonly TextBox txtRadius = new TextBox { Name = "txtRadius", Text = "10", Size = new Size(70, 23) };
        private readonly ComboBox cmbUtility = new ComboBox { Name = "cmbUtility", DropDownStyle = ComboBoxStyle.DropDownList, Size = new Size(228, 23) };
        private readonly Label lblCurve = new Label { Name = "lblCurve", AutoSize = true, Text = "No curve selected." };
        private readonly Label lblVertex = new Label { Name = "lblVertex", Size = new Size(360, 48) };
        private readonly Label lblStatus = new Label { Name = "lblStatus", Size = new Size(242, 44) };
        private bool _quiet;

        public CurveAssistantForm()
        {
            Text = "Curve Assistant";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(384, 330);
            foreach (CurveAssistantUtility u in Enum.GetValues(typeof(CurveAssistantUtility))) cmbUtility.Items.Add(u.ToString());
            cmbUtility.SelectedIndex = 0;
            numVertex.ValueChanged += (s, e) => { if (!_quiet) VertexChanged?.Invoke(this, EventArgs.Empty); };

            Add(Btn("btnSelect", "Select curve", () => SelectCurveClicked), 12, 10);
            Add(Btn("btnUpdate", "Update", () => UpdateClicked), 130, 10);
            Add(Btn("btnReset", "Reset", () => ResetClicked), 248, 10);
            Add(lblCurve, 12, 44);
            Add(new Label { AutoSize = true, Text = "Vertex:" }, 12, 72);
            Add(numVertex, 70, 68);
            Add(Btn("btnAcquire", "Pick vertex", () => AcquireVertexClicked), 150, 66);
            Add(Btn("btnAddVertex", "Add vertex", () => AddVertexClicked), 12, 98);
            Add(Btn("btnRemoveVertex", "Remove vertex", () => RemoveVertexClicked), 130, 98);
            Add(lblVertex, 12, 132);
            Add(new Label { AutoSize = true, Text = "Radius / chamfer (m):" }, 12, 186);
            Add(txtRadius, 150, 182);
            Add(Btn("btnApplyRadius", "Apply radius", () => ApplyRadiusClicked), 12, 212);
            Add(Btn("btnTangent", "Make tangent", () => MakeTangentClicked), 130, 212);
            Add(Btn("btnRemoveArc", "Remove arc", () => RemoveArcClicked), 248, 212);
            Add(Btn("btnChamfer", "Chamfer", () => ChamferClicked), 12, 244);
            Add(cmbUtility, 130, 246);
            Add(Btn("btnUtility", "Apply utility", () => UtilityApplyClicked), 12, 276);
            Add(lblStatus, 130, 276);
        }

        /// <summary>The vertex the edits act on (0-based).</summary>
        public int Vertex
        {
            get => (int)numVertex.Value;
            set => numVertex.Value = Math.Max(numVertex.Minimum, Math.Min(numVertex.Maximum, value));
        }

        /// <summary>Radius of Apply radius, length of Chamfer and of the AddRadiusAll/AddChamferAll utilities; 0 when unreadable.</summary>
        public double Radius =>
            double.TryParse((txtRadius.Text ?? "").Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out double r) ? r : 0;

        /// <summary>The utility op chosen in the list.</summary>
        public CurveAssistantUtility Utility => (CurveAssistantUtility)Math.Max(0, cmbUtility.SelectedIndex);

        /// <summary>Shows the curve's name and vertex count; the vertex keeps its number when it still exists (no VertexChanged).</summary>
        public void ShowCurve(string name, int vertexCount)
        {
            _quiet = true;
            try
            {
                numVertex.Maximum = Math.Max(0, vertexCount - 1);
                if (vertexCount == 0) numVertex.Value = 0;
            }
            finally { _quiet = false; }
            lblCurve.Text = vertexCount == 0 ? "No curve selected." : name + ": " + vertexCount + " vertices";
            if (vertexCount == 0) lblVertex.Text = "";
        }

        public void ShowVertex(string text) => lblVertex.Text = text;

        public void ShowStatus(string text) => lblStatus.Text = text;

        private Button Btn(string name, string text, Func<EventHandler?> handler)
        {
            Button b = new Button { Name = name, Text = text, Size = new Size(110, 26) };
            b.Click += (s, e) => handler()?.Invoke(this, EventArgs.Empty);
            return b;
        }

        private void Add(Control c, int x, int y, int width = 0)
        {
            c.Location = new Point(x, y);
            if (width > 0) c.Width = width;
            Controls.Add(c);
        }
    }
}
