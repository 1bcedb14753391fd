/*
 * Builds a modal message box whose label is coloured by dialog type, with either one OK button or
 * OK and Cancel. SetupThree can then swap in three custom buttons. Every button's click records
 * its number in Answer, sets Result when that number is 1, and closes the form. OnFormClosing
 * fills Answer when the window closes without a button, so SetupThree has to run before the form
 * is shown for the cross to answer crossButtonIs.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ElbeRel.Core.Styles
{
    /// <summary>
    /// The window behind <see cref="ElbeRelDialog"/>: a message with OK, OK/Cancel or three custom buttons.
    /// </summary>
    public class ElbeRelDialogForm : Form
    {
        private readonly FlowLayoutPanel _buttons;
        /// <summary>
        /// Read only when _three is set; otherwise a cross-close answers 0.
        /// </summary>
        private int _crossButtonIs;
        private bool _three;

        /// <summary>True when the user pressed OK (button 1).</summary>
        public bool Result { get; private set; }

        /// <summary>The button the user chose in a three-button dialog (1, 2 or 3); the cross counts as <c>crossButtonIs</c>.</summary>
        public int Answer { get; private set; }

        public ElbeRelDialogForm(string message, string title, bool yesNo, ElbeRelDialog.DialogType type)
        {
            Text = string.IsNullOrEmpty(title) ? "ElbeRel" : title;
            Tag = type;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            // The label's maximum width of 480 with height 0 makes the text wrap at 480 px and
            // grow downward without limit, and the form grows or shrinks to fit.
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Padding = new Padding(12);

            var layout = new TableLayoutPanel { AutoSize = true, ColumnCount = 1, Dock = DockStyle.Fill };
            var label = new Label
            {
                Name = "lblMessage",
                Text = message ?? "",
                AutoSize = true,
                MaximumSize = new Size(480, 0),
                Margin = new Padding(0, 0, 0, 12),
                ForeColor = type == ElbeRelDialog.DialogType.Error ? Color.DarkRed
                          : type == ElbeRelDialog.DialogType.Warning ? Color.DarkOrange : SystemColors.ControlText,
            };
            _buttons = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill };
            layout.Controls.Add(label);
            layout.Controls.Add(_buttons);
            Controls.Add(layout);

            if (yesNo)
            {
                // Enter clicks OK (answer 1). Escape clicks Cancel (answer 2), which goes through
                // the same click handler and gives Result false.
                AcceptButton = AddButton("btnOk", "OK", 1);
                CancelButton = AddButton("btnCancel", "Cancel", 2);
            }
            else
            {
                var ok = AddButton("btnOk", "OK", 1);
                AcceptButton = ok;
                // One button serves both roles, so Escape also answers 1 and sets Result true.
                CancelButton = ok;
            }
        }

        /// <summary>Replaces the buttons with three custom ones; the cross (close box) answers <paramref name="crossButtonIs"/>.</summary>
        public void SetupThree(string button1, string button2, string button3, int crossButtonIs)
        {
            // Drops the OK or Cancel buttons the constructor made before the three new ones are
            // added.
            _buttons.Controls.Clear();
            _three = true;
            _crossButtonIs = crossButtonIs;
            AcceptButton = AddButton("btnButton1", button1, 1);
            AddButton("btnButton2", button2, 2);
            AddButton("btnButton3", button3, 3);
            // With no CancelButton, Escape does nothing, and only the cross produces
            // crossButtonIs.
            CancelButton = null;
        }

        private Button AddButton(string name, string text, int answer)
        {
            var b = new Button { Name = name, Text = text, AutoSize = true, MinimumSize = new Size(80, 26) };
            b.Click += (s, e) =>
            {
                Answer = answer;
                Result = answer == 1;
                // Every button reports DialogResult.OK, Cancel included, so callers must read
                // Answer or Result to tell the choices apart.
                DialogResult = DialogResult.OK;
                Close();
            };
            // RightToLeft flow: add in reverse so the buttons read 1, 2, 3 from the left.
            _buttons.Controls.Add(b);
            // Adding 1, 2, 3 with each moved to index 0 leaves the index order 3, 2, 1. Laid out
            // right to left, 3 sits rightmost and 1 leftmost.
            _buttons.Controls.SetChildIndex(b, 0);
            return b;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Buttons use answers 1 to 3, so 0 means no button was pressed. With SetupThree(...,
            // 3), the cross gives Answer 3 with Result false; even crossButtonIs 1 leaves Result
            // false.
            if (Answer == 0) { Answer = _three ? _crossButtonIs : 0; Result = false; }
            base.OnFormClosing(e);
        }
    }
}
