/*
 * Refreshes the MNI Index option list from the network-number table when a SubParamChanged2 update
 * arrives for an NB-protocol template. The options are built as in the Init rule: a default entry,
 * then one entry per network row keyed by its position. They are set as the range of the target
 * parameter in each regular row. The data template row is not included here and values are not
 * remapped. The target is found through the passive parameter collection rather than the passive
 * block collection.
 */
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.ComplexRule;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.GroupRelational
{
    public class LorbenoTableNetWorkOrMNIIndex_RowRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.LorbenoA5;
        }

        public override int GetLinkType()
        {
            return 4239;
        }
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || template == null)
            {
                return null;
            }

            // Only SubParamChanged2 updates are handled.
            if (args.Source != UpdateSource.SubParamChanged2)
            {
                return null;
            }

            //NB协议才触发，其余的是标准协议
            SubProductType subPType = ModelNumberAdapter.Instance.GetModelNumber_NbProtocolStandard(template.ModelNumber);
            if (subPType != SubProductType.Nb)
            {
                return null;
            }

            //获得主ParamBase
            InitiativeParam iParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            BlockData iBlockData = BlockDataFactory.Instance.FindBlockData(iParam.BlockId, template);
            List<RowItemParam> iRows = iBlockData.Table.RowParams.ToList();
            if (iRows == null || iRows.Count == 0)
            {
                return null;
            }

            //配置复杂规则，辅复杂规则
            PassivityParam pParam = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            //获得MNI Index块
            List<RowItemParam> pRows = BlockDataFactory.Instance.FindBlockData(pParam.BlockId, template).Table.RowParams.ToList(); 
            if (pRows == null || pRows.Count == 0)
            {
                return null;
            }


            Dictionary<string, string> dic = new Dictionary<string, string>();
            // The Min of the first regular row picks the scheme: Min 1 gives default "0" and rows
            // "1", "2", and so on; any other Min gives default "-1" and rows "0", "1", and so on.
            if (Convert.ToInt32(pRows[0].GetParamByParamId(pParam.ParamId).Min) == 1)
            {
                dic.Add("0", LanguagePackage.FindKey("DefaultOption"));
            }
            else
            {
                dic.Add("-1", LanguagePackage.FindKey("DefaultOption"));
            }
            // Only ranges are rebuilt; the selected values stay as stored.
            Net_SelectNoChangedSetDic(iRows, pRows, relation, dic);

            // Every path returns null, so callers get no changed parameters back even though
            // target ranges were modified in place.
            return null;
        }


        private void Net_SelectNoChangedSetDic(List<RowItemParam> SourceRows, List<RowItemParam> AimTableRows, ComplexLink
        relation, Dictionary<string, string> dic)
        {
            if (AimTableRows == null || AimTableRows.Count == 0)
            {
                return;
            }
            //获得源参数
            PassivityParam pParam = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);//MNI index
            // Each network row adds one option; a row missing the initiative parameter stops the
            // method before any range is set.
            for (int ii = 0; ii < SourceRows.Count; ii++)
            {
                ParamBase para = SourceRows[ii].GetParamByParamId(
                     relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                if (para == null)
                {
                    return;
                }
                //肯定是整型的
                if (Convert.ToInt32(AimTableRows[0].GetParamByParamId(pParam.ParamId).Min) == 1)
                {
                    dic.Add((ii+1).ToString(), para.Value);
                }
                else
                {
                    dic.Add((ii).ToString(), para.Value);
                }

            }


            // Every regular target row is passed the same dictionary object.
            foreach (RowItemParam item in AimTableRows)
            {
                ParamBase aimParam1 = item.GetParamByParamId(pParam.ParamId);
                aimParam1.SetRange(dic);
            }

        }
    }
}
