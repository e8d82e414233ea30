/*
 * Warns, and unless the user cancels also empties the row list of a linked table block, when a
 * watched parameter is edited to a different value. AppliedPassivityBlockRule returns null unless
 * the collections are non-empty and the link, template and args are all present. For any other
 * argument type, or an edit that changes nothing, the block collection is returned unchanged.
 */
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule.LinkRule.AP
{
    /// <summary>
    /// Fleet Size值变化，将清除Managed Private Traffic(MPT)列表
    /// </summary>
    public class FleetSizeChangeRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return (int)ComplexRuleType.FleetSizeChange;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IP657QOffice20;
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {

            //如果互动参数Collection为空或者没有互动参数
            if (initiativeParamBases == null ||
                passivityBlockDatas == null ||
                relation == null ||
               !initiativeParamBases.Any() ||
               !passivityBlockDatas.Any())
            {
                return null;
            }

            if (template == null)
            {
                return null;
            }
            if (args == null) {
                return null;
            }

            // Only value-change events are acted on; the watched parameter is the initiative
            // parameter at index 0 of the link.
            if (args is ValueChangedArgs)
            {
                ValueChangedArgs valueChangedArgs = args as ValueChangedArgs;
                var mss = valueChangedArgs.CurrentParamBase.Id;

                var fs = initiativeParamBases.FirstOrDefault(u => u.Id ==
                    relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);

                if (mss == fs.Id)
                {
                    // An edit that keeps the same value raises no prompt and clears nothing.
                    if (valueChangedArgs.CurrentParamBase.Value != valueChangedArgs.ChangedValue)
                    {
                        MessageEventArgs eventArgs = new MessageEventArgs(string.Format(LanguagePackage.FindKey("ClearMPT1343List")), MessageTypeEnum.Warning);
                        OnMessageHandler(eventArgs);
                        // The message handler can set IsCancel; the rows are cleared only when it
                        // stays false.
                        if (!eventArgs.IsCancel)
                        {
                            //将MPT列表清除
                            BlockData blockdata = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).BlockId, template);
                            // The block is found in the template by the link's first passive block
                            // id. Its rows are cleared in place, and these checks leave a block
                            // without a table or row list untouched.
                            if (blockdata.Table != null && blockdata.Table.RowParams!=null) {
                                blockdata.Table.RowParams.Clear();
                            }
                        }
                    }
                }
            }
            // The same passive block collection that was passed in is returned, whether or not
            // rows were cleared.
            return passivityBlockDatas;
        }
    }
}
