/*
 * Keeps the DMO ISSI passive parameter tied to another ISSI parameter while a switch parameter is
 * on. Initiative index 0 is the switch, initiative index 1 is the source ISSI, and passive index 0
 * is the DMO ISSI. With the switch at "1", each value change asks the user to confirm. Accepting
 * disables the DMO field and copies the source value into it. Cancelling writes ChangedValue back
 * into the parameter that changed. With the switch at any other value, the DMO field is enabled.
 */
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.SingleRule
{
    /// <summary>
    /// DMO ISSI与TMO ISSI置为相等制
    /// </summary>
    internal class EncCardTMODMORule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 4241;
        }
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.单询呼TFTSB无线补丁站;
        }

        /// <summary>
        /// When the index-0 switch is "1", the DMO ISSI (passive index 0) is locked and, after the
        /// user confirms, copied from the DRANONO ISSI (initiative index 1). Otherwise it becomes
        /// editable again.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // 检查入参是否正确
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                // 入参不正确，不进行处理.
                return null;
            }
            // Both lookups search by the ParamId from the mapping. The mapping must hold indexes 0
            // and 1, and the matching parameters must be in the supplied collection, because the
            // code below dereferences the results without checks.
            ParamBase initParamBase = initiativeParamBases.ToList().
                Find(x => x.Id == relation.InitiativeParamCollection.Find(e => e.Index == 0).ParamId);

            ParamBase DranonoIssiParam = initiativeParamBases.ToList().
               Find(x => x.Id == relation.InitiativeParamCollection.Find(e => e.Index == 1).ParamId);


            ParamBase             dmoIssiParamBase =
                passivityParamBases.ToList().Find(x => x.Id == relation.PassivityParamCollection.Find(e => e.Index == 0).ParamId);

            ValueChangedArgs valueChangedArgs = args as ValueChangedArgs;


            if (initParamBase.Value == "1")
            {
                // On load, when args is null, the field is locked but nothing is copied. The
                // method then returns null at the check below.
                if (args == null)
                {
                    dmoIssiParamBase.Enable = false;
                }
                ValueChangedArgs changedArgs = args as ValueChangedArgs;

                if (changedArgs == null)
                {
                    return null;
                }
                string mesgTip = string.Empty;
                // The tip depends on which field changed, the switch or the DRANONO ISSI. For any
                // other parameter the tip stays empty, but the confirm is still shown.
                if (changedArgs.CurrentParamBase.Id == initParamBase.Id)
                {
                    mesgTip = LanguagePackage.FindKey("DMOISSISetEqualToTMOISSITip");

                }
                else if (changedArgs.CurrentParamBase.Id == DranonoIssiParam.Id)
                {
                    mesgTip = LanguagePackage.FindKey("DMOISSIResetTip");
                }

                // The decision is read back from e.IsCancel after OnMessageHandler returns, so the
                // handler has to answer on this same object before returning.
                MessageEventArgs e = new MessageEventArgs(mesgTip, MessageTypeEnum.Confirm);
                OnMessageHandler(e);
                if (!e.IsCancel)
                {
                    dmoIssiParamBase.Enable = false;
                    dmoIssiParamBase.Value = DranonoIssiParam.Value;
                }
                else
                {
                    // On cancel, the DMO field is left as it was, and the changed parameter is
                    // given ChangedValue from the args.
                    valueChangedArgs.CurrentParamBase.Value = valueChangedArgs.ChangedValue;
                }

            }
            else
            {
                // Re-enabling does not clear or restore the DMO value. It keeps whatever was last
                // copied.
                dmoIssiParamBase.Enable = true;
            }

            return passivityParamBases;
        }
    }
}
