/*
 * Finds which stored link relations apply to a set of input parameters and turns the matching ones
 * into LinkRelation models. QueryLinkRelations loads every relation except UnionLink ones from
 * DataBaseAdapter and tests each with IsMatch. IsMatch builds, and caches by relation Id, a
 * model-number filter followed by an initiative-param filter, and both must pass. Matches are
 * converted by ConvertToLinkRelation, whose Normal passivity params become ordered rules taken
 * either from stored link results or from the parameter's own defaults. One
 * FilterPipelineExcutingReport is passed by ref through a relation's filters and reset before each
 * relation.
 */
using static DBService.Common.EnumsDefine;
using DBService.DBData;
using DBService.DBData.LinkRelationOnly;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.Language;
using WELRITO.DataBaseService;
using WELRITO.Link.Models;
using WELRITO.Link.Services;
using System;
using System.Collections.Generic;
using System.Linq;
namespace WELRITO.Link.Models
{
    /// <summary>
    /// Query input made of two parameter groups and a model number.
    /// </summary>
    public class LinkRelationCriteria
    {
        public System.Collections.Generic.ICollection<WELRITO.Data.BusinessData.ParamBase> RelativeParams
        {
            get;
            set;
        }

        public System.Collections.Generic.ICollection<WELRITO.Data.BusinessData.ParamBase> Params
        {
            get;
            set;
        }

        /// <summary>
        /// Builds a new list on every read, RelativeParams first and then Params, and skips either
        /// group when it is null or empty; e.g. 2 relative and 3 plain params give a 5-item list.
        /// Adding to the result does not change either source collection.
        /// </summary>
        public System.Collections.Generic.ICollection<WELRITO.Data.BusinessData.ParamBase> AllParams
        {
            get
            {
                System.Collections.Generic.List<WELRITO.Data.BusinessData.ParamBase> prams = new System.Collections.Generic.List<WELRITO.Data.BusinessData.ParamBase>();

                // Adding RelativeParams if not null or empty
                if (this.RelativeParams != null && this.RelativeParams.Count > 0)
                    prams.AddRange(this.RelativeParams);

                // Adding Params if not null or empty
                if (this.Params != null && this.Params.Count > 0)
                    prams.AddRange(this.Params);

                // Returning combined prams list
                return prams;
            }
        }

        public string ModelNumber
        {
            get;
            set;
        }

        /// <summary>
        /// AllParams never returns null, so this is true exactly when both groups are null or
        /// empty.
        /// </summary>
        public bool IsNullOrEmpty()
        {
            return this.AllParams == null || this.AllParams.Count() == 0;
        }

        /// <summary>
        /// Null-tolerant form used by QueryLinkRelations; a null criteria counts as empty.
        /// </summary>
        public static bool IsNullOrEmpty(WELRITO.Link.Models.LinkRelationCriteria target)
        {
            return target == null || target.IsNullOrEmpty();
        }

        /// <summary>
        /// Starting with empty lists lets callers add to either group without null checks; a setter
        /// can still assign null, which AllParams tolerates.
        /// </summary>
        public LinkRelationCriteria()
        {
            RelativeParams = new System.Collections.Generic.List<WELRITO.Data.BusinessData.ParamBase>();
            Params = new System.Collections.Generic.List<WELRITO.Data.BusinessData.ParamBase>();
        }
    }
}
namespace WELRITO.Link.Services
{
    /// <summary>
    /// Carries the params touched by an applied change; IsHandled starts false and can only be set
    /// through TryHandle.
    /// </summary>
    public class AppliedParamChangesEventArgs : System.EventArgs
    {
        public System.Collections.Generic.ICollection<WELRITO.Data.BusinessData.ParamBase> AffectedParams
        {
            get;
            set;
        }

        public bool IsHandled
        {
            get;
            private set;
        }

        /// <summary>
        /// Per-instance lock, so handlers racing on TryHandle get a single winner.
        /// </summary>
        private readonly object _lock = new object();

        public AppliedParamChangesEventArgs(System.Collections.Generic.ICollection<WELRITO.Data.BusinessData.ParamBase> affectedParams)
        {
            AffectedParams = affectedParams;
        }

        /// <summary>
        /// Check-and-set under the lock: the first call flips IsHandled and returns true, and every
        /// later call on the same instance returns false.
        /// </summary>
        public bool TryHandle()
        {
            lock (_lock)
            {
                if (IsHandled)
                    return false;

                IsHandled = true;
                return true;
            }
        }
    }

    public static class LinkRelationQueryService
    {
        /// <summary>
        /// Returns an empty list for null or empty criteria without reading the database. Only
        /// fully matched relations are converted, as concrete matches, and a conversion that yields
        /// null (any type other than Normal or Complex) is dropped. A relation that fails but
        /// reports a matching initiative-param schema gets past the first check, yet adds nothing.
        /// </summary>
        public static System.Collections.Generic.ICollection<WELRITO.Link.Models.LinkRelation> QueryLinkRelations(WELRITO.Link.Models.LinkRelationCriteria criteria, bool isMatchAdjustingRelations = false)
        {
            if (WELRITO.Link.Models.LinkRelationCriteria.IsNullOrEmpty(criteria))
                return new System.Collections.Generic.List<WELRITO.Link.Models.LinkRelation>();

            System.Collections.Generic.IEnumerable<DbLinkRelationMain> linkRelations = FilterDbLinkRelations();
            System.Collections.Generic.List<WELRITO.Link.Models.LinkRelation> concreteMatching = new System.Collections.Generic.List<WELRITO.Link.Models.LinkRelation>();
            System.Collections.Generic.List<WELRITO.Link.Models.LinkRelation> adjustingMatching = new System.Collections.Generic.List<WELRITO.Link.Models.LinkRelation>();
            // One report instance is reused for the whole loop; the Reset before each IsMatch
            // keeps one relation's findings out of the next.
            FilterPipelineExcutingReport report = new FilterPipelineExcutingReport();

            foreach (var relationMain in linkRelations)
            {
                report.Reset();

                bool isRelationMatched = relationMain.IsMatch(criteria, ref report);
                if (!isRelationMatched && !report.IsRelationInitiativeParamSchemaMatched)
                    continue;

                if (isRelationMatched)
                {
                    var link = relationMain.ConvertToLinkRelation(report, true);
                    if (link != null)
                        concreteMatching.Add(link);
                }
            }

            return AccountingLinkRelations(concreteMatching, adjustingMatching);
        }

        /// <summary>
        /// Removes an adjusting entry when some concrete entry shares at least one initiative param
        /// id and at least one passivity param id with it. E.g. ad {1,2}-&gt;{10} against cm
        /// {2,3}-&gt;{10,11} shares 2 and 10, so ad is removed. The result is a new list with the
        /// remaining adjusting entries first and then all concrete entries.
        /// </summary>
        private static System.Collections.Generic.ICollection<WELRITO.Link.Models.LinkRelation> AccountingLinkRelations(
            System.Collections.Generic.List<WELRITO.Link.Models.LinkRelation> concreteMatching, 
            System.Collections.Generic.List<WELRITO.Link.Models.LinkRelation> adjustingMatching)
        {
            // These locals refer to the same list objects as the parameters, so removals act on
            // adjustingMatching itself.
            System.Collections.Generic.List<WELRITO.Link.Models.LinkRelation> tempConcreteMatching = concreteMatching;
            System.Collections.Generic.List<WELRITO.Link.Models.LinkRelation> tempAdjustingMatching = adjustingMatching;
            adjustingMatching.ForEach(ad => 
            {
                //检查是否存在与ad有交集的项
                foreach(var cm in tempConcreteMatching)
                {
                    //只要有交集，既可以认为是同一个项
                    bool initativeParamConflict = ad.InitiativeParamIds.Intersect(cm.InitiativeParamIds).Any();
                    //详细比较ad是否已经进准确配置过，这样把ad排除到最终名单外
                    bool isAdActuallyConfiged = ad.PassivityParams.Select(a => a.ParamId).Intersect(cm.PassivityParams.Select(a => a.ParamId)).Any();
                    // Both intersections must be non-empty; sharing only initiative params keeps
                    // the adjusting entry.
                    if(initativeParamConflict)
                    {
                        if(isAdActuallyConfiged)
                        {
                            tempAdjustingMatching.Remove(ad);
                            break;//因为确实有配置过，所以在接下来tempConcreteMatching循环中，无需继续比较，跳出循环
                        }
                    }
                }
            });
            return tempAdjustingMatching.Concat(tempConcreteMatching).ToList();
        }

        /// <summary>
        /// 找到所有与指定参数相关的参数ID。
        /// </summary>
        /// <param name="paramIds">参数ID数组</param>
        /// <returns>相关参数ID的集合</returns>
        public static System.Collections.Generic.IEnumerable<int> FindRelatedParamIds(params int[] paramIds)
        {
            if (paramIds == null || paramIds.Length == 0)
                return Enumerable.Empty<int>();

            // The relations are already materialized, but the returned sequence is lazy and is
            // re-evaluated against that snapshot on each enumeration.
            var linkRelations = FilterDbLinkRelations();
            return linkRelations
                .Where(a => a.InitiativeParams.Any(b => paramIds.Contains(b.InitiativeParam.ParamId)))
                .SelectMany(a => a.InitiativeParams)
                .Select(a => a.InitiativeParam.ParamId)
                .Distinct();
        }

        /// <summary>
        /// 找到所有链接关系中涉及的参数ID。
        /// </summary>
        /// <returns>相关参数ID的集合</returns>
        public static System.Collections.Generic.IEnumerable<int> FindAllRelatedParamIds()
        {
            var linkRelations = FilterDbLinkRelations();
            return linkRelations
                .SelectMany(lr => lr.InitiativeParams)
                .Select(lr => lr.InitiativeParam.ParamId)
                .Distinct();
        }

        /// <summary>
        /// 过滤数据库中的链接关系。
        /// </summary>
        /// <returns>过滤后的链接关系集合</returns>
        private static System.Collections.Generic.IEnumerable<DbLinkRelationMain> FilterDbLinkRelations()
        {
            var linkRelations = DataBaseAdapter.Instance.LinkRelations;
            // ToList takes a snapshot, so later LINQ runs on this list rather than on the
            // adapter's collection. UnionLink relations are therefore excluded from every query in
            // this class.
            return linkRelations.Where(a => a.LinkRelationType != (int)LinkRelationType.UnionLink).ToList();
        }

        /// <summary>
        /// 查找与当前项目相关的参数ID。
        /// </summary>
        /// <returns>相关参数ID的集合</returns>
        public static System.Collections.Generic.IEnumerable<int> FindRelatedParamIds()
        {
            var linkRelations = FilterDbLinkRelations();
            return linkRelations
                .SelectMany(lr => lr.InitiativeParams)
                .Select(lr => lr.InitiativeParam.ParamId)
                .Distinct();
        }
        
    }

    /// <summary>
    /// Extension methods that match a stored relation against criteria and convert it into the
    /// LinkRelation model.
    /// </summary>
    internal static class LinkRelationQueryHelper
    {
        /// <summary>
        /// 缓存的过滤管道，保持引用性的过滤器集合，一个项目在使用当中，不太需要重新创建过滤器
        /// </summary>
        private static System.Collections.Generic.Dictionary<int, FilterPipelineAbs[]> filterPipelinesCache;
        /// <summary>
        /// 判断所输入的参数是否满足当下关系项，所有的相关比对项必须相同<br />
        /// 涉及的比对类型：ModelNum, Params, RelativeParams<br />
        /// <br />
        /// 如何进行比较的涉及多个关系类型<br />
        /// (1)生成进行比较的元素，如ModelNumberCollection, Param collection<br />
        /// (2)进行相应的针对性比较，如Likeness, Equals, Any in, Bool Logics<br />
        /// </summary>
        /// <param name="relationMain"></param>
        /// <param name="criteria"></param>
        /// <param name="report"></param>
        /// <returns>true表示匹配，false表示不匹配。true不能保证调整项和直接配置项的优先级，因此，外部需要调用方进行自个的判断</returns>
        public static bool IsMatch(
          this DBService.DBData.LinkRelationOnly.DbLinkRelationMain relationMain, 
          WELRITO.Link.Models.LinkRelationCriteria criteria, 
          ref FilterPipelineExcutingReport report)
        {
            // Any exception from building or running the filters, including the
            // ArgumentNullException for a null relation, is turned into a non-match instead of
            // being propagated.
            try
            {
                var pipeLines = BuildFilterPipelines(relationMain);

                // Filters run in build order and stop at the first failure, so later filters never
                // see the report for a relation that has already failed.
                foreach (var pipeLine in pipeLines)
                {
                    //若果参数匹配失败，则没有必要继续往下比较
                    if (!pipeLine.IsMatch(criteria, ref report))
                        return false;
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the model from the relation's initiative param ids and its type. Normal relations
        /// get converted passivity params, and Complex relations get an empty passivity list. Any
        /// other type returns null, which QueryLinkRelations drops.
        /// </summary>
        public static WELRITO.Link.Models.LinkRelation ConvertToLinkRelation(this DBService.DBData.LinkRelationOnly.DbLinkRelationMain relationMain, FilterPipelineExcutingReport report, bool isConcreteMatched)
        {
            //The main difference is found at the passivity params.
            var initiativeParams = relationMain.InitiativeParams.Select(a => a.InitiativeParam.ParamId).ToList();
            var passivityParams = new System.Collections.Generic.List<WELRITO.Link.Models.LinkPassivityParam>();

            switch ((DBService.Common.EnumsDefine.LinkRelationType)relationMain.LinkRelationType)
            {
                case DBService.Common.EnumsDefine.LinkRelationType.Normal:
                    // converted is null when the relation has no passivity params, and the list
                    // then stays empty.
                    var converted = LinkRelationQueryHelper.ConvertPassivityParamsOfBasic(relationMain.PassivityParams, isConcreteMatched);
                    if (converted != null)
                        passivityParams.AddRange(converted);
                    break;
                case DBService.Common.EnumsDefine.LinkRelationType.Complex:
                    break;
                default:
                    return null;
            }
            return new WELRITO.Link.Models.LinkRelation(initiativeParams, passivityParams, (DBService.Common.EnumsDefine.LinkRelationType)relationMain.LinkRelationType);
        }

        /// <summary>
        /// Returns null for null or empty input; otherwise it builds one LinkPassivityParam per
        /// stored param, keyed by ParamId. Concrete matches take their rules from the stored link
        /// results, with the Chinese text falling back to the raw result. Otherwise the rules are
        /// defaults built from the DBParam the passivity param points to.
        /// </summary>
        public static System.Collections.Generic.ICollection<WELRITO.Link.Models.LinkPassivityParam> ConvertPassivityParamsOfBasic(System.Collections.Generic.ICollection<DbLinkPassivityParam> passivityParams, bool isConcreteMatched)
        {
            if (passivityParams == null || passivityParams.Count == 0)
                return null;
            var linkRelationPassivityParams = new System.Collections.Generic.List<WELRITO.Link.Models.LinkPassivityParam>();
            foreach (var pip in passivityParams)
            {
                System.Collections.Generic.List<WELRITO.Link.Models.LinkRelationRule> rules = null;
                if (isConcreteMatched)
                {
                    rules =
                        pip.LinkResults.Select(a => new WELRITO.Link.Models.LinkRelationRule(
                            (DBService.Common.EnumsDefine.LinkResultType)a.LinkResultType,
                            a.LinkResult,
                            a.LinkResultCn ?? a.LinkResult,
                            ruleIndex: a.ResultIndex)).ToList();
                }
                else
                {
                    // 直接配置项返回为空时，尝试取得一个可用的默认值
                    var param = (DataBaseAdapter.Instance.Params.FirstOrDefault(a => a.Id == pip.PassivityParam.Id));
                    rules = GetDefaultRulesFromDbParamOfBasic(param);
                }
                if (rules != null)
                    linkRelationPassivityParams.Add(new WELRITO.Link.Models.LinkPassivityParam(pip.PassivityParam.ParamId, rules: rules));
            }

            return linkRelationPassivityParams;
        }

        /// <summary>
        /// Builds default rules in index order: 0 the enable state, 1 visibility, 2 range values
        /// joined with ";" (added only under the language condition below and only when ranges
        /// exist), and 3 the current point value. The display text equals the value in every rule.
        /// E.g. ranges "A" and "B" give a RangeValue of "A;B".
        /// </summary>
        private static System.Collections.Generic.List<WELRITO.Link.Models.LinkRelationRule> GetDefaultRulesFromDbParamOfBasic(DBService.DBData.DBParam param)
        {
            System.Collections.Generic.List<WELRITO.Link.Models.LinkRelationRule> rules = new System.Collections.Generic.List<WELRITO.Link.Models.LinkRelationRule>();
            WELRITO.Data.BusinessData.ParamBase paramBase = new WELRITO.Data.BusinessData.ParamBase(param);
            rules.Add(
                new WELRITO.Link.Models.LinkRelationRule(
                    DBService.Common.EnumsDefine.LinkResultType.IsEnable,
                    paramBase.Enable.ToString(),
                    paramBase.Enable.ToString(), 0));
            rules.Add(
                new WELRITO.Link.Models.LinkRelationRule(
                    DBService.Common.EnumsDefine.LinkResultType.IsVisible,
                    paramBase.Visiable.ToString(),
                    paramBase.Visiable.ToString(), 1));
            // Ranges are added only when both language settings agree: a "zh-CN" package with
            // CurrentLanguage CN, or a non-"zh-CN" package with a non-CN language. On a mismatch
            // the RangeValue rule is left out and the indexes jump from 1 to 3.
            if ("zh-CN" == DotNet.Language.LanguagePackage.CurrentLanguageType)
            {
                if (paramBase.PBRanges != null && paramBase.PBRanges.Count > 0 && WELRITO.Data.Language.LanguageSetting.CurrentLanguage == WELRITO.Data.Language.Language.CN)
                {
                    rules.Add(
                        new WELRITO.Link.Models.LinkRelationRule(
                            DBService.Common.EnumsDefine.LinkResultType.RangeValue,
                            String.Join(";",paramBase.PBRanges.Select(a => a.Value)),
                            String.Join(";", paramBase.PBRanges.Select(a => a.Value)), 2));
                }
            }
            else
            {
                if(paramBase.PBRanges != null && paramBase.PBRanges.Count > 0 && WELRITO.Data.Language.LanguageSetting.CurrentLanguage != WELRITO.Data.Language.Language.CN)
                    rules.Add(
                        new WELRITO.Link.Models.LinkRelationRule(
                            DBService.Common.EnumsDefine.LinkResultType.RangeValue,
                            String.Join(";", paramBase.PBRanges.Select(a => a.Value)),
                            String.Join(";", paramBase.PBRanges.Select(a => a.Value)), 2));
            }
            rules.Add(new WELRITO.Link.Models.LinkRelationRule(DBService.Common.EnumsDefine.LinkResultType.PointValue, paramBase.Value, paramBase.Value, 3));
            return rules;
        }

        /// <summary>
        /// 构建过滤管道
        /// </summary>
        /// <param name="relationMain">数据库链接关系主体</param>
        /// <returns>过滤管道数组</returns>
        /// <exception cref="System.ArgumentNullException">当 relationMain 为空时抛出</exception>
        private static FilterPipelineAbs[] BuildFilterPipelines(DBService.DBData.LinkRelationOnly.DbLinkRelationMain relationMain)
        {
            if (relationMain == null)
                throw new System.ArgumentNullException($"{nameof(relationMain)} is null");

            // Creates the cache on first use. A relation with no initiative params also replaces
            // it with an empty dictionary, which discards every cached pipeline set before this
            // relation's own set is built and stored.
            if (filterPipelinesCache == null || !relationMain.InitiativeParams.Any())
                filterPipelinesCache = new System.Collections.Generic.Dictionary<int, FilterPipelineAbs[]>();

            if (filterPipelinesCache.ContainsKey(relationMain.Id))
                return filterPipelinesCache[relationMain.Id];

            System.Collections.Generic.List<string> modelNumbers = null;
            DBService.Common.EnumsDefine.LinkModelNumberIncludeType modelNumberIncludeType = LinkModelNumberIncludeType.Include;
            if (relationMain.LinkModelNumberCollection != null && relationMain.LinkModelNumberCollection.Count > 0)
            {
                modelNumbers = relationMain.LinkModelNumberCollection.Select(a => a.ModelNumber).ToList();
                // The include/exclude logic comes from the first model-number entry only; with no
                // entries the list stays null and Include is used.
                modelNumberIncludeType = (DBService.Common.EnumsDefine.LinkModelNumberIncludeType)relationMain.LinkModelNumberCollection.First().ModelNumberLogicType;
            }
            // IsMatch stops at the first failure, so this order makes the model-number check gate
            // the initiative-param check.
            var pipelines = new FilterPipelineAbs[]
            {
                new ModelNumberFilterPipeline(modelNumbers, modelNumberIncludeType),
                new DbLinkRelationMainFilterPipeLine((DBService.Common.EnumsDefine.LinkRelationType)relationMain.LinkRelationType, (DBService.Common.EnumsDefine.LogicType)relationMain.InitiativeLogicType, relationMain.InitiativeParams)
            };

            // Stores and returns the array in one expression; a later call for the same Id returns
            // this same array instance.
            return filterPipelinesCache[relationMain.Id] = pipelines;
        }
    }

    /// <summary>
    /// Base for the filters that BuildFilterPipelines chains; each one decides a single criterion
    /// and receives the caller's report by ref.
    /// </summary>
    internal abstract class FilterPipelineAbs
    {
        public abstract bool IsMatch(WELRITO.Link.Models.LinkRelationCriteria criteria, ref FilterPipelineExcutingReport report);

        protected FilterPipelineAbs()
        { }
    }
}
