/*
 * Decides whether a file's data may be converted, using checks read from configuration. A
 * ConfigConvertChecker wraps one configured item and copies its generation type, data type and
 * start version onto the base properties that are used to select it. It passes only when each of
 * its data checks passes. CommonParamValueCheck looks up one parameter and fails the file when
 * that parameter's value meets its condition.
 */
namespace WELRITO.FileDataPretreatmentService
{
    using System.Collections.Generic;
    using System.Linq;

    using WELRITO.FileDataDefine;

    /// <summary>
    /// The server uses these selection keys and version bounds to pick checkers for a file, and a
    /// subclass reports through CheckSupportConvert whether the file may be converted.
    /// </summary>
    public abstract class SupportConvertCheckBase
    {
        public FileGenerationType GenerationType { get; set; }

        public FileDataType DataType { get; set; }

        public string StartVersion { get; set; }

        public string EndVersion { get; set; }

        public abstract bool CheckSupportConvert(FileData fileData);
    }

    public class ConfigConvertChecker: SupportConvertCheckBase
    {
        private ConfigConvertCheckItem _checkConfig;

        /// <summary>
        /// EndVersion is not copied, so it stays null, and the server's selection treats that as no
        /// upper version bound.
        /// </summary>
        public ConfigConvertChecker(ConfigConvertCheckItem checkConfig)
        {
            this.GenerationType = checkConfig.GenerationType;
            this.DataType = checkConfig.DataType;
            this.StartVersion = checkConfig.StartVersion;
            _checkConfig = checkConfig;
        }

        public override bool CheckSupportConvert(FileData fileData)
        {
            if (fileData == null) return false;

            // An empty list of data checks lets the file pass, and the first failing check ends
            // the loop.
            foreach (ConfigDataCheckBase dataCheck in _checkConfig.DataCheckItems)
            {
                if (!dataCheck.CheckSupportConvert(fileData)) return false;
            }

            return true;
        }
    }

    public abstract class ConfigDataCheckBase
    {
        public List<string> AliasCn { get; set; }

        public List<string> AliasEn { get; set; }

        public abstract bool CheckSupportConvert(FileData fileData);
    }

    public class CommonParamValueCheck : ConfigDataCheckBase
    {
        public string GroupAliasCn { get; set; }

        public string GroupAliasEn { get; set; }

        public ValueCheckType CheckType { get; set; }

        public string CheckValueCn { get; set; }

        public string CheckValueEn { get; set; }

        /// <summary>
        /// Returns false when the file has no groups or the parameter can't be found under the
        /// group and parameter aliases. Otherwise it returns true only when the value does not meet
        /// the condition, so the configured condition describes values that block conversion.
        /// </summary>
        public override bool CheckSupportConvert(FileData fileData)
        {
            if (fileData == null || !fileData.Groups.Any()) return false;

            ParamData param = FileDataHelper.Instance.GetParam(fileData, GroupAliasCn, GroupAliasEn, AliasEn, AliasCn);
            if (param == null) return false;

            if (!IsMatchCondition(param, fileData.LanguageType)) return true;

            return false;
        }

        private bool IsMatchCondition(ParamData param, LanguageType languageType)
        {
            if (param == null) return false;

            // A language other than Cn or En is compared against the English check value.
            string checkValue = CheckValueEn;
            if (languageType == LanguageType.Cn)
            {
                checkValue = CheckValueCn;
            }
            else if (LanguageType.En == languageType)
            {
                checkValue = CheckValueEn;
            }

            // For In and OutCollection the check value is a '|'-separated list compared by exact
            // string: with "A|B" and a display value of "B", In matches and OutCollection does
            // not.
            if (ValueCheckType.In == CheckType || ValueCheckType.OutCollection == CheckType)
            {
                List<string> checkValues = checkValue.Split('|').ToList();
                if (ValueCheckType.In == CheckType && checkValues.Contains(param.DisplayValue))
                {
                    return true;
                }
                else if (ValueCheckType.OutCollection == CheckType && (!checkValues.Contains(param.DisplayValue)))
                {
                    return true;
                }
            }
            else if (ValueCheckType.Equal == CheckType ||ValueCheckType.NotEqual == CheckType)
            {
                if (ValueCheckType.Equal == CheckType && checkValue == param.DisplayValue)
                {
                    return true;
                }
                else if (ValueCheckType.NotEqual == CheckType && checkValue != param.DisplayValue)
                {
                    return true;
                }
            }
            else
            {
                // Any other check type is numeric. If either value fails to parse, the condition
                // is not met and the file passes this check.
                double paramValue = 0.0;
                if (!double.TryParse(param.DisplayValue, out paramValue)) return false;

                double compareValue = 0.0;
                if (!double.TryParse(checkValue, out compareValue)) return false;

                // The configured value is on the left: MoreThan with check value "10" and display
                // value "5" tests 10 > 5, which matches, so a parameter below the configured value
                // blocks conversion.
                if (ValueCheckType.MoreThan == CheckType)
                {
                    if (compareValue > paramValue) return true;
                }
                else if (ValueCheckType.MoreThanAndEqual == CheckType)
                {
                    if (compareValue >= paramValue) return true;
                }
                else if (ValueCheckType.LessThan == CheckType)
                {
                    if (compareValue < paramValue) return true;
                }
                else if (ValueCheckType.LessThanAndEqual == CheckType)
                {
                    if (compareValue <= paramValue) return true;
                }
            }

            // A comparison that does not hold, or a check type matching none of the branches, ends
            // here as not matched.
            return false;
        }
    }
}
