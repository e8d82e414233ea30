/*
 * Keeps a passive table's message-selection column in step with a table of quick messages. Each
 * message's ID is used as the stored value and its text as the shown label. Initiative index 0
 * gives the message ID parameter and its block, and index 1 gives the text parameter. Passive
 * index 0 gives the target parameter and its block. The parameter hook runs after a value edit in
 * a non-default row; the block hook runs on row add or delete events or with no args. Both gather
 * the passive rows plus the table's DataTemplate, call SetParamBaseRanges, and return an empty
 * list when they run and null when they skip.
 */
using System;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    public class QuickMessageRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 20130;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Special;
        }

        protected override System.Collections.Generic.ICollection<ParamBase> AppliedPassivityParamRule(
            System.Collections.Generic.ICollection<ParamBase> initiativeParamBases,
            System.Collections.Generic.ICollection<ParamBase> passivityParamBases, ComplexLink relation,
            BaseSourceArgs args, TemplateBase template = null)
        {
            // Null or empty parameter lists, or a missing relation, skip the rule.
            if ((initiativeParamBases == null) || (passivityParamBases == null))
            {
                return null;
            }
            if ((relation == null) || (!initiativeParamBases.Any() || !passivityParamBases.Any()))
            {
                return null;
            }
            // Only row value edits lead to a rebuild; null args and every other argument type
            // return null.
            if ((args == null) || !(args is RowValueChangedArgs))
            {
                return null;
            }
            var arg = args as RowValueChangedArgs;
            // Edits made in the default row are ignored.
            if (arg.IsDefaultRow)
            {
                return null;
            }


            // IDs and texts are both read from the block of the index 0 initiative entry; the
            // block of the index 1 entry is not looked up.
            Int32 messageIdId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            Int32 textMessageContentId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            Int32 messageBlockId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            var messageBlock = BlockDataFactory.Instance.FindBlockData(messageBlockId, template);
            Int32 passivityParamId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            Int32 passivityBlockId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            var passivityBlock = BlockDataFactory.Instance.FindBlockData(passivityBlockId, template);
            // The rows are copied into a new list before DataTemplate is appended, so the template
            // row gets the same range and fallback value without RowParams itself growing.
            var passivityRows = new System.Collections.Generic.List<RowItemParam>(passivityBlock.Table.RowParams);
            passivityRows.Add(passivityBlock.Table.DataTemplate);
            SetParamBaseRanges(messageBlock, passivityRows, messageIdId, textMessageContentId,
                passivityParamId);

            return new System.Collections.Generic.List<ParamBase>();
        }

        protected override System.Collections.Generic.ICollection<BlockData> AppliedPassivityBlockRule(
            System.Collections.Generic.ICollection<ParamBase> initiativeParamBases,
            System.Collections.Generic.ICollection<BlockData> passivityBlockDatas, ComplexLink relation,
            BaseSourceArgs args, TemplateBase template = null)
        {
            if ((initiativeParamBases == null) || (passivityBlockDatas == null))
            {
                return null;
            }
            if ((relation == null) || (!initiativeParamBases.Any() || !passivityBlockDatas.Any()))
            {
                return null;
            }
            // Runs with null args or on batch add, batch delete or single delete; any other
            // argument type returns null.
            if ((args != null) && !(args is BatchAddRowArgs) && !(args is BatchDeleteRowArgs) &&
                !(args is DeleteRowArgs))
            {
                return null;
            }


            Int32 messageIdId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            Int32 textMessageContentId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            Int32 messageBlockId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            var messageBlock = BlockDataFactory.Instance.FindBlockData(messageBlockId, template);
            // Unlike the parameter hook, the passive target here comes from
            // PassivityBlockCollection.
            Int32 passivityParamId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            Int32 passivityBlockId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            var passivityBlock = BlockDataFactory.Instance.FindBlockData(passivityBlockId, template);
            var passivityRows = new System.Collections.Generic.List<RowItemParam>(passivityBlock.Table.RowParams);
            passivityRows.Add(passivityBlock.Table.DataTemplate);
            SetParamBaseRanges(messageBlock, passivityRows,messageIdId,textMessageContentId, passivityParamId);
            return new System.Collections.Generic.List<BlockData>();
        }

        /// <summary>
        /// Builds an ID-to-text map from every message row and sets it as the range of the target
        /// parameter in each passive row. The map is keyed by ID, so only the first row with a given
        /// message ID is kept, and rows without an ID are skipped.
        /// </summary>
        private void SetParamBaseRanges(BlockData messageBlock,
            System.Collections.Generic.List<RowItemParam> passivityRows, Int32 messageIdId, Int32 textMessageContentId,
            Int32 passivityParamId)
        {
            // Message rows come from RowParams only; that table's DataTemplate is not read.
            var messageIdTextMessgeDict = new System.Collections.Generic.Dictionary<string, string>();
            var defaultRows = new System.Collections.Generic.List<RowItemParam>(messageBlock.Table.RowParams);
            foreach (RowItemParam rowItem in defaultRows)
            {
                var messageIdParamBase = rowItem.GetParamByParamId(messageIdId);
                var textMessageContentParamBase = rowItem.GetParamByParamId(textMessageContentId);
                // For example, rows (5, "Hi") and (5, "Bye") give 5 -> "Hi". A row with a null
                // text still adds its ID, with a null label.
                if (messageIdParamBase.Value != null && !messageIdTextMessgeDict.ContainsKey(messageIdParamBase.Value))
                {
                    messageIdTextMessgeDict.Add(messageIdParamBase.Value, textMessageContentParamBase.Value);
                }
            }

            foreach (RowItemParam rowItem in passivityRows)
            {
                var passivityParamBase = rowItem.GetParamByParamId(passivityParamId);
                // The same dictionary is passed as the range of every passive row, including the
                // template row.
                passivityParamBase.SetRange(messageIdTextMessgeDict);
                // A value that is null, or no longer matches any ID, is replaced by the first key
                // the dictionary enumerates. With no message IDs the map is empty, and the value
                // becomes null, the key of the default pair.
                if (passivityParamBase.Value == null || !messageIdTextMessgeDict.ContainsKey(passivityParamBase.Value))
                {
                    passivityParamBase.Value = messageIdTextMessgeDict.FirstOrDefault().Key;
                }
            }
        }
    }
}
