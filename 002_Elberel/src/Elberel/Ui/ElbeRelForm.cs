using System;
using System.Collections.Generic;
using ElbeRel.Core.Diagnostics;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ElbeRel.Ui
{
    /// <summary>
    /// Base form for every ElbeRel window. It sets the suite font, guarantees the
    /// ElbeRel icon — <see cref="Form.Icon"/> is a per-form property, so every
    /// dialog would otherwise show the host's default — and, once shown, routes
    /// exceptions from every Button's Click through the shared logger.
    /// </summary>
    public class ElbeRelForm : Form
    {
        // -- implementation ----------------------------------------

        /// <summary>Reflected Control.Events (the per-control EventHandlerList).
        /// Not in the managed ref pack, so reflection is the only way in. Null
        /// (property absent on a future runtime) degrades to no-op.</summary>
        private static readonly PropertyInfo _eventsProp =
            typeof(Component).GetProperty("Events",
                BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>A WinForms event's key in that list is the private static
        /// object field whose value is the HandlerList key — discovered by
        /// identity rather than hoping for a public accessor.</summary>
        private static readonly object _clickKey = ResolveClickKey();

        private bool _buttonsGuarded;

        public ElbeRelForm()
        {
            // Segoe UI 9pt, the Windows standard.
            try { Font = new Font("Segoe UI", 9f); } catch { }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            try
            {
                Assembly asm = typeof(ElbeRelForm).Assembly;
                using (Stream s = asm.GetManifestResourceStream("ElbeRel.Resources.icon.ico"))
                    if (s != null) Icon = new Icon(s);
            }
            catch { }

            // Wrap each button's Click once so a throwing handler is reported
            // through the shared logger instead of dying in the WinForms pump.
            if (!_buttonsGuarded)
            {
                _buttonsGuarded = true;
                try { GuardButtons(this); } catch { }
            }
        }

        /// <summary>Finds the EventHandlerList key a Button's Click actually
        /// uses, by subscribing a sentinel handler and matching it; a wrong key
        /// would silently swallow clicks.</summary>
        private static object ResolveClickKey()
        {
            try
            {
                if (_eventsProp == null) return null;
                using (var probe = new Button())
                {
                    EventHandler sentinel = delegate { };
                    probe.Click += sentinel;
                    var list = (EventHandlerList)_eventsProp.GetValue(probe);
                    foreach (FieldInfo f in typeof(Control).GetFields(
                        BindingFlags.Static | BindingFlags.NonPublic))
                    {
                        if (f.FieldType != typeof(object)) continue;
                        object key = f.GetValue(null);
                        if (key != null && list[key] as EventHandler == sentinel) return key;
                    }
                }
            }
            catch { }
            return null;
        }

        /// <summary>Walks a form's controls wrapping every Button's Click with
        /// the shared logger. Handlers subscribe after construction, so this
        /// runs once the form is shown.</summary>
        public static void GuardButtons(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                Button b = c as Button;
                if (b != null) WrapClick(b);
                if (c.HasChildren) GuardButtons(c);
            }
        }

        private static void WrapClick(Button btn)
        {
            if (_clickKey == null || _eventsProp == null) return;
            var list = (EventHandlerList)_eventsProp.GetValue(btn);
            Delegate d = list[_clickKey];
            var original = d as EventHandler;
            if (original == null) return;

            string ctx = btn.FindForm()?.GetType().Name + ".Button:" + btn.Name;
            EventHandler guarded = (s, e) => ElbeRelError.Guard(() => original(s, e), ctx);
            list.RemoveHandler(_clickKey, original);
            list.AddHandler(_clickKey, guarded);
        }
    }

    /// <summary>
    /// One styling path for every ElbeRel window: the window code calls
    /// <c>Apply(form, style, variant)</c> and reads colours from the
    /// <see cref="CapPalette"/>. It colours the control tree, owner-draws
    /// classic <see cref="TabControl"/>s (filled active tab) and sets the DWM
    /// titlebar, corner and backdrop attributes.
    /// </summary>
    public static class CapTheme
    {
        private const int DWMWA_USE_IMMERSIVE_DARK_MODE = 20;
        private const int DWMWA_WINDOW_CORNER_PREFERENCE = 33;
        private const int DWMWA_SYSTEMBACKDROP_TYPE = 38;

        [DllImport("dwmapi.dll", EntryPoint = "DwmSetWindowAttribute")]
        private static extern int DwmSetWindowAttribute(IntPtr hwnd, int attr, ref int value, int size);

        /// <summary>Brand blue — the accent Mica's own controls use.</summary>
        public static readonly Color DefaultAccent = Color.FromArgb(0x00, 0x78, 0xD7);

        /// <summary>Where every <see cref="TabControl"/> in the suite puts its
        /// tabs — the left edge by default.</summary>
        public static TabAlignment TabPlacement = TabAlignment.Left;

        /// <summary>Filled active-tab header (accent fill) — the suite default.
        /// Flip off for the thin underline accent (e.g. on a light palette).</summary>
        public static bool FilledTabs = true;

        private static readonly ConditionalWeakTable<TabControl, CapPalette> _tabPalettes =
            new ConditionalWeakTable<TabControl, CapPalette>();
        private static readonly ConditionalWeakTable<TabControl, object> _tabWired =
            new ConditionalWeakTable<TabControl, object>();

        /// <summary>Apply the suite's window styling to <paramref name="form"/>.
        /// Call once per form (its constructor suffices — no relayout).</summary>
        public static void Apply(Form form, CapThemeStyle style,
                                 CapThemeVariant variant, Color? accent = null)
        {
            if (form == null) return;
            CapPalette palette = CapPalette.For(variant, accent ?? DefaultAccent);

            form.SuspendLayout();                     // one relayout, not one per op
            try { form.Font = new Font("Segoe UI", 9f); } catch { }      // suite font, before layout → measurement uses it
            form.BackColor = palette.Window;
            form.ForeColor = palette.Text;
            if (style == CapThemeStyle.Borderless)
                BorderlessChrome.Attach(form, palette);
            StyleControlTree(form, palette);
            form.ResumeLayout();

            // The attribute pass needs a live HWND. Apply() may run before
            // Show(), when the handle doesn't exist yet — re-apply on
            // HandleCreated, and on Shown as the fallback.
            EventHandler wire = (s, e) => ApplyWindowAttributes(form, style, palette);
            if (form.IsHandleCreated) wire(form, EventArgs.Empty);
            form.HandleCreated += wire;
            form.Shown         += wire;
            EventHandler icon = (s, e) => ApplyIcon(form);
            form.Shown += icon;   // Apply() runs before Show(): set the icon once a live handle exists
        }

        private static void ApplyIcon(Form form)
        {
            try {
                System.Reflection.Assembly asm = typeof(CapTheme).Assembly;   // ElbeRel.Resources.icon.ico
                using (System.IO.Stream s = asm.GetManifestResourceStream("ElbeRel.Resources.icon.ico"))
                    if (s != null) form.Icon = new Icon(s);
            } catch { }
        }

        /// <summary>
        /// Re-apply window chrome (titlebar, corners, backdrop) on a form.
        /// Does nothing while the form has no handle.
        /// </summary>
        public static void ApplyWindowChrome(Form form,
                                             CapThemeStyle style,
                                             CapThemeVariant variant,
                                             Color? accent = null)
        {
            if (form == null) return;
            ApplyWindowAttributes(form, style, CapPalette.For(variant, accent ?? DefaultAccent));
        }

        /// <summary>Walk a control subtree and restyle its leaves against
        /// <paramref name="palette"/>.</summary>
        public static void StyleControlTree(Control root, CapPalette palette)
        {
            if (root == null || palette == null) return;
            Button accept = root.FindForm()?.AcceptButton as Button;
            StyleControl(root, palette, accept);
        }

        private static void StyleControl(Control c, CapPalette p, Button accept)
        {
            switch (c)
            {
                case Button b:      StyleButton(b, p, b == accept || IsPrimaryTag(b)); break;
                case TextBoxBase tb: tb.BackColor = p.Surface; tb.ForeColor = p.Text; tb.BorderStyle = BorderStyle.FixedSingle; break;
                case ComboBox cb:   cb.FlatStyle = FlatStyle.Flat; cb.BackColor = p.Surface; cb.ForeColor = p.Text; break;
                case ListBox lb:    lb.BackColor = p.Surface; lb.ForeColor = p.Text; lb.BorderStyle = BorderStyle.FixedSingle; break;
                case DataGridView dgv: StyleGrid(dgv, p); break;
                case CheckBox ck:   ck.ForeColor = p.Text; ck.BackColor = Color.Transparent; break;
                case RadioButton rb: rb.ForeColor = p.Text; rb.BackColor = Color.Transparent; break;
                case Label lb:      lb.ForeColor = p.Text; lb.BackColor = Color.Transparent; break;
                case TabControl tc: StyleTabControl(tc, p); break;
                case GroupBox gb:   gb.ForeColor = p.Text; if (!IsKeepColor(gb)) gb.BackColor = p.Window; break;
                case Panel pan:     pan.ForeColor = p.Text; if (!IsKeepColor(pan)) pan.BackColor = p.Window; break;
                default:            c.ForeColor = p.Text; break;
            }
            foreach (Control child in c.Controls) StyleControl(child, p, accept);
        }

        private static void StyleButton(Button b, CapPalette p, bool primary)
        {
            b.FlatStyle = FlatStyle.Flat;
            b.UseVisualStyleBackColor = false;
            b.Cursor = Cursors.Hand;
            if (primary)
            {
                b.BackColor = p.Accent;
                b.ForeColor = p.AccentText;
                b.FlatAppearance.BorderSize = 0;
                b.FlatAppearance.MouseOverBackColor = p.AccentHover;
                b.FlatAppearance.MouseDownBackColor = p.AccentHover;
            }
            else
            {
                b.BackColor = p.Surface;
                b.ForeColor = p.Text;
                b.FlatAppearance.BorderSize = 1;
                b.FlatAppearance.BorderColor = p.Border;
                b.FlatAppearance.MouseOverBackColor = p.SurfaceHover;
                b.FlatAppearance.MouseDownBackColor = p.SurfaceHover;
            }
        }

        private static void StyleGrid(DataGridView dgv, CapPalette p)
        {
            dgv.EnableHeadersVisualStyles = false;
            dgv.BorderStyle = BorderStyle.None;
            dgv.BackgroundColor = p.Window;
            dgv.GridColor = p.Border;
            dgv.DefaultCellStyle.BackColor = p.Surface;
            dgv.DefaultCellStyle.ForeColor = p.Text;
            dgv.DefaultCellStyle.SelectionBackColor = p.Accent;
            dgv.DefaultCellStyle.SelectionForeColor = p.AccentText;
            dgv.ColumnHeadersDefaultCellStyle.BackColor = p.Window;
            dgv.ColumnHeadersDefaultCellStyle.ForeColor = p.SubtleText;
            // Keep the header from flipping back to the OS light-blue when a
            // row/column is clicked.
            dgv.ColumnHeadersDefaultCellStyle.SelectionBackColor = p.Window;
            dgv.RowHeadersDefaultCellStyle.BackColor = p.Window;
            dgv.RowHeadersDefaultCellStyle.ForeColor = p.SubtleText;
            dgv.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
        }

        private static void StyleTabControl(TabControl tc, CapPalette p)
        {
            // Store/refresh this tab's palette so TabDrawItem paints it. Styling
            // may run again on recolour, so the fill always follows.
            _tabPalettes.Remove(tc);
            _tabPalettes.Add(tc, p);
            tc.DrawMode = TabDrawMode.OwnerDrawFixed;
            tc.SizeMode = TabSizeMode.Fixed;
            tc.Alignment = TabPlacement;              // themed tab-header position
            bool vertical = TabPlacement == TabAlignment.Left
                         || TabPlacement == TabAlignment.Right;
            if (vertical)
            {
                tc.Multiline = true;
                tc.ItemSize = new Size(36, 150);
            }
            else
            {
                tc.Multiline = false;
                // Keep the tabs in one row; 34px gives the active tab clear
                // weight over the inactive row.
                tc.ItemSize = new Size(Math.Max(tc.ItemSize.Width, 120), 34);
            }
            foreach (TabPage page in tc.TabPages)
                page.BackColor = p.Window;            // blend the page into the window
            // Wire the owner-draw handler ONCE per control; only the palette
            // mapping refreshes, so repeat styling never stacks handlers.
            object wired;
            if (!_tabWired.TryGetValue(tc, out wired))
            {
                _tabWired.Add(tc, new object());
                tc.DrawItem += TabDrawItem;
            }
            tc.Invalidate();
        }

        private static void TabDrawItem(object sender, DrawItemEventArgs e)
        {
            TabControl tc = (TabControl)sender;
            if (!_tabPalettes.TryGetValue(tc, out CapPalette p)) return;
            bool sel = e.Index == tc.SelectedIndex;
            bool vertical = tc.Alignment == TabAlignment.Left
                         || tc.Alignment == TabAlignment.Right;
            Rectangle r = tc.GetTabRect(e.Index);
            Color back = sel ? (FilledTabs ? p.Accent : p.Window)
                             : (FilledTabs ? p.Surface : p.Window);
            Color fore = sel ? (FilledTabs ? p.AccentText : p.Text) : p.SubtleText;

            using (var fill = new SolidBrush(back))
                e.Graphics.FillRectangle(fill, r);

            // Thin coloured indicator on the active tab (when not filled) —
            // along the tab's inner edge.
            if (sel && !FilledTabs)
            {
                using (var ind = new SolidBrush(p.Accent))
                    e.Graphics.FillRectangle(ind,
                        vertical ? new Rectangle(r.Left, r.Top, 3, r.Height)
                                 : new Rectangle(r.Left, r.Bottom - 2, r.Width, 2));
            }

            // Inset the text off the accent strip so it never collides with it.
            Rectangle tr = vertical ? new Rectangle(r.Left + 12, r.Top, r.Width - 14, r.Height) : r;
            try
            {
                using (var sf = new StringFormat(StringFormatFlags.NoWrap))
                {
                    sf.Alignment = vertical ? StringAlignment.Near : StringAlignment.Center;
                    sf.LineAlignment = StringAlignment.Center;
                    sf.Trimming = StringTrimming.EllipsisCharacter;
                    using (var txt = new SolidBrush(fore))
                        e.Graphics.DrawString(tc.TabPages[e.Index].Text,
                            tc.Font ?? SystemFonts.DefaultFont, txt, tr, sf);
                }
            }
            catch { }
        }

        private static bool IsKeepColor(Control c)
            => string.Equals(c.Tag as string, "keepcolor", StringComparison.OrdinalIgnoreCase);

        private static bool IsPrimaryTag(Control c)
            => string.Equals(c.Tag as string, "primary", StringComparison.OrdinalIgnoreCase);

        private static void ApplyWindowAttributes(Form form, CapThemeStyle style, CapPalette palette)
        {
            if (!form.IsHandleCreated) return;
            IntPtr hwnd = form.Handle;
            try
            {
                // Titlebar colour follows the palette: dark caption only for the
                // dark palette; corners are rounded either way.
                int dark = palette.IsDark ? 1 : 0;
                DwmSetWindowAttribute(hwnd, DWMWA_USE_IMMERSIVE_DARK_MODE, ref dark, sizeof(int));
                int corner = 2;                            // DWMWCP_ROUND
                DwmSetWindowAttribute(hwnd, DWMWA_WINDOW_CORNER_PREFERENCE, ref corner, sizeof(int));
                if (style == CapThemeStyle.Mica)
                {
                    int backdrop = 2;                      // DWMSBT_MAINWINDOW (Mica)
                    DwmSetWindowAttribute(hwnd, DWMWA_SYSTEMBACKDROP_TYPE, ref backdrop, sizeof(int));
                }
            }
            catch { }
        }
    }
}
