/*
 * Dialog that hosts a single UserControl. SetCommonContent replaces whatever ParentWindow holds
 * with the given control and uses the control's Name as the window title.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRITO.Controls
{
    /// <summary>
    /// PopupWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PopupWindow : BaseDialogWindow
    {
        public PopupWindow()
        {
            InitializeComponent();
        }
       
        public void SetCommonContent(UserControl uc)
        {
            this.ParentWindow.Children.Clear();
            this.Title = uc.Name;
            this.ParentWindow.Children.Add(uc);
        }
    }
}
