/*
 * When a row in the block of the vocoder-type parameter changes and that row's vocoder-type value
 * is "0", removes every roam-list entry that refers to the row's channel. The entry method keeps
 * only row-change events on that block and turns the changed row's position into a channel number.
 * It then hands that number to the deletion routine, which scans each table of the roam block.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using WELRITO.Data;
using WELRITO.DataManager;


namespace WELRITO.ComplexRule.LinkRule
{
    /// <summary>
    /// 此规则用于同一台机器信道1--信道49,使用是ＩＰ互连功能，信道号为0XFFFF，当释放信道时，需要删除漫游列表内的此信道号
    /// </summary>
    public class XPT_IPConnectDeleteRoamData : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.XPT;
        }
        public override int GetLinkType()
        {
            return 2071;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {

            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any() || relation.PassivityParamCollection == null || !relation.PassivityParamCollection.Any())
            {
                return null;
            }
            var VocoderTypeInitiativeParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var passivityBlock = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);

            // Load and every other update source are ignored, because the rule reacts only to row
            // changes.
            if (args == null)  //加载
                return null;
            if (args.Source != UpdateSource.RowChanged)
            {
                return null;
            }
            var rowArgs = (RowChangedArgs)args;
            if (rowArgs.GetBlockId() != VocoderTypeInitiativeParam.BlockId)
            {
                return null;
            }
            var initPB = rowArgs.CurrentRow.GetParamByParamId(VocoderTypeInitiativeParam.ParamId);
            var blockdata = BlockDataFactory.Instance.FindBlockData(passivityBlock.BlockId, template);
            if (initPB.Value.Equals("0"))
            {
                // The changed row's position in its table identifies the channel whose roam
                // entries are removed.
                int PINConnectIndex = rowArgs.CurrentTable.GetIndex(rowArgs.CurrentRow);
                DeleteChannelFromRoamList(PINConnectIndex, template, blockdata, relation);
            }



            return null;
        }

        private void DeleteChannelFromRoamList(int IPClose_XPTChannelIndex, TemplateBase template, BlockData XPT_RoamBlock, ComplexLink relation)
        {
            if (XPT_RoamBlock == null) return;

            // The zero-based row position is turned into the stored channel number, so table
            // position 0 matches roam entries whose value is "1".
            IPClose_XPTChannelIndex++;
            var Param_PassivityPb = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);
            foreach (TableParam tableParam in XPT_RoamBlock.Table2D.TableParams)
            {
                // Rows are walked from last to first, so removing one does not shift the rows that
                // are still to be checked.
                for (int i = tableParam.RowParams.Count; i > 0; i--)
                {
                    ParamBase pb_XPTChannel = tableParam.RowParams[i - 1].GetParamByParamId(Param_PassivityPb.ParamId);//ParamId为信道号索引
                    // Entries holding "65535" are always kept.
                    if (pb_XPTChannel != null && !pb_XPTChannel.Value.Equals("65535") && pb_XPTChannel.Value.Equals(IPClose_XPTChannelIndex.ToString()))
                    {
                        tableParam.RowParams.RemoveAt(i - 1);
                    }
                }
            }
        }
    }
}
