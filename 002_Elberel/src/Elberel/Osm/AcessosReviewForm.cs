using ElbeRel.Ui;
using Geometry.Alignment;

namespace ElbeRel.Osm
{
    /// <summary>Review of the acessos the feeder found along the alignment: the user unticks the ones to drop;
    /// OK hands the ticked ones back in <see cref="Result"/>.</summary>
    public class AcessosReviewForm : ElbeRelForm
    {
        private readonly List<AcessoFlow> acessos;
        private readonly CheckedListBox lstAcessos = new CheckedListBox { Name = "lstAcessos", Left = 12, Top = 12, Width = 420, Height = 180, CheckOnClick = true };

        public List<AcessoFlow> Result { get; private set; }

        public AcessosReviewForm(List<AcessoFlow> acessos, List<string> log)
        {
            this.acessos = acessos ?? new List<AcessoFlow>();
            Text = "Acessos detectados (" + this.acessos.Count + ")";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ClientSize = new Size(444, 330);
            foreach (var a in this.acessos)
                lstAcessos.Items.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture, "est. {0:0.00}  {1}  {2} {3}",
                    a.Station, a.Direction, a.Highway, a.Name).TrimEnd(), true);
            var txtLog = new TextBox { Name = "txtLog", Left = 12, Top = 198, Width = 420, Height = 90, Multiline = true, ReadOnly = true,
                ScrollBars = ScrollBars.Vertical, Text = string.Join(Environment.NewLine, log ?? new List<string>()) };
            var ok = new Button { Name = "btnOk", Text = "OK", Left = 272, Top = 296, DialogResult = DialogResult.OK };
            var cancel = new Button { Name = "btnCancel", Text = "Cancelar", Left = 357, Top = 296, DialogResult = DialogResult.Cancel };
            ok.Click += (_, __) => Result = lstAcessos.CheckedIndices.Cast<int>().Select(i => this.acessos[i]).ToList();
            Controls.AddRange(new Control[] { lstAcessos, txtLog, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }
    }
}
