/*
 * Removes the network list table and the current-network parameter from business data when that
 * table has no rows, and leaves both untouched when it has rows. Table and parameter names are
 * looked up as template aliases for fixed ids, in Chinese or English by file language. Returns
 * false only on null input or when no table alias is found.
 */
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.DataMapService;
using WELRITO.FileDataDefine;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.FileDataConvertService
{
    public class FirstGenerationDranonoNetworkListConverterV30852008 : FileDataConvertBase
    {
        /// <summary>
        /// Ids passed to AliasMapHelper to get the language-specific table and parameter names.
        /// </summary>
        private int _dranonoNetworkListBlockId = 30;
        private int _dranonoCurrentNetworkParamId = 914;

        public FirstGenerationDranonoNetworkListConverterV30852008()
        {
            this.GenerationType = FileGenerationType.FirstGeneration;
            this.DataType = FileDataType.BinData;
            this.StartVersion = "V3.08.52.008";
        }

        public override bool ConvertFileData(FileData fileData, FileBusinessData businessData, TemplateBase template)
        {
            if (fileData == null || businessData == null || template == null)
            {
                return false;
            }

            DataMapService.LanguageType dataMapLanguageType = this.GetDataMapLanguageType(fileData.LanguageType);

            // Called before the alias lookups below so they read this template's alias data.
            AliasMapHelper.Instance.LoadTemplateAliasData(template);

            var dranonoNetworkListTableAlias = AliasMapHelper.Instance.GetTableAlias(_dranonoNetworkListBlockId, dataMapLanguageType);
            if (string.IsNullOrEmpty(dranonoNetworkListTableAlias))
            {
                return false;
            }

            // A table that is absent, has null TableData or has no rows all take the removal
            // branch.
            var dranonoNetworkListTableData = businessData.TablesData
                .FirstOrDefault(p => p.Name == dranonoNetworkListTableAlias);
            if (dranonoNetworkListTableData != null && dranonoNetworkListTableData.TableData != null &&
                 dranonoNetworkListTableData.TableData.Any())
            {
                return true;
            }
            else
            {
                // Removal happens before the parameter alias check, so the table is dropped even
                // when that alias is missing.
                businessData.TablesData.Remove(dranonoNetworkListTableData);
                var dranonoCurrentNetorkParamAlias = AliasMapHelper.Instance.GetParamAlias(_dranonoCurrentNetworkParamId, dataMapLanguageType);
                if (string.IsNullOrEmpty(dranonoCurrentNetorkParamAlias))
                {
                    return true;
                }

                // Strips the parameter from every group on every page, not only the first match.
                foreach (var pageData in businessData.ParamPagesData)
                {
                    foreach (var groupData in pageData.GroupData)
                    {
                        groupData.ParamsData.RemoveAll(p => p.Name == dranonoCurrentNetorkParamAlias);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Chinese files map to Cn; every other language maps to En.
        /// </summary>
        private DataMapService.LanguageType GetDataMapLanguageType(FileDataDefine.LanguageType languageType)
        {
            if (languageType == FileDataDefine.LanguageType.CnNormalType)
            {
                return DataMapService.LanguageType.Cn;
            }
            else
            {
                return DataMapService.LanguageType.En;
            }
        }
    }
}
