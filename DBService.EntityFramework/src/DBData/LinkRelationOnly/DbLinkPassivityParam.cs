/*
 * Models one dependent parameter of a link rule: its ids, the DBParam it affects, its position,
 * and a list of results joined by one logic type. Setters raise change notifications by name. A
 * caller fills the results, sets LinkPassivityParamId and then calls
 * SetLinkPropertyLinkPassivityId, which ties each result back to this parameter. GetCombineResult
 * renders the results as text. CheckValid dispatches on relation type to per-result checks, with
 * union rules requiring data unit type 10 and unique result strings. CheckRangeAndDefaultValid
 * hands the results to ParamSelfCheckHelper.
 */
using System.Collections.Generic;
using System.Linq;
using DBService.Common;
using DBService.Services.ParamLinkCheckServices;

namespace DBService.DBData.LinkRelationOnly
{
    /// <summary>
    /// A dependent parameter of a link rule, with results joined by LinkResultsLogicType.
    /// </summary>
    public class DbLinkPassivityParam : XmlStudioPropertyChanged
    {
        private int _linkMainId;
        private int _linkPassivityParamId;
        private int _paramIndex;
        private DBParam _passivityParam;
        private int _linkResultsLogicType;
        private List<DbLinkPassivityResult> _linkResults;
        /// <summary>
        /// Starts with an empty result list and a new DBParam, so the checks and GetCombineResult
        /// work on a fresh instance.
        /// </summary>
        public DbLinkPassivityParam()
        {
            _linkResults = new List<DbLinkPassivityResult>();
            PassivityParam = new DBParam();

        }

        /// <summary>
        /// Copies through Copy, which has no null check, so a null source throws
        /// NullReferenceException at its first property read.
        /// </summary>
        public DbLinkPassivityParam(DbLinkPassivityParam source)
        {
            Copy(source);
        }

        public int LinkPassivityParamId
        {
            get { return _linkPassivityParamId; }
            set
            {
                _linkPassivityParamId = value;
                RaisePropertyChanged("LinkPassivityParamId");
            }
        }

        public int LinkMainId
        {
            get { return _linkMainId; }
            set
            {
                _linkMainId = value;
                RaisePropertyChanged("LinkMainId");
            }
        }

        public DBParam PassivityParam
        {
            get { return _passivityParam; }
            set
            {
                _passivityParam = value;
                RaisePropertyChanged("PassivityParam");
            }
        }

        public int LinkResultsLogicType
        {
            get { return _linkResultsLogicType; }
            set
            {
                _linkResultsLogicType = value;
                RaisePropertyChanged("LinkResultsLogicType");
            }
        }

        public int ParamIndex
        {
            get { return _paramIndex; }
            set
            {
                _paramIndex = value;
                RaisePropertyChanged("ParamIndex");
            }
        }

        public List<DbLinkPassivityResult> LinkResults
        {
            get { return _linkResults; }
            set
            {
                _linkResults = value;
                RaisePropertyChanged("LinkResults");
            }
        }

        /// <summary>
        /// Each property is assigned through its notifying setter, raising one change event per
        /// property. The source's LinkResults must not be null.
        /// </summary>
        public void Copy(DbLinkPassivityParam sourceLinkPassivityParam)
        {
            LinkPassivityParamId = sourceLinkPassivityParam.LinkPassivityParamId;
            LinkMainId = sourceLinkPassivityParam.LinkMainId;
            // The result list is a new list of copies of the source's results.
            PassivityParam = new DBParam(sourceLinkPassivityParam.PassivityParam);
            LinkResultsLogicType = sourceLinkPassivityParam.LinkResultsLogicType;
            ParamIndex = sourceLinkPassivityParam.ParamIndex;
            LinkResults = sourceLinkPassivityParam.LinkResults.Select(x => new DbLinkPassivityResult(x)).ToList();
        }

        /// <summary>
        /// Call this after LinkPassivityParamId is set, so each result points to this parameter.
        /// </summary>
        public void SetLinkPropertyLinkPassivityId()
        {
            // Overwrites the PassivityId of every result in the current list. Results added later
            // keep their own id until this runs again.
            foreach (DbLinkPassivityResult dbLinkPassivityResult in LinkResults)
            {
                dbLinkPassivityResult.PassivityId = LinkPassivityParamId;
            }
        }

        /// <summary>
        ///  重新组合结果字符串
        /// </summary>
        public string GetCombineResult()
        {
            // Example: a SetValue result 1 and a SetVisible result 0 with logic display name L
            // give (值：1)L(可视性：0). An empty list gives an empty string.
            string combineResult = string.Empty;
            string logicType = EnumDatas.GetEnumDisplayName(LinkResultsLogicType, typeof (EnumsDefine.LogicType));
            List<DbLinkPassivityResult> results = LinkResults;
            for (int i = 0; i < results.Count; i++)
            {
                // A result type outside the four cases adds no text, but the separator after it is
                // still added.
                switch (results[i].LinkResultType)
                {
                    case (int) EnumsDefine.LinkResultType.SetValue:
                        combineResult += string.Format("(值：{0})", results[i].LinkResult);
                        break;
                    case (int) EnumsDefine.LinkResultType.SetRange:
                        combineResult += string.Format("(范围：{0})", results[i].LinkResult);
                        break;
                    case (int) EnumsDefine.LinkResultType.SetVisible:
                        combineResult += string.Format("(可视性：{0})", results[i].LinkResult);
                        break;
                    case (int) EnumsDefine.LinkResultType.SetEnable:
                        combineResult += string.Format("(可用：{0})", results[i].LinkResult);
                        break;
                }
                // The separator goes only between results, never after the last one.
                if (i != results.Count - 1)
                {
                    combineResult += logicType;
                }
            }
            return combineResult;
        }

        public CheckPropertyResult CheckValid(int linkRelationType)
        {
            // Validates against this object's own PassivityParam.
            return CheckValid(PassivityParam, linkRelationType);
        }

        public CheckPropertyResult CheckValid(DBParam cacheParam, int linkRelationType)
        {
            // Relation types other than Normal and IniUnion return Succeed without any check.
            switch (linkRelationType)
            {
                case (int) EnumsDefine.LinkRelationType.Normal:
                    return CheckNormalLinkValid(cacheParam);
                case (int) EnumsDefine.LinkRelationType.IniUnion:
                    return CheckUnionLinkValid(cacheParam);
                default:
                    return CheckPropertyResult.Succeed;
            }
        }

        /// <summary>
        /// A normal rule needs at least one result, and the first failing result sets the outcome.
        /// </summary>
        private CheckPropertyResult CheckNormalLinkValid(DBParam cacheParam)
        {
            if (!LinkResults.Any())
                return CheckPropertyResult.NoResult;

            foreach (var linkResult in LinkResults)
            {
                CheckPropertyResult checkResult = linkResult.Check(cacheParam);
                if (checkResult != CheckPropertyResult.Succeed)
                    return checkResult;
            }
            return CheckPropertyResult.Succeed;
        }

        private CheckPropertyResult CheckUnionLinkValid(DBParam cacheParam)
        {
            // For union relations the dependent parameter must be type 10. Results are checked
            // only after this.
            if (PassivityParam.DataUnitType != 10)
                return CheckPropertyResult.UnionPassParamNotUnion;

            // An empty list is reported as NotSetUnion rather than NoResult, and only once the
            // type-10 test has passed.
            if (!LinkResults.Any())
                return CheckPropertyResult.NotSetUnion;

            // Duplicate result strings give UnionPassOverlap once the results before them pass
            // their own checks.
            foreach (var linkResult in LinkResults.ToList())
            {
                var checkResult = linkResult.Check(cacheParam);
                if (checkResult != CheckPropertyResult.Succeed)
                    return checkResult;
                // The count includes the result itself and compares LinkResult strings by
                // equality. For results 3, 3, the first 3 passes its own check, then the count of
                // 2 returns UnionPassOverlap.
                int count =
                    LinkResults.Count(x => x.LinkResult == linkResult.LinkResult);
                if (count > 1)
                {
                    return CheckPropertyResult.UnionPassOverlap;
                }
            }

            return CheckPropertyResult.Succeed;
        }

        /// <summary>
        /// Checks the results' ranges against the parameter's default values.
        /// </summary>
        public CheckRangeAndDefaultResultType CheckRangeAndDefaultValid()
        {
            // The outcome comes entirely from ParamSelfCheckHelper, and this object passes only
            // its current result list.
            return ParamSelfCheckHelper.CheckRangeAndDefaultValid(LinkResults); 
        }
    }
}
