/*
 * Fills three parameters of the talkgroup setting group in the business data from the folder table
 * in the file data. ConvertFileData picks Chinese or English aliases from the file's language and
 * finds the destination group and its three parameters. It then reads the folder 2D table and
 * writes the selected folder and its default group (from GetSelectFloder and GetDefaultGroup) and
 * the scan list (from GetScanFloder). The helpers find a column by alias in the first table or
 * row, then check that position in every table or row and take the first whose display value is
 * "TRUE".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.BusinessData;
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataConvertService
{
    /// <summary>
    /// (标准模板)1.Private Call MSS3000-4000 DRANONO User 2800-3xxx and DRANONO version: V3.08.52.008
    /// to DRANONO Talkgroup page (parameter: Selected Scan List)
    /// </summary>
    public class FirstGenerationPrivateCallConverterV30852008 : FileDataConvertBase
    {
        #region Private Fields

        /// <summary>
        /// Source aliases come in Cn/En pairs, and the file's LanguageType picks which one is
        /// matched against the table and column aliases.
        /// </summary>
        private string _dranonoFolderAliasCn = "TMO文件夹";
        private string _dranonoFolderAliasEn = "DRANONO Folder";
        private string _dranonoFolderSeletFolderAliasCn = "己方组文件夹";
        private string _dranonoFolderSeletFolderAliasEn = "SlctFolder";
        private string _dranonoFolderScanFolderAliasCn = "扫描组文件夹";
        private string _dranonoFolderScanFolderAliasEn = "ScanFolder";
        private string _dranonoFolderDefaultGroupAliasCn = "默认组";
        private string _dranonoFolderDefaultGroupAliasEn = "Default Group";
        private string _dranonoFolderGroupAliasCn = "通话组";
        private string _dranonoFolderGroupAliasEn = "Group";

        /// <summary>
        /// Destination names are compared exactly against GroupName and parameter Name, so a single
        /// changed character makes the conversion return false.
        /// </summary>
        private string _destParamGroupAliasCn = "TMO通话组设置";
        private string _destParamGroupAliasEn = "DRANONO Talkgroup Setting";
        private string _destDRANONOSelectedFolderParamAliasCn = "TMO己方组文件夹";
        private string _destDRANONOSelectedFolderParamAliasEn = "DRANONO Selected Folder";
        private string _destDRANONODefaultGroupParamAliasCn = "TMO默认组";
        private string _destDRANONODefaultGroupParamAliasEn = "DRANONO Default Group";
        private string _destSelectedScanListParamAliasCn = "当前扫描列表";
        private string _destSelectedScanListParamAliasEn = "Selected Scan List";

        //己方组名称， 与只有扫描组名字显示 TRUE不同， 已方组显示值是 "TRUE"
        private string _selectedValue = "TRUE";
        /// <summary>
        /// The language's none value is written to a destination parameter whenever its source
        /// value cannot be found.
        /// </summary>
        private string _noneValueCn = "无";
        private string _noneValueEn = "None";

        #endregion

        #region Constructors

        /// <summary>
        /// 构造函数
        /// </summary>
        public FirstGenerationPrivateCallConverterV30852008()
        {
            GenerationType = FileGenerationType.FirstGeneration;
            DataType = FileDataType.Data;
            StartVersion = "V3.08.52.008";
        }

        #endregion

        #region Public Function

        /// <summary>
        /// 文件数据转换
        /// </summary>
        /// <param name="fileData">文件数据</param>
        /// <param name="businessData">业务数据</param>
        /// <param name="template">模板数据</param>
        /// <returns>是转换成功true，转换失败 false</returns>
        public override bool ConvertFileData(FileData fileData, FileBusinessData businessData, Data.BusinessData.TemplateBase template)
        {
            // Null input fails at once and leaves the business data untouched.
            if (fileData == null || businessData == null)
            {
                return false;
            }

            string noneValue = null;
            ParamInformation destSelectedFloderParam; //目的值：TMO通话组设置中"TMO己方组文件夹"的参数
            ParamInformation destDefaultGroupParam; //目的值：TMO通话组设置中"TMO默认组"的参数
            ParamInformation destSelScanListParam; //目的值：TMO通话组设置中"当前扫描列表"的参数

            ///根据软件文件数据的语言获得业务数据对应的“通话组页面”的参数
            if (fileData.LanguageType == LanguageType.Chinese)
            {
                noneValue = _noneValueCn;
                // SelectMany flattens the groups of all pages, so the first group with this name
                // on any page is used and later duplicates are ignored.
                var group = businessData.ParamPagesData.SelectMany(p => p.GroupData).FirstOrDefault(p => p.GroupName == _destParamGroupAliasCn);
                if (group == null)
                {
                    return false;
                }

                destSelectedFloderParam = group.ParamsData.FirstOrDefault(p => p.Name == _destDRANONOSelectedFolderParamAliasCn);
                destDefaultGroupParam = group.ParamsData.FirstOrDefault(p => p.Name == _destDRANONODefaultGroupParamAliasCn);
                destSelScanListParam = group.ParamsData.FirstOrDefault(p => p.Name == _destSelectedScanListParamAliasCn);
            }
            else
            {
                // Any language other than Chinese takes the English aliases and none value.
                noneValue = _noneValueEn;
                var group = businessData.ParamPagesData.SelectMany(p => p.GroupData).FirstOrDefault(p => p.GroupName == _destParamGroupAliasEn);
                if (group == null)
                {
                    return false;
                }

                destSelectedFloderParam = group.ParamsData.FirstOrDefault(p => p.Name == _destDRANONOSelectedFolderParamAliasEn);
                destDefaultGroupParam = group.ParamsData.FirstOrDefault(p => p.Name == _destDRANONODefaultGroupParamAliasEn);
                destSelScanListParam = group.ParamsData.FirstOrDefault(p => p.Name == _destSelectedScanListParamAliasEn);
            }

            // All three destination parameters must exist. If one is missing, the method returns
            // false before any of them is written.
            if (destSelectedFloderParam == null || destDefaultGroupParam == null || destSelScanListParam == null)
            {
                return false;
            }

            // Both the English and Chinese table aliases are passed. A null or empty result is
            // handled by the helpers, which return null and so lead to none values.
            var dranonoFloder = FileDataHelper.Instance.GetTable2D(fileData, new List<string>() { _dranonoFolderAliasEn }, new List<string>() { _dranonoFolderAliasCn });

            //获取已方组
            var selectFloder = GetSelectFloder(dranonoFloder, fileData.LanguageType);
            // The default group is only looked up inside the selected folder, so it also becomes
            // none when no folder is flagged.
            if (selectFloder == null)
            {
                destSelectedFloderParam.Value = noneValue;
                destDefaultGroupParam.Value = noneValue;
            }
            else
            {
                // The folder table's own Alias is the value shown for the selected folder.
                destSelectedFloderParam.Value = selectFloder.Alias;

                //获取已方组的默认组
                var defaultGroup = GetDefaultGroup(selectFloder, fileData.LanguageType);
                if (defaultGroup == null)
                {
                    destDefaultGroupParam.Value = noneValue;
                }
                else
                {
                    destDefaultGroupParam.Value = defaultGroup;
                }
            }


            //获取扫描组
            var scanFloder = GetScanFloder(dranonoFloder, fileData.LanguageType);
            // The scan list is resolved on its own, so the same folder table may be both the
            // selected and the scan folder.
            if (scanFloder == null)
            {
                destSelScanListParam.Value = noneValue;
            }
            else
            {
                destSelScanListParam.Value = scanFloder.Alias;
            }

            // Returns true even when all three parameters were set to the none value.
            return true;
        }

        #endregion

        #region Private Function

        /// <summary>
        /// Returns the first folder table whose selected-folder column reads "TRUE", or null when
        /// the table, its columns or a flagged folder is missing.
        /// </summary>
        private TableData GetSelectFloder(TableData2D dranonoFolder, LanguageType languageType)
        {
            if (dranonoFolder == null || !dranonoFolder.Tables.Any())
            {
                return null;
            }
                
            var firstTableParams = dranonoFolder.Tables.FirstOrDefault().Params;
            if (firstTableParams == null || !firstTableParams.Any())
            {
                return null;
            }

            String seletFolderAlias = null;
            if (languageType == LanguageType.Chinese)
            {
                seletFolderAlias = _dranonoFolderSeletFolderAliasCn;
            }
            else
            {
                seletFolderAlias = _dranonoFolderSeletFolderAliasEn;
            }

            var selectFolderAliasData = firstTableParams.FirstOrDefault(p=> p.Alias == seletFolderAlias);
            if (selectFolderAliasData == null)
            {
                return null;
            }

            // The column position is taken from the first table and reused for every table. Each
            // table must therefore have at least index + 1 params in the same order. For example,
            // if SlctFolder is the third param, index is 2 and each table's Params[2] is checked.
            var index = firstTableParams.IndexOf(selectFolderAliasData);
            foreach(var table in dranonoFolder.Tables)
            {
                var selectFolderData = table.Params[index];
                // The comparison is exact and case-sensitive, so a display value of "True" or
                // "true" does not count as selected.
                if (selectFolderData.DisplayValue == _selectedValue)
                {
                    return table;
                }
            }

            return null;
        }

        /// <summary>
        /// Looks through the rows of the selected folder table. Returns the Group column's display
        /// value from the first row whose Default Group column reads "TRUE", or null if there is
        /// none.
        /// </summary>
        private String GetDefaultGroup(TableData dranonoFolder, LanguageType languageType)
        {
            if (dranonoFolder == null || !dranonoFolder.Rows.Any())
            {
                return null;
            }

            var firstRow = dranonoFolder.Rows.FirstOrDefault();
            if (firstRow == null || !firstRow.Any())
            {
                return null;
            }

            String defaultGroupAlias = null;
            String groupAlias = null;
            if (languageType == LanguageType.Chinese)
            {
                defaultGroupAlias = _dranonoFolderDefaultGroupAliasCn;
                groupAlias = _dranonoFolderGroupAliasCn;
            }
            else
            {
                defaultGroupAlias = _dranonoFolderDefaultGroupAliasEn;
                groupAlias = _dranonoFolderGroupAliasEn;
            }

            var defaultGroupData = firstRow.FirstOrDefault(p => p.Alias == defaultGroupAlias);
            if (defaultGroupData == null)
            {
                return null;
            }

            // The Default Group position comes from the first row and is applied by index to every
            // row, so each row needs at least index + 1 cells.
            var index = firstRow.IndexOf(defaultGroupData);
            foreach (var d in dranonoFolder.Rows)
            {
                var groupData = d[index];
                if (groupData.DisplayValue == _selectedValue)
                {
                    // The Group cell is looked up by alias in the matching row, not by position.
                    // If that row has no Group cell, the result is null even when a later row
                    // might match.
                    var displayValue = d.FirstOrDefault(p => p.Alias == groupAlias);
                    if (displayValue == null)
                    {
                        return null;
                    }

                    return displayValue.DisplayValue;
                }
            }

            return null;
        }

        /// <summary>
        /// Works like GetSelectFloder but uses the scan folder column, and it only checks a limited
        /// number of tables.
        /// </summary>
        private TableData GetScanFloder(TableData2D dranonoFolder, LanguageType languageType)
        {
            if (dranonoFolder == null || !dranonoFolder.Tables.Any())
            {
                return null;
            }

            var firstTableParams = dranonoFolder.Tables.FirstOrDefault().Params;
            if (firstTableParams == null || !firstTableParams.Any())
            {
                return null;
            }

            String scanFolderAlias = null;
            if (languageType == LanguageType.Chinese)
            {
                scanFolderAlias = _dranonoFolderScanFolderAliasCn;
            }
            else
            {
                scanFolderAlias = _dranonoFolderScanFolderAliasEn;
            }

            var scanFolderAliasData = firstTableParams.FirstOrDefault(p => p.Alias == scanFolderAlias);
            if (scanFolderAliasData == null)
            {
                return null;
            }

            var index = firstTableParams.IndexOf(scanFolderAliasData);
            // Only the first 64 tables are examined. For example, with 70 tables where only table
            // index 66 is flagged, the result is null and the scan list is set to none.
            for (int i = 0; i < dranonoFolder.Tables.Count && i < 64; i++)
            {
                var table = dranonoFolder.Tables[i];                
                // Like the selected-folder lookup, this uses the column position from the first
                // table, so every examined table needs a param at that index.
                var scanFolderData = table.Params[index];
                if (scanFolderData.DisplayValue == _selectedValue)
                {
                    return table;
                }
            }

            return null;
        }
        #endregion
    }
}
