/*
 * Decides whether a link relation's initiative parameters are satisfied by a set of criteria,
 * using a three-level tree of filter pipelines: the relation, one node per initiative parameter,
 * and one leaf per stored condition. The relation's constructor builds the whole tree at once from
 * the stored parameters and conditions. IsMatch first checks only parameter positions and sets the
 * report's schema flag. It then walks the children, and each level short-circuits under And or Or.
 * Leaves compare the criteria value against the condition text as a point comparison, an on/off
 * test or a range membership test. The report is passed by ref through every level, so a parameter
 * node's matched index reaches the original caller.
 */
using static DBService.Common.EnumsDefine;
using DBService.DBData.LinkRelationOnly;
using WELRITO.Data.BusinessData;
using WELRITO.Link.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.Link.Services
{
    /// <summary>
    /// 关联关系 的 参数区
    /// </summary>
    class DbLinkRelationMainFilterPipeLine : FilterPipelineAbs
    {
        /// <summary>
        /// And means all-of across the triggering parameters and Or means any-of. The same rule is
        /// repeated for the conditions inside each parameter.
        /// </summary>
        private LogicType _logic;
        /// <summary>
        /// One child per initiative parameter, in the order of the collection given to the
        /// constructor, which is also the order in which IsMatch evaluates and short-circuits them.
        /// </summary>
        private List<DbLinkInitiativeParamFilterPipeline> _childs;
        private LinkRelationType _relationType;

        public DbLinkRelationMainFilterPipeLine(LinkRelationType relationType, 
            LogicType logic, ICollection<DbLinkInitiativeParam> initiativeParams)
        {
            // Null and empty are both rejected with the same exception, so every constructed
            // instance has at least one child parameter.
            if (initiativeParams == null || initiativeParams.Count == 0)
            {
                throw new ArgumentNullException("关联关系中缺少主动参数 initiativeParams");
            }
            _logic = logic;
            // ToList below runs the query immediately, and the query reads _relationType, so this
            // field must already be set at this point.
            this._relationType = relationType;
            // For Complex relations, each parameter's stored condition logic is replaced
            // with Or. Any single matching condition then satisfies that parameter.
            _childs = (from a in initiativeParams select
                           new DbLinkInitiativeParamFilterPipeline(a.InitiativeParam,
                               TryAdjustInitiativeParamLogicType(this._relationType, (LogicType)a.ConditionsLogicType),
                               a.Conditions)
                           {
                               // This binds the method group to this instance and is evaluated
                               // only when a condition matches. As a result, only Complex
                               // relations record a matched condition index.
                               ShouldLogMatchReport = ShouldLogMatchReport
                           }).ToList();
        }

        /// <summary>
        /// The position check runs first, and a failure there leaves the report untouched. After it
        /// passes, the schema flag stays true even if the children then fail, so the report can
        /// tell a position match from a value match.
        /// </summary>
        public override bool IsMatch(LinkRelationCriteria criteria, ref FilterPipelineExcutingReport report)
        {
            if (!InternalMatch(criteria))
            {
                return false;
            }
            report.IsRelationInitiativeParamSchemaMatched = true;
            bool isMatched = true;
            foreach (DbLinkInitiativeParamFilterPipeline child in _childs)
            {
                bool match = child.IsMatch(criteria, ref report);
                // With And, the loop returns at the first miss. With Or, it returns at the first
                // hit.
                if (!match && _logic == LogicType.And)
                {
                    return false;
                }
                if (match && _logic == LogicType.Or)
                {
                    return true;
                }
                // With Or and no hit, each miss is ANDed in, so the result ends false. Any other
                // logic value evaluates every child and requires all of them to match.
                isMatched &= match;
            }
            // Example: with And and three children that all match, isMatched stays true and true
            // is returned. With Or and two children that both miss, the loop ends and false is
            // returned.
            return isMatched;
        }

        /// <summary>
        /// 判断是否符合 组合主动参数的坐标 与 过滤管线的 主动参数坐标，是否符合 关联关系的 参数区
        /// 独立判断，不判断任何业务数据，只检查位置
        /// </summary>
        /// <param name="criteria"></param>
        /// <returns></returns>
        private bool InternalMatch(LinkRelationCriteria criteria)
        {
            // Example: relation params {3,5}, AllParams {3,5,7} and Params {5}. The intersection
            // {3,5} has 2 items, equal to relationIds.Count, and 5 is in Params, so the result is
            // true. With Params {7}, the second test fails. Intersect yields distinct ids, so if
            // two children share a ParamId the counts can never be equal and the result is false.
            List<int> relationIds = _childs.Select(a => a.ParamId).ToList();
            List<int> allParamIds = criteria.AllParams.Select(a => a.ParamId).ToList();
            List<int> minTargets = criteria.Params.Select(a => a.ParamId).ToList();
            return allParamIds.Intersect(relationIds).Count() == relationIds.Count &&
                relationIds.Any(a => minTargets.Contains(a));
        }

        /// <summary>
        /// Only Complex overrides the stored logic. Every other relation type keeps the parameter's
        /// own ConditionsLogicType.
        /// </summary>
        private static LogicType TryAdjustInitiativeParamLogicType(LinkRelationType relationType, LogicType source)
        {
            if (relationType == LinkRelationType.Complex)
            {
                return LogicType.Or;
            }
            else
            {
                return source;
            }
        }

        /// <summary>
        /// Returns true exactly when the relation type is Complex. Each parameter node calls this
        /// through its ShouldLogMatchReport delegate on every matching condition.
        /// </summary>
        private bool ShouldLogMatchReport()
        {
            if (this._relationType != LinkRelationType.Complex)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// One initiative parameter: it combines its condition leaves under _logic and, when the
        /// parent's delegate allows, records a matched condition's index in the report.
        /// </summary>
        class DbLinkInitiativeParamFilterPipeline : FilterPipelineAbs
        {
            /// <summary>
            /// And means all-of over the conditions and Or means any-of.
            /// </summary>
            private LogicType _logic;
            private List<DbLinkInitiativeConditionFilterPipeline> _childs;
            /// <summary>
            /// Copied from the stored parameter. The parent's InternalMatch compares these ids with
            /// the criteria's parameter ids.
            /// </summary>
            public int ParamId { get; private set; }

            public DbLinkInitiativeParamFilterPipeline(DBService.DBData.DBParam param,
                LogicType logic, ICollection<DbLinkInitiativeCondition> conditions)
            {
                // Same rule as the parent: every parameter node has at least one condition leaf.
                if (conditions == null || conditions.Count == 0)
                {
                    throw new ArgumentNullException("主动参数缺少条件 Conditions");
                }
                this.ParamId = param.ParamId;
                _logic = logic;
                // Each leaf receives the whole DBParam so it can take both the id and the
                // DataUnitType. ConditionSelfLogicType is cast to two enums, ValueLogicType for
                // point comparisons and IsOrNotLogic for on/off tests, and a leaf uses only the
                // one that fits its LinkType.
                _childs = (from a in conditions
                           select new DbLinkInitiativeConditionFilterPipeline(param,
                           (ValueLogicType)a.ConditionSelfLogicType, a.Condition,
                           (IsOrNotLogic)a.ConditionSelfLogicType, (LinkType)a.LinkType,
                           a.ConditionIndex)).ToList();
            }

            /// <summary>
            /// Left null by the constructor and assigned by the parent's object initializer. The
            /// null check in IsMatch lets a node built without a delegate skip index logging.
            /// </summary>
            public Func<bool> ShouldLogMatchReport;

            public override bool IsMatch(LinkRelationCriteria criteria, ref FilterPipelineExcutingReport report)
            {
                bool isMatched = true;
                foreach (DbLinkInitiativeConditionFilterPipeline child in _childs)
                {
                    bool match = child.IsMatch(criteria, ref report);
                    // Each hit overwrites the index. Under all-of, the last matching condition's
                    // index remains. Under Or, the loop returns at the first hit, so that hit's
                    // index is kept.
                    if (match && ShouldLogMatchReport != null && ShouldLogMatchReport())
                    {
                        LogMatchReport(ref report, child.ConditionIndex);
                    }
                    if (!match && _logic == LogicType.And)
                    {
                        return false;
                    }
                    if (match && _logic == LogicType.Or)
                    {
                        return true;
                    }
                    isMatched &= match;
                }
                return isMatched;
            }

            /// <summary>
            /// The report is a ref parameter, so the index written here is what the relation-level
            /// caller sees after the loops return.
            /// </summary>
            private static void LogMatchReport(ref FilterPipelineExcutingReport report, int matchedIndex)
            {
                report.InitiativeParamMacthedIndex = matchedIndex;
            }
        }

        /// <summary>
        /// 判断是否符合 主动参数带的 conditions
        /// </summary>
        class DbLinkInitiativeConditionFilterPipeline : FilterPipelineAbs
        {
            /// <summary>
            /// Raw stored condition text, parsed again on every IsMatch call according to _linkType
            /// and _paramDataUnitType.
            /// </summary>
            private string _condition;
            private IsOrNotLogic _conditionLogic;
            private ValueLogicType _valueLogicType;
            private LinkType _linkType;
            private int _paramId;
            private DataUnitType _paramDataUnitType;
            private int _conditionIndex;
            public int ConditionIndex { get { return this._conditionIndex; } }

            public DbLinkInitiativeConditionFilterPipeline(DBService.DBData.DBParam param,
                ValueLogicType valueLogicType, string condition,
                IsOrNotLogic conditionLogic, LinkType linkType,int conditionIndex)
            {
                this._condition = condition;
                this._conditionLogic = conditionLogic;
                this._linkType = linkType;
                this._paramId = param.ParamId;
                this._paramDataUnitType = (DataUnitType)param.DataUnitType;
                this._valueLogicType = valueLogicType;
                this._conditionIndex = conditionIndex;
            }

            /// <summary>
            /// Picks the comparison by _linkType. Any link type other than PointLink, OnOff or
            /// RangeLink returns false.
            /// </summary>
            public override bool IsMatch(LinkRelationCriteria criteria, ref FilterPipelineExcutingReport report)
            {
                // First() throws if no parameter has this id. On the path through the relation's
                // IsMatch, InternalMatch runs first and requires every relation parameter id to be
                // in AllParams, so the lookup finds one.
                ParamBase crieriaStraightCondition = criteria.AllParams.
                    Where(a => a.ParamId == this._paramId).First();
                if (this._linkType == LinkType.PointLink)
                {
                    CommonObject source = crieriaStraightCondition.CurrentObject;
                    // If the condition text can't be parsed for a Float unit, ToCommonObject
                    // returns null, and that null is passed to the comparison unchanged.
                    CommonObject target = ToCommonObject(this._condition, this._paramDataUnitType);
                    return CompareToPointValue(source, target, this._valueLogicType);
                }
                else if (this._linkType == LinkType.OnOff)
                {
                    // Both sides go through ParseToBool, so text it can't read counts as false.
                    // Example: source "1" and condition "true" both give true, and with Is the
                    // result is true.
                    bool sourceValue = ParseToBool(crieriaStraightCondition.Value);
                    bool targetValue = ParseToBool(this._condition);
                    return CompareToOnOffValue(sourceValue, targetValue, this._conditionLogic);
                }
                else if (this._linkType == LinkType.RangeLink)
                {
                    bool ret = false;
                    CollectionRange collectionRange = null;
                    // Both parsers run on the same condition text. A match in the collection range
                    // is checked first, and then any increase range that contains the value.
                    RangeParser.ParseCollectionRange(_condition, _paramDataUnitType, ref collectionRange);
                    IncreaseRangeDatas rangeData = null;
                    RangeParser.ParseIncreaseRange(this._condition, this._paramDataUnitType, ref rangeData, ref ret);
                    // Collection membership is tested on the raw string Value, while the increase
                    // ranges below test the typed CurrentObject.
                    if (collectionRange != null && collectionRange.Values.Count > 0 && collectionRange.ContainsRamValue(crieriaStraightCondition.Value))
                    {
                        return true;
                    }

                    if (rangeData != null && rangeData.Count > 0)
                    {
                        foreach (IncreaseRangeBase item in rangeData.GetRamRanges())
                        {
                            if (item != null && item.IsInRange(crieriaStraightCondition.CurrentObject))
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                }
                return false;
            }

            #region ComparePoints

            /// <summary>
            /// T is constrained to CommonObject, so the cast is a reference conversion and the
            /// comparisons use CommonObject's operators. An unrecognised op is logged and then
            /// treated as Equal.
            /// </summary>
            private static bool CompareToPointValue<T>(T source, T target, ValueLogicType op)
                where T : CommonObject
            {
                CommonObject st = source as CommonObject;
                switch (op)
                {
                    case ValueLogicType.Equal:
                        return st == target;
                    case ValueLogicType.EqualOrGreater:
                        return st >= target;
                    case ValueLogicType.Greater:
                        return st > target;
                    case ValueLogicType.LessOrEqual:
                        return st <= target;
                    case ValueLogicType.Smaller:
                        return st < target;
                    case ValueLogicType.UnEqual:
                        return st != target;
                    default:
                        DotNet.Log4Net.LogBuilder.Logger.Error(string.Format("can't analysize the conditon logicType：{0}", op));
                        return st == target;
                }
            }

            /// <summary>
            /// String unit types always return false. The target is split on '-' and space with
            /// empty pieces dropped. For example, "10-20" gives bounds 10 and 20, and the test is
            /// 10 &lt;= source &lt;= 20. A single piece such as "15" is used as both bounds, and
            /// any piece that fails to convert gives false.
            /// </summary>
            private static bool CompareToRangeValue(string source, string target, DataUnitType targetDataUnitType, IsOrNotLogic op)
            {
                if (new DataUnitType[]{DataUnitType.UnicodeString,DataUnitType.AsciiString}.Contains(targetDataUnitType))
                {
                    return false;
                }
                string[] pieces = target.Split(new char[] { '-', ' ' }, StringSplitOptions.RemoveEmptyEntries).ToArray();
                if (pieces == null || pieces.Length == 0)
                {
                    return false;
                }
                var sourceObject = ToCommonObject(source, targetDataUnitType);
                var firstObject = ToCommonObject(pieces[0], targetDataUnitType);
                var lastObject = firstObject;
                if (pieces.Length >= 2)
                {
                    lastObject = ToCommonObject(pieces[1], targetDataUnitType);
                }
                if (firstObject == null || lastObject == null || sourceObject == null)
                {
                    return false;
                }
                return sourceObject >= firstObject && sourceObject <= lastObject;
            }

            /// <summary>
            /// Only Float is parsed here, with double.TryParse using the current culture, and null
            /// is returned on failure. Both string types wrap the text unchanged, and every other
            /// unit type is passed with the raw text to CreateIntObejct.
            /// </summary>
            private static CommonObject ToCommonObject(string point, DataUnitType targetDataUnitType)
            {
                CommonObject sourceObject = null;
                if (targetDataUnitType == DataUnitType.Float)
                {
                    double sourceDou;
                    if (!double.TryParse(point, out sourceDou))
                    {
                        return null;
                    }
                    sourceObject = CommonObject.CreateDoubleObject(sourceDou);
                }
                else if (targetDataUnitType == DataUnitType.UnicodeString || targetDataUnitType == DataUnitType.AsciiString)
                {
                    sourceObject = CommonObject.CreateStringObject(point);
                }
                else
                {
                    sourceObject = CommonObject.CreateIntObejct(targetDataUnitType, point);
                }
                return sourceObject;
            }

            private static void ExtractRanges(string rangeDesc, DataUnitType rangeDataUnitType,
                out Dictionary<string, object> pointsUiAndRam,
                out IncreaseRangeDatas increaseRanges, out bool isDouble)
            {
                pointsUiAndRam = new Dictionary<string, object>();
                isDouble = false;
                increaseRanges = new IncreaseRangeDatas();
            }
            #endregion

            #region compareToOnAndOff

            /// <summary>
            /// Is requires equality and any other IsOrNotLogic value requires inequality. Example:
            /// source true and target false give false under Is and true otherwise.
            /// </summary>
            private static bool CompareToOnOffValue(bool source, bool target, IsOrNotLogic op)
            {
                if (op == IsOrNotLogic.Is)
                {
                    return source == target;
                }
                else
                {
                    return source != target;
                }
            }

            /// <summary>
            /// 将0或1，或true，or false，转换为bool值
            /// </summary>
            /// <param name="value"></param>
            /// <returns></returns>
            private static bool ParseToBool(string value)
            {
                // bool.TryParse accepts "true" and "false" in any letter case. Failing that, only
                // the integers 0 and 1 are accepted, so "2", empty or null all give false, the
                // same as "0".
                bool source = false;
                if (bool.TryParse(value, out source))
                {
                    return source;
                }
                else
                {
                    // 尝试解析为 int
                    int intSource;
                    if (int.TryParse(value, out intSource) && new int[] { 0, 1 }.Contains(intSource))
                    {
                        return Convert.ToBoolean(intSource);
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            #endregion
        }      
    }
}
