/*
 * Tests one parameter, found by group and parameter aliases, against a configured value. The file
 * counts as convertible only when the parameter exists and fails that test. IsMatchCondition picks
 * the Chinese or English check value by the file's language. It compares that value with the
 * parameter's display value as set membership, equality or a numeric comparison, depending on
 * CheckType.
 */
using System.Linq;
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataPretreatmentService
{
    public class CommonParamValueCheck : ConfigDataCheckBase
    {
        public string GroupAliasCn { get; set; }
        public string GroupAliasEn { get; set; }
        public ValueCheckType CheckType { get; set; }
        public string CheckValueCn { get; set; }
        public string CheckValueEn { get; set; }

        public override bool CheckSupportConvert(FileData fileData)
        {
            if (fileData == null || !fileData.Groups.Any())
            {
                return false;
            }

            var param = FileDataHelper.Instance.GetParam(fileData, GroupAliasCn, GroupAliasEn, AliasEn, AliasCn);
            if (param == null)
            {
                return false;
            }

            // The result is inverted: a parameter that meets the condition makes the file
            // unsupported, and one that does not meet it makes it supported.
            if (!IsMatchCondition(param, fileData.LanguageType))
            {
                return true;
            }

            return false;
        }

        private bool IsMatchCondition(ParamData param, LanguageType languageType)
        {
            if (param == null)
            {
                return false;
            }

            // English is the default, so any language other than Chinese uses CheckValueEn.
            var checkValue = CheckValueEn;
            if (languageType == LanguageType.Chinese)
            {
                checkValue = CheckValueCn;
            }
            else if (LanguageType.English == languageType)
            {
                checkValue = CheckValueEn;
            }

            if (ValueCheckType.InCollection == CheckType || ValueCheckType.OutCollection == CheckType)
            {
                // Check values form a pipe-separated list matched exactly; for example "1|2|3"
                // with display value "2" meets InCollection and fails OutCollection.
                var values = checkValue.Split('|').ToList();
                if (ValueCheckType.InCollection == CheckType && values.Contains(param.DisplayValue))
                {
                    return true;
                }

                if (ValueCheckType.OutCollection == CheckType && !values.Contains(param.DisplayValue))
                {
                    return true;
                }
            }
            else if (ValueCheckType.Equal == CheckType || ValueCheckType.NotEqual == CheckType)
            {
                if (ValueCheckType.Equal == CheckType && checkValue == param.DisplayValue)
                {
                    return true;
                }

                if (ValueCheckType.NotEqual == CheckType && checkValue != param.DisplayValue)
                {
                    return true;
                }
            } 
            else
            {
                // Any other check type is numeric; if either value does not parse as a double, the
                // condition is not met.
                double paramValue = 0;
                if (!double.TryParse(param.DisplayValue, out paramValue))
                {
                    return false;
                }

                double numericCheckValue = 0;
                if (!double.TryParse(checkValue, out numericCheckValue))
                {
                    return false;
                }

                // The configured value is the left operand: MoreThan holds when the check value
                // exceeds the parameter value, so check 10 against parameter 5 meets it.
                if (ValueCheckType.MoreThan == CheckType && numericCheckValue > paramValue)
                {
                    return true;
                }

                if (ValueCheckType.MoreThanAndEqual == CheckType && numericCheckValue >= paramValue)
                {
                    return true;
                }

                if (ValueCheckType.LessThan == CheckType && numericCheckValue < paramValue)
                {
                    return true;
                }

                if (ValueCheckType.LessThanAndEqual == CheckType && numericCheckValue <= paramValue)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
