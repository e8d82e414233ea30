/*
 * Link rule for MPT1327 products that reacts when the initiative block at relation index 0
 * changes. It reloads the MPT1343 scheme plan table from the template and rebuilds the group
 * fleet-number choice list from that table. It then updates the template's contact and sub-group
 * blocks for the dial rule currently selected. Only when that rule is MPT1343 and number calling
 * is not set to "1" does it also update contacts, sub groups and ids through MPTRuleHelper and
 * return the changed passive params. The plan table lives in the QueryMPT1343Scheme singleton and
 * is shared between AppliedPassivityParamRule and SetGroupFleetNum.
 */
using WELRITO.ComplexRule.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using CommonBase.BaseDefine;

using WELRITO.Data.BusinessData;
using WELRITO.Config;
using WELRITO.Special;
using WELRITO.DataManager;
using WELRITO.Data.DialService;

namespace WELRITO.ComplexRule.LinkRule.MPT
{
    public class MPT1343SchemeRowCofirmRule : ComlpexRuleBase
    {
        /// <summary>
        /// Passed to UpdateEmergencyCallId as the emergency id on the MPT1343 path.
        /// </summary>
        private const int _MPTEmergencyId = 3848;
        private const int _MPTGatewayId = 3597;

        /// <summary>
        /// 工作计划表区块Id
        /// </summary>
        private const int _MPT1343SchemeBlockId = 732;

        /// <summary>
        /// 群组车队号参数Id
        /// </summary>
        private const int _MPT1343Scheme_FleetNumber = 3033;

        /// <summary>
        /// 群组基站Id参数Id
        /// </summary>
        private const int _MPT1343Scheme_BaseID = 3034;

        /// <summary>
        /// 群组起始编码参数Id
        /// </summary>
        private const int _MPT1343Scheme_StartNumber = 3035;

        /// <summary>
        /// 群组编码长度参数Id
        /// </summary>
        private const int _MPT1343Scheme_FleetLength = 3036;

        /// <summary>
        /// 群组呼叫类别参数Id
        /// </summary>
        private const int _MPT1343Scheme_CallType = 3037;

        /// <summary>
        /// 群组群组最大容纳台数
        /// </summary>
        private const int _MPT1343Scheme_FleetSize = 3039;

        /// <summary>
        /// 小群组编辑
        /// </summary>
        private const int _MptGroupCallBlockId = 724;

        /// <summary>
        /// Param id that UpdateTempalte passes together with _MptGroupCallBlockId; each sub-group
        /// block id below is paired the same way with the call id declared after it.
        /// </summary>
        private const int _MptGroupCallId = 2974;
        // <summary>
        /// 应答小群组编辑
        /// </summary>
        private const int _MptAckGroupBlockId = 725;

        private const int _MptAckGroupCallId = 2975;

        /// <summary>
        /// 旁听小群组编辑
        /// </summary>
        private const int _MptBgGroupBlockId = 726;

        private const int _MptBgGroupCallId = 2976;

        /// <summary>
        /// 监控小群组编辑
        /// </summary>
        private const int _MptSafeguardBlockId = 727;

        private const int _MptSafeguardGroupCallId = 2977;

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MPT1327;
        }

        public override int GetLinkType()
        {
            return 8009;
        }

        

        /// <summary>
        /// Returns the passive collection it was given, changed in place, only on the MPT1343 path.
        /// It returns null for any null argument, a trigger from another block, a missing
        /// switch-dial-rule param or a non-MPT1343 rule. Work done before the later checks (plan
        /// table load, fleet list, template update) stays applied even when null is returned.
        /// </summary>
        protected override ICollection<WELRITO.Data.BusinessData.ParamBase> AppliedPassivityParamRule(
             ICollection<WELRITO.Data.BusinessData.ParamBase> initiativeParamBases,
             ICollection<WELRITO.Data.BusinessData.ParamBase> passivityParamBases,
             WELRITO.Config.ComplexLink relation, 
            CommonBase.BaseDefine.BaseSourceArgs args,
            WELRITO.Data.BusinessData.TemplateBase template = null)
        {
           

            if (initiativeParamBases == null
                || passivityParamBases == null
                || relation == null
                || args == null
                || template==null)
                return null;
            // Relation index 0 names the watched block; the check below drops events raised by any
            // other block.
            var initiativeBlockData = base.GetInitiativeBlockDataByRelationIndex(relation, initiativeParamBases, 0, template, false);
            if (initiativeBlockData == null)
                return null;
            if (args.GetBlockId() != initiativeBlockData.ID)
                return null;

            // Fills the singleton's plan table from the template; SetGroupFleetNum reads that
            // table, so this call has to come first.
            QueryMPT1343Scheme.Instance.LoadSchemePlanTable(template);


            
            // Runs before the dial rule is known, so the fleet-number list is rebuilt whatever
            // rule is selected.
            SetGroupFleetNum(passivityParamBases, relation);
            var passivityBlockGroupIndividual = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == (int)
                RelationPassivityBlockIndex.ContactIndividual);//个呼联系人
            var passivityBlockGroupContactGroup = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == (int)
                RelationPassivityBlockIndex.ContactGroup);//组呼联系人
            var passivityBlockCurrentSubGroupId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == (int)
                RelationPassivityBlockIndex.CurrentSubGroupId);//当前小群组ID
            var passivityBlockCurrentCofirmSubGroupName = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == (int)
                RelationPassivityBlockIndex.CofirmCurrentSubGroupName);//当前确认小群组名称

            var initiativeParamNumberCallEnable = base.GetInitiativePbByRelationIndex(relation, initiativeParamBases, (int)
                RelationInitiativeParamIndex.NumberCallEnable);//个呼权限
            var initiativeParamSwitchDialRule = base.GetInitiativePbByRelationIndex(relation, initiativeParamBases, (int)
                RelationInitiativeParamIndex.SwitchDialRule);//切换呼叫模式
            if (initiativeParamSwitchDialRule == null)
                return null;
            // The parsed rule also drives the template update that follows, which runs for every
            // rule type, so switching away from MPT1343 still reshapes the template even though
            // the method then returns null.
            var dialRule = MPTDialExtend.AnalyzingDialRuleType(initiativeParamSwitchDialRule.Value);

            // 向模板中增减指定条目
            UpdateTempalte(dialRule, template);


            //mpt1343方式
            if (dialRule == DialRuleType.MPT1343)
            {

                // A missing number-call permission param or the value "1" stops here with null;
                // any other value goes on to the contact and id updates.
                if (initiativeParamNumberCallEnable == null || initiativeParamNumberCallEnable.Value == "1")
                    return null;

                //设置当前本机台数联系人
                if (passivityBlockGroupIndividual != null)
                {
                    MPTRuleHelper.Instance.UpdateMPT1343Contact(template, passivityBlockGroupIndividual.BlockId, passivityBlockGroupIndividual.ParamId);
                }
                //设置当前本机台数联系人
                if (passivityBlockGroupContactGroup != null)
                {
                    MPTRuleHelper.Instance.UpdateMPT1343Contact(template, passivityBlockGroupContactGroup.BlockId, passivityBlockGroupContactGroup.ParamId);
                }

                //更新子群组
                if (passivityBlockCurrentSubGroupId != null
                    && passivityBlockCurrentCofirmSubGroupName != null
                    && passivityBlockGroupContactGroup != null)
                {
                    // Needs the sub-group id, confirm-name and group-contact configs together; the
                    // name config contributes only its param id.
                    MPTRuleHelper.Instance.UpdateSubGroup(template,
                        passivityBlockCurrentSubGroupId.BlockId,
                        passivityBlockCurrentSubGroupId.ParamId,
                        passivityBlockCurrentCofirmSubGroupName.ParamId,
                        DialRuleType.MPT1343,
                        passivityBlockGroupContactGroup.BlockId,
                        passivityBlockGroupContactGroup.ParamId);
                }

                // These three updates act on the passive params themselves, which are then
                // returned as the result.
                MPTRuleHelper.Instance.UpdateRadioId(passivityParamBases, dialRule);
                MPTRuleHelper.Instance.UpdateEmergencyCallId(passivityParamBases, dialRule, _MPTEmergencyId);
                MPTRuleHelper.Instance.UpdateGreateId(passivityParamBases,dialRule);
                return passivityParamBases;
            }
            return null;
        }

        private string _defaultCpsxRaidoId = "20020200";
        private string _defaultCpsxPrivateContactId = "20020201";
        private string _defaultNpUiValue = "200";
        private string _defaultCpsxGroupContactId = "20020901";
        

        /// <summary>
        /// Rebuilds the option list of the group fleet-number param from the fleet numbers in the
        /// shared plan table, keeping the selection at the same list position where possible.
        /// Nothing changes when the table check fails, when either relation config is missing, or
        /// when the passive param is missing.
        /// </summary>
        private static void SetGroupFleetNum(ICollection<ParamBase> passivityParamBases, ComplexLink relation)
        {

            // The table is passed by ref, so this call may replace the singleton's list; the local
            // reference below is taken only afterwards.
            if (!QueryMPT1343Scheme.Instance.GetFirstValidMpt1343SchemeData(ref QueryMPT1343Scheme.Instance.AddedMpt1343SchemePlanTable, DialIdType.Mpt8304))
                return;
           


           
            List<RowItemParam> mpt1343SchemePlanTable = QueryMPT1343Scheme.Instance.AddedMpt1343SchemePlanTable;

            var groupFleetConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == (int)
                RelationPassivityBlockIndex.TableGroupFleetNum);
            var fleetNumConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)
                RelationInitiativeParamIndex.FleetNumber);
            if (fleetNumConfig != null
                && groupFleetConfig != null)
            {
                var currentGroupFleetParamBase =
                    passivityParamBases.FirstOrDefault(x => x.Id == groupFleetConfig.ParamId);
                if (currentGroupFleetParamBase != null)
                {
                    var diclist = new Dictionary<string,string>();
                    // One entry per plan row, in row order; an entry may be null, which the loop
                    // skips.
                    var planitemsNumParamValues = mpt1343SchemePlanTable
                        .Select(x => x.GetParamByParamId(fleetNumConfig.ParamId)).ToList();
                    var valuelist = currentGroupFleetParamBase.CollectionRange.Values.Select(x => x.Value).ToList();
                    // Position of the current choice in the old list; -1 if the value is not in
                    // it, in which case the first new entry is used.
                    var orgNum = valuelist.IndexOf(currentGroupFleetParamBase.Value);
                    var currentValue = currentGroupFleetParamBase.Value;
                    for (int i = 0; i < planitemsNumParamValues.Count(); i++)
                    {
                        // Keeps the first occurrence of each non-blank fleet number; keys and
                        // values are the same string. Example: an old range of 10,20,30 with 20
                        // selected gives orgNum 1. Plan values 15,15,blank,25 keep 15 and then 25,
                        // and 25 is chosen because it is added when the count reaches 2.
                        if (planitemsNumParamValues[i] != null
                            && !string.IsNullOrWhiteSpace(planitemsNumParamValues[i].Value)
                            && !diclist.ContainsValue(planitemsNumParamValues[i].Value))
                        {
                            diclist.Add(planitemsNumParamValues[i].Value, planitemsNumParamValues[i].Value);
                            // Compares the old position with the index in the new list, so a
                            // value that was 2nd before takes the 2nd kept fleet number.
                            if (orgNum == diclist.Count - 1)
                                currentValue = planitemsNumParamValues[i].Value;
                        }
                    }
                    // Falls back to the first kept number when no position matched and the old
                    // value is not among the new ones; with no kept numbers the old value stays
                    // and the range becomes empty.
                    if (diclist.Count > 0 && (currentValue == null || !diclist.ContainsKey(currentValue)))
                        currentValue = diclist.Keys.First();
                    // The range is replaced before the value is set, so the value written next is
                    // one of the new options whenever there are any.
                    currentGroupFleetParamBase.SetRange(diclist,true);
                    currentGroupFleetParamBase.SetRamValue(currentValue, false);
                    currentGroupFleetParamBase.SetUiType(ParamUiType.VHorHF);
                    currentGroupFleetParamBase.Enable = true;
                }
            }
        }


        /// <summary>
        /// 根据当前拨号方式更新模板
        /// </summary>
        /// <param name="currentDialRule"></param>
        /// <param name="template"></param>
        private void UpdateTempalte(DialRuleType currentDialRule, TemplateBase template)
        {

            //联系人->个呼联系人
            MPTRuleHelper.Instance.UpdatePrivateCallTemplate(currentDialRule, template);


            //小群组->组呼联系人
            MPTRuleHelper.Instance.UpdateGroupCallTemplate(currentDialRule, template,_MptGroupCallBlockId, _MptGroupCallId);
            //小群组->应答联系人
            MPTRuleHelper.Instance.UpdateGroupCallTemplate(currentDialRule, template, _MptAckGroupBlockId, _MptAckGroupCallId);
            //小群组->旁听联系人
            MPTRuleHelper.Instance.UpdateGroupCallTemplate(currentDialRule, template, _MptBgGroupBlockId, _MptBgGroupCallId);
            //小群组->监听联系人
            MPTRuleHelper.Instance.UpdateGroupCallTemplate(currentDialRule, template, _MptSafeguardBlockId, _MptSafeguardGroupCallId);

            //规划群组->小群组成员编辑
            MPTRuleHelper.Instance.UpdateSubGroupTemplate(currentDialRule, template);
           
        }
        
    }
}
