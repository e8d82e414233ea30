/*
 * Runs configured data checks and import rules through rule classes found by reflection. The
 * private constructor builds the registry of ICheckRule instances once, behind the lazily created
 * Instance. ApplyDataCheckRules picks configured DataCheckRules that touch the file's parameters
 * or blocks and feeds them to matching rule classes, which fill one shared CheckResult.
 * ApplyTemplateCheckRules then takes a successful CheckResult, picks ApplyImportRules the same
 * way, and runs the matching classes with MessageHandler attached for each call.
 */
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.InterActionData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WELRITO.DataCheck
{
  public class DataCheckService : IDataCheckService
    {
        /// <summary>
        /// Registry filled once by the constructor; lookups match an instance's Rule against a
        /// configured rule's number.
        /// </summary>
        private ICollection<ICheckRule> _CheckRules = new List<ICheckRule>();
        /// <summary>
        /// Every type in the assembly from GetCallingAssembly that implements ICheckRule is created
        /// with its parameterless constructor, and only instances reporting IsNeedAppliedRule are
        /// kept.
        /// </summary>
        private DataCheckService()
        {
            Assembly assembly = Assembly.GetCallingAssembly();
            assembly.GetTypes().Where(x => x.GetInterface(typeof(ICheckRule).ToString()) != null)
                .ToList()
                .ForEach(x =>
                    {
                        ICheckRule rule = Activator.CreateInstance(x) as ICheckRule;
                        if (rule != null && rule.IsNeedAppliedRule)
                        {
                            _CheckRules.Add(rule);
                        }
                    });
        }

        /// <summary>
        /// Null input or no matching rules gives an empty CheckResult; otherwise every matched rule
        /// class writes into the same result, in priority order.
        /// </summary>
        public CheckResult ApplyDataCheckRules(TemplateBase tempalte, FileContentData data)
        {

            CheckResult result = new CheckResult();
            if (data == null || tempalte == null)
            {
                return result;
            }
            List<DataCheckRule> rules = QueryRules(data);

            if (rules == null || !rules.Any())
            {
                return result;
            }
            foreach (var rule in rules)
            {
                var interfaceList = _CheckRules.Where(x => rule.CheckRule == x.Rule);
                foreach (ICheckRule check in interfaceList)
                {
                    // Once a check sets IsValidRuleType false, no later check runs: every
                    // remaining inner loop breaks before its first call.
                    if (!result.IsValidRuleType)
                    {
                        break;
                    }
                    check.ApplyCheckRule(tempalte, data, rule, result);
                }

            }
            return result;
        }
        
        /// <summary>
        /// Returns false for null input, an unsuccessful check result or no matching rules; true
        /// only says rules were run, not how they turned out.
        /// </summary>
        public bool ApplyTemplateCheckRules(TemplateBase tempalte, CheckResult data)
        {
            if (data == null || tempalte == null || !data.IsSuccess)
            {
                return false;
            }
            List<ApplyImportRule> rules = QueryRules(data);
            if (rules == null || !rules.Any())
            {
                return false;
            }
            rules.ForEach(relation =>
                {
                    _CheckRules.Where(u => relation.ApplyCheckRule == u.Rule).ToList().ForEach(rule =>
                        {
                            // The service's handler is lent to the rule for this one call and
                            // cleared afterwards, so rules only report messages while applying
                            // import data.
                            rule.MessageHandler = MessageHandler;
                            rule.ApplyImportDataRule(tempalte, relation, data);
                            rule.MessageHandler = null;
                        });
                });
            return true;
        }
        /// <summary>
        /// True when any id of Ids2 is in Ids1; a null or empty collection gives false, e.g. {1,2}
        /// and {5,2} give true.
        /// </summary>
        private bool IsContain(ICollection<int> Ids1, ICollection<int> Ids2)
        {
            bool result = false;
            if (Ids1 == null || Ids2 == null)
            {
                return result;
            }
            foreach (int id in Ids2)
            {
                if (Ids1.Contains(id))
                {
                    result = true;
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// Only applied rules with TiggerWay 0 are candidates; a rule matches by sharing a
        /// parameter id, or by its BlockId being one of the table or 2D table keys.
        /// </summary>
        private List<DataCheckRule> QueryRules(FileContentData data)
        {
            var possibleRules = CheckApplyConfig.Instance.Config.DataCheckRuleCollection.Where(x => x.IsAppiled && x.TiggerWay == 0);
            var result = new List<DataCheckRule>();
            if (data.ParamGroupsData != null)
            {
                var paramsId = data.GetAllBasicParamsId();
                
                var matchedRules = possibleRules.Where(u => IsContain(paramsId, u.CheckParamCollection.Select(x => x.ParamId).ToList())).ToList();                
                result.AddRange(matchedRules);
            }
            if (data.TablesData != null)
            {
                List<int> blockIds = data.TablesData.Select(x => x.Key).ToList();
                var matchedRules = possibleRules.Where(x => blockIds.Contains(x.BlockId)).ToList();
                result.AddRange(matchedRules);
            }
            if (data.Table2DsData != null)
            {
                List<int> blockIds = data.Table2DsData.Select(x => x.Key).ToList();
                var matchedRules = possibleRules.Where(x => blockIds.Contains(x.BlockId)).ToList();
                result.AddRange(matchedRules);
            }

            // A rule that matches both a parameter and a block is added twice; sorting first and
            // then Distinct keeps one copy of each rule while keeping the ascending Priority
            // order.
            result.Sort((m, n) => m.Priority.CompareTo(n.Priority));
            return result.Distinct().ToList();

        }

        /// <summary>
        /// Import rules match when any of their parameter ids is in the result's groups, or any of
        /// their block ids is in the table or 2D table results; duplicates are removed after
        /// sorting by Priority.
        /// </summary>
        private List<ApplyImportRule> QueryRules(CheckResult data)
        {
            var possibleRules = CheckApplyConfig.Instance.Config.ApplyImportRuleCollection.Where(x => x.IsAppiled);
             var result = new List<ApplyImportRule>();
            if (data.GroupResult != null)
            {
                var paramsId = data.GroupResult.SelectMany(x => x.Params).Select(x => x.Id).ToList();
               
                var matchedRules = possibleRules.Where(u => IsContain(paramsId, u.ApplyParamCollection.Select(x => x.ParamId).ToList())).ToList();
                result.AddRange(matchedRules);
            }
            if (data.TableResult != null)
            {
                List<int> blockIds = data.TableResult.Select(x => x.BlockId).ToList();
                var matchedRules = possibleRules.Where(u => IsContain(blockIds, u.ApplyBlockCollection.Select(x => x.BlockId).ToList())).ToList();
                result.AddRange(matchedRules);
            }
            if (data.Table2DResult != null)
            {
                List<int> blockIds = data.Table2DResult.Select(x => x.BlockId).ToList();
                var matchedRules = possibleRules.Where(u => IsContain(blockIds, u.ApplyBlockCollection.Select(x => x.BlockId).ToList())).ToList();
                result.AddRange(matchedRules);
            }

            result.Sort((m, n) => m.Priority.CompareTo(n.Priority));
            return result.Distinct().ToList();

        }

        #region Singleton
        /// <summary>
        /// Double-checked lock: the lock is taken only while no instance exists, and the second
        /// null check stops two threads that both passed the first from each building a registry.
        /// </summary>
        public static DataCheckService Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_thisLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new DataCheckService();
                        }
                    }
                }

                return _instance;
            }
        }
        private static DataCheckService _instance = null;
        private static object _thisLock = new object();
        #endregion


        /// <summary>
        /// Caller-supplied callback; it is handed to each rule only during ApplyTemplateCheckRules.
        /// </summary>
        public Action<MessageEventArgs> MessageHandler;
    }
}
