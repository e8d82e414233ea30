/*
 * Manages the zone pages of block 7 for S35 terminals by work mode. Zone pages are the pages after
 * the first six, and the mode they belong to is the value of their attached parameter 6908.
 * RefreshZoneCanAddOrDeleteStatus shows the current mode's pages and hides the other mode's pages.
 * It allows adding a page only while the count stays below the per-model maximum from
 * GetMNWorkModeMaxZoneCount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule
{
    public class S35Helper
    {
        public static List<TableParam> GetZoneTypeTableParams(Table2dParam zone2DParam, string zoneType)
        {
            if (zone2DParam.BlockID != 7)
            {
                return new List<TableParam>();
            }
            if (zone2DParam.TableParams.Count <= 6)
            {
                return new List<TableParam>();
            }

            // Skip(6) leaves out the first six pages, which are never treated as zones.
            var selectTable = zone2DParam.TableParams.Skip(6).Where(x => 
                x.AttachedData.FirstOrDefault(m => m.Id == 6908).Value == zoneType).ToList();
            if (selectTable == null)
            {
                selectTable = new List<TableParam>();
            }
            return selectTable;
        }

        /// <summary>
        /// 根据终端型号获得对应模式Zone最大的数量
        /// </summary>
        public static int GetMNWorkModeMaxZoneCount(string modelNumber)
        {
            // Model numbers that are empty, shorter than 83 characters, or not S35 give -1.
            if (string.IsNullOrEmpty(modelNumber) || modelNumber.Length < 83)
            {
                return -1;
            }
            if (!ModelNumberHelper.IsS35(modelNumber))
            {
                return -1;
            }
            // The checks run in order and the first match wins; any S35 model that matches none of
            // them gets 3.
            if (ModelNumberHelper.IsS35B3(modelNumber))
            {
                return 0;
            }
            if (ModelNumberHelper.IsS35U1KR(modelNumber))
            {
                return 6;
            }
            if (ModelNumberHelper.IsS35U1B7(modelNumber))
            {
                return 1;
            }
            return 3;
        }

        /// <summary>
        /// 根据终端型号及模式类型刷新Zone的增加与删除按钮的状态
        /// </summary>
        public static void RefreshZoneCanAddOrDeleteStatus(Table2dParam zone2DParam, string modelNumber, string workMode)
        {
            if (zone2DParam.BlockID != 7)
            {
                return;
            }

            if (!ModelNumberHelper.IsS35(modelNumber))
            {
                return;
            }

            int maxZoneCount = GetMNWorkModeMaxZoneCount(modelNumber);
            List<TableParam> currentZoneTypeTables = GetZoneTypeTableParams(zone2DParam, workMode);
            // Any mode other than "0" treats "0" as the other mode, so only two modes are told
            // apart.
            List<TableParam> otherZoneTypeTables = GetZoneTypeTableParams(zone2DParam, workMode == "0" ? "1" : "0");
            // When the current mode has no pages, nothing changes, not even the other mode's
            // visibility.
            if (currentZoneTypeTables == null || currentZoneTypeTables.Count == 0)
            {
                return;
            }

            otherZoneTypeTables.ForEach(x => { x.Visiable = false; });
            // A maximum of 0 or -1 always disables adding. With 2 pages and a maximum of 3, 2 < 3,
            // so one more page may be added.
            zone2DParam.CanAddPage = currentZoneTypeTables.Count < maxZoneCount;
            foreach (var zone in currentZoneTypeTables)
            {
                // The last remaining page of a mode cannot be deleted.
                zone.CanDeleteSelf = (currentZoneTypeTables.Count > 1);
                zone.Visiable = true;
            }
        }
    }
}
