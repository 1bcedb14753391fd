/*
 * Builds a read-only window listing layer QA issues. The constructor adds one coloured row per
 * non-null issue to a details-view list and counts errors, warnings and everything else as it
 * goes. It then puts those counts in a label above the list and a close button in a strip along
 * the bottom.
 */
using ElbeRel.Core.Diagnostics;
using ElbeRel.Core.Styles;
using ElbeRel.Ui;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using static ElbeRel.Core.Styles.LayerQaService;

namespace ElbeRel.Core.Styles.Forms
{
    /// <summary>
    /// Diálogo com os resultados do QA de camadas: tabela com severidade,
    /// categoria, camada, mensagem e sugestão. Operação de leitura; não altera o desenho.
    /// </summary>
    public class LayerQaResultsDialog : ElbeRelForm
    {
        public LayerQaResultsDialog(IReadOnlyList<Issue> issues)
        {
            // A null list is treated as empty, so the summary shows the "no differences" text.
            issues = issues ?? new List<Issue>();
            Text = "QA de Camadas — Editor vs. DWG";
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = true;
            ShowInTaskbar = false;
            Size = new Size(820, 460);
            MinimumSize = new Size(560, 300);

            var ls = new ListView
            {
                Dock = DockStyle.Fill, View = System.Windows.Forms.View.Details,
                FullRowSelect = true, GridLines = true, MultiSelect = false, HideSelection = false,
            };
            ls.Columns.Add("Severidade", 80);
            ls.Columns.Add("Categoria", 90);
            ls.Columns.Add("Camada", 150);
            ls.Columns.Add("Mensagem", 300);
            ls.Columns.Add("Sugestão", 260);

            // Null entries are skipped without being counted, but the summary checks issues.Count.
            // A list holding one null therefore reads "0 erro(s), 0 aviso(s), 0 info." rather than
            // the no-differences text.
            int errors = 0, warns = 0, infos = 0;
            // BeginUpdate and EndUpdate hold off repainting until all rows are added.
            ls.BeginUpdate();
            foreach (var it in issues)
            {
                if (it == null) continue;
                var item = new ListViewItem(it.Severity.ToString());
                item.SubItems.Add(it.Category ?? "");
                item.SubItems.Add(it.Subject ?? "");
                item.SubItems.Add(it.Message ?? "");
                item.SubItems.Add(it.Suggestion ?? "");
                // Any severity other than Error or Warning counts as info and keeps the default
                // text colour.
                switch (it.Severity)
                {
                    case Severity.Error:
                        item.ForeColor = Color.DarkRed; errors++; break;
                    case Severity.Warning:
                        item.ForeColor = Color.DarkOrange; warns++; break;
                    default:
                        infos++; break;
                }
                ls.Items.Add(item);
            }
            ls.EndUpdate();

            var summary = new Label
            {
                Dock = DockStyle.Top, Height = 28, TextAlign = ContentAlignment.MiddleLeft,
                Padding = new Padding(8, 0, 0, 0),
                Text = issues.Count == 0
                    ? "Nenhuma diferença encontrada — as camadas do editor batem com o desenho."
                    : $"{errors} erro(s), {warns} aviso(s), {infos} info."
            };

            var bottom = new FlowLayoutPanel
            {
                Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft,
                Height = 44, Padding = new Padding(8)
            };
            var close = new Button { Text = "Fechar", DialogResult = DialogResult.OK, Size = new Size(90, 28) };
            bottom.Controls.Add(close);

            // The fill-docked list is added first because the controls added after it dock first.
            // The list then takes only the space left between the label and the button strip.
            Controls.Add(ls);
            Controls.Add(summary);
            Controls.Add(bottom);
            // The button answers both Enter and Esc, closing with OK either way.
            AcceptButton = close;
            CancelButton = close;
        }
    }
}
