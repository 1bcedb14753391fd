/*
 * Provides modal prompts built on InputPromptDialog, which stacks label/text-box pairs in a
 * one-column table and adds an OK/Cancel row. EditValueDialog pre-fills the box with a current
 * JValue and turns the typed text back into a value by the original type. AddPropertyDialog adds a
 * second field for the value and moves the button row back to the bottom. ParseToken, shared by
 * both, reads text as JSON and falls back to a plain string.
 */
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ElbeRel
{
    // Small modal prompts of JsonTreeEditor: a label, text boxes and OK/Cancel.
    internal class InputPromptDialog : Form
    {
        /// <summary>
        /// The table is protected so subclasses can add fields through AddField after the base
        /// constructor has already added the buttons.
        /// </summary>
        protected readonly TableLayoutPanel Layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1, AutoSize = true, Padding = new Padding(8) };
        private readonly TextBox _box;

        public InputPromptDialog(string prompt, string defaultValue)
        {
            Text = prompt; FormBorderStyle = FormBorderStyle.FixedDialog; StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false; AutoSize = true; AutoSizeMode = AutoSizeMode.GrowAndShrink;
            _box = AddField(prompt, defaultValue);
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Dock = DockStyle.Fill };
            // With RightToLeft flow, Cancel, added first, sits rightmost and OK sits to its left.
            buttons.Controls.Add(cancel); buttons.Controls.Add(ok);
            Layout.Controls.Add(buttons);
            Controls.Add(Layout);
            // Enter presses OK and Esc presses Cancel. The DialogResult set on each button closes
            // the dialog.
            AcceptButton = ok; CancelButton = cancel;
        }

        public string Value => _box.Text;

        protected TextBox AddField(string label, string value)
        {
            var box = new TextBox { Text = value ?? "", Width = 320 };
            Layout.Controls.Add(new Label { Text = label, AutoSize = true });
            Layout.Controls.Add(box);
            return box;
        }

        // Text typed by the user read as JSON (number, true, null, "text", {...}); anything else is a plain string.
        internal static JToken ParseToken(string text)
        {
            // Example: "42" gives an integer and "{\"a\":1}" gives an object, while "abc" fails to
            // parse and becomes the string "abc".
            try { return JToken.Parse(text); }
            catch (JsonReaderException) { return new JValue(text); }
        }
    }

    internal class EditValueDialog : InputPromptDialog
    {
        private readonly JTokenType _type;

        public EditValueDialog(string label, JValue current)
            : base(label, current?.Value == null ? "null" : System.Convert.ToString(current.Value, CultureInfo.InvariantCulture))
        {
            // The original type is kept so ResultValue returns text typed into a string field
            // verbatim. Typing 42 there stays the string "42".
            _type = current?.Type ?? JTokenType.Null;
        }

        // The new value: a string stays a string; other values are read as JSON.
        public object ResultValue => _type == JTokenType.String ? Value : (ParseToken(Value) as JValue)?.Value ?? Value;
    }

    internal class AddPropertyDialog : InputPromptDialog
    {
        private readonly TextBox _valueBox;

        public AddPropertyDialog() : base("Property name", "")
        {
            _valueBox = AddField("Value (JSON or text)", "");
            // After the base constructor the children are the prompt label (0), the name box (1)
            // and the buttons (2). AddField then appended the value label (3) and the value box
            // (4). Moving child 2 to the end restores label, box, label, box, buttons.
            Layout.Controls.SetChildIndex(Layout.Controls[2], Layout.Controls.Count - 1); // OK/Cancel last
        }

        public string PropertyName => Value.Trim();
        /// <summary>
        /// The value is parsed on each read, so it follows the text box.
        /// </summary>
        public JToken NewValue => ParseToken(_valueBox.Text);
    }
}
