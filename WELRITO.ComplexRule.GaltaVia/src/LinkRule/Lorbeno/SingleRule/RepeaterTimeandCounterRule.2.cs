/*
 * Checks a change to either of two linked parameters against the other's value. Relation index 0
 * selects biggerOne and index 1 selects smallerOne. A null args returns null; a ValueChangedArgs
 * compares the new value with the other parameter as integers and can write ChangedValue back into
 * the changed parameter. The passive collection is then returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;

using WELRITO.Data.BusinessData;
using WELRITO.Config;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.SingleRule
{
    /// <summary>
    /// 中继器监视时间和计数器规则
    /// </summary>
    public class RepeaterTimeandCounterRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 4266;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.RoIP;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(
            ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation,
            BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() ||
                !passivityParamBases.Any())
            {
                return null;
            }

            // The relation must hold entries with Index 0 and Index 1, because ParamId is read
            // straight from what FirstOrDefault and Find return.
            var biggerOne = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);
            var smallerOne = initiativeParamBases.ToList().Find(
                    x => x.Id == relation.InitiativeParamCollection.Find(e => e.Index == 1).ParamId);

            if (args == null)//没有更新数据
            {
                return null;//这样表格参数才能被初始化
            }

            if (args is ValueChangedArgs)
            {
                var current = args as ValueChangedArgs;
                // If smallerOne is "0", this branch is skipped and the change gets no check.
                // Example: biggerOne changed to 30 with smallerOne at 10 gives 30 > 10, so
                // ChangedValue is assigned.
                if (current.CurrentParamBase.Id == biggerOne.Id && smallerOne.Value != "0")
                {
                    // Convert.ToInt32 throws FormatException if either value is not numeric text.
                    if (Convert.ToInt32(current.CurrentParamBase.Value) > Convert.ToInt32(smallerOne.Value))
                    {
                        current.CurrentParamBase.Value = current.ChangedValue;
                    }
                }
                else if (current.CurrentParamBase.Id == smallerOne.Id)
                {
                    // A "0" on smallerOne ends the rule with null, so the passive parameters are
                    // not returned for this change.
                    if (current.CurrentParamBase.Value == "0")
                    {
                        return null;
                    }
                    if (Convert.ToInt32(current.CurrentParamBase.Value) < Convert.ToInt32(biggerOne.Value))
                    {
                        current.CurrentParamBase.Value = current.ChangedValue;
                    }
                }
            }
            return passivityParamBases;
        }
    }
}
