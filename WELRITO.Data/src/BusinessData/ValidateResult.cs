/*
 * Holds a validation error type, a message derived from it and a success flag, and raises property
 * change notifications for data binding. Setting ErrorType updates ErrorTypeString through
 * ValidateHelper. IsCorrect is computed from ErrorType rather than stored.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using WELRITO.Data.Helpers;

namespace WELRITO.Data.BusinessData
{
    public class ValidateResult : INotifyPropertyChanged
    {

        #region "property"
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region "fields"

        private ErrorTypeEnum _errorType;
        private string _errorTypeConvertrString;

        #endregion

      

        #region "InotifyPropertyChanged"

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The lambda must be a direct member access such as () =&gt; ErrorType. Any other body
        /// makes the cast null and throws NullReferenceException.
        /// </summary>
        protected virtual void OnPropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            var propertyname =
             (propertyExpression.Body as MemberExpression).Member.Name;
            OnPropertyChanged(propertyname);
        }
       
        #endregion

        public ErrorTypeEnum ErrorType
        {
            get
            {
                return _errorType;
            }
            set
            {
                // An unchanged value raises no notification at all, not even for ErrorTypeString.
                if (_errorType == value)
                {
                    return;
                }
                var NeedOnIscorrectProperty = false;

                // IsCorrect changes only when moving into or out of Succeed, so it is announced
                // only then. Between two failure types it stays false and is not raised.
                if (value == ErrorTypeEnum.Succeed || _errorType == ErrorTypeEnum.Succeed)
                {
                    NeedOnIscorrectProperty = true;
                }
                _errorType = value;

                // Notifications arrive in the order ErrorTypeString, ErrorType, then IsCorrect
                // when needed.
                ErrorTypeString = ValidateHelper.GetErrorTypeTipMessage(value);
                OnPropertyChanged(() => ErrorType);
                
                if (NeedOnIscorrectProperty)
                {
                    OnPropertyChanged(() => IsCorrect);
                }
            }
        }

        public string ErrorTypeString
        {
            get
            {
                return _errorTypeConvertrString;

            }
            // Raises a change notification on every set, even when the text is the same.
            set
            {
                _errorTypeConvertrString = value;
                this.OnPropertyChanged(() => ErrorTypeString);
            }
        }

        /// <summary>
        /// IsCorrect property for verify whether validate result is correct.
        /// </summary>
        public bool IsCorrect
        {
            get
            {
                return ErrorTypeEnum.Succeed == ErrorType ;
            }
        }
    }
}
