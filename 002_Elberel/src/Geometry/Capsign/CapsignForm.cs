using System;
using System.Drawing;
using System.Windows.Forms;
using Geometry.Rendering;
using Timer = System.Windows.Forms.Timer;
using ElbeRel.Ui;

namespace Geometry.Capsign
{
    /// <summary>
    /// Standalone renderer/test-bench for Capsign sign modules.
    /// Paste the sign block-JSON (optionally wrapped as {"sign":{...}}), click Render, and the
    /// module is drawn with the ElbeRel core viewer (pan/zoom, fit).
    /// </summary>
    public class CapsignForm : ElbeRelForm
    {
        private GeometryViewer _viewer;
        private TextBox _txt;
        private Label _status;
        private SignFont _font;
        private CheckBox _chkDynamic;
        private Timer _debounce;

        // Default sample module ("OBEDEÇA A SINALIZAÇÃO", 150 mm text, regulation scheme):
        private const string SAMPLE_JSON =
@"{
  ""sign"": {
    ""type"": ""modules"",
    ""colorScheme"": ""regulamentação"",
    ""confidence"": 1.0,
    ""modules"": [
      {
        ""justification"": ""center"",
        ""elements"": [],
        ""lines"": [
          { ""text"": ""OBEDEÇA"", ""fontSize"": 150 },
          { ""text"": ""A SINALIZAÇÃO"", ""fontSize"": 150 }
        ]
      }
    ]
  }
}";

        // ---------------- Spelling advisor (lint) ----------------

        private ListBox _lintList;
        private SignLint _lint;
        private string _lintSummary = "";

        public CapsignForm()
        {
            Text = "Capsign — sign preview";
            Size = new Size(1100, 640);
            StartPosition = FormStartPosition.CenterScreen;
            Font = new Font("Segoe UI", 9.0f);

            BuildUi();

            try
            {
                _font = SignFont.LoadDefaultSerieD();
            }
            catch (Exception ex)
            {
                _status.Text = "Font load failed: " + ex.Message;
            }

            try
            {
                _lint = SignLint.CreateDefault();
            }
            catch
            {
                _lint = null;
            }

            DoRender();
        }

        private void BuildUi()
        {
            FlowLayoutPanel top = new FlowLayoutPanel
            {
                Dock = DockStyle.Top,
                AutoSize = true,
                Padding = new Padding(6, 4, 6, 4),
            };
            Button btn = new Button { Text = "Render", AutoSize = true };
            btn.Click += (s, e) => DoRender();
            top.Controls.Add(btn);

            Button fit = new Button { Text = "Fit", AutoSize = true };
            fit.Click += (s, e) => _viewer.FitAll();
            top.Controls.Add(fit);

            // Dynamic (live) preview — on by default.
            _chkDynamic = new CheckBox
            {
                Text = "Dynamic",
                AutoSize = true,
                Checked = true,
                Margin = new Padding(12, 6, 0, 0),
            };
            top.Controls.Add(_chkDynamic);

            Controls.Add(top);

            SplitContainer split = new SplitContainer
            {
                Dock = DockStyle.Fill,
                Orientation = Orientation.Vertical,
            };

            _txt = new TextBox
            {
                Dock = DockStyle.Fill,
                Multiline = true,
                ScrollBars = ScrollBars.Both,
                WordWrap = false,
                AcceptsTab = true,
                AcceptsReturn = true,
                Font = new Font(FontFamily.GenericMonospace, 9.0f),
                Text = SAMPLE_JSON,
            };
            split.Panel1.Controls.Add(_txt);

            _viewer = new GeometryViewer { Dock = DockStyle.Fill };
            _viewer.Renderer.Options.BackgroundColor = Color.FromArgb(224, 224, 224);
            _viewer.Renderer.Options.DrawAxes = false;
            _viewer.Renderer.Options.DrawVertexMarkers = false;
            split.Panel2.Controls.Add(_viewer);

            _status = new Label
            {
                Dock = DockStyle.Bottom,
                Height = 22,
                BorderStyle = BorderStyle.Fixed3D,
                Padding = new Padding(6, 3, 6, 3),
                Text = "Dynamic on — edits render automatically. Uncheck to render only on the button.",
            };
            Controls.Add(_status);

            // Spelling/abbreviation/toponym advisor (recommendations only — never blocks render).
            _lintList = new ListBox
            {
                Dock = DockStyle.Bottom,
                Height = 120,
                IntegralHeight = false,
                BorderStyle = BorderStyle.FixedSingle,
                Font = new Font("Segoe UI", 8.5f),
            };
            Controls.Add(_lintList);

            Controls.Add(split);   // ensure the Fill split is laid out after chrome

            // After the form is first shown and the preview has a real width, give the left
            // JSON pane ~38% so the canvas always gets the bulk of the window.
            Shown += (s, e) =>
            {
                if (split.Width > 400)
                    split.SplitterDistance = (int)(split.Width * 0.38);
            };
            split.BringToFront();

            // Live "dynamic" render: a short debounce so we don't re-render on every
            // keystroke but still feel instant. The button stays as a manual refresh.
            _debounce = new Timer { Interval = 250 };
            _debounce.Tick += (s, e) =>
            {
                _debounce.Stop();
                DoRender();
            };
            _txt.TextChanged += (s, e) =>
            {
                if (_chkDynamic.Checked)
                {
                    _debounce.Stop();
                    _debounce.Start();
                }
            };
            FormClosed += (s, e) => _debounce.Dispose();
        }

        private void DoRender()
        {
            _viewer.Clear();

            RunLint();

            if (_font == null)
            {
                _status.Text = "No font loaded.";
                return;
            }

            try
            {
                Space module = SignCompose.FromSignJson(_txt.Text, _font);
                if (module == null || module.Count == 0)
                {
                    _status.Text = "Invalid or empty sign JSON — nothing to render." + _lintSummary;
                    return;
                }
                _viewer.Add(module);
                _viewer.FitAll();
                _viewer.Invalidate();
                _status.Text = $"Rendered — {module.Count} top-level items.{_lintSummary}";
            }
            catch (Exception ex)
            {
                _status.Text = "Render error: " + ex.Message;
            }
        }

        /// <summary>
        /// Runs the spelling/abbreviation/toponym advisor against the raw text box contents and
        /// lists recommendations. Advisory only — never modifies the text or blocks rendering.
        /// </summary>
        private void RunLint()
        {
            if (_lintList == null) return;
            _lintList.Items.Clear();
            _lintSummary = "";

            if (_lint == null)
            {
                _lintList.Items.Add("(lint indisponível — dados não carregados)");
                return;
            }

            try
            {
                SignLintResult result = _lint.LintSignJson(_txt.Text);
                foreach (SignIssue issue in result.Issues)
                {
                    string mark = issue.Severity == SignIssueSeverity.Warning ? "⚠" : "•";
                    _lintList.Items.Add($"{mark} L{issue.LineIndex + 1}  {issue.Message}");
                }

                if (result.Issues.Count == 0)
                {
                    _lintList.Items.Add("✓ Ortografia/topônimos: nenhum apontamento.");
                    _lintSummary = "   ✓ ortografia ok";
                }
                else
                {
                    _lintSummary = $"   ⚠ {result.WarningCount} aviso(s), {result.AdvisoryCount} observação(ões)";
                }
            }
            catch
            {
                // Never let the lint bench break the render preview.
            }
        }
    }
}
