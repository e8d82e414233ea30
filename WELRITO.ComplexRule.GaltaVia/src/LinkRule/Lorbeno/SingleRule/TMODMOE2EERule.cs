/*
 * Keeps two initiative parameters (relation indexes 0 and 1) equal. When a UI change reports
 * either one, its value is copied into the other. No passive parameter is touched, and the method
 * returns the initiative collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.Config;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.SingleRule
{
    /// <summary>
    /// 两个主动参数的值保持一致：修改其中一个时，另一个同步为相同的值
    /// </summary>
    class TMODMOE2EERule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 4242;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.P03;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            // Null args and any source other than ValueChangedArgs return null, so a load pass
            // does no syncing.
            if (!(args is ValueChangedArgs))
            {
                return null;
            }

            // Each parameter is found by taking the relation entry with the given Index and
            // matching its ParamId.
            ParamBase IdlePB = initiativeParamBases.ToList().Find(x => x.Id == relation.InitiativeParamCollection.Find(e => e.Index == 0).ParamId);
            ParamBase TimingPB = initiativeParamBases.ToList().Find(x => x.Id == relation.InitiativeParamCollection.Find(e => e.Index == 1).ParamId);
            ValueChangedArgs v = args as ValueChangedArgs;

            // Edits to any other parameter leave both values unchanged, but the collection is
            // still returned.
            if (v.CurrentParamBase.Id == IdlePB.Id)
            {
                TimingPB.Value = IdlePB.Value;
            }
            else if (v.CurrentParamBase.Id == TimingPB.Id)
            {
                IdlePB.Value = TimingPB.Value;
            }

            // The initiative collection is returned because its members are the ones this rule
            // changes.
            return initiativeParamBases;
        }
    }
}
