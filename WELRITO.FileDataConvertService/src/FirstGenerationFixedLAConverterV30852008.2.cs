using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.DataMapService;
using WELRITO.FileDataDefine;
using System.Linq;
using TemplateBase = WELRITO.Data.BusinessData.TemplateBase;
using FBD_TableInformation = WELRITO.BusinessData.TableInformation;
using FBD_ParamGroupInformation = WELRITO.BusinessData.ParamGroupInformation;
using FBD_ParamInformation = WELRITO.BusinessData.ParamInformation;

namespace WELRITO.FileDataConvertService
{
    /// <summary>
    /// Converter for the DRANONO fixed LA associated params.
    /// </summary>
    public class FirstGenerationFixedLAConverterV30852008 : FileDataConvertBase
    {
        /// <summary>
        /// Application block ID, 821
        /// </summary>
        private int _dranonoFixedLaApplicationBlockId = 821;

        /// <summary>
        /// Fixed LA param ui/ctt ID, 固定区域文件夹, 4377
        /// </summary>
        private int _dranonoFixedLaFolderParamId = 4377;

        /// <summary>
        /// Fixed LA param ui/ctt ID, 扫描列表, 4378
        /// </summary>
        private int _dranonoFixedLaScanListParamId = 4378;

        /// <summary>
        /// Related param ui/ctt ID, 文件夹关联固定区域, 4380
        /// </summary>
        private int _dranonoFolderAssociatedFixedLaParamId = 4380;

        /// <summary>
        /// Related param ui/ctt ID, 归属区域, 5062
        /// </summary>
        private int _dranonoGPSAssociatedFixedLaParamId = 5062;

        /// <summary>
        /// FDT "无" text cn
        /// </summary>
        private string _noneTextCn = "无";

        /// <summary>
        /// FDT "None" text en
        /// </summary>
        private string _noneTextEn = "None";

        public FirstGenerationFixedLAConverterV30852008()
        {
            this.GenerationType = FileGenerationType.First;
            this.DataType = FileDataType.LORBENO;
            this.StartVersion = "V3.08.52.008";
        }

        public override bool ConvertFileData(FileData fileData, FileBusinessData businessData, TemplateBase template)
        {
            if (fileData == null || businessData == null || template == null)
            {
                return false;
            }

            // 1. 第一代FDT的FixedLA没有UI/CTT，需要在BusinessData里修补
            var destLanguageType = GetDataMapLanguageType(fileData.LanguageType);
            // The template's alias data must be loaded before any alias lookup below, otherwise
            // the table and param aliases cannot be resolved for this template.
            AliasMapHelper.Instance.LoadTemplateAliasData(template);
            var DranonoFixedLaApplicationTableAlias = AliasMapHelper.Instance.GetTableAlias(_dranonoFixedLaApplicationBlockId, destLanguageType);

            // 2. Table must exist.
            if (string.IsNullOrEmpty(DranonoFixedLaApplicationTableAlias))
            {
                return false;
            }

            // The table is matched by its alias in the destination language, so a file whose
            // language differs from the alias set will not find it and the conversion stops.
            var destTable = businessData.TablesData.FirstOrDefault(p => p.Name == DranonoFixedLaApplicationTableAlias);
            if (destTable == null || destTable.TableData == null || !destTable.TableData.Any())
            {
                return false;
            }

            // 3. Params' alias mast exist.
            var DranonoFixedLaFolderParamAlias = AliasMapHelper.Instance.GetParamAlias(_dranonoFixedLaFolderParamId, destLanguageType);
            var DranonoFixedLaScanListParamAlias = AliasMapHelper.Instance.GetParamAlias(_dranonoFixedLaScanListParamId, destLanguageType);
            if (string.IsNullOrEmpty(DranonoFixedLaFolderParamAlias) || string.IsNullOrEmpty(DranonoFixedLaScanListParamAlias))
            {
                return false;
            }

            // 4. The index in group params data is the same, so we can get the value index by param 1.
            int DranonoFixedLaFolderParamIndex = destTable.TableData.FirstOrDefault().ParamsData.FindIndex(p => p.Name.Equals(DranonoFixedLaFolderParamAlias));
            int DranonoFixedLaScanListParamIndex = destTable.TableData.FirstOrDefault().ParamsData.FindIndex(p => p.Name.Equals(DranonoFixedLaScanListParamAlias));
            if (DranonoFixedLaFolderParamIndex < 0 || DranonoFixedLaScanListParamIndex < 0)
            {
                return false;
            }

            // 5. Check if any param value is not none.
            var noneValue = fileData.LanguageType == WELRITO.FileDataDefine.LanguageType.SimplifiedChinese ? _noneTextCn : _noneTextEn;
            bool isValuesExist = false;
            FBD_ParamInformation sameKindParamOne, sameKindParamTwo;
            // One group whose folder or scan list is not "none" is enough to go on; the loop does
            // not stop early, so every group is visited.
            foreach (FBD_ParamGroupInformation group in destTable.TableData)
            {
                sameKindParamOne = group.ParamsData[DranonoFixedLaFolderParamIndex];
                sameKindParamTwo = group.ParamsData[DranonoFixedLaScanListParamIndex];
                if (!sameKindParamOne.Value.Equals(noneValue) || !sameKindParamTwo.Value.Equals(noneValue))
                {
                    isValuesExist = true;
                }
            }

            if (!isValuesExist)
            {
                return false;
            }

            // 6. Exit if the param has not value.
            var sameKindParamFolderAssociatedFixedLa = template.GetParamBase(_dranonoFolderAssociatedFixedLaParamId, false);
            if (sameKindParamFolderAssociatedFixedLa == null)
            {
                return false;
            }

            // Only the value at key "1" is read, and that single value is written to both the
            // folder link and the GPS link params below.
            string paramValue = sameKindParamFolderAssociatedFixedLa.GetUIValue("1");
            if (string.IsNullOrEmpty(paramValue))
            {
                return false;
            }

            // 7. Check and get params alias.
            var folderAssociatedFixedLaAlias = AliasMapHelper.Instance.GetParamAlias(_dranonoFolderAssociatedFixedLaParamId, destLanguageType);
            if (!string.IsNullOrEmpty(folderAssociatedFixedLaAlias))
            {
                // The new param goes into the first group of the first page, so the business data
                // must have at least one page with at least one group.
                var newBase0 = new FBD_ParamInformation { Name = folderAssociatedFixedLaAlias, Value = paramValue };
                businessData.ParamPagesData.FirstOrDefault().GroupData.FirstOrDefault().ParamsData.Add(newBase0);
            }

            // 8. GPS associated fixed LA param.
            var gpsAssociatedFixedLaAlias = AliasMapHelper.Instance.GetParamAlias(_dranonoGPSAssociatedFixedLaParamId, destLanguageType);
            if (!string.IsNullOrEmpty(gpsAssociatedFixedLaAlias))
            {
                var newBase1 = new FBD_ParamInformation { Name = gpsAssociatedFixedLaAlias, Value = paramValue };
                businessData.ParamPagesData.FirstOrDefault().GroupData.FirstOrDefault().ParamsData.Add(newBase1);
            }

            return true;
        }

        /// <summary>
        /// Gets the data map language type from FDT language type.
        /// </summary>
        /// <param name="languageType">FDT language type.</param>
        /// <returns>Data map language type.</returns>
        private DataMapService.LanguageType GetDataMapLanguageType(WELRITO.FileDataDefine.LanguageType languageType)
        {
            if (languageType == WELRITO.FileDataDefine.LanguageType.SimplifiedChinese)
            {
                return DataMapService.LanguageType.Simplified_Chinese;
            }

            return DataMapService.LanguageType.English;
        }
    }
}
