/*
 * Dialog window for entering a password. It closes itself when a bool message with token 1048596
 * arrives, whatever the value. It listens only while loaded and drops all its Messenger
 * registrations on unload.
 */
using System.Windows;
using System.Windows.Controls;
using WELRITO.Controls;

namespace WELRITO.ParamControls.OTAR
{
    /// <summary>
    /// InputPasswordMainView.xaml 的交互逻辑
    /// </summary>
    public partial class InputPasswordMainView : BaseDialogWindow
    {
        public InputPasswordMainView()
        {
            InitializeComponent();
            this.Loaded += (sender, e) =>{
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<bool>(this, 
                    1048596, (b) =>
                    {
                        this.Close();
                    });
            };
            this.Unloaded += (sender, e) =>
            {
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister(this); ;
            };
        }

    }
}
