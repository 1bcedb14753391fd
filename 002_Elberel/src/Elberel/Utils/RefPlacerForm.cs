/*
 * Shows the placer's controls and reports each user action as an event, holding no geometry
 * itself. The command subscribes to the events and reads the current inputs back through the
 * read-only properties. Every parameter change goes through param_Changed, which raises
 * ParametersChanged unless Suppress is set. Suppress is also set while values are loaded, so
 * loading does not trigger a recompute. When Use opposite is on, the move grid is disabled and
 * mirrors the opposite of the reference anchor. The gap value and the gap checkbox are read from
 * user preferences in the constructor and written back when the window closes.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using ElbeRel.Core;
using ElbeRel.Relative;
using ElbeRel.Ui;

namespace ElbeRel.Utils
{
    /// <summary>
    /// UI of the reference placer — a floating tool window.
    /// Holds no geometry logic: every interaction raises an event.
    /// </summary>
    public partial class RefPlacerForm : ElbeRelForm
    {
        // sticky user preferences (gap value + gap checkbox), in the
        // Core.UserPreferences store
        private const string PrefGapValue = "refplacer.gapvalue";
        /// <summary>
        /// Holds the text of bool.ToString(), "True" or "False", which bool.TryParse reads back
        /// without regard to case.
        /// </summary>
        private const string PrefGapCheck = "refplacer.gapcb";

        /// <summary>
        /// Index i is cast straight to CapAlignment. Index 0 is bottom-left, 4 is the centre and 8
        /// is top-right.
        /// </summary>
        private RadioButton[] _refGrid;
        private RadioButton[] _moveGrid;

        /// <summary>
        /// Raised only on user actions; the subscriber does the selection, placement and acceptance
        /// work.
        /// </summary>
        public event EventHandler SelectReferenceClicked;
        public event EventHandler SelectMoveesClicked;
        public event EventHandler ParametersChanged;
        public event EventHandler ProcessClicked;
        public event EventHandler AcceptClicked;
        public event EventHandler ResetClicked;
        public event EventHandler AxisModeChanged;

        /// <summary>True while a control is loading values programmatically:
        /// swallows changed notifications so loading does not recompute.</summary>
        public bool Suppress { get; set; }

        public RefPlacerForm()
        {
            InitializeComponent();
            LoadPrefs();
            // Runs once so the move grid starts disabled and shows the opposite anchor, because
            // Use opposite starts checked.
            UpdateOppositeState();
        }

        // -- inputs for the command --
        public bool PointAsReference => chkPointRef.Checked;
        public bool UseOpposite => chkUseOpposite.Checked;
        public bool CapDynamic => chkCapDynamic.Checked;
        public bool GapEnabled => chkGap.Checked;

        public double GapValue
        {
            get
            {
                // A comma becomes a dot, so "2,5" reads as 2.5. Text that does not parse, such as
                // "1,000.5" (which becomes "1.000.5"), gives 0.0.
                var s = txtGap.Text?.Trim().Replace(',', '.');
                return double.TryParse(s, NumberStyles.Float,
                    CultureInfo.InvariantCulture, out var v) ? v : 0.0;
            }
        }

        /// <summary>
        /// Only X wins over Only Y, and All is the fallback.
        /// </summary>
        public RefPlacerAxis AxisMode =>
            rdoOnlyX.Checked ? RefPlacerAxis.OnlyX :
            rdoOnlyY.Checked ? RefPlacerAxis.OnlyY :
            RefPlacerAxis.All;

        public CapAlignment RefAnchor => GridValue(_refGrid);
        public CapAlignment MoveAnchor => GridValue(_moveGrid);

        private static CapAlignment GridValue(RadioButton[] grid)
        {
            for (var i = 0; i < grid.Length; i++)
                if (grid[i].Checked) return (CapAlignment)i;
            // Fallback used only if no button in the grid is checked.
            return CapAlignment.MiddleCenter;
        }

        // 3x3 grid of anchor buttons, bottom row first; the middle one starts checked
        private RadioButton[] BuildGrid(Panel host, EventHandler handler)
        {
            var grid = new RadioButton[9];
            for (var i = 0; i < 9; i++)
            {
                // Row 0 is drawn at the bottom because y = 8 + (2 - row) * 24. For example, i = 5
                // gives row 1 and column 2, which is drawn at (68, 32), the right button of the
                // middle row.
                var row = i / 3;
                var col = i % 3;
                var rb = new RadioButton
                {
                    Location = new System.Drawing.Point(8 + col * 30, 8 + (2 - row) * 24),
                    Size = new System.Drawing.Size(16, 16),
                    Text = ""
                };
                // The handler is attached before grid[4] is checked, so it fires during
                // construction while the grid field is still null.
                rb.CheckedChanged += handler;
                host.Controls.Add(rb);
                grid[i] = rb;
            }
            grid[4].Checked = true;
            return grid;
        }

        public void SetStatus(string text) => lblStatus.Text = text ?? "";

        // -- behavior --
        private void UpdateOppositeState()
        {
            var enabled = chkUseOpposite.Checked;
            foreach (var rb in _moveGrid) rb.Enabled = !enabled;
            if (enabled) ShowOppositeSelection();
        }

        private void ShowOppositeSelection()
        {
            // Needed because refGrid_Changed runs during BuildGrid, before InitializeComponent
            // assigns _refGrid.
            if (_refGrid == null || _moveGrid == null) return; // grids still being built
            var o = CapAlignmentX.Opposite(RefAnchor);
            // The old Suppress value is saved and restored, so a caller that already set Suppress
            // keeps it. The move grid's own change event is swallowed, and the calling handler
            // raises ParametersChanged just once.
            var prev = Suppress;
            Suppress = true;
            _moveGrid[(int)o].Checked = true;
            Suppress = prev;
        }

        // -- sticky preferences --
        private void LoadPrefs()
        {
            Suppress = true;
            txtGap.Text = UserPreferences.Read(PrefGapValue, "1");
            // A missing or unparsable stored value leaves the gap unchecked.
            chkGap.Checked = bool.TryParse(UserPreferences.Read(PrefGapCheck, ""), out var gc) && gc;
            Suppress = false;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Written before base.OnFormClosed, so the values are stored even if the window is
            // closed with the gap text left unparsable.
            UserPreferences.Write(PrefGapValue, txtGap.Text);
            UserPreferences.Write(PrefGapCheck, chkGap.Checked.ToString());
            base.OnFormClosed(e);
        }

        // -- button/control events --
        private void btnSelectRef_Click(object sender, EventArgs e)
        {
            SelectReferenceClicked?.Invoke(this, EventArgs.Empty);
        }

        private void btnSelectMove_Click(object sender, EventArgs e)
        {
            SelectMoveesClicked?.Invoke(this, EventArgs.Empty);
        }

        private void btnProcess_Click(object sender, EventArgs e)
        {
            ProcessClicked?.Invoke(this, EventArgs.Empty);
        }

        private void btnAccept_Click(object sender, EventArgs e)
        {
            AcceptClicked?.Invoke(this, EventArgs.Empty);
        }

        private void btnReset_Click(object sender, EventArgs e)
        {
            ResetClicked?.Invoke(this, EventArgs.Empty);
        }

        private void chkPointRef_Click(object sender, EventArgs e)
        {
            // Only relabels the button; it raises no event.
            btnSelectRef.Text = chkPointRef.Checked ? "Click reference\npoint" : "Select reference\nobjects";
        }

        private void chkCapDynamic_Click(object sender, EventArgs e)
        {
            // dynamic mode: results follow parameters; otherwise Process is needed
            btnProcess.Visible = !chkCapDynamic.Checked;
        }

        private void chkUseOpposite_Click(object sender, EventArgs e)
        {
            // A CheckBox updates Checked before Click fires, so this reads the new state.
            UpdateOppositeState();
            param_Changed(sender, e);
        }

        private void refGrid_Changed(object sender, EventArgs e)
        {
            // CheckedChanged fires for both the button being cleared and the one being set.
            // Returning early for the cleared one means one change notifies only once.
            if (!((RadioButton)sender).Checked) return; // the now-unchecked one
            if (chkUseOpposite.Checked) ShowOppositeSelection();
            param_Changed(sender, e);
        }

        private void moveGrid_Changed(object sender, EventArgs e)
        {
            if (!((RadioButton)sender).Checked) return;
            param_Changed(sender, e);
        }

        private void axis_Changed(object sender, EventArgs e)
        {
            if (!((RadioButton)sender).Checked) return;
            // The axis-limited modes disable the gap and turn it off. AxisModeChanged is raised
            // before ParametersChanged.
            var isAxis = rdoOnlyX.Checked || rdoOnlyY.Checked;
            chkGap.Enabled = !isAxis;
            if (isAxis) chkGap.Checked = false;
            AxisModeChanged?.Invoke(this, EventArgs.Empty);
            param_Changed(sender, e);
        }

        private void chkGap_Click(object sender, EventArgs e) => param_Changed(sender, e);

        private void txtGap_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Enter) return;
            // The key press is consumed, so Enter is not handled as ordinary input by the
            // single-line box.
            e.SuppressKeyPress = true;
            if (chkGap.Enabled) chkGap.Checked = true; // ENTER enables the gap when allowed
            param_Changed(sender, e);
        }

        private void param_Changed(object sender, EventArgs e)
        {
            // Single gate for all parameter notifications, so setting Suppress silences every
            // control.
            if (Suppress) return;
            ParametersChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
