/*
 * A CheckBox whose checked state is set by two radio buttons in its control template and, one way,
 * by an IsSelected property. When either template radio button becomes checked, its Tag decides
 * whether IsChecked becomes true or false, and changing IsSelected copies its value into
 * IsChecked. Each instance gets its own GroupName, and OpenContent and CloseContent hold two
 * strings as dependency properties.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace WELRITO.ParamControls
{
    public class RadioCheckBox : CheckBox
    {
        public RadioCheckBox()
        {
            // A fresh GUID string gives every instance a GroupName that no other instance shares,
            // unless it is later overwritten.
            this.GroupName = System.Guid.NewGuid().ToString();
        }

        public static readonly DependencyProperty CloseContentProperty
            = DependencyProperty.Register("CloseContent",
            typeof(String), typeof(RadioCheckBox), null);
        public event PropertyChangedEventHandler CloseContentPropertyChanged;
        /// <summary>
        /// Raises the event only when a handler is attached; setting CloseContent does not call
        /// this, so callers must invoke it themselves.
        /// </summary>
        public void RaiseCloseContentPropertyChanged(string propertyName)
        {
            if (this.CloseContentPropertyChanged != null)
            {
                var args = new PropertyChangedEventArgs(propertyName);
                CloseContentPropertyChanged(this, args);
            }
        }
        public string CloseContent
        {
            get { return (string)this.GetValue(CloseContentProperty); }
            set { this.SetValue(CloseContentProperty, value); }
        }

        public static readonly DependencyProperty OpenContentProperty
            = DependencyProperty.Register("OpenContent",
            typeof(String), typeof(RadioCheckBox), null);
        public event PropertyChangedEventHandler OpenContentPropertyChanged;
        /// <summary>
        /// Like the close variant, this is not tied to the OpenContent setter and fires only if a
        /// handler is attached.
        /// </summary>
        public void RaiseOpenContentPropertyChanged(string propertyName)
        {
            if (this.OpenContentPropertyChanged != null)
            {
                var args = new PropertyChangedEventArgs(propertyName);
                OpenContentPropertyChanged(this, args);
            }
        }

        public string OpenContent
        {
            get { return (string)this.GetValue(OpenContentProperty); }
            set { this.SetValue(OpenContentProperty, value); }
        }

        public static readonly DependencyProperty GroupNameProperty
            = DependencyProperty.Register("GroupName",
            typeof(String), typeof(RadioCheckBox), null);
        public string GroupName
        {
            get { return (string)this.GetValue(GroupNameProperty); }
            set { this.SetValue(GroupNameProperty, value); }
        }

        // Using a DependencyProperty as the backing store for IsSelected.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(RadioCheckBox), new PropertyMetadata(true, new PropertyChangedCallback(IsSelectedChanged)));

        /// <summary>
        /// Runs only when IsSelected actually changes, so the default of true does not by itself
        /// set IsChecked; the copy is one way, and later IsChecked changes leave IsSelected as it
        /// was.
        /// </summary>
        private static void IsSelectedChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RadioCheckBox checkBox = sender as RadioCheckBox;
            checkBox.IsChecked = checkBox.IsSelected;
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template must provide RadioButton parts named close and open, because both
            // Checked subscriptions below use them directly.
            RadioButton closeBtn = GetTemplateChild("close") as RadioButton;
            RadioButton openBtn = GetTemplateChild("open") as RadioButton;

            closeBtn.Checked += new RoutedEventHandler(RadioButton_Click);
            openBtn.Checked += new RoutedEventHandler(RadioButton_Click);
        }

        void RadioButton_Click(object sender, RoutedEventArgs e)
        {

            // Only Checked is subscribed, so this runs when a button becomes checked and never
            // when it is unchecked; a Tag whose text is "1" makes IsChecked true, and any other
            // Tag makes it false.
            if ((sender as RadioButton).Tag.ToString() == "1")
            {
                this.IsChecked = true;
            }
            else
            {
                this.IsChecked = false;
            }
        }
    }
}
