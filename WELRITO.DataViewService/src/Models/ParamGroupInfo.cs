/*
 * A bindable parameter group made up of a position Index, a GroupName, an observable list of
 * ParamInfo and a ValidationResult. The constructor starts with an empty name, an empty list and a
 * fresh ValidationResult, so none of them is null until a setter assigns null. Each setter stores
 * the value and raises PropertyChanged under the property's name, without comparing it to the old
 * value, so assigning the same value still notifies bindings.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using WELRITO.FileDataPretreatmentService.PretreatmenterViewModel;


namespace WELRITO.DataViewService.Models
{
    /// <summary>
    /// 参数组类
    /// </summary>
    public class ParamGroupInfo : NotifyObject
    {
        /// <summary>
        /// Stays 0 until set.
        /// </summary>
        private int _index;
        private string _groupName;
        private ObservableCollection<ParamInfo> _paramsData;
        private ValidationResult _validationResult;

        public ParamGroupInfo()
        {
            _groupName = string.Empty;
            _paramsData = new ObservableCollection<ParamInfo>();
            _validationResult = new ValidationResult();
        }
        /// <summary>
        /// 索引
        /// </summary>
        public int Index
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
                this.RaisePropertyChanged("Index");
            }
        }
        /// <summary>
        /// 组名
        /// </summary>
        public string GroupName
        {
            get
            {
                return _groupName;
            }
            set
            {
                _groupName = value;
                this.RaisePropertyChanged("GroupName");
            }
        }
        /// <summary>
        /// 参数集
        /// </summary>
        public ObservableCollection<ParamInfo> ParamsData
        {
            get
            {
                return _paramsData;
            }
            set
            {
                _paramsData = value;
                this.RaisePropertyChanged("ParamsData");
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
