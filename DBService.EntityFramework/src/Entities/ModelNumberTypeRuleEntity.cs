/*
 * Pairs an Id with two integer codes, RuleType and ModelRuleType, as plain read-write properties
 * with no validation and no navigation references. Both codes are 0 until they are set.
 */
namespace DBService.Entities
{
    public class ModelNumberTypeRuleEntity
    {
        private int id_t;
        public int Id
        {
            get { return id_t; }
            set { id_t = value; }
        }

        private int ruleType_t;
        public int RuleType
        {
            get { return ruleType_t; }
            set { ruleType_t = value; }
        }

        private int modelRuleType_t;
        public int ModelRuleType
        {
            get { return modelRuleType_t; }
            set { modelRuleType_t = value; }
        }


    }
}
