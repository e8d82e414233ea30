/*
 * Decides whether a relation's filters match a LinkRelationCriteria, using two pipelines: one for
 * a relation's initiative parameters and one for model numbers. The main pipeline's constructor
 * builds a three-level tree: the relation holds one child per initiative parameter, and each of
 * those holds one child per condition. IsMatch first checks that the criteria carry the relation's
 * parameters, then sets a flag on the report and walks the tree, combining child results with And
 * or Or short-circuiting. The same report is passed by ref down every level, so a Quote relation
 * can record which condition index matched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using DBService.Common.EnumsDefine;
using WELRITO.Link.Models;
using DBService.DBData;
using DBService.DBData.LinkRelationOnly;

namespace WELRITO.Link.Services
{
    /// <summary>
    /// 前置过滤管线
    /// </summary>
    internal class DbLinkRelationMainFilterPipeLine : FilterPipelineAbs
    {
        /// <summary>
        /// Builds one parameter child per initiative param, in input order. For Quote relations
        /// each child's condition logic is forced to Or. Each child is bound to this instance's
        /// ShouldLogMatchReport method, so the child reads the relation type when it matches.
        /// </summary>
        public DbLinkRelationMainFilterPipeLine(LinkRelationType relationType, LogicType logic, ICollection<DbLinkInitiativeParam> initiativeParams)
        {
            // An empty collection is rejected here as well as a null one.
            if (initiativeParams == null || initiativeParams.Count == 0) throw new ArgumentNullException("关联关系中缺少主动参数 initiativeParams");
            this._logic = logic;
            this._relationType = relationType;
            this._childs = initiativeParams.Select(a => new DbLinkInitiativeParamFilterPipeline(a.InitiativeParam,
                                    TryAdjustInitiativeParamLogicType(this._relationType, (LogicType)a.ConditionsLogicType), a.Conditions)
                                    { ShouldLogMatchReport = ShouldLogMatchReport }).ToList();
        }
      
        /// <summary>
        /// 是否匹配
        /// </summary>
        /// <returns></returns>
        public override bool IsMatch(LinkRelationCriteria criteria, ref FilterPipelineExcutingReport report)
        {
            // If the schema check fails, false is returned and the report is left untouched.
            if (!this.InternalMatch(criteria)) return false;
            report.IsRelationInitiativeParamSchemaMatched = true;

            // And returns false at the first failing child, and Or returns true at the first
            // passing one. For example, Or with results [false, true] sets ret to false and then
            // returns true at the second child. For any other logic value, every child runs and
            // the result is true only if all of them pass.
            bool ret = true;
            foreach (var child in _childs)
            {
                bool flag = child.IsMatch(criteria, ref report);

                if (!flag && _logic == LogicType.And)
                    return false;
                else if (flag && _logic == LogicType.Or)
                    return true;

                ret &= flag;
            }
            return ret;
        }

        /// <summary>
        /// 是否满足主动参数的条件
        /// </summary>
        /// <returns></returns>
        private bool InternalMatch(LinkRelationCriteria criteria)
        {
            // Passes only when the criteria's AllParams contain every relation parameter id and at
            // least one of those ids is also in Params. Example: relation {1,2}, AllParams {1,2,3}
            // and Params {3} gives an intersect count of 2, which equals 2, but no overlap with
            // {3}, so the result is false. With Params {2} the result is true. Intersect yields
            // distinct ids, so repeated ids in AllParams do not inflate the count.
            List<int> relationInitiativeParam = _childs.Select(a => a.ParamId).ToList();
            List<int> currentInitiativeParam = criteria.AllParams.Select(a => a.ParamId).ToList();
            List<int> minTargets = criteria.Params.Select(a => a.ParamId).ToList();
            return currentInitiativeParam.Intersect(relationInitiativeParam).Count() == relationInitiativeParam.Count && 
                   relationInitiativeParam.Any(a => minTargets.Contains(a));
        }

        /// <summary>
        /// Under Quote, one matching condition is enough for each parameter, whatever the stored
        /// logic says.
        /// </summary>
        private static LogicType TryAdjustInitiativeParamLogicType(LinkRelationType relationType, LogicType source)
        {
            if (relationType == LinkRelationType.Quote) return LogicType.Or;
            return source;
        }

        /// <summary>
        /// _logic controls how parameter children combine, and _relationType drives both the Or
        /// override and match reporting.
        /// </summary>
        private LogicType _logic;
        private List<DbLinkInitiativeParamFilterPipeline> _childs;
        private LinkRelationType _relationType;

        /// <summary>
        /// Reads _relationType at call time. The children call this through their delegate.
        /// </summary>
        private bool ShouldLogMatchReport()
        {
            // 引用关系，要捕捉被匹配的双折子等级参数索引
            if (this._relationType == LinkRelationType.Quote) return true;
            return false;
        }

        /// <summary>
        /// 主动参数处理管线
        /// </summary>
        class DbLinkInitiativeParamFilterPipeline : FilterPipelineAbs
        {
            /// <summary>
            /// The one stored ConditionSelfLogicType is cast twice: to ValueLogicType as the
            /// comparison operator for Point links, and to IsOrNotLogic for OnOff links.
            /// </summary>
            public DbLinkInitiativeParamFilterPipeline(DBParam param, LogicType logic, ICollection<DbLinkInitiativeCondition> conditions)
            {
                if (conditions == null || conditions.Count == 0) throw new ArgumentNullException("主动参数缺少条件 Conditions");
                this.ParamId = param.ParamId;
                this._logic = logic;
                this._childs = conditions.Select(a => new DbLinkInitiativeConditionFilterPipeline(param,
                                (ValueLogicType)a.ConditionSelfLogicType, a.Condition, (IsOrNotLogic)a.ConditionSelfLogicType, (LinkType)a.LinkType, a.ConditionIndex)).ToList();
            }
            /// <summary>
            /// The outer InternalMatch compares this id against the criteria's parameter ids.
            /// </summary>
            public int ParamId { get; private set; }

            public override bool IsMatch(LinkRelationCriteria criteria, ref FilterPipelineExcutingReport report)
            {
                bool ret = true;
                foreach (var child in _childs)
                {
                    // The match index is logged before the short-circuit return, so under Or
                    // (always the case for Quote) the report holds the first matching condition's
                    // index. A parameter evaluated later overwrites an index written by an earlier
                    // one.
                    bool flag = child.IsMatch(criteria, ref report);

                    // 捕捉被匹配的条件索引（双折子等级参数） 
                    if (flag && this.ShouldLogMatchReport != null && this.ShouldLogMatchReport())
                        LogMatchReport(ref report, child.ConditionIndex);

                    if (!flag && _logic == LogicType.And)
                        return false;
                    else if (flag && _logic == LogicType.Or)
                        return true;

                    ret &= flag;
                }
                return ret;
            }
            /// <summary>
            /// 是否捕捉被匹配的条件索引（双折子等级参数）
            /// </summary>
            public System.Func<bool> ShouldLogMatchReport;

            /// <summary>
            /// Only overwrites the index; nothing here resets it between matches.
            /// </summary>
            private static void LogMatchReport(ref FilterPipelineExcutingReport report, int matchedIndex)
            {
                report.InitiativeParamMacthedIndex = matchedIndex;
            }

            private LogicType _logic;
            private List<DbLinkInitiativeConditionFilterPipeline> _childs;
        }

        /// <summary>
        /// 条件处理管线
        /// </summary>
        class DbLinkInitiativeConditionFilterPipeline : FilterPipelineAbs
        {
            public int ConditionIndex { get { return this._conditionIndex; } }

            /// <summary>
            /// The parameter's data unit type is captured here and decides how the condition text
            /// is parsed at match time.
            /// </summary>
            public DbLinkInitiativeConditionFilterPipeline(DBParam param, ValueLogicType valueLogicType, string condition, IsOrNotLogic conditionLogic, LinkType linkType, int conditionIndex)
            {
                this._condition = condition;
                this._conditionLogic = conditionLogic;
                this._linkType = linkType;
                this._paramId = param.ParamId;
                this._paramDataUnitType = (DataUnitType)param.DataUnitType;
                this._valueLogicType = valueLogicType;
                this._conditionIndex = conditionIndex;
            }

            public override bool IsMatch(LinkRelationCriteria criteria, ref FilterPipelineExcutingReport report)
            {
                // The parent's schema check already confirmed that this id is in AllParams, so the
                // lookup finds the first parameter with it.
                ParamBase currentParam = criteria.AllParams.Where(a => a.ParamId == this._paramId).First();

                // Point links parse the condition text into the parameter's type and compare it
                // with the current value using the stored operator.
                if (this._linkType == LinkType.Point)
                {
                    CommonObject sourcePoint = currentParam.CurrentObject;
                    CommonObject targetPoint = ToCommonObject(_condition, _paramDataUnitType);
                    return CompareToPointValue<CommonObject>(sourcePoint, targetPoint, _valueLogicType);
                }
                else if (this._linkType == LinkType.OnOff)
                {
                    // Both sides go through ParseToBool. For example, a value of "1" with a
                    // condition of "true" compares true against true.
                    bool sourceOnOff = ParseToBool(currentParam.Value);
                    bool targetOnOff = ParseToBool(_condition);
                    return CompareToOnOffValue(sourceOnOff, targetOnOff, this._conditionLogic);
                }
                else if (this._linkType == LinkType.Range)
                {
                    // The condition text is parsed two ways, as a set of discrete values and as
                    // increasing ranges. A hit in either one is a match. The discrete check uses
                    // the raw Value string, while the range check uses CurrentObject.
                    bool isDouble = false;
                    CollectionRange detailCollectionRange = null;
                    RangeParser.ParseCollectionRange(this._condition, this._paramDataUnitType, ref detailCollectionRange);
                    IncreaseRangeDatas increaseRanges = null;
                    RangeParser.ParseIncreaseRange(this._condition, this._paramDataUnitType, ref increaseRanges, ref isDouble);
                    if (detailCollectionRange != null && detailCollectionRange.Values.Count > 0 && detailCollectionRange.ContainsRamValue(currentParam.Value))
                    {
                        return true;
                    }
                    if (increaseRanges != null && increaseRanges.Count > 0)
                    {
                        foreach (IncreaseRangeBase item in increaseRanges.GetRamRanges())
                        {
                            if (item != null && item.IsInRange(currentParam.CurrentObject)) return true;
                        }
                    }
                    return false;
                }
                return false;
            }

            /// <summary>
            /// Relies on CommonObject's comparison operators. An operator not listed in the switch
            /// is logged and treated as Equal.
            /// </summary>
            private static bool CompareToPointValue<T>(T source, T target, ValueLogicType op) where T : CommonObject
            {
                switch (op)
                {
                    case ValueLogicType.Equal:
                        return source == target;
                    case ValueLogicType.GreaterThanOrEqual:
                        return source >= target;
                    case ValueLogicType.GreaterThan:
                        return source > target;
                    case ValueLogicType.LessThanOrEqual:
                        return source <= target;
                    case ValueLogicType.LessThan:
                        return source < target;
                    case ValueLogicType.NotEqual:
                        return source != target;
                    default:
                        {
                            DotNet.Log4Net.LogBuilder.Logger.Error(string.Format("can't analysize the conditon logicType：{0}", op));
                            return source == target;
                        }
                }
            }

            /// <summary>
            /// Reads target as "min-max" or "min max". "10-20" gives a min of 10 and a max of 20,
            /// and a single "15" sets min and max to 15, which amounts to equality. Conversion
            /// failures return false.
            /// </summary>
            private static bool CompareToRangeValue(string source, string target, DataUnitType targetDataUnitType, IsOrNotLogic op)
            {
                // 字符类型的折子等级参数不支持区间比较
                if (new DataUnitType[] { DataUnitType.CodeString, DataUnitType.String }.Contains(targetDataUnitType)) return false;

                string[] targets = target.Split(new char[] { '-', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (targets == null || targets.Length == 0) return false;

                CommonObject sourcePoint = ToCommonObject(source, targetDataUnitType);
                CommonObject minPoint = ToCommonObject(targets[0], targetDataUnitType);

                CommonObject maxPoint = minPoint;
                if (targets.Length >= 2)
                {
                    maxPoint = ToCommonObject(targets[1], targetDataUnitType);
                }
                if (minPoint == null || maxPoint == null || sourcePoint == null) return false;

                return sourcePoint >= minPoint && sourcePoint <= maxPoint;
            }

            /// <summary>
            /// Double text that fails to parse yields null. String types are wrapped as they stand,
            /// and every other type is handed to CreateIntObejct along with its type.
            /// </summary>
            private static CommonObject ToCommonObject(string point, DataUnitType targetDataUnitType)
            {
                CommonObject ret = null;
                if (targetDataUnitType == DataUnitType.Double)
                {
                    double value = 0.0;
                    if (!double.TryParse(point, out value)) return null;
                    ret = CommonObject.CreateDoubleObject(value);
                }
                else if (targetDataUnitType == DataUnitType.CodeString || targetDataUnitType == DataUnitType.String)
                {
                    ret = CommonObject.CreateStringObject(point);
                }
                else
                {
                    ret = CommonObject.CreateIntObejct(targetDataUnitType, point);
                }
                return ret;
            }

            private static void ExtractRanges(string rangeDesc, DataUnitType rangeDataUnitType, out Dictionary<string, object> pointsUiAndRam, out IncreaseRangeDatas increaseRanges, out bool isDouble)
            {
                pointsUiAndRam =  new Dictionary<string, object>();
                isDouble = false;
                increaseRanges = new IncreaseRangeDatas();
            }

            /// <summary>
            /// Is means the two must be equal. Any other value means they must differ.
            /// </summary>
            private static bool CompareToOnOffValue(bool source, bool target, IsOrNotLogic op)
            {
                if (op == IsOrNotLogic.Is) return (source == target);
                return !(source == target);
            }

            /// <summary>
            /// Accepts "true" or "false" in any case, then the integers 0 and 1. Anything else,
            /// including "5" or null, gives false. For example, "True" and "1" both give true.
            /// </summary>
            private static bool ParseToBool(string value)
            {
                bool result = false;
                if (!bool.TryParse(value, out result))
                {
                    int num = 0;
                    if (int.TryParse(value, out num))
                    {
                        if (new int[] { 0, 1 }.Contains(num))
                        {
                            result = Convert.ToBoolean(num);
                        }
                        else return false;
                    }
                    else return false;
                }
                return result;
            }

            private int _conditionIndex;
            /// <summary>
            /// Raw condition text whose meaning depends on _linkType: a single point, a boolean, or
            /// a range description.
            /// </summary>
            private string _condition;
            private IsOrNotLogic _conditionLogic;
            private ValueLogicType _valueLogicType;
            private LinkType _linkType;
            private int _paramId;
            private DataUnitType _paramDataUnitType;
        }
    }



    /// <summary>
    /// 机型过滤管线
    /// </summary>
    internal class ModelNumberFilterPipeline : FilterPipelineAbs
    {
        /// <summary>
        /// Keeps the caller's collection reference rather than copying it.
        /// </summary>
        public ModelNumberFilterPipeline(ICollection<string> modelNumbers, LinkModelNumberIncludeType logic)
        {
            this._modelNumbers = modelNumbers;
            this._logic = logic;
        }
        /// <summary>
        /// All matches every model. In needs a non-null list that contains the model. NotIn passes
        /// when the list is null or lacks the model, so NotIn with a null list returns true.
        /// </summary>
        public override bool IsMatch(LinkRelationCriteria criteria, ref FilterPipelineExcutingReport report)
        {
            if (this._logic == LinkModelNumberIncludeType.All) return true;
            else if (_modelNumbers != null && this._logic == LinkModelNumberIncludeType.In)
            {
                return this._modelNumbers.Contains(criteria.ModelNumber);
            }
            else if (this._logic == LinkModelNumberIncludeType.NotIn)
            {
                if (_modelNumbers == null || !this._modelNumbers.Contains(criteria.ModelNumber))
                    return true;
                return false;
            }
            // Reached by In with a null list, and by any unhandled include type.
            return false;

        }

        ICollection<string> _modelNumbers;
        LinkModelNumberIncludeType _logic;
    }
}
