/*
 * Applies a linking rule that sets the value and enable state of one passivity parameter from
 * three initiative parameters. Each parameter is picked by matching its Id to the relation entry
 * at index 0, 1 or 2. Null or empty inputs, or a third parameter equal to "0", return null without
 * changes. Otherwise the controller is changed in place and the passivity collection is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule
{
    public class AuthenticationRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 2013;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.G2Type228;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args,
            TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            var rpcpassword = initiativeParamBases.ToList().Find(x => x.Id == relation.InitiativeParamCollection.Find(e => e.Index == 0).ParamId);

            var rpchostpassword = initiativeParamBases.ToList().Find(x => x.Id == relation.InitiativeParamCollection.Find(e => e.Index == 1).ParamId);

            var rpc = initiativeParamBases.ToList().Find(x => x.Id == relation.InitiativeParamCollection.Find(e => e.Index == 2).ParamId);

            var controller = passivityParamBases.ToList().Find(x => x.Id == relation.PassivityParamCollection.Find(e => e.Index == 0).ParamId);

            if (rpc.Value == "0")
            {
                return null;
            }
            // The first check takes priority: when both are visible, the controller is forced to
            // "1" and locked, and the second parameter is ignored.
            if (rpcpassword.Visiable)
            {
                controller.Value = "1";
                controller.Enable = false;
            }
            else if (rpchostpassword.Visiable)
            {
                // Example: a value of "2" enables the controller and any other value disables it;
                // the controller's value is left as it is.
                controller.Enable = rpchostpassword.Value == "2";
            }

            return passivityParamBases;
        }
    }
}
