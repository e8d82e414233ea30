using System;
using System.Collections.Generic;
using System.IO;
using CommonBase.BaseDefine;
using DBService.DBData;
using WELRITO.ComplexRule;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.Data.ProductDataService;
using WELRITO.DataManager;
using WELRITO.PlugFrame;
using Xunit;
using static WELRITO.Tests.ComplexRuleTests;
using BlockType = DBService.Common.EnumsDefine.BlockType;

namespace WELRITO.Tests
{
    // 060's PDCLinkRulePlug, found as the program finds its rule plugs: its assembly in the plug
    // folder, composed by LinkRulePlugManager (MEF), initialised as LinkRuleStarter does; its
    // rules then run through ComplexLinkService. The plug folder is process-wide, so the case runs
    // in an application domain of its own.
    public class PdcRuleTests
    {
        // A row edit of an analog channel alias that a digital channel already holds runs 060's
        // ADAliasNotSameRule (link type 9001), which marks the alias in error.
        [Fact]
        public void AliasHeldByTheOtherChannelTableIsMarkedOnRowEdit()
        {
            Assert.Equal(ErrorTypeEnum.Succeed + " " + ErrorTypeEnum.Error, RunInOwnDomain(AliasCase));
        }

        // A row edit that turns TDMA on runs 060's TDMAColorCodeTXTimeoutRule (9022): colour code 15
        // is pulled down to 14, the TX timeout to 12, and the timeout takes the range-or-minus UI.
        [Fact]
        public void TdmaRowEditNarrowsColourCodeAndTimeout()
        {
            Assert.Equal("14 12 " + ParamUiType.RangeOrMinus, RunInOwnDomain(TdmaCase));
        }

        // A receive-list row edit to an all-call type runs 060's ContactChangeRule (9012): the contact
        // ID becomes the all-call ID, locked, with the none-or-all UI.
        [Fact]
        public void AllCallTypeLocksTheContactId()
        {
            Assert.Equal("16777215 False " + ParamUiType.NoneOrAll, RunInOwnDomain(AllCallCase));
        }

        // The plug folder with 060's assembly and a ParamTemplate.config of the given relations, loaded
        // as LinkRuleStarter and the template load do.
        private static void LoadPdcPlug(string complexLinks)
        {
            string dir = Path.Combine(Path.GetTempPath(), "welrito-pdc-" + Guid.NewGuid().ToString("N"));
            string plugDir = Path.Combine(dir, "plug");
            Directory.CreateDirectory(plugDir);
            File.Copy(typeof(PDCLinkRulePlug).Assembly.Location, Path.Combine(plugDir, "WELRITO.ComplexRuleLinkRule.dll"));
            File.WriteAllText(Path.Combine(dir, "ParamTemplate.config"),
                "<ParamTemplateConfig><ComplexLinkCollection>" + complexLinks + "</ComplexLinkCollection></ParamTemplateConfig>");
            PlugCollector.PlugsDirectory = plugDir;
            LinkRulePlugManager.Instance.RulePlugs.ForEach(x => x.Init(null));
            SerializeConfig.SerializeConfigDirectory = dir;
            SerializeConfig.Instance.ReLoadConfig();
            ComplexLinkService.Instance.ReloadComplexRules();
        }

        private static void TdmaCase()
        {
            LoadPdcPlug("<ComplexLink LinkType=\"9022\"><InitiativeParamCollection><InitiativeParam BlockId=\"400\" ParamId=\"4001\" Index=\"0\" /></InitiativeParamCollection>" +
                "<PassivityParamCollection><PassivityParam BlockId=\"400\" ParamId=\"4002\" Index=\"0\" /><PassivityParam BlockId=\"400\" ParamId=\"4003\" Index=\"1\" /></PassivityParamCollection></ComplexLink>");
            var template = new TemplateBase { ModelNumber = "M1000000", ParamStores = new List<ParamStore> { NewStore(1, NewTable(400, 4001, "0", 4002, "15", 4003, "50")) } };
            TableParam channels = BlockDataFactory.Instance.FindBlockData(400, template).Table;
            RowItemParam row = channels.AddDefaultRow();
            row.GetParamByParamId(4001).Value = "1";
            ComplexLinkService.Instance.TryAppliedLink(template, new RowValueChangedArgs(row, 4001, "1", channels));
            ParamBase timeout = row.GetParamByParamId(4003);
            AppDomain.CurrentDomain.SetData("result", row.GetParamByParamId(4002).Value + " " + timeout.Value + " " + timeout.UiType);
        }

        private static void AllCallCase()
        {
            LoadPdcPlug("<ComplexLink LinkType=\"9012\"><InitiativeParamCollection><InitiativeParam BlockId=\"500\" ParamId=\"5001\" Index=\"0\" /></InitiativeParamCollection>" +
                "<PassivityParamCollection><PassivityParam BlockId=\"500\" ParamId=\"5002\" Index=\"0\" /></PassivityParamCollection></ComplexLink>");
            var template = new TemplateBase { ModelNumber = "M1000000", ParamStores = new List<ParamStore> { NewStore(1, NewTable(500, 5001, "1", 5002, "100")) } };
            TableParam rxList = BlockDataFactory.Instance.FindBlockData(500, template).Table;
            RowItemParam row = rxList.AddDefaultRow();
            row.GetParamByParamId(5001).Value = "2";
            ComplexLinkService.Instance.TryAppliedLink(template, new RowValueChangedArgs(row, 5001, "2", rxList));
            ParamBase contactId = row.GetParamByParamId(5002);
            AppDomain.CurrentDomain.SetData("result", contactId.Value + " " + contactId.Enable + " " + contactId.UiType);
        }

        private static void AliasCase()
        {
            LoadPdcPlug("<ComplexLink LinkType=\"9001\"><InitiativeParamCollection>" +
                "<InitiativeParam BlockId=\"200\" ParamId=\"2001\" Index=\"0\" /><InitiativeParam BlockId=\"300\" ParamId=\"3001\" Index=\"1\" /></InitiativeParamCollection>" +
                "<PassivityParamCollection><PassivityParam BlockId=\"200\" ParamId=\"2001\" Index=\"0\" /></PassivityParamCollection></ComplexLink>");

            var template = new TemplateBase { ModelNumber = "M1000000", ParamStores = new List<ParamStore> { NewStore(1, NewTable(200, 2001, "CH1")), NewStore(2, NewTable(300, 3001, "CH1")) } };
            TableParam analog = BlockDataFactory.Instance.FindBlockData(200, template).Table;
            BlockDataFactory.Instance.FindBlockData(300, template).Table.AddDefaultRow();
            RowItemParam row = analog.AddDefaultRow();
            ParamBase alias = row.GetParamByParamId(2001);
            string before = alias.ValidationResult.ErrorType.ToString();
            ComplexLinkService.Instance.TryAppliedLink(template, new RowValueChangedArgs(row, 2001, "CH2", analog));
            AppDomain.CurrentDomain.SetData("result", before + " " + alias.ValidationResult.ErrorType);
        }

        // A one-dimensional table whose rows are added with the given defaults (parameter id, value, ...).
        private static DBBlock NewTable(int blockId, params object[] paramDefaults)
        {
            var table = new DBBlock { Id = blockId, BlockType = (int)BlockType.OneDimen, XLength = 2 };
            for (int i = 0; i < paramDefaults.Length; i += 2)
            {
                table.Params.Add(new DBParam { Id = (int)paramDefaults[i], DefaultValueCn = (string)paramDefaults[i + 1], DefaultValueEn = (string)paramDefaults[i + 1] });
            }
            return table;
        }

        private static ParamStore NewStore(int fileId, DBBlock block)
        {
            var file = new DBFile { Id = fileId };
            file.Blocks.Add(block);
            var store = new ParamStore();
            store.ProductFiles.Add(new ProductFile(file));
            return store;
        }

        // A row deleted from a scan list whose priority channel holds the selected-channel value
        // (int.MaxValue, setting "1") runs 060's PriorityChSetingRule (9003): the setting stays "1".
        [Fact]
        public void DeletingAScanListRowKeepsTheSelectedChannelPrioritySetting()
        {
            Assert.Equal("1", RunInOwnDomain(PrioritySelectedChannelCase));
        }

        private static void PrioritySelectedChannelCase()
        {
            LoadPdcPlug("<ComplexLink LinkType=\"9003\"><InitiativeParamCollection><InitiativeParam BlockId=\"102\" ParamId=\"6002\" Index=\"0\" /><InitiativeParam BlockId=\"102\" ParamId=\"6004\" Index=\"1\" /></InitiativeParamCollection>" +
                "<PassivityParamCollection><PassivityParam BlockId=\"102\" ParamId=\"6003\" Index=\"0\" /><PassivityParam BlockId=\"102\" ParamId=\"6005\" Index=\"1\" /></PassivityParamCollection></ComplexLink>");
            // A two-dimensional table is built with its one-dimensional partner, which the database names (DBServiceTests' 101 and 102).
            WELRITO.DataBaseService.DataBaseAdapter.SetDataBasePath(DBServiceTests.MakeDatabase("V4.0.00.000"));
            WELRITO.DataBaseService.DataBaseAdapter.Instance.Load();
            DBBlock block = NewTable(102, 6001, "1");
            block.BlockType = (int)BlockType.TwoDimen;
            var template = new TemplateBase { ModelNumber = "M1000000", ParamStores = new List<ParamStore> { NewStore(1, block) } };
            Table2dParam scanLists = BlockDataFactory.Instance.FindBlockData(102, template).Table2D;
            var scanList = new TableParam(102, 4, 0, 0) { DataTemplate = scanLists.DataTemplate };
            foreach (string[] attached in new[] { new[] { "6002", int.MaxValue.ToString() }, new[] { "6003", "1" }, new[] { "6004", "0" }, new[] { "6005", "0" } })
            {
                scanList.AttachedData.Add(new ParamBase(new DBParam { Id = int.Parse(attached[0]), DefaultValueCn = attached[1], DefaultValueEn = attached[1] }));
            }
            scanLists.TableParams.Add(scanList);
            RowItemParam row = scanList.AddDefaultRow();
            scanList.AddDefaultRow();
            ComplexLinkService.Instance.TryAppliedLink(template, new DeleteRowArgs(0, row, scanList));
            AppDomain.CurrentDomain.SetData("result", scanList.AttachedData[1].Value);
        }
    }
}
