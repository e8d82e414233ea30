// Stand-in for the outside library GFramework.BlankWindow (not in this tree, not served by a
// registry): the window base of InitializeView, MainView, FastProgramView, InformationListView and
// BaseDialogWindow. Those windows draw their own title rows (MainView adds its maximize toggle and
// About), so this base is a window without the system frame, moved by dragging its background, whose
// template (Themes/Generic.xaml) puts a minimize and a close button above the content; close calls
// Close(), so the window's Closing handlers run.
using System.Windows;
using System.Windows.Input;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace GFramework.BlankWindow
{
    public class BlankWindow : Window
    {
        static BlankWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BlankWindow), new FrameworkPropertyMetadata(typeof(BlankWindow)));
        }

        public BlankWindow()
        {
            WindowStyle = WindowStyle.None;
            CommandBindings.Add(new CommandBinding(SystemCommands.MinimizeWindowCommand, (sender, e) => WindowState = WindowState.Minimized));
            CommandBindings.Add(new CommandBinding(SystemCommands.CloseWindowCommand, (sender, e) => Close()));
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
