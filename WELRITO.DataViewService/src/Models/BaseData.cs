/*
 * An abstract base gives each data item a name, a kind from DataType, a selection flag and a
 * validation result; each setter stores the value and raises a change notification under the
 * property's name.
 */
using System;
using System.Linq.Expressions;
using WELRITO.FileDataPretreatmentService.PretreatmenterViewModel;

namespace WELRITO.DataViewService.Models
{
    public enum DataType
    {
        Page,
        Group,
        Param,
        Table,
        Table2D,
        Block
    }
    // 所有数据类的基类
    public abstract class BaseData : NotifyObject
    {
        /// <summary>
        /// Starts with a fresh result, so bindings never see null until one is assigned.
        /// </summary>
        ValidationResult _validationResult = new ValidationResult();
        string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                this.RaisePropertyChanged("Name");
            }
        }
        /// <summary>
        /// Until Type is set, _type holds Page, the first member with value 0.
        /// </summary>
        DataType _type;
        public DataType Type
        {
            get { return _type; }
            set
            {
                _type = value;
                this.RaisePropertyChanged("Type");
            }
        }

        bool _isSelected;
        /// <summary>
        /// The notification is raised on every set, even when the value is unchanged.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                this.RaisePropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Setting this to null is allowed; ValidationResultToColorConverter then draws no colour,
        /// as for a passed result.
        /// </summary>
        public ValidationResult ValidationResult
        {
            get { return _validationResult; }
            set
            {
                _validationResult = value;
                this.RaisePropertyChanged("ValidationResult");
            }
        }
    }
}
