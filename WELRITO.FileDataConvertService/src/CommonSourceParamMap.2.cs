/*
 * Copies one value from a parsed file's data tables into a business-data parameter, choosing the
 * table, column and row by per-language aliases. MapParamData is the only entry point: it applies
 * the filters, lets the base map run, resolves the destination parameter, then takes the one- or
 * two-dimensional path set by TableType. On each path the source table is found by alias, the
 * column by header alias and, when OrientateItems exist, the row by matching locator columns
 * against fixed values. Each failure along the way falls to SetDefaultValue, which prefers the
 * configured default text and otherwise reads a row picked by DefaultSourceIndex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.FileDataDefine;


/// <summary>
/// One locator condition. The alias lists name the column to look at in the header row, and the
/// value is what that column must show for a row to be chosen. Chinese data uses the Cn members and
/// English data the En members, and all items of a map must match in the same row.
/// </summary>
public class CommonOrientateItem
{
    /// <summary>
    /// 定位参数的别名
    /// </summary>
    public List<string> SourceOrientateParamAliasCn { get; set; }

    /// <summary>
    /// 定位参数的别名
    /// </summary>
    public List<string> SourceOrientateParamAliasEn { get; set; }

    /// <summary>
    /// 定位参数之简体中文的参数值
    /// </summary>
    public string OrientateValueCn { get; set; }

    /// <summary>
    /// 定位参数之英文参数值
    /// </summary>
    public string OrientateValueEn { get; set; }
}

namespace WELRITO.FileDataConvertService
{
    /// <summary>
    /// A parameter map whose value comes from a table cell. SourceTableAlias picks the table,
    /// SourceAlias picks the column and OrientateItems pick the row, while the Default members
    /// decide the value when one of these cannot be resolved.
    /// </summary>
    public class CommonSourceParamMap : CommonParamMap
    {
        /// <summary>
        /// 简体中文进行映射的参数别名，如果有多个参数的别名，则取第一个存在的
        /// </summary>
        public List<string> SourceAliasCn { get; set; }

        /// <summary>
        /// 英文进行映射的参数别名，如果有多个参数的别名，则取第一个存在的
        /// </summary>
        public List<string> SourceAliasEn { get; set; }

        /// <summary>
        /// 参数所在的数据表(简体中文)
        /// </summary>
        public string SourceTableAliasCn { get; set; }

        /// <summary>
        /// 参数所在的数据表(英文)
        /// </summary>
        public string SourceTableAliasEn { get; set; }

        /// <summary>
        /// 定位项的映射集合
        /// </summary>
        [XmlArrayItem(ElementName = "OrientateItem", Type = typeof(CommonOrientateItem))]
        public List<CommonOrientateItem> OrientateItems { get; set; }

        /// <summary>
        /// 当目标参数值为空时，如果此属性不为空，则使用此属性的值(简体中文)
        /// </summary>
        public string DefaultValueCn { get; set; }

        /// <summary>
        /// 当目标参数值为空时，如果此属性不为空，则使用此属性的值(英文)
        /// </summary>
        public string DefaultValueEn { get; set; }

        /// <summary>
        /// 当目标参数值为空时，如果此属性不为空，则使用指点参数所处的索引，取DATA对象的对应索引点
        /// 参数的值
        /// </summary>
        public int? DefaultSourceIndex { get; set; }

        /// <summary>
        /// 表数据类型
        /// </summary>
        public TableDataType TableType { get; set; }

        /// <summary>
        /// 映射表数据
        /// </summary>
        public override void MapParamData(FileDataDefine.FileData fileData, BusinessData.FileBusinessData businessData, Data.BusinessData.TemplateBase template, BusinessData.ParamGroupInformation destGroupInfo)
        {
            if (fileData == null)
            {
                return;
            }

            // sourceParam is looked up only to be handed to the filters; the table lookup below
            // does not use it.
            ParamData sourceParam = InstanceBase<FileDataHelper>.Instance.GetParam(fileData, this.GroupAliasEn, this.GroupAliasCn, this.AliasEn, this.AliasCn);
            if (ParamFilterItems != null)
            {
                // A single filter reporting the parameter as filtered stops the whole mapping, so
                // neither the base mapping nor the table lookup runs.
                if (ParamFilterItems.Exists(p => p.ParamBeFiltered(fileData, businessData, template, sourceParam)))
                {
                    return;
                }
            }

            // 当此映射的参数别名为空时，将不再进行此处的映射，否则映射结果会报错，主要用于表映射表信息中的
            // 定位项
            if (this.AliasCn != null && this.AliasCn.Any() && this.AliasEn != null && this.AliasEn.Any())
            {
                base.MapParamData(fileData, businessData, template, destGroupInfo);
            }

            // Everything below writes into this one destination parameter; without it there is
            // nowhere to put a value, so the mapping stops.
            ParamInformation destParam = this.GetOrCreatParamInformation(destGroupInfo, fileData.LanguageType);
            if (destParam == null)
            {
                return;
            }

            // 一维的与二维的，单独处理，有些表中会有对应的，但值都为空，也视为空，对应的处理映射值
            if (TableDataType.OneDimensional == this.TableType)
            {
                TableData sourceTable = this.GetSourceTable(fileData);
                // A missing table and a table with no rows are treated alike. When the table is
                // null, SetDefaultValue can only apply the configured default text.
                if (sourceTable == null || !sourceTable.Rows.Any())
                {
                    this.SetDefaultValue(sourceTable, destParam, fileData.LanguageType);
                    return;
                }

                // The column is found in the first row, which serves as the header for every row;
                // -1 means none of the language's SourceAlias entries is present.
                int sourceParamIndex = this.GetSourceParamIndex(sourceTable, fileData.LanguageType);
                if (sourceParamIndex < 0)
                {
                    this.SetDefaultValue(sourceTable, destParam, fileData.LanguageType);
                    return;
                }

                // Without locator items there is no row to choose, so the four-argument overload
                // only checks whether the current display value already occurs in the column.
                if (OrientateItems == null || !OrientateItems.Any())
                {
                    this.MapSourceParamValue(sourceTable, destParam, sourceParamIndex, fileData.LanguageType);
                    return;
                }

                // The result is either one column index per locator item, in item order, or empty
                // when any item's column is missing. An empty list means no row can be located.
                List<int> sourceOrientateParamIndexs = this.GetSourceOrientateParamIndexs(sourceTable, fileData.LanguageType);
                if (sourceOrientateParamIndexs == null || !sourceOrientateParamIndexs.Any())
                {
                    this.SetDefaultValue(sourceTable, destParam, fileData.LanguageType);
                    return;
                }

                // The source value is copied from the first row whose locator columns all match.
                this.MapSourceParamValue(sourceTable, destParam, sourceParamIndex, sourceOrientateParamIndexs, fileData.LanguageType);
            }
            else if (TableDataType.TwoDimensional == this.TableType)
            {
                // Two-dimensional data is a list of sub-tables, each acting as one record with its
                // own Params and Alias.
                TableData2D sourceTable2D = this.GetSourceTable2D(fileData);
                if (sourceTable2D == null || !sourceTable2D.Tables.Any())
                {
                    this.SetDefaultValue(sourceTable2D, destParam, fileData.LanguageType);
                    return;
                }

                // Unlike the one-dimensional path, -1 is not treated as a failure here. It makes
                // the mappers use the matching sub-table's Alias as the value.
                int sourceParamIndex = this.GetSourceParamIndex(sourceTable2D, fileData.LanguageType);
                if (OrientateItems == null || !OrientateItems.Any())
                {
                    this.MapSourceParamValue(sourceTable2D, destParam, sourceParamIndex, fileData.LanguageType);
                    return;
                }

                // Locator columns are looked up in the first sub-table's Params and applied to
                // every sub-table.
                List<int> sourceOrientateParamIndexs = this.GetSourceOrientateParamIndexs(sourceTable2D, fileData.LanguageType);
                if (sourceOrientateParamIndexs == null || !sourceOrientateParamIndexs.Any())
                {
                    this.SetDefaultValue(sourceTable2D, destParam, fileData.LanguageType);
                    return;
                }

                this.MapSourceParamValue(sourceTable2D, destParam, sourceParamIndex, sourceOrientateParamIndexs, fileData.LanguageType);
            }
        }

        /// <summary>
        /// Instances that never set TableType take the one-dimensional path.
        /// </summary>
        public CommonSourceParamMap()
        {
            this.TableType = TableDataType.OneDimensional;
        }

        #region 设置默认值

        /// <summary>
        /// Fallback order: first the non-empty default text for the data's language, then a value
        /// read from the source table at DefaultSourceIndex, and otherwise nothing is written.
        /// Languages other than Chinese and English skip the default texts.
        /// </summary>
        private void SetDefaultValue(DisplayBase sourceData, ParamInformation destParam, LanguageType languageType)
        {
            if (languageType == LanguageType.Chinese && !string.IsNullOrEmpty(this.DefaultValueCn))
            {
                destParam.Value = this.DefaultValueCn;
                return;
            }
            else if (LanguageType.English == languageType && !string.IsNullOrEmpty(this.DefaultValueEn))
            {
                destParam.Value = this.DefaultValueEn;
                return;
            }

            // sourceData is null when the table was not found, and then destParam keeps whatever
            // value it had.
            if (sourceData != null)
            {
                // The cast matches the table MapParamData passed in, because both branch on the
                // same TableType.
                if (TableDataType.OneDimensional == this.TableType)
                {
                    TableData sourceTable = sourceData as TableData;
                    if (!sourceTable.Rows.Any())
                    {
                        return;
                    }

                    // The column index is looked up again here, because callers reach this method
                    // both before and after they have found it.
                    int sourceParamIndex = this.GetSourceParamIndex(sourceTable, languageType);
                    if (sourceParamIndex < 0)
                    {
                        return;
                    }

                    // DefaultSourceIndex need not be set. A table with rows always yields some
                    // row's value, row 0 when no valid index is configured.
                    this.MapSourceParamValueAsDefaultSourceIndex(sourceTable, destParam, sourceParamIndex);
                }
                else if (TableDataType.TwoDimensional == this.TableType)
                {
                    TableData2D sourceTable2D = sourceData as TableData2D;
                    if (!sourceTable2D.Tables.Any())
                    {
                        return;
                    }

                    // There is no check for -1 here, because the two-dimensional fallback then
                    // reads the sub-table's Alias instead of a parameter.
                    int sourceParamIndex = this.GetSourceParamIndex(sourceTable2D, languageType);
                    this.MapSourceParamValueAsDefaultSourceIndex(sourceTable2D, destParam, sourceParamIndex);
                }

            }
        }

        /// <summary>
        /// 一维表映射默认值
        /// </summary>
        private void MapSourceParamValueAsDefaultSourceIndex(TableData sourceTable, ParamInformation destParam, int sourceParamIndex)
        {
            if (!sourceTable.Rows.Any())
            {
                return;
            }

            // Worked example: with 3 rows, a DefaultSourceIndex of 2 reads row 2, while null, -1
            // or 5 all read row 0.
            int defaultIndex = DefaultSourceIndex.GetValueOrDefault();
            if ((!DefaultSourceIndex.HasValue) ||
                              (DefaultSourceIndex.HasValue && DefaultSourceIndex.Value < 0) ||
                              (DefaultSourceIndex.HasValue && DefaultSourceIndex.Value >= sourceTable.Rows.Count))
            {
                // An out-of-range index is replaced by 0 for this table only; the configured
                // value is kept for later tables.
                defaultIndex = 0;
            }  

            // The column index comes from the header row, so every row is read with the same
            // column layout.
            destParam.Value = sourceTable.Rows[defaultIndex][sourceParamIndex].DisplayValue;
        }

        /// <summary>
        /// 二维表映射默认值
        /// </summary>
        private void MapSourceParamValueAsDefaultSourceIndex(TableData2D sourceTable2D, ParamInformation destParam, int sourceParamIndex)
        {
            if (!sourceTable2D.Tables.Any())
            {
                return;
            }

            // Example: with 4 sub-tables, a DefaultSourceIndex of 3 reads sub-table 3, while null
            // or 4 reads sub-table 0.
            int defaultIndex = DefaultSourceIndex.GetValueOrDefault();
            if ((!DefaultSourceIndex.HasValue) ||
                              (DefaultSourceIndex.HasValue && DefaultSourceIndex.Value < 0) ||
                              (DefaultSourceIndex.HasValue && DefaultSourceIndex.Value >= sourceTable2D.Tables.Count))
            {
                // As in the one-dimensional case, the reset to 0 applies to this table only. Here
                // the bound is the number of sub-tables, not rows.
                defaultIndex = 0;
            } 

            if (sourceParamIndex < 0)
            {
                // 还是取二维表的alias
                destParam.Value = sourceTable2D.Tables[defaultIndex].Alias;
                return;
            }

            destParam.Value = sourceTable2D.Tables[defaultIndex].Params[sourceParamIndex].DisplayValue;
        }

        #endregion

        #region 定位获取源数据信息

        /// <summary>
        /// 获取参数在源数据中所处的表
        /// </summary>
        /// <param name="fileData"></param>
        private TableData GetSourceTable(FileData fileData)
        {
            TableData sourceTable = null;
            // The table is matched by exact alias against the language's SourceTableAlias, and the
            // first match wins when aliases repeat. Any other language yields null.
            if (fileData.LanguageType == LanguageType.Chinese)
            {
                sourceTable = fileData.Tables.FirstOrDefault(P => P.Alias == SourceTableAliasCn);
            }
            else if (LanguageType.English == fileData.LanguageType)
            {
                sourceTable = fileData.Tables.FirstOrDefault(P => P.Alias == SourceTableAliasEn);
            }

            return sourceTable;
        }

        /// <summary>
        /// 获取参数在源数据中所出的二维表
        /// </summary>
        /// <param name="fileData"></param>
        private TableData2D GetSourceTable2D(FileData fileData)
        {
            // This is the same lookup over the separate two-dimensional collection, so a table is
            // found only if TableType matches the collection it lives in.
            TableData2D sourceTable = null;
            if (fileData.LanguageType == LanguageType.Chinese)
            {
                sourceTable = fileData.Table2Ds.FirstOrDefault(P => P.Alias == SourceTableAliasCn);
            }
            else if (LanguageType.English == fileData.LanguageType)
            {
                sourceTable = fileData.Table2Ds.FirstOrDefault(P => P.Alias == SourceTableAliasEn);
            }

            return sourceTable;
        }

        /// <summary>
        /// 获取源数据中定位的参数
        /// </summary>
        private int GetSourceParamIndex(TableData sourceTable, LanguageType languageType)
        {
            ParamData heardParamData = null;
            // The first row acts as the header. Both callers have already made sure that at least
            // one row exists.
            List<ParamData> allParams = sourceTable.Rows.FirstOrDefault();
            if (languageType == LanguageType.Chinese)
            {
                // Selection follows the row's column order, not the order of the alias list. With
                // SourceAliasCn ["B", "A"] and a row [A, B], column A at index 0 is chosen.
                heardParamData = allParams.FirstOrDefault(p => this.SourceAliasCn.Contains(p.Alias));
            }
            else if (LanguageType.English == languageType)
            {
                heardParamData = allParams.FirstOrDefault(p => this.SourceAliasEn.Contains(p.Alias));
            }

            if (heardParamData == null)
            {
                return -1;
            }

            int paramIndex = allParams.IndexOf(heardParamData);
            return paramIndex;
        }

        /// <summary>
        /// 获取源数据中的定位项的参数索引值
        /// </summary>
        private List<int> GetSourceOrientateParamIndexs(TableData sourceTable, LanguageType languageType)
        {
            // An empty list signals failure to the caller, which is why a missing alias clears
            // what was already collected instead of returning a partial list.
            List<int> orientateIndexs = new List<int>();
            List<ParamData> allParams = sourceTable.Rows.FirstOrDefault();
            ParamData orientateParamData = null;
            if (languageType == LanguageType.Chinese)
            {
                foreach (var orientateItem in this.OrientateItems)
                {
                    // Items are processed in list order, so position i in the result lines up with
                    // OrientateItems[i] when the values are compared later.
                    orientateParamData = allParams.FirstOrDefault(p => orientateItem.SourceOrientateParamAliasCn.Contains(p.Alias));
                    if (orientateParamData == null)
                    {
                        orientateIndexs.Clear();
                        break;
                    }

                    orientateIndexs.Add(allParams.IndexOf(orientateParamData));
                }
            }
            else if (languageType == LanguageType.English)
            {
                foreach (var orientateItem in this.OrientateItems)
                {
                    orientateParamData = allParams.FirstOrDefault(p => orientateItem.SourceOrientateParamAliasEn.Contains(p.Alias));
                    if (orientateParamData == null)
                    {
                        orientateIndexs.Clear();
                        break;
                    }

                    orientateIndexs.Add(allParams.IndexOf(orientateParamData));
                }
            }

            return orientateIndexs;
        }

        /// <summary>
        /// 获取源数据中定位的参数
        /// </summary>
        private int GetSourceParamIndex(TableData2D sourceTable2D, LanguageType languageType)
        {
            // When the language has no aliases there is no column to find, and -1 sends the
            // mappers to the sub-table Alias.
            if ((languageType == LanguageType.Chinese && (SourceAliasCn == null || !SourceAliasCn.Any())) ||
                LanguageType.English == languageType && (SourceAliasEn == null || !SourceAliasEn.Any()))
            {
                // 二维表的hedingPid可以是为空的，因为表的alias信息
                return -1;
            }
            ParamData heardParamData = null;
            // The first sub-table's Params serve as the header, and indexes found here are applied
            // to every sub-table.
            List<ParamData> allParams = sourceTable2D.Tables.FirstOrDefault().Params;
            if (languageType == LanguageType.Chinese)
            {
                heardParamData = allParams.FirstOrDefault(p => this.SourceAliasCn.Contains(p.Alias));
            }
            else if (LanguageType.English == languageType)
            {
                heardParamData = allParams.FirstOrDefault(p => this.SourceAliasEn.Contains(p.Alias));
            }

            if (heardParamData == null)
            {
                return -1;
            }

            int paramIndex = allParams.IndexOf(heardParamData);
            return paramIndex;
        }


        /// <summary>
        /// 获取源数据中的定位项的参数索引值
        /// </summary>
        private List<int> GetSourceOrientateParamIndexs(TableData2D sourceTable2D, LanguageType languageType)
        {
            List<int> orientateIndexs = new List<int>();
            List<ParamData> allParams = sourceTable2D.Tables.FirstOrDefault().Params;
            ParamData orientateParamData = null;
            if (languageType == LanguageType.Chinese)
            {
                foreach (var orientateItem in this.OrientateItems)
                {
                    orientateParamData = allParams.FirstOrDefault(p => orientateItem.SourceOrientateParamAliasCn.Contains(p.Alias));
                    if (orientateParamData == null)
                    {
                        orientateIndexs.Clear();
                        break;
                    }

                    orientateIndexs.Add(allParams.IndexOf(orientateParamData));
                }
            }
            else if (languageType == LanguageType.English)
            {
                foreach (var orientateItem in this.OrientateItems)
                {
                    orientateParamData = allParams.FirstOrDefault(p => orientateItem.SourceOrientateParamAliasEn.Contains(p.Alias));
                    if (orientateParamData == null)
                    {
                        orientateIndexs.Clear();
                        break;
                    }

                    orientateIndexs.Add(allParams.IndexOf(orientateParamData));
                }
            }

            return orientateIndexs;
        }
        #endregion

        #region 映射源数据的值

        /// <summary>
        /// 一维表进行数据
        /// </summary>
        private void MapSourceParamValue(TableData sourceTable, ParamInformation destParam, int sourceParamIndex, List<int> sourceOrientateParamIndexs, LanguageType languageType)
        {
            // Rows are scanned in order and the first full match wins; later matching rows are
            // ignored.
            bool likeSource;
            int tempCount;
            int tempParamIndex;
            ParamData tempParam;

            foreach (var paramDataCollection in sourceTable.Rows)
            {
                likeSource = true;
                for (tempCount = 0; tempCount < sourceOrientateParamIndexs.Count; tempCount++)
                {
                    tempParamIndex = sourceOrientateParamIndexs[tempCount];
                    tempParam = paramDataCollection[tempParamIndex];
                    // OrientateItems[tempCount] pairs with the column at
                    // sourceOrientateParamIndexs[tempCount]. For example, items Type "A" and Size
                    // "10" select the first row whose Type column shows "A" and whose Size column
                    // shows "10".
                    if ((languageType == LanguageType.Chinese && tempParam.DisplayValue != OrientateItems[tempCount].OrientateValueCn) ||
                        (LanguageType.English == languageType && tempParam.DisplayValue != OrientateItems[tempCount].OrientateValueEn))
                    {
                        likeSource = false;
                        break;
                    }
                }

                if (likeSource)
                {
                    destParam.Value = paramDataCollection[sourceParamIndex].DisplayValue;
                    return;
                }
            }

            // No row matched all the locators, so the fallback rules decide the value.
            this.SetDefaultValue(sourceTable, destParam, languageType);
        }

        /// <summary>
        /// 二维表中映射参数值
        /// </summary>
        private void MapSourceParamValue(TableData2D sourceTable2D, ParamInformation destParam, int sourceParamIndex, List<int> sourceOrientateParamIndexs, LanguageType languageType)
        {
            bool likeSource;
            int tempCount;
            int tempParamIndex;
            ParamData tempParam;
            foreach (var paramDataCollection in sourceTable2D.Tables)
            {
                likeSource = true;
                for (tempCount = 0; tempCount < sourceOrientateParamIndexs.Count; tempCount++)
                {
                    // Each sub-table is treated like one row of a one-dimensional table, using the
                    // column indexes found in the first sub-table.
                    tempParamIndex = sourceOrientateParamIndexs[tempCount];
                    tempParam = paramDataCollection.Params[tempParamIndex];
                    if ((languageType == LanguageType.Chinese && tempParam.DisplayValue != OrientateItems[tempCount].OrientateValueCn) ||
                        (LanguageType.English == languageType && tempParam.DisplayValue != OrientateItems[tempCount].OrientateValueEn))
                    {
                        likeSource = false;
                        break;
                    }
                }

                if (likeSource)
                {
                    if (sourceParamIndex < 0)
                    {
                        // 若为负数，取二维表的表名
                        destParam.Value = paramDataCollection.Alias;
                    }
                    else
                    {
                        destParam.Value = paramDataCollection.Params[sourceParamIndex].DisplayValue;
                    }
                    
                    return;
                }
            }

            // No sub-table matched all the locators, so the fallback rules decide the value.
            this.SetDefaultValue(sourceTable2D, destParam, languageType);
        }

        /// <summary>
        /// 未不定义定位项时，一维表映射单个值
        /// </summary>
        private void MapSourceParamValue(TableData sourceTable, ParamInformation destParam, int sourceParamIndex, LanguageType languageType)
        {
            // This overload never copies a value. If any row's column already equals the
            // destination's current Display, it returns and leaves destParam as it is;
            // SetDefaultValue runs only when no row matches.
            foreach (var paramDataCollection in sourceTable.Rows)
            {
                if (paramDataCollection[sourceParamIndex].DisplayValue.Equals(destParam.Display))
                {
                    return;
                }
            }

            this.SetDefaultValue(sourceTable, destParam, languageType);
        }

        /// <summary>
        /// 未定义定位项时，二维表映射值
        /// </summary>
        private void MapSourceParamValue(TableData2D sourceTable2D, ParamInformation destParam, int sourceParamIndex, LanguageType languageType)
        {
            foreach (var paramDataCollection in sourceTable2D.Tables)
            {
                // With -1, the sub-table Alias takes the place of the column value in the
                // comparison.
                if (sourceParamIndex < 0)
                {
                    // 若为负数，取二维表的表名
                    if (paramDataCollection.Alias.Equals(destParam.Display))
                    {
                        return;
                    }
                    continue;
                }

                if (paramDataCollection.Params[sourceParamIndex].DisplayValue.Equals(destParam.Display))
                {
                    return;
                }
            }

            // No sub-table matched the current display, so the fallback applies.
            this.SetDefaultValue(sourceTable2D, destParam, languageType);
        }

        #endregion
    }
}
