/*
 * Maps a validation error kind to its localized message text for display.
 */
using System;
using WELRITO.Data.BusinessData;
using DotNet.Language;

namespace WELRITO.Data.Helpers
{
    public class ValidateHelper
    {
        /// <summary>
        /// 获得错误类型的提示信息
        /// </summary>
        /// <param name="errorType"></param>
        /// <returns></returns>
        public static String GetErrorTypeTipMessage(ErrorTypeEnum errorType)
        {
            string type = string.Empty; 
            switch (errorType)
            { 
                case ErrorTypeEnum.Exist:
                    // If the lookup is not a string, "as" gives null and string.Format turns that
                    // into an empty string, so the method returns text rather than null.
                    string exist = LanguagePackage.FindKey("Duplicate") as string;
                    // string.Format with "{0}" only copies the text through, so the message
                    // carries no error details.
                    type = string.Format("{0}", exist);
                    break;
                case ErrorTypeEnum.CannotEmpty:
                    string cannotEmpty = LanguagePackage.FindKey("EmptyValue") as string;
                    type = string.Format("{0}", cannotEmpty);
                    break;
                case ErrorTypeEnum.OverLength:
                    string overLength = LanguagePackage.FindKey("ErrorMaxLength") as string;
                    type = string.Format("{0}", overLength);
                    break;
                case ErrorTypeEnum.OverMax:
                    string overMax = LanguagePackage.FindKey("OverMax") as string;
                    type = string.Format("{0}", overMax);
                    break;
                case ErrorTypeEnum.ValueError:
                    string valueError = LanguagePackage.FindKey("ValueError") as string;
                    type = string.Format("{0}", valueError);
                    break;
                case ErrorTypeEnum.UnknowError:
                    string unKnowError = LanguagePackage.FindKey("UnKnowError") as string;
                    type = string.Format("{0}", unKnowError);
                    break;
                case ErrorTypeEnum.Succeed:
                    break;
            }

            return type;
        }
    }
}
