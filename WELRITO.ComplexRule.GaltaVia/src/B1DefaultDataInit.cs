/*
 * Builds the default template for one radio configuration by overriding the InitBase hooks, with
 * all state kept in the shared args object. InitCustomData clears and refills the channel tables.
 * It then recreates the zone 2D table (eight pages for model "B", seven otherwise) and six
 * scan-list pages, passing each batch of new rows to ComplexLinkService.TryAppliedLink.
 * InitCustomUI restricts what the user sees: it hides and locks zone pages, renames the remaining
 * ones from the localized dictionary, disables the scan-list fields, and gives RX/TX a fixed list
 * of sixteen choices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DotNet.Language;
using CommonBase.BaseDefine;
using WELRITO.Data.BusinessData;
using WELRITO.Controls;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// B1代码复写了X5代码,方便我们做具体到机器类型的定制化修改
    /// </summary>
    public class B1DefaultDataInit : InitBase
    {
        /// <summary>
        /// Only forwards the args to InitBase; all the work happens in the overridden hooks.
        /// </summary>
        public B1DefaultDataInit(InitDefaultDataArgs initArgs) : base(initArgs)
        {
        }
        /// <summary>
        /// 创建自定义UI最后参考数据
        /// </summary>
        protected override void InitCustomUI()
        {
            //区域1-6隐藏，第7个区域已有区域重命名,其他区域字段不可编辑
            for (int i = 0; i < args.ZoneTable2D.TableParams.Count(); i++)
            {
                // Pages 0–5 are hidden. Every page, hidden or not, is made non-editable at the
                // bottom of the loop.
                var par = args.ZoneTable2D.TableParams[i];
                if (i < 6)
                {
                    par.Visiable = false;
                }
                else
                {
                    // A page from index 6 on is renamed only when its name does not already begin
                    // with the localized zone word. The check reads 2 or 4 characters to match
                    // that word's length, and any other length leaves the name as it is. The
                    // current name must be a key of ZoneNameDic, or the lookup throws.
                    string zoneTxt = LanguagePackage.FindKey("Zone");
                    if (zoneTxt.Length == 2)
                    {
                        if (par.Name.Substring(0, 2) != zoneTxt)
                        {
                            par.Name = args.ZoneNameDic[par.Name];
                        }
                    }
                    else if (zoneTxt.Length == 4)
                    {
                        if (par.Name.Substring(0, 4) != zoneTxt)
                        {
                            par.Name = args.ZoneNameDic[par.Name];
                        }
                    }
                }
                par.IsAllowEdit = false;
            }
            #region 模拟通道页面设置
            //模拟通道中别名为Input状态
            ParamBase analogAlias = args.AnalogTable.DataTemplate.GetParamByParamId(args.AnalogAliasId);
            // The data template's alias gets "CH A1" and loses its default-value flag. Scan-list
            // is disabled on the template here and on each row below.
            ParamBase analogScanList = args.AnalogTable.DataTemplate.GetParamByParamId(args.AnalogScanListId);
            analogAlias.Value = "CH A1";
            analogAlias.HadDefaultValue = false;
            analogScanList.Enable = false;
            // Each entry pairs a raw RAM value with its display text, which is the same digits
            // with the decimal point six places from the right. Consecutive entries differ by
            // 12500, giving sixteen steps from 446006250 to 446193750.
            List<string> ranges = new List<string>
            {
                "RAM:446006250,UI:446.006250",
                "RAM:446018750,UI:446.018750",
                "RAM:446031250,UI:446.031250",
                "RAM:446043750,UI:446.043750",
                "RAM:446056250,UI:446.056250",
                "RAM:446068750,UI:446.068750",
                "RAM:446081250,UI:446.081250",
                "RAM:446093750,UI:446.093750",
                "RAM:446106250,UI:446.106250",
                "RAM:446118750,UI:446.118750",
                "RAM:446131250,UI:446.131250",
                "RAM:446143750,UI:446.143750",
                "RAM:446156250,UI:446.156250",
                "RAM:446168750,UI:446.168750",
                "RAM:446181250,UI:446.181250",
                "RAM:446193750,UI:446.193750"
            };

            //RX换为下拉选择控件
            (new List<RowItemParam>(args.AnalogTable.RowParams) { args.AnalogTable.DataTemplate })
                .ForEach(x =>
                {
                    // The list built above copies RowParams, and its collection initializer
                    // appends DataTemplate. So the existing rows and the template for future rows
                    // are treated alike.
                    ParamBase rx = x.GetParamByParamId(args.AnalogRXId);
                    ParamBase tx = x.GetParamByParamId(args.AnalogTXId);
                    ParamBase scanListTurnOn = x.GetParamByParamId(args.AnalogScanListId);
                    x.GetParamByParamId(args.AnalogAliasId).HadDefaultValue = false;
                    scanListTurnOn.Enable = false;
                    // RX and TX both get the sixteen-entry list, with 446006250, the first entry,
                    // as the default.
                    SetParamProperty(rx, ranges, "446006250");
                    SetParamProperty(tx, ranges, "446006250");
                });
            #endregion
            #region 数字通道页面设置
            // Same pattern for the digital table: the template alias becomes "CH D1", and both
            // scan-list fields are disabled on the template.
            ParamBase digitalAlias = args.DigitalTable.DataTemplate.GetParamByParamId(args.DigitalAliasId);
            ParamBase digitalUseScanList = args.DigitalTable.DataTemplate.GetParamByParamId(args.DigitalUseScanListId);
            ParamBase digitalScanList = args.DigitalTable.DataTemplate.GetParamByParamId(args.DigitalScanListId);
            digitalAlias.Value = "CH D1";
            digitalAlias.HadDefaultValue = false;
            digitalUseScanList.Enable = false;
            digitalScanList.Enable = false;
            // A new list with the same sixteen entries replaces the variable's value. The analog
            // lambdas have already run, so the reassignment does not change what they received.
            ranges = new List<string> {
                "RAM:446006250,UI:446.006250",
                "RAM:446018750,UI:446.018750",
                "RAM:446031250,UI:446.031250",
                "RAM:446043750,UI:446.043750",
                "RAM:446056250,UI:446.056250",
                "RAM:446068750,UI:446.068750",
                "RAM:446081250,UI:446.081250",
                "RAM:446093750,UI:446.093750",
                "RAM:446106250,UI:446.106250",
                "RAM:446118750,UI:446.118750",
                "RAM:446131250,UI:446.131250",
                "RAM:446143750,UI:446.143750",
                "RAM:446156250,UI:446.156250",
                "RAM:446168750,UI:446.168750",
                "RAM:446181250,UI:446.181250",
                "RAM:446193750,UI:446.193750"};

            //RX换为下拉选择控件
            (new List<RowItemParam>(args.DigitalTable.RowParams) { args.DigitalTable.DataTemplate })
                .ForEach(x =>
                {
                    ParamBase useScanList = x.GetParamByParamId(args.DigitalUseScanListId);
                    ParamBase scanListTurnOn = x.GetParamByParamId(args.DigitalScanListId);
                    ParamBase alias = x.GetParamByParamId(args.DigitalAliasId);
                    ParamBase rx = x.GetParamByParamId(args.DigitalRXId);
                    ParamBase tx = x.GetParamByParamId(args.DigitalTXId);

                    alias.HadDefaultValue = false;
                    useScanList.Enable = false;
                    scanListTurnOn.Enable = false;

                    // Digital RX/TX default to 446106250, the ninth entry, rather than the first.
                    SetParamProperty(rx, ranges, "446106250");
                    SetParamProperty(tx, ranges, "446106250");
                });
            #endregion
        }
        /// <summary>
        /// 创建自定义初始模板数据
        /// </summary>
        protected override void InitCustomData()
        {
            // Channel tables are rebuilt before the zone and scan-list pages are recreated.
            CreateChannelData();
            args.ZoneTable2D.DeleteAllPages();
            // Model "B" gets an eighth page, index 7, for the digital zone; other models stop at
            // the analog zone on page 6.
            int zoneCount = args.ModelType == "B" ? 8 : 7;
            for (int j = 0; j < zoneCount; j++)
            {
                args.ZoneTable2D.AddPage(true);
                TableParam columns = args.ZoneTable2D.TableParams[j];
                string key = string.Empty;
                string key2 = string.Empty;
                string key3 = string.Empty;
                // Separator between the localized zone word and "1-". It is empty for zh-CN and a
                // single space otherwise, so the page name reads zone word, optional space, "1-",
                // then the analog or digital word.
                string strtMode = LanguagePackage.CurrentLanguageType == "zh-CN" ? "" : " ";
                switch (j)
                {
                    case 0:
                        key = LanguagePackage.FindKey("PublicCHA");
                        break;
                    case 1:
                        key = LanguagePackage.FindKey("LicensedCHA");
                        break;
                    case 2:
                        key = LanguagePackage.FindKey("CustomCHA");
                        break;
                    case 3:
                        key = LanguagePackage.FindKey("PublicCHD");
                        break;
                    case 4:
                        key = LanguagePackage.FindKey("LicensedCHD");
                        break;
                    case 5:
                        key = LanguagePackage.FindKey("CustomCHD");
                        break;
                    case 6:
                        key = LanguagePackage.FindKey("Zone") + strtMode + "1-" + LanguagePackage.FindKey("Analog");
                        // key2 is the zone type written to the page: "1" for the analog zone, "0"
                        // for the digital one. key3 is the index prefix, "Z1" for both.
                        key2 = "1";
                        key3 = "Z1";
                        break;
                    case 7:
                        key = LanguagePackage.FindKey("Zone") + strtMode + "1-" + LanguagePackage.FindKey("Digital");
                        key2 = "0";
                        key3 = "Z1";
                        break;
                }
                // Keys for pages 0–5 are computed but not used. Only pages 6 and 7 get a type, a
                // prefix and channel rows; earlier pages stay as AddPage created them.
                if (j > 5)
                {
                    // First throws if the page's AttachedData lacks either id, so the page
                    // template must carry both.
                    ParamBase paramByCHType = columns.AttachedData.First(x => x.Id == args.ZoneTypeId);
                    ParamBase paramByIndex = columns.AttachedData.First(x => x.Id == args.ZoneIndexPrefixId);
                    paramByCHType.Value = key2;
                    paramByIndex.Value = key3;
                    SetTable2DChannel(args.ZoneTable2D, columns, key, key2, j, args.ZoneCHTypeId, true);
                }
            }
            #region 创建扫描列表
            // A row from the first existing scan-list page is cloned before DeleteAllPages,
            // because that page is gone afterwards. The first page must hold at least one row for
            // DeepClone to be reached.
            var rowParam = args.ScanListTable2D.TableParams[0].RowParams.FirstOrDefault().DeepClone(false);
            args.ScanListTable2D.DeleteAllPages();
            int scanListCount = 6;
            // Only zone pages whose Visiable flag is set at this point supply channel types, and
            // they are matched to scan-list pages by position.
            var genericZoneParams = args.ZoneTable2D.TableParams.Where(x => x.Visiable).ToList();
            for (int j = 0; j < scanListCount; j++)
            {
                var rows = new List<RowItemParam>();
                // Each page gets its own clone, chained from the previous one, so no two pages
                // share a row object.
                rowParam = rowParam.DeepClone(false);

                args.ScanListTable2D.AddPage(true);
                TableParam columns = args.ScanListTable2D.TableParams[j];
                columns.RowParams.Add(rowParam);
                rows.Add(rowParam);
                ParamBase paramByCHType = columns.AttachedData.First(x => x.Id == args.DesignatedCHTypeId);
                // For example, with zone pages 0–5 hidden and model "B", the visible list is pages
                // 6 and 7. Scan page 0 takes type "1", page 1 takes "0", and pages 2–5 hold only
                // the cloned row.
                if (j < genericZoneParams.Count)
                {
                    ParamBase param = genericZoneParams[j].AttachedData.First(x => x.Id == args.ZoneTypeId);
                    paramByCHType.Value = param.Value;
                    rows.AddRange(SetTable2DTableParamRows(args.ScanListTable2D, columns, columns.Name, paramByCHType.Value, j, args.ScanListCHTypeId, false));
                }
                // Both link calls run for every page, including pages that got only the cloned
                // row, so rows.Count is at least 1.
                ComplexLinkService.Instance.TryAppliedLink(this.args.Template, new BatchAddRowArgs(rows.Count, columns, rows));
                ComplexLinkService.Instance.TryAppliedLink(this.args.Template, new AddTableArgs(columns, args.ScanListTable2D));
            }
            #endregion
        }
        /// <summary>
        /// Returns the rows unchanged and ignores seq, so 2D pages here add exactly the rows the
        /// caller built.
        /// </summary>
        protected override List<RowItemParam> Get2DTableAddRows(List<RowItemParam> rowItems, int seq)
        {
            return rowItems;
        }
        #region 机型定制化代码
        /// <summary>
        /// 创建频道表数据
        /// </summary>
        private void CreateChannelData()
        {
            List<RowItemParam> rowItems = new List<RowItemParam>();
            // Digital channels are rebuilt only for model "B"; for other models this method leaves
            // the digital table's rows as they are.
            if (args.ModelType == "B")
            {
                args.DigitalTable.DeleteAllRows();
                // Eight digital channels reuse entries 9–16 of the RX/TX list, with the sixth
                // argument stepping 1, 3, … 15. AddDigitalChannel fills rowItems, which is then
                // passed on as one batch.
                AddDigitalChannel(rowItems, "446106250", "446106250", "CH D", "7", 1, true);
                AddDigitalChannel(rowItems, "446118750", "446118750", "CH D", "7", 3, true);
                AddDigitalChannel(rowItems, "446131250", "446131250", "CH D", "7", 5, true);
                AddDigitalChannel(rowItems, "446143750", "446143750", "CH D", "7", 7, true);
                AddDigitalChannel(rowItems, "446156250", "446156250", "CH D", "7", 9, true);
                AddDigitalChannel(rowItems, "446168750", "446168750", "CH D", "7", 11, true);
                AddDigitalChannel(rowItems, "446181250", "446181250", "CH D", "7", 13, true);
                AddDigitalChannel(rowItems, "446193750", "446193750", "CH D", "7", 15, true);
                ComplexLinkService.Instance.TryAppliedLink(args.Template, new BatchAddRowArgs(rowItems.Count, args.DigitalTable, rowItems));
            }
            // The analog table is always cleared and refilled with sixteen rows named CH A1 to CH
            // A16. Here AddAnalogChannel returns each row, and the row is added to the list by the
            // caller.
            args.AnalogTable.DeleteAllRows();
            rowItems = new List<RowItemParam>();
            rowItems.Add(AddAnalogChannel("446006250", "446006250", "CH A1", "6", "1", "1", "948", "948"));
            rowItems.Add(AddAnalogChannel("446018750", "446018750", "CH A2", "6", "1", "1", "974", "974"));
            rowItems.Add(AddAnalogChannel("446031250", "446031250", "CH A3", "6", "1", "1", "1000", "1000"));
            rowItems.Add(AddAnalogChannel("446043750", "446043750", "CH A4", "6", "1", "1", "1035", "1035"));
            rowItems.Add(AddAnalogChannel("446056250", "446056250", "CH A5", "6", "1", "1", "1072", "1072"));
            rowItems.Add(AddAnalogChannel("446068750", "446068750", "CH A6", "6", "1", "1", "1109", "1109"));
            rowItems.Add(AddAnalogChannel("446081250", "446081250", "CH A7", "6", "1", "1", "1148", "1148"));
            rowItems.Add(AddAnalogChannel("446093750", "446093750", "CH A8", "6", "1", "1", "1188", "1188"));
            // Rows 9–16 reuse the first eight RX/TX values and differ in name and in the last two
            // arguments. Those two arguments rise from 948 to 1567 across all sixteen rows.
            rowItems.Add(AddAnalogChannel("446006250", "446006250", "CH A9", "6", "1", "1", "1230", "1230"));
            rowItems.Add(AddAnalogChannel("446018750", "446018750", "CH A10", "6", "1", "1", "1273", "1273"));
            rowItems.Add(AddAnalogChannel("446031250", "446031250", "CH A11", "6", "1", "1", "1318", "1318"));
            rowItems.Add(AddAnalogChannel("446043750", "446043750", "CH A12", "6", "1", "1", "1365", "1365"));
            rowItems.Add(AddAnalogChannel("446056250", "446056250", "CH A13", "6", "1", "1", "1413", "1413"));
            rowItems.Add(AddAnalogChannel("446068750", "446068750", "CH A14", "6", "1", "1", "1462", "1462"));
            rowItems.Add(AddAnalogChannel("446081250", "446081250", "CH A15", "6", "1", "1", "1514", "1514"));
            rowItems.Add(AddAnalogChannel("446093750", "446093750", "CH A16", "6", "1", "1", "1567", "1567"));
            // Unlike the digital rows, these are added whatever the model.
            ComplexLinkService.Instance.TryAppliedLink(args.Template, new BatchAddRowArgs(rowItems.Count, args.AnalogTable, rowItems));
        }
        #endregion
    }
}
