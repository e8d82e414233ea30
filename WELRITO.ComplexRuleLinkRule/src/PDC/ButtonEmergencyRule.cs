/*
 * Keeps two button parameters, found through the first two initiative settings, paired: when one
 * changes, UptateData rewrites the other. The values "27"/"28" and "46"/"47" are mirrored, so
 * giving one button either member of a pair gives the other button the other member. If the new
 * value is none of these four codes but ChangedValue is one of them, the partner is reset to "0".
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule.LinkRule.PDC
{
    internal class ButtonEmergencyRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 9020;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.AD;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any() || args == null || !(args is ValueChangedArgs))
            {
                return null;
            }

            InitiativeParam ShortBtnConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            InitiativeParam LongBtnConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);

            if (ShortBtnConfig == null || LongBtnConfig == null)
            {
                return null;
            }

            ValueChangedArgs valueArgs = args as ValueChangedArgs;
            ParamBase shortBtnParam = initiativeParamBases.FirstOrDefault(x => x.Id == ShortBtnConfig.ParamId);
            ParamBase longBtnParam = initiativeParamBases.FirstOrDefault(x => x.Id == LongBtnConfig.ParamId);

            if (shortBtnParam == null || longBtnParam == null)
            {
                return null;
            }

            // This is a reference comparison: the parameter raising the event must be the same
            // object found in initiativeParamBases. If it is neither button, nothing changes.
            if (valueArgs.CurrentParamBase == shortBtnParam)
            {
                UptateData(valueArgs, longBtnParam);
            }

            if (valueArgs.CurrentParamBase == longBtnParam)
            {
                UptateData(valueArgs, shortBtnParam);
            }

            return passivityParamBases;
        }

        private void UptateData(ValueChangedArgs Args, ParamBase passivityParam)
        {
            // Example: setting the short button to "46" makes the long button "47"; setting the
            // long button to "46" later makes the short button "47".
            if (Args.CurrentParamBase.Value == "27")
            {
                passivityParam.Value = "28";
                return;
            }

            if (Args.CurrentParamBase.Value == "28")
            {
                passivityParam.Value = "27";
                return;
            }

            if (Args.CurrentParamBase.Value == "46")
            {
                passivityParam.Value = "47";
                return;
            }

            if (Args.CurrentParamBase.Value == "47")
            {
                passivityParam.Value = "46";
                return;
            }

            // This is reached only when the new value is none of the four codes. If ChangedValue
            // is also outside them, the partner keeps its value.
            if (Args.ChangedValue == "27" || Args.ChangedValue == "28" || Args.ChangedValue == "46" || Args.ChangedValue == "47")
            {
                passivityParam.Value = "0";
            }
        }
    }
}
