using System.Windows;
using System.Windows.Controls.Primitives;

namespace WELRITO.Controls.Control
{
    /// <summary>
    /// Title-bar button of the main window: checked while the window is maximized (MainView sets
    /// IsChecked on each state change); a click maximizes or restores the window it sits in.
    /// Written from its callers.
    /// </summary>
    public class StateButton : ToggleButton
    {
        protected override void OnClick()
        {
            base.OnClick();
            Window window = Window.GetWindow(this);
            if (window != null)
                window.WindowState = IsChecked == true ? WindowState.Maximized : WindowState.Normal;
        }
    }
}
