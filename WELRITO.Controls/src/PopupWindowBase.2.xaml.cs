/*
 * Base class for dialog windows that size themselves from protected fields set in the constructor.
 * It lets subclasses register messages and calls Dispose when the window closes.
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
        protected double CurrentWindowHeight;
        protected double CurrentWindowWidth;
        protected ResizeMode CurrentWindowResizeMode;
        protected WindowStartupLocation CurrentWindowStartupLocation;
        public PopupWindowBase()
        {
            CurrentWindowHeight = 500;
            CurrentWindowWidth = 600;
            CurrentWindowResizeMode = ResizeMode.NoResize;
            CurrentWindowStartupLocation = WindowStartupLocation.CenterScreen;
            InitializeComponent();
            // The fields are set just above, before any derived constructor body runs, so a
            // subclass that changes them must call InitWindow again.
            InitWindow();
            MessageRegister();
            this.Closed += (s, e) =>
                {
                    Dispose();
                };
        }
        protected void InitWindow()
        {
            this.Height = CurrentWindowHeight;
            this.Width = CurrentWindowWidth;
            this.ResizeMode = CurrentWindowResizeMode;
            this.WindowStartupLocation = CurrentWindowStartupLocation;
        }
        protected void SetCommonContent(UserControl control,string title)
        {
            this.Title = title;
            // Unlike PopupWindow, existing children are kept here, so each call adds another
            // control.
            ParentWindow.Children.Add(control);
        }

        protected virtual void MessageRegister()
        { }

        public virtual void Dispose()
        { }

    }
}
