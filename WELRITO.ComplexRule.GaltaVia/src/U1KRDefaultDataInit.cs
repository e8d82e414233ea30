/*
 * Builds default channel, zone and scan-list data, and locks the UI controls that go with those
 * defaults. InitCustomData runs in a fixed order: it rebuilds the digital channels first, then
 * recreates seven zone pages, then builds six scan-list pages. Each scan-list page takes its
 * channel type from a visible zone page, matched by position. InitCustomUI hides the first six
 * zone pages, renames later ones through args.ZoneNameDic, and disables the scan-list fields of
 * the digital table. All of these steps read and write the shared args object.
 */
namespace WELRITO.ComplexRule
{
    using CommonBase.BaseDefine;
    using DotNet.Language;
    using WELRITO.Data.BusinessData;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class U1KRDefaultDataInit : InitBase
    {
        public U1KRDefaultDataInit(InitDefaultDataArgs initArgs) : base(initArgs)
        {
        }

        protected override void InitCustomUI()
        {
            for (int i = 0; i < args.ZoneTable2D.TableParams.Count(); i++)
            {
                var zonePage = args.ZoneTable2D.TableParams[i];
                // Pages 0–5 are only hidden. Renaming applies to pages from index 6 on, and every
                // page leaves this loop with IsAllowEdit false.
                if (i < 6)
                {
                    zonePage.Visiable = false;
                }
                else
                {
                    string key = LanguagePackage.FindKey("Zone");
                    // The localized "Zone" text is tested as a prefix of the page name: 2 or 4
                    // characters, matching the key length. A name without that prefix is replaced
                    // by the ZoneNameDic entry keyed by its current name. A key of any other
                    // length leaves the name unchanged. Substring needs the name to be at least as
                    // long as the key.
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

            var digitalAliasParam = args.DigitalTable.DataTemplate.GetParamByParamId(args.DigitalAliasId);
            var digitalUseScanListParam = args.DigitalTable.DataTemplate.GetParamByParamId(args.DigitalUseScanListId);
            var digitalScanListParam = args.DigitalTable.DataTemplate.GetParamByParamId(args.DigitalScanListId);
            // The template row gets a fixed alias, and its scan-list fields are disabled. The loop
            // below sets the same flags on each existing row but keeps each row's alias value.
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
            //默认数据创建时只处理 公开A 授权A 自定义A 公开D 授权D 自定义D 区域1-数字 这些区域的默认值，不创建其他区域
            int zonePageCount = 7;
            for (int i = 0; i < zonePageCount; i++)
            {
                args.ZoneTable2D.AddPage(true);
                TableParam zonePage = args.ZoneTable2D.TableParams[i];
                string zoneName = string.Empty;
                string zoneType = string.Empty;
                string indexPrefix = string.Empty;
                // The separator is empty only for zh-CN. If FindKey returned "Zone" and "Digital",
                // index 6 would be named "Zone 1-Digital", or "Zone1-Digital" under zh-CN.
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
                        zoneName = LanguagePackage.FindKey("Zone") + separator + "1-" + LanguagePackage.FindKey("Digital");
                        zoneType = "0";
                        indexPrefix = "Z1";
                        break;
                }
                // Only index 6 passes this test, so it alone gets zone type "0", index prefix "Z1"
                // and channel setup. First throws if the page has no attached parameter with the
                // given id.
                if (i > 5)
                {
                    var zoneTypeParam = zonePage.AttachedData.First(x => x.Id == args.ZoneTypeId);
                    var indexPrefixParam = zonePage.AttachedData.First(x => x.Id == args.ZoneIndexPrefixId);
                    zoneTypeParam.Value = zoneType;
                    indexPrefixParam.Value = indexPrefix;
                    SetTable2DChannel(args.ZoneTable2D, zonePage, zoneName, zoneType, i, args.ZoneCHTypeId, true);
                }
            }

            //扫描列表
            var pageFirstRow = args.ScanListTable2D.TableParams[0].RowParams.FirstOrDefault().DeepClone(false);
            // The row template was cloned from page 0 just above, while that page still existed.
            // If the table has no page, or page 0 has no rows, that clone fails before anything is
            // deleted.
            args.ScanListTable2D.DeleteAllPages();
            int pageCount = 6; // 显示页数
            // Visibility is read here, so scan-list page i pairs with the i-th zone page that is
            // visible now, not with zone page i.
            var allVisiableZone = args.ZoneTable2D.TableParams.Where(x => x.Visiable).ToList();
            for (int i = 0; i < pageCount; i++)
            {
                List<RowItemParam> rowItems = new List<RowItemParam>();

                // Cloning again on every pass gives each page its own row object. Pages past the
                // visible-zone count get only this row.
                pageFirstRow = pageFirstRow.DeepClone(false);
                args.ScanListTable2D.AddPage(true);
                var scanListPage = args.ScanListTable2D.TableParams[i];
                scanListPage.RowParams.Add(pageFirstRow);
                rowItems.Add(pageFirstRow);
                string rowItemName = (LanguagePackage.FindKey("ScanList") + " " + (i + 1));
                var designatedChTypeParam = scanListPage.AttachedData.First(x => x.Id == args.DesignatedCHTypeId);
                if (i < allVisiableZone.Count)
                {
                    var zoneTypeParam = allVisiableZone[i].AttachedData.First(x => x.Id == args.ZoneTypeId);
                    designatedChTypeParam.Value = zoneTypeParam.Value;
                    rowItems.AddRange(SetTable2DTableParamRows(args.ScanListTable2D, scanListPage, scanListPage.Name, designatedChTypeParam.Value, i, args.ScanListCHTypeId, false));
                }
                // Links are applied per page, in this order: first the batch of rows (the cloned
                // row plus any rows from SetTable2DTableParamRows), then the page itself.
                ComplexLinkService.Instance.TryAppliedLink(args.Template, new BatchAddRowArgs(rowItems.Count, scanListPage, rowItems));
                ComplexLinkService.Instance.TryAppliedLink(args.Template, new AddTableArgs(scanListPage, args.ScanListTable2D));
            }
        }

        /// <summary>
        /// Returns the list as given and ignores pageIndex.
        /// </summary>
        protected override List<RowItemParam> Get2DTableAddRows(List<RowItemParam> rowItems, int pageIndex)
        {
            return rowItems;
        }

        #region CreateChannelData
        private void CreateChannelData()
        {
            List<RowItemParam> rows = new List<RowItemParam>();
            // Only model type "B" changes the digital table. It is emptied and refilled with one
            // channel, and a batch-add link is applied for that row.
            if (args.ModelType == "B")
            {
                args.DigitalTable.DeleteAllRows();
                AddDigitalChannel(rows, "436312500", "436312500", "CH D", "7", 1);
                ComplexLinkService.Instance.TryAppliedLink(args.Template, new BatchAddRowArgs(rows.Count, args.DigitalTable, rows));
            }
        }
        #endregion
    }
}
