/*
 * Filters the candidate items offered when a table is queried, for virtual link type 7001 of the
 * G2E product. Candidates are dropped when their channel mode status parameter is "0", their quick
 * GPS parameter is "1", or their IP interconnection parameter is "0". Candidates already used by
 * another row of the current table are dropped as well. The initiative parameters at relation
 * indexes 1 to 3 supply the ParamIds these checks read.
 */
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule
{
   public class QueryConventionalRoamListMemberRule : VirtualComlpexRuleBase
   {
       /// <summary>
       /// 获取联动类型
       /// </summary>
       /// <returns></returns>
       public override int GetLinkType()
       {
           return 7001;
       }

       /// <summary>
       /// 获取应用产品
       /// </summary>
       /// <returns></returns>
       public override LinkProductType GetProdcutType()
       {
           return LinkProductType.G2E;
       }

       protected override List<CanUseItem> FilterSource(TemplateBase template, ComplexLink relation, CommonBase.BaseDefine.QueryTableDataArgs args, List<CanUseItem> source)
       {
           TableParam table = args.CurrentTable;
           RowItemParam row = args.CurrentRow;

            List<RowItemParam> rows = table.RowParams.ToList();

            // The row being edited is left out of the used rows, so the entry it already holds
            // stays selectable.
            if (row != null)
            {
                rows = table.RowParams.Except(new List<RowItemParam>() { row }).ToList();
            }
            // Only each row's first virtual parameter is considered, and the sequence is read
            // again for every candidate checked.
            IEnumerable<VirtualParam> usedRelatedRows = rows.Select(x => x.GetVirtualParamList().FirstOrDefault());


           InitiativeParam channelModeStatusParamBase = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
           InitiativeParam QuickGPS = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
           InitiativeParam ipInterconnection = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3);


            // A null or empty source is returned unchanged.
            if (source != null && source.Any())
            {
                source = source.Where(x => {
                    if (x.SourceItem.GetParamByParamId(channelModeStatusParamBase.ParamId).Value == "0")
                    {
                        return false;
                    }

                    if (x.SourceItem.GetParamByParamId(QuickGPS.ParamId).Value == "1")
                    {
                        return false;
                    }

                    if (x.SourceItem.GetParamByParamId(ipInterconnection.ParamId).Value == "0")
                    {
                        return false;
                    }
                        
                    // An entry counts as taken when a row holds the same index and either has no
                    // type parameter or has a matching type; a row with no virtual parameters
                    // gives null here and is skipped.
                    return !usedRelatedRows.Any(p => p != null && (p.TypePb == null || (p.TypePb != null && p.TypePb.Value == x.Type)) && (p.IndexPb != null && p.IndexPb.Value == x.Index));
                }).ToList();

                return source;
            }

            return source;
        }
    }
}
