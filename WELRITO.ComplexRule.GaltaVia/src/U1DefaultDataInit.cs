/*
 * Builds the default channel, zone and scan-list data and sets the UI state of those tables,
 * working only through the args object held by the base class. InitCustomData first rebuilds the
 * digital and analog channel tables. It then recreates the zone pages: six category pages, then
 * one zone page or, for model type "B", two. Last, it rebuilds six scan-list pages and pairs each
 * with the zone page at the same position among the currently visible ones. InitCustomUI hides the
 * six category pages, locks every zone page and disables the scan-list fields of both channel
 * tables. Each row or page batch is passed to ComplexLinkService so linked rules run on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DotNet.Language;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    public class U1DefaultDataInit : InitBase
    {
        public U1DefaultDataInit(InitDefaultDataArgs initArgs)
            : base(initArgs)
        {

        }

        /// <summary>
        /// Zone pages from index 6 on whose name does not already start with the localized "Zone"
        /// text are renamed by looking the current name up in ZoneNameDic.
        /// </summary>
        protected override void InitCustomUI()
        {
            //初始化zonetable 
            for (int i = 0; i < args.ZoneTable2D.TableParams.Count(); i++)
            {
                var tableParam = args.ZoneTable2D.TableParams[i];
                // Indexes 0–5 are the category pages that InitCustomData creates before the zone
                // pages, so only zone pages stay visible.
                if (i < 6)
                {
                    tableParam.Visiable = false;
                }
                else
                {
                    string key = LanguagePackage.FindKey("Zone");
                    // Only localized keys of length 2 or 4 are compared, and any other length
                    // leaves the name unchanged. For example, with a 2-character key, a name whose
                    // first two characters differ from the key is replaced by its ZoneNameDic
                    // entry.
                    if (key.Length == 2)
                    {
                        if (tableParam.Name.Substring(0, 2) != key)
                        {
                            tableParam.Name = args.ZoneNameDic[tableParam.Name];
                        }
                    }
                    else if (key.Length == 4)
                    {
                        if (tableParam.Name.Substring(0, 4) != key)
                        {
                            tableParam.Name = args.ZoneNameDic[tableParam.Name];
                        }
                    }
                }

                // Runs for every page, hidden or visible, so no zone page can be edited.
                tableParam.IsAllowEdit = false;
            }


            //模拟
            ParamBase aliasParam = args.AnalogTable.DataTemplate.GetParamByParamId(args.AnalogAliasId);
            // The template row gets the default alias "CH A1" and a disabled scan list. Existing
            // rows below only get the flags and keep their own alias values.
            ParamBase analogScanListParam = args.AnalogTable.DataTemplate.GetParamByParamId(args.AnalogScanListId);
            aliasParam.Value = "CH A1";
            aliasParam.HadDefaultValue = false;
            analogScanListParam.Enable = false;


            var analogRows = new List<RowItemParam>(args.AnalogTable.RowParams);
            analogRows.ForEach(x =>
            {
                var scanListParam = x.GetParamByParamId(args.AnalogScanListId);
                var aliasParam1 = x.GetParamByParamId(args.AnalogAliasId);
                aliasParam1.HadDefaultValue = false;
                scanListParam.Enable = false;
            });


            //数字

            ParamBase digitalAliasParam = args.DigitalTable.DataTemplate.GetParamByParamId(args.DigitalAliasId);
            // The digital side follows the analog one but also disables the use-scan-list field.
            ParamBase digitalUseScanListParam = args.DigitalTable.DataTemplate.GetParamByParamId(args.DigitalUseScanListId);
            ParamBase digitalScanListParam = args.DigitalTable.DataTemplate.GetParamByParamId(args.DigitalScanListId);
            digitalAliasParam.Value = "CH D1";
            digitalAliasParam.HadDefaultValue = false;
            digitalUseScanListParam.Enable = false;
            digitalScanListParam.Enable = false;

            var digitalRows = new List<RowItemParam>(args.DigitalTable.RowParams);

            digitalRows.ForEach(x =>
            {
                var useScanListParam = x.GetParamByParamId(args.DigitalUseScanListId);
                var scanListParam = x.GetParamByParamId(args.DigitalScanListId);
                var aliasParam = x.GetParamByParamId(args.DigitalAliasId);
                aliasParam.HadDefaultValue = false;
                useScanListParam.Enable = false;
                scanListParam.Enable = false;
            });
        }

        /// <summary>
        /// Order matters: the scan-list pass reads the visibility and zone type of the zone pages
        /// built just before it, and CreateChannelData runs first.
        /// </summary>
        protected override void InitCustomData()
        {
            CreateChannelData();

            //创建区域符
            args.ZoneTable2D.DeleteAllPages();
            // Model "B" gets 8 pages (indexes 0–7, ending with an analog and a digital zone).
            // Every other model gets 7 pages, with the analog zone only, matching
            // CreateChannelData, which adds digital channels only for "B".
            int pageCount = ((args.ModelType == "B") ? 8 : 7);  // 区域符数量
            for (int index = 0; index < pageCount; index++)
            {
                args.ZoneTable2D.AddPage(true);
                TableParam tableParam = args.ZoneTable2D.TableParams[index];
                string zoneName = string.Empty;
                string zoneType = string.Empty;
                string indexPrefix = string.Empty;
                // For zh-CN the parts are joined with no space; otherwise the result is the "Zone"
                // key, a space, "1-", then the Analog or Digital key.
                string separator = ((LanguagePackage.CurrentLanguageType == "zh-CN") ? "" : " ");
                switch (index)
                {
                    case 0:
                        zoneName = LanguagePackage.FindKey("PublicCHA");
                        break;
                    case 1:
                        zoneName = LanguagePackage.FindKey("LicensedCHA");
                        break;
                    case 2:
                        zoneName = LanguagePackage.FindKey("CustomCHA");
                        break;
                    case 3:
                        zoneName = LanguagePackage.FindKey("PublicCHD");
                        break;
                    case 4:
                        zoneName = LanguagePackage.FindKey("LicensedCHD");
                        break;
                    case 5:
                        zoneName = LanguagePackage.FindKey("CustomCHD");
                        break;
                    case 6:
                        zoneName = LanguagePackage.FindKey("Zone") + separator + "1-" + LanguagePackage.FindKey("Analog");
                        zoneType = "1";
                        indexPrefix = "Z1";
                        break;
                    case 7:
                        zoneName = LanguagePackage.FindKey("Zone") + separator + "1-" + LanguagePackage.FindKey("Digital");
                        zoneType = "0";
                        indexPrefix = "Z1";
                        break;
                }
                // Only the zone pages (index 6 and 7) get a zone type, the index prefix "Z1" and
                // channels. The analog zone takes type "1" and the digital zone type "0". First
                // throws if a page lacks either attached parameter.
                if (index > 5)
                {
                    ParamBase zoneTypeParam = tableParam.AttachedData.First((ParamBase x) => x.Id == args.ZoneTypeId);
                    ParamBase indexPrefixParam = tableParam.AttachedData.First((ParamBase x) => x.Id == args.ZoneIndexPrefixId);

                    zoneTypeParam.Value = zoneType;
                    indexPrefixParam.Value = indexPrefix;
                    SetTable2DChannel(args.ZoneTable2D, tableParam, zoneName, zoneType, index, args.ZoneCHTypeId, true);
                }
            }

            // The first row of the first existing scan-list page is copied before the pages are
            // deleted, and it serves as the starting row of every new page.
            var allRows = args.ScanListTable2D.TableParams[0].RowParams.FirstOrDefault().DeepClone();
            //创建亮机默认扫描列表

            args.ScanListTable2D.DeleteAllPages();
            pageCount = 6;
            //可见的常用信道
            List<TableParam> visiableTableParams = args.ZoneTable2D.TableParams.Where(x => x.Visiable).ToList();
            for (int index = 0; index < pageCount; index++)
            {
                List<RowItemParam> tRows = new List<RowItemParam>();
                // Each pass clones again, so every page owns its own row instance instead of
                // sharing one.
                allRows = allRows.DeepClone();
                args.ScanListTable2D.AddPage(true);
                TableParam tableParam = args.ScanListTable2D.TableParams[index];
                tableParam.RowParams.Add(allRows);
                tRows.Add(allRows);
                //添加一个空行
                string str = LanguagePackage.FindKey("ScanList")
                    + " "
                    + (index+1).ToString();
                var channelParam = tableParam.AttachedData.First(x => x.Id == args.DesignatedCHTypeId);
                // Scan list n takes the zone type of the n-th visible zone page and gets rows from
                // SetTable2DTableParamRows. For example, with two visible zone pages, lists 1 and
                // 2 are filled this way, and lists 3–6 get only the copied row.
                if (index < visiableTableParams.Count)
                {
                    var zoneTypeParam = visiableTableParams[index].AttachedData.First(x => x.Id == args.ZoneTypeId);
                    channelParam.Value = zoneTypeParam.Value;
                    tRows.AddRange(SetTable2DTableParamRows(args.ScanListTable2D, tableParam, tableParam.Name, channelParam.Value, index, args.ScanListCHTypeId, false));
                }


                // The row batch is reported to the link service before the table-added event for
                // the same page.
                ComplexLinkService.Instance.TryAppliedLink(args.Template, new CommonBase.BaseDefine.BatchAddRowArgs(tRows.Count, tableParam, tRows));
                ComplexLinkService.Instance.TryAppliedLink(args.Template, new CommonBase.BaseDefine.AddTableArgs(tableParam, args.ScanListTable2D));
            }
        }

        /// <summary>
        /// Rows are returned unchanged, so no page-specific filtering is applied.
        /// </summary>
        protected override List<RowItemParam> Get2DTableAddRows(List<RowItemParam> rowItems, int pageIndex)
        {
            return rowItems;
        }

        /// <summary>
        /// Only model "B" gets a digital channel: the table is cleared and one row "CH D" is added.
        /// The analog table is always cleared and refilled with the single row "CH A1". Both rows
        /// use the same value for their two frequency arguments.
        /// </summary>
        private void CreateChannelData()
        {

            List<RowItemParam> rows = new List<RowItemParam>();
            //创建数字信道
            if (args.ModelType == "B")
            {
                //删除所有的数字信道
                args.DigitalTable.DeleteAllRows();

                AddDigitalChannel(rows, "436312500", "436312500", "CH D", "7", 1, false);
                ComplexLinkService.Instance.TryAppliedLink(args.Template, new CommonBase.BaseDefine.BatchAddRowArgs(rows.Count, args.DigitalTable, rows));
            }

            //创建模拟信道

            args.AnalogTable.DeleteAllRows();

            // A fresh list keeps the digital rows out of the analog batch.
            rows = new List<RowItemParam>();
            rows.Add(AddAnalogChannel("436312500", "436312500", "CH A1", "6", "", "", "", ""));

            ComplexLinkService.Instance.TryAppliedLink(args.Template, new CommonBase.BaseDefine.BatchAddRowArgs(rows.Count, args.AnalogTable, rows));
        }
    }
}
