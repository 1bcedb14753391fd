using ElbeRel.Ui;

namespace ElbeRel.Osm
{
    /// <summary>The ELBEREL_OSM options dialog: coordinate system, area (screen, rectangle or alignment corridor),
    /// which ways to fetch and whether to detect acessos along the alignment.</summary>
    public class OsmForm : ElbeRelForm
    {
        private readonly TextBox txtCs = new TextBox { Name = "txtCs", Left = 130, Top = 12, Width = 150 };
        private readonly RadioButton rdoScreen = new RadioButton { Name = "rdoScreen", Text = "Tela inteira", Left = 12, Top = 44, AutoSize = true };
        private readonly RadioButton rdoRectangle = new RadioButton { Name = "rdoRectangle", Text = "Retângulo", Left = 12, Top = 68, AutoSize = true, Checked = true };
        private readonly RadioButton rdoAlignment = new RadioButton { Name = "rdoAlignment", Text = "Alinhamento", Left = 12, Top = 92, AutoSize = true };
        private readonly NumericUpDown numRadius = new NumericUpDown { Name = "numRadius", Left = 130, Top = 92, Width = 80, Minimum = 0, Maximum = 10000, DecimalPlaces = 1, Value = 50 };
        private readonly CheckBox chkAll = new CheckBox { Name = "chkAll", Text = "Todas as linhas", Left = 12, Top = 126, AutoSize = true };
        private readonly CheckBox chkHighway = new CheckBox { Name = "chkHighway", Text = "Vias (highway)", Left = 12, Top = 150, AutoSize = true, Checked = true };
        private readonly CheckBox chkBuilding = new CheckBox { Name = "chkBuilding", Text = "Edificações", Left = 12, Top = 174, AutoSize = true };
        private readonly CheckBox chkAcessos = new CheckBox { Name = "chkAcessos", Text = "Detectar acessos no alinhamento", Left = 12, Top = 198, AutoSize = true };

        public OsmForm()
        {
            Text = "OpenStreetMap";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ClientSize = new Size(300, 270);
            var ok = new Button { Name = "btnOk", Text = "OK", Left = 120, Top = 232, DialogResult = DialogResult.OK };
            var cancel = new Button { Name = "btnCancel", Text = "Cancelar", Left = 205, Top = 232, DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { new Label { Text = "Sistema de coord.:", Left = 12, Top = 15, AutoSize = true }, txtCs,
                rdoScreen, rdoRectangle, rdoAlignment, numRadius, chkAll, chkHighway, chkBuilding, chkAcessos, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string CoordinateSystem { get => txtCs.Text.Trim(); set => txtCs.Text = value ?? ""; }
        public OsmAreaMode AreaMode => rdoAlignment.Checked ? OsmAreaMode.Alignment : rdoRectangle.Checked ? OsmAreaMode.Rectangle : OsmAreaMode.EntireScreen;
        public bool FetchAll => chkAll.Checked;
        public bool FetchHighway => chkHighway.Checked;
        public bool FetchBuilding => chkBuilding.Checked;
        /// <summary>Half-width of the corridor around the alignment, in drawing units.</summary>
        public double CorridorRadius => (double)numRadius.Value;
        public bool DetectAcessos => chkAcessos.Checked && rdoAlignment.Checked;
    }
}
