/*
 * ELBEREL_PROJECT_CONFIG: edits the project settings of the active drawing. Each row shows what
 * Project resolves today; OK writes back only the rows the user changed, the project folder first
 * so the other settings land in that folder's project.config.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ElbeRel.Ui;

namespace ElbeRel.Core.Projects
{
    /// <summary>Modal project manager: folder, name, coordinate system, alignment, library/sign/DC folders and style.</summary>
    public class ProjectManagerForm : ElbeRelForm
    {
        private sealed class Row
        {
            public string Label, Name; public Func<string> Get; public Action<string> Set; public bool Folder;
            public TextBox Box; public string Initial;
        }

        private readonly Project _project;
        private readonly List<Row> _rows;
        private Row _folderRow, _csRow;
        private Label lblStatus;
        private Button btnOk, btnCancel, btnRemove, btnLastUsed;

        public ProjectManagerForm(Project project)
        {
            _project = project ?? throw new ArgumentNullException(nameof(project));
            var p = _project;
            _rows = new List<Row>
            {
                (_folderRow = R("Project folder", "txtFolder", p.GetProjectFolder, v => p.SetProjectFolder(v), true)),
                R("Project name", "txtName", () => p.ProjectName, v => p.ProjectName = v),
                (_csRow = R("Coordinate system", "txtCoordSys", () => p.GetCoordinateSystem(out _, true), p.SetCoordinateSystem)),
                R("Alignment file", "txtAlignment", p.GetEixoFileName, v => p.SetEixoFileName(v)),
                R("Alignments folder", "txtAlignments", () => p.ReadProjectConfigItem(Project.ELBEREL_PROJ_FOLDERS_EIXOS),
                    v => p.WriteProjectConfigItem(Project.ELBEREL_PROJ_FOLDERS_EIXOS, v), true),
                R("Library folder", "txtLibrary", () => p.PastaBibliotecaProject, v => p.PastaBibliotecaProject = v, true),
                R("Conventional signs", "txtPlacasConv", () => p.PlacasConvencionais(true), p.SetPlacasConvencionais, true),
                R("Common signs", "txtPlacasComuns", () => p.PlacasComuns(true), p.SetPlacasComuns, true),
                R("Proposed signs", "txtPlacasPropostas", () => p.PlacasPropostas(true), p.SetPlacasPropostas, true),
                R("Linear sets (DC)", "txtDc", () => p.PastaDc, v => p.PastaDc = v, true),
                R("Style (cloud name or file)", "txtStyle", () => p.GetStyleCloudNameOrFilePath(out _, false), v => p.SetStyleByCloudNameOrFilePath(v)),
            };
            InitializeComponent();
            LoadValues();
        }

        private static Row R(string label, string name, Func<string> get, Action<string> set, bool folder = false)
            => new Row { Label = label, Name = name, Get = get, Set = set, Folder = folder };

        private void LoadValues()
        {
            foreach (var r in _rows)
            {
                string v;
                try { v = r.Get() ?? ""; } catch { v = ""; }
                r.Initial = v;
                r.Box.Text = v;
            }
            lblStatus.Text = _project.IsActive() ? "Project: " + _project.ProjectName : "No project folder set.";
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            string folder = _folderRow.Box.Text.Trim();
            if (folder != "" && !Directory.Exists(folder)) { lblStatus.Text = "Folder not found: " + folder; return; }
            string cs = _csRow.Box.Text.Trim();
            if (cs != _csRow.Initial && cs != "" && !Project.ValidateCoordSys(cs))
            {
                lblStatus.Text = "Unknown coordinate system '" + cs + "' (e.g. UTM-23S, EPSG:31983).";
                return;
            }
            // the folder row is first: the others are written to its project.config
            foreach (var r in _rows)
            {
                string v = r.Box.Text.Trim();
                if (v != r.Initial) r.Set(v);
            }
            if (_project.IsActive()) _project.SaveAsLastProjectInUserPrefs();
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            _project.RemoveProject();
            LoadValues();
        }

        private void btnLastUsed_Click(object sender, EventArgs e)
        {
            _project.LoadLastProjectFromUserPrefs();
            LoadValues();
        }

        private void Browse(Row r)
        {
            using (var dlg = new FolderBrowserDialog())
            {
                if (Directory.Exists(r.Box.Text)) dlg.SelectedPath = r.Box.Text;
                if (dlg.ShowDialog(this) == DialogResult.OK) r.Box.Text = dlg.SelectedPath;
            }
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            int y = 12;
            foreach (var r in _rows)
            {
                Controls.Add(new Label { Text = r.Label + ":", Location = new Point(12, y + 3), Size = new Size(160, 19) });
                r.Box = new TextBox { Name = r.Name, Location = new Point(176, y), Size = new Size(r.Folder ? 330 : 366, 23) };
                Controls.Add(r.Box);
                if (r.Folder)
                {
                    var row = r;
                    var b = new Button { Name = "btnBrowse" + r.Name.Substring(3), Text = "...", Location = new Point(512, y - 1), Size = new Size(30, 24) };
                    b.Click += (s, e) => Browse(row);
                    Controls.Add(b);
                }
                y += 30;
            }
            lblStatus = new Label { Name = "lblStatus", Location = new Point(12, y + 4), Size = new Size(530, 34), BorderStyle = BorderStyle.FixedSingle };
            y += 46;
            btnRemove = new Button { Name = "btnRemove", Text = "Remove project", Location = new Point(12, y), Size = new Size(120, 26) };
            btnLastUsed = new Button { Name = "btnLastUsed", Text = "Last used project", Location = new Point(138, y), Size = new Size(130, 26) };
            btnOk = new Button { Name = "btnOk", Text = "OK", Location = new Point(376, y), Size = new Size(80, 26) };
            btnCancel = new Button { Name = "btnCancel", Text = "Cancel", Location = new Point(462, y), Size = new Size(80, 26), DialogResult = DialogResult.Cancel };
            btnRemove.Click += btnRemove_Click;
            btnLastUsed.Click += btnLastUsed_Click;
            btnOk.Click += btnOk_Click;
            Controls.AddRange(new Control[] { lblStatus, btnRemove, btnLastUsed, btnOk, btnCancel });
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            ClientSize = new Size(554, y + 38);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false; MinimizeBox = false;
            Name = "ProjectManagerForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "ElbeRel Project";
            ResumeLayout(false);
        }
    }
}
