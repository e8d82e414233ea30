/*
 * Keeps the initiative parameter at relation index 0 from taking a value already used in one
 * column of a table block. The rule only acts when the passivity parameter at index 0 is "1". It
 * then collects the value of the index-1 parameter from every table row of that entry's block. On
 * a clash it raises a localized warning through OnMessageHandler and replaces the value according
 * to the passivity parameter at index 2. It returns the initiative collection, or null when any
 * input, block or parameter is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using CommonBase.BaseDefine;
using DotNet.Language;

namespace WELRITO.ComplexRule
{
    public class EmergencyNumberRule : ComlpexRuleBase
    {

        public override int GetLinkType()
        {
            return 3010;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.TdRadio;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args,
            TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }
            var pps = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(e => e.Index == 0).ParamId);
            if (pps == null || pps.Value != "1")
            {
                return null;
            }

            var block = BlockDataFactory.Instance.FindBlockData(relation.PassivityParamCollection.FirstOrDefault(e => e.Index == 1).BlockId,
                template);
            if (block == null || block.Table == null || block.Table.RowParams == null)
            {
                return null;
            }

            // Select is lazy, so each later Count and Contains call walks the table rows again.
            var groupIdlist = block.Table.RowParams.ToList().Select(x => x.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(e => e.Index == 1).ParamId).Value);
            if (groupIdlist == null || groupIdlist.Count() <= 0)
            {
                return null;
            }
            var initpps = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).ParamId);
            if (initpps == null)
            {
                return null;
            }
            // The flag is cleared whenever the initiative parameter is found, even when its value
            // causes no clash.
            initpps.HadDefaultValue = false;
            if (groupIdlist.Contains(initpps.Value))
            {
                var args2 = new MessageEventArgs(LanguagePackage.FindKey("GroupIdCannotEdit"), MessageTypeEnum.Warning);
                OnMessageHandler(args2);
                var typepps = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(e => e.Index == 2).ParamId);
                if (typepps != null)
                {
                    if (typepps.Value == "0")
                    {
                        // Example: if the list holds "1048577" and "1048578", the loop stops at
                        // 1048579 and that becomes the new value.
                        var start = 1048577;
                        var flag = true;
                        while (flag)
                        {
                            if (groupIdlist.Contains(start.ToString()))
                            {
                                start++;
                                continue;
                            }
                            flag = false;
                        }
                        initpps.Value = start.ToString();
                    }
                    else if (typepps.Value == "1")
                    {
                        // A type of "1" assigns this fixed string directly; any other type leaves
                        // the clashing value in place after the warning.
                        initpps.Value = "0000001";
                    }
                }
            }
            return initiativeParamBases;
        }
    }
}
