/*
 * Ties a TETRA destination address type to two dependent fields, a destination SSI and an external
 * number, and enables one of them or neither depending on the type's value.
 * AppliedPassivityParamRule chooses the driving parameter and fetches both dependents from the
 * relation. The driver is relation index 0 on a full refresh and the edited cell on a value
 * change. ChangeParamBaseStatus then sets the dependents' Enable flags, range and input rules.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using WELRITO.Config;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.SingleRule
{
    /// <summary>
    /// 目的地地址类型  目的SSI  外网号码
    /// </summary>
    class DRANONODestinationAddressSSIExtNumType : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 4261;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.TETRA;
        }

        /// <summary>
        /// Values "0" and "1" enable the SSI with range 0..16777215 and disable the external
        /// number. Values "3" and "4" do the reverse, and "2" disables both. Any other value leaves
        /// both dependents as they are. A null driver returns before either dependent is read.
        /// </summary>
        protected void ChangeParamBaseStatus(ParamBase DestinationAddressTypePB, ParamBase DestinationSSIPB, ParamBase ExtNumPB)
        {
            if (DestinationAddressTypePB == null)
                return;
            //目的地地址类型为SSI
            if ((DestinationAddressTypePB.Value == "0") || (DestinationAddressTypePB.Value == "1"))
            {
                DestinationSSIPB.Enable = true; //目的SSI可用

                //修改目的SSI范围值
                base.SetParamBaseRangeService(DestinationSSIPB, this.GetRangeString(0, 16777215, null, null));

                ExtNumPB.Enable = false; //外网号码不可用
            }
            else if ((DestinationAddressTypePB.Value == "3") || (DestinationAddressTypePB.Value == "4"))
            {
                // The external number gets a server-side regex input of digits, '*', '#' and '+',
                // limited to 24 characters. The other branches do not undo these settings.
                ExtNumPB.UiType = ParamUiType.REServerInput;
                ExtNumPB.RegexString = @"^[0-9*#+]*";
                ExtNumPB.Len = 24;

                ExtNumPB.Enable = true; //外网号码可用
                DestinationSSIPB.Enable = false; //目的SSI不可用
            }
            else if (DestinationAddressTypePB.Value == "2")
            {
                DestinationSSIPB.Enable = false; //目的SSI不可用
                ExtNumPB.Enable = false; //外网号码不可用
            }
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if ((initiativeParamBases == null) || (passivityParamBases == null) || (relation == null) || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            // Stays null for any args source other than none or a cell change, so
            // ChangeParamBaseStatus returns without touching the dependents.
            ParamBase initiativeParamBaseTemp = null;

            //被动参数
            var DestinationSSIPB = this.GetPassivityPbByRelationIndex(relation, passivityParamBases, 0);

            //被动参数
            var ExtNumPB = this.GetPassivityPbByRelationIndex(relation, passivityParamBases, 1);

            //获取主动参数
            if (args == null)
            {
                initiativeParamBaseTemp = this.GetInitiativePbByRelationIndex(relation, initiativeParamBases, 0);
            }
            else if (args.Source == UpdateSource.RowCellValueChanged)
            {
                var valueChangedArgs = args as ValueChangedArgs;
                initiativeParamBaseTemp = valueChangedArgs.CurrentParamBase;

                // A user change of the address type clears both dependents to "0" before their
                // state is recomputed, so a value entered for the old type does not carry over. A
                // full refresh keeps the stored values.
                DestinationSSIPB.Value = "0";
                ExtNumPB.Value = "0";
            }

            //改变状态
            ChangeParamBaseStatus(initiativeParamBaseTemp, DestinationSSIPB, ExtNumPB);

            // The passive collection is returned whether or not anything changed.
            return passivityParamBases;
        }
    }
}
