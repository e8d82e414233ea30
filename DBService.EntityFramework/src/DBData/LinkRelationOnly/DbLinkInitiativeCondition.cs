/*
 * Holds one linked condition on an initiative parameter: its ids, its link type, the condition
 * text, its own and/or logic and its position among sibling conditions. Every property setter
 * stores the value and then raises a change notification through the base class. Copy moves fields
 * through those setters, so copying raises notifications too. Check validates the condition text
 * against a DBParam in two stages through CheckCreatorFactory. LogEqual compares content but not
 * identity.
 */
using DBService.Common;
using DBService.Services.ParamLinkCheckServices;

namespace DBService.DBData.LinkRelationOnly
{
    public class DbLinkInitiativeCondition : XmlStudioPropertyChanged
    {
        private string _condition;
        private int _conditionIndex;
        private int _conditionSelfLogicType;
        private int _initiativeId;
        private int _linkInitiativeConditionId;
        private int _linkType;

        /// <summary>
        ///     构造函数
        /// </summary>
        public DbLinkInitiativeCondition()
        {
        }

        /// <summary>
        /// Copy constructor; a null source leaves every field at its default, because Copy returns
        /// early.
        /// </summary>
        public DbLinkInitiativeCondition(DbLinkInitiativeCondition source)
        {
            Copy(source);
        }

        /// <summary>
        ///     主键
        /// </summary>
        public int LinkInitiativeConditionId
        {
            get { return _linkInitiativeConditionId; }
            set
            {
                _linkInitiativeConditionId = value;
                RaisePropertyChanged("LinkInitiativeConditionId");
            }
        }

        /// <summary>
        ///     主动参数Id
        /// </summary>
        public int InitiativeId
        {
            get { return _initiativeId; }
            set
            {
                _initiativeId = value;
                RaisePropertyChanged("InitiativeId");
            }
        }

        /// <summary>
        ///     0 范围、1 值
        /// </summary>
        public int LinkType
        {
            get { return _linkType; }
            set
            {
                _linkType = value;
                RaisePropertyChanged("LinkType");
            }
        }

        /// <summary>
        ///     条件、范围
        /// </summary>
        public string Condition
        {
            get { return _condition; }
            set
            {
                _condition = value;
                RaisePropertyChanged("Condition");
            }
        }

        /// <summary>
        ///     关系自身与或逻辑
        /// </summary>
        public int ConditionSelfLogicType
        {
            get { return _conditionSelfLogicType; }
            set
            {
                _conditionSelfLogicType = value;
                RaisePropertyChanged("ConditionSelfLogic");
            }
        }

        /// <summary>
        ///     条件顺序
        /// </summary>
        public int ConditionIndex
        {
            get { return _conditionIndex; }
            set
            {
                _conditionIndex = value;
                RaisePropertyChanged("ConditionIndex");
            }
        }

        /// <summary>
        ///     拷贝
        /// </summary>
        /// <param name="sourceInitiativeCondition">源记录</param>
        public void Copy(DbLinkInitiativeCondition sourceInitiativeCondition)
        {
            // A null source is ignored, so this instance keeps its current values.
            if (sourceInitiativeCondition == null) return;
            // Each assignment goes through the property setter, so six change notifications are
            // raised, one per field, in this order.
            LinkInitiativeConditionId = sourceInitiativeCondition.LinkInitiativeConditionId;
            InitiativeId = sourceInitiativeCondition.InitiativeId;
            LinkType = sourceInitiativeCondition.LinkType;
            ConditionSelfLogicType = sourceInitiativeCondition.ConditionSelfLogicType;
            ConditionIndex = sourceInitiativeCondition.ConditionIndex;
            Condition = sourceInitiativeCondition.Condition;
        }

        /// <summary>
        /// Returns the first non-success result of two checkers, both built by the factory from the
        /// same parameter, this Condition text, this type and the raw link type.
        /// </summary>
        public CheckPropertyResult Check(DBParam dbParam)
        {
            var check = CheckCreatorFactory.CreatChecker(dbParam, Condition, typeof (DbLinkInitiativeCondition),
                _linkType);
            // If no checker exists for this combination, the result is success and the deep stage
            // is skipped as well.
            if (check == null) return CheckPropertyResult.Succeed;
            var result = check.Check();
            if (result != CheckPropertyResult.Succeed) return result;
            // The deep checker is created only after the first check has succeeded, so a failing
            // first stage never reaches it.
            var deepChecker = CheckCreatorFactory.CreateDeepChecker(dbParam, Condition, typeof (DbLinkInitiativeCondition),
                _linkType);
            var deepResult = deepChecker.Check();
            if (deepResult != CheckPropertyResult.Succeed) return deepResult;
            return CheckPropertyResult.Succeed;
        }
        /// <summary>
        /// Compares Condition, ConditionIndex, LinkType and ConditionSelfLogicType, but neither id,
        /// so two records with different keys and the same content are equal; a null source gives
        /// false.
        /// </summary>
        public bool LogEqual(DbLinkInitiativeCondition source)
        {
            if (source == null) return false;
            // String equality is ordinal and null-aware, so two null conditions count as equal.
            if (Condition != source.Condition)
                return false;
            if (ConditionIndex != source.ConditionIndex)
                return false;
            if (LinkType != source.LinkType)
                return false;
            if (ConditionSelfLogicType != source.ConditionSelfLogicType)
                return false;
            return true;
        }
    }
}
