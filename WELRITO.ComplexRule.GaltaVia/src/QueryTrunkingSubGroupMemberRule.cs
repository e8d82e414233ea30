/*
 * Builds the candidates a user can add to a subgroup member table, then turns the chosen
 * candidates into table rows. FilterSource merges four kinds of candidates. Group entries and
 * private, group-call or self-defined contacts come from the incoming source, minus those already
 * present. All-call entries are derived from a dial rule dictionary. In trunking mode only, a
 * single radio id entry is added. ChangeRowData clones the template row for each candidate, writes
 * its type and index, and copies dial settings and the phone number from the candidate's source
 * row when it has one. Both steps look up relation configuration by index and switch between
 * trunking and MPT dial helpers on relation.Mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.DialService;


namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 列出已配置的Subgroup Member表的规划
    /// </summary>
    public class QueryTrunkingSubGroupMemberRule : VirtualComlpexRuleBase
    {
        /// <summary>
        /// Block id for which group ids are compared by their displayed UiValue instead of the
        /// stored Value, in both the private-contact and the group filters.
        /// </summary>
        private const int MPTSubGroupBlockId = 722;

        /// <summary>
        /// 获取关联类型
        /// </summary>
        /// <returns>关联类型</returns>
        public override int GetLinkType()
        {
            return 7004;
        }

        /// <summary>
        /// 获取产品类型
        /// </summary>
        /// <returns>产品类型</returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.SubGroup;
        }

        /// <summary>
        /// 根据规划规则，过滤资源.
        /// </summary>
        /// <param name="template">数据</param>
        /// <param name="relation">关联</param>
        /// <param name="args">参数.</param>
        /// <param name="source">资源.</param>
        /// <returns>返回资源.</returns>
        protected override List<CanUseItem> FilterSource(
            TemplateBase template,
            ComplexLink relation,
            QueryTableDataArgs args,
            List<CanUseItem> source)
        {
            // Returned empty when any input or the current table is missing, so the caller still
            // receives a list.
            List<CanUseItem> targetItems = new List<CanUseItem>();

            if (template == null || relation == null
                || args == null || source == null || args.CurrentTable == null)
            {// 入参检查
                return targetItems;
            }

            // 1.获取私人联系人类型能使用的数据
            List<CanUseItem> filterPrivateContacItems = GetPrivateContacSourceItems(template, relation, args, source);

            // 2.获取组类型能使用的数据
            List<CanUseItem> filterGroupContacItems = GetGroupContacSourceItems(template, relation, args, source);

            // 3.获取全呼类型的数据
            List<CanUseItem> normalCallItems = GetAllContacSourceItems(template, relation, args);

            // Candidates are appended in a fixed order: group entries,
            // private/group-call/self-defined contacts, all-call entries, then the radio id entry.
            // ChangeRowData turns them into rows in that same order.
            targetItems.AddRange(filterGroupContacItems);
            targetItems.AddRange(filterPrivateContacItems);
            targetItems.AddRange(normalCallItems);

            // Even in trunking mode the radio id list may be empty: GetRadioIdContacSourceItems
            // returns nothing for an intercom gateway or when a radio id row already exists.
            if (relation.Mode == LinkProductMode.TRUNKING)
            {
                // 如果关联组是集群关联组，则需要添加radio id项
                List<CanUseItem> radioIdItems = GetRadioIdContacSourceItems(template, relation, args);

                targetItems.AddRange(radioIdItems);
            }

            return targetItems;
        }

        /// <summary>
        /// 转化规划数据
        /// </summary>
        /// <param name="args">参数.</param>
        /// <param name="sourceRows">数据行.</param>
        /// <param name="template">模板.</param>
        /// <param name="relation">关联关系.</param>
        /// <returns>转化后的行参数.</returns>
        protected override List<RowItemParam> ChangeRowData(QueryTableDataArgs args,
            List<CanUseItem> sourceRows,
            TemplateBase template,
            ComplexLink relation)
        {
            List<RowItemParam> targetRows = new List<RowItemParam>();

            // The complex rule for the current block supplies the ids of the type and index
            // parameters that each produced row is written through. Without it no rows are
            // produced.
            WELRITO.Config.ComplexRule rule = DataManager.ComplexRelateAdapter.Instance.GetComplexRule(args.GetBlockId());
            if (rule == null)
            {
                return targetRows;
            }

            // 得到模板行参数
            RowItemParam templateRowItem = GetTemplateRow(args.GetBlockId(), template);
            // With no template row there is nothing to clone, so the result stays empty.
            if (templateRowItem == null)
            {
                return targetRows;
            }

            // Both dial rule branches read this block's parameter, so the relation is expected to
            // include the phone number block, the same block the all-call candidates read.
            PassivityBlock phonePassivityBlock = relation.PassivityBlockCollection.FirstOrDefault(
                x => x.Index == (int)LinkRuleHelper.PassivityBlockIndex.PhoneNumber);

            // The dial rule type comes from the template's value of the phone-number parameter.
            // The trunking or MPT parser is chosen by relation.Mode. The result selects the
            // dictionary that becomes the index range of all-call rows.
            DialRuleType dialRuleType;     // 拨号规则类型
            if (relation.Mode == LinkProductMode.TRUNKING)
            {

                ParamBase ruleTypePara = TemplateExtension.GetParamBase(template, phonePassivityBlock.ParamId);
                if (ruleTypePara == null)
                {
                    // A template without that parameter yields no rows, even when candidates were
                    // supplied.
                    return targetRows;
                }

                dialRuleType = TrunkingDialExtend.AnalyzingDialRuleType(ruleTypePara.Value);
            }
            else
            {
                ParamBase ruleTypePara = TemplateExtension.GetParamBase(template, phonePassivityBlock.ParamId);
                if (ruleTypePara == null)
                {
                    return targetRows;
                }

                dialRuleType = MPTDialExtend.AnalyzingDialRuleType(ruleTypePara.Value);
            }

            // Trunking looks the dictionary up by the numeric dial rule type as a string, together
            // with the template. MPT passes the enum directly. GetAllContacSourceItems repeats
            // this lookup, so all-call candidate indexes are keys of this dictionary.
            Dictionary<string, string> finalDialRuleCalls;   // 拨号权限组
            if (relation.Mode == LinkProductMode.TRUNKING)
            {
                finalDialRuleCalls = DataManager.TrunkingCommonData.GetAllDialRuleCall(((int)dialRuleType).ToString(), template);
            }
            else
            {
                finalDialRuleCalls = DataManager.MptCommonData.Instance.GetAllCgalsaRexs(dialRuleType);
            }

            // Radio id rows get a one-entry index range mapping "0" to the RadioId option's
            // display text. This matches the Index "0" that GetRadioIdContacSourceItems assigns.
            Dictionary<string, string> groupNumAlias = new Dictionary<string, string>();
            // Read through rule.TypeParamId, the same type parameter that each row below receives
            // its type through.
            ParamBase subgroupIdParam = templateRowItem.GetParamByParamId(rule.TypeParamId);
            groupNumAlias.Add("0", subgroupIdParam.CollectionRange.GetUiValue(((int)SubGroupTypeEnum.RadioId).ToString()));

            // Both are looked up once, outside the loop. One is the row parameter that receives
            // the phone number; the other is the source-row parameter it is copied from.
            InitiativeParam productIdInitiativeParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)LinkRuleHelper.InitiativeParamIndex.GroupOrProductType);
            PassivityBlock phoneNumPassivityBlock = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == (int)LinkRuleHelper.PassivityBlockIndex.ContacProductRequestAddress);

            // 组装集群联系人行数据并返回
            foreach (CanUseItem item in sourceRows)
            {
                // Each candidate gets its own row, built from the template row and passed through
                // DeepClone before any of its parameters are set.
                RowItemParam rowItem = new RowItemParam(args.GetBlockId(), templateRowItem);
                rowItem = rowItem.DeepClone();

                // 拿到IndexPb
                ParamBase indexPb = rowItem.GetParamByParamId(rule.IndexParamId);
                ParamBase typePb = rowItem.GetParamByParamId(rule.TypeParamId);
                if (typePb != null)
                {
                    // The candidate's Type string is stored as the row's type, which is what later
                    // filters compare against the SubGroupTypeEnum values.
                    typePb.SetRamValue(item.Type);
                }

                // 设置型参数type
                if (item.Type == ((int)SubGroupTypeEnum.AllCall).ToString())
                {
                    indexPb.SetRange(finalDialRuleCalls, true);
                }
                else if (item.Type == ((int)SubGroupTypeEnum.RadioId).ToString())
                {
                    indexPb.SetRange(groupNumAlias, true);
                }
                else if (item.Type == ((int)SubGroupTypeEnum.None).ToString())
                {
                    Dictionary<string, string> noneItem = new Dictionary<string, string>();
                    noneItem.Add(item.Index, DotNet.Language.LanguagePackage.FindKey("None"));
                    indexPb.SetRange(noneItem, true);
                }
                // Must come after the range assignment. For items with a source row it may replace
                // the range with the linked row's range. In every case it writes item.Index as the
                // index value last.
                SetIndexPbValue(args, item, indexPb, dialRuleType);

                // 设置主动参数productId
                ParamBase productPb = rowItem.GetParamByParamId(productIdInitiativeParam.ParamId);
                // Items built without a source row (all-call, radio id, None) give no phone
                // parameter, so SetPhoneNumValue leaves the product parameter unchanged.
                ParamBase phonePb = item.SourceItem == null ? null : item.SourceItem.GetParamByParamId(phoneNumPassivityBlock.ParamId);
                SetPhoneNumValue(productPb, phonePb);

                // 设置模板行虚拟参数值
                List<VirtualParam> virtualPbs = rowItem.VirtualParams;
                // Only the first virtual parameter is filled. It receives the candidate's display
                // text, for example a dial rule's text for an all-call item.
                if (virtualPbs != null)
                {
                    VirtualParam virtualParam = virtualPbs.FirstOrDefault();
                    if (virtualParam != null)
                    {
                        virtualParam.Value = item.Value;
                    }
                }

                targetRows.Add(rowItem);
            }

            return targetRows;
        }

        /// <summary>
        /// 获取私人联系人类型能使用的数据
        /// </summary>
        /// <param name="template">数据</param>
        /// <param name="relation">关联</param>
        /// <param name="args">参数</param>
        /// <param name="source">资源</param>
        /// <returns>返回私人联系人类型能使用的数据</returns>
        private List<CanUseItem> GetPrivateContacSourceItems(TemplateBase template,
            ComplexLink relation, QueryTableDataArgs args,
            List<CanUseItem> source)
        {
             // Returns the source items of type PrivateContact, GroupCall or Definiself whose
             // member key does not already occur in the current table.
             List<CanUseItem> targetItems = new List<CanUseItem>();

            // An empty source list gives an empty result without reading any configuration.
            if (template == null || relation == null || args == null
                || args.CurrentTable == null || source == null || !source.Any())
            {
                 return targetItems;
            }

            // All six configuration entries are required; if any is absent from the relation, no
            // private candidates are offered.
            InitiativeParam accessRange1Config = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)LinkRuleHelper.InitiativeParamIndex.AccessRange1);
            InitiativeParam subGroupTypeIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)LinkRuleHelper.InitiativeParamIndex.Type);
            InitiativeParam accessRange2Config = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)LinkRuleHelper.InitiativeParamIndex.AccessRange2);
            PassivityBlock subGroupGroupIdConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == (int)LinkRuleHelper.PassivityBlockIndex.SubgroupId);
            PassivityBlock phoneConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == (int)LinkRuleHelper.PassivityBlockIndex.ContacProductRequestAddress);
            PassivityBlock accessRange2CodeConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == (int)LinkRuleHelper.PassivityBlockIndex.ContacCapabilitiesRange2);

            if (accessRange1Config == null || subGroupTypeIdConfig == null || accessRange2Config == null
                || subGroupGroupIdConfig == null || phoneConfig == null || accessRange2CodeConfig == null)
            {
                return targetItems;
            }

            // 获取已存在的成员列表：GroupId+类型+参数值
            // 为过滤私人联系人成员做准备
            SortedSet<string> existedSubGroupMemberIds = new SortedSet<string>();
            // Existing rows produce keys of the form group id + "+" + type + "+" + access range 2
            // value. Rows of other types are skipped. A row lacking any needed parameter ends the
            // scan, so rows after it add no keys.
            foreach (RowItemParam row in args.CurrentTable.RowParams)
            {
                ParamBase subGroupTypeParam = row.GetParamByParamId(subGroupTypeIdConfig.ParamId);
                if (subGroupTypeParam == null)
                {
                    break;
                }

                // 判断是不是本方法处理的成员类型
                if (((int)SubGroupTypeEnum.PrivateContact).ToString() != subGroupTypeParam.Value
                    && ((int)SubGroupTypeEnum.GroupCall).ToString() != subGroupTypeParam.Value
                    && ((int)SubGroupTypeEnum.Definiself).ToString() != subGroupTypeParam.Value)
                {
                    continue;
                }

                ParamBase accessRange1GroupIdParam = row.GetParamByParamId(accessRange1Config.ParamId);
                ParamBase accessRange2TypeParam = row.GetParamByParamId(accessRange2Config.ParamId);
                if (accessRange1GroupIdParam == null)
                {
                    break;
                }

                if (accessRange2TypeParam == null)
                {
                    break;
                }

                // The MPT subgroup block keys on UiValue, other blocks on Value. The source-side
                // key below makes the same choice so the two sides stay comparable.
                if (args.CurrentTable.BlockID == MPTSubGroupBlockId)
                {
                    existedSubGroupMemberIds.Add(accessRange1GroupIdParam.UiValue + "+" + subGroupTypeParam.Value + "+" + accessRange2TypeParam.Value);
                }
                else
                {
                    existedSubGroupMemberIds.Add(accessRange1GroupIdParam.Value + "+" + subGroupTypeParam.Value + "+" + accessRange2TypeParam.Value);
                }
            }

            // 找出能使用资源中属于这些子类型的记录，并去掉已经存在于SubGroupMember表的记录
            targetItems = source.Where(x => (x.Type == ((int)SubGroupTypeEnum.PrivateContact).ToString() || x.Type == ((int)SubGroupTypeEnum.GroupCall).ToString()
                || x.Type == ((int)SubGroupTypeEnum.Definiself).ToString())).ToList();
            // Items are removed in place. The index advances only when an item is kept, because
            // RemoveAt shifts the next item into the current slot. Example: an existing row with
            // group id "5", type "2" and range-2 value "1001" gives "5+2+1001". A source item with
            // subgroup id "5", range-2 code "2" and phone "1001" builds the same key and is
            // dropped.
            for (int index = 0; index < targetItems.Count; )
            {
                string subGroupMemberId = string.Empty;

                CanUseItem targetItem = targetItems[index];
                // Each candidate of these types must carry a SourceItem holding all three
                // parameters, since they are read without null checks.
                ParamBase subgroupGroupIdIdParam = targetItem.SourceItem.GetParamByParamId(subGroupGroupIdConfig.ParamId);
                ParamBase accessRange1GroupIdIdParam = targetItem.SourceItem.GetParamByParamId(phoneConfig.ParamId);
                ParamBase accessRange2Param = targetItem.SourceItem.GetParamByParamId(accessRange2CodeConfig.ParamId);
                if (args.CurrentTable.BlockID == MPTSubGroupBlockId)
                {
                    subGroupMemberId = subgroupGroupIdIdParam.UiValue + "+" + accessRange2Param.Value + "+" + accessRange1GroupIdIdParam.Value;
                }
                else
                {
                    subGroupMemberId = subgroupGroupIdIdParam.Value + "+" + accessRange2Param.Value + "+" + accessRange1GroupIdIdParam.Value;
                }

                if (existedSubGroupMemberIds.Contains(subGroupMemberId))
                {
                    targetItems.RemoveAt(index);
                }
                else
                {
                    index++;
                }
            }

            return targetItems;
        }

        /// <summary>
        /// 获取组类型能使用的数据
        /// </summary>
        /// <param name="template">数据</param>
        /// <param name="relation">关联</param>
        /// <param name="args">参数</param>
        /// <param name="source">资源</param>
        /// <returns>返回组类型能使用的数据</returns>
        private List<CanUseItem> GetGroupContacSourceItems(TemplateBase template,
            ComplexLink relation, QueryTableDataArgs args,
            List<CanUseItem> source)
        {
            // Returns Group-type source items whose subgroup id is neither already a Group member
            // in the current table nor a group id listed in the background group block.
            List<CanUseItem> targetItems = new List<CanUseItem>();

            if (template == null || relation == null || args == null
                || args.CurrentTable == null || source == null || !source.Any())
            {
                return targetItems;
            }

            InitiativeParam subGroupIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)LinkRuleHelper.InitiativeParamIndex.SourceGroupId);
            InitiativeParam subGroupTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)LinkRuleHelper.InitiativeParamIndex.SourceType);
            PassivityBlock subGroupGroupIdConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == (int)LinkRuleHelper.PassivityBlockIndex.SubgroupId);
            PassivityBlock bgGroupIdConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == (int)LinkRuleHelper.PassivityBlockIndex.BgGroupId);

            // All four configuration entries are required; otherwise no group candidates are
            // offered.
            if (subGroupIdConfig == null || subGroupTypeConfig == null || subGroupGroupIdConfig == null || bgGroupIdConfig == null)
            {
                return targetItems;
            }

            // 获取背景组表组ID的集合,为了过滤背景组成员列表中的背景组ID
            SortedSet<string> existedBgGroupGroupIds = new SortedSet<string>();
            // The background group block is found in the template by the BgGroupId block id. If it
            // is absent, only existing members filter the candidates. Each of its rows must
            // contain the BgGroupId parameter.
            BlockData blockData = DataManager.BlockDataFactory.Instance.FindBlockData(bgGroupIdConfig.BlockId, template);
            if (blockData != null)
            {
                // Here the UiValue/Value choice keys on the SourceGroupId parameter's block id
                // rather than the current table's. The same test is repeated for the member set
                // and the final comparison, so all three use one form.
                if (subGroupIdConfig.BlockId == MPTSubGroupBlockId)
                {
                    existedBgGroupGroupIds = new SortedSet<string>(blockData.Table.RowParams.Select(x => x.GetParamByParamId(bgGroupIdConfig.ParamId).UiValue));
                }
                else
                {
                    existedBgGroupGroupIds = new SortedSet<string>(blockData.Table.RowParams.Select(x => x.GetParamByParamId(bgGroupIdConfig.ParamId).Value));
                }
            }

            // 获取SubGroupMembers表中已配置的，子类型是"组类型"的组ID，为了过滤列表中的subGroupMemberId
            SortedSet<string> existedSubGroupMemberIds = new SortedSet<string>();
            // Only Group-type rows contribute ids. A row missing the type or the group id
            // parameter ends the scan early.
            foreach (RowItemParam row in args.CurrentTable.RowParams)
            {
                ParamBase subGroupTypeParam = row.GetParamByParamId(subGroupTypeConfig.ParamId);
                if (subGroupTypeParam == null)
                {
                    break;
                }

                if (((int)SubGroupTypeEnum.Group).ToString() == subGroupTypeParam.Value)
                {
                    ParamBase otherGroupIdParam = row.GetParamByParamId(subGroupIdConfig.ParamId);
                    if (otherGroupIdParam == null)
                    {
                       break; 
                    }

                    if (subGroupIdConfig.BlockId == MPTSubGroupBlockId)
                    {
                        existedSubGroupMemberIds.Add(otherGroupIdParam.UiValue);
                    }
                    else
                    {
                        existedSubGroupMemberIds.Add(otherGroupIdParam.Value);
                    }
                }
            }

            // 过滤组类型的记录
            targetItems = source.Where(x => x.Type == ((int)SubGroupTypeEnum.Group).ToString()).ToList();
            // Same in-place removal as the private filter: the index advances only on keep.
            // Example: with members {"3"} and background ids {"7"}, candidates with subgroup ids
            // "3", "7" and "9" leave only "9".
            for (int index = 0; index < targetItems.Count; )
            {
                CanUseItem targetItem = targetItems[index];
                ParamBase accessRange1SubgroupIdParam = targetItem.SourceItem.GetParamByParamId(subGroupGroupIdConfig.ParamId);
                if (subGroupIdConfig.BlockId == MPTSubGroupBlockId)
                {
                    if (existedSubGroupMemberIds.Contains(accessRange1SubgroupIdParam.UiValue) || existedBgGroupGroupIds.Contains(accessRange1SubgroupIdParam.UiValue))
                    {
                        targetItems.RemoveAt(index);
                    }
                    else
                    {
                        index++;
                    }
                }
                else
                {
                    if (existedSubGroupMemberIds.Contains(accessRange1SubgroupIdParam.Value) || existedBgGroupGroupIds.Contains(accessRange1SubgroupIdParam.Value))
                    {
                        targetItems.RemoveAt(index);
                    }
                    else
                    {
                        index++;
                    }
                }
            }

            return targetItems;
        }

        /// <summary>
        /// 获取全呼类型能使用的数据
        /// </summary>
        /// <param name="template">数据</param>
        /// <param name="relation">关联</param>
        /// <param name="args">参数</param>
        /// <returns>返回全呼类型能使用的数据</returns>
        private List<CanUseItem> GetAllContacSourceItems(TemplateBase template,
            ComplexLink relation, QueryTableDataArgs args)
        {
            // Builds all-call candidates from the dial rule dictionary rather than from the source
            // list. Entries whose key already appears as the group id of an AllCall row are left
            // out.
            List<CanUseItem> targetItems = new List<CanUseItem>();

            if (template == null || relation == null || args == null
                || args.CurrentTable == null)
            {
                return targetItems;
            }

            // groupID参数及其配置
            InitiativeParam subGroupIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)LinkRuleHelper.InitiativeParamIndex.SourceGroupId);

            // 组类型参数及其配置
            InitiativeParam subGroupTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)LinkRuleHelper.InitiativeParamIndex.SourceType);

            // 组别参数及其配置
            PassivityBlock phoneConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == (int)LinkRuleHelper.PassivityBlockIndex.PhoneNumber);

            // Without the group id, type or phone-number configuration, no all-call candidates are
            // offered.
            if (subGroupIdConfig == null || subGroupTypeConfig == null || phoneConfig == null)
            {
                return targetItems;
            }

            // This is a lazy query, re-run against the table for every key tested in RemoveWhere
            // below. Each row must hold both parameters, as their values are read without null
            // checks.
            IEnumerable<string> subGroupExistedAllContacIds = args.CurrentTable.RowParams.Where(r => r.GetParamByParamId(subGroupTypeConfig.ParamId).Value == ((int)SubGroupTypeEnum.AllCall).ToString()).Select(r => r.GetParamByParamId(subGroupIdConfig.ParamId).Value);

            // Same template lookup as ChangeRowData, so the keys offered here match the index
            // range it gives all-call rows.
            ParamBase ruleTypePara = TemplateExtension.GetParamBase(template, phoneConfig.ParamId);
            if (ruleTypePara == null)
            {
                return targetItems;
            }

            DialRuleType dialRuleType = relation.Mode == LinkProductMode.TRUNKING ? TrunkingDialExtend.AnalyzingDialRuleType(ruleTypePara.Value) : MPTDialExtend.AnalyzingDialRuleType(ruleTypePara.Value);           // 拨号规则类型

            Dictionary<string, string> allDiapRules = new Dictionary<string, string>();  // 拨号权限组
            if (relation.Mode == LinkProductMode.TRUNKING)
            {
                allDiapRules = DataManager.TrunkingCommonData.GetAllDialRuleCall(((int)dialRuleType).ToString(), template);
            }
            else
            {
                allDiapRules = DataManager.MptCommonData.Instance.GetAllCgalsaRexs(dialRuleType);
            }

            // Example: dictionary keys {"1","2","3"} with an existing AllCall row whose group id
            // is "2" leave {"1","3"}. Only those two entries become candidates.
            SortedSet<string> allContacIds = new SortedSet<string>(allDiapRules.Select(x => x.Key.ToString()));
            allContacIds.RemoveWhere(p => subGroupExistedAllContacIds.Contains(p));

            // GetNormalCallItems converts every entry, and the filter then keeps those whose Index
            // survived the removal above.
            targetItems = GetNormalCallItems(allDiapRules).Where(p => allContacIds.Contains(p.Index.ToString())).ToList();

            return targetItems;
        }

        /// <summary>
        /// 根据集群ID类型的拨号权限组创建一个“集群联系人”次表数据
        /// </summary>
        /// <param name="template">模板.</param>
        /// <param name="relation">规划关系.</param>
        /// <param name="args">查询参数.</param>
        /// <returns>集群联系人次表数据</returns>
        private List<CanUseItem> GetRadioIdContacSourceItems(TemplateBase template,
            ComplexLink relation, QueryTableDataArgs args)
        {
            // Yields at most one candidate: a RadioId entry with Index "0".
            List<CanUseItem> targetItems = new List<CanUseItem>();

            if (template == null || relation == null || args == null 
                || args.CurrentTable == null)
            {
                return targetItems;
            }

            // 组类型参数及其配置
            InitiativeParam subGroupTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)LinkRuleHelper.InitiativeParamIndex.Type);
            // Without the Type configuration, no radio id candidate is offered.
            if (subGroupTypeConfig == null)
            {
                return targetItems;
            }

            // 若关联为对讲机网关，则radioId列表无数据
            if (relation.Mode == LinkProductMode.TRUNKING)
            {
                // An IntercomType template value of exactly "1" suppresses the candidate. A
                // missing parameter or any other value lets it through.
                InitiativeParam intercomTypeParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)LinkRuleHelper.InitiativeParamIndex.IntercomType);
                if (intercomTypeParam != null)
                {
                    ParamBase intercomTypePb = TemplateExtension.GetParamBase(template, intercomTypeParam.ParamId);
                    if (intercomTypePb != null && "1" == intercomTypePb.Value)
                    {
                        return targetItems;
                    }
                }
            }
            
            // Only one RadioId member is allowed, so nothing is offered once any current row has
            // that type. Each row must carry the type parameter.
            if (args.CurrentTable.RowParams.Any(r => r.GetParamByParamId(subGroupTypeConfig.ParamId).Value == ((int)SubGroupTypeEnum.RadioId).ToString()))
            {
                return targetItems;
            }
            CanUseItem subGroupMemberCanuseItem = new CanUseItem();
            subGroupMemberCanuseItem.Index = "0";  // 这个值存入SubGroupMember表的accessRange1变量
            subGroupMemberCanuseItem.Type = ((int)SubGroupTypeEnum.RadioId).ToString(); //存入SubGroupMember表的accessRange2变量
            // With no source row, SetIndexPbValue gives the row plain index settings, and no phone
            // number is copied.
            subGroupMemberCanuseItem.SourceItem = null;
            // The display text is the RadioId option from the type parameter's range in the
            // table's data template. ChangeRowData derives its "0" index label the same way from
            // the template row.
            ParamBase accessRange2Params = args.CurrentTable.DataTemplate.GetParamByParamId(subGroupTypeConfig.ParamId);
            subGroupMemberCanuseItem.Value = accessRange2Params.CollectionRange.GetUiValue(((int)SubGroupTypeEnum.RadioId).ToString());

            targetItems.Add(subGroupMemberCanuseItem);

            return targetItems;
        }

        /// <summary>
        /// 创建一个"无"类型的联系人次表数据
        /// </summary>
        /// <param name="template">模板.</param>
        /// <param name="relation">规划关系.</param>
        /// <param name="args">查询参数.</param>
        /// <returns>联系人列表</returns>
        private List<CanUseItem> GetNoneGroupContacSourceItems(TemplateBase template,
            ComplexLink relation, QueryTableDataArgs args)
        {
            // Yields one None candidate. Its Index is the smallest non-negative integer not
            // already used as the group id of a None row.
            List<CanUseItem> targetItems = new List<CanUseItem>();

            if (template == null || relation == null || args == null
                || args.CurrentTable == null)
            {
                return targetItems;
            }

            // groupID参数及其配置
            InitiativeParam subGroupIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)LinkRuleHelper.InitiativeParamIndex.SourceGroupId);

            // 组类型参数及其配置
            InitiativeParam subGroupTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)LinkRuleHelper.InitiativeParamIndex.SourceType);

            // Without the group id or type configuration, no None candidate is offered.
            if (subGroupIdConfig == null || subGroupTypeConfig == null)
            {
                return targetItems;
            }

            // The query is lazy and is re-evaluated on each Contains call, so the table is
            // rescanned per probe. Group ids of None rows must parse as integers. Example: ids {0,
            // 1, 3} stop the loop at 2.
            IEnumerable<int> ids = args.CurrentTable.RowParams.Where(r => r.GetParamByParamId(subGroupTypeConfig.ParamId).Value == ((int)SubGroupTypeEnum.None).ToString()).Select(p => int.Parse(p.GetParamByParamId(subGroupIdConfig.ParamId).Value));
            int id = 0;
            while (ids.Contains(id))
            {
                id++;
            }

            CanUseItem subGroupMemberCanuseItem = new CanUseItem();
            subGroupMemberCanuseItem.Index = id.ToString();
            subGroupMemberCanuseItem.Type = ((int)SubGroupTypeEnum.None).ToString();
            subGroupMemberCanuseItem.SourceItem = null;
            // Uses the same localized "None" key that ChangeRowData uses for a None row's index
            // label.
            subGroupMemberCanuseItem.Value = DotNet.Language.LanguagePackage.FindKey("None");
            targetItems.Add(subGroupMemberCanuseItem);

            return targetItems;
        }

        /// <summary>
        /// 将拨号权限组字典转成一个正常联系人的次表数据
        /// </summary>
        /// <param name="dic">字典</param>
        /// <returns>联系人表数据</returns>
        private List<CanUseItem> GetNormalCallItems(Dictionary<string, string> dic)
        {
            List<CanUseItem> targetItems = new List<CanUseItem>();
            // A null dictionary gives an empty list.
            if (dic == null)
            {
                return targetItems;
            }

            // Creates one AllCall item per dictionary entry, in enumeration order. The key becomes
            // Index and the display text becomes Value. No source row is attached, so no phone
            // number is copied later.
            foreach (var item in dic)
            {
                CanUseItem cui = new CanUseItem();
                cui.Index = item.Key.ToString();  // 这个值存入SubGroupMember表的accessRange1变量
                cui.Type = ((int)SubGroupTypeEnum.AllCall).ToString(); //存入SubGroupMember表的accessRange2变量
                cui.SourceItem = null;
                cui.Value = item.Value;
                targetItems.Add(cui);
            }

            return targetItems;
        }

        /// <summary>
        /// 设置Index参数值
        /// </summary>
        /// <param name="args">参数.</param>
        /// <param name="canUseItem">方案项.</param>
        /// <param name="indexPb">主动参.</param>
        /// <param name="ruleType">拨号规则类型</param>
        private void SetIndexPbValue(QueryTableDataArgs args, CanUseItem canUseItem, ParamBase indexPb, DialRuleType ruleType)
        {
            // Items without a source row (all-call, radio id, None) get normal dial rule handling,
            // an invalid id type and a no-value UI type.
            if (canUseItem.SourceItem == null)
            {
               indexPb.DialRuleType = DialRuleType.UseNormal;
               indexPb.DialIdType = DialIdType.InvalidType;
               indexPb.SetUiType(ParamUiType.NoneValue); 
            }
            else
            {
                // Otherwise the index parameter takes dial types, UI type, and the range and
                // attach information when present from the index parameter of the row this item
                // links to. If that parameter cannot be found, the index keeps its current
                // settings.
                ParamBase indexPbOfLinkRow = LinkRuleHelper.Instance.GetIndexPbOfRelateRow(args.GetBlockId(), canUseItem);     // indexPb:被动参数（集群联系人::ID）
                if (indexPbOfLinkRow != null)
                {
                    indexPb.DialRuleType = indexPbOfLinkRow.DialRuleType;
                    indexPb.DialIdType = indexPbOfLinkRow.DialIdType;
                    if (indexPbOfLinkRow.CollectionRange != null)
                    {
                        indexPb.SetRange(indexPbOfLinkRow.CollectionRange.Values, true);
                    }
                    indexPb.SetUiType(indexPbOfLinkRow.UiType);
                    if (indexPbOfLinkRow.UiAttachInformation != null)
                    {
                        indexPb.UiAttachInformation = indexPbOfLinkRow.UiAttachInformation;
                    }
                }
            }

            // Written in both branches after any range change, so the stored value is always the
            // candidate's Index.
            indexPb.SetRamValue(canUseItem.Index);
        }

        /// <summary>
        /// 设置电话号码参数值
        /// </summary>
        /// <param name="subGroupPhoneNumbPb">集群联系人电话号码</param>
        /// <param name="privateContactPhoneNumbPb">私人联系人电话号码</param>
        private void SetPhoneNumValue(ParamBase subGroupPhoneNumbPb,
            ParamBase privateContactPhoneNumbPb)
        {
            // Copies dial types, UI type and value from the source phone parameter. With no source
            // parameter the target is left as it was. The target must exist whenever a source
            // parameter does.
            if(privateContactPhoneNumbPb != null)
            {
                subGroupPhoneNumbPb.DialRuleType = privateContactPhoneNumbPb.DialRuleType;
                subGroupPhoneNumbPb.DialIdType = privateContactPhoneNumbPb.DialIdType;
                subGroupPhoneNumbPb.SetUiType(privateContactPhoneNumbPb.UiType);
                subGroupPhoneNumbPb.SetRamValue(privateContactPhoneNumbPb.Value);
            }          
        }
    }
}
