/*
 * When a value-changed event edits the parameter mapped at initiative index 0 to a new value, the
 * rule raises a question through the base message handler. Unless the reply cancels, it empties
 * every row of the table in the block mapped at passivity block index 0. Missing inputs yield
 * null. Any other call returns the passivity blocks as given.
 */
using System.Linq;
using System.Collections.Generic;
using System;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.DataManager;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule.LinkRule.AP
{
    public class FleetSizeChangeRule : WELRITO.ComplexRule.ComlpexRuleBase
    {

        public override int GetLinkType() { return 2095;}
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.G2;
        }
        protected override ICollection<WELRITO.Data.BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<WELRITO.Data.BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
                return null;

            if (template == null || args == null)
                return null;

            // Only value-changed events can trigger the clearing. Any other kind of args falls
            // through and returns passivityBlockDatas untouched.
            if (args is CommonBase.BaseDefine.ValueChangedArgs)
            {
                CommonBase.BaseDefine.ValueChangedArgs e = args as CommonBase.BaseDefine.ValueChangedArgs;

                var modifyId = e.CurrentParamBase.Id;

                // Resolves which initiative parameter is watched: the one whose Id matches the
                // ParamId that the relation maps at initiative index 0.
                var paramId = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId).Id;
                if (modifyId == paramId)
                {
                    // Re-entering the current value raises no question and clears nothing.
                    if (e.CurrentParamBase.Value != e.ChangedValue)
                    {
                        string question = string.Format(LanguagePackage.FindKey("ClearMPT1343List"));
                        MessageEventArgs eventArgs = new MessageEventArgs(question, MessageTypeEnum.Question);

                        base.OnMessageHandler(eventArgs);

                        // The answer is read from eventArgs after OnMessageHandler returns, so
                        // whatever handles the message must set IsCancel before returning.
                        if (!eventArgs.IsCancel)
                        {
                            var blockId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).BlockId;
                            var blockData = BlockDataFactory.Instance.FindBlockData(blockId, template, false);
                            // Each level is checked, so a block with no table or no rows is left
                            // alone.
                            if (blockData != null && blockData.Table != null && blockData.Table.RowParams != null)
                                blockData.Table.RowParams.Clear();
                        }
                    }
                }
            }

            return passivityBlockDatas;
        }
    }
}
