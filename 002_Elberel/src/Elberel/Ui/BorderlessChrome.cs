using System;
using System.Drawing;
using System.Windows.Forms;

namespace ElbeRel.Ui
{
    /// <summary>
    /// The chrome of a <see cref="CapThemeStyle.Borderless"/> window: no system frame, a palette-coloured
    /// title strip with the window text and a close button, and dragging the window by that strip.
    /// </summary>
    public static class BorderlessChrome
    {
        private const string BarName = "borderlessTitleBar";

        public static void Attach(Form form, CapPalette palette)
        {
            if (form == null || palette == null) return;
            form.FormBorderStyle = FormBorderStyle.None;
            if (form.Controls[BarName] is Panel old) { old.BackColor = palette.Surface; return; }

            var bar = new Panel { Name = BarName, Dock = DockStyle.Top, Height = 32, BackColor = palette.Surface, Tag = "keepcolor" };
            var title = new Label
            {
                Text = form.Text, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft,
                ForeColor = palette.Text, BackColor = Color.Transparent, Padding = new Padding(8, 0, 0, 0),
            };
            var close = new Button
            {
                Name = "btnChromeClose", Text = "✕", Dock = DockStyle.Right, Width = 40,
                FlatStyle = FlatStyle.Flat, ForeColor = palette.Text, BackColor = palette.Surface, TabStop = false,
            };
            close.FlatAppearance.BorderSize = 0;
            close.FlatAppearance.MouseOverBackColor = palette.Danger;
            close.Click += (s, e) => form.Close();
            form.TextChanged += (s, e) => title.Text = form.Text;

            Point? grab = null;
            MouseEventHandler down = (s, e) => { if (e.Button == MouseButtons.Left) grab = e.Location; };
            MouseEventHandler move = (s, e) =>
            {
                if (grab.HasValue) form.Location = new Point(form.Left + e.X - grab.Value.X, form.Top + e.Y - grab.Value.Y);
            };
            MouseEventHandler up = (s, e) => grab = null;
            foreach (Control c in new Control[] { bar, title })
            {
                c.MouseDown += down; c.MouseMove += move; c.MouseUp += up;
            }

            bar.Controls.Add(title);
            bar.Controls.Add(close);
            form.Controls.Add(bar);
        }
    }
}
