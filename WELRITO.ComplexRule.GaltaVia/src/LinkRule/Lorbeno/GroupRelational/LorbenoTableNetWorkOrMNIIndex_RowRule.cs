/*
 * When a row is added to a template whose model resolves to the NBDMP3 protocol standard, the
 * values of the first linked parameter across every source table row become the selectable options
 * of the linked parameter in the target table. A default option comes first, and the numeric keys
 * start from the target parameter's Min. The options dictionary is built in
 * AppliedPassivityParamRule and filled and applied in Net_SelectNoChangedSetDic. The rule always
 * returns null, so its only effect is the SetRange call on the target rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;
using WELRITO.DataManager;
using WELRITO.Special;
using CommonBase.BaseDefine;
using DotNet.Language;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.GroupRelational
{
    public class LorbenoTableNetWorkOrMNIIndex_RowRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Lorbeno;
        }

        public override int GetLinkType()
        {
            return 4239;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Because template defaults to null, a caller that omits it gets no change.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || template == null)
            {
                return null;
            }

            // The rule only runs for AddRow updates; edits from any other source leave the target
            // range untouched.
            if (args.Source != UpdateSource.AddRow)
            {
                return null;
            }

            if (ModelNumberAdapter.Instance.GetModelNumber_NbProtocolStandard(template.ModelNumber) != SubProductType.NBDMP3)
            {
                return null;
            }

            // The entry with Index 0 on each side names the block whose table holds the rows and
            // the parameter to read or set.
            var extI = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);

            var sourceRows = BlockDataFactory.Instance.FindBlockData(extI.BlockId, template, false).Table.RowParams.ToList();
            if (sourceRows == null || sourceRows.Count == 0)
            {
                return null;
            }

            var extP = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            var aimRows = BlockDataFactory.Instance.FindBlockData(extP.BlockId, template, false).Table.RowParams.ToList();
            if (aimRows == null || aimRows.Count == 0)
            {
                return null;
            }

            Dictionary<string, string> dicValue = new Dictionary<string, string>();
            // The target's Min sets the key base: Min 1 gives default "0" with rows "1","2",…; any
            // other Min gives "-1" with rows "0","1",….
            if (Convert.ToInt32(aimRows[0].GetParamByParamId(extP.ParamId).Min) == 1)
            {
                dicValue.Add("0", LanguagePackage.FindKey("DefaultOption"));
            }
            else
            {
                dicValue.Add("-1", LanguagePackage.FindKey("DefaultOption"));
            }

            Net_SelectNoChangedSetDic(sourceRows, aimRows, relation, dicValue);

            return null;
        }

        private void Net_SelectNoChangedSetDic(List<RowItemParam> SourceRows, List<RowItemParam> AimTableRows, ComplexLink relation, Dictionary<string, string> dic)
        {

            if (AimTableRows == null || AimTableRows.Count == 0)
            {
                return;
            }
            var ePp = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            for (int i = 0; i < SourceRows.Count; i++)
            {
                var p = SourceRows[i].GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                // A source row without the parameter ends the method before SetRange, so no target
                // row gets a new range.
                if (p == null)
                {
                    return;
                }
                if (Convert.ToInt32(AimTableRows[0].GetParamByParamId(ePp.ParamId).Min) == 1)
                {

                    // With Min 1 and three source rows, the keys become "1", "2", "3" after the
                    // default "0".
                    dic.Add((i + 1).ToString(), p.Value);
                }
                else
                {
                    dic.Add(i.ToString(), p.Value);
                }

            }
            // Every target row receives the same dictionary, so all rows offer identical options.
            foreach (var item in AimTableRows)
            {
                item.GetParamByParamId(ePp.ParamId).SetRange(dic, true);
            }
        }
    }
}
