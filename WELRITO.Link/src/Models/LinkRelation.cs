/*
 * Models a link relation: one or more initiative parameter ids, a relation type, and passive
 * parameters that each carry their own rules, where a rule holds a result type, result strings and
 * an index. The public constructors reject null or empty collections, and every property has a
 * private setter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static DBService.Common.EnumsDefine;

namespace WELRITO.Link.Models
{   
    public class LinkRelation
    {
        public ICollection<Int32> InitiativeParamIds { get; private set; }

        public LinkRelationType Type { get; private set; }

        public ICollection<LinkPassivityParam> PassivityParams { get; private set; }

        #region constructors

        private LinkRelation()
        {

        }

        public LinkRelation(ICollection<Int32> initiativeParamIds, ICollection<LinkPassivityParam> passivityParams, LinkRelationType type)
        {
            // An empty collection is rejected the same way as null, so every relation built this
            // way has at least one initiative id and one passive parameter.
            if (initiativeParamIds == null || initiativeParamIds.Count() == 0)
            {
                throw new ArgumentNullException("initiativeParams is null");
            }

            if (passivityParams == null || passivityParams.Count() == 0)
            {
                throw new ArgumentNullException("passivityParams is null");
            }

            // The caller's collections are stored by reference, so later changes to them show
            // through this relation.
            InitiativeParamIds = initiativeParamIds;
            PassivityParams = passivityParams;
            Type = type;
        }

        #endregion

        
    }

    public class LinkPassivityParam
    {
        public Int32 ParamId { get; private set; }

        public ICollection<LinkRelationRule> Rules { get; private set; }

        #region constructors

        private LinkPassivityParam()
        {
            
        }

        public LinkPassivityParam(Int32 paramId, ICollection<LinkRelationRule> rules)
        {
            // As with the relation itself, a passive parameter needs at least one rule.
            if (rules == null || rules.Count() == 0)
            {
                throw new ArgumentNullException("rules is null");
            }

            ParamId = paramId;
            Rules = rules;
        }

        #endregion
    }

    public class LinkRelationRule
    {
        public LinkResultType Type { get; private set; }

        public String Result { get; private set; }

        public String ResultCn { get; private set; }

        public Int32 RuleIndex { get; private set; }

        #region constructors

        private LinkRelationRule()
        {
            
        }

        /// <summary>
        /// Nothing is checked here, so the result strings may be null and the index may be any
        /// value.
        /// </summary>
        public LinkRelationRule(LinkResultType type, String result, String resultCn, Int32 ruleIndex)
        {
            Type = type;
            Result = result;
            ResultCn = resultCn;
            RuleIndex = ruleIndex;
        }

        #endregion
    }
}
