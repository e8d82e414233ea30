/*
 * Models a department tree whose selection state spreads up and down, the list items built from
 * it, and the payloads for over-count messages. GetOrCreatDepartment grows the tree from ordered
 * name paths. IsSelected then pushes each change to parents and children, and the counting and
 * flattening methods read that shared state. ItemGroup flattens one department's subtree into
 * ItemData entries. Each ItemData shows its department as a backslash-joined path that starts at
 * the first branching ancestor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.FileDataPretreatmentService
{
    /// <summary>
    /// 总数溢出
    /// link Pretreatment.PretreatmenterViewModel.MessageInfo.TotalCntIsOver
    /// </summary>
    public class TotalCntIsOverMessageInfo
    {
        public List<Department> DepartmentList { get; set; }

        public int TotalCnt { get; set; }
    }
    /// <summary>
    /// Top个数溢出
    /// link Pretreatment.PretreatmenterViewModel.MessageInfo.TopIsOver
    /// </summary>
    public class TopCntIsOverMessageInfo
    {
        public List<ItemGroup> ItemGroupList { get; set; }

        public int TopCnt { get; set; }

        public int ItemCnt { get; set; }

        public string ErrorTip { get; set; }
    }

    public class Department : GalaSoft.MvvmLight.ViewModelBase
    {

        public bool OnlySelf { get; set; }

        /// <summary>
        /// New departments start selected, so a freshly built tree counts every node as selected.
        /// </summary>
        private bool _isselected = true;
        public bool IsSelected
        {
            get
            {
                return _isselected;

            }
            set
            {
                // The equality guard ends the recursion: a parent or child already in the target
                // state is left alone, so propagation up and down stops.
                if (value != _isselected)
                {
                    _isselected = value;
                    RaisePropertyChanged("IsSelected");
                    if (_isselected)
                    {
                        // Selecting a node forces its parent on with OnlySelf set, so the parent's
                        // setter does not cascade into its other children; e.g. selecting one
                        // child of an unselected parent P selects P but leaves P's other children
                        // as they were.
                        if (FatherDepartment != null)
                        {
                            FatherDepartment.OnlySelf = true;
                            FatherDepartment.IsSelected = true;
                        }
                        // OnlySelf marks a node that is selected only because a descendant was;
                        // such a node does not select its own children.
                        if (OnlySelf)
                            return;
                        if (Children != null)
                        {
                            foreach (var d in Children)
                            {
                                d.IsSelected = true;
                            }
                        }
                    }
                    else
                    {
                        // Deselecting clears OnlySelf, turns the parent off once none of its
                        // children is still selected, and then deselects the whole subtree.
                        OnlySelf = false;
                        if (FatherDepartment != null)
                        {

                            if (!FatherDepartment.Children.Any(mn => mn.IsSelected))
                            {
                                FatherDepartment.IsSelected = false;
                            }
                        }

                        // When a deselected child runs its own parent check, this node is already
                        // off, so the guard turns that call into a no-op.
                        if (Children != null)
                        {
                            foreach (var d in Children)
                            {
                                d.IsSelected = false;
                            }
                        }


                    }
                }
            }
        }

        public string DepartmentName { get; set; }

        public List<Department> Children { get; set; }

        public Department FatherDepartment { get; set; }

        /// <summary>
        /// departmentNames 有序字典。 
        /// </summary>
        /// <param name="departmentNames"></param>
        /// <returns></returns>
        public Department GetOrCreatDepartment(IList<string> departmentNames)
        {

            // The names form a root-to-leaf path whose first entry names this node itself; null or
            // empty input returns null.
            if (departmentNames == null || !departmentNames.Any())
            {
                return null;
            }
            string targetDepartmentName = departmentNames.FirstOrDefault();
            // The first name always overwrites this node's name, which is how a child created
            // below gets its name on the recursive call.
            if (DepartmentName == null || !DepartmentName.Equals(targetDepartmentName))
                DepartmentName = targetDepartmentName;
            if (departmentNames.Count() <= 1)
                return this;
            string childDepartmentName = departmentNames[1];

            Department targetDepartment = null;
            // Children are matched by name, so a repeated path reuses existing nodes rather than
            // adding duplicates; e.g. on the root with ["A","B","C"] the root is named A, child B
            // is found or created, and the call recurses with ["B","C"], returning the C node.
            if (Children == null)
                Children = new List<Department>();
            else
                targetDepartment = Children.FirstOrDefault(p => p.DepartmentName == childDepartmentName);
            if (targetDepartment == null)
            {
                targetDepartment = new Department();
                targetDepartment.FatherDepartment = this;
                Children.Add(targetDepartment);
            }
            return targetDepartment.GetOrCreatDepartment(departmentNames.Skip(1).ToList());
        }

        public int GetAllDepartmentCount(bool alldep = false)
        {
            // Counts the selected nodes in this subtree, this node included, or every node when
            // alldep is true; a selected child under an unselected parent is still counted, e.g.
            // an unselected root with two children, one selected, gives 1.
            int count = IsSelected ? 1 : 0;
            if (alldep)
            {
                count = 1;
            }

            if (Children != null && Children.Any())
            {
                Children.ForEach(p =>
                {
                    count += p.GetAllDepartmentCount(alldep);
                });
            }
            return count;
        }

        public int GetTopDepartmentCount()
        {
            // With one child, that child is treated as a wrapper and its children are counted
            // instead; a missing Children list counts as none.
            if (Children == null)
                return 0;
            if (Children.Count > 1)
                return Children.Count;
            else
            {
                int count = 0;
                Children.ForEach(p =>
                {
                    count += p.Children != null ? p.Children.Count : 0;
                });
                return count;
            }
        }

        public List<Department> GetAllDepartments()
        {
            List<Department> departments = new List<Department>();
            // Pre-order flattening; a node without a name is left out, but its descendants are
            // still visited.
            if (!string.IsNullOrEmpty(DepartmentName)) departments.Add(this);
            if (Children == null || !Children.Any())
                return departments;
            foreach (var d in Children)
            {
                d.GetAllDepartments().ForEach(p => departments.Add(p));
            }
            return departments;
        }


    }
    public class ItemGroup : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// Builds one ItemData per named department in the subtree, in pre-order, starting with the
        /// department itself when it has a name.
        /// </summary>
        public ItemGroup(Department department)
        {
            Department = department;
            Items = new List<ItemData>();
            Department.GetAllDepartments().ForEach(p =>
            {
                Items.Add(new ItemData(p));
            });
        }


        /// <summary>
        /// DepartmentName
        /// </summary>
        public string GroupName
        {
            get
            {
                return Department.DepartmentName;
            }
        }

        /// <summary>
        /// Department 下所有的 子Department Name
        /// </summary>
        public List<ItemData> Items { get; set; }

        /// <summary>
        /// 所属 Department
        /// </summary>
        public Department Department { get; private set; }

        /// <summary>
        /// Unlike IsSelected and HasError, this flag raises no change notification.
        /// </summary>
        public bool IsOverCount { get; set; }


        private bool _haserror;

        private bool _isselected = true;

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


        public bool HasError
        {
            get
            {
                return _haserror;
            }
            // Raises a change notification on every set, even when the value is unchanged.
            set
            {
                _haserror = value;
                RaisePropertyChanged("HasError");
            }
        }
    }

    public class ItemData : GalaSoft.MvvmLight.ViewModelBase
    {

        public ItemData(Department department)
        {
            Department = department;
        }


        /// <summary>
        /// 显示的内容
        /// </summary>
        public string ItemName
        {
            get
            {
                return GetDepartmentLevelName();
            }
        }

        /// <summary>
        /// 指向的Department
        /// </summary>
        public Department Department { get; set; }

        private bool _isselected = true;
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
        /// 获取包括Department 的上级 Department 路径
        /// </summary>
        /// <returns></returns>
        public string GetDepartmentLevelName()
        {
            var result = Department.DepartmentName;
            // A department without a parent shows just its own name.
            if (Department.FatherDepartment == null) return result;


            List<Department> DepartmentList = new List<Department>();


            var FatherDepartment = Department.FatherDepartment;
            // Walks up until the root or the first unnamed ancestor, so ancestors above an unnamed
            // node are left out of the path.
            while (FatherDepartment != null && FatherDepartment.DepartmentName != null)
            {
                DepartmentList.Add(FatherDepartment);
                FatherDepartment = FatherDepartment.FatherDepartment;
            }
            DepartmentList.Reverse();
            // After reversing to root-first order, ancestors before the first one with two or more
            // children are dropped; if none branches, FindIndex gives -1 and Skip(-1) keeps them
            // all. E.g. R with one child A, and A with children B and C: B shows "A\B"; in a plain
            // chain R, A, B, B shows "R\A\B".
            DepartmentList = DepartmentList.Skip(DepartmentList.FindIndex(p =>
            {
                return p.Children.Count >= 2;
            })).ToList();
            string tempStr = string.Empty;
            DepartmentList.ForEach(p =>
            {
                tempStr += p.DepartmentName + "\\";
            });
            return tempStr + result;
        }


    }
}
