/*
 * Lists items in a window and, when one is selected, asks the user to confirm with a yes/no box
 * showing ItemClickTip. Confirming closes the window, and declining clears the selection so the
 * same item can be picked again.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DotNet.Language;

using WELRITO.ParamControls;
using WELRITO.Framework.Helpers;
using WELRITO.Controls;

namespace WELRITO.ParamTemplateBiz
{
    public partial class InformationListView : GFramework.BlankWindow.BlankWindow, IDisposable
    {
        public string ItemClickTip { get; set; }

        public InformationListView()
        {
            InitializeComponent();

            // Scales the 415 by the ratio of screen size to ResolutionHelper size; e.g. a
            // 2160-pixel-high screen with a helper height of 1080 gives 2160 / 1080 * 415 = 830.
            this.Height = SystemParameters.PrimaryScreenHeight / ResolutionHelper.GetInstance.Height * 415;
            this.Width = SystemParameters.PrimaryScreenWidth / ResolutionHelper.GetInstance.Width * 500;

            this.infoGrid.Height = 415;
            this.infoGrid.Width = 500;

            this.infoList.SelectionChanged += ListBox_SelectionChanged;
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Setting SelectedIndex to -1 below raises this event again, so the -1 case returns
            // early.
            if (this.infoList.SelectedIndex == -1)
                return;

            //找出当前激活的修改项确认的对话框，将它设为对话框的所有者，总有一个激活着
            InformationListView activeWindow = Application.Current.Windows.OfType<InformationListView>().LastOrDefault();
            var msgResult = CMessageBox.Show(this.ItemClickTip, LanguagePackage.FindKey("PromptMessage"), CMessageBoxButton.YesNo, CMessageBoxImage.Warning, false, false, activeWindow);

            if (msgResult == CMessageBoxResult.OK)
                this.Close();
            else
                this.infoList.SelectedIndex = -1;
        }

        public void Dispose()
        {
            this.infoList.SelectionChanged -= ListBox_SelectionChanged;
        }
    }
}
