/*
 * Shows a modal popup that asks how many table rows to add. It talks to its view model only
 * through Messenger tokens: 4097 carries the maximum count out, 4098 closes without saving, and
 * 4099 delivers the chosen count. ShowDialog blocks on the PopupWindow, then returns the static
 * result with the count.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using DotNet.Language;
using WELRITO.Controls;
using GalaSoft.MvvmLight.Messaging;

namespace WELRITO.ParamControls
{
    public partial class TableParamRowsBatchAddingCountSettingView : UserControl , IDisposable
	{
        public TableParamRowsBatchAddingCountSettingView()
		{
			this.InitializeComponent();
			this.MessageRegister();
		    this.Unloaded +=TableParamRowsBatchAddingCountSettingView_Unloaded;
		}

		void TableParamRowsBatchAddingCountSettingView_Unloaded(object sender, RoutedEventArgs e)
		{
		    Dispose();
		}

        private PopupWindow _owner;
        private int result;
        /// <summary>
        /// Static, so every instance shares it; ShowDialog resets it to false on each call, and
        /// only Save sets it to true.
        /// </summary>
        private static bool? _dialogResult = false;
        public static bool? ShowDialog(int maxAvailableCount, out int rowCount)
		{
            _dialogResult = false;
            var view = new TableParamRowsBatchAddingCountSettingView();
            view.InternalInitialize(maxAvailableCount);
            PopupWindow window = null;
		    window =new PopupWindow()
		               {
		                WindowStartupLocation = WindowStartupLocation.CenterScreen,
		               };
            window.SetCommonContent(view);
            window.TitleName = LanguagePackage.FindKey("BatchAddRow");
            view._owner = window;
            window.ShowDialog();
            rowCount = view.result;
            return _dialogResult;
        }

	    private void InternalInitialize(int maxAvailableCount)
	    {
            // Messenger delivers only to recipients already registered for token 4097, so the view
            // model must have subscribed before this send.
            Messenger.Default.Send(maxAvailableCount, 4097);
	    }

        private void MessageRegister()
        {
            Messenger.Default.Register<bool>(this, 4098, this.Close);
            Messenger.Default.Register<int>(this, 4099, this.Save);
        }

        private void Close(bool isSave)
        {
            Dispose();
            if (_owner != null)
            {
                _owner.Close();                
            }
        }

        /// <summary>
        /// Setting _dialogResult after Close still counts, because the modal ShowDialog returns
        /// only after this handler finishes.
        /// </summary>
        private void Save(int rowsCount)
        {
            this.result = rowsCount;
            Close(true);
            _dialogResult = true;
        }

        /// <summary>
        /// Runs from Close and again from Unloaded. Repeating it is harmless because cleanup
        /// returns early once the view model is unregistered, and exceptions are swallowed.
        /// </summary>
        public void Dispose()
        {
            try
            {
                Messenger.Default.Unregister<bool>(this, 4098, this.Close);
                Messenger.Default.Unregister<int>(this, 4099, this.Save);

                ParamControlViewModelLocator.CleanupTableParamRowsBatchAddingCountSettingViewModel();
            }
            catch(Exception)
            {}
        }
    }
}
