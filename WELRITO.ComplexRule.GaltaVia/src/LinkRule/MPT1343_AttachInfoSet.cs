/*
 * When a template is loaded, fills fleet size and fleet number parameters from the attach
 * information parsed out of identifier parameters. AppliedPassivityParamRule reads the configured
 * indexes on the link and hands each table block to helpers that walk its rows. These cover a
 * primary table, a group table, a two-dimensional subgroup table and three further tables; two
 * single identifiers are handled directly. Every path ends in SetIdAttachInformation, which does
 * the copying. The rule only writes parameter values and returns null on every path.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule
{
    internal class MPT1343_AttachInfoSet : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MPT1343;
        }

        public override int GetLinkType()
        {
            return 8021;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(
            ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || args == null ||
                template == null)
            {
                return null;
            }
            // Runs only when the update comes from loading a template; any other update source
            // leaves every value untouched.
            if (args.Source != UpdateSource.LoadTemplate)
            {
                return null;
            }

            // Initiative index 0 holds the system type and index 1 the parameter read into
            // IngoreScheme. Both must be present among the initiative parameters, or nothing is
            // written.
            InitiativeParam SystemTypeConfig =
                relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            ParamBase systemType =
                initiativeParamBases.FirstOrDefault(x => x.Id == SystemTypeConfig.ParamId);
            InitiativeParam IgnoreSchemeConfig =
                relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            ParamBase IngoreScheme =
                initiativeParamBases.FirstOrDefault(x => x.Id == IgnoreSchemeConfig.ParamId);
            if (systemType == null || IngoreScheme == null)
            {
                return null;
            }

            // Each group below pairs an initiative identifier at indexes 12 to 17 with passivity
            // indexes for fleet size and fleet number. In each pair the higher passivity index is
            // the size: index 12 uses 7 for size and 6 for number, and index 17 uses 17 and 16.
            InitiativeParam PriFunctionConfig =
                relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 12);
            PassivityParam PriFleetSizeConfig =
                relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 7);
            PassivityParam PriFleetNumConfig =
                relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 6);

            InitiativeParam GroupTableScopeConfig =
                relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 13);
            PassivityParam GroupTableFleetSizeConfig =
                relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 9);
            PassivityParam GroupTableFleetNumConfig =
                relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 8);

            InitiativeParam SubgroupScopeConfig =
                relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 14);
            PassivityParam SubgroupFleetSizeConfig =
                relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 11);
            PassivityParam SubgroupFleetNumConfig =
                relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 10);

            InitiativeParam GatewayIdConfig =
                relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 15);
            PassivityParam GatewayFleetSizeConfig =
                relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 13);
            PassivityParam GatewayFleetNumConfig =
                relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 12);

            InitiativeParam EmeryIdConfig =
                relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 16);
            PassivityParam EmeryFleetSizeConfig =
                relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 15);
            PassivityParam EmeryFleetNumConfig =
                relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 14);
            InitiativeParam HandleOfNorthScopeConfig =
                relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 17);
            PassivityParam HandleOfNorthFleetSizeConfig =
                relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 17);
            PassivityParam HandleOfNorthFleetNumConfig =
                relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 16);
            // A system type value of "0" stops the rule before any value is written.
            if (systemType.Value.Equals("0"))
            {
                return null;
            }

            // Most tables are read from the current template carried by the arguments viewed as
            // TemplateSaveArgs. The group table at initiative index 9 is read from the template
            // parameter instead.
            TemplateSaveArgs saveArgs = args as TemplateSaveArgs;
            SetPriTableAttachInfo(saveArgs.CurrentTemplate, relation);
            SetGroupTableAttachInfo(template, relation);
            SetSubgroupAttachInfo(saveArgs.CurrentTemplate, relation);
            SetTableAttachInfo(saveArgs.CurrentTemplate, PriFunctionConfig.BlockId, PriFunctionConfig.ParamId,
                PriFleetSizeConfig.ParamId, PriFleetNumConfig.ParamId);
            SetTableAttachInfo(saveArgs.CurrentTemplate, GroupTableScopeConfig.BlockId, GroupTableScopeConfig.ParamId,
                GroupTableFleetSizeConfig.ParamId, GroupTableFleetNumConfig.ParamId);
            SetTableAttachInfo(saveArgs.CurrentTemplate, SubgroupScopeConfig.BlockId, SubgroupScopeConfig.ParamId,
                SubgroupFleetSizeConfig.ParamId, SubgroupFleetNumConfig.ParamId);
            // The gateway identifier and the identifier at initiative index 16 are single
            // parameters, not table columns. They are matched in the parameter collections passed
            // in and updated directly.
            ParamBase gatewayIp = initiativeParamBases.FirstOrDefault(x => x.Id == GatewayIdConfig.ParamId);
            ParamBase gatewayFleetSize =
                passivityParamBases.FirstOrDefault(x => x.Id == GatewayFleetSizeConfig.ParamId);
            ParamBase gatewayFleetNum =
                passivityParamBases.FirstOrDefault(x => x.Id == GatewayFleetNumConfig.ParamId);
            SetIdAttachInformation(gatewayIp, gatewayFleetSize, gatewayFleetNum);
            ParamBase EmeryIp = initiativeParamBases.FirstOrDefault(x => x.Id == EmeryIdConfig.ParamId);
            ParamBase EmeryleetSize = passivityParamBases.FirstOrDefault(x => x.Id == EmeryFleetSizeConfig.ParamId);
            ParamBase EmeryleetNum = passivityParamBases.FirstOrDefault(x => x.Id == EmeryFleetNumConfig.ParamId);
            SetIdAttachInformation(EmeryIp, EmeryleetSize, EmeryleetNum);
            SetTableAttachInfo(saveArgs.CurrentTemplate, HandleOfNorthScopeConfig.BlockId, HandleOfNorthScopeConfig.ParamId,
                HandleOfNorthFleetSizeConfig.ParamId, HandleOfNorthFleetNumConfig.ParamId);
            return null;
        }

        /// <summary>
        /// Finds the block in the given template and, for each row of its flat table, passes the
        /// row's identifier, size and number parameters to SetIdAttachInformation. A missing block
        /// or table ends the call with no change.
        /// </summary>
        private void SetTableAttachInfo(TemplateBase template, int BlockId, int IdConfig,
            int FleetSizeConfig, int FleetNumConfig)
        {
            BlockData block = BlockDataFactory.Instance.FindBlockData(BlockId, template);
            if (block == null || block.Table == null)
            {
                return;
            }

            foreach (RowItemParam item in block.Table.RowParams)
            {
                ParamBase IP = item.GetParamByParamId(IdConfig);
                ParamBase num = item.GetParamByParamId(FleetNumConfig);
                ParamBase size = item.GetParamByParamId(FleetSizeConfig);
                SetIdAttachInformation(IP, size, num);
            }
        }

        /// <summary>
        /// Handles a block holding a two-dimensional table, visiting every row of every inner table
        /// with initiative index 11 as the identifier column. Passivity index 5 receives the fleet
        /// size and index 4 the fleet number, as the swapped local names show once traced into the
        /// call.
        /// </summary>
        private void SetSubgroupAttachInfo(TemplateBase template, ComplexLink relation)
        {
            InitiativeParam config =
                relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 11);
            PassivityParam number =
                relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5);
            PassivityParam size =
                relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4);
            BlockData block2D = BlockDataFactory.Instance.FindBlockData(config.BlockId, template);
            if (block2D == null || block2D.Table2D == null || block2D.Table2D.TableParams == null)
            {
                return;
            }

            foreach (TableParam table in block2D.Table2D.TableParams)
            {
                foreach (RowItemParam item in table.RowParams)
                {
                    ParamBase scopeBp = item.GetParamByParamId(config.ParamId);
                    ParamBase fleetNum = item.GetParamByParamId(size.ParamId);
                    ParamBase fleetSize = item.GetParamByParamId(number.ParamId);
                    SetIdAttachInformation(scopeBp, fleetSize, fleetNum);
                }
            }
        }

        /// <summary>
        /// Processes the primary table found through initiative index 6. Passivity index 1 receives
        /// the fleet size and index 0 the fleet number.
        /// </summary>
        private void SetPriTableAttachInfo(TemplateBase template, ComplexLink relation)
        {
            InitiativeParam ip =
                relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 6);
            PassivityParam fs =
                relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);
            PassivityParam fnum =
                relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            BlockData block = BlockDataFactory.Instance.FindBlockData(ip.BlockId, template);
            if (block == null || block.Table == null)
            {
                return;
            }

            foreach (RowItemParam item in block.Table.RowParams)
            {
                ParamBase IP = item.GetParamByParamId(ip.ParamId);
                ParamBase num = item.GetParamByParamId(fs.ParamId);
                ParamBase size = item.GetParamByParamId(fnum.ParamId);
                SetIdAttachInformation(IP, num, size);
            }
        }

        /// <summary>
        /// Processes the group table at initiative index 9, looked up in the template argument.
        /// Passivity index 3 receives the fleet size and index 2 the fleet number; the block is
        /// fetched before the null check, but nothing is read from it until the check passes.
        /// </summary>
        private void SetGroupTableAttachInfo(TemplateBase template, ComplexLink relation)
        {
            InitiativeParam config =
                relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 9);
            BlockData block = BlockDataFactory.Instance.FindBlockData(config.BlockId, template);
            PassivityParam size =
                relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3);
            PassivityParam number =
                relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2);
            if (block == null || block.Table == null)
            {
                return;
            }

            foreach (RowItemParam item in block.Table.RowParams)
            {
                ParamBase scopeBp = item.GetParamByParamId(config.ParamId);
                ParamBase fleetNum = item.GetParamByParamId(number.ParamId);
                ParamBase fleetSize = item.GetParamByParamId(size.ParamId);
                SetIdAttachInformation(scopeBp, fleetSize, fleetNum);
            }
        }

        /// <summary>
        /// Copies the fleet size and fleet number from an identifier's attach information into the
        /// two target parameters as strings.
        /// </summary>
        private void SetIdAttachInformation(ParamBase Id, ParamBase PriFleetSizePb, ParamBase PriFleetNumPb)
        {
            // CheckUiValue is called on the current UI value whenever no attach information is set
            // yet, before the type test below reads UiAttachInformation.
            if (Id.UiAttachInformation == null)
            {
                Id.CheckUiValue(Id.UiValue);
            }

            // If the attach information is not MPT1343DialRuleAttachInfo, including when it is
            // still null afterwards, both targets keep their existing values.
            if (!(Id.UiAttachInformation is MPT1343DialRuleAttachInfo UiAttachInformation))
            {
                return;
            }

            // FleetSize is cast to int before formatting, so a size whose integer value is 3 is
            // stored as "3". FleetNumber is written with its own ToString.
            PriFleetSizePb.SetRamValue(((int)UiAttachInformation.FleetSize).ToString(), false);
            PriFleetNumPb.SetRamValue(UiAttachInformation.FleetNumber.ToString(), false);
        }
    }
}
