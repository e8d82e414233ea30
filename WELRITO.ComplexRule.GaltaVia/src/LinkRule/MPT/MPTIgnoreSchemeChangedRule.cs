/*
 * Implements an MPT link rule that reacts when the user edits the "ignore scheme" setting on a
 * data form. It then realigns dependent dialing parameters in the template.
 * AppliedPassivityParamRule first calls ShowDialog: turning the setting to "1" raises a warning
 * the user can cancel, and any other value refreshes fleet size and fleet number from each ID's
 * attached dial-rule info via the SetAttachInfo family. When the setting is not "1", the rule
 * rewrites the 1343 contact, subgroup, gateway and emergency IDs through MPTRuleHelper. It then
 * branches on the system dial rule type: SquadPhone cleans the One Touch table, and Normal updates
 * the radio, emergency-call and group IDs. The flag is mirrored into the QueryMPT1343Scheme
 * singleton and the static MPT1343Dial.IgnoreScheme, which other rules read.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.ComplexRule.Helpers;
using WELRITO.ComplexRule.Helpers.Common;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.DataBaseService;
using WELRITO.DataManager;
using WELRITO.Special;

namespace WELRITO.ComplexRule.LinkRule.MPT
{
    /// <summary>
    /// Every related parameter and block is located by its Index in the ComplexLink's
    /// PassivityParamCollection or PassivityBlockCollection, so the index numbers used throughout
    /// must match the link configuration.
    /// </summary>
    public class MPTIgnoreSchemeChangedRule : ComlpexRuleBase
    {
        /// <summary>
        /// Passed to UpdateEmergencyCallId as the emergency ID when the system dial rule is Normal.
        /// </summary>
        private const int _MPTEmergencyId = 3848;
        private const int _MPTGatewayId = 3597;


        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MPT;
        }

        public override int GetLinkType()
        {
            return 8002;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Every argument is required, including template, which defaults to null; a call that
            // omits the template does nothing and returns null.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || args == null || template == null)
            {
                return null;
            }
            // Only edits made through the data form are handled; updates from any other
            // UpdateSource are ignored.
            if (args.Source != UpdateSource.DataFormUpdate)
            {
                return null;
            }
            ValueChangedArgs valueChangedArgs = args as ValueChangedArgs;

            //如果修改的是"忽略Scheme变化"
            if (!ShowDialog(args, relation, template, passivityParamBases))
            {
                // Reached only when the user cancels the warning. It is the one path that hands
                // back the passivity collection; every other path returns null after changing
                // values in place.
                return passivityParamBases;
            }

            // The initiative collection is expected to hold the "ignore scheme" parameter first;
            // only that first element is read.
            ParamBase ignoreSchemeParamBase = initiativeParamBases.FirstOrDefault();    //"忽略Scheme变化" 这个参数

            if (ignoreSchemeParamBase == null)
            {
                return null;
            }
            // The scheme query singleton is told the new setting before the "1" check, so it stays
            // current even when the method returns early.
            QueryMPT1343Scheme.Instance.SetIsIgnoreScheme(ignoreSchemeParamBase.Value);
            // With the setting at "1", none of the contact, subgroup or ID updates below run.
            if (ignoreSchemeParamBase.Value == "1")
            {
                return null;
            }

            // Blocks at indexes 0 and 1 carry the 1343 contact control and block number, and
            // indexes 2 and 3 carry the subgroup block and the logical channel group. Params 7, 8
            // and 9 give the emergency ID, gateway ID and emergency ID type.
            PassivityBlock block0 = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);    //Pri1343联系 控制
            PassivityBlock block1 = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1);    //Pri1343联系 Block号
            PassivityBlock PriSubGroupBlock = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 2);    // 1343 BSS pri subgroup blockid
            PassivityBlock blockGroup = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 3);    // Pri 1343 RR Disptach Logical Channel Group Number
            PassivityParam MPTGatewayIDConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 8); //Gateway Id
            PassivityParam MPTEmergencyIDConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 7);     //Emergency Id.
            PassivityParam MPTEmergencyTypeConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 9);   //Emergency ID Type
            if (block0 != null)
            {
                // Each contact block is updated on its own, so a missing block 0 does not stop
                // block 1 from being refreshed.
                MPTRuleHelper.Instance.UpdateMPT1343Contact(template, block0.BlockId, block0.ParamId);   
            }
            if (block1 != null)
            {
                MPTRuleHelper.Instance.UpdateMPT1343Contact(template, block1.BlockId, block1.ParamId);
            }
            // The subgroup update needs the subgroup block, the group block and block 1 together,
            // with the dial rule fixed to SquadPhone; if any of them is missing, this step is
            // skipped.
            if(PriSubGroupBlock!=null && blockGroup!=null && block1!=null)
            {
                MPTRuleHelper.Instance.UpdateSubGroup(template, PriSubGroupBlock.BlockId, PriSubGroupBlock.ParamId, blockGroup.ParamId, DialRuleType.SquadPhone, block1.BlockId, block1.ParamId);
            }
            if (MPTGatewayIDConfig != null)
            {
                // The gateway value is matched by ParamId among the passivity parameters, not by
                // the config's Index.
                MPTRuleHelper.Instance.UpdateGateWayID(template, passivityParamBases.FirstOrDefault(x => x.Id == MPTGatewayIDConfig.ParamId));
            }
            // Both the emergency ID and its type config must exist. The type's value is turned
            // into a DialIdType first, because UpdateEmergyID needs that type together with the ID
            // parameter.
            if(MPTEmergencyIDConfig!=null &&MPTEmergencyTypeConfig!=null)
            {
                ParamBase EmergencyType = passivityParamBases.FirstOrDefault(x => x.Id == MPTEmergencyTypeConfig.ParamId);
                ParamBase EmergencyParamBase = passivityParamBases.FirstOrDefault(x => x.Id == MPTEmergencyIDConfig.ParamId);
                DialIdType idType = MPTDialExtend.AnalyzingDialIdType(EmergencyType.Value);
                MPTRuleHelper.Instance.UpdateEmergyID(template, idType, EmergencyParamBase);
            }

            // Index 11 holds the system dial rule setting; without it, or without its value among
            // the passivity parameters, the method stops after the updates above.
            PassivityParam systemConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 11);
            if (systemConfig == null)
            {
                return null;
            }
            ParamBase systemParamBase = passivityParamBases.FirstOrDefault(x => x.Id == systemConfig.ParamId);
            if (systemParamBase == null)
            {
                return null;
            }
            DialRuleType type = MPTDialExtend.AnalyzingDialRuleType(systemParamBase.Value);
            // SquadPhone cleans the One Touch table and then returns at the next check, because
            // only Normal goes on to the ID updates.
            if (type == DialRuleType.SquadPhone)
            {
                UpdateOneTouch(relation, args, template);
            }
            if (type != DialRuleType.Normal)
            {
                return null;
            }

            // Reached only for DialRuleType.Normal, so each helper below always receives Normal as
            // its type.
            MPTRuleHelper.Instance.UpdateRadioId(passivityParamBases, type);
            MPTRuleHelper.Instance.UpdateEmergencyCallId(passivityParamBases, type, _MPTEmergencyId);
            MPTRuleHelper.Instance.UpdateGreateId(passivityParamBases, type);


            // Copies the edited parameter's current value into the static flag, the same way
            // ShowDialog does.
            MPT1343Dial.IgnoreScheme = valueChangedArgs.CurrentParamBase.Value;
            return null;
        }



        #region One Touch Process

        /// <summary>
        /// 将OneTouch表格中不在Scheme计划内的SSI改为255 Group
        /// </summary>
        private void UpdateOneTouch(ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Index 12 is the SSI column and index 13 is the call mode column. The table block is
            // found through the call mode config's BlockId, so both columns must sit in that same
            // block.
            PassivityParam oneTouchBlockSSIConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 12);
            PassivityParam oneTouchBlockCallModeConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 13);
            PassivityParam oneTouchBlockModelConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 14);

            // A missing block or a block without a flat table leaves the One Touch rows unchanged.
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(oneTouchBlockCallModeConfig.BlockId, template);
            if (blockData == null || blockData.Table == null)
            {
                return;
            }
            foreach (var rowItemParam in blockData.Table.RowParams)
            {
                ParamBase ssiPb = rowItemParam.GetParamByParamId(oneTouchBlockSSIConfig.ParamId);
                ParamBase callModePb = rowItemParam.GetParamByParamId(oneTouchBlockCallModeConfig.ParamId);
                // The SSI text is parsed as a 16-bit integer and cast to DialIdType. A non-numeric
                // value makes Convert.ToInt16 throw a FormatException.
                DialIdType oldId = (DialIdType)System.Convert.ToInt16(ssiPb.Value);
                // Rows that already hold a Group SSI are skipped, so they are never checked
                // against the scheme plan.
                if (DialIdType.Group == oldId)
                {
                    continue;
                }

                // The check takes the call mode's displayed UiValue together with the parsed ID
                // type. Only rows the scheme plan rejects are rewritten to "255", through
                // InvokeRowValueChanged, so that row-change handling runs as it would for a user
                // edit.
                if (!QueryMPT1343Scheme.Instance.IsInSchemePlan(callModePb.UiValue, oldId))
                {
                    TableRowHelper.Instance.InvokeRowValueChanged(template, rowItemParam, ssiPb.Id, "255");
                }
            }
        }

        #endregion

        /// <summary>
        /// Returns false only when the user cancels the warning. Both other paths return true, so
        /// the caller goes on to its updates.
        /// </summary>
        private bool ShowDialog(BaseSourceArgs args, ComplexLink relation, TemplateBase template, ICollection<ParamBase> passivityParamBases)
        {
            ValueChangedArgs valueChangedArgs = args as ValueChangedArgs;
            // Only a change to "1" raises the localized "IgnoreSchemeChanged" warning. Any other
            // value skips the prompt and refreshes the fleet attachment info instead.
            if (valueChangedArgs.ChangedValue == "1")
            {
                MessageEventArgs messageEventArgs = new MessageEventArgs(LanguagePackage.FindKey("IgnoreSchemeChanged"),
                                                                     MessageTypeEnum.Warning);
                // The handler may set IsCancel on the event args, and that flag is read right
                // after the call returns.
                OnMessageHandler(messageEventArgs);
                if (messageEventArgs.IsCancel)
                {
                    // On cancel, ChangedValue is written to the current parameter through
                    // SetRamValue with the false flag, and the static flag is synced from the
                    // resulting Value.
                    valueChangedArgs.CurrentParamBase.SetRamValue(valueChangedArgs.ChangedValue, false);
                    MPT1343Dial.IgnoreScheme = valueChangedArgs.CurrentParamBase.Value;
                    return false;
                }
                return true;
            }
            // The fleet info is refreshed here, before the caller runs its contact and ID updates.
            SetAttachInfo(relation, passivityParamBases, template);
            MPT1343Dial.IgnoreScheme = valueChangedArgs.CurrentParamBase.Value;
            return true;
        }

        private void SetAttachInfo(ComplexLink relation, ICollection<ParamBase> passivityParamBases, TemplateBase template)
        {
            //Pri表格:DialRuleId,FleetNum,FleetSize
            PassivityParam priTableDialRuleId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 33);
            // Each target has an ID config plus fleet size and fleet number configs, and these are
            // later dereferenced without null checks. All of the indexes 7, 13, 21 to 36 must be
            // present in the link.
            PassivityParam priTableFleetSizeConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 22);
            PassivityParam priTableFleetNumConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 21);

            //Group表格:DialRuleId,FleetNum,FleetSize
            PassivityParam groupTableDialRuleId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 34);
            PassivityParam groupTableFleetSizeConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 24);
            PassivityParam groupTableFleetNumConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 23);

            //Subgroup表格:DialRuleId,FleetNum,FleetSize
            PassivityParam subgroupTableDialRuleId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 35);
            PassivityParam subgroupTableFleetSizeConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 26);
            PassivityParam subgroupTableFleetNumConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 25);

            //基本参数:GatewayId,FleetNum,FleetSize
            PassivityParam paraTableDialRuleId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 36);
            PassivityParam paraTableFleetSizeConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 28);
            PassivityParam paraTableFleetNumConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 27);

            //Emery:EmergencyId,FleetNum,FleetSize
            PassivityParam emeryTableDialRuleId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 7);
            PassivityParam emeryTableFleetSizeConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 30);
            PassivityParam emeryTableFleetNumConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 29);

            //OneTouch表格:DialRuleId,FleetNum,FleetSize
            PassivityParam oneTouchTableDialRuleId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 13);
            PassivityParam oneTouchTableFleetSizeConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 32);
            PassivityParam oneTouchTableFleetNumConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 31);

            //设置Pri表格中ID控件的附加信息
            SetPriTableAttachInfo(template, relation);
            //设置Group表格中ID控件的附加信息
            SetGroupTableAttachInfo(template, relation);
            //设置Subgroup表格中ID控件的附加信息
            SetSubgroupAttachInfo(template, relation);

            // SetTableAttachInfo takes fleet number before fleet size, which is the reverse of
            // SetIdAttachInformation's order. The calls here follow the former.
            SetTableAttachInfo(template, priTableDialRuleId.BlockId, priTableDialRuleId.ParamId, priTableFleetNumConfig.ParamId, priTableFleetSizeConfig.ParamId);
            SetTableAttachInfo(template, groupTableDialRuleId.BlockId, groupTableDialRuleId.ParamId, groupTableFleetNumConfig.ParamId, groupTableFleetSizeConfig.ParamId);
            SetTableAttachInfo(template, subgroupTableDialRuleId.BlockId, subgroupTableDialRuleId.ParamId, subgroupTableFleetNumConfig.ParamId, subgroupTableFleetSizeConfig.ParamId);

            // The gateway and emergency values are single parameters rather than table rows, so
            // they are found by ParamId in the passivity collection and updated directly.
            ParamBase gatewayIdParamBase = passivityParamBases.FirstOrDefault(x => x.Id == paraTableDialRuleId.ParamId);
            ParamBase gatewayFleetSizeParamBase = passivityParamBases.FirstOrDefault(x => x.Id == paraTableFleetSizeConfig.ParamId);
            ParamBase gatewayFleetNumParamBase = passivityParamBases.FirstOrDefault(x => x.Id == paraTableFleetNumConfig.ParamId);
            SetIdAttachInformation(gatewayIdParamBase, gatewayFleetSizeParamBase, gatewayFleetNumParamBase);

            ParamBase emeryIdParamBase = passivityParamBases.FirstOrDefault(x => x.Id == emeryTableDialRuleId.ParamId);
            ParamBase emeryFleetSizeParamBase = passivityParamBases.FirstOrDefault(x => x.Id == emeryTableFleetSizeConfig.ParamId);
            ParamBase emeryFleetNumParamBase = passivityParamBases.FirstOrDefault(x => x.Id == emeryTableFleetNumConfig.ParamId);
            SetIdAttachInformation(emeryIdParamBase, emeryFleetSizeParamBase, emeryFleetNumParamBase);


            // The One Touch table is refreshed last, using call mode config index 13 as its ID
            // column.
            SetTableAttachInfo(template, oneTouchTableDialRuleId.BlockId, oneTouchTableDialRuleId.ParamId, oneTouchTableFleetNumConfig.ParamId, oneTouchTableFleetSizeConfig.ParamId);
        }

        private void SetPriTableAttachInfo(TemplateBase template, ComplexLink relation)
        {
            // Index 0 supplies both the block holding the Pri table and the ParamId of its dial ID
            // column, and indexes 16 and 15 give the fleet size and fleet number columns in the
            // same rows.
            PassivityParam priTableDialIdBlock = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);    //Pri表格:dialId所在的blockId
            PassivityParam priTableFleetSizeConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 16);  //Pri表格:FleetSize所在的ParamId
            PassivityParam priTableFleetNumConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 15);   //Pri表格:FleetNum所在的ParamId

            BlockData priTableDialIdBlockData = BlockDataFactory.Instance.FindBlockData(priTableDialIdBlock.BlockId, template);
            if (priTableDialIdBlockData == null || priTableDialIdBlockData.Table == null)
            {
                return;
            }
            // Each row is handled on its own: a row whose ID has no valid attached rule info keeps
            // its fleet values.
            foreach (var rowItemParam in priTableDialIdBlockData.Table.RowParams)
            {
                ParamBase dialRuleIdParamBase = rowItemParam.GetParamByParamId(priTableDialIdBlock.ParamId);
                ParamBase fleetSizeParamBase = rowItemParam.GetParamByParamId(priTableFleetSizeConfig.ParamId);
                ParamBase fleetNumParamBase = rowItemParam.GetParamByParamId(priTableFleetNumConfig.ParamId);
                SetIdAttachInformation(dialRuleIdParamBase, fleetSizeParamBase, fleetNumParamBase);
            }
        }

        private void SetGroupTableAttachInfo(TemplateBase template, ComplexLink relation)
        {
            // Works like the Pri pass, with index 1 for the dial ID block and column, and indexes
            // 18 and 17 for fleet size and fleet number.
            PassivityParam groupTableDialIdBlock = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);    //Group表格:dialId所在的blockId
            BlockData groupTableDialIdBlockData = BlockDataFactory.Instance.FindBlockData(groupTableDialIdBlock.BlockId, template);

            PassivityParam groupTableFleetSizeConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 18);   //Group表格:FleetSize所在的ParamId
            PassivityParam groupTablefleetNumConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 17);    //Group表格:FleetNum所在的ParamId

            // The lookup happens before the fleet configs are read, but a missing block still ends
            // the method before any row is touched.
            if (groupTableDialIdBlockData == null || groupTableDialIdBlockData.Table == null)
            {
                return;
            }
            foreach (RowItemParam rowItemParam in groupTableDialIdBlockData.Table.RowParams)
            {
                ParamBase dialRuleIdParamBase = rowItemParam.GetParamByParamId(groupTableDialIdBlock.ParamId);
                ParamBase fleetSizeParamBase = rowItemParam.GetParamByParamId(groupTableFleetSizeConfig.ParamId);
                ParamBase fleetNumParamBase = rowItemParam.GetParamByParamId(groupTablefleetNumConfig.ParamId);
                SetIdAttachInformation(dialRuleIdParamBase, fleetSizeParamBase, fleetNumParamBase);
            }
        }

        private void SetSubgroupAttachInfo(TemplateBase template, ComplexLink relation)
        {
            // Index 37 locates the subgroup ID, and indexes 20 and 19 locate fleet size and fleet
            // number.
            PassivityParam subGroupDialIdBlcok = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 37);   //Subgroup表格:dialId所在的blockId
            PassivityParam subgroupTableFleetSizeConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 20);    //Subgroup表格:FleetSize所在的ParamId
            PassivityParam subgroupTableFleetNumConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 19);  //Subgroup表格:FleetNum所在的ParamId

            BlockData subDialIdBlockData = BlockDataFactory.Instance.FindBlockData(subGroupDialIdBlcok.BlockId, template);
            // Subgroup data is read from Table2D, a collection of tables, instead of the flat
            // Table, so a block without Table2D or its TableParams is skipped.
            if (subDialIdBlockData == null || subDialIdBlockData.Table2D == null || subDialIdBlockData.Table2D.TableParams == null)
            {
                return;
            }
            // Every row of every inner table is updated. The fleet number is fetched before the
            // fleet size, but they are still passed in size-then-number order.
            foreach (TableParam tableParam in subDialIdBlockData.Table2D.TableParams)
            {
                foreach (RowItemParam rowItemParam in tableParam.RowParams)
                {
                    ParamBase dialRuleIdParamBase = rowItemParam.GetParamByParamId(subGroupDialIdBlcok.ParamId);
                    ParamBase fleetNumParamBase = rowItemParam.GetParamByParamId(subgroupTableFleetNumConfig.ParamId);
                    ParamBase fleetSizeParamBase = rowItemParam.GetParamByParamId(subgroupTableFleetSizeConfig.ParamId);
                    SetIdAttachInformation(dialRuleIdParamBase, fleetSizeParamBase, fleetNumParamBase);
                }
            }
        }

        /// <summary>
        /// A generic row-by-row pass over a flat table: for each row, the ID, fleet number and
        /// fleet size cells are matched by the given ParamIds.
        /// </summary>
        private void SetTableAttachInfo(TemplateBase template, int BlockId, int IdConfig, int FleetNumConfig, int FleetSizeConfig)
        {
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(BlockId, template);
            if (blockData == null || blockData.Table == null)
            {
                return;
            }
            foreach (var rowItemParam in blockData.Table.RowParams)
            {
                ParamBase IdParamBase = rowItemParam.GetParamByParamId(IdConfig);
                ParamBase fleetNumParamBase = rowItemParam.GetParamByParamId(FleetNumConfig);
                ParamBase fleetSizeParamBase = rowItemParam.GetParamByParamId(FleetSizeConfig);
                // Arguments are reordered to size-then-number to match SetIdAttachInformation's
                // signature.
                SetIdAttachInformation(IdParamBase, fleetSizeParamBase, fleetNumParamBase);
            }
        }

        /// <summary>
        /// Copies fleet size and fleet number from the ID's attached MPT1343DialRuleAttachInfo into
        /// the two given parameters. Nothing is written when the ID's displayed value fails
        /// CheckUiValue or its attachment is not of that type.
        /// </summary>
        private void SetIdAttachInformation(ParamBase Id, ParamBase PriFleetSizePb, ParamBase PriFleetNumPb)
        {
            MPT1343DialRuleAttachInfo priGroupRuleAttachInfo = null;
            if (Id.CheckUiValue(Id.UiValue))
            {
                priGroupRuleAttachInfo = Id.UiAttachInformation as MPT1343DialRuleAttachInfo;
            }
            if (priGroupRuleAttachInfo == null)
            {
                return;
            }
            // FleetSize is cast to int before being converted to text, so the stored value is the
            // number rather than a name. Both writes go through SetRamValue with the false flag.
            PriFleetSizePb.SetRamValue(((int)priGroupRuleAttachInfo.FleetSize).ToString(), false);
            PriFleetNumPb.SetRamValue(priGroupRuleAttachInfo.FleetNumber.ToString(), false);
        }
    }
}
