/*
 * Attaches fleet information to dial ID parameters for link type 8022 on MPT1343 products.
 * AppliedPassivityParamRule first resolves, by enum index, which block and parameter ids the link
 * configures for each source. It then walks the primary table, the group call table, tables three
 * to six, the gateway and "Emery" IDs, and the radio control channel area table. For each row or
 * single parameter, it pairs an ID parameter with a fleet size parameter and a fleet number
 * parameter. SetIdAttachInformation parses those two values into an MPT1343DialRuleAttachInfo and
 * stores it on the ID parameter's UiAttachInformation. Every block is looked up in the given
 * template through BlockDataFactory, so a template is required.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.ComplexRule.Ascertain;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.MPT
{
    /// <summary>
    /// Idc的车队数量和车队大小
    /// 网关的车队数量，车队大小，所在的区域
    /// 信令的车队数量，车队大小
    /// </summary>
    public class MPT1343AttachInfoInit : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MPT1343;
        }

        public override int GetLinkType()
        {
            return 8022;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args,
            TemplateBase template = null)
        {
            // The template is checked here because every table helper searches it for its block.
            if (initiativeParamBases == null ||
                passivityParamBases == null ||
                relation == null ||
                template == null)
            {
                return null;
            }

            // The work only runs when no source args are supplied; any non-null args returns at
            // once with nothing attached.
            if (args != null)
            {
                return null;
            }

            // Each lookup maps an enum index in the link configuration to a parameter id.
            // Passivity entries also carry the BlockId of the table that holds the ID column.
            // Initiative entries give the ids of the fleet size and fleet number columns in the
            // same rows.
            InitiativeParam SystemTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)MPT1343_Initiative_Param.SystemType);
            ParamBase SystemType = initiativeParamBases.FirstOrDefault(x => x.Id == SystemTypeConfig.ParamId);

            InitiativeParam IgnoreSchemeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)MPT1343_Initiative_Param.IgnoreScheme);
            ParamBase IgnoreScheme = initiativeParamBases.FirstOrDefault(x => x.Id == IgnoreSchemeConfig.ParamId);

            PassivityParam PriTable3_IdPbConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (int)MPT1343_Passivity_Param.Pri_TableThree_RowOne_Pb);
            InitiativeParam PriTable3_FleetSizeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)MPT1343_Initiative_Param.Pri_TableThree_FleetSizePb);
            InitiativeParam PriTable3_FleetNumConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)MPT1343_Initiative_Param.Pri_TableThree_FleetNumPb);

            PassivityParam PriTable4_IdPbConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (int)MPT1343_Passivity_Param.Pri_TableFour_RowOne_Pb);
            InitiativeParam PriTable4_FleetSizeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)MPT1343_Initiative_Param.Pri_TableFour_FleetSizePb);
            InitiativeParam PriTable4_FleetNumConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)MPT1343_Initiative_Param.Pri_TableFour_FleetNumPb);

            PassivityParam PriTable5_IdPbConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (int)MPT1343_Passivity_Param.Pri_TableFive_RowOne_Pb);
            InitiativeParam PriTable5_FleetSizeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)MPT1343_Initiative_Param.Pri_TableFive_FleetSizePb);
            InitiativeParam PriTable5_FleetNumConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)MPT1343_Initiative_Param.Pri_TableFive_FleetNumPb);

            PassivityParam PriTable6_IdPbConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (int)MPT1343_Passivity_Param.Pri_TableSix_RowOne_Pb);
            InitiativeParam PriTable6_FleetSizeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)MPT1343_Initiative_Param.Pri_TableSix_FleetSizePb);
            InitiativeParam PriTable6_FleetNumConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)MPT1343_Initiative_Param.Pri_TableSix_FleetNumPb);

            PassivityParam GatewayIdConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (int)MPT1343_Passivity_Param.Gateway_Id);
            InitiativeParam GatewayFleetSizeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)MPT1343_Initiative_Param.Gateway_FleetSizePb);
            InitiativeParam GatewayFleetNumConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)MPT1343_Initiative_Param.Gateway_FleetNumPb);

            PassivityParam EmeryIdConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (int)MPT1343_Passivity_Param.Emery_Id);
            InitiativeParam EmeryFleetSizeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)MPT1343_Initiative_Param.Emery_FleetSizePb);
            InitiativeParam EmeryFleetNumConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)MPT1343_Initiative_Param.Emery_FleetNumPb);

            PassivityParam RadioleCtlChnAreaConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (int)MPT1343_Passivity_Param.RadioleCtlChnArea);
            InitiativeParam RadioleCtlChnFleetSizeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)MPT1343_Initiative_Param.RadioleCtlChnFleetSizePb);
            InitiativeParam RadioleCtlChnFleetNumConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)MPT1343_Initiative_Param.RadioleCtlChnFleetNumPb);

            // String.Equals is an ordinal comparison here, so only the exact text "0" stops the
            // work. A value such as "00" or " 0" goes on to attach fleet info.
            if (SystemType == null) return null;

            if(SystemType.Value.Equals("0") == true)
            {
                return null;
            }

            // These two helpers read their own configuration entries from the relation rather than
            // taking ids from the locals above.
            SetPriTableRow_FleetSizeAndNumPb(template, relation);
            SetGroupTableRow_FleetSizeAndNumPb(template, relation);

            // Table three is held as a 2D table, so the same row treatment is applied to every
            // TableParam inside the block.
            SetTable2D_FleetSizeAndNumPb(template, PriTable3_IdPbConfig.BlockId, PriTable3_IdPbConfig.ParamId, 
                PriTable3_FleetSizeConfig.ParamId, PriTable3_FleetNumConfig.ParamId);

            // Tables four to six are plain tables whose rows are handled by the block-id overload.
            SetTableRow_FleetSizeAndNumPb(template, PriTable4_IdPbConfig.BlockId, PriTable4_IdPbConfig.ParamId,
                PriTable4_FleetSizeConfig.ParamId, PriTable4_FleetNumConfig.ParamId);

            SetTableRow_FleetSizeAndNumPb(template, PriTable5_IdPbConfig.BlockId, PriTable5_IdPbConfig.ParamId,
                PriTable5_FleetSizeConfig.ParamId, PriTable5_FleetNumConfig.ParamId);

            SetTableRow_FleetSizeAndNumPb(template, PriTable6_IdPbConfig.BlockId, PriTable6_IdPbConfig.ParamId,
                PriTable6_FleetSizeConfig.ParamId, PriTable6_FleetNumConfig.ParamId);

            // The gateway and "Emery" sources are single parameters, not table rows. Their ID
            // comes from the passivity list and their fleet values from the initiative list,
            // matched by the configured ParamId.
            ParamBase GatewayId = passivityParamBases.FirstOrDefault(x => x.Id == GatewayIdConfig.ParamId);
            ParamBase GatewayFleetSize = initiativeParamBases.FirstOrDefault(x => x.Id == GatewayFleetSizeConfig.ParamId);
            ParamBase GatewayFleetNum = initiativeParamBases.FirstOrDefault(x => x.Id == GatewayFleetNumConfig.ParamId);

            SetIdAttachInformation(GatewayId, GatewayFleetSize, GatewayFleetNum);

            ParamBase EmeryId = passivityParamBases.FirstOrDefault(x => x.Id == EmeryIdConfig.ParamId);
            ParamBase EmeryFleetSize = initiativeParamBases.FirstOrDefault(x => x.Id == EmeryFleetSizeConfig.ParamId);
            ParamBase EmeryFleetNum = initiativeParamBases.FirstOrDefault(x => x.Id == EmeryFleetNumConfig.ParamId);

            SetIdAttachInformation(EmeryId, EmeryFleetSize, EmeryFleetNum);

            // The radio control channel area parameter takes the place of the ID column for this
            // table.
            SetTableRow_FleetSizeAndNumPb(template, RadioleCtlChnAreaConfig.BlockId, RadioleCtlChnAreaConfig.ParamId,
                RadioleCtlChnFleetSizeConfig.ParamId, RadioleCtlChnFleetNumConfig.ParamId);
            // The method always returns null; its results live only in the UiAttachInformation set
            // on the parameters.
            return null;
        }

        /// <summary>
        /// A block that cannot be found, or one that has no Table2D, is skipped silently with
        /// nothing attached.
        /// </summary>
        private void SetTable2D_FleetSizeAndNumPb(TemplateBase template, int BlockID, int IdCongfig, int FleetSizeConfig, int FleetNumConfig)
        {
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(BlockID, template);
            if (blockData == null || blockData.Table2D == null)
            {
                return;
            }

            foreach (TableParam tableParam in blockData.Table2D.TableParams)
            {
                SetTableRow_FleetSizeAndNumPb(tableParam, IdCongfig, FleetSizeConfig, FleetNumConfig);
            }
        }

        /// <summary>
        /// A row is skipped when either fleet column is missing from it. A missing ID is left for
        /// SetIdAttachInformation to ignore.
        /// </summary>
        private void SetTableRow_FleetSizeAndNumPb(TableParam table, int IdCongfig, int FleetSizeConfig, int FleetNumConfig)
        {
            if (table == null || table.RowParams == null)
            {
                return;
            }

            foreach (RowItemParam rowItemParam in table.RowParams)
            {
                ParamBase Id = rowItemParam.GetParamByParamId(IdCongfig);
                ParamBase FleetSize = rowItemParam.GetParamByParamId(FleetSizeConfig);
                ParamBase FleetNum = rowItemParam.GetParamByParamId(FleetNumConfig);

                if (FleetSize == null || FleetNum == null)
                {
                    continue;
                }

                SetIdAttachInformation(Id, FleetSize, FleetNum);
            }
        }

        /// <summary>
        /// This is the plain-table counterpart of the 2D helper. It uses blockData.Table, and a
        /// missing block or table skips the whole source.
        /// </summary>
        private void SetTableRow_FleetSizeAndNumPb(TemplateBase template, int BlockID, int IdCongfig, int FleetSizeConfig, int FleetNumConfig)
        {
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(BlockID, template);
            if (blockData == null || blockData.Table == null)
            {
                return;
            }

            foreach (RowItemParam Primaryrow in blockData.Table.RowParams)
            {
                ParamBase Id = Primaryrow.GetParamByParamId(IdCongfig);
                ParamBase FleetSize = Primaryrow.GetParamByParamId(FleetSizeConfig);
                ParamBase FleetNum = Primaryrow.GetParamByParamId(FleetNumConfig);

                if (FleetSize == null || FleetNum == null)
                {
                    continue;
                }

                SetIdAttachInformation(Id, FleetSize, FleetNum);
            }
        }

        /// <summary>
        /// In the primary table, the ID column is the NumberIdOneCell entry and the fleet columns
        /// are the FleetSize and FleetNumber entries. All three are read from the same row.
        /// </summary>
        private void SetPriTableRow_FleetSizeAndNumPb (TemplateBase template, ComplexLink relation)
        {
            PassivityParam srcFirstColumnConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (int)MPT1343_Passivity_Param.NumberIdOneCell);
            InitiativeParam destSizeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)MPT1343_Initiative_Param.FleetSize);
            InitiativeParam destNumConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)MPT1343_Initiative_Param.FleetNumber);

            BlockData PriBlockData = BlockDataFactory.Instance.FindBlockData(srcFirstColumnConfig.BlockId, template);
            if (PriBlockData == null || PriBlockData.Table == null)
            {
                return;
            }
            foreach (RowItemParam Primaryrow in PriBlockData.Table.RowParams)
            {
                ParamBase srcId = Primaryrow.GetParamByParamId(srcFirstColumnConfig.ParamId);
                ParamBase destSize = Primaryrow.GetParamByParamId(destSizeConfig.ParamId);
                ParamBase destNum = Primaryrow.GetParamByParamId(destNumConfig.ParamId);

                if (destSize == null || destNum == null)
                {
                    continue;
                }

                SetIdAttachInformation(srcId, destSize, destNum);
            }
        }

        /// <summary>
        /// In the group call table, the GroupCallFirstColumn entry holds the ID and the GroupCall
        /// fleet entries hold the values. The block comes from the ID column's BlockId.
        /// </summary>
        private void SetGroupTableRow_FleetSizeAndNumPb(TemplateBase template, ComplexLink relation)
        {
            PassivityParam srcFirstColumnConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (int)MPT1343_Passivity_Param.GroupCallFirstColumn);
            BlockData groupTableBlockData = BlockDataFactory.Instance.FindBlockData(srcFirstColumnConfig.BlockId, template);
            InitiativeParam destSizeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)MPT1343_Initiative_Param.GroupCall_FleetSize);
            InitiativeParam destNumConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)MPT1343_Initiative_Param.GroupCall_FleetNumber);
            if (groupTableBlockData == null || groupTableBlockData.Table == null)
            {
                return;
            }
            foreach (RowItemParam Primaryrow in groupTableBlockData.Table.RowParams)
            {
                ParamBase srcId = Primaryrow.GetParamByParamId(srcFirstColumnConfig.ParamId);
                ParamBase destSize = Primaryrow.GetParamByParamId(destSizeConfig.ParamId);
                ParamBase destNum = Primaryrow.GetParamByParamId(destNumConfig.ParamId);

                if (destSize == null || destNum == null)
                {
                    continue;
                }

                SetIdAttachInformation(srcId, destSize, destNum);
            }
        }

        /// <summary>
        /// Builds a fresh attach info object for each call, so no state is shared between IDs.
        /// </summary>
        private void SetIdAttachInformation(ParamBase Id ,ParamBase FleetSizePb, ParamBase FleetNumPb)
        {
            MPT1343DialRuleAttachInfo AttachInfo = new MPT1343DialRuleAttachInfo();
            // A missing ID or fleet parameter means no change to the ID.
            if (Id == null || FleetSizePb == null || FleetNumPb == null)
            {
                return;
            }
            // For example, a value of "12" gives FleetNumber 12. A non-numeric value makes
            // int.Parse throw a FormatException, and that aborts the rest of the rule run.
            AttachInfo.FleetNumber = int.Parse(FleetNumPb.Value);
            // Enum.Parse accepts either a member name or a numeric string. A numeric string is
            // accepted even when it matches no defined FleetSize member.
            AttachInfo.FleetSize = (FleetSize)Enum.Parse(typeof(FleetSize), FleetSizePb.Value);
            // Any earlier attach info on this parameter is replaced. If one parameter is reached
            // from more than one source, the last call in AppliedPassivityParamRule's sequence
            // decides its value.
            Id.UiAttachInformation = AttachInfo;
        }
    }
}
