/*
 * Holds the top-level nodes of a selection tree and records the item behind the node last
 * selected. Unless IsSelectedMuty is true, selecting a node clears IsSelected on every other node
 * in Childs.
 */
using System.Collections.ObjectModel;
using System.Linq;
using WELRITO.DataIntegrityService;
using WELRITO.FileDataPretreatmentService.PretreatmenterViewModel;

namespace WELRITO.DataViewService.Models.TreeNodeModels
{
    public class TreeData : NotifyObject
    {
       public bool  IsSelectedMuty = false;
        public TreeData()
        {
            _childs = new ObservableCollection<TreeNodeBase>();
        }

        #region Public fields 
        private ObservableCollection<TreeNodeBase> _childs;
        public ObservableCollection<TreeNodeBase> Childs
        {
            get { return _childs; }
            set { _childs = value; RaisePropertyChanged("Childs"); }
        }
        #endregion
        #region public methods
        

        public void OnSelected(TreeNodeBase node)
        {
 
            if (!IsSelectedMuty)
            {
                // Works on a copy so removing the selected node does not change Childs. Only nodes
                // directly in Childs are deselected.
                var list = Childs.ToList();
                list.Remove(node);
                list.ForEach(x => x.IsSelected = false);
            }
            // SelectedItem is updated even when the node is not one of Childs.
            SelectedItem = node.TreeData;
          
        }

        public ExportItem SelectedItem { get; set; }

        #endregion
    }
}
