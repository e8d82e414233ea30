/*
 * Keeps the call list and call type of each one-touch call row in step with the rows of a contact
 * table. CalculateTableRulePattern turns the update arguments into RulePattern. The block rule and
 * SetOneTouchCallList read RulePattern to decide which one-touch rows to rebuild: all rows on
 * initialisation, or only call mode "1" rows after an add or delete. The parameter rule handles
 * edited contact rows instead, calling SetCallListWithContactCallTypeChanged once for call type
 * "0" and once for "1". Both rules find their parameter ids by Index position in the relation's
 * collections and change row parameters in place rather than returning changed data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using G2CPS.DBService.DBData;
using G2CPS.DBService;
using System.Windows;
using System.Collections;
using WELRITO.Data;
using WELRITO.Config;
using WELRITO.ComplexRule.RuleService;
using CommonBase.BaseDefine;
using DotNet.Language;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX.OneTouchCallRule
{
    public class ContactOneTouchCallRule : ComlpexRuleBase
    {
        #region 获取

        /// <summary>
        /// Returns a fixed link type number, 20119, that depends on no state.
        /// </summary>
        public override int GetLinkType()
        {
            return 20119;
        }
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }

        #endregion

        /// <summary>
        /// 计算表规则类型
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        public override void CalculateTableRulePattern(ComplexLink relation, BaseSourceArgs args)
        {
            // WITHOUT_CHANGE is the default, so any update source other than the three checked
            // below makes the block rule return null without touching any row.
            RulePattern = RuleServiceBase.RULE_PATTERN_WITHOUT_CHANGE;
            if (args == null)
            {
                // Null arguments select the init pattern, under which the block rule rebuilds
                // every one-touch call row whatever its call mode.
                RulePattern = RuleServiceBase.RULE_PATTERN_INIT;
                return;
            }

            if (args.Source == UpdateSource.RowChanged)
            {
                // A changed row selects the add pattern, under which the block rule refreshes only
                // the rows in call mode "1".
                RulePattern = RuleServiceBase.RULE_PATTERN_WITH_ADD;
                return;
            }
            if (args.Source == UpdateSource.DeleteRow)
            {
                RulePattern = RuleServiceBase.RULE_PATTERN_WITH_DELETE;
                return;
            }
            if (args.Source == UpdateSource.DeleteAllRow)
            {
                RulePattern = RuleServiceBase.RULE_PATTERN_WITH_DELETE_ALL;
                return;
            }

        }


        #region 应用被动参数规则

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            //行删除规则在应用被动块规则中应用
            if (!(args is RowChangedArgs))
            {
                // Only row edits are handled here; every other argument type returns null and
                // leaves the rows as they are.
                return null;
            }
            // Initiative parameters are found by Index: 0 is the contact call id, and its BlockId
            // names the contact block; 1 is the contact call type; 2 is the CgalsaRexs value used
            // as the option text. FirstOrDefault takes the first entry with that Index.
            var contactCallIdId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            var contactCallTypeId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            var contactCgalsaRexsId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            var contactBlockId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            // The row references are copied into a new list, so the Where reassignments below
            // build local lists and never change the table's own row list.
            var contactRows = new List<RowItemParam>(BlockDataFactory.Instance.FindBlockData(contactBlockId, template, false).Table.RowParams);

            // Passive parameters by Index: 0 is the call list, whose BlockId names the one-touch
            // call block; 1 is the one-touch call type; 2 is the call mode; 3 is the contact type.
            var callListId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            var oneTouchCallTypeId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            var callModeId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            var contactTypeId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3).ParamId;
            var oneTouchCallBlockId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            var oneTouchCallRows = new List<RowItemParam>(BlockDataFactory.Instance.FindBlockData(oneTouchCallBlockId, template, false).Table.RowParams);

            // Only rows in call mode "1" take their lists from contacts.
            oneTouchCallRows = oneTouchCallRows.Where(x => x.GetParamByParamId(callModeId).Value == "1").ToList();
            // The call runs once per call type, "0" then "1". Each pass pairs only the rows and
            // contacts of that type, so rows whose contact type is "255" or any other value are
            // not touched here.
            SetCallListWithContactCallTypeChanged(oneTouchCallRows, contactRows, contactCallIdId, contactCgalsaRexsId,
                contactCallTypeId, contactTypeId, callListId, oneTouchCallTypeId, "0");
            SetCallListWithContactCallTypeChanged(oneTouchCallRows, contactRows, contactCallIdId, contactCgalsaRexsId,
                contactCallTypeId, contactTypeId, callListId, oneTouchCallTypeId, "1");
         
            // The empty list signals that no parameters are handed back; all changes were already
            // written into the row parameters.
            return new List<ParamBase>();
        }

        #endregion

        #region 应用被动块规则

        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Missing or empty inputs return null before any lookup, the same result as the
            // no-change pattern.
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }

            if (this.RulePattern == RuleServiceBase.RULE_PATTERN_WITHOUT_CHANGE)
            {
                return null;
            }

            var contactCallIdId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            var contactCallTypeId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            var contactCgalsaRexsId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            var contactBlockId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            
            // These are the same Index positions as in the parameter rule, but here they are read
            // from PassivityBlockCollection.
            var callModeId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            var callListId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            var oneTouchCallTypeId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            var contactTypeId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 3).ParamId;
            var oneTouchCallBlockId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).BlockId;

            var contactRows = new List<RowItemParam>(BlockDataFactory.Instance.FindBlockData(contactBlockId, template, false).Table.RowParams);
            var oneTouchCallRows = new List<RowItemParam>(BlockDataFactory.Instance.FindBlockData(oneTouchCallBlockId, template, false).Table.RowParams);
            
            // On initialisation every row is passed in, including mode "0" and mode "2" rows, so
            // each row gets the range that fits its mode.
            if (this.RulePattern == RuleServiceBase.RULE_PATTERN_INIT)//块初始化
            {
                SetOneTouchCallList(template, oneTouchCallRows, contactRows, callModeId, callListId, oneTouchCallTypeId, contactTypeId, 
                    contactCallIdId, contactCgalsaRexsId, contactCallTypeId);
            }

            if (this.RulePattern == RuleServiceBase.RULE_PATTERN_WITH_ADD)//行添加改变
            {
                // After a row is added, only mode "1" rows can depend on contacts, so only those
                // rows are rebuilt.
                var oneTouchCallEnableRows = oneTouchCallRows.Where(x => x.GetParamByParamId(callModeId).Value == "1").ToList();
                SetOneTouchCallList(template, oneTouchCallEnableRows, contactRows, callModeId, callListId, oneTouchCallTypeId,
                    contactTypeId, contactCallIdId, contactCgalsaRexsId, contactCallTypeId);
            }

            if (this.RulePattern == RuleServiceBase.RULE_PATTERN_WITH_DELETE)//行删除改变
            {
                var rowArgs = args as DeleteRowArgs;
                
                // After a single delete, only mode "1" rows whose contact type equals the deleted
                // contact's call type can lose an option. Every other row is skipped.
                var oneTouchCallEnableRows = oneTouchCallRows.Where(x => x.GetParamByParamId(callModeId).Value == "1"
                    && x.GetParamByParamId(contactTypeId).Value == rowArgs.DeletedRow.GetParamByParamId(contactCallTypeId).Value).ToList();
                SetOneTouchCallList(template, oneTouchCallEnableRows, contactRows, callModeId, callListId, oneTouchCallTypeId, contactTypeId,
                    contactCallIdId, contactCgalsaRexsId, contactCallTypeId);
            }

            if (this.RulePattern == RuleServiceBase.RULE_PATTERN_WITH_DELETE_ALL)//行全部删除改变
            {
                var rowArgs = args as BatchDeleteRowArgs;
                // Gathers the distinct call types of all deleted rows. For example, deleted rows
                // of types "0", "0" and "1" give ["0", "1"], so rows of either type are rebuilt.
                var deletedCallTypes = rowArgs.DeletedRows.Select(x => x.GetParamByParamId(contactCallTypeId).Value).Distinct().ToList();
                var oneTouchCallEnableRows = oneTouchCallRows.Where(x => x.GetParamByParamId(callModeId).Value == "1"
                    && deletedCallTypes.Contains(x.GetParamByParamId(contactTypeId).Value)).ToList();
                SetOneTouchCallList(template, oneTouchCallEnableRows, contactRows, callModeId, callListId, oneTouchCallTypeId, contactTypeId,
                   contactCallIdId, contactCgalsaRexsId, contactCallTypeId);
            }
                       
            // The empty list means the blocks were updated in place and nothing is handed back.
            return new List<BlockData>();
        }

        /// <summary>
        /// 设置一键呼叫列表号码呼叫方式、呼叫列表、一键呼叫呼叫类型、联系人呼叫类型
        /// </summary>
        /// <param name="template"></param>
        /// <param name="oneTouchCallRows"></param>
        /// <param name="contactRows"></param>
        /// <param name="callModeId"></param>
        /// <param name="callListId"></param>
        /// <param name="oneTouchCallTypeId"></param>
        /// <param name="contactTypeId"></param>
        /// <param name="callIdId"></param>
        /// <param name="cgalsaRexsId"></param>
        /// <param name="callTypeId"></param>
        private void SetOneTouchCallList(TemplateBase template, List<RowItemParam> oneTouchCallRows, List<RowItemParam> contactRows, int callModeId, int callListId,
            int oneTouchCallTypeId, int contactTypeId, int callIdId, int cgalsaRexsId, int callTypeId)
        {
            // Each row is handled by its call mode value. A row whose mode is not "0", "1" or "2"
            // is left unchanged.
            foreach (RowItemParam row in oneTouchCallRows)
            {
                var callMode = row.GetParamByParamId(callModeId);
                var callList = row.GetParamByParamId(callListId);
                var oneTouchCallType = row.GetParamByParamId(oneTouchCallTypeId);
                var contactType = row.GetParamByParamId(contactTypeId);

                // Both dictionaries are rebuilt for each row, so options never carry over between
                // rows. The "0" and "255" entries, each shown with the text looked up for the
                // "None" key, are the reset values used in every branch below.
                var dicCallList = new Dictionary<string, string>() { { "0"
                 , LanguagePackage.FindKey("None") } };
                var dicOneTouchCallType = new Dictionary<string, string>() { { "255", LanguagePackage.FindKey("None") } };
                // Mode "0" uses no contacts: the contact type is disabled, and the call list and
                // call type are reset to "0" and "255".
                if (callMode.Value == "0")
                {
                    contactType.Enable = false;
                    callList.SetRange(dicCallList, true);
                    callList.Value = "0";

                    oneTouchCallType.SetRange(dicOneTouchCallType, true);
                    oneTouchCallType.Value = "255";
                }

                else if (callMode.Value == "1")
                {
                    contactType.Enable = true;

                    // A contact type of "255" means no contact type is chosen, so the row falls
                    // back to the reset values.
                    if (contactType.Value == "255")
                    {
                        callList.SetRange(dicCallList, true);
                        callList.Value = "0";

                        oneTouchCallType.SetRange(dicOneTouchCallType, true);
                        oneTouchCallType.Value = "255";
                    }
                    else
                    {
                        // Only contacts whose call type equals this row's contact type supply
                        // options for the call list.
                        var contactEnableRows = contactRows.Where(x => x.GetParamByParamId(callTypeId).Value == contactType.Value).ToList();
                        if (contactEnableRows == null || contactEnableRows.Count() == 0)
                        {
                            callList.SetRange(dicCallList, true);
                            callList.Value = "0";

                            oneTouchCallType.SetRange(dicOneTouchCallType, true);
                            oneTouchCallType.Value = "255";

                            // Only the delete patterns also clear the contact type. Under init or
                            // add, the chosen contact type stays even though no contact of that
                            // type exists.
                            if (RulePattern == RuleServiceBase.RULE_PATTERN_WITH_DELETE 
                                || RulePattern == RuleServiceBase.RULE_PATTERN_WITH_DELETE_ALL)
                            {
                                contactType.Value = "255"; //2012-6-12 当联系人列表中无被删除的呼叫类型时，设置联系人呼叫类型为255
                            }
                        }
                        else
                        {                            
                            foreach (RowItemParam contactEnableRow in contactEnableRows)
                            {
                                var contactCallId = contactEnableRow.GetParamByParamId(callIdId);
                                var contactCgalsaRexs = contactEnableRow.GetParamByParamId(cgalsaRexsId);
                                // The first contact for each call id wins, and a contact whose
                                // call id is "0" cannot replace the None entry.
                                if (!dicCallList.ContainsKey(contactCallId.Value))
                                {
                                    dicCallList.Add(contactCallId.Value, contactCgalsaRexs.Value);
                                }
                            }
                            // The old key is read before SetRange. Like the check on change,
                            // this one matches by call id (the key), not by alias.
                            var oldvalue = callList.Value;
                            callList.SetRange(dicCallList, true);
                            // For example, with options {"0", "12", "34"}, an old selection of
                            // "34" is kept, while an old selection of "56" resets the call list to
                            // "0" and the call type to "255".
                            if (!dicCallList.ContainsKey(oldvalue))
                            {
                                callList.Value = "0";

                                oneTouchCallType.SetRange(dicOneTouchCallType, true);
                                oneTouchCallType.Value = "255";

                                if (RulePattern == RuleServiceBase.RULE_PATTERN_WITH_DELETE
                                    || RulePattern == RuleServiceBase.RULE_PATTERN_WITH_DELETE_ALL)
                                {
                                    contactType.Value = "255"; //2012-6-12 当呼叫列表无该联系号码时，设置联系人呼叫类型为255
                                }
                            }
                        }
                    }
                }
                else if (callMode.Value == "2")
                {
                    // Mode "2" reads parameter 6651 of block 902. Extra call list entries are
                    // added only when its value is "1"; otherwise the call list holds only the
                    // None entry.
                    var routeTypeParams = BlockDataFactory.Instance.FindBlockData(902, template, false).Params;
                    var routeType = routeTypeParams.FirstOrDefault(x => x.Id == 6651);
                    if (routeType.Value == "1")
                    {
                        // Walks the UI configuration under category 1 along a fixed chain of
                        // Chinese category and page names, then keeps the child groups of the
                        // first group whose Chinese name contains the given text. Each kept group
                        // becomes one call list option.
                        var chsRoutingRuleUiGroups = UIConfigManager.Instance.GetCategory(1).FirstOrDefault(x => x.NameCn == "常规").ChildCategories.FirstOrDefault(x => x.NameCn == "模拟服务").ChildCategories.FirstOrDefault(x => x.NameCn == "两音特性")
                                                    .Pages.FirstOrDefault(x => x.NameCn == "两音特性").Groups[0].ChildGroups.Where(x => x.NameCn.Contains("快捷呼叫")).ToList();
                        if (chsRoutingRuleUiGroups == null || chsRoutingRuleUiGroups.Count == 0)
                        {
                            // This return leaves the whole method, not just this row, so any rows
                            // after this one in the list are not processed in this call.
                            return;
                        }

                        // Keys are numbered from "1" in group order, after the "0" entry. For
                        // example, two groups give keys "1" and "2". The option text is the
                        // Chinese or English group name, chosen by the current language.
                        var key = 1;
                        if (LanguagePackage.CurrentLanguageType == "zh-CN")
                        {
                            chsRoutingRuleUiGroups.Select(x => x.NameCn).ToList().ForEach(x => dicCallList.Add((key++).ToString(), x));
                        }
                        else
                        {
                            chsRoutingRuleUiGroups.Select(x => x.NameEn).ToList().ForEach(x => dicCallList.Add((key++).ToString(), x));
                        } 
                    }

                    callList.SetRange(dicCallList, true);
                    // Unlike mode "1", the selection is matched by its displayed text and mapped
                    // back to its key. A selection therefore follows its group name even if the
                    // group's position number changes; if the text is gone, the call list falls
                    // back to "0".
                    if (dicCallList.ContainsValue(callList.UiValue))
                    {
                        callList.Value = dicCallList.FirstOrDefault(x => x.Value == callList.UiValue).Key;
                    }
                    else
                    {
                        callList.Value = "0";
                    }

                    // Mode "2" does not use a contact type, so it is disabled and the call type is
                    // reset just as in mode "0".
                    contactType.Enable = false;
                    oneTouchCallType.SetRange(dicOneTouchCallType, true);
                    oneTouchCallType.Value = "255";
                }
            }
        }

        /// <summary>
        /// Refreshes the call lists for one call type after contact rows were edited. Only rows
        /// whose contact type equals callTypeValue are rebuilt, from the contacts of that same
        /// type.
        /// </summary>
        private void SetCallListWithContactCallTypeChanged(List<RowItemParam> oneTouchCallRows, List<RowItemParam> contactRows,
            int CallIdId, int CgalsaRexsId, int calltypeId, int contactTypeId, int callListId, int oneTouchCallTypeId, string callTypeValue)
        {
            var dicCallList = new Dictionary<string, string>() { { "0", LanguagePackage.FindKey("None") } };
            var dicOneTouchCallType = new Dictionary<string, string>() { { "255", LanguagePackage.FindKey("None") } };
            // Reassigning the parameters only replaces the local lists; the callers' lists are not
            // changed.
            oneTouchCallRows = oneTouchCallRows.Where(x => x.GetParamByParamId(contactTypeId).Value == callTypeValue).ToList();
            contactRows = contactRows.Where(x => x.GetParamByParamId(calltypeId).Value == callTypeValue).ToList();

            foreach (RowItemParam contactRow in contactRows)
            {
                var callIdParam = contactRow.GetParamByParamId(CallIdId);
                var cgalsaRexsParam = contactRow.GetParamByParamId(CgalsaRexsId);
                // Two contacts of one call type sharing a call id, or a contact with call id "0",
                // keep the first entry.
                if (!dicCallList.ContainsKey(callIdParam.Value))
                {
                    dicCallList.Add(callIdParam.Value, cgalsaRexsParam.Value);
                }
            }
            foreach (RowItemParam oneTouchCallRow in oneTouchCallRows)
            {
                var callListParam = oneTouchCallRow.GetParamByParamId(callListId);
                var oneTouchCallTypeParam = oneTouchCallRow.GetParamByParamId(oneTouchCallTypeId);
                // The selected key is read before SetRange replaces the range. The check below
                // compares it against contact call ids (the dictionary keys), so a selection
                // survives as long as some contact of this type still has the same call id.
                var value = callListParam.Value;

                callListParam.SetRange(dicCallList, true);
                if (!dicCallList.ContainsKey(value))
                {
                    callListParam.Value = "0";
                    oneTouchCallTypeParam.SetRange(dicOneTouchCallType, true);
                    oneTouchCallTypeParam.Value = "255";

                    // Unlike SetOneTouchCallList, this method clears the contact type to "255"
                    // whatever the rule pattern, whenever the selected call id is gone.
                    oneTouchCallRow.GetParamByParamId(contactTypeId).Value = "255";
                }
            }
        }

        #endregion

    }
}
