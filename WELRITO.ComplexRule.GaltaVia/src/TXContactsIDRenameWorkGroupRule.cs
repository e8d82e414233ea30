/*
 * Relabels the passivity parameter with Index 1 as a work group, and limits it to digits, in every
 * row of its block table for S35 models. It returns the parameters it changed.
 */
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.Language;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule
{
    internal class TXContactsIDRenameWorkGroupRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 20144;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.U1B7;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(
            ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases,
            ComplexLink relation,
            BaseSourceArgs args,
            TemplateBase template = null)
        {
            List<ParamBase> affectParam = new List<ParamBase>();
            // Any null or empty input, a model for which ModelNumberHelper.IsS35 is false, or a
            // non-null args ends the rule with null rather than an empty list.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null
                || !initiativeParamBases.Any() || !passivityParamBases.Any()
                || (!ModelNumberHelper.IsS35(template.ModelNumber)) || args != null)
            {
                return null;
            }
            // Only the first passivity entry whose Index is 1 is used; the rest of the collection
            // is ignored.
            PassivityParam txContactsIDParamInfo = (from y in relation.PassivityParamCollection
                                                    where y.Index == 1
                                                    select y).FirstOrDefault<PassivityParam>();
            if (txContactsIDParamInfo == null)
            {
                return null;
            }
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(txContactsIDParamInfo.BlockId, template, false);
            if (blockData == null || blockData.Table == null)
            {
                return null;
            }
            List<RowItemParam> rowParams = new List<RowItemParam>();
            rowParams.AddRange(blockData.Table.RowParams);
            // The table's DataTemplate is edited along with the existing rows, so rows created
            // from it later carry the same alias and pattern.
            rowParams.Add(blockData.Table.DataTemplate);
            rowParams.ForEach(delegate (RowItemParam rowItem)
            {
                ParamBase txContactsIDParam = rowItem.GetParamByParamId(txContactsIDParamInfo.ParamId);
                if (txContactsIDParam == null)
                {
                    return;
                }
                // Language 0 writes the Chinese alias and 1 the English one; any other value
                // leaves both aliases as they are but still applies the pattern.
                switch (LanguageSetting.CurrentLanguage)
                {
                    case 0:
                        txContactsIDParam.AliasCn = LanguagePackage.FindKey("WorkGroup");
                        break;

                    case 1:
                        txContactsIDParam.AliasEn = LanguagePackage.FindKey("WorkGroup");
                        break;
                }
                // The pattern accepts one or more digits only: "12" passes, but "" and "1a" do
                // not.
                txContactsIDParam.RegexString = "^\\d+$";
                affectParam.Add(txContactsIDParam);
            });
            // Rows without the parameter are skipped, so this list can be empty.
            return affectParam;
        }
    }
}
