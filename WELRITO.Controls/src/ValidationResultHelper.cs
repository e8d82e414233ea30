using DotNet.Language;

namespace WELRITO.Controls
{
    /// <summary>
    /// ValidationResult Helper
    /// </summary>
    public static class ValidationResultHelper
    {
        /// <summary>
        /// Gets the validation string.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <returns>ErrorMessage</returns>
        public static string GetValidationString(this ValidationResult result)
        {
            // Succeed, and any value not listed below, give an empty string.
            string errorMsg = "";
            switch (result)
            {
                case ValidationResult.Succeed: break;
                // OverMin and OverMax share one message. The actual range is shown in the ErrorMsg
                // tooltip.
                case ValidationResult.OverMin:
                case ValidationResult.OverMax:
                // Messages are looked up by key in the language package, so the text follows the
                // active language.
                errorMsg = LanguagePackage.FindKey("MathUpDownOverErrorMsg"); 
                    break;
                case ValidationResult.ErrorFormat:
                    errorMsg = LanguagePackage.FindKey("MathUpDownErrorFormatMsg");
                    break;
                case ValidationResult.CanNotEmpty:
                    errorMsg = LanguagePackage.FindKey("MathUpDownNoneErrorMsg");
                    break;
                // UnKnowError is not produced by the shown validation code but still has a message
                // key.
                case ValidationResult.UnKnowError:
                    errorMsg = LanguagePackage.FindKey("MathUpDownUnknowErrorMsg");
                    break;
                case ValidationResult.ErrorStep:
                    errorMsg = LanguagePackage.FindKey("MathUpDownErrorStepMsg");
                    break;
                default: errorMsg = ""; break;
            }
            return errorMsg;
        }
    }

    /// <summary>
    /// Value changed event args.
    /// </summary>
    /// <typeparam name="T">The type value.</typeparam>
    public class ValueEventArgs<T>
    {
        private T _oldValue;
        private T _newValue;

        /// <summary>
        /// Gets or sets the old value.
        /// </summary>
        /// <value>The old value.</value>
        public T OldValue
        {
            get { return _oldValue; }
            set { _oldValue = value; }
        }

        /// <summary>
        /// Gets or sets the new value.
        /// </summary>
        /// <value>The new value.</value>
        public T NewValue
        {
            get { return _newValue; }
            set { _newValue = value; }
        }
    }

}
