/*
 * Copies one source column into one destination column, row by row, after the destination rows
 * already exist. The column on each side is located once, in the first row, by the language's
 * alias lists, and its index is reused for every row. Values pass through ParamValueMap when one
 * is set. When the source has no such column, the map's default fills every row. SourceMap then
 * runs last.
 */
using System;
using System.Linq;
using WELRITO.FileDataDefine;
using WELRITO.BusinessData;

namespace WELRITO.FileDataConvertService
{
    public class CommonRowParamMap : RowParamMapBase
    {
        /// <summary>
        /// Expects destTableInfo.TableData to hold one row for each source row, in the same order.
        /// </summary>
        public override void MapRowParamData(FileData fileData, TableData tableData, TableInformation destTableInfo)
        {
            if (tableData == null || !tableData.Rows.Any() ||
                destTableInfo == null || !destTableInfo.TableData.Any())
            {
                return;
            }
            // Row counts must match exactly, because rows are paired by index. If any source row
            // was dropped while building the destination, nothing is mapped.
            if (tableData.Rows.Count != destTableInfo.TableData.Count)
            {
                return;
            }

            ParamData paramData = null;
            ParamInformation destParamInfo = null;
            // The source column is chosen when its alias appears in AliasCn or AliasEn. The
            // destination column is chosen by an exact match on DestAliasCn or DestAliasEn. A
            // language with an empty alias list or an empty destination alias matches nothing, and
            // the method returns below.
            if (fileData.LanguageType == LanguageType.Chinese && AliasCn != null && AliasCn.Any() && !string.IsNullOrEmpty(DestAliasCn))
            {
                paramData = tableData.Rows.FirstOrDefault().FirstOrDefault(p => AliasCn.Contains(p.Alias));
                destParamInfo = destTableInfo.TableData.FirstOrDefault().ParamsData.FirstOrDefault(p => p.Name == DestAliasCn);
            }
            else if (LanguageType.English == fileData.LanguageType && AliasEn != null && AliasEn.Any() && !string.IsNullOrEmpty(DestAliasEn))
            {
                paramData = tableData.Rows.FirstOrDefault().FirstOrDefault(p => AliasEn.Contains(p.Alias));
                destParamInfo = destTableInfo.TableData.FirstOrDefault().ParamsData.FirstOrDefault(p => p.Name == DestAliasEn);
            }
            if (destParamInfo == null)
            {
                return;
            }

            // Every row is assumed to keep the same column order as the first row. Example: source
            // column at index 2 and destination column at index 4 means that, for each row i,
            // Rows[i][2] maps to TableData[i].ParamsData[4].
            if (paramData != null)//需要映射数据
            {
                int sourceParamIndex = tableData.Rows.FirstOrDefault().IndexOf(paramData);
                int destParamIndex = destTableInfo.TableData.FirstOrDefault().ParamsData.IndexOf(destParamInfo);
                for (int i = 0; i < tableData.Rows.Count; i++)
                {
                    paramData = tableData.Rows[i][sourceParamIndex];
                    destParamInfo = destTableInfo.TableData[i].ParamsData[destParamIndex];
                    // Without a value map, the display value is copied as is. Otherwise it is
                    // translated for the file's language.
                    if (ParamValueMap == null)
                    {
                        destParamInfo.Value = paramData.DisplayValue;
                    }
                    else
                    {
                        string paraValue = ParamValueMap.GetParamValue(paramData.DisplayValue, fileData.LanguageType);
                        destParamInfo.Value = paraValue;
                    }
                }
            }
            else if (ParamValueMap != null)
            {
                // No source column but a value map: each row gets the map's value for a null
                // input, so the column gets a default.
                int destParamIndex = destTableInfo.TableData.FirstOrDefault().ParamsData.IndexOf(destParamInfo);
                for (int i = 0; i < tableData.Rows.Count; i++)//需要按照默认值依次插入数据
                {
                    destParamInfo = destTableInfo.TableData[i].ParamsData[destParamIndex];
                    string paraValue = ParamValueMap.GetParamValue(null, fileData.LanguageType);
                    destParamInfo.Value = paraValue;
                }
            }

            // destParamInfo is now the last row's entry when a loop ran, and the first row's entry
            // otherwise.
            if (SourceMap != null)
            {
                SourceMap.MapSourceParamData(fileData, destParamInfo, destTableInfo);
            }
        }
    }
}
