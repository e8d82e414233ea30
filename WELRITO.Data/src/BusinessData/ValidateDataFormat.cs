/*
 * ValidateResult is a bindable validation outcome. Setting ErrorType refreshes ErrorTypeString
 * through ValidateHelper and raises change notifications, and IsCorrect is derived from ErrorType.
 * ValidateDataFormat.ValidateString builds such a result. It skips the emptiness check when
 * CurProductTypeManager holds the PT3X type name.
 */
using System;
using System.Windows;

using WELRITO.Data.Helpers;

using System.ComponentModel;
using System.Linq.Expressions;


namespace WELRITO.Data.BusinessData
{
    public class ValidateResult : INotifyPropertyChanged
    {
        private ErrorTypeEnum _errorType;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Takes the property name from a member-access lambda, so () =&gt; this.ErrorType raises
        /// "ErrorType". A lambda body that is not a member access throws InvalidCastException.
        /// </summary>
        protected virtual void OnPropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            var lambda = propertyExpression as Expression<Func<T>>;
            string propertyName = ((MemberExpression)lambda.Body).Member.Name;
            this.OnPropertyChanged(propertyName);
        }

        public ErrorTypeEnum ErrorType
        {
            get
            {
                return _errorType;
            }

            set
            {

                // Assigning the current value returns early, so no notification is raised.
                if (_errorType == value) return;
                bool isChangedOfCorrect = false;

                // IsCorrect changes only when Succeed is entered or left. For example, going from
                // CannotEmpty to Succeed also notifies IsCorrect, while going between two error
                // types does not.
                if (value == ErrorTypeEnum.Succeed || _errorType == ErrorTypeEnum.Succeed)
                {
                    isChangedOfCorrect = true;
                }

                _errorType = value;

                // ErrorTypeString is updated first, so its notification fires before the one for
                // ErrorType.
                ErrorTypeString = ValidateHelper.GetErrorTypeTipMessage(value);

                this.OnPropertyChanged(() => this.ErrorType);

                if (isChangedOfCorrect)
                {
                    this.OnPropertyChanged(() => this.IsCorrect);
                }

            }

        }

        private string _errorTypeConvertrString;

        public string ErrorTypeString
        {
            get
            {
                return _errorTypeConvertrString;
            }
            set
            {
                _errorTypeConvertrString = value;
                this.OnPropertyChanged(() => this.ErrorTypeString);
            }
        }

        public bool IsCorrect
        {
            get
            {
                return this.ErrorType == ErrorTypeEnum.Succeed;
            }
        }
    }

    public class ValidateDataFormat
    {
        public static ValidateResult ValidateString(string text, bool isAllowValueEmpty = false)
        {
            // The global product type overrides the caller's argument. For PT3X, empty text always
            // passes.
            if (CurProductTypeManager.GetCurProductType() == ProductType.PT3X.ToString())
            {
                isAllowValueEmpty = true;
            }

            // A passing result is returned as created. ErrorType then keeps the enum's default
            // value, and ErrorTypeString stays null.
            ValidateResult validateResult = new ValidateResult();
            if (!isAllowValueEmpty)
            {
                // Text that is only whitespace, such as "  ", is treated as empty and gives
                // CannotEmpty.
                if (text == null || string.IsNullOrEmpty(text) || string.IsNullOrWhiteSpace(text))
                {
                    validateResult.ErrorType = ErrorTypeEnum.CannotEmpty;
                }
            }
            return validateResult;
        }
    }
}
