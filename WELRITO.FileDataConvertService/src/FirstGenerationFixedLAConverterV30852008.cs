using System;
using System.Linq;
using WELRITO.BusinessData;
using WELRITO.FileDataDefine;
using WELRITO.Data.BusinessData;
using WELRITO.DataMapService;

namespace WELRITO.FileDataConvertService
{
    public class FirstGenerationFixedLAConverterV30852008 : FileDataConvertBase
    {
        /// <summary>
        /// These numeric ids are turned into table and parameter names through the alias map, in
        /// the file's language.
        /// </summary>
        private int _dranonoFixedLaApplicationBlockId = 821;
        private int _dranonoFixedLaFolderParamId = 4377;
        private int _dranonoFixedLaScanListParamId = 4378;
        private int _dranonoFolderAssociatedFixedLaParamId = 4380;
        private int _dranonoGPSAssociatedFixedLaParamId = 5062;

        /// <summary>
        /// This is the text a cell holds when no folder or scan list is set; the version used
        /// depends on the file's language.
        /// </summary>
        private string _noneTextCn = "无";
        private string _noneTextEn = "None";

        public FirstGenerationFixedLAConverterV30852008()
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
            AliasMapHelper.Instance.LoadTemplateAliasData(template);
            string dranonoFixedLaApplicationTableAlias = AliasMapHelper.Instance.GetTableAlias(_dranonoFixedLaApplicationBlockId, destLanguageType);
            if (String.IsNullOrEmpty(dranonoFixedLaApplicationTableAlias))
            {
                return false;
            }

            TableInformation dranonoFixedLaApplicationTable = businessData.TablesData.FirstOrDefault(p => p.Name == dranonoFixedLaApplicationTableAlias);
            if (dranonoFixedLaApplicationTable == null || dranonoFixedLaApplicationTable.TableData == null || !dranonoFixedLaApplicationTable.TableData.Any())
            {
                return false;
            }

            string dranonoFixedLaFolderParamAlias = AliasMapHelper.Instance.GetParamAlias(_dranonoFixedLaFolderParamId, destLanguageType);
            string dranonoFixedLaScanListParamAlias = AliasMapHelper.Instance.GetParamAlias(_dranonoFixedLaScanListParamId, destLanguageType);
            if (String.IsNullOrEmpty(dranonoFixedLaFolderParamAlias) || String.IsNullOrEmpty(dranonoFixedLaScanListParamAlias))
            {
                return false;
            }

            // Column positions come from the first row and are reused for every row, so all rows
            // are expected to share its column order.
            int dranonoFixedLaFolderParamIndex = dranonoFixedLaApplicationTable.TableData.FirstOrDefault().ParamsData.FindIndex(p =>p.Name.Equals(dranonoFixedLaFolderParamAlias));
            int dranonoFixedLaScanListParamIndex = dranonoFixedLaApplicationTable.TableData.FirstOrDefault().ParamsData.FindIndex(p =>p.Name.Equals(dranonoFixedLaScanListParamAlias));
            if (dranonoFixedLaFolderParamIndex < 0 || dranonoFixedLaScanListParamIndex < 0)
            {
                return false;
            }

            string noneTextValue = fileData.LanguageType == FileDataDefine.LanguageType.Chinese ? _noneTextCn : _noneTextEn;
            bool hasNoneValue = false;
            // The flag turns true as soon as any one row has a folder or scan list other than the
            // none text. For example, rows (None, None) and (Folder 1, None) set it. Rows that are
            // all (None, None) leave it false and end the conversion.
            foreach (var paramGroup in dranonoFixedLaApplicationTable.TableData)
            {
                ParamInformation dranonoFixedLaFolderParam = paramGroup.ParamsData[dranonoFixedLaFolderParamIndex];
                ParamInformation dranonoFixedLaScanListParam = paramGroup.ParamsData[dranonoFixedLaScanListParamIndex];
                if (!dranonoFixedLaFolderParam.Value.Equals(noneTextValue) || !dranonoFixedLaScanListParam.Value.Equals(noneTextValue))
                {
                    hasNoneValue = true;
                }
            }

            if (!hasNoneValue)
            {
                return false;
            }

            ParamBase dranonoFolderAssociatedFixedLaParam = template.GetParamBase(_dranonoFolderAssociatedFixedLaParamId, false);
            if (dranonoFolderAssociatedFixedLaParam == null)
            {
                return false;
            }

            // Both parameters added below take this single template value, read for argument "1",
            // so they are written with identical values.
            var dranonoFolderAssociatedFixedLaValue = dranonoFolderAssociatedFixedLaParam.GetUIValue("1");
            if (String.IsNullOrEmpty(dranonoFolderAssociatedFixedLaValue))
            {
                return false;
            }

            string dranonoFolderAssociatedFixedLaAlias = AliasMapHelper.Instance.GetParamAlias(_dranonoFolderAssociatedFixedLaParamId, destLanguageType);
            // A missing alias skips only that parameter, and the result stays true.
            if (!String.IsNullOrEmpty(dranonoFolderAssociatedFixedLaAlias))
            {
                ParamInformation dranonoFolderAssociatedFixedParamInformation = new ParamInformation() { Name = dranonoFolderAssociatedFixedLaAlias, Value = dranonoFolderAssociatedFixedLaValue };
                businessData.ParamPagesData.FirstOrDefault().GroupData.FirstOrDefault().ParamsData.Add(dranonoFolderAssociatedFixedParamInformation);
            }

            string dranonoGpsAssociatedFixedLaAlias = AliasMapHelper.Instance.GetParamAlias(_dranonoGPSAssociatedFixedLaParamId, destLanguageType);
            if (!String.IsNullOrEmpty(dranonoGpsAssociatedFixedLaAlias))
            {
                ParamInformation dranonoGpsAssociatedFixedParamInformation = new ParamInformation() { Name = dranonoGpsAssociatedFixedLaAlias, Value = dranonoFolderAssociatedFixedLaValue };
                businessData.ParamPagesData.FirstOrDefault().GroupData.FirstOrDefault().ParamsData.Add(dranonoGpsAssociatedFixedParamInformation);
            }

            return true;
        }

        /// <summary>
        /// Any language other than Chinese maps to English.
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
