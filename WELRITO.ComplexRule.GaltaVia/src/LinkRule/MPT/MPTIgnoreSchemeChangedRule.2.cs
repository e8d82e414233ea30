/*
 * Reacts to a change of the MPT1343 ignore-scheme flag, the first initiative parameter. When the
 * new value is "1" it asks the user to confirm. Any other value first recomputes fleet size and
 * fleet number fields from each ID's UI attach information. Unless the flag is then "1", it
 * rebinds contacts, the subgroup, the gateway ID and the emergency ID through MPTRuleHelper, and
 * reads the system dial rule type to decide the rest: one-touch rows are checked against the
 * scheme plan, or radio, emergency-call and gateway IDs are refreshed. QueryMPT1343Scheme.Instance
 * and the static MPT1343Dial.IgnoreScheme carry the flag's state to other code, so each exit path
 * keeps one or both in step.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using DotNet.Utility;
using WELRITO.ComplexRule.Helpers;
using WELRITO.ComplexRule.Helpers.Common;
using WELRITO.ComplexRule.LinkRuleBase;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.Data.ElementAttribute;
using WELRITO.Data.RelationService;
using WELRITO.DataManager;
using WELRITO.Special;

#endregion

namespace WELRITO.ComplexRule.LinkRule.MPT
{
    /// <summary>
    /// Rule for the MPT1343 product that reacts to the ignore-scheme parameter; every configuration
    /// lookup goes by the Index values of the relation's passive blocks and params.
    /// </summary>
    public class MPTIgnoreSchemeChangedRule : ComlpexRuleBase
    {
        /// <summary>
        /// Passed to UpdateEmergencyCallId as the emergency call ID when the system type is
        /// CenterSwitch.
        /// </summary>
        private const int _MPTEmergencyId = 3848;
        private const int _MPTGatewayId = 3597;
        /// <summary>
        /// Ties this rule to the MPT1343 link product.
        /// </summary>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MPT1343;
        }

        public override int GetLinkType()
        {
            return 8002;
        }

        /// <summary>
        /// Runs only when all arguments are present and the change comes from the initiative
        /// parameter. A call that leaves template at its default of null returns null straight
        /// away. Returns passivityParamBases only when the user cancels the dialog; every other
        /// path returns null, and all updates are made in place on the template and the passed
        /// parameters.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || args == null || template == null) { return null; }
            if (args.Source != UpdateSource.UseInitiativeParamBase) { return null; }

            // Held for the last step, which copies the current parameter's Value into
            // MPT1343Dial.IgnoreScheme.
            ValueChangedArgs baseValueChangedArgs = args as ValueChangedArgs;
            // The dialog runs before the flag is read, so for a non-"1" value the fleet
            // recomputation in SetAttachInfo has already happened by the time the bindings are
            // refreshed.
            bool isSuccess = ShowDialog(args, relation, template, passivityParamBases);
            if (isSuccess == false)
            {
                // Cancel path: the collection comes back unchanged and no binding is refreshed.
                return passivityParamBases;
            }

            /** 建立绑定关系· **/
            PassivityBlock PrimaryContactRelation = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);
            // Blocks are matched by Index: 0 primary contact, 1 test contact, 2 subgroup, 3
            // subgroup contact. Any that are missing stay null, and the updates below are skipped
            // for them.
            PassivityBlock TestContact1Relation = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1);
            PassivityBlock SubGroupRelation = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 2);
            PassivityBlock SubGroupContactRelation = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 3);

            // Param indexes 8, 7 and 9 give the gateway ID, the emergency ID and the emergency
            // type.
            PassivityParam GatewayIDConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 8);
            PassivityParam EmergencyIDConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 7);
            PassivityParam EmergencyTypeConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 9);
            /************************/

            //判断是否忽略配置
            ParamBase IgnoreSchem = initiativeParamBases.FirstOrDefault();
            // An empty initiative collection ends the rule here, after the dialog has already run.
            if (IgnoreSchem == null) { return null; };
            // The flag is pushed to the scheme query before the "1" test, so the query reflects
            // the ignore state even when the updates below are skipped.
            QueryMPT1343Scheme.Instance.SetIsIgnoreScheme(IgnoreSchem.Value);
            // A flag of "1" means the scheme is ignored: no binding is refreshed.
            if (IgnoreSchem.Value == "1") { return null; };

            /**【更新绑定关系】**/
            if (PrimaryContactRelation != null)
            {
                MPTRuleHelper.Instance.UpdateMPT1343Contact(template, PrimaryContactRelation.BlockId, PrimaryContactRelation.ParamId);
            }

            if (TestContact1Relation != null)
            {
                MPTRuleHelper.Instance.UpdateMPT1343Contact(template, TestContact1Relation.BlockId, TestContact1Relation.ParamId);
            }

            // The subgroup update also needs the test contact block, because its block and param
            // IDs go in as the contact reference alongside the OneSelectiveSubGroup rule.
            if (SubGroupRelation != null && SubGroupContactRelation != null && TestContact1Relation != null)
            {
                MPTRuleHelper.Instance.UpdateSubGroup(template,
                                                      SubGroupRelation.BlockId, SubGroupRelation.ParamId, SubGroupContactRelation.ParamId, DialRuleType.OneSelectiveSubGroup,
                                                      TestContact1Relation.BlockId, TestContact1Relation.ParamId);

            }

            if (GatewayIDConfig != null)
            {
                // The gateway parameter is found by matching ParamBase.Id to the config's ParamId;
                // if nothing matches, null is passed on.
                MPTRuleHelper.Instance.UpdateGateWayID(template, passivityParamBases.FirstOrDefault(x => x.Id == GatewayIDConfig.ParamId));
            }
            if (EmergencyIDConfig != null && EmergencyTypeConfig != null)
            {
                 ParamBase EmergencyTypePb = passivityParamBases.FirstOrDefault(x => x.Id == EmergencyTypeConfig.ParamId);
                 ParamBase EmergencyIDPb = passivityParamBases.FirstOrDefault(x => x.Id == EmergencyIDConfig.ParamId);
                 // The emergency type text is parsed into a DialIdType, which decides how
                 // UpdateEmergyID treats the emergency ID parameter.
                 DialIdType EmergencyDialIdType = MPTDialExtend.AnalyzingDialIdType(EmergencyTypePb.Value);
                 MPTRuleHelper.Instance.UpdateEmergyID(template, EmergencyDialIdType, EmergencyIDPb);
            }

            // Index 11 holds the system type. Without it, or without a matching parameter, the
            // rule stops after the binding updates.
            PassivityParam systemConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 11);
            if (systemConfig == null) { return null; }
            ParamBase systemPb = passivityParamBases.FirstOrDefault(x => x.Id == systemConfig.ParamId);
            if (systemPb == null) { return null; }
            DialRuleType systemType = MPTDialExtend.AnalyzingDialRuleType(systemPb.Value);

            // With OneSelectiveSubGroup the one-touch rows are checked, and then the CenterSwitch
            // test below returns null, so the ID updates never run for that type.
            if (systemType == DialRuleType.OneSelectiveSubGroup)
            {
                UpdateOneTouch(relation, args, template);
            } 
            // Only CenterSwitch goes on to the radio, emergency-call and gateway ID updates; every
            // other type ends here.
            if (systemType != DialRuleType.CenterSwitch)
            {
                return null;
            }
            MPTRuleHelper.Instance.UpdateRadioId(passivityParamBases, systemType);
            MPTRuleHelper.Instance.UpdateEmergencyCallId(passivityParamBases, systemType, _MPTEmergencyId);
            MPTRuleHelper.Instance.UpdateGreateId(passivityParamBases, systemType);

            // The static flag is only synced here on the CenterSwitch path; the other paths rely
            // on ShowDialog or the scheme query having been set earlier.
            MPT1343Dial.IgnoreScheme = baseValueChangedArgs.CurrentParamBase.Value;
            return null;
        }

        /// <summary>
        /// Walks the table whose block comes from the index 13 config. Each row's index 12 value is
        /// parsed as a DialIdType and the row's index 13 UI value is checked against the scheme
        /// plan. Rows that fail the check have their index 12 field set to "255" through the row
        /// value-changed path, so the usual row handlers run.
        /// </summary>
        private void UpdateOneTouch(ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            PassivityParam PGFF_InfoConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 12);
            PassivityParam PGFF_TableConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 13);
            PassivityParam PGFF_TableKnobConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 14);

            BlockData blockData = BlockDataFactory.Instance.FindBlockData(PGFF_TableConfig.BlockId, template);
            if (blockData == null || blockData.Table == null) { return; }

            foreach (RowItemParam rowItem in blockData.Table.RowParams)
            {
                 ParamBase PGFF_InfoPb = rowItem.GetParamByParamId(PGFF_InfoConfig.ParamId);
                 ParamBase PGFF_TablePb = rowItem.GetParamByParamId(PGFF_TableConfig.ParamId);
                 // Convert.ToInt16 turns null text into 0 and throws FormatException on
                 // non-numeric text; the number is then cast to DialIdType.
                 DialIdType TableDialID = (DialIdType)Convert.ToInt16(PGFF_InfoPb.Value);
                 // Rows whose ID type is Invalid are left as they are.
                 if (TableDialID == DialIdType.Invalid) { continue; }
                 bool result = QueryMPT1343Scheme.Instance.IsInSchemePlan(PGFF_TablePb.UiValue, TableDialID);
                 if (result == false)
                 {
                   // The value change goes through InvokeRowValueChanged rather than a direct set,
                   // so row-change handling fires for this row.
                   TableRowHelper.Instance.InvokeRowValueChanged(template, rowItem, PGFF_InfoConfig.Id, "255");
                 }
            }
        }

        /// <summary>
        /// Returns false only when the user cancels the confirmation for the value "1". A confirmed
        /// "1" returns true without touching the static flag. Any other value recomputes fleet data
        /// through SetAttachInfo, syncs MPT1343Dial.IgnoreScheme and returns true.
        /// </summary>
        private bool ShowDialog(BaseSourceArgs args, ComplexLink relation, TemplateBase template, ICollection<ParamBase> passivityParamBases)
        {
             ValueChangedArgs baseValueChangedArgs = args as ValueChangedArgs;
             if (baseValueChangedArgs.ChangedValue == "1")
               {
                   // The prompt text comes from the language package by key; the message handler
                   // reports the user's choice through IsCancel.
                   MessageEventArgs messageArgs = new MessageEventArgs(LanguagePackage.FindKey("IgnoreSchemeChanged"), MessageTypeEnum.YesNo);
                   OnMessageHandler(messageArgs);
                   if (messageArgs.IsCancel)
                   {
                      // On cancel, SetRamValue is called with the changed value and false, and the
                      // parameter's resulting Value is mirrored into the static flag before
                      // reporting failure.
                      baseValueChangedArgs.CurrentParamBase.SetRamValue(baseValueChangedArgs.ChangedValue, false);
                      MPT1343Dial.IgnoreScheme = baseValueChangedArgs.CurrentParamBase.Value;
                      return false;
                   }
                   return true;
               }
             else 
             {
                 // Fleet fields are recomputed before the flag is synced, so code that reads the
                 // static flag sees fields that already match the new state.
                 SetAttachInfo(relation, passivityParamBases, template);
                 MPT1343Dial.IgnoreScheme = baseValueChangedArgs.CurrentParamBase.Value;
                 return true;
            }
    }

        #region privateMethod
        /// <summary>
        /// Reads every config by Index and dereferences each one without a null check, so every
        /// index used here must exist in the relation. Each ID source comes with a fleet size and a
        /// fleet number field: gateway 36, 28, 27; emergency 7, 30, 29. In the SetTableAttachInfo
        /// calls, the second and third param IDs passed are used as fleet size and fleet number.
        /// Index 7 is the same emergency ID config that the main method reads.
        /// </summary>
        private void SetAttachInfo(ComplexLink relation, ICollection<ParamBase> passivityParamBases, TemplateBase template)
        {
            /** 取得配置· **/
            PassivityParam PGFF_InfoConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 33);
            PassivityParam PGFF_TableConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 22);
            PassivityParam PGFF_RrofPartConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 21);

            PassivityParam GeriTrunking_InfoConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 34);
            PassivityParam GeriTrunking_TableName1Config = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 24);
            PassivityParam GeriTrunking_TableName2Config = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 23);

            PassivityParam LCR_InfoConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 35);
            PassivityParam LCR_TableName1Config = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 26);
            PassivityParam LCR_TableName2Config = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 25);

            PassivityParam GatewayIdConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 36);
            PassivityParam GatewayFleetSizeConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 28);
            PassivityParam GatewayFleetNumConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 27);
            PassivityParam EmeryIdConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 7);
            PassivityParam EmeryFleetSizeConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 30);
            PassivityParam EmeryFleetNumConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 29);
            PassivityParam PGFF_TableKnobConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 13);
            PassivityParam PGFF_InfoKnobConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 32);
            PassivityParam PGFF_TableInfoKnobConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 31);


            /************************/
            //调度机联系人处理
   
            SetPriTableAttachInfo(template, relation);
            //常用组处理
            SetGroupTableAttachInfo(template, relation);

            //一键选组处理
            SetSubgroupAttachInfo(template, relation);
            //全呼组处理
            SetTableAttachInfo(template, PGFF_InfoConfig.BlockId, PGFF_InfoConfig.ParamId, PGFF_TableConfig.ParamId, PGFF_RrofPartConfig.ParamId);
            //Geri组外联处理
            SetTableAttachInfo(template, GeriTrunking_InfoConfig.BlockId, GeriTrunking_InfoConfig.ParamId, GeriTrunking_TableName1Config.ParamId, GeriTrunking_TableName2Config.ParamId);
            //LCR组外联处理
            SetTableAttachInfo(template, LCR_InfoConfig.BlockId, LCR_InfoConfig.ParamId, LCR_TableName1Config.ParamId, LCR_TableName2Config.ParamId);
            //网关处理
            ParamBase GatewayId = passivityParamBases.FirstOrDefault(x => x.Id == GatewayIdConfig.ParamId);
            // The gateway and emergency fields are single parameters in passivityParamBases, not
            // table rows, so they are matched by Id and handled once.
            ParamBase GatewayFleetSize = passivityParamBases.FirstOrDefault(x => x.Id == GatewayFleetSizeConfig.ParamId);
            ParamBase GatewayFleetNum = passivityParamBases.FirstOrDefault(x => x.Id == GatewayFleetNumConfig.ParamId);
            // A missing gateway ID parameter would be dereferenced inside SetIdAttachInformation,
            // so the parameter must be present in the passed collection.
            SetIdAttachInformation(GatewayId, GatewayFleetSize, GatewayFleetNum);
            //紧急组处理
            ParamBase EmeryId = passivityParamBases.FirstOrDefault(x => x.Id == EmeryIdConfig.ParamId);
            ParamBase EmeryFleetSize = passivityParamBases.FirstOrDefault(x => x.Id == EmeryFleetSizeConfig.ParamId);
            ParamBase EmeryFleetNum = passivityParamBases.FirstOrDefault(x => x.Id == EmeryFleetNumConfig.ParamId);
            SetIdAttachInformation(EmeryId, EmeryFleetSize, EmeryFleetNum);
            //一键选组处理
            SetTableAttachInfo(template, PGFF_TableKnobConfig.BlockId, PGFF_TableKnobConfig.ParamId, PGFF_InfoKnobConfig.ParamId, PGFF_TableInfoKnobConfig.ParamId);
        }
        /// <summary>
        /// For each row of the table in the index 0 config's block, uses that config's param as the
        /// ID and writes fleet size (index 16) and fleet number (index 15) into the same row.
        /// </summary>
        private void SetPriTableAttachInfo(TemplateBase template, ComplexLink relation)
        {
            /** 取得配置· **/

            PassivityParam PriTableBlock = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            PassivityParam PriFleetSize = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 16);
            PassivityParam PriFleetNum = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 15);
            /*********************/
            /** 操作调度机联系人批量表 **/
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(PriTableBlock.BlockId, template);
            // A missing block or a block without a one-dimensional table leaves the rows
            // untouched.
            if (blockData == null || blockData.Table == null) { return; }

            foreach (RowItemParam rowItem in blockData.Table.RowParams)
            {
                ParamBase Id = rowItem.GetParamByParamId(PriTableBlock.ParamId);
                ParamBase PriFleetSizePb = rowItem.GetParamByParamId(PriFleetSize.ParamId);
                ParamBase PriFleetNumPb = rowItem.GetParamByParamId(PriFleetNum.ParamId);

                SetIdAttachInformation(Id, PriFleetSizePb, PriFleetNumPb);
            }
        }
        /// <summary>
        /// Same row pass as the primary table, using index 1 for the block and ID and indexes 18
        /// and 17 for fleet size and fleet number.
        /// </summary>
        private void SetGroupTableAttachInfo(TemplateBase template, ComplexLink relation)
        {
            /** 取得配置· **/
             PassivityParam GroupBlock = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);
             BlockData blockData = BlockDataFactory.Instance.FindBlockData(GroupBlock.BlockId, template);
             PassivityParam GroupFleetSize = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 18);
             PassivityParam GroupFleetNum = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 17);
             /*********************/

             if (blockData == null || blockData.Table == null) { return; }

             foreach (RowItemParam rowItem in blockData.Table.RowParams)
             {
                    ParamBase Id = rowItem.GetParamByParamId(GroupBlock.ParamId);
                    ParamBase GroupFleetSizePb = rowItem.GetParamByParamId(GroupFleetSize.ParamId);
                    ParamBase GroupFleetNumPb = rowItem.GetParamByParamId(GroupFleetNum.ParamId);

                    SetIdAttachInformation(Id, GroupFleetSizePb, GroupFleetNumPb);
             }
        }
        /// <summary>
        /// Subgroup data sits in a two-dimensional block, so every row of every table in Table2D is
        /// visited, with index 37 as the ID and indexes 20 and 19 for fleet size and fleet number.
        /// </summary>
        private void SetSubgroupAttachInfo(TemplateBase template, ComplexLink relation)
        {
            /** 取得配置· **/
            PassivityParam SubGroupBlock = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 37);
            PassivityParam SubFleetSize = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 20);
            PassivityParam SubFleetNum = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 19);
           /*********************/
            /** 操作常用通话组批量表 **/
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(SubGroupBlock.BlockId, template);
           // A missing block, Table2D or table list makes this step a no-op.
           if (blockData == null || blockData.Table2D == null || blockData.Table2D.TableParams==null) { return; }
            foreach (TableParam table in blockData.Table2D.TableParams)
            {
                foreach (RowItemParam rowItem in table.RowParams)
                {
                    ParamBase Id = rowItem.GetParamByParamId(SubGroupBlock.ParamId);
                    ParamBase SubGroupFleetNumPb = rowItem.GetParamByParamId(SubFleetNum.ParamId);
                    ParamBase SubGroupFleetSizePb = rowItem.GetParamByParamId(SubFleetSize.ParamId);
                    SetIdAttachInformation(Id, SubGroupFleetSizePb, SubGroupFleetNumPb);
                }
            }
        }

        /// <summary>
        /// Generic row pass over a one-dimensional table: each row's ID param supplies the attach
        /// info that fills that row's fleet size and fleet number params.
        /// </summary>
        private void SetTableAttachInfo(TemplateBase template, int BlockId, int IdConfig, int FleetSizeConfig, int FleetNumConfig)
        {
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(BlockId, template);
            if (blockData == null || blockData.Table == null) { return; }

            foreach (RowItemParam rowItem in blockData.Table.RowParams)
            {
                ParamBase Id = rowItem.GetParamByParamId(IdConfig);
                ParamBase FleetNum = rowItem.GetParamByParamId(FleetNumConfig);
                ParamBase FleetSize = rowItem.GetParamByParamId(FleetSizeConfig);

                SetIdAttachInformation(Id, FleetSize, FleetNum);
            }
        }

        /// <summary>
        /// Copies fleet size and fleet number from an ID's UI attach information into the two
        /// target parameters, passing false to SetRamValue.
        /// </summary>
        private void SetIdAttachInformation(ParamBase Id, ParamBase PriFleetSizePb, ParamBase PriFleetNumPb)
        {

        MPT1343DialRuleAttachInfo attachInfo = null;
        // The attach info is read only when the ID's current UI value passes its own check, so
        // attach info left over from an invalid value is never used.
        if (Id.CheckUiValue(Id.UiValue))
        {
            attachInfo = Id.UiAttachInformation as MPT1343DialRuleAttachInfo;
          }
        // An invalid value, or attach info of another type, leaves both targets as they are.
        if (attachInfo == null) { return; }


        // FleetSize is written as its integer value in decimal text, so a size whose integer is 2
        // is stored as "2".
        PriFleetSizePb.SetRamValue(((int)attachInfo.FleetSize).ToString(), false);
        PriFleetNumPb.SetRamValue(attachInfo.FleetNumber.ToString(), false);
      }

        #endregion
    }
}
