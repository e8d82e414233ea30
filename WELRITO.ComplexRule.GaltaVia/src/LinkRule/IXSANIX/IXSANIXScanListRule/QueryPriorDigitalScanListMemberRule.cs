/*
 * Narrows the candidate list for a scan-list member row to channels that meet three conditions.
 * Each must carry the digital channel parameter, must not have quick GPS set to "1", and must not
 * already be held by another row of the table. The digital and quick GPS parameter ids come from
 * the relation's initiative parameters at indexes 3 and 2. A null or empty source is returned
 * unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX.IXSANIXScanListRule
{
    /// <summary>
    /// 扫描列表的组成元素必须是模拟通道
    /// </summary>
    public class QueryPriorDigitalScanListMemberRule : VirtualComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 7013;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Trunk;
        }

        #region Filter Source
        protected override List<CanUseItem> FilterSource(TemplateBase template, ComplexLink relation, QueryTableDataArgs args, List<CanUseItem> source)
        {
            int DigitalChannelTypeId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).ParamId;
            int QuickGPSId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            int PriorDigitalId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 4).ParamId;

            var parentTable = args.CurrentTable;
            var rowPara = args.CurrentRow;
            var rows = parentTable.RowParams.ToList();
            // Leaving out the current row keeps the channel it already holds selectable while it
            // is edited; with no current row, all rows are compared.
            if (rowPara != null)
            {
                rows = parentTable.RowParams.Except(new List<RowItemParam>() { rowPara }).ToList();
            }
            var usedRelatedRows = rows.Select(x => x.GetVirtualParamList().FirstOrDefault());

            if (source != null && source.Any())
            {
                source = source.Where(x =>
                    {
                        // Candidates without the digital channel parameter are rejected before any
                        // other test.
                        if (x.SourceItem.GetParamByParamId(DigitalChannelTypeId) == null)
                        {
                            return false;
                        }
                        if (x.SourceItem.GetParamByParamId(QuickGPSId).Value == "1")
                        {
                            return false;
                        }

                        // Only IndexPb is compared; the row's TypePb is not looked at, so a
                        // matching index excludes the candidate whatever its Type.
                        var hadS = usedRelatedRows.Any(p => p.IndexPb != null && p.IndexPb.Value == x.Index);
                        return !hadS;
                    }).ToList();
                return source;
            }
            return source;
        }
        #endregion
    }
}
