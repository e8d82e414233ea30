/*
 * Restores each imported channel row's Use Scan/Roam List choice and its Scan/Roam List selection
 * by matching display text against the template's current lists. ImportConvert requires the
 * channel table and both the roam list (575) and scan list (619) tables to be imported already. It
 * builds key→name ranges from the template's roam and scan lists, then walks the destination rows
 * of block 1 alongside the imported rows. For each row it maps the imported use-list text to a
 * key, then either sets both parameters to None or lets SetRowValues pick the matching scan or
 * roam list.
 */
using System.Collections.Generic;
using System.Linq;
using DotNet.Language;
using WELRITO.BusinessData;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.ErrorService;

namespace WELRITO.DataConvertService
{
    /// <summary>
    /// 修复在子项为Group List下，集合发生改变，导致导入子项Scan/Roam List出错问题。
    /// </summary>
    class DigitalChannelScanRoamListImport : ImportConvertBase
    {
        /// <summary>
        /// This is never assigned, so it keeps int's default 0 and the None key in every range here
        /// is "0". Keys from GetTableNames start at 1, so they never collide with it.
        /// </summary>
        private readonly int _noneValue;
        private readonly int _roamListBlockId = 575;
        private readonly int _scanListBlockId = 619;
        private readonly int _scanRoamListParamId = 19;
        private readonly int _useScanRoamListParamId = 29;

        /// <summary>
        /// Handles parameter 19, reads destination rows through block 1, and depends on the roam
        /// and scan list blocks, whose imported state ImportConvert checks.
        /// </summary>
        public DigitalChannelScanRoamListImport()
        {
            //添加ImportConvert方法可以处理的参数ID
            ParamIds.Add(_scanRoamListParamId);

            //ExportConvert方法如果需要用到TableParam表示的对象，则需要设置BlockId属性
            BlockId = 1;
            //添加对其他参数数据的依赖条件
            DependencyItems.Add(new DependencyItem(_roamListBlockId));
            DependencyItems.Add(new DependencyItem(_scanListBlockId));
        }

        public override void ImportConvert(object sourceData, FileBusinessData businessData, TemplateBase template)
        {
            if (sourceData == null || businessData == null || template == null)
                return ;

            if (!(sourceData is TableInformation))
                return;

            TableInformation table = sourceData as TableInformation;

            // An unimported source table, or a missing or unimported roam or scan list, raises
            // error 1245187 instead of returning quietly.
            if (!table.HadImportToTemplate)
                throw new ErrorCodeException(1245187);

            if (!table.TableData.Any())
                return;

            Table2DInformation infoRamList = businessData.Table2DsData.FirstOrDefault(p => p.BlockId == _roamListBlockId);
            Table2DInformation infoScanList= businessData.Table2DsData.FirstOrDefault(p => p.BlockId == _scanListBlockId);
            if (infoRamList == null || infoScanList == null ||
                !infoRamList.HadImportToTemplate || !infoScanList.HadImportToTemplate)
                throw new ErrorCodeException(1245187);

            string noneString = LanguagePackage.FindKey("None");

            // Ranges are built from the template's lists, not the imported ones: three roam lists
            // give keys "1", "2" and "3", plus "0" for None.
            BlockData ramListBlckData = BlockDataFactory.Instance.FindBlockData(_roamListBlockId, template, false);
            if (ramListBlckData == null || ramListBlckData.Table2D == null)
                return ;
            Dictionary<string, string> dicRamListNames = GetTableNames(ramListBlckData.Table2D, 1);
            dicRamListNames.Add(_noneValue.ToString(), noneString);


            BlockData scanListBlckData = BlockDataFactory.Instance.FindBlockData(_scanListBlockId, template, false);
            if (scanListBlckData == null || scanListBlckData.Table2D == null)
                return;
            Dictionary<string, string> dicScanListNames = GetTableNames(scanListBlckData.Table2D, 1);
            dicScanListNames.Add(_noneValue.ToString(), noneString);


            TableParam table2Param = BlockDataFactory.Instance.FindBlockData(BlockId.Value, template, false).Table;
            ParamBase useScanRoamListParam = table2Param.DataTemplate.GetParamByParamId(_useScanRoamListParamId);
            if (useScanRoamListParam == null)
                return ;

            // The template parameter's range is copied into a new dictionary, so adding the "2"
            // entry for the localized RoamList text does not change the original.
            Dictionary<string, string> dicUseScanRoamListValues = null;
            if (useScanRoamListParam.CollectionRange == null)
                dicUseScanRoamListValues = new Dictionary<string, string>();
            else
                dicUseScanRoamListValues = new Dictionary<string, string>(useScanRoamListParam.CollectionRange.Values);
            if (!dicUseScanRoamListValues.ContainsKey("2"))
                dicUseScanRoamListValues.Add("2", LanguagePackage.FindKey("RoamList"));

            Dictionary<string, string> dicScanRoamListValues = new Dictionary<string, string>();
            dicScanRoamListValues.Add(_noneValue.ToString(), noneString);

            // Rows are paired by position, and the loop stops at whichever table is shorter. A row
            // is skipped when either side lacks a needed parameter.
            for (int i = 0; i < table2Param.RowParams.Count; i++)
            {

                if (i > table.TableData.Count - 1)
                    break;

                ParamInformation useScanRoamListParamImport = table.TableData[i].ParamsData.FirstOrDefault(p => p.Id == _useScanRoamListParamId);
                if (useScanRoamListParamImport == null)
                    continue;

                RowItemParam destRow = table2Param.RowParams[i];
                useScanRoamListParam = destRow.GetParamByParamId(_useScanRoamListParamId);
                if (useScanRoamListParam == null)
                    continue;

                ParamBase scanRoamListParam = destRow.GetParamByParamId(_scanRoamListParamId);
                if (scanRoamListParam == null)
                    continue;

                // The imported use-list value is display text, so it is matched against range
                // values. When nothing matches, FirstOrDefault returns a pair with a null Value,
                // and that row is left unchanged.
                KeyValuePair<string, string> kv = dicUseScanRoamListValues.FirstOrDefault(p => p.Value == useScanRoamListParamImport.Value);
                if (kv.Value == null)
                    continue;

                // The range is set before any value so the chosen key is valid. A key other than
                // "0", "1" or "2" receives only this range and keeps its current value.
                useScanRoamListParam.SetRange(dicUseScanRoamListValues);

                // Key "0" (None) clears both parameters, and the Scan/Roam List range then holds
                // only the None entry.
                if (_noneValue.ToString() == kv.Key)
                {
                    //1）	Use S/R List：none，Scan/Roam List：none

                    useScanRoamListParam.Value = _noneValue.ToString();

                    scanRoamListParam.SetRange(dicScanRoamListValues);
                    scanRoamListParam.Value = _noneValue.ToString();
                }
                else if ("1" == kv.Key)
                {
                    //2）	Use S/R List：Scan List，Scan/Roam List：选择Scan List中原来的值。
                    useScanRoamListParam.Value = "1";
                    SetRowValues(scanRoamListParam, dicScanListNames, table, i);

                }
                else if ("2" == kv.Key)
                {
                    //3）	Use S/R List：Roam List，Scan/Roam List：选择Roam List中原来的值。
                    useScanRoamListParam.SetRamValue(kv.Key.ToString());
                    SetRowValues(scanRoamListParam, dicRamListNames, table, i);

                }
            }
        }


        /// <summary>
        /// 选择roam list 或者 Scan List <see cref="SetRowValues"/>
        /// </summary>
        /// <param name="scanRoamListParam">Scan Roam List参数</param>
        /// <param name="listNames"></param>
        /// <param name="table"> </param>
        /// <param name="rowIndex"></param>
        private void SetRowValues(ParamBase scanRoamListParam, Dictionary<string, string> listNames, TableInformation table, int rowIndex)
        {
            // Sets the Scan/Roam List range to the chosen list's names, then stores the key whose
            // name equals the imported parameter 19 text. An out-of-range row, a missing parameter
            // or an unknown name stores the None key.
            if (scanRoamListParam == null || listNames == null || table == null || table.TableData == null)
                return;

            scanRoamListParam.SetRange(listNames);

            if (rowIndex < 0 || rowIndex > table.TableData.Count - 1)
            {
                scanRoamListParam.Value = _noneValue.ToString();
                return;
            }

            ParamInformation param = table.TableData[rowIndex].ParamsData.FirstOrDefault(p => p.Id == _scanRoamListParamId);
            if (param == null)
            {
                scanRoamListParam.Value = _noneValue.ToString();
                return;
            }

            // If two lists share a name, the first pair found wins.
            KeyValuePair<string, string> keyValues = listNames.FirstOrDefault(p => p.Value == param.Value);
            if (keyValues.Value == null)
            {
                scanRoamListParam.Value = _noneValue.ToString();
                return;
            }

            scanRoamListParam.Value = keyValues.Key.ToString();
        }

        /// <summary>
        /// Numbers the list names from startIndex, so names [S1, S2] with startIndex 1 give {"1":
        /// S1, "2": S2}. A null table or list yields an empty map.
        /// </summary>
        private Dictionary<string, string> GetTableNames(Table2dParam table, int startIndex)
        {
            Dictionary<string, string> dicNames = new Dictionary<string, string>();
            if (table == null || table.TableParams == null)
                return dicNames;
            for (int i = 0; i < table.TableParams.Count; i++)
            {
                dicNames.Add((i + startIndex).ToString(), table.TableParams[i].Name);
            }
            return dicNames;
        }
    }
}
