/*
 * Fills a newly added row with a free group call id when a group is added. It runs only for the
 * group-call-add update source, and only when the added table belongs to the block of initiative
 * index 0. It collects the ids used in the backup-group table (index 1), then takes the first row
 * of the group call table (index 2), in table order, whose id is not among them. That id and its
 * dial type are copied into the added row, and the row's index 3 parameter is set through
 * SetRamValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using G2CPS.Common.Command;
using G2CPS.Common.DataCache;
using G2CPS.Common.ExtendSequenceCommand;
using G2CPS.Common.ExtendSequenceConfig;
using G2CPS.Common.ExtendSequenceConfig.Logic;
using G2CPS.Common.OperationData;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    /// <summary>
    ///     添加组时，从组呼ID中取第一个未被备份组使用的ID，填入新增行
    /// </summary>
    public class SubGroupAddTableRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.E600;
        }

        public override int GetLinkType()
        {
            return (int) LinkEnum.SubGroupAddTableRule;
        }

        /// <summary>
        /// Returns null on every path. The effect is the in-place change to the first row of the
        /// added table.
        /// </summary>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(
            ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null ||
                !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }
            if (template == null)
            {
                return null;
            }
            // Any other update source leaves the added row as it is.
            if ((args == null) || (args.Source != UpdateSource.GroupCallAddHandle))
            {
                return null;
            }
            var addTableArgs = args as AddTableArgs;

            var dmodStAALocationIF = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var ramStateConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3);
            BlockDataFactory.Instance.FindBlockData(dmodStAALocationIF.BlockId, template, false);
            // The added table must belong to the index 0 block and hold at least one row. Only its
            // first row is filled.
            if (args.GetBlockId() != dmodStAALocationIF.BlockId || !addTableArgs.AddTable.RowParams.Any())
            {
                return null;
            }

            var groupCallIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            var groupCallBlockData = BlockDataFactory.Instance.FindBlockData(groupCallIdConfig.BlockId, template, false);
            var bckGroupIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            var bckGroupBlockData = BlockDataFactory.Instance.FindBlockData(bckGroupIdConfig.BlockId, template, false);

            // Ids are matched as exact Value strings against the backup-group rows.
            var bckIds = bckGroupBlockData.Table.RowParams.Select(x => x.GetParamByParamId(bckGroupIdConfig.ParamId).Value);
            //未被备份组使用的组呼ID
            var freeGroupCalls = groupCallBlockData.Table.RowParams.Where(
                x => !bckIds.Contains(x.GetParamByParamId(groupCallIdConfig.ParamId).Value));

            var groupIdParam = addTableArgs.AddTable.RowParams.FirstOrDefault().GetParamByParamId(dmodStAALocationIF.ParamId);
            var ramStateParam = addTableArgs.AddTable.RowParams.FirstOrDefault().GetParamByParamId(ramStateConfig.ParamId);
            // Example: group call ids 10, 11 and 12 with backup groups using 10 give 11 for the
            // new row. When every id is taken, nothing is written, including the index 3
            // parameter.
            if (freeGroupCalls != null && freeGroupCalls.Any())
            {
                ramStateParam.SetRamValue("1", false);
                // The dial type and the value are both taken from the same free group call row.
                groupIdParam.DialIdType = freeGroupCalls.FirstOrDefault().GetParamByParamId(groupCallIdConfig.ParamId).DialIdType;
                groupIdParam.Value = freeGroupCalls.FirstOrDefault().GetParamByParamId(groupCallIdConfig.ParamId).Value;
            }
            return null;
        }

    }

}
