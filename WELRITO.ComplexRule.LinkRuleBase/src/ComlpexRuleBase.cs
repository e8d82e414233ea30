using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// Base of the complex link rules. A rule serves the relations (ComplexLink in
    /// ParamTemplate.config) whose LinkType equals its GetLinkType(). ComplexLinkService calls
    /// AppliedRule with the relation and the change (null args: the template is being loaded);
    /// AppliedRule works out the rule pattern, gathers the relation's initiative and passivity
    /// parameters and passivity blocks from the template, and hands them to the AppliedPassivity*
    /// methods that the rule overrides. What those return is what the change affected.
    /// </summary>
    public abstract class ComlpexRuleBase : LinkRuleBase, IComplexRule, IComlpexRuleBase, IComplexRuleBase, IRule, IComplexRuleService
    {
        /// <summary>
        /// The LinkType of the relations this rule serves.
        /// </summary>
        public abstract int GetLinkType();

        public abstract LinkProductType GetProdcutType();

        /// <summary>
        /// Order among the rules of one change (lower first); set by SetSerialNumber when the
        /// rules are loaded. A relation's own SerialNumber, when given, comes first.
        /// </summary>
        public int SerialNumber { get; protected set; }

        public virtual void SetSerialNumber()
        {
        }

        /// <summary>
        /// What the Calculate*RulePattern step found about the change, read by the AppliedPassivity*
        /// methods of the same call.
        /// </summary>
        protected int RulePattern { get; set; }

        /// <summary>
        /// False keeps the rule from running at all.
        /// </summary>
        public virtual bool IsNeedAppliedRule()
        {
            return true;
        }

        /// <summary>Pattern step of a parameter value change.</summary>
        public virtual void CalculateRulePattern(ComplexLink relation, ValueChangedArgs e)
        {
        }

        /// <summary>Pattern step of a value change in a table row.</summary>
        public virtual void CalculateRowItemRulePattern(ComplexLink relation, RowValueChangedArgs e)
        {
        }

        /// <summary>Pattern step of the other changes and of the template load (e null).</summary>
        public virtual void CalculateTableRulePattern(ComplexLink relation, BaseSourceArgs e)
        {
        }

        /// <summary>
        /// Applies the rule to one relation: the pattern step, then the query of a table's candidate
        /// rows (QueryTableDataArgs), or the parameter rule (through the row form of AppliedRule)
        /// and the block rule.
        /// </summary>
        public virtual LinkAffectedCollection AppliedRule(TemplateBase template, ComplexLink relation, BaseSourceArgs args)
        {
            var result = new LinkAffectedCollection();
            if (template == null || relation == null || !IsNeedAppliedRule())
            {
                return result;
            }

            if (args is ValueChangedArgs)
            {
                CalculateRulePattern(relation, (ValueChangedArgs)args);
            }
            else if (args is RowValueChangedArgs)
            {
                CalculateRowItemRulePattern(relation, (RowValueChangedArgs)args);
            }
            else
            {
                CalculateTableRulePattern(relation, args);
            }

            var row = args is IAffectedRow ? ((IAffectedRow)args).CurrentRow : null;
            var initiativeParamBases = GetParamBases(template, row, args, relation.InitiativeParamCollection?.Select(x => new KeyValuePair<int, int>(x.BlockId, x.ParamId)));
            var passivityBlockDatas = GetPassivityBlockDatas(template, relation);

            if (args is QueryTableDataArgs)
            {
                AddRange(result.AffectedRowDatas, AppliedPassivityQueryBlockRule(initiativeParamBases, passivityBlockDatas, relation, (QueryTableDataArgs)args, template));
                return result;
            }

            AddRange(result.AffectedParamBases, AppliedRule(template, row, relation, args));
            AddRange(result.AffectedBlockDatas, AppliedPassivityBlockRule(initiativeParamBases, passivityBlockDatas, relation, args, template));
            return result;
        }

        /// <summary>
        /// The parameter rule of one relation, with the parameters that lie in the given row taken
        /// from it.
        /// </summary>
        public virtual ICollection<ParamBase> AppliedRule(TemplateBase template, RowItemParam row, ComplexLink relation, BaseSourceArgs args)
        {
            if (template == null || relation == null)
            {
                return null;
            }
            var initiativeParamBases = GetParamBases(template, row, args, relation.InitiativeParamCollection?.Select(x => new KeyValuePair<int, int>(x.BlockId, x.ParamId)));
            var passivityParamBases = GetParamBases(template, row, args, relation.PassivityParamCollection?.Select(x => new KeyValuePair<int, int>(x.BlockId, x.ParamId)));
            return AppliedPassivityParamRule(initiativeParamBases, passivityParamBases, relation, args, template);
        }

        /// <summary>
        /// Changes the passivity parameters; returns those it changed (null: none).
        /// </summary>
        protected virtual ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            return null;
        }

        /// <summary>
        /// Changes the passivity blocks; returns those it changed (null: none).
        /// </summary>
        protected virtual ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            return null;
        }

        /// <summary>
        /// Gives (or sets) the candidate rows of the queried table; returns the rows built (null:
        /// none).
        /// </summary>
        protected virtual ICollection<RowItemParam> AppliedPassivityQueryBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas,
            ComplexLink relation, QueryTableDataArgs args, TemplateBase template = null)
        {
            return null;
        }

        /// <summary>
        /// Patterns of the rules that tell a stored value from one being edited.
        /// </summary>
        public static class ScenesType
        {
            public const int ALL = 0;
            public const int RaiseControlChanged = 1;
        }

        /// <summary>
        /// The editor's message handler (ComplexLinkService.MessageHandler), for rules that call it themselves.
        /// </summary>
        public Action<MessageEventArgs> MessageHandler
        {
            get { return ComplexLinkService.Instance.MessageHandler; }
        }

        /// <summary>
        /// Sets a parameter's range from a range string (GetRangeString); null leaves it as it is.
        /// </summary>
        protected void SetParamBaseRangeService(ParamBase paramBase, string range)
        {
            if (paramBase == null || range == null)
            {
                return;
            }
            paramBase.SetRange(range, true);
        }

        /// <summary>
        /// "RAM:[min,max],UI:[uiMin,uiMax],Step:1"; without both UI bounds the UI range repeats the RAM range.
        /// </summary>
        protected string GetRangeString(int min, int max, string uiMin = null, string uiMax = null)
        {
            if (uiMin == null || uiMax == null)
            {
                return string.Format("RAM:[{0},{1}],UI:[{2},{3}],Step:1", min, max, min, max);
            }
            return string.Format("RAM:[{0},{1}],UI:[{2},{3}],Step:1", min, max, uiMin, uiMax);
        }

        /// <summary>
        /// Shows a message to the user through ComplexLinkService.MessageHandler (synchronous, so a
        /// Confirm's answer is in e.IsCancel afterwards).
        /// </summary>
        protected void OnMessageHandler(MessageEventArgs e)
        {
            var handler = ComplexLinkService.Instance.MessageHandler;
            if (handler != null)
            {
                handler(e);
            }
        }

        /// <summary>
        /// Tells the editor which pages and categories to show, through
        /// ComplexLinkService.AuthorizationRelationHandler.
        /// </summary>
        protected void OnAuthorizationRelationHandler(AuthorizationRelationEventArgs e)
        {
            var handler = ComplexLinkService.Instance.AuthorizationRelationHandler;
            if (handler != null)
            {
                handler(e);
            }
        }

        /// <summary>
        /// The parameter of the relation's initiative entry with this Index, out of the given ones.
        /// </summary>
        protected ParamBase GetInitiativePbByRelationIndex(ComplexLink relation, ICollection<ParamBase> paramBases, int index)
        {
            var config = relation == null || relation.InitiativeParamCollection == null ? null
                : relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == index);
            return config == null || paramBases == null ? null : paramBases.FirstOrDefault(x => x != null && x.Id == config.ParamId);
        }

        /// <summary>
        /// The parameter of the relation's passivity entry with this Index, out of the given ones.
        /// </summary>
        protected ParamBase GetPassivityPbByRelationIndex(ComplexLink relation, ICollection<ParamBase> paramBases, int index)
        {
            var config = relation == null || relation.PassivityParamCollection == null ? null
                : relation.PassivityParamCollection.FirstOrDefault(x => x.Index == index);
            return config == null || paramBases == null ? null : paramBases.FirstOrDefault(x => x != null && x.Id == config.ParamId);
        }

        /// <summary>
        /// The block of the relation's initiative entry with this Index.
        /// </summary>
        protected BlockData GetInitiativeBlockDataByRelationIndex(ComplexLink relation, ICollection<ParamBase> initiativeParamBases, int index, TemplateBase template, bool isClone = false)
        {
            var config = relation == null || relation.InitiativeParamCollection == null ? null
                : relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == index);
            return config == null ? null : BlockDataFactory.Instance.FindBlockData(config.BlockId, template, isClone);
        }

        /// <summary>
        /// The block of the relation's passivity block entry with this Index: the given one when it
        /// is among them, else the template's.
        /// </summary>
        protected BlockData GetPassivityBlockDataByRelationIndex(ComplexLink relation, ICollection<BlockData> passivityBlockDatas, int index, TemplateBase template, bool isClone = false)
        {
            var config = relation == null || relation.PassivityBlockCollection == null ? null
                : relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == index);
            if (config == null)
            {
                return null;
            }
            var block = !isClone && passivityBlockDatas != null ? passivityBlockDatas.FirstOrDefault(x => x != null && x.ID == config.BlockId) : null;
            return block ?? BlockDataFactory.Instance.FindBlockData(config.BlockId, template, isClone);
        }

        /// <summary>
        /// The block of the relation's passivity parameter entry with this Index.
        /// </summary>
        protected BlockData GetPassivityBlockDataByRelationIndex(ComplexLink relation, ICollection<ParamBase> passivityParamBases, int index, TemplateBase template, bool isClone = false)
        {
            var config = relation == null || relation.PassivityParamCollection == null ? null
                : relation.PassivityParamCollection.FirstOrDefault(x => x.Index == index);
            return config == null ? null : BlockDataFactory.Instance.FindBlockData(config.BlockId, template, isClone);
        }

        /// <summary>
        /// The template's parameters with the given ids: the changed parameter itself, then those
        /// in the changed row (same block), then the template's own.
        /// </summary>
        private static List<ParamBase> GetParamBases(TemplateBase template, RowItemParam row, BaseSourceArgs args, IEnumerable<KeyValuePair<int, int>> blockParamIds)
        {
            var result = new List<ParamBase>();
            if (blockParamIds == null)
            {
                return result;
            }
            var current = args is IAffectedParamBase ? ((IAffectedParamBase)args).CurrentParamBase : null;
            foreach (var ids in blockParamIds)
            {
                ParamBase pb = null;
                if (current != null && current.Id == ids.Value)
                {
                    pb = current;
                }
                else if (row != null && row.BlockID == ids.Key)
                {
                    pb = row.GetParamByParamId(ids.Value);
                }
                if (pb == null)
                {
                    pb = template.GetParamBase(ids.Value);
                }
                if (pb != null && !result.Contains(pb))
                {
                    result.Add(pb);
                }
            }
            return result;
        }

        private static List<BlockData> GetPassivityBlockDatas(TemplateBase template, ComplexLink relation)
        {
            var result = new List<BlockData>();
            if (relation.PassivityBlockCollection == null)
            {
                return result;
            }
            foreach (var blockId in relation.PassivityBlockCollection.Select(x => x.BlockId).Distinct())
            {
                var block = BlockDataFactory.Instance.FindBlockData(blockId, template);
                if (block != null)
                {
                    result.Add(block);
                }
            }
            return result;
        }

        private static void AddRange<T>(ICollection<T> target, IEnumerable<T> items)
        {
            if (items == null)
            {
                return;
            }
            foreach (var item in items)
            {
                if (item != null && !target.Contains(item))
                {
                    target.Add(item);
                }
            }
        }
    }
}
