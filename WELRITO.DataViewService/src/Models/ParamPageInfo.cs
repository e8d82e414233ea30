/*
 * A bindable parameter page holding an observable collection of ParamGroupInfo that starts empty.
 * Replacing GroupData raises PropertyChanged through the RaisePropertyChanged method inherited
 * from BaseData.
 */
using System.Collections.ObjectModel;


namespace WELRITO.DataViewService.Models
{
    /// <summary>
    /// 参数页
    /// </summary>
    public class ParamPageInfo : BaseData
    {
        private string _pageName;
        private ObservableCollection<ParamGroupInfo> _groupData;

        public ParamPageInfo()
        {
            _pageName = string.Empty;
            _groupData = new ObservableCollection<ParamGroupInfo>();
        }
        /// <summary>
        /// 参数组集
        /// </summary>
        public ObservableCollection<ParamGroupInfo> GroupData
        {
            get
            {
                return _groupData;
            }
            set
            {
                _groupData = value;
                this.RaisePropertyChanged("GroupData");
            }
        }
    }
}
