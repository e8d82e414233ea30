/*
 * Base class for popup dialogs. The constructor sizes the window from protected defaults, calls
 * the overridable MessageRegister hook, and wires Dispose to the Closed event so cleanup runs when
 * the window closes. Subclasses add content through SetCommonContent, which appends the control
 * instead of replacing what is there.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace WELRITO.Controls
{
    /// <summary>
    /// PopupWindowBase.xaml 的交互逻辑
    /// </summary>
    public partial class PopupWindowBase : BaseDialogWindow, IDisposable
    {
        public PopupWindowBase()
        {
            InitializeComponent();
            InitWindow();
            MessageRegister();
            this.Closed += (s, e) => { this.Dispose(); };
        }

        #region override

        /// <summary>
        /// InitWindow reads these fields from inside the base constructor. A subclass that changes
        /// them in its own constructor body acts too late, unless it calls InitWindow again.
        /// </summary>
        protected double CurrentWindowHeight = 500;
        protected double CurrentWindowWidth = 600;
        protected ResizeMode CurrentWindowResizeMode = ResizeMode.NoResize;
        protected WindowStartupLocation CurrentWindowStartupLocation = WindowStartupLocation.CenterScreen;
        

        protected void InitWindow()
        {
            this.Height = CurrentWindowHeight;
            this.Width = CurrentWindowWidth;
            this.ResizeMode = CurrentWindowResizeMode;
            this.WindowStartupLocation = CurrentWindowStartupLocation;
        }

        protected void SetCommonContent(UserControl control, string title)
        {
            this.Title = title;
            // Adds without clearing, so calling this twice stacks both controls inside
            // ParentWindow.
            this.ParentWindow.Children.Add(control);
        }

        /// <summary>
        /// This virtual call comes from the base constructor, so an override runs before the
        /// subclass constructor body. It cannot rely on fields that the body sets.
        /// </summary>
        protected virtual void MessageRegister()
        {

        }

        /// <summary>
        /// Runs when the window closes through the Closed handler, and again on any explicit call.
        /// </summary>
        public virtual void Dispose()
        {

        }

        #endregion
    }
}
