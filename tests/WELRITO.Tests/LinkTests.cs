using System;
using System.IO;
using System.Linq;
using CommonBase.BaseDefine;
using Mono.Data.Sqlite;
using WELRITO.DataBaseService;
using WELRITO.ComplexRule;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.ProductDataService;
using WELRITO.PlugFrame;
using Xunit;
using static WELRITO.Tests.DBServiceTests;

namespace WELRITO.Tests
{
    /// <summary>
    /// The link engines as the program joins them: the editor's ComplexLinkService hands its calls to
    /// 025's LinkManager, which composes the ILinkManager plugs (016 CommonLinkManager, 046
    /// SourceLinkManager) from the plug folder through 020's PlugCollector; each reads its config
    /// from the program folder. The plug collector, the
    /// link manager and the model database are singletons, so each test runs in a fresh application
    /// domain over the same program folder.
    /// </summary>
    public class LinkTests
    {
        /// <summary>
        /// The model database the links run on: file 201 with a basic block (params 1001, 1002, 1004)
        /// and file 202 with the one-dimensional table block 102, whose rows hold param 1003.
        /// </summary>
        internal static void LoadDatabase()
        {
            DataBaseAdapter.SetDataBasePath(MakeDatabase());
            var result = DataBaseAdapter.Instance.Load();
            Assert.True(result.IsLoadSuccess, string.Join("; ", result.ExceptionDetails));
        }

        internal static string MakeDatabase(int visible = 1)
        {
            var path = Path.Combine(Path.GetTempPath(), "links-" + Guid.NewGuid().ToString("N") + ".sdf");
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
                Insert(connection, "file", new { file_id = 1, id = 201, name = "Config", file_type = 5, fileexport_type = 7, visible = 1 });
                Insert(connection, "product_file_link", new { product_id = 1, file_id = 1, index = 0 });
                Insert(connection, "block", new { block_id = 1, id = 101, alias_en = "Basic", alias_cn = "基本", block_type = 0, visible = 1 });
                Insert(connection, "file_block_link", new { file_id = 1, block_id = 1, index = 0 });
                int index = 0;
                foreach (int id in new[] { 1001, 1002, 1004 })
                {
                    Insert(connection, "param", new { param_id = id, id, alias_en = "P" + id, alias_cn = "P" + id, default_value_en = "0", default_value_cn = "0", len = 8, data_unit_type = 3, visible });
                    Insert(connection, "block_param_link", new { block_id = 1, param_id = id, index = index++ });
                }
                // Param 1004 is a list: its range (0 only) is what the source link replaces.
                for (int language = 0; language < 2; language++)
                {
                    Insert(connection, "default_range_value", new { default_range_value_id = language + 1, param_id = 1004, language_type = language, range_value = "Val:0,0:Zero", Index = 0 });
                }
                Insert(connection, "block", new { block_id = 2, id = 102, alias_en = "List", alias_cn = "列表", block_type = 1, visible = 1, size = 8, x_length = 8, default_count = 2, defalut_count_cps = 2 });
                Insert(connection, "file", new { file_id = 2, id = 202, name = "List", file_type = 5, fileexport_type = 7, visible = 1 });
                Insert(connection, "product_file_link", new { product_id = 1, file_id = 2, index = 1 });
                Insert(connection, "file_block_link", new { file_id = 2, block_id = 2, index = 0 });
                Insert(connection, "param", new { param_id = 1003, id = 1003, alias_en = "P1003", alias_cn = "P1003", default_value_en = "0", default_value_cn = "0", len = 8, data_unit_type = 3, visible = 1 });
                Insert(connection, "block_param_link", new { block_id = 2, param_id = 1003, index = 0 });
                // A database link relation (Normal, for every model number): parameter 1001 equal to 1
                // disables parameter 1002.
                Insert(connection, "link_main", new { link_main_id = 1, link_id = 1, link_relation_type = 0, initiative_logic_type = 0, passivity_logic_type = 0 });
                Insert(connection, "link_model_number", new { link_modelnumber_id = 1, link_main_id = 1, model_number = "", model_number_logic_type = 0 });
                Insert(connection, "link_initiative_param", new { link_initiative_param_id = 1, link_main_id = 1, param_id = 1001, condition_logic_type = 0, param_index = 0 });
                Insert(connection, "link_initiative_condition", new { link_condition_id = 1, link_initiative_param_id = 1, link_type = 1, condition = "1", condition_self_logic = 0, condition_index = 0 });
                Insert(connection, "link_passivity_param", new { link_passivity_param_id = 1, link_main_id = 1, param_id = 1002, condition_logic_type = 0, param_index = 0 });
                Insert(connection, "link_passivity_result", new { link_result_id = 1, link_passivity_param_id = 1, link_result_type = 0, result = "False", result_self_logic = 0, result_index = 0 });
            }
            return path;
        }

        internal static TemplateBase Template()
        {
            var template = new TemplateBase();
            foreach (int fileId in new[] { 201, 202 })
            {
                var store = new ParamStore();
                store.ProductFiles.Add(new ProductFile(fileId));
                template.ParamStores.Add(store);
            }
            return template;
        }

        /// <summary>Runs the body in the other domain; a failure comes back as its text.</summary>
        [Serializable]
        private class Isolated
        {
            public CrossAppDomainDelegate Body;

            public void Run()
            {
                try
                {
                    Body();
                }
                catch (Exception e)
                {
                    throw new Exception(e.ToString());
                }
            }
        }

        internal static void RunIsolated(CrossAppDomainDelegate body)
        {
            AppDomain domain = AppDomain.CreateDomain("links", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(new Isolated { Body = body }.Run);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        [Fact]
        public void ComplexLinkService_RunsTheCommonLinkAndTheSourceLinkOfTheShippedConfigs()
        {
            RunIsolated(TryAppliedLink);
        }

        /// <summary>
        /// The plug folder holds the link plug assemblies, as the program's plug folder does; the
        /// template's table 102 gets rows whose parameter 1003 holds the given values.
        /// </summary>
        internal static TemplateBase LinkedTemplate(params string[] listValues)
        {
            string plugDir = Path.Combine(Path.GetTempPath(), "welrito-links-" + Guid.NewGuid().ToString("N"), "plug");
            Directory.CreateDirectory(plugDir);
            foreach (var plug in new[] { "CommonBase.CommonLinkServer.dll", "CommonBase.SourceLinkServer.dll" })
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, plug), Path.Combine(plugDir, plug));
            }
            PlugCollector.PlugsDirectory = plugDir;
            LoadDatabase();
            TemplateBase template = Template();
            TableParam list = template.ParamStores[1].ProductFiles[0].Tables.Single();
            foreach (string value in listValues)
            {
                list.AddDefaultRow().GetParamByParamId(1003).Value = value;
            }
            // The load pass runs the source link: parameter 1004 takes its range from the rows of 102.
            ComplexLinkService.Instance.TryAppliedLink(template);
            return template;
        }

        private static void TryAppliedLink()
        {
            TemplateBase template = LinkedTemplate("5", "6");
            Assert.Equal(new[] { "5", "6" }, template.GetParamBase(1004).CollectionRange.Values.Values);

            // The common link, through the editor's call: parameter 1001 set to 1 sets parameter 1002 to 1.
            ParamBase trigger = template.GetParamBase(1001), dependent = template.GetParamBase(1002);
            Assert.NotEqual("1", dependent.Value);
            trigger.Value = "1";
            var affected = ComplexLinkService.Instance.TryAppliedLink(template, new ValueChangedArgs(trigger, "1"));

            Assert.Equal("1", dependent.Value);
            Assert.Contains(Assert.Single(affected).AffectedParamBases, p => p.Id == 1002);
        }

        [Fact]
        public void SourceLink_AnEmptySourceGivesTheTargetItsDefaultOnTheNextLoadPass()
        {
            RunIsolated(EmptySource);
        }

        /// <summary>
        /// Table 102 holds no rows, so parameter 1004's range is empty; the second load pass finds
        /// its value outside the range and, with no first entry to fall back to, keeps the default.
        /// </summary>
        private static void EmptySource()
        {
            TemplateBase template = LinkedTemplate();
            ComplexLinkService.Instance.TryAppliedLink(template);
            Assert.Empty(template.GetParamBase(1004).CollectionRange.Values);
            Assert.Equal("0", template.GetParamBase(1004).Value);
        }

        /// <summary>
        /// A program folder whose source link config leaves out the RowIndexOrientate's ParamId: the
        /// orientation takes the param link's own (1004), and the links run as with the shipped config.
        /// </summary>
        [Fact]
        public void SourceLink_ARowIndexOrientateWithoutParamIdTakesTheParamLinksOwn()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory, dir = Path.Combine(Path.GetTempPath(), "links-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            foreach (string file in Directory.GetFiles(bin))
            {
                File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            }
            string config = Path.Combine(dir, "SourceLinkConfig.config");
            File.WriteAllText(config, File.ReadAllText(config).Replace("\"RowIndexOrientate\" ParamId=\"1004\"", "\"RowIndexOrientate\""));
            AppDomain domain = AppDomain.CreateDomain("links", null, new AppDomainSetup { ApplicationBase = dir, ConfigurationFile = Path.Combine(dir, "WELRITO.Tests.dll.config") });
            try
            {
                domain.DoCallBack(new Isolated { Body = TryAppliedLink }.Run);
            }
            finally
            {
                AppDomain.Unload(domain);
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// A program folder whose source block 102 keeps only rows whose parameter 1003 is more
        /// than 5: of the rows 5 and 6, parameter 1004's range holds 6 alone.
        /// </summary>
        [Fact]
        public void SourceLink_AMoreThanFilterKeepsTheRowsAboveItsValue()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory, dir = Path.Combine(Path.GetTempPath(), "links-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            foreach (string file in Directory.GetFiles(bin))
            {
                File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            }
            string config = Path.Combine(dir, "SourceLinkConfig.config");
            File.WriteAllText(config, File.ReadAllText(config).Replace("<SourceBlock BlockId=\"102\" />",
                "<SourceBlock BlockId=\"102\"><FilterItems><FilterItem TypeName=\"ParamInSourceValueFilter\" ParamId=\"1003\" FilterType=\"MoreThan\" FilterValue=\"5\" /></FilterItems></SourceBlock>"));
            AppDomain domain = AppDomain.CreateDomain("links", null, new AppDomainSetup { ApplicationBase = dir, ConfigurationFile = Path.Combine(dir, "WELRITO.Tests.dll.config") });
            try
            {
                domain.DoCallBack(new Isolated { Body = MoreThanFilter }.Run);
            }
            finally
            {
                AppDomain.Unload(domain);
                Directory.Delete(dir, true);
            }
        }

        /// <summary>The rows' 1003 is made a Short, so the filter compares numbers.</summary>
        private static void MoreThanFilter()
        {
            TemplateBase template = LinkedTemplate();
            TableParam list = template.ParamStores[1].ProductFiles[0].Tables.Single();
            foreach (string value in new[] { "5", "6" })
            {
                ParamBase param = list.AddDefaultRow().GetParamByParamId(1003);
                param.DataUnitType = (int)DBService.Common.EnumsDefine.DataUnitType.Short;
                param.Value = value;
            }
            ComplexLinkService.Instance.TryAppliedLink(template);
            Assert.Equal(new[] { "6" }, template.GetParamBase(1004).CollectionRange.Values.Values);
        }

        [Fact]
        public void RowExtend_BuildsItsRowsAgainAfterAFailedBuild()
        {
            RunIsolated(RowExtendAfterFailure);
        }

        /// <summary>
        /// A row extend of table 102 adding one row with 1003 = 7: asked of a template without the
        /// table it fails, then asked of one with the table it gives that row.
        /// </summary>
        private static void RowExtendAfterFailure()
        {
            LoadDatabase();
            var extend = new CommonBase.SourceLinkServer.RowExtend
            {
                RowParamExtendItems = new System.Collections.Generic.List<CommonBase.SourceLinkServer.RowParamExtendItem>
                {
                    new CommonBase.SourceLinkServer.RowParamExtendItem { ParamId = 1003, RamValues = new System.Collections.Generic.List<string> { "7" } },
                },
            };
            extend.ParseData(new CommonBase.SourceLinkServer.SourceLinkItem { BlockId = 102 });
            Assert.Throws<WELRITO.ErrorService.ErrorCodeException>(() => extend.GetExtendDatas(new TemplateBase(), false));

            // The row link wraps the table's row template before it asks its extends.
            TemplateBase template = Template();
            TableParam list = template.ParamStores[1].ProductFiles[0].Tables.Single();
            list.DataTemplate = new CommonBase.SourceLinkServer.SourceRowItemParam(list.DataTemplate, new VirtualParam[0]);
            var rows = (CommonBase.SourceLinkServer.RowCollection)extend.GetExtendDatas(template, false);

            Assert.Equal("7", Assert.Single(rows.Rows).GetParamByParamId(1003).Value);
        }

        [Fact]
        public void ContainConditionHoldsForAValueInAnyOfItsRanges()
        {
            Assert.True(CompareHelper.CompareValue("2", "1-3|7-9", CompareType.Contain));
            Assert.True(CompareHelper.CompareValue("8", "1-3|7-9", CompareType.Contain));
            Assert.True(CompareHelper.CompareValue("5", "1-3|5", CompareType.Contain));
            Assert.False(CompareHelper.CompareValue("4", "1-3|5", CompareType.Contain));
        }

        [Fact]
        public void ApplyParamBaseChanges_AppliesTheDatabaseLinkRelation()
        {
            RunIsolated(ApplyParamBaseChanges);
        }

        private static void ApplyParamBaseChanges()
        {
            LoadDatabase();
            TemplateBase template = Template();
            ParamBase initiative = template.GetParamBase(1001), passivity = template.GetParamBase(1002);
            Assert.True(passivity.Enable);
            initiative.Value = "1";

            var applied = WELRITO.Link.Services.LinkService.Instance.ApplyParamBaseChanges(template, template.ParamStores[0], initiative);

            Assert.False(passivity.Enable);
            Assert.Contains(passivity, applied);
        }

        [Fact]
        public void ParamAttributeSetter_OfALinkItemWithoutConditionsSetsNothingAtInit()
        {
            RunIsolated(SetterWithoutConditions);
        }

        private static void SetterWithoutConditions()
        {
            LoadDatabase();
            TemplateBase template = Template();
            CommonBase.CommonLib.InstanceBase<CommonBase.CommonLinkServer.CommonLinkConfigHelper>.Instance.Config.CommonLinkItems.Add(new CommonBase.CommonLinkServer.CommonLinkItem { LinkId = 2 });
            var setter = new CommonBase.CommonLinkServer.Setters.ParamAttributeSetterImpl { LinkIndex = 2, ParamId = 1002, Property = "Value", Value = "1", IsInit = false };
            string before = template.GetParamBase(1002).Value;

            setter.ApplySetter(template, null);

            Assert.Equal(before, template.GetParamBase(1002).Value);
        }

        /// <summary>
        /// A program folder whose param link targets virtual parameter -5 of the two-dimension block
        /// 103 (mapped there by the parameter block map), as a row link leaves it in the block's row
        /// template: the load pass gives it the values of 102's rows as its range.
        /// </summary>
        [Fact]
        public void SourceLink_AParamLinkToAVirtualParamOfATwoDimensionBlockGetsItsRange()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory, dir = Path.Combine(Path.GetTempPath(), "links-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            foreach (string file in Directory.GetFiles(bin))
            {
                File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            }
            string config = Path.Combine(dir, "SourceLinkConfig.config");
            File.WriteAllText(config, File.ReadAllText(config).Replace("ParamId=\"1004\"", "ParamId=\"-5\""));
            File.WriteAllText(Path.Combine(dir, "ParamBlockMapConfig.config"), "<ParamBlockMapConfig><ParamBlockMapItems><MapItem ParamId=\"-5\" BlockId=\"103\" /></ParamBlockMapItems></ParamBlockMapConfig>");
            AppDomain domain = AppDomain.CreateDomain("links", null, new AppDomainSetup { ApplicationBase = dir, ConfigurationFile = Path.Combine(dir, "WELRITO.Tests.dll.config") });
            try
            {
                domain.DoCallBack(new Isolated { Body = VirtualTargetOfATwoDimensionBlock }.Run);
            }
            finally
            {
                AppDomain.Unload(domain);
                Directory.Delete(dir, true);
            }
        }

        private static void VirtualTargetOfATwoDimensionBlock()
        {
            string plugDir = Path.Combine(Path.GetTempPath(), "welrito-links-" + Guid.NewGuid().ToString("N"), "plug");
            Directory.CreateDirectory(plugDir);
            foreach (var plug in new[] { "CommonBase.CommonLinkServer.dll", "CommonBase.SourceLinkServer.dll" })
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, plug), Path.Combine(plugDir, plug));
            }
            PlugCollector.PlugsDirectory = plugDir;
            string path = MakeDatabase();
            using (var connection = new SqliteConnection("Data Source=" + path + ";Version=3;"))
            {
                connection.Open();
                Insert(connection, "block", new { block_id = 3, id = 103, alias_en = "Zones", alias_cn = "区域", block_type = 2, visible = 1, size = 8, x_length = 2, y_length = 2 });
                Insert(connection, "file_block_link", new { file_id = 1, block_id = 3, index = 1 });
                Insert(connection, "param", new { param_id = 2001, id = 2001, alias_en = "P2001", alias_cn = "P2001", default_value_en = "0", default_value_cn = "0", len = 8, data_unit_type = 3, visible = 1 });
                Insert(connection, "block_param_link", new { block_id = 3, param_id = 2001, index = 0 });
            }
            DataBaseAdapter.SetDataBasePath(path);
            Assert.True(DataBaseAdapter.Instance.Load().IsLoadSuccess);
            TemplateBase template = Template();
            Table2dParam zones = template.ParamStores[0].ProductFiles[0].Table2D;
            zones.DataTemplate.VirtualParams.Add(new VirtualParam { Id = -5 });
            zones.AddPage();
            TableParam list = template.ParamStores[1].ProductFiles[0].Tables.Single();
            foreach (string value in new[] { "5", "6" })
            {
                list.AddDefaultRow().GetParamByParamId(1003).Value = value;
            }

            ComplexLinkService.Instance.TryAppliedLink(template);

            Assert.Equal(new[] { "5", "6" }, zones.DataTemplate.GetParamByParamId(-5).CollectionRange?.Values.Values);
        }

        /// <summary>
        /// A program folder with a row link instead (TableRowLink): moving the first table of
        /// block 103 behind the second renumbers the rows of table 102 that name those two, leaves
        /// the row that names the third, and tells the editor that table 102 changed.
        /// </summary>
        [Fact]
        public void SourceLink_ATableMoveReportsTheRowsOfARowLinkItRenumbers()
        {
            RunWithRowLink(TableRowLink, 102, TableMoveOfARowLinkSource);
        }

        private static void TableMoveOfARowLinkSource()
        {
            TemplateBase template = RowLinkTemplate();
            Table2dParam zones = template.ParamStores[0].ProductFiles[0].Table2D;
            TableParam list = template.ParamStores[1].ProductFiles[0].Tables.Single();
            TableParam first = zones.TableParams[0];
            zones.MovePage(first, 1);

            var affected = ComplexLinkService.Instance.TryAppliedLink(template, new Table2DMoveArgs(zones, first, 0));

            Assert.Equal(new[] { "2", "1", "0" }, list.RowParams.Select(x => x.GetParamByParamId(1003).Value));
            Assert.Contains(affected, x => x.AffectedBlockDatas.Any(b => b.ID == 102));
        }

        /// <summary>
        /// In the same folder, deleting the last table of block 103 deletes the row of table 102
        /// that names it, leaves the rows that name the tables before it, and tells the editor that
        /// table 102 changed.
        /// </summary>
        [Fact]
        public void SourceLink_ATableDeleteReportsTheRowsOfARowLinkItDeletes()
        {
            RunWithRowLink(TableRowLink, 102, TableDeleteOfARowLinkSource);
        }

        private static void TableDeleteOfARowLinkSource()
        {
            TemplateBase template = RowLinkTemplate();
            Table2dParam zones = template.ParamStores[0].ProductFiles[0].Table2D;
            TableParam list = template.ParamStores[1].ProductFiles[0].Tables.Single();
            TableParam last = zones.TableParams[2];
            zones.TableParams.Remove(last);

            var affected = ComplexLinkService.Instance.TryAppliedLink(template, new DeleteTableArgs(2, last, zones));

            Assert.Equal(new[] { "0", "1" }, list.RowParams.Select(x => x.GetParamByParamId(1003).Value));
            Assert.Contains(affected, x => x.AffectedBlockDatas.Any(b => b.ID == 102));
        }

        /// <summary>
        /// In a folder whose row link makes each row of table 104 name a row of a table of block 103
        /// (the table's index in parameter 4001, the row's in 4002), deleting the last row of the
        /// first table deletes the row of 104 that names it, leaves the rows that name the rows
        /// before it, and tells the editor that table 104 changed.
        /// </summary>
        [Fact]
        public void SourceLink_ARowDeleteReportsTheRowsOfARowLinkItDeletes()
        {
            RunWithRowLink(RowRowLink, 104, RowDeleteOfARowLinkSource);
        }

        private static void RowDeleteOfARowLinkSource()
        {
            TemplateBase template = RowLinkTemplate();
            TableParam zone = template.ParamStores[0].ProductFiles[0].Table2D.TableParams[0];
            TableParam links = template.ParamStores[0].ProductFiles[0].Tables.Single();

            var affected = ComplexLinkService.Instance.TryAppliedLink(template, new DeleteRowArgs(2, zone.RowParams[2], zone));

            Assert.Equal(new[] { "0", "1" }, links.RowParams.Select(x => x.GetParamByParamId(4002).Value));
            Assert.Contains(affected, x => x.AffectedBlockDatas.Any(b => b.ID == 104));
        }

        /// <summary>Each row of table 102 names a table of the two-dimension block 103 by its index in parameter 1003.</summary>
        private const string TableRowLink = "<SourceLinkItem BlockId=\"102\"><SourceBlocks><SourceBlock BlockId=\"103\" /></SourceBlocks>" +
            "<TableOrientateItems><TableOrientateItem TypeName=\"TableIndexOrientate\" ParamId=\"1003\"><OrientateBlockItems>" +
            "<OrientateBlockItem BlockId=\"103\" OrientateType=\"Index\" StartIndex=\"0\" /></OrientateBlockItems></TableOrientateItem></TableOrientateItems>" +
            "<DataMapItems><MapItem TypeName=\"CommonSourceMap\" ParamId=\"-7\" NeedAsynData=\"false\"><MapBlockItems><BlockItem BlockId=\"103\" ParamIds=\"2001\" /></MapBlockItems></MapItem></DataMapItems>" +
            "</SourceLinkItem>";

        /// <summary>Each row of table 104 names a row of a table of block 103: the table by its index in parameter 4001, the row by its index in 4002.</summary>
        private const string RowRowLink = "<SourceLinkItem BlockId=\"104\"><SourceBlocks><SourceBlock BlockId=\"103\" /></SourceBlocks>" +
            "<TableOrientateItems><TableOrientateItem TypeName=\"TableIndexOrientate\" ParamId=\"4001\"><OrientateBlockItems>" +
            "<OrientateBlockItem BlockId=\"103\" OrientateType=\"Index\" StartIndex=\"0\" /></OrientateBlockItems></TableOrientateItem></TableOrientateItems>" +
            "<RowOrientateItems><RowOrientateItem TypeName=\"RowIndexOrientate\" ParamId=\"4002\"><OrientateBlockItems>" +
            "<OrientateBlockItem BlockId=\"103\" OrientateType=\"Index\" StartIndex=\"0\" /></OrientateBlockItems></RowOrientateItem></RowOrientateItems>" +
            "<DataMapItems><MapItem TypeName=\"CommonSourceMap\" ParamId=\"-7\" NeedAsynData=\"false\"><MapBlockItems><BlockItem BlockId=\"103\" ParamIds=\"2001\" /></MapBlockItems></MapItem></DataMapItems>" +
            "</SourceLinkItem>";

        /// <summary>
        /// Runs the body in a program folder whose one source link is the given row link, onto the
        /// target block targetBlockId.
        /// </summary>
        private static void RunWithRowLink(string linkItem, int targetBlockId, CrossAppDomainDelegate body)
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory, dir = Path.Combine(Path.GetTempPath(), "links-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            foreach (string file in Directory.GetFiles(bin))
            {
                File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            }
            File.WriteAllText(Path.Combine(dir, "SourceLinkConfig.config"), "<SourceLinkConfig><SourceLinkItems>" + linkItem + "</SourceLinkItems></SourceLinkConfig>");
            File.WriteAllText(Path.Combine(dir, "VirtualParamAliasConfig.config"), "<VirtualParamAliasConfig><BlockItems><BlockItem BlockId=\"" + targetBlockId + "\"><VirtualParams /></BlockItem></BlockItems></VirtualParamAliasConfig>");
            AppDomain domain = AppDomain.CreateDomain("links", null, new AppDomainSetup { ApplicationBase = dir, ConfigurationFile = Path.Combine(dir, "WELRITO.Tests.dll.config") });
            try
            {
                domain.DoCallBack(new Isolated { Body = body }.Run);
            }
            finally
            {
                AppDomain.Unload(domain);
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// The template of that folder after its load pass: in file 201 block 103 with three tables,
        /// the first with three rows, and table 104 with rows that name table 0 (4001) and rows 2, 0
        /// and 1 (4002); in file 202 table 102 with rows that name tables 2, 0 and 1.
        /// </summary>
        private static TemplateBase RowLinkTemplate()
        {
            string plugDir = Path.Combine(Path.GetTempPath(), "welrito-links-" + Guid.NewGuid().ToString("N"), "plug");
            Directory.CreateDirectory(plugDir);
            foreach (var plug in new[] { "CommonBase.CommonLinkServer.dll", "CommonBase.SourceLinkServer.dll" })
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, plug), Path.Combine(plugDir, plug));
            }
            PlugCollector.PlugsDirectory = plugDir;
            string path = MakeDatabase();
            using (var connection = new SqliteConnection("Data Source=" + path + ";Version=3;"))
            {
                connection.Open();
                Insert(connection, "block", new { block_id = 3, id = 103, alias_en = "Zones", alias_cn = "区域", block_type = 2, visible = 1, size = 8, x_length = 4, y_length = 4 });
                Insert(connection, "file_block_link", new { file_id = 1, block_id = 3, index = 1 });
                Insert(connection, "param", new { param_id = 2001, id = 2001, alias_en = "P2001", alias_cn = "P2001", default_value_en = "0", default_value_cn = "0", len = 8, data_unit_type = 3, visible = 1 });
                Insert(connection, "block_param_link", new { block_id = 3, param_id = 2001, index = 0 });
                Insert(connection, "block", new { block_id = 4, id = 104, alias_en = "Links", alias_cn = "链接", block_type = 1, visible = 1, size = 8, x_length = 8 });
                Insert(connection, "file_block_link", new { file_id = 1, block_id = 4, index = 2 });
                foreach (int id in new[] { 4001, 4002 })
                {
                    Insert(connection, "param", new { param_id = id, id, alias_en = "P" + id, alias_cn = "P" + id, default_value_en = "0", default_value_cn = "0", len = 8, data_unit_type = 3, visible = 1 });
                    Insert(connection, "block_param_link", new { block_id = 4, param_id = id, index = id - 4001 });
                }
            }
            DataBaseAdapter.SetDataBasePath(path);
            Assert.True(DataBaseAdapter.Instance.Load().IsLoadSuccess);
            TemplateBase template = Template();
            Table2dParam zones = template.ParamStores[0].ProductFiles[0].Table2D;
            for (int i = 0; i < 3; i++)
            {
                zones.AddPage();
            }
            zones.TableParams[0].AddDefaultRows(3);
            TableParam list = template.ParamStores[1].ProductFiles[0].Tables.Single();
            TableParam links = template.ParamStores[0].ProductFiles[0].Tables.Single();
            foreach (string value in new[] { "2", "0", "1" })
            {
                list.AddDefaultRow().GetParamByParamId(1003).Value = value;
                RowItemParam link = links.AddDefaultRow();
                link.GetParamByParamId(4001).Value = "0";
                link.GetParamByParamId(4002).Value = value;
            }
            ComplexLinkService.Instance.TryAppliedLink(template);
            return template;
        }
    }
}
