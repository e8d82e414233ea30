using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CommonBase.BaseDefine;
using DotNet.Log4Net.LogBuilder;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// Runs the complex link rules. The relations are the ComplexLinks of ParamTemplate.config
    /// (SerializeConfig); the rules are the ComlpexRuleBase classes of the loaded rule plugs
    /// (LinkRulePlugManager), keyed by GetLinkType(). A change (BaseSourceArgs) runs the rules of
    /// every relation it triggers; no change (null) runs them all, as on loading a template.
    /// </summary>
    public class ComplexLinkService
    {
        private static readonly object _lockObj = new object();
        private static ComplexLinkService _instance;
        private Dictionary<int, List<ComlpexRuleBase>> _rules;
        private EventHandler<ComplexParamBaseChangedEventArgs> _appliedParamChanges;

        public static ComplexLinkService Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        if (_instance == null)
                        {
                            _instance = new ComplexLinkService();
                        }
                    }
                }
                return _instance;
            }
        }

        private ComplexLinkService()
        {
            ParamBase.ComplexParamBaseChangedValueHandler = OnComplexParamBaseChanged;
        }

        /// <summary>
        /// Shows a rule's message (set by the editor).
        /// </summary>
        public Action<MessageEventArgs> MessageHandler;

        /// <summary>
        /// Shows or hides editor pages for a licence or feature rule (set by the editor).
        /// </summary>
        public Action<AuthorizationRelationEventArgs> AuthorizationRelationHandler;

        /// <summary>
        /// The editor's handler of a parameter value change (sender: the parameter); it applies the
        /// links of the change. One handler at a time: the view that shows the parameters.
        /// </summary>
        public void RegisterAppliedParamChangesHandler(EventHandler<ComplexParamBaseChangedEventArgs> handler)
        {
            _appliedParamChanges -= handler;
            _appliedParamChanges += handler;
        }

        public void ClearAppliedParamChangesHandler()
        {
            _appliedParamChanges = null;
        }

        private void OnComplexParamBaseChanged(ComplexParamBaseChangedEventArgs e)
        {
            var handler = _appliedParamChanges;
            if (handler != null)
            {
                handler(e.CurrentParamBase, e);
            }
        }

        /// <summary>
        /// Takes the rules of the plugs loaded now, and the complex rules of the tables, again (after
        /// a plug of another RCDB version has been loaded).
        /// </summary>
        public void ReloadComplexRules()
        {
            var rules = new Dictionary<int, List<ComlpexRuleBase>>();
            foreach (var assembly in LinkRulePlugManager.Instance.RulePlugs.Where(x => x != null).OrderBy(x => x.Index).Select(x => x.GetType().Assembly).Distinct())
            {
                foreach (var type in GetTypes(assembly))
                {
                    if (type.IsAbstract || !typeof(ComlpexRuleBase).IsAssignableFrom(type) || type.GetConstructor(Type.EmptyTypes) == null)
                    {
                        continue;
                    }
                    var rule = (ComlpexRuleBase)Activator.CreateInstance(type);
                    rule.SetSerialNumber();
                    List<ComlpexRuleBase> list;
                    if (!rules.TryGetValue(rule.GetLinkType(), out list))
                    {
                        rules[rule.GetLinkType()] = list = new List<ComlpexRuleBase>();
                    }
                    list.Add(rule);
                }
            }
            _rules = rules;
            Logger.Info(string.Format("ReloadComplexRules: {0} rules of {1} link types", rules.Values.Sum(x => x.Count), rules.Count));
        }

        private static IEnumerable<Type> GetTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(x => x != null);
            }
        }

        /// <summary>
        /// Applies the rules of the relations that the change triggers (null: all relations, as on
        /// loading the template), then the links of the link managers (025 LinkManager: 016's and
        /// 046's), and gives what each affected. A failing rule is logged; the others still run.
        /// The rows of a row delete leave the table here: the editor's delete paths leave them in.
        /// </summary>
        public List<LinkAffectedCollection> TryAppliedLink(TemplateBase template, BaseSourceArgs args = null)
        {
            // Rules first (054 reads deleted rows by index while still in the table), link managers after the rows left (046 shifts indexes and reads the table without them, as its own delete args are made).
            var result = Apply(template, args, relation => args == null || IsTriggered(relation, args));
            if (args is DeleteRowArgs)
            {
                var deleteArgs = (DeleteRowArgs)args;
                deleteArgs.CurrentTable.DeleteRow(deleteArgs.DeletedIndex);
            }
            else if (args is BatchDeleteRowArgs)
            {
                var batchArgs = (BatchDeleteRowArgs)args;
                foreach (int index in batchArgs.DeletedIndexs.Distinct().OrderByDescending(x => x))
                {
                    batchArgs.CurrentTable.DeleteRow(index);
                }
            }
            result.AddRange(CommonBase.LinkManager.LinkManager.Instance.TryAppliedLink(template, args));
            return result;
        }

        /// <summary>
        /// Applies again, as on loading, the rules of the relations that involve the block.
        /// </summary>
        public List<LinkAffectedCollection> TryAppliedLink(TemplateBase template, int blockId)
        {
            return Apply(template, null, relation => InvolvesBlock(relation, blockId));
        }

        private List<LinkAffectedCollection> Apply(TemplateBase template, BaseSourceArgs args, Func<ComplexLink, bool> filter)
        {
            var result = new List<LinkAffectedCollection>();
            if (template == null)
            {
                return result;
            }
            if (_rules == null)
            {
                ReloadComplexRules();
            }
            var config = SerializeConfig.Instance.Config;
            if (config == null || config.ComplexLinkCollection == null)
            {
                return result;
            }

            var work = new List<Tuple<int, ComplexLink, ComlpexRuleBase>>();
            foreach (var relation in config.ComplexLinkCollection.Where(x => x != null && filter(x)))
            {
                List<ComlpexRuleBase> rules;
                if (_rules.TryGetValue(relation.LinkType, out rules))
                {
                    work.AddRange(rules.Select(rule => Tuple.Create(relation.SerialNumber ?? rule.SerialNumber, relation, rule)));
                }
            }
            // Stable order: by serial number, then as the relations stand in the file.
            foreach (var item in work.OrderBy(x => x.Item1))
            {
                try
                {
                    var affected = item.Item3.AppliedRule(template, item.Item2, args);
                    if (affected != null)
                    {
                        result.Add(affected);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(string.Format("ComplexLinkService: rule {0} on{1} failed", item.Item3.GetType().Name, item.Item2), ex);
                }
            }
            return result;
        }

        /// <summary>
        /// A value change triggers the relations that have the parameter as an initiative
        /// parameter (in a row: of that row's block); a change of a table, row or block those with
        /// an initiative parameter or a passivity block in the block; a change of the whole
        /// template (saving it) all of them.
        /// </summary>
        private static bool IsTriggered(ComplexLink relation, BaseSourceArgs args)
        {
            var initiatives = relation.InitiativeParamCollection ?? new List<InitiativeParam>();
            if (args is RowValueChangedArgs)
            {
                var rowArgs = (RowValueChangedArgs)args;
                return initiatives.Any(x => x.ParamId == rowArgs.ParamId && x.BlockId == rowArgs.GetBlockId());
            }
            if (args is IAffectedParamBase)
            {
                var pb = ((IAffectedParamBase)args).CurrentParamBase;
                return pb != null && initiatives.Any(x => x.ParamId == pb.Id);
            }
            if (args is IAffectedTemplate)
            {
                return true;
            }
            return InvolvesBlock(relation, args.GetBlockId());
        }

        private static bool InvolvesBlock(ComplexLink relation, int blockId)
        {
            return (relation.InitiativeParamCollection != null && relation.InitiativeParamCollection.Any(x => x.BlockId == blockId))
                || (relation.PassivityBlockCollection != null && relation.PassivityBlockCollection.Any(x => x.BlockId == blockId));
        }
    }
}
