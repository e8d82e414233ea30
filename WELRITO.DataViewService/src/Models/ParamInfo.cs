/*
 * A bindable single parameter with a name and a value string, both starting empty rather than
 * null, and a ValidationResult starting as a new instance. Each setter stores the value and always
 * raises PropertyChanged under the property's name, even when the value is unchanged.
 */
using WELRITO.FileDataPretreatmentService.PretreatmenterViewModel;
namespace WELRITO.DataViewService.Models
{
    /// <summary>
    /// 参数类
    /// </summary>
    public class ParamInfo : NotifyObject
    {
        private string _name;
        private string _value;
        private ValidationResult _validationResult;

        public ParamInfo()
        {
            _name = string.Empty;
            _value = string.Empty;
            _validationResult = new ValidationResult();
        }
        /// <summary>
        /// 参数名
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                this.RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// 参数值
        /// </summary>
        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                this.RaisePropertyChanged("Value");
            }
        }

        /// <summary>
        /// 验证结果
        /// </summary>
        public ValidationResult ValidationResult
        {
            get
            {
                return _validationResult;
            }
            set
            {
                _validationResult = value;
                this.RaisePropertyChanged("ValidationResult");
            }
        }
    }
}
