/*
 * Builds the list of candidates that can be added to a sub-group member table, and turns the
 * chosen candidates into new table rows. FilterSource gathers up to four kinds of candidate:
 * private contacts, group contacts, dial-rule normal calls and, for Mode 0, one self-call entry.
 * Each kind leaves out entries that rows in the current table already use. ChangeRowData then
 * clones the template row for each candidate, sets its type, and gives its index parameter a range
 * and value that depend on that type. It also copies phone-number attributes from the candidate's
 * source row. Mode 0 selects the trunking dial helpers and any other Mode selects the MPT ones,
 * while the block id MPTSubGroupBlockId switches group matching from stored values to UI display
 * values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.DataManager;
using WELRITO.Data.BusinessData;
using DotNet.Language;
using DBService;
using WELRITO.Data.DialService;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 该类用途：
    ///     计算是下级群组成员列表的关联项
    /// </summary>
    public class QueryTrunkingSubGroupMemberRule :VirtualComlpexRuleBase
    {
        //mpt子群组成员的blockId
        private const int MPTSubGroupBlockId = 722;

        /// <summary>
        /// Returns a fixed link-type code; nothing in this class derives it.
        /// </summary>
        public override int GetLinkType()
        {
            return 7004;
        }

        /// <summary>
        /// The product type is always Trunking, whatever relation.Mode says; Mode only switches
        /// dial helpers and the self-call candidate inside the filters.
        /// </summary>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Trunking;
        }

        /// <summary>
        /// Returns an empty list if any argument or the current table is null. Otherwise it
        /// concatenates the candidate kinds, and source only feeds the private and group contact
        /// filters. Normal-call and self-call candidates are built from the dial rule, the template
        /// and the table instead.
        /// </summary>
        protected override List<CanUseItem> FilterSource(TemplateBase template, ComplexLink relation, QueryTableDataArgs args, List<CanUseItem> source)
        {
            List<CanUseItem> result = new List<CanUseItem>();
            if (template == null || relation == null || args == null || source == null || args.CurrentTable == null)
            {
                return result;
            }

            //获取私密联系人过滤
            List<CanUseItem> privateContac = GetPrivateContacSourceItems(template, relation, args, source);
            //获取组内联系人过滤
            List<CanUseItem> groupContac = GetGroupContacSourceItems(template, relation, args, source);
            //获取全部号码组联系人过滤
            List<CanUseItem> allContac = GetAllContacSourceItems(template, relation, args);

            // The order of these AddRange calls sets the order of candidates: group contacts, then
            // private contacts, then normal calls, then the self-call entry if there is one.
            result.AddRange(groupContac);
            result.AddRange(privateContac);
            result.AddRange(allContac);

            //如果是trunking，则加入RadioId的选项
            if (relation.Mode == 0)
            {
                // GetRadioIdContacSourceItems checks Mode 0 again itself, and returns at most one
                // item.
                List<CanUseItem> radioContac = GetRadioIdContacSourceItems(template, relation, args);
                result.AddRange(radioContac);
            }

            return result;
        }

        /// <summary>
        /// Needs the block's complex rule and its template row, and returns an empty list if either
        /// is missing. Two index ranges are built once and shared by every row: dialRuleCall for
        /// normal-call candidates and dialGroup for self-call candidates. Each candidate yields
        /// exactly one output row, in input order.
        /// </summary>
        protected override List<RowItemParam> ChangeRowData(QueryTableDataArgs args
            , List<CanUseItem> sourceRows, TemplateBase template, ComplexLink relation)
        {
            List<RowItemParam> result = new List<RowItemParam>();
            ComplexRule rule = ComplexRelateAdapter.Instance.GetComplexRule(args.GetBlockId());
            if (rule == null)
            {
                return result;
            }

            RowItemParam relateItem = GetTemplateRow(args.GetBlockId(), template);
            if (relateItem == null)
            {
                return result;
            }

            // The dial-rule parameter is found through the passive block with Index 3.
            // GetAllContacSourceItems uses the same lookup and parsing, so the calls offered as
            // candidates and the range set here come from the same dial-rule type.
            PassivityBlock dialRuleBlockConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 3);
            ParamBase ruleParam = template.GetParamBase(dialRuleBlockConfig.ParamId, false);
            if (ruleParam == null)
            {
                return result;
            }

            // Mode 0 parses the value with TrunkingDialExtend and other modes with MPTDialExtend.
            // The parsed type then picks which call list fills dialRuleCall below.
            DialRuleType ruleType = (relation.Mode == 0) ? //trunking需要特殊处理拨号类型,高级拨号设置会影响显示
                TrunkingDialExtend.AnalyzingDialRuleType(ruleParam.Value) : MPTDialExtend.AnalyzingDialRuleType(ruleParam.Value);
            Dictionary<string, string> dialRuleCall = new Dictionary<string, string>();
            if (relation.Mode == 0)
            {
                dialRuleCall = TrunkingCommonData.GetAllDialRuleCall(((int)ruleType).ToString(), template);
            }
            else
            {
                dialRuleCall = MptCommonData.Instance.GetAllCgalsaRexs(ruleType);
            }

            // Self-call rows get a one-entry range keyed "0", which matches the Index "0" that
            // GetRadioIdContacSourceItems gives its candidate. Its text is the type parameter's UI
            // label for SelfCallId.
            Dictionary<string, string> dialGroup = new Dictionary<string, string>();
            //设置Normal选项，固定为0
            dialGroup.Add("0", relateItem.GetParamByParamId(rule.TypeParamId).CollectionRange.GetUiValue(((int)DialGroupDefine.SelfCallId).ToString()));

            //用于设置显示的电话号码
            InitiativeParam targetPhoneNumbParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            //用于取当前条目的相关电话号码
            PassivityBlock contactPhoneNumbParam = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 4);
            // The phone-number parameters are looked up by the initiative entry with Index 2
            // (target) and the passive block with Index 4 (source) before the loop, so every row
            // uses the same mapping.
            foreach (CanUseItem sourceRow in sourceRows)
            {
                // A fresh row is built from relateItem for every candidate and run through
                // DeepClone before any parameter is changed.
                RowItemParam tmpRow = new RowItemParam(args.GetBlockId(), relateItem);
                tmpRow = tmpRow.DeepClone(false);

                ParamBase indexPb = tmpRow.GetParamByParamId(rule.IndexParamId);
                ParamBase typePb = tmpRow.GetParamByParamId(rule.TypeParamId);
                if (typePb != null)
                {
                    typePb.SetRamValue(sourceRow.Type, false);
                }
                // The range depends on the candidate's type. Normal calls choose among
                // dialRuleCall, self-calls among dialGroup, and None items get a one-entry range
                // of their own index labelled "None". Other types keep the template range here,
                // and may get a range from their source row in SetIndexPbValue.
                if (sourceRow.Type == ((int)DialGroupDefine.NormalCallID).ToString())
                {
                    indexPb.SetRange(dialRuleCall, true);
                }
                else if (sourceRow.Type == ((int)DialGroupDefine.SelfCallId).ToString())
                {
                    indexPb.SetRange(dialGroup, true);
                }
                else if (sourceRow.Type == ((int)DialGroupDefine.NoneCallID).ToString())
                {
                    Dictionary<string, string> noneCalling = new Dictionary<string, string>();
                    noneCalling.Add(sourceRow.Index, LanguagePackage.FindKey("None"));
                    indexPb.SetRange(noneCalling, true);
                }
                // This runs after the range is set. For a normal-call candidate the Index is one
                // of dialRuleCall's keys, so the value written falls inside the range just
                // applied.
                SetIndexPbValue(args, sourceRow, indexPb, ruleType);

                // Candidates built locally (normal, self-call, None) have no SourceItem, so the
                // source phone parameter is null and SetPhoneNumValue leaves the target number as
                // the template had it.
                ParamBase targetPhoneNumbPb = tmpRow.GetParamByParamId(targetPhoneNumbParam.ParamId);
                ParamBase sourcePhoneNumbPb = sourceRow.SourceItem == null ? null : sourceRow.SourceItem.GetParamByParamId(contactPhoneNumbParam.ParamId);
                //合并私密联系人电话号码
                SetPhoneNumValue(targetPhoneNumbPb, sourcePhoneNumbPb);

                //visual param value change
                List<VirtualParam> virtuals = tmpRow.VirtualParams;
                // Only the first virtual parameter gets the candidate's display text; rows without
                // virtual parameters skip this step.
                if (virtuals != null)
                {
                    VirtualParam virtualParam = virtuals.FirstOrDefault();
                    if (virtualParam != null)
                    {
                        virtualParam.Value = sourceRow.Value;
                    }
                }

                result.Add(tmpRow);
            }

            return result;
        }

        /// <summary>
        /// Needs a non-empty source and six relation mappings (initiative Index 0, 1 and 2; passive
        /// Index 0, 4 and 5), and returns an empty list if any is missing. A key of the form
        /// group+type+number is built for each private-contact row already in the table, and only
        /// private-contact candidates whose key is not in that set are kept. Example: a table row
        /// with group "5", a private type and member "12" gives "5+type+12". That removes a
        /// candidate whose source row has group "5", the same type and phone number "12".
        /// </summary>
        private List<CanUseItem> GetPrivateContacSourceItems(TemplateBase template, ComplexLink relation, QueryTableDataArgs args, List<CanUseItem> source)
        {
            List<CanUseItem> result = new List<CanUseItem>();
            if (template == null || relation == null || args == null || args.CurrentTable == null || source == null || !source.Any())
            {
                return result;
            }

            //组ID配置
            InitiativeParam subGroudIDConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            InitiativeParam subGroudTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            //组内成员号
            InitiativeParam subGroudMemberIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            //当前私密联系人的组ID，组内成员号的配置参数
            PassivityBlock contactGroupIdConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);
            PassivityBlock contactPhoneNumbConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 4);
            PassivityBlock contactMemberIdConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 5);
            //check
            if (subGroudIDConfig == null || subGroudTypeConfig == null || subGroudMemberIdConfig == null
                || contactGroupIdConfig == null || contactPhoneNumbConfig == null || contactMemberIdConfig == null)
            {
                return result;
            }

            //已经被选择的私密联系人组信息集合
            SortedSet<string> privateConatGroupInfos = new SortedSet<string>();
            // A row without the type parameter stops the scan, so rows after it add no keys; the
            // same happens when the group or member parameter is missing.
            foreach (RowItemParam r in args.CurrentTable.RowParams)
            {
                ParamBase subGroudType = r.GetParamByParamId(subGroudTypeConfig.ParamId);
                if (subGroudType == null) { break; }
                //三种情况是私密联系人的group类型
                if (((int)DialGroupDefine.PrivateContactId).ToString() != subGroudType.Value
                    && ((int)DialGroupDefine.PrivateContactGroupId).ToString() != subGroudType.Value
                    && ((int)DialGroupDefine.PrivateContactMemberId).ToString() != subGroudType.Value)
                {
                    continue;
                }

                ParamBase GroupIdPb = r.GetParamByParamId(subGroudIDConfig.ParamId);
                ParamBase memberIdPb = r.GetParamByParamId(subGroudMemberIdConfig.ParamId);
                if (GroupIdPb == null || memberIdPb == null)
                {
                    break;
                }
                // The candidate keys below make the same UI-or-stored choice for the same block
                // id, so both sides of the comparison use the same form of the group id.
                if (args.CurrentTable.BlockID == MPTSubGroupBlockId)
                {
                    //mpt子群组使用组ID(ui)显示值作为组信息
                    privateConatGroupInfos.Add(GroupIdPb.UiValue + "+" + subGroudType.Value + "+" + memberIdPb.Value);
                }
                else
                {
                    privateConatGroupInfos.Add(GroupIdPb.Value + "+" + subGroudType.Value + "+" + memberIdPb.Value);
                }
            }

            //从源数据中过滤出私密联系人
            result = source.Where(x => x.Type == ((int)DialGroupDefine.PrivateContactId).ToString()
                || x.Type == ((int)DialGroupDefine.PrivateContactGroupId).ToString()
                || x.Type == ((int)DialGroupDefine.PrivateContactMemberId).ToString()).ToList();
            //已经被使用的源数据集合
            for (int i = 0; i < result.Count; )
            {
                // i only advances when nothing is removed, because RemoveAt shifts the next item
                // into position i.
                string privateContacInfo = string.Empty;

                CanUseItem item = result[i];
                // Each candidate key is built from the source row's group id, the candidate's type
                // and the source row's phone-number value, joined with "+".
                ParamBase contacGroupIdPb = item.SourceItem.GetParamByParamId(contactGroupIdConfig.ParamId);
                ParamBase contacPhoneNumbPb = item.SourceItem.GetParamByParamId(contactPhoneNumbConfig.ParamId);
                ParamBase contacMemberIdPb = item.SourceItem.GetParamByParamId(contactMemberIdConfig.ParamId);
                if (args.CurrentTable.BlockID == MPTSubGroupBlockId)
                {
                    //mpt子群组使用组ID(ui)显示值作为组信息
                    privateContacInfo = contacGroupIdPb.UiValue + "+" + item.Type + "+" + contacPhoneNumbPb.Value;
                }
                else
                {
                    privateContacInfo = contacGroupIdPb.Value + "+" + item.Type + "+" + contacPhoneNumbPb.Value;
                }

                //已被选择过的源数据集合中，是否包含当前私密联系人的组信息
                if (privateConatGroupInfos.Contains(privateContacInfo))
                {
                    result.RemoveAt(i);
                }
                else
                {
                    ++i;
                }
            }

            return result;
        }

        /// <summary>
        /// Keeps group-contact candidates whose group id is neither used by a GroupContactId row in
        /// the table nor listed in the background-group block (passive Index 2). Here the MPT
        /// switch tests subGroudIDConfig.BlockId, not the current table's block id. Example: a
        /// table GroupContactId row for group "3" and a background block holding "7" remove
        /// candidates "3" and "7", while "4" stays.
        /// </summary>
        private List<CanUseItem> GetGroupContacSourceItems(TemplateBase template, ComplexLink relation, QueryTableDataArgs args,
            List<CanUseItem> source)
        {
            List<CanUseItem> result = new List<CanUseItem>();
            if (template == null || relation == null || args == null || args.CurrentTable == null || source == null || !source.Any())
            {
                return result;
            }

            InitiativeParam subGroudIDConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            InitiativeParam subGroudTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            PassivityBlock contactGroupTypeConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1);
            PassivityBlock bgGroupIdConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 2);
            if (subGroudIDConfig == null || subGroudTypeConfig == null || contactGroupTypeConfig == null || bgGroupIdConfig == null)
            {
                return result;
            }

            SortedSet<string> bgGroupIds = new SortedSet<string>();
            // If the background block is not found, bgGroupIds stays empty and only the table rows
            // exclude candidates.
            BlockData bgGroupBd = BlockDataFactory.Instance.FindBlockData(bgGroupIdConfig.BlockId, template, false);
            if (bgGroupBd != null)
            {
                if (subGroudIDConfig.BlockId == MPTSubGroupBlockId)
                {
                    //mpt子群组使用组ID(ui)显示值作为组信息
                    bgGroupIds = new SortedSet<string>(bgGroupBd.Table.RowParams.Select(x
                        => x.GetParamByParamId(bgGroupIdConfig.ParamId).UiValue));
                }
                else
                {
                    bgGroupIds = new SortedSet<string>(bgGroupBd.Table.RowParams.Select(x
                        => x.GetParamByParamId(bgGroupIdConfig.ParamId).Value));
                }
            }
            SortedSet<string> subGroudIdList = new SortedSet<string>();
            foreach (RowItemParam r in args.CurrentTable.RowParams)
            {
                ParamBase subGroudType = r.GetParamByParamId(subGroudTypeConfig.ParamId);
                // As in the private-contact scan, a row missing the type or group-id parameter
                // ends the loop early.
                if (subGroudType == null) { break; }

                //必须是组内联系人类型
                if (((int)DialGroupDefine.GroupContactId).ToString() != subGroudType.Value)
                {
                    continue;
                }

                ParamBase subGroudId = r.GetParamByParamId(subGroudIDConfig.ParamId);
                if (subGroudId == null) { break; }

                if (subGroudIDConfig.BlockId == MPTSubGroupBlockId)
                {
                    subGroudIdList.Add(subGroudId.UiValue);
                }
                else
                {
                    subGroudIdList.Add(subGroudId.Value);
                }
            }

            // Only GroupContactId candidates from source are kept before the exclusion pass.
            result = source.Where(x => x.Type == ((int)DialGroupDefine.GroupContactId).ToString()).ToList();
           
            for (int i = 0; i < result.Count; )
            {
                CanUseItem item = result[i];
                // The candidate's group id is read from its source row through the passive block
                // with Index 1.
                ParamBase contactGroudId = item.SourceItem.GetParamByParamId(contactGroupTypeConfig.ParamId);
                //已经被使用的组或者背景组，则不合适分组
                if (subGroudIDConfig.BlockId == MPTSubGroupBlockId)
                {
                    //mpt子群组使用组ID(ui)显示值作为组信息
                    if (subGroudIdList.Contains(contactGroudId.UiValue) || bgGroupIds.Contains(contactGroudId.UiValue))
                    {
                        result.RemoveAt(i);
                    }
                    else
                    {
                        ++i;
                    }
                }
                else
                {
                    if (subGroudIdList.Contains(contactGroudId.Value) || bgGroupIds.Contains(contactGroudId.Value))
                    {
                        result.RemoveAt(i);
                    }
                    else
                    {
                        ++i;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Lists the dial-rule calls that no NormalCallID row in the table already uses. Dictionary
        /// keys become candidate indices and values become display text. Example: calls "1", "2"
        /// and "3" with one table NormalCallID row of id "2" give candidates "1" and "3". Returns
        /// an empty list if a mapping or the dial-rule parameter is missing.
        /// </summary>
        private List<CanUseItem> GetAllContacSourceItems(TemplateBase template, ComplexLink relation, QueryTableDataArgs args)
        {
            List<CanUseItem> result = new List<CanUseItem>();

            if (template == null || relation == null || args == null || args.CurrentTable == null)
            {
                return result;
            }

            InitiativeParam subGroudIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            InitiativeParam subGroudTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            PassivityBlock dialRuleBlockConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 3);
            if (subGroudIdConfig == null || subGroudTypeConfig == null || dialRuleBlockConfig == null)
            {
                return result;
            }

            //当前表格中已存在的allcall子组id集合
            IEnumerable<string> subGroupExistedAllContacIds = args.CurrentTable.RowParams.Where(r =>
                r.GetParamByParamId(subGroudTypeConfig.ParamId).Value == ((int)DialGroupDefine.NormalCallID).ToString())
                .Select(r => r.GetParamByParamId(subGroudIdConfig.ParamId).Value);

            // subGroupExistedAllContacIds is a deferred LINQ query. It is not run here; it rescans
            // the table rows for every key that RemoveWhere tests.
            ParamBase dialRulePB = template.GetParamBase(dialRuleBlockConfig.ParamId, false);
            if (dialRulePB == null)
            {
                return result;
            }

            DialRuleType dialRuleType = (relation.Mode == 0) ? //trunking需要特殊处理拨号类型,高级拨号设置会影响显示
                TrunkingDialExtend.AnalyzingDialRuleType(dialRulePB.Value) : MPTDialExtend.AnalyzingDialRuleType(dialRulePB.Value);
            Dictionary<string, string> dialRuleCall = new Dictionary<string, string>();
            if (relation.Mode == 0)
            {
                dialRuleCall = TrunkingCommonData.GetAllDialRuleCall(((int)dialRuleType).ToString(), template);
            }
            else
            {
                dialRuleCall = MptCommonData.Instance.GetAllCgalsaRexs(dialRuleType);
            }

            // Candidates keep the enumeration order of dialRuleCall; the set only decides which
            // ones survive.
            SortedSet<string> allContacIds = new SortedSet<string>(dialRuleCall.Select(x => x.Key.ToString()));
            //移除已经存在的子组id
            allContacIds.RemoveWhere(p => subGroupExistedAllContacIds.Contains(p));
            // 过滤
            result = GetNormalCallItems(dialRuleCall).Where(p => allContacIds.Contains(p.Index)).ToList();

            return result;
        }

        /// <summary>
        /// Yields at most one self-call candidate, with Index "0". In Mode 0 it yields nothing when
        /// the template parameter mapped by initiative Index 3 has the value "1". In any mode it
        /// yields nothing when a SelfCallId row already exists, so a table holds at most one such
        /// row through this filter.
        /// </summary>
        private List<CanUseItem> GetRadioIdContacSourceItems(TemplateBase template, ComplexLink relation, QueryTableDataArgs args)
        {
            List<CanUseItem> result = new List<CanUseItem>();

            if (template == null || relation == null || args == null || args.CurrentTable == null)
            {
                return result;
            }

            // trunking需要特殊处理“RadioId”选项是否可用
            InitiativeParam subGroupTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            if (subGroupTypeConfig == null)
            {
                return result;
            }
            if (relation.Mode == 0)
            {
                InitiativeParam subRadIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3);
                if (subRadIdConfig != null)
                {
                    ParamBase subRadIdParam = template.GetParamBase(subRadIdConfig.ParamId, false);
                    if (subRadIdParam != null && "1" == subRadIdParam.Value)
                    { return result; }
                }

            }
            bool bInTable = args.CurrentTable.RowParams.Any(r => r.GetParamByParamId(subGroupTypeConfig.ParamId).Value == ((int)DialGroupDefine.SelfCallId).ToString());
            if (bInTable)
            {
                return result;
            }

            CanUseItem cui = new CanUseItem();
            cui.Index = "0";
            cui.Type = ((int)(DialGroupDefine.SelfCallId)).ToString();
            cui.SourceItem = null;
            // The display text is the SelfCallId label from the type parameter's range in the
            // table's data template, the same label ChangeRowData uses for dialGroup.
            ParamBase pb = args.CurrentTable.DataTemplate.GetParamByParamId(subGroupTypeConfig.ParamId);
            cui.Value = pb.CollectionRange.GetUiValue(((int)(DialGroupDefine.SelfCallId)).ToString());
            result.Add(cui);

            return result;
        }

        /// <summary>
        /// Builds one None candidate whose index is the smallest non-negative integer not used by
        /// an existing NoneCallID row. Example: None rows with ids 0, 1 and 3 give index "2", and a
        /// table with no None rows gives "0". Ids are read with int.Parse, so a non-numeric id
        /// throws FormatException.
        /// </summary>
        private List<CanUseItem> GetNoneGroupContacSourceItems(TemplateBase template, ComplexLink relation, QueryTableDataArgs args)
        {
            List<CanUseItem> result = new List<CanUseItem>();
            if (template == null || relation == null || args == null || args.CurrentTable == null)
            {
                return result;
            }

            InitiativeParam subGroupIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            InitiativeParam subGroupTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            if (subGroupIdConfig == null || subGroupTypeConfig == null)
            {
                return result;
            }

            IEnumerable<RowItemParam> noneRows = args.CurrentTable.RowParams.Where(r =>
                r.GetParamByParamId(subGroupTypeConfig.ParamId).Value == ((int)DialGroupDefine.NoneCallID).ToString());
            IEnumerable<int> noneIds = noneRows.Select(p => int.Parse(p.GetParamByParamId(subGroupIdConfig.ParamId).Value));
            // noneIds is deferred, so each Contains call in the loop enumerates the table rows
            // again.
            int id = 0;
            for (; noneIds.Contains(id); id++)
            {
            }
            CanUseItem cui = new CanUseItem();
            cui.Index = id.ToString();
            cui.Type = ((int)(DialGroupDefine.NoneCallID)).ToString();
            cui.SourceItem = null;
            cui.Value = LanguagePackage.FindKey("None");
            result.Add(cui);

            return result;
        }

        /// <summary>
        /// Maps each dictionary entry to a NormalCallID candidate with no source row, using the key
        /// as Index and the value as display text. A null dictionary gives an empty list.
        /// </summary>
        private List<CanUseItem> GetNormalCallItems(Dictionary<string, string> dic)
        {
            List<CanUseItem> result = new List<CanUseItem>();
            if (dic == null)
            { return result; }
            foreach (KeyValuePair<string, string> k in dic)
            {
                CanUseItem cui = new CanUseItem();
                cui.Index = k.Key.ToString();
                cui.Type = ((int)DialGroupDefine.NormalCallID).ToString();
                cui.SourceItem = null;
                cui.Value = k.Value;
                result.Add(cui);
            }
            return result;
        }

        /// <summary>
        /// Local candidates (no source row) reset the dial types to Default and make the index
        /// editable. Linked candidates copy dial types, range, UI type and attached info from the
        /// index parameter of their related row, as found by LinkRuleHelper. If that lookup returns
        /// null, nothing is copied. In every case the index value is written last, after any range
        /// change.
        /// </summary>
        private void SetIndexPbValue(QueryTableDataArgs args, CanUseItem canUseItem, ParamBase indexPb, DialRuleType ruleType)
        {
            if (canUseItem.SourceItem == null)
            {
                //如果是本地项目的编辑项，目标项的索引就是关联项的索引
                indexPb.DialRuleType = DialRuleType.Default;
                indexPb.DialIdType = DialIdType.Default;
                indexPb.SetUiType(ParamUiType.Edit);
            }
            else
            {
                ParamBase relateIndexPb = LinkRuleHelper.Instance.GetIndexPbOfRelateRow(args.GetBlockId(), canUseItem);
                if (relateIndexPb != null)
                {
                    indexPb.DialRuleType = relateIndexPb.DialRuleType;
                    indexPb.DialIdType = relateIndexPb.DialIdType;
                    //设置绑定范围
                    if (relateIndexPb.CollectionRange != null)
                    {
                        indexPb.SetRange(relateIndexPb.CollectionRange.Values, true);
                    }
                    indexPb.SetUiType(relateIndexPb.UiType);
                    //用于当盲键类型为宏时，附加宏参数的值
                    if (relateIndexPb.UiAttachInformation != null)
                    {
                        indexPb.UiAttachInformation = relateIndexPb.UiAttachInformation;
                    }
                }
            }
            indexPb.SetRamValue(canUseItem.Index, false);
        }

        /// <summary>
        /// Does something only when the candidate supplied a source phone parameter; the target
        /// then takes its dial types, UI type and value. The target parameter is used without a
        /// null check, so the template row must contain it whenever a source parameter is given.
        /// </summary>
        private void SetPhoneNumValue(ParamBase subGroupPhoneNumbPb, ParamBase privateContactPhoneNumbPb)
        {
            if (privateContactPhoneNumbPb != null)
            {
                //如果匹配的是私密联系人的话，则该目标项指向的属性值是取源项的属性
                subGroupPhoneNumbPb.DialRuleType = privateContactPhoneNumbPb.DialRuleType;
                subGroupPhoneNumbPb.DialIdType = privateContactPhoneNumbPb.DialIdType;
                subGroupPhoneNumbPb.SetUiType(privateContactPhoneNumbPb.UiType);
                subGroupPhoneNumbPb.SetRamValue(privateContactPhoneNumbPb.Value, false);
            }
        }
    }
}
