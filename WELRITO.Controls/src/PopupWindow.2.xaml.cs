/*
 * Window that shows one UserControl at a time. SetCommonContent removes the previous content, adds
 * the new control and uses its Name as the window title.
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
            ParentWindow.Children.Clear();            
            this.Title = uc.Name;
            ParentWindow.Children.Add(uc);
        }
    }
}
