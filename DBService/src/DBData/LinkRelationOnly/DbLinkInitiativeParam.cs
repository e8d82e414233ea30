/*
 * Represents one initiative parameter in a link relation together with its list of conditions and
 * the logic type that joins them. Copy rebuilds the parameter through DBParam's copying
 * constructor and builds a fresh condition list, so copy and source do not share a list.
 * SetLinkPropertyLinkInitiativeId pushes this object's id down to every condition, and
 * GetCombineCondition renders all conditions as one readable string joined by the logic type's
 * display name.
 */
using System.Collections.Generic;
using System.Linq;
using DBService.Common;
using static DBService.Common.EnumsDefine;

namespace DBService.DBData.LinkRelationOnly
{
    public class DbLinkInitiativeParam : XmlStudioPropertyChanged
    {
        #region 字段

        private int _linkInitiativeParamId;
        private int _linkMainId;
        private int _paramIndex;
        private DBParam _initiativeParam;
        private int _conditionsLogicType;
        private List<DbLinkInitiativeCondition> _conditions;
        #endregion

        #region 属性

        public int LinkInitiativeParamId
        {
            get { return _linkInitiativeParamId; }
            set
            {
                _linkInitiativeParamId = value;
                RaisePropertyChanged("LinkInitiativeParamId");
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

        public DBParam InitiativeParam
        {
            get { return _initiativeParam; }
            set
            {
                _initiativeParam = value;
                RaisePropertyChanged("InitiativeParam");
            }
        }

        public int ConditionsLogicType
        {
            get { return _conditionsLogicType; }
            set
            {
                _conditionsLogicType = value;
                RaisePropertyChanged("ConditionsLogicType");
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

        public List<DbLinkInitiativeCondition> Conditions
        {
            get { return _conditions; }
            set
            {
                _conditions = value;
                RaisePropertyChanged("Conditions");
            }
        }

        #endregion

        #region 构造函数

        /// <summary>
        /// Only this constructor creates the list and the DBParam, so an instance made here starts
        /// with zero conditions rather than null.
        /// </summary>
        public DbLinkInitiativeParam()
        {
            _conditions = new List<DbLinkInitiativeCondition>();
            InitiativeParam = new DBParam();
        }

        /// <summary>
        /// Does not run the parameterless constructor, so with a null source Conditions and
        /// InitiativeParam stay null.
        /// </summary>
        public DbLinkInitiativeParam(DbLinkInitiativeParam source)
        {
            Copy(source);
        }

        /// <summary>
        /// 拷贝
        /// </summary>
        /// <param name="sourceInitiativeParam"></param>
        public void Copy(DbLinkInitiativeParam sourceInitiativeParam)
        {
            if (sourceInitiativeParam == null) return;
            LinkInitiativeParamId = sourceInitiativeParam.LinkInitiativeParamId;
            LinkMainId = sourceInitiativeParam.LinkMainId;
            // InitiativeParam is rebuilt through DBParam's copying constructor rather than shared;
            // the condition copy below needs a non-null source list, since Select throws on null.
            InitiativeParam = new DBParam(sourceInitiativeParam.InitiativeParam);
            ConditionsLogicType = sourceInitiativeParam.ConditionsLogicType;
            ParamIndex = sourceInitiativeParam.ParamIndex;
            // Each condition is copied too, so editing a condition here leaves the source unchanged.
            Conditions = sourceInitiativeParam.Conditions.Select(x => new DbLinkInitiativeCondition(x)).ToList();
        }

        #endregion

        /// <summary>
        /// 将关联关系Property
        /// </summary>
        public void SetLinkPropertyLinkInitiativeId()
        {
            // Writes LinkInitiativeParamId into each condition's InitiativeId, so it must run
            // after that id holds its final value, and conditions added later stay unlinked until
            // it is called again.
            foreach (var linkInitiativeCondition in Conditions)
            {
                linkInitiativeCondition.InitiativeId = LinkInitiativeParamId;
            }
        }

        /// <summary>
        /// 将和谐合并
        /// </summary>
        /// <returns></returns>
        public string GetCombineCondition()
        {
            var result = string.Empty;
            // Looked up once before the loop and placed between neighbouring conditions, never
            // after the last one.
            var logicOperator = EnumDatas.GetEnumDisplayName(ConditionsLogicType, typeof (LogicType));
            for (var i = 0; i < Conditions.Count; i++)
            {
                // A LinkType outside Value, Range and Check adds no text, but the separator after
                // it is still appended.
                switch (Conditions[i].LinkType)
                {
                    case (int)LogicValueType.Value:
                        result += string.Format("(值：{0})", Conditions[i].Condition);
                        break;
                    case (int)LogicValueType.Range:
                        result += string.Format("(范围：{0})", Conditions[i].Condition);
                        break;
                    case (int)LogicValueType.Check:
                        result += string.Format("(勾选：{0})", Conditions[i].Condition);
                        break;
                }
                // With two conditions, a Value of A and a Range of 1-5, and a separator shown as
                // X, the result is (值：A)X(范围：1-5); an empty list returns the empty string.
                if (i!=Conditions.Count-1)
                {
                    result += logicOperator;
                }
            }
            return result;
        }
    }
}
