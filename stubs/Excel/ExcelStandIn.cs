// Stand-in for Microsoft Excel automated through COM (Excel cannot run here): Application, Workbook and
// Worksheet as the callers use them, and classes behind the project's own interop interfaces (Range,
// Workbooks, Sheets, Font, Interior). Workbooks are .xlsx files read and written through ClosedXML.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlCalculation
    {
        xlCalculationAutomatic = -4105,
        xlCalculationManual = -4135,
    }

    public enum XlSaveAsAccessMode
    {
        xlNoChange = 1,
    }

    public enum XlFileFormat
    {
        xlOpenXMLWorkbook = 51,
        xlOpenXMLWorkbookMacroEnabled = 52,
        xlExcel8 = 56,
    }

    /// <summary>The Excel application: holds the open workbooks. It has no window, so Visible is only kept.</summary>
    public class Application
    {
        public bool Visible { get; set; }
        /// <summary>
        /// DisplayAlerts, ScreenUpdating, EnableEvents and Calculation are only stored; unlike in
        /// Excel, setting them changes nothing.
        /// </summary>
        public bool DisplayAlerts { get; set; } = true;
        public bool ScreenUpdating { get; set; } = true;
        public bool EnableEvents { get; set; } = true;
        public XlCalculation Calculation { get; set; } = XlCalculation.xlCalculationAutomatic;
        public Workbooks Workbooks { get; }

        public Application() { Workbooks = new WorkbookList(this); }

        public void Quit()
        {
            // Each workbook is closed unsaved with no prompt, even with DisplayAlerts on, where
            // Excel would ask.
            foreach (Workbook wb in new List<Workbook>(((WorkbookList)Workbooks).OpenBooks))
                wb.Close(false);
        }
    }

    /// <summary>An open workbook (a ClosedXML workbook in memory).</summary>
    public class Workbook
    {
        internal readonly XLWorkbook Book;
        private readonly WorkbookList _owner;

        internal Workbook(WorkbookList owner, XLWorkbook book)
        {
            _owner = owner;
            Book = book;
            Sheets = new SheetList(this);
        }

        public Sheets Sheets { get; }

        /// <summary>Writes the workbook; only the Open XML format (51, the default) can be written here.</summary>
        public void SaveAs(object Filename, object FileFormat = null, object Password = null, object WriteResPassword = null,
            object ReadOnlyRecommended = null, object CreateBackup = null, XlSaveAsAccessMode AccessMode = XlSaveAsAccessMode.xlNoChange,
            object ConflictResolution = null, object AddToMru = null, object TextCodepage = null, object TextVisualLayout = null,
            object Local = null)
        {
            int format = Given(FileFormat) ? Convert.ToInt32(FileFormat, CultureInfo.InvariantCulture) : (int)XlFileFormat.xlOpenXMLWorkbook;
            if (format != (int)XlFileFormat.xlOpenXMLWorkbook)
                throw new NotSupportedException("The Excel stand-in writes only .xlsx (xlOpenXMLWorkbook); format " + format + " was asked.");
            Book.SaveAs((string)Filename);
        }

        public void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null)
        {
            // With SaveChanges true but no Filename, Excel saves to the workbook's own file; here
            // the changes are dropped.
            if (Given(SaveChanges) && Convert.ToBoolean(SaveChanges) && Given(Filename))
                Book.SaveAs((string)Filename);
            _owner.OpenBooks.Remove(this);
            Book.Dispose();
        }

        internal static bool Given(object o) => o != null && !(o is Missing);
    }

    /// <summary>One worksheet: Cells, Rows and Range[Cell1, Cell2] give Range objects over its cells.</summary>
    public class Worksheet
    {
        internal readonly IXLWorksheet Sheet;

        internal Worksheet(IXLWorksheet sheet)
        {
            Sheet = sheet;
            Range = new RangeIndexer(this);
        }

        public string Name { get => Sheet.Name; set => Sheet.Name = value; }

        public Range Cells => new CellRange(Sheet.Range(1, 1, XLHelper.MaxRowNumber, XLHelper.MaxColumnNumber), CellRange.Kind.Cells);

        public Range Rows => new CellRange(Sheet.Range(1, 1, XLHelper.MaxRowNumber, XLHelper.MaxColumnNumber), CellRange.Kind.Rows);

        /// <summary>Range[Cell1, Cell2]: the block between two cells (Range objects or A1 addresses).</summary>
        public RangeIndexer Range { get; }

        public sealed class RangeIndexer
        {
            private readonly Worksheet _ws;
            internal RangeIndexer(Worksheet ws) { _ws = ws; }

            public Range this[object Cell1, object Cell2 = null]
            {
                get
                {
                    IXLRange a = Corner(Cell1);
                    IXLRange b = Workbook.Given(Cell2) ? Corner(Cell2) : a;
                    return new CellRange(_ws.Sheet.Range(a.FirstCell().Address, b.LastCell().Address), CellRange.Kind.Cells);
                }
            }

            private IXLRange Corner(object cell) =>
                cell is CellRange r ? r.Cells : _ws.Sheet.Range((string)cell);
        }
    }

    internal sealed class WorkbookList : Workbooks
    {
        internal readonly List<Workbook> OpenBooks = new List<Workbook>();
        private readonly Application _app;
        internal WorkbookList(Application app) { _app = app; }

        public Workbook Add(object Template)
        {
            var book = Workbook.Given(Template) ? new XLWorkbook((string)Template) : new XLWorkbook();
            if (book.Worksheets.Count == 0) book.Worksheets.Add("Sheet1");
            var wb = new Workbook(this, book);
            OpenBooks.Add(wb);
            return wb;
        }

        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password,
            object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable,
            object Notify, object Converter, object AddToMru, object Local, object CorruptLoad)
        {
            // ReadOnly, Password and the other arguments are ignored, and ClosedXML opens only
            // Open XML files, not .xls or .csv as Excel does.
            var wb = new Workbook(this, new XLWorkbook(Filename));
            OpenBooks.Add(wb);
            return wb;
        }

        public IEnumerator GetEnumerator() => OpenBooks.GetEnumerator();
        void Workbooks._VtblGap1_3() { }
        void Workbooks._VtblGap2_8() { }
    }

    internal sealed class SheetList : Sheets
    {
        private readonly Workbook _wb;
        internal SheetList(Workbook wb) { _wb = wb; }

        public object this[object Index] =>
            new Worksheet(Index is string name ? _wb.Book.Worksheet(name) : _wb.Book.Worksheet(Convert.ToInt32(Index, CultureInfo.InvariantCulture)));

        public IEnumerator GetEnumerator()
        {
            foreach (IXLWorksheet ws in _wb.Book.Worksheets) yield return new Worksheet(ws);
        }

        void Sheets._VtblGap1_18() { }
    }

    /// <summary>A block of cells; a Rows or Columns range indexes whole rows or columns by one number.</summary>
    internal sealed class CellRange : Range, Font, Interior
    {
        internal enum Kind { Cells, Rows, Columns }
        internal readonly IXLRange Cells;
        private readonly Kind _kind;

        internal CellRange(IXLRange cells, Kind kind) { Cells = cells; _kind = kind; }

        public object this[object RowIndex, object ColumnIndex]
        {
            get
            {
                IXLCell first = Cells.FirstCell();
                int r = Convert.ToInt32(RowIndex, CultureInfo.InvariantCulture);
                // Without a column index only Rows and Columns ranges work; Excel also takes one
                // index on a block, counting its cells row by row.
                if (!Workbook.Given(ColumnIndex) && _kind == Kind.Rows)
                    return new CellRange(Cells.Worksheet.Range(first.Address.RowNumber + r - 1, 1, first.Address.RowNumber + r - 1, XLHelper.MaxColumnNumber), Kind.Cells);
                if (!Workbook.Given(ColumnIndex) && _kind == Kind.Columns)
                    return new CellRange(Cells.Worksheet.Range(1, first.Address.ColumnNumber + r - 1, XLHelper.MaxRowNumber, first.Address.ColumnNumber + r - 1), Kind.Cells);
                int c = Convert.ToInt32(ColumnIndex, CultureInfo.InvariantCulture);
                IXLCell cell = Cells.Worksheet.Cell(first.Address.RowNumber + r - 1, first.Address.ColumnNumber + c - 1);
                return new CellRange(cell.AsRange(), Kind.Cells);
            }
            set => ((Range)this[RowIndex, ColumnIndex]).Value2 = value;
        }

        /// <summary>A single cell gives its value; a block gives a 1-based object[,]. Setting takes a 2-D array or one value for all cells.</summary>
        public object Value2
        {
            get
            {
                if (Cells.RowCount() == 1 && Cells.ColumnCount() == 1) return Read(Cells.FirstCell());
                var a = Array.CreateInstance(typeof(object), new[] { Cells.RowCount(), Cells.ColumnCount() }, new[] { 1, 1 });
                foreach (IXLCell cell in Cells.Cells(false))
                    a.SetValue(Read(cell), cell.Address.RowNumber - Cells.RangeAddress.FirstAddress.RowNumber + 1,
                        cell.Address.ColumnNumber - Cells.RangeAddress.FirstAddress.ColumnNumber + 1);
                return a;
            }
            set
            {
                // Cells past a smaller array keep their values, where Excel writes #N/A; a
                // one-dimensional array, which Excel lays along a row, goes as text into every
                // cell.
                if (value is Array a && a.Rank == 2)
                {
                    int r0 = a.GetLowerBound(0), c0 = a.GetLowerBound(1);
                    for (int r = 0; r < a.GetLength(0) && r < Cells.RowCount(); r++)
                        for (int c = 0; c < a.GetLength(1) && c < Cells.ColumnCount(); c++)
                            Write(Cells.Cell(r + 1, c + 1), a.GetValue(r0 + r, c0 + c));
                }
                else
                    foreach (IXLCell cell in Cells.Cells(false)) Write(cell, value);
            }
        }

        // Like typing into Excel: text that reads as a number is stored as a number.
        private static void Write(IXLCell cell, object v)
        {
            switch (v)
            {
                case null: cell.Clear(XLClearOptions.Contents); break;
                case bool b: cell.Value = b; break;
                case DateTime d: cell.Value = d; break;
                case string s when double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double n): cell.Value = n; break;
                // Unlike Excel, text starting with = stays text rather than becoming a formula.
                case string s: cell.Value = s; break;
                case IConvertible conv when !(v is char): cell.Value = conv.ToDouble(CultureInfo.InvariantCulture); break;
                default: cell.Value = Convert.ToString(v, CultureInfo.InvariantCulture); break;
            }
        }

        private static object Read(IXLCell cell)
        {
            XLCellValue v = cell.Value;
            switch (v.Type)
            {
                case XLDataType.Blank: return null;
                case XLDataType.Boolean: return v.GetBoolean();
                case XLDataType.Number: return v.GetNumber();
                case XLDataType.DateTime: return v.GetDateTime().ToOADate();
                // Error cells come back as text; Excel's Value2 gives them as Int32 error codes.
                default: return v.ToString();
            }
        }

        public Range Columns => new CellRange(Cells, Kind.Columns);

        public object AutoFit()
        {
            if (_kind != Kind.Columns) throw new InvalidOperationException("AutoFit needs whole columns (Range.Columns).");
            Cells.Worksheet.Columns(Cells.RangeAddress.FirstAddress.ColumnNumber, Cells.RangeAddress.LastAddress.ColumnNumber).AdjustToContents();
            return true;
        }

        public object AutoFilter(object Field, object Criteria1, XlAutoFilterOperator Operator, object Criteria2, object VisibleDropDown)
        {
            // The arguments are ignored: filter buttons appear but no rows are hidden, whereas
            // Excel filters by the criteria.
            Cells.SetAutoFilter();
            return true;
        }

        public object ClearContents()
        {
            Cells.Clear(XLClearOptions.Contents);
            return true;
        }

        public Font Font => this;
        public Interior Interior => this;

        object Font.Bold { get => Cells.FirstCell().Style.Font.Bold; set => Cells.Style.Font.Bold = Convert.ToBoolean(value); }
        object Font.Color { get => ToBgr(Cells.FirstCell().Style.Font.FontColor); set => Cells.Style.Font.FontColor = FromBgr(value); }
        object Interior.Color { get => ToBgr(Cells.FirstCell().Style.Fill.BackgroundColor); set => Cells.Style.Fill.BackgroundColor = FromBgr(value); }

        // Excel colours are 0xBBGGRR numbers.
        private static XLColor FromBgr(object v)
        {
            long c = Convert.ToInt64(v, CultureInfo.InvariantCulture);
            return XLColor.FromArgb((int)(c & 0xFF), (int)((c >> 8) & 0xFF), (int)((c >> 16) & 0xFF));
        }

        private static object ToBgr(XLColor c) =>
            c.ColorType == XLColorType.Color ? (double)(c.Color.R | (c.Color.G << 8) | (c.Color.B << 16)) : 0d;

        public IEnumerator GetEnumerator()
        {
            // Cells are yielded one by one whatever the kind; Excel yields whole rows or columns
            // for a Rows or Columns range.
            foreach (IXLCell cell in Cells.Cells(false)) yield return new CellRange(cell.AsRange(), Kind.Cells);
        }

        void Range._VtblGap1_14() { }
        void Range._VtblGap2_9() { }
        void Range._VtblGap3_5() { }
        void Range._VtblGap4_13() { }
        void Range._VtblGap5_16() { }
        void Range._VtblGap6_28() { }
        void Range._VtblGap7_82() { }
        void Font._VtblGap1_5() { }
        void Interior._VtblGap1_3() { }
    }
}
