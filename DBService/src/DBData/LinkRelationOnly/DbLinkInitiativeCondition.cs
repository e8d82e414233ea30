/*
 * One condition of an initiative parameter in a link relation: the kind of check (LinkType), the
 * condition text, a logic type of its own and its position. Copy and the copy constructor
 * duplicate all six properties, while LogEqual compares only the four content properties, so a
 * copy with a different id or owner still counts as equal. DbLinkInitiativeParam owns a list of
 * these and sets their InitiativeId to its own id.
 */
using DBService.Common;

namespace DBService.DBData.LinkRelationOnly
{
    public class DbLinkInitiativeCondition : XmlStudioPropertyChanged
    {
        private int _linkInitiativeConditionId;
        private int _initiativeId;
        private int _linkType;
        private string _condition;
        private int _conditionSelfLogicType;
        private int _conditionIndex;

        public int LinkInitiativeConditionId
        {
            get { return _linkInitiativeConditionId; }
            set
            {
                _linkInitiativeConditionId = value;
                RaisePropertyChanged("LinkInitiativeConditionId");
            }
        }

        public int InitiativeId
        {
            get { return _initiativeId; }
            set
            {
                _initiativeId = value;
                RaisePropertyChanged("InitiativeId");
            }
        }

        public int LinkType
        {
            get { return _linkType; }
            set
            {
                _linkType = value;
                RaisePropertyChanged("LinkType");
            }
        }

        public string Condition
        {
            get { return _condition; }
            set
            {
                _condition = value;
                RaisePropertyChanged("Condition");
            }
        }

        public int ConditionSelfLogicType
        {
            get { return _conditionSelfLogicType; }
            set
            {
                _conditionSelfLogicType = value;
                RaisePropertyChanged("ConditionSelfLogicType");
            }
        }

        public int ConditionIndex
        {
            get { return _conditionIndex; }
            set
            {
                _conditionIndex = value;
                RaisePropertyChanged("ConditionIndex");
            }
        }


        public DbLinkInitiativeCondition()
        {

        }
        /// <summary>
        /// A null source leaves every property at its default, because Copy returns at once.
        /// </summary>
        public DbLinkInitiativeCondition(DbLinkInitiativeCondition source)
        {
            Copy(source);
        }
        /// <summary>
        /// 拷贝
        /// </summary>
        /// <param name="sourceInitiativeCondition"></param>
        public void Copy(DbLinkInitiativeCondition sourceInitiativeCondition)
        {
            if (sourceInitiativeCondition == null) return;
            LinkInitiativeConditionId = sourceInitiativeCondition.LinkInitiativeConditionId;
            InitiativeId = sourceInitiativeCondition.InitiativeId;
            LinkType = sourceInitiativeCondition.LinkType;
            ConditionSelfLogicType = sourceInitiativeCondition.ConditionSelfLogicType;
            ConditionIndex = sourceInitiativeCondition.ConditionIndex;
            Condition = sourceInitiativeCondition.Condition;
        }

        /// <summary>
        /// Returns true when Condition, ConditionIndex, LinkType and ConditionSelfLogicType all
        /// match; the row id and InitiativeId are left out, so the same condition under another
        /// owner or saved under another id still compares equal. A null source gives false rather
        /// than throwing.
        /// </summary>
        public bool LogEqual(DbLinkInitiativeCondition source)
        {
            if (source == null) return false;
            // Condition is compared with the string operator, so the match is ordinal and
            // case-sensitive, and two null conditions are equal.
            if (this.Condition != source.Condition) return false;
            if (this.ConditionIndex != source.ConditionIndex) return false;
            if (this.LinkType != source.LinkType) return false;
            if (this.ConditionSelfLogicType != source.ConditionSelfLogicType) return false;
            return true;
        }
    }
}
