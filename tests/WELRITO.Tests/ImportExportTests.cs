/*
 * Tests of the import and export path. One test writes an export config into a temporary
 * directory, points the static config directory at it and reads export types through reflection.
 * The other tests build a one-file template with MakeTemplate, fill a FileBusinessData with 1D or
 * 2D table data, and call DataConvertServer.ConvertToTemplate. They then read the resulting rows
 * or sub-tables back from the template. Dependency items are added to the shared singleton
 * validation config just before conversion and removed in a finally block, so each item is only
 * seen by its own test.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DBService.DBData;
using WELRITO.BusinessData;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.Data.ProductDataService;
using WELRITO.DataConvertService;
using WELRITO.DataConvertService.ConvertResult;
using WELRITO.DataValidationService;
using Xunit;
using static DBService.Common.EnumsDefine;
using LinkType = WELRITO.DataValidationService.LinkType;

namespace WELRITO.Tests
{
    /// <summary>
    /// The tests share static and singleton state: SerializeConfigDirectory,
    /// DataValidationConfigHelper.Instance and DataConvertServer.Instance. Any new test that
    /// changes them must restore them the same way.
    /// </summary>
    public class ImportExportTests
    {
        [Fact]
        public void GetTableNamesKeepsTheExportTypesOfTheTemplatesModel()
        {
            // A fresh directory under a random name holds only the config written below, so no
            // other config file can add export types.
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            // Two export types each support one product. The template's Type "lorbeno" differs in
            // case from "LORBENO", so expecting only "Trunk" means the product match ignores case
            // and filters out "Conv".
            File.WriteAllText(Path.Combine(dir, "ExportConfig.config"),
                "<ExportConfig><ExportTypes>" +
                "<ExportType NameKey=\"Trunk\"><SupportProducts><Product>LORBENO</Product></SupportProducts></ExportType>" +
                "<ExportType NameKey=\"Conv\"><SupportProducts><Product>IXSANIX</Product></SupportProducts></ExportType>" +
                "</ExportTypes></ExportConfig>");
            // This static setting must be in place before GetTableNames loads the config. It stays
            // set for any later code in the same process.
            SerializeExportConfig.SerializeConfigDirectory = dir;

            // ExportHelper is internal to 047: reach its job as its callers would, through reflection.
            var helper = Assembly.Load("WELRITO.ImportExport").GetType("WELRITO.ImportExport.ExportHelper");
            // The method is static and non-public, so it is invoked with a null target. The result
            // is cast to IList because its element type cannot be named here.
            var list = (IList)helper.GetMethod("GetTableNames", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { new TemplateBase { Type = "lorbeno" } });

            // Each element keeps its ExportType in a non-public instance property, which is read
            // through reflection before taking its NameKey.
            var names = list.Cast<object>().Select(e => ((ExportType)e.GetType()
                .GetProperty("ExportType", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(e)).NameKey).ToList();
            // Comparing with a one-element array checks both the count and the name.
            Assert.Equal(new[] { "Trunk" }, names);
        }

        /// <summary>
        /// A template of one file holding the given block, each parameter a short defaulting to 0.
        /// </summary>
        private static TemplateBase MakeTemplate(int blockId, int blockType, params int[] paramIds)
        {
            // XLength 16 is the limit that the 2D tests rely on for the number of sub-tables a
            // block holds.
            var block = new DBBlock { Id = blockId, BlockType = blockType, XLength = 16 };
            foreach (var id in paramIds)
            {
                // Id and ParamId carry the same number, so GetParamByParamId finds the param under
                // the id each test passes in.
                block.Params.Add(new DBParam { Id = id, ParamId = id, AliasEn = "P" + id, AliasCn = "P" + id, Len = 1,
                    DataUnitType = (int)DataUnitType.Short, DefaultValueEn = "0", DefaultValueCn = "0", Visible = 1 });
            }
            var file = new DBFile { Id = 201, Name = "File 201" };
            file.Blocks.Add(block);
            // Every test reads its results through ParamStores[0].ProductFiles[0], which is this
            // one store and file.
            var store = new ParamStore("AB-12", "201");
            store.ProductFiles.Add(new ProductFile(file));
            var template = new TemplateBase { Name = "Import" };
            template.ParamStores.Add(store);
            return template;
        }

        [Fact]
        public void Import_SkipsA2DTableWhoseIdNamesABasicBlock()
        {
            // Block type 0 makes block 100 basic, while the data below offers it 2D table data.
            var template = MakeTemplate(100, 0, 1001);
            var table2D = new Table2DInformation { BlockId = 100 };
            table2D.TablesData.Add(new TableInformation { Name = "T1" });
            var data = new FileBusinessData();
            data.Table2DsData.Add(table2D);

            // The call is expected to succeed, so a 2D table aimed at a basic block is skipped
            // rather than failing the import.
            Assert.Equal(ConvertResultCode.Success, DataConvertServer.Instance.ConvertToTemplate(data, ref template));
        }

        /// <summary>
        /// A row param linked to the row of its own 1D table whose key holds its imported value
        /// gets that row's number (StartIndex 1).
        /// </summary>
        [Fact]
        public void Import_LinksARowParamToARowOfItsOwnTable()
        {
            // Block type 1 makes block 101 a 1D table with a key param 1101 and a linked param
            // 1102.
            var template = MakeTemplate(101, 1, 1101, 1102);
            var table = new TableInformation { BlockId = 101 };
            // Row 1 has key "10" and value "20"; row 2 has key "20" and value "10".
            foreach (var values in new[] { new[] { "10", "20" }, new[] { "20", "10" } })
            {
                var row = new ParamGroupInformation();
                row.ParamsData.Add(new ParamInformation { Id = 1101, Value = values[0] });
                row.ParamsData.Add(new ParamInformation { Id = 1102, Value = values[1] });
                table.TableData.Add(row);
            }
            var data = new FileBusinessData();
            data.TablesData.Add(table);
            // Row 1's 1102 value "20" matches row 2's key 1101, giving row number 2 with
            // StartIndex 1. Row 2's "10" matches row 1, giving "1". This yields the expected {"2",
            // "1"}.
            var item = new ParamDependencyItem
            {
                ParamId = 1102, BlockId = 101, ExtendValues = new List<ExtendValue>(),
                ShowData = new ShowData { ShowType = ShowType.TableName, LinkIndex = 0 },
                OrientateData = new OrientateData { LinkType = LinkType.RowIndex, StartIndex = 1 },
                LinkSource = new LinkSource { BlockId = 101, LinkParams = new List<LinkParam> { new LinkParam { ParamId = 1101, LinkIndex = 0 } } },
            };
            // The converter reads dependency items from this shared list, so the item must be
            // added before ConvertToTemplate runs.
            var items = DataValidationConfigHelper.Instance.Config.ParamDependencyItems;
            items.Add(item);
            try
            {
                Assert.Equal(ConvertResultCode.Success, DataConvertServer.Instance.ConvertToTemplate(data, ref template));
            }
            finally
            {
                // Removing the item in finally keeps it out of other tests, even when conversion
                // throws or fails the assert.
                items.Remove(item);
            }

            // Single() also asserts that exactly one table was produced for the file.
            var rows = template.ParamStores[0].ProductFiles[0].Tables.Single().RowParams;
            Assert.Equal(new[] { "2", "1" }, rows.Select(x => x.GetParamByParamId(1102).Value));
        }

        /// <summary>
        /// A 1D table left empty when its rows were not built gets MaxRow default rows; linking its
        /// rows to a source table stops at the last imported row.
        /// </summary>
        [Fact]
        public void Import_LinksOnlyTheImportedRowsOfAPaddedTable()
        {
            var template = MakeTemplate(102, 1, 1201);
            var row = new ParamGroupInformation();
            row.ParamsData.Add(new ParamInformation { Id = 1201, Value = "5" });
            var table = new TableInformation { BlockId = 102 };
            // The null entry ahead of the one real row stands for a row that was not built.
            table.TableData.Add(null);
            table.TableData.Add(row);
            var data = new FileBusinessData();
            data.TablesData.Add(table);
            // With no dependency params and no link params, the item only links block 102's rows
            // to block 102 itself.
            var item = new TableDependencyItem
            {
                BlockId = 102, DependencyParams = new List<DependencyParam>(),
                LinkSources = new List<LinkSource> { new LinkSource { BlockId = 102, LinkParams = new List<LinkParam>() } },
            };
            var items = DataValidationConfigHelper.Instance.Config.TableMultiParamDependencyItems;
            items.Add(item);
            try
            {
                Assert.Equal(ConvertResultCode.Success, DataConvertServer.Instance.ConvertToTemplate(data, ref template));
            }
            finally
            {
                items.Remove(item);
            }

            var rows = template.ParamStores[0].ProductFiles[0].Tables.Single().RowParams;
            // More than two rows means the table was padded past its two imported entries. The
            // value "5" in rows[0] shows the null entry got no row ahead of the imported one.
            Assert.True(rows.Count > 2);
            Assert.Equal("5", rows[0].GetParamByParamId(1201).Value);
        }

        /// <summary>
        /// A 2D table imported with more sub-tables than its block holds (XLength 16) fills the
        /// block's sub-tables in order and skips the rest.
        /// </summary>
        [Fact]
        public void Import_SkipsTheSubTablesPastTheLastOneOfA2DBlock()
        {
            // Block type 2 makes block 103 a 2D table limited by XLength 16.
            var template = MakeTemplate(103, 2, 1301);
            var table2D = new Table2DInformation { BlockId = 103 };
            // Seventeen sub-tables are one more than the block holds.
            for (var i = 1; i <= 17; i++)
            {
                table2D.TablesData.Add(new TableInformation { Name = "T" + i });
            }
            var data = new FileBusinessData();
            data.Table2DsData.Add(table2D);

            Assert.Equal(ConvertResultCode.Success, DataConvertServer.Instance.ConvertToTemplate(data, ref template));

            var pages = template.ParamStores[0].ProductFiles[0].Table2D.TableParams;
            // T1 through T16 in order show the sub-tables were filled from the start, with only
            // T17 dropped.
            Assert.Equal(Enumerable.Range(1, 16).Select(i => "T" + i), pages.Select(x => x.Name));
        }

        /// <summary>
        /// Linking the sub-tables of a 2D table imported with more sub-tables than its block holds
        /// (XLength 16) stops at the block's last sub-table.
        /// </summary>
        [Fact]
        public void Import_LinksOnlyTheSubTablesThatA2DBlockHolds()
        {
            // This matches the previous setup but adds a self-linking table dependency, so the
            // link pass also meets the 17th sub-table.
            var template = MakeTemplate(106, 2, 1601);
            var table2D = new Table2DInformation { BlockId = 106 };
            for (var i = 1; i <= 17; i++)
            {
                table2D.TablesData.Add(new TableInformation { Name = "T" + i });
            }
            var data = new FileBusinessData();
            data.Table2DsData.Add(table2D);
            var item = new TableDependencyItem
            {
                BlockId = 106, DependencyParams = new List<DependencyParam>(),
                LinkSources = new List<LinkSource> { new LinkSource { BlockId = 106, LinkParams = new List<LinkParam>() } },
            };
            var items = DataValidationConfigHelper.Instance.Config.TableMultiParamDependencyItems;
            items.Add(item);
            try
            {
                Assert.Equal(ConvertResultCode.Success, DataConvertServer.Instance.ConvertToTemplate(data, ref template));
            }
            finally
            {
                items.Remove(item);
            }

            // Success together with exactly 16 sub-tables shows linking stopped at the block's
            // last sub-table.
            Assert.Equal(16, template.ParamStores[0].ProductFiles[0].Table2D.TableParams.Count);
        }

        /// <summary>
        /// A row of a 1D table whose row number is 0, below StartIndex 1, links to no row, while
        /// the other rows still link.
        /// </summary>
        [Fact]
        public void Import_LinksNoRowForARowNumberBelowTheStartIndex()
        {
            var template = MakeTemplate(104, 1, 1401);
            var table = new TableInformation { BlockId = 104 };
            // With StartIndex 1, "2" names the second row and "0" falls below the first.
            foreach (var value in new[] { "2", "0" })
            {
                var row = new ParamGroupInformation();
                row.ParamsData.Add(new ParamInformation { Id = 1401, Value = value });
                table.TableData.Add(row);
            }
            var data = new FileBusinessData();
            data.TablesData.Add(table);
            var item = new TableDependencyItem
            {
                BlockId = 104,
                DependencyParams = new List<DependencyParam> { new DependencyParam { ParamId = 1401, IsKeyParam = true, LinkType = LinkType.RowIndex, StartIndex = 1 } },
                LinkSources = new List<LinkSource> { new LinkSource { BlockId = 104, LinkParams = new List<LinkParam>() } },
            };
            var items = DataValidationConfigHelper.Instance.Config.TableMultiParamDependencyItems;
            items.Add(item);
            try
            {
                Assert.Equal(ConvertResultCode.Success, DataConvertServer.Instance.ConvertToTemplate(data, ref template));
            }
            finally
            {
                items.Remove(item);
            }

            var rows = template.ParamStores[0].ProductFiles[0].Tables.Single().RowParams;
            // Both values come back as imported: "0" is left as it was rather than being treated
            // as an error or changing the other row.
            Assert.Equal(new[] { "2", "0" }, rows.Select(x => x.GetParamByParamId(1401).Value));
        }

        /// <summary>
        /// A row of a 2D sub-table whose sub-table number is 0, below StartIndex 1, links to no
        /// sub-table, while the other sub-table's row still links.
        /// </summary>
        [Fact]
        public void Import_LinksNoSubTableForASubTableNumberBelowTheStartIndex()
        {
            var template = MakeTemplate(105, 2, 1501);
            // The 2D block's max row count is set to 4 before the import fills it.
            template.ParamStores[0].ProductFiles[0].Table2D.SetMaxRow(4);
            var table2D = new Table2DInformation { BlockId = 105 };
            foreach (var value in new[] { "2", "0" })
            {
                var row = new ParamGroupInformation();
                row.ParamsData.Add(new ParamInformation { Id = 1501, Value = value });
                // Each sub-table has one row and is named after that row's value, giving "T2" and
                // "T0".
                var table = new TableInformation { Name = "T" + value };
                table.TableData.Add(row);
                table2D.TablesData.Add(table);
            }
            var data = new FileBusinessData();
            data.Table2DsData.Add(table2D);
            var item = new TableDependencyItem
            {
                BlockId = 105,
                DependencyParams = new List<DependencyParam> { new DependencyParam { ParamId = 1501, IsKeyParam = true, LinkType = LinkType.TableIndex, StartIndex = 1 } },
                LinkSources = new List<LinkSource> { new LinkSource { BlockId = 105, LinkParams = new List<LinkParam>() } },
            };
            var items = DataValidationConfigHelper.Instance.Config.TableMultiParamDependencyItems;
            items.Add(item);
            try
            {
                Assert.Equal(ConvertResultCode.Success, DataConvertServer.Instance.ConvertToTemplate(data, ref template));
            }
            finally
            {
                items.Remove(item);
            }

            var pages = template.ParamStores[0].ProductFiles[0].Table2D.TableParams;
            // Single() asserts that each sub-table kept exactly its one imported row, whose value
            // is unchanged.
            Assert.Equal(new[] { "2", "0" }, pages.Select(x => x.RowParams.Single().GetParamByParamId(1501).Value));
        }
    }
}
