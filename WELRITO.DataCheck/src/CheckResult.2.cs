/*
 * Collects what a data-check run produces: whether the rule type was accepted, the rule type taken
 * from the import and whether it differs from the template's, an overall success flag and message,
 * and the groups, tables and 2D tables built from the import. Check rules write into one shared
 * instance, and later rules read the rule-type fields and look up group parameters by id.
 */
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.DataCheck
{
    public class CheckResult
    {
        /// <summary>
        /// The result starts as valid and successful with empty collections, so rules can add to
        /// them without null checks, and it keeps these defaults unless a rule overwrites them.
        /// </summary>
        public CheckResult()
        {
            IsValidRuleType = true;
            IsSuccess = true;
            GroupResult = new List<GroupInfo>();
            Table2DResult = new List<Table2DInfo>();
            TableResult = new List<TableInfo>();
            ImportRuleType = DialRuleType.Type_60N;
            RuleTypeIsChanged = false;
            ErrorMessage = string.Empty;
        }
        public bool IsValidRuleType { get; set; }
        public DialRuleType ImportRuleType { get; set; }
        public bool RuleTypeIsChanged { get; set; }
        public bool IsSuccess { get; set; }
        public ICollection<GroupInfo> GroupResult { get; set; }
        public ICollection<TableInfo> TableResult { get; set; }
        public ICollection<Table2DInfo> Table2DResult { get; set; }
        public string ErrorMessage { get; set; }
        /// <summary>
        /// Flattens the ids of the parameters in every group, in group order, keeping duplicates;
        /// it gives an empty list when there are no groups or parameters.
        /// </summary>
        public List<int> GetAllBasicParamsId()
        {
            List<int> result = new List<int>();
            var temp = (from g in GroupResult
                        from x in g.Params
                        select x.Id).ToList();
            if (temp.Any())
            {
                result = temp;
            }
            return result;
        }
        /// <summary>
        /// Searches the groups in order and returns the first parameter with the id, or null if
        /// none matches, so a later duplicate id is never returned.
        /// </summary>
        public ParamBase GetBasicParamById(int paramId)
        {
            ParamBase result = null;
            result = (from g in GroupResult
                      from x in g.Params
                      where x.Id == paramId
                      select x).FirstOrDefault();
            return result;
        }
    }
}
