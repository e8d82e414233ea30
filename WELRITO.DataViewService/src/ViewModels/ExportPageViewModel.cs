/*
 * View model for picking an export item from a tree. The constructor registers two Messenger
 * topics. An InitExportViewModel message carrying a template builds the tree from the configured
 * export items that support the template's product type, then creates the selection command. An
 * ExportInfo message puts the selected item into the ViewInfo on save and then broadcasts
 * CloseWindow. Dispose unregisters both topics.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using WELRITO.Data.BusinessData;
using WELRITO.DataIntegrityService;
using WELRITO.DataViewService.Helpers;
using WELRITO.DataViewService.Models.Message;
using WELRITO.DataViewService.Models.TreeNodeModels;
using Sharp.Common;
namespace WELRITO.DataViewService.ViewModels
{
    public class ExportPageViewModel : ViewModelBase, IDisposable
    {
        private TemplateBase templateBase;
        private TreeData _treeData;
        public ExportPageViewModel()
        {
            RegistMessages();
        }
        void InitCommand()
        {
            // The command stays null until Init runs. It is bound to the TreeData instance that
            // exists at this moment, so replacing TreeData afterwards leaves the command acting on
            // the old tree.
            SelectItemChangedCommand = new RelayCommand<Models.TreeNodeBase>(TreeData.OnSelected);
            // Needed because the command is created after construction; bindings read earlier
            // would otherwise keep null.
            RaisePropertyChanged("SelectItemChangedCommand");
        }

        public Models.TreeNodeModels.TreeData TreeData
        {
            get
            {
                // The getter never returns null. A null backing field, including one set through
                // the setter, is replaced by a new empty tree.
                if (_treeData == null)
                {
                    _treeData = new Models.TreeNodeModels.TreeData();
                }
                return _treeData;
            }
            set { _treeData = value; RaisePropertyChanged("TreeData"); }
        }

        public ICommand SelectItemChangedCommand { get; set; }
        /// <summary>
        /// 保存或取消操作
        /// </summary>
        /// <param name="viewInfo"></param>
        private void SaveCancel(ViewInfo viewInfo)
        {

            if (viewInfo.IsSave)
            {
                // On cancel, Result is left untouched. On save, it is null if nothing was
                // selected.
                viewInfo.Result = TreeData.SelectedItem;
            }
            // CloseWindow is sent on both save and cancel, carrying the IsSave flag.
            Messenger.Instance.Send(viewInfo.IsSave, MessageTopic.CloseWindow);

        }

        void Init(TemplateBase template)
        {
            templateBase = template;

            DataIntegrityConfig config = DataIntegrityConfigHelper.Instance.Config;
            // Keeps only export items whose SupportProducts list contains the template's Type.
            var lists = config.ExportItems.Where(x => x.SupportProducts.Contains(templateBase.Type));
            TreeData.Childs = ConvertHelper.Instance.ConvertListItemsToTreeNodes(lists);
            // Assigning Childs already raises Childs on the tree. This also tells bindings on
            // TreeData itself to refresh.
            RaisePropertyChanged("TreeData");
            InitCommand();
        }


        private void RegistMessages()
        {
            Messenger.Instance.Register<TemplateBase>(this, MessageTopic.InitExportViewModel, Init);
            Messenger.Instance.Register<ViewInfo>(this, MessageTopic.ExportInfo, SaveCancel);
        }


        public void Dispose()
        {
            Messenger.Instance.Unregister<TemplateBase>(this, MessageTopic.InitExportViewModel);
            Messenger.Instance.Unregister<ViewInfo>(this, MessageTopic.ExportInfo);
        }

    }
}
