/*
 * Finds the index parameter of the source row behind a CanUseItem, using the link rule of the
 * given block and that rule's related-block entry for the row's block. It returns null when there
 * is no rule, no source row or no matching related-block entry.
 */
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System.Linq;

namespace WELRITO.ComplexRule
{
    public class LinkRuleHelper
    {
        /// <summary>
        /// Shared instance, created by the Instance getter on first access.
        /// </summary>
        public static LinkRuleHelper _instance = null;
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

        public ParamBase GetIndexPbOfRelateRow(int blockId, CanUseItem item)
        {
            ParamBase result = null;
            Config.ComplexRule cr = ComplexRelateAdapter.Instance.GetComplexRule(blockId);
            if (cr == null)
            {
                return result;
            }
            if (item.SourceItem == null)
            {
                return result;
            }
            int rowBlockId = item.SourceItem.BlockID;
            RelatedBlock rb = cr.RelatedBlockCollection.FirstOrDefault(x => x.BlockID == rowBlockId);
            if (rb == null)
            {
                return result;
            }
            // Can still be null if the source row has no parameter with that IndexParamId.
            result = item.SourceItem.GetParamByParamId(rb.IndexParamId);
            return result;
        }

    }
}
