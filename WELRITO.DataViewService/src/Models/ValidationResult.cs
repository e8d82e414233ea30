/*
 * Bindable pass/fail flag with error text. It starts as passed and raises a change notification on
 * every assignment, even when the value is unchanged.
 */
using WELRITO.FileDataPretreatmentService.PretreatmenterViewModel;
namespace WELRITO.DataViewService.Models
{
    public class ValidationResult : NotifyObject
    {
        private bool _result = true;

        public bool Result
        {
            get { return _result; }
            set
            {
                _result = value; 
                RaisePropertyChanged("Result");
            }
        }

        /// <summary>
        /// Starts null; setting Result never changes it.
        /// </summary>
        private string _errorStr;

        public string ErrorStr
        {
            get { return _errorStr; }
            set
            {
                _errorStr = value; 
                RaisePropertyChanged("ErrorStr");
            }
        }
    }
}
