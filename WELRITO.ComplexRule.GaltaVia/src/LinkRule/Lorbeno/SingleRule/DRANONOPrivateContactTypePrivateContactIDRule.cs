/*
 * Reformats a dependent input field whenever a row's contact type parameter receives a value.
 * AppliedPassivityParamRule accepts only row-value-changed events with non-empty parameter sets
 * and a relation. It then compares the stored value with the incoming one and, if they differ,
 * calls ChangeParamBaseStatus. That method finds parameters in the current row by relation index
 * and, for each handled type code, sets UI type, regex, length and default value on one passive
 * parameter. The passive collection comes back only when a handled type was applied; every other
 * path yields null.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.SingleRule
{
    public class DRANONOPrivateContactTypePrivateContactIDRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 4260;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.TETRA;
        }

        /// <summary>
        /// Looks up the active parameter at relation index 0 and passive parameters at indices 0 to
        /// 2 by id in the current row, so the relation must list them in that order. Returns true
        /// only for type codes 1 to 7.
        /// </summary>
        protected bool ChangeParamBaseStatus(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, RowItemParam currow)
        {
            //主动参数
            var privateContactTypePB = currow.GetParamByParamId(this.GetInitiativePbByRelationIndex(relation, initiativeParamBases, 0).Id);

            // Passive index 0 is reformatted for types 1, 4 and 5, and index 2 for types 2, 3, 6
            // and 7; index 1 is only enabled below.
            var groupIDPB = currow.GetParamByParamId(base.GetPassivityPbByRelationIndex(relation, passivityParamBases, 0).Id);
            var rsiPB = currow.GetParamByParamId(base.GetPassivityPbByRelationIndex(relation, passivityParamBases, 1).Id);
            var extNumberPB = currow.GetParamByParamId(base.GetPassivityPbByRelationIndex(relation, passivityParamBases, 2).Id);
            // Each contact type reshapes one field's input: 1 accepts 0..16777214 within 8 digits,
            // 4 accepts 0..255, and 5 accepts 1 to 6 digits. Each also resets the value to a
            // default that fits.
            if (privateContactTypePB.Value == "1")
            {
                groupIDPB.UiType = ParamUiType.REInput;
                // Line breaks and spaces are stripped after the string is built, so the verbatim
                // layout only serves readability.
                groupIDPB.RegexString = @"^(
                                                  1677721[0-4]
                                                  |1677720[0-9]
                                                  |16777[0-1][0-9][0-9]
                                                  |1677[0-6][0-9][0-9][0-9]
                                                  |167[0-6][0-9][0-9][0-9][0-9]
                                                  |16[0-6][0-9][0-9][0-9][0-9][0-9]
                                                  |1[0-5][0-9][0-9][0-9][0-9][0-9][0-9]
                                                  |0[0-9]?[0-9]?[0-9]?[0-9]?[0-9]?[0-9]?[0-9]
                                                  |[0-9]?[0-9]?[0-9]?[0-9]?[0-9]?[0-9]?[0-9]
                                                  )$"
                                                    .Replace("\r\n", "")
                                                    .Replace(" ", "")
                                                    .Trim();
                // The default "0" matches the last alternative with every optional digit empty,
                // while "16777214" matches the first and "16777215" matches none.
                groupIDPB.Value = "0";
                // Eight characters is the longest input the pattern accepts, for example
                // "01234567" or "15999999".
                groupIDPB.Len = 8;
            }
            else if (privateContactTypePB.Value == "4")
            {
                groupIDPB.UiType = ParamUiType.REInput;
                // Example: "255" matches the first branch, "249" the second, and "7" or "199" the
                // third, while "256" and "260" fail all three.
                groupIDPB.RegexString = @"^(
                                                    25[0-5]
                                                    |2[0-4][0-9]
                                                    |[0-1]?[0-9]?[0-9]
                                                    )$"
                                                    .Replace("\r\n", "")
                                                    .Replace(" ", "")
                                                    .Trim();
                groupIDPB.Len = 3;
                groupIDPB.Value = "0";
            }
            else if (privateContactTypePB.Value == "5")
            {
                //rsi/Tisi[Y/N]y
                groupIDPB.UiType = ParamUiType.REInput;
                // Leading zeros are allowed, so "000123" passes, and any value from 1 to 6 digits
                // is accepted.
                groupIDPB.RegexString = @"^[0-9]{1,6}$";
                groupIDPB.Len = 6;
                groupIDPB.Value = "0";
            }
            else if (privateContactTypePB.Value == "7")
            {
                //外网号码类型 extNumberType/fleetMapNumber [Y / N]y
                extNumberPB.UiType = ParamUiType.REInput;
                extNumberPB.RegexString = @"^[0-9]{1,6}$";
                extNumberPB.Len = 6;
                extNumberPB.Value = "0";
            }
            else if (privateContactTypePB.Value == "6")
            {
                //外网号码类型 extNumberType/fleetMapNumber [Y / N]y
                extNumberPB.UiType = ParamUiType.REInput;
                // Type 6 needs exactly 9 digits, so its default is nine zeros rather than "0".
                extNumberPB.RegexString = @"^[0-9]{9}$";
                extNumberPB.Len = 9;
                extNumberPB.Value = "000000000";
            }
            else if (privateContactTypePB.Value == "2" || privateContactTypePB.Value == "3")
            {
                //外网号码类型 extNumberType/extNumber [Y / N]y
                extNumberPB.UiType = ParamUiType.REInput;
                // Besides digits, '*', '#' and '+' are allowed in any position, up to 24
                // characters, so "+12#*" is valid.
                extNumberPB.RegexString = @"^[0-9*#+]{1,24}$";
                extNumberPB.Len = 24;
                extNumberPB.Value = "0";
            }
            else
            {
                // Unknown types change nothing and return false, which makes the caller return
                // null.
                return false;
            }
            // These enables run only when the type is known.
            privateContactTypePB.Enable = true;
            // The passive parameter at index 1 is enabled here but its format is left unchanged
            // for every type.
            rsiPB.Enable = true;

            return true;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Null or empty inputs exit before any relation-index lookup, which would otherwise
            // run on missing parameters.
            if ((initiativeParamBases == null) || (passivityParamBases == null) || (relation == null) || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            // Only row-value-changed events are handled here.
            if ((args == null) || (UpdateSource.RowValueChanged != args.Source))
            {
                return null;
            }

            var rowArgs = args as RowValueChangedArgs;

            // The edited parameter is found by the id carried in the event, not by relation index,
            // so any row parameter can trigger this check.
            var curParamBase = rowArgs.CurrentRow.GetParamByParamId(rowArgs.ParamId);
            // The rule runs only when the stored value differs from the incoming one, which stops
            // the value resets from re-triggering the rule endlessly.
            bool valueChanged = !curParamBase.Value.Equals(rowArgs.ChangedValue);

            //防止死循环
            if (valueChanged && ChangeParamBaseStatus(initiativeParamBases, passivityParamBases, relation, rowArgs.CurrentRow))
            {
                // The row parameters were edited in place through their ids; the returned
                // collection is the passive set passed in.
                return passivityParamBases;
            }

            // Null here covers both an unchanged value and an unhandled type code.
            return null;
        }
    }
}
