using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DBService.DBData;
using WELRITO.ComplexRule;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.ProductDataService;
using WELRITO.DataManager;
using WELRITO.PlugFrame;
using Xunit;
using BlockType = DBService.Common.EnumsDefine.BlockType;

namespace WELRITO.Tests
{
    public class ComplexRuleTests
    {
        private const int BasicBlockId = 100, TriggerParamId = 1001, TableBlockId = 200;

        // The rule plug is found the way the program finds it: 054's assembly in the plug folder,
        // composed by LinkRulePlugManager (MEF), initialised as LinkRuleStarter does, the link
        // config loaded and the rules reloaded as 059's PlugHelper does. Loading a template
        // (TryAppliedLink with no change) then runs 054's TableCanMoveRule (link type 6) on the
        // relation of ParamTemplate.config, which makes the relation's passive table movable; a
        // value change of its trigger parameter does not. The plug folder is process-wide (the
        // first caller of PlugCollector fixes it), so this runs in an application domain of its own.
        [Fact]
        public void TableCanMoveRuleRunsThroughTheServiceOnTemplateLoadOnly()
        {
            var domain = AppDomain.CreateDomain("ComplexRuleTests", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(ApplyTableCanMoveRule);
                Assert.Equal("False False True", domain.GetData("result"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        private static void ApplyTableCanMoveRule()
        {
            string dir = Path.Combine(Path.GetTempPath(), "welrito-rules-" + Guid.NewGuid().ToString("N"));
            string plugDir = Path.Combine(dir, "plug");
            Directory.CreateDirectory(plugDir);
            File.Copy(typeof(LinkRuleBasePlug).Assembly.Location, Path.Combine(plugDir, "WELRITO.ComplexRule.dll"));
            File.WriteAllText(Path.Combine(dir, "ParamTemplate.config"),
                "<ParamTemplateConfig><ComplexLinkCollection>" +
                "<ComplexLink LinkType=\"6\"><InitiativeParamCollection><InitiativeParam BlockId=\"100\" ParamId=\"1001\" Index=\"0\" /></InitiativeParamCollection>" +
                "<PassivityBlockCollection><PassivityBlock BlockId=\"200\" Index=\"0\" /></PassivityBlockCollection></ComplexLink>" +
                "</ComplexLinkCollection></ParamTemplateConfig>");

            PlugCollector.PlugsDirectory = plugDir;
            LinkRulePlugManager.Instance.RulePlugs.ForEach(x => x.Init(null));
            SerializeConfig.SerializeConfigDirectory = dir;
            SerializeConfig.Instance.ReLoadConfig();
            ComplexLinkService.Instance.ReloadComplexRules();

            var template = NewTemplate();
            TableParam table = BlockDataFactory.Instance.FindBlockData(TableBlockId, template).Table;
            bool before = table.CanMove;
            ParamBase trigger = template.GetParamBase(TriggerParamId);
            ComplexLinkService.Instance.TryAppliedLink(template, new CommonBase.BaseDefine.ValueChangedArgs(trigger, "1"));
            bool afterValueChange = table.CanMove;
            ComplexLinkService.Instance.TryAppliedLink(template);
            AppDomain.CurrentDomain.SetData("result", before + " " + afterValueChange + " " + table.CanMove);
        }

        // A template of two parameter stores, as a product gives them: one holding a basic block
        // with the trigger parameter, one holding a one-dimensional table block.
        private static TemplateBase NewTemplate()
        {
            var basic = new DBBlock { Id = BasicBlockId, BlockType = (int)BlockType.Basic };
            basic.Params.Add(new DBParam { Id = TriggerParamId, DefaultValueCn = "0", DefaultValueEn = "0" });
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
