/*
 * Reverts text-message rows whose text contains characters outside an allowed set, but only on one
 * kind of message model change. AppliedPassivityBlockRule acts only on ValueChangedArgs and reads
 * the model parameter at initiative index 0. It asks NeedUpdateOneTouchCall whether the transition
 * calls for a check, then scans every row of the passivity block at index 0. Rows whose text is
 * not matched in full by the regex are passed to UpdateRowValueHelper.RevertRowValue, and the
 * whole passivity block collection is returned. Every early exit returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.ComplexRule.Helpers.SimpleRule;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.ComplexRule.LinkGroup;
using CommonBase.BaseDefine;
using System.Text.RegularExpressions;
namespace WELRITO.ComplexRule.LinkRule.MPT
{
    public class MPTMessageModeChangedRule : ComlpexRuleBase
    {
        /// <summary>
        /// Members are compared by their integer position turned into a string, so Standard is "0",
        /// Calviria "1", Motorola "2", Kenwood "3" and MPT1327 "4"; reordering members changes
        /// those codes.
        /// </summary>
        private enum MessageModelType
        {
            Standard,
            Calviria,
            Motorola,
            Kenwood,
            MPT1327,
        }
        /// <summary>
        /// One-or-more run of ASCII letters, digits, whitespace and the listed punctuation; a text
        /// passes only when a single match covers the whole value.
        /// </summary>
        private const string regexString = @"[0-9a-zA-Z()\[\]\./_~!@#\$%\^\*\s&<>;'\{\}""]+";

        public override int GetLinkType()
        {
            return (int)LinkTypeEnum.MessageRule;
        }
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MPT;
        }
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || args == null || relation == null || template == null) { return null; }
            if(!(args is ValueChangedArgs)){return null;}
            ParamBase messageModelPb = GetInitiativePbByRelationIndex(relation, initiativeParamBases, 0);
            if (messageModelPb == null) { return null; }
            bool needUpdate = NeedUpdateOneTouchCall(messageModelPb, args as ValueChangedArgs);
            if (!needUpdate) { return null; }
            var textMessagePbConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);
            var textMessagePbDatas = GetPassivityBlockDataByRelationIndex(relation, passivityBlockDatas, 0, template);
            if (textMessagePbConfig == null || textMessagePbDatas == null) { return null; }
            foreach (RowItemParam textMessagePbs in textMessagePbDatas.Table.RowParams)
            {
                if (textMessagePbs == null)
                {
                    continue;
                }
                var textMessagePb = textMessagePbs.GetParamByParamId(textMessagePbConfig.ParamId);
                if (textMessagePb == null)
                {
                    continue;
                }
                Regex rg = new Regex(regexString);  
             
                MatchCollection mc= rg.Matches(textMessagePb.Value);
                IEnumerable<Match> iem = mc.Cast<Match>();
                // Counts matches equal to the entire value. Example: "Hi there" gives one match
                // equal to the value, count 1, so the row is kept. "Hi é" gives only the run "Hi
                // ", count 0, so the row is reverted. An empty value has no matches and is
                // reverted too.
                int cout = iem.Where(p => p.Value.Equals(textMessagePb.Value)).Count();
               
                if (cout != 1)
                {
                    UpdateRowValueHelper.Instance.RevertRowValue(template, textMessagePbs);
                }
            }
            return passivityBlockDatas;
        }
        /// <summary>
        /// True only when moving from Standard, Calviria or MPT1327 to Kenwood or Motorola; other
        /// transitions keep messages as they are.
        /// </summary>
        private bool NeedUpdateOneTouchCall(ParamBase messageModelPb, ValueChangedArgs args)
        {
            if (messageModelPb == null) { return false; }
            var modelValue = messageModelPb.Value;
            var changeValue = args.ChangedValue;
            // Requires ChangedValue to be "3" or "2" and the parameter's Value to be "0", "1" or
            // "4". For example, Value "0" with ChangedValue "3" returns true, while Value "2" with
            // ChangedValue "3" returns false.
            if (changeValue != ((int)MessageModelType.Kenwood).ToString() && changeValue != ((int)MessageModelType.Motorola).ToString())
            {
                return false;
            }

            if (modelValue != ((int)MessageModelType.Standard).ToString()
                && modelValue != ((int)MessageModelType.Calviria).ToString()
                && modelValue != ((int)MessageModelType.MPT1327).ToString())
            {
                return false;
            }
            return true;
        }
    }
}
