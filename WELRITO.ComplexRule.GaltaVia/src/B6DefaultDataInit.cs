/*
 * Builds the default template for a configuration with a single visible digital zone, with all
 * state kept in the shared args object from InitBase. InitCustomData rebuilds the digital channel
 * table only for model "B". It then recreates seven zone pages and six scan-list pages, passing
 * the new rows to ComplexLinkService.TryAppliedLink. InitCustomUI hides and locks zone pages 0–5,
 * renames later pages from the localized dictionary, and disables the scan-list fields. It also
 * gives digital and existing analog RX/TX fields one 27-entry choice list.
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
    /// B6代码复写了X5代码,方便我们做具体到机器类型的定制化修改
    /// </summary>
    public class B6DefaultDataInit : InitBase
    {
        /// <summary>
        /// Only forwards the args to InitBase; all the work happens in the overridden hooks.
        /// </summary>
        public B6DefaultDataInit(InitDefaultDataArgs initArgs) : base(initArgs)
        {
        }
        /// <summary>
        /// 创建自定义UI最后参考数据
        /// </summary>
        protected override void InitCustomUI()
        {
            //区域1-6隐藏，第7个区域已有区域重命名,其他区域字段不可编辑
            for (int i = 0; i < args.ZoneTable2D.TableParams.Count(); i++)// 遍历二维表中的每一项-B6
            {
                var par = args.ZoneTable2D.TableParams[i];// 通过表的索引获取列表的TableParam对象集
                // Pages 0–5 are hidden. Each page, hidden or not, is made non-editable at the
                // bottom of the loop.
                if (i < 6)
                {
                    par.Visiable = false;
                }
                else
                {
                    // A page from index 6 on is renamed only when its name does not already start
                    // with the localized zone word. The check reads 2 or 4 characters to match
                    // that word's length, and other lengths leave the name alone. The current name
                    // must be a key of ZoneNameDic, or the lookup throws.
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
            #region 数字通道页面设置
            //数字通道中别名为Input状态
            ParamBase digitalAlias = args.DigitalTable.DataTemplate.GetParamByParamId(args.DigitalAliasId);
            // The template alias becomes "CH D1" and loses its default-value flag, and both
            // scan-list fields are disabled on the template.
            ParamBase digitalUseScanList = args.DigitalTable.DataTemplate.GetParamByParamId(args.DigitalUseScanListId);
            ParamBase digitalScanList = args.DigitalTable.DataTemplate.GetParamByParamId(args.DigitalScanListId);
            digitalAlias.Value = "CH D1";
            digitalAlias.HadDefaultValue = false;
            digitalUseScanList.Enable = false;
            digitalScanList.Enable = false;
            // Twenty-seven entries in two runs, each entry 12500 apart: eleven from 424137500 to
            // 424262500, then sixteen from 448737500 to 448925000. The display text is the raw
            // digits with the decimal point six places from the right.
            List<string> ranges = new List<string>() {
                "RAM:424137500,UI:424.137500",
                "RAM:424150000,UI:424.150000",
                "RAM:424162500,UI:424.162500",
                "RAM:424175000,UI:424.175000",
                "RAM:424187500,UI:424.187500",
                "RAM:424200000,UI:424.200000",
                "RAM:424212500,UI:424.212500",
                "RAM:424225000,UI:424.225000",
                "RAM:424237500,UI:424.237500",
                "RAM:424250000,UI:424.250000",
                "RAM:424262500,UI:424.262500",
                "RAM:448737500,UI:448.737500",
                "RAM:448750000,UI:448.750000",
                "RAM:448762500,UI:448.762500",
                "RAM:448775000,UI:448.775000",
                "RAM:448787500,UI:448.787500",
                "RAM:448800000,UI:448.800000",
                "RAM:448812500,UI:448.812500",
                "RAM:448825000,UI:448.825000",
                "RAM:448837500,UI:448.837500",
                "RAM:448850000,UI:448.850000",
                "RAM:448862500,UI:448.862500",
                "RAM:448875000,UI:448.875000",
                "RAM:448887500,UI:448.887500",
                "RAM:448900000,UI:448.900000",
                "RAM:448912500,UI:448.912500",
                "RAM:448925000,UI:448.925000"};

            //RX换为下拉选择控件
            (new List<RowItemParam>(args.DigitalTable.RowParams) { args.DigitalTable.DataTemplate })
                .ForEach(x =>
                {
                    // The copy of RowParams plus the appended DataTemplate covers both existing
                    // rows and the template for rows added later.
                    ParamBase useScanList = x.GetParamByParamId(args.DigitalUseScanListId);
                    ParamBase scanListTurnOn = x.GetParamByParamId(args.DigitalScanListId);
                    ParamBase alias = x.GetParamByParamId(args.DigitalAliasId);
                    ParamBase rx = x.GetParamByParamId(args.DigitalRXId);
                    ParamBase tx = x.GetParamByParamId(args.DigitalTXId);

                    alias.HadDefaultValue = false;
                    useScanList.Enable = false;
                    scanListTurnOn.Enable = false;

                    // RX and TX default to 424137500, the first entry.
                    SetParamProperty(rx, ranges, "424137500");
                    SetParamProperty(tx, ranges, "424137500");
                });
            #endregion
            #region 模拟通道页面设置
            // Only existing analog rows are processed here, not the analog DataTemplate, and they
            // reuse the digital list.
            List<RowItemParam> analogRowItemParams = new List<RowItemParam>(args.AnalogTable.RowParams);
            analogRowItemParams.ForEach(x =>
            {
                ParamBase rx = x.GetParamByParamId(args.AnalogRXId);
                ParamBase tx = x.GetParamByParamId(args.AnalogTXId);

                ParamBase scanListTurnOn = x.GetParamByParamId(args.AnalogScanListId);
                x.GetParamByParamId(args.AnalogAliasId).HadDefaultValue = false;
                scanListTurnOn.Enable = false;

                SetParamProperty(rx, ranges, "424137500");
                SetParamProperty(tx, ranges, "424137500");

                // Besides the default passed to SetParamProperty, each existing analog row's RX
                // and TX values are set to 424137500 directly.
                rx.Value = "424137500";
                tx.Value = "424137500";
            });
            #endregion
        }
        /// <summary>
        /// 创建自定义初始模板数据
        /// </summary>
        protected override void InitCustomData()
        {
            CreateChannelData();//创建频道表数据
            args.ZoneTable2D.DeleteAllPages();// 先删除所有区域表数据
            // Always seven pages: six hidden category pages, then page 6 as the digital zone. No
            // analog zone page is made.
            int zoneCount = 7;
            for (int j = 0; j < zoneCount; j++)// 添加7页区域表二维表B6
            {
                args.ZoneTable2D.AddPage(true);
                TableParam columns = args.ZoneTable2D.TableParams[j];
                string key = string.Empty;
                string key2 = string.Empty;
                string key3 = string.Empty;
                // Separator between the localized zone word and "1-": empty for zh-CN, a single
                // space for any other language.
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
                        key = LanguagePackage.FindKey("Zone") + strtMode + "1-" + LanguagePackage.FindKey("Digital");
                        // Type "0" marks the digital zone, and "Z1" is its index prefix.
                        key2 = "0";
                        key3 = "Z1";
                        break;
                }
                // Keys for pages 0–5 are computed but not used. Only page 6 gets a type, a prefix
                // and channel rows.
                if (j > 5)
                {
                    // First throws if AttachedData lacks either id, so the page template must
                    // carry both.
                    ParamBase paramByCHType = columns.AttachedData.First(x => x.Id == args.ZoneTypeId);
                    ParamBase paramByIndex = columns.AttachedData.First(x => x.Id == args.ZoneIndexPrefixId);
                    paramByCHType.Value = key2;
                    paramByIndex.Value = key3;
                    SetTable2DChannel(args.ZoneTable2D, columns, key, key2, j, args.ZoneCHTypeId, true);//区域在数字通道下
                }
            }
            #region 创建扫描列表
            // The template row is cloned before DeleteAllPages removes its page. The first
            // scan-list page must hold at least one row for DeepClone to be reached.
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
                // For example, with pages 0–5 hidden only page 6 is visible. Scan page 0 takes
                // type "0", and pages 1–5 hold only the cloned row.
                if (j < genericZoneParams.Count)
                {
                    ParamBase param = genericZoneParams[j].AttachedData.First(x => x.Id == args.ZoneTypeId);
                    paramByCHType.Value = param.Value;
                    rows.AddRange(SetTable2DTableParamRows(args.ScanListTable2D, columns, columns.Name, paramByCHType.Value, j, args.ScanListCHTypeId, false));
                }
                // Both link calls run for every page, even those with only the cloned row, so
                // rows.Count is at least 1.
                ComplexLinkService.Instance.TryAppliedLink(this.args.Template, new BatchAddRowArgs(rows.Count, columns, rows));
                ComplexLinkService.Instance.TryAppliedLink(this.args.Template, new AddTableArgs(columns, args.ScanListTable2D));
            }
            #endregion
        }
        /// <summary>
        /// Returns the rows unchanged and ignores seq, so 2D pages add exactly the rows the caller
        /// built.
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
            // Only model "B" gets a rebuilt digital table. The analog table is not touched here,
            // and for other models this method changes nothing.
            if (args.ModelType == "B")
            {
                args.DigitalTable.DeleteAllRows();
                // Twenty-seven channels, one per entry of the RX/TX list, with the sixth argument
                // running from 1 to 27 and the last argument false. They are collected in rowItems
                // and passed on as one batch.
                AddDigitalChannel(rowItems, "424137500", "424137500", "CH D", "6", 1, false);
                AddDigitalChannel(rowItems, "424150000", "424150000", "CH D", "6", 2, false);
                AddDigitalChannel(rowItems, "424162500", "424162500", "CH D", "6", 3, false);
                AddDigitalChannel(rowItems, "424175000", "424175000", "CH D", "6", 4, false);
                AddDigitalChannel(rowItems, "424187500", "424187500", "CH D", "6", 5, false);
                AddDigitalChannel(rowItems, "424200000", "424200000", "CH D", "6", 6, false);
                AddDigitalChannel(rowItems, "424212500", "424212500", "CH D", "6", 7, false);
                AddDigitalChannel(rowItems, "424225000", "424225000", "CH D", "6", 8, false);
                AddDigitalChannel(rowItems, "424237500", "424237500", "CH D", "6", 9, false);
                AddDigitalChannel(rowItems, "424250000", "424250000", "CH D", "6", 10, false);
                AddDigitalChannel(rowItems, "424262500", "424262500", "CH D", "6", 11, false);
                AddDigitalChannel(rowItems, "448737500", "448737500", "CH D", "6", 12, false);
                AddDigitalChannel(rowItems, "448750000", "448750000", "CH D", "6", 13, false);
                AddDigitalChannel(rowItems, "448762500", "448762500", "CH D", "6", 14, false);
                AddDigitalChannel(rowItems, "448775000", "448775000", "CH D", "6", 15, false);
                AddDigitalChannel(rowItems, "448787500", "448787500", "CH D", "6", 16, false);
                AddDigitalChannel(rowItems, "448800000", "448800000", "CH D", "6", 17, false);
                AddDigitalChannel(rowItems, "448812500", "448812500", "CH D", "6", 18, false);
                AddDigitalChannel(rowItems, "448825000", "448825000", "CH D", "6", 19, false);
                AddDigitalChannel(rowItems, "448837500", "448837500", "CH D", "6", 20, false);
                AddDigitalChannel(rowItems, "448850000", "448850000", "CH D", "6", 21, false);
                AddDigitalChannel(rowItems, "448862500", "448862500", "CH D", "6", 22, false);
                AddDigitalChannel(rowItems, "448875000", "448875000", "CH D", "6", 23, false);
                AddDigitalChannel(rowItems, "448887500", "448887500", "CH D", "6", 24, false);
                AddDigitalChannel(rowItems, "448900000", "448900000", "CH D", "6", 25, false);
                AddDigitalChannel(rowItems, "448912500", "448912500", "CH D", "6", 26, false);
                AddDigitalChannel(rowItems, "448925000", "448925000", "CH D", "6", 27, false);
                ComplexLinkService.Instance.TryAppliedLink(args.Template, new BatchAddRowArgs(rowItems.Count, args.DigitalTable, rowItems));//关联该数据规则,--到频道表
            }
        }
        #endregion

    }
}
