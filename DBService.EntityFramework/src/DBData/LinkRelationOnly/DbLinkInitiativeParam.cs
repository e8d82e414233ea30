/*
 * Models one triggering parameter of a link rule: its ids, the DBParam it watches, its position,
 * and a list of conditions joined by one logic type. Every setter raises a change notification by
 * property name. A caller fills the conditions, sets LinkInitiativeParamId, then calls
 * SetLinkPropertyLinkInitiativeId so the conditions carry this parameter's id. GetCombineCondition
 * turns the list into display text. CheckValid dispatches on the rule's relation type to
 * per-condition checks, and union rules also limit the parameter's data unit type and reject
 * repeated condition strings.
 */
using System.Collections.Generic;
using System.Linq;
using DBService.Common;
using DBService.Services.ParamLinkCheckServices;

namespace DBService.DBData.LinkRelationOnly
{
    /// <summary>
    /// A triggering parameter of a link rule, with its conditions joined by ConditionsLogicType.
    /// </summary>
    public class DbLinkInitiativeParam : XmlStudioPropertyChanged
    {
        private int _linkInitiativeParamId;
        private int _linkMainId;
        private int _paramIndex;
        private DBParam _initiativeParam;
        private int _conditionsLogicType;
        private List<DbLinkInitiativeCondition> _conditions;
        /// <summary>
        /// Starts with an empty condition list and a new DBParam, so GetCombineCondition, the
        /// checks and SetLinkPropertyLinkInitiativeId can run on a fresh instance without null
        /// checks.
        /// </summary>
        public DbLinkInitiativeParam()
        {
            _conditions = new List<DbLinkInitiativeCondition>();
            InitiativeParam = new DBParam();
        }

        /// <summary>
        /// Builds a separate copy of source through Copy. With a null source no field is set, so
        /// Conditions and InitiativeParam stay null.
        /// </summary>
        public DbLinkInitiativeParam(DbLinkInitiativeParam source)
        {
            Copy(source);
        }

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
            get { return _paramIndex; }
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

        /// <summary>
        /// Every property goes through its notifying setter, so listeners see one change event per
        /// property.
        /// </summary>
        public void Copy(DbLinkInitiativeParam sourceInitiativeParam)
        {
            if (sourceInitiativeParam == null) return;

            LinkInitiativeParamId = sourceInitiativeParam.LinkInitiativeParamId;
            LinkMainId = sourceInitiativeParam.LinkMainId;
            // The parameter is copied into a new DBParam, and the list below holds copies of the
            // source's conditions.
            InitiativeParam = new DBParam(sourceInitiativeParam.InitiativeParam);
            ConditionsLogicType = sourceInitiativeParam.ConditionsLogicType;
            ParamIndex = sourceInitiativeParam.ParamIndex;
            // The source's Conditions must not be null, because Select runs on it directly.
            Conditions = sourceInitiativeParam.Conditions.Select(x => new DbLinkInitiativeCondition(x)).ToList();
        }

        /// <summary>
        /// Gives every condition this parameter's id. Call this after LinkInitiativeParamId is set,
        /// or the conditions keep the old id.
        /// </summary>
        public void SetLinkPropertyLinkInitiativeId()
        {
            foreach (DbLinkInitiativeCondition dbLinkInitiativeCondition in Conditions)
            {
                // This overwrites any id the condition already had. Conditions added after this
                // call are not updated until it runs again.
                dbLinkInitiativeCondition.InitiativeId = LinkInitiativeParamId;
            }
        }

        /// <summary>
        ///   重新组合关系条件字符串
        /// </summary>
        public string GetCombineCondition()
        {
            // Builds text such as (值：5)L(范围：1-10) for two conditions, where L is the logic type's
            // display name. An empty list gives an empty string.
            string combineCondition = string.Empty;
            string logicType = EnumDatas.GetEnumDisplayName(ConditionsLogicType, typeof (EnumsDefine.LogicType));
            List<DbLinkInitiativeCondition> conditions = Conditions;
            for (int i = 0; i < conditions.Count; i++)
            {
                // A condition whose LinkType matches none of the three cases adds no text of its
                // own, but the separator after it is still added.
                switch (conditions[i].LinkType)
                {
                    case (int) EnumsDefine.ParamCheckType.Value:
                        combineCondition += string.Format("(值：{0})", conditions[i].Condition);
                        break;
                    case (int) EnumsDefine.ParamCheckType.Range:
                        combineCondition += string.Format("(范围：{0})", conditions[i].Condition);
                        break;
                    case (int) EnumsDefine.ParamCheckType.TreeCheck:
                        combineCondition += string.Format("(勾选：{0})", conditions[i].Condition);
                        break;
                }
                // The separator goes only between entries, so n conditions get n - 1 separators.
                if (i != conditions.Count - 1)
                {
                    combineCondition += logicType;
                }
            }
            return combineCondition;
        }

        public CheckPropertyResult CheckValid(int linkRelationType)
        {
            // Checks against this object's own InitiativeParam. The other overload lets a caller
            // pass a different DBParam.
            return CheckValid(InitiativeParam, linkRelationType);
        }

        /// <summary>
        /// Relation types other than Normal and IniUnion are not checked and always succeed.
        /// </summary>
        public CheckPropertyResult CheckValid(DBParam cacheParam, int linkRelationType)
        {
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
        /// A normal rule needs at least one condition, and the first condition that fails sets the
        /// result.
        /// </summary>
        private CheckPropertyResult CheckNormalLinkValid(DBParam cacheParam)
        {
            if (!Conditions.Any())
                return CheckPropertyResult.NoCondition;

            foreach (DbLinkInitiativeCondition dbLinkInitiativeCondition in Conditions)
            {
                CheckPropertyResult checkResult = dbLinkInitiativeCondition.Check(cacheParam);
                if (checkResult != CheckPropertyResult.Succeed)
                    return checkResult;
            }
            return CheckPropertyResult.Succeed;
        }

        private CheckPropertyResult CheckUnionLinkValid(DBParam cacheParam)
        {
            // For union relations the triggering type must not be 8, 9, 10 or 12. The type is read
            // from InitiativeParam, not from cacheParam.
            switch (InitiativeParam.DataUnitType)
            {
                case 8:
                case 9:
                case 10:
                case 12:
                    return CheckPropertyResult.UnionIniParamTypeWrong;
                default:

                    // An empty list gives NotSetUnion here rather than the NoCondition of a normal
                    // rule. It is tested only after the data unit type passes.
                    if (!Conditions.Any())
                        return CheckPropertyResult.NotSetUnion;

                    // The loop runs over a snapshot of the list. Any condition string that appears
                    // twice gives UnionIniOverlap, but only after the conditions before it pass
                    // their own checks.
                    foreach (DbLinkInitiativeCondition dbLinkInitiativeCondition in Conditions.ToList())
                    {
                        var checkResult = dbLinkInitiativeCondition.Check(cacheParam);
                        if (checkResult != CheckPropertyResult.Succeed)
                            return checkResult;
                        // The count uses string equality over the whole list and includes the
                        // condition itself. Example: conditions 1, 2, 1 give a count of 2 for the
                        // first 1, so UnionIniOverlap returns before 2 is checked.
                        int count =
                            Conditions.Count(x => x.Condition == dbLinkInitiativeCondition.Condition);
                        if (count > 1)
                        {
                            return CheckPropertyResult.UnionIniOverlap;
                        }
                    }

                    return CheckPropertyResult.Succeed;
            }
        }
    }
}
