/*
 * Shows the selected drawing geometry as text in one of six formats, or parses GeoJSON or CapJSON
 * text back into a single curve for the caller to add. The caller sets InputCurve before showing
 * the dialog. Load then sets up the mode and fills the text box. Format, direction and convert
 * changes regenerate the text only in entities-to-text mode. In text-to-entities mode, the action
 * button parses the box, can project lat/lon to the chosen zone, stores ResultCurve, sets
 * ImportRequested and closes with OK.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ElbeRel.Core.Coordinates;
using Geometry.Export;
using Geometry;
using ElbeRel.Ui;

namespace ElbeRel.Geo
{
	// "Entity to Geo Format": converts the geometry selected in the drawing (KML, GPX,
	// GeoJSON, EsriJSON, CapJSON, CAD Script) to text, or parses text back into geometry.
	// Tab Main holds the format radios, Save as..., Copy to clipboard, the direction
	// (entities→text / text→entities), coord sys, Convert and GeoJSON property.
	// Tabs KMZ Vertical and KMZ Horizontal only show an informational label.
	public class EntityGeoFormatsForm : ElbeRelForm
	{
		private TabControl tabs;
		private TabPage tabMain, tabKmzVert, tabKmzHoriz;

		// ---- Main tab ----
		private GroupBox grpConvert;
		private RadioButton rdoKml, rdoGpx, rdoGeoJson, rdoEsriJson, rdoCapJson, rdoCadScript;
		private TextBox txtContent;
		private Button btnSave, btnClipboard;
		private RadioButton rdoEntsToText, rdoTextToEnts;
		private Button btnAction;
		private Label lblCoord;
		private ComboBox cmbCoordSys;
		private CheckBox chkConvert;
		private Label lblProperty;
		private TextBox txtProperty;
		private Label lblKmzVert, lblKmzHoriz;

		/// <summary>Selected geometry as a Curve (CapJSON-compatible, in drawing coords).</summary>
		public Curve InputCurve { get; set; }

		/// <summary>Parsed geometry to add as entities (Text→entities mode).</summary>
		public Curve ResultCurve { get; private set; }

		/// <summary>True when the user chose to import text as entities.</summary>
		public bool ImportRequested { get; private set; }

		public bool ConvertCoords { get { return chkConvert.Checked; } }
		/// <summary>
		/// Falls back to "UTM-22" when the list has no selection, so callers always get a zone
		/// string.
		/// </summary>
		public string CoordSys { get { return (cmbCoordSys.SelectedItem as string) ?? "UTM-22"; } }
		public string GeoJsonProperty { get { return txtProperty.Text.Trim(); } }

		private enum Fmt { Kml, Gpx, GeoJson, EsriJson, CapJson, CadScript }

		public EntityGeoFormatsForm()
		{
			InitializeComponent();
			// Zones 18 through 25 inclusive give eight entries, and the default must match one of
			// them for the selection to stick.
			for (int z = 18; z <= 25; z++) cmbCoordSys.Items.Add("UTM-" + z.ToString());
			cmbCoordSys.SelectedItem = "UTM-22";

			rdoKml.CheckedChanged += FormatChanged;
			rdoGpx.CheckedChanged += FormatChanged;
			rdoGeoJson.CheckedChanged += FormatChanged;
			rdoEsriJson.CheckedChanged += FormatChanged;
			rdoCapJson.CheckedChanged += FormatChanged;
			rdoCadScript.CheckedChanged += FormatChanged;
			chkConvert.CheckedChanged += FormatChanged;
			rdoEntsToText.CheckedChanged += DirectionChanged;
			rdoTextToEnts.CheckedChanged += DirectionChanged;
			btnAction.Click += BtnAction_Click;
			btnSave.Click += BtnSave_Click;
			btnClipboard.Click += BtnClipboard_Click;

			// Deferred to Load because InputCurve is assigned after construction, so the first
			// rendering must wait until the caller has set it.
			Load += delegate { UpdateMode(); RefreshOutput(); };
		}

		// ---- helpers ----
		private Fmt SelectedFormat()
		{
			if (rdoKml.Checked) return Fmt.Kml;
			if (rdoGpx.Checked) return Fmt.Gpx;
			if (rdoGeoJson.Checked) return Fmt.GeoJson;
			if (rdoEsriJson.Checked) return Fmt.EsriJson;
			if (rdoCadScript.Checked) return Fmt.CadScript;
			// CapJSON is the fallback when no other radio is checked, matching the designer's
			// default check.
			return Fmt.CapJson;
		}

		private void FormatChanged(object sender, EventArgs e)
		{
			var rb = sender as RadioButton;
			// Switching radios fires CheckedChanged on both the old and the new button; ignoring
			// the unchecked one avoids a second regeneration. chkConvert is not a RadioButton, so
			// rb is null and it always proceeds.
			if (rb != null && !rb.Checked) return;
			if (rdoEntsToText.Checked) RefreshOutput();
		}

		private void DirectionChanged(object sender, EventArgs e)
		{
			var rb = sender as RadioButton;
			if (rb != null && !rb.Checked) return;
			UpdateMode();
			if (rdoEntsToText.Checked) RefreshOutput();
		}

		private void UpdateMode()
		{
			bool toText = rdoEntsToText.Checked;
			// The box is read-only while it shows generated text, and editable for pasting when
			// importing.
			txtContent.ReadOnly = toText;
			btnAction.Text = toText ? "Entities to text" : "Text to entities";
		}

		private void RefreshOutput()
		{
			if (!rdoEntsToText.Checked) return; // text→entities: user types/pastes; nothing to render
			if (InputCurve == null || InputCurve.Count == 0)
			{
				txtContent.Text = "(no geometry selected)";
				return;
			}
			// Errors are written into the box instead of a message box, so a bad format choice
			// never interrupts the user.
			try { txtContent.Text = Generate(SelectedFormat()); }
			catch (Exception ex) { txtContent.Text = "(conversion error: " + ex.Message + ")"; }
		}

		/// <summary>Serializes the input curve to the selected format.</summary>
		private string Generate(Fmt fmt)
		{
			// Captured into locals so the projector delegate below uses the values current at
			// generation time.
			string coordSys = CoordSys;
			bool convert = ConvertCoords;
			switch (fmt)
			{
			case Fmt.Kml:
				// KML takes the inverse of the Convert flag as its third argument.
				return KmlGpxExport.CurveToKml(InputCurve, coordSys, !convert);
			case Fmt.Gpx:
				// GPX receives the zone but not the Convert flag.
				return KmlGpxExport.CurveToGpx(InputCurve, coordSys);
			case Fmt.EsriJson:
				return InputCurve.ToEsriJson(false, true, false);
			case Fmt.CapJson:
				return InputCurve.ToCapJson(true);
			case Fmt.CadScript:
				return InputCurve.ToAcadScript();
			default: // GeoJson
				GeometryGeoJsonExporter gj = new GeometryGeoJsonExporter();
				if (convert)
				{
					// Returns (lng, lat), so x becomes longitude. If conversion fails, the raw
					// drawing coordinates pass through unchanged instead of aborting the export.
					gj.Projector = delegate(double x, double y) {
						double lat, lng;
						if (CoordinateConverter.ProjectedToLatLng(coordSys, x, y, out lat, out lng))
							return new System.ValueTuple<double, double>(lng, lat);
						return new System.ValueTuple<double, double>(x, y);
					};
				}
				return gj.Export(InputCurve);
			}
		}

		private void BtnAction_Click(object sender, EventArgs e)
		{
			if (rdoEntsToText.Checked)
			{
				RefreshOutput();
				return;
			}

			// Text → entities: parse the text in the selected format back into geometry,
			// optionally convert lat/lon → projected UTM, and hand the curve to the caller.
			Fmt fmt = SelectedFormat();
			// Only these two formats have a parser in Parse; the other formats are refused before
			// any state changes.
			if (fmt != Fmt.GeoJson && fmt != Fmt.CapJson)
			{
				MessageBox.Show(this,
					"Text→entities import is currently supported for GeoJSON and CapJSON only.",
					"Import", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			Curve parsed = null;
			try { parsed = Parse(fmt, txtContent.Text); }
			catch (Exception ex)
			{
				MessageBox.Show(this, "Could not parse input: " + ex.Message,
					"Import", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			if (parsed == null || parsed.Count == 0)
			{
				MessageBox.Show(this, "No geometry parsed from the text.",
					"Import", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			// Projection runs only after a non-empty parse, and ResultCurve is set only on
			// success, so a failed import leaves earlier results untouched.
			if (ConvertCoords) ProjectLatLonToUtm(parsed, CoordSys);
			ResultCurve = parsed;
			ImportRequested = true;
			DialogResult = DialogResult.OK;
			Close();
		}

		private static Curve Parse(Fmt fmt, string text)
		{
			if (fmt == Fmt.CapJson)
			{
				var imp = new Curve();
				// A false return from FromCapJson becomes null, which the caller reports as no
				// geometry.
				return imp.FromCapJson(text, 0, true) ? imp : null;
			}
			var mc = new MultiCurve();
			// A non-positive return counts as nothing parsed.
			if (mc.FromGeoJson(text, null) <= 0) return null;
			var combined = new Curve();
			// Flattens every child curve into one Curve, skipping null children and invalid
			// elements, so several GeoJSON features arrive as one result.
			foreach (var child in mc.Curves)
			{
				if (child == null || child.CurveElements == null) continue;
				foreach (var ce in child.CurveElements)
					if (ce != null && ce.IsValid) combined.AddCurveElement(ce);
			}
			return combined;
		}

		private static void ProjectLatLonToUtm(Curve cv, string coordSys)
		{
			if (cv == null || cv.CurveElements == null) return;
			foreach (var ce in cv.CurveElements)
			{
				if (ce == null || ce.Vertices == null) continue;
				for (int i = 0; i < ce.Vertices.Count; i++)
				{
					Vertex v = ce.Vertices[i];
					// Vertex Y is passed as latitude and X as longitude, the reverse of the export
					// projector. Bulge B is kept, and a vertex whose conversion fails stays in
					// lat/lon.
					var r = CoordinateConverter.LatLngToProjected(coordSys, v.Y, v.X);
					if (r != null && r.Ok) ce.Vertices[i] = new Vertex(r.X, r.Y, v.B);
				}
			}
		}

		private void BtnSave_Click(object sender, EventArgs e)
		{
			string ext; string filter;
			switch (SelectedFormat())
			{
			case Fmt.Kml: ext = "kml"; filter = "KML (*.kml)|*.kml"; break;
			case Fmt.Gpx: ext = "gpx"; filter = "GPX (*.gpx)|*.gpx"; break;
			case Fmt.CadScript: ext = "scr"; filter = "AutoCAD script (*.scr)|*.scr"; break;
			// GeoJSON, EsriJSON and CapJSON all share the .json extension.
			default: ext = "json"; filter = "JSON (*.json)|*.json"; break;
			}
			using (var dlg = new SaveFileDialog { DefaultExt = ext, Filter = filter + "|All files (*.*)|*.*" })
			{
				if (dlg.ShowDialog(this) != DialogResult.OK) return;
				// Writes the box exactly as shown, including any edits or an error placeholder,
				// without regenerating.
				try { File.WriteAllText(dlg.FileName, txtContent.Text); }
				catch (Exception ex) { MessageBox.Show(this, "Save failed: " + ex.Message, "Save", MessageBoxButtons.OK, MessageBoxIcon.Warning); }
			}
		}

		private void BtnClipboard_Click(object sender, EventArgs e)
		{
			if (!string.IsNullOrEmpty(txtContent.Text))
			{
				// Clipboard failures are reported in a message box, and the dialog stays open.
				try { Clipboard.SetText(txtContent.Text); }
				catch (Exception ex) { MessageBox.Show(this, "Copy failed: " + ex.Message, "Copy", MessageBoxButtons.OK, MessageBoxIcon.Warning); }
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) components.Dispose();
			base.Dispose(disposing);
		}

		private System.ComponentModel.IContainer components = null;

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.tabs = new System.Windows.Forms.TabControl();
			this.tabMain = new System.Windows.Forms.TabPage();
			this.tabKmzVert = new System.Windows.Forms.TabPage();
			this.tabKmzHoriz = new System.Windows.Forms.TabPage();
			this.grpConvert = new System.Windows.Forms.GroupBox();
			this.rdoKml = new System.Windows.Forms.RadioButton();
			this.rdoGpx = new System.Windows.Forms.RadioButton();
			this.rdoGeoJson = new System.Windows.Forms.RadioButton();
			this.rdoEsriJson = new System.Windows.Forms.RadioButton();
			this.rdoCapJson = new System.Windows.Forms.RadioButton();
			this.rdoCadScript = new System.Windows.Forms.RadioButton();
			this.txtContent = new System.Windows.Forms.TextBox();
			this.btnSave = new System.Windows.Forms.Button();
			this.btnClipboard = new System.Windows.Forms.Button();
			this.rdoEntsToText = new System.Windows.Forms.RadioButton();
			this.rdoTextToEnts = new System.Windows.Forms.RadioButton();
			this.btnAction = new System.Windows.Forms.Button();
			this.lblCoord = new System.Windows.Forms.Label();
			this.cmbCoordSys = new System.Windows.Forms.ComboBox();
			this.chkConvert = new System.Windows.Forms.CheckBox();
			this.lblProperty = new System.Windows.Forms.Label();
			this.txtProperty = new System.Windows.Forms.TextBox();
			this.lblKmzVert = new System.Windows.Forms.Label();
			this.lblKmzHoriz = new System.Windows.Forms.Label();
			this.tabs.SuspendLayout();
			this.tabMain.SuspendLayout();
			this.tabKmzVert.SuspendLayout();
			this.tabKmzHoriz.SuspendLayout();
			this.grpConvert.SuspendLayout();
			this.SuspendLayout();
			//
			// tabs
			//
			this.tabs.Controls.Add(this.tabMain);
			this.tabs.Controls.Add(this.tabKmzVert);
			this.tabs.Controls.Add(this.tabKmzHoriz);
			this.tabs.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabs.Location = new System.Drawing.Point(0, 0);
			this.tabs.Name = "tabs";
			this.tabs.SelectedIndex = 0;
			this.tabs.Size = new System.Drawing.Size(744, 512);
			this.tabs.TabIndex = 0;
			//
			// tabMain
			//
			this.tabMain.Controls.Add(this.grpConvert);
			this.tabMain.Controls.Add(this.txtContent);
			this.tabMain.Controls.Add(this.btnSave);
			this.tabMain.Controls.Add(this.btnClipboard);
			this.tabMain.Controls.Add(this.rdoEntsToText);
			this.tabMain.Controls.Add(this.rdoTextToEnts);
			this.tabMain.Controls.Add(this.btnAction);
			this.tabMain.Controls.Add(this.lblCoord);
			this.tabMain.Controls.Add(this.cmbCoordSys);
			this.tabMain.Controls.Add(this.chkConvert);
			this.tabMain.Controls.Add(this.lblProperty);
			this.tabMain.Controls.Add(this.txtProperty);
			this.tabMain.Location = new System.Drawing.Point(4, 22);
			this.tabMain.Name = "tabMain";
			this.tabMain.Padding = new System.Windows.Forms.Padding(3);
			this.tabMain.Size = new System.Drawing.Size(736, 486);
			this.tabMain.Text = "KML, GPX, JSON, CAD";
			this.tabMain.UseVisualStyleBackColor = true;
			//
			// grpConvert
			//
			this.grpConvert.Controls.Add(this.rdoKml);
			this.grpConvert.Controls.Add(this.rdoGpx);
			this.grpConvert.Controls.Add(this.rdoGeoJson);
			this.grpConvert.Controls.Add(this.rdoEsriJson);
			this.grpConvert.Controls.Add(this.rdoCapJson);
			this.grpConvert.Controls.Add(this.rdoCadScript);
			this.grpConvert.Location = new System.Drawing.Point(8, 8);
			this.grpConvert.Name = "grpConvert";
			this.grpConvert.Size = new System.Drawing.Size(150, 200);
			this.grpConvert.TabIndex = 0;
			this.grpConvert.TabStop = false;
			this.grpConvert.Text = "Convert to";
			//
			// radios
			//
			this.rdoKml.AutoSize = true;
			this.rdoKml.Location = new System.Drawing.Point(14, 24);
			this.rdoKml.Name = "rdoKml";
			this.rdoKml.Size = new System.Drawing.Size(46, 17);
			this.rdoKml.TabIndex = 0;
			this.rdoKml.Text = "KML";
			this.rdoGpx.AutoSize = true;
			this.rdoGpx.Location = new System.Drawing.Point(14, 50);
			this.rdoGpx.Name = "rdoGpx";
			this.rdoGpx.Size = new System.Drawing.Size(46, 17);
			this.rdoGpx.TabIndex = 1;
			this.rdoGpx.Text = "GPX";
			this.rdoGeoJson.AutoSize = true;
			this.rdoGeoJson.Location = new System.Drawing.Point(14, 76);
			this.rdoGeoJson.Name = "rdoGeoJson";
			this.rdoGeoJson.Size = new System.Drawing.Size(67, 17);
			this.rdoGeoJson.TabIndex = 2;
			this.rdoGeoJson.Text = "GeoJSON";
			this.rdoEsriJson.AutoSize = true;
			this.rdoEsriJson.Location = new System.Drawing.Point(14, 102);
			this.rdoEsriJson.Name = "rdoEsriJson";
			this.rdoEsriJson.Size = new System.Drawing.Size(65, 17);
			this.rdoEsriJson.TabIndex = 3;
			this.rdoEsriJson.Text = "EsriJSON";
			this.rdoCapJson.AutoSize = true;
			this.rdoCapJson.Checked = true;
			this.rdoCapJson.Location = new System.Drawing.Point(14, 128);
			this.rdoCapJson.Name = "rdoCapJson";
			this.rdoCapJson.Size = new System.Drawing.Size(66, 17);
			this.rdoCapJson.TabIndex = 4;
			this.rdoCapJson.TabStop = true;
			this.rdoCapJson.Text = "CapJSON";
			this.rdoCadScript.AutoSize = true;
			this.rdoCadScript.Location = new System.Drawing.Point(14, 154);
			this.rdoCadScript.Name = "rdoCadScript";
			this.rdoCadScript.Size = new System.Drawing.Size(75, 17);
			this.rdoCadScript.TabIndex = 5;
			this.rdoCadScript.Text = "CAD Script";
			//
			// txtContent
			//
			this.txtContent.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtContent.Font = new System.Drawing.Font("Consolas", 8.25F);
			this.txtContent.Location = new System.Drawing.Point(168, 8);
			this.txtContent.Multiline = true;
			this.txtContent.Name = "txtContent";
			this.txtContent.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txtContent.Size = new System.Drawing.Size(560, 360);
			this.txtContent.TabIndex = 1;
			this.txtContent.WordWrap = false;
			//
			// btnSave
			//
			this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnSave.Location = new System.Drawing.Point(450, 374);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(130, 26);
			this.btnSave.TabIndex = 2;
			this.btnSave.Text = "Save as...";
			this.btnSave.UseVisualStyleBackColor = true;
			//
			// btnClipboard
			//
			this.btnClipboard.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnClipboard.Location = new System.Drawing.Point(586, 374);
			this.btnClipboard.Name = "btnClipboard";
			this.btnClipboard.Size = new System.Drawing.Size(142, 26);
			this.btnClipboard.TabIndex = 3;
			this.btnClipboard.Text = "Copy to clipboard";
			this.btnClipboard.UseVisualStyleBackColor = true;
			//
			// rdoEntsToText
			//
			this.rdoEntsToText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.rdoEntsToText.AutoSize = true;
			this.rdoEntsToText.Checked = true;
			this.rdoEntsToText.Location = new System.Drawing.Point(8, 416);
			this.rdoEntsToText.Name = "rdoEntsToText";
			this.rdoEntsToText.Size = new System.Drawing.Size(101, 17);
			this.rdoEntsToText.TabIndex = 4;
			this.rdoEntsToText.TabStop = true;
			this.rdoEntsToText.Text = "Entities to text";
			//
			// rdoTextToEnts
			//
			this.rdoTextToEnts.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.rdoTextToEnts.AutoSize = true;
			this.rdoTextToEnts.Location = new System.Drawing.Point(8, 440);
			this.rdoTextToEnts.Name = "rdoTextToEnts";
			this.rdoTextToEnts.Size = new System.Drawing.Size(101, 17);
			this.rdoTextToEnts.TabIndex = 5;
			this.rdoTextToEnts.Text = "Text to entities";
			//
			// btnAction
			//
			this.btnAction.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnAction.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold);
			this.btnAction.Location = new System.Drawing.Point(168, 416);
			this.btnAction.Name = "btnAction";
			this.btnAction.Size = new System.Drawing.Size(160, 42);
			this.btnAction.TabIndex = 6;
			this.btnAction.Text = "Entities to text";
			this.btnAction.UseVisualStyleBackColor = true;
			//
			// lblCoord
			//
			this.lblCoord.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.lblCoord.AutoSize = true;
			this.lblCoord.Location = new System.Drawing.Point(350, 426);
			this.lblCoord.Name = "lblCoord";
			this.lblCoord.Size = new System.Drawing.Size(52, 13);
			this.lblCoord.TabIndex = 7;
			this.lblCoord.Text = "coord sys";
			//
			// cmbCoordSys
			//
			this.cmbCoordSys.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.cmbCoordSys.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbCoordSys.Location = new System.Drawing.Point(408, 422);
			this.cmbCoordSys.Name = "cmbCoordSys";
			this.cmbCoordSys.Size = new System.Drawing.Size(90, 21);
			this.cmbCoordSys.TabIndex = 8;
			//
			// chkConvert
			//
			this.chkConvert.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.chkConvert.AutoSize = true;
			this.chkConvert.Checked = true;
			this.chkConvert.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkConvert.Location = new System.Drawing.Point(408, 446);
			this.chkConvert.Name = "chkConvert";
			this.chkConvert.Size = new System.Drawing.Size(64, 17);
			this.chkConvert.TabIndex = 9;
			this.chkConvert.Text = "Convert";
			//
			// lblProperty
			//
			this.lblProperty.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.lblProperty.AutoSize = true;
			this.lblProperty.Location = new System.Drawing.Point(520, 426);
			this.lblProperty.Name = "lblProperty";
			this.lblProperty.Size = new System.Drawing.Size(122, 13);
			this.lblProperty.TabIndex = 10;
			this.lblProperty.Text = "GeoJSON property to layer";
			//
			// txtProperty
			//
			this.txtProperty.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.txtProperty.Location = new System.Drawing.Point(523, 442);
			this.txtProperty.Name = "txtProperty";
			this.txtProperty.Size = new System.Drawing.Size(150, 20);
			this.txtProperty.TabIndex = 11;
			//
			// tabKmzVert
			//
			this.tabKmzVert.Controls.Add(this.lblKmzVert);
			this.tabKmzVert.Location = new System.Drawing.Point(4, 22);
			this.tabKmzVert.Name = "tabKmzVert";
			this.tabKmzVert.Size = new System.Drawing.Size(736, 486);
			this.tabKmzVert.Text = "KMZ Vertical";
			this.tabKmzVert.UseVisualStyleBackColor = true;
			//
			// tabKmzHoriz
			//
			this.tabKmzHoriz.Controls.Add(this.lblKmzHoriz);
			this.tabKmzHoriz.Location = new System.Drawing.Point(4, 22);
			this.tabKmzHoriz.Name = "tabKmzHoriz";
			this.tabKmzHoriz.Size = new System.Drawing.Size(736, 486);
			this.tabKmzHoriz.Text = "KMZ Horizontal";
			this.tabKmzHoriz.UseVisualStyleBackColor = true;
			//
			// lblKmzVert
			//
			this.lblKmzVert.Location = new System.Drawing.Point(24, 24);
			this.lblKmzVert.Name = "lblKmzVert";
			this.lblKmzVert.Size = new System.Drawing.Size(500, 60);
			this.lblKmzVert.TabIndex = 0;
			this.lblKmzVert.Text = "KMZ Vertical export (vertical signage → Google Earth with sign images) — port deferred.";
			//
			// lblKmzHoriz
			//
			this.lblKmzHoriz.Location = new System.Drawing.Point(24, 24);
			this.lblKmzHoriz.Name = "lblKmzHoriz";
			this.lblKmzHoriz.Size = new System.Drawing.Size(500, 60);
			this.lblKmzHoriz.TabIndex = 0;
			this.lblKmzHoriz.Text = "KMZ Horizontal export (horizontal markings → Google Earth) — port deferred.";
			//
			// form
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(744, 512);
			this.Controls.Add(this.tabs);
			this.MinimumSize = new System.Drawing.Size(620, 420);
			this.Name = "EntityGeoFormatsForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Entity to Geo Format";
			this.tabs.ResumeLayout(false);
			this.tabMain.ResumeLayout(false);
			this.tabMain.PerformLayout();
			this.tabKmzVert.ResumeLayout(false);
			this.tabKmzHoriz.ResumeLayout(false);
			this.grpConvert.ResumeLayout(false);
			this.grpConvert.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
