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
using BlockType = DBService.Common.EnumsDefine.BlockType;

namespace WELRITO.Tests
{
    // The rule plug is found the way the program finds it: 054's assembly in the plug folder,
    // composed by LinkRulePlugManager (MEF), initialised as LinkRuleStarter does, the configs
    // loaded and the rules reloaded as 059's PlugHelper does; ComplexLinkService then runs the
    // rules of the relations in ParamTemplate.config. The plug folder and the configs are
    // process-wide (the first caller of PlugCollector fixes its folder), so each case runs in an
    // application domain of its own.
    public class ComplexRuleTests
    {
        internal const int BasicBlockId = 100, TriggerParamId = 1001, TargetParamId = 1002, TableBlockId = 200;

        // Loading a template (no change) runs 054's TableCanMoveRule (link type 6), which makes the
        // relation's passive table movable; a value change of its trigger parameter does not.
        [Fact]
        public void TableCanMoveRuleMarksThePassiveTableMovableOnTemplateLoadOnly()
        {
            Assert.Equal("False False True", RunInOwnDomain(TableCanMoveCase));
        }

        // A value change of the initiative parameter of a link type 9000 relation runs 054's
        // SimpleRuleBase, which applies the trigger of ParamBaseTriggers.Config whose condition
        // the new value meets: its setter disables the target parameter. (A setter of Value goes
        // through 013's UI value format, a WPF type, which does not load under Mono.)
        [Fact]
        public void SimpleRuleSetsTheTargetWhenTheTriggerConditionHolds()
        {
            Assert.Equal("True False", RunInOwnDomain(SimpleRuleCase));
        }

        // UpdateTable2dRelateRule (link type 2029): deleting the sub-tables of a 2D table removes
        // the rows of the linked table that point at them, and, as for a single delete, a table
        // left below its minimum row count gets default rows back.
        [Fact]
        public void Table2dRelateRuleRefillsTheLinkedTableAfterABatchTableDelete()
        {
            Assert.Equal("1", RunInOwnDomain(BatchTableDeleteCase));
        }

        internal static string RunInOwnDomain(CrossAppDomainDelegate testCase)
        {
            var domain = AppDomain.CreateDomain("ComplexRuleTests", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(testCase);
                return (string)domain.GetData("result");
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        private static void TableCanMoveCase()
        {
            LoadRulePlug("<ComplexLink LinkType=\"6\"><InitiativeParamCollection><InitiativeParam BlockId=\"100\" ParamId=\"1001\" Index=\"0\" /></InitiativeParamCollection>" +
                "<PassivityBlockCollection><PassivityBlock BlockId=\"200\" Index=\"0\" /></PassivityBlockCollection></ComplexLink>", null);

            var template = NewTemplate();
            TableParam table = BlockDataFactory.Instance.FindBlockData(TableBlockId, template).Table;
            bool before = table.CanMove;
            ComplexLinkService.Instance.TryAppliedLink(template, new ValueChangedArgs(template.GetParamBase(TriggerParamId), "1"));
            bool afterValueChange = table.CanMove;
            ComplexLinkService.Instance.TryAppliedLink(template);
            AppDomain.CurrentDomain.SetData("result", before + " " + afterValueChange + " " + table.CanMove);
        }

        private static void SimpleRuleCase()
        {
            LoadRulePlug("<ComplexLink LinkType=\"9000\"><InitiativeParamCollection><InitiativeParam BlockId=\"100\" ParamId=\"1001\" Index=\"0\" /></InitiativeParamCollection></ComplexLink>",
                "<SimpleRules><ParamBaseTriggers><ParamBaseTrigger TriggerID=\"1\"><Conditions><Condition ParamId=\"1001\" Property=\"Value\" RuleType=\"0\" Value=\"1\" /></Conditions>" +
                "<ParamBaseSetters><ParamBaseSetter ParamId=\"1002\" Property=\"Enable\" SetterRuleType=\"0\" Value=\"false\" /></ParamBaseSetters></ParamBaseTrigger></ParamBaseTriggers></SimpleRules>");

            var template = NewTemplate();
            ParamBase trigger = template.GetParamBase(TriggerParamId), target = template.GetParamBase(TargetParamId);
            trigger.Value = "2";
            ComplexLinkService.Instance.TryAppliedLink(template, new ValueChangedArgs(trigger, "0"));
            bool enabledAfterOtherValue = target.Enable;
            trigger.Value = "1";
            ComplexLinkService.Instance.TryAppliedLink(template, new ValueChangedArgs(trigger, "2"));
            AppDomain.CurrentDomain.SetData("result", enabledAfterOtherValue + " " + target.Enable);
        }

        private static void BatchTableDeleteCase()
        {
            LoadRulePlug("<ComplexLink LinkType=\"2029\"><InitiativeParamCollection><InitiativeParam BlockId=\"300\" ParamId=\"3001\" Index=\"0\" /></InitiativeParamCollection>" +
                "<PassivityBlockCollection><PassivityBlock BlockId=\"200\" ParamId=\"2001\" Index=\"0\" /></PassivityBlockCollection></ComplexLink>", null);
            var template = NewTemplate();
            TableParam table = BlockDataFactory.Instance.FindBlockData(TableBlockId, template).Table;
            table.MinRowCount = 1;
            foreach (string subTable in new[] { "0", "1" })
            {
                table.AddDefaultRow().GetParamByParamId(2001).Value = subTable;
            }
            ComplexLinkService.Instance.TryAppliedLink(template, new BatchDeleteTableArgs(new List<int> { 0, 1 }, new List<TableParam>(), new Table2dParam(300, 4, 4, 0, 0, 0)));
            AppDomain.CurrentDomain.SetData("result", table.RowParams.Count.ToString());
        }

        internal static void LoadRulePlug(string complexLinks, string simpleRules)
        {
            string dir = Path.Combine(Path.GetTempPath(), "welrito-rules-" + Guid.NewGuid().ToString("N"));
            string plugDir = Path.Combine(dir, "plug");
            Directory.CreateDirectory(plugDir);
            File.Copy(typeof(LinkRuleBasePlug).Assembly.Location, Path.Combine(plugDir, "WELRITO.ComplexRule.dll"));
            File.WriteAllText(Path.Combine(dir, "ParamTemplate.config"),
                "<ParamTemplateConfig><ComplexLinkCollection>" + complexLinks + "</ComplexLinkCollection></ParamTemplateConfig>");
            File.WriteAllText(Path.Combine(dir, "ParamBaseTriggers.Config"), simpleRules ?? "<SimpleRules />");

            PlugCollector.PlugsDirectory = plugDir;
            LinkRulePlugManager.Instance.RulePlugs.ForEach(x => x.Init(null));
            SerializeConfig.SerializeConfigDirectory = dir;
            SimpleRuleConfig.SerializeConfigDirectory = dir;
            SerializeConfig.Instance.ReLoadConfig();
            SimpleRuleConfig.Instance.ReLoadConfig();
            ComplexLinkService.Instance.ReloadComplexRules();
        }

        // A template of two parameter stores, as a product gives them: one holding a basic block
        // with the trigger and target parameters, one holding a one-dimensional table block.
        internal static TemplateBase NewTemplate()
        {
            var basic = new DBBlock { Id = BasicBlockId, BlockType = (int)BlockType.Basic };
            basic.Params.Add(new DBParam { Id = TriggerParamId, DefaultValueCn = "0", DefaultValueEn = "0" });
            basic.Params.Add(new DBParam { Id = TargetParamId, DefaultValueCn = "0", DefaultValueEn = "0" });
            var table = new DBBlock { Id = TableBlockId, BlockType = (int)BlockType.OneDimen, XLength = 4 };
            table.Params.Add(new DBParam { Id = 2001, DefaultValueCn = "0", DefaultValueEn = "0" });
            return new TemplateBase { ModelNumber = "M1000000", ParamStores = new List<ParamStore> { NewStore(1, basic), NewStore(2, table) } };
        }

        private static ParamStore NewStore(int fileId, DBBlock block)
        {
            var file = new DBFile { Id = fileId };
            file.Blocks.Add(block);
            var store = new ParamStore();
            store.ProductFiles.Add(new ProductFile(file));
            return store;
        }
    }
}
