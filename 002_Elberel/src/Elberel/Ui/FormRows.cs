/*
 * Helpers that place controls down a form, advancing the caller's y. Row puts a 190-wide label at
 * x 10 and the control at x 200, forcing text boxes to 110x20, then moves y by 26. Add puts a
 * control at x 10 and moves y by 24.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ElbeRel.Ui
{
    /// <summary>Lays out a plain options window top to bottom: labelled rows and full-width controls.</summary>
    internal static class FormRows
    {
        public static CheckBox Chk(string name, string text) => new CheckBox { Name = name, Text = text, Size = new Size(300, 20) };

        public static void Row(Form form, ref int y, string label, Control c)
        {
            form.Controls.Add(new Label { Text = label, Location = new Point(10, y + 3), Size = new Size(190, 18) });
            c.Location = new Point(200, y);
            if (c is TextBox) c.Size = new Size(110, 20);
            form.Controls.Add(c);
            y += 26;
        }

        public static void Add(Form form, ref int y, Control c)
        {
            c.Location = new Point(10, y);
            form.Controls.Add(c);
            y += 24;
        }
    }
}
