using System.IO;
using System.Linq;
using NPOI.XSSF.UserModel;
using WELRITO.Plug.Excle.IService;
using WELRITO.Plug.Excle.Service;
using Xunit;

namespace WELRITO.Tests
{
    public class ExcelTests
    {
        private static string TempDir()
        {
            var dir = Path.Combine(Path.GetTempPath(), "welrito-excel-" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void ExcleServiceImportThenExportKeepsTheSheets()
        {
            var dir = TempDir();
            var source = Path.Combine(dir, "source.xlsx");
            var workbook = new XSSFWorkbook();
            var basic = workbook.CreateSheet("Basic");
            basic.CreateRow(0).CreateCell(0).SetCellValue("Radio");
            var name = basic.CreateRow(1);
            name.CreateCell(0).SetCellValue("Name");
            name.CreateCell(1).SetCellValue("R1");
            var channels = workbook.CreateSheet("Channels");
            string[][] cells = { new[] { "No", "Freq", "Power" }, new[] { "1", "400.125", "High" }, new[] { "2", "410.5", "Low" } };
            for (var i = 0; i < cells.Length; i++)
            {
                var row = channels.CreateRow(i);
                for (var j = 0; j < cells[i].Length; j++) row.CreateCell(j).SetCellValue(cells[i][j]);
            }
            using (var fs = File.Create(source)) workbook.Write(fs);

            var service = new ExcleService();
            var imported = service.Import(source);
            var copy = Path.Combine(dir, "copy.xls");
            service.Export(imported, copy);
            var again = service.Import(copy);

            Assert.Equal(new[] { "Basic", "Channels" }, again.Select(x => x.Name).ToArray());
            Assert.Equal(new[] { SheetType.Normal, SheetType.Table }, again.Select(x => x.SheetType).ToArray());
            var group = ((Groups)again[0].SheetData).GroupList.Single();
            Assert.Equal("Radio", group.Name);
            Assert.Equal("R1", group.ParamInfos.Single(x => x.Name == "Name").Value);
            var table = (Table)again[1].SheetData;
            Assert.Equal(2, table.RowItems.Count);
            Assert.Equal("410.5", table.RowItems[1].Single(x => x.Name == "Freq").Value);
        }
    }
}
