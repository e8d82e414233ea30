/*
 * A list item for a stored parameter entry that turns clicks on three template parts into its own
 * events, each raised with the item itself as sender. OnApplyTemplate expects the template to
 * provide a Border named VTemplateMenu, an ImageButton PART_DeleteButton and a RadioButton
 * PART_IsSelected. Presses on these become ParamItemMouseLeftButtonDown, DeleteParamItem and
 * ParamItemIsSelected respectively. The radio click also updates IsParamSelected, with a timing
 * rule that lets a quick second click clear the selection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WELRITO.Controls
{
    public class ParamStoreCtl : ListBoxItem
    {
        #region 依赖属性
        /// <summary>
        /// Title, IsCanEdited, IsCanSelected and GroupName are plain dependency properties without
        /// change callbacks; nothing in this class reads them.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(ParamStoreCtl), null);
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public static readonly DependencyProperty IsCanEditedProperty =
            DependencyProperty.Register("IsCanEdited", typeof(bool), typeof(ParamStoreCtl), null);
        public bool IsCanEdited
        {
            get { return (bool)GetValue(IsCanEditedProperty); }
            set { SetValue(IsCanEditedProperty, value); }
        }

        public static readonly DependencyProperty IsCanSelectedProperty =
            DependencyProperty.Register("IsCanSelected", typeof(bool), typeof(ParamStoreCtl), null);
        public bool IsCanSelected
        {
            get { return (bool)GetValue(IsCanSelectedProperty); }
            set { SetValue(IsCanSelectedProperty, value); }
        }

        public static readonly DependencyProperty GroupNameProperty =
            DependencyProperty.Register("GroupName", typeof(string), typeof(ParamStoreCtl), null);
        public string GroupName
        {
            get { return (string)GetValue(GroupNameProperty); }
            set { SetValue(GroupNameProperty, value); }
        }

        /// <summary>
        /// Mirrors the radio button's state after each click, as set in cbox_Checked.
        /// </summary>
        public static readonly DependencyProperty IsParamSelectedProperty =
         DependencyProperty.Register("IsParamSelected", typeof(bool), typeof(ParamStoreCtl), null);
        public bool IsParamSelected
        {
            get { return (bool)GetValue(IsParamSelectedProperty); }
            set { SetValue(IsParamSelectedProperty, value); }
        }

        #endregion

        #region 构造及事件注册
        /// <summary>
        /// Time of the last click handled as a normal selection. It starts at construction time, so
        /// a click within 200 ms of creating the item takes the toggle path.
        /// </summary>
        DateTime _lastChecked = DateTime.Now;
        DateTime _lastMouseLeftButtonDown = DateTime.Now;
        public ParamStoreCtl()
        {
            DefaultStyleKey = typeof(ParamStoreCtl);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            //参数项选择
            Border border = GetTemplateChild("VTemplateMenu") as Border;
            border.MouseLeftButtonDown += (border_MouseLeftButtonDown);

            //删除此参数项
            ImageButton btn = GetTemplateChild("PART_DeleteButton") as ImageButton;
            btn.Click += new RoutedEventHandler(btn_Click);

            //参数项是否选中
            RadioButton rbox = GetTemplateChild("PART_IsSelected") as RadioButton;
            // The handler listens to Click rather than Checked, so it also runs when the
            // already-checked button is pressed again.
            rbox.Click += (cbox_Checked);

        }
        #endregion


        /// <summary>
        /// 参数项选中方法
        /// </summary>
        private void cbox_Checked(object sender, RoutedEventArgs e)
        {
            DateTime time = DateTime.Now;
            // A press within 200 ms of the last normal click is treated as a deselect toggle: a
            // RadioButton click cannot clear itself, so the code inverts IsChecked. _lastChecked
            // is not updated on this path, so clicks at 0, 150 and 180 ms select, clear, then
            // select again.
            if (time.Subtract(_lastChecked).TotalMilliseconds < 200)
            {
                RadioButton box = sender as RadioButton;
                if (box == null)
                    return;
                box.IsChecked = !box.IsChecked;
                this.IsParamSelected = (bool)box.IsChecked;
                OnParamItemIsSelected(this, e);
            }
            else
            {
                RadioButton box = sender as RadioButton;
                if (box == null)
                    return;
                // A normal click copies the button's state, notifies listeners and starts a new
                // 200 ms window.
                this.IsParamSelected = (bool)box.IsChecked;
                OnParamItemIsSelected(this, e);
                _lastChecked = time;
            }
        }

        public event EventHandler ParamItemIsSelected;

        private void OnParamItemIsSelected(object sender, EventArgs e)
        {
            if (ParamItemIsSelected != null)
                ParamItemIsSelected(this, e);
        }

        /// <summary>
        /// 参数项点击方法
        /// </summary>
        private void border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            OnParamItemMouseLeftButtonDown(sender, e);
        }

        /// <summary>
        /// 删除参数项点击方法
        /// </summary>
        private void btn_Click(object sender, RoutedEventArgs e)
        {
            OnClick(sender, e);
        }

        public event EventHandler ParamItemMouseLeftButtonDown;

        private void OnParamItemMouseLeftButtonDown(object sender, EventArgs e)
        {
            if (ParamItemMouseLeftButtonDown != null)
                ParamItemMouseLeftButtonDown(this, e);
        }
        /// <summary>
        /// 删除当前参数项事件
        /// </summary>
        public event EventHandler DeleteParamItem;

        /// <summary>
        /// 删除参数项方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnClick(object sender, EventArgs e)
        {
            if (DeleteParamItem != null)
                DeleteParamItem(this, e);
        }
    }
}
