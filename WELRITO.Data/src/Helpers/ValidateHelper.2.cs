/*
 * Turns a validation error type into a message, looked up by key in the current language package,
 * for display to the user.
 */
using WELRITO.Data.BusinessData;
using WELRITO.Data.Language;
using DotNet.Language;

namespace WELRITO.Data.Helpers
{
    public class ValidateHelper
    {
        /// <summary>
        /// 获取错误类型提示讯息
        /// </summary>
        /// <param name="errorType"></param>
        /// <returns></returns>
        public static string GetErrorTypeTipMessage(ErrorTypeEnum errorType)
        {
            string result = string.Empty;

            // Each error case reads a fixed key from LanguagePackage, so the wording follows the
            // language chosen through LanguageSetting. Succeed, and any value without its own
            // case, falls through and returns an empty string, meaning there is no message.
            switch (errorType)
            {
                case ErrorTypeEnum.Exist:
                    // The "{0}" format only turns the looked-up text into a string and adds
                    // nothing else.
                    result = string.Format("{0}", LanguagePackage.FindKey("Duplicate"));
                    break;
                case ErrorTypeEnum.CannotEmpty:
                    result = string.Format("{0}", LanguagePackage.FindKey("EmptyValue"));
                    break;
                case ErrorTypeEnum.OverLength:
                    result = string.Format("{0}", LanguagePackage.FindKey("ErrorMaxLength"));
                    break;
                case ErrorTypeEnum.OverMax:
                    result = string.Format("{0}", LanguagePackage.FindKey("OverMax"));
                    break;
                case ErrorTypeEnum.ValueError:
                    result = string.Format("{0}", LanguagePackage.FindKey("ValueError"));
                    break;
                case ErrorTypeEnum.UnknowError:
                    result = string.Format("{0}", LanguagePackage.FindKey("UnKnowError"));
                    break;
                case ErrorTypeEnum.Succeed:
                    break;
                default:
                    break;
            }

            return result;
        }
    }
}
