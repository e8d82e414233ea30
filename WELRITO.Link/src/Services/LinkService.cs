/*
 * Propagates parameter link relations: when parameters change, it looks up the relations they
 * start, sets the visibility, enablement, value or range of the affected parameters, and reports
 * every parameter it touched. Each public entry point gathers the starting parameters (from a
 * template, a store, a table, a row or an explicit list) and hands them to
 * InternalApplyParamBaseChanges. That method builds a criteria object, queries the relations and
 * applies their rules. It then recurses with the parameters it just changed as the new starting
 * set. Affected parameters are found relative to where the starting parameters sit: the same table
 * row, the table's attached data, its data template, or else the whole template. The collected
 * list is then pushed to every AppliedParamChangesHandler subscriber, in reverse order of
 * subscription.
 */
using DotNet.Language;
using DotNet.Log4Net.LogBuilder;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.Data.Helpers;
using WELRITO.Data.ProductDataService;
using DBService.Common;
using DBService.DBData;
using WELRITO.DataBaseService;
using WELRITO.DataManager;
using WELRITO.Link.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace WELRITO.Link.Services
{
    /// <summary>
    /// 关系服务
    /// </summary>
    public class LinkService : ILinkService
    {
        private static LinkService _instance = null;

        private LinkService()
        {
        }

        public static LinkService Instance
        {
            get
            {
                // CompareExchange stores the new instance only while _instance is still null. When
                // threads race, the first store wins and every caller gets that same object back.
                Interlocked.CompareExchange(ref _instance, new LinkService(), null);
                return _instance;
            }
        }

        /// <summary>
        /// 将调整后的参数通知给应用的地方。
        /// </summary>
        public event EventHandler AppliedParamChangesHandler;


        /// <summary>
        /// Drops every subscriber at once. The class can assign the field-like event directly
        /// because it declares it.
        /// </summary>
        public void ClrearAppliedParamChangesHandlers()
        {
            AppliedParamChangesHandler = null;
        }

        /// <summary>
        /// 尝试调整模板关系
        /// </summary>
        /// <param name="template">模板</param>
        /// <returns>发生更改的参数列表</returns>
        public ICollection<ParamBase> TryAdjustTemplate(TemplateBase template)
        {
            // Basic parameters and table parameters are adjusted store by store. The event is
            // raised once, with the template as sender, after all stores are done. Unlike
            // TryAdjustParamStore, this path neither checks nor sets store.IsAdjusted.
            Logger.DebugFormat("【Try Adjust Template】 Begin For at  {0}", DateTime.Now.ToString());
            List<ParamBase> retList = new List<ParamBase>();

            if (template == null || template.ParamStores == null || template.ParamStores.Count <= 0)
            {
                return retList;
            }

            foreach (ParamStore store in template.ParamStores)
            {
                retList.AddRange(TryAdjustBasicParams(template, store));
                retList.AddRange(TryAdjustAllTableParams(template, store, false));
            }

            RaiseTemplateAppliedParamChanges(template, retList);

            Logger.DebugFormat("【Try Adjust Template】 End For at  {0}", DateTime.Now.ToString());
            return retList;
        }

        /// <summary>
        /// 尝试将影响关系应用到表格的部分参数
        /// 注意：Row 需要是表格中的子项才会生效。
        /// </summary>
        /// <param name="row">影响参数所在的Row</param>
        /// <param name="store"></param>
        /// <param name="template"></param>
        /// <returns>被关系应用到的参数列表</returns>
        public ICollection<ParamBase> TryAdjustSingleTableParams(TemplateBase template, RowItemParam row, ParamStore store)
        {
            // Only the row's own usable parameters are used as the starting set, with
            // isMatchAdjustingRelations false. Affected parameters are then found in that same row
            // when the relation allows it.
            List<ParamBase> retList = new List<ParamBase>();

            if (row == null || row.GetParamList().Count <= 0)
            {
                return retList;
            }

            retList.AddRange(TryAdjustTableParams(template, row, store, false));
            return retList;
        }

        private List<ParamBase> TryAdjustTableParams(TemplateBase template, RowItemParam row, ParamStore store, bool isMatchAdjustingRelations)
        {
            // The row overload: the row's usable parameters become the starting changes, and
            // everything the relations touched, directly or through recursion, is returned.
            List<ParamBase> retList = new List<ParamBase>();
            var rowParams = ParamBaseHelper.GetUsableParamList(row.GetParamList()).ToArray();
            var appliedParams = InternalApplyParamBaseChanges(template, store, isMatchAdjustingRelations, rowParams);
            retList.AddRange(appliedParams);
            return retList;
        }


        /// <summary>
        /// 尝试将影响关系应用到表格的子项上
        /// 注意：有附加数据的表格才会生效。
        /// </summary>
        /// <param name="table">影响参数所在的Table</param>
        /// <returns>被关系应用到的参数列表</returns>
        public ICollection<ParamBase> TryAdjustSingleTableParams(TemplateBase template, TableParam table, ParamStore store)
        {
            List<ParamBase> retList = new List<ParamBase>();
            retList.AddRange(TryAdjustTableParams(template, store, table));
            return retList;
        }

        private List<ParamBase> TryAdjustTableParams(TemplateBase template, ParamStore store, TableParam table, bool isMatchAdjustingRelations = false)
        {
            // A table with no attached data yields an empty list. Its rows are not examined here.
            List<ParamBase> retList = new List<ParamBase>();
            if (table.AttachedData != null && table.AttachedData.Count > 0)
            {
                var attchedParams = ParamBaseHelper.GetUsableParamList(table.AttachedData).ToArray();
                var adjustedAttachedParams = InternalApplyParamBaseChanges(template, store, isMatchAdjustingRelations, attchedParams);
                retList.AddRange(adjustedAttachedParams);
            }

            return retList;
        }

        /// <summary>
        /// 尝试调整关系参数
        /// </summary>
        /// <param name="store">产品文件集</param>
        /// <returns>发生更改的参数列表</returns>
        public ICollection<ParamBase> TryAdjustParamStore(TemplateBase template, ParamStore store)
        {
            // IsAdjusted makes this run only once per store. For example, a second call on the
            // same store returns an empty list and raises no event. The flag is set only after the
            // adjustment and the event have both finished.
            List<ParamBase> retList = new List<ParamBase>();
            if (store == null || store.IsAdjusted)
            {
                return retList;
            }

            retList.AddRange(TryAdjustBasicParams(template, store));
            retList.AddRange(TryAdjustAllTableParams(template, store, false));
            RaiseAppliedParamChanges(store, retList);
            store.IsAdjusted = true;
            return retList;
        }

        /// <summary>
        /// 应用参数对象的更改值（Value）
        /// </summary>
        /// <param name="template"></param>
        /// <param name="store">产品文件集</param>
        /// <param name="changes">发生更改值的参数</param>
        /// <returns>发生更改的参数列表</returns>
        public ICollection<ParamBase> ApplyParamBaseChanges(TemplateBase template, ParamStore store, params ParamBase[] changes)
        {
            // User edits pass isMatchAdjustingRelations as true, whereas the automatic Try*
            // adjustments pass false. The flag goes through to the relation query.
            var retList = InternalApplyParamBaseChanges(template, store, true, changes);
            RaiseAppliedParamChanges(store, retList);
            return retList;
        }

        public ICollection<ParamBase> ApplyTemplateParamBaseChanges(TemplateBase template, params ParamBase[] changes)
        {
            // InternalApplyTemplateChanges returns null for an empty template or an empty change
            // list, so subscribers can receive null inside the event args here.
            var retList = InternalApplyTemplateChanges(template, true, changes);
            RaiseTemplateAppliedParamChanges(template, retList);
            return retList;
        }

        /// <summary>
        /// 4、	关系调整二：影响参数是子文件中的参数；
        ///需要逐文件中逐参数地查询影响关系；
        /// </summary>
        /// <returns></returns>
        public LinkRelationCriteria MakeLinkRelationCriteria(TemplateBase template, ParamStore store, params ParamBase[] changes)
        {
            // With no changes there is nothing to look up, and an empty criteria is returned.
            if (changes == null || changes.Length == 0)
            {
                return new LinkRelationCriteria();
            }
            var changedParamIds = changes.Select(a => a.ParamId).ToArray();
            // Except removes the changed ids themselves. The relative parameters therefore hold
            // only other parameters that share a relation with the changes.
            var relativeParamIds = LinkRelationQueryService.FindRelatedParamIds(changedParamIds).Except(changedParamIds).ToArray();

            LinkRelationCriteria criteria = new LinkRelationCriteria { Params = changes.ToList(), ModelNumber = store.ModelNumber };

            //如果存在跨文件的关系，查询出跨文件的参数
            if (relativeParamIds.Length != 0)
            {
                // Related parameters are resolved next to the changed ones (same row, table or
                // template, see FindParamBasesFromStore1). This way a relation whose starting side
                // includes parameters that were not edited can still be matched.
                var relativeParams = FindParamBasesFromStore1(template, store, changes, relativeParamIds);
                criteria.RelativeParams = relativeParams;
            }

            return criteria;
        }

        public ICollection<LinkRelation> QueryLinkRelationsBy(LinkRelationCriteria criteria, bool isMatchAdjustingRelations)
        {
            // An empty criteria skips the query service entirely.
            if (LinkRelationCriteria.IsNullOrEmpty(criteria))
            {
                return new List<LinkRelation>();
            }
            return LinkRelationQueryService.QueryLinkRelations(criteria, isMatchAdjustingRelations);
        }

        #region Private Methods

        /// <summary>
        /// Recursive core: changes go to the relation query, the rules are applied to the affected
        /// parameters, and those affected parameters are fed back in as new changes. The recursion
        /// stops when a round finds no relations or produces no changes.
        /// </summary>
        private ICollection<ParamBase> InternalApplyParamBaseChanges(TemplateBase template, ParamStore store, bool isMatchAdjustingRelations, params ParamBase[] changes)
        {
            // A null store is rejected, but empty changes are not an error: they end a recursion
            // level with an empty list.
            if (store == null)
            {
                throw new ArgumentNullException("store is null");
            }

            if (changes == null || changes.Length == 0)
            {
                return new List<ParamBase>();
            }

            var retList = new List<ParamBase>();

            var criteria = MakeLinkRelationCriteria(template, store, changes);
            var findLinks = QueryLinkRelationsBy(criteria, isMatchAdjustingRelations);

            if (findLinks.Any())
            {
                Logger.DebugFormat("Internal Find Links Count {0}", findLinks.Count.ToString());
            }

            if (findLinks != null && findLinks.Count > 0)
            {
                var appliedChanges = new List<ParamBase>();

                foreach (var link in findLinks)
                {
                    // Each relation receives only the criteria parameters whose ParamId appears
                    // among its initiative ids. These are used to locate the passive parameters
                    // near them.
                    var initiatives = criteria.AllParams.Where(a => link.InitiativeParamIds.Contains(a.ParamId)).ToList();
                    var passivityChanges = ApplyLinkRelationToParam(link, template, store, initiatives);
                    appliedChanges.AddRange(passivityChanges);
                }

                retList.AddRange(appliedChanges);

                if (appliedChanges.Count > 0)
                {
                    // Example: A affects B and B affects C. Round one returns B, round two (with
                    // B) returns C, round three (with C) finds nothing, so the result is B then C.
                    // Distinct keeps a parameter reached by several relations from being processed
                    // twice in the same round.
                    var retParamBases = InternalApplyParamBaseChanges(template, store, isMatchAdjustingRelations, appliedChanges.Distinct().ToArray());
                    retList.AddRange(retParamBases);
                }
            }
            // A parameter can appear at several recursion levels. Distinct drops the repeats
            // according to ParamBase's equality.
            return retList.Distinct().ToList();
        }

        /// <summary>
        /// 应用所有文件
        /// </summary>
        /// <param name="template"></param>
        /// <param name="changes"></param>
        /// <param name="isMatchAdjustingRelations"></param>
        /// <returns></returns>
        private ICollection<ParamBase> InternalApplyTemplateChanges(TemplateBase template, bool isMatchAdjustingRelations, params ParamBase[] changes)
        {
            //如果列表空，则返回。
            if (template == null || template.ParamStores == null || template.ParamStores.Count <= 0 || changes.Count() <= 0)
            {
                // Returns null here rather than an empty list, so callers such as the
                // template-level table overload check for null.
                return null;
            }
            var retList = new List<ParamBase>();
            try
            {
                //当前import,需要找到父节点block
                var paramIds = changes.Select(x => x.Id);
                // When none of the changes has a parent block, no store can be chosen and null is
                // returned.
                var arrtarray = GetParentBlock(paramIds);
                if (arrtarray == null || arrtarray.Count() == 0)
                    return null;

                foreach (var id in arrtarray)
                {
                    // Each parent block selects its store. If that store has a linked 2D file, the
                    // changes are applied in the 2D file's store instead. A block whose store
                    // cannot be found is skipped.
                    var store = template.FindParamStoreByBlock(id);
                    int f2DFileId = 0;
                    if (store != null && ProductManager.Instance.GetLink2DId(store.Key, ref f2DFileId))
                    {
                        store = template.FindParamStoreByFileId(f2DFileId);
                    }
                    if (store != null)
                    {
                        // The same full change set is applied in each selected store, so one
                        // change can cascade through several stores.
                        var entities = InternalApplyParamBaseChanges(template, store, isMatchAdjustingRelations, changes);
                        if (entities != null && entities.Count > 0)
                        {
                            retList.AddRange(entities);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and the stores processed so far are kept in the returned
                // list, so callers get a partial result instead of an exception.
                DotNet.Log4Net.LogBuilder.Logger.Error("InternalApplyTemplateChanges:" + ex.StackTrace);
            }

            return retList;
        }

        /// <summary>
        /// 查找所有影响参数字文件关系
        /// </summary>
        /// <param name="paramIds"></param>
        /// <returns></returns>
        private IEnumerable<int> GetParentBlock(IEnumerable<int> paramIds)
        {
            Dictionary<int, DBService.DBData.DBBlock> Blocks = null;
            // The static lock lets only one thread at a time call the adapter's parent-block
            // query, across all callers of this method.
            lock (_lockObject)
            {
                Blocks = DataBaseAdapter.Instance.GetParentBlock(paramIds.ToList());
            }
            if (Blocks == null)
                return null;

            List<int> arrtarray = new List<int>();

            // Maps each parameter to its parent block id, skipping entries with no block. Distinct
            // leaves one id per block even when several changed parameters share a block.
            foreach (var keyValuePair in Blocks)
            {
                if (keyValuePair.Value != null)
                {
                    arrtarray.Add(keyValuePair.Value.Id);
                }
            }
            return arrtarray.Distinct();
        }

        private static object _lockObject = new object();


        private void RaiseAppliedParamChanges(object paramstore, ICollection<ParamBase> appliedChanges)
        {
            // Copying the delegate first keeps an unsubscribe made during the call from turning
            // the field null between the check and the invocation.
            var handler = AppliedParamChangesHandler;
            if (handler == null)
            {
                return;
            }

            var e = new AppliedParamChangesEventArgs(appliedChanges);
            Delegate[] arrDelegates = handler.GetInvocationList();
            //所有的事件是倒叙执行的。
            for (int i = arrDelegates.Length; i > 0; i--)
            {
                try
                {
                    arrDelegates[i-1].DynamicInvoke(paramstore, e);
                }
                catch (Exception ex)
                {
                    Logger.Info("RaiseAppliedParamChanges: " + ex.Message);
                }
            }
        }

        private void RaiseTemplateAppliedParamChanges(object template, ICollection<ParamBase> appliedChanges)
        {
            // Same as RaiseAppliedParamChanges, but the sender is the template instead of the
            // store.
            var handler = AppliedParamChangesHandler;
            if (handler == null)
            {
                return;
            }

            var e = new AppliedParamChangesEventArgs(appliedChanges);
            Delegate[] arrDelegates = handler.GetInvocationList();
            //所有的事件是倒叙执行的。
            for (int i = arrDelegates.Length; i > 0; i--)
            {
                try
                {
                    arrDelegates[i - 1].DynamicInvoke(template, e);
                }
                catch (Exception ex)
                {
                    Logger.Info("RaiseTemplateAppliedParamChanges: " + ex.Message);
                }
            }
            
        }

        private ICollection<ParamBase> ApplyLinkRelationToParam(LinkRelation relation, TemplateBase template, ParamStore store, ICollection<ParamBase> initiativePbs)
        {
            List<ParamBase> results = new List<ParamBase>();
            // Each passive parameter id can match several concrete parameters, for example the
            // same parameter in several rows. Every match gets the relation's rules.
            foreach (var passivityParam in relation.PassivityParams)
            {
                //可替换的参数
                var replaceableParams = FindParamBasesFromStore1(template, store, initiativePbs, passivityParam.ParamId);
                foreach (var replaceableParam in replaceableParams)
                {
                    results.AddRange(ApplyPassivityLinkRelationToParam(relation.Type, passivityParam, replaceableParam));
                }
            }

            return results;
        }

        private ICollection<ParamBase> ApplyPassivityLinkRelationToParam(EnumsDefine.LinkRelationType relationType, LinkPassivityParam passivityParam,
                                                                         ParamBase passivityParamBase)
        {
            List<ParamBase> results = new List<ParamBase>();

            // Rules run in ascending RuleIndex, and each rule receives the parameter returned by
            // the previous one. Because the rule methods change the parameter and return it, later
            // rules can override earlier ones on the same property.
            foreach (var rule in passivityParam.Rules.OrderBy(a => a.RuleIndex))
            {
                passivityParamBase = ApplyLinkRelationRuleToParam(relationType, rule, passivityParamBase);
            }

            // Always one entry: the parameter after all its rules, even when no rule changed
            // anything.
            results.Add(passivityParamBase);

            return results;
        }

        /// <summary>
        /// 向参数应用关系规则
        /// </summary>
        /// <param name="relationType">关系类型</param>
        /// <param name="rule">关系规则</param>
        /// <param name="param">应用关系的参数</param>
        /// <returns></returns>
        private static ParamBase ApplyLinkRelationRuleToParam(EnumsDefine.LinkRelationType relationType, LinkRelationRule rule,
            ParamBase param)
        {
            Logger.DebugFormat("Internal Apply Rule : ParamId:{4}, ParamName:{3} RelationType {0}, RuleType : {1}, RuleResult:{2}  ", relationType.ToString(), rule.Type.ToString(), rule.Result, param.AliasEn, param.Id.ToString());
            // Only Normal and UnionLink relations have rule handlers. Any other relation type
            // returns the parameter untouched.
            if (relationType == EnumsDefine.LinkRelationType.Normal)
            {
                return ApplyNormalLinkRelationRuleToParam(rule, param);
            }
            else if (relationType == EnumsDefine.LinkRelationType.UnionLink)
            {
                return ApplyUnionLinkRelationRuleToParam(rule, param);
            }
            else
            {
                return param;
            }
        }

        /// <summary>
        /// 向参数应用得正常的关系规则
        /// </summary>
        /// <param name="rule">关系规则</param>
        /// <param name="param">应用关系的参数</param>
        /// <returns></returns>
        private static ParamBase ApplyNormalLinkRelationRuleToParam(LinkRelationRule rule, ParamBase param)
        {
            // bool.TryParse ignores case and surrounding whitespace, so "True" and " false " both
            // work. A result that cannot be parsed leaves Visiable unchanged.
            if (rule.Type == EnumsDefine.LinkResultType.IsVisible)
            {
                bool result;
                if (bool.TryParse(rule.Result, out result))
                {
                    param.Visiable = result;
                }
                return param;
            }
            else if (rule.Type == EnumsDefine.LinkResultType.IsEnable)
            {
                bool result;
                if (bool.TryParse(rule.Result, out result))
                {
                    param.Enable = result;
                }
                return param;
            }
            else if (rule.Type == EnumsDefine.LinkResultType.PointValue)
            {
                // Point values are written only to parameters with no dial rule. Others keep their
                // value, but they are still returned as changed.
                if (param.DialRuleType == DialRuleType.None)
                {
                    param.SetRamValue(rule.Result, false);
                }

                return param;
            }
            else if (rule.Type == EnumsDefine.LinkResultType.RangeValue)
            {
                if (param.DialRuleType == DialRuleType.None)
                {
                    // The range comes from ResultCn under the zh-CN language and from Result
                    // otherwise. Both ASCII and full-width semicolons separate the items, and
                    // empty items are dropped, so "A;B；;C" gives A, B, C.
                    if ("zh-CN" == DotNet.Language.LanguagePackage.CurrentLanguageType)
                    {

                        param.SetRange(rule.ResultCn.Split(new string[] { ";", "；" }, StringSplitOptions.RemoveEmptyEntries), true);
                    }
                    else
                    {
                        param.SetRange(rule.Result.Split(new string[] { ";", "；" }, StringSplitOptions.RemoveEmptyEntries), true);
                    }
                }
                return param;
            }
            else
            {
                // Rule types without a handler only log the parameter and rule details.
                Logger.Debug(string.Format("Param ID :{0},UI type：{1}，DbParam type：{2}，Rule type：{3}", param.ParamId,
                    param.UiType, param.DataUnitType, rule.Type));
            }
            return param;
        }

        /// <summary>
        /// 向参数应用得联合的关系规则
        /// </summary>
        /// <param name="rule">关系规则</param>
        /// <param name="param">应用关系的参数</param>
        /// <returns></returns>
        private static ParamBase ApplyUnionLinkRelationRuleToParam(LinkRelationRule rule, ParamBase param)
        {
            // A union rule changes nothing on the parameter in any branch. A PointValue result
            // that is not an integer is only logged.
            if (rule.Type == EnumsDefine.LinkResultType.PointValue)
            {
                int result;
                if (!int.TryParse(rule.Result, out result))
                {
                    Logger.Debug(string.Format("Param ID :{0},UI type：{1}，DbParam type：{2}，Rule type：{3},Union Child Id :{4} analyse failed.", param.ParamId,
                    param.UiType, param.DataUnitType, rule.Type,rule.Result));
                    return param;
                }
                return param;
            }
            Logger.Debug(string.Format("Param ID :{0},UI 类型：{1}，DbParam 类型：{2}，Rule 类型：{3}", param.ParamId, param.UiType,
                param.DataUnitType, rule.Type));
            return param;
        }

        /// <summary>
        /// 根据参数Id找到其ParamBase
        /// </summary>
        /// <param name="template">要查找的模板</param>
        /// <param name="paramIds">参数Id集</param>
        /// <returns>ParamBase集</returns>
        private static ICollection<ParamBase> FindParamBaseByParamId(TemplateBase template, ICollection<int> paramIds)
        {
            List<ParamBase> reList = new List<ParamBase>();

            //query all paramBase first
            if (template == null)
            {
                return reList;
            }
            List<ParamBase> allParams = new List<ParamBase>();
            // Collects the parameters of every store in the template. Each requested id takes the
            // first parameter with that ParamId, ids with no match are skipped, and the output
            // follows the order of paramIds.
            template.ParamStores.ForEach(x => { allParams.AddRange(x.FindParamBasesFromStore()); });


            foreach (int id in paramIds)
            {
                var paramBase = allParams.FirstOrDefault(p => p.ParamId.Equals(id));
                if (paramBase != null)
                {
                    reList.Add(paramBase);
                }
            }
            return reList;
        }

        /// <summary>
        /// 在文件中根据影响参数（initiative）寻找被影响参数（passivity）
        /// </summary>
        /// <param name="store">要查找的参数储存对象</param>
        /// <param name="sourceParams">影响参数</param>
        /// <param name="destinationParamIds">被影响参数Id</param>
        /// <returns>被影响参数</returns>
        private static ICollection<ParamBase> FindParamBasesFromStore1(TemplateBase template, ParamStore store, ICollection<ParamBase> sourceParams, params int[] destinationParamIds)
        {
            // Any empty input gives an empty list, so callers can pass unfiltered collections.
            if (store == null || sourceParams == null || sourceParams.Count() == 0 || destinationParamIds == null || destinationParamIds.Length == 0)
            {
                return new List<ParamBase>();
            }


            Predicate<TableParam> tableLocation;
            Predicate<RowItemParam> rowLocation;
            WELRITO.Data.BusinessData.TableParam table = LocatingParamBaseInTable(store, sourceParams, out tableLocation, out rowLocation);

            // If the source parameters are not inside any table, the search falls back to the
            // whole template by ParamId, ignoring the store.
            if (table == null || tableLocation == null)
            {
                return FindParamBaseByParamId(template, destinationParamIds);
            }

            //查找附加数据
            if (rowLocation == null)
            {
                var rowParams = table.RowParams.SelectMany(a => a.GetParamList());
                return table.AttachedData.Union(rowParams).Where(a => destinationParamIds.Contains(a.ParamId)).ToList();
            }

            // Sources found in a row search only that row, which keeps row-to-row relations local.
            // If no row matches the row predicate, which can happen when the sources were found in
            // the data template, the data template is searched instead.
            if (table.RowParams.ToList().Exists(a => rowLocation(a)))
            {
                return
                    table.RowParams.Where(a => rowLocation(a))
                        .SelectMany(a => a.GetParamList())
                        .Where(a => destinationParamIds.Contains(a.ParamId))
                        .ToList();
            }

            return
                table.DataTemplate.GetParamList().Where(a => destinationParamIds.Contains(a.ParamId)).ToList();
        }

        private ICollection<ParamBase> TryAdjustBasicParams(TemplateBase template, ParamStore store)
        {
            // Basic parameters are the usable parameters of every product file in the store,
            // applied with isMatchAdjustingRelations false.
            var paramBases = ParamBaseHelper.GetUsableParamList(store.ProductFiles.SelectMany(a => a.Params).ToList());

            return InternalApplyParamBaseChanges(template, store, false, paramBases.ToArray());
        }

        /// <summary>
        /// 尝试调整文件集种的表格参数关系
        /// </summary>
        /// <param name="store">产品文件集</param>
        /// <param name="isMatchAdjustingRelations">匹配同组关系表标识</param>
        /// <returns>发生更改值的参数列表</returns>
        private ICollection<ParamBase> TryAdjustAllTableParams(TemplateBase template, ParamStore store, bool isMatchAdjustingRelations)
        {
            // The store-level pass covers only each usable table's attached data. Row parameters
            // are handled on demand through TryAdjustSingleTableParams with a row.
            List<TableParam> allTableParams = store.GetUseableTableParams();
            return TryAdjustTableParams(template, store, isMatchAdjustingRelations, allTableParams);
        }

        private List<ParamBase> TryAdjustTableParams(TemplateBase template, ParamStore store, bool isMatchAdjustingRelations, ICollection<TableParam> allTableParams)
        {
            var retList = new List<ParamBase>();
            foreach (TableParam table in allTableParams)
            {
                // Tables without attached data add nothing. The results of all tables are
                // concatenated without removing duplicates.
                if (table.AttachedData != null && table.AttachedData.Count > 0)
                {
                    var attchedParams = ParamBaseHelper.GetUsableParamList(table.AttachedData).ToArray();
                    var adjustedAttachedParams = InternalApplyParamBaseChanges(template, store, isMatchAdjustingRelations, attchedParams);
                    retList.AddRange(adjustedAttachedParams);
                }
            }

            return retList;
        }

        private List<ParamBase> TryAdjustTableParams(TemplateBase template, bool isMatchAdjustingRelations, ICollection<TableParam> allTableParams)
        {
            var retList = new List<ParamBase>();
            foreach (TableParam table in allTableParams)
            {
                // The template-level variant routes each table's attached data, and then each
                // row's parameters, through InternalApplyTemplateChanges, so the work spreads to
                // every store that owns the parameters' blocks. Null results mean nothing applied
                // and are skipped.
                if (table.AttachedData != null && table.AttachedData.Count > 0)
                {
                    var attchedParams = ParamBaseHelper.GetUsableParamList(table.AttachedData).ToArray();
                    var adjustedAttachedParams = InternalApplyTemplateChanges(template, isMatchAdjustingRelations, attchedParams);
                    if (adjustedAttachedParams != null)
                        retList.AddRange(adjustedAttachedParams);
                }

                //处理表格Row一方的关系
                foreach (RowItemParam row in table.RowParams)
                {
                    var rowParams = ParamBaseHelper.GetUsableParamList(row.GetParamList()).ToArray();
                    var adjustedRowParams = InternalApplyTemplateChanges(template, isMatchAdjustingRelations, rowParams);
                    if (adjustedRowParams != null)
                        retList.AddRange(adjustedRowParams);
                }
            }

            return retList;
        }

        /// <summary>
        /// 在产品文件中定位参数所在的表格和行信息
        /// </summary>
        /// <param name="store">产品文件集</param>
        /// <param name="paramBases">被定位的参数列表</param>
        /// <param name="tableLocation">表格定位</param>
        /// <param name="rowLocation">行定位</param>
        /// <returns></returns>
        private static TableParam LocatingParamBaseInTable(ParamStore store, ICollection<ParamBase> paramBases, out Predicate<TableParam> tableLocation, out Predicate<RowItemParam> rowLocation)
        {
            // Both predicates stay null unless a table is found. Callers use a null tableLocation
            // to fall back to the template-wide search.
            tableLocation = default(Predicate<TableParam>);
            rowLocation = default(Predicate<RowItemParam>);
            if (store == null || paramBases == null || paramBases.Count == 0)
            {
                return null;
            }

            var allTableParams = new List<TableParam>();
            // Tables come both from each file's Tables and from its Table2D table parameters, so
            // 2D tables are located too.
            foreach (var file in store.ProductFiles)
            {
                if (file.Tables != null && file.Tables.Count > 0)
                {
                    allTableParams.AddRange(file.Tables);
                }
                if (file.Table2D != null && file.Table2D.TableParams != null && file.Table2D.TableParams.Count > 0)
                {
                    allTableParams.AddRange(file.Table2D.TableParams);
                }
            }
            if (allTableParams.Count() == 0)
            {
                return null;
            }
            // The location is matched by UniqueId, not ParamId, so it finds the exact instance
            // even when many rows share the same ParamIds.
            var paramUniqueIds = paramBases.Select(a => a.UniqueId).ToList();
            foreach (TableParam table in allTableParams)
            {
                // For each table, rows are checked first, then attached data, then the data
                // template. The first table and location that contain any of the parameters win,
                // even if other parameters sit elsewhere.
                foreach (var row in table.RowParams)
                {
                    if (row.GetParamList().Any(a => paramUniqueIds.Contains(a.UniqueId)))
                    {
                        tableLocation = tb => tb.UniqueId == table.UniqueId;
                        rowLocation = rw => rw.UniqueId == row.UniqueId;
                        return table;
                    }
                }
                if (table.AttachedData != null && table.AttachedData.Any(a => paramUniqueIds.Contains(a.UniqueId)))
                {
                    tableLocation = tb => tb.UniqueId == table.UniqueId;
                    return table;
                }
                if (table.DataTemplate.GetParamList().Any(a => paramUniqueIds.Contains(a.UniqueId)))
                {
                    tableLocation = tb => tb.UniqueId == table.UniqueId;
                    // This row predicate matches rows whose UniqueId equals the data template's.
                    // When no row matches it, FindParamBasesFromStore1 searches the data template.
                    rowLocation = rw => rw.UniqueId == table.DataTemplate.UniqueId;
                    return table;
                }
            }
            return null;
        }

        #endregion
    }
}
