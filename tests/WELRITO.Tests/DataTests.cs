using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CommonBase.CommonLinkServer.Setters;
using Mono.Data.Sqlite;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DataParseService;
using WELRITO.DataBaseService;
using WELRITO.DataManager;
using Xunit;
using static DBService.Common.EnumsDefine;
using static WELRITO.Tests.DBServiceTests;

namespace WELRITO.Tests
{
    /// <summary>
    /// 013's data model over a model database made from DBService.Schema.sql: file 201 holds the
    /// one-dimensional block 101 with the byte params 1001 and 1002 and the ASCII string param 1003.
    /// </summary>
    public class DataTests
    {
        /// <summary>floatDefault given: block 101 also holds the Float param 1004 with that default.
        /// linked2D: file 202 holds the two-dimensional block 102 (param 1005), linked to block 101
        /// with the name param 1003.</summary>
        private static void LoadDatabase(string floatDefault = null, bool linked2D = false)
        {
            var path = Path.Combine(Path.GetTempPath(), "data-" + Guid.NewGuid().ToString("N") + ".sdf");
            using (var connection = new SqliteConnection("Data Source=" + path + ";Version=3;"))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DBService.Schema.sql"));
                    command.ExecuteNonQuery();
                }
                Insert(connection, "db_version", new { dbversion_id = 1, is_current = 1, rcdb_version = "V4.0.00.000" });
                Insert(connection, "product", new { product_id = 1, id = 301, nameEn = "Radio", type = 1 });
                Insert(connection, "product_file_link", new { product_id = 1, file_id = 1, index = 0 });
                Insert(connection, "file", new { file_id = 1, id = 201, name = "Channels", visible = 1 });
                Insert(connection, "block", new { block_id = 1, id = 101, alias_en = "Channel", alias_cn = "信道", block_type = 1 });
                Insert(connection, "file_block_link", new { file_id = 1, block_id = 1, index = 0 });
                Insert(connection, "param", new { param_id = 1, id = 1001, alias_en = "Volume", alias_cn = "音量", len = 1, data_unit_type = 5, default_value_en = "5", default_value_cn = "5" });
                Insert(connection, "param", new { param_id = 2, id = 1002, alias_en = "Squelch", alias_cn = "静噪", len = 1, data_unit_type = 5, default_value_en = "1", default_value_cn = "1" });
                Insert(connection, "param", new { param_id = 3, id = 1003, alias_en = "Name", alias_cn = "名称", len = 8, data_unit_type = 8, default_value_en = "CH", default_value_cn = "CH" });
                if (floatDefault != null)
                    Insert(connection, "param", new { param_id = 4, id = 1004, alias_en = "Gain", alias_cn = "增益", len = 1, data_unit_type = 4, default_value_en = floatDefault, default_value_cn = floatDefault });
                for (int i = 1; i <= (floatDefault != null ? 4 : 3); i++)
                    Insert(connection, "block_param_link", new { block_id = 1, param_id = i, index = i - 1 });
                if (linked2D)
                {
                    Insert(connection, "file", new { file_id = 2, id = 202, name = "Zones", visible = 1 });
                    Insert(connection, "block", new { block_id = 2, id = 102, alias_en = "Zone", alias_cn = "区域", block_type = 2 });
                    Insert(connection, "file_block_link", new { file_id = 2, block_id = 2, index = 0 });
                    Insert(connection, "param", new { param_id = 5, id = 1005, alias_en = "Member", alias_cn = "成员", len = 1, data_unit_type = 5, default_value_en = "0", default_value_cn = "0" });
                    Insert(connection, "block_param_link", new { block_id = 2, param_id = 5, index = 0 });
                    Insert(connection, "table_two_d_link_data", new { table_two_dlink_data_id = 1, one_dimen_file_id = 1, two_dimen_file_id = 2, one_dimen_block_id = 1, two_dimen_block_id = 2, one_dimen_name_param_id = 3 });
                }
            }
            DataBaseAdapter.SetDataBasePath(path);
            var result = DataBaseAdapter.Instance.Load();
            Assert.True(result.IsLoadSuccess, string.Join("; ", result.ExceptionDetails));
        }

        /// <summary>An AP file with two rows for file 201; the second row's param id is given.</summary>
        private static List<ParamStore> ParseApFile(int secondRowParamId = 1001)
        {
            var path = Path.Combine(Path.GetTempPath(), "ap-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path,
                "<APXmlData><dblist id=\"201\">" +
                "<dbparams><dbparam id=\"1001\" value=\"9\" /><dbparam id=\"1002\" value=\"0\" /><dbparam id=\"1003\" value=\"CH-1\" /></dbparams>" +
                "<dbparams><dbparam id=\"" + secondRowParamId + "\" value=\"3\" /></dbparams>" +
                "</dblist></APXmlData>");
            return DataParserService.Instance.ParseAPFile(path);
        }

        [Fact]
        public void ParseAPFile_FillsTheRowsOfTheFilesTable()
        {
            LoadDatabase();

            var store = Assert.Single(ParseApFile());

            Assert.True(store.IsAPParamStore);
            Assert.Equal("201", store.Key);
            var table = Assert.Single(Assert.Single(store.ProductFiles).Tables);
            Assert.Equal(new[] { "9", "3" }, table.RowParams.Select(r => r.GetParamByParamId(1001).Value));
            // A string param keeps its text; a param the row does not name keeps its default.
            Assert.Equal(new[] { "CH-1", "CH" }, table.RowParams.Select(r => r.GetParamByParamId(1003).Value));
            Assert.Equal(new[] { "0", "1" }, table.RowParams.Select(r => r.GetParamByParamId(1002).Value));
            // A param id the block does not hold discards the whole file.
            Assert.Empty(ParseApFile(secondRowParamId: 4711));
        }

        // A Float param whose database default is empty starts at 0; text set into it that is no
        // number is rejected and the value stays, a number is taken (SetUIValue's step without
        // the link rules: its UiValue read back takes WPF, which Mono lacks).
        [Fact]
        public void FloatParamWithEmptyDefault_StartsAtZeroAndRejectsText()
        {
            LoadDatabase(floatDefault: "");

            var table = Assert.Single(Assert.Single(Assert.Single(ParseApFile()).ProductFiles).Tables);
            ParamBase gain = table.RowParams[0].GetParamByParamId(1004);
            Assert.Equal("0", gain.Value);
            Assert.False(gain.SetUIValueWithoutLink("abc"));
            Assert.Equal("0", gain.Value);
            Assert.True(gain.SetUIValueWithoutLink("2.5"));
            Assert.Equal("2.5", gain.Value);
        }

        // A two-dimensional block whose file is linked to a one-dimensional file takes that file's
        // row template as its attached template, the name param (1003) hidden.
        [Fact]
        public void Linked2DBlock_TakesTheAttachedTemplateOfItsOneDimensionalFile()
        {
            LoadDatabase(linked2D: true);

            var table2D = new BlockData(DataBaseAdapter.Instance.Blocks.Single(b => b.Id == 102)).Table2D;

            Assert.Equal(new[] { 1001, 1002, 1003 }, table2D.AttachDataTemplate.Select(p => p.Id));
            Assert.False(table2D.AttachDataTemplate[2].Visiable);
            Assert.Equal(8, table2D.MaxNameLen);
        }
        // A file that cannot be re-encoded (a byte param holding 300) fails the deep clone instead
        // of giving a copy with no files.
        [Fact]
        public void DeepClone_FailsWhenAFileCannotBeConverted()
        {
            DeviceTests.LoadModelDatabase(201, Tuple.Create(1001, "5"), Tuple.Create(1002, "1"), Tuple.Create(1003, "513"));
            var store = TemplateFactory.Instance.CreateTemplate("PD-100").ParamStores.Single(x => x.Key == "201");
            Assert.Single(store.DeepClone().ProductFiles);

            store.ProductFiles[0].Params.Single(x => x.Id == 1001).Value = "300";
            Assert.ThrowsAny<Exception>(() => store.DeepClone());
        }

        // A signed range (both ends negative) steps down from Max, yet neither step leaves it.
        [Fact]
        public void SignedIncreaseRange_StepsStayBetweenMinAndMax()
        {
            IncreaseRangeDatas ranges = null;
            bool isDouble = false;
            Assert.True(RangeParser.ParseIncreaseRange("-20,-10,-20,-10,2", DataUnitType.Int, ref ranges, ref isDouble));
            var range = ranges.GetRamRanges()[0];

            Assert.Equal("-10", range.GetPrevious(CommonObject.CreateIntObejct(DataUnitType.Int, "-11")).Value.ToString());
            Assert.Equal("-20", range.GetNext(CommonObject.CreateIntObejct(DataUnitType.Int, "-19")).Value.ToString());
        }

        // A setter on the whole of a block the database does not hold lists no init affect.
        [Fact]
        public void SetterOnAnUnknownBlock_ListsNoInitAffect()
        {
            LoadDatabase();

            Assert.Single(new ParamAttributeSetterImpl { BlockId = 101, Property = "Visiable" }.GetInitAffectData());
            Assert.Empty(new ParamAttributeSetterImpl { BlockId = 4711, Property = "Visiable" }.GetInitAffectData());
        }

        // An eight-character P3 private or group dial ID with a letter in it is refused with a
        // code, as a six-character dispatcher ID is, rather than throwing.
        [Fact]
        public void P3DialId_WithALetterIsRefusedWithACode()
        {
            var dial = new WELRITO.Data.DialService.P3Dial("");
            string airId = string.Empty;
            int refused = (int)WELRITO.Data.DialService.EResult.InputRule_DialIdTypeNotMatchIdType;

            Assert.Equal(refused, dial.CalcAirId("3282020A", WELRITO.Data.DialService.DialIdType.Private, false, ref airId));
            Assert.Equal(refused, dial.CalcAirId("3282090A", WELRITO.Data.DialService.DialIdType.Group, false, ref airId));
        }
    }
}
