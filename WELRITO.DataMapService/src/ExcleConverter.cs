/*
 * Turns the sheets read from a workbook into one FileBusinessData. Normal sheets become parameter
 * pages, which must hold terminal information or an ErrorCodeException is thrown. Terminal data is
 * then pulled from those pages. Table and Table2D sheets are converted on two tasks, each filling
 * a different property of the result, and the method waits for both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Plug.Excle.IService;
using WELRITO.BusinessData;
using System.Threading.Tasks;
using Sharp.Common;
using DotNet.Log4Net;
using WELRITO.DataMapService.Extensions;
using WELRITO.ErrorService;

namespace WELRITO.DataMapService
{
    public class ExcleConverter : InstanceBase<ExcleConverter>
    {
        public ExcleConverter()
        {
            
        }

        public FileBusinessData Convert(List<SheetInfo> sheets)
        {
            FileBusinessData data = new FileBusinessData();
            // An empty or null sheet list returns an empty result and skips the terminal
            // information check below.
            if (sheets == null || !sheets.Any()) return data;
            
            var paramSheets = sheets.Where(x => x.SheetType == SheetType.Normal);
            if (paramSheets != null && paramSheets.Any())
            {
                data.ParamPagesData = paramSheets.ConvertGroupSheets();
            }
            // With no Normal sheets, ParamPagesData keeps its initial value, and this check alone
            // decides whether the call throws.
            if (!data.ParamPagesData.IsContainTerminalInfo())
                throw new ErrorCodeException(1245186, "未包含机型信息");
            data.TerminalData = data.ParamPagesData.GetTerminalInfo();
            lock (data)
            {
                var demin1Task = new Task(() =>
                {
                    var tables = sheets.Where(x => x.SheetType == SheetType.Table);
                    if (tables != null && tables.Any())
                    {
                        data.TablesData = tables.ConvertTableSheets();
                    }
                });
                var demin2Task = new Task(() =>
                {
                    var table2ds = sheets.Where(x => x.SheetType == SheetType.Table2D);
                    if (table2ds != null && table2ds.Any())
                    {
                        data.Table2DsData =table2ds.ConvertTable2dSheets();
                    }
                });
                demin1Task.Start();
                demin2Task.Start();
                // Waiting on both tasks means TablesData and Table2DsData are set before data is
                // returned; an exception in either task surfaces from WaitAll as an
                // AggregateException.
                Task.WaitAll(demin1Task, demin2Task);
            }            
            return data;
        }

        private List<ParamPageInformation> ConvertGroupSheets(IEnumerable<SheetInfo> sheets)
        {
            List<ParamPageInformation> result = new List<ParamPageInformation>();
            foreach (var item in sheets)
            {
                // The cast assumes each sheet carries a Groups payload, and any other SheetData
                // type throws InvalidCastException.
                var groups = (Groups)item.SheetData;
                ParamPageInformation info = new ParamPageInformation();
                info.PageName = item.Name;
                var paramGroups=groups.ToParamGroups();
                info.GroupData.AddRange(paramGroups);
            }
            return result;
        }
    }
}
