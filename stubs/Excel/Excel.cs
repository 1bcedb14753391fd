// Stand-in for Excel's COM automation (a Windows program that cannot run here): workbooks are .xlsx files
// read and written through ClosedXML; a "visible" Excel shows nothing.
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlSaveAsAccessMode { xlNoChange = 1, xlShared = 2, xlExclusive = 3 }

    public class Application
    {
        public bool Visible { get; set; }
        public bool DisplayAlerts { get; set; }
        public Workbooks Workbooks { get; } = new Workbooks();
        public void Quit() { }
    }

    public class Workbooks
    {
        public Workbook Open(string Filename, object ReadOnly = null) => new Workbook(new XLWorkbook(Filename));

        public Workbook Add()
        {
            var wb = new XLWorkbook();
            wb.AddWorksheet("Sheet1");
            return new Workbook(wb);
        }
    }

    public class Workbook
    {
        private readonly XLWorkbook _wb;
        internal Workbook(XLWorkbook wb) { _wb = wb; }

        public Sheets Sheets => new Sheets(_wb);

        // FileFormat 51 is .xlsx; ClosedXML writes only the Open XML format.
        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended,
                           object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution, object AddToMru,
                           object TextCodepage, object TextVisualLayout)
            => _wb.SaveAs((string)Filename);

        public void Close(object SaveChanges = null) => _wb.Dispose();
    }

    public class Sheets
    {
        private readonly XLWorkbook _wb;
        internal Sheets(XLWorkbook wb) { _wb = wb; }
        public object this[object index] => new Worksheet(_wb.Worksheet(System.Convert.ToInt32(index)));
    }

    public class Worksheet
    {
        private readonly IXLWorksheet _ws;
        internal Worksheet(IXLWorksheet ws) { _ws = ws; }
        public Range Cells => new Range(_ws, null);
        public Range Rows => new Range(_ws, null, rows: true);
    }

    // A cell, a row or (with no target) the sheet's Cells/Rows collection indexed by position.
    public class Range
    {
        private readonly IXLWorksheet _ws;
        private readonly IXLRangeBase _target;
        private readonly bool _rows;
        internal Range(IXLWorksheet ws, IXLRangeBase target, bool rows = false) { _ws = ws; _target = target; _rows = rows; }

        public object this[object row, object column = null] => _rows || column == null
            ? new Range(_ws, _ws.Row(System.Convert.ToInt32(row)).AsRange())
            : new Range(_ws, _ws.Cell(System.Convert.ToInt32(row), System.Convert.ToInt32(column)).AsRange());

        public object Value2
        {
            get { var c = _target.FirstCell(); return c.IsEmpty() ? null : (object)c.GetFormattedString(); }
            set { foreach (var c in _target.Cells()) c.Value = value == null ? Blank.Value : XLCellValue.FromObject(value); }
        }

        public Font Font => new Font(_target);
        public object ClearContents() { _target.Clear(XLClearOptions.Contents); return true; }
    }

    public class Font
    {
        private readonly IXLRangeBase _target;
        internal Font(IXLRangeBase target) { _target = target; }
        public object Bold { get => _target.Style.Font.Bold; set => _target.Style.Font.Bold = System.Convert.ToBoolean(value); }
    }
}
