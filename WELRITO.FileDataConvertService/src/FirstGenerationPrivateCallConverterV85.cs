/*
 * Rewrites rows of the private call table in converted business data. In each row whose call type
 * is exactly "PSTN" or "PABX", the private call ID is moved into the phone number parameter and
 * the ID is replaced by a fixed default value. The table and its three parameters are looked up by
 * Chinese names for Chinese data and by English names otherwise. Parameter positions are read from
 * the first row and reused for every row. The result is false when an input, the table or a needed
 * parameter is missing, and true otherwise, including for an empty table.
 */
using System.Linq;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataConvertService
{
    /// <summary>
    /// 芝加哥Cap+ V8.5版本第一代码号个呼联系人的数据转换，需要将ID的值转换成电话号码参数的值
    /// </summary>
    public class FirstGenerationPrivateCallConverterV85 : FileDataConvertBase
    {
        #region 个呼联系人参数中英文字段

        /// <summary>
        /// 个呼联系人表中文名
        /// </summary>
        private string _destPrivateCallTableAliasCn = "个呼联系人";

        /// <summary>
        /// 个呼联系人表英文名
        /// </summary>
        private string _destPrivateCallTableAliasEn = "Private Call";

        /// <summary>
        /// 个呼类型--中文
        /// </summary>
        private string _destPrivateCallTypeCn = "个呼类型";

        /// <summary>
        /// 个呼类型--英文
        /// </summary>
        private string _destPrivateCallTypeEn = "Private Call Type";

        /// <summary>
        /// 个呼ID--中文
        /// </summary>
        private string _destPrivateCallIdCn = "个呼ID";

        /// <summary>
        /// 个呼ID--英文
        /// </summary>
        private string _destPrivateCallIdEn = "Private Call ID";

        /// <summary>
        /// 电话号码--中文
        /// </summary>
        private string _destPhoneNumberCn = "电话号码";

        /// <summary>
        /// 电话号码--英文
        /// </summary>
        private string _destPhoneNumberEn = "Phone Number";

        #endregion

        /// <summary>
        /// Call type values whose rows get their ID moved into the phone number. They are compared
        /// by exact string equality, so other spellings or letter cases are left alone.
        /// </summary>
        private string _pstnType = "PSTN";

        private string _pabxType = "PABX";

        /// <summary>
        /// Written into the private call ID of each PSTN or PABX row once its old ID has been
        /// copied out.
        /// </summary>
        private string _privateCallIdDefaultValue = "32820200";

        /// <summary>
        /// Tags this converter as first generation, trunk data, starting at version "85".
        /// </summary>
        public FirstGenerationPrivateCallConverterV85()
        {
            GenerationType = FileGenerationType.FirstGeneration;
            DataType = FileDataType.Trunk;
            StartVersion = "85";
        }

        /// <summary>
        /// 将文件数据转换成CPS能识别的
        /// </summary>
        /// <param name="fileData">基站文件数据，作为转换的数据来源</param>
        /// <param name="businessData">CPS可识别的业务数据，作为转换的目标数据</param>
        /// <param name="template">文件模版端结构，在互相转换时用到，用原始文件的模版</param>
        /// <returns></returns>
        public override bool ConvertFileData(FileData fileData, FileBusinessData businessData,
            TemplateBase template)
        {
            if (null == fileData || null == businessData)
            {
                return false;
            }

            TableInformation destTable = null;

            //根据语言类型，找出正确的表
            if (fileData.LanguageType == LanguageType.Chinese)
            {
                destTable = businessData.TablesData.FirstOrDefault(p => p.Name == _destPrivateCallTableAliasCn);
            }
            else
            {
                destTable = businessData.TablesData.FirstOrDefault(p => p.Name == _destPrivateCallTableAliasEn);
            }

            if (null == destTable)
            {
                return false;
            }

            // An empty table has nothing to rewrite and counts as success, not failure.
            if (!destTable.TableData.Any())
            {
                return true;
            }

            ParamInformation callTypeParam = null;
            ParamInformation callIdParam = null;
            ParamInformation phoneNumberParam = null;
            if (fileData.LanguageType == LanguageType.Chinese)
            {
                // Parameters are found by name in the first row only. Every other row is reached
                // through the positions taken from it.
                callTypeParam = destTable.TableData.FirstOrDefault().ParamsData.FirstOrDefault(p => p.Name == _destPrivateCallTypeCn);
                callIdParam = destTable.TableData.FirstOrDefault().ParamsData.FirstOrDefault(p => p.Name == _destPrivateCallIdCn);
                phoneNumberParam = destTable.TableData.FirstOrDefault().ParamsData.FirstOrDefault(p => p.Name == _destPhoneNumberCn);
            }
            else
            {
                callTypeParam = destTable.TableData.FirstOrDefault().ParamsData.FirstOrDefault(p => p.Name == _destPrivateCallTypeEn);
                callIdParam = destTable.TableData.FirstOrDefault().ParamsData.FirstOrDefault(p => p.Name == _destPrivateCallIdEn);
                phoneNumberParam = destTable.TableData.FirstOrDefault().ParamsData.FirstOrDefault(p => p.Name == _destPhoneNumberEn);
            }

            if (null == callTypeParam || null == callIdParam || null == phoneNumberParam)
            {
                return false;
            }

            // Positions rather than objects are kept so that each later row can be indexed
            // directly. This requires every row to hold these parameters in the same order as the
            // first row.
            int callTypeIndex = destTable.TableData.FirstOrDefault().ParamsData.IndexOf(callTypeParam);
            int callIdIndex = destTable.TableData.FirstOrDefault().ParamsData.IndexOf(callIdParam);
            int phoneNumberIndex = destTable.TableData.FirstOrDefault().ParamsData.IndexOf(phoneNumberParam);

            foreach (ParamGroupInformation row in destTable.TableData)
            {
                var currParamsData = row.ParamsData;
                callTypeParam = currParamsData[callTypeIndex];
                callIdParam = currParamsData[callIdIndex];
                phoneNumberParam = currParamsData[phoneNumberIndex];
                // Example: a row with type "PSTN" and ID "12345" ends with phone number "12345"
                // and the ID set to the default field value. The copy must come before the
                // overwrite, or the original ID would be lost. Rows of any other type are not
                // touched.
                if (callTypeParam.Value == _pstnType || callTypeParam.Value == _pabxType)
                {
                    phoneNumberParam.Value = callIdParam.Value;
                    callIdParam.Value = _privateCallIdDefaultValue;
                }
            }
            // Returns true even when no row had a PSTN or PABX type.
            return true;
        }
    }
}
