/*
 * Fills a B3 template with default channels, zones and scan lists in two overrides. InitCustomUI
 * names and locks the six zone pages and freezes the first forty rows of the digital and analog
 * channel tables. InitCustomData rebuilds the channel tables, then recreates the zone pages, then
 * creates one scan-list page per zone page. Each scan-list page reads its type back from the zone
 * page at the same position, so this order must hold. ModelType "B" gets six pages of each kind
 * plus a digital channel list. Any other model gets three pages of each kind and keeps its digital
 * rows.
 */
using CommonBase.BaseDefine;
using WELRITO.Data.BusinessData;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule
{
    public class B3DefaultDataInit : InitBase
    {
        public B3DefaultDataInit(InitDefaultDataArgs initArgs) : base(initArgs) { }

        /// <summary>
        /// 初始化自定义UI
        /// </summary>
        protected override void InitCustomUI()
        {
            // Zone pages start out unmovable with CanAddPage false; AddedZoneTableRule may change
            // CanAddPage later for some models.
            args.ZoneTable2D.CanMove = false;
            args.ZoneTable2D.CanAddPage = false;

            // Names and tags are chosen by position. Pages past index 5 match no case, so they end
            // up with an empty name but still get the locks below.
            for (int index = 0; index < args.ZoneTable2D.TableParams.Count(); index++)
            {
                var table = args.ZoneTable2D.TableParams[index];

                var tableName = string.Empty;

                switch (index)
                {
                    // Positions 0, 1, 3 and 4 forbid adding and deleting rows. Positions 2 and 5
                    // keep whatever the table already allows, and position 5 is also capped at 88
                    // rows.
                    case 0:
                        tableName = DotNet.Language.LanguagePackage.FindKey("PublicCHA");
                        table.Tag = "公众信道-模拟";
                        table.CanAdd = false;
                        table.CanDelete = false;
                        break;

                    case 1:
                        tableName = DotNet.Language.LanguagePackage.FindKey("LicensedCHA");
                        table.Tag = "远距离信道-模拟";
                        table.CanAdd = false;
                        table.CanDelete = false;
                        break;

                    case 2:
                        tableName = DotNet.Language.LanguagePackage.FindKey("CustomCHA");
                        table.Tag = "自定义信道 A";
                        break;

                    case 3:
                        tableName = DotNet.Language.LanguagePackage.FindKey("PublicCHD");
                        table.Tag = "公众信道-数字";
                        table.CanAdd = false;
                        table.CanDelete = false;
                        break;

                    case 4:
                        tableName = DotNet.Language.LanguagePackage.FindKey("LicensedCHD");
                        table.Tag = "远距离信道-数字";
                        table.CanAdd = false;
                        table.CanDelete = false;
                        break;

                    case 5:
                        tableName = DotNet.Language.LanguagePackage.FindKey("CustomCHD");
                        table.Tag = "自定义信道 D";
                        table.SetMaxRow(88);
                        break;
                }

                // Applied to every page whatever its position: the page can't be moved, edited or
                // deleted as a whole.
                table.Name = tableName;
                table.CanMove = false;
                table.IsAllowEdit = false;
                table.CanDeleteSelf = false;                
            }

            // These are template settings rather than row settings. The alias starts as "CH D1"
            // with HadDefaultValue cleared, and both scan-list parameters start disabled.
            var index1 = args.DigitalTable.DataTemplate.GetParamByParamId(args.DigitalAliasId);
            var analogUse = args.DigitalTable.DataTemplate.GetParamByParamId(args.DigitalUseScanListId);
            var analogScan = args.DigitalTable.DataTemplate.GetParamByParamId(args.DigitalScanListId);
            index1.Value = "CH D1";
            index1.HadDefaultValue = false;
            analogUse.Enable = false;
            analogScan.Enable = false;

            // Every existing row gets the same alias and scan-list settings as the template. Only
            // the first 40 also have RX and TX disabled and can't be removed or moved. With 41
            // rows, indexes 0 to 39 are locked and index 40 stays editable.
            for (int i = 0; i < args.DigitalTable.RowParams.Count; i++)
            {
                var row = args.DigitalTable.RowParams[i];
                var useScanList = row.GetParamByParamId(args.DigitalUseScanListId);
                var scanList = row.GetParamByParamId(args.DigitalScanListId);
                var aliasParam = row.GetParamByParamId(args.DigitalAliasId);
                var rxParam = row.GetParamByParamId(args.DigitalRXId);
                var txParam = row.GetParamByParamId(args.DigitalTXId);

                aliasParam.HadDefaultValue = false;
                useScanList.Enable = false;
                scanList.Enable = false;
                if (i < 40)
                {
                    rxParam.Enable = false;
                    txParam.Enable = false;
                    row.CanRemove = false;
                    row.Canmove = false;
                }
            }

            // Same boundary as the i < 40 check in the loop above.
            args.DigitalTable.FixedIndex = 40;

            // Mirrors the digital template, except that the analog side has no use-scan-list
            // parameter and the alias starts at "CH A1".
            var analogIndex = args.AnalogTable.DataTemplate.GetParamByParamId(args.AnalogAliasId);
            var analogScanList = args.AnalogTable.DataTemplate.GetParamByParamId(args.AnalogScanListId);
            analogIndex.Value = "CH A1";
            analogIndex.HadDefaultValue = false;
            analogScanList.Enable = false;


            // Same 40-row lock as the digital loop; rows from index 40 onward keep RX, TX, removal
            // and moving enabled.
            for (int i = 0; i < args.AnalogTable.RowParams.Count; i++)
            {
                var row = args.AnalogTable.RowParams[i];
                var scanList = row.GetParamByParamId(args.AnalogScanListId);
                var aliasParam = row.GetParamByParamId(args.AnalogAliasId);
                var rxParam = row.GetParamByParamId(args.AnalogRXId);
                var txParam = row.GetParamByParamId(args.AnalogTXId);

                aliasParam.HadDefaultValue = false;
                scanList.Enable = false;
                if (i < 40)
                {
                    rxParam.Enable = false;
                    txParam.Enable = false;
                    row.CanRemove = false;
                    row.Canmove = false;
                }
            }

            args.AnalogTable.FixedIndex = 40;
        }

        /// <summary>
        /// 初始化数据行列表
        /// </summary>
        protected override void InitCustomData()
        {
            // Channel tables are rebuilt first, before any zone or scan-list page is recreated.
            CreateChannelData();

            // All pages are removed so the loop can re-add them. TableParams[index] below assumes
            // each AddPage appends after the pages added in earlier iterations.
            args.ZoneTable2D.DeleteAllPages();

            WELRITO.Data.BusinessData.RowItemParam item;

            for (int index = 0; index < 6; index++)
            {
                // For any ModelType other than "B" the loop stops at index 3, leaving only pages 0
                // to 2.
                if (index == 3 && args.ModelType != "B")
                {
                    break;
                }

                args.ZoneTable2D.AddPage(true);

                var tableParam = args.ZoneTable2D.TableParams[index];

                var zoneName = string.Empty;
                var zoneIndex = string.Empty;
                var zoneType = string.Empty;

                var isChinese = DotNet.Language.LanguagePackage.CurrentLanguageType == "zh-CN";

                // Pages 0 to 2 get type value "1" and pages 3 to 5 get "0". AddedZoneTableRule
                // turns these same values into its Analog and Digital labels. The prefix is "L",
                // "H" or "C" by position within each group of three.
                switch (index)
                {
                    case 0:
                        zoneName = DotNet.Language.LanguagePackage.FindKey("PublicCHA");
                        zoneIndex = "1";
                        zoneType = "L";
                        break;

                    case 1:
                        zoneName = DotNet.Language.LanguagePackage.FindKey("LicensedCHA");
                        zoneIndex = "1";
                        zoneType = "H";
                        break;

                    case 2:
                        zoneName = DotNet.Language.LanguagePackage.FindKey("CustomCHA");
                        zoneIndex = "1";
                        zoneType = "C";
                        break;

                    case 3:
                        zoneName = DotNet.Language.LanguagePackage.FindKey("PublicCHD");
                        zoneIndex = "0";
                        zoneType = "L";
                        break;

                    case 4:
                        zoneName = DotNet.Language.LanguagePackage.FindKey("LicensedCHD");
                        zoneIndex = "0";
                        zoneType = "H";
                        break;

                    case 5:
                        zoneName = DotNet.Language.LanguagePackage.FindKey("CustomCHD");
                        zoneIndex = "0";
                        zoneType = "C";
                        break;
                }

                // First throws if the page has no attached parameter with that id.
                var typeParam = tableParam.AttachedData.First(x => x.Id == args.ZoneTypeId);
                var prefixParam = tableParam.AttachedData.First(x => x.Id == args.ZoneIndexPrefixId);

                typeParam.Value = zoneIndex;

                prefixParam.Value = zoneType;

                SetTable2DChannel(args.ZoneTable2D, tableParam, zoneName, zoneIndex, index, args.ZoneCHTypeId, true);
            }

            // Cloned before DeleteAllPages below, so a template row outlives the pages being
            // deleted.
            item = args.ScanListTable2D.TableParams[0].RowParams.FirstOrDefault()
                .DeepClone(false);

            args.ScanListTable2D.DeleteAllPages();

            // Uses the same stop rule as the zone loop, so each scan-list page lines up with the
            // visible zone page at the same position.
            for (int scanListIndex = 0; scanListIndex < 6; scanListIndex++)
            {
                if (scanListIndex == 3 && args.ModelType != "B")
                {
                    break;
                }

                var scanListRows = new List<WELRITO.Data.BusinessData.RowItemParam>();

                // Re-cloned on every pass so each page holds its own row object instead of sharing
                // one.
                item = item.DeepClone(false);

                args.ScanListTable2D.AddPage(true);

                var tableParam = args.ScanListTable2D.TableParams[scanListIndex];
                tableParam.RowParams.Add(item);
                scanListRows.Add(item);

                var scanListName = $"{DotNet.Language.LanguagePackage.FindKey("ScanList")} {(scanListIndex + 1)}";
                var scanListType = tableParam.AttachedData.First(x => x.Id == args.DesignatedCHTypeId);

                // Reads the type the zone loop wrote, counting visible zone pages only. With model
                // "B", scan-list page 4 takes the "0" type of zone page 4.
                var zoneType = args.ZoneTable2D.TableParams.Where(x => x.Visiable)
                    .ToList()[scanListIndex].AttachedData.First(x => x.Id == args.ZoneTypeId);

                scanListType.Value = zoneType.Value;

                // Pages 2 and 5 keep only the cloned row. The others also get the rows returned by
                // SetTable2DTableParamRows, which receives this page's type value.
                switch (scanListIndex)
                {
                    case 2:
                        break;

                    case 5:
                        break;

                    default:
                        scanListRows.AddRange(
                            SetTable2DTableParamRows(args.ScanListTable2D, tableParam, tableParam.Name,
                                scanListType.Value, scanListIndex, args.ScanListCHTypeId, false));
                        break;
                }

                // 注意下面的代码
                ComplexLinkService.Instance.TryAppliedLink(args.Template,
                        new BatchAddRowArgs(scanListRows.Count, tableParam, scanListRows));

                // Reported after the batch-row call, using the AddTableArgs type that
                // AddedZoneTableRule matches on. That rule acts only when the current 2D table has
                // BlockID 7 and the added table isn't tagged "isBackgroundAdded".
                ComplexLinkService.Instance.TryAppliedLink(args.Template,
                    new AddTableArgs(tableParam, args.ScanListTable2D));

            }
        }

        /// <summary>
        /// Slices a flat channel list into one page's rows. Positions 0 and 3 take rows 0 to 19,
        /// positions 1 and 4 take rows 20 to 39, and positions 2 and 5 take only row 40. The 41-row
        /// lists built in CreateChannelData therefore split into 20, 20 and 1 rows. Shorter lists
        /// just yield fewer rows, and any other page index yields an empty list.
        /// </summary>
        protected override List<RowItemParam> Get2DTableAddRows(List<RowItemParam> rows, int pageIndex)
        {
            var resultRows = new List<RowItemParam>();
            switch (pageIndex)
            {
                case 0:
                    resultRows = rows.Take(20).ToList();
                    break;

                case 1:
                    resultRows = rows.Skip(20).Take(20).ToList();
                    break;

                case 2:
                    resultRows = rows.Skip(40).Take(1).ToList();
                    break;
                case 3:
                    resultRows = rows.Take(20).ToList();
                    break;

                case 4:
                    resultRows = rows.Skip(20).Take(20).ToList();
                    break;

                case 5:
                    resultRows = rows.Skip(40).Take(1).ToList();
                    break;
            }
            return resultRows;
        }

        /// <summary>
        /// Digital rows are cleared and rebuilt only for model "B". The analog table is cleared and
        /// refilled with 41 rows for every model.
        /// </summary>
        private void CreateChannelData()
        {
            var analogName = "CH A";
            var rows = new List<WELRITO.Data.BusinessData.RowItemParam>();
            if (args.ModelType == "B")
            {
                args.DigitalTable.DeleteAllRows();

                // AddDigitalChannel receives the list itself instead of returning a row as
                // AddAnalogChannel does. Each call passes the same value as its first two
                // arguments. The first twenty values rise in steps of 12500 and use group value
                // "3".
                AddDigitalChannel(rows, "409750000", "409750000", $"CH D", "3", 1, false);
                AddDigitalChannel(rows, "409762500", "409762500", $"CH D", "3", 2, false);
                AddDigitalChannel(rows, "409775000", "409775000", $"CH D", "3", 3, false);
                AddDigitalChannel(rows, "409787500", "409787500", $"CH D", "3", 4, false);
                AddDigitalChannel(rows, "409800000", "409800000", $"CH D", "3", 5, false);
                AddDigitalChannel(rows, "409812500", "409812500", $"CH D", "3", 6, false);
                AddDigitalChannel(rows, "409825000", "409825000", $"CH D", "3", 7, false);
                AddDigitalChannel(rows, "409837500", "409837500", $"CH D", "3", 8, false);
                AddDigitalChannel(rows, "409850000", "409850000", $"CH D", "3", 9, false);
                AddDigitalChannel(rows, "409862500", "409862500", $"CH D", "3", 10, false);
                AddDigitalChannel(rows, "409875000", "409875000", $"CH D", "3", 11, false);
                AddDigitalChannel(rows, "409887500", "409887500", $"CH D", "3", 12, false);
                AddDigitalChannel(rows, "409900000", "409900000", $"CH D", "3", 13, false);
                AddDigitalChannel(rows, "409912500", "409912500", $"CH D", "3", 14, false);
                AddDigitalChannel(rows, "409925000", "409925000", $"CH D", "3", 15, false);
                AddDigitalChannel(rows, "409937500", "409937500", $"CH D", "3", 16, false);
                AddDigitalChannel(rows, "409950000", "409950000", $"CH D", "3", 17, false);
                AddDigitalChannel(rows, "409962500", "409962500", $"CH D", "3", 18, false);
                AddDigitalChannel(rows, "409975000", "409975000", $"CH D", "3", 19, false);
                AddDigitalChannel(rows, "409987500", "409987500", $"CH D", "3", 20, false);
                // Rows 21 to 40 use group value "4" and match analog rows 21 to 40 value for
                // value.
                AddDigitalChannel(rows, "435125000", "435125000", $"CH D", "4", 21, false);
                AddDigitalChannel(rows, "430225000", "430225000", $"CH D", "4", 22, false);
                AddDigitalChannel(rows, "430325000", "430325000", $"CH D", "4", 23, false);
                AddDigitalChannel(rows, "430425000", "430425000", $"CH D", "4", 24, false);
                AddDigitalChannel(rows, "430525000", "430525000", $"CH D", "4", 25, false);
                AddDigitalChannel(rows, "431125000", "431125000", $"CH D", "4", 26, false);
                AddDigitalChannel(rows, "431225000", "431225000", $"CH D", "4", 27, false);
                AddDigitalChannel(rows, "431325000", "431325000", $"CH D", "4", 28, false);
                AddDigitalChannel(rows, "431425000", "431425000", $"CH D", "4", 29, false);
                AddDigitalChannel(rows, "431525000", "431525000", $"CH D", "4", 30, false);
                AddDigitalChannel(rows, "432125000", "432125000", $"CH D", "4", 31, false);
                AddDigitalChannel(rows, "432225000", "432225000", $"CH D", "4", 32, false);
                AddDigitalChannel(rows, "432325000", "432325000", $"CH D", "4", 33, false);
                AddDigitalChannel(rows, "432425000", "432425000", $"CH D", "4", 34, false);
                AddDigitalChannel(rows, "432525000", "432525000", $"CH D", "4", 35, false);
                AddDigitalChannel(rows, "435225000", "435225000", $"CH D", "4", 36, false);
                AddDigitalChannel(rows, "433125000", "433125000", $"CH D", "4", 37, false);
                AddDigitalChannel(rows, "433225000", "433225000", $"CH D", "4", 38, false);
                AddDigitalChannel(rows, "433325000", "433325000", $"CH D", "4", 39, false);
                AddDigitalChannel(rows, "433425000", "433425000", $"CH D", "4", 40, false);
                // Row 41 is the only one with group value "5".
                AddDigitalChannel(rows, "433525000", "433525000", $"CH D", "5", 41, false);
                // One batch call covers all 41 digital rows, made only inside the model "B"
                // branch.
                ComplexLinkService.Instance.TryAppliedLink(args.Template, new BatchAddRowArgs(rows.Count, args.DigitalTable, rows));
            }
           
            args.AnalogTable.DeleteAllRows();

            // Analog names are "CH A" plus 1 to 41. Rows 1 to 20 use group value "0", and their
            // last two paired values run 670, 719, 825, 770 in runs of five, six, five and four
            // rows.
            rows = new List<WELRITO.Data.BusinessData.RowItemParam>();
            //private 公众信道-模拟                            
            rows.Add(AddAnalogChannel("409750000", "409750000", analogName + "1", "0", "1", "1", "670", "670"));
            rows.Add(AddAnalogChannel("409762500", "409762500", analogName + "2", "0", "1", "1", "670", "670"));
            rows.Add(AddAnalogChannel("409775000", "409775000", analogName + "3", "0", "1", "1", "670", "670"));
            rows.Add(AddAnalogChannel("409787500", "409787500", analogName + "4", "0", "1", "1", "670", "670"));
            rows.Add(AddAnalogChannel("409800000", "409800000", analogName + "5", "0", "1", "1", "670", "670"));
            rows.Add(AddAnalogChannel("409812500", "409812500", analogName + "6", "0", "1", "1", "719", "719"));
            rows.Add(AddAnalogChannel("409825000", "409825000", analogName + "7", "0", "1", "1", "719", "719"));
            rows.Add(AddAnalogChannel("409837500", "409837500", analogName + "8", "0", "1", "1", "719", "719"));
            rows.Add(AddAnalogChannel("409850000", "409850000", analogName + "9", "0", "1", "1", "719", "719"));
            rows.Add(AddAnalogChannel("409862500", "409862500", analogName + "10", "0", "1", "1", "719", "719"));
            rows.Add(AddAnalogChannel("409875000", "409875000", analogName + "11", "0", "1", "1", "719", "719"));
            rows.Add(AddAnalogChannel("409887500", "409887500", analogName + "12", "0", "1", "1", "825", "825"));
            rows.Add(AddAnalogChannel("409900000", "409900000", analogName + "13", "0", "1", "1", "825", "825"));
            rows.Add(AddAnalogChannel("409912500", "409912500", analogName + "14", "0", "1", "1", "825", "825"));
            rows.Add(AddAnalogChannel("409925000", "409925000", analogName + "15", "0", "1", "1", "825", "825"));
            rows.Add(AddAnalogChannel("409937500", "409937500", analogName + "16", "0", "1", "1", "825", "825"));
            rows.Add(AddAnalogChannel("409950000", "409950000", analogName + "17", "0", "1", "1", "770", "770"));
            rows.Add(AddAnalogChannel("409962500", "409962500", analogName + "18", "0", "1", "1", "770", "770"));
            rows.Add(AddAnalogChannel("409975000", "409975000", analogName + "19", "0", "1", "1", "770", "770"));
            rows.Add(AddAnalogChannel("409987500", "409987500", analogName + "20", "0", "1", "1", "770", "770"));



            //licensed 远距离信道-模拟
            rows.Add(AddAnalogChannel("435125000", "435125000", analogName + "21", "1", "1", "1", "670", "670"));
            // Rows 21 to 40 use group value "1" and repeat the same four runs of paired values as
            // rows 1 to 20.
            rows.Add(AddAnalogChannel("430225000", "430225000", analogName + "22", "1", "1", "1", "670", "670"));
            rows.Add(AddAnalogChannel("430325000", "430325000", analogName + "23", "1", "1", "1", "670", "670"));
            rows.Add(AddAnalogChannel("430425000", "430425000", analogName + "24", "1", "1", "1", "670", "670"));
            rows.Add(AddAnalogChannel("430525000", "430525000", analogName + "25", "1", "1", "1", "670", "670"));
            rows.Add(AddAnalogChannel("431125000", "431125000", analogName + "26", "1", "1", "1", "719", "719"));
            rows.Add(AddAnalogChannel("431225000", "431225000", analogName + "27", "1", "1", "1", "719", "719"));
            rows.Add(AddAnalogChannel("431325000", "431325000", analogName + "28", "1", "1", "1", "719", "719"));
            rows.Add(AddAnalogChannel("431425000", "431425000", analogName + "29", "1", "1", "1", "719", "719"));
            rows.Add(AddAnalogChannel("431525000", "431525000", analogName + "30", "1", "1", "1", "719", "719"));
            rows.Add(AddAnalogChannel("432125000", "432125000", analogName + "31", "1", "1", "1", "719", "719"));
            rows.Add(AddAnalogChannel("432225000", "432225000", analogName + "32", "1", "1", "1", "825", "825"));
            rows.Add(AddAnalogChannel("432325000", "432325000", analogName + "33", "1", "1", "1", "825", "825"));
            rows.Add(AddAnalogChannel("432425000", "432425000", analogName + "34", "1", "1", "1", "825", "825"));
            rows.Add(AddAnalogChannel("432525000", "432525000", analogName + "35", "1", "1", "1", "825", "825"));
            rows.Add(AddAnalogChannel("435225000", "435225000", analogName + "36", "1", "1", "1", "825", "825"));
            rows.Add(AddAnalogChannel("433125000", "433125000", analogName + "37", "1", "1", "1", "770", "770"));
            rows.Add(AddAnalogChannel("433225000", "433225000", analogName + "38", "1", "1", "1", "770", "770"));
            rows.Add(AddAnalogChannel("433325000", "433325000", analogName + "39", "1", "1", "1", "770", "770"));
            rows.Add(AddAnalogChannel("433425000", "433425000", analogName + "40", "1", "1", "1", "770", "770"));
            // Row 41 alone uses group value "2". It sits at index 40, the one the UI pass leaves
            // unlocked.
            rows.Add(AddAnalogChannel("433525000", "433525000", analogName + "41", "2", "1", "1", "670", "670"));

            // Sent as one batch, whether or not the digital branch ran.
            ComplexLinkService.Instance.TryAppliedLink(args.Template, new BatchAddRowArgs(rows.Count, args.AnalogTable, rows));
        }
    }
}
