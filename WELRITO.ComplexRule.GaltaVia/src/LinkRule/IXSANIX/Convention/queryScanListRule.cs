/*
 * Filters the candidate channel list offered for a scan-list row. It keeps only channels that fit
 * the table's scan type and that no other row already uses. FilterSource reads five parameter ids
 * from the relation's initiative parameters by index, and reads the scan type and
 * designated-channel values from the table's attached data. It then tests each candidate's own
 * parameters against them. IsHP2 adds a model check, taken from the template's model number, that
 * removes further candidates in the analog branch and the mixed branch. A null or empty source is
 * returned as it is.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX.Convention
{
    public class queryScanListRule : VirtualComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 7009;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Trunk;
        }

        #region Filter Source
        protected override List<CanUseItem> FilterSource(TemplateBase template, ComplexLink relation, QueryTableDataArgs args, List<CanUseItem> source)
        {
            int DigitalChannelTypeId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).ParamId;
            int AnalogChannelTypeId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4).ParamId;
            int QuickGPSId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            int ScanTypeId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5).ParamId;
            int DesignatedCHChTypeId = relation.InitiativeParamCollection.FirstOrDefault(x =>x.Index == 6).ParamId;
            var parentTable = args.CurrentTable;
            var rowPara = args.CurrentRow;
            var rows = parentTable.RowParams.ToList();
            // The row being edited is left out of the comparison set, so the channel it already
            // holds still counts as available to it; with no current row, every row in the table
            // is compared.
            if (rowPara != null)
            {
                rows = parentTable.RowParams.Except(new List<RowItemParam>() { rowPara }).ToList();
            }
            // Takes the first virtual parameter of each other row; the query is lazy, so it is
            // evaluated again for every candidate in the filter below.
            var usedRelatedRows = rows.Select(x => x.GetVirtualParamList().FirstOrDefault());

            if (source != null && source.Any())
            {
                source = source.Where(x =>
                    {
                        // Both attached-data values are looked up again for every candidate, and
                        // each lookup gives the same table-level result.
                        var ScanTypeParam = parentTable.AttachedData.FirstOrDefault(u => u.Id == ScanTypeId);
                        var DesignatedCHChTypeParam = parentTable.AttachedData.FirstOrDefault(u => u.Id == DesignatedCHChTypeId);
                        // Scan type "1": any candidate carrying the digital channel parameter is
                        // dropped, so only candidates without it remain.
                        if (ScanTypeParam.Value.Equals("1"))//数字
                        {
                            var b = x.SourceItem.GetParamByParamId(DigitalChannelTypeId);
                            if (b != null)
                            {
                                return false;
                            }
                        }
                        else if (ScanTypeParam.Value.Equals("2"))//模拟
                        {
                            // Scan type "2": candidates with the analog parameter are dropped, and
                            // on an IsHP2 model every remaining candidate is dropped; otherwise
                            // those with quick GPS set to "1" are dropped.
                            var c = x.SourceItem.GetParamByParamId(AnalogChannelTypeId);
                            if (c != null)
                            {
                                return false;
                            }
                            if (IsHP2(template.ModelNumber))
                            {
                                return false;
                            }
                            if (x.SourceItem.GetParamByParamId(QuickGPSId).Value == "1")
                            {
                                return false;
                            }
                        } 
                        else
                        {
                            // Any other scan type value: digital candidates are dropped on an
                            // IsHP2 model, with quick GPS "1", or when the designated-channel
                            // value is "1"; analog candidates are dropped when it is "0".
                            if (x.SourceItem.GetParamByParamId(DigitalChannelTypeId) != null)
                            {
                                if (IsHP2(template.ModelNumber))
                                {
                                    return false;
                                }
                                if (x.SourceItem.GetParamByParamId(QuickGPSId).Value == "1")
                                {
                                    return false;
                                }
                                else if (DesignatedCHChTypeParam.Value == "1")
                                {
                                    return false;
                                }
                            }
                            if (x.SourceItem.GetParamByParamId(AnalogChannelTypeId) != null)
                            {
                                if (DesignatedCHChTypeParam.Value == "0")
                                {
                                    return false;
                                }
                            }
                        }

                        // A candidate counts as used when another row's IndexPb equals its Index
                        // and that row's TypePb is null or equals its Type; a null TypePb matches
                        // any type.
                        var hadS = usedRelatedRows.Any(p => (p.TypePb == null || (p.TypePb != null && p.TypePb.Value == x.Type)) && (p.IndexPb != null && p.IndexPb.Value == x.Index));
                        return !hadS;
                    }).ToList();
                return source;
            }
            return source;
        }

        private bool IsHP2(string modelNumber)
        {
            if (string.IsNullOrEmpty(modelNumber))
            {
                return false;
            }
            // Only the sixth character decides the result: a model number with 'A' at index 5
            // gives true, any other character there gives false, and null or empty gives false.
            if (modelNumber[5] == 'A')
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
