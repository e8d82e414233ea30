/*
 * A ComboBox that sets IsError when the selected value's text is the localized "None" entry and
 * clears it for any other selection.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;

namespace WELRITO.ParamControls
{
    public class FullCallCombobox : ComboBox
    {
        public static readonly DependencyProperty IsErrorProperty =
            DependencyProperty.Register("IsError", typeof(bool),
                                        typeof(FullCallCombobox),
                                        new PropertyMetadata(false));


        public bool IsError
        {
            get { return (bool)GetValue(IsErrorProperty); }
            set { SetValue(IsErrorProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Removing before adding keeps a single SelectionChanged subscription when the
            // template is reapplied.
            this.SelectionChanged -= OneTouchCallIdCombobox_SelectionChanged;
            this.SelectionChanged += OneTouchCallIdCombobox_SelectionChanged;

        }

        private void OneTouchCallIdCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Convert.ToString maps a null SelectedValue to an empty string, so clearing the
            // selection does not throw.
            if (Convert.ToString((sender as FullCallCombobox).SelectedValue).Equals(DotNet.Language.LanguagePackage.FindKey("None")))
            {
                this.IsError = true;
            }
            else
            {
                this.IsError = false;
            }
        }

    }
}
