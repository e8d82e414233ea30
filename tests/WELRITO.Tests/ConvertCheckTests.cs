using System;
using System.IO;
using System.Linq;
using DBService.DBData;
using WELRITO.Archives;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.Data.ProductDataService;
using WELRITO.DataConvertService;
using WELRITO.DataCheck;
using WELRITO.DataConvertService.ConvertResult;
using WELRITO.DataValidationService;
using WELRITO.TableAddHandle;
using Xunit;
using static DBService.Common.EnumsDefine;
using Imported = WELRITO.InterActionData;

namespace WELRITO.Tests
{
    /// <summary>
    /// Business data and templates: conversion (040), validation (028), data check (037), new table rows (038), .tpl files (041).
    /// The template is built the way 013 builds it from the model database: a ProductFile over a
    /// DBFile whose blocks hold the DBParams.
    /// </summary>
    public class ConvertCheckTests
    {
        private const int BasicBlockId = 100;
        private const int TableBlockId = 101;
        private const int VolumeParamId = 1001;
        private const int CallIdParamId = 1101;
        private const int RadioIdParamId = 1002;

        static ConvertCheckTests()
        {
            // 037's rules on this template's ids: conventional parameter check 1001 (dial rule type, radio ID) and its import rule 5001.
            var folder = Path.Combine(Path.GetTempPath(), "datacheck-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "DataCheckConfig.config"),
                "<DataCheckConfig><DataCheckRuleCollection><DataCheckRule CheckRule=\"1001\" IsAppiled=\"true\" Mode=\"1\"><CheckParamCollection>" +
                $"<CheckParam ParamId=\"{VolumeParamId}\" Index=\"0\" /><CheckParam ParamId=\"{RadioIdParamId}\" Index=\"1\" /></CheckParamCollection></DataCheckRule></DataCheckRuleCollection>" +
                "<ApplyImportRuleCollection><ApplyImportRule ApplyCheckRule=\"5001\" IsAppiled=\"true\" Mode=\"1\"><ApplyParamCollection>" +
                $"<ApplyParam ParamId=\"{VolumeParamId}\" Index=\"0\" /><ApplyParam ParamId=\"{RadioIdParamId}\" Index=\"1\" /></ApplyParamCollection></ApplyImportRule></ApplyImportRuleCollection></DataCheckConfig>");
            WELRITO.Config.CheckApplyConfig.SerializeConfigDirectory = folder;
        }

        private static DBParam MakeParam(int id, string alias, DataUnitType unitType, string defaultValue, bool identity = false)
        {
            return new DBParam
            {
                Id = id,
                ParamId = id,
                AliasEn = alias,
                AliasCn = alias,
                Len = 1,
                DataUnitType = (int)unitType,
                DefaultValueEn = defaultValue,
                DefaultValueCn = defaultValue,
                IdentityFlag = identity ? 1 : 0,
                Visible = 1,
            };
        }

        private static ParamStore MakeStore(int fileId, DBBlock block, out ProductFile productFile)
        {
            var file = new DBFile { Id = fileId, Name = "File " + fileId };
            file.Blocks.Add(block);
            productFile = new ProductFile(file);
            var store = new ParamStore("AB-12", fileId.ToString());
            store.ProductFiles.Add(productFile);
            return store;
        }

        /// <summary>
        /// Two parameter stores, as the model database gives one a file: a basic block with the
        /// signed char parameter Volume (default 5), and a table of up to 16 rows whose identity
        /// parameter Call ID (short) holds the given values.
        /// </summary>
        private static TemplateBase MakeTemplate(params string[] callIds)
        {
            var basic = new DBBlock { Id = BasicBlockId, BlockType = 0 };
            basic.Params.Add(MakeParam(VolumeParamId, "Volume", DataUnitType.Char, "5"));
            basic.Params.Add(MakeParam(RadioIdParamId, "Radio ID", DataUnitType.Short, "1"));
            var table = new DBBlock { Id = TableBlockId, BlockType = 1, XLength = 16 };
            table.Params.Add(MakeParam(CallIdParamId, "Call ID", DataUnitType.Short, "1", identity: true));

            var template = new TemplateBase { Name = "Checks" };
            template.ParamStores.Add(MakeStore(201, basic, out _));
            template.ParamStores.Add(MakeStore(202, table, out var tableFile));
            var tableParam = tableFile.Tables.Single();
            foreach (var callId in callIds)
            {
                var row = new RowItemParam(tableParam.DataTemplate);
                row.GetParamByParamId(CallIdParamId).Value = callId;
                tableParam.RowParams.Add(row);
            }
            return template;
        }

        [Fact]
        public void NewTableRow_TakesAValueNoRowHolds()
        {
            var template = MakeTemplate("1", "2");

            var rows = TableRowAddHandleServer.Instance.GetNewTableRowData(template, TableBlockId, 1);

            var value = Assert.Single(rows).GetParamByParamId(CallIdParamId).Value;
            // The default 1 and the next value 2 are taken: the row gets the first free one.
            Assert.Equal("3", value);
        }

        [Fact]
        public void NewTableRows_AreAllOrNothingAgainstTheRowLimit()
        {
            var template = MakeTemplate(Enumerable.Range(1, 15).Select(x => x.ToString()).ToArray());

            Assert.Empty(TableRowAddHandleServer.Instance.GetNewTableRowData(template, TableBlockId, 2));
            Assert.Single(TableRowAddHandleServer.Instance.GetNewTableRowData(template, TableBlockId, 1));
        }

        /// <summary>
        /// A shown identity parameter (TableRowAddHelper's visible branch): new rows take no value
        /// an old row holds, nor one another's, whether the default 1 is taken or free.
        /// </summary>
        [Fact]
        public void NewTableRows_OfAShownIdentityRepeatNoValue()
        {
            foreach (var existing in new[] { new[] { "1", "2" }, new string[0] })
            {
                var template = MakeTemplate(existing);
                template.ParamStores[1].ProductFiles[0].Tables.Single().DataTemplate.GetParamByParamId(CallIdParamId).Visiable = true;

                var rows = TableRowAddHandleServer.Instance.GetNewTableRowData(template, TableBlockId, 2);

                var values = rows.Select(x => x.GetParamByParamId(CallIdParamId).Value).ToList();
                Assert.Equal(2, values.Concat(existing).Distinct().Count() - existing.Length);
            }
        }

        /// <summary>
        /// The import path (040): a file's basic parameter goes into the template. The way back
        /// (ConvertToFileBusinessData) reads every value through ParamBase.UiValue, whose
        /// GetUIValue loads ParamUiValueFormatInfo, and that class's field _characterCasing is
        /// WPF's CharacterCasing: Mono cannot load it, so the way back runs only where WPF loads.
        /// </summary>
        [Fact]
        public void BusinessData_ConvertedIntoATemplate()
        {
            var group = new ParamGroupInformation();
            group.ParamsData.Add(new ParamInformation { Id = VolumeParamId, Value = "9" });
            var page = new ParamPageInformation();
            page.GroupData.Add(group);
            var fileData = new FileBusinessData();
            fileData.ParamPagesData.Add(page);
            var template = MakeTemplate();

            Assert.Equal(ConvertResultCode.Success, DataConvertServer.Instance.ConvertToTemplate(fileData, ref template));
            Assert.Equal("9", template.GetParamBase(VolumeParamId).Value);
            Assert.Equal(ConvertResultCode.NoData, DataConvertServer.Instance.ConvertToTemplate(null, ref template));
        }

        /// <summary>
        /// 040's DMO group list converter (block 561) splits an imported frequency in MHz into
        /// band, carrier number and offset, reading the file's dotted number on a machine whose
        /// culture writes decimals with a comma too: 410.0125 is band 4, carrier 400, offset 3.
        /// </summary>
        [Fact]
        public void DmoGroupFrequency_IsSplitOnACommaDecimalMachine()
        {
            var block = new DBBlock { Id = 561, BlockType = 1, XLength = 16 };
            block.Params.Add(MakeParam(2113, "Frequency", DataUnitType.Uint, "0"));
            block.Params.Add(MakeParam(496, "Offset", DataUnitType.Char, "0"));
            block.Params.Add(MakeParam(497, "Carrier", DataUnitType.Short, "0"));
            block.Params.Add(MakeParam(498, "Band", DataUnitType.Char, "0"));
            var template = new TemplateBase { Name = "DMO" };
            template.ParamStores.Add(MakeStore(203, block, out var file));
            var row = new ParamGroupInformation();
            row.ParamsData.Add(new ParamInformation { Id = 2113, Value = "410.0125" });
            var groups = new TableInformation { BlockId = 561 };
            groups.TableData.Add(row);
            var data = new FileBusinessData();
            data.TablesData.Add(groups);

            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                Assert.Equal(ConvertResultCode.Success, DataConvertServer.Instance.ConvertToTemplate(data, ref template));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }

            var converted = file.Tables.Single().RowParams.Single();
            Assert.Equal("4", converted.GetParamByParamId(498).Value);
            Assert.Equal("400", converted.GetParamByParamId(497).Value);
            Assert.Equal("3", converted.GetParamByParamId(496).Value);
        }

        /// <summary>
        /// A file that holds the DMO home group (3795) and its group and folder lists but not the
        /// home folder (3796) imports, with the home group set to None (-1).
        /// </summary>
        [Fact]
        public void DmoHomeGroup_WithoutAHomeFolderImportsAsNone()
        {
            var basic = new DBBlock { Id = BasicBlockId, BlockType = 0 };
            basic.Params.Add(MakeParam(3795, "Home Group", DataUnitType.Short, "0"));
            basic.Params.Add(MakeParam(3796, "Home Folder", DataUnitType.Short, "0"));
            var template = new TemplateBase { Name = "DMO" };
            template.ParamStores.Add(MakeStore(201, basic, out _));
            var group = new ParamGroupInformation();
            group.ParamsData.Add(new ParamInformation { Id = 3795, Value = "G1" });
            var page = new ParamPageInformation();
            page.GroupData.Add(group);
            var groupRow = new ParamGroupInformation();
            groupRow.ParamsData.Add(new ParamInformation { Id = 173, Value = "G1" });
            var groups = new TableInformation { BlockId = 561 };
            groups.TableData.Add(groupRow);
            var folderRow = new ParamGroupInformation();
            folderRow.ParamsData.Add(new ParamInformation { Id = -13, Value = "G1" });
            var folder = new TableInformation { Name = "F1" };
            folder.TableData.Add(folderRow);
            var folders = new Table2DInformation { BlockId = 24 };
            folders.TablesData.Add(folder);
            var data = new FileBusinessData();
            data.ParamPagesData.Add(page);
            data.TablesData.Add(groups);
            data.Table2DsData.Add(folders);

            Assert.Equal(ConvertResultCode.Success, DataConvertServer.Instance.ConvertToTemplate(data, ref template));
            Assert.Equal("-1", template.GetParamBase(3795).Value);
        }

        /// <summary>
        /// The old-file maps (033) on plain values: a whole division gives its quotient, and a
        /// counted-up column without a start value is left as it is rather than ending the table.
        /// </summary>
        [Fact]
        public void OldFileMaps_DivideWholeAndCountWithoutAStartValue()
        {
            var division = new WELRITO.FileDataConvertService.ArithmeticOperationMap
            {
                OperationType = WELRITO.FileDataConvertService.OperationType.Division,
                OperationValue = "2",
                DefaultValue = "0",
            };
            Assert.Equal("3", division.GetParamValue("6", WELRITO.FileDataDefine.LanguageType.English));

            var fileData = new WELRITO.FileDataDefine.FileData { LanguageType = WELRITO.FileDataDefine.LanguageType.English };
            var source = new WELRITO.FileDataDefine.TableData();
            var dest = new TableInformation();
            for (int i = 0; i < 2; i++)
            {
                source.Rows.Add(new System.Collections.Generic.List<WELRITO.FileDataDefine.ParamData> { new WELRITO.FileDataDefine.ParamData { Alias = "No.", DisplayValue = "1" } });
                var row = new ParamGroupInformation();
                row.ParamsData.Add(new ParamInformation { Name = "No.", Value = "7" });
                dest.TableData.Add(row);
            }
            var count = new WELRITO.FileDataConvertService.AddRowParamMap { DestAliasEn = "No.", AddType = WELRITO.FileDataConvertService.ValueAddType.IncreaseValue };

            count.MapRowParamData(fileData, source, dest);
            Assert.All(dest.TableData, row => Assert.Equal("7", row.ParamsData.Single().Value));
        }

        /// <summary>
        /// A first generation channel (033 FirstGenChannelFreqConverterV30852008) whose frequency
        /// fits no offset on the 0.025 grid is rounded to the nearest step with offset code 0.
        /// </summary>
        [Fact]
        public void OldFileChannel_OffTheGridFrequencyTakesOffsetZero()
        {
            var row = new ParamGroupInformation();
            foreach (var name in new[] { "Frequency", "Carrier No.", "Frequency Band", "Offset", "Network" })
            {
                row.ParamsData.Add(new ParamInformation { Name = name, Value = name == "Frequency" ? "415.003" : "1-A" });
            }
            var table = new TableInformation { Name = "Fixed Channel List" };
            table.TableData.Add(row);
            var data = new FileBusinessData();
            data.TablesData.Add(table);

            var fileData = new WELRITO.FileDataDefine.FileData { LanguageType = WELRITO.FileDataDefine.LanguageType.English };
            Assert.True(new WELRITO.FileDataConvertService.Converter.FirstGeneration.Lorbeno.FirstGenChannelFreqConverterV30852008().ConvertFileData(fileData, data, null));

            Assert.Equal("0", row.ParamsData.Single(x => x.Name == "Offset").Value);
            Assert.Equal("600", row.ParamsData.Single(x => x.Name == "Carrier No.").Value);
            Assert.Equal(415.0, double.Parse(row.ParamsData.Single(x => x.Name == "Frequency").Value), 6);
        }

        /// <summary>
        /// The way back ends with 040's export converters (ExportConverterHelper), which run on the
        /// exported data without reading UiValue: a DRANONO home folder (3798) that the template's
        /// folder list (block 25) does not hold is cleared to None, with its home group (3797).
        /// </summary>
        [Fact]
        public void Export_ClearsAHomeFolderTheTemplateLacks()
        {
            var group = new ParamGroupInformation();
            group.ParamsData.Add(new ParamInformation { Id = 3798, Value = "Folder A" });
            group.ParamsData.Add(new ParamInformation { Id = 3797, Value = "Group 1" });
            var page = new ParamPageInformation();
            page.GroupData.Add(group);
            var exported = new FileBusinessData();
            exported.ParamPagesData.Add(page);

            ExportConverterHelper.Instance.DataExportConvert(MakeTemplate(), exported);

            Assert.Equal(new[] { "None", "None" }, exported.AllParams.Select(x => x.Value));
        }

        [Fact]
        public void Validation_ReportsAValueOutOfRangeAndPassesAGoodOne()
        {
            var good = new ParamInformation { Id = VolumeParamId, Value = "7" };
            var bad = new ParamInformation { Id = VolumeParamId, Value = "300" };
            var group = new ParamGroupInformation();
            group.ParamsData.Add(good);
            group.ParamsData.Add(bad);
            var page = new ParamPageInformation();
            page.GroupData.Add(group);
            var data = new FileBusinessData();
            data.ParamPagesData.Add(page);

            DataValidationServer.Instance.ValidationData(data, MakeTemplate());

            Assert.Empty(good.ValidationResult.ValidationErrors);
            Assert.Contains(DataValidationResultType.OutRange, bad.ValidationResult.ValidationErrors);
        }

        /// <summary>
        /// A float parameter's value is read in the fixed number culture its bounds are read in
        /// (NumberExtension.Culture), whatever the machine's culture: under de-DE, where "." groups
        /// thousands, 200000.0 is still in range (-262140..262140) and 300000.0 still out of it.
        /// </summary>
        [Fact]
        public void Validation_ReadsAFloatValueInTheFixedCultureOnAnyMachine()
        {
            const int PowerParamId = 1003;
            var basic = new DBBlock { Id = BasicBlockId, BlockType = 0 };
            basic.Params.Add(MakeParam(PowerParamId, "Power", DataUnitType.Float, "0"));
            var template = new TemplateBase { Name = "Floats" };
            template.ParamStores.Add(MakeStore(201, basic, out _));
            var good = new ParamInformation { Id = PowerParamId, Value = "200000.0" };
            var bad = new ParamInformation { Id = PowerParamId, Value = "300000.0" };
            var group = new ParamGroupInformation();
            group.ParamsData.Add(good);
            group.ParamsData.Add(bad);
            var page = new ParamPageInformation();
            page.GroupData.Add(group);
            var data = new FileBusinessData();
            data.ParamPagesData.Add(page);

            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                DataValidationServer.Instance.ValidationData(data, template);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }

            Assert.Empty(good.ValidationResult.ValidationErrors);
            Assert.Contains(DataValidationResultType.OutRange, bad.ValidationResult.ValidationErrors);
        }

        /// <summary>
        /// The trunking home channels (2115, 2116) are offered the channels of the fixed control
        /// channel list (block 555, channel number 333); a channel listed twice is offered once,
        /// and each home channel is not offered the other's channel.
        /// </summary>
        [Fact]
        public void Validation_OffersAChannelListedTwiceOnceToTheHomeChannels()
        {
            var basic = new DBBlock { Id = BasicBlockId, BlockType = 0 };
            basic.Params.Add(MakeParam(2115, "Home Channel 1", DataUnitType.Short, "0"));
            basic.Params.Add(MakeParam(2116, "Home Channel 2", DataUnitType.Short, "0"));
            var template = new TemplateBase { Name = "Trunking" };
            template.ParamStores.Add(MakeStore(201, basic, out _));
            var group = new ParamGroupInformation();
            group.ParamsData.Add(new ParamInformation { Id = 2115, Value = "5" });
            group.ParamsData.Add(new ParamInformation { Id = 2116, Value = "6" });
            var page = new ParamPageInformation();
            page.GroupData.Add(group);
            var list = new TableInformation { BlockId = 555, Name = "Fixed TSCC List" };
            foreach (var channel in new[] { "5", "5", "6" })
            {
                var row = new ParamGroupInformation();
                row.ParamsData.Add(new ParamInformation { Id = 333, Value = channel });
                list.TableData.Add(row);
            }
            var data = new FileBusinessData();
            data.ParamPagesData.Add(page);
            data.TablesData.Add(list);

            DataValidationServer.Instance.ValidationData(data, template);

            var channel1 = template.GetParamBase(2115, false).CollectionRange.Values.Values;
            var channel2 = template.GetParamBase(2116, false).CollectionRange.Values.Values;
            Assert.Equal(1, channel1.Count(x => x == "5"));
            Assert.DoesNotContain("6", channel1);
            Assert.Equal(1, channel2.Count(x => x == "6"));
            Assert.DoesNotContain("5", channel2);
        }

        /// <summary>
        /// Runs one of 028's internal block validators, with a rule object standing in for the
        /// configured table rule that it needs to run at all.
        /// </summary>
        private static void RunSourceValidation(string name, FileBusinessData data)
        {
            var type = typeof(DataValidationServer).Assembly.GetType("WELRITO.DataValidationService." + name);
            type.GetMethod("ValidationDataSource").Invoke(Activator.CreateInstance(type, true), new object[] { data, null, new object() });
        }

        /// <summary>
        /// A vote scan list row (block 619, alias -7) naming no analog channel (block 4, alias 77)
        /// is flagged; once its alias is corrected to a channel, the next run clears the flag.
        /// </summary>
        [Fact]
        public void Validation_ClearsAScanListFlagOnceTheRowNamesAChannel()
        {
            var channel = new ParamGroupInformation();
            channel.ParamsData.Add(new ParamInformation { Id = 77, Value = "Analog 1" });
            var channels = new TableInformation { BlockId = 4 };
            channels.TableData.Add(channel);
            var alias = new ParamInformation { Id = -7, Value = "Analog 2" };
            var row = new ParamGroupInformation();
            row.ParamsData.Add(alias);
            var scanType = new ParamGroupInformation();
            scanType.ParamsData.Add(new ParamInformation { Id = 1186, Value = "Vote" });
            var scanList = new TableInformation();
            scanList.AttachParams.Add(scanType);
            scanList.TableData.Add(row);
            var scanLists = new Table2DInformation { BlockId = 619 };
            scanLists.TablesData.Add(scanList);
            var data = new FileBusinessData();
            data.TablesData.Add(channels);
            data.Table2DsData.Add(scanLists);

            RunSourceValidation("ScanListSourceValidation", data);
            Assert.Contains(row.ValidationItems, x => x.Result == DataValidationResultType.NotFindSourceData);

            alias.Value = "Analog 1";
            RunSourceValidation("ScanListSourceValidation", data);
            Assert.Empty(row.ValidationItems);
        }

        /// <summary>
        /// The same for a prior digital channel scan list row (block 869, alias -100) naming no
        /// digital channel (block 1, alias 1).
        /// </summary>
        [Fact]
        public void Validation_ClearsAPriorScanListFlagOnceTheRowNamesAChannel()
        {
            var channel = new ParamGroupInformation();
            channel.ParamsData.Add(new ParamInformation { Id = 1, Value = "Digital 1" });
            var channels = new TableInformation { BlockId = 1 };
            channels.TableData.Add(channel);
            var alias = new ParamInformation { Id = -100, Value = "Digital 2" };
            var row = new ParamGroupInformation();
            row.ParamsData.Add(alias);
            var scanList = new TableInformation();
            scanList.TableData.Add(row);
            var scanLists = new Table2DInformation { BlockId = 869 };
            scanLists.TablesData.Add(scanList);
            var data = new FileBusinessData();
            data.TablesData.Add(channels);
            data.Table2DsData.Add(scanLists);

            RunSourceValidation("PriorDigitalChannelScanListSourceValidation", data);
            Assert.Contains(row.ValidationItems, x => x.Result == DataValidationResultType.ValueWrong);

            alias.Value = "Digital 1";
            RunSourceValidation("PriorDigitalChannelScanListSourceValidation", data);
            Assert.Empty(row.ValidationItems);
        }
        /// <summary>
        /// The import's data check (037) with the test's rules file (static constructor): the
        /// conventional parameter rule (1001) takes parameter 1001 (here the template's Volume) as
        /// the dial rule type; an imported value the template's parameter refuses fails the check.
        /// </summary>
        [Fact]
        public void DataCheck_RuleRefusesAnImportedRuleTypeOutOfRange()
        {
            var group = new Imported.ParamGroupInformation();
            group.ParamsData.Add(new Imported.ParamInformation { Id = VolumeParamId, Value = "300" });
            var data = new Imported.FileContentData();
            data.ParamGroupsData.Add(group);

            var result = DataCheckService.Instance.ApplyDataCheckRules(MakeTemplate(), data);

            Assert.False(result.IsSuccess);
            Assert.False(result.IsValidRuleType);
            Assert.Equal("RuleTypeError", result.ErrorMessage);
            Assert.False(DataCheckService.Instance.ApplyTemplateCheckRules(MakeTemplate(), result));
        }

        /// <summary>
        /// An import that holds the radio ID but not the rule type passes rule 1001, and the import
        /// rule 5001 then writes the checked value into the template. (An accepted rule type is read
        /// back through ParamBase.UiValue, which needs WPF: see README, 040.)
        /// </summary>
        [Fact]
        public void DataCheck_ImportRuleWritesTheCheckedRadioIdIntoTheTemplate()
        {
            var group = new Imported.ParamGroupInformation();
            group.ParamsData.Add(new Imported.ParamInformation { Id = RadioIdParamId, Value = "7" });
            var data = new Imported.FileContentData();
            data.ParamGroupsData.Add(group);
            var template = MakeTemplate();

            var result = DataCheckService.Instance.ApplyDataCheckRules(template, data);
            Assert.True(result.IsSuccess);
            Assert.Equal("1", template.GetParamBase(RadioIdParamId).Value);
            Assert.True(DataCheckService.Instance.ApplyTemplateCheckRules(template, result));
            Assert.Equal("7", template.GetParamBase(RadioIdParamId).Value);
        }

        private class FolderRule : FolderCheckRuleBase
        {
            public void SetDefaultGroupIndex(Table2DInfo folders, ParamBase folderIndex, ParamBase groupIndex, string imported) =>
                SetDefaultGroupIndexParam(CallIdParamId, folders, new WELRITO.Config.CheckParam { ParamId = groupIndex.Id }, new[] { folderIndex },
                    new Imported.ParamInformation { Id = groupIndex.Id, Value = imported }, groupIndex, new System.Collections.Generic.Dictionary<string, string>(),
                    new WELRITO.Config.CheckParam { ParamId = folderIndex.Id });
        }

        /// <summary>
        /// The folder rules' default group index (037 FolderCheckRuleBase): a selected folder of -1
        /// (none) offers no group, and a group index without a "-1" choice takes none.
        /// </summary>
        [Fact]
        public void DataCheck_NoSelectedFolderOffersTheDefaultGroupNoGroup()
        {
            var folders = new Table2DInfo(TableBlockId, "Folders");
            folders.Tables.Add(new WELRITO.DataCheck.TableInfo(TableBlockId, "Folder 1"));
            var folderIndex = new ParamBase(MakeParam(VolumeParamId, "Selected Folder", DataUnitType.Char, "0")) { Value = "-1" };
            var groupIndex = new ParamBase(MakeParam(RadioIdParamId, "Default Group", DataUnitType.Char, "0"));
            groupIndex.SetRange(new System.Collections.Generic.Dictionary<string, string> { { "0", "Group 1" } }, false);

            new FolderRule().SetDefaultGroupIndex(folders, folderIndex, groupIndex, "0");

            Assert.Empty(groupIndex.CollectionRange.Values);
        }

        /// <summary>
        /// A .tpl is unpacked into a temporary folder: an entry that would land outside it stops
        /// the unpacking before anything is written.
        /// </summary>
        [Fact]
        public void Tpl_WithAnEntryOutsideTheFolderIsNotUnpacked()
        {
            var folder = Path.Combine(Path.GetTempPath(), "tpl-" + Guid.NewGuid().ToString("N"));
            var path = folder + ".tpl";
            using (var zip = new Ionic.Zip.ZipFile())
            {
                zip.AddEntry("tpHeader.data", "<TemplateBase />");
                zip.AddEntry("../outside.data", "x");
                zip.Save(path);
            }

            Assert.False(ZipFileHelper.UnZipFile(path, Path.Combine(folder, "in")));
            Assert.False(File.Exists(Path.Combine(folder, "in", "tpHeader.data")));
            Assert.False(File.Exists(Path.Combine(folder, "outside.data")));
        }

        /// <summary>
        /// A range whose lower bound is negative holds the values between its bounds and no value
        /// far above them.
        /// </summary>
        [Fact]
        public void RangeCheck_WithANegativeLowerBoundRefusesAValueAboveIt()
        {
            var param = new DBParam();
            param.RangeCns.Add(new DbDefaultRangeValue { RangeValue = "RAM:[-20,100],UI:[-20,100],Step:1" });

            Assert.True(DBService.Services.CheckParamServices.CheckParamHelper.IsInRange("50", param));
            Assert.False(DBService.Services.CheckParamServices.CheckParamHelper.IsInRange("500", param));
        }
    }
}
