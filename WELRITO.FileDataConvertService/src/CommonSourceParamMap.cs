/*
 * Fills one destination parameter from a table in the file data, chosen by the table alias for the
 * file's language. In a one-dimensional table the value column is found by alias in the first row.
 * In a two-dimensional table it is found in the first table's parameters, and if no column
 * matches, each table's alias serves as the value. With orientation items, the first row or table
 * whose orientation columns all equal the configured values supplies the value; failing that, the
 * language's default text or the entry at DefaultSourceIndex is used. Without orientation items,
 * the destination is left unchanged when its Display text already appears in the value column, and
 * otherwise gets the default.
 */
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.FileDataDefine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace WELRITO.FileDataConvertService
{
    /// <summary>
    /// 普通的映射数据
    /// </summary>
    public class CommonSourceParamMap : CommonParamMap
    {
        /// <summary>
        /// 中文源列别名集合
        /// 用于解决因为统一端程序发生变更，导致别名发生变化的问题
        /// </summary>
        public List<string> SourceAliasCn { get; set; }

        /// <summary>
        /// 英文源列别名集合
        /// </summary>
        public List<string> SourceAliasEn { get; set; }

        /// <summary>
        /// 中文数据表格别名
        /// </summary>
        public string SourceTableAliasCn { get; set; }

        /// <summary>
        /// 英文数据表格别名
        /// </summary>
        public string SourceTableAliasEn { get; set; }

        /// <summary>
        /// 定位机制
        /// </summary>
        [XmlArrayItem(ElementName = "OrientateItem", Type = typeof(CommonOrientateItem))]
        public List<CommonOrientateItem> OrientateItems { get; set; }

        /// <summary>
        /// 根据定位机制未查询到数据时的默认值
        /// </summary>
        public string DefaultValueCn { get; set; }

        /// <summary>
        /// 英文默认值
        /// </summary>
        public string DefaultValueEn { get; set; }

        /// <summary>
        /// 根据定位机制未查询到数据时的默认指定结果集合
        /// </summary>
        public int? DefaultSourceIndex { get; set; }

        /// <summary>
        /// 数据源
        /// 表格二维 或者 一维
        /// </summary>
        public TableDataType TableType { get; set; }

        /// <summary>
        /// Once the destination parameter exists, a missing table or missing orientation column
        /// falls back to SetDefaultValue. In the one-dimensional case a missing value column does
        /// too.
        /// </summary>
        public override void MapParamData(FileData fileData, FileBusinessData businessData, TemplateBase template, ParamGroupInformation destGroupInfo)
        {
            //------------------------------------数据有效性检查------------------------------------
            if (null == fileData)
            {
                return;
            }

            //参数源头数据
            var sourceParam = InstanceBase<FileDataHelper>.Instance.GetParam(fileData, GroupAliasEn, GroupAliasCn, AliasEn, AliasCn);

            //过滤
            if (ParamFilterItems != null && ParamFilterItems.Exists(p => p.ParamBeFiltered(fileData, businessData, template, sourceParam)))
            {
                // One filter that rejects the source parameter is enough to skip this map
                // entirely, before any destination parameter is created.
                return;
            }

            // The base mapping runs only when both language alias lists are non-empty. The table
            // lookup below runs regardless.
            if (AliasCn != null && AliasCn.Any() && AliasEn != null && AliasEn.Any())
            {
                base.MapParamData(fileData, businessData, template, destGroupInfo);
            }

            //创建目标参数
            var destParam = base.GetOrCreatParamInformation(destGroupInfo, fileData.LanguageType);
            // A null destination stops the mapping after the filters and the base mapping have
            // already run.
            if (null == destParam)
            {
                return;
            }

            // Any TableType other than these two leaves the created destination parameter
            // untouched.
            if (TableDataType.OneDimensional == TableType)
            {
                //------------------------------------源一维数据结构------------------------------------
                var sourceOneDimensionalTable = GetSourceTable(fileData);

                //源数据无效
                if (null == sourceOneDimensionalTable || !sourceOneDimensionalTable.Rows.Any())
                {
                    // A null or empty table can only receive a configured default text.
                    // SetDefaultValue skips its index fallback for null, and an empty table has no
                    // row to read.
                    SetDefaultValue(sourceOneDimensionalTable, destParam, fileData.LanguageType);
                    return;
                }

                //获取参数在一维数据结构列中的序号，如果未找到，则设置默认值
                var activationSourceParamIndex = GetSourceParamIndex(sourceOneDimensionalTable, fileData.LanguageType);
                // -1 means no column in the first row has an alias listed in SourceAliasCn or
                // SourceAliasEn.
                if (activationSourceParamIndex < 0)
                {
                    SetDefaultValue(sourceOneDimensionalTable, destParam, fileData.LanguageType);
                    return;
                }

                //正交列表值为空
                if (null == OrientateItems || !OrientateItems.Any())
                {
                    MapSourceParamValue(sourceOneDimensionalTable, destParam, activationSourceParamIndex, fileData.LanguageType);
                    return;
                }

                //根据正交列的值，映射对应序号
                var sourceOrientateParamIndexs = GetSourceOrientateParamIndexs(sourceOneDimensionalTable, fileData.LanguageType);
                // An empty list means at least one orientation column is absent. A partial list is
                // never returned, so the indexes stay aligned with OrientateItems.
                if (null == sourceOrientateParamIndexs || !sourceOrientateParamIndexs.Any())
                {
                    //未找到对应序号，设置默认值
                    SetDefaultValue(sourceOneDimensionalTable, destParam, fileData.LanguageType);
                    return;
                }

                //存在对应序号，设置正交列值
                MapSourceParamValue(sourceOneDimensionalTable, destParam, activationSourceParamIndex, sourceOrientateParamIndexs, fileData.LanguageType);
            }
            else if (TableDataType.TwoDimensional == TableType)
            {
                //------------------------------------源二维数据结构------------------------------------
                var sourceData = GetSourceTable2D(fileData);

                //源数据无效
                if (null == sourceData || !sourceData.Tables.Any())
                {
                    // A null table, or one with no inner tables, can only receive a configured
                    // default text.
                    SetDefaultValue(sourceData, destParam, fileData.LanguageType);
                    return;
                }

                //获取参数在二维数据结构列中的序号
                var tableParamIndex = GetSourceParamIndex(sourceData, fileData.LanguageType);

                //正交列表值为空
                if (null == OrientateItems || !OrientateItems.Any())
                {
                    // Unlike the one-dimensional path, a -1 column index goes on to the mapping.
                    // There each table's alias is compared in place of a column value.
                    MapSourceParamValue(sourceData, destParam, tableParamIndex, fileData.LanguageType);
                    return;
                }

                //根据正交列的值，映射对应序号（一维表中的正交列，对应不同的别名）
                var sourceOrientateParamIndexs = GetSourceOrientateParamIndexs(sourceData, fileData.LanguageType);
                if (null == sourceOrientateParamIndexs || !sourceOrientateParamIndexs.Any())
                {
                    //未找到对应序号，设置默认值
                    SetDefaultValue(sourceData, destParam, fileData.LanguageType);
                    // At least one orientation alias named no parameter in the first table.
                    return;
                }

                //存在对应序号，设置正交列值
                MapSourceParamValue(sourceData, destParam, tableParamIndex, sourceOrientateParamIndexs, fileData.LanguageType);
            }
        }

        public CommonSourceParamMap()
        {
            // The type stays OneDimensional unless the property is set after construction.
            this.TableType = TableDataType.OneDimensional;
        }

        #region 设置默认值

        /// <summary>
        /// 设置默认值
        /// </summary>
        /// <param name="sourceData"></param>
        /// <param name="destParam"></param>
        /// <param name="languageType"></param>
        private void SetDefaultValue(DisplayBase sourceData, ParamInformation destParam, LanguageType languageType)
        {
            // A non-empty default text for the file's language wins over any table value. An empty
            // string counts as unset.
            if (languageType == LanguageType.Chinese && !String.IsNullOrEmpty(this.DefaultValueCn))
            {
                destParam.Value = this.DefaultValueCn;
            }
            else if (LanguageType.English == languageType && !String.IsNullOrEmpty(this.DefaultValueEn))
            {
                destParam.Value = this.DefaultValueEn;
            }
            else
            {
                // Without default text, a null source leaves the destination value unchanged.
                if (null != sourceData)
                {
                    if (TableDataType.OneDimensional == this.TableType)
                    {
                        // Callers in this class pass a TableData only on the OneDimensional path,
                        // so this cast matches TableType.
                        var sourceOneDimensionalTable = sourceData as TableData;
                        if (sourceOneDimensionalTable.Rows.Any())
                        {
                            var sourceParamIndex = GetSourceParamIndex(sourceOneDimensionalTable, languageType);
                            // When the value column is missing, the destination keeps its value.
                            if (sourceParamIndex < 0)
                            {
                                return;
                            }
                            //通过默认源索引序号映射（如果未设置，则设置为0）
                            MapSourceParamValueAsDefaultSourceIndex(sourceOneDimensionalTable, destParam, sourceParamIndex);
                        }
                    }
                    else if (TableDataType.TwoDimensional == this.TableType)
                    {
                        // Callers pass a TableData2D only on the TwoDimensional path.
                        var sourceData2D = sourceData as TableData2D;
                        if (sourceData2D.Tables.Any())
                        {
                            // A -1 index is not rejected here. The fallback then uses the chosen
                            // table's alias.
                            var sourceParamIndex = GetSourceParamIndex(sourceData2D, languageType);

                            //通过默认源索引序号映射（如果未设置，则设置为0）
                            MapSourceParamValueAsDefaultSourceIndex(sourceData2D, destParam, sourceParamIndex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 设置值，当找不到正交列对应的数据行时
        /// </summary>
        /// <param name="sourceTable"></param>
        /// <param name="destParam"></param>
        /// <param name="sourceParamIndex"></param>
        private void MapSourceParamValueAsDefaultSourceIndex(TableData sourceTable, ParamInformation destParam, int sourceParamIndex)
        {
            if (!sourceTable.Rows.Any())
            {
                return;
            }

            // An unset or out-of-range index is read as 0 for this table only. For example,
            // DefaultSourceIndex 5 on a 3-row table reads row 0, and a later 6-row table
            // still reads row 5.
            var defaultSourceIndex = DefaultSourceIndex.HasValue ? DefaultSourceIndex.Value : 0;
            if (defaultSourceIndex < 0 || defaultSourceIndex >= sourceTable.Rows.Count)
            {
                defaultSourceIndex = 0;
            }

            // The row is indexed by the column position found in the first row, so every row is
            // read with that one layout.
            destParam.Value = sourceTable.Rows[defaultSourceIndex][sourceParamIndex].DisplayValue;
        }

        /// <summary>
        /// 设置值，当找不到正交列对应的数据行时
        /// </summary>
        /// <param name="sourceTable2D"></param>
        /// <param name="destParam"></param>
        /// <param name="sourceParamIndex"></param>
        private void MapSourceParamValueAsDefaultSourceIndex(TableData2D sourceTable2D, ParamInformation destParam, int sourceParamIndex)
        {
            if (!sourceTable2D.Tables.Any())
            {
                return;
            }

            // Here the range is the number of tables, not rows. The fallback to 0 applies to
            // this call only in the same way.
            var defaultSourceIndex = DefaultSourceIndex.HasValue ? DefaultSourceIndex.Value : 0;
            if (defaultSourceIndex < 0 || defaultSourceIndex >= sourceTable2D.Tables.Count)
            {
                defaultSourceIndex = 0;
            }

            // A -1 index from GetSourceParamIndex selects the table's alias instead of a parameter
            // value.
            if (sourceParamIndex < 0)
            {
                destParam.Value = sourceTable2D.Tables[defaultSourceIndex].Alias;
            }
            else
            {
                // The column position comes from the first table's parameters and is applied to
                // whichever table was chosen.
                destParam.Value = sourceTable2D.Tables[defaultSourceIndex].Params[sourceParamIndex].DisplayValue;
            }
        }

        #endregion

        #region 获取源数据结构

        /// <summary>
        /// 获取数据源：一维表格
        /// </summary>
        /// <param name="fileData"></param>
        /// <returns></returns>
        private TableData GetSourceTable(FileData fileData)
        {
            TableData sourceTable = null;
            if (fileData.LanguageType == LanguageType.Chinese)
            {
                // The first table whose alias equals the configured Chinese table alias is used.
                sourceTable = fileData.Tables.FirstOrDefault(P => P.Alias == this.SourceTableAliasCn);
            }
            else if (LanguageType.English == fileData.LanguageType)
            {
                sourceTable = fileData.Tables.FirstOrDefault(P => P.Alias == this.SourceTableAliasEn);
            }

            // Null when no alias matches or the language is neither Chinese nor English.
            return sourceTable;
        }

        /// <summary>
        /// 获取数据源：二维表格
        /// </summary>
        /// <param name="fileData"></param>
        /// <returns></returns>
        private TableData2D GetSourceTable2D(FileData fileData)
        {
            if (fileData.LanguageType == LanguageType.Chinese)
            {
                // Only the first two-dimensional table with the matching alias is used.
                return fileData.Table2Ds.FirstOrDefault(P => P.Alias == this.SourceTableAliasCn);
            }
            else if (LanguageType.English == fileData.LanguageType)
            {
                return fileData.Table2Ds.FirstOrDefault(P => P.Alias == this.SourceTableAliasEn);
            }

            return null;
        }

        #endregion

        #region 获取别名在源数据中的序号 
        /// <summary>
        /// 获取目标参数在数据源中的序号
        /// </summary>
        /// <param name="sourceTable"></param>
        /// <param name="languageType"></param>
        /// <returns></returns>
        private int GetSourceParamIndex(TableData sourceTable, LanguageType languageType)
        {
            ParamData sourceParam = null;
            // Column positions come from the first row only. Both callers check that Rows is
            // non-empty before calling.
            var sourceRow = sourceTable.Rows.FirstOrDefault();
            if (languageType == LanguageType.Chinese)
            {
                // Several aliases may be listed, and the first column whose alias is in the list
                // wins.
                sourceParam = sourceRow.FirstOrDefault(p => this.SourceAliasCn.Contains(p.Alias));
            }
            else if (LanguageType.English == languageType)
            {
                sourceParam = sourceRow.FirstOrDefault(p => this.SourceAliasEn.Contains(p.Alias));
            }

            if (null == sourceParam)
            {
                // -1 also results for a language other than Chinese or English, since no lookup
                // runs.
                return -1;
            }

            // IndexOf gives the position of that parameter in the row, so the third column yields
            // 2.
            return sourceRow.IndexOf(sourceParam);
        }

        /// <summary>
        /// 获取正交参数在数据源中的序号
        /// </summary>
        /// <param name="sourceTable"></param>
        /// <param name="languageType"></param>
        /// <returns></returns>
        private List<int> GetSourceOrientateParamIndexs(TableData sourceTable, LanguageType languageType)
        {
            // Builds one column index per orientation item, in the same order as OrientateItems.
            List<int> sourceOrientateParamIndexs = new List<int>();

            List<ParamData> sourceRow = sourceTable.Rows.FirstOrDefault();

            if (languageType == LanguageType.Chinese)
            {
                foreach (var orientateItem in this.OrientateItems)
                {
                    // Each item may list several aliases, and the first column whose alias is in
                    // that item's list is used.
                    var sourceParam = sourceRow.FirstOrDefault(p => orientateItem.SourceOrientateParamAliasCn.Contains(p.Alias));
                    if (null == sourceParam)
                    {
                        // All or nothing: with two items where only the first column exists, the
                        // result is an empty list, not [0]. Callers then fall back to the default
                        // instead of matching on a subset of the conditions.
                        sourceOrientateParamIndexs.Clear();
                        break;
                    }
                    sourceOrientateParamIndexs.Add(sourceRow.IndexOf(sourceParam));
                }
            }
            else if (LanguageType.English == languageType)
            {
                foreach (var orientateItem in this.OrientateItems)
                {
                    var sourceParam = sourceRow.FirstOrDefault(p => orientateItem.SourceOrientateParamAliasEn.Contains(p.Alias));
                    if (null == sourceParam)
                    {
                        // Same all-or-nothing rule for English aliases.
                        sourceOrientateParamIndexs.Clear();
                        break;
                    }
                    sourceOrientateParamIndexs.Add(sourceRow.IndexOf(sourceParam));
                }
            }

            return sourceOrientateParamIndexs;
        }

        /// <summary>
        /// 获取目标参数在数据源中的序号
        /// </summary>
        /// <param name="sourceTable2D"></param>
        /// <param name="languageType"></param>
        /// <returns></returns>
        private int GetSourceParamIndex(TableData2D sourceTable2D, LanguageType languageType)
        {
            //如果映射数据源中不包含目标参数序号，则忽略
            if ((LanguageType.Chinese == languageType && (null == this.SourceAliasCn || !this.SourceAliasCn.Any()))
                || (LanguageType.English == languageType && (null == this.SourceAliasEn || !this.SourceAliasEn.Any()))
                )
            {
                // An empty or null source alias list for the language returns -1 without reading
                // the tables. The 2D callers take that as a signal to use table aliases.
                return -1;
            }

            //仅获取第一行数据作为参数结构
            //运行时应该保证所有参数结构一致
            ParamData sourceParam = null;
            // Both callers check that Tables is non-empty before calling.
            var sourceRow = sourceTable2D.Tables.FirstOrDefault().Params;
            if (languageType == LanguageType.Chinese)
            {
                sourceParam = sourceRow.FirstOrDefault(p => this.SourceAliasCn.Contains(p.Alias));
            }
            else if (LanguageType.English == languageType)
            {
                sourceParam = sourceRow.FirstOrDefault(p => this.SourceAliasEn.Contains(p.Alias));
            }

            if (null == sourceParam)
            {
                // -1 here likewise makes the callers compare or copy the table alias.
                return -1;
            }

            return sourceRow.IndexOf(sourceParam);
        }

        /// <summary>
        /// 获取正交参数在数据源中的序号
        /// </summary>
        /// <param name="sourceTable2D"></param>
        /// <param name="languageType"></param>
        /// <returns></returns>
        private List<int> GetSourceOrientateParamIndexs(TableData2D sourceTable2D, LanguageType languageType)
        {
            // Built like the one-dimensional version, but the columns are read from the first
            // table's parameter list.
            List<int> sourceOrientateParamIndexs = new List<int>();

            //仅获取第一行数据作为参数结构
            //运行时应该保证所有参数结构一致
            List<ParamData> sourceRow = sourceTable2D.Tables.FirstOrDefault().Params;

            if (languageType == LanguageType.Chinese)
            {
                foreach (var orientateItem in this.OrientateItems)
                {
                    var sourceParam = sourceRow.FirstOrDefault(p => orientateItem.SourceOrientateParamAliasCn.Contains(p.Alias));
                    if (null == sourceParam)
                    {
                        // An empty list on any missing orientation column keeps the index list
                        // aligned with OrientateItems.
                        sourceOrientateParamIndexs.Clear();
                        break;
                    }
                    sourceOrientateParamIndexs.Add(sourceRow.IndexOf(sourceParam));
                }
            }
            else if (LanguageType.English == languageType)
            {
                foreach (var orientateItem in this.OrientateItems)
                {
                    var sourceParam = sourceRow.FirstOrDefault(p => orientateItem.SourceOrientateParamAliasEn.Contains(p.Alias));
                    if (null == sourceParam)
                    {
                        sourceOrientateParamIndexs.Clear();
                        break;
                    }
                    sourceOrientateParamIndexs.Add(sourceRow.IndexOf(sourceParam));
                }
            }

            return sourceOrientateParamIndexs;
        }

        #endregion

        #region 根据正交列的值在数据中查找相对应的列显示值，设置到目标参数中
        /// <summary>
        /// 根据正交值查找对应的数据行
        /// </summary>
        /// <param name="sourceTable"></param>
        /// <param name="destParam"></param>
        /// <param name="sourceParamIndex"></param>
        /// <param name="sourceOrientateParamIndexs"></param>
        private void MapSourceParamValue(TableData sourceTable, ParamInformation destParam, int sourceParamIndex, List<int> sourceOrientateParamIndexs, LanguageType languageType)
        {
            // Rows are scanned in order, and the first row whose every orientation column equals
            // the configured value for the language supplies the value. With indexes [0, 3] and
            // values A and B, that is the first row where column 0 shows A and column 3 shows B.
            foreach (var rowItem in sourceTable.Rows)
            {
                var hasMatch = true;
                for (int i = 0; i < sourceOrientateParamIndexs.Count; i++)
                {
                    var orientateIndex = sourceOrientateParamIndexs[i];
                    var sourceOrientateParamValue = rowItem[orientateIndex];
                    // Position i in the index list pairs with OrientateItems[i]. This holds
                    // because the index list is either complete or empty.
                    if ((languageType == LanguageType.Chinese && sourceOrientateParamValue.DisplayValue != this.OrientateItems[i].OrientateValueCn)
                        || (LanguageType.English == languageType && sourceOrientateParamValue.DisplayValue != this.OrientateItems[i].OrientateValueEn)
                        )
                    {
                        hasMatch = false;
                        break;
                    }
                }

                if (hasMatch)
                {
                    // A -1 column index does not reach this point, because the caller returns
                    // earlier in that case.
                    destParam.Value = rowItem[sourceParamIndex].DisplayValue;
                    return;
                }
            }

            // No row matched, so the default text or the row at DefaultSourceIndex is used.
            SetDefaultValue(sourceTable, destParam, languageType);
        }

        /// <summary>
        /// 根据正交值查找对应的数据行
        /// </summary>
        /// <param name="sourceTable2D"></param>
        /// <param name="destParam"></param>
        /// <param name="sourceParamIndex"></param>
        /// <param name="sourceOrientateParamIndexs"></param>
        private void MapSourceParamValue(TableData2D sourceTable2D, ParamInformation destParam, int sourceParamIndex, List<int> sourceOrientateParamIndexs, LanguageType languageType)
        {
            // Each inner table of the two-dimensional source plays the role of a row here, and its
            // Params are the columns.
            foreach (var rowItem in sourceTable2D.Tables)
            {
                var hasMatch = true;
                for (int i = 0; i < sourceOrientateParamIndexs.Count; i++)
                {
                    var orientateIndex = sourceOrientateParamIndexs[i];
                    var sourceOrientateParamValue = rowItem.Params[orientateIndex];
                    if ((languageType == LanguageType.Chinese && sourceOrientateParamValue.DisplayValue != this.OrientateItems[i].OrientateValueCn)
                        || (LanguageType.English == languageType && sourceOrientateParamValue.DisplayValue != this.OrientateItems[i].OrientateValueEn)
                        )
                    {
                        hasMatch = false;
                        break;
                    }
                }

                if (hasMatch)
                {
                    if (sourceParamIndex < 0)
                    {
                        // With no value column, the matched table's alias becomes the value.
                        destParam.Value = rowItem.Alias;
                    }
                    else
                    {
                        destParam.Value = rowItem.Params[sourceParamIndex].DisplayValue;
                    }

                    return;
                }
            }

            // No table matched every orientation value.
            SetDefaultValue(sourceTable2D, destParam, languageType);
        }
        #endregion

        #region 根据参数序号映射（非正交）
        /// <summary>
        /// 从一维数据结构中查找数据
        /// </summary>
        /// <param name="sourceTable"></param>
        /// <param name="destParam"></param>
        /// <param name="sourceParamIndex"></param>
        private void MapSourceParamValue(TableData sourceTable, ParamInformation destParam, int sourceParamIndex, LanguageType languageType)
        {
            // Nothing is copied on a match. If the destination's Display text appears in the value
            // column of any row, the destination keeps its value.
            foreach (var rowItem in sourceTable.Rows)
            {
                if (rowItem[sourceParamIndex].DisplayValue.Equals(destParam.Display))
                {
                    return;
                }
            }

            // Reaching here means no row showed that text, so the default applies.
            SetDefaultValue(sourceTable, destParam, languageType);
        }

        /// <summary>
        /// 二维结构映射
        /// </summary>
        /// <param name="sourceTable2D"></param>
        /// <param name="destParam"></param>
        /// <param name="sourceParamIndex"></param>
        /// <param name="languageType"></param>
        private void MapSourceParamValue(TableData2D sourceTable2D, ParamInformation destParam, int sourceParamIndex, LanguageType languageType)
        {
            foreach (var tableItem in sourceTable2D.Tables)
            {
                // With -1, table aliases are compared instead of a column value.
                if (sourceParamIndex < 0)
                {
                    if (tableItem.Alias.Equals(destParam.Display))
                    {
                        return;
                    }
                }
                else
                {
                    if (tableItem.Params[sourceParamIndex].DisplayValue.Equals(destParam.Display))
                    {
                        return;
                    }
                }
            }

            // No table alias or column value equalled the destination's Display text.
            SetDefaultValue(sourceTable2D, destParam, languageType);
        }
        #endregion
    }
}
