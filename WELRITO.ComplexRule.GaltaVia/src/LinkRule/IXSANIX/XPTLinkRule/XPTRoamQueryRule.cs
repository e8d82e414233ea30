/*
 * Filters the candidate items offered to a row of a query table. An item is dropped when its IP
 * connect param (initiative Index 1) is "0", or when another row already references it; a null or
 * empty source is returned unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX.XPTLinkRule
{
    public class XPTRoamQueryRule : VirtualComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 7010;
        }
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }

        protected override List<CanUseItem> FilterSource(TemplateBase template, ComplexLink relation, QueryTableDataArgs args, List<CanUseItem> source)
        {
            TableParam currentTable = args.CurrentTable;
            RowItemParam currentRow = args.CurrentRow;
            var existRows = currentTable.RowParams.ToList();
            if (currentRow != null)
            {
                // The row being edited is excluded so that its own current choice stays in the
                // list.
                existRows = currentTable.RowParams.Except(new List<RowItemParam>() { currentRow }).ToList();
            }
            // Each row's first virtual param gives the type and index that row points to.
            var usedRelatedRows = existRows.Select(x => x.GetVirtualParamList().FirstOrDefault());

            InitiativeParam IPConnectConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            if (source != null && source.Any())
            {
                source = source.Where(x =>
                {
                    if (x.SourceItem.GetParamByParamId(IPConnectConfig.ParamId).Value == "0")
                    {
                        return false;
                    }
                    // A row matches an item when their index values are equal and either their
                    // types are equal or the row has no type param; a row without an index param
                    // never matches.
                    return usedRelatedRows.Any(p => ((p.TypePb != null && p.TypePb.Value == x.Type) || p.TypePb == null) && p.IndexPb != null && p.IndexPb.Value == x.Index) ? false : true;
                }).ToList();
                return source;
            }

            return source;
        }
    }
}
