/*
 * Sets up default tables for the U1B7 product. InitCustomData builds digital channels for model B,
 * recreates the zone pages and then builds six scan-list pages tied to the visible zones.
 * InitCustomUI hides and locks zone pages and disables scan-list settings on digital channels.
 * Rows added during setup are reported to ComplexLinkService through BatchAddRowArgs and
 * AddTableArgs. Get2DTableAddRows trims the rows added to 2D table pages.
 */
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Data.BusinessData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule
{
    public class U1B7DefaultDataInit : InitBase
    {
        public U1B7DefaultDataInit(InitDefaultDataArgs initArgs)
            : base(initArgs)
        {
        }

        protected override void InitCustomUI()
        {
            // Pages 0 to 5 are hidden. Later pages are renamed through ZoneNameDic when their name
            // does not begin with the localized Zone text. Every page is made read-only.
            for (int i = 0; i < this.args.ZoneTable2D.TableParams.Count<TableParam>(); i++)
            {
                TableParam tableParam = this.args.ZoneTable2D.TableParams[i];
                if (i < 6)
                {
                    tableParam.Visiable = false;
                }
                else
                {
                    string key = LanguagePackage.FindKey("Zone");
                    // Only Zone texts of 2 or 4 characters are checked, and names stay as they are
                    // for other lengths. A name that gets renamed must exist as a key in
                    // ZoneNameDic.
                    if (key.Length == 2)
                    {
                        if (tableParam.Name.Substring(0, 2) != key)
                        {
                            tableParam.Name = this.args.ZoneNameDic[tableParam.Name];
                        }
                    }
                    else if (key.Length == 4 && tableParam.Name.Substring(0, 4) != key)
                    {
                        tableParam.Name = this.args.ZoneNameDic[tableParam.Name];
                    }
                }
                tableParam.IsAllowEdit = false;
            }
            ParamBase aliasParam = this.args.DigitalTable.DataTemplate.GetParamByParamId(this.args.DigitalAliasId);
            ParamBase useScanListParam = this.args.DigitalTable.DataTemplate.GetParamByParamId(this.args.DigitalUseScanListId);
            ParamBase scanListParam = this.args.DigitalTable.DataTemplate.GetParamByParamId(this.args.DigitalScanListId);
            // The data template gets the alias "CH D1" and disabled scan-list fields; existing
            // rows get the same flags but keep their alias values.
            aliasParam.Value = "CH D1";
            aliasParam.HadDefaultValue = false;
            useScanListParam.Enable = false;
            scanListParam.Enable = false;
            List<RowItemParam> rowItems = new List<RowItemParam>(this.args.DigitalTable.RowParams);
            rowItems.ForEach(delegate (RowItemParam x)
            {
                ParamBase rowUseScanListParam = x.GetParamByParamId(this.args.DigitalUseScanListId);
                ParamBase rowScanListParam = x.GetParamByParamId(this.args.DigitalScanListId);
                ParamBase rowAliasParam = x.GetParamByParamId(this.args.DigitalAliasId);
                rowAliasParam.HadDefaultValue = false;
                rowUseScanListParam.Enable = false;
                rowScanListParam.Enable = false;
            });
        }

        protected override void InitCustomData()
        {
            this.CreateChannelData();
            this.args.ZoneTable2D.DeleteAllPages();
            // Model "B" gets 8 zone pages and any other model gets 7.
            int count = (this.args.ModelType == "B") ? 8 : 7;
            for (int i = 0; i < count; i++)
            {
                this.args.ZoneTable2D.AddPage(true);
                TableParam tableParam = this.args.ZoneTable2D.TableParams[i];
                string zoneName = string.Empty;
                string zoneType = string.Empty;
                string indexPrefix = string.Empty;
                // Chinese joins the Zone text and "1-" with no space and other languages with one,
                // giving for example the Zone text, a space, "1-" and then the Analog text.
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
                        zoneType = "1";
                        indexPrefix = "Z1";
                        break;

                    case 7:
                        zoneName = LanguagePackage.FindKey("Zone") + separator + "1-" + LanguagePackage.FindKey("Digital");
                        zoneType = "0";
                        indexPrefix = "Z1";
                        break;
                }
                // Only page 6 (type "1") and page 7 (type "0", model B only) get their type and
                // the prefix "Z1" written, with channels assigned through SetTable2DChannel.
                if (i > 5)
                {
                    ParamBase zoneTypeParam = tableParam.AttachedData.First((ParamBase x) => x.Id == this.args.ZoneTypeId);
                    ParamBase indexPrefixParam = tableParam.AttachedData.First((ParamBase x) => x.Id == this.args.ZoneIndexPrefixId);
                    zoneTypeParam.Value = zoneType;
                    indexPrefixParam.Value = indexPrefix;
                    base.SetTable2DChannel(this.args.ZoneTable2D, tableParam, zoneName, zoneType, i, this.args.ZoneCHTypeId, true);
                }
            }
            // The row template is cloned from the first scan-list page before DeleteAllPages
            // removes it. Each loop pass clones it again, so no two pages share a row object.
            RowItemParam rowsTemplate = this.args.ScanListTable2D.TableParams[0].RowParams.FirstOrDefault<RowItemParam>().DeepClone(false);
            this.args.ScanListTable2D.DeleteAllPages();
            count = 6;
            // Visibility is read as it stands at this point, and scan-list page i is paired with
            // the i-th visible zone.
            List<TableParam> visibleZones = (from x in this.args.ZoneTable2D.TableParams
                                             where x.Visiable
                                             select x).ToList<TableParam>();
            for (int i = 0; i < count; i++)
            {
                List<RowItemParam> addedRows = new List<RowItemParam>();
                rowsTemplate = rowsTemplate.DeepClone(false);
                this.args.ScanListTable2D.AddPage(true);
                TableParam scanListTable = this.args.ScanListTable2D.TableParams[i];
                scanListTable.RowParams.Add(rowsTemplate);
                addedRows.Add(rowsTemplate);
                ParamBase designatedTypeParam = scanListTable.AttachedData.First((ParamBase x) => x.Id == this.args.DesignatedCHTypeId);
                // Pages beyond the number of visible zones keep only the template row, and their
                // designated type is not set here.
                if (i < visibleZones.Count)
                {
                    ParamBase zoneTypeParam = visibleZones[i].AttachedData.First((ParamBase x) => x.Id == this.args.ZoneTypeId);
                    designatedTypeParam.Value = zoneTypeParam.Value;
                    addedRows.AddRange(base.SetTable2DTableParamRows(this.args.ScanListTable2D, scanListTable, scanListTable.Name, designatedTypeParam.Value, i, this.args.ScanListCHTypeId, false));
                }
                // Both link notifications are sent for every page, including pages that hold only
                // the template row.
                ComplexLinkService.Instance.TryAppliedLink(this.args.Template, new BatchAddRowArgs(addedRows.Count, scanListTable, addedRows));
                ComplexLinkService.Instance.TryAppliedLink(this.args.Template, new AddTableArgs(scanListTable, this.args.ScanListTable2D));
            }
        }

        protected override List<RowItemParam> Get2DTableAddRows(List<RowItemParam> rowItems, int pageIndex)
        {
            // Null or empty input is returned unchanged.
            if (rowItems == null || rowItems.Count == 0)
            {
                return rowItems;
            }
            ParamBase typeParam = rowItems[0].GetParamByParamId(136);
            // When the first row lacks parameter 136 or its value is "1", all rows are kept.
            // Otherwise only the first 88 are kept, so 120 rows become 88.
            if (typeParam == null || typeParam.Value == "1")
            {
                return rowItems;
            }
            List<RowItemParam> result = new List<RowItemParam>();
            for (int i = 0; i < rowItems.Count; i++)
            {
                if (i < 88)
                {
                    result.Add(rowItems[i]);
                }
            }
            return result;
        }

        private void CreateChannelData()
        {
            List<RowItemParam> channelRows = new List<RowItemParam>();
            // Only model "B" gets channel data, and its digital rows are replaced by 120 new
            // entries.
            if (this.args.ModelType == "B")
            {
                this.args.DigitalTable.DeleteAllRows();
                for (int index = 1; index <= 120; index++)
                {
                    // The frequency is 406200000 plus 12500 per index, so index 1 gives 406212500
                    // and index 120 gives 407700000. The same string is passed twice to
                    // AddDigitalChannel.
                    string frequency = (406200000 + index * 12500).ToString();
                    AddDigitalChannel(channelRows, frequency, frequency, "CH D", "7", index, false);
                }
                ComplexLinkService.Instance.TryAppliedLink(this.args.Template, new BatchAddRowArgs(channelRows.Count, this.args.DigitalTable, channelRows));
            }
        }
    }
}
