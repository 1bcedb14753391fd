/*
 * Provides a WinForms window for loading, editing, saving and previewing capjson geometry text.
 * Files come in through the Open dialog, drag-and-drop or Reload. LoadFile puts the text into the
 * editor, records the path and parses it, and each parse clears the viewer and redraws whatever
 * type first yields content. Parsing, stationing and saving all read the editor text, so typed
 * edits are drawn only after Parse (F6). Station marks are computed from that same text and kept
 * in the viewer's probe overlay, apart from the parsed geometry.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ElbeRel.Ui;

namespace Geometry.Rendering
{
    /// <summary>
    /// Lightweight preview + debug form for .capjson files. Loads the file or
    /// accepts drag-and-drop, tries MultiCurve / Curve / Points in that order,
    /// and renders via GeometryViewer. Doubles as an in-form text editor so
    /// you can paste / tweak JSON and re-parse without rebuilding. Use the
    /// "Save as…" menu item to export the edited content.
    /// </summary>
    public class CapJsonPreviewForm : ElbeRelForm
    {
        /// <summary>
        /// Holds both the parsed geometry and the separate probe overlay that the station marks go
        /// into.
        /// </summary>
        private GeometryViewer _viewer;
        private TextBox _txtJson;
        private SplitContainer _split;
        private Label _lblStatus;
        /// <summary>
        /// Set only after a successful load or save. While it is null, Reload refuses to run and
        /// Save as suggests "untitled.capjson".
        /// </summary>
        private string _currentFile;

        /// <summary>
        /// AllowDrop must be true, or the DragEnter and DragDrop handlers attached by HookDragDrop
        /// never fire.
        /// </summary>
        public CapJsonPreviewForm()
        {
            Text = "CapJson preview";
            Size = new Size(1100, 700);
            StartPosition = FormStartPosition.CenterScreen;
            Font = new Font("Segoe UI", 9f);
            AllowDrop = true;

            BuildUi();
            HookDragDrop();
        }

        /// <summary>
        /// Docked controls are added in this order: menu, the two top strips, split, then status
        /// bar.
        /// </summary>
        private void BuildUi()
        {
            // Menu
            var menu = new MenuStrip();
            var fileMenu = new ToolStripMenuItem("&File");
            // The shortcut text after the tab is only a display hint. The keys themselves are
            // handled by the form's KeyDown handler further down.
            fileMenu.DropDownItems.Add("&Open…\tCtrl+O", null, (s, e) => DoOpen());
            fileMenu.DropDownItems.Add("&Reload\tF5", null, (s, e) => DoReload());
            fileMenu.DropDownItems.Add("&Save as…", null, (s, e) => DoSaveAs());
            fileMenu.DropDownItems.Add(new ToolStripSeparator());
            fileMenu.DropDownItems.Add("E&xit", null, (s, e) => Close());
            menu.Items.Add(fileMenu);

            var viewMenu = new ToolStripMenuItem("&View");
            viewMenu.DropDownItems.Add("&Fit\tMiddle-click", null, (s, e) => _viewer.FitAll());
            viewMenu.DropDownItems.Add("&Clear viewer\tCtrl+L", null, (s, e) => _viewer.Clear());
            viewMenu.DropDownItems.Add("&Parse JSON\tF6", null, (s, e) => DoParse());
            menu.Items.Add(viewMenu);

            Controls.Add(menu);
            MainMenuStrip = menu;

            // Top strip with Open button.
            var topStrip = new FlowLayoutPanel
            {
                Dock = DockStyle.Top,
                AutoSize = true,
                Padding = new Padding(6, 4, 6, 4),
                FlowDirection = FlowDirection.LeftToRight,
            };
            var btnOpen = new Button { Text = "Open…", AutoSize = true };
            btnOpen.Click += (s, e) => DoOpen();
            topStrip.Controls.Add(btnOpen);
            var btnParse = new Button { Text = "Parse JSON", AutoSize = true };
            btnParse.Click += (s, e) => DoParse();
            topStrip.Controls.Add(btnParse);
            var btnFit = new Button { Text = "Fit", AutoSize = true };
            btnFit.Click += (s, e) => _viewer.FitAll();
            topStrip.Controls.Add(btnFit);
            var btnClear = new Button { Text = "Clear viewer", AutoSize = true };
            btnClear.Click += (s, e) => _viewer.Clear();
            topStrip.Controls.Add(btnClear);
            Controls.Add(topStrip);

            // Stations row.
            var stationsStrip = new FlowLayoutPanel
            {
                Dock = DockStyle.Top,
                AutoSize = true,
                Padding = new Padding(6, 0, 6, 4),
                FlowDirection = FlowDirection.LeftToRight,
            };
            stationsStrip.Controls.Add(new Label
            {
                Text = "Stations:",
                AutoSize = true,
                Margin = new Padding(0, 6, 4, 0),
                Font = new Font(Font, FontStyle.Bold)
            });
            stationsStrip.Controls.Add(new Label { Text = "minor", AutoSize = true, Margin = new Padding(0, 6, 2, 0) });
            var txtMinor = new TextBox { Text = "100", Width = 50 };
            stationsStrip.Controls.Add(txtMinor);
            stationsStrip.Controls.Add(new Label { Text = "major", AutoSize = true, Margin = new Padding(6, 6, 2, 0) });
            var txtMajor = new TextBox { Text = "1000", Width = 60 };
            stationsStrip.Controls.Add(txtMajor);
            var chkInit = new CheckBox { Text = "Init", AutoSize = true, Margin = new Padding(8, 4, 0, 0) };
            var chkFinal = new CheckBox { Text = "Final", AutoSize = true, Margin = new Padding(4, 4, 0, 0) };
            var chkE20 = new CheckBox { Text = "Estaca 20", AutoSize = true, Margin = new Padding(4, 4, 0, 0) };
            stationsStrip.Controls.Add(chkInit);
            stationsStrip.Controls.Add(chkFinal);
            stationsStrip.Controls.Add(chkE20);
            var btnStation = new Button { Text = "Add stations", AutoSize = true };
            btnStation.Click += (s, e) =>
            {
                // Unreadable box contents fall back to 100 and 1000. A comma decimal such as "2,5"
                // still parses as 2.5 through ParseDoubleOr.
                double minor = ParseDoubleOr(txtMinor.Text, 100);
                double major = ParseDoubleOr(txtMajor.Text, 1000);
                DoAddStations(minor, major, chkInit.Checked, chkFinal.Checked, chkE20.Checked);
            };
            stationsStrip.Controls.Add(btnStation);
            var btnClearStations = new Button { Text = "Clear stations", AutoSize = true };
            // Removes only the station overlay. The geometry drawn by the last parse stays on
            // screen.
            btnClearStations.Click += (s, e) => { _viewer.ClearProbes(); _lblStatus.Text = "Station overlay cleared."; };
            stationsStrip.Controls.Add(btnClearStations);
            Controls.Add(stationsStrip);

            // Split: JSON text editor on the left, viewer on the right.
            _split = new SplitContainer
            {
                Dock = DockStyle.Fill,
                Orientation = Orientation.Vertical,
            };

            _txtJson = new TextBox
            {
                Dock = DockStyle.Fill,
                Multiline = true,
                ScrollBars = ScrollBars.Both,
                WordWrap = false,
                AcceptsTab = true,
                AcceptsReturn = true,
                Font = new Font(FontFamily.GenericMonospace, 9f),
            };
            _split.Panel1.Controls.Add(_txtJson);

            _viewer = new GeometryViewer { Dock = DockStyle.Fill };
            // The lambda reads _lblStatus when it runs, not when it is created, so assigning the
            // label a few lines later is fine.
            _viewer.CursorWorldChanged = (wx, wy) => _lblStatus.Text = $"world ({wx:F4}, {wy:F4})";
            _split.Panel2.Controls.Add(_viewer);

            Controls.Add(_split);

            _lblStatus = new Label
            {
                Dock = DockStyle.Bottom,
                Height = 22,
                BorderStyle = BorderStyle.Fixed3D,
                Padding = new Padding(6, 3, 6, 3),
                Text = "Drop a .json or .capjson file, or use File ▸ Open.",
            };
            Controls.Add(_lblStatus);

            // WinForms lays out docked controls in reverse z-order. Bringing the Fill split to the
            // front makes it take only the space left by the top strips and the bottom status bar.
            _split.BringToFront();

            // Set both panel minimums + a safe initial splitter position AFTER the form has
            // a real width. Doing this at construction time would exceed the default
            // splitter range (~0 px wide at construction) and throw.
            Shown += (s, e) =>
            {
                // At 400 px or narrower, the defaults are kept. With a 1000 px split, each panel
                // gets a 150 px minimum and the splitter sits at 400.
                if (_split.Width > 400)
                {
                    _split.Panel1MinSize = 150;
                    _split.Panel2MinSize = 150;
                    _split.SplitterDistance = (int)(_split.Width * 0.4);
                }
            };

            // KeyPreview lets the form see keys before the focused editor does, so F5, F6, Ctrl+O
            // and Ctrl+L still work while typing JSON.
            KeyPreview = true;
            KeyDown += (s, e) =>
            {
                if (e.Control && e.KeyCode == Keys.O) { DoOpen(); e.Handled = true; }
                else if (e.KeyCode == Keys.F5) { DoReload(); e.Handled = true; }
                else if (e.KeyCode == Keys.F6) { DoParse(); e.Handled = true; }
                else if (e.Control && e.KeyCode == Keys.L) { _viewer.Clear(); e.Handled = true; }
            };
        }

        private void HookDragDrop()
        {
            DragEnter += (s, e) =>
            {
                if (e.Data.GetDataPresent(DataFormats.FileDrop))
                    e.Effect = DragDropEffects.Copy;
            };
            DragDrop += (s, e) =>
            {
                // Only the first dropped file is loaded; any other files in the drop are ignored.
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                if (files.Length > 0) LoadFile(files[0]);
            };
        }

        private void DoOpen()
        {
            using (var dlg = new OpenFileDialog
            {
                Filter = "CapJson / JSON (*.capjson;*.json)|*.capjson;*.json|All files (*.*)|*.*",
                Title = "Open capjson file",
            })
            {
                // Cancelling the dialog leaves the editor, path and viewer unchanged.
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    LoadFile(dlg.FileName);
            }
        }

        private void DoReload()
        {
            if (string.IsNullOrEmpty(_currentFile))
            {
                _lblStatus.Text = "Nothing loaded — use File ▸ Open first.";
                return;
            }
            // Re-reads the file from disk, which replaces any unsaved edits in the editor.
            LoadFile(_currentFile);
        }

        private void DoSaveAs()
        {
            using (var dlg = new SaveFileDialog
            {
                Filter = "CapJson (*.capjson)|*.capjson|JSON (*.json)|*.json|All files (*.*)|*.*",
                Title = "Save capjson as…",
                FileName = string.IsNullOrEmpty(_currentFile) ? "untitled.capjson" : Path.GetFileName(_currentFile),
            })
            {
                // If the write throws, _currentFile and the title keep their previous values
                // because they are assigned after WriteAllText.
                if (dlg.ShowDialog(this) != DialogResult.OK) return;
                try
                {
                    // Writes the editor text as it stands, even if it has not been parsed since it
                    // was edited.
                    File.WriteAllText(dlg.FileName, _txtJson.Text);
                    _currentFile = dlg.FileName;
                    Text = "CapJson preview — " + Path.GetFileName(dlg.FileName);
                    _lblStatus.Text = "Saved " + dlg.FileName;
                }
                catch (Exception ex)
                {
                    _lblStatus.Text = "Save failed: " + ex.Message;
                }
            }
        }

        /// <summary>
        /// Public so other code can open a file directly. A read failure leaves the editor, path
        /// and title untouched. An exception from DoParse is also caught here and reported as "Load
        /// failed", even though the editor and path were already updated.
        /// </summary>
        public void LoadFile(string path)
        {
            try
            {
                string text = File.ReadAllText(path);
                _txtJson.Text = text;
                _currentFile = path;
                Text = "CapJson preview — " + Path.GetFileName(path);
                DoParse();
            }
            catch (Exception ex)
            {
                _lblStatus.Text = "Load failed: " + ex.Message;
            }
        }

        private void DoParse()
        {
            string json = _txtJson.Text;
            // Empty or whitespace-only text returns before the viewer is cleared, so the previous
            // drawing stays.
            if (string.IsNullOrWhiteSpace(json))
            {
                _lblStatus.Text = "JSON empty.";
                return;
            }

            // Clearing first makes each parse replace the drawing instead of adding to it. If
            // nothing parses, the viewer is left empty.
            _viewer.Clear();
            string type = TryParseAndAdd(json);

            if (type == null)
                _lblStatus.Text = "Couldn't parse as Curve / MultiCurve / Points.";
            else
                _lblStatus.Text = "Parsed as " + type + ". Middle-click viewer for fit.";
        }

        private void DoAddStations(double minor, double major, bool includeInit, bool includeFinal, bool estacaDe20)
        {
            string json = _txtJson.Text;
            if (string.IsNullOrWhiteSpace(json))
            {
                _lblStatus.Text = "JSON empty.";
                return;
            }

            // The three checkboxes are passed straight through to the curve stationing as options.
            var opts = new StationOptions
            {
                IncludeInitial = includeInit,
                IncludeFinal   = includeFinal,
                EstacaDe20     = estacaDe20,
            };

            int majorCount = 0, minorCount = 0;

            var multi = new MultiCurve();
            // Follows the same MultiCurve-then-Curve order as TryParseAndAdd, but Points cannot be
            // stationed. Each curve of a MultiCurve is stationed on its own and the counts are
            // summed.
            if (multi.FromCapJson(json) && multi.Curves.Count > 0)
            {
                foreach (Curve c in multi.Curves)
                   AddMarks(c.EixoEstaq(minor, major, opts), ref majorCount, ref minorCount);
            }
            else
            {
                var curve = new Curve();
                // A Curve must both parse and have at least one element. Otherwise the method
                // reports that there is nothing to station and leaves the overlay as it was.
                if (curve.FromCapJson(json, 0, true) && curve.CurveElements.Count > 0)
                {
                    AddMarks(curve.EixoEstaq(minor, major, opts), ref majorCount, ref minorCount);
                }
                else
                {
                    _lblStatus.Text = "No Curve / MultiCurve in JSON to station.";
                    return;
                }
            }

            // New marks are added to the existing overlay. Invalidate forces a repaint because the
            // probes went straight into the viewer.
            _lblStatus.Text = $"Added {majorCount} major + {minorCount} minor station marks.";
            _viewer.Invalidate();
        }

        /// <summary>
        /// Tries invariant culture first, so "1.5" works. It then swaps commas for dots, so "1,5"
        /// becomes 1.5. Mixed input such as "1.000,5" becomes "1.000.5", fails both tries and
        /// returns the fallback. Null text also returns the fallback.
        /// </summary>
        private static double ParseDoubleOr(string text, double fallback)
        {
            if (double.TryParse(text, System.Globalization.NumberStyles.Float,
                                System.Globalization.CultureInfo.InvariantCulture, out double v))
                return v;
            if (double.TryParse(text?.Replace(',', '.'), System.Globalization.NumberStyles.Float,
                                System.Globalization.CultureInfo.InvariantCulture, out v))
                return v;
            return fallback;
        }

        /// <summary>Parse JSON and add to viewer. Returns a label describing what was added, or null on failure.</summary>
        private string TryParseAndAdd(string json)
        {
            var multi = new MultiCurve();
            // Success needs both a true result and at least one curve. A MultiCurve with no curves
            // falls through to the Curve attempt.
            if (multi.FromCapJson(json) && multi.Curves.Count > 0)
            {
                _viewer.Add(multi);
                return "MultiCurve (" + multi.Curves.Count + " curves)";
            }

            var curve = new Curve();
            // The returned label's count is reported in the status bar by DoParse.
            if (curve.FromCapJson(json, 0, true) && curve.CurveElements.Count > 0)
            {
                _viewer.Add(curve);
                return "Curve (" + curve.CurveElements.Count + " elements)";
            }

            var pts = new Points();
            // Points is the last resort. If it also yields nothing, the caller receives null and
            // shows the failure message.
            if (pts.FromCapJson(json) && pts.Point.Count > 0)
            {
                _viewer.Add(pts);
                return "Points (" + pts.Point.Count + " points)";
            }

            return null;
        }

        // Helper: stamp StationMarks into the viewer's probe overlay.
        private void AddMarks(System.Collections.Generic.IReadOnlyList<StationMark> marks,
                              ref int majorCount, ref int minorCount)
        {
            // Major marks become labelled hit probes and minor marks become unlabelled foot
            // probes. The ref counters let several curves add to one running total.
            foreach (var mark in marks)
            {
                var p = new Point(mark.X, mark.Y);
                if (mark.IsMajor)
                {
                    _viewer.AddProbeHit(p, mark.MajorLabel);
                    majorCount++;
                }
                else
                {
                    _viewer.AddProbeFoot(p, null);
                    minorCount++;
                }
            }
        }
    }
}
