namespace WELRITO.ComplexRule
{
    using CommonBase.BaseDefine;
    using DotNet.Language;
    using WELRITO.Data.BusinessData;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Digital-only defaults. Zones and scan lists follow the other model family's rules, but no
    /// analog channels are created and the analog table is left untouched.
    /// </summary>
    public class U1KRDefaultDataInit : InitBase
    {
        public U1KRDefaultDataInit(InitDefaultDataArgs initArgs) : base(initArgs)
        {
        }

        /// <summary>
        /// Only digital channel fields are locked here. Analog template and rows keep their current
        /// settings.
        /// </summary>
        protected override void InitCustomUI()
        {
            for (int i = 0; i < args.ZoneTable2D.TableParams.Count(); i++)
            {
                var p3 = args.ZoneTable2D.TableParams[i];
                // Pages 0 to 5 are hidden and every page is read-only. A name not starting with
                // the localized "Zone" word goes through ZoneNameDic, which throws on an unknown
                // name. Substring throws on a name shorter than the key.
                if (i < 6)
                {
                    p3.Visiable = false;
                }
                else
                {
                    string key = LanguagePackage.FindKey("Zone");
                    if (key.Length == 2)
                    {
                        if (p3.Name.Substring(0, 2) != key)
                        {
                            p3.Name = args.ZoneNameDic[p3.Name];
                        }
                    }
                    else if ((key.Length == 4) && (p3.Name.Substring(0, 4) != key))
                    {
                        p3.Name = args.ZoneNameDic[p3.Name];
                    }
                }
                p3.IsAllowEdit = false;
            }

            var paramById = args.DigitalTable.DataTemplate.GetParamByParamId(args.DigitalAliasId);
            var paramById2 = args.DigitalTable.DataTemplate.GetParamByParamId(args.DigitalUseScanListId);
            var paramById3 = args.DigitalTable.DataTemplate.GetParamByParamId(args.DigitalScanListId);
            paramById.Value = "CH D1";
            paramById.HadDefaultValue = false;
            paramById2.Enable = false;
            paramById3.Enable = false;
            var list = new List<RowItemParam>(args.DigitalTable.RowParams);
            list.ForEach(x =>
            {
                var paramById4 = x.GetParamByParamId(args.DigitalUseScanListId);
                var paramById5 = x.GetParamByParamId(args.DigitalScanListId);
                var paramById6 = x.GetParamByParamId(args.DigitalAliasId);
                paramById6.HadDefaultValue = false;
                paramById4.Enable = false;
                paramById5.Enable = false;
            });
        }

        protected override void InitCustomData()
        {
            CreateChannelData();
            args.ZoneTable2D.DeleteAllPages();
            //默认数据创建时只处理 公开A 授权A 自定义A 公开D 授权D 自定义D 区域1-数字 这些区域的默认值，不创建其他区域
            int num = 7;
            // Always seven pages, whatever the model. Index 6 is the digital zone, with type "0"
            // and prefix "Z1".
            for (int i = 0; i < num; i++)
            {
                args.ZoneTable2D.AddPage(true);
                TableParam p7 = args.ZoneTable2D.TableParams[i];
                string str2 = string.Empty;
                string str3 = string.Empty;
                string str4 = string.Empty;
                // Chinese has no space before the number; other languages put a space there.
                string str5 = (LanguagePackage.CurrentLanguageType == "zh-CN") ? "" : " ";
                switch (i)
                {
                    case 0:
                        str2 = LanguagePackage.FindKey("PublicCHA");
                        break;

                    case 1:
                        str2 = LanguagePackage.FindKey("LicensedCHA");
                        break;

                    case 2:
                        str2 = LanguagePackage.FindKey("CustomCHA");
                        break;

                    case 3:
                        str2 = LanguagePackage.FindKey("PublicCHD");
                        break;

                    case 4:
                        str2 = LanguagePackage.FindKey("LicensedCHD");
                        break;

                    case 5:
                        str2 = LanguagePackage.FindKey("CustomCHD");
                        break;

                    case 6:
                        str2 = LanguagePackage.FindKey("Zone") + str5 + "1-" + LanguagePackage.FindKey("Digital");
                        str3 = "0";
                        str4 = "Z1";
                        break;
                }
                if (i > 5)
                {
                    var paramById = p7.AttachedData.First(x => x.Id == args.ZoneTypeId);
                    var _param2ById = p7.AttachedData.First(x => x.Id == args.ZoneIndexPrefixId);
                    paramById.Value = str3;
                    _param2ById.Value = str4;
                    SetTable2DChannel(args.ZoneTable2D, p7, str2, str3, i, args.ZoneCHTypeId, true);
                }
            }

            //扫描列表
            var pageFirstRow = args.ScanListTable2D.TableParams[0].RowParams.FirstOrDefault().DeepClone(false);
            // The template row was cloned before this delete, so page 0 must hold at least one
            // row.
            args.ScanListTable2D.DeleteAllPages();
            int pageCount = 6; // 显示页数
            // Visible zones pair with scan list pages by position. Pages beyond the visible count
            // get only the cloned row and keep their default type.
            var allVisiableZone = args.ZoneTable2D.TableParams.Where(x => x.Visiable).ToList();
            for (int i = 0; i < pageCount; i++)
            {
                List<RowItemParam> rowItems = new List<RowItemParam>();

                // A fresh clone on each pass keeps the pages from sharing one row instance.
                pageFirstRow = pageFirstRow.DeepClone(false);
                args.ScanListTable2D.AddPage(true);
                var p3 = args.ScanListTable2D.TableParams[i];
                p3.RowParams.Add(pageFirstRow);
                rowItems.Add(pageFirstRow);
                string rowItemName = (LanguagePackage.FindKey("ScanList") + " " + (i + 1));
                var param2 = p3.AttachedData.First(x => x.Id == args.DesignatedCHTypeId);
                if (i < allVisiableZone.Count)
                {
                    var param3 = allVisiableZone[i].AttachedData.First(x => x.Id == args.ZoneTypeId);
                    param2.Value = param3.Value;
                    rowItems.AddRange(SetTable2DTableParamRows(args.ScanListTable2D, p3, p3.Name, param2.Value, i, args.ScanListCHTypeId, false));
                }
                ComplexLinkService.Instance.TryAppliedLink(args.Template, new BatchAddRowArgs(rowItems.Count, p3, rowItems));
                ComplexLinkService.Instance.TryAppliedLink(args.Template, new AddTableArgs(p3, args.ScanListTable2D));
            }
        }

        protected override List<RowItemParam> Get2DTableAddRows(List<RowItemParam> rowItems, int pageIndex)
        {
            return rowItems;
        }

        #region CreateChannelData
        private void CreateChannelData()
        {
            List<RowItemParam> rows = new List<RowItemParam>();
            // Only model "B" has its digital table cleared and given one channel at 436312500.
            // Other models keep their existing digital rows, and no analog channels are created
            // for any model.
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
