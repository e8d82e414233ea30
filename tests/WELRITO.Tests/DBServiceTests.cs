/*
 * Builds throwaway SQLite model databases from DBService.Schema.sql and checks what the
 * DataBaseAdapter singleton reads back from them, plus a few standalone helpers for ranges, copies
 * and log conversion. Rows are written through Insert, which turns an anonymous object into a
 * parameterised INSERT. Every load goes through SetDataBasePath and then Instance.Load, so the
 * path must be set first, and each load replaces the state that earlier tests left in the adapter
 * and in CommonData. The other test classes reuse Insert, MakeDatabase and ModelNumberAB through a
 * static import.
 */
using System;
using System.IO;
using System.Linq;
using DBService.Services;
using Mono.Data.Sqlite;
using WELRITO.DataBaseService;
using XMLStudio.DBService.DAL;
using Xunit;

namespace WELRITO.Tests
{
    /// <summary>
    /// The model database load (017 DBServiceStarter -> 035 DataBaseAdapter.Load -> DBService),
    /// on a database made from DBService.Schema.sql. DBService keeps its state in singletons, so
    /// these tests run one after another (one class).
    /// </summary>
    public class DBServiceTests
    {
        // The program's model number rule (XML Model Number Rule.xml, shipped beside the program) reads 80 characters.
        internal static readonly string ModelNumberAB = "AB" + new string('0', 78);

        internal static void Insert(SqliteConnection connection, string table, object row)
        {
            var fields = row.GetType().GetProperties();
            using (var command = connection.CreateCommand())
            {
                // Table and column names are double-quoted so that columns named like SQL
                // keywords, such as index, are accepted.
                command.CommandText = string.Format("INSERT INTO \"{0}\" ({1}) VALUES ({2})", table,
                    string.Join(", ", fields.Select(f => "\"" + f.Name + "\"")),
                    string.Join(", ", fields.Select(f => "@" + f.Name)));
                foreach (var field in fields)
                {
                    // Each placeholder gets a parameter of the same name, so values are bound
                    // rather than spliced into the SQL text.
                    command.Parameters.Add(new SqliteParameter("@" + field.Name, field.GetValue(row, null)));
                }
                // A constraint or unknown-column error throws here and fails the calling test
                // straight away.
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// One product with one file, a one-dimensional table block with two params and its
        /// two-dimensional partner block, a model-number group that gives param 1001 the default 7
        /// for model numbers starting "AB", and the RCDB version given.
        /// </summary>
        internal static string MakeDatabase(string rcdbVersion)
        {
            // A fresh GUID name gives every call its own empty file, so no test sees rows left by
            // another.
            var path = Path.Combine(Path.GetTempPath(), "dbservice-" + Guid.NewGuid().ToString("N") + ".sdf");
            using (var connection = new SqliteConnection("Data Source=" + path + ";Version=3;"))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    // The whole schema script runs as one command. It is read from the test output
                    // folder, so the script must be copied there.
                    command.CommandText = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DBService.Schema.sql"));
                    command.ExecuteNonQuery();
                }
                // The rcdb_version given here is what the version-mapping theory varies; the other
                // tests pass a fixed value.
                Insert(connection, "db_version", new { dbversion_id = 1, is_current = 1, rcdb_version = rcdbVersion });
                Insert(connection, "product", new { product_id = 1, id = 301, nameEn = "Radio", type = 1 });
                Insert(connection, "file", new { file_id = 1, id = 201, name = "Config", file_type = 5, fileexport_type = 7, visible = 1 });
                // Link rows join on the internal *_id keys, not the public ids. Here product_id 1
                // is the product row with id 301, and file_id 1 is file 201.
                Insert(connection, "product_file_link", new { product_id = 1, file_id = 1, index = 0 });
                Insert(connection, "block", new { block_id = 1, id = 101, alias_en = "Channel", alias_cn = "信道", block_type = 1 });
                Insert(connection, "block", new { block_id = 2, id = 102, alias_en = "Channel 2D", alias_cn = "信道表", block_type = 2 });
                Insert(connection, "file_block_link", new { file_id = 1, block_id = 1, index = 0 });
                Insert(connection, "file_block_link", new { file_id = 1, block_id = 2, index = 1 });
                Insert(connection, "param", new { param_id = 1, id = 1001, alias_en = "Volume", alias_cn = "音量", default_value_en = "5", default_value_cn = "5" });
                Insert(connection, "param", new { param_id = 2, id = 1002, alias_en = "Squelch", alias_cn = "静噪", default_value_en = "1", default_value_cn = "1" });
                Insert(connection, "block_param_link", new { block_id = 1, param_id = 1, index = 0 });
                Insert(connection, "block_param_link", new { block_id = 1, param_id = 2, index = 1 });
                // Pairs block_id 1 (public 101) with block_id 2 (public 102) as its
                // two-dimensional partner, with param_id 1 as the name param.
                Insert(connection, "table_two_d_link_data", new { table_two_dlink_data_id = 1, one_dimen_file_id = 1, two_dimen_file_id = 1, one_dimen_block_id = 1, two_dimen_block_id = 2, one_dimen_name_param_id = 1 });
                Insert(connection, "model_number_type_rule", new { Id = 1, RuleType = 0, ModelRuleType = 0 });
                // The first test expects this group to match ModelNumberAB but not a number that
                // starts "CD". With start_index 1 and length 2, the match covers the leading "AB".
                Insert(connection, "model_number_main_group", new { model_number_main_group_id = 1, model_number_group_id = 1, start_index = 1, length = 2, value = "AB" });
                // param_id 1 is public param 1001, so model numbers in this group get the default
                // 7 in place of its database default 5.
                Insert(connection, "model_number_default_group_link", new { model_number_default_group_link_id = 1, model_number_group_id = 1, param_id = 1, default_cn = "7", default_en = "7" });
            }
            // The using block has closed the connection before the path is returned, so the loader
            // opens the file on its own.
            return path;
        }

        /// <summary>
        /// Sets the path before calling Load, because Load reads from whatever path was set last.
        /// </summary>
        private static LoadResult Load(string path)
        {
            DataBaseAdapter.SetDataBasePath(path);
            return DataBaseAdapter.Instance.Load();
        }

        [Fact]
        public void Load_ReadsBlocksParamsFilesAndModelNumberGroups()
        {
            // The instance is taken before Load and read afterwards, so the test expects Load to
            // fill the same singleton object rather than swap it.
            var adapter = DataBaseAdapter.Instance;

            var result = Load(MakeDatabase("V4.0.00.000"));

            // On failure, the assertion message lists the load's exceptions.
            Assert.True(result.IsLoadSuccess, string.Join("; ", result.ExceptionDetails));
            Assert.Equal("V4.0.00.000", adapter.GetCurrentRcdbVersion());
            // Blocks come back in file_block_link index order, 0 then 1.
            Assert.Equal(new[] { 101, 102 }, adapter.Blocks.Select(b => b.Id));
            Assert.Equal(new[] { "Volume", "Squelch" }, adapter.Blocks[0].Params.Select(p => p.AliasEn));
            // The lookup takes the public param id (1002), not param_id 2, and finds the block
            // that holds it.
            Assert.Equal(101, adapter.FindBlockByParamId(1002).Id);
            Assert.Equal("Volume", adapter.FindDbParam(1001).AliasEn);
            Assert.Equal("Config", adapter.GetFileByBlockId(101).Name);
            Assert.Equal("Config", Assert.Single(Assert.Single(adapter.Products).Files).Name);
            var link = Assert.Single(adapter.Table2DLinkDatas);
            Assert.Equal(new[] { 101, 102 }, new[] { link.OneDimenBlockId, link.TwoDimenBlockId });
            Assert.Equal(102, adapter.FindRelationBlock(101).Id);
            // Exactly one param carries a model-number default for this number, and it arrives
            // with the group's value.
            var modelParam = Assert.Single(adapter.GetParamsByModelNumber(ModelNumberAB));
            Assert.Equal(1001, modelParam.Id);
            Assert.Equal("7", modelParam.DefaultValueEn);
            // Same length as ModelNumberAB but a different prefix. The adapter gives null here,
            // not an empty list.
            Assert.Null(adapter.GetParamsByModelNumber("CD" + ModelNumberAB.Substring(2)));
        }

        /// <summary>
        /// A table link whose files belong to no product is still loaded, and a one-dimensional
        /// block with no link row has no partner block (null, no exception).
        /// </summary>
        [Fact]
        public void Load_KeepsLinksOfFilesWithoutProductAndFindsNoPartnerForUnlinkedBlock()
        {
            var adapter = DataBaseAdapter.Instance;
            var path = MakeDatabase("V4.0.00.000");
            using (var connection = new SqliteConnection("Data Source=" + path + ";Version=3;"))
            {
                connection.Open();
                // File 202 gets no product_file_link row, so it belongs to no product.
                Insert(connection, "file", new { file_id = 2, id = 202, name = "Extra", file_type = 5, fileexport_type = 7, visible = 1 });
                Insert(connection, "block", new { block_id = 3, id = 103, alias_en = "Zone", alias_cn = "区域", block_type = 1 });
                Insert(connection, "block", new { block_id = 4, id = 104, alias_en = "Zone 2D", alias_cn = "区域表", block_type = 2 });
                Insert(connection, "block", new { block_id = 5, id = 105, alias_en = "Contact", alias_cn = "联系人", block_type = 1 });
                Insert(connection, "file_block_link", new { file_id = 2, block_id = 3, index = 0 });
                Insert(connection, "file_block_link", new { file_id = 2, block_id = 4, index = 1 });
                // Block 105 is one-dimensional and sits in file 201 but has no
                // table_two_d_link_data row.
                Insert(connection, "file_block_link", new { file_id = 1, block_id = 5, index = 2 });
                Insert(connection, "table_two_d_link_data", new { table_two_dlink_data_id = 2, one_dimen_file_id = 2, two_dimen_file_id = 2, one_dimen_block_id = 3, two_dimen_block_id = 4, one_dimen_name_param_id = 1 });
            }

            var result = Load(path);

            Assert.True(result.IsLoadSuccess, string.Join("; ", result.ExceptionDetails));
            // The link over file 202 is kept even though that file is in no product.
            Assert.Equal(2, adapter.Table2DLinkDatas.Count);
            Assert.Equal(102, adapter.FindRelationBlock(101).Id);
            Assert.Equal(104, adapter.FindRelationBlock(103).Id);
            // The unlinked block yields null rather than throwing.
            Assert.Null(adapter.FindRelationBlock(105));
        }

        /// <summary>
        /// The digits of the RCDB version pick the database generation: below 2501000 V251, below
        /// 3007000 V250, below 3501000 V36, else V40. Only V251 takes a file's export type from
        /// file_type; the others read fileexport_type.
        /// </summary>
        [Theory]
        [InlineData("V2.500.999", CpsDbVersionMapperType.V251, 5)]
        [InlineData("V2.501.000", CpsDbVersionMapperType.V250, 7)]
        [InlineData("V3.007.000", CpsDbVersionMapperType.V36, 7)]
        [InlineData("V3.501.000", CpsDbVersionMapperType.V40, 7)]
        public void Load_MapsRcdbVersionToDatabaseGeneration(string rcdbVersion, CpsDbVersionMapperType expected, int exportFileType)
        {
            // Digits are taken from the version string. For example, "V2.500.999" gives 2500999,
            // below 2501000, so V251; "V2.501.000" gives 2501000, not below it, so the next bound
            // applies and gives V250.
            var result = Load(MakeDatabase(rcdbVersion));

            Assert.True(result.IsLoadSuccess, string.Join("; ", result.ExceptionDetails));
            // The chosen generation is kept in the static CommonData.dbVersionMapperType, which a
            // later load overwrites.
            Assert.Equal(expected, CommonData.dbVersionMapperType);
            // MakeDatabase's file row has file_type 5 and fileexport_type 7, so the expected
            // number shows which column was read.
            Assert.Equal(exportFileType, Assert.Single(DataBaseAdapter.Instance.Files).ExportFileType);
        }

        [Fact]
        public void Load_ReportsMissingFileOrUnreadableVersion()
        {
            var adapter = DataBaseAdapter.Instance;
            // The GUID name makes sure no such file exists.
            var missing = Path.Combine(Path.GetTempPath(), "no-such-" + Guid.NewGuid().ToString("N") + ".sdf");

            var result = Load(missing);

            Assert.False(result.IsLoadSuccess);
            // The message is the path followed by " SDF not Exist. ", trailing space included.
            Assert.Equal(missing + " SDF not Exist. ", Assert.Single(result.ExceptionDetails).Message);
            // AnalysisLoadException joins each detail's message followed by a newline. One detail
            // gives one message plus one NewLine.
            Assert.Equal(missing + " SDF not Exist. " + Environment.NewLine, adapter.AnalysisLoadException(result.ExceptionDetails));

            // A version string with no digits makes the load fail with a single FormatException
            // rather than throwing out of Load.
            result = Load(MakeDatabase("no digits"));

            Assert.False(result.IsLoadSuccess);
            Assert.IsType<FormatException>(Assert.Single(result.ExceptionDetails));
        }

        [Fact]
        public void GetResultParam_GivesNullForPassiveParamIdWithoutLink()
        {
            var result = Load(MakeDatabase("V4.0.00.000"));

            Assert.True(result.IsLoadSuccess, string.Join("; ", result.ExceptionDetails));
            // The database has no link rows, so asking for passive param id 1 gives null instead
            // of throwing.
            Assert.Null(DataBaseAdapter.Instance.GetResultParam(1));
        }

        [Fact]
        public void ConvertOperateLog_ShowsMainAndSubBusinessType()
        {
            // Converts only the two business-type numbers; the test checks the display texts
            // chosen for 1 and 2.
            var log = DBService.DBData.DbDataConvert.Convert(new XMLStudio.DBService.DAL.Entities.OperateLog { business_type = 1, su_business_type = 2 });

            Assert.Equal("参数", log.BussinessTypeDisplay);
            Assert.Equal("模块", log.SubBussinessTypeDisplay);
        }

        [Fact]
        public void IsInRange_RefusesValueOutsideEveryRange()
        {
            var param = new DBService.DBData.DBParam();
            // A single range whose RAM and UI bounds are both 100 to 200, step 1.
            param.RangeCns.Add(new DBService.DBData.DbDefaultRangeValue { RangeValue = "RAM:[100,200],UI:[100,200],Step:1" });

            Assert.True(DBService.Services.CheckParamServices.CheckParamHelper.IsInRange("150", param));
            // 300 lies above 200, outside the only range, so it is refused.
            Assert.False(DBService.Services.CheckParamServices.CheckParamHelper.IsInRange("300", param));
        }

        [Fact]
        public void CheckRangeValueList_ReportsRangeWithoutClosingBracket()
        {
            var good = new DBService.DBData.DbDefaultRangeValue { RangeValue = "RAM:[0,100],UI:[0,10],Step:1" };
            // The UI part lacks its closing bracket.
            var bad = new DBService.DBData.DbDefaultRangeValue { RangeValue = "RAM:[0,100],UI:[0,10,Step:1" };

            var result = new DBService.Common.ParamRangeDetail().CheckRangeValueList(new System.Collections.Generic.List<DBService.DBData.DbDefaultRangeValue> { good, bad });

            // Only the malformed entry is reported, as the same instance that was passed in.
            Assert.Same(bad, Assert.Single(result));
        }

        [Fact]
        public void TypetoSize_SizesFloatAsFourBytes()
        {
            // The helper takes the enum's integer value, hence the cast.
            Assert.Equal(4, DBService.Common.PublicHelper.TypetoSize((int)DBService.Common.EnumsDefine.DataUnitType.Float));
        }

        [Fact]
        public void CopyOfPassivityParam_HasItsOwnResults()
        {
            var source = new DBService.DBData.LinkRelationOnly.DbLinkPassivityParam { LinkPassivityParamId = 1 };
            source.LinkResults.Add(new DBService.DBData.LinkRelationOnly.DbLinkPassivityResult { PassivityId = 1, LinkResult = "5" });

            // The copy constructor runs first; the initializer then gives the copy its own id, 2.
            var copy = new DBService.DBData.LinkRelationOnly.DbLinkPassivityParam(source) { LinkPassivityParamId = 2 };
            copy.LinkResults[0].LinkResult = "6";
            // Stamping the copy's results with its id must leave the source's result PassivityId
            // at 1. That only holds if the copy owns separate result objects.
            copy.SetLinkPropertyLinkPassivityId();

            Assert.Equal("5", source.LinkResults[0].LinkResult);
            Assert.Equal(1, source.LinkResults[0].PassivityId);
        }

        [Fact]
        public void CopyOfInitiativeParam_HasItsOwnConditions()
        {
            var source = new DBService.DBData.LinkRelationOnly.DbLinkInitiativeParam { LinkInitiativeParamId = 1 };
            source.Conditions.Add(new DBService.DBData.LinkRelationOnly.DbLinkInitiativeCondition { InitiativeId = 1, Condition = "5" });

            // Editing the copy's condition must not reach the source, so the conditions are
            // copied, not shared.
            var copy = new DBService.DBData.LinkRelationOnly.DbLinkInitiativeParam(source);
            copy.Conditions[0].Condition = "6";

            Assert.Equal("5", source.Conditions[0].Condition);
        }

        [Fact]
        public void GetData_CopiesChildGroupsOfTableGroup()
        {
            var page = new DBService.DBData.DbUiPage { Id = 5 };
            // The table group's parent is the page with id 5; the child's parent is the table.
            var table = new DBService.DBData.DbUiGroup(page) { Type = DBService.DBData.GroupType.Table };
            var child = new DBService.DBData.DbUiGroup(table) { Type = DBService.DBData.GroupType.Basic };
            table.ChildGroups.Add(child);

            var copy = new DBService.DBData.DbUiGroup();
            copy.GetData(table);

            // GetData builds a new child object instead of sharing it, and the copied child still
            // reports the page id 5 through its table.
            Assert.NotSame(child, Assert.Single(copy.ChildGroups));
            Assert.Equal(5, copy.ChildGroups[0].ParentPageId);
        }

        /// <summary>
        /// A linked param's child members are found by param id; a child id with no param row is
        /// left out, and the load still succeeds.
        /// </summary>
        [Fact]
        public void Load_FindsChildMembersOfLinkedParamById()
        {
            var path = MakeDatabase("V4.0.00.000");
            using (var connection = new SqliteConnection("Data Source=" + path + ";Version=3;"))
            {
                connection.Open();
                Insert(connection, "link_main", new { link_main_id = 1, link_id = 1 });
                // Makes param_id 1 (public 1001) a passive param of link 1.
                Insert(connection, "link_passivity_param", new { link_passivity_param_id = 1, link_main_id = 1, param_id = 1, param_index = 0 });
                Insert(connection, "param_param_link", new { param_parent_id = 1, param_child_id = 2, index = 0, param_param_id = 1 });
                // Child param_id 9 has no param row.
                Insert(connection, "param_param_link", new { param_parent_id = 1, param_child_id = 9, index = 1, param_param_id = 2 });
            }

            var result = Load(path);

            Assert.True(result.IsLoadSuccess, string.Join("; ", result.ExceptionDetails));
            var linkParam = Assert.Single(Assert.Single(DataBaseAdapter.Instance.LinkRelations).PassivityParams);
            // Only param_id 2's public id 1002 shows; the missing child is skipped without failing
            // the load.
            Assert.Equal(new[] { 1002 }, linkParam.PassivityParam.ChildMembers.Select(p => p.Id));
        }

        /// <summary>
        /// A link record's version stamp written under one date format is loaded under another.
        /// </summary>
        [Fact]
        public void Load_ReadsLinkRecordVersionDateWrittenUnderOtherCulture()
        {
            // CurrentCulture is per thread, so it is saved here and restored in finally, leaving
            // later tests on this thread unaffected.
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-GB");
                // The stamp is written under en-GB.
                var stored = new DBService.DBData.LinkRelationOnly.CpsVersionData { CpsVersion = "V1.2", Time = new DateTime(2024, 3, 5) }.GetStoreString();
                var path = MakeDatabase("V4.0.00.000");
                using (var connection = new SqliteConnection("Data Source=" + path + ";Version=3;"))
                {
                    connection.Open();
                    Insert(connection, "link_main", new { link_main_id = 1, link_id = 1 });
                    Insert(connection, "link_record", new { link_record_id = 1, link_main_id = 1, cps_version = stored });
                }
                // Loading happens under en-US, which orders day and month differently from en-GB.
                // A culture-bound parse would misread the stored date or reject it.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");

                var result = Load(path);

                Assert.True(result.IsLoadSuccess, string.Join("; ", result.ExceptionDetails));
                var version = Assert.Single(Assert.Single(DataBaseAdapter.Instance.LinkRelations).LinkRecords).CpsVersionData;
                Assert.Equal("V1.2", version.CpsVersion);
                Assert.Equal(new DateTime(2024, 3, 5), version.Time);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ResetRangeDefaultsId_OnCopyKeepsSourceRangeIds()
        {
            var source = new DBService.DBData.DBParam();
            source.RangeCns.Add(new DBService.DBData.DbDefaultRangeValue { DefaultRangeValuId = 7 });
            source.RangeIxsanix.Add(new DBService.DBData.DbDefaultRangeValue { DefaultRangeValuId = 8 });

            // Resetting the ids on the copy must leave the source's range ids 7 and 8, so the
            // copy's range objects are not the source's.
            new DBService.DBData.DBParam(source).ResetRangeDefaultsId();

            Assert.Equal(7, source.RangeCns[0].DefaultRangeValuId);
            Assert.Equal(8, source.RangeIxsanix[0].DefaultRangeValuId);
        }
    }
}
