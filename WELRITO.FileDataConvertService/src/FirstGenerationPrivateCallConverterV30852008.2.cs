using WELRITO.BusinessData;
using WELRITO.FileDataDefine;
using System.Collections.Generic;
using System.Linq;
using TemplateBase = WELRITO.Data.BusinessData.TemplateBase;
using WELRITO.Data.BusinessData;
using FBD_ParamInformation = WELRITO.BusinessData.ParamInformation;
using FBD_ParamGroupInformation = WELRITO.BusinessData.ParamGroupInformation;

namespace WELRITO.FileDataConvertService
{
    /// <summary>
    /// Converter for the DRANONO selected folder, default group and selected scan list params.
    /// </summary>
    public class FirstGenerationPrivateCallConverterV30852008 : FileDataConvertBase
    {
        #region DRANONO folder params alias

        /// <summary>
        /// FDT "TMO文件夹" alias cn
        /// </summary>
        private string _dranonoFolderAliasCn = "TMO文件夹";

        /// <summary>
        /// FDT "DRANONO Folder" alias en
        /// </summary>
        private string _dranonoFolderAliasEn = "DRANONO Folder";

        /// <summary>
        /// FDT "己方组文件夹" alias cn
        /// </summary>
        private string _dranonoFolderSeletFolderAliasCn = "己方组文件夹";

        /// <summary>
        /// FDT "SlctFolder" alias en
        /// </summary>
        private string _dranonoFolderSeletFolderAliasEn = "SlctFolder";

        /// <summary>
        /// FDT "扫描组文件夹" alias cn
        /// </summary>
        private string _dranonoFolderScanFolderAliasCn = "扫描组文件夹";

        /// <summary>
        /// FDT "ScanFolder" alias en
        /// </summary>
        private string _dranonoFolderScanFolderAliasEn = "ScanFolder";

        /// <summary>
        /// FDT "默认组" alias cn
        /// </summary>
        private string _dranonoFolderDefaultGroupAliasCn = "默认组";

        /// <summary>
        /// FDT "Default Group" alias en
        /// </summary>
        private string _dranonoFolderDefaultGroupAliasEn = "Default Group";

        /// <summary>
        /// FDT "通话组" alias cn
        /// </summary>
        private string _dranonoFolderGroupAliasCn = "通话组";

        /// <summary>
        /// FDT "Group" alias en
        /// </summary>
        private string _dranonoFolderGroupAliasEn = "Group";

        #endregion

        #region Dest template params alias

        /// <summary>
        /// dest "TMO通话组设置" alias cn
        /// </summary>
        private string _destParamGroupAliasCn = "TMO通话组设置";

        /// <summary>
        /// dest "DRANONO Talkgroup Setting" alias en
        /// </summary>
        private string _destParamGroupAliasEn = "DRANONO Talkgroup Setting";

        /// <summary>
        /// dest "TMO己方组文件夹" alias cn
        /// </summary>
        private string _destDRANONOSelectedFolderParamAliasCn = "TMO己方组文件夹";

        /// <summary>
        /// dest "DRANONO Selected Folder" alias en
        /// </summary>
        private string _destDRANONOSelectedFolderParamAliasEn = "DRANONO Selected Folder";

        /// <summary>
        /// dest "TMO默认组" alias cn
        /// </summary>
        private string _destDRANONODefaultGroupParamAliasCn = "TMO默认组";

        /// <summary>
        /// dest "DRANONO Default Group" alias en
        /// </summary>
        private string _destDRANONODefaultGroupParamAliasEn = "DRANONO Default Group";

        /// <summary>
        /// dest "当前扫描列表" alias cn
        /// </summary>
        private string _destSelectedScanListParamAliasCn = "当前扫描列表";

        /// <summary>
        /// dest "Selected Scan List" alias en 
        /// </summary>
        private string _destSelectedScanListParamAliasEn = "Selected Scan List";

        #endregion

        /// <summary>
        /// FDT DRANONO folder "True" value text.
        /// </summary>
        private string _selectedValue = "TRUE";

        /// <summary>
        /// FDT "无" text
        /// </summary>
        private string _noneValueCn = "无";

        /// <summary>
        /// FDT "None" text
        /// </summary>
        private string _noneValueEn = "None";

        public FirstGenerationPrivateCallConverterV30852008()
        {
            this.GenerationType = FileGenerationType.First;
            this.DataType = FileDataType.LORBENO;
            this.StartVersion = "V3.08.52.008";
        }

        /// <summary>
        /// Fills the selected folder, default group and selected scan list params of the talkgroup
        /// settings from the file's folder table. The template is not used here, so a null template
        /// is allowed.
        /// </summary>
        public override bool ConvertFileData(FileData fileData, FileBusinessData businessData, TemplateBase template)
        {
            if (fileData == null || businessData == null)
            {
                return false;
            }

            //2. Get FBD params metadata.
            string noneValue = null;
            FBD_ParamInformation lorbenoDRANONOSelectedFolderParam = null;
            FBD_ParamInformation lorbenoDRANONODefaultGroupParam = null;
            FBD_ParamInformation lorbenoDRANONOSelectedScanListParam = null;

            // 2.1 The select folder alias of the fdt params.
            // "无" value
            if (fileData.LanguageType == LanguageType.SimplifiedChinese)
            {
                noneValue = _noneValueCn;
                // source params group
                var lorbenoDRANONOCallGroupParam = businessData.ParamPagesData.SelectMany(p => p.GroupData).FirstOrDefault(p => p.GroupName == _destParamGroupAliasCn);
                if (lorbenoDRANONOCallGroupParam == null)
                {
                    return false;
                }

                // source params
                lorbenoDRANONOSelectedFolderParam = lorbenoDRANONOCallGroupParam.ParamsData.FirstOrDefault(p => p.Name == _destDRANONOSelectedFolderParamAliasCn);
                lorbenoDRANONODefaultGroupParam = lorbenoDRANONOCallGroupParam.ParamsData.FirstOrDefault(p => p.Name == _destDRANONODefaultGroupParamAliasCn);
                lorbenoDRANONOSelectedScanListParam = lorbenoDRANONOCallGroupParam.ParamsData.FirstOrDefault(p => p.Name == _destSelectedScanListParamAliasCn);
            }
            else
            {
                noneValue = _noneValueEn;
                var lorbenoDRANONOCallGroupParam = businessData.ParamPagesData.SelectMany(p => p.GroupData).FirstOrDefault(p => p.GroupName == _destParamGroupAliasEn);
                if (lorbenoDRANONOCallGroupParam == null)
                {
                    return false;
                }

                lorbenoDRANONOSelectedFolderParam = lorbenoDRANONOCallGroupParam.ParamsData.FirstOrDefault(p => p.Name == _destDRANONOSelectedFolderParamAliasEn);
                lorbenoDRANONODefaultGroupParam = lorbenoDRANONOCallGroupParam.ParamsData.FirstOrDefault(p => p.Name == _destDRANONODefaultGroupParamAliasEn);
                lorbenoDRANONOSelectedScanListParam = lorbenoDRANONOCallGroupParam.ParamsData.FirstOrDefault(p => p.Name == _destSelectedScanListParamAliasEn);
            }

            // 2.2 All dest params must exist.
            if (lorbenoDRANONOSelectedFolderParam == null || lorbenoDRANONODefaultGroupParam == null || lorbenoDRANONOSelectedScanListParam == null)
            {
                return false;
            }

            var fileDataHelper = InstanceBase<FileDataHelper>.Instance;
            // The folder table is looked up under both the English and Chinese names, so either
            // spelling is accepted.
            var fdtFTMOFolders = fileDataHelper.GetTable2D(fileData, new List<string> { _dranonoFolderAliasEn }, new List<string> { _dranonoFolderAliasCn });
            var fdtDRANONOFolder = GetSelectFloder(fdtFTMOFolders, fileData.LanguageType);

            // With no selected folder, both the folder and the default group are set to "none", so
            // an earlier value is not kept.
            if (fdtDRANONOFolder == null)
            {
                lorbenoDRANONOSelectedFolderParam.Value = noneValue;
                lorbenoDRANONODefaultGroupParam.Value = noneValue;
            }
            else
            {
                lorbenoDRANONOSelectedFolderParam.Value = fdtDRANONOFolder.Alias;

                //2.3 default group param value
                var defaultGroupName = GetDefaultGroup(fdtDRANONOFolder, fileData.LanguageType);

                // A selected folder with no default group still keeps its folder alias; only the
                // default group becomes "none".
                if (defaultGroupName == null)
                {
                    lorbenoDRANONODefaultGroupParam.Value = noneValue;
                }
                else
                {
                    lorbenoDRANONODefaultGroupParam.Value = defaultGroupName;
                }
            }

            //2.4 scanned list param
            var fdtDRANONOScannedFolder = GetScanFloder(fdtFTMOFolders, fileData.LanguageType);

            if (fdtDRANONOScannedFolder == null)
            {
                lorbenoDRANONOSelectedScanListParam.Value = noneValue;
            }
            else
            {
                lorbenoDRANONOSelectedScanListParam.Value = fdtDRANONOScannedFolder.Alias;
            }

            return true;
        }

        /// <summary>
        /// Get the selected folder table from fdt.
        /// </summary>
        /// <param name="dranonoFolder">The fdt dranono folders.</param>
        /// <param name="languageType">The fdt language type.</param>
        /// <returns>Null if none of the folders is selected.</returns>
        private TableData GetSelectFloder(TableData2D dranonoFolder, LanguageType languageType)
        {
            if (dranonoFolder == null || !dranonoFolder.Tables.Any())
            {
                return null;
            }

            // metadata
            var dranonoFolderPramMetaDatas = dranonoFolder.Tables.FirstOrDefault().Params;
            if (dranonoFolderPramMetaDatas == null || !dranonoFolderPramMetaDatas.Any())
            {
                return null;
            }

            // selected folder param index
            string seletFolderAlias = null;
            if (languageType == LanguageType.SimplifiedChinese)
            {
                seletFolderAlias = _dranonoFolderSeletFolderAliasCn;
            }
            else
            {
                seletFolderAlias = _dranonoFolderSeletFolderAliasEn;
            }
            var seletFolderMetaData = dranonoFolderPramMetaDatas.FirstOrDefault(p => p.Alias == seletFolderAlias);
            if (seletFolderMetaData == null)
            {
                return null;
            }

            int selectedFolderIndex = dranonoFolderPramMetaDatas.IndexOf(seletFolderMetaData);

            foreach (var table in dranonoFolder.Tables)
            {
                if (table.Params[selectedFolderIndex].DisplayValue == _selectedValue)
                {
                    return table;
                }
            }

            return null;
        }

        /// <summary>
        /// Get a default group from fdt selected folder.
        /// </summary>
        /// <param name="dranonoFolder">The selected fdt dranono folder.</param>
        /// <returns>Null if none of the folder is required the specific value.</returns>
        private string GetDefaultGroup(TableData dranonoFolder, LanguageType languageType)
        {
            if (dranonoFolder == null || !dranonoFolder.Rows.Any())
            {
                return null;
            }

            // The first row serves as the column layout, and its default column index is applied
            // to every row, so all rows need the same column order.
            var dranonoFolderPramMetaDatas = dranonoFolder.Rows.FirstOrDefault();
            if (dranonoFolderPramMetaDatas == null || !dranonoFolderPramMetaDatas.Any())
            {
                return null;
            }

            string defaultGroupAlias = null;
            string groupAlias = null;

            if (languageType == LanguageType.SimplifiedChinese)
            {
                defaultGroupAlias = _dranonoFolderDefaultGroupAliasCn;
                groupAlias = _dranonoFolderGroupAliasCn;
            }
            else
            {
                defaultGroupAlias = _dranonoFolderDefaultGroupAliasEn;
                groupAlias = _dranonoFolderGroupAliasEn;
            }
            var defaultGroupMetaData = dranonoFolderPramMetaDatas.FirstOrDefault(p => p.Alias == defaultGroupAlias);
            if (defaultGroupMetaData == null)
            {
                return null;
            }

            int defaultGroupIndex = dranonoFolderPramMetaDatas.IndexOf(defaultGroupMetaData);

            foreach (var group in dranonoFolder.Rows)
            {
                defaultGroupMetaData = group[defaultGroupIndex];
                if (defaultGroupMetaData.DisplayValue == _selectedValue)
                {
                    var groupParams = group;
                    var groupParam = groupParams.FirstOrDefault(p => p.Alias == groupAlias);
                    if (groupParam == null)
                    {
                        return null;
                    }
                    return groupParam.DisplayValue;
                }
            }

            return null;
        }

        /// <summary>
        /// Get the scanning folder table from fdt.
        /// </summary>
        /// <param name="dranonoFolder">The fdt dranono folders.</param>
        /// <param name="languageType">The fdt language type.</param>
        /// <returns>Null if none of the first 64 folders is scanned.</returns>
        private TableData GetScanFloder(TableData2D dranonoFolder, LanguageType languageType)
        {
            if (dranonoFolder == null || !dranonoFolder.Tables.Any())
            {
                return null;
            }

            // metadata
            var dranonoFolderPramMetaDatas = dranonoFolder.Tables.FirstOrDefault().Params;
            if (dranonoFolderPramMetaDatas == null || !dranonoFolderPramMetaDatas.Any())
            {
                return null;
            }

            // selected folder param metadata index
            string scanFolderAlias = null;
            if (languageType == LanguageType.SimplifiedChinese)
            {
                scanFolderAlias = _dranonoFolderScanFolderAliasCn;
            }
            else
            {
                scanFolderAlias = _dranonoFolderScanFolderAliasEn;
            }
            var scanFolderMetaData = dranonoFolderPramMetaDatas.FirstOrDefault(p => p.Alias == scanFolderAlias);
            if (scanFolderMetaData == null)
            {
                return null;
            }

            int scanFolderIndex = dranonoFolderPramMetaDatas.IndexOf(scanFolderMetaData);

            // Both limits are checked, so a table with fewer than 64 folders ends the loop early
            // without going out of range.
            for (int i = 0; i < dranonoFolder.Tables.Count && i < 64; i++)
            {
                var table = dranonoFolder.Tables[i];
                scanFolderMetaData = table.Params[scanFolderIndex];
                if (scanFolderMetaData.DisplayValue == _selectedValue)
                {
                    return table;
                }
            }

            return null;
        }
    }
}
