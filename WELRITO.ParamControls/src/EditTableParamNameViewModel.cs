/*
 * View model for a dialog that renames a table parameter, with its text bound to TableName and its
 * outcome broadcast through the MVVM Light messenger under one token. Save copies TableName into
 * the current store control's Title and into the Seqo of the ParamStore kept in that control's
 * Tag, then sends true. Cancel sends false and changes nothing. Cleanup removes the registration
 * the constructor made.
 */
using System.Windows;
using System.Windows.Controls;
using WELRITO.Controls;
using WELRITO.Data.BusinessData;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace WELRITO.ParamControls
{
    public class EditTableParamNameViewModel:ViewModelBase
    {
        /// <summary>
        /// 保存表名
        /// </summary>
        public RelayCommand SaveCommand { get; private set; }
        /// <summary>
        /// 取消修改
        /// </summary>
        public RelayCommand CancelCommand { get; private set; }

        private ParamStoreCtl _CurrentParamStore = null;
        public EditTableParamNameViewModel()
        {
            SaveCommand = new RelayCommand(OnSaveCommand);
            CancelCommand = new RelayCommand(OnCancelCommandCommand);
            MessageRegister();  
        }

        private string _tableName=string.Empty;
        public string TableName
        {
            get { return _tableName; }
            set
            {
                _tableName = value;
                RaisePropertyChanged(() => TableName);
            }
        }

        private void MessageRegister()
        {
            Messenger.Default.Register<TableParam>(this, MessageToken.EditTableParamNameResult, MessengerEditTableParamCompleted);
        }

        private void MessengerEditTableParamCompleted(TableParam e)
        {
            
        }

        private void OnSaveCommand()
        {
            var paramStore = _CurrentParamStore.Tag as ParamStore;
            // Title and Seqo get the same text, so the displayed title and the stored value stay
            // equal after saving.
            _CurrentParamStore.Title = TableName;
            paramStore.Seqo = TableName;
            Messenger.Default.Send(true, MessageToken.EditTableParamNameResult);
        }

        private void OnCancelCommandCommand()
        {
            Messenger.Default.Send(false, MessageToken.EditTableParamNameResult);
        }
        public override void Cleanup()
        {
            // Unregister with the same type, token and handler as the registration so this
            // instance stops receiving the result messages.
            Messenger.Default.Unregister<TableParam>(this, MessageToken.EditTableParamNameResult, MessengerEditTableParamCompleted);
            base.Cleanup();
        }
    }
}
