/*
 * Turns off CanUpdateRow on PDC_SLC channel tables, since channel editing does not support
 * multi-select. With no args it resolves four blocks from initiative configs at Index 0 to 3 in
 * the template and clears the flag on every table row of all four. With AddTableArgs it clears the
 * flag only on the newly added table, and any other args return null. When it acts, it returns
 * passivityBlockDatas as given, because only the row flags are changed.
 */
namespace WELRITO.ComplexRule.LinkRule.PDC
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using CommonBase.BaseDefine;
    using WELRITO.Config;
    using WELRITO.Data;
    using WELRITO.Data.BusinessData;
    using WELRITO.DataManager;

    /// <summary>
    /// 频道编辑改变规则
    /// </summary>
    public class TableEditRule : ComlpexRuleBase
    {
        /// <summary>
        /// 专有的产品类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.PDC_SLC;
        }

        /// <summary>
        /// 专有规则类型
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 8000;
        }

        /// <summary>
        ///  被动参数联动规则
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityBlockDatas"></param>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // A template is required because all four blocks are looked up inside it; args may
            // still be null.
            if (relation == null || initiativeParamBases == null || passivityBlockDatas == null || template == null)
            {
                return null;
            }

            if (args == null)
            {
                // Indexes 0 to 3 name the four blocks whose tables are locked; if any config is
                // missing, null is returned before anything changes.
                InitiativeParam departInitiativeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
                InitiativeParam departFileConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
                InitiativeParam channelEditConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
                InitiativeParam importFileConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3);
                if (departInitiativeConfig == null || departFileConfig == null || channelEditConfig == null
                    || importFileConfig == null)
                {
                    return null;
                }

                // All four blocks are resolved before any flag is set, so a missing block leaves
                // every table as it was rather than half updated.
                BlockData departInitiativeBlock = BlockDataFactory.Instance.FindBlockData(departInitiativeConfig.BlockId, template);
                BlockData departFileBlock = BlockDataFactory.Instance.FindBlockData(departFileConfig.BlockId, template);
                BlockData channelEditBlock = BlockDataFactory.Instance.FindBlockData(channelEditConfig.BlockId, template);
                BlockData importFileBlock = BlockDataFactory.Instance.FindBlockData(importFileConfig.BlockId, template);
                if (departInitiativeBlock == null || departFileBlock == null || channelEditBlock == null
                    || importFileBlock == null)
                {
                    return null;
                }

                List<BlockData> list = new List<BlockData>()
                                           {
                                               departInitiativeBlock,
                                               departFileBlock,
                                               channelEditBlock,
                                               importFileBlock
                                           };

                // 修改频道不支持复选
                List<TableParam> tableList = new List<TableParam>();
                // All rows of the four tables are gathered first, then the flag is cleared on
                // each.
                foreach (var blockData in list)
                {
                    tableList.AddRange(blockData.Table2D.TableParams);
                }

                foreach (var tableParam in tableList)
                {
                    tableParam.CanUpdateRow = false;
                }
            }
            else
            {
                // After load, only a table added later still needs the flag, so only
                // AddTableArgs.AddTable is changed here.
                if (args is AddTableArgs)
                {
                    (args as AddTableArgs).AddTable.CanUpdateRow = false;
                }
                else
                {
                    // Any other kind of args is not handled and returns null.
                    return null;
                }
            }

            // The passive blocks are returned unchanged; the rule's effect is the CanUpdateRow
            // flags set above.
            return passivityBlockDatas;
        }
    }
}
