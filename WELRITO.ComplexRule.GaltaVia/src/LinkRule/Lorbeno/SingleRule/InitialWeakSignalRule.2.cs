/*
 * Checks that the second initiative value exceeds the first by at least 6 whenever the user
 * changes either of them. If the margin is too small, it shows a notice and writes the event's
 * ChangedValue back into the changed parameter. Passive parameters are returned untouched in every
 * non-null case.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.Data;
using DotNet.Language;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.SingleRule
{
    /// <summary>
    /// 初始化弱信检查
    /// </summary>
    public class InitialWeakSignalRule: ComlpexRuleBase
    {
        /// <summary>
        /// 获取产品类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Lorbeno;
        }

        /// <summary>
        /// 获取关联类型
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 4264;
        }


        /// <summary>    
        /// 应用规则 至 被动参数项。
        /// </summary>    
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || initiativeParamBases.Any() == false || passivityParamBases.Any() == false)
            {
                return null;
            }
            // Index 0 is the lower ("from") parameter and index 1 the upper ("to") parameter. Both
            // are assumed to exist in the initiative list.
            ParamBase initiativeFromParam = initiativeParamBases.FirstOrDefault(u => u.Id ==  (relation.InitiativeParamCollection.FirstOrDefault(x => (0 ==x.Index)).ParamId));
            ParamBase initiativeToParam = initiativeParamBases.FirstOrDefault(u => u.Id == (relation.InitiativeParamCollection.FirstOrDefault(x => (1 == x.Index)).ParamId));

            // Only value-change events are checked. Initialization and other sources return the
            // passive list unchanged.
            if (args is ValueChangedArgs)
            {
                ValueChangedArgs eventArgs = args as ValueChangedArgs;
                int paramId = eventArgs.CurrentParamBase.Id ;
                if (paramId == initiativeFromParam.Id || paramId == initiativeToParam.Id)
                {                                         
                    // Both values must parse as integers, or Int32.Parse throws. For example, from
                    // 10 and to 14 gives 4, which triggers the notice. To 16 gives 6, which
                    // passes.
                    int weakSignal = Int32.Parse(initiativeToParam.Value) - Int32.Parse(initiativeFromParam.Value);
                    // A negative difference, where to is below from, also triggers the notice.
                    if (weakSignal < 6)
                    {
                        string message = string.Format(LanguagePackage.FindKey("StrongOrWeakSignal"));
                        MessageEventArgs msgArgs = new MessageEventArgs(message, MessageTypeEnum.OK);
                        OnMessageHandler(msgArgs);
                        // Written only after the OK notice has been raised, so the change is
                        // undone whichever parameter the user edited.
                        eventArgs.CurrentParamBase.Value = eventArgs.ChangedValue;
                    }
                }
                return passivityParamBases;
            }
            else
            {
                return passivityParamBases;
            }

        }

    }
}
