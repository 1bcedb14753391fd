using System.IO;
using ClosedXML.Excel;
using ElbeRel.Data;
using Xunit;

namespace ElbeRel.Tests
{
    /// <summary>DataSource text I/O and the Excel export (through the Excel stand-in).</summary>
    public class DataTests
    {
        private static DataSource Sample()
        {
            var ds = new DataSource();
            ds.AddRow(("def.item", "DEFENSA"), ("obs", "km 12, lado \"D\""), ("def.comprimento", new DataCell(175.0, "0.0", null)));
            ds.AddRow(("def.item", "BARREIRA"), ("obs", "ok"), ("def.comprimento", new DataCell(20.0, "0.0", null)));
            return ds;
        }

        [Fact]
        public void CsvRoundTripKeepsValuesWithCommasAndQuotes()
        {
            string csv = Sample().ToTextCsv();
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
                    Assert.True(ws.Cell(4, 1).IsEmpty());
                }
            }
            finally { File.Delete(path); }
        }

        [Fact]
        public void ToExcelRefusesTheOldXlsFormatWithAMessage()
        {
            string path = Path.Combine(Path.GetTempPath(), "elberel-data-" + System.Guid.NewGuid().ToString("N") + ".xls");
            var res = Sample().ToExcel(path);
            Assert.False(res.Success);
            Assert.Contains("Excel export failed", res.Message);
            Assert.False(File.Exists(path));
        }
    }
}
