/*
 * Restricts which alias data formats may be chosen for a radio alias, based on the widest
 * character in the alias text. The alias comes from the initiative parameter at index 0, and the
 * same list of choices is applied to the two passive parameters at indexes 0 and 1. With no
 * arguments the rule only sets the lists. When the user edits the alias itself, it also moves
 * either selected value off any option the new text no longer allows. Keys "0", "1" and "3" pair
 * with the three name constants in that order.
 */
using System;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System.Collections.Generic;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    public class RadioAliasDataFormatRUle : ComlpexRuleBase
    {
        /// <summary>
        /// Display texts for keys "0", "1" and "3"; both range helpers build their maps from these.
        /// </summary>
        private const String NameFirst = "ISO 7 Bit";
        private const String NameSecond = "ISO 8 Bit";
        private const String NameThird = "16 bit Unicode";


        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }

        public override Int32 GetLinkType()
        {
            return 2036;
        }

        protected override System.Collections.Generic.ICollection<ParamBase> AppliedPassivityParamRule(
            System.Collections.Generic.ICollection<ParamBase> initiativeParamBases,
            System.Collections.Generic.ICollection<ParamBase> passivityParamBases, ComplexLink relation,
            BaseSourceArgs args, TemplateBase template = null)
        {
            // The template has a default of null but must be given; any missing input ends the
            // rule with null.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || template == null)
            {
                return null;
            }
            // Only updates from the user go on; a null args is the separate load case handled
            // further down.
            if ((args != null) && (args.Source != UpdateSource.UserUpper))
            {
                return null;
            }
            // On the passive side, index 0 is the alias data format and index 1 the trunk data
            // format; both get the same range.
            InitiativeParam RadioAliasConfig =
                relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);

            ParamBase RadioAliasParamBase =
                initiativeParamBases.FirstOrDefault(x => x.Id == RadioAliasConfig.ParamId);

            PassivityParam AliasDataFormatConfig =
                relation.PassivityParamCollection.FirstOrDefault(
                    x => x.Index == 0);

            ParamBase AliasDataFormatParamBase =
                passivityParamBases.FirstOrDefault(x => x.Id == AliasDataFormatConfig.ParamId);

            PassivityParam TrunkDataFormatConfig =
                relation.PassivityParamCollection.FirstOrDefault(
                    x => x.Index == 1);

            ParamBase TrunkAliasDataFormatParamBase =
                passivityParamBases.FirstOrDefault(x => x.Id == TrunkDataFormatConfig.ParamId);

            if (RadioAliasParamBase == null || AliasDataFormatParamBase == null || TrunkAliasDataFormatParamBase == null)
            {
                return null;
            }

            // An empty alias has no character to measure, and Max would throw on an empty
            // sequence, so no range is changed.
            if (String.IsNullOrEmpty(RadioAliasParamBase.Value))
            {
                return null;
            }

            // The highest UTF-16 code unit picks the options. "Abc" gives 'c' = 99, so all three
            // keys stay; "é" gives 233, which drops "0"; any unit above 255, including either half
            // of a surrogate pair, leaves only "3".
            Char systemResult = RadioAliasParamBase.Value.ToArray<Char>().Max();
            int currentMaxCharNum = systemResult;
            // Null args marks the load path, which sets ranges but leaves the current values as
            // they are.
            if (args == null)
            {
                SetDataFormatRange(AliasDataFormatParamBase, TrunkAliasDataFormatParamBase, currentMaxCharNum, args);
                return null;
            }
            ValueChangedArgs argTemp = args as ValueChangedArgs;
            // Edits to other parameters, or args of another type, leave both ranges alone.
            if (argTemp == null || argTemp.CurrentParamBase.Id != RadioAliasConfig.ParamId)
            {
                return null;
            }
            ChangedSetDataFormatRange(AliasDataFormatParamBase, TrunkAliasDataFormatParamBase, currentMaxCharNum, args);
            // The passive parameters are returned only on this path, after their ranges and
            // perhaps their values have changed.
            return passivityParamBases;
        }

        /// <summary>
        /// A char code is never negative, so exactly one branch below runs for any input and both
        /// parameters always get a range.
        /// </summary>
        private void SetDataFormatRange(ParamBase AliasDataFormat, ParamBase TrunkAliasDataFormat, int maxCharNum, BaseSourceArgs args)
        {
            Dictionary<string, string> TempKeyValue = new Dictionary<string, string>();
            if (maxCharNum >= 0 && maxCharNum < 128)
            {
                TempKeyValue.Add("0", NameFirst);
                TempKeyValue.Add("1", NameSecond);
                TempKeyValue.Add("3", NameThird);
                AliasDataFormat.SetRange(TempKeyValue);
                TrunkAliasDataFormat.SetRange(TempKeyValue);
            }
            // This is a separate if, not an else; for a code below 128 both it and its else branch
            // are false, so the map is filled only once.
            if (maxCharNum > 127 && maxCharNum < 256)
            {
                TempKeyValue.Add("1", NameSecond);
                TempKeyValue.Add("3", NameThird);
                AliasDataFormat.SetRange(TempKeyValue);
                TrunkAliasDataFormat.SetRange(TempKeyValue);
            }
            else if (maxCharNum > 255)
            {
                TempKeyValue.Add("3", NameThird);
                AliasDataFormat.SetRange(TempKeyValue);
                TrunkAliasDataFormat.SetRange(TempKeyValue);
            }
        }

        /// <summary>
        /// Picks keys the same way as SetDataFormatRange, then moves each selected value that the
        /// new range drops to the lowest key still allowed.
        /// </summary>
        private void ChangedSetDataFormatRange(ParamBase AliasDataFormat, ParamBase TrunkAliasDataFormat, int maxCharNum, BaseSourceArgs args)
        {
            Dictionary<string, string> TempKeyValue = new Dictionary<string, string>();
            if (maxCharNum >= 0 && maxCharNum < 128)
            {
                TempKeyValue.Add("0", NameFirst);
                TempKeyValue.Add("1", NameSecond);
                TempKeyValue.Add("3", NameThird);
                AliasDataFormat.SetRange(TempKeyValue);
                TrunkAliasDataFormat.SetRange(TempKeyValue);
            }
            if (maxCharNum > 127 && maxCharNum < 256)
            {
                TempKeyValue.Add("1", NameSecond);
                TempKeyValue.Add("3", NameThird);
                AliasDataFormat.SetRange(TempKeyValue);
                TrunkAliasDataFormat.SetRange(TempKeyValue);
                // Key "0" is not in this range, so "0" becomes "1"; "1" and "3" are kept.
                if (AliasDataFormat.Value == "0")
                {
                    AliasDataFormat.Value = "1";
                }
                if (TrunkAliasDataFormat.Value == "0")
                {
                    TrunkAliasDataFormat.Value = "1";
                }
            }
            else if (maxCharNum > 255)
            {
                TempKeyValue.Add("3", NameThird);
                AliasDataFormat.SetRange(TempKeyValue);
                TrunkAliasDataFormat.SetRange(TempKeyValue);
                // Only "3" remains, so both "0" and "1" become "3".
                if (AliasDataFormat.Value == "0" || AliasDataFormat.Value == "1")
                {
                    AliasDataFormat.Value = "3";
                }
                if (TrunkAliasDataFormat.Value == "0" || TrunkAliasDataFormat.Value == "1")
                {
                    TrunkAliasDataFormat.Value = "3";
                }
            }
        }
    }
}
