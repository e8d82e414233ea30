/*
 * One result of a passive parameter in a link relation: the kind of cell it sets (LinkResultType),
 * the result value, a LinkResultCn text, its own logic type and its position. Copy and the copy
 * constructor duplicate all seven properties, while LogEqual compares only four content
 * properties. DbLinkPassivityParam owns a list of these and sets their PassivityId to its own id.
 */
using DBService.Common;

namespace DBService.DBData.LinkRelationOnly
{
    public class DbLinkPassivityResult : XmlStudioPropertyChanged
    {
        #region 字段
        private int _passivityId;
        private int _linkPassivityResultId;
        private int _linkResultType;
        private string _linkResult;
        private string _linkResultCn;
        private int _resultIndex;
        private int _resultSelfLogicType;
        #endregion

        #region 属性

        public int LinkPassivityResultId
        {
            get { return _linkPassivityResultId; }
            set
            {
                _linkPassivityResultId = value;
                RaisePropertyChanged("LinkPassivityResultId");
            }
        }


        public int PassivityId
        {
            get { return _passivityId; }
            set
            {
                _passivityId = value;
                RaisePropertyChanged("PassivityId");
            }
        }

        public int LinkResultType
        {
            get { return _linkResultType; }
            set
            {
                _linkResultType = value;
                RaisePropertyChanged("LinkResultType");
            }
        }

        public string LinkResult
        {
            get { return _linkResult; }
            set
            {
                _linkResult = value;
                RaisePropertyChanged("LinkResult");
            }
        }

        public string LinkResultCn
        {
            get { return _linkResultCn; }
            set
            {
                _linkResultCn = value;
                RaisePropertyChanged("LinkResultCn");
            }
        }

        public int ResultSelfLogicType
        {
            get { return _resultSelfLogicType; }
            set
            {
                _resultSelfLogicType = value;
                RaisePropertyChanged("ResultSelfLogicType");
            }
        }

        public int ResultIndex
        {
            get
            {
                return _resultIndex;
            }
            set
            {
                _resultIndex = value;
                RaisePropertyChanged("ResultIndex");
            }
        }

        #endregion

        #region 构造函数

        public DbLinkPassivityResult()
        {

        }

        /// <summary>
        /// A null source leaves every property at its default because Copy returns at once.
        /// </summary>
        public DbLinkPassivityResult(DbLinkPassivityResult source)
        {
            Copy(source);
        }

        /// <summary>
        /// 拷贝
        /// </summary>
        /// <param name="sourcePassivityResult"></param>
        public void Copy(DbLinkPassivityResult sourcePassivityResult)
        {
            // Copying from null is a no-op, so the target keeps whatever it held before.
            if (sourcePassivityResult == null) return;
            LinkPassivityResultId = sourcePassivityResult.LinkPassivityResultId;
            PassivityId = sourcePassivityResult.PassivityId;
            LinkResultType = sourcePassivityResult.LinkResultType;
            ResultIndex = sourcePassivityResult.ResultIndex;
            ResultSelfLogicType = sourcePassivityResult.ResultSelfLogicType;
            LinkResult = sourcePassivityResult.LinkResult;
            LinkResultCn = sourcePassivityResult.LinkResultCn;
        }
        #endregion

        /// <summary>
        /// True when LinkResult, ResultIndex, LinkResultType and ResultSelfLogicType match; both
        /// ids and LinkResultCn are ignored, so two results differing only in LinkResultCn count as
        /// equal. A null source gives false.
        /// </summary>
        public bool LogEqual(DbLinkPassivityResult source)
        {
            if (source == null) return false;
            // The string comparison is ordinal and case-sensitive, and two null results compare
            // equal.
            if (this.LinkResult != source.LinkResult) return false;
            if (this.ResultIndex != source.ResultIndex) return false;
            if (this.LinkResultType != source.LinkResultType) return false;
            if (this.ResultSelfLogicType != source.ResultSelfLogicType) return false;
            return true;
        }

    }
}
