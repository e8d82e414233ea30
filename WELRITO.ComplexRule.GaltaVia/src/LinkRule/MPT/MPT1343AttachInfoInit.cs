/*
 * Attaches fleet number and fleet size data to ID parameters in the template, but only when the
 * system-type parameter exists and its value is not "0". AppliedPassivityParamRule reads the
 * relation's config entries by their Index. Each passive entry gives a block and an ID column, and
 * two initiative entries give the fleet-size and fleet-number columns. The helpers find each block
 * through BlockDataFactory, walk its rows and look up the three parameters by id. They then call
 * SetIdAttachInformation, which parses the values and stores them in the ID parameter's
 * UiAttachInformation. Every path returns null, so the only effect is the in-place change to the
 * template's parameters.
 */
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule.LinkRule.MPT
{
    /// <summary>
    /// Rule registered for the MPT1343 product under the attach-information init link type, and all
    /// of its work happens in AppliedPassivityParamRule.
    /// </summary>
    public class MPT1343AttachInfoInit : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MPT1343;
        }

        public override int GetLinkType()
        {
            return (int)LinkType.MPT1343_Passitivity_AttachInformation_Init;
        }

        /// <summary>
        /// Needs all of the collections, the relation and a template, because every table lookup
        /// goes through the template's blocks. It runs only when args is null.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || template == null)
            {
                return null;
            }
            if (args != null)
            {
                return null;
            }

            #region 联动配置参数

            // Entries are picked by their Index value, not by their position in the collection.
            // FirstOrDefault yields null for an absent index, and the later ParamId or BlockId
            // reads expect every listed index to be configured.
            var SystemTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var SystemType_Pb = initiativeParamBases.FirstOrDefault(x => x.Id == SystemTypeConfig.ParamId);

            var IgnoreSchemeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            var IgnoreScheme_Pb = initiativeParamBases.FirstOrDefault(x => x.Id == IgnoreSchemeConfig.ParamId);

            //1.  线性_ID与机群参数
            var TableId_ParamIdConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3);
            // In each group, the odd initiative index is passed as the fleet-size column and the
            // even index below it as the fleet-number column. For example, 11 gives the size and
            // 10 gives the number for the 2D table.
            var TableIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 11);
            var FleetSizeConfig1 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 10);

            //2. 分组_ID与机群参数
            var GroupId_ParamIdConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4);
            var GroupIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 13);
            var FleetSizeConfig2 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 12);

            //3. 分机_ID与机群参数
            var SubId_ParamIdConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5);
            var SubIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 15);
            var FleetSizeConfig3 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 14);

            //4. 成员机_ID与机群参数
            var MemberId_ParamIdConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 6);
            var MemberIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 17);
            var FleetSizeConfig4 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 16);

            //5.信关台ID和机群
            var GatewayIdConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 7);
            var GatewayFleetSizeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 19);
            var GatewayFleetNumConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 18);

            //6.生态台ID和机群
            var EmeryIdConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 8);
            var EmeryFleetSizeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 21);
            var EmeryFleetNumConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 20);

            //7.操作员ID和机群
            var OperatorId_ParamIdConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 9);
            var OperatorIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 23);
            var FleetSizeConfig5 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 22);

            #endregion 联动配置参数

            if (SystemType_Pb == null)
                return null;

            // A "0" system type stops the rule before any table is touched. Any other value runs
            // all of the groups below in the order written.
            if (SystemType_Pb.Value.Equals("0"))
                return null;


            //1.完成线性Table所在表
            SetPriTableRow_FleetSizeAndNumPb(template, relation);

            //2. 分组_ID与机群,Group表
            SetGroupTableRow_FleetSizeAndNumPb(template, relation);




            ////3. 2DTable表
            SetTable2D_FleetSizeAndNumPb(template, TableId_ParamIdConfig.BlockId,
                 TableId_ParamIdConfig.ParamId, TableIdConfig.ParamId, FleetSizeConfig1.ParamId);



            ///用户页的Table表
            SetTableRow_FleetSizeAndNumPb(template, GroupId_ParamIdConfig.BlockId,
                GroupId_ParamIdConfig.ParamId, GroupIdConfig.ParamId, FleetSizeConfig2.ParamId);

            SetTableRow_FleetSizeAndNumPb(template, SubId_ParamIdConfig.BlockId,
                SubId_ParamIdConfig.ParamId, SubIdConfig.ParamId, FleetSizeConfig3.ParamId);

            SetTableRow_FleetSizeAndNumPb(template, MemberId_ParamIdConfig.BlockId,
                MemberId_ParamIdConfig.ParamId, MemberIdConfig.ParamId, FleetSizeConfig4.ParamId);



            //////5信关台ID和机群
            var GatewayId_Pb = passivityParamBases.FirstOrDefault(x => x.Id == GatewayIdConfig.ParamId);
            var GatewayFleetSize_pb = initiativeParamBases.FirstOrDefault(x => x.Id == GatewayFleetSizeConfig.ParamId);
            var GatewayFleetNum_pb = initiativeParamBases.FirstOrDefault(x => x.Id == GatewayFleetNumConfig.ParamId);

            SetIdAttachInformation(GatewayId_Pb, GatewayFleetSize_pb, GatewayFleetNum_pb);

            //////6生态台ID和机群
            var EmeryId_Pb = passivityParamBases.FirstOrDefault(x => x.Id == EmeryIdConfig.ParamId);
            var EmeryFleetSize_pb = initiativeParamBases.FirstOrDefault(x => x.Id == EmeryFleetSizeConfig.ParamId);
            var EmeryFleetNum_pb = initiativeParamBases.FirstOrDefault(x => x.Id == EmeryFleetNumConfig.ParamId);

            SetIdAttachInformation(EmeryId_Pb, EmeryFleetSize_pb, EmeryFleetNum_pb);


            // Runs last, with passive index 9 and initiative indexes 23 (size) and 22 (number).
            SetTableRow_FleetSizeAndNumPb(template, OperatorId_ParamIdConfig.BlockId,
                OperatorId_ParamIdConfig.ParamId, OperatorIdConfig.ParamId, FleetSizeConfig5.ParamId);

            return null;
        }

        /// <summary>
        /// Hands each TableParam of the block's 2D table to the row overload. A missing block, or a
        /// block without Table2D, leaves the template unchanged.
        /// </summary>
        private void SetTable2D_FleetSizeAndNumPb(TemplateBase template, int BlockID, int IdCongfig, int FleetSizeConfig, int FleetNumConfig)
        {
            var item = BlockDataFactory.Instance.FindBlockData(BlockID, template, false);
            if (item == null || item.Table2D == null)
            {
                return;
            }
            foreach (var TableParam in item.Table2D.TableParams)
            {
                SetTableRow_FleetSizeAndNumPb(TableParam, IdCongfig, FleetSizeConfig, FleetNumConfig);
            }
        }



        /// <summary>
        /// A null table or row list returns at once. A row lacking either fleet parameter is
        /// skipped, and a missing ID parameter is dropped inside SetIdAttachInformation.
        /// </summary>
        private void SetTableRow_FleetSizeAndNumPb(TableParam table, int IdCongfig, int FleetSizeConfig, int FleetNumConfig)
        {
            if (table == null || table.RowParams == null)
                return;

            foreach (var row in table.RowParams)
            {
                var Id_Pb = row.GetParamByParamId(IdCongfig);
                var FleetSize_pb = row.GetParamByParamId(FleetSizeConfig);
                var FleetNum_pb = row.GetParamByParamId(FleetNumConfig);

                if (FleetSize_pb == null || FleetNum_pb == null)
                {
                    continue;
                }
                SetIdAttachInformation(Id_Pb, FleetSize_pb, FleetNum_pb);
            }
        }

        /// <summary>
        /// Resolves the block by id, then applies the same per-row rules as the TableParam overload
        /// to its Table rows.
        /// </summary>
        private void SetTableRow_FleetSizeAndNumPb(TemplateBase template, int BlockID, int IdCongfig, int FleetSizeConfig, int FleetNumConfig)
        {
            var item = BlockDataFactory.Instance.FindBlockData(BlockID, template, false);
            if (item == null || item.Table == null)
            {
                return;
            }
            foreach (var row in item.Table.RowParams)
            {
                var Id_Pb = row.GetParamByParamId(IdCongfig);
                var FleetSize_pb = row.GetParamByParamId(FleetSizeConfig);
                var FleetNum_pb = row.GetParamByParamId(FleetNumConfig);
                if (FleetSize_pb == null || FleetNum_pb == null)
                {
                    continue;
                }
                SetIdAttachInformation(Id_Pb, FleetSize_pb, FleetNum_pb);
            }
        }

        /// <summary>
        /// Passive index 0 gives the block and the ID column, initiative index 7 the fleet-size
        /// column and 6 the fleet-number column.
        /// </summary>
        private void SetPriTableRow_FleetSizeAndNumPb(TemplateBase template, ComplexLink relation)
        {
            var ConfigId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            var FleetSizeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 7);
            var FleetNumConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 6);


            var item = BlockDataFactory.Instance.FindBlockData(ConfigId.BlockId, template, false);
            if (item == null ||item.Table==null)
            {
                return;
            }
            foreach (var row in item.Table.RowParams)
            {
                var Id_Pb = row.GetParamByParamId(ConfigId.ParamId);
                var FleetSize_pb = row.GetParamByParamId(FleetSizeConfig.ParamId);
                var FleetNum_pb = row.GetParamByParamId(FleetNumConfig.ParamId);
                if (FleetSize_pb == null || FleetNum_pb == null)
                {
                    continue;
                }
                SetIdAttachInformation(Id_Pb, FleetSize_pb, FleetNum_pb);
            }
        }


        /// <summary>
        /// 直接读取并转换附加属性
        /// </summary>
        private void SetGroupTableRow_FleetSizeAndNumPb(TemplateBase template, ComplexLink relation)
        {
            // Passive index 1 gives the block and the ID column, initiative index 9 the fleet-size
            // column and 8 the fleet-number column. Rows are not filtered here, because
            // SetIdAttachInformation ignores any row where one of the three parameters is null.
            var GroupId_ParamIdConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);
            var item = BlockDataFactory.Instance.FindBlockData(GroupId_ParamIdConfig.BlockId, template, false);

            var FleetSizeConfig2 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 9);
            var GroupIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 8);

            if(item == null || item.Table == null)
            {
                return;
            }

            foreach (var row in item.Table.RowParams)
            {
                var Id_Pb = row.GetParamByParamId(GroupId_ParamIdConfig.ParamId);
                var FleetSize_pb = row.GetParamByParamId(FleetSizeConfig2.ParamId);
                var FleetNum_pb = row.GetParamByParamId(GroupIdConfig.ParamId);

                SetIdAttachInformation(Id_Pb, FleetSize_pb, FleetNum_pb);
            }
        }

        /// <summary>
        /// Assigns a new object each time, replacing any earlier UiAttachInformation on the ID
        /// parameter. A null argument leaves that parameter untouched.
        /// </summary>
        private void SetIdAttachInformation(ParamBase Id, ParamBase FleetSizePb, ParamBase FleetNumPb)
        {
            MPT1343DialRuleAttachInfo item = new MPT1343DialRuleAttachInfo();
            if (Id == null || FleetSizePb == null || FleetNumPb == null)
                return;

            // int.Parse turns "12" into FleetNumber 12, and throws on a null or non-numeric value.
            item.FleetNumber = int.Parse(FleetNumPb.Value);
            // Enum.Parse accepts a member name or a numeric string and throws on an unknown name.
            // A throw stops the rule partway, with the earlier rows already updated.
            item.FleetSize = (WELRITO.Data.FleetSize)Enum.Parse(typeof(WELRITO.Data.FleetSize), FleetSizePb.Value);

            Id.UiAttachInformation = item;
        }

    }
}
