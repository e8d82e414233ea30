/*
 * Implements a G2 link rule that derives a network area ID from a dial value. The passive entry at
 * Index 1 holds the input, and the passive entry at Index 0 receives the result and is disabled.
 * The controlling value selects the calculator: P3Dial for "0" and FlatDial for "1". Only the
 * result parameter is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.Data.Helpers;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule
{
    public class NetworkAreaIDRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return (int)G2ComplexLinkType.NETWORKAREAIDCALCULATIONPARAM;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.G2;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() ||
                !passivityParamBases.Any())
                return null;

            var initiative = initiativeParamBases.ToList().Find(x =>
            {
                return x.Id == relation.InitiativeParamCollection.Find(e => e.Index == 0).ParamId;
            });
            // passivity1 is the Index 0 entry, which receives the output, and passivity is the
            // Index 1 entry, which supplies the input.
            var passivity1 = passivityParamBases.ToList().Find(x =>
            {
                return x.Id == relation.PassivityParamCollection.Find(e => e.Index == 0).ParamId;
            });
            var passivity = passivityParamBases.ToList().Find(x =>
            {
                return x.Id == relation.PassivityParamCollection.Find(e => e.Index == 1).ParamId;
            });
            // Disabled on every call that gets this far, whatever the controlling value.
            passivity1.Enable = false;
            if (initiative.Value == "0")
            {

                var p3Dial = new P3Dial("");
                var newDial = string.Empty;
                var result = p3Dial.CalcDialId(passivity.Value, DialIdType.ViciNial,
                    ParamBaseHelper.ParamIsTrunkParam(passivity.Id), ref newDial);
                // A negative result leaves the output unchanged. For example, newDial "31245"
                // gives "312", and 312 - 296 = 16, so the value becomes "16".
                if (result >= 0)
                {
                    passivity1.Value = (System.Convert.ToInt32(newDial.Substring(0, 3)) - 296).ToString();
                }
            }
            else if (initiative.Value == "1")
            {

                var flatDial = new FlatDial();
                var newDial = string.Empty;
                var result = flatDial.CalcDialId(passivity.Value, DialIdType.ViciNial,
                    ParamBaseHelper.ParamIsTrunkParam(passivity.Id), ref newDial);
                if (result >= 0)
                {
                    // The first two characters are kept without conversion, so newDial "4512"
                    // gives "45".
                    passivity1.Value = newDial.Substring(0, 2);
                }
            }
            // For controlling values other than "0" and "1", the output keeps its old value but is
            // still disabled and returned.
            return new List<ParamBase>() { passivity1 };
        }
    }
}
