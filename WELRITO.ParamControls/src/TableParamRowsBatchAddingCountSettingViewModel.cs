/*
 * Holds the row count the user enters, starting at 1, and the upper limit received on Messenger
 * token 4097. Save checks the count against 0 and that limit, then either shows a short message or
 * sends the count on token 4099. Cancel sends false on token 4098, and Cleanup drops the token
 * 4097 subscription.
 */
using System.Linq.Expressions;
using System.Windows.Input;

using DotNet.Language;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using WELRITO.Controls;

namespace WELRITO.ParamControls
{
    public class TableParamRowsBatchAddingCountSettingViewModel : ViewModelBase
    {
        public int AddRowsCount
        {
            get { return _addRowsCount; }
            set
            {
                if (_addRowsCount == value)
                {
                    return;
                }

                _addRowsCount = value;
                RaisePropertyChanged(() => AddRowsCount);
            }
        }

        public int MaxAvailableCount { get; private set; }
        public ICommand CancelCommand { get; private set; }
        public ICommand SaveCommand { get; private set; }

        private int _addRowsCount = 1;

        public TableParamRowsBatchAddingCountSettingViewModel()
        {
            this.CancelCommand = new RelayCommand(this.Cancel);
            this.SaveCommand = new RelayCommand(this.Save);
            this.SubscribeMessages();
        }

        public override void Cleanup()
        {
            base.Cleanup();

            Messenger.Default.Unregister<int>(this, 4097,
                                              this.MessengerBatchAddingCount);
        }

        private void SubscribeMessages()
        {
            Messenger.Default.Register<int>(this, 4097,
                                            this.MessengerBatchAddingCount);
        }

        private void MessengerBatchAddingCount(int maxAvailableCount)
		{
            MaxAvailableCount = maxAvailableCount;
            // MaxAvailableCount is an auto-property, so bindings learn of the new limit only
            // through this call.
            RaisePropertyChanged(() => MaxAvailableCount);
		}

        /// <summary>
        /// Clamps a count into range: with a limit of 5, 8 becomes 5 and -2 becomes 1. A count of 0
        /// passes through unchanged, because only negative counts are raised.
        /// </summary>
        private int InterceptRowsAddingCount(int count)
        {
            if (count > MaxAvailableCount)
            {
                return MaxAvailableCount;
            }

            if (count < 0)
            {
                return 1;
            }

            return count;
        }

        #region 按钮事件

        private void Cancel()
        {
            Messenger.Default.Send(false, 4098);
        }

        private void Save()
        {
            // The limit check comes first. With a limit of 10, a count of 12 shows the
            // OverMaxLength message and sends nothing, while 0 passes both checks and is sent.
            if (AddRowsCount > MaxAvailableCount)
            {
                AutoCloseWindow.ShowDialog(LanguagePackage.FindKey("OverMaxLength"),100,300);
                return;
            }
            if (AddRowsCount <0)
            {
                AutoCloseWindow.ShowDialog(LanguagePackage.FindKey("LessThanMin"),100, 300);
                return;
            }

            Messenger.Default.Send(AddRowsCount, 4099);
        }

        #endregion
    }
}
