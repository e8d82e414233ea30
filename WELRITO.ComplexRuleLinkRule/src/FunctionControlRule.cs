/*
 * During a call made without source args, makes every initiative parameter read-only and shows it
 * only when its value is not "0"; the passive blocks come back unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.DataManager;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule.LinkRule
{
    /// <summary>
    /// 关联规则   功能控制 置间参数处理
    /// </summary>
    public class FunctionControlRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return (int)ComplexLinkRule.PDC功能控制其他参数显示规则;
        }

        /// <summary>
        /// 是否适用PDC
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.PDC;
        }
        /// <summary>
        /// 被动块规则
        /// </summary>
        /// <returns></returns>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, TemplateBase template = null)
        {
            // Null or empty initiative input, or any call that carries args, returns null and
            // changes nothing.
            if (relation == null || initiativeParamBases == null || !initiativeParamBases.Any()) return null;
            if (args != null) return null;
            foreach (var param in initiativeParamBases)
            {
                // Enable is cleared for every parameter whatever its value, so the parameters that
                // stay visible are shown disabled.
                param.Enable = false;
                // Only the exact string "0" hides a parameter; an empty or null value still leaves
                // it visible.
                if ("0" == param.Value)
                {
                    param.Visiable = false;
                }
                else
                {
                    param.Visiable = true;
                }
            }
            return passivityBlockDatas;
        }
    }
}
