/*
 * Wraps one department as a selectable list item whose display name is built from its ancestor
 * chain. The item's selection is its own and does not change the department's.
 */
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;


namespace WELRITO.FileDataPretreatmentService
{
    public class ItemData : ViewModelBase
    {
        private bool _isselected = true;

        public ItemData(Department department)
        {
            Department = department;
        }

        public string ItemName { get { return GetDepartmentLevelName(); } }

        public Department Department { get; set; }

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
        /// Collects ancestors up to the first one with a null name, orders them from the top, and
        /// drops leading ancestors that have fewer than two children. For example, if root R holds
        /// only X and X holds Y and Z, Y's name is X\Y. If no ancestor has two children, FindIndex
        /// gives -1, Skip(-1) skips nothing, and the full chain is used.
        /// </summary>
        public string GetDepartmentLevelName()
        {
            var depname = Department.DepartmentName;
            if (Department.FatherDepartment == null)
            {
                return depname;
            }
            var branchList = new List<Department>();
            for (var tempDep = Department.FatherDepartment; tempDep != null && tempDep.DepartmentName != null; tempDep = tempDep.FatherDepartment)
            {
                branchList.Add(tempDep);
            }
            branchList.Reverse();
            //从第一个有2个及以上子部门的节点开始；没有这样的节点则从最顶层开始
            branchList = branchList.Skip(branchList.FindIndex(p => p.Children.Count >= 2)).ToList();
            string tempStr = string.Empty;
            branchList.ForEach(p => { tempStr += p.DepartmentName + "\\"; });

            return tempStr + depname;
        }
    }
}
