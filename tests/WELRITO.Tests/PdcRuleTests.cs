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
    // 060's PDCLinkRulePlug, found as the program finds its rule plugs: its assembly in the plug
    // folder, composed by LinkRulePlugManager (MEF), initialised as LinkRuleStarter does; its
    // rules then run through ComplexLinkService. The plug folder is process-wide, so the case runs
    // in an application domain of its own.
    public class PdcRuleTests
    {
        // A row edit of an analog channel alias that a digital channel already holds runs 060's
        // ADAliasNotSameRule (link type 9001), which marks the alias as a duplicate.
        [Fact]
        public void AliasHeldByTheOtherChannelTableIsMarkedOnRowEdit()
        {
            var domain = AppDomain.CreateDomain("PdcRuleTests", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(AliasCase);
                Assert.Equal(ErrorTypeEnum.Succeed + " " + ErrorTypeEnum.Exist, domain.GetData("result"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        private static void AliasCase()
        {
            string dir = Path.Combine(Path.GetTempPath(), "welrito-pdc-" + Guid.NewGuid().ToString("N"));
            string plugDir = Path.Combine(dir, "plug");
            Directory.CreateDirectory(plugDir);
            File.Copy(typeof(PDCLinkRulePlug).Assembly.Location, Path.Combine(plugDir, "WELRITO.ComplexRuleLinkRule.dll"));
            File.WriteAllText(Path.Combine(dir, "ParamTemplate.config"),
                "<ParamTemplateConfig><ComplexLinkCollection><ComplexLink LinkType=\"9001\"><InitiativeParamCollection>" +
                "<InitiativeParam BlockId=\"200\" ParamId=\"2001\" Index=\"0\" /><InitiativeParam BlockId=\"300\" ParamId=\"3001\" Index=\"1\" /></InitiativeParamCollection>" +
                "<PassivityParamCollection><PassivityParam BlockId=\"200\" ParamId=\"2001\" Index=\"0\" /></PassivityParamCollection></ComplexLink></ComplexLinkCollection></ParamTemplateConfig>");

            PlugCollector.PlugsDirectory = plugDir;
            LinkRulePlugManager.Instance.RulePlugs.ForEach(x => x.Init(null));
            SerializeConfig.SerializeConfigDirectory = dir;
            SerializeConfig.Instance.ReLoadConfig();
            ComplexLinkService.Instance.ReloadComplexRules();

            var template = new TemplateBase { ModelNumber = "M1000000", ParamStores = new List<ParamStore> { NewStore(1, NewTable(200, 2001)), NewStore(2, NewTable(300, 3001)) } };
            TableParam analog = BlockDataFactory.Instance.FindBlockData(200, template).Table;
            BlockDataFactory.Instance.FindBlockData(300, template).Table.AddDefaultRow();
            RowItemParam row = analog.AddDefaultRow();
            ParamBase alias = row.GetParamByParamId(2001);
            string before = alias.ValidationResult.ErrorType.ToString();
            ComplexLinkService.Instance.TryAppliedLink(template, new RowValueChangedArgs(row, 2001, "CH2", analog));
            AppDomain.CurrentDomain.SetData("result", before + " " + alias.ValidationResult.ErrorType);
        }

        // A one-dimensional channel table whose rows are added with the alias "CH1".
        private static DBBlock NewTable(int blockId, int paramId)
        {
            var table = new DBBlock { Id = blockId, BlockType = (int)BlockType.OneDimen, XLength = 2 };
            table.Params.Add(new DBParam { Id = paramId, DefaultValueCn = "CH1", DefaultValueEn = "CH1" });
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
    }
}
