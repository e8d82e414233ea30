/*
 * Removes roaming-list rows that point at a channel whose IP-connect parameter is "0". This
 * happens only when that channel's row is deleted from the block holding the IP-connect initiative
 * parameter. The deleted row's position in its table, plus one, is taken as the channel number and
 * is compared against a passive parameter in every row of every table in the roaming block. The
 * first call and all other events change nothing, and the rule returns null on every path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using G2CPS.DBService;
using WELRITO.DataManager;
using CommonBase.BaseDefine;
using WELRITO.Data;

namespace WELRITO.ComplexRule.LinkRule
{
    /// <summary>
    /// XPT_IPConnect=0的时候，删除漫游列表里面对应的XPT信道。
    /// </summary>
    public class XPT_IPConnectDeleteRoamData : ComlpexRuleBase
    {
        /// <summary>
        /// 获取复杂规则所属的产品类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.XPT;
        }

        /// <summary>
        /// 获取复杂规则的类型
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 2071;
        }

        /// <summary>
        /// 应用被动参数规则
        /// </summary>
        /// <param name="initiativeParamBases">主动参数集合</param>
        /// <param name="passivityParamBases">被动参数集合</param>
        /// <param name="relation">配置类</param>
        /// <param name="args">事件参数</param>
        /// <param name="template"></param>
        /// <returns>受影响的参数集合</returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, global::WELRITO.Config.ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {

            // Empty or missing parameter sets, or a relation without passive parameters, stop the
            // rule before any lookups.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || initiativeParamBases.Any() == false || passivityParamBases.Any() == false || relation.PassivityParamCollection == null || (!relation.PassivityParamCollection.Any()))
            {
                return null;
            }
            InitiativeParam XPT_IPConnect = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            PassivityBlock PA_XPT_RoamBlock = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);
            // The first pass has nothing to delete.
            if (args == null)//第一次进入
            {
                return null;
            }
            else
            {

                if (args.Source == UpdateSource.TableDataRowDeleted)//列表行被删除
                {
                    RowChangedArgs rva = args as RowChangedArgs;
                    // Deletions from other blocks are ignored.
                    if (rva.GetBlockId() != XPT_IPConnect.BlockId)
                    {
                        return null;
                    }
                    ParamBase XPT_IPConnectPb = rva.CurrentRow.GetParamByParamId(XPT_IPConnect.ParamId);
                    BlockData XPT_RoamBlock = BlockDataFactory.Instance.FindBlockData(PA_XPT_RoamBlock.BlockId, template);
                    // Only a deleted row whose IP-connect value is exactly "0" triggers cleanup.
                    // Any other value leaves the roaming list untouched.
                    if (XPT_IPConnectPb.Value.Equals("0"))
                    {
                        // The row's position within its table serves as the channel's zero-based
                        // index.
                        int IPClose_XPTChannelIndex = rva.CurrentTable.GetIndex(rva.CurrentRow);
                        DeleteChannelFromRoamList(IPClose_XPTChannelIndex, template, XPT_RoamBlock, relation);
                    }

                }
            }
            return null;
        }


        /// <summary>
        /// 删除漫游查询一行的数据
        /// </summary>
        /// <param name="IPClose_XPTChannelIndex">路号</param>
        /// <param name="template">模板数据</param>
        /// <param name="XPT_RoamBlock">漫游查询数据</param>
        /// <param name="relation">关联配置</param>
        private void DeleteChannelFromRoamList(int IPClose_XPTChannelIndex, TemplateBase template, BlockData XPT_RoamBlock, ComplexLink relation)
        {
            if (XPT_RoamBlock == null)//漫游查询没有被打开
            {
                return;
            }
            // Roaming rows store one-based channel numbers, so the row at position 2 matches the
            // text "3".
            IPClose_XPTChannelIndex++;//路号+1
            PassivityBlock PA_XPT_RoamBlock = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);
            //遍历漫游查询表格
            foreach (TableParam table in XPT_RoamBlock.Table2D.TableParams)
            {
                // Walking backwards lets RemoveAt run without shifting rows that have not been
                // visited yet.
                for (int i = table.RowParams.Count; i > 0; i--)
                {
                    ParamBase RoamChannelIndex = table.RowParams[i-1].GetParamByParamId(PA_XPT_RoamBlock.ParamId);
                    // Matching is string equality against the decimal text. A stored "65535" is
                    // never matched, and rows without the parameter are kept.
                    if (RoamChannelIndex != null && !RoamChannelIndex.Value.Equals("65535") && RoamChannelIndex.Value.Equals(IPClose_XPTChannelIndex.ToString()))
                    {
                        table.RowParams.RemoveAt(i - 1);
                    }
                }

            }
        }
    }
}
