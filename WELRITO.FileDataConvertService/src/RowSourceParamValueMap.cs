/*
 * Checks one mapped column of a destination table against the values a source table in the same
 * file data allows, and replaces any value not found there with a default for the file's language.
 * MapRowParamData first finds the destination column by name in the first destination row and lets
 * the base mapping run. It then looks up the source table and the source column by alias, using
 * either a plain table or a two-dimensional one as TableType selects. Each destination row's value
 * is checked against every source row or sub-table. Only Chinese and English select aliases and
 * defaults; for any other language the destination column lookup fails and the table is left
 * untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using WELRITO.BusinessData;
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataConvertService
{
    /// <summary>
    /// Each Cn/En property pair is chosen by the file's LanguageType. The source alias lists accept
    /// any one of several column aliases, while the source table alias must match exactly.
    /// </summary>
    public class RowSourceParamValueMap : CommonRowParamMap
    {
        /// <summary>
        /// 源参数名称集合 （备注值的参数名称）
        /// </summary>
        public List<string> SourceAliasCn { get; set; }
        /// <summary>
        /// 源参数名称集合 （备注值的参数名称）
        /// </summary>
        public List<string> SourceAliasEn { get; set; }
        /// <summary>
        /// 源表名称（中文）
        /// </summary>
        public string SourceTableAliasCn { get; set; }
        /// <summary>
        /// 源表名称（英文）
        /// </summary>
        public string SourceTableAliasEn { get; set; }
        /// <summary>
        /// 默认匹配值
        /// </summary>
        public string DefaultValueCn { get; set; }
        /// <summary>
        /// 默认匹配值
        /// </summary>
        public string DefaultValueEn { get; set; }
        /// <summary>
        /// 源表格数据的类型
        /// </summary>
        public TableDataType TableType { get; set; }

        /// <summary>
        /// Nothing changes when the destination table is empty or the destination column is absent.
        /// When the AliasCn or AliasEn list is null or empty, every row gets the default and the
        /// base mapping is skipped. Otherwise the base mapping runs first, and the checks below
        /// compare whatever values the rows hold after it.
        /// </summary>
        public override void MapRowParamData(FileData fileData, TableData tableData, TableInformation destTableInfo)
        {
            if (tableData == null || destTableInfo == null ||
                !destTableInfo.TableData.Any())
            {
                return;
            }

            //获取目标参数的索引 根据文件的语言类型来获取
            int destParamIndex = GetDestParamIndex(destTableInfo, fileData.LanguageType);
            // The index comes from the first destination row only, so every row is assumed to
            // share the same column order.
            if (destParamIndex < 0)
            {
                return;
            }

            //当源数据为null时,设置数据表的所有Value
            if (this.AliasCn == null || !this.AliasCn.Any() ||
                this.AliasEn == null || !this.AliasEn.Any())
            {
                this.SetAllRowDefaultValue(destTableInfo, destParamIndex, fileData.LanguageType);
                return;
            }

            //对列表进行赋值
            base.MapRowParamData(fileData, tableData, destTableInfo);

            // The constructor sets OneDimensional as the default. Any other TableType skips
            // validation once the base mapping is done.
            if (TableDataType.OneDimensional == TableType)
            {
                //1,获取源数据表格
                TableData sourceTable = this.GetSourceTable(fileData);
                // A missing or empty source table means no value can be confirmed, so every row
                // falls back to the default.
                if (sourceTable == null || !sourceTable.Rows.Any())
                {
                    this.SetAllRowDefaultValue(destTableInfo, destParamIndex, fileData.LanguageType);
                    return;
                }

                //2,获取源表格行的源参数集合 通过集合的索引获取
                int sourceParamIndex = this.GetSourceParamIndex(sourceTable, fileData.LanguageType);
                if (sourceParamIndex < 0)
                {
                    this.SetAllRowDefaultValue(destTableInfo, destParamIndex, fileData.LanguageType);
                    return;
                }


                // Example: the source column holds "A" and "B". A row holding "C" finds no match
                // and gets DefaultValueCn for a Chinese file, while a row holding "A" is kept.
                foreach (ParamGroupInformation destRow in destTableInfo.TableData)
                {
                    this.MapSourceParamValue(sourceTable, destRow, sourceParamIndex, destParamIndex, fileData.LanguageType);
                }
            }
            else if (TableDataType.TwoDimensional == TableType)
            {
                //1,获取源数据表格
                TableData2D sourceTable2D = this.GetSourceTable2D(fileData);
                if (sourceTable2D == null || !sourceTable2D.Tables.Any())
                {
                    this.SetAllRowDefaultValue(destTableInfo, destParamIndex, fileData.LanguageType);
                    return;
                }

                //2,获取源表格行的源参数集合 通过集合的索引获取
                int sourceParamIndex = this.GetSourceParamIndex(sourceTable2D, fileData.LanguageType);

                // Unlike the one-dimensional branch, a -1 source index is not treated as failure
                // here. MapSourceParamValue then compares row values with sub-table aliases
                // instead.
                foreach (ParamGroupInformation destRow in destTableInfo.TableData)
                {
                    this.MapSourceParamValue(sourceTable2D, destRow, sourceParamIndex, destParamIndex, fileData.LanguageType);
                }
            }


        }

        public RowSourceParamValueMap()
            : base()
        {
            // One-dimensional is the source shape unless a caller sets TableType.
            this.TableType = TableDataType.OneDimensional;
        }

        /// <summary>
        /// Overwrites the destination column in every row with the default for the language.
        /// Languages other than Chinese and English leave the rows unchanged.
        /// </summary>
        private void SetAllRowDefaultValue(TableInformation tableInfo, int destParamIndex, LanguageType languageType)
        {
            if (tableInfo == null || !tableInfo.TableData.Any())
            {
                return;
            }

            foreach (ParamGroupInformation destRow in tableInfo.TableData)
            {
                ParamInformation destParam = destRow.ParamsData[destParamIndex];

                if (languageType == LanguageType.Chinese)
                {
                    destParam.Value = this.DefaultValueCn;
                }
                else if (LanguageType.English == languageType)
                {
                    destParam.Value = this.DefaultValueEn;
                }
            }
        }

        /// <summary>
        /// Returns the first table whose Alias equals the language's table alias. It returns null
        /// when nothing matches or the language is neither Chinese nor English.
        /// </summary>
        private TableData GetSourceTable(FileData fileData)
        {
            TableData result = null;
            if (fileData.LanguageType == LanguageType.Chinese)
            {
                result = fileData.Tables.FirstOrDefault(P => P.Alias == this.SourceTableAliasCn);
            }
            else if (LanguageType.English == fileData.LanguageType)
            {
                result = fileData.Tables.FirstOrDefault(P => P.Alias == this.SourceTableAliasEn);
            }

            return result;
        }

        /// <summary>
        /// Performs the same lookup as GetSourceTable, but over the file's two-dimensional tables.
        /// </summary>
        private TableData2D GetSourceTable2D(FileData fileData)
        {
            TableData2D result = null;
            if (fileData.LanguageType == LanguageType.Chinese)
            {
                result = fileData.Table2Ds.FirstOrDefault(P => P.Alias == this.SourceTableAliasCn);
            }
            else if (LanguageType.English == fileData.LanguageType)
            {
                result = fileData.Table2Ds.FirstOrDefault(P => P.Alias == this.SourceTableAliasEn);
            }

            return result;
        }

        /// <summary>
        /// Finds the first cell in the first source row whose alias is in the language's source
        /// alias list and returns its position. That same position is then read from every source
        /// row.
        /// </summary>
        private int GetSourceParamIndex(TableData sourceTable, LanguageType languageType)
        {
            ParamData param = null;
            var row = sourceTable.Rows.FirstOrDefault();
            if (languageType == LanguageType.Chinese)
            {
                param = row.FirstOrDefault(p => this.SourceAliasCn.Contains(p.Alias));
            }
            else if (LanguageType.English == languageType)
            {
                param = row.FirstOrDefault(p => this.SourceAliasEn.Contains(p.Alias));
            }

            if (param == null)
            {
                return -1;
            }

            return row.IndexOf(param);
        }

        /// <summary>
        /// Matches on ParamInformation.Name against DestAliasCn or DestAliasEn, whereas the source
        /// lookups match on Alias.
        /// </summary>
        private int GetDestParamIndex(TableInformation destTable, LanguageType languageType)
        {
            ParamInformation param = null;
            var destParams = destTable.TableData.FirstOrDefault().ParamsData;
            if (languageType == LanguageType.Chinese)
            {
                param = destParams.FirstOrDefault(p => DestAliasCn == p.Name);
            }
            else if (LanguageType.English == languageType)
            {
                param = destParams.FirstOrDefault(p => DestAliasEn == p.Name);
            }

            if (param == null)
            {
                return -1;
            }

            return destParams.IndexOf(param);
        }

        /// <summary>
        /// Returns -1 at once when the language's alias list is null or empty. Otherwise it
        /// searches the Params of the first sub-table, so all sub-tables are assumed to share that
        /// column layout.
        /// </summary>
        private int GetSourceParamIndex(TableData2D sourceTable2D, LanguageType languageType)
        {
            if (((LanguageType.Chinese == languageType && (this.SourceAliasCn == null || !this.SourceAliasCn.Any()))) ||
                (LanguageType.English == languageType && (this.SourceAliasEn == null || !this.SourceAliasEn.Any())))
            {
                return -1;
            }

            ParamData param = null;
            var sourceParams = sourceTable2D.Tables.FirstOrDefault().Params;
            if (languageType == LanguageType.Chinese && this.SourceAliasCn != null)
            {
                param = sourceParams.FirstOrDefault(p => this.SourceAliasCn.Contains(p.Alias));
            }
            else if (LanguageType.English == languageType && this.SourceAliasEn != null)
            {
                param = sourceParams.FirstOrDefault(p => this.SourceAliasEn.Contains(p.Alias));
            }

            if (param == null)
            {
                return -1;
            }

            return sourceParams.IndexOf(param);
        }

        /// <summary>
        /// The destination value is kept as soon as any source row's cell at the source index is
        /// equal to it by Equals. The default is written only when no row matches.
        /// </summary>
        private void MapSourceParamValue(TableData sourceTable, ParamGroupInformation destRow, int sourceParamIndex, int destParamIndex, LanguageType languageType)
        {
            ParamInformation currDestParam = destRow.ParamsData[destParamIndex];

            foreach (var sourceRow in sourceTable.Rows)
            {
                if (sourceRow[sourceParamIndex].DisplayValue.Equals(currDestParam.Value))
                {
                    return;
                }
            }

            if (languageType == LanguageType.Chinese)
            {
                currDestParam.Value = DefaultValueCn;
            }
            else if (LanguageType.English == languageType)
            {
                currDestParam.Value = DefaultValueEn;
            }
        }

        /// <summary>
        /// Walks the sub-tables in order. With a valid index it compares each sub-table's cell at
        /// that index. With -1 it compares the sub-table's own Alias, so a destination value that
        /// names an existing sub-table is kept.
        /// </summary>
        private void MapSourceParamValue(TableData2D sourceTable2D, ParamGroupInformation destRow, int sourceParamIndex, int destParamIndex, LanguageType languageType)
        {
            ParamInformation currDestParam = destRow.ParamsData[destParamIndex];

            foreach (var table in sourceTable2D.Tables)
            {
                if (sourceParamIndex < 0)
                {
                    if (!table.Alias.Equals(currDestParam.Value))
                    {
                        continue;
                    }
                    else
                    {
                        return;
                    }
                }

                if (table.Params[sourceParamIndex].DisplayValue.Equals(currDestParam.Value))
                {
                    return;
                }
            }

            // Reached only when no sub-table matched the destination value.
            if (languageType == LanguageType.Chinese)
            {
                currDestParam.Value = DefaultValueCn;
            }
            else if (LanguageType.English == languageType)
            {
                currDestParam.Value = DefaultValueEn;
            }
        }
    }
}
