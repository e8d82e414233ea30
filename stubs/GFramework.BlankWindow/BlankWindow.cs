// Stand-in for the outside library GFramework.BlankWindow (not in this tree, not served by a
// registry): the window base of InitializeView, MainView, FastProgramView, InformationListView and
// BaseDialogWindow. Those windows draw their own title rows and close/state buttons, so this base is
// a window without the system frame that is moved by dragging its background.
using System.Windows;
using System.Windows.Input;

namespace GFramework.BlankWindow
{
    public class BlankWindow : Window
    {
        public BlankWindow()
        {
            WindowStyle = WindowStyle.None;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (!e.Handled && e.ButtonState == MouseButtonState.Pressed && WindowState == WindowState.Normal)
            {
                DragMove();
            }
        }
    }
}
