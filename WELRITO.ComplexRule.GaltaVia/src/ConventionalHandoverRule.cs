/*
 * Switches the enabled state of handover parameters from the values of three initiative
 * parameters, and can force one value. Initiative Index 1 acts as the main switch for passive
 * Index 0, 1, 2 and 4 and for the initiative Index 2 parameter. Initiative Index 0 can pin passive
 * Index 4 to "1". The value of initiative Index 2 then selects which of passive Index 5 and 6 are
 * editable. The steps run in a fixed order, so a later step overrides an earlier one on the same
 * parameter.
 */
namespace WELRITO.ComplexRule
{
    using CommonBase.BaseDefine;
    using WELRITO.Config;
    using WELRITO.Data.BusinessData;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// SDR_Handover参数本地交接功能联动规则类
    /// </summary>
    public class ConventionalHandoverRule : ComlpexRuleBase
    {
        /// <summary>
        /// 获取联动规则产品类型
        /// </summary>
        /// <returns>联动规则产品类型</returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.PhmIp;
        }

        /// <summary>
        /// 获取联动规则类型
        /// </summary>
        /// <returns>联动规则类型</returns>
        public override int GetLinkType()
        {
            return 2089;
        }


        /// <summary>
        /// 应用联动规则包含数据类型转换的函数 PassivityParams
        /// </summary>
        /// <param name="initiativeParamBases">主动参数</param>
        /// <param name="passivityParamBases">从动参数</param>
        /// <param name="relation">关系配置对象</param>
        /// <param name="args">更新参数</param>
        /// <param name="template">模板对象</param>
        /// <returns>对应的从动参数</returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // The args are never read, so unlike the other rules a null args is not rejected.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || initiativeParamBases.Any() == false || passivityParamBases.Any() == false)
            {
                return null;
            }
            // Parameters are resolved by matching each relation entry's ParamId against the Ids of
            // the supplied collections. The names end in "Id", but they hold the ParamBase objects
            // themselves.
            var ListParamId = initiativeParamBases.FirstOrDefault(p => p.Id == relation.InitiativeParamCollection.FirstOrDefault(q => q.Index == 1).ParamId);

            var EnabledparamId = initiativeParamBases.FirstOrDefault(p => p.Id == relation.InitiativeParamCollection.FirstOrDefault(q => q.Index == 2).ParamId);
            var CaParamId = initiativeParamBases.FirstOrDefault(p => p.Id == relation.InitiativeParamCollection.FirstOrDefault(q => q.Index == 0).ParamId);

            var paraparamId = passivityParamBases.FirstOrDefault(p => p.Id == relation.PassivityParamCollection.FirstOrDefault(q => q.Index == 0).ParamId);
            var timeoutparamId = passivityParamBases.FirstOrDefault(p => p.Id == relation.PassivityParamCollection.FirstOrDefault(q => q.Index == 1).ParamId);
            var confirmationparamId = passivityParamBases.FirstOrDefault(p => p.Id == relation.PassivityParamCollection.FirstOrDefault(q => q.Index == 2).ParamId);

            var CaintervalparamId = passivityParamBases.FirstOrDefault(p => p.Id == relation.PassivityParamCollection.FirstOrDefault(q => q.Index == 5).ParamId);
            var KaintervalparamId = passivityParamBases.FirstOrDefault(p => p.Id == relation.PassivityParamCollection.FirstOrDefault(q => q.Index == 4).ParamId);
            var mathodparamId = passivityParamBases.FirstOrDefault(p => p.Id == relation.PassivityParamCollection.FirstOrDefault(q => q.Index == 6).ParamId);

            // A main-switch value of "0" disables the group, including the initiative Index 2
            // parameter. Any other value, not only "1", enables it.
            if (ListParamId.Value == "0")
            {
                paraparamId.Enable = false;
                timeoutparamId.Enable = false;
                confirmationparamId.Enable = false;
                EnabledparamId.Enable = false;
                KaintervalparamId.Enable = false;
            }
            else
            {
                paraparamId.Enable = true;
                timeoutparamId.Enable = true;
                confirmationparamId.Enable = true;
                EnabledparamId.Enable = true;
                KaintervalparamId.Enable = true;
            }
            // This runs after the switch step, so a Ca value of "1" fixes passive Index 4 at "1"
            // and disabled, even when the switch has just enabled it.
            if (CaParamId.Value == "1")
            {
                KaintervalparamId.Value = "1";
                KaintervalparamId.Enable = false;
            }
            // The Index 2 value still controls Index 5 and 6 after the switch step has disabled
            // it. For example, "0" disables both, "1" enables only Index 6, "2" enables both, and
            // any other value leaves them unchanged.
            if (EnabledparamId.Value == "0")
            {
                CaintervalparamId.Enable = false;
                mathodparamId.Enable = false;
            }
            else if (EnabledparamId.Value == "1")
            {
                CaintervalparamId.Enable = false;
                mathodparamId.Enable = true;
            }
            else if (EnabledparamId.Value == "2")
            {
                CaintervalparamId.Enable = true;
                mathodparamId.Enable = true;
            }
            // The same passive collection is returned, with the Enable flags and possibly one
            // Value changed in place.
            return passivityParamBases;
        }
    }
}
