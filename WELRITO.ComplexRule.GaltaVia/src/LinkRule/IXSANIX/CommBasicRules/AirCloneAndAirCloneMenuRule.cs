/*
 * Implements link type 20147 for Air products by copying a value from the initiative side to the
 * passivity side. AppliedPassivityParamRule takes the first parameter of each collection and
 * writes the initiative value into the passivity parameter. It then returns that parameter in a
 * one-item list so the caller can see what changed; no other state is kept.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX.CommBasicRules
{
    /// <summary>
    /// 空口克隆-活跃菜单
    /// </summary>
    public class AirCloneAndAirCloneMenuRule : ComlpexRuleBase
    {
        /// <summary>
        /// 获取联动类型
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 20147;
        }
        /// <summary>
        /// 获取通道产品类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Air;
        }
        /// <summary>
        /// Called when [filter complex link relation].
        /// </summary>
        /// <param name="initiativeParamBases">The initiative param bases.</param>
        /// <param name="passivityParamBases">The passivity param bases.</param>
        /// <param name="relation">The relation.</param>
        /// <param name="args">The args.</param>
        /// <param name="template">模板</param>
        /// <returns></returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
                                                                       ICollection<ParamBase> passivityParamBases,
                                                                       ComplexLink relation,
                                                                       BaseSourceArgs args, TemplateBase template = null)
        {
            // Filled only on the copy path. Any other source returns it empty, which differs from
            // the null returned for missing input.
            var list = new List<ParamBase>();
            //判断前置条件
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            // A null args counts as an update too, so a call with no source information still
            // copies.
            if (args == null || args.Source== UpdateSource.Updated)
            {
                //获取参数
                var iPb = initiativeParamBases.FirstOrDefault();
                var pPb = passivityParamBases.FirstOrDefault();
                if (pPb == null || iPb == null)
                {
                    return null;
                }
                var value = iPb.Value;
                // The passivity parameter takes the exact stored value, not a UI form; for
                // example, initiative Value "3" makes the passivity Value "3".
                pPb.Value = value;
                list.Add(pPb);
            }

            return list;
        }

    }
}
