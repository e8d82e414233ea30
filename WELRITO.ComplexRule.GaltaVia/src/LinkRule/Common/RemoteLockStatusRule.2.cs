/*
 * Registered as link type 11 for all G2 products, the rule acts only when it is applied without a
 * triggering event. In that case it writes the unlocked value "0" into the initiative parameter
 * named by the relation entry with Index 0. Every path returns null, so no passive parameter is
 * ever reported as changed.
 */
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.DataManager;
using G2CPS.SetUpProcedure;

namespace WELRITO.ComplexRule.LinkRule.Common
{
    public class RemoteLockStatusRule : ComlpexRuleBase
    {
        /// <summary>
        /// The value is kept as a string because parameter values are stored as text, and the
        /// initialization pass writes it straight into the initiative parameter.
        /// </summary>
        public const string UnLock = "0";
       
        /// <summary>
        /// eCO没用详细阐述规则【复杂规则ID：X1系列】
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {//复位值属性为不恢复时新增的规则，规则描述为：当本机被开机远程闭锁该bit的值就高，本机解除闭锁时该bit的值清0 

            return 11;
        }

        /// <summary>
        /// 获取适用产品类型
        /// </summary>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.G2All;
        }

        /// <summary>
        /// 被动方参数规则
        /// </summary>
        /// <param name="initiativeParamBases">主动方参数</param>
        /// <param name="passivityParamBases">被动方参数</param>
        /// <param name="relation">规则配置</param>
        /// <param name="args">主动方事件触发参数</param>
        /// <param name="template">数据模板对象</param>
        /// <returns>数据发生发生更改的被动方参数集合</returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
                                             ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args,
                                             TemplateBase template = null)
        {
            // Null or empty inputs, or a missing template, end the rule before any lookup is made.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                initiativeParamBases.Count() == 0 || passivityParamBases.Count() == 0)
            {
                return null;
            }
            if (template == null)
            {
                return null;
            }

            var NBconfig = relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 0);

            ParamBase initiativePbNBEnable = initiativeParamBases.FirstOrDefault(u => u.Id == NBconfig.ParamId);

            //初始化为此值
            if (args == null)
            {
                // A null args marks the initialization pass rather than a user edit, so the value
                // is assigned directly; any real event leaves the parameter as it is.
                initiativePbNBEnable.Value = UnLock;
                return null;
            }
            else
            {
                return null;
            }
        }
    }
}
