/*
 * Fills in the first row of a newly added group-call table row for MPT1343 (link type 8024). When
 * a row is added to the group-call block and the system-type parameter is "1", it looks up other
 * blocks through the relation's initiative index map. If some group entry is not listed as a
 * background group, the new row takes that group's ID and its call type becomes "1". Otherwise the
 * new row copies its call type, service type and ID from the first row of a separate call-type
 * table. All edits are written onto the added row's parameter objects in place, and the method
 * itself always returns null.
 */
using System;
using WELRITO.DataManager;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Config;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Data.DialService;
using WELRITO.ComplexRule.Helpers;
using WELRITO.Special;

namespace WELRITO.ComplexRule
{
    public class MPT1343SubGroupAddTableRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MPT1343;
        }

        public override int GetLinkType()
        {
            return 8024;
        }

        /// <summary>
        /// Every precondition failure, including a missing template, a non-AddTable source, or an
        /// add to some other block, returns null before any parameter is touched.
        /// </summary>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }


            if (template == null)
            {
                return null;
            }

            // Only table-row additions proceed; value edits, row clears and other sources leave
            // the data unchanged.
            if (args == null || args.Source != CommonBase.BaseDefine.UpdateSource.AddTable)
            {
                return null;
            }

            var AddArgs = args as AddTableArgs;

            // Relation indexes map roles: 1 is the system-type flag, 0 the group ID column of the
            // added row, 6 its call-type column and 8 its service-type column.
            var systemTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            var systemTypeParamBase = initiativeParamBases.FirstOrDefault(u => u.Id == systemTypeConfig.ParamId);

            var GroupCallIDConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var GroupCallServiceTypeConfigId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 6);
            var UniqueCallIDConfigId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 8);

            var summaryblock = BlockDataFactory.Instance.FindBlockData(GroupCallIDConfig.BlockId, template);
            // Continues only for an add into the index-0 block, with the system-type parameter
            // present and equal to "1", and with at least one row in the added table.
            if (args.GetBlockId() != GroupCallIDConfig.BlockId || systemTypeParamBase == null || systemTypeParamBase.Value != "1" || !AddArgs.AddTable.RowParams.Any())
            {
                return null;
            }

            // Indexes 3 and 2 name the group list and the background-group list; indexes 4, 5 and
            // 7 name the call-type table's ID, call-type value and service-type columns.
            var GroupCallIDConfigValueConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3);
            var GroupCallIDConfigValueBlock = BlockDataFactory.Instance.FindBlockData(GroupCallIDConfigValueConfig.BlockId, template);

            var GroupCallTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4);
            var GroupCallTypeBlockValueConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5);
            var GroupCallTypeServcieTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 7);
            var GroupCallTypeRowItems = BlockDataFactory.Instance.FindBlockData(GroupCallTypeConfig.BlockId, template).Table.RowParams;

            var BackGroupIDConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            var BackGroupIDConfigBlockData = BlockDataFactory.Instance.FindBlockData(BackGroupIDConfig.BlockId, template);
            // This query is deferred, so the background IDs are read again for each candidate row
            // tested by Contains in the filter below.
            var backgroundGroupIds = BackGroupIDConfigBlockData.Table.RowParams.Select(x => x.GetParamByParamId(BackGroupIDConfig.ParamId).UiValue);
            //在非背景组中筛选组入例
            var NewGroupItems = GroupCallIDConfigValueBlock.Table.RowParams.Where(x => !backgroundGroupIds.Contains(x.GetParamByParamId(GroupCallIDConfigValueConfig.ParamId).UiValue));


            // Only the first row of the added table is filled; any further rows keep their values.
            var AddTable_GroupIdParamBase_ = AddArgs.AddTable.RowParams.FirstOrDefault().GetParamByParamId(GroupCallIDConfig.ParamId);
            var AddTable_ServiceWorries_ParamBase_ = AddArgs.AddTable.RowParams.FirstOrDefault().GetParamByParamId(UniqueCallIDConfigId.ParamId);

            var AddTable_GroupCallType_ParamBase_ = AddArgs.AddTable.RowParams.FirstOrDefault().GetParamByParamId(GroupCallServiceTypeConfigId.ParamId);
            // For example, if the groups are "11" and "12" and "11" is a background group, the new
            // row gets ID "12", with that row's DialIdType, and call type "1".
            if (NewGroupItems != null && NewGroupItems.Any())
            {
                AddTable_GroupCallType_ParamBase_.SetRamValue("1", false);
                AddTable_GroupIdParamBase_.DialIdType = NewGroupItems.FirstOrDefault().GetParamByParamId(GroupCallIDConfigValueConfig.ParamId).DialIdType;
                AddTable_GroupIdParamBase_.UiValue = NewGroupItems.FirstOrDefault().GetParamByParamId(GroupCallIDConfigValueConfig.ParamId).UiValue;
            }
            else if (GroupCallTypeRowItems != null && GroupCallTypeRowItems.Any())
            {
                // Used only when every group is a background group or there are none; the service
                // type is set here as well, and the ID's DialIdType is cleared to None.
                AddTable_ServiceWorries_ParamBase_.Value = GroupCallTypeRowItems.FirstOrDefault().GetParamByParamId(GroupCallTypeServcieTypeConfig.ParamId).Value;
                AddTable_GroupCallType_ParamBase_.SetRamValue(GroupCallTypeRowItems.FirstOrDefault().GetParamByParamId(GroupCallTypeBlockValueConfig.ParamId).Value, false);
                AddTable_GroupIdParamBase_.DialIdType = DialIdType.None;
                AddTable_GroupIdParamBase_.UiValue = GroupCallTypeRowItems.FirstOrDefault().GetParamByParamId(GroupCallTypeConfig.ParamId).UiValue;
            }

            // The results live in the added row's parameters, so nothing is returned to the
            // caller.
            return null;
        }
    }
}
