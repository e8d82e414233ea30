/*
 * Represents one passive parameter of a link relation with its results and the logic type that
 * joins them, the result-side counterpart of DbLinkInitiativeParam. Copy rebuilds the parameter
 * through DBParam's copying constructor and builds a fresh list of copied results.
 * SetLinkPropertyLinkPassivityId writes this object's id into every result, and GetCombineResult
 * renders all results as one string joined by the logic type's display name.
 */
using System.Collections.Generic;
using System.Linq;
using DBService.Common;
using static DBService.Common.EnumsDefine;

namespace DBService.DBData.LinkRelationOnly
{
    public class DbLinkPassivityParam : XmlStudioPropertyChanged
    {
        #region 字段
        private int _linkMainId;
        private int _linkPassivityParamId;
        private int _paramIndex;
        private DBParam _passivityParam;
        private int _linkResultsLogicType;
        private List<DbLinkPassivityResult> _linkResults;
        #endregion

        #region 属性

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
            get
            {
                return _paramIndex;
            }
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

        #endregion

        #region 构造函数

        /// <summary>
        /// Only this constructor creates the result list and the DBParam, so a default instance has
        /// zero results rather than null.
        /// </summary>
        public DbLinkPassivityParam()
        {
            _linkResults = new List<DbLinkPassivityResult>();
            PassivityParam = new DBParam();
        }

        /// <summary>
        /// Does not run the parameterless constructor; since Copy has no null check, a null source
        /// throws instead of leaving defaults.
        /// </summary>
        public DbLinkPassivityParam(DbLinkPassivityParam source)
        {
            Copy(source);
        }

        /// <summary>
        /// 拷贝
        /// </summary>
        /// <param name="sourceLinkPassivityParam"></param>
        public void Copy(DbLinkPassivityParam sourceLinkPassivityParam)
        {
            LinkPassivityParamId = sourceLinkPassivityParam.LinkPassivityParamId;
            LinkMainId = sourceLinkPassivityParam.LinkMainId;
            // PassivityParam is rebuilt rather than shared; the result list copied below must not
            // be null, since Select throws on a null source.
            PassivityParam = new DBParam(sourceLinkPassivityParam.PassivityParam);
            LinkResultsLogicType = sourceLinkPassivityParam.LinkResultsLogicType;
            ParamIndex = sourceLinkPassivityParam.ParamIndex;
            // Each result is copied too, so editing a result here leaves the source unchanged.
            LinkResults = sourceLinkPassivityParam.LinkResults.Select(x => new DbLinkPassivityResult(x)).ToList();
        }
        #endregion
        /// <summary>
        /// 将关联关系Property
        /// </summary>
        public void SetLinkPropertyLinkPassivityId()
        {
            // Writes LinkPassivityParamId into each result's PassivityId, so call it once that id
            // holds its final value; results added afterwards stay unlinked until it runs again.
            foreach (var dbLinkPassivityResult in LinkResults)
            {
                dbLinkPassivityResult.PassivityId = this.LinkPassivityParamId;
            }
        }


        /// <summary>
        /// 将和谐合并
        /// </summary>
        /// <returns></returns>
        public string GetCombineResult()
        {
            var result = string.Empty;
            var logicOperator = EnumDatas.GetEnumDisplayName(LinkResultsLogicType, typeof (LogicType));
            for (var i = 0; i < LinkResults.Count; i++)
            {
                // Result types outside the four handled cells add no text, but the separator after
                // them is still appended; only LinkResult is shown, never LinkResultCn.
                switch (LinkResults[i].LinkResultType)
                {
                    case (int) TableCellType.DefaultValueCell:
                        result += string.Format("(值：{0})", LinkResults[i].LinkResult);
                        break;
                    case (int) TableCellType.RangeValueCell:
                        result += string.Format("(范围：{0})", LinkResults[i].LinkResult);
                        break;
                    case (int) TableCellType.VisibleCell:
                        result += string.Format("(可视性：{0})", LinkResults[i].LinkResult);
                        break;
                    case (int) TableCellType.UsefulCell:
                        result += string.Format("(可用：{0})", LinkResults[i].LinkResult);
                        break;
                }
                // For a default-value result of 5 and a visibility result of 1 with a separator
                // shown as X, the output is (值：5)X(可视性：1); no results gives the empty string.
                if (i != LinkResults.Count - 1)
                {
                    result += logicOperator;
                }
            }
            return result;
        }
    }
}
