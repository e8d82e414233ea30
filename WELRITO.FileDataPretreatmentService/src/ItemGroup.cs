/*
 * Groups the list items for one department subtree. The constructor turns every named department
 * in the subtree, the root included, into an ItemData, and the group carries its own selection and
 * error flags for binding.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight;


namespace WELRITO.FileDataPretreatmentService
{
    public class ItemGroup : ViewModelBase
    {
        public ItemGroup(Department department)
        {
            Department = department;
            Items = new List<ItemData>();
            Department.GetAllDepartments().ForEach(p => { Items.Add(new ItemData(p)); });
        }

        private bool _haserror;

        private bool _isselected = true;

        public string GroupName { get { return Department.DepartmentName; } }

        public List<ItemData> Items { get; set; }
        public Department Department { get; private set; }
        /// <summary>
        /// Unlike HasError, IsOverCount raises no change notification.
        /// </summary>
        public bool IsOverCount { get; set; }

        public bool IsSelected
        {
            get
            {
                return _isselected;
            }
            set
            {
                if (value != _isselected)
                {
                    _isselected = value;
                    RaisePropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// HasError notifies on every set, even when the value is unchanged, whereas IsSelected
        /// notifies only on a change.
        /// </summary>
        public bool HasError
        {
            get
            {
                return _haserror;
            }
            set
            {
                _haserror = value;
                RaisePropertyChanged("HasError");
            }
        }
    }
}
