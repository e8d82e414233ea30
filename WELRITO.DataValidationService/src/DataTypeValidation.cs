/*
 * Checks parameter values in a file's business data against the type, length, range and step rules
 * of their template definitions, and records each failure on the data itself. ValidationData walks
 * the parameter pages, the top-level tables and the tables inside each 2D table. Each of these
 * paths leads to ParamGroupValidation and BasicParamValidation, which fetch the template entries
 * for a whole parameter list in one lookup. VerifyParamValue then picks a Check method, or an
 * inline length check, from the template's UI type. Failures pile up as DataValidationResultType
 * codes in each parameter's ValidationErrors or as ValidationItems on tables; nothing is returned,
 * and exceptions are logged rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DotNet.Language;
using DotNet.Log4Net.LogBuilder;
using WELRITO.BusinessData;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;

namespace WELRITO.DataValidationService
{
    internal class DataTypeValidation : ValidationBase
    {
        public override void ValidationData(FileBusinessData data, TemplateBase template)
        {
            // A null data or template skips every check; the list-level methods below each
            // tolerate a null list themselves.
            if (data == null || template == null) return;

            //参数页  FileBusinessData.ParamPagesData
            BasicParamPageValidation(data.ParamPagesData,template);

            //表格头    FileBusinessData.TablesData
            if(null != data.TablesData) TableData_Validation(data.TablesData, template);

            // Each 2D table holds its own list of 1D tables, so that list goes through the same
            // table path as the top-level tables, with null entries skipped.
            if (null != data.Table2DsData)
            {//二维表拨号头   FileBusinessData.Table2DsData
                foreach (var table2DInformation in data.Table2DsData)
                {
                    if (null != table2DInformation) TableData_Validation(table2DInformation.TablesData, template);
                }
            }
            
        }
        /// <summary>
        /// 真值表校验
        /// </summary>
        /// <param name="tableInfos"></param>
        /// <param name="template"></param>
        private void TableData_Validation(List<TableInformation> tableInfos, TemplateBase template)
        {
            if (null == tableInfos) return;
            // One try covers the whole loop, so an exception in one table abandons the tables
            // after it; the exception is only logged.
            try
            {
                foreach (var table in tableInfos)
                {
                    if (null == table) continue;

                    // A table without a name gets a single IsEmpty item. Its text is the localized
                    // TableName key followed by the generic empty-value message, and its rows and
                    // attached parameters are not checked.
                    if (string.IsNullOrEmpty(table.Name))
                    {
                        var validationItem = new ValidationItem
                        {
                            Result = DataValidationResultType.IsEmpty,
                            ErrorDescription =
                                LanguagePackage.FindKey("TableName") +ValidationHelper.Instance.GetErrorDescription(DataValidationResultType.IsEmpty)
                        };
                        table.ValidationItems.Add(validationItem);
                    }
                    else
                    {
                        // Rows and attached parameters are both lists of parameter groups, so both
                        // go through ParamGroupValidation, which ignores a null AttachParams.
                        ParamGroupValidation(table.TableData, template);

                        //若真值表附属信息不为空，需要进行校验
                        ParamGroupValidation(table.AttachParams, template);
                    }
                }
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error(String.Format("TableData_Validation Error :{0}",ex.Message));
            }
        }
        /// <summary>
        /// 参数页校验
        /// </summary>
        /// <param name="paramPages"></param>
        /// <param name="template"></param>
        private void BasicParamPageValidation(List<ParamPageInformation> paramPages, TemplateBase template)
        {
            if (paramPages == null) return;
            foreach (var paramPage in paramPages)
            {
                if (null == paramPage) continue;
                // Unlike TableData_Validation, the try here wraps each page, so a failure on one
                // page is logged and the next page is still checked.
                try
                {
                    ParamGroupValidation(paramPage.GroupData, template);
                }
                catch (Exception ex)
                {
                    LogBuilder.Logger.Error("BasicParamPage_Validation Error : "+ ex.Message);
                }
            }
        }

        /// <summary>
        /// 参数组校验
        /// </summary>
        /// <param name="rowInfos"></param>
        /// <param name="template"></param>

        private void ParamGroupValidation(List<ParamGroupInformation> rowInfos, TemplateBase template)
        {
            if (null == rowInfos) return;  
            foreach (var groupData in rowInfos)
            {
                if (null == groupData) continue;

                // Exceptions from BasicParamValidation are not caught here and travel up to the
                // try of the page or table method that called this one.
                BasicParamValidation(groupData.ParamsData, template );
            }
        }

        /// <summary>
        /// 参数校验
        /// </summary>
        /// <param name="paramInfos"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        private void BasicParamValidation(List<ParamInformation> paramInfos, TemplateBase template)
        {
            if (null == paramInfos) return;

            // The template definitions for all ids in the list come back in one call and are then
            // matched by Id below, instead of one lookup per parameter.
            var tempList = template.FindParamBase(paramInfos.Select(x => x.Id).ToList());
            foreach (var paramInfo in paramInfos)
            {
                // Negative ids are skipped entirely; an id of 0 passes here but VerifyParamValue
                // returns for it without checking anything.
                if (paramInfo.Id >= 0)
                {
                    var param = tempList.FirstOrDefault(x => x.Id == paramInfo.Id);
                    // A parameter with no template entry gets NotFindSourceData and no value
                    // check, because no rules exist to check it against.
                    if (null == param)
                    {
                        paramInfo.ValidationResult.ValidationErrors.Add(DataValidationResultType.NotFindSourceData);
                        continue;
                    }
                    VerifyParamValue(paramInfo, param);
                }
            }
        }

        /// <summary>
        /// 验证参数数据
        /// </summary>
        /// <param name="paramInfo"></param>
        /// <param name="param"></param>
        private void VerifyParamValue(ParamInformation paramInfo, ParamBase param)
        {
            // Ids of zero or below are not checked. The same goes for parameters whose
            // DialRuleType is anything other than None, and for parameters with the
            // NoneDisplayType UI type.
            if (paramInfo.Id <= 0) return;
            //MDC2000-R无线模拟区拨号码不置灰（需要做限制和校验）
            if (param.DialRuleType != DialRuleType.None || ParamUiType.NoneDisplayType == param.UiType) return;

            try
            {
                // Dispatch on the template UI type; a UI type with no case here adds no error.
                switch (param.UiType)
                {
                    case ParamUiType.UiStringRangesType:
                    case ParamUiType.UiStringRangesEditType:
                    case ParamUiType.UiStringRangesCanEditType:
                    {
                        CheckStringFilePb(paramInfo, param);
                    } break;

                    case ParamUiType.UiDoubleType:
                    case ParamUiType.UiFloatType:
                    {
                        CheckDoubleFilePb(paramInfo, param);
                    } break;

                    case ParamUiType.UiIntType:
                    case ParamUiType.UiBoolType:
                    case ParamUiType.UiCheckBoxType:
                    {
                        this.CheckIntFilePb(paramInfo, param);
                    } break;
                    case ParamUiType.UiStringType:
                    case ParamUiType.UiHexStringType:
                    case ParamUiType.PasswordType:
                    {
                        // The value is trimmed before measuring, so surrounding spaces don't count
                        // toward Len; a null Value throws here and ends up as UnKnown in the catch
                        // below. Length is tested before emptiness. Example: with Len 8, the value
                        // "  abc  " measures 3 and passes.
                        string txts = paramInfo.Value.Trim();
                        if (!string.IsNullOrEmpty(txts) && txts.Length > param.Len)
                        {
                            paramInfo.ValidationResult.ValidationErrors.Add(DataValidationResultType.OutLenghtRange);
                        }
                        else if (!param.CanBeNull && string.IsNullOrEmpty(txts))
                        {
                            paramInfo.ValidationResult.ValidationErrors.Add(DataValidationResultType.IsEmpty);
                        }
                        
                    }
                        break;

                    case ParamUiType.UiUIntType:
                        {
                            CheckLongIntFilePb(paramInfo, param);
                        }
                        break;

                    case ParamUiType.UiTxContactType:
                        UiTxContactType(paramInfo, param);
                        break;
                    case ParamUiType.UiOTARBrowseBtnType:
                        {
                            // Here the untrimmed value must hold 1 to Len characters; an empty
                            // value and an over-long value both report OutLenghtRange rather than
                            // IsEmpty.
                            if (paramInfo.Value.Length > param.Len || paramInfo.Value.Length <= 0)
                                paramInfo.ValidationResult.ValidationErrors.Add(DataValidationResultType.OutLenghtRange);

                        }
                        break;

                    case ParamUiType.UiFreqType:
                        {
                            CheckFloatFilePb(paramInfo, param);
                        }
                        break;

                    case ParamUiType.UiIntRangesType:
                        {
                            CheckUiIntRanges(paramInfo, param);
                        }
                        break;

                    case ParamUiType.UiMixIntStringRanges:
                        {
                            CheckParam_MixIntStringRanges(paramInfo, param);
                        }
                        break;

                    case ParamUiType.UiIPType:
                    case ParamUiType.UiUserDateTimerType:
                    case ParamUiType.UiDateRangerType:
                    case ParamUiType.UiRegexType:
                    case ParamUiType.UiOnlyCharOrNumType:
                    {
                        // This is the same trimmed length and emptiness check as the plain string
                        // types; the content of IP, date or regex values is not inspected here.
                        var txts = paramInfo.Value.Trim();
                        if (!string.IsNullOrEmpty(txts) && txts.Length > param.Len)
                        {
                            paramInfo.ValidationResult.ValidationErrors.Add(DataValidationResultType.OutLenghtRange);
                        }
                        else if (!param.CanBeNull && string.IsNullOrEmpty(txts))
                        {
                            paramInfo.ValidationResult.ValidationErrors.Add(DataValidationResultType.IsEmpty);
                        }
                        
                    }
                        break;

                    case ParamUiType.UiBinaryType:
                        {
                            CheckBinaryFilePb(paramInfo, param);
                        }
                        break;
                }
            }
            catch(Exception ex)
            {
                // Any exception inside a check is recorded as UnKnown on the parameter and logged.
                // That covers a template Max, Min or Increase that won't convert, a null Value, or
                // a zero step. The parameter loop goes on with the next parameter.
                paramInfo.ValidationResult.ValidationErrors.Add(DataValidationResultType.UnKnown);
                LogBuilder.Logger.Error(String.Format("VerifyParamValue Error :{0}", ex.Message));
            }
        }
        
        /// <summary>
        /// The value must be a whole number between the template's Min and Max inclusive, with no
        /// step check. A blank value or a lone "-" reports IsEmpty before parsing, text that
        /// int.TryParse rejects reports FormatWrong, and a number outside the bounds reports
        /// OutRange. Each failure adds one code and returns false.
        /// </summary>
        public bool CheckBinaryFilePb(ParamInformation FilePb, ParamBase param)
        {
            int TempSumPb_val = 0;
            bool ErrType = true;
            int PbMax = Convert.ToInt32(param.Max);
            int PbMin = Convert.ToInt32(param.Min);

            if (string.IsNullOrEmpty(FilePb.Value.Trim()) || FilePb.Value.Trim() == "-")
            {
                ErrType = false;
                FilePb.ValidationResult.ValidationErrors.Add(DataValidationResultType.IsEmpty);
                return ErrType;
            }

            else if (!int.TryParse(FilePb.Value, out TempSumPb_val))
            {
                ErrType = false;
                FilePb.ValidationResult.ValidationErrors.Add(DataValidationResultType.FormatWrong);
                return ErrType;
            }
            else if (TempSumPb_val > PbMax || TempSumPb_val < PbMin)
            {
                ErrType = false;
                FilePb.ValidationResult.ValidationErrors.Add(DataValidationResultType.OutRange);
                return ErrType;
            }

            return ErrType;
        }

        /// <summary>
        /// UI下拉框索引文件校验
        /// </summary>
        /// <param name="FilePb"></param>
        /// <param name="param"></param>
        public bool CheckUiIntRanges(ParamInformation FilePb, ParamBase param)
        {
            bool ErrType = true;

            // The raw value must be one of the range collection's stored values
            // (ContainsRamValue); a missing collection also counts as OutRange.
            if (null == param.CollectionRange || !param.CollectionRange.ContainsRamValue(FilePb.Value))
            {
                ErrType = false;
                FilePb.ValidationResult.ValidationErrors.Add(DataValidationResultType.OutRange);
            }

            return ErrType;
        }

        /// <summary>
        /// 文件校验联系人类型
        /// </summary>
        /// <param name="FilePb"></param>
        public bool UiTxContactType(ParamInformation FilePb, ParamBase param)
        {

            int PbMin = 0;
            int PbMax = 0;

            int TempSumPb_val = 0;
            bool ErrType = true;
            // These bounds are fixed in the code rather than read from the template; param is not
            // used by this method.
            PbMin = 1;
            PbMax = 16776415;
            // There is no separate blank test, so an empty value fails int.TryParse and reports
            // FormatWrong, where CheckIntFilePb would report IsEmpty.
            if (!int.TryParse(FilePb.Value, out TempSumPb_val))
            {
                ErrType = false;
                FilePb.ValidationResult.ValidationErrors.Add(DataValidationResultType.FormatWrong);
                return ErrType;
            }
            else if (TempSumPb_val > PbMax || TempSumPb_val < PbMin)
            {
                ErrType = false;
                FilePb.ValidationResult.ValidationErrors.Add(DataValidationResultType.OutRange);
            }

            return ErrType;
        }

        /// <summary>
        /// 文件校验float类型
        /// </summary>
        /// <param name="FilePb"></param>
        public bool CheckFloatFilePb(ParamInformation FilePb, ParamBase param)
        {

            float TempSumPb_val = 0;
            bool ErrType = true;
            // Template bounds and the value are both parsed with NumberExtension.Culture.
            float PbMax = Convert.ToSingle(param.Max, NumberExtension.Culture);
            float PbMin = Convert.ToSingle(param.Min, NumberExtension.Culture);
            float PbIncre = Convert.ToSingle(param.Increase, NumberExtension.Culture);
            // The value may contain a decimal point, an exponent and thousands separators. Only
            // the inclusive Min..Max bounds are tested, with no step or blank test, so an empty
            // value reports FormatWrong.
            if (!float.TryParse(FilePb.Value, NumberStyles.Float | NumberStyles.AllowThousands, NumberExtension.Culture, out TempSumPb_val))
            {
                ErrType = false;
                FilePb.ValidationResult.ValidationErrors.Add(DataValidationResultType.FormatWrong);
                return ErrType;
            }
            else if (TempSumPb_val > PbMax || TempSumPb_val < PbMin)
            {
                ErrType = false;
                FilePb.ValidationResult.ValidationErrors.Add(DataValidationResultType.OutRange);
            }

            return ErrType;
        }

        /// <summary>
        /// 文件校验long类型
        /// </summary>
        /// <param name="FilePb"></param>
        public bool CheckLongIntFilePb(ParamInformation FilePb, ParamBase param)
        {

            long TempSumPb_val = 0;
            bool ErrType = true;
            long PbMax = Convert.ToInt64(param.Max);
            long PbMin = Convert.ToInt64(param.Min);
            long PbIncre = Convert.ToInt64(param.Increase);
            // long.TryParse is called with its default integer style, so separators or a decimal
            // point give FormatWrong; the bounds are inclusive and no step is enforced.
            if (!long.TryParse(FilePb.Value, out TempSumPb_val))
            {
                ErrType = false;
                FilePb.ValidationResult.ValidationErrors.Add(DataValidationResultType.FormatWrong);
                return ErrType;
            }
            else if (TempSumPb_val > PbMax || TempSumPb_val < PbMin)
            {
                ErrType = false;
                FilePb.ValidationResult.ValidationErrors.Add(DataValidationResultType.OutRange);
            }

            return ErrType;
        }

        /// <summary>
        /// 文件校验int类型
        /// </summary>
        /// <param name="FilePb"></param>
        public bool CheckIntFilePb(ParamInformation FilePb, ParamBase param)
        {

            int TempSumPb_val = 0;
            bool ErrType = true;
            int PbMax = Convert.ToInt32(param.Max);
            int PbMin = Convert.ToInt32(param.Min);
            int PbIncre = Convert.ToInt32(param.Increase);
            // A blank value or a bare "-" is reported as IsEmpty before parsing, rather than as
            // the FormatWrong that int.TryParse would produce.
            if (string.IsNullOrEmpty(FilePb.Value.Trim()) || FilePb.Value.Trim() == "-")
            {
                ErrType = false;
                FilePb.ValidationResult.ValidationErrors.Add(DataValidationResultType.IsEmpty);
                return ErrType;
            }

            else if (!int.TryParse(FilePb.Value, out TempSumPb_val))
            {
                ErrType = false;
                FilePb.ValidationResult.ValidationErrors.Add(DataValidationResultType.FormatWrong);
                return ErrType;
            }

            // The value must lie on the grid that starts at Min with spacing Increase. Example:
            // with Min 0, Max 10 and Increase 2, the value 6 leaves remainder 0 and passes, while
            // 5 leaves 1 and is OutRange. An Increase of 0 throws DivideByZeroException, which
            // VerifyParamValue records as UnKnown.
            int stepRemainder = (TempSumPb_val - PbMin) % PbIncre;


            if (TempSumPb_val > PbMax || TempSumPb_val < PbMin || stepRemainder != 0)
            {
                ErrType = false;
                FilePb.ValidationResult.ValidationErrors.Add(DataValidationResultType.OutRange);
                return ErrType;
            }

            return ErrType;
        }

        /// <summary>
        /// 文件校验strint类型
        /// </summary>
        /// <param name="FilePb"></param>
        public bool CheckStringFilePb(ParamInformation FilePb, ParamBase param)
        {

            bool ErrType = true;
            // A parameter that has a dependency entry in the validation config is accepted without
            // looking at the range collection.
            if(DataValidationConfigHelper.Instance.GetParamDependencyItemByParamId(FilePb.Id) != null)
            {
                return true;
            }
            // The value is matched against the collection's UI display values (ContainsUiValue),
            // not the stored values used by CheckUiIntRanges; a missing collection or a miss adds
            // OutRange.
            if (null == param.CollectionRange || !param.CollectionRange.ContainsUiValue(FilePb.Value))
            {
                FilePb.ValidationResult.ValidationErrors.Add(DataValidationResultType.OutRange);
            }
            return ErrType;
        }

        /// <summary>
        /// 文件校验Double类型
        /// </summary>
        /// <param name="FilePb"></param>
        public bool CheckDoubleFilePb(ParamInformation FilePb, ParamBase param)
        {

            double TempSumPb_val = 0;
            bool ErrType = true;
            double PbMax = Convert.ToDouble(param.Max, NumberExtension.Culture);
            double PbMin = Convert.ToDouble(param.Min, NumberExtension.Culture);
            double PbIncre = Convert.ToDouble(param.Increase, NumberExtension.Culture);
            // As in CheckIntFilePb, a blank value or a lone "-" reports IsEmpty before any parse
            // is tried.
            if (string.IsNullOrEmpty(FilePb.Value.Trim()) || FilePb.Value.Trim() == "-")
            {
                ErrType = false;
                FilePb.ValidationResult.ValidationErrors.Add(DataValidationResultType.IsEmpty);
                return ErrType;
            }
            else if (!double.TryParse(FilePb.Value, NumberStyles.Float | NumberStyles.AllowThousands, NumberExtension.Culture, out TempSumPb_val))
            {
                ErrType = false;
                FilePb.ValidationResult.ValidationErrors.Add(DataValidationResultType.FormatWrong);
                return ErrType;
            }
            // The step test runs in decimal so that fractional increments divide exactly, avoiding
            // the binary rounding that double division can leave. Example: with Min 0.5 and
            // Increase 0.25, the value 1.25 gives 3 steps and passes, while 1.3 gives 3.2 and is
            // OutRange. An Increase of 0 throws, and the caller records UnKnown.
            decimal stepCount = (Convert.ToDecimal(TempSumPb_val) - Convert.ToDecimal(PbMin)) / Convert.ToDecimal(PbIncre);
            if (TempSumPb_val > PbMax || TempSumPb_val < PbMin || stepCount % 1 > 0)
            {
                ErrType = false;
                FilePb.ValidationResult.ValidationErrors.Add(DataValidationResultType.OutRange);
                return ErrType;
            }

            return ErrType;
        }

        /// <summary>
        /// 文件校验混合int&string类型
        /// </summary>
        /// <param name="paramInfo"></param>
        /// <param name="param"></param>
        public void CheckParam_MixIntStringRanges(ParamInformation paramInfo, ParamBase param)
        {
            // A value that matches one of the collection's UI values is accepted as it is.
            // Anything else must parse as a long within Min..Max inclusive, and a missing
            // collection goes straight to that numeric test.
            if(null != param.CollectionRange && param.CollectionRange.ContainsUiValue(paramInfo.Value))
            {
                return;
            }
            long PbMax  = Convert.ToInt64(param.Max);
            long PbMin  = Convert.ToInt64(param.Min);
            long PbIncre= Convert.ToInt64(param.Increase);

            long parsedValue = 0;
            // Unparseable text is reported as OutRange, the same code as an out-of-bounds number,
            // not as FormatWrong.
            if(!long.TryParse(paramInfo.Value, out parsedValue))
            {
                paramInfo.ValidationResult.ValidationErrors.Add(DataValidationResultType.OutRange);
            }
            else if (parsedValue > PbMax || parsedValue < PbMin)
            {
                paramInfo.ValidationResult.ValidationErrors.Add(DataValidationResultType.OutRange);
            }
        }
    }
}
