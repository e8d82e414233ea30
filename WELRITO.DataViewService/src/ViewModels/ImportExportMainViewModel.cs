/*
 * Hosts either an import page or an export page and tracks a busy state, driven by ViewInfo
 * messages received on the ShowContent topic. A page message picks the page to show and is kept. A
 * wait message sets or clears IsBusy. Once the page has loaded, ContentLoadedCommand passes the
 * kept message's template or file data on to that page's view model. CloseCommand then sends the
 * kept message back with a save flag. Both commands read the kept message, so a ShowContent
 * message must arrive before either command runs.
 */
using WELRITO.BusinessData;
using WELRITO.DataManager;
using WELRITO.DataViewService.Helpers;
using WELRITO.DataViewService.Models;
using WELRITO.DataViewService.Models.Message;
using WELRITO.DataViewService.Views;
using GalaSoft.MvvmLight.Command;
using Sharp.Common;
using WELRITO.Data.BusinessData;
using System.Windows.Input;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using WELRITO.FileDataPretreatmentService.PretreatmenterViewModel;


namespace WELRITO.DataViewService.ViewModels
{
    public class ImportExportMainViewModel : NotifyObject
    {
        #region Page Path
        /// <summary>
        /// ContentPath takes one of these two names; OpenWait and CloseWait messages leave it
        /// unchanged.
        /// </summary>
        private const string ImportPagePath = "ImportPageView.xaml";
        private const string ExportPagePath = "ExportPageView.xaml";
        #endregion
        #region Properties

        private string _contentPath;
        private ViewInfo _viewInfo;
        private bool _isBusy;

        public ICommand CloseCommand
        {
            set;
            get;
        }

        public ICommand ContentLoadedCommand
        {
            set;
            get;
        }
        #endregion

        #region Constructors
        public ImportExportMainViewModel()
        {
            InitCommands();
            RegistMessages();
        }
        #endregion

        #region Private Methods
        private void RegistMessages()
        {
            // ShowContent runs for each ViewInfo sent on this topic, for as long as this instance
            // is registered.
            InstanceBase<Messenger>.Instance.Register<ViewInfo>(this, MessageTopic.ShowContent, ShowContent);
        }

        public string ContentPath
        {
            set
            {
                _contentPath = value;
                RaisePropertyChanged("ContentPath");
            }
            get
            {
                return _contentPath;
            }
        }

        private void ShowContent(ViewInfo viewinfo)
        {
            // A wait message is stored only while no page message has come, so Close and
            // OnContentLoaded act on the last page message.
            if (_viewInfo == null || viewinfo.ViewType != ViewType.OpenWait && viewinfo.ViewType != ViewType.CloseWait)
            {
                _viewInfo = viewinfo;
            }

            // For example, an ImportView message sets ContentPath to the import page and is kept.
            // A later OpenWait message only sets IsBusy to true and keeps the import page in
            // place.
            switch (viewinfo.ViewType)
            {
                case ViewType.ExportView:
                    ContentPath = ExportPagePath;
                    break;
                case ViewType.ImportView:
                    ContentPath = ImportPagePath;
                    break;
                case ViewType.OpenWait:
                    IsBusy = true;
                    break;
                case ViewType.CloseWait:
                    IsBusy = false;
                    break;
                default:
                    break;
            }
        }

        private void Close(bool isSave)
        {
            // The flag is written onto the kept ViewInfo, which is then sent on the topic that
            // matches its view type.
            _viewInfo.IsSave = isSave;
            switch (_viewInfo.ViewType)
            {
                case ViewType.ExportView:
                    InstanceBase<Messenger>.Instance.Send(_viewInfo, MessageTopic.ExportInfo);
                    break;
                case ViewType.ImportView:
                    InstanceBase<Messenger>.Instance.Send(_viewInfo, MessageTopic.ImportInfo);
                    break;
                // Nothing is sent for any other view type, so the save flag set
                // above reaches no listener.
                default:
                    break;
            }
        }

        private void OnContentLoaded()
        {
            // Every view type other than ExportView takes the import branch. This includes a wait
            // message that was kept because it came first.
            if (_viewInfo.ViewType == ViewType.ExportView)
            {
                InstanceBase<Messenger>.Instance.Send(_viewInfo.Template, MessageTopic.InitExportViewModel);
            }
            else
            {
                InstanceBase<Messenger>.Instance.Send(_viewInfo.FileBusinessData, MessageTopic.InitImportViewModel);
            }
        }

        private void InitCommands()
        {
            // The bool command parameter is passed straight through as the save flag.
            CloseCommand = new RelayCommand<bool>(Close);
            ContentLoadedCommand = new RelayCommand(OnContentLoaded);
        }

        public bool IsBusy
        {
            // PropertyChanged is raised on every set, even when the value does not change.
            set
            {
                _isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
            get 
            { 
                return _isBusy; 
            }
        }
        #endregion
    }
}
