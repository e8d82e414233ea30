/*
 * Builds the language list for the language param named by the first initiative param. The block
 * is found from the first passivity param's block id. The list is rebuilt only when the rule runs
 * without event args. It is cut down to the languages whose names match the aliases of the other
 * params in that block that are in use. For IsCallaZo models the list keeps only two fixed keys
 * instead. If the current value falls outside the new list, the first remaining key is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    public class LanguageRangeRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.XCMP_XNRT;
        }
        public override int GetLinkType() => 2506;

        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args,
            TemplateBase? template = null)
        {
            // The block-level hook does nothing for this link, and all work happens in the param
            // rule.
            return null;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(
            ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args,
            TemplateBase? template = null)
        {
            if (initiativeParamBases == null
                || passivityParamBases == null
                || relation == null
                || !initiativeParamBases.Any()
                || !passivityParamBases.Any())
            {
                return null;
            }

            // Only the run without event args rebuilds the range. Any call with args leaves the
            // language param untouched and just returns the passive params.
            if (args == null)
            {
                var passivityBlockId = relation.PassivityParamCollection[0].BlockId;
                var block = BlockDataFactory.Instance.FindBlockData(passivityBlockId, template);
                var languagePb = block.GetAllBasicParams().FirstOrDefault(pm => pm.Id == relation.InitiativeParamCollection[0].ParamId);
                // Works from a copy of the current range, so the later SetRange on the same param
                // cannot change the entries being filtered.
                var languageDic = new Dictionary<string, string>(languagePb.CollectionRange.Values);
                // A param counts as a candidate when it is not deleted, not set to "0", is not the
                // language param itself, and has at least one range entry.
                var canUseTableParams = block.Params.Where(x => !x.IsDeleted && x.Value != "0" && x.Id != languagePb.Id && x.CollectionRange != null && x.CollectionRange.Values != null && x.CollectionRange.Values.Count != 0).ToList();
                if (canUseTableParams == null)
                {
                    canUseTableParams = new List<ParamBase>();
                }
                List<string> needs = new List<string>();
                // Aliases are read in the current UI language so they can be compared with the
                // language names shown in the range values.
                if (LanguagePackage.CurrentLanguageType == "zh-CN")
                {
                    needs = canUseTableParams.Select(x => x.AliasCn.Trim()).ToList();
                }
                else
                {
                    needs = canUseTableParams.Select(x => x.AliasEn.Trim()).ToList();
                }
                if (needs == null)
                {
                    needs = new List<string>();
                }
                Dictionary<string, string> dictionary = new Dictionary<string, string>();

                // IsCallaZo models skip the alias match and keep only keys "1033" and "1046", each
                // only if it is already present.
                if (ModelNumberHelper.IsCallaZo(template.ModelNumber))
                {
                    if (languageDic.ContainsKey("1033"))
                    {
                        dictionary.Add("1033", languageDic["1033"]);
                    }
                    if (languageDic.ContainsKey("1046"))
                    {
                        dictionary.Add("1046", languageDic["1046"]);
                    }
                }
                else
                {
                    foreach (var item in languageDic)
                    {
                        // For example, with entries {"a":"English","b":"French"} and needs holding
                        // only "English", only "a" is kept. The value is trimmed for the
                        // comparison but stored untrimmed.
                        if (needs.Contains(item.Value.Trim()))
                        {
                            dictionary.Add(item.Key, item.Value);
                        }
                    }
                }
                
                 languagePb.SetRange(dictionary);
                // With an empty result the range becomes empty but the current value is left as it
                // is.
                if (dictionary != null && dictionary.Count != 0)
                {
                    if (!dictionary.ContainsKey(languagePb.Value))
                    {
                        languagePb.Value = dictionary.FirstOrDefault().Key;
                    }
                }
            }
            return passivityParamBases;
        }
    }
}
