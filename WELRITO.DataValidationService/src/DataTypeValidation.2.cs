/*
 * Checks each parameter value in a file's business data against its template definition. Problems
 * are recorded on the parameter or table instead of being thrown. ValidationData walks parameter
 * pages, then plain tables, then the tables inside each 2D table. Every path goes through
 * ParamGroupValidation and BasicParamValidation, which look up each parameter's definition and
 * pass it to VerifyParamValue. VerifyParamValue picks a check by the definition's UI type, and the
 * Check methods add error codes to the parameter's ValidationErrors list. VerifyParamValue never
 * reads their bool results, so that list is the only outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using DotNet.Log4Net.LogBuilder;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.Data.TimeSlot;
using DotNet.Language;

namespace WELRITO.DataValidationService
{
    class DataTypeValidation : ValidationBase
    {
        public override void ValidationData(FileBusinessData data, TemplateBase template)
        {
            // A null data or template ends validation with nothing recorded.
            // BasicParamPageValidation handles a null page list itself, while the two table lists
            // are guarded here.
            if (data == null || template == null)
            {
                return;
            }
            BasicParamPageValidation(data.ParamPagesData, template);
            if (data.TablesData != null)
            {
                TableData_Validation(data.TablesData, template);
            }

            if (data.Table2DsData != null)
            {
                // Null 2D entries are skipped. Each remaining one is validated only through its
                // inner table list, so no name check is made on the 2D table itself.
                foreach (Table2DInformation tableData in data.Table2DsData)
                {
                    if (tableData != null)
                        TableData_Validation(tableData.TablesData, template);
                }
            }
        }

        #region 表格数据校验
        /// <summary>
        /// 表格类型数据校验
        /// </summary>
        /// <param name="tableInfos"></param>
        private void TableData_Validation(List<TableInformation> tableInfos, TemplateBase template)
        {
            if (tableInfos == null)
            {
                return;
            }
            // One try wraps the whole loop, so an exception in one table stops the remaining
            // tables of this list and is only logged. BasicParamPageValidation instead catches per
            // page.
            try
            {
                ValidationItem tableValidationItem;
                foreach (var table in tableInfos)
                {
                    if (table != null)
                    {
                        // A table with an empty name gets one NullValue item, whose text is the
                        // localized TableName label followed by the generic description for that
                        // result. Its rows and attached parameters are then not checked at all.
                        if (string.IsNullOrEmpty(table.Name))
                        {
                            tableValidationItem = new ValidationItem();
                            tableValidationItem.Result = DataValidationResultType.NullValue;
                            tableValidationItem.ErrorDescription = LanguagePackage.FindKey("TableName") + ValidationHelper.Instance.GetErrorDescription(tableValidationItem.Result);
                            table.ValidationItems.Add(tableValidationItem);
                        }
                        else
                        {
                            // Data rows and attached parameters go through the same group
                            // validation.
                            ParamGroupValidation(table.TableData, template);
                            ParamGroupValidation(table.AttachParams, template);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("TableData_Validation Error :{0}", ex.Message));
            }
        }

        #endregion

        #region 基础参数分页校验

        /// <summary>
        /// 基础参数分页校验
        /// </summary>
        /// <param name="paramPages"></param>
        /// <param name="template"></param>
        private void BasicParamPageValidation(List<ParamPageInformation> paramPages, TemplateBase template)
        {
            if (paramPages == null) return;
            foreach (var paramPage in paramPages)
            {
                if (paramPage != null)
                {
                    // The try sits inside the loop, so a page that throws is logged and the
                    // following pages are still validated.
                    try
                    {
                        ParamGroupValidation(paramPage.GroupData, template);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error("BasicParamPage_Validation Error : " + ex.Message);
                    }
                }
            }
        }

        #endregion

        #region 基础参数校验

        /// <summary>
        /// 表格数据校验
        /// </summary>
        /// <param name="rowInfos"></param>
        private void ParamGroupValidation(List<ParamGroupInformation> rowInfos, TemplateBase template)
        {
            if (rowInfos == null)
            {
                return;
            }
            // Null rows are skipped, and each other row's parameter list is validated as one
            // batch.
            foreach (var row in rowInfos)
            {
                if (row != null)
                {
                    BasicParamValidation(row.ParamsData, template);
                }
            }
        }

        /// <summary>
        /// 校验基础参数
        /// </summary>
        /// <param name="paramInfos"></param>
        private void BasicParamValidation(List<ParamInformation> paramInfos, TemplateBase template)
        {
            if (paramInfos == null) return;
            // Definitions for every Id in the list come from a single FindParamBase call and are
            // then matched per parameter with FirstOrDefault, so the first returned definition
            // with a given Id is used.
            var paramBaseDictionary = template.FindParamBase(paramInfos.Select(x => x.Id).ToList());
            foreach (var paramInfo in paramInfos)
            {
                // Negative Ids are skipped with no error. Id 0 still gets a definition lookup, but
                // VerifyParamValue returns at once for it.
                if (paramInfo.Id >= 0)
                {
                    var paramBase = paramBaseDictionary.FirstOrDefault(x => x.Id == paramInfo.Id);
                    if (paramBase == null)
                    {
                        // A parameter whose Id has no template definition gets ParameterNotFound
                        // and no value check.
                        paramInfo.ValidationResult.ValidationErrors.Add(DataValidationResultType.ParameterNotFound);
                    }
                    else
                    {
                        VerifyParamValue(paramInfo, paramBase);
                    }
                }
            }
        }

        /// <summary>
        /// 校验基础参数 - 重构
        /// </summary>
        /// <param name="paramInfo"></param>
        /// <param name="param"></param>
        private void VerifyParamValue(ParamInformation paramInfo, ParamBase param)
        {
            // Three early exits leave the value unchecked: Ids of 0 or less, parameters whose
            // DialRuleType is anything other than NoRelate, and SWCH parameters.
            if (paramInfo.Id <= 0)
                return;

            if (param.DialRuleType != DialRuleType.NoRelate)
                return;

            if (ParamUiType.SWCH == param.UiType)
                return;
            
            try
            {
                string strParamValue;
                // UI types without a case here get no value check and no error.
                switch (param.UiType)
                {
                    // Combo-style types must match one of the display values in CollectionRange.
                    case ParamUiType.COMB:
                    case ParamUiType.EDCB:
                    case ParamUiType.CBX://UI类型ComboBox
                        CheckStringFilePb(paramInfo, param);

                        break;
                    case ParamUiType.ECBG://UI类型ECBG
                    case ParamUiType.SLD:
                        CheckDoubleFilePb(paramInfo, param);
                        break;
                    case ParamUiType.EDBT://Edit类型,输入值为数字
                    case ParamUiType.EDNB://嵌入式数值类型
                    case ParamUiType.SLNB:
                        CheckIntFilePb(paramInfo, param);
                        break;
                    // For these text types the trimmed value is measured against Len. A too-long
                    // value gets ConfigurationError only, so NullValue is reported just for an
                    // empty value where CanBeNull is false. With Len 4, " abcde " trims to 5
                    // characters and fails, while " abcd " passes.
                    case ParamUiType.EDST://UI类型：EDST
                    case ParamUiType.PORT:
                    case ParamUiType.SECT:
                        strParamValue = paramInfo.Value.Trim();
                        if (!string.IsNullOrEmpty(strParamValue) && strParamValue.Length > param.Len)
                        {
                            paramInfo.ValidationResult.ValidationErrors.Add(DataValidationResultType.ConfigurationError);
                        }
                        else if (!param.CanBeNull && string.IsNullOrEmpty(strParamValue))
                        {
                            paramInfo.ValidationResult.ValidationErrors.Add(DataValidationResultType.NullValue);
                        }
                        break;
                    case ParamUiType.LST1://UI类型：LST1
                        CheckLongIntFilePb(paramInfo, param);
                        break;
                    case ParamUiType.CTP2://UI类型：CTP2
                        UiTxContactType(paramInfo, param);
                        break;
                    case ParamUiType.TMTP://UI类型：时间格式
                        // The untrimmed length is used here, and an empty value is a
                        // ConfigurationError even when CanBeNull is true. With Len 8, "12:30:00"
                        // passes and "" fails.
                        if (paramInfo.Value.Length > param.Len || paramInfo.Value.Length <= 0)
                        {
                            paramInfo.ValidationResult.ValidationErrors.Add(DataValidationResultType.ConfigurationError);
                        }
                        break;
                    case ParamUiType.DBLE://UI类型：DBLE=浮点数，例如：LB_SSRS,ef1
    
                        CheckFloatFilePb(paramInfo, param);

                        break;
                    case ParamUiType.ULIT:
                        CheckUiIntRanges(paramInfo, param);
                        break;
                    case ParamUiType.UISR:
                        CheckParam_MixIntStringRanges(paramInfo, param);
                        break;
                    // These types follow the same trim, length and empty rules as the EDST group
                    // above.
                    case ParamUiType.EDD2:
                    case ParamUiType.TELS:
                    case ParamUiType.LVI2:
                    case ParamUiType.BTG2:
                    case ParamUiType.EDVS:
                        strParamValue = paramInfo.Value.Trim();
                        if (!string.IsNullOrEmpty(strParamValue) && strParamValue.Length > param.Len)
                        {
                            paramInfo.ValidationResult.ValidationErrors.Add(DataValidationResultType.ConfigurationError);
                        }
                        else if (!param.CanBeNull && string.IsNullOrEmpty(strParamValue))
                        {
                            paramInfo.ValidationResult.ValidationErrors.Add(DataValidationResultType.NullValue);
                        }
                        break;

                    case ParamUiType.HEXDecimal://UI类型EDBH,输入值为二进制
                        CheckBinaryFilePb(paramInfo, param);
                        break;

                }
            }
            catch (Exception ex)
            {
                // Any exception in a check is recorded as UnknownError and logged, and the caller
                // goes on to the next parameter. Examples are a Max, Min or Increase text that
                // Convert cannot parse, a null Value reaching Trim, or a zero step in the integer
                // or double checks.
                paramInfo.ValidationResult.ValidationErrors.Add(DataValidationResultType.UnknownError);
                Logger.Error(string.Format("VerifyParamValue Error :{0}", ex.Message));
            }
        }
        /// <summary>
        /// 校验基础参数文件参数 - 判断二进制范围
        /// </summary>
        /// <param name="FilePb"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public bool CheckBinaryFilePb(ParamInformation FilePb, ParamBase param)
        {
            var TempIntNum = 0;
            var bCorrect = true;
            // Min and Max are converted before the value is inspected, so a bound that cannot be
            // parsed throws even when the value is empty.
            var MaxValue = Convert.ToInt32(param.Max);
            var MinValue = Convert.ToInt32(param.Min);

            // A blank value or a lone "-" counts as missing and yields NullValue before any parse.
            if (string.IsNullOrEmpty(FilePb.Value.Trim()) || FilePb.Value.Trim() == "-")
            {
                bCorrect = false;
                FilePb.ValidationResult.ValidationErrors.Add(DataValidationResultType.NullValue);
                return bCorrect;
            }

            // The untrimmed value goes to int.TryParse, which accepts surrounding whitespace.
            // Bounds are inclusive, so with Min 0 and Max 255, "255" passes and "256" gives
            // DataError.
            if (!int.TryParse(FilePb.Value, out TempIntNum))
            {
                bCorrect = false;
                FilePb.ValidationResult.ValidationErrors.Add(DataValidationResultType.TypeNotMatch);
                return bCorrect;
            }

            if (TempIntNum > MaxValue || TempIntNum < MinValue)
            {
                bCorrect = false;
                FilePb.ValidationResult.ValidationErrors.Add(DataValidationResultType.DataError);
                return bCorrect;
            }
            return bCorrect;
        }
        /// <summary>
        /// Passes only when CollectionRange exists and ContainsRamValue accepts the raw text. A
        /// missing range is reported as DataError, the same as a value outside it, and no blank or
        /// numeric check comes first.
        /// </summary>
        public bool CheckUiIntRanges(ParamInformation FilePb, ParamBase param)
        {
            bool bCorrect = true;
            if (param.CollectionRange == null || !param.CollectionRange.ContainsRamValue(FilePb.Value))
            {
                bCorrect = false;
                FilePb.ValidationResult.ValidationErrors.Add(DataValidationResultType.DataError);
            }
            return bCorrect;
        }
        /// <summary>
        /// Ignores the definition's Min and Max and applies fixed inclusive bounds of 1 to
        /// 16776415. "abc" gives TypeNotMatch, "0" gives DataError and "1" passes, and an empty
        /// value fails the parse as TypeNotMatch rather than NullValue.
        /// </summary>
        public bool UiTxContactType(ParamInformation FilePb, ParamBase param)
        {
            int MaxIntValue = 0;
            int MinIntValue = 0;
            int TempIntNum = 0;
            bool bCorrect = true;
            MinIntValue = 1;
            MaxIntValue = 16776415;
            if (!int.TryParse(FilePb.Value, out TempIntNum))
            {
                bCorrect = false;
                FilePb.ValidationResult.ValidationErrors.Add(DataValidationResultType.TypeNotMatch);
                return bCorrect;
            }

            if (TempIntNum > MaxIntValue || TempIntNum < MinIntValue)
            {
                bCorrect = false;
                FilePb.ValidationResult.ValidationErrors.Add(DataValidationResultType.DataError);
            }
            return bCorrect;
        }
        /// <summary>
        /// 校验基础参数文件参数 - 判断浮点数范围
        /// </summary>
        /// <param name="FilePb"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public bool CheckFloatFilePb(ParamInformation FilePb, ParamBase param)
        {
            float TempIntNum = 0.0f;
            var bCorrect = true;
            // Increase is parsed but not used, so there is no step check for floats. The value and
            // the bounds are parsed with NumberExtension.Culture.
            var MaxValue = Convert.ToSingle(param.Max, NumberExtension.Culture);
            var MinValue = Convert.ToSingle(param.Min, NumberExtension.Culture);
            var Increase = Convert.ToSingle(param.Increase, NumberExtension.Culture);
            // NumberStyles.Float with AllowThousands lets that culture's group separators, signs
            // and exponents through the parse.
            if (!float.TryParse(FilePb.Value, NumberStyles.Float | NumberStyles.AllowThousands, NumberExtension.Culture, out TempIntNum))
            {
                bCorrect = false;
                FilePb.ValidationResult.ValidationErrors.Add(DataValidationResultType.TypeNotMatch);
                return bCorrect;
            }

            // Bounds are inclusive and there is no blank check before the parse, so an empty value
            // ends as TypeNotMatch.
            if (TempIntNum > MaxValue || TempIntNum < MinValue)
            {
                bCorrect = false;
                FilePb.ValidationResult.ValidationErrors.Add(DataValidationResultType.DataError);
            }
            return bCorrect;
        }

        /// <summary>
        /// 校验基础参数文件参数 - 判断长整型范围
        /// </summary>
        /// <param name="FilePb"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public bool CheckLongIntFilePb(ParamInformation FilePb, ParamBase param)
        {
            long TempIntNum = 0;
            var bCorrect = true;
            var MaxValue = Convert.ToInt64(param.Max);
            var MinValue = Convert.ToInt64(param.Min);
            var Increase = Convert.ToInt64(param.Increase);
            // Unlike CheckIntFilePb, there is no blank or "-" check, so such values fail here as
            // TypeNotMatch. The range test is inclusive.
            if (!long.TryParse(FilePb.Value, out TempIntNum))
            {
                bCorrect = false;
                FilePb.ValidationResult.ValidationErrors.Add(DataValidationResultType.TypeNotMatch);
                return bCorrect;
            }

            if (TempIntNum > MaxValue || TempIntNum < MinValue)
            {
                bCorrect = false;
                FilePb.ValidationResult.ValidationErrors.Add(DataValidationResultType.DataError);
            }
            return bCorrect;
        }
        /// <summary>
        /// 校验基础参数文件参数 - 判断整型范围
        /// </summary>
        /// <returns></returns>
        public bool CheckIntFilePb(ParamInformation FilePb, ParamBase param)
        {
            var TempIntNum = 0;
            var bCorrect = true;
            // All three definition values are converted first, so a bad bound throws before the
            // value is read.
            var MaxValue = Convert.ToInt32(param.Max);
            var MinValue = Convert.ToInt32(param.Min);
            var Increase = Convert.ToInt32(param.Increase);
            if (string.IsNullOrEmpty(FilePb.Value.Trim()) || FilePb.Value.Trim() == "-")
            {
                bCorrect = false;
                FilePb.ValidationResult.ValidationErrors.Add(DataValidationResultType.NullValue);
                return bCorrect;
            }
            if (!int.TryParse(FilePb.Value, out TempIntNum))
            {
                bCorrect = false;
                FilePb.ValidationResult.ValidationErrors.Add(DataValidationResultType.TypeNotMatch);
                return bCorrect;
            }

            // Step rule: the distance from Min must be a whole multiple of Increase. With Min 0,
            // Max 100 and Increase 5, "15" leaves 0 and passes, while "17" leaves 2 and fails. An
            // Increase of 0 throws here, and VerifyParamValue records UnknownError.
            var ivalue = (TempIntNum - MinValue) % Increase;

            // Out-of-range and off-step values share one DataError.
            if (TempIntNum > MaxValue || TempIntNum < MinValue || ivalue != 0)
            {
                bCorrect = false;
                FilePb.ValidationResult.ValidationErrors.Add(DataValidationResultType.DataError);
                return bCorrect;
            }
            return bCorrect;
        }
        /// <summary>
        /// 校验基础参数文件参数 - 判断字符串范围
        /// </summary>
        /// <param name="FilePb"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public bool CheckStringFilePb(ParamInformation FilePb, ParamBase param)
        {
            var bCorrect = true;
            //获取不允许观察参数不进行校验
            if (DataValidationConfigHelper.Instance.GetParamDependencyItemByParamId(FilePb.Id) != null)
            {
                return true;
            }
            // Matching uses ContainsUiValue, the displayed text, while ULIT uses ContainsRamValue.
            // A missing range counts as no match and adds NotInValueRange. The method returns true
            // in every path, so the error list is the only result.
            if (param.CollectionRange == null || !param.CollectionRange.ContainsUiValue(FilePb.Value))
            {
                FilePb.ValidationResult.ValidationErrors.Add(DataValidationResultType.NotInValueRange);
            }

            return bCorrect;
        }
        /// <summary>
        /// 校验基础参数文件参数 - 判断双精度浮点数范围
        /// </summary>
        /// <param name="FilePb"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public bool CheckDoubleFilePb(ParamInformation FilePb, ParamBase param)
        {
            double dInt = 0;
            var bCorrect = true;
            var dMax = Convert.ToDouble(param.Max, NumberExtension.Culture);
            var dMin = Convert.ToDouble(param.Min, NumberExtension.Culture);
            var dIncrease = Convert.ToDouble(param.Increase, NumberExtension.Culture);
            if (string.IsNullOrEmpty(FilePb.Value.Trim()) || FilePb.Value.Trim() == "-")
            {
                bCorrect = false;
                FilePb.ValidationResult.ValidationErrors.Add(DataValidationResultType.NullValue);
                return bCorrect;
            }
            if (!double.TryParse(FilePb.Value, NumberStyles.Float | NumberStyles.AllowThousands, NumberExtension.Culture, out dInt))
            {
                bCorrect = false;
                FilePb.ValidationResult.ValidationErrors.Add(DataValidationResultType.TypeNotMatch);
                return bCorrect;
            }
            // The step test runs in decimal. With Min 0 and Increase 0.1, a value of 0.3 gives
            // exactly 3 and passes, while 0.35 gives 3.5 and fails. An Increase of 0 throws
            // DivideByZeroException, which VerifyParamValue turns into UnknownError.
            var increaseResult = (Convert.ToDecimal(dInt) - Convert.ToDecimal(dMin))/ Convert.ToDecimal(dIncrease);
            // Out-of-range and off-step values both report NotInValueRange, not the DataError used
            // by the integer checks.
            if (dInt > dMax || dInt < dMin || (increaseResult % 1) > 0)
            {
                bCorrect = false;
                FilePb.ValidationResult.ValidationErrors.Add(DataValidationResultType.NotInValueRange);
                return bCorrect;
            }

            return bCorrect;
        }

        /// <summary>
        /// Accepts a value that is one of CollectionRange's display values. Otherwise the value
        /// must be a whole number in the inclusive Min to Max range.
        /// </summary>
        public void CheckParam_MixIntStringRanges(ParamInformation paramInfo, ParamBase param)
        {
            // The range lookup comes first, so listed text values pass even when the numeric
            // bounds cannot be converted.
            if (param.CollectionRange != null && param.CollectionRange.ContainsUiValue(paramInfo.Value))
            {
                return;
            }
            var MaxValue = Convert.ToInt64(param.Max);
            var MinValue = Convert.ToInt64(param.Min);
            var Increase = Convert.ToInt64(param.Increase);
            long num = 0;
            // Unlisted non-numeric text, including an empty value, gives NotInValueRange. A number
            // outside the bounds gives DataError.
            if (!long.TryParse(paramInfo.Value, out num))
            {
                paramInfo.ValidationResult.ValidationErrors.Add(DataValidationResultType.NotInValueRange);
            }
            else if (num > MaxValue || num < MinValue)
            {
                paramInfo.ValidationResult.ValidationErrors.Add(DataValidationResultType.DataError);
            }
        }

        #endregion
    }
}
