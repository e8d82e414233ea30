/*
 * Hosts a business UserControl inside its own PopupWindow, which the constructor creates.
 * Subclasses override ResetWindow to change the size, resize mode, start position and title
 * fields. InitWindow then copies those fields to the window and places this control as its
 * content. Show opens the window modally, and Close ends it with a dialog result.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace WELRITO.Controls
{
    public class BizControlBase : UserControl, IDisposable
    {
        #region Members
        /// <summary>
        /// 当前窗体高度，默认为480
        /// </summary>
        protected double CurrentWindowHeight = 480;
        /// <summary>
        /// 当前窗体宽度，默认为640
        /// </summary>
        protected double CurrentWindowWidth = 640;
        /// <summary>
        /// 当前窗体的可改变大小属性,默认为禁止缩放
        /// </summary>
        protected ResizeMode CurrentWindowResizeMode = ResizeMode.NoResize;
        /// <summary>
        /// 当前窗体的启动位置，默认为屏幕中心
        /// </summary>
        protected WindowStartupLocation CurrentWindowStartupLocation = WindowStartupLocation.CenterScreen;
        /// <summary>
        /// 当前窗体
        /// </summary>
        protected PopupWindow CurrentPopupWindow = null;
        /// <summary>
        /// 当前窗体标题
        /// </summary>
        protected string Title = string.Empty;
        #endregion

        public BizControlBase()
        {
            CurrentPopupWindow = new PopupWindow();
            // ResetWindow runs from the base constructor, before any derived constructor body.
            // Overrides should therefore only assign the Current* fields and Title, which
            // InitWindow applies right after. Field changes made later take effect only through
            // UpdateWindow or InitWindow.
            ResetWindow();
            InitWindow();
            MessageRegister();
        }
        /// <summary>
        /// 初始化弹窗
        /// </summary>
        protected void InitWindow()
        {
            CurrentPopupWindow.Height = CurrentWindowHeight;
            CurrentPopupWindow.Width = CurrentWindowWidth;
            CurrentPopupWindow.ResizeMode = CurrentWindowResizeMode;
            CurrentPopupWindow.WindowStartupLocation = CurrentWindowStartupLocation;
            CurrentPopupWindow.MinHeight = CurrentWindowHeight;//最低高度、宽度
            CurrentPopupWindow.MinWidth = CurrentWindowWidth;
            // SetCommonContent also sets the window Title to this control's Name, while TitleName
            // below comes from the Title field.
            SetCommonContent(this);
            CurrentPopupWindow.TitleName = Title;
        }
        protected virtual void ResetWindow()
        { }
        /// <summary>
        /// 刷新窗体
        /// </summary>
        protected void UpdateWindow()
        {
            // Only the size is reapplied here; MinHeight and MinWidth keep the values InitWindow
            // gave them.
            CurrentPopupWindow.Height = CurrentWindowHeight;
            CurrentPopupWindow.Width = CurrentWindowWidth;
        }

        /// <summary>
        /// 设置business窗体属性
        /// </summary>
        protected void SetCommonContent(UserControl control)
        {
            CurrentPopupWindow.SetCommonContent(control);
        }
        /// <summary>
        /// 弹窗显示
        /// </summary>
        /// <returns></returns>
        public virtual bool? Show()
        {
            // Blocks until the window closes and returns its DialogResult, for example true after
            // Close() or Close(true).
            return CurrentPopupWindow.ShowDialog();
        }

        /// <summary>
        /// 关闭弹窗
        /// </summary>
        /// <param name="b">默认返回真</param>
        public void Close(bool b = true)
        {
            if (CurrentPopupWindow != null)
            {
                // WPF accepts DialogResult only while the window is shown through ShowDialog, so
                // Close is meant to be called after Show has opened it.
                CurrentPopupWindow.DialogResult = b;
                CurrentPopupWindow.Close();
            }
        }        
        
        /// <summary>
        /// 消息注册
        /// </summary>
        protected virtual void MessageRegister()
        {
        }
        public virtual void Dispose()
        {
        }
    }
}
