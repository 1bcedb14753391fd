/*
 * Checks DataSource as a table of named columns: CSV text out and back, grouping with counts and
 * sums, and xlsx export read back with ClosedXML. DefensaReport is fed a Space of two-vertex line
 * elements whose layer names decide the item and action reported. FormOptionsTests saves a form's
 * control states under a key and restores them into a new form, with user preferences pointed at a
 * temporary file. Temporary files are deleted in finally blocks.
 */
using System.IO;
using ClosedXML.Excel;
using ElbeRel.Data;
using ElbeRel.Reports;
using ElbeRel.Ui;
using System.Windows.Forms;
using Geometry;
using Xunit;

namespace ElbeRel.Tests
{
    /// <summary>DataSource text I/O, the Excel export (through the Excel stand-in) and the defensa report.</summary>
    public class DataTests
    {
        private static DataSource Sample()
        {
            var ds = new DataSource();
            // The obs value holds both a comma and quotes to exercise CSV escaping, and
            // comprimento is a numeric cell with format "0.0".
            ds.AddRow(("def.item", "DEFENSA"), ("obs", "km 12, lado \"D\""), ("def.comprimento", new DataCell(175.0, "0.0", null)));
            ds.AddRow(("def.item", "BARREIRA"), ("obs", "ok"), ("def.comprimento", new DataCell(20.0, "0.0", null)));
            return ds;
        }

        /// <summary>
        /// A straight two-vertex element on the given layer; its length is the amount the report
        /// sums.
        /// </summary>
        private static CurveElement Rail(string layer, double x1, double y1, double x2, double y2)
        {
            var ce = new CurveElement();
            ce.AppendVertXYB(x1, y1, 0.0);
            ce.AppendVertXYB(x2, y2, 0.0);
            ce.Properties["Acad.Layer"] = layer;
            return ce;
        }

        [Fact]
        public void DefensaReportGroupsCountsAndSumsThenExportsCsvAndXlsx()
        {
            var sp = new Space();
            // DEFENSA_IMP gives 100 m and BARREIRA_REM gives a 3-4-5 segment of 50 m. EIXO is not
            // a report layer, and the nested Curve adds a further 50 m of DEFENSA_IMP.
            sp.Add(Rail("DEFENSA_IMP", 0, 0, 100, 0));
            sp.Add(Rail("BARREIRA_REM", 0, 0, 30, 40));
            sp.Add(Rail("EIXO", 0, 0, 999, 0));
            var cv = new Curve();
            cv.AddCurveElement(Rail("DEFENSA_IMP", 0, 10, 0, 60));
            sp.Add(cv);

            var (detail, summary) = DefensaReport.RunWithSummary(sp);
            // Three detail rows, with the EIXO element left out.
            Assert.Equal(3, detail.RowsCount());
            // The summary groups by item and action and lists BARREIRA before DEFENSA, although
            // DEFENSA was added first. It sums 100 + 50 = 150 and counts rows in qtd, with CRLF
            // line ends.
            Assert.Equal("def.item,def.acao,def.comprimento,qtd\r\nBARREIRA,REMOVER,50.0,1\r\nDEFENSA,IMPLANTAR,150.0,2\r\n",
                summary.ToTextCsv());

            string path = Path.Combine(Path.GetTempPath(), "elberel-defensa-" + System.Guid.NewGuid().ToString("N") + ".xlsx");
            try
            {
                Assert.True(summary.ToExcel(path).Success);
                using (var wb = new XLWorkbook(path))
                {
                    var ws = wb.Worksheet(1);
                    // Row 1 is the header, so row 3 is the DEFENSA group, and its length and count
                    // must read back as numbers.
                    Assert.Equal("IMPLANTAR", ws.Cell(3, 2).GetString());
                    Assert.Equal(150.0, ws.Cell(3, 3).GetDouble());
                    Assert.Equal(2.0, ws.Cell(3, 4).GetDouble());
                }
            }
            finally { File.Delete(path); }
        }

        [Fact]
        public void CsvRoundTripKeepsValuesWithCommasAndQuotes()
        {
            string csv = Sample().ToTextCsv();
            // Parsing must rebuild the header order and unquote the comma-and-quote value, while
            // the numeric cell comes back as its formatted text. Row indexes start at 1.
            var back = new DataSource().FromCsv(csv);
            Assert.Equal(2, back.RowsCount());
            Assert.Equal(new[] { "def.item", "obs", "def.comprimento" }, back.GetHeaderItems());
            Assert.Equal("km 12, lado \"D\"", back.GetCellData(1, "obs"));
            Assert.Equal("175.0", back.GetCellData(1, "def.comprimento"));
            Assert.Equal("ok", back.GetCellData(2, "obs"));
        }

        [Fact]
        public void ToExcelWritesAnXlsxWithBoldHeaderAndNumbers()
        {
            string path = Path.Combine(Path.GetTempPath(), "elberel-data-" + System.Guid.NewGuid().ToString("N") + ".xlsx");
            try
            {
                // The last argument names the sheet; the four flags are passed as true.
                var res = Sample().ToExcel(path, true, true, true, true, "Defensa");
                Assert.True(res.Success, res.Message);
                using (var wb = new XLWorkbook(path))
                {
                    var ws = wb.Worksheet(1);
                    Assert.Equal("Defensa", ws.Name);
                    Assert.Equal("def.item", ws.Cell(1, 1).GetString());
                    Assert.True(ws.Cell(1, 3).Style.Font.Bold);
                    Assert.Equal("km 12, lado \"D\"", ws.Cell(2, 2).GetString());
                    Assert.Equal(175.0, ws.Cell(2, 3).GetDouble());
                    Assert.Equal("BARREIRA", ws.Cell(3, 1).GetString());
                    // An empty row 4 shows that only the header and the two data rows were
                    // written.
                    Assert.True(ws.Cell(4, 1).IsEmpty());
                }
            }
            finally { File.Delete(path); }
        }

        [Fact]
        public void DefensaReportLeavesOutAManualLayerWithoutAnAction()
        {
            var sp = new Space();
            sp.Add(Rail("DEFENSA_MANUAL", 0, 0, 10, 0));
            sp.Add(Rail("DEFENSA_REM_MANUAL", 0, 0, 20, 0));
            // DEFENSA_MANUAL carries no action and is dropped, while DEFENSA_REM_MANUAL reports
            // REMOVER.
            var detail = DefensaReport.Run(sp);
            Assert.Equal(1, detail.RowsCount());
            Assert.Equal("REMOVER", detail.GetCellData(1, "def.acao"));
        }

        [Fact]
        public void MergeSumKeepsGroupsApartWhoseKeysJoinToTheSameText()
        {
            var ds = new DataSource();
            ds.AddRow(("item", "A"), ("acao", "BC"), ("m", new DataCell(1.0, "0.0", null)));
            ds.AddRow(("item", "AB"), ("acao", "C"), ("m", new DataCell(2.0, "0.0", null)));
            // Keys A with BC and AB with C would both read ABC if joined without a separator; they
            // must stay two groups, each with qtd 1.
            Assert.Equal("item,acao,m,qtd\r\nA,BC,1.0,1\r\nAB,C,2.0,1\r\n",
                ds.ExtractMergeSum(new[] { "item", "acao" }, new[] { "m" }).ToTextCsv());
        }
    }

    /// <summary>Dialog choices kept in the user preferences (FormOptionsPersistence, used by EntityReportForm).</summary>
    [Collection("UserPreferences")]
    public class FormOptionsTests
    {
        private sealed class OptionsForm : Form
        {
            // Unnamed controls, as in EntityReportForm: persistence keys them by field name.
            public CheckBox chk = new CheckBox { Checked = true };
            public RadioButton rdoA = new RadioButton { Checked = true }, rdoB = new RadioButton();
            public TextBox txt = new TextBox();
            public ComboBox cbo = new ComboBox();
            public OptionsForm() { Controls.AddRange(new Control[] { chk, rdoA, rdoB, txt, cbo }); }
        }

        [Fact]
        public void FormOptionsAreSavedUnderTheirKeyAndRestoredIntoANewForm()
        {
            CadHost.CadSession.OnUiThread(() =>
            {
                // The previous override is restored in finally, because other tests in the
                // collection share it.
                string old = ElbeRel.Core.UserPreferences.OverridePath;
                ElbeRel.Core.UserPreferences.OverridePath = Path.Combine(Path.GetTempPath(), "elberel-prefs-" + System.Guid.NewGuid().ToString("N") + ".config");
                try
                {
                    using (var f = new OptionsForm())
                    {
                        // Every control is moved off its default state, so a restored value can be
                        // told apart from a fresh form's.
                        f.chk.Checked = false; f.rdoB.Checked = true; f.txt.Text = "Length as L"; f.cbo.Text = "0.00";
                        FormOptionsPersistence.Save(f, "FORM_TEST");
                    }
                    using (var g = new OptionsForm())
                    {
                        FormOptionsPersistence.Load(g, "FORM_TEST");
                        Assert.False(g.chk.Checked);
                        Assert.True(g.rdoB.Checked);
                        Assert.False(g.rdoA.Checked);
                        Assert.Equal("Length as L", g.txt.Text);
                        Assert.Equal("0.00", g.cbo.Text);
                    }
                    // A stored value that is not JSON must be ignored on Load, leaving the
                    // defaults (chk checked) instead of throwing.
                    ElbeRel.Core.UserPreferences.Write("FORM_TEST", "{not json");
                    using (var h = new OptionsForm())
                    {
                        FormOptionsPersistence.Load(h, "FORM_TEST");
                        Assert.True(h.chk.Checked);
                    }
                }
                finally
                {
                    File.Delete(ElbeRel.Core.UserPreferences.OverridePath);
                    ElbeRel.Core.UserPreferences.OverridePath = old;
                }
            });
        }
    }
}
