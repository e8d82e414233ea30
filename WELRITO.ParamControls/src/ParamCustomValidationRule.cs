/*
 * A WPF validation rule that leaves the pass or fail decision to a caller-supplied predicate,
 * which receives the value as trimmed text; with no predicate, every value passes.
 */
using WELRITO.Controls;
using System;
using ValidationResult = System.Windows.Controls.ValidationResult;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Controls;

namespace WELRITO.ParamControls
{
    public class ParamCustomValidationRule : ValidationRule,INotifyPropertyChanged
    {
        #region nofity

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion nofity

        public  Func<object,bool > _validFunc;
       public ParamCustomValidationRule( Func<object, bool> validFunc=null) {
           _validFunc = validFunc;
              // Makes the rule also run when the source pushes a value into the target, not only
              // on user edits.
              ValidatesOnTargetUpdated = true;
       }

       public override ValidationResult Validate(object value, CultureInfo cultureInfo)
       {
           // Convert.ToString turns a null value into an empty string, so the predicate gets ""
           // and never null.
           string sv = Convert.ToString(value)?.Trim();
           if (_validFunc == null)
           {
               return new ValidationResult(true, null);
           }
           // The error content is null, so a failure carries no message.
           return new ValidationResult( _validFunc(sv), null);

       }
    }
}
