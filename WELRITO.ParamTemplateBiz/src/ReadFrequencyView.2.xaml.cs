/*
 * Shows this view in a modal PopupWindow sized to the screen and reacts to Messenger messages for
 * closing, message boxes and a loading overlay. The constructor builds the popup and registers the
 * handlers. Show then makes the view the popup's content and blocks in ShowDialog. Close runs
 * Dispose, which unregisters the handlers and cleans up the view model through the locator, and
 * then closes the popup.
 */
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using WELRITO.Controls;
using WELRITO.Framework.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using DotNet.Language;
namespace WELRITO.ParamTemplateBiz
{
    public partial class ReadFrequencyView : UserControl, IDisposable
	{
		private PopupWindow _currentPopupWindow = null;

        public ReadFrequencyView()
		{
			InitializeComponent();
			this.SizeChanged += new SizeChangedEventHandler(ReadFrequencyView_SizeChanged);
			this.Init();
			this.MessageRegister();
		}

		private void ReadFrequencyView_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// Scales by ResolutionHelper height over screen height: with a ResolutionHelper height
			// of 800 and a 1080 screen, a view 1080 high gives a container 800 high.
			viewContainer.Height = e.NewSize.Height * ResolutionHelper.GetInstance.Height / SystemParameters.PrimaryScreenHeight;
			viewContainer.Width = e.NewSize.Width * ResolutionHelper.GetInstance.Width / SystemParameters.PrimaryScreenWidth;
		}

		private void Init()
		{
			this._currentPopupWindow = new PopupWindow();
			// This is the inverse of the ratio in the SizeChanged handler: with a ResolutionHelper
			// height of 1080 on a 1080 screen the popup is 800 high, so a view that fills the
			// popup gets a container of about 800 by 1280.
			this._currentPopupWindow.Height = SystemParameters.PrimaryScreenHeight / ResolutionHelper.GetInstance.Height * 800.0;
			this._currentPopupWindow.Width = SystemParameters.PrimaryScreenWidth / ResolutionHelper.GetInstance.Width * 1280.0;
			this._currentPopupWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
		}

		public void Show()
		{
			this._currentPopupWindow.SetCommonContent(this);
			this._currentPopupWindow.TitleName = LanguagePackage.FindKey("StandAlongFrequency");
			// ShowDialog blocks until Close closes the popup.
			this._currentPopupWindow.ShowDialog();
		}

		private void MessageRegister()
		{
			// Each handler is tied to this recipient and a token, so DoUnloaded must pass the same
			// type, token and action to remove it.
			Messenger.Default.Register<ReadFrequencyStep>(this, TemplateMessageId.ClosedReadFreQuencyWindow, new Action<ReadFrequencyStep>(this.Close));
			Messenger.Default.Register<CMessage>(this, TemplateMessageId.CMessage, new Action<CMessage>(this.ShowMessage));
			Messenger.Default.Register<Tuple<bool, string>>(this, TemplateMessageId.ReadFrequencyShowLoadingWindow, new Action<Tuple<bool, string>>(this.ShowSaveLoading));
		}

		private void ShowMessage(CMessage e)
		{
			CMessageBox.Show(e.Message, e.Caption, e.CMessageBoxButton, e.CMessageBoxImage);
		}

		private void ShowSaveLoading(Tuple<bool, string> loadTips)
		{
			// Messages may come from a worker thread, so the change runs directly on the UI thread
			// or is queued to it.
			DispatcherHelper.CheckBeginInvokeOnUI(delegate
			{
                if (loadTips.Item1)
                {
                    loading.IsBusy =true;
                    loading.Visibility = Visibility.Visible;
                    loading.Text = loadTips.Item2;
                }
                else
                {
                    loading.IsBusy = false;
                    loading.Visibility = Visibility.Collapsed;
                }
				
			});
		}

		public void Close(ReadFrequencyStep e = ReadFrequencyStep.End)
		{
			// The messages are released and the view model cleaned up before the window closes, so
			// nothing more reaches this view while it goes away.
			this.Dispose();
			this._currentPopupWindow.Close();
		}

		/// <summary>
		/// The owning ManagementView's unload (and Dispose): the messages are let go, as the other
		/// copy of this view (ReadFrequencyView.xaml.cs) does.
		/// </summary>
		public void DoUnloaded()
		{
			Messenger.Default.Unregister<ReadFrequencyStep>(this, TemplateMessageId.ClosedReadFreQuencyWindow, new Action<ReadFrequencyStep>(this.Close));
			Messenger.Default.Unregister<CMessage>(this, TemplateMessageId.CMessage, new Action<CMessage>(this.ShowMessage));
			Messenger.Default.Unregister<Tuple<bool, string>>(this, TemplateMessageId.ReadFrequencyShowLoadingWindow, new Action<Tuple<bool, string>>(this.ShowSaveLoading));
		}

		public void Dispose()
		{
			DoUnloaded();
			TemplateViewModelLocator.CleanupReadFrequencyViewModel();
		}
	}
}
