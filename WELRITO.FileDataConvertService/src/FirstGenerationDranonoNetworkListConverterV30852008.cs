using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.BusinessData;
using WELRITO.FileDataDefine;
using WELRITO.Data.BusinessData;
using WELRITO.DataMapService;

namespace WELRITO.FileDataConvertService
{
    public class FirstGenerationDranonoNetworkListConverterV30852008 : FileDataConvertBase
    {
        private int _dranonoNetworkListBlockId = 30;
        private int _dranonoCurrentNetworkParamId = 914;

        public FirstGenerationDranonoNetworkListConverterV30852008()
        {
            GenerationType = FileGenerationType.FirstGeneration;
            DataType = FileDataType.Data;
            StartVersion = "V3.08.52.008";
        }

        public override bool ConvertFileData(FileData fileData, FileBusinessData businessData, TemplateBase template)
        {
            if (fileData == null || businessData == null || template == null)
            {
                return false;
            }

            var destLanguageType = GetDataMapLanguageType(fileData.LanguageType);
            // The alias lookups below read from the data loaded here, so this call must come
            // first.
            AliasMapHelper.Instance.LoadTemplateAliasData(template);
            string dranonoNetworkListTableAlias = AliasMapHelper.Instance.GetTableAlias(_dranonoNetworkListBlockId, destLanguageType);
            if (String.IsNullOrEmpty(dranonoNetworkListTableAlias))
            {
                return false;
            }

            TableInformation dranonoNetworkListTable = businessData.TablesData.FirstOrDefault(p => p.Name == dranonoNetworkListTableAlias);
            // A populated table needs no conversion, so the current-network parameter is kept as
            // well.
            if(dranonoNetworkListTable != null && dranonoNetworkListTable.TableData != null && dranonoNetworkListTable.TableData.Any())
            {
                return true;
            }

            businessData.TablesData.Remove(dranonoNetworkListTable);

            string dranonoCurrentNetworkParamAlias = AliasMapHelper.Instance.GetParamAlias(_dranonoCurrentNetworkParamId, destLanguageType);
            // Without an alias there is nothing to strip, and this still counts as a successful
            // conversion.
            if (String.IsNullOrEmpty(dranonoCurrentNetworkParamAlias))
            {
                return true;
            }

            foreach (var paramPage in businessData.ParamPagesData)
            {
                foreach (var paramGroup in paramPage.GroupData)
                {
                    paramGroup.ParamsData.RemoveAll(p => p.Name == dranonoCurrentNetworkParamAlias);
                }
            }

            return true;
        }

        /// <summary>
        /// Every language other than Chinese falls back to English aliases.
        /// </summary>
        private DataMapService.LanguageType GetDataMapLanguageType(FileDataDefine.LanguageType languageType)
        {
            if (languageType == FileDataDefine.LanguageType.Chinese)
            {
                return DataMapService.LanguageType.Chinese;
            }
            else
            {
                return DataMapService.LanguageType.English;
            }
        }
    }
}
