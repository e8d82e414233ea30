/*
 * Builds the option lists for tone alias params from a table block. Keys 0 and 1 are None and
 * Default, and each table row that holds both initiative params adds a key equal to its row
 * position plus 2, with the index 0 param's value as the text. One list takes only rows whose
 * index 1 param's UiValue is not "0", and the other takes every such row. The passivity param at
 * relation index 2 gets the filtered list and every other passivity param gets the full one; each
 * keeps its value when that value is a key and is reset to 1 otherwise.
 */
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.SingleRule
{
    public class SelfdefinedToneAliasRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 4235;
        }
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Lorbeno;
        }

        protected override System.Collections.Generic.ICollection<ParamBase> AppliedPassivityParamRule(System.Collections.Generic.ICollection<ParamBase> initiativeParamBases, System.Collections.Generic.ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || !initiativeParamBases.Any() || passivityParamBases == null || !passivityParamBases.Any() || relation == null || template == null)
            {
                return null;
            }
            if (args == null)
            {
                return null;
            }

            //被参1用到的那两个值，分别为主参1和主参2
            Dictionary<string, string> dic = new Dictionary<string, string>();
            Dictionary<string, string> dic_all = new Dictionary<string, string>();
            dic.Add("0", LanguagePackage.FindKey("None"));
            dic.Add("1", LanguagePackage.FindKey("Default"));
            dic_all.Add("0", LanguagePackage.FindKey("None"));
            dic_all.Add("1", LanguagePackage.FindKey("Default"));
            // The relation must hold initiative entries at indexes 0 and 1, because both are read
            // below without a null check.
            var initiativeParam1 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);//信号音类型
            var initiativeParam2 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);//音调参数


            // Both params are looked up in the block of the index 0 entry, and that block's table
            // is the only one read. With no block, table or rows, nothing changes and null is
            // returned.
            var blockTemplate = BlockDataFactory.Instance.FindBlockData(initiativeParam1.BlockId, template);
            if (blockTemplate == null || blockTemplate.Table == null || blockTemplate.Table.RowParams == null)
            {
                return null;
            }
            for (int i = 0; i < blockTemplate.Table.RowParams.Count; i++)
            {
                var param1 = blockTemplate.Table.RowParams[i].GetParamByParamId(initiativeParam1.ParamId);
                var param2 = blockTemplate.Table.RowParams[i].GetParamByParamId(initiativeParam2.ParamId);
                // A row missing either param adds no key, which leaves a gap in the numbering.
                // Example: with three rows where the second has its index 1 param at UiValue "0",
                // dic gets 0, 1, 2 and 4 and dic_all gets 0 to 4.
                if (param1 != null && param2 != null)
                {
                    if (!dic.ContainsKey((i + 2).ToString()))
                    {
                        if (param2.UiValue != "0")
                        {
                            dic.Add((i + 2).ToString(), param1.Value);
                        }
                    }
                    if (!dic_all.ContainsKey((i + 2).ToString()))
                    {
                        dic_all.Add((i + 2).ToString(), param1.Value);
                    }
                }
            }
            AppliedPassivityParamRulePattern0(dic, passivityParamBases, relation,dic_all);
            return passivityParamBases;
        }
        private void AppliedPassivityParamRulePattern0(Dictionary<string, string> dic, System.Collections.Generic.ICollection<ParamBase> passivityParamBases, ComplexLink relation,
            Dictionary<string, string> dic_all)
        {
            // The relation must hold a passivity entry at index 2, because its ParamId is read
            // without a null check.
            var passivityParam1 = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2);//被参1 首次赋值‘自定义音调别名’
            foreach (var item in passivityParamBases)
            {
                if (item != null)
                {
                    Dictionary<string, string> range = new Dictionary<string, string>();
                    if (item.Id == passivityParam1.ParamId)
                    {
                        range = dic;
                    }
                    else
                    {
                        range = dic_all;
                    }
                    // Value must be integer text or int.Parse throws. A value
                    // that is a key in the list is kept, any other is reset to "1" (Default). Example:
                    // three table rows give five entries, so 0 to 4 are kept and 5 is reset.
                    if (range.ContainsKey(int.Parse(item.Value).ToString()))
                    {
                        // The key check uses the parsed number, so "02" matches key "2" and is
                        // kept as "02". The value is saved before SetRange and written back after
                        // it, so the param ends up with the value it already held.
                        string savedValue = item.Value;
                        item.SetRange(range, true);
                        item.SetRamValue(savedValue, false);

                    }
                    else
                    {
                        item.SetRange(range, true);
                        item.SetRamValue("1", false);

                    }

                }

            }

        }
    }
}
