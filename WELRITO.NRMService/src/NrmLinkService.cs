/*
 * Applies parameter linkage relations to an in-memory data source and reports which parameters
 * they changed. Public entry points classify incoming changes into basic and table parameters. For
 * each batch they build criteria from the changed IDs and their related IDs, query matching link
 * relations, and run each relation's passive rules on the parameters those relations target.
 * Parameters that get adjusted are fed back in recursively until nothing new changes. The combined
 * result goes first to the context's UI reaction and then to subscribers of the applied-changes
 * event, all gated by the IsAppliedRelation setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DotNet.Language;
using LogBuilder = DotNet.Log4Net.LogBuilder;
using DBService.Common;
using DotNet.Utility;
using WELRITO.Data.BusinessData;
using WELRITO.Data.Helpers;
using static DBService.Common.EnumsDefine;
using WELRITO.Link.Models;
using WELRITO.Link.Services;
using WELRITO.NRMInterface;
using AppliedParamChangesEventArgs = WELRITO.NRMInterface.AppliedParamChangesEventArgs;

namespace WELRITO.NRMService
{
    /// <summary>
    /// Reached only through Instance, since the constructor is private.
    /// </summary>
    class NrmLinkService
    {
        private NrmLinkService()
        {
        }

        /// <summary>
        /// Set once by Instance and shared by every caller afterwards.
        /// </summary>
        private static NrmLinkService _instance;

        /// <summary>
        /// Per-thread set of (parameter, value) pairs already fed back during the current cascade.
        /// It has no initializer, so it starts null on every thread, and a null value marks the
        /// next InternalApplyBasicParamChanges call as the outermost one.
        /// </summary>
        [ThreadStatic]
        private static HashSet<Tuple<ParamBase, string>> adjustedInChain;

        /// <summary>
        /// Read from app settings on every access, defaulting to true when the key is absent. When
        /// it is false, every public apply method returns an empty list without touching the data
        /// source or raising the event.
        /// </summary>
        public bool IsAppliedRelation
        {
            get
            {
                return ConfigAppSettings.GetAppSettingBoolean("IsAppliedRelation", true);
            }
        }

        public static NrmLinkService Instance
        {
            get
            {
                // Stores a new instance only while the field is still null, so the first exchange
                // wins and later calls leave that instance in place.
                Interlocked.CompareExchange(ref _instance, new NrmLinkService(), null);
                return _instance;
            }
        }

        #region --应用链接模块更改后的事件模块--

        /// <summary>
        /// Backing delegate for AppliedParamChangesHandler. It is read by RaiseAppliedParamChanges
        /// and set to null by ClrearAppliedParamChangesHandlers.
        /// </summary>
        private ParamChangesHandler applyChangesEvent;

        public event ParamChangesHandler AppliedParamChangesHandler
        {
            add
            {
                // Lock-free add: combine with the value last seen and publish only if the field
                // still holds that value. Otherwise the loop retries with whatever another thread
                // stored in between.
                ParamChangesHandler handler2;
                ParamChangesHandler applyChangesEvent = this.applyChangesEvent;
                do
                {
                    handler2 = applyChangesEvent;
                    ParamChangesHandler handler3 = (ParamChangesHandler)Delegate.Combine(handler2, value);
                    applyChangesEvent = Interlocked.CompareExchange(ref this.applyChangesEvent, handler3, handler2);
                }
                while (applyChangesEvent != handler2);
            }

            remove
            {
                // Same compare-and-swap loop as add, using Delegate.Remove, so concurrent
                // subscribe and unsubscribe calls are not lost.
                ParamChangesHandler handler2;
                ParamChangesHandler applyChangesEvent = this.applyChangesEvent;
                do
                {
                    handler2 = applyChangesEvent;
                    ParamChangesHandler handler3 = (ParamChangesHandler)Delegate.Remove(handler2, value);
                    applyChangesEvent = Interlocked.CompareExchange(ref this.applyChangesEvent, handler3, handler2);
                }
                while (applyChangesEvent != handler2);
            }
        }

        /// <summary>
        /// Drops all subscribers at once with a plain assignment rather than the compare-and-swap
        /// loop.
        /// </summary>
        public void ClrearAppliedParamChangesHandlers()
        {
            this.applyChangesEvent = null;
        }

        #endregion

        #region --公共方法--

        /// <summary>
        /// Re-evaluates the whole data source: every basic parameter first, then every usable
        /// table's attached data and rows. It matches non-adjusting relations (false flag), raises
        /// the event with the combined list and returns it.
        /// </summary>
        public ICollection<ParamBase> TryAdjustLinkDataSource(ILinkMemoryDataSource dataSource)
        {
            if (!this.IsAppliedRelation)
            {
                return new List<ParamBase>();
            }

            LogBuilder.Logger.DebugFormat("【Try Adjust ParamStore】 Begin For at  {0}", DateTime.Now.ToString());
            var pyAdjustingVariables = new List<ParamBase>();
            // A null source returns an empty list without raising the event.
            if (dataSource == null)
            {
                return pyAdjustingVariables;
            }
          
            var changes = TryAdjustBasicParamsForNrm(dataSource);
            pyAdjustingVariables.AddRange(changes);
            var tableChanges = TryAdjustTableParamsForNrm(dataSource, false);
            pyAdjustingVariables.AddRange(tableChanges);
            RaiseAppliedParamChanges(dataSource, pyAdjustingVariables);
            LogBuilder.Logger.DebugFormat("【Try Adjust ParamStore】 End For at  {0}", DateTime.Now.ToString());
            return pyAdjustingVariables;
        }

        /// <summary>
        /// 执行参数调整。参数值变化时候执行；
        /// </summary>
        public ICollection<ParamBase> ApplyParamChangesForAllType(INrmLinkRelationContext context, params ParamBase[] changes)
        {
            // Entry point for a mixed set of changes.
            if (!this.IsAppliedRelation)
            {
                return new List<ParamBase>();
            }

            List<ParamBase> basicParamBases;
            List<TableParam> allTableParamBases;
            List<Table2dParam> allTable2dParamBaes;
            // Splits the changes by kind. Each 2D table is then flattened into its TableParams so
            // that it goes through the same table path as plain tables.
            ParamBaseHelper.ClassifyParams(changes, out basicParamBases, out allTableParamBases, out allTable2dParamBaes);
            foreach (var table2dParam in allTable2dParamBaes)
            {
                allTableParamBases.AddRange(table2dParam.TableParams);
            }

            // Basic changes are applied before table changes. Both match adjusting relations,
            // because these are user-driven value changes.
            var appliedBasicChanges = InternalApplyBasicParamChanges(context.MemDataSource, true, basicParamBases.ToArray());
            var appliedTableChanges = TryAdjustTableParamsForNrm(context.MemDataSource, allTableParamBases.ToArray(), true);
            var appliedChanges = appliedBasicChanges.Concat(appliedTableChanges).ToList();
            var appliedParamChanges = new AppliedParamChangesEventArgs(appliedChanges);

            // The UI reaction runs before the event is raised, so the context sees the adjustments
            // before other subscribers do.
            context.ReactingBasicParamChangesOnUi(appliedParamChanges);

            RaiseAppliedParamChanges(context.MemDataSource, appliedParamChanges);
            return appliedChanges;
        }

        /// <summary>
        /// 执行参数调整。参数值变化时候执行；
        /// </summary>
        public ICollection<ParamBase> ApplyBasicParamChanges(INrmLinkRelationContext context, params ParamBase[] changes)
        {
            if (!this.IsAppliedRelation)
            {
                return new List<ParamBase>();
            }

            // Same flow as ApplyParamChangesForAllType, restricted to basic parameters.
            var appliedChanges = InternalApplyBasicParamChanges(context.MemDataSource, true, changes);
            var appliedParamChanges = new AppliedParamChangesEventArgs(appliedChanges);

            context.ReactingBasicParamChangesOnUi(appliedParamChanges);

            RaiseAppliedParamChanges(context.MemDataSource, appliedParamChanges);
            return appliedChanges;
        }

        public ICollection<ParamBase> ApplyTableParamChanges(INrmLinkRelationContext context, params TableParam[] changes)
        {
            if (!this.IsAppliedRelation)
            {
                return new List<ParamBase>();
            }

            // Each table's attached data and each row are applied as separate batches, so
            // relations resolve within the row that changed.
            var appliedChanges = this.TryAdjustTableParamsForNrm(context.MemDataSource, changes, true);
            var appliedParamChanges = new AppliedParamChangesEventArgs(appliedChanges);

            context.ReactingBasicParamChangesOnUi(appliedParamChanges);

            this.RaiseAppliedParamChanges(context.MemDataSource, appliedParamChanges);
            return appliedChanges;
        }

        /// <summary>
        /// Builds the criteria for one batch of changes. For example, changes with IDs 5 and 7,
        /// where the related IDs come back as 5, 7 and 9, give relativeParamIds of just 9. The
        /// instance of parameter 9 is then looked up near the changed parameters.
        /// </summary>
        public LinkRelationCriteria MakeLinkRelationCriteria(ILinkMemoryDataSource dataSource, params ParamBase[] changes)
        {
            if (changes == null || changes.Length == 0)
            {
                // Null or empty changes yield an empty criteria object, which QueryLinkRelationsBy
                // treats as nothing to query.
                return new LinkRelationCriteria();
            }

            var changeIds = changes.Select(a => a.ParamId).ToArray();
            var relevantParamIds = LinkRelationQueryService.FindRelatedParamIds(changeIds);
            var relativeParamIds = relevantParamIds.Except(changeIds).ToArray();
            var criteria = new LinkRelationCriteria
            {
                Params = changes.ToList(),
                ModelNumber = dataSource.ModelNumber,
            };

            if (relativeParamIds.Length > 0)
            {
                // Resolves the related IDs to parameter instances in the same row or table as the
                // changes when they sit in one, otherwise among all basic params.
                var relativeParams = FindRelevantBasicParamForNrm(dataSource, changes, relativeParamIds);
                criteria.RelativeParams = relativeParams;
            }
            return criteria;
        }

        public ICollection<LinkRelation> QueryLinkRelationsBy(LinkRelationCriteria criteria, bool isMatchAdjustingRelations)
        {
            // Empty or null criteria short-circuits the query.
            if (LinkRelationCriteria.IsNullOrEmpty(criteria))
            {
                return new List<LinkRelation>();
            }
          
            return LinkRelationQueryService.QueryLinkRelations(criteria, isMatchAdjustingRelations);

        }

        #endregion

        #region --私有方法--

        /// <summary>
        /// Core of the cascade. It builds criteria for the changes, queries the matching relations
        /// and applies each one to its passive parameters. It then recurses on whatever was
        /// adjusted and returns the de-duplicated union of all passes.
        /// </summary>
        private ICollection<ParamBase> InternalApplyBasicParamChanges(ILinkMemoryDataSource dataSource, bool isMatchAdjustingRelations, params ParamBase[] changes)
        {
            // This guard also ends the recursion: when a pass yields no newly adjusted params, the
            // recursive call receives an empty array and returns immediately.
            if (dataSource == null || changes == null || changes.Length == 0)
            {
                return new List<ParamBase>();
            }

            var allAppliedChanges = new List<ParamBase>();

            var criteria = MakeLinkRelationCriteria(dataSource, changes);

            var linkRelations = QueryLinkRelationsBy(criteria, isMatchAdjustingRelations);
            if (linkRelations != null && linkRelations.Count > 0)
            {
                var appliedParams = new List<ParamBase>();
                foreach (var link in linkRelations)
                {
                    // The initiative params for this relation are those in the criteria whose IDs
                    // the relation lists as initiative. These anchor where its passive params are
                    // searched for.
                    var initiativeParamBases = criteria.AllParams.ToList().Where(a => link.InitiativeParamIds.Contains(a.ParamId)).ToList();
                    var appliedLinkParams = ApplyLinkRelationToParamForNrm(link, dataSource, initiativeParamBases);
                    appliedParams.AddRange(appliedLinkParams);
                }
                allAppliedChanges.AddRange(appliedParams);

                if (appliedParams.Count > 0)
                {
                    // Recursion feeds the params just adjusted back in as new changes, so
                    // follow-on linkages cascade until a pass adjusts nothing new. Each param is
                    // fed back at most once per value it takes in a cascade, so relations that
                    // adjust each other's params still end.
                    var isOutermost = adjustedInChain == null;
                    // Only the outermost call creates the set, so nested calls share it and see
                    // every pair already fed back in this cascade.
                    if (isOutermost)
                    {
                        adjustedInChain = new HashSet<Tuple<ParamBase, string>>();
                    }
                    try
                    {
                        // HashSet.Add returns false for a pair already present, so the filter
                        // keeps only pairs seen for the first time. ToArray forces the filter to
                        // run exactly once.
                        var newlyAdjusted = appliedParams.Where(a => adjustedInChain.Add(Tuple.Create(a, a.Value))).ToArray();
                        var con = InternalApplyBasicParamChanges(dataSource, isMatchAdjustingRelations, newlyAdjusted);
                        allAppliedChanges.AddRange(con);
                    }
                    finally
                    {
                        // Cleared in finally so an exception inside the cascade cannot leave a
                        // stale set that would suppress feedback in the next cascade on this
                        // thread.
                        if (isOutermost)
                        {
                            adjustedInChain = null;
                        }
                    }
                }
            }
            // Distinct relies on ParamBase equality to collapse a parameter adjusted both in this
            // pass and in a deeper one.
            return allAppliedChanges.Distinct().ToList();
        }

        private void RaiseAppliedParamChanges(ILinkMemoryDataSource dataSource, ICollection<ParamBase> appliedChanges)
        {
            // Wraps a plain collection so both call shapes share one raising path.
            var appliedParamChanges = new AppliedParamChangesEventArgs(appliedChanges);
            RaiseAppliedParamChanges(dataSource, appliedParamChanges);
        }

        private void RaiseAppliedParamChanges(ILinkMemoryDataSource dataSource, AppliedParamChangesEventArgs args)
        {
            // Copies the delegate to a local so that an unsubscribe between the null check and the
            // call cannot leave a null to invoke.
            var handler = this.applyChangesEvent;
            if (handler == null)
            {
                return;
            }
            handler(dataSource, args);
        }

        /// <summary>
        /// Store-based variant of ApplyLinkRelationToParamForNrm: passive params are resolved
        /// through FindParamBasesFromStore1 against a ParamStore instead of a data source.
        /// </summary>
        private ICollection<ParamBase> ApplyLinkRelationToParam(
            LinkRelation relation,
            ParamStore store,
            ICollection<ParamBase> initiativePbs)
        {
            var passivityAdjustedParams = new List<ParamBase>();
            foreach (var param in relation.PassivityParams)
            {
                var passivityPbs = FindParamBasesFromStore1(store, initiativePbs, param.ParamId);
                foreach (var passivityPb in passivityPbs)
                {
                    passivityAdjustedParams.AddRange(
                        ApplyPassivityLinkRelationToParam(relation.Type, param, passivityPb));
                }
            }
            return passivityAdjustedParams;
        }

        /// <summary>
        /// For each passive parameter of the relation, finds every matching instance near the
        /// initiative params and runs the relation's rules on it.
        /// </summary>
        private ICollection<ParamBase> ApplyLinkRelationToParamForNrm(
            LinkRelation relation,
            ILinkMemoryDataSource dataSource,
            ICollection<ParamBase> initiativePbs)
        {
            var passivityAdjustedParams = new List<ParamBase>();
            foreach (var param in relation.PassivityParams)
            {
                var passivityPbs = FindRelevantBasicParamForNrm(dataSource, initiativePbs, param.ParamId);
                foreach (var passivityPb in passivityPbs)
                {
                    passivityAdjustedParams.AddRange(
                        ApplyPassivityLinkRelationToParam(relation.Type, param, passivityPb));
                }
            }
            return passivityAdjustedParams;
        }

        private ICollection<ParamBase> ApplyPassivityLinkRelationToParam(LinkRelationType relationType,
                                                                         LinkPassivityParam passivityParam,
                                                                         ParamBase passivityParamBase)
        {
            var conclusion = new List<ParamBase>();
            // Rules run in ascending RuleIndex, each receiving the previous rule's result, so a
            // later rule overrides an earlier one that sets the same property.
            foreach (var r in passivityParam.Rules.OrderBy(a => a.RuleIndex))
            {
                passivityParamBase = ApplyLinkRelationRuleToParam(relationType, r, passivityParamBase);
            }
            // Yields exactly one entry per passive instance, whether or not any rule changed it.
            conclusion.Add(passivityParamBase);
            return conclusion;
        }

        /// <summary>
        /// Dispatches on relation type. Any type other than Normal or UnionLink returns the param
        /// untouched.
        /// </summary>
        private static ParamBase ApplyLinkRelationRuleToParam(LinkRelationType relationType, LinkRelationRule rule, ParamBase param)
        {
            if (relationType == LinkRelationType.Normal)
            {
                return ApplyNormalLinkRelationRuleToParam(rule, param);
            }
            if (relationType == LinkRelationType.UnionLink)
            {
                return ApplyUnionLinkRelationRuleToParam(rule, param);
            }
            return param;
        }

        /// <summary>
        /// 当前版本 功能并不完整版本，该方法不支持对Table参数的调整
        /// </summary>
        private static ParamBase ApplyNormalLinkRelationRuleToParam(LinkRelationRule rule, ParamBase param)
        {
            if (rule.Type == LinkResultType.IsVisible)
            {
                bool visiable;
                // bool.TryParse accepts "true" or "false" regardless of case. Any other text
                // leaves visibility unchanged.
                if (bool.TryParse(rule.Result, out visiable))
                {
                    param.Visiable = visiable;
                }
                return param;
            }

            if (rule.Type == LinkResultType.IsEnable)
            {
                bool enable;
                if (bool.TryParse(rule.Result, out enable))
                {
                    param.Enable = enable;
                }
                return param;
            }

            if (rule.Type == LinkResultType.PointValue)
            {
                param.SetRamValue(rule.Result);
                return param;
            }

            if (rule.Type == LinkResultType.RangeValue)
            {
                // The Chinese UI takes ranges from ResultCn and every other language from Result.
                // Both split on the ASCII or the full-width semicolon with empty entries dropped,
                // so "A;B；;C" becomes A, B, C.
                if (LanguagePackage.CurrentLanguageType == "zh-CN")
                {
                    param.SetRange(rule.ResultCn.Split(new[] { ";", "；" },
                                    StringSplitOptions.RemoveEmptyEntries).ToList());
                }
                else
                {
                    param.SetRange(rule.Result.Split(new[] { ";", "；" },
                                StringSplitOptions.RemoveEmptyEntries).ToList());
                }
                return param;
            }

            // Rule types not handled above are only logged, and the param comes back unchanged.
            LogBuilder.Logger.Debug(
                string.Format("Param ID :{0},UI type：{1}，DbParam type：{2}，Rule type：{3}",
                    param.ParamId, param.UiType, param.DataUnitType, rule.Type));
            return param;
        }

        /// <summary>
        /// For PointValue, the result is parsed as an integer and a parse failure is logged. Every
        /// path returns the param as given.
        /// </summary>
        private static ParamBase ApplyUnionLinkRelationRuleToParam(LinkRelationRule rule, ParamBase param)
        {
            if (rule.Type == LinkResultType.PointValue)
            {
                int tag = 0;
                if (!int.TryParse(rule.Result, out tag))
                {
                    LogBuilder.Logger.Debug(
                                            string.Format("Param ID :{0},UI type：{1}，DbParam type：{2}，Rule type：{3},Union Child Id :{4} analyse failed",
                                                param.ParamId, param.UiType, param.DataUnitType, rule.Type, rule.Result));
                    return param;
                }
                return param;
            }

            LogBuilder.Logger.Debug(
               string.Format("Param ID :{0},UI type：{1}，DbParam type：{2}，Rule type：{3}",
                   param.ParamId, param.UiType, param.DataUnitType, rule.Type));
            return param;
        }

        /// <summary>
        /// 查找param属于的tableparam ，如果没找到返回null
        /// </summary>
        /// <param name="store"> 商品对象</param>
        /// <param name="paramBases">基础参数对象列表</param>
        /// <param name="tableLocation">表格参数对象（商品对象中保存的对象）中定位基础参数对象的条件</param>
        /// <param name="rowLocation">表格行参数对象中定位基础参数对象的条件</param>
        private static TableParam LocatingParamBaseInTable(ParamStore store, ICollection<ParamBase> paramBases,
            out Predicate<TableParam> tableLocation, out Predicate<RowItemParam> rowLocation)
        {
            // Cleared up front so callers see null predicates on every early return.
            tableLocation = null;
            rowLocation = null;

            if (store == null || paramBases == null || paramBases.Count == 0)
            {
                return null;
            }

            var searchingTable = new List<TableParam>();
            // Collects plain tables and 2D sub-tables from all product files into one search list.
            foreach (var proFile in store.ProductFiles)
            {
                if (proFile.Tables != null && proFile.Tables.Count > 0)
                {
                    searchingTable.AddRange(proFile.Tables);
                }

                if (proFile.Table2D != null && proFile.Table2D.TableParams != null && proFile.Table2D.TableParams.Count > 0)
                {
                    searchingTable.AddRange(proFile.Table2D.TableParams);
                }
            }
            if (searchingTable.Count() == 0)
            {
                return null;
            }

            var paramUniqueIds = paramBases.Select(a => a.UniqueId).ToList();

            foreach (var table in searchingTable)
            {
                // Within a table, rows are checked before attached data. A row hit returns both
                // predicates, while an attached-data hit returns only the table predicate and
                // leaves rowLocation null. Matching is by UniqueId, and the first table containing
                // any of the params wins.
                foreach (var row in table.RowParams)
                {
                    var currentCellParamBases = row.GetParamList();
                    if (currentCellParamBases.Any(a => paramUniqueIds.Contains(a.UniqueId)))
                    {
                        tableLocation = tb => tb.UniqueId == table.UniqueId;
                        rowLocation = rw => rw.UniqueId == row.UniqueId;
                        return table;
                    }
                }

                var currentTableParamBases = table.AttachedData;
                if (currentTableParamBases.Any(a => paramUniqueIds.Contains(a.UniqueId)))
                {
                    tableLocation = tb => tb.UniqueId == table.UniqueId;
                    return table;
                }
            }
            return null;
        }

        /// <summary>
        /// Chooses the search scope from where the source params sit: their row, else their whole
        /// table, else every product file's params.
        /// </summary>
        private static ICollection<ParamBase> FindParamBasesFromStore1(ParamStore store,
            ICollection<ParamBase> sourceParams, params int[] destinationParamIds)
        {
            if (store == null || sourceParams == null || sourceParams.Count() == 0
                || destinationParamIds == null || destinationParamIds.Length == 0)
            {
                return new List<ParamBase>();
            }

            Predicate<TableParam> tableLocation = null;
            Predicate<RowItemParam> rowLocation = null;
            var currentTable = LocatingParamBaseInTable(store, sourceParams, out tableLocation, out rowLocation);
            if (currentTable != null && tableLocation != null)
            {
                if (rowLocation != null)
                {
                    return currentTable.RowParams.Where(a => rowLocation(a)).SelectMany(a => a.GetParamList())
                        .Where(a => destinationParamIds.Contains(a.ParamId)).ToList();
                }

                var curentCellParams = currentTable.RowParams.SelectMany(a => a.GetParamList());
                // Union merges attached data with cell params and drops duplicate references.
                var currentTableParams = currentTable.AttachedData.Union(curentCellParams);
                return currentTableParams.Where(a => destinationParamIds.Contains(a.ParamId)).ToList();
            }
            var allUniformParams = store.ProductFiles.SelectMany(a => a.Params);
            return allUniformParams.Where(a => destinationParamIds.Contains(a.ParamId)).ToList();
        }

        /// <summary>
        /// Same scoping as FindParamBasesFromStore1, but location and the fallback list come from
        /// the data source. A passive param in the same row as the initiative param is therefore
        /// picked over copies in other rows.
        /// </summary>
        private static ICollection<ParamBase> FindRelevantBasicParamForNrm(ILinkMemoryDataSource dataSource,
            ICollection<ParamBase> sourceParams, params int[] relevantParamIds)
        {
            if (dataSource == null || sourceParams == null || sourceParams.Count() == 0
                || relevantParamIds == null || relevantParamIds.Length == 0)
            {
                return new List<ParamBase>();
            }

            Predicate<TableParam> tableLocation = null;
            Predicate<RowItemParam> rowLocation = null;

            var currentTable = dataSource.LocatingBasicParamsFromTable(sourceParams, out tableLocation, out rowLocation);
            if (currentTable != null && tableLocation != null)
            {
                if (rowLocation != null)
                {
                    return currentTable.RowParams.Where(a => rowLocation(a)).SelectMany(a => a.GetParamList())
                        .Where(a => relevantParamIds.Contains(a.ParamId)).ToList();
                }

                var curentCellParams = currentTable.RowParams.SelectMany(a => a.GetParamList());
                var currentTableParams = currentTable.AttachedData.Union(curentCellParams);
                return currentTableParams.Where(a => relevantParamIds.Contains(a.ParamId)).ToList();
            }

            // Only when the source params are in no table does the search widen to all basic
            // params.
            var basicParams = dataSource.GetAllBasicParams();
            return basicParams.Where(a => relevantParamIds.Contains(a.ParamId)).ToList();
        }

        /// <summary>
        /// Treats every basic param as changed, so all relations are re-checked against current
        /// values.
        /// </summary>
        private ICollection<ParamBase> TryAdjustBasicParamsForNrm(ILinkMemoryDataSource dataStore)
        {
            if (!this.IsAppliedRelation)
            {
                return new List<ParamBase>();
            }

            var changes = dataStore.GetAllBasicParams();
            return this.InternalApplyBasicParamChanges(dataStore, false, changes.ToArray());
        }

        private ICollection<ParamBase> TryAdjustTableParamsForNrm(ILinkMemoryDataSource dataStore, bool isMatchAdjustingRelations)
        {
            // Only the tables the data source reports as usable are processed.
            var tables = dataStore.GetUseableTableParams();
            return this.TryAdjustTableParamsForNrm(dataStore, tables, isMatchAdjustingRelations);
        }

        /// <summary>
        /// Each table's attached data is applied as one batch and each row as its own batch. Each
        /// call is outermost, so each batch starts a fresh cascade.
        /// </summary>
        private ICollection<ParamBase> TryAdjustTableParamsForNrm(ILinkMemoryDataSource dataStore, ICollection<TableParam> tables, bool isMatchAdjustingRelations)
        {
            var appliedChanges = new List<ParamBase>();
            foreach (var table in tables)
            {
                if (table.AttachedData != null && table.AttachedData.Count > 0)
                {
                    // GetUsableParamList filters the parameters before they are passed as changes.
                    var tableParamBases = ParamBaseHelper.GetUsableParamList(table.AttachedData).ToArray();
                    var applied = this.InternalApplyBasicParamChanges(dataStore, isMatchAdjustingRelations, tableParamBases);
                    appliedChanges.AddRange(applied);
                }

                foreach (var row in table.RowParams)
                {
                    var cellParamBases = ParamBaseHelper.GetUsableParamList(row.GetParamList()).ToArray();
                    var applied = this.InternalApplyBasicParamChanges(dataStore, isMatchAdjustingRelations, cellParamBases);
                    appliedChanges.AddRange(applied);
                }
            }
            // Results are appended per batch without de-duplication across batches.
            return appliedChanges;
        }

        #endregion
    }
}
