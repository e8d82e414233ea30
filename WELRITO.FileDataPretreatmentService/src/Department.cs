/*
 * Models a department tree for selection in a view. Each node knows its parent and children, and
 * setting IsSelected spreads the change up and down the tree while raising change notifications.
 * GetOrCreatDepartment builds the tree from name paths, creating missing nodes on the way down.
 * The counting and flattening methods then read the tree back, taking selection into account where
 * asked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;


namespace WELRITO.FileDataPretreatmentService
{
    public class Department : ViewModelBase
    {
        /// <summary>
        /// Nodes start selected, so a freshly built tree counts as fully selected.
        /// </summary>
        private bool _isselected = true;

        /// <summary>
        /// 只设置自己被选中，子部门不被设置为选中
        /// </summary>
        public bool OnlySelf { get; set; }

        /// <summary>
        /// Selecting a node first marks its parent selected with OnlySelf set, so the parent does
        /// not reselect its other children. It then cascades to this node's children unless
        /// OnlySelf is set. Selecting a child that was unselected also sets this node's OnlySelf
        /// through the child's parent step. Deselecting clears OnlySelf, deselects the parent once
        /// none of its children stays selected, and then deselects every child. An unchanged value
        /// does nothing, which ends the recursion.
        /// </summary>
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
                    if (_isselected)
                    {
                        if (FatherDepartment != null)
                        {
                            FatherDepartment.OnlySelf = true;
                            FatherDepartment.IsSelected = true;
                        }
                        if (OnlySelf)
                        {
                            return;
                        }
                        if (Children != null)
                        {
                            foreach (var child in Children)
                            {
                                child.IsSelected = true;
                            }
                        }
                    }
                    else
                    {
                        OnlySelf = false;
                        if (FatherDepartment != null)
                        {
                            if (!FatherDepartment.Children.Any(mn => mn.IsSelected))
                            {
                                FatherDepartment.IsSelected = false;
                            }
                        }
                        if (Children != null)
                        {
                            foreach (var child in Children)
                            {
                                child.IsSelected = false;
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
        /// 通过路径来获取或生成部门数据
        /// </summary>
        public Department GetOrCreatDepartment(IList<string> departmentNames)
        {
            // A null or empty path returns null and leaves the tree unchanged.
            if (departmentNames == null || !departmentNames.Any())
            {
                return null;
            }

            // The first name always becomes this node's name, even if the node already had another
            // one.
            var depName = departmentNames.FirstOrDefault();
            if ((this.DepartmentName == null) || !this.DepartmentName.Equals(depName))
            {
                this.DepartmentName = depName;
            }

            if (departmentNames.Count() <= 1)
            {
                return this;
            }

            // The second name picks the child to descend into; a new child gets its parent link
            // here and its name in the recursive call. For example, the path A, B, C names this
            // node A, reuses or adds child B, then does the same for C under B, and returns C.
            var childDepartmentName = departmentNames[1];
            Department childDepartment = null;
            if (this.Children == null)
            {
                this.Children = new List<Department>();
            }
            else
            {
                childDepartment = this.Children.FirstOrDefault(p => p.DepartmentName == childDepartmentName);
            }

            if (childDepartment == null)
            {
                childDepartment = new Department();
                childDepartment.FatherDepartment = this;
                this.Children.Add(childDepartment);
            }

            return childDepartment.GetOrCreatDepartment(departmentNames.Skip(1).ToList());
        }

        /// <summary>
        /// 获取已被选中部门数据
        /// </summary>
        /// <param name="alldep">为true时统计所有部门，不论是否选中</param>
        public int GetAllDepartmentCount(bool alldep = false)
        {
            // Counts the selected nodes in this subtree, or every node when alldep is true. For
            // example, a selected root with two children, one of them selected, gives 2, or 3 with
            // alldep.
            var count = IsSelected ? 1 : 0;
            if (alldep)
            {
                count = 1;
            }
            if (Children != null && Children.Any())
            {
                Children.ForEach(p => { count += p.GetAllDepartmentCount(alldep); });
            }
            return count;
        }

        /// <summary>
        /// 获取最高层数据数
        /// </summary>
        public int GetTopDepartmentCount()
        {
            // With no child list this returns 0, and with two or more children it returns their
            // count. With exactly one child, or an empty list, it returns the number of
            // grandchildren instead. For example, one child holding four departments gives 4.
            if (Children == null)
            {
                return 0;
            }
            if (Children.Count > 1)
            {
                return Children.Count;
            }

            {
                int count = 0;
                Children.ForEach(p => { count += p.Children != null ? p.Children.Count : 0; });
                return count;
            }
        }

        /// <summary>
        /// 获取所有节点数据
        /// </summary>
        public List<Department> GetAllDepartments()
        {
            // Flattens the subtree in pre-order. Nodes with a null or empty name are left out, but
            // their descendants are still collected.
            List<Department> departments = new List<Department>();
            if (!string.IsNullOrEmpty(DepartmentName))
            {
                departments.Add(this);
            }
            if (Children == null || !Children.Any())
            {
                return departments;
            }
            foreach (var department in Children)
            {
                department.GetAllDepartments().ForEach(p =>
                {
                    departments.Add(p);
                });
            }
            return departments;
        }
    }
}
