/*
 * Tests of the spreadsheet import and export path: small workbooks built with NPOI are fed to the
 * Excel plug service, the file readers, pretreatment steps, filters, maps and the integrity check,
 * and the tests assert on the sheets or business data that come back. The tests that convert, map
 * or check against a template first point the shared DataBaseAdapter at a generated model database
 * and load it, so those steps find their model data. Workbooks are built row by row by a helper in
 * which a null row leaves a blank line, the way the tests separate groups. One test reaches a
 * non-public method of the directory pretreatment by reflection.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using WELRITO.BusinessData;
using WELRITO.BusinessDataUpgradeService;
using WELRITO.Data.BusinessData;
using WELRITO.ErrorService;
using WELRITO.FileDataConvertService;
using WELRITO.FileDataUpgradeManage;
using WELRITO.DataBaseService;
using WELRITO.DataIntegrityService;
using WELRITO.DataMapService;
using WELRITO.FileDataDefine;
using WELRITO.FileDataReadService;
using WELRITO.FileInformationReadService;
using WELRITO.Plug.Excle.IService;
using WELRITO.Plug.Excle.Service;
using SheetType = WELRITO.Plug.Excle.IService.SheetType;
using Table = WELRITO.Plug.Excle.IService.Table;
using TableInformation = WELRITO.BusinessData.TableInformation;
using Xunit;

namespace WELRITO.Tests
{
    public class ExcelTests
    {
        /// <summary>
        /// Gives each test its own new folder under the system temp path, so the workbooks written
        /// by different tests never share a name; nothing here deletes it afterwards.
        /// </summary>
        private static string TempDir()
        {
            var dir = Path.Combine(Path.GetTempPath(), "welrito-excel-" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Round trip: the Basic sheet (a title row, then name and value rows) must come back as a
        /// Normal sheet of one group, and Channels (a header row, then data rows) as a Table of two
        /// rows, after import, export and a second import.
        /// </summary>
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
            // The workbook is written and the stream closed before Import opens the same path.
            using (var fs = File.Create(source)) workbook.Write(fs);

            var service = new ExcleService();
            var imported = service.Import(source);
            // The copy is named .xls while the source is .xlsx, so the second import reads what
            // Export wrote, not the NPOI-built original.
            var copy = Path.Combine(dir, "copy.xls");
            service.Export(imported, copy);
            var again = service.Import(copy);

            Assert.Equal(new[] { "Basic", "Channels" }, again.Select(x => x.Name).ToArray());
            Assert.Equal(new[] { SheetType.Normal, SheetType.Table }, again.Select(x => x.SheetType).ToArray());
            // The single title cell "Radio" becomes the group name and the two-cell row below it
            // becomes a parameter named "Name" with value "R1".
            var group = ((Groups)again[0].SheetData).GroupList.Single();
            Assert.Equal("Radio", group.Name);
            Assert.Equal("R1", group.ParamInfos.Single(x => x.Name == "Name").Value);
            var table = (Table)again[1].SheetData;
            // The header row supplies the column names, so only the two data rows count as row
            // items; index 1 is the second channel, 410.5.
            Assert.Equal(2, table.RowItems.Count);
            Assert.Equal("410.5", table.RowItems[1].Single(x => x.Name == "Freq").Value);
        }

        // A Table sheet with two groups above its table, one that starts on a blank row, and one
        // whose row has an empty cell between filled ones: every block is read.
        [Fact]
        public void ExcleServiceReadsEveryBlockOfATableSheet()
        {
            var dir = TempDir();
            var source = Path.Combine(dir, "blocks.xlsx");
            var workbook = new XSSFWorkbook();
            // Null entries leave rows 2 and 5 unwritten, so "Radio" and "Zone" are each closed by
            // a blank row and the channel header starts at row 6.
            AddRows(workbook, "Grouped", new[] { "Radio" }, new[] { "Name", "R1" }, null, new[] { "Zone" }, new[] { "Count", "2" }, null,
                new[] { "No", "Freq", "Power" }, new[] { "1", "400.125", "High" }, new[] { "2", "410.5", "Low" });
            // The null first entry leaves row 0 absent, so the table header is on row 1.
            AddRows(workbook, "BlankFirst", null, new[] { "No", "Freq", "Power" }, new[] { "1", "400.125", "High" });
            var gap = workbook.CreateSheet("EmptyCell");
            var header = gap.CreateRow(0);
            header.CreateCell(0).SetCellValue("No");
            header.CreateCell(1).SetCellValue("Freq");
            header.CreateCell(2).SetCellValue("Power");
            // Cell 1 of the data row is never created, so Freq has no cell at all; the check on
            // Power proves the value past the gap is still read.
            var data = gap.CreateRow(1);
            data.CreateCell(0).SetCellValue("1");
            data.CreateCell(2).SetCellValue("High");
            using (var fs = File.Create(source)) workbook.Write(fs);

            var sheets = new ExcleService().Import(source);

            var grouped = (Table)sheets[0].SheetData;
            // Groups written above the table are returned with it as AttachGroups, in the order
            // they stand in the sheet.
            Assert.Equal(new[] { "Radio", "Zone" }, grouped.AttachGroups.GroupList.Select(x => x.Name).ToArray());
            Assert.Equal(2, grouped.RowItems.Count);
            Assert.Equal("410.5", grouped.RowItems[1].Single(x => x.Name == "Freq").Value);
            Assert.Equal("400.125", ((Table)sheets[1].SheetData).RowItems.Single().Single(x => x.Name == "Freq").Value);
            Assert.Equal("High", ((Table)sheets[2].SheetData).RowItems.Single().Single(x => x.Name == "Power").Value);
        }
    
        /// <summary>
        /// Writes each array at its own row index, one string cell per entry; a null array skips
        /// its index, so that row stays absent in the sheet rather than present but empty.
        /// </summary>
        private static void AddRows(IWorkbook workbook, string sheetName, params string[][] rows)
        {
            var sheet = workbook.CreateSheet(sheetName);
            for (var i = 0; i < rows.Length; i++)
            {
                if (rows[i] == null) continue;
                var row = sheet.CreateRow(i);
                for (var j = 0; j < rows[i].Length; j++) row.CreateCell(j).SetCellValue(rows[i][j]);
            }
        }

        /// <summary>A second generation workbook in Chinese: terminal sheet with version, a parameter sheet and a numbered table.</summary>
        private static string SecondGenerationFile(string dir)
        {
            var path = Path.Combine(dir, "old.xlsx");
            var workbook = new XSSFWorkbook();
            // Each row is a label and its value; the terminal sheet's first value, M1, is what the
            // import test later expects as the model number.
            AddRows(workbook, "终端信息", new[] { "终端序列号", "M1" }, new[] { "语言", "zh-CN" }, new[] { "版本", "V2.0.09.000" });
            AddRows(workbook, "基本", new[] { "音频" }, new[] { "背光", "开" }, new[] { "音量", "5" });
            AddRows(workbook, "信道", new[] { "序号", "频率", "功率" }, new[] { "1", "400.125", "高" }, new[] { "2", "410.5", "低" });
            using (var fs = File.Create(path)) workbook.Write(fs);
            return path;
        }

        [Fact]
        public void OldFileGivesBusinessDataWithItsValues()
        {
            // 043 GetBusinessData runs 036 -> 050 -> 032 -> 033 -> 019. Under Mono 032's server cannot start (it scans its
            // own assembly, whose WPF views do not load), so this runs the steps around it in the program's order.
            var path = SecondGenerationFile(TempDir());
            // The table map reads the template's aliases, which look up its model number by the program's rule file
            // (XML Model Number Rule.xml, shipped beside the program) and its product in the model database the program loads.
            DataBaseAdapter.SetDataBasePath(DBServiceTests.MakeDatabase("V4.0.00.000"));
            // The load must succeed before the convert, upgrade and map steps, which read the
            // template's data from this database.
            Assert.True(DataBaseAdapter.Instance.Load().IsLoadSuccess);
            var template = new TemplateBase { Type = "Radio", RcdbVersion = "V4.0.00.000" };
            // Passed by ref so GetFileInformation can hand back the sheets it opened; GetFileData
            // then takes the same list with the information found.
            IList<ISheet> sheets = null;
            var information = FileInformationReadServer.Instance.GetFileInformation(path, ref sheets);
            var fileData = FileDataReadServer.Instance.GetFileData(path, sheets, information);
            var data = FileDataConvertServer.Instance.ConvertFileData(fileData, template);
            // The upgrade reports success as a bool, with the template's version as its target;
            // the checks below read data after it has run.
            Assert.True(BusinessDataUpgradeServer.Instance.UpgradeBusinessData(fileData, data, template.RcdbVersion));

            Assert.Equal("M1", data.TerminalData.ModeNumber);
            // The page, group and table are looked up by the Chinese names the helper wrote;
            // TableData[1] is the second channel row, whose frequency is 410.5.
            var group = data.ParamPagesData.Single(x => x.PageName == "基本").GroupData.Single(x => x.GroupName == "音频");
            Assert.Equal("5", group.ParamsData.Single(x => x.Name == "音量").Value);
            var table = data.TablesData.Single(x => x.Name == "信道");
            Assert.Equal("410.5", table.TableData[1].ParamsData.Single(x => x.Name == "频率").Value);
            // Exported again (039), its last sheet is the terminal information, read back by the shipped AliasTranslate configs.
            var terminal = ((Groups)DataMapServer.Instance.MapToFileData(data, template).Last().SheetData).GroupList.Single();
            Assert.Equal("M1", DataMapServer.Instance.GetTerminalData(terminal, (int)TerminalDataAliasType.ModelNumber));
        }

        [Fact]
        public void GroupsOfASecondGenerationSheetAreReadOnceEach()
        {
            // A parameter sheet of two groups apart (050): the first group is read once, not again after the rest.
            var workbook = new XSSFWorkbook();
            // The null row stands between the two groups; an exact two-name list would fail if the
            // first group were read a second time.
            AddRows(workbook, "基本", new[] { "音频" }, new[] { "音量", "5" }, null, new[] { "显示" }, new[] { "亮度", "3" });
            // The sheets come straight from the in-memory workbook, so no file is written and the
            // name passed to the reader points at nothing on disk.
            var sheets = Enumerable.Range(0, workbook.NumberOfSheets).Select(workbook.GetSheetAt).ToList();

            var fileData = new SecondGenerationFileDataReader().GetFileData("old.xlsx", sheets);

            Assert.Equal(new[] { "音频", "显示" }, fileData.Groups.Select(g => g.Alias).ToArray());
        }

        [Fact]
        public void HeadRemoveStepsCutOnlyTheMatchedTag()
        {
            // 032's configured steps strip a tag such as [A01.27_01_V1.0] from a value; where the tag stands after the
            // text, only the tag goes, not as many characters from the front.
            const string tag = @"\[A\d+[^\]]*\]";
            var table = new TableData { Alias = "报告" };
            // Two values carry the tag after the text and one before it; every one must lose
            // exactly the tag and keep all of its text.
            table.Params.Add(new ParamData { Alias = "名称", DisplayValue = "产品报告[A01]" });
            table.Rows.Add(new List<ParamData> { new ParamData { Alias = "名称", DisplayValue = "数据库完结报告[A01_E]" } });
            table.Rows.Add(new List<ParamData> { new ParamData { Alias = "名称", DisplayValue = "[A01.27_01_V1.0]产品报告" } });
            var fileData = new FileData { LanguageType = WELRITO.FileDataDefine.LanguageType.Chinese };
            fileData.Tables.Add(table);
            var aliases = new List<string> { "名称" };

            // The attach step works on the table's own Params and the row step on its Rows; both
            // pick the table by its Chinese alias and the parameter by the alias list.
            new WELRITO.FileDataPretreatmentService.AttachParamValueHeadRemovePretreatment { TableAliasCn = "报告", AliasCn = aliases, HeadMatchRegex = tag }.Pretreatment(fileData);
            new WELRITO.FileDataPretreatmentService.RowParamValueHeadRemovePretreatment { TableAliasCn = "报告", AliasCn = aliases, HeadMatchRegex = tag }.Pretreatment(fileData);

            Assert.Equal("产品报告", table.Params[0].DisplayValue);
            Assert.Equal(new[] { "数据库完结报告", "产品报告" }, table.Rows.Select(r => r[0].DisplayValue).ToArray());
        }

        [Fact]
        public void DirectoryFileRowOfTheDomainAloneAddsNoDepartment()
        {
            // An exported directory lists the domain itself (only DC= parts) beside its units; 032's directory step
            // builds its department tree from the other rows (its GetDepartmentDate, reached as its Pretreatment does).
            var workbook = new XSSFWorkbook();
            // Row 0 is the header; the DC-only row is the domain, and the nested unit is listed
            // before its parent, so the tree cannot be built in row order alone.
            AddRows(workbook, "Sheet1", new[] { "DistinguishedName" }, new[] { "DC=corp,DC=local" },
                new[] { "OU=Team A,OU=Sales,DC=corp,DC=local" }, new[] { "OU=Sales,DC=corp,DC=local" });
            var sheets = Enumerable.Range(0, workbook.NumberOfSheets).Select(workbook.GetSheetAt).ToList();
            var fileData = new ActiveDirectoryDomainFileDataReader().GetFileData("ad.xlsx", sheets);

            // Looked up by name as a non-public instance method; if it were renamed, GetMethod
            // would return null and the Invoke below would throw.
            var getDepartments = typeof(WELRITO.FileDataPretreatmentService.ActiveDirectoryDomainPretreatmenter).GetMethod("GetDepartmentDate",
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            var root = (WELRITO.FileDataPretreatmentService.Department)getDepartments.Invoke(
                new WELRITO.FileDataPretreatmentService.ActiveDirectoryDomainPretreatmenter(), new object[] { fileData });

            // Sales, the only unit directly under the domain, is the root, and GetAllDepartments
            // lists it before its child Team A.
            Assert.Equal("Sales", root.DepartmentName);
            Assert.Equal(new[] { "Sales", "Team A" }, root.GetAllDepartments().Select(d => d.DepartmentName).ToArray());
        }

        [Fact]
        public void FileOfNoKnownKindIsRefusedAsUnreadable()
        {
            // 043 runs under Mono as far as 036: a workbook whose sheets match no FileInformationReadConfig item.
            var dir = TempDir();
            var path = Path.Combine(dir, "other.xlsx");
            var workbook = new XSSFWorkbook();
            AddRows(workbook, "Sheet1", new[] { "A", "1" });
            using (var fs = File.Create(path)) workbook.Write(fs);

            // An unreadable file is reported by throwing ErrorCodeException, not by a null result,
            // and its code tells which step failed.
            var error = Assert.Throws<ErrorCodeException>(() => FileDataUpgradeManager.Instance.GetBusinessData(path, new TemplateBase { Type = "Radio" }));
            Assert.Equal((int)ImportOutportErrorType.FileDataReadFail, error.ErrorCode);
        }
    
        /// <summary>
        /// Builds a group that holds only parameters with the given ids, which is all these
        /// integrity checks look at.
        /// </summary>
        private static ParamGroupInformation Params(params int[] ids)
        {
            var group = new ParamGroupInformation();
            group.ParamsData.AddRange(ids.Select(id => new ParamInformation { Id = id }));
            return group;
        }

        [Fact]
        public void DataIntegrityReportsWhatTheConfigRequiresAndTheFileLacks()
        {
            // DataIntegrityConfig.config: default group 528 needs the group list (561) and folder list (24) tables;
            // scan list 619 needs digital channel alias 1 of table 1 and its key params 1186, 1188, 1191.
            var data = new FileBusinessData();
            var page = new ParamPageInformation();
            page.GroupData.Add(Params(528));
            data.ParamPagesData.Add(page);
            // The scan list carries 1186 but not 1188 or 1191; 1190 is not a key param, so only
            // the other two are reported.
            var scanList = new TableInformation { BlockId = 619, TableColumnHeader = Params(1186, 1190) };
            data.TablesData.Add(scanList);
            // Table 561 is present, while 24 and 1 are not, which is why both are expected among
            // the missing tables.
            data.TablesData.Add(new TableInformation { BlockId = 561 });

            DataIntegrityError error = null;
            // error starts null and is filled through ref when the check fails; the assertions
            // read its lists of missing tables and params and the key params missing per block id.
            Assert.False(DataIntegrityServer.Instance.CheckDataIntegrity(data, null, ref error));
            Assert.Equal(new[] { 1, 24 }, error.MissingTables.ToArray());
            Assert.Equal(new[] { 1 }, error.MissingParams.ToArray());
            Assert.Equal(new[] { 1188, 1191 }, error.MissingKeyParams[619].ToArray());

            // The second pass adds tables 24 and 1 with the columns they need and the full key set
            // of the scan list; error is reset so nothing from the first pass is read.
            data.TablesData.Add(new TableInformation { BlockId = 24, TableColumnHeader = Params(-13, 142) });
            data.TablesData.Add(new TableInformation { BlockId = 1, TableColumnHeader = Params(1) });
            scanList.TableColumnHeader = Params(1186, 1188, 1191);
            error = null;
            Assert.True(DataIntegrityServer.Instance.CheckDataIntegrity(data, null, ref error));
        }

        [Fact]
        public void RowFilterMoreThanKeepsRowsAboveItsValue()
        {
            // 033's row filter: with MoreThan 10 a row whose value is 15 is kept and one of 5 is dropped.
            var filter = new CommonRowParamFilter { AliasEn = new List<string> { "Power" }, FilterValueEn = "10", FilterType = ValueFilterType.MoreThan };
            var fileData = new FileData { LanguageType = WELRITO.FileDataDefine.LanguageType.English };
            var table = new TableData();

            // RowBeFiltered returns true when the row is dropped: 15 is more than 10, so false
            // (kept); 5 is not, so true (dropped).
            Assert.False(filter.RowBeFiltered(fileData, table, new List<ParamData> { new ParamData { Alias = "Power", DisplayValue = "15" } }));
            Assert.True(filter.RowBeFiltered(fileData, table, new List<ParamData> { new ParamData { Alias = "Power", DisplayValue = "5" } }));
        }

        [Fact]
        public void ParamFilterMoreThanKeepsValuesAboveItsValue()
        {
            // 033's parameter filter: with MoreThan 10 a business value of 15 is kept.
            var filter = new CommonParamFilter { DestAliasEn = "Power", FilterValueEn = "10", FilterType = ValueFilterType.MoreThan };
            var group = new ParamGroupInformation();
            group.ParamsData.Add(new ParamInformation { Name = "Power", Value = "15" });
            var data = new FileBusinessData();
            data.ParamPagesData.Add(new ParamPageInformation { GroupData = { group } });

            // ParamBeFiltered returns false, so the value of 15 is kept; the third argument is
            // passed as null.
            Assert.False(filter.ParamBeFiltered(new FileData { LanguageType = WELRITO.FileDataDefine.LanguageType.English }, data, null));
        }

        [Fact]
        public void DirectTableMapKeepsASwitchWordThatTheTemplatesComboDoesNotOffer()
        {
            // 033's direct table map turns a file's on/off word into the one the template's editable combo offers ("ON" to
            // "On"); a combo that offers no such word keeps the file's value.
            DataBaseAdapter.SetDataBasePath(DBServiceTests.MakeDatabase("V4.0.00.000"));
            Assert.True(DataBaseAdapter.Instance.Load().IsLoadSuccess);
            // One block of two one-byte short params, Volume 1001 and Squelch 1002, defaults 0,
            // placed in file 201 of store AB-12 so the template can find them by id.
            var block = new DBService.DBData.DBBlock { Id = 101, BlockType = 1, XLength = 16, AliasEn = "Channel", AliasCn = "信道" };
            foreach (var param in new[] { new { Id = 1001, Alias = "Volume" }, new { Id = 1002, Alias = "Squelch" } })
            {
                block.Params.Add(new DBService.DBData.DBParam { Id = param.Id, ParamId = param.Id, AliasEn = param.Alias, AliasCn = param.Alias, Len = 1,
                    DataUnitType = (int)DBService.Common.EnumsDefine.DataUnitType.Short, DefaultValueEn = "0", DefaultValueCn = "0", Visible = 1 });
            }
            var file = new DBService.DBData.DBFile { Id = 201, Name = "Config" };
            file.Blocks.Add(block);
            var store = new ParamStore("AB-12", "201");
            store.ProductFiles.Add(new WELRITO.Data.ProductDataService.ProductFile(file));
            var template = new TemplateBase { Type = "Radio", RcdbVersion = "V4.0.00.000" };
            template.ParamStores.Add(store);
            var ranges = new Dictionary<int, Dictionary<string, string>>
            {
                { 1001, new Dictionary<string, string> { { "0", "Off" }, { "1", "On" } } },
                { 1002, new Dictionary<string, string> { { "0", "Low" }, { "1", "High" } } },
            };
            // Each param becomes an editable string-range combo: 1001 offers Off and On, 1002 Low
            // and High.
            foreach (var range in ranges)
            {
                var param = template.GetParamBase(range.Key);
                param.SetUiType(WELRITO.Data.BusinessData.ParamUiType.UiStringRangesCanEditType);
                param.SetRange(range.Value);
            }
            // The import steps load the template's aliases before its maps run.
            AliasMapHelper.Instance.LoadTemplateAliasData(template);
            var table = new TableData { Alias = "Channel" };
            table.Rows.Add(new List<ParamData> { new ParamData { Alias = "Volume", DisplayValue = "ON" }, new ParamData { Alias = "Squelch", DisplayValue = "Off" } });
            var fileData = new FileData { LanguageType = WELRITO.FileDataDefine.LanguageType.English };
            fileData.Tables.Add(table);
            var data = new FileBusinessData();

            // Maps the file table aliased Channel in English as a one-dimensional table into data,
            // reading the template for each column's combo.
            new DirectTableMap { TableType = TableDataType.OneDimensional, AliasEn = new List<string> { "Channel" } }.MapTableData(fileData, data, template);

            var row = data.TablesData.Single(x => x.Name == "Channel").TableData.Single().ParamsData;
            // "ON" becomes "On" because Volume's combo offers On; Squelch's combo offers only Low
            // and High, so its "Off" stays as the file gave it.
            Assert.Equal("On", row.Single(x => x.Name == "Volume").Value);
            Assert.Equal("Off", row.Single(x => x.Name == "Squelch").Value);
        }
    }
}
