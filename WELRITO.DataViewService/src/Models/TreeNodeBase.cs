/*
 * Holds the bindable state of one export tree node: its display name, the export item it carries,
 * a link to its parent, and whether it is selected or has children. Every setter stores the value
 * and then raises a change notification under the property's own name. It raises one even when the
 * new value equals the old, so a bound view refreshes after each assignment.
 */
using GalaSoft.MvvmLight.Command;
using WELRITO.DataIntegrityService;
using WELRITO.DataManager;
using WELRITO.FileDataPretreatmentService.PretreatmenterViewModel;


namespace WELRITO.DataViewService.Models
{
    /// <summary>
    /// One node of the export tree, bound to the ExportItem it stands for.
    /// </summary>
    public class TreeNodeBase : NotifyObject
    {
        private string _name;
        public string Name
        {
            get { return _name; }
            set { _name = value; RaisePropertyChanged("Name"); }
        }
        /// <summary>
        /// Its ExportItem becomes TreeData.SelectedItem when this node is selected.
        /// </summary>
        private ExportItem _treeData;
        public ExportItem TreeData
        {
            get { return _treeData; }
            set { _treeData = value; RaisePropertyChanged("TreeData"); }
        }
        private TreeNodeBase _parent;
        /// <summary>
        /// The setter only stores the reference, so assigning a parent here adds nothing to that
        /// parent's children and leaves HasChild unchanged.
        /// </summary>
        public TreeNodeBase Parent
        {
            get { return _parent; }
            set { _parent = value; RaisePropertyChanged("Parent"); }
        }
        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; RaisePropertyChanged("IsSelected"); }
        }
        private bool _hasChild;
        public bool HasChild
        {
            get { return _hasChild; }
            set { _hasChild = value; RaisePropertyChanged("HasChild"); }
        }

    }
}
