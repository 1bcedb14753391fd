/*
 * Collects entity report options into an EntityReportSpec and raises GenerateClicked only after
 * the Ok checks pass. The constructor builds the controls with their designer defaults, fills the
 * number format list, loads remembered values over those defaults, and hooks saving for when the
 * form closes. The Geometries, Areas, All and None buttons rewrite the entity check boxes through
 * SetEntities. BuildSpec reads every control each time it is called, and btnOk_Click uses it to
 * validate before signalling the caller, which also reads InputAll and Output.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using ElbeRel.Ui;

namespace ElbeRel.Reports
{
	/// <summary>
	/// Entity Report dialog (Input / Output / Entities / Properties / Blocks
	/// options / Entities options / Space / Grouping / number format).
	/// Pure UI: it reports what the user chose via BuildSpec() and raises
	/// GenerateClicked; the calling command snapshots the view and drives the service.
	/// It never touches the document.
	/// </summary>
	public class EntityReportForm : ElbeRelForm
	{
		// ---------- layout ----------
		private GroupBox grpInput;
		/// <summary>
		/// Both input radio buttons sit in grpInput, so exactly one is checked; the designer checks
		/// Select, so InputAll starts false.
		/// </summary>
		private RadioButton rdoInputAll;
		private RadioButton rdoInputSelect;
		private GroupBox grpOutput;
		private RadioButton rdoOutText;
		private RadioButton rdoOutCsv;
		private RadioButton rdoOutJson;
		private RadioButton rdoOutExcel;
		private Label lblOutDeferred;

		private GroupBox grpEntities;
		private Button btnGeometries;
		private Button btnAreas;
		private Button btnAll;
		private Button btnNone;
		private CheckBox chkArc;
		private CheckBox chkLine;
		private CheckBox chkCircle;
		private CheckBox chkPolyline;
		/// <summary>
		/// The Closed and Open boxes are read on their own in BuildSpec; only SetEntities ties them
		/// to chkPolyline.
		/// </summary>
		private CheckBox chkPolyClosed;
		private CheckBox chkPolyOpen;
		private CheckBox chkAllOther;
		private CheckBox chkPoint;
		private CheckBox chkText;
		private CheckBox chkBlocks;
		private CheckBox chkHatch;
		private CheckBox chkSolid;

		private GroupBox grpProperties;
		private CheckBox chkId;
		private CheckBox chkLayer;
		private CheckBox chkObjectName;
		private CheckBox chkCommon;
		private CheckBox chkInsertionPoint;
		private CheckBox chkNumberColumn;
		private CheckBox chkAlignment;      // disabled (deferred)
		private CheckBox chkGis;            // disabled (deferred)

		private GroupBox grpBlocksOpt;
		private CheckBox chkBlockAtts;
		private CheckBox chkBlockDyn;
		private Label lblBlockFilter;
		private TextBox txtBlockFilter;

		private GroupBox grpEntOpt;
		private CheckBox chkXData;
		private CheckBox chkTextContent;
		private Label lblLayersFilter;
		private TextBox txtLayersFilter;

		private GroupBox grpSpace;
		private CheckBox chkModel;
		private CheckBox chkPaper;

		private GroupBox grpGrouping;
		private Label lblRef;
		private TextBox txtRef;
		private Label lblSum;
		private TextBox txtSum;
		/// <summary>
		/// Keep and Delete share grpGrouping, so one is always checked, and KeepOtherwiseDelete is
		/// true exactly when Keep is.
		/// </summary>
		private RadioButton rdoKeep;
		private RadioButton rdoDelete;
		private TextBox txtKeepDelete;

		private Label lblFormat;
		private ComboBox cboFormat;
		private Button btnOk;
		private Button btnCancel;
		private Label lblStatus;

		/// <summary>Raised when the user clicks Ok with a valid selection. The caller
		/// snapshots the view/properties and drives <see cref="EntityReportService"/>.</summary>
		public event EventHandler GenerateClicked;

		/// <summary>
		/// The same key is passed to both Load and Save, so the saved and loaded settings line up
		/// only through this one constant.
		/// </summary>
		private const string PrefKey = "FORM_ENTITY_REPORT";

		public EntityReportForm()
		{
			InitializeComponent();
			// Defaults first, then remembered settings override them when present.
			cboFormat.Items.AddRange(new object[] { "0.000000", "0.000", "0.00", "0.0", "0" });
			cboFormat.Text = "0.000000";
			FormOptionsPersistence.Load(this, PrefKey);
			// FormClosed fires on every way of closing, including Cancel, Escape and the title bar
			// button, so choices are saved even when no report is generated.
			FormClosed += (s, e) => FormOptionsPersistence.Save(this, PrefKey);
		}

		/// <summary>Shows a status/error message in the dialog footer.</summary>
		public void SetStatus(string message)
		{
			// A null message clears the footer.
			lblStatus.Text = message ?? "";
		}

		/// <summary>Input = All entities (else selection-driven).</summary>
		public bool InputAll { get { return rdoInputAll.Checked; } }

		/// <summary>
		/// The radio buttons are tested in a fixed order, and TabText is the fallback, which also
		/// covers the Tab text button being checked.
		/// </summary>
		public EntityReportOutput Output
		{
			get
			{
				if (rdoOutCsv.Checked) return EntityReportOutput.CsvFile;
				if (rdoOutJson.Checked) return EntityReportOutput.CapDataJson;
				if (rdoOutExcel.Checked) return EntityReportOutput.Excel;
				return EntityReportOutput.TabText;
			}
		}

		/// <summary>
		/// Assembles the pure option bundle from the dialog state. The disabled
		/// Alignment/GIS controls are not read; an empty number format falls back
		/// to "0.000000".
		/// </summary>
		public EntityReportSpec BuildSpec()
		{
			return new EntityReportSpec
			{
				Blocks = chkBlocks.Checked,
				Texts = chkText.Checked,
				Lines = chkLine.Checked,
				Polylines = chkPolyline.Checked,
				PolylinesClosed = chkPolyClosed.Checked,
				PolylinesOpen = chkPolyOpen.Checked,
				Arcs = chkArc.Checked,
				Circles = chkCircle.Checked,
				AllOther = chkAllOther.Checked,
				Hatches = chkHatch.Checked,
				Solids = chkSolid.Checked,
				Points = chkPoint.Checked,
				LayerFilters = Lines2List(txtLayersFilter.Text),
				BlockFilters = Lines2List(txtBlockFilter.Text),
				IncludeId = chkId.Checked,
				IncludeLayer = chkLayer.Checked,
				IncludeObjectName = chkObjectName.Checked,
				IncludeCommon = chkCommon.Checked,
				IncludeXData = chkXData.Checked,
				IncludeBlockAttributes = chkBlockAtts.Checked,
				IncludeBlockDynamics = chkBlockDyn.Checked,
				IncludeTextContent = chkTextContent.Checked,
				IncludeInsertionPoint = chkInsertionPoint.Checked,
				AddNumberColumn = chkNumberColumn.Checked,
				NumberFormat = string.IsNullOrWhiteSpace(cboFormat.Text) ? "0.000000" : cboFormat.Text.Trim(),
				ModelSpace = chkModel.Checked,
				PaperSpace = chkPaper.Checked,
				GroupRefs = EntityReportSpec.ParseColumnList(txtRef.Text),
				SumColumns = EntityReportSpec.ParseColumnList(txtSum.Text),
				KeepOtherwiseDelete = rdoKeep.Checked,
				KeepDeleteColumns = EntityReportSpec.ParseColumnList(txtKeepDelete.Text)
			};
		}

		/// <summary>
		/// Splits on newline, comma and semicolon, trims each piece and drops empty ones; "A,
		/// B\r\n;C" gives "A", " B\r", "", "C" and then [A, B, C]. Null text gives an empty list.
		/// </summary>
		private static List<string> Lines2List(string text)
		{
			List<string> list = new List<string>();
			foreach (string part in (text ?? "").Split(new char[] { '\n', ',', ';' }))
			{
				string v = part.Trim().TrimEnd('\r');
				if (v.Length > 0) list.Add(v);
			}
			return list;
		}

		/// <summary>
		/// The parameter order differs from the field order, and poly sets all three polyline boxes
		/// at once.
		/// </summary>
		private void SetEntities(bool blocks, bool text, bool line, bool poly, bool arc,
			bool circle, bool other, bool hatch, bool solid, bool point)
		{
			chkBlocks.Checked = blocks;
			chkText.Checked = text;
			chkLine.Checked = line;
			chkPolyline.Checked = poly;
			chkPolyClosed.Checked = poly;
			chkPolyOpen.Checked = poly;
			chkArc.Checked = arc;
			chkCircle.Checked = circle;
			chkAllOther.Checked = other;
			chkHatch.Checked = hatch;
			chkSolid.Checked = solid;
			chkPoint.Checked = point;
		}

		/// <summary>
		/// Selects lines, polylines (closed and open), arcs and circles.
		/// </summary>
		private void btnGeometries_Click(object sender, EventArgs e)
		{
			SetEntities(false, false, true, true, true, true, false, false, false, false);
		}

		private void btnAreas_Click(object sender, EventArgs e)
		{
			// Must run before the next line, because SetEntities sets chkPolyOpen to the same
			// value as poly.
			SetEntities(false, false, false, true, false, true, false, true, true, false);
			chkPolyOpen.Checked = false; // closed polylines and circles count as areas; open polylines do not
		}

		private void btnAll_Click(object sender, EventArgs e)
		{
			SetEntities(true, true, true, true, true, true, true, true, true, true);
		}

		private void btnNone_Click(object sender, EventArgs e)
		{
			SetEntities(false, false, false, false, false, false, false, false, false, false);
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			EntityReportSpec spec = BuildSpec();
			// Only the main Polylines box counts here, so Polylines checked with both Closed and
			// Open unchecked still passes.
			bool anyEntity = spec.Blocks || spec.Texts || spec.Lines || spec.Polylines || spec.Arcs
				|| spec.Circles || spec.AllOther || spec.Hatches || spec.Solids || spec.Points;
			if (!anyEntity)
			{
				lblStatus.Text = "Select at least one entity type.";
				return;
			}
			// With neither space checked there would be no space to report on, so Ok is refused
			// and the message is shown in the footer.
			if (!spec.ModelSpace && !spec.PaperSpace)
			{
				lblStatus.Text = "Select at least one space.";
				return;
			}
			// Clears any earlier error. The form does not close itself here; it stays open after
			// raising the event, and Enter reaches this handler through AcceptButton.
			lblStatus.Text = "";
			if (GenerateClicked != null) GenerateClicked(this, EventArgs.Empty);
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			// Escape also lands here through CancelButton, and Close triggers the FormClosed save.
			Close();
		}

		protected override void Dispose(bool disposing)
		{
			// Releases components only on an explicit dispose and only if it exists; the base call
			// then disposes the controls.
			if (disposing && components != null) components.Dispose();
			base.Dispose(disposing);
		}

		#region Designer

		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Sets the first state of every control, which FormOptionsPersistence.Load may later
		/// overwrite. Suspending layout on each group and on the form batches the many size and
		/// position changes into one pass at the end.
		/// </summary>
		private void InitializeComponent()
		{
			this.grpInput = new GroupBox();
			this.rdoInputAll = new RadioButton();
			this.rdoInputSelect = new RadioButton();
			this.grpOutput = new GroupBox();
			this.rdoOutText = new RadioButton();
			this.rdoOutCsv = new RadioButton();
			this.rdoOutJson = new RadioButton();
			this.rdoOutExcel = new RadioButton();
			this.lblOutDeferred = new Label();
			this.grpEntities = new GroupBox();
			this.btnGeometries = new Button();
			this.btnAreas = new Button();
			this.btnAll = new Button();
			this.btnNone = new Button();
			this.chkArc = new CheckBox();
			this.chkLine = new CheckBox();
			this.chkCircle = new CheckBox();
			this.chkPolyline = new CheckBox();
			this.chkPolyClosed = new CheckBox();
			this.chkPolyOpen = new CheckBox();
			this.chkAllOther = new CheckBox();
			this.chkPoint = new CheckBox();
			this.chkText = new CheckBox();
			this.chkBlocks = new CheckBox();
			this.chkHatch = new CheckBox();
			this.chkSolid = new CheckBox();
			this.grpProperties = new GroupBox();
			this.chkId = new CheckBox();
			this.chkLayer = new CheckBox();
			this.chkObjectName = new CheckBox();
			this.chkCommon = new CheckBox();
			this.chkInsertionPoint = new CheckBox();
			this.chkNumberColumn = new CheckBox();
			this.chkAlignment = new CheckBox();
			this.chkGis = new CheckBox();
			this.grpBlocksOpt = new GroupBox();
			this.chkBlockAtts = new CheckBox();
			this.chkBlockDyn = new CheckBox();
			this.lblBlockFilter = new Label();
			this.txtBlockFilter = new TextBox();
			this.grpEntOpt = new GroupBox();
			this.chkXData = new CheckBox();
			this.chkTextContent = new CheckBox();
			this.lblLayersFilter = new Label();
			this.txtLayersFilter = new TextBox();
			this.grpSpace = new GroupBox();
			this.chkModel = new CheckBox();
			this.chkPaper = new CheckBox();
			this.grpGrouping = new GroupBox();
			this.lblRef = new Label();
			this.txtRef = new TextBox();
			this.lblSum = new Label();
			this.txtSum = new TextBox();
			this.rdoKeep = new RadioButton();
			this.rdoDelete = new RadioButton();
			this.txtKeepDelete = new TextBox();
			this.lblFormat = new Label();
			this.cboFormat = new ComboBox();
			this.btnOk = new Button();
			this.btnCancel = new Button();
			this.lblStatus = new Label();
			this.grpInput.SuspendLayout();
			this.grpOutput.SuspendLayout();
			this.grpEntities.SuspendLayout();
			this.grpProperties.SuspendLayout();
			this.grpBlocksOpt.SuspendLayout();
			this.grpEntOpt.SuspendLayout();
			this.grpSpace.SuspendLayout();
			this.grpGrouping.SuspendLayout();
			this.SuspendLayout();
			//
			// grpInput
			//
			this.grpInput.Location = new Point(10, 8);
			this.grpInput.Size = new Size(150, 50);
			this.grpInput.Text = "Input";
			this.rdoInputAll.AutoSize = true;
			this.rdoInputAll.Location = new Point(10, 20);
			this.rdoInputAll.Text = "All";
			this.rdoInputSelect.AutoSize = true;
			this.rdoInputSelect.Location = new Point(60, 20);
			this.rdoInputSelect.Text = "Select";
			this.rdoInputSelect.Checked = true;
			this.grpInput.Controls.AddRange(new Control[] { this.rdoInputAll, this.rdoInputSelect });
			//
			// grpOutput
			//
			this.grpOutput.Location = new Point(170, 8);
			this.grpOutput.Size = new Size(330, 50);
			this.grpOutput.Text = "Output";
			this.rdoOutText.AutoSize = true;
			this.rdoOutText.Location = new Point(8, 20);
			this.rdoOutText.Text = "Tab text";
			this.rdoOutText.Checked = true;
			this.rdoOutCsv.AutoSize = true;
			this.rdoOutCsv.Location = new Point(76, 20);
			this.rdoOutCsv.Text = "CSV file";
			this.rdoOutJson.AutoSize = true;
			this.rdoOutJson.Location = new Point(146, 20);
			this.rdoOutJson.Text = "CapData";
			this.rdoOutExcel.AutoSize = true;
			this.rdoOutExcel.Location = new Point(220, 20);
			this.rdoOutExcel.Text = "Excel";
			this.lblOutDeferred.AutoSize = true;
			this.lblOutDeferred.Location = new Point(276, 22);
			this.lblOutDeferred.ForeColor = Color.Gray;
			this.lblOutDeferred.Text = "(tables…)";
			this.grpOutput.Controls.AddRange(new Control[] { this.rdoOutText, this.rdoOutCsv, this.rdoOutJson, this.rdoOutExcel, this.lblOutDeferred });
			//
			// grpEntities
			//
			this.grpEntities.Location = new Point(10, 64);
			this.grpEntities.Size = new Size(310, 178);
			this.grpEntities.Text = "Entities";
			this.btnGeometries.Location = new Point(10, 22);
			this.btnGeometries.Size = new Size(86, 25);
			this.btnGeometries.Text = "Geometries";
			this.btnGeometries.Click += new EventHandler(this.btnGeometries_Click);
			this.btnAreas.Location = new Point(10, 50);
			this.btnAreas.Size = new Size(86, 25);
			this.btnAreas.Text = "Areas";
			this.btnAreas.Click += new EventHandler(this.btnAreas_Click);
			this.btnAll.Location = new Point(10, 78);
			this.btnAll.Size = new Size(86, 25);
			this.btnAll.Text = "All";
			this.btnAll.Click += new EventHandler(this.btnAll_Click);
			this.btnNone.Location = new Point(10, 106);
			this.btnNone.Size = new Size(86, 25);
			this.btnNone.Text = "None";
			this.btnNone.Click += new EventHandler(this.btnNone_Click);
			this.chkArc.AutoSize = true;
			this.chkArc.Location = new Point(110, 22);
			this.chkArc.Text = "Arc";
			this.chkArc.Checked = true;
			this.chkLine.AutoSize = true;
			this.chkLine.Location = new Point(110, 44);
			this.chkLine.Text = "Line";
			this.chkLine.Checked = true;
			this.chkCircle.AutoSize = true;
			this.chkCircle.Location = new Point(110, 66);
			this.chkCircle.Text = "Circle";
			this.chkCircle.Checked = true;
			this.chkPolyline.AutoSize = true;
			this.chkPolyline.Location = new Point(110, 88);
			this.chkPolyline.Text = "Polylines";
			this.chkPolyline.Checked = true;
			this.chkPolyClosed.AutoSize = true;
			this.chkPolyClosed.Location = new Point(124, 110);
			this.chkPolyClosed.Text = "Closed";
			this.chkPolyClosed.Checked = true;
			this.chkPolyOpen.AutoSize = true;
			this.chkPolyOpen.Location = new Point(124, 132);
			this.chkPolyOpen.Text = "Open";
			this.chkPolyOpen.Checked = true;
			this.chkAllOther.AutoSize = true;
			this.chkAllOther.Location = new Point(110, 154);
			this.chkAllOther.Text = "All other";
			this.chkAllOther.Checked = true;
			this.chkPoint.AutoSize = true;
			this.chkPoint.Location = new Point(210, 22);
			this.chkPoint.Text = "Point";
			this.chkPoint.Checked = true;
			this.chkText.AutoSize = true;
			this.chkText.Location = new Point(210, 44);
			this.chkText.Text = "Text/MText";
			this.chkText.Checked = true;
			this.chkBlocks.AutoSize = true;
			this.chkBlocks.Location = new Point(210, 66);
			this.chkBlocks.Text = "Block";
			this.chkBlocks.Checked = true;
			this.chkHatch.AutoSize = true;
			this.chkHatch.Location = new Point(210, 88);
			this.chkHatch.Text = "Hatch";
			this.chkHatch.Checked = true;
			this.chkSolid.AutoSize = true;
			this.chkSolid.Location = new Point(210, 110);
			this.chkSolid.Text = "Solid";
			this.chkSolid.Checked = true;
			this.grpEntities.Controls.AddRange(new Control[] {
				this.btnGeometries, this.btnAreas, this.btnAll, this.btnNone,
				this.chkArc, this.chkLine, this.chkCircle, this.chkPolyline, this.chkPolyClosed,
				this.chkPolyOpen, this.chkAllOther, this.chkPoint, this.chkText, this.chkBlocks,
				this.chkHatch, this.chkSolid });
			//
			// grpProperties
			//
			this.grpProperties.Location = new Point(330, 64);
			this.grpProperties.Size = new Size(170, 178);
			this.grpProperties.Text = "Properties";
			this.chkId.AutoSize = true;
			this.chkId.Location = new Point(10, 20);
			this.chkId.Text = "ID";
			this.chkId.Checked = true;
			this.chkLayer.AutoSize = true;
			this.chkLayer.Location = new Point(70, 20);
			this.chkLayer.Text = "Layer";
			this.chkLayer.Checked = true;
			this.chkObjectName.AutoSize = true;
			this.chkObjectName.Location = new Point(10, 42);
			this.chkObjectName.Text = "Entity name";
			this.chkObjectName.Checked = true;
			this.chkCommon.AutoSize = true;
			this.chkCommon.Location = new Point(10, 64);
			this.chkCommon.Text = "Other (linetypes…)";
			this.chkInsertionPoint.AutoSize = true;
			this.chkInsertionPoint.Location = new Point(10, 86);
			this.chkInsertionPoint.Text = "Insertion point";
			this.chkNumberColumn.AutoSize = true;
			this.chkNumberColumn.Location = new Point(10, 108);
			this.chkNumberColumn.Text = "Number column";
			this.chkAlignment.AutoSize = true;
			this.chkAlignment.Location = new Point(10, 130);
			this.chkAlignment.Text = "Alignment data (soon)";
			this.chkAlignment.Enabled = false;
			this.chkGis.AutoSize = true;
			this.chkGis.Location = new Point(10, 152);
			this.chkGis.Text = "GIS data (soon)";
			this.chkGis.Enabled = false;
			this.grpProperties.Controls.AddRange(new Control[] {
				this.chkId, this.chkLayer, this.chkObjectName, this.chkCommon, this.chkInsertionPoint,
				this.chkNumberColumn, this.chkAlignment, this.chkGis });
			//
			// grpBlocksOpt
			//
			this.grpBlocksOpt.Location = new Point(10, 248);
			this.grpBlocksOpt.Size = new Size(240, 150);
			this.grpBlocksOpt.Text = "Blocks options";
			this.chkBlockAtts.AutoSize = true;
			this.chkBlockAtts.Location = new Point(10, 20);
			this.chkBlockAtts.Text = "Include block attributes";
			this.chkBlockAtts.Checked = true;
			this.chkBlockDyn.AutoSize = true;
			this.chkBlockDyn.Location = new Point(10, 42);
			this.chkBlockDyn.Text = "Include dynamic properties";
			this.chkBlockDyn.Checked = true;
			this.lblBlockFilter.AutoSize = true;
			this.lblBlockFilter.Location = new Point(10, 66);
			this.lblBlockFilter.Text = "Block name filter";
			this.txtBlockFilter.Location = new Point(10, 84);
			this.txtBlockFilter.Size = new Size(220, 56);
			this.txtBlockFilter.Multiline = true;
			this.txtBlockFilter.ScrollBars = ScrollBars.Vertical;
			this.grpBlocksOpt.Controls.AddRange(new Control[] {
				this.chkBlockAtts, this.chkBlockDyn, this.lblBlockFilter, this.txtBlockFilter });
			//
			// grpEntOpt
			//
			this.grpEntOpt.Location = new Point(260, 248);
			this.grpEntOpt.Size = new Size(240, 150);
			this.grpEntOpt.Text = "Entities options";
			this.chkXData.AutoSize = true;
			this.chkXData.Location = new Point(10, 20);
			this.chkXData.Text = "Include XData";
			this.chkXData.Checked = true;
			this.chkTextContent.AutoSize = true;
			this.chkTextContent.Location = new Point(10, 42);
			this.chkTextContent.Text = "Include text content";
			this.chkTextContent.Checked = true;
			this.lblLayersFilter.AutoSize = true;
			this.lblLayersFilter.Location = new Point(10, 66);
			this.lblLayersFilter.Text = "Layers filter";
			this.txtLayersFilter.Location = new Point(10, 84);
			this.txtLayersFilter.Size = new Size(220, 56);
			this.txtLayersFilter.Multiline = true;
			this.txtLayersFilter.ScrollBars = ScrollBars.Vertical;
			this.grpEntOpt.Controls.AddRange(new Control[] {
				this.chkXData, this.chkTextContent, this.lblLayersFilter, this.txtLayersFilter });
			//
			// grpSpace
			//
			this.grpSpace.Location = new Point(10, 404);
			this.grpSpace.Size = new Size(150, 48);
			this.grpSpace.Text = "Space";
			this.chkModel.AutoSize = true;
			this.chkModel.Location = new Point(10, 20);
			this.chkModel.Text = "Model";
			this.chkModel.Checked = true;
			this.chkPaper.AutoSize = true;
			this.chkPaper.Location = new Point(75, 20);
			this.chkPaper.Text = "Paper";
			this.chkPaper.Checked = true;
			this.grpSpace.Controls.AddRange(new Control[] { this.chkModel, this.chkPaper });
			//
			// grpGrouping
			//
			this.grpGrouping.Location = new Point(170, 404);
			this.grpGrouping.Size = new Size(330, 142);
			this.grpGrouping.Text = "Grouping";
			this.lblRef.AutoSize = true;
			this.lblRef.Location = new Point(10, 20);
			this.lblRef.Text = "References to count";
			this.txtRef.Location = new Point(10, 38);
			this.txtRef.Size = new Size(310, 23);
			this.lblSum.AutoSize = true;
			this.lblSum.Location = new Point(10, 64);
			this.lblSum.Text = "To sum up";
			this.txtSum.Location = new Point(10, 82);
			this.txtSum.Size = new Size(310, 23);
			this.rdoKeep.AutoSize = true;
			this.rdoKeep.Location = new Point(10, 110);
			this.rdoKeep.Text = "Keep";
			this.rdoKeep.Checked = true;
			this.rdoDelete.AutoSize = true;
			this.rdoDelete.Location = new Point(70, 110);
			this.rdoDelete.Text = "Delete";
			this.txtKeepDelete.Location = new Point(140, 108);
			this.txtKeepDelete.Size = new Size(180, 23);
			this.grpGrouping.Controls.AddRange(new Control[] {
				this.lblRef, this.txtRef, this.lblSum, this.txtSum, this.rdoKeep, this.rdoDelete,
				this.txtKeepDelete });
			//
			// lblFormat / cboFormat
			//
			this.lblFormat.AutoSize = true;
			this.lblFormat.Location = new Point(10, 466);
			this.lblFormat.Text = "Number format";
			this.cboFormat.Location = new Point(10, 486);
			this.cboFormat.Size = new Size(110, 23);
			//
			// btnOk / btnCancel
			//
			this.btnOk.Location = new Point(10, 520);
			this.btnOk.Size = new Size(150, 32);
			this.btnOk.Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold);
			this.btnOk.Text = "Ok";
			this.btnOk.Click += new EventHandler(this.btnOk_Click);
			this.btnCancel.Location = new Point(404, 552);
			this.btnCancel.Size = new Size(96, 28);
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
			this.lblStatus.AutoSize = true;
			this.lblStatus.Location = new Point(10, 560);
			this.lblStatus.ForeColor = Color.Firebrick;
			this.lblStatus.Text = "";
			//
			// EntityReportForm
			//
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(512, 588);
			this.Controls.AddRange(new Control[] {
				this.grpInput, this.grpOutput, this.grpEntities, this.grpProperties,
				this.grpBlocksOpt, this.grpEntOpt, this.grpSpace, this.grpGrouping,
				this.lblFormat, this.cboFormat, this.btnOk, this.btnCancel, this.lblStatus });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Name = "EntityReportForm";
			this.Text = "ElbeRel Entity Report";
			this.AcceptButton = this.btnOk;
			this.CancelButton = this.btnCancel;
			this.grpInput.ResumeLayout(false);
			this.grpInput.PerformLayout();
			this.grpOutput.ResumeLayout(false);
			this.grpOutput.PerformLayout();
			this.grpEntities.ResumeLayout(false);
			this.grpEntities.PerformLayout();
			this.grpProperties.ResumeLayout(false);
			this.grpProperties.PerformLayout();
			this.grpBlocksOpt.ResumeLayout(false);
			this.grpBlocksOpt.PerformLayout();
			this.grpEntOpt.ResumeLayout(false);
			this.grpEntOpt.PerformLayout();
			this.grpSpace.ResumeLayout(false);
			this.grpSpace.PerformLayout();
			this.grpGrouping.ResumeLayout(false);
			this.grpGrouping.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
