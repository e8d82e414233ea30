/*
 * Keeps the initial delay (initiative index 0) no greater than the trailing time (initiative index
 * 1), and treats a trailing time of "0" as no limit. When a change breaks that order, the changed
 * parameter is given ChangedValue from the args. Passive parameters are never modified.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.SingleRule
{
    /// <summary>
    /// 初始延时&重复器尾随时间
    /// </summary>
    public class RepeaterTimeandCounterRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 4266;
        }
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.单询呼TFTSB无线补丁站;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // 检查入参是否正确
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                // 入参不正确，不进行处理.
                return null;
            }
            ParamBase initParamBase = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);
            ParamBase trBase =
                initiativeParamBases.ToList().Find(x => x.Id == relation.InitiativeParamCollection.Find(e => e.Index == 1).ParamId);
            // Null args, as on start-up, return null before any comparison is made.
            if (args == null)
            {
                // 启动时进入的，不处理。
                return null;
            }

            if (args is ValueChangedArgs)
            {
                ValueChangedArgs eChangedArgs = args as ValueChangedArgs;

                // For example, with trailing 5 and the delay changed to 8, 8 > 5, so the delay
                // takes ChangedValue. With trailing "0" this branch is skipped and any delay
                // stands. Convert.ToInt32 throws on a non-numeric value.
                if (eChangedArgs.CurrentParamBase.Id == initParamBase.Id && trBase.Value != "0")
                {
                    if (Convert.ToInt32(eChangedArgs.CurrentParamBase.Value) > Convert.ToInt32(trBase.Value))
                    {
                        eChangedArgs.CurrentParamBase.Value = eChangedArgs.ChangedValue;
                    }
                }
                else if (eChangedArgs.CurrentParamBase.Id == trBase.Id)
                {
                    // Setting the trailing time to "0" returns null without checking the delay.
                    // Otherwise, trailing 3 against delay 5 gives 3 < 5, and the trailing time
                    // takes ChangedValue.
                    if (eChangedArgs.CurrentParamBase.Value == "0")
                    {
                        return null;
                    }
                    else if (Convert.ToInt32(eChangedArgs.CurrentParamBase.Value) < Convert.ToInt32(initParamBase.Value))
                        {
                        eChangedArgs.CurrentParamBase.Value = eChangedArgs.ChangedValue;
                    }
                }

            }
            // Equal values pass both checks, so delay 5 with trailing 5 is accepted.
            return passivityParamBases;
        }
    }
}
