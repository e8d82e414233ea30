/*
 * Checks the number in each row of phone-book block 599 against a format and a maximum length
 * chosen by the row's number type. Each number's errors are cleared first; then the result of
 * Check is added if it is not Succeed.
 */
using System;
using System.Linq;
using WELRITO.BusinessData;
using System.Text.RegularExpressions;
using WELRITO.Data.BusinessData;
using WELRITO.DataValidationService.Validation.OtherValidation.DRANONO;

namespace WELRITO.DataValidationService.Validation.OtherValidation.DRANONO
{
    internal class DRANONOPhoneBookValidation : ValidationBase
    {
        #region IValidation 成员

        /// <summary>
        /// IDs of the phone-book table and of the type and number parameters read from each of its
        /// rows.
        /// </summary>
        int _dranonoPhoneBookTableID = 599;
        int _dranonoNumberTypeParamID = 1044;
        int _dranonoPhoneNumberParamID = 1047;


        public override void ValidationData(WELRITO.BusinessData.FileBusinessData data, WELRITO.Data.BusinessData.TemplateBase template)
        {
            TableInformation table = data.TablesData.FirstOrDefault(p => p.BlockId == _dranonoPhoneBookTableID);
            if (table == null)
                return;

            foreach (ParamGroupInformation group in table.TableData)
            {
                ParamInformation type = group.ParamsData.FirstOrDefault(p => p.Id == _dranonoNumberTypeParamID);
                ParamInformation number = group.ParamsData.FirstOrDefault(p => p.Id == _dranonoPhoneNumberParamID);
                number.ValidationResult.ValidationErrors.Clear();
                if (Check(type.Value, number.Value) != DataValidationResultType.Succeed)
                {
                    number.ValidationResult.ValidationErrors.Add(Check(type.Value, number.Value));
                }
            }
        }
        #endregion
        /// <summary>
        /// Unknown or null types fall to the default branch and use the private-number rules. The
        /// length check runs last and overrides a format failure: a nine-digit private number fails
        /// the pattern, then reports OutLenghtRange because 9 &gt; 8. An empty number fails every
        /// pattern and gets ValueWrong.
        /// </summary>
        DataValidationResultType Check(string numbertype, string phonenumber)
        {
            DataValidationResultType rt = DataValidationResultType.Succeed;
            int len = 8;
            string regexStr = string.Empty;
            switch (numbertype)
            {
                default:
                case "个人号码":
                case "Private No.":
                    // Accepts one to eight digits whose value lies between 0 and 16777214, with
                    // leading zeros allowed; "16777215" fails.
                    regexStr = "^(1677721[0-4]|1677720[0-9]|16777[0-1][0-9][0-9]|1677[0-6][0-9][0-9][0-9]|167[0-6][0-9][0-9][0-9][0-9]|16[0-6][0-9][0-9][0-9][0-9][0-9]|1[0-5][0-9][0-9][0-9][0-9][0-9][0-9]|0[0-9]?[0-9]?[0-9]?[0-9]?[0-9]?[0-9]?[0-9]|[0-9]?[0-9]?[0-9]?[0-9]?[0-9]?[0-9]?[0-9])$";
                    len = 8;
                    break;
                case "PABX":
                case "PSTN":
                    regexStr = "^[0-9*#+]{1,24}$";
                    len = 24;
                    break;
                case "SNA":
                    // Accepts 0–255 with up to three digits, so "007" passes and "256" fails.
                    regexStr = "^(25[0-5]|2[0-4][0-9]|[0-1]?[0-9]?[0-9])$";
                    len = 3;
                    break;
                case "Full RUN":
                    regexStr = "^[0-9]{9}$";
                    len = 9;
                    break;
                case "FSSN":
                case "Short RUN":
                    regexStr = "^[0-9]{1,6}$";
                    len = 6;
                    break;

            }
            Regex reg = new Regex(regexStr);
            if (!reg.IsMatch(phonenumber))
            {
                rt = DataValidationResultType.ValueWrong;
            }
            // Only this check trims, so surrounding spaces make the pattern fail but do not count
            // toward the length.
            if (phonenumber.Trim().Length > len)
            {
                rt = DataValidationResultType.OutLenghtRange;
            }
            return rt;
        }
    }
}
