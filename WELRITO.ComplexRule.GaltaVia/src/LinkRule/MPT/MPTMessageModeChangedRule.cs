/*
 * Reacts to a change of the message-mode parameter by checking the text column of a linked table
 * and reverting rows whose text falls outside an allowed character set. AppliedPassivityBlockRule
 * takes the initiative parameter at relation index 0 and asks NeedUpdateOneTouchCall whether its
 * Value and args.ChangedValue form an accepted pair. If they do, it scans every row of the
 * passivity block at index 0. Only ValueChangedArgs trigger the check; any missing input or other
 * args type yields null.
 */
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.ComplexRule.Helpers.SimpleRule;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace WELRITO.ComplexRule.LinkRule.MPT
{
    public class MPTMessageModeChangedRule : ComlpexRuleBase
    {
        /// <summary>
        /// Matches one or more characters drawn from ASCII digits and letters, whitespace and the
        /// listed punctuation; a text passes only if a single match spans all of it.
        /// </summary>
        const string regexString = @"[0-9a-zA-Z()\[\]\./_~!@#\$%\^\*\s&<>;'\{\}""]+";
        public override int GetLinkType()
        {
            return (int)LinkType.MPT34.LinkType.MPT_MessageModeChanged;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MPT;
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule(
            ICollection<ParamBase> initiativeParamBases,
            ICollection<BlockData> passivityBlockDatas, 
            ComplexLink relation, BaseSourceArgs args, 
            TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || args == null || relation == null || template == null)
                return null;

            if (!(args is ValueChangedArgs))
                return null;
            ParamBase initiativePb = GetInitiativePbByRelationIndex(relation, initiativeParamBases, 0);
            if (initiativePb == null)
                return null;
            // Pairs outside the accepted set leave every row untouched and return null rather than
            // the block collection.
            if (!NeedUpdateOneTouchCall(initiativePb, args as ValueChangedArgs))
                return null;

            // Index 0 of the passivity configuration supplies both the column ParamId and the
            // block whose rows are scanned.
            PassivityBlock messagePb = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);
            BlockData messagePdb = GetPassivityBlockDataByRelationIndex(relation, passivityBlockDatas, 0, template);

            if (messagePb == null || messagePdb == null)
                return null;

            foreach (RowItemParam rpm in messagePdb.Table.RowParams)
            {
                if (rpm != null)
                {

                    ParamBase textMessagePb = rpm.GetParamByParamId(messagePb.ParamId);
                    // A match equal to the whole value exists only when every character is in the
                    // class. For example, "Call 12" gives one full match and is kept, while "Café"
                    // yields only "Caf", so the count is 0 and the row is reverted. An empty value
                    // has no matches, so it is reverted too. Rows lacking the column are skipped.
                    if (textMessagePb != null && new Regex(regexString).Matches(textMessagePb.Value).Cast<Match>().Where(p => p.Value.Equals(textMessagePb.Value)).Count() != 1)
                    {
                        UpdateRowValueHelper.Instance.RevertRowValue(template, rpm);
                    }
                }
            }
            // The collection passed in is returned once the scan finishes, whether or not any row
            // was reverted.
            return passivityBlockDatas;
        }

        /// <summary>
        /// Returns true only when args.ChangedValue is Motorola (2) or Kenwood (3) and the
        /// parameter's Value is Standard (0), Calviria (1) or MPT1327 (4). Every other pair leaves
        /// the rows alone.
        /// </summary>
        private bool NeedUpdateOneTouchCall(ParamBase messageModelPb, ValueChangedArgs args)
        {
            if (messageModelPb == null)
                return false;

            string modifyParamBaseValue = messageModelPb.Value;
            string currentValue = args.ChangedValue;

            if (currentValue != ((int)MessageModelType.Motorola).ToString() &&
                currentValue != ((int)MessageModelType.Kenwood).ToString())
                return false;

            // For this int-backed enum GetHashCode yields the underlying number, so these compare
            // against "0", "1" and "4", just as the casts above yield "2" and "3".
            if (modifyParamBaseValue != MessageModelType.Standard.GetHashCode().ToString() &&
                modifyParamBaseValue != MessageModelType.Calviria.GetHashCode().ToString()&&
                modifyParamBaseValue != MessageModelType.MPT1327.GetHashCode().ToString())
                return false;
            return true;
        }
        private enum MessageModelType
        {
            Standard = 0,
            Calviria = 1,
            Motorola = 2,
            Kenwood = 3,
            MPT1327 = 4,
        }
    }
}
