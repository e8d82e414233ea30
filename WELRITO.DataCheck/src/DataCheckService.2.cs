/*
 * Finds the ICheckRule implementations once, keeps those that ask to be applied, and runs them
 * against rule lists from CheckApplyConfig. ApplyDataCheckRules selects the DataCheckRule entries
 * that match the file's parameter or block ids, in priority order. Every loaded rule whose Rule
 * number equals an entry's CheckRule then adds to one shared CheckResult. ApplyTemplateCheckRules
 * takes a successful CheckResult, selects ApplyImportRule entries by the result's ids, and calls
 * ApplyImportDataRule on the matching rules. The same rule instances serve every call made through
 * Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.InterActionData;

namespace WELRITO.DataCheck
{
    public class DataCheckService : IDataCheckService
    {
        private static DataCheckService _instance = null;

        private static object _thisLock = new object();

        /// <summary>
        /// Double-checked locking: the outer test skips the lock once the instance exists, and the
        /// inner test stops a thread that waited on the lock from building a second one.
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

        /// <summary>
        /// Filled only by the constructor, with one instance per qualifying type; both Apply
        /// methods read it.
        /// </summary>
        private ICollection<ICheckRule> _CheckRules = new List<ICheckRule>();

        /// <summary>
        /// Not raised here; ApplyTemplateCheckRules lends it to each rule only for the length of
        /// its ApplyImportDataRule call.
        /// </summary>
        public Action<MessageEventArgs> MessageHandler;

        private DataCheckService()
        {
            var m = System.Reflection.Assembly.GetCallingAssembly();
            // A type counts as a rule when GetInterface finds ICheckRule by its full name, which
            // leaves out the interface itself.
            var t = m.GetTypes().Where(x => x.GetInterface(typeof(ICheckRule).ToString()) != null);
            var list = t.ToList();

            list.ForEach(x =>
                {
                    // Each type is built with its parameterless constructor, and it is kept only
                    // when IsNeedAppliedRule is true right after construction.
                    var check = Activator.CreateInstance(x) as ICheckRule;

                    if (check != null && check.IsNeedAppliedRule)
                    {
                        this._CheckRules.Add(check);
                    }
                });
        }

        public CheckResult ApplyDataCheckRules(
            TemplateBase tempalte, FileContentData data)
        {
            CheckResult result = new CheckResult();

            // Null input, or no matching configuration entry, gives an empty CheckResult rather
            // than null.
            if (data == null || tempalte == null)
            {
                return result;
            }

            var rules = this.QueryRules(data);

            if (rules
                == null || !rules.Any())
            {
                return result;
            }

            foreach (var group in rules)
            {
                var queryRule = group;
                // One entry can run several rule classes that share a Rule number, or none.
                var cr = this._CheckRules.Where(u => queryRule.CheckRule == u.Rule);

                foreach (var rule in cr)
                {
                    // Because this test comes before each call, once a rule leaves IsValidRuleType
                    // false every later entry also breaks at once, so no further rule runs.
                    if (!result.IsValidRuleType)
                    {
                        break;
                    }

                    rule.ApplyCheckRule(tempalte, data, group, result);
                }
            }

            return result;
        }

        public bool ApplyTemplateCheckRules(
            TemplateBase tempalte, CheckResult data)
        {
            if (data == null || tempalte == null)
            {
                return false;
            }

            if (!data.IsSuccess)
            {
                return false;
            }

            var rules = this.QueryRules(data);

            if (rules == null || !rules.Any())
            {
                return false;
            }

            rules.ForEach(relation =>
                {
                    var cr = this._CheckRules.Where(u => relation.ApplyCheckRule == u.Rule);

                    cr.ToList().ForEach(rule =>
                                {
                                    // The handler is set on the shared rule just for this call and
                                    // cleared afterwards.
                                    rule.MessageHandler = this.MessageHandler;
                                    rule.ApplyImportDataRule(tempalte, relation, data);
                                    rule.MessageHandler = null;
                                });
                });

            // True once matching entries exist, even if no loaded rule has their number.
            return true;
        }

        /// <summary>
        /// True when any id in Ids2 is also in Ids1; null or empty lists give false. Example: {5,
        /// 7} and {7, 9} give true at 7.
        /// </summary>
        private bool IsContain(ICollection<int> Ids1, ICollection<int> Ids2)
        {
            bool result = false;

            if (Ids1 == null || Ids2 == null)
            {
                return result;
            }

            foreach (var s in Ids2)
            {
                if (Ids1.Contains(s))
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        private List < DataCheckRule > QueryRules(FileContentData data)
        {
            // Only entries that are switched on and have TiggerWay 0 take part.
            var rules = CheckApplyConfig.Instance.Config.DataCheckRuleCollection.Where(x => x.IsAppiled
                                                                                    && x.TiggerWay == 0);

            List<DataCheckRule> result = new List<DataCheckRule>();

            if (data.ParamGroupsData != null)
            {
                var paramsId = data.GetAllBasicParamsId();

                // A rule matches when any of its check parameter ids is among the file's basic
                // parameter ids.
                var groupRules = rules.Where(u => this.IsContain(paramsId, u.CheckParamCollection.Select(x => x.ParamId).ToList()));

                result.AddRange(groupRules.ToList());
            }

            if (data.TablesData != null)
            {
                var blockIds = data.TablesData.Select(x => x.Key).ToList();

                // Table rules match when their single BlockId is one of the file's table keys.
                var groupRules = rules.Where(x =>
                                          blockIds.Contains(x.BlockId));
                result.AddRange(groupRules.ToList());
            }

            if (data.Table2DsData != null)
            {
                var blockIds = data.Table2DsData.Select(x => x.Key).ToList();

                var groupRules = rules.Where(x =>
                                          blockIds.Contains(x.BlockId));
                result.AddRange(groupRules.ToList());
            }

            // Several sources can add the same entry; sorting first and then Distinct, which keeps
            // first occurrences in order, leaves it once in ascending priority. Example: a
            // priority 2 entry matched by parameters and a table appears twice, then once.
            result.Sort((m, n) => m.Priority.CompareTo(n.Priority));

            return result.Distinct().ToList();
        }

        private List < ApplyImportRule > QueryRules(CheckResult data)
        {
            // No TiggerWay filter here, only IsAppiled.
            var rules = CheckApplyConfig.Instance.Config.ApplyImportRuleCollection.Where(x => x.IsAppiled);

            List<ApplyImportRule> result = new List<ApplyImportRule>();

            if (data.GroupResult != null)
            {
                var paramsId = data.GroupResult.SelectMany(x => x.Params).Select(x => x.Id).ToList();

                var groupRules = rules.Where(u => this.IsContain(paramsId, u.ApplyParamCollection.Select(x => x.ParamId).ToList()));

                result.AddRange(groupRules.ToList());
            }

            if (data.TableResult != null)
            {
                var blockIds = data.TableResult.Select(x => x.BlockId).ToList();

                // A rule matches when any block id in its ApplyBlockCollection is among the
                // result's block ids.
                var groupRules = rules.Where(u => this.IsContain(blockIds, u.ApplyBlockCollection.Select(x => x.BlockId).ToList()));

                result.AddRange(groupRules.ToList());
            }

            if (data.Table2DResult != null)
            {
                var blockIds = data.Table2DResult.Select(x => x.BlockId).ToList();

                var groupRules = rules.Where(u => this.IsContain(blockIds, u.ApplyBlockCollection.Select(x => x.BlockId).ToList()));
                result.AddRange(groupRules.ToList());
            }

            result.Sort((m, n) => m.Priority.CompareTo(n.Priority));

            return result.Distinct().ToList();
        }
    }
}
