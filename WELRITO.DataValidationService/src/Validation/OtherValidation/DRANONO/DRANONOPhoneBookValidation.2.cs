/*
 * Validates each phone book row (block 599). The phone number parameter's errors are cleared, then
 * the number is checked against a pattern and a maximum length chosen by the number-type text. A
 * failing row gets one error, either FormatError or LengthError. Number types not listed get an
 * empty pattern, which matches any text, so only a length above 8 is flagged.
 */
using DBService.Common;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using System.Linq;

using System.Text.RegularExpressions;


namespace WELRITO.DataValidationService.Validation.OtherValidation.DRANONO
{
    class DRANONOPhoneBookValidation : ValidationBase
    {
        private int _dranonoPhoneBookTableID = 599;
        private int _dranonoNumberTypeParamID = 1044;
        private int _dranonoPhoneNumberParamID = 1047;

        public override void ValidationData(FileBusinessData data, TemplateBase template)
        {
            TableInformation tableData = data.TablesData.FirstOrDefault(p => p.BlockId == _dranonoPhoneBookTableID);
            if (tableData == null)
            {
                return;
            }
            foreach (var group in tableData.TableData)
            {
                ParamInformation param_NumberType = group.ParamsData.FirstOrDefault(p => p.Id == _dranonoNumberTypeParamID);
                ParamInformation param_PhoneNumber = group.ParamsData.FirstOrDefault(p => p.Id == _dranonoPhoneNumberParamID);
                // Clearing first means a number that is now valid loses errors from earlier runs.
                param_PhoneNumber.ValidationResult.ValidationErrors.Clear();
                DataValidationResultType result = Check(param_NumberType.Value, param_PhoneNumber.Value);
                if (result != DataValidationResultType.Eligible)
                {
                    param_PhoneNumber.ValidationResult.ValidationErrors.Add(Check(param_NumberType.Value, param_PhoneNumber.Value));
                }

            }
        }

        private DataValidationResultType Check(string numbertype, string phonenumber)
        {
            DataValidationResultType result = DataValidationResultType.Eligible;
            int imax = 8;
            string sLegalChar = string.Empty;
            switch (numbertype)
            {
                case "个人号码":
                case "Private No."://个人号码
                    // Accepts any number of up to 7 digits, 8-digit numbers starting with 0, and
                    // 8-digit values up to 16777214; 16777215 gives FormatError.
                    sLegalChar = @"^(1677721[0-4]|1677720[0-9]|16777[0-1][0-9][0-9]|1677[0-6][0-9][0-9][0-9]|167[0-6][0-9][0-9][0-9][0-9]|16[0-6][0-9][0-9][0-9][0-9][0-9]|1[0-5][0-9][0-9][0-9][0-9][0-9][0-9]|0[0-9]?[0-9]?[0-9]?[0-9]?[0-9]?[0-9]?[0-9]|[0-9]?[0-9]?[0-9]?[0-9]?[0-9]?[0-9]?[0-9])$";
                    imax = 8;
                    break;
                case "PABX":
                case "PSTN"://号码2
                    sLegalChar = @"^[0-9*#+]{1,24}$";
                    imax = 24;
                    break;
                case "SNA"://号码3
                    // Accepts the values 0 to 255 only.
                    sLegalChar = @"^(25[0-5]|2[0-4][0-9]|[0-1]?[0-9]?[0-9])$";
                    imax = 3;
                    break;
                case "Full RUN"://号码4
                    sLegalChar = @"^[0-9]{9}$";
                    imax = 9;
                    break;
                case "FSSN":
                case "Short RUN"://号码5
                    sLegalChar = @"^[0-9]{1,6}$";
                    imax = 6;
                    break;
                default:
                    break;
            }

            // When the type is unknown the pattern stays empty, so IsMatch is always true.
            Regex RegEx = new Regex(sLegalChar);
            bool flag = RegEx.IsMatch(phonenumber);
            if (!flag)
            {
                result = DataValidationResultType.FormatError;// 电话号码包含非法字符
            }
            // The length test runs last, so it replaces FormatError. A 25-digit PSTN number fails
            // both tests and is reported as LengthError. Only this test trims the number; the
            // pattern test sees the leading and trailing spaces.
            if (phonenumber.Trim().Length > imax)
            {
                result = DataValidationResultType.LengthError;// 电话号码长度非法
            }
            return result;
        }

    }
}
