/*
 * Link rule for MPT1327 products that pre-fills a newly added table row when the add event comes
 * from the block holding the add-row group id param and the system-type param is "1". It prefers
 * the first work group whose group id is not yet listed among the background sub-groups. Failing
 * that, it copies ids from the first row of the base-group block. Every path returns null; the
 * only effect is the edits made in place to the first added row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.DataManager;
using G2CPS.DBService;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule
{
    public class MPT1343SubGroupAddTableRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MPT1327;
        }

        public override int GetLinkType()
        {
            return 8024;
        }
        
        /// <summary>
        /// Acts only on AddTable events; all early exits and the normal path return null.
        /// </summary>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<WELRITO.Data.BusinessData.ParamBase> initiativeParamBases,
            ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {

            if (initiativeParamBases == null
                || passivityBlockDatas == null
                || relation == null
                || !initiativeParamBases.Any()
                || !passivityBlockDatas.Any()
                )
                return null;
            if (template == null)
                return null;
            if (args == null)
                return null;
            switch (args.Source)
            {
                case UpdateSource.AddTable:
                    break;
                default:
                    return null;
            }
            var cArgs = args as AddTableArgs;

            var initiativeParam_WKSystemTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(
                x => x.Index == (int)RelationInitiativeParamIndex.SystemType);
            // Resolves the system-type value through the relation config's param id; the check
            // further down requires it to be "1".
            var systemType = initiativeParamBases.FirstOrDefault(u => u.Id == initiativeParam_WKSystemTypeConfig.ParamId);

            var initiativeParam_WKGroupIDConfig = relation.InitiativeParamCollection.FirstOrDefault(
                x => x.Index == (int)RelationInitiativeParamIndex.WkGroupIDForAddRow);
            var initiativeParam_WKFleetNumConfig = relation.InitiativeParamCollection.FirstOrDefault(
                x => x.Index == (int)RelationInitiativeParamIndex.WkFleetNumForAddRow);
            var initiativeParam_WKBaseIDConfig = relation.InitiativeParamCollection.FirstOrDefault(
                x => x.Index == (int)RelationInitiativeParamIndex.WkBaseIDForAddRow);
            //触发联动关系的块
            BlockDataFactory.Instance.FindBlockData(initiativeParam_WKGroupIDConfig.BlockId,
                template, false);
            // Besides the block and system-type checks, the added table must contain at least one
            // row, because only its first row is filled in.
            if (args.GetBlockId() != initiativeParam_WKGroupIDConfig.BlockId
                || systemType == null
                || systemType.Value != "1"
                || !cArgs.AddTable.RowParams.Any())
            {
                //触发联动关系的块不是任务群组
                return null;
            }
            //工作群组群组号参数配置-被动
            var initiativeParam_WKGroupIDConfig_passivity = relation.InitiativeParamCollection.FirstOrDefault(
                x => x.Index == 3);

            //获取工作群组区块数据
            var wKGroupBlockData = BlockDataFactory.Instance.FindBlockData(initiativeParam_WKGroupIDConfig_passivity.BlockId,
                template, false);
            // Work-group rows come from the block of initiative config index 3, base-group rows
            // from index 4 and background rows from index 2; indexes 5 and 7 give param ids read
            // from the base-group row.
            var wkGroupModelDatas = wKGroupBlockData.Table.RowParams;

            var initiativeParam_BGroupIDConfig_passivity = relation.InitiativeParamCollection.FirstOrDefault(
                x => x.Index == 4);
            var initiativeParam_IndividualIDConfig_passivity = relation.InitiativeParamCollection.FirstOrDefault(
                x => x.Index == 5);

            //个呼小群组群组号参数配置-被动
            var initiativeParam_IGroupIDConfig_passivity = relation.InitiativeParamCollection.FirstOrDefault(
                x => x.Index == 7);

            var baseGroupBlockData = BlockDataFactory.Instance.FindBlockData(initiativeParam_BGroupIDConfig_passivity.BlockId,
                template, false);
            var baseGroupModelDatas = baseGroupBlockData.Table.RowParams;

            var initiativeParam_BGroupIDConfig = relation.InitiativeParamCollection.FirstOrDefault(
                x => x.Index == 2);
            //获取背景小群组区块数据
            var bckGroupBlockData = BlockDataFactory.Instance.FindBlockData(initiativeParam_BGroupIDConfig.BlockId,
                template, false);

            // Compares group ids by their UI values rather than their stored values.
            var baseGroupIds = bckGroupBlockData.Table.RowParams.Select(x => x.GetParamByParamId(initiativeParam_BGroupIDConfig.ParamId).UiValue);

            // Deferred query for work groups whose group id no background sub-group uses yet.
            // Example: background ids 101,102 and work groups 101,103 leave 103, which the new row
            // then receives.
            var addedGroupModel = wkGroupModelDatas.Where(x => !
                baseGroupIds.Contains(
                    x.GetParamByParamId(initiativeParam_WKGroupIDConfig_passivity.ParamId).UiValue));
            // The three targets are read from the first added row using the add-row param ids for
            // group id, fleet number and base id, in that order.
            var baseGroupModelDataParam_BaseGroupId = cArgs.AddTable.RowParams.FirstOrDefault()
                .GetParamByParamId(initiativeParam_WKGroupIDConfig.ParamId);
            var baseGroupModelDataParam_IndividualId = cArgs.AddTable.RowParams.FirstOrDefault()
               .GetParamByParamId(initiativeParam_WKFleetNumConfig.ParamId);
            var baseGroupModelDataParam_FleetNum = cArgs.AddTable.RowParams.FirstOrDefault()
              .GetParamByParamId(initiativeParam_WKBaseIDConfig.ParamId);

            // First choice: the new row's fleet-number param gets "1" in RAM, and its group id
            // takes the unmatched work group's UI value and dial id type.
            if (addedGroupModel != null && addedGroupModel.Any())
            {
                baseGroupModelDataParam_IndividualId.SetRamValue("1", false);
                baseGroupModelDataParam_BaseGroupId.DialIdType =
                addedGroupModel.FirstOrDefault().GetParamByParamId(initiativeParam_WKGroupIDConfig_passivity.ParamId).DialIdType;
                baseGroupModelDataParam_BaseGroupId.UiValue = addedGroupModel.FirstOrDefault().GetParamByParamId(initiativeParam_WKGroupIDConfig_passivity.ParamId).UiValue;
            }
            else if (baseGroupModelDatas != null && baseGroupModelDatas.Any())
            {
                // Fallback: the base-id param takes the first base-group row's index-7 value, and
                // the fleet-number param takes its index-5 value. The group id takes that row's
                // index-4 UI value, with dial id type None.
                baseGroupModelDataParam_FleetNum.Value = (baseGroupModelDatas.FirstOrDefault()
                    .GetParamByParamId(initiativeParam_IGroupIDConfig_passivity.ParamId).Value);
                baseGroupModelDataParam_IndividualId.SetRamValue(baseGroupModelDatas.FirstOrDefault()
                   .GetParamByParamId(initiativeParam_IndividualIDConfig_passivity.ParamId).Value, false);


                baseGroupModelDataParam_BaseGroupId.DialIdType = DialIdType.None;
                baseGroupModelDataParam_BaseGroupId.UiValue =
                    baseGroupModelDatas.FirstOrDefault()
                    .GetParamByParamId(initiativeParam_BGroupIDConfig_passivity.ParamId).UiValue;
            }
            // Also reached when neither source has rows, which leaves the new row unchanged.
            return null;
        }
    }
}
