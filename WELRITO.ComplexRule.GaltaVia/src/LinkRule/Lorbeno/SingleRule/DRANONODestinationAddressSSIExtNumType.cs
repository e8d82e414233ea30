/*
 * Links a destination address type parameter to two passive parameters, the destination group or
 * SSI and the extension number, and turns on whichever one the type needs.
 * AppliedPassivityParamRule picks the type parameter. On a load pass (null args) it is the
 * relation's initiative parameter at index 0. On a UI edit it is the edited parameter, and in that
 * case both passive values are reset to "0" first. ChangeParamBaseStatus then sets which passive
 * parameter is enabled and how it is constrained.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.Config;
using CommonBase.BaseDefine;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.SingleRule
{
    class DRANONODestinationAddressSSIExtNumType : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 4261;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.P03;
        }

        /// <summary>
        /// 初始化被叫类型,被叫组或SSI,被叫扩展号码 的属性
        /// </summary>
        protected void ChangeParamBaseStatus(ParamBase DestinationAddressTypePB, ParamBase DestinationSSIPB, ParamBase ExtNumPB)
        {
            if (DestinationAddressTypePB == null)
            {
                return;
            }

            // Types "0" and "1" use the SSI field, limited to 0..16777215 (the largest 24-bit
            // unsigned value), and the extension number is disabled.
            if (DestinationAddressTypePB.Value == "0" || DestinationAddressTypePB.Value == "1")
            {
                DestinationSSIPB.Enable = true;

                SetParamBaseRangeService(DestinationSSIPB, this.GetRangeString(0, 16777215, null, null));
                ExtNumPB.Enable = false;
            }
            else if (DestinationAddressTypePB.Value == "3" || DestinationAddressTypePB.Value == "4")
            {
                // Types "3" and "4" turn the extension number into a text box of at most 24
                // characters drawn from digits, '*', '#' and '+', and disable the SSI.
                ExtNumPB.UiType = ParamUiType.Textbox;
                ExtNumPB.RegexString = "^[0-9*#+]*";
                ExtNumPB.Len = 24;
                ExtNumPB.Enable = true;

                DestinationSSIPB.Enable = false;
            }
            else if (DestinationAddressTypePB.Value == "2")
            {
                // Type "2" uses neither field. Any value not listed here leaves both fields as
                // they were.
                DestinationSSIPB.Enable = false;
                ExtNumPB.Enable = false;
            }
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            ParamBase ConfirmTypePB = null;
            ParamBase DestinationSSIPB = GetPassivityPbByRelationIndex(relation, passivityParamBases, 0);//被叫组或SSI
            ParamBase ExtNumPB = GetPassivityPbByRelationIndex(relation, passivityParamBases, 1);//被叫扩展号码

            if (args == null)
            {
                ConfirmTypePB = GetInitiativePbByRelationIndex(relation, initiativeParamBases, 0);
            }
            else if (args.Source == UpdateSource.UiSource)
            {
                // Both passive values are reset to "0" here, so a value entered under the previous
                // type is not carried into the new one.
                ConfirmTypePB = (args as ValueChangedArgs).CurrentParamBase;
                DestinationSSIPB.Value = "0";
                ExtNumPB.Value = "0";
            }

            // For any other update source ConfirmTypePB stays null, so ChangeParamBaseStatus
            // returns without changing anything.
            ChangeParamBaseStatus(ConfirmTypePB, DestinationSSIPB, ExtNumPB);

            return passivityParamBases;
        }
    }
}
