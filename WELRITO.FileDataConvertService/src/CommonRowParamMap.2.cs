/*
 * Copies one column of a parsed file table into one named parameter of a business table, row by
 * row, in the file's language. The source column is the first parameter in the first row whose
 * alias is in AliasCn or AliasEn. The destination is matched by DestAliasCn or DestAliasEn, and
 * both positions found in the first rows are reused for every row. Values pass through
 * ParamValueMap when it is set; otherwise DisplayValue is copied. With no source column but a
 * ParamValueMap set, every row gets the map's value for null, and SourceMap, if set, runs last.
 */
using System;
using System.Linq;
using WELRITO.BusinessData;
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataConvertService
{
    /// <summary>
    /// 普通行参数映射（对应列与列）
    /// </summary>
    public class CommonRowParamMap : RowParamMapBase
    {
        #region 函数
        /// <summary>
        /// 映射行参数和值
        /// </summary>
        /// <param name="fileData">来源数据文件</param>
        /// <param name="tableData">数据文件的数据表</param>
        /// <param name="destTableInfo">目标业务数据表</param>
        public override void MapRowParamData(FileData fileData, TableData tableData, TableInformation destTableInfo)
        {
            #region   数据合法性检验
            if (tableData == null ||
                !tableData.Rows.Any() ||        //数据检验
                destTableInfo == null ||        //目标数据检验
                !destTableInfo.TableData.Any()) //目标数据检验）
            {
                //没有就不设置
                return;
            }
            // Rows are paired by position, so source row i fills destination row i; when the
            // counts differ nothing is written at all.
            if(tableData.Rows.Count!=destTableInfo.TableData.Count)
            {
                //行数不符
                return;
            }
            #endregion

            #region   数据提取
            //中转数据
            ParamData sourceParam = null;
            ParamInformation destParam = null;
            // Only Chinese and English are handled; any other language, or empty alias settings,
            // leaves destParam null and the method returns before writing anything.
            if (fileData.LanguageType == LanguageType.Chinese && AliasCn!=null&& AliasCn.Any() && !String.IsNullOrEmpty(DestAliasCn))
            {
                var sourceFirstRow = tableData.Rows.FirstOrDefault();
                sourceParam = sourceFirstRow.FirstOrDefault(p => AliasCn.Contains(p.Alias));
                var destParamList = destTableInfo.TableData.FirstOrDefault().ParamsData;
                destParam = destParamList.FirstOrDefault(p => p.Name == DestAliasCn);
            }
            else if (LanguageType.English == fileData.LanguageType && AliasEn != null && AliasEn.Any() && !String.IsNullOrEmpty(DestAliasEn))
            {
                var sourceFirstRow = tableData.Rows.FirstOrDefault();
                sourceParam = sourceFirstRow.FirstOrDefault(p => AliasEn.Contains(p.Alias));
                var destParamList = destTableInfo.TableData.FirstOrDefault().ParamsData;
                destParam = destParamList.FirstOrDefault(p => p.Name == DestAliasEn);
            }
            if (destParam == null)
            {
                return;
            }
            #endregion

            #region   数据填充
            if (sourceParam != null)
            {
                //列对应列的方式
                var sourceParamIndex = tableData.Rows.FirstOrDefault().IndexOf(sourceParam);
                var destParamList = destTableInfo.TableData.FirstOrDefault().ParamsData;
                var destParamIndex = destParamList.IndexOf(destParam);
                for (int destRowIndex = 0; destRowIndex < tableData.Rows.Count; destRowIndex++)
                {
                    sourceParam = tableData.Rows[destRowIndex][sourceParamIndex];
                    destParam = destTableInfo.TableData[destRowIndex].ParamsData[destParamIndex];
                    
                    // With no value map the display text is copied unchanged; otherwise the map
                    // converts it for the file's language.
                    if (ParamValueMap == null)
                    {
                        //默认值映射
                        destParam.Value = sourceParam.DisplayValue;
                    }
                    else
                    {
                        //自定义值映射
                        var destParamValue = ParamValueMap.GetParamValue(sourceParam.DisplayValue, fileData.LanguageType);
                        destParam.Value = destParamValue;
                    }
                }

            }
            else if(ParamValueMap!=null)
            {
                //行数据统一添加值
                var destParamList = destTableInfo.TableData.FirstOrDefault().ParamsData;
                var destParamIndex = destParamList.IndexOf(destParam);
                for (int destRowIndex = 0; destRowIndex < tableData.Rows.Count; destRowIndex++)
                {
                    destParam = destTableInfo.TableData[destRowIndex].ParamsData[destParamIndex];
                    var destParamValue= ParamValueMap.GetParamValue(null, fileData.LanguageType);
                    destParam.Value = destParamValue;
                }

            }
            #endregion

            // destParam here is the last row's destination parameter after either fill loop, or
            // the first row's when neither loop ran.
            if (SourceMap != null)
            {
                //需要数据源映射
                SourceMap.MapSourceParamData(fileData, destParam, destTableInfo);
            }
        }
        #endregion
    }
}
