/*
 * Flags a duplicate alias. When the alias parameter allows duplicates and its value already
 * appears in another row of the linked table, the parameter gets a Warning, and a Warning it holds
 * is cleared once the value is unique again. IsInTable does the row lookup. The rule always
 * returns an empty list, so it changes validation state only and hands back no passive parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Controls;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.MPT
{
    /// <summary>
    /// MPT 联动方案表别名参数校验，主要是针对目的地和交换机表的关联，当选取的字段存在重复值的时候
    /// 需要进行判断
    /// </summary>
    public class MptAliasChangedRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 8007;
        }
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MPT;
        }
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            List<ParamBase> target = new List<ParamBase>();
            // Invalid input yields an empty list here, not null as in the scheme-row rule.
            if (initiativeParamBases == null || passivityParamBases == null || template == null || relation == null || args == null)
            {
                return target;
            }
            PassivityParam aliasConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);

            // Passive index 0 names the alias block and parameter; the rule stops unless the
            // initiative parameters include that parameter.
            if (aliasConfig == null || !initiativeParamBases.Any(x => x.Id == aliasConfig.ParamId))
            {
                return target;
            }
            ParamBase aliasPb = initiativeParamBases.FirstOrDefault(x => x.Id == aliasConfig.ParamId);

            //只有当参数设置为重复值时，进行重复值校验，判断规则
            if (aliasPb.IsDuplication)
            {
                if (IsInTable(template,aliasConfig,aliasPb))
                {
                    aliasPb.SetValidateResult(ErrorTypeEnum.Warning);
                }
                else
                {
                    // Only a Warning is cleared, so an Error or any other result set elsewhere
                    // stays in place.
                    if (aliasPb.ValidationResult.ErrorType == ErrorTypeEnum.Warning)
                    {
                        aliasPb.SetValidateResult(ErrorTypeEnum.None);
                    }
                }
            }
            return target;
        }
        /// <summary>
        /// 判断是否在表中存在
        /// </summary>
        /// <param name="template">模板</param>
        /// <param name="passivityParam">被参数</param>
        /// <param name="currentPb">当前参数</param>
        private bool IsInTable(TemplateBase template,PassivityParam passivityParam,ParamBase currentPb)
        {

            // The block is found in the template by the passive config's block ID; a missing block
            // or table counts as no duplicate.
            BlockData aliasBlockData = BlockDataFactory.Instance.FindBlockData(passivityParam.BlockId, template,false);
            if (aliasBlockData == null || aliasBlockData.Table == null)
            {
                return false;
            }

            // Reads the alias cell from every row and drops currentPb with Except, which also
            // removes repeated entries; any remaining row with the same Value counts as a
            // duplicate.
            IEnumerable<ParamBase> aliasParams = aliasBlockData.Table.RowParams.Select(x => x.GetParamByParamId(passivityParam.ParamId)).Except(new List<ParamBase>() {currentPb});

            if (aliasParams.Select(x=>x.Value).Contains(currentPb.Value))
            {
                return true;
            }
            return false;
        }
    }
}
