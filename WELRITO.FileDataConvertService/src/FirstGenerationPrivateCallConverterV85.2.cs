/*
 * Rewrites the private-call table already held in the business data for first-generation files
 * from version 85 on. For every row whose call type is PSTN or PABX, the value in the call-ID cell
 * moves to the phone-number cell, and the call-ID cell gets a fixed default. The file's language
 * picks either the Chinese or the English table and column names. The method returns false on null
 * input or when the table or a column is missing, and true otherwise, including for an empty
 * table.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataMapService;
using WELRITO.ErrorService;
using WELRITO.FileDataDefine;
using WELRITO.BusinessData;

namespace WELRITO.FileDataConvertService
{
    /// <summary>
    /// 把基于第一代平台的个呼到个呼的转换器V85
    /// </summary>
    public class FirstGenerationPrivateCallConverterV85 : FileDataConvertBase
    {
        #region 成员变量

        /// <summary>
        /// Table and column names come in Chinese/English pairs, and fileData.LanguageType decides
        /// which one of each pair is matched against Name.
        /// </summary>
        private string _destPrivateCallTableAliasCn = "个呼联系人";
        private string _destPrivateCallTableAliasEn = "Private Call";

        private string _destPrivateCallTypeCn = "个呼类型";
        private string _destPrivateCallTypeEn = "Private Call Type";

        private string _destPrivateCallIdCn = "个呼ID";
        private string _destPrivateCallIdEn = "Private Call ID";

        private string _destPhoneNumberCn = "电话号码";
        private string _destPhoneNumberEn = "Phone Number";

        /// <summary>
        /// Call-type values that trigger the move. They are compared with ==, so the match is exact
        /// and case-sensitive.
        /// </summary>
        private string _pstnType = "PSTN";
        private string _pabxType = "PABX";

        /// <summary>
        /// Written into the call-ID cell of every row whose number was moved out of it.
        /// </summary>
        private string _privateCallIdDefaultValue = "32820200";

        #endregion

        #region 构造函数

        /// <summary>
        /// Fills the inherited identification properties: first generation, private-call data,
        /// starting at version "85".
        /// </summary>
        public FirstGenerationPrivateCallConverterV85()
        {
            GenerationType = FileGenerationType.FirstGeneration;
            DataType = FileDataType.PrivateCall;
            StartVersion = "85";
        }

        #endregion

        #region 公共方法

        public override bool ConvertFileData(FileData fileData, FileBusinessData businessData, TemplateBase template)
        {
            if (fileData == null || businessData == null)
            {
                return false;
            }

            TableInformation destPrivateCallTable = null;

            if (fileData.LanguageType == LanguageType.Chinese)
            {
                destPrivateCallTable = businessData.TablesData.FirstOrDefault(p => p.Name == _destPrivateCallTableAliasCn);
            }
            else
            {
                destPrivateCallTable = businessData.TablesData.FirstOrDefault(p => p.Name == _destPrivateCallTableAliasEn);
            }
            
            // A missing table is a failure (false), while a table with no rows is a success with
            // nothing to do (true).
            if(destPrivateCallTable == null)
            {
                return false;
            }

            if (!destPrivateCallTable.TableData.Any())
            {
                return true;
            }
            
            ParamInformation callTypeDestParam = null; 
            ParamInformation callIdDestParam = null;
            ParamInformation numberDestParam = null;

            if (fileData.LanguageType == LanguageType.Chinese)
            {
                // The first row supplies the column positions for all rows. An empty table has
                // already returned above.
                callTypeDestParam = destPrivateCallTable.TableData.FirstOrDefault().ParamsData.FirstOrDefault(p => p.Name == _destPrivateCallTypeCn);
                callIdDestParam = destPrivateCallTable.TableData.FirstOrDefault().ParamsData.FirstOrDefault(p => p.Name == _destPrivateCallIdCn);
                numberDestParam = destPrivateCallTable.TableData.FirstOrDefault().ParamsData.FirstOrDefault(p => p.Name == _destPhoneNumberCn);
            }
            else
            {
                callTypeDestParam = destPrivateCallTable.TableData.FirstOrDefault().ParamsData.FirstOrDefault(p => p.Name == _destPrivateCallTypeEn);
                callIdDestParam = destPrivateCallTable.TableData.FirstOrDefault().ParamsData.FirstOrDefault(p => p.Name == _destPrivateCallIdEn);
                numberDestParam = destPrivateCallTable.TableData.FirstOrDefault().ParamsData.FirstOrDefault(p => p.Name == _destPhoneNumberEn);
            }

            // If any of the three columns is absent, the method returns false before it touches
            // any row.
            if (callTypeDestParam == null || callIdDestParam == null || numberDestParam == null)
            {
                return false;
            }

            // These positions are reused for every row, so every row must have the same column
            // order. A row shorter than an index throws ArgumentOutOfRangeException.
            int typeIndex = destPrivateCallTable.TableData.FirstOrDefault().ParamsData.IndexOf(callTypeDestParam);
            int idIndex = destPrivateCallTable.TableData.FirstOrDefault().ParamsData.IndexOf(callIdDestParam);
            int numberIndex = destPrivateCallTable.TableData.FirstOrDefault().ParamsData.IndexOf(numberDestParam);

            foreach (ParamGroupInformation rowParamItems in destPrivateCallTable.TableData)
            {
                List<ParamInformation> rowParamsData = rowParamItems.ParamsData;
                callTypeDestParam = rowParamsData[typeIndex];
                callIdDestParam = rowParamsData[idIndex];
                numberDestParam = rowParamsData[numberIndex];

                // Example: a row with type "PSTN", ID "8001" and an empty number ends up with
                // number "8001" and the default ID. Rows of any other type stay unchanged.
                if (callTypeDestParam.Value == _pstnType || callTypeDestParam.Value == _pabxType)
                {
                    // The copy has to come before the overwrite, or the original ID would be lost.
                    numberDestParam.Value = callIdDestParam.Value;
                    callIdDestParam.Value = _privateCallIdDefaultValue;
                }
            }

            return true;
        }

        #endregion
    }
}
