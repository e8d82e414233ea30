using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;

namespace WELRITO.DataManager
{
    using ComplexRule = WELRITO.Config.ComplexRule;

    /// <summary>
    /// The complex rules of the table blocks (ComplexRuleConfig.config, as 004's
    /// SerializeVirtualParamsConfig reads it): which block's rows point at rows of other blocks,
    /// through which index, type and alias parameters. Callers name it in the WELRITO.DataManager
    /// namespace; it is built with the link rule base.
    /// </summary>
    public class ComplexRelateAdapter
    {
        private static readonly object _lockObj = new object();
        private static ComplexRelateAdapter _instance;

        public static ComplexRelateAdapter Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        if (_instance == null)
                        {
                            _instance = new ComplexRelateAdapter();
                        }
                    }
                }
                return _instance;
            }
        }

        private List<ComplexRule> Rules
        {
            get { return SerializeVirtualParamsConfig.Instance.Config.ComplexRuleCollection ?? new List<ComplexRule>(); }
        }

        /// <summary>
        /// The (first) complex rule of the block, or null when the block has none.
        /// </summary>
        public ComplexRule GetComplexRule(int blockId)
        {
            return Rules.FirstOrDefault(x => x.BlockID == blockId);
        }

        public ComplexRule FindComplexRule(int blockId)
        {
            return GetComplexRule(blockId);
        }

        public IEnumerable<ComplexRule> GetComplexRules(int blockId)
        {
            return Rules.Where(x => x.BlockID == blockId).ToList();
        }

        public bool IsComplexRule(int blockId)
        {
            return GetComplexRule(blockId) != null;
        }

        /// <summary>
        /// The blocks whose rule relates them to the given block (their rows point at its rows);
        /// includeSelf puts the block itself first.
        /// </summary>
        public List<int> GetRelated1D_BlockId(int blockId, bool includeSelf)
        {
            var result = Rules.Where(x => x.RelatedBlockCollection != null && x.RelatedBlockCollection.Any(r => r.BlockID == blockId))
                .Select(x => x.BlockID).Distinct().ToList();
            if (includeSelf && !result.Contains(blockId))
            {
                result.Insert(0, blockId);
            }
            return result;
        }

        /// <summary>
        /// The index parameter of the block's rule (the column that holds the related row's index),
        /// or -1 when the block has no rule.
        /// </summary>
        public int Get2DBlockIndex_ParamId(int blockId)
        {
            var rule = GetComplexRule(blockId);
            return rule == null ? -1 : rule.IndexParamId;
        }

        /// <summary>
        /// The type parameter of the block's rule, or -1 when the block has no rule.
        /// </summary>
        public int Get_TypeParamId(int blockId)
        {
            var rule = GetComplexRule(blockId);
            return rule == null ? -1 : rule.TypeParamId;
        }

        /// <summary>
        /// True when a rule names the parameter as one the user may not edit.
        /// </summary>
        public bool IsNotAllowEditParamId(int paramId)
        {
            return Rules.Any(x => x.NotAllowEditParamId != 0 && x.NotAllowEditParamId == paramId);
        }
    }
}
