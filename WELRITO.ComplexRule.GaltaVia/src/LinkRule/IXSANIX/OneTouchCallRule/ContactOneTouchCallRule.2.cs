/*
 * Keeps the one-touch call group rows of one block in step with the contact rows of another block.
 * It rewrites each group's call list choices, selected entry, call type and contact type in place
 * on the row parameters. CalculateTableRulePattern must run first: it turns the update source into
 * RulePattern, which the block rule uses to choose which group rows to recompute and whether a
 * lost selection also clears the group's contact type. The block rule covers initialization,
 * additions and deletions through SetOneTouchCallList. The param rule covers edited contact rows
 * by rebuilding lists for contact types "0" and "1" through SetCallListWithContactCallTypeChanged.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.ComplexRule.LinkRule;
using WELRITO.ComplexRule;
using CommonBase.BaseDefine;
using WELRITO.Data.BusinessData;

using WELRITO.DataManager;
using WELRITO.Data;
namespace WELRITO.ComplexRule.LinkRule.IXSANIX.OneTouchCallRule
{
    /*联系人 与 快捷呼叫组 的联动规则

    功能快捷呼叫项有如下参数：
     功能快捷呼叫 = [不启用，静态快捷呼叫，代拨快捷呼叫]
     呼叫链表 = []
     允许修改 = [允许，禁止]

     联系人项有如下参数：
     呼叫类型 = [测试，演示，普通，监听]
     类型 = [本机，私有，共有]
     呼叫ID = []
     别名 = []*/
    public class ContactOneTouchCallRule :ComlpexRuleBase
    {

        #region 重写
        public override int GetLinkType()
        {
            return 20119;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }

        /// <summary>
        /// Maps the update source to RulePattern: null args give 1 (whole block initialized), Add
        /// gives 2, Delete gives 3, BatchDelete gives 4, and any other source leaves 0, which makes
        /// AppliedPassivityBlockRule return null without touching any row.
        /// </summary>
        public override void CalculateTableRulePattern(ComplexLink relation, BaseSourceArgs args)
        {
            // Reset first so a pattern left over from an earlier call never survives into a source
            // that matches none of the branches.
            this.RulePattern = 0;
            if (args == null) //整个block初始化
            {
                this.RulePattern = 1;
            }
            else if (args.Source == UpdateSource.Add)
            {
                this.RulePattern = 2;
            }
            else if (args.Source == UpdateSource.Delete)
            {
                this.RulePattern = 3;
            }
            else if (args.Source == UpdateSource.BatchDelete)
            {
                this.RulePattern = 4;
            }
        }

        /// <summary>
        /// Runs only for RowChangedArgs; any other args give null. The result is an empty list
        /// because all changes are written directly onto the group rows' parameters.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            RowChangedArgs e = args as RowChangedArgs;
            if (e == null)
            {
                return null;
            }

            // 找出各个参数id
            var CallIdId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            // Initiative entries by Index are 0 for the call ID, 1 for the call type and 2 for the
            // CgalsaRexsId value, and the contact block id is read from the Index 0 entry; every
            // one of these Index entries must exist, because ParamId is read straight off
            // FirstOrDefault.
            var calltypeId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            var CgalsaRexsId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            var Block_9100 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;

            // 联系人的参数集合
            var block_9100 = BlockDataFactory.Instance.FindBlockData(Block_9100, template, false);
            // The rows are copied into a new list, so the filtering below never alters the table's
            // own row collection.
            var contactRows = new List<RowItemParam>(block_9100.Table.RowParams);

            var callListId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;//呼叫链表参数ID
            var oneTouchCallTypeId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;//快捷呼叫类型参数ID
            var callModeId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;//快捷呼叫方式参数ID
            var contactTypeId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3).ParamId;//联系人类型参数ID
            // Passive entries by Index are 0 for the call list, 1 for the one-touch call type, 2
            // for the call mode and 3 for the contact type; the group block id comes from the
            // Index 0 entry.
            var Block_0302 = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;

            // 快捷呼叫的参数集合
            var block_0302 = BlockDataFactory.Instance.FindBlockData(Block_0302, template, false);
            var oneTouchCallRows = new List<RowItemParam>(block_0302.Table.RowParams);
            // Only rows in call mode "1" take their lists from contacts.
            oneTouchCallRows = oneTouchCallRows.Where(x => x.GetParamByParamId(callModeId).Value == "1").ToList();


            // 联动的功能
            // 编辑联系人的呼叫类型，快捷呼叫列表中需要列出对应类型的联系人
            SetCallListWithContactCallTypeChanged(oneTouchCallRows, contactRows, CallIdId, CgalsaRexsId, calltypeId, contactTypeId, callListId, oneTouchCallTypeId, "0");
            // Each pass keeps only groups and contacts carrying one call type value and builds its
            // own dictionary, so a type "0" group never lists type "1" contacts, and groups of any
            // other type are not rebuilt here.
            SetCallListWithContactCallTypeChanged(oneTouchCallRows, contactRows, CallIdId, CgalsaRexsId, calltypeId, contactTypeId, callListId, oneTouchCallTypeId, "1");


            return new List<ParamBase>();
        }


        /// <summary>
        /// Needs non-null, non-empty initiative params and passive blocks and a non-null relation;
        /// otherwise it returns null. RulePattern picks which group rows SetOneTouchCallList
        /// recomputes.
        /// </summary>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // 联动的功能1：快捷呼叫列表中链接的联系人，若被删除则将相应的快捷呼叫列表设为None

            if (initiativeParamBases != null && passivityBlockDatas != null && relation != null && initiativeParamBases.Any() && passivityBlockDatas.Any())
            {
                // Pattern 0 means the source was neither initialization, add nor delete, so
                // nothing is recomputed.
                if (RulePattern == 0)
                {
                    return null;
                }

                var CallIdId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
                var calltypeId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
                var CgalsaRexsId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
                var Block_9100 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;

                // Same Index layout as in AppliedPassivityParamRule, but read from the relation's
                // passive block collection.
                var callListId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).ParamId;
                var oneTouchCallTypeId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1).ParamId;
                var callModeId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 2).ParamId;
                var contactTypeId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 3).ParamId;//联系人类型参数ID
                var Block_0302 = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).BlockId;


                var block9100 = BlockDataFactory.Instance.FindBlockData(Block_9100, template, false);
                var contactRows = new List<RowItemParam>(block9100.Table.RowParams);

                var block_0302 = BlockDataFactory.Instance.FindBlockData(Block_0302, template, false);
                var oneTouchCallRows = new List<RowItemParam>(block_0302.Table.RowParams);


                // On initialization every group row is passed, including those in call mode "0"
                // and "2", so disabled and relay groups also get their ranges reset.
                if (RulePattern == 1)
                {
                    // 全部初始化时，只要有联系人被删除，则快捷呼叫列表设为None
                    SetOneTouchCallList(template, oneTouchCallRows, contactRows, callModeId, callListId, oneTouchCallTypeId, contactTypeId, CallIdId, CgalsaRexsId, calltypeId);
                }
                else if (RulePattern == 2)
                {
                    // 快捷呼叫方式为静态快捷呼叫（此时出现的联系人必然为呼叫联系人，否则联系人页面不可操作）,添加联系人
                    var activeRows = oneTouchCallRows.Where(x => x.GetParamByParamId(callModeId).Value == "1").ToList();
                    // An added contact can only matter to groups in call mode "1", the only mode
                    // whose list is built from contacts.
                    SetOneTouchCallList(template, activeRows, contactRows, callModeId, callListId, oneTouchCallTypeId, contactTypeId, CallIdId, CgalsaRexsId, calltypeId);
                }
                else if (RulePattern == 3)
                {
                    // 快捷呼叫方式为静态快捷呼叫，呼叫类型为删除的呼叫类型（此时出现的联系人必然为呼叫联系人，否则联系人页面不可操作）,添加联系人
                    var arg = args as DeleteRowArgs;
                    // Relies on args being DeleteRowArgs. For example, deleting a contact whose
                    // call type is "1" recomputes only mode "1" groups whose contact type is "1".
                    var activeRows = oneTouchCallRows.Where(x => x.GetParamByParamId(callModeId).Value == "1" && x.GetParamByParamId(contactTypeId).Value == arg.DeletedRow.GetParamByParamId(calltypeId).Value).ToList();
                    SetOneTouchCallList(template, activeRows, contactRows, callModeId, callListId, oneTouchCallTypeId, contactTypeId, CallIdId, CgalsaRexsId, calltypeId);
                }
                else if (RulePattern == 4)
                {
                    var arg = args as BatchDeleteRowArgs;
                    // 快捷呼叫方式为静态快捷呼叫，呼叫类型为批量删除的多种呼叫类型（此时出现的联系人必然为呼叫联系人，否则联系人页面不可操作）,添加联系人
                    var callTypes = arg.DeletedRows.Select(x => x.GetParamByParamId(calltypeId).Value).Distinct().ToList();
                    // The distinct call types of all deleted rows are gathered first, and a mode
                    // "1" group is recomputed if its contact type matches any of them.
                    var activeRows = oneTouchCallRows.Where(x => x.GetParamByParamId(callModeId).Value == "1" && callTypes.Contains(x.GetParamByParamId(contactTypeId).Value)).ToList();
                    SetOneTouchCallList(template, activeRows, contactRows, callModeId, callListId, oneTouchCallTypeId, contactTypeId, CallIdId, CgalsaRexsId, calltypeId);
                }
            }
            else
            {
                return null;
            }
            // 联动的功能2：编辑联系人的呼叫类型，快捷呼叫列表中需要列出对应类型的联系人，已在 AppliedPassivityParamRule 中处理
            return new List<BlockData>();
        }

        /// <summary>
        /// 根据快捷呼叫组的联系人类型，给快捷呼叫联系人列表赋值（联系人被删除时也要处理）
        /// </summary>
        /// <param name="template"></param>
        /// <param name="oneTouchCallRows"></param>
        /// <param name="contactRows"></param>
        private void SetOneTouchCallList(TemplateBase template, List<RowItemParam> oneTouchCallRows, List<RowItemParam> contactRows, int callModeId, int callListId, int oneTouchCallTypeId, int contactTypeId, int callIdId, int cgalsaRexsId, int callTypeId)
        {
            // 快捷呼叫方式：在快捷呼叫项上，如果是代拨快捷呼叫，则联系列表灰色不可选，只作锁定误操作提醒
            foreach (var row in oneTouchCallRows)
            {
                // Each row is handled by its call mode value; a mode other than "0", "1" or "2"
                // leaves the row unchanged.
                var callMode = row.GetParamByParamId(callModeId);
                var callList = row.GetParamByParamId(callListId);
                var oneTouchCallType = row.GetParamByParamId(oneTouchCallTypeId);
                var contactType = row.GetParamByParamId(contactTypeId);
                // Fresh dictionaries are made for each row; the call list's None entry has key "0"
                // and the call type's None entry has key "255", and these are the values written
                // whenever a row is cleared.
                var dicCallList = new Dictionary<string, string> { { "0", DotNet.Language.LanguagePackage.FindKey("None") } };
                var dic9100Contact = new Dictionary<string, string> { { "255", DotNet.Language.LanguagePackage.FindKey("None") } };

                // Mode "0" disables the contact type and narrows both the list and the call type
                // to their None entries.
                if (callMode.Value == "0")
                {
                    // 0不启用，这些参数都禁用，
                    contactType.Enable = false;
                    callList.SetRange(dicCallList, true);
                    callList.Value = "0";
                    oneTouchCallType.SetRange(dic9100Contact, true);
                    oneTouchCallType.Value = "255";
                }
                else if (callMode.Value == "1")
                {
                    // 呼叫类型实施可用
                    contactType.Enable = true;
                    // A contact type of "255" is the cleared state, so no contacts are looked up.
                    if (contactType.Value == "255")
                    {
                        callList.SetRange(dicCallList, true);
                        callList.Value = "0";
                        oneTouchCallType.SetRange(dic9100Contact, true);
                        oneTouchCallType.Value = "255";
                    }
                    else
                    {
                        // Picks contacts whose call type equals the group's contact type; ToList
                        // never yields null, so the count check is the one that decides.
                        var row9100s = contactRows.Where(x => x.GetParamByParamId(callTypeId).Value == contactType.Value).ToList();
                        if (row9100s == null || row9100s.Count() == 0)
                        {
                            // 通讯录如果没有配置指定类型的id，则列表项设为None，快捷呼叫类型置空
                            callList.SetRange(dicCallList, true);
                            callList.Value = "0";
                            oneTouchCallType.SetRange(dic9100Contact, true);
                            oneTouchCallType.Value = "255";

                            // Only deletions (patterns 3 and 4) also clear the contact type; on
                            // initialization or add the group keeps its chosen type even when no
                            // contact of that type exists.
                            if (RulePattern == 3 || RulePattern == 4)
                            {
                                contactType.Value = "255";
                            }
                        }
                        else
                        {
                            foreach (var r9100 in row9100s)
                            {
                                //获取call id
                                var call_Id = r9100.GetParamByParamId(callIdId);
                                var call_Alias = r9100.GetParamByParamId(cgalsaRexsId);
                                // Same duplicate rule as the type-change pass: a repeated call ID,
                                // or one equal to "0", keeps its first entry.
                                if (!dicCallList.ContainsKey(call_Id.Value))
                                {
                                    dicCallList.Add(call_Id.Value, call_Alias.Value);
                                }
                            }

                            // The selected key is captured before SetRange replaces the choices.
                            // For example, with contacts "101" and "102" of the group's type, a
                            // selection of "102" stays and a selection of "103" falls back to "0".
                            var t = callList.Value;
                            callList.SetRange(dicCallList, true);
                            // When the old key is still offered, the one-touch call type is left
                            // as it was.
                            if (!dicCallList.ContainsKey(t))
                            {
                                // 当前选中值不在可选范围内 则设为None
                                callList.Value = "0";
                                oneTouchCallType.SetRange(dic9100Contact, true);
                                oneTouchCallType.Value = "255";

                                if (RulePattern == 3 || RulePattern == 4)
                                {
                                    //只有在呼叫删除的时候才将 快捷呼叫类型 设为None
                                    contactType.Value = "255";
                                }
                            }
                        }
                    }
                }
                else if (callMode.Value == "2")
                {
                    //2：代拨呼叫
                    var block0902 = BlockDataFactory.Instance.FindBlockData(902, template, false);
                    // In mode "2" the choices depend on the parameter with id 6651 in block 902;
                    // only its value "1" adds entries beyond None.
                    var callModeType = block0902.Params.FirstOrDefault(x => x.Id == 6651);
                    if (callModeType.Value == "1")
                    {
                        //电话专家
                        var tels = UIConfigManager.Instance.GetCategory(1).FirstOrDefault(x => x.NameCn == "常规").ChildCategories.FirstOrDefault(x => x.NameCn == "模拟服务").ChildCategories.FirstOrDefault(x => x.NameCn == "两音特性").Pages.FirstOrDefault(x => x.NameCn == "两音特性").Groups[0].ChildGroups.Where(x => x.NameCn.Contains("快捷呼叫")).ToList();
                        // This return leaves the whole method, so group rows after this one are
                        // not processed in this call.
                        if (tels == null || tels.Count == 0)
                        {
                            return;
                        }
                        // Keys count up from 1, so they never clash with the None key "0". For
                        // example, three matching groups give keys "1", "2" and "3", and duplicate
                        // names are allowed because the keys differ.
                        var i = 1;
                        // Entry text uses the Chinese names when the current language is zh-CN and
                        // the English names otherwise.
                        if (LanguagePackage.CurrentLanguageType == "zh-CN")
                        {
                            tels.Select(x => x.NameCn).ToList().ForEach(x => dicCallList.Add((i++).ToString(), x));
                        }
                        else
                        {
                            tels.Select(x => x.NameEn).ToList().ForEach(x => dicCallList.Add((i++).ToString(), x));
                        }
                    }
                    callList.SetRange(dicCallList, true);
                    // The selection is matched by display text, because the keys only record the
                    // position of each entry. If no entry shows the text from UiValue, the list
                    // falls back to "0".
                    if (dicCallList.ContainsValue(callList.UiValue))
                    {
                        callList.Value = dicCallList.FirstOrDefault(x => x.Value == callList.UiValue).Key;
                    }
                    else
                    {
                        callList.Value = "0";
                    }
                    // Relay groups never use a contact type, so it is disabled and the call type
                    // is narrowed to None.
                    contactType.Enable = false;
                    oneTouchCallType.SetRange(dic9100Contact, true);
                    oneTouchCallType.Value = "255";
                }
            }
        }


        /// <summary>
        /// Rebuilds the call list of every group whose contact type equals callTypeValue from the
        /// contacts whose call type equals the same value. A group whose selection no longer exists
        /// is cleared and its contact type is set to "255", whatever RulePattern is.
        /// </summary>
        private void SetCallListWithContactCallTypeChanged(List<RowItemParam> oneTouchCallRows, List<RowItemParam> contactRows, int CallIdId, int CgalsaRexsId, int calltypeId, int contactTypeId, int callListId, int oneTouchCallTypeId, string callTypeValue)
        {
            var dicCgalsaRexs = new Dictionary<string, string> { { "0", DotNet.Language.LanguagePackage.FindKey("None") } }; //呼叫别名
            var dic9100Contact = new Dictionary<string, string> { { "255", DotNet.Language.LanguagePackage.FindKey("None") } };
            // Reassigning the parameters only changes this method's local references, so the
            // caller's lists stay unfiltered for the next pass.
            oneTouchCallRows = oneTouchCallRows.Where(x => x.GetParamByParamId(contactTypeId).Value == callTypeValue).ToList();
            contactRows = contactRows.Where(x => x.GetParamByParamId(calltypeId).Value == callTypeValue).ToList();

            foreach (var r9100 in contactRows)
            {
                var call_Id = r9100.GetParamByParamId(CallIdId);
                var call_Alias = r9100.GetParamByParamId(CgalsaRexsId);
                // Two contacts of the same type sharing a call ID, or a call ID of "0" (taken by
                // the None entry), keep the first entry.
                if (!dicCgalsaRexs.ContainsKey(call_Id.Value))
                {
                    dicCgalsaRexs.Add(call_Id.Value, call_Alias.Value);
                }
            }

            foreach (var r0302 in oneTouchCallRows)
            {
                var callList = r0302.GetParamByParamId(callListId);
                var oneTouchCallType = r0302.GetParamByParamId(oneTouchCallTypeId);

                // The selected key is captured before the range is replaced; a group keeps its
                // selection only if that call ID still exists among contacts of its type.
                var t = callList.Value;
                callList.SetRange(dicCgalsaRexs, true);
                if (!dicCgalsaRexs.ContainsKey(t))
                {
                    callList.Value = "0";
                    oneTouchCallType.SetRange(dic9100Contact, true);
                    oneTouchCallType.Value = "255";
                    var contactType = r0302.GetParamByParamId(contactTypeId);
                    // Unlike SetOneTouchCallList, the contact type is cleared on any lost
                    // selection, not just during deletions.
                    contactType.Value = "255";
                }
            }
        }

        #endregion

    }
}
