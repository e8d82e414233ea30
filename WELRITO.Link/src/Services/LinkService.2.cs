/*
 * Propagates parameter changes through link relations: from the changed ParamBase objects it
 * builds a LinkRelationCriteria, queries the matching LinkRelation records and applies each
 * relation's ordered rules to the passive parameters, which can change their visibility,
 * editability, default value or range. Parameters changed in one round become the changes of the
 * next round until a round finds no relation or no target. Targets are located next to the changed
 * parameter: in the same table row, across a table when the change sits in attached data, or
 * anywhere in the template otherwise. Public entry points adjust a whole template, one store, one
 * table or row, or an explicit set of changes, and four of them notify AppliedParamChangesHandler
 * subscribers with the collected results.
 */
#region 引用

using WELRITO.DataBaseService;
using WELRITO.DataManager;
using WELRITO.Link.Models;
using DotNet.Language;
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.Data.Helpers;
using WELRITO.DBService.Common.EnumsDefine;
using WELRITO.Data.ProductDataService;
using WELRITO.DBService.DBData;
using LogBuilder = DotNet.Log4Net.LogBuilder;

#endregion

namespace WELRITO.Link.Services
{
    /// <summary>
    /// Holds no link data itself; relations come from LinkRelationQueryService, parent blocks from
    /// DataBaseAdapter and 2D file links from ProductManager, while the only instance state is the
    /// event handler list.
    /// </summary>
    public class LinkService : ILinkService
    {
        #region Property / Indexer
        private static LinkService _instance = null;
        /// <summary>
        /// Serialises the DataBaseAdapter.GetParentBlock call in GetParentBlock; being static, it
        /// is shared by every caller.
        /// </summary>
        private static object _lockObject = new object();
        public static LinkService Instance
        {
            get
            {
                // Each read builds a new LinkService and stores it only if _instance is still
                // null, so concurrent first reads all return the single instance that won the
                // exchange and the others are dropped.
                System.Threading.Interlocked.CompareExchange(ref _instance, new LinkService(), null);
                return _instance;
            }
        }
        #endregion
        #region Constructor
        /// <summary>
        /// Private so that instances are obtained only through Instance.
        /// </summary>
        private LinkService()
        {
        }
        #endregion

        #region private helper
        /// <summary>
        /// 
        /// </summary>
        /// <param name="template">Parambase集合的父级</param>
        /// <param name="store">Parambase集合的父级</param>
        /// <param name="isMatchAdjustingRelations">是否精确匹配：如果精确匹配false，模糊匹配</param>
        /// <param name="changes">Parambase，通常是单个的Parambase</param>
        /// <returns></returns>
        private ICollection<ParamBase> InternalApplyParamBaseChanges(
            TemplateBase template, ParamStore store, bool isMatchAdjustingRelations, params ParamBase[] changes)
        {
            // The store is checked before anything else because MakeLinkRelationCriteria reads
            // store.ModelNumber and target lookup searches the store's product files.
            if (store == null)
            {
                throw new ArgumentNullException("store is null");
            }
            // No changes means nothing to propagate, so an empty list comes back without querying
            // relations.
            if (changes == null || changes.Length == 0)
            {
                return new List<ParamBase>();
            }

            List<ParamBase> appliedParams = new List<ParamBase>();
            var criteria = MakeLinkRelationCriteria(template, store, changes);
            // The flag goes unchanged to the relation query; ApplyParamBaseChanges and
            // ApplyTemplateParamBaseChanges pass true, while the whole-template and whole-store
            // adjustments pass false.
            ICollection<LinkRelation> relations = QueryLinkRelationsBy(criteria, isMatchAdjustingRelations);

            if (relations.Any())
            {
                LogBuilder.Logger.DebugFormat("Internal Find Links Count {0}", relations.Count.ToString());
            }

            if (relations != null && relations.Count > 0)
            {
                var allNewPbs = new List<ParamBase>();
                foreach (var link in relations)
                {
                    // Only the criteria parameters named as initiators of this relation are used
                    // to locate its targets, so a relation fired by a row parameter edits targets
                    // in that same row.
                    var initiativePbs = criteria.AllParams.Where(a => link.InitiativeParamIds.Contains(a.ParamId)).ToList();
                    var newPbs = ApplyLinkRelationToParam(link, template, store, initiativePbs);
                    allNewPbs.AddRange(newPbs);
                }
                appliedParams.AddRange(allNewPbs);
                // Parameters changed in this round are the changes of the next, so a chain A to B
                // to C resolves by recursion: this round sets B, the recursive call started with B
                // sets C. It stops once a round finds no relation or no target.
                if (allNewPbs.Count > 0)
                {
                    // 排除相同的paramid以免重复遍历查询
                    ICollection<ParamBase> newPbsResult = InternalApplyParamBaseChanges(template, store, isMatchAdjustingRelations, allNewPbs.Distinct().ToArray());

                    appliedParams.AddRange(newPbsResult);
                }
            }
            // Distinct uses ParamBase equality, so a parameter reached through several relations
            // or rounds is reported once.
            return appliedParams.Distinct().ToList();
        }


        /// <summary>
        /// 
        /// </summary>
        /// <param name="template">Parambase集合的父级</param>
        /// <param name="isMatchAdjustingRelations">是否精确匹配：如果精确匹配false，模糊匹配</param>
        /// <param name="changes">Parambase，通常是单个的Parambase</param>
        /// <returns></returns>
        private ICollection<ParamBase> InternalApplyTemplateChanges(
            TemplateBase template,bool isMatchAdjustingRelations, params ParamBase[] changes)
        {
            if (template == null || template.ParamStores == null || template.ParamStores.Count <= 0 || changes.Count() <= 0)
            {
                // Null here, not an empty list, for a missing template, no stores, no changes or
                // no parent block. The public caller passes this result straight to subscribers,
                // and the table loop that calls this skips it.
                return null;
            }
            List<ParamBase> appliedParams = new List<ParamBase>();
            try
            {
                // Parent blocks are looked up for all changes together, and every change is then
                // applied to the store of every block found, not only to the store of its own
                // block.
                IEnumerable<int> parentBlock = GetParentBlock(changes.Select(x => x.Id));
                if (parentBlock == null || parentBlock.Count() == 0)
                {
                    return null;
                }

                foreach (int blockId in parentBlock)
                {
                    var store = template.FindParamStoreByBlock(blockId);
                    int fileCode = 0;
                    // When ProductManager reports a linked 2D file for the store's key, the
                    // changes go to the store of that file instead; if no store has that file id,
                    // the block is skipped.
                    if (store != null && ProductManager.Instance.GetLink2DId(store.Key, ref fileCode))
                    {
                        store = template.FindParamStoreByFileId(fileCode);
                    }
                    if (store != null)
                    {
                        var appliedParam = InternalApplyParamBaseChanges(template, store, isMatchAdjustingRelations, changes);
                        if (appliedParam != null && appliedParam.Count > 0)
                        {
                            appliedParams.AddRange(appliedParam);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the loop; only the stack trace is logged, and parameters
                // collected from earlier blocks are still returned.
                DotNet.Log4Net.LogBuilder.Logger.Error( "InternalApplyTemplateChanges:" + ex.StackTrace);
            }
            return appliedParams;
        }

        /// <summary>
        /// select * from t_block where id in (select distinct t_block_id from t_modularity where t_subschema_id in
        //(select t_subschema_id from t_param where id in (143)));
        //获取一个block关联的所有公式块
        /// </summary>
        /// <param name="paramIds"></param>
        /// <returns></returns>
        private IEnumerable<int> GetParentBlock(IEnumerable<int> paramIds)
        {
            Dictionary<int, DBBlock> dictParentBlock = null;
            // The database call runs under the shared static lock, so concurrent template changes
            // query parent blocks one at a time.
            lock (_lockObject)
            {
                dictParentBlock = DataBaseAdapter.Instance.GetParentBlock(paramIds.ToList());
            }

            // A null dictionary is passed on as null, which InternalApplyTemplateChanges treats
            // like having no parent block.
            if (dictParentBlock == null)
            {
                return null;
            }

            List<int> parentBlock = new List<int>();
            foreach (KeyValuePair<int, DBBlock> item in dictParentBlock)
            {
                // Entries with a null block are skipped, and a block id found under several keys
                // comes out once after Distinct.
                if (item.Value != null)
                    parentBlock.Add(item.Value.Id);
            }
            return parentBlock.Distinct();
        }

        private void RaiseAppliedParamChanges(object paramstore, ICollection<ParamBase> appliedChanges)
        {
            // The delegate is copied to a local first, so a concurrent remove or
            // ClrearAppliedParamChangesHandlers cannot null it between the check and the loop.
            EventHandler handler = _handler;
            if (handler == null)
            {
                return;
            }

            AppliedParamChangesEventArgs args = new AppliedParamChangesEventArgs(appliedChanges);

            // Subscribers are called one at a time in reverse order of subscription, with the
            // store as sender; DynamicInvoke wraps a subscriber's exception in
            // TargetInvocationException, and the remaining subscribers are then not called.
            foreach (Delegate target in handler.GetInvocationList().AsEnumerable().Reverse())
            {
                target.DynamicInvoke(new object[] { paramstore, args });
            }
        }

        /// <summary>
        /// Same calling order and exception behaviour as RaiseAppliedParamChanges, but the template
        /// is the sender.
        /// </summary>
        private void RaiseTemplateAppliedParamChanges(object template, ICollection<ParamBase> appliedChanges)
        {
            EventHandler handler = _handler;
            if (handler == null)
            {
                return;
            }

            AppliedParamChangesEventArgs args = new AppliedParamChangesEventArgs(appliedChanges);

            foreach (Delegate target in handler.GetInvocationList().AsEnumerable().Reverse())
            {
                target.DynamicInvoke(new object[] { template, args });
            }
        }

        #region change others by link
        /// <summary>
        /// For each passive entry of the relation, every matching ParamBase near the initiators is
        /// run through that entry's rules; a target reached by several entries appears once per
        /// entry.
        /// </summary>
        private ICollection<ParamBase> ApplyLinkRelationToParam(LinkRelation relation, TemplateBase template, ParamStore store, ICollection<ParamBase> initiativePbs)
        {
            List<ParamBase> appliedParamBases = new List<ParamBase>();

            foreach (var item in relation.PassivityParams)
            {
                // 获取规则影响的被动联动对象
                var passivityParamBases = FindParamBasesFromStore(template, store, initiativePbs, item.ParamId);

                foreach (var passivityParamBase in passivityParamBases)
                {
                    appliedParamBases.AddRange(ApplyPassivityLinkRelationToParam(relation.Type, item, passivityParamBase));
                }
            }

            return appliedParamBases;
        }


        private ICollection<ParamBase> ApplyPassivityLinkRelationToParam(LinkRelationType relationType, LinkPassivityParam passivityParam, ParamBase passivityParamBase)
        {
            List<ParamBase> resultList = new List<ParamBase>();
            // 规则下标按顺序
            var result = passivityParam.Rules.OrderBy(a => a.RuleIndex);

            // Rules run in ascending RuleIndex, so when two rules set the same property the higher
            // index wins; visibility rules with index 1 'false' and index 2 'true' leave the
            // parameter visible.
            foreach (LinkRelationRule rule in result)
            {
                passivityParamBase = ApplyLinkRelationRuleToParam(relationType, rule, passivityParamBase);
            }

            // The target is reported even when no rule changed it, and that report is what starts
            // the next round of InternalApplyParamBaseChanges from this parameter.
            resultList.Add(passivityParamBase);

            return resultList;
        }

        private static ParamBase ApplyLinkRelationRuleToParam(LinkRelationType relationType, LinkRelationRule rule, ParamBase param)
        {
            LogBuilder.Logger.DebugFormat("Internal Apply Rule : ParamId:{4}, ParamName:{3} RelationType {0}, RuleType : {1}, RuleResult:{2}  ", relationType.ToString(), rule.Type.ToString(), rule.Result, param.AliasEn, param.Id.ToString());

            if (relationType == LinkRelationType.Normal)
            {
                return ApplyNormalLinkRelationRuleToParam(rule, param);
            }
            else if (relationType == LinkRelationType.Union)
            {
                return ApplyUnionLinkRelationRuleToParam(rule, param);
            }
            // Relation types other than Normal and Union leave the parameter as it is.
            return param;
        }

        private static ParamBase ApplyNormalLinkRelationRuleToParam(LinkRelationRule rule, ParamBase param)
        {
            if (rule.Type == LinkResultType.VisibilityResult)
            {
                bool isVisiable;
                // A Result that bool.TryParse rejects, such as 'yes', leaves Visiable unchanged;
                // parsing ignores case, so 'False' and 'false' both hide the parameter.
                if (bool.TryParse(rule.Result, out isVisiable))
                {
                    param.Visiable = isVisiable;
                }

                return param;
            }
            else if (rule.Type == LinkResultType.EditResult)
            {
                bool isEnable;
                if (bool.TryParse(rule.Result, out isEnable))
                {
                    param.Enable = isEnable;
                }

                return param;
            }
            else if (rule.Type == LinkResultType.DefaultResult)
            {
                // Parameters driven by a dial rule keep their value; only those with
                // DialRuleType.None take the default, through SetRamValue with false.
                if (param.DialRuleType == DialRuleType.None)
                {
                    param.SetRamValue(rule.Result, false);
                }

                return param;
            }
            else if (rule.Type == LinkResultType.RangeResult)
            {
                if (param.DialRuleType == DialRuleType.None)
                {
                    // The range comes from ResultCn when the UI language is zh-CN and from Result
                    // otherwise; both split on the ASCII and the full-width semicolon with empty
                    // pieces dropped, so 'A;B；;C' gives A, B and C.
                    if ("zh-CN" == LanguagePackage.CurrentLanguageType)
                    {
                        param.SetRange(rule.ResultCn.Split(new string[] { ";", "；" }, StringSplitOptions.RemoveEmptyEntries).ToList(), true);
                    }
                    else
                    {
                        param.SetRange(rule.Result.Split(new string[] { ";", "；" }, StringSplitOptions.RemoveEmptyEntries).ToList(), true);
                    }
                }
                return param;
            }
            else
            {
                // Rule types not handled above are only logged.
                LogBuilder.Logger.Debug(string.Format("Param ID :{0},UI type：{1}，DbParam type：{2}，Rule type：{3}", param.ParamId, param.UiType, param.DataUnitType, rule.Type));
            }
            return param;
        }

        private static ParamBase ApplyUnionLinkRelationRuleToParam(LinkRelationRule rule, ParamBase param)
        {
            // For union relations only DefaultResult is examined; its Result is read as an integer
            // child id, and one that does not parse is logged. Each path returns the parameter as
            // it came in.
            if (rule.Type == LinkResultType.DefaultResult)
            {
                int paramChildId = 0;
                if (!int.TryParse(rule.Result, out paramChildId))
                {
                    LogBuilder.Logger.Debug(string.Format("Param ID :{0},UI type：{1}，DbParam type：{2}，Rule type：{3},Union Child Id :{4} analyse failed.", param.ParamId, param.UiType, param.DataUnitType, rule.Type, rule.Result));
                    return param;
                }
                return param;
            }
            else
            {
                LogBuilder.Logger.Debug(string.Format("Param ID :{0},UI 类型：{1}，DbParam 类型：{2}，Rule 类型：{3}", param.ParamId, param.UiType, param.DataUnitType, rule.Type));
            }
            return param;
        }
        /// <summary>
        /// Finds the first table of the store holding any of paramBases by UniqueId and reports
        /// where the hit was: table and row predicates for a data row, a table predicate alone for
        /// attached data, and a row predicate on DataTemplate's UniqueId for the header template.
        /// </summary>
        private static TableParam LocatingParamBaseInTable(ParamStore store, ICollection<ParamBase> paramBases, out Predicate<TableParam> tableLocation, out Predicate<RowItemParam> rowLocation)
        {
            tableLocation = null;
            rowLocation = null;
            // On empty input or no match both predicates stay null and null is returned.
            if (store == null || paramBases == null || paramBases.Count == 0)
            {
                return null;
            }

            List<TableParam> allTableParams = new List<TableParam>();
            // Tables under each file's Table2D are searched as well as its plain Tables.
            foreach (ProductFile pf in store.ProductFiles)
            {
                if (pf.Tables != null && pf.Tables.Count > 0)
                {
                    allTableParams.AddRange(pf.Tables);
                }
                // 如果页面含有TableParam2D，则把其对应的TableParam集合加入
                if (pf.Table2D != null && pf.Table2D.TableParams != null && pf.Table2D.TableParams.Count > 0)
                {
                    allTableParams.AddRange(pf.Table2D.TableParams);
                }
            }

            if (allTableParams.Count() == 0)
            {
                return null;
            }

            var paramUniqueIds = paramBases.Select(a => a.UniqueId).ToList();
            // Tables are checked in collection order, and within a table its rows come before its
            // attached data and its template, so the first hit decides the location.
            foreach (var item in allTableParams)
            {
                foreach (var row in item.RowParams)
                {
                    var p = row.GetParamList();
                    if (p.Any(a => paramUniqueIds.Contains(a.UniqueId)))
                    {
                        // The lambdas capture this table and row and compare UniqueId, so they
                        // pick out this exact instance rather than any with the same ParamId.
                        tableLocation = tb => tb.UniqueId == item.UniqueId;
                        rowLocation = rw => rw.UniqueId == row.UniqueId;
                        return item;
                    }
                }
                var attachList = item.AttachedData;
                if (attachList != null && attachList.Any(a => paramUniqueIds.Contains(a.UniqueId)))
                {
                    tableLocation = tb => tb.UniqueId == item.UniqueId;
                    return item;
                }
                var headList = item.DataTemplate.GetParamList();
                if (headList.Any(a => paramUniqueIds.Contains(a.UniqueId)))
                {
                    tableLocation = tb => tb.UniqueId == item.UniqueId;
                    rowLocation = rw => rw.UniqueId == item.DataTemplate.UniqueId;
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// Template-wide fallback: for each requested id in order, the first ParamBase with that
        /// ParamId across all stores is taken, so an id present in several rows yields its first
        /// instance only, and ids not found are skipped.
        /// </summary>
        private static ICollection<ParamBase> FindParamBaseByParamId(TemplateBase template, ICollection<int> paramIds)
        {
            var result = new List<ParamBase>();
            if (template == null)
            {
                return result;
            }

            // 1：返回模板所有参数
            List<ParamBase> allParams = new List<ParamBase>();
            // Only a null template is checked; ParamStores must not be null here.
            template.ParamStores.ForEach(x => allParams.AddRange(x.FindParamBasesFromStore()));

            // 2：遍历所有参数，依次插入结果集
            foreach (var id in paramIds)
            {
                var pb = allParams.FirstOrDefault(p => p.ParamId.Equals(id));
                if (pb != null)
                {
                    result.Add(pb);
                }
            }
            // 而foreach(var pb in allParams) { if (paramIds.Contains(pb.ParamId)) { result.Add(pb) } }如果两个相同的id不行。
            return result;
        }
        /// <summary>
        /// Finds the ParamBases with the destination ParamIds that belong with sourceParams: in the
        /// same row, across the whole table, in the header template, or, when no source lies in a
        /// table of the store, anywhere in the template.
        /// </summary>
        private static ICollection<ParamBase> FindParamBasesFromStore(TemplateBase template, ParamStore store, ICollection<ParamBase> sourceParams, params int[] destinationParamIds)
        {
            if (store == null || sourceParams == null || sourceParams.Count() == 0 || destinationParamIds == null || destinationParamIds.Length == 0)
            {
                return new List<ParamBase>();
            }

            Predicate<TableParam> tableLocation = null;
            Predicate<RowItemParam> rowLocation = null;
            // 1：sourceParams影响的参数在哪个表格内
            var table = LocatingParamBaseInTable(store, sourceParams, out tableLocation, out rowLocation);

            // Sources outside every table fall back to the template-wide search, which ignores
            // store.
            if (table == null || tableLocation == null)
            {
                return FindParamBaseByParamId(template, destinationParamIds);
            }

            // 2：在找到的表格内（每行参数合成一个参数集合），找到需要修改的目标Parambase
            if (rowLocation == null)
            {
                // 2-1：包括AttachedData
                var p1 = table.RowParams.SelectMany(a => a.GetParamList());
                // A source in attached data reaches targets in every row as well as in the
                // attached data itself; Union drops duplicates.
                IEnumerable<ParamBase> p2 = table.AttachedData.Union(p1);
                return p2.Where(a => destinationParamIds.Contains(a.ParamId)).ToList();
            }
            // A row predicate that matches no data row means the source was in the table's
            // DataTemplate, so targets are taken from that header row instead.
            if (table.RowParams.ToList().Exists(a => rowLocation(a)))
            {
                var p1 = table.RowParams.Where(a => rowLocation(a)).SelectMany(a => a.GetParamList());
                return p1.Where(a => destinationParamIds.Contains(a.ParamId)).ToList();
            }
            else
            {
                return table.DataTemplate.GetParamList().Where(a => destinationParamIds.Contains(a.ParamId)).ToList();
            }
        }
        #endregion

        #region Download

        /// <summary>
        /// Adjusts the parameters held directly in each product file's Params: their usable subset
        /// is applied in one batch with isMatchAdjustingRelations false.
        /// </summary>
        private ICollection<ParamBase> TryAdjustBasicParams(TemplateBase template, ParamStore store)
        {
            var basics = ParamBaseHelper.GetUsableParamList(store.ProductFiles.SelectMany(a => a.Params).ToList());
            var appliedParases = InternalApplyParamBaseChanges(template, store, false, basics.ToArray());
            return appliedParases;
        }
        private ICollection<ParamBase> TryAdjustAllTableParams(TemplateBase template, ParamStore store, bool isMatchAdjustingRelations)
        {
            List<ParamBase> appliedStoreParams = new List<ParamBase>();
            // 1：1-22-3项都要调整
            var tables = store.GetUseableTableParams();

            // 2：取多个table值changes并调整其他对应Parambase
            appliedStoreParams = TryAdjustTableParams(template, store, isMatchAdjustingRelations, tables);
            return appliedStoreParams;
        }
        /// <summary>
        /// Each table's usable attached data is applied to the given store as its own batch; rows
        /// are not visited.
        /// </summary>
        private List<ParamBase> TryAdjustTableParams(TemplateBase template, ParamStore store, bool isMatchAdjustingRelations, ICollection<TableParam> allTableParams)
        {
            List<ParamBase> appliedStoreParams = new List<ParamBase>();
            foreach (var table in allTableParams)
            {
                // 1-2：调整AttachList
                if (table.AttachedData != null && table.AttachedData.Count > 0)
                {
                    var changes = ParamBaseHelper.GetUsableParamList(table.AttachedData).ToArray();
                    var appliedParams = InternalApplyParamBaseChanges(template, store, isMatchAdjustingRelations, changes);

                    appliedStoreParams.AddRange(appliedParams);
                }
            }
            return appliedStoreParams;
        }
        #endregion

        #region Change

        /// <summary>
        /// Template-scoped variant: each table's attached data and then each row go as separate
        /// batches through InternalApplyTemplateChanges, so targets are located per row and stores
        /// are chosen by parent block rather than passed in.
        /// </summary>
        private List<ParamBase> TryAdjustTableParams(TemplateBase template, bool isMatchAdjustingRelations, ICollection<TableParam> allTableParams)
        {
            List<ParamBase> appliedStoreParams = new List<ParamBase>();
            foreach (var table in allTableParams)
            {
                // 1-2： 调整 AttachedList
                if (table.AttachedData != null && table.AttachedData.Count > 0)
                {
                    var changes = ParamBaseHelper.GetUsableParamList(table.AttachedData).ToArray();
                    var appliedParams = InternalApplyTemplateChanges(template, isMatchAdjustingRelations, changes);

                    // InternalApplyTemplateChanges can return null, which is skipped here.
                    if (appliedParams != null)
                    {
                        appliedStoreParams.AddRange(appliedParams);
                    }
                }

                // 1-3： 调整 RowList
                foreach (var row in table.RowParams)
                {
                    var changes = ParamBaseHelper.GetUsableParamList(row.GetParamList()).ToArray();
                    var appliedParams = InternalApplyTemplateChanges(template, isMatchAdjustingRelations, changes);

                    if (appliedParams != null)
                    {
                        appliedStoreParams.AddRange(appliedParams);
                    }
                }
            }
            return appliedStoreParams;
        }

        #endregion


        #endregion

        #region Interface Methods

        #region 事件
        /// <summary>
        /// Backing delegate of AppliedParamChangesHandler; changed only by the accessors below and
        /// ClrearAppliedParamChangesHandlers, and copied to a local before raising.
        /// </summary>
        private EventHandler _handler;

        /// <summary>
        /// 参数发生联动改变时，会触发此事件
        /// </summary>
        public event EventHandler AppliedParamChangesHandler
        {
            add
            {
                EventHandler current = _handler;
                EventHandler handler;
                do
                {
                    handler = current;
                    EventHandler handler2 = (EventHandler)Delegate.Combine(handler, value);
                    // The combined delegate is stored only if _handler still equals the value it
                    // was built from; otherwise the loop rebuilds from the newer value, so
                    // concurrent subscriptions are not lost.
                    current = System.Threading.Interlocked.CompareExchange(ref _handler, handler2, handler);
                } while (current != handler);
            }
            remove
            {
                EventHandler current = _handler;
                EventHandler handler;
                do
                {
                    handler = current;
                    // Same retry loop for removal; Delegate.Remove gives null once the last
                    // subscriber is gone.
                    EventHandler handler2 = (EventHandler)Delegate.Remove(handler, value);
                    current = System.Threading.Interlocked.CompareExchange(ref _handler, handler2, handler);
                } while (current != handler);
            }
        }

        public void ClrearAppliedParamChangesHandlers()
        {
            // Drops every subscriber at once with a single assignment.
            _handler = null;
        }

        #endregion

        #region Change & Update
        /// <summary>
        /// 调整模板中所有参数 Param
        /// </summary>
        /// <param name="template"></param>
        public ICollection<ParamBase> TryAdjustTemplate(TemplateBase template)
        {
            LogBuilder.Logger.DebugFormat("【Try Adjust Template】 Begin For at  {0}", DateTime.Now.ToString());
            List<ParamBase> appliedParams = new List<ParamBase>();

            // An empty template returns an empty list without raising the event.
            if (template == null || template.ParamStores == null || template.ParamStores.Count <= 0)
            {
                return appliedParams;
            }

            // Each store gets basic then table adjustments; IsAdjusted is neither checked nor set
            // here, and the event is raised once, with the template as sender, after all stores
            // are done.
            foreach (var store in template.ParamStores)
            {
                // 1：不带Table的参数，调整
                appliedParams.AddRange(TryAdjustBasicParams(template, store));
                // 2：带Table的参数，需要先取得table参数，再调整
                appliedParams.AddRange(TryAdjustAllTableParams(template, store, false));
            }

            // 3：通知外部修改了某些参数
            RaiseTemplateAppliedParamChanges(template, appliedParams);

            LogBuilder.Logger.DebugFormat("【Try Adjust Template】 End For at  {0}", DateTime.Now.ToString());
            return appliedParams;
        }

        /// <summary>
        /// Applies one row's usable params to the given store without raising the event; a null
        /// store throws ArgumentNullException once at least one usable param remains.
        /// </summary>
        public ICollection<ParamBase> TryAdjustSingleTableParams(TemplateBase template, RowItemParam row, ParamStore store)
        {
            List<ParamBase> appliedParams = new List<ParamBase>();
            if (row == null || row.GetParamList().Count <= 0)
            {
                return appliedParams;
            }

            appliedParams.AddRange(TryAdjustTableParams(template, row, store, false));

            return appliedParams;
        }

        private List<ParamBase> TryAdjustTableParams(TemplateBase template, RowItemParam row, ParamStore store, bool isMatchAdjustingRelations)
        {
            List<ParamBase> appliedStoreParams = new List<ParamBase>();
            var changes = ParamBaseHelper.GetUsableParamList(row.GetParamList()).ToArray();
            var appliedParams = InternalApplyParamBaseChanges(template, store, isMatchAdjustingRelations, changes);

            appliedStoreParams.AddRange(appliedParams);
            return appliedStoreParams;
        }

        /// <summary>
        /// Applies only the table's attached data, not its rows, and raises no event.
        /// </summary>
        public ICollection<ParamBase> TryAdjustSingleTableParams(TemplateBase template, TableParam table, ParamStore store)
        {
            List<ParamBase> appliedParams = new List<ParamBase>();
            appliedParams.AddRange(TryAdjustTableParams(template, store, table, false));
            return appliedParams;
        }

        private List<ParamBase> TryAdjustTableParams(TemplateBase template, ParamStore store, TableParam table, bool isMatchAdjustingRelations = false)
        {
            List<ParamBase> appliedStoreParams = new List<ParamBase>();
            // 1.1：调整AttachList
            if (table.AttachedData != null && table.AttachedData.Count > 0)
            {
                var changes = ParamBaseHelper.GetUsableParamList(table.AttachedData).ToArray();
                var appliedParams = InternalApplyParamBaseChanges(template, store, isMatchAdjustingRelations, changes);

                appliedStoreParams.AddRange(appliedParams);
            }
            return appliedStoreParams;
        }

        /// <summary>
        /// 对某个仓库进行所有条件调整,需要配置文件基础参数，分主块调整，子块调整和 2d更改后调整。
        /// </summary>
        /// <param name="template">对应的配置文件</param>
        /// <param name="store">对应的某个主块</param>
        public ICollection<ParamBase> TryAdjustParamStore(TemplateBase template, ParamStore store)
        {
            List<ParamBase> appliedStoreParams = new List<ParamBase>();
            // IsAdjusted makes the full adjustment run once per store; later calls return an empty
            // list without raising the event.
            if (store == null || store.IsAdjusted)
            {
                return appliedStoreParams;
            }

            // 1：不带Table的参数，调整
            appliedStoreParams.AddRange(TryAdjustBasicParams(template, store));

            // 2：带Table的参数，需要先取得table参数，再调整
            appliedStoreParams.AddRange(TryAdjustAllTableParams(template, store, false));

            // 3：通知外部修改了某些参数
            RaiseAppliedParamChanges(store, appliedStoreParams);

            // Set after the event, so if a subscriber throws the store stays unadjusted and the
            // next call runs it again.
            store.IsAdjusted = true;

            return appliedStoreParams;
        }

        /// <summary>
        /// 调整参数对象集合
        /// </summary>
        /// <param name="template"></param>
        /// <param name="store"></param>
        /// <param name="changes"></param>
        public ICollection<ParamBase> ApplyParamBaseChanges(TemplateBase template, ParamStore store, params ParamBase[] changes)
        {
            // Passes true for isMatchAdjustingRelations, unlike the full adjustments; the event is
            // raised with the store as sender even when nothing changed, and a null store throws
            // before any event.
            var appliedParams = InternalApplyParamBaseChanges(template, store, true, changes);
            RaiseAppliedParamChanges(store, appliedParams);

            return appliedParams;
        }

        public ICollection<ParamBase> ApplyTemplateParamBaseChanges(TemplateBase template, params ParamBase[] changes)
        {
            // Stores are chosen from the parent blocks of the changes rather than passed in.
            var appliedParams = InternalApplyTemplateChanges(template, true, changes);
            RaiseTemplateAppliedParamChanges(template, appliedParams);

            return appliedParams;
        }

        #endregion
        #region Query
        /// <summary>
        /// 构建Link创建评判标准，获取「需要计算相关 修改参数集合」 和 「其他相关参数」
        /// </summary>
        /// <param name="template">配置文件</param>
        /// <param name="store">主块</param>
        /// <param name="changes">提供一个或多个修改参数集合</param>
        /// <returns></returns>
        public LinkRelationCriteria MakeLinkRelationCriteria(TemplateBase template, ParamStore store, params ParamBase[] changes)
        {
            // Empty changes give an empty criteria, and store is not read on this path.
            if (changes == null || changes.Length == 0)
            {
                //创建空算法决策包，则表示不需要计算
                return new LinkRelationCriteria();
            }
            var initiativeParamIds = changes.Select(a => a.ParamId).ToArray();
            var allParamIds = LinkRelationQueryService.FindRelatedParamIds(initiativeParamIds);
            // Related ids minus the changed ones form the relative set: changes with ParamId 10
            // and related ids 10, 11 and 12 give relative ids 11 and 12.
            var relativeParamIds = allParamIds.Except(initiativeParamIds).ToArray();

            //创建决策包
            var criteria = new LinkRelationCriteria() { Params = changes.ToList(), ModelNumber = store.ModelNumber };

            ICollection<ParamBase> relativeParams;
            // 有相关联参数进行计算免得随便无用计算
            if (relativeParamIds.Length > 0)
            {
               // Relative ParamBases are located next to the changes, in the same row or table
               // when the changes sit in one; with no relative ids RelativeParams keeps its
               // default.
               relativeParams = FindParamBasesFromStore(template, store, changes, relativeParamIds);
                criteria.RelativeParams = relativeParams;
            }
            return criteria;
        }

        /// <summary>
        /// 查询筛选联动算法
        /// </summary>
        /// <param name="criteria">筛选准则</param>
        /// <param name="isMatchAdjustingRelations">是否匹配相关关系</param>
        /// <returns></returns>
        public ICollection<LinkRelation> QueryLinkRelationsBy(LinkRelationCriteria criteria, bool isMatchAdjustingRelations)
        {
            // Criteria that IsNullOrEmpty rejects return an empty list without calling the query
            // service.
            if (LinkRelationCriteria.IsNullOrEmpty(criteria))
            {
                return new List<LinkRelation>();
            }
            ICollection<LinkRelation> result = LinkRelationQueryService.QueryLinkRelations(criteria, isMatchAdjustingRelations);
            return result;
        }

        #endregion
        #endregion
    }
}
