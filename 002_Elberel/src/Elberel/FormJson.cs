/*
 * Opens the embedded style resource in a separate JSON editor window, and reads a user-chosen
 * shapefile into text for display. button1_Click reads the manifest resource into a string, passes
 * it to JsonEditorForm through LoadJson and shows that window without blocking; the closing
 * handler reads the edited text back with GetJson. button3_Click reads every feature from the
 * shapefile and writes each attribute as "name: value", then the geometry, then a "---" separator
 * line. It shows the result twice: first cut to 500 characters, then in full.
 */
using System.Text;
using NetTopologySuite.IO;
using NetTopologySuite.Features;
using NetTopologySuite.IO.Esri;

namespace ElbeRel
{
    public partial class FormJson : Form
    {
        public FormJson()
        {
            InitializeComponent();
        }
 
        private void button1_Click(object sender, EventArgs e)
        {
            var asm = System.Reflection.Assembly.GetAssembly(typeof(ElbeRel.FormJson));
            // The stream is disposed when the using block ends; by then ReadToEnd has already
            // produced the string the editor is given.
            using (var stream = asm.GetManifestResourceStream("ElbeRel.sample.capstyle"))
            {
                using (var sr = new StreamReader(stream))
                {
                    string jsonText = sr.ReadToEnd();

                    var editorForm = new JsonEditorForm();
                    editorForm.LoadJson(jsonText);
                    editorForm.FormClosed += (s, ev) =>
                    {
                        string updatedJson = editorForm.GetJson();
                    };

                    // Show with an owner keeps the editor above this form without making it modal,
                    // so this handler returns right away.
                    editorForm.Show(this);
                }
            }
        }

        private void FormJson_Load(object sender, EventArgs e)
        {

        }

        private void button3_Click(object sender, EventArgs e)
        {
           using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Title = "Select Shapefile";
                ofd.Filter = "Shapefiles (*.shp)|*.shp";

                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    string shapefilePath = ofd.FileName;

                    var features =  Shapefile.ReadAllFeatures(shapefilePath);

                    StringBuilder stringBuilder = new StringBuilder();
                    foreach (Feature feature in features)
                    {
                        foreach (var name in feature.Attributes.GetNames())
                            stringBuilder.AppendLine($"{name}: {feature.Attributes[name]}");
                        stringBuilder.AppendLine($"SHAPE: {feature.Geometry}");
                        stringBuilder.AppendLine("---");
                    }
                    // Math.Min keeps Substring within range: a 1,200 character text shows its
                    // first 500 characters, and a 300 character text shows all 300.
                    MessageBox.Show(stringBuilder.ToString().Substring(0,Math.Min(500, stringBuilder.Length)));

                    MessageBox.Show(stringBuilder.ToString(), "Shapefile Contents", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }
    }
}
