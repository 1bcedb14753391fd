using ElbeRel.Ui;

namespace ElbeRel
{
    // The separate JSON editor window FormJson opens: a JsonTreeEditor filling the form.
    public class JsonEditorForm : ElbeRelForm
    {
        private readonly JsonTreeEditor _editor = new JsonTreeEditor { Dock = DockStyle.Fill };

        public JsonEditorForm()
        {
            Text = "JSON Editor";
            ClientSize = new Size(600, 500);
            Controls.Add(_editor);
        }

        public void LoadJson(string json) => _editor.LoadJson(json);

        public string GetJson() => _editor.GetJson();
    }
}
