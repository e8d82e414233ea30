/*
 * Holds one link result for a passivity entry as bindable properties, each of which raises a
 * change notification through the base class whenever it is set. Copy duplicates every property,
 * and the copy constructor reuses it. Check validates the result in up to three stages that stop
 * at the first failure. LogEqual compares instances for logging using only a subset of the fields.
 */
using DBService.Common;
using DBService.Services.ParamLinkCheckServices;

namespace DBService.DBData.LinkRelationOnly
{
    public class DbLinkPassivityResult : XmlStudioPropertyChanged
    {
        private string _linkResult = default(string);
        private string _linkResultCn = default(string);
        private int _resultIndex = 0;
        private int _resultSelfLogicType = default(int);
        private int _passivityId = 0;
        private int _linkPassivityResultId = 0;
        /// <summary>
        /// Check reads this field directly, both to choose the checkers and to decide whether the
        /// range overlap stage runs.
        /// </summary>
        private int _linkResultType = default(int);

        public DbLinkPassivityResult()
        { }

        /// <summary>
        /// Passing null leaves every property at its default value, because Copy returns without
        /// assigning anything.
        /// </summary>
        public DbLinkPassivityResult(DbLinkPassivityResult source)
        {
            Copy(source);
        }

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

        /// <summary>
        /// LinkResultCn是LinkResult的一套中文索引的引用
        /// </summary>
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
            get { return _resultIndex; }
            set
            {
                _resultIndex = value;
                RaisePropertyChanged("ResultIndex");
            }
        }

        /// <summary>复制PassivityResult</summary>
        public void Copy(DbLinkPassivityResult sourcePassivityResult)
        {
            // A null source is a silent no-op rather than an error, so this instance keeps its
            // current values.
            if (sourcePassivityResult == null)
            { 
                return;
            }

            // Each assignment goes through a property setter, so a full copy raises seven change
            // notifications, one per property, in this order.
            LinkPassivityResultId = sourcePassivityResult.LinkPassivityResultId;
            PassivityId = sourcePassivityResult.PassivityId;
            LinkResultType = sourcePassivityResult.LinkResultType;
            ResultIndex = sourcePassivityResult.ResultIndex;
            ResultSelfLogicType = sourcePassivityResult.ResultSelfLogicType;
            LinkResult = sourcePassivityResult.LinkResult;
            LinkResultCn = sourcePassivityResult.LinkResultCn;
        }

        /// <summary>
        /// 完全检查参数合法性
        /// </summary>
        public CheckPropertyResult Check(DBParam dbParam)
        {
            // The factory picks a checker from the parameter, the raw LinkResult text and the
            // result type. A null checker means no check applies, and the result counts as
            // succeeded without the overlap or deep stages running.
            IParamPropertyCheck checker = CheckCreatorFactory.CreatChecker(dbParam, LinkResult, typeof(DbLinkPassivityResult), _linkResultType);
            if (checker == null)
            { return CheckPropertyResult.Succeed; }

            //先进行名称属性的诸如是否重复，是否含有非法字符的基本验证
            CheckPropertyResult result = checker.Check();
            // The first basic failure is returned unchanged, so the later stages only see text
            // that passed basic validation.
            if (result != CheckPropertyResult.Succeed)
            {
                return result;
            }

            //当类型为2的时候，还需要检查是否具有范围重叠
            if (_linkResultType == 2)
            {
                // Overlap is judged from the LinkResult string alone, and dbParam plays no part in
                // this stage.
                bool hasOverlap = ParamSelfCheckHelper.IsRangeOverlap(LinkResult);
                if (hasOverlap)
                {
                    return CheckPropertyResult.RangeHasOverlap;
                }
            }

            //列表完备检查
            IParamPropertyCheck deepChecker = CheckCreatorFactory.CreateDeepChecker(dbParam, LinkResult, typeof(DbLinkPassivityResult), _linkResultType);
            // This stage runs last, so a list completeness failure is reported only when the basic
            // stage passed and, for type 2, the overlap stage passed as well.
            CheckPropertyResult result1 = deepChecker.Check();
            if (result1 != CheckPropertyResult.Succeed)
            {
                return result1;
            }
            
            return CheckPropertyResult.Succeed;
        }
        #region 日志系统

        /// <summary>
        /// 比较两个DbLinkPassivityResult是否相等，及所有属性都要相等
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public bool LogEqual(DbLinkPassivityResult source)
        {
            if (source == null)
            { return false; }
            // Only LinkResult, ResultIndex, LinkResultType and ResultSelfLogicType are compared.
            // LinkPassivityResultId, PassivityId and LinkResultCn are ignored, so two results with
            // different IDs but equal values count as equal, and a null source never does.
            if (LinkResult != source.LinkResult)
            { return false; }
            if (ResultIndex != source.ResultIndex)
            { return false; }
            if (LinkResultType != source.LinkResultType)
            { return false; }
            if (ResultSelfLogicType != source.ResultSelfLogicType)
            { return false; }
            return true;
        }
        #endregion
    }
}
