/*
 * Keeps a passive parameter's choice list in step with a table. The list holds the localized
 * current-channel label under "0", then each row's value under its 1-based row number. The
 * block-level and parameter-level entry points both check for null or empty inputs, then run the
 * same UpdateEmergencySystem routine. Each returns null, so the work is done by changing the
 * parameter in place. If the parameter's selected key is no longer in the rebuilt list, it falls
 * back to its default value.
 */
namespace WELRITO.ComplexRule
{
    using System.Collections.Generic;
    using System.Linq;
    using WELRITO.Data.BusinessData;
    using WELRITO.Config;
    using WELRITO.DataManager;
    using DotNet.Language;
    using CommonBase.BaseDefine;
    using WELRITO.Data;

    /// <summary>
    /// 嵌入式调度进出台联动 26501
    /// 复位通道被动作用参数字“复位进台通道”的取值范围为当前通道加上各行的通道名称
    /// </summary>
    class RevertChannelRule : ComlpexRuleBase
    {
        /// <summary>
        /// 设置产品类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Common;
        }

        /// <summary>
        /// 获取联动类型
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 2011;
        }

        /// <summary>
        /// Block-level trigger. The passive blocks are only checked for presence;
        /// UpdateEmergencySystem finds the target block itself from the relation.
        /// </summary>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null)
            {
                return null;
            }

            if (!initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }

            this.UpdateEmergencySystem(relation, args, template);

            return null;
        }

        /// <summary>
        /// 根据主动参数配置与被作用的参数关系 更新被动作用参数。
        /// </summary>
        /// <param name="initiativeBlockDatas">主动参数配置字</param>
        /// <param name="passivityParamBases">被动作用参数</param>
        /// <param name="relation">联动关系管理</param>
        /// <param name="arg">业务参数</param>
        /// <param name="template">模板</param>
        /// <returns>返回被联动的参数信息</returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Parameter-level trigger, with the same guards and the same update as the block path,
            // so either kind of link refreshes the list.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null)
            {
                return null;
            }

            if (!initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            this.UpdateEmergencySystem(relation, args, template);

            return null;
        }

        /// <summary>
        /// 更新被动作用参数（emergencysystem）
        /// </summary>
        /// <param name="relation">联动关系管理</param>
        /// <param name="args">业务参数</param>
        /// <param name="template">模板</param>
        private void UpdateEmergencySystem(ComplexLink relation, BaseSourceArgs args, TemplateBase template)
        {
            string current = LanguagePackage.FindKey("CurrentChanel");
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("0", current);

            // The table comes from the first initiative entry's block. A block without a table or
            // rows leaves the parameter untouched.
            var initiativeBlock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection[0].BlockId, template);
            if (initiativeBlock == null || initiativeBlock.Table == null || initiativeBlock.Table.RowParams == null)
            {
                return;
            }

            // The target is the first passive block entry; the same entry's ParamId picks the
            // parameter at the end.
            var passivityBlock = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault().BlockId, template);

            for (int i = 0; i < initiativeBlock.Table.RowParams.Count; i++)
            {
                var row = initiativeBlock.Table.RowParams[i];
                // A null row is skipped but still uses up its row number, so later keys stay
                // aligned with row positions.
                if (row == null)
                {
                    continue;
                }

                var param = row.GetParamByParamId(relation.InitiativeParamCollection[0].ParamId);
                // The first row lacking the column stops the scan, so rows after it get no entry.
                if (param == null)
                {
                    break;
                }

                if (!dic.ContainsKey((i + 1).ToString()))
                {
                    // The display value is used. For example, rows showing "A", "B" and "C" give
                    // {"0": current label, "1": "A", "2": "B", "3": "C"}.
                    dic.Add((i + 1).ToString(), param.UiValue);
                }
            }

            // The parameter is looked up by the passive entry's ParamId among GetAllBasicParams of
            // the passive block; if it is not found, nothing changes.
            var passivityParam = passivityBlock.GetAllBasicParams().FirstOrDefault(x => x.Id == relation.PassivityBlockCollection[0].ParamId);
            if (passivityParam != null)
            {
                passivityParam.SetRange(dic);
                // Value is checked against keys, not names. If it was "4" and the table now has
                // three rows, "4" is gone and the parameter reverts to DefaultValue. Key "0"
                // always remains valid.
                if (!dic.ContainsKey(passivityParam.Value))
                {
                    passivityParam.Value = passivityParam.DefaultValue;
                }
            }
        }
    }
}
