/*
 * Acts as a bindable tree node for UI pages, holding a display name, a three-state check value, an
 * expand flag, an icon, its child nodes, a back-reference to its parent, and an attached page
 * record and row item. Every setter stores the value and then raises a property-changed
 * notification with the property's name, so bound views refresh. No setter compares old and new
 * values, so assigning the same value still notifies. ParentNode and Nodes are set independently,
 * and neither setter updates the other side of the link.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using WELRITO.Data.BusinessData;

namespace WELRITO.ParamControls
{
    public class UIPageNodeEntity : ViewModelBase
    {
        #region Public Property

        public RowItemParam NodeRowItem
        {
            get { return _nodeRowItem; }
            set
            {
                _nodeRowItem = value;
                // The string passed must match the property name exactly, or bindings to
                // NodeRowItem will not refresh.
                base.RaisePropertyChanged("NodeRowItem");
            }
        }

        public UIPageNodeEntity ParentNode
        {
            get { return _parentNode; }
            set
            {
                _parentNode = value;
                // Only the stored reference changes here; the new parent's Nodes list is not
                // touched, so callers must add the child there themselves.
                base.RaisePropertyChanged("ParentNode");
            }
        }

        /// <summary>
        /// 节点名称
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                base.RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// 判断是否选择节点
        /// </summary>
        public bool? Checked
        {
            get { return _checked; }
            set
            {
                // Because the value is nullable, null is a third state beside true and false and
                // is stored unchanged.
                _checked = value;
                base.RaisePropertyChanged("Checked");
            }
        }

        /// <summary>
        /// 是否展开
        /// </summary>
        public bool IsExpand
        {
            get { return _isExpand; }
            set
            {
                _isExpand = value;
                base.RaisePropertyChanged("IsExpand");
            }
        }

        /// <summary>
        /// 图标
        /// </summary>
        public string Icon
        {
            get { return _icon; }
            set
            {
                _icon = value;
                base.RaisePropertyChanged("Icon");
            }
        }

        /// <summary>
        /// 节点列表
        /// </summary>
        public IList<UIPageNodeEntity> Nodes
        {
            get { return _nodes; }
            set
            {
                // Only replacing the whole list raises a notification here; adding or removing
                // items inside it notifies views only if the assigned list itself reports
                // collection changes.
                _nodes = value;
                base.RaisePropertyChanged("Nodes");
            }
        }

        public DBService.DBData.DbUiPage Tag
        {
            get { return _tag; }
            set
            {
                _tag = value;
                base.RaisePropertyChanged("Tag");
            }
        }

        public string Path
        {
            get { return _path; }
            set
            {
                _path = value;
                base.RaisePropertyChanged("Path");
            }
        }

        #endregion

        #region Filed

        private string _name;
        private bool? _checked;
        /// <summary>
        /// Nodes start collapsed, which is the same value the bool default would give.
        /// </summary>
        private bool _isExpand = false;
        private string _icon;

        private IList<UIPageNodeEntity> _nodes;
        private DBService.DBData.DbUiPage _tag;
        private string _path;

        private RowItemParam _nodeRowItem;
        /// <summary>
        /// Nothing in this class assigns the parent, so a root node or an unlinked node keeps null
        /// here.
        /// </summary>
        private UIPageNodeEntity _parentNode;
        #endregion


        #region Construst

        public UIPageNodeEntity()
        {
            Name = string.Empty;
            Icon = string.Empty;
            Checked = false;
            // Nodes is never null on a fresh node, but the default is a plain List, which reports
            // no collection changes to bound views.
            Nodes = new List<UIPageNodeEntity>();
        }

        #endregion
    }
}
