/*
 * Fills the analog channel, digital channel, zone and scan-list tables with default data, and
 * locks UI controls tied to those defaults. InitCustomData first rebuilds the channels: one
 * digital channel for model "B", and 80 analog channels for every model. Next it recreates the
 * zone pages: eight for model "B", seven otherwise. Last it builds six scan-list pages, each
 * taking its channel type from the visible zone page at the same position. InitCustomUI hides the
 * first six zone pages, renames later ones through args.ZoneNameDic, makes every zone page
 * read-only, and disables the scan-list fields of both channel tables. All steps share the args
 * object.
 */
namespace WELRITO.ComplexRule
{
    using CommonBase.BaseDefine;
    using DotNet.Language;
    using WELRITO.Data.BusinessData;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class U9AuDefaultDataInit : InitBase
    {
        public U9AuDefaultDataInit(InitDefaultDataArgs initArgs) : base(initArgs)
        {
        }

        protected override void InitCustomUI()
        {
            for (int i = 0; i < args.ZoneTable2D.TableParams.Count(); i++)
            {
                var zonePage = args.ZoneTable2D.TableParams[i];
                // Indices 0–5 are hidden. Only pages from index 6 on are checked for renaming, and
                // every page gets IsAllowEdit false after the branch.
                if (i < 6)
                {
                    zonePage.Visiable = false;
                }
                else
                {
                    string key = LanguagePackage.FindKey("Zone");
                    // The localized "Zone" text must be a 2- or 4-character prefix of the page
                    // name. Otherwise the name is replaced by the ZoneNameDic entry keyed by the
                    // current name. Keys of other lengths skip renaming. The name must be at least
                    // as long as the key for Substring to succeed.
                    if (key.Length == 2)
                    {
                        if (zonePage.Name.Substring(0, 2) != key)
                        {
                            zonePage.Name = args.ZoneNameDic[zonePage.Name];
                        }
                    }
                    else if ((key.Length == 4) && (zonePage.Name.Substring(0, 4) != key))
                    {
                        zonePage.Name = args.ZoneNameDic[zonePage.Name];
                    }
                }
                zonePage.IsAllowEdit = false;
            }

            var analogAliasParam = args.AnalogTable.DataTemplate.GetParamByParamId(args.AnalogAliasId);
            var analogScanListParam = args.AnalogTable.DataTemplate.GetParamByParamId(args.AnalogScanListId);
            // The analog template row gets alias "CH A1", and its single scan-list field is
            // disabled. Unlike the digital table, the analog table has no separate use-scan-list
            // parameter here.
            analogAliasParam.Value = "CH A1";
            analogAliasParam.HadDefaultValue = false;
            analogScanListParam.Enable = false;
            // Each existing analog row gets the same flags as the template, but its alias value is
            // kept. Both lookups are used without a null check, so each row must contain both
            // parameter ids.
            var analogRows = new List<RowItemParam>(args.AnalogTable.RowParams);
            analogRows.ForEach(x =>
            {
                var scanListParam = x.GetParamByParamId(args.AnalogScanListId);
                var aliasParam = x.GetParamByParamId(args.AnalogAliasId);
                aliasParam.HadDefaultValue = false;
                scanListParam.Enable = false;
            });


            var digitalAliasParam = args.DigitalTable.DataTemplate.GetParamByParamId(args.DigitalAliasId);
            var digitalUseScanListParam = args.DigitalTable.DataTemplate.GetParamByParamId(args.DigitalUseScanListId);
            var digitalScanListParam = args.DigitalTable.DataTemplate.GetParamByParamId(args.DigitalScanListId);
            // Same treatment for the digital table: the template alias becomes "CH D1", and both
            // scan-list fields are disabled on the template and on each existing row.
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

        protected override void InitCustomData()
        {
            CreateChannelData();
            args.ZoneTable2D.DeleteAllPages();
            // Model "B" gets an eighth page (index 7) for the digital zone. For other models the
            // loop stops after the analog zone at index 6, so no digital zone page is created.
            int zonePageCount = (args.ModelType == "B") ? 8 : 7;
            for (int i = 0; i < zonePageCount; i++)
            {
                args.ZoneTable2D.AddPage(true);
                TableParam zonePage = args.ZoneTable2D.TableParams[i];
                string zoneName = string.Empty;
                string zoneType = string.Empty;
                string indexPrefix = string.Empty;
                // The separator is empty for zh-CN and a space otherwise. If FindKey returned
                // "Zone" and "Analog", index 6 would be "Zone 1-Analog", or "Zone1-Analog" under
                // zh-CN.
                string separator = (LanguagePackage.CurrentLanguageType == "zh-CN") ? "" : " ";
                switch (i)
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
                        // The analog zone is marked with type "1" and the digital zone with type
                        // "0". Both use index prefix "Z1", so the two zone pages are told apart by
                        // type, not by prefix.
                        zoneType = "1";
                        indexPrefix = "Z1";
                        break;

                    case 7:
                        zoneName = LanguagePackage.FindKey("Zone") + separator + "1-" + LanguagePackage.FindKey("Digital");
                        zoneType = "0";
                        indexPrefix = "Z1";
                        break;
                }
                // Only indices 6 and 7 set zone type, index prefix and channels. Pages 0–5 stay as
                // AddPage created them.
                if (i > 5)
                {
                    // First throws InvalidOperationException if the page has no attached parameter
                    // with that id.
                    var zoneTypeParam = zonePage.AttachedData.First(x => x.Id == args.ZoneTypeId);
                    var indexPrefixParam = zonePage.AttachedData.First(x => x.Id == args.ZoneIndexPrefixId);
                    zoneTypeParam.Value = zoneType;
                    indexPrefixParam.Value = indexPrefix;
                    SetTable2DChannel(args.ZoneTable2D, zonePage, zoneName, zoneType, i, args.ZoneCHTypeId, true);
                }
            }

            //扫描列表
            var pageFirstRow = args.ScanListTable2D.TableParams[0].RowParams.FirstOrDefault().DeepClone(false);
            // The row template was cloned from the first row of page 0 on the line above, before
            // this deletion removes that page. An empty table, or a page 0 with no rows, makes
            // that clone fail.
            args.ScanListTable2D.DeleteAllPages();
            int pageCount = 6; // 显示页数
            // Visibility is read at this moment. Scan-list page i pairs with the i-th visible zone
            // page, so its designated channel type comes from that zone's type value.
            var allVisiableZone = args.ZoneTable2D.TableParams.Where(x => x.Visiable).ToList();
            for (int i = 0; i < pageCount; i++)
            {
                List<RowItemParam> rowItems = new List<RowItemParam>();

                // Each page receives a new clone of the previous clone, so no row object is shared
                // between pages.
                pageFirstRow = pageFirstRow.DeepClone(false);
                args.ScanListTable2D.AddPage(true);
                var scanListPage = args.ScanListTable2D.TableParams[i];
                scanListPage.RowParams.Add(pageFirstRow);
                rowItems.Add(pageFirstRow);
                string rowItemName = (LanguagePackage.FindKey("ScanList") + " " + (i + 1));
                var designatedChTypeParam = scanListPage.AttachedData.First(x => x.Id == args.DesignatedCHTypeId);
                // Pages beyond the visible-zone count get only the cloned first row, and their
                // designated channel type is left as the page had it.
                if (i < allVisiableZone.Count)
                {
                    var zoneTypeParam = allVisiableZone[i].AttachedData.First(x => x.Id == args.ZoneTypeId);
                    designatedChTypeParam.Value = zoneTypeParam.Value;
                    rowItems.AddRange(SetTable2DTableParamRows(args.ScanListTable2D, scanListPage, scanListPage.Name, designatedChTypeParam.Value, i, args.ScanListCHTypeId, false));
                }
                // The row batch link is applied before the page link, once for each of the six
                // pages.
                ComplexLinkService.Instance.TryAppliedLink(args.Template, new BatchAddRowArgs(rowItems.Count, scanListPage, rowItems));
                ComplexLinkService.Instance.TryAppliedLink(args.Template, new AddTableArgs(scanListPage, args.ScanListTable2D));
            }
        }

        /// <summary>
        /// Passes the rows through unchanged and ignores pageIndex.
        /// </summary>
        protected override List<RowItemParam> Get2DTableAddRows(List<RowItemParam> rowItems, int pageIndex)
        {
            return rowItems;
        }

        #region CreateChannelData
        private void CreateChannelData()
        {
            List<RowItemParam> rows = new List<RowItemParam>();
            // The digital table is emptied and refilled with a single channel only for model "B".
            // Its batch link is applied before the analog table is touched.
            if (args.ModelType == "B")
            {
                args.DigitalTable.DeleteAllRows();
                AddDigitalChannel(rows, "436312500", "436312500", "CH D", "7", 1);
                ComplexLinkService.Instance.TryAppliedLink(args.Template, new BatchAddRowArgs(rows.Count, args.DigitalTable, rows));
            }

            //模拟信道默认数据
            args.AnalogTable.DeleteAllRows();
            // The analog table was emptied on the line above for every model type. All 80 rows are
            // collected first and then linked in one batch at the end.
            rows = new List<RowItemParam>();
            // In CH01–CH08 the second value is 750000 greater than the first (477175000 −
            // 476425000 = 750000). From CH09 on, the two values are equal. First values rise by
            // 25000 per channel up to CH40 at 477400000.
            rows.Add(AddAnalogChannel("476425000", "477175000", "CB CH01"));
            rows.Add(AddAnalogChannel("476450000", "477200000", "CB CH02"));
            rows.Add(AddAnalogChannel("476475000", "477225000", "CB CH03"));
            rows.Add(AddAnalogChannel("476500000", "477250000", "CB CH04"));
            rows.Add(AddAnalogChannel("476525000", "477275000", "CB CH05"));
            rows.Add(AddAnalogChannel("476550000", "477300000", "CB CH06"));
            rows.Add(AddAnalogChannel("476575000", "477325000", "CB CH07"));
            rows.Add(AddAnalogChannel("476600000", "477350000", "CB CH08"));
            rows.Add(AddAnalogChannel("476625000", "476625000", "CB CH09"));
            rows.Add(AddAnalogChannel("476650000", "476650000", "CB CH10"));
            rows.Add(AddAnalogChannel("476675000", "476675000", "CB CH11"));
            rows.Add(AddAnalogChannel("476700000", "476700000", "CB CH12"));
            rows.Add(AddAnalogChannel("476725000", "476725000", "CB CH13"));
            rows.Add(AddAnalogChannel("476750000", "476750000", "CB CH14"));
            rows.Add(AddAnalogChannel("476775000", "476775000", "CB CH15"));
            rows.Add(AddAnalogChannel("476800000", "476800000", "CB CH16"));
            rows.Add(AddAnalogChannel("476825000", "476825000", "CB CH17"));
            rows.Add(AddAnalogChannel("476850000", "476850000", "CB CH18"));
            rows.Add(AddAnalogChannel("476875000", "476875000", "CB CH19"));
            rows.Add(AddAnalogChannel("476900000", "476900000", "CB CH20"));
            rows.Add(AddAnalogChannel("476925000", "476925000", "CB CH21"));
            // CH22 and CH23 pass true as a fifth argument. CH61–CH63 are the only other rows that
            // do, and all remaining rows omit it.
            rows.Add(AddAnalogChannel("476950000", "476950000", "CB CH22", true));
            rows.Add(AddAnalogChannel("476975000", "476975000", "CB CH23", true));
            rows.Add(AddAnalogChannel("477000000", "477000000", "CB CH24"));
            rows.Add(AddAnalogChannel("477025000", "477025000", "CB CH25"));
            rows.Add(AddAnalogChannel("477050000", "477050000", "CB CH26"));
            rows.Add(AddAnalogChannel("477075000", "477075000", "CB CH27"));
            rows.Add(AddAnalogChannel("477100000", "477100000", "CB CH28"));
            rows.Add(AddAnalogChannel("477125000", "477125000", "CB CH29"));
            rows.Add(AddAnalogChannel("477150000", "477150000", "CB CH30"));
            rows.Add(AddAnalogChannel("477175000", "477175000", "CB CH31"));
            rows.Add(AddAnalogChannel("477200000", "477200000", "CB CH32"));
            rows.Add(AddAnalogChannel("477225000", "477225000", "CB CH33"));
            rows.Add(AddAnalogChannel("477250000", "477250000", "CB CH34"));
            rows.Add(AddAnalogChannel("477275000", "477275000", "CB CH35"));
            rows.Add(AddAnalogChannel("477300000", "477300000", "CB CH36"));
            rows.Add(AddAnalogChannel("477325000", "477325000", "CB CH37"));
            rows.Add(AddAnalogChannel("477350000", "477350000", "CB CH38"));
            rows.Add(AddAnalogChannel("477375000", "477375000", "CB CH39"));
            rows.Add(AddAnalogChannel("477400000", "477400000", "CB CH40"));
            // CH41–CH80 repeat the CH01–CH40 pattern shifted by 12500: CH41 starts at 476425000 +
            // 12500 = 476437500. The pair in CH41–CH48 again differs by 750000, and from CH49 on
            // the two values are equal.
            rows.Add(AddAnalogChannel("476437500", "477187500", "CB CH41"));
            rows.Add(AddAnalogChannel("476462500", "477212500", "CB CH42"));
            rows.Add(AddAnalogChannel("476487500", "477237500", "CB CH43"));
            rows.Add(AddAnalogChannel("476512500", "477262500", "CB CH44"));
            rows.Add(AddAnalogChannel("476537500", "477287500", "CB CH45"));
            rows.Add(AddAnalogChannel("476562500", "477312500", "CB CH46"));
            rows.Add(AddAnalogChannel("476587500", "477337500", "CB CH47"));
            rows.Add(AddAnalogChannel("476612500", "477362500", "CB CH48"));
            rows.Add(AddAnalogChannel("476637500", "476637500", "CB CH49"));
            rows.Add(AddAnalogChannel("476662500", "476662500", "CB CH50"));
            rows.Add(AddAnalogChannel("476687500", "476687500", "CB CH51"));
            rows.Add(AddAnalogChannel("476712500", "476712500", "CB CH52"));
            rows.Add(AddAnalogChannel("476737500", "476737500", "CB CH53"));
            rows.Add(AddAnalogChannel("476762500", "476762500", "CB CH54"));
            rows.Add(AddAnalogChannel("476787500", "476787500", "CB CH55"));
            rows.Add(AddAnalogChannel("476812500", "476812500", "CB CH56"));
            rows.Add(AddAnalogChannel("476837500", "476837500", "CB CH57"));
            rows.Add(AddAnalogChannel("476862500", "476862500", "CB CH58"));
            rows.Add(AddAnalogChannel("476887500", "476887500", "CB CH59"));
            rows.Add(AddAnalogChannel("476912500", "476912500", "CB CH60"));
            rows.Add(AddAnalogChannel("476937500", "476937500", "CB CH61", true));
            rows.Add(AddAnalogChannel("476962500", "476962500", "CB CH62", true));
            rows.Add(AddAnalogChannel("476987500", "476987500", "CB CH63", true));
            rows.Add(AddAnalogChannel("477012500", "477012500", "CB CH64"));
            rows.Add(AddAnalogChannel("477037500", "477037500", "CB CH65"));
            rows.Add(AddAnalogChannel("477062500", "477062500", "CB CH66"));
            rows.Add(AddAnalogChannel("477087500", "477087500", "CB CH67"));
            rows.Add(AddAnalogChannel("477112500", "477112500", "CB CH68"));
            rows.Add(AddAnalogChannel("477137500", "477137500", "CB CH69"));
            rows.Add(AddAnalogChannel("477162500", "477162500", "CB CH70"));
            rows.Add(AddAnalogChannel("477187500", "477187500", "CB CH71"));
            rows.Add(AddAnalogChannel("477212500", "477212500", "CB CH72"));
            rows.Add(AddAnalogChannel("477237500", "477237500", "CB CH73"));
            rows.Add(AddAnalogChannel("477262500", "477262500", "CB CH74"));
            rows.Add(AddAnalogChannel("477287500", "477287500", "CB CH75"));
            rows.Add(AddAnalogChannel("477312500", "477312500", "CB CH76"));
            rows.Add(AddAnalogChannel("477337500", "477337500", "CB CH77"));
            rows.Add(AddAnalogChannel("477362500", "477362500", "CB CH78"));
            rows.Add(AddAnalogChannel("477387500", "477387500", "CB CH79"));
            rows.Add(AddAnalogChannel("477412500", "477412500", "CB CH80"));
            // Links the whole analog set in one batch, with rows.Count equal to 80.
            ComplexLinkService.Instance.TryAppliedLink(args.Template, new BatchAddRowArgs(rows.Count, args.AnalogTable, rows));
        }
        #endregion
    }
}
