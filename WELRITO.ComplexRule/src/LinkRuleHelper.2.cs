/*
 * Finds the index param of a CanUseItem's source row under the complex rule of a given block. It
 * goes from the rule to the related-block entry for the row's block, then to the row's param with
 * that entry's IndexParamId, and returns null when any step is missing.
 */
using System.Linq;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    public class LinkRuleHelper
    {
        public static LinkRuleHelper _instance;
        public static LinkRuleHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new LinkRuleHelper();
                }
                return _instance;
            }
        }
        public WELRITO.Data.BusinessData.ParamBase GetIndexPbOfRelateRow(int blockId, CanUseItem item)
        {
            WELRITO.Data.BusinessData.ParamBase result = null;
            var complexRule = ComplexRelateAdapter.Instance.GetComplexRule(blockId);
            if (complexRule == null) return result;
            if (item.SourceItem == null) return result;
            int rowBlockId = item.SourceItem.BlockID;
            // Only the first related entry for the row's block is used.
            var relatedRule = complexRule.RelatedBlockCollection.FirstOrDefault(x => x.BlockID == rowBlockId);
            if (relatedRule == null) return result;
            result = item.SourceItem.GetParamByParamId(relatedRule.IndexParamId);
            return result;
        }
    }
}
