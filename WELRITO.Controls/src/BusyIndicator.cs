using System;
using System.Windows;
using System.Windows.Controls;

namespace WELRITO.CommonControls.BusyIndicatorCtrl
{
    /// <summary>
    /// The busy overlay the screens name (assembly WELRITO.CommonControls in their XAML, kept in
    /// WELRITO.Controls): the Loading control under the names its callers set, IsBusy shows or
    /// hides it and Text is the tip shown. Hidden until it is made busy.
    /// </summary>
    public class BusyIndicator : WELRITO.Controls.Loading
    {
        public BusyIndicator()
        {
            Visibility = Visibility.Collapsed;
        }

        public bool IsBusy
        {
            get { return AllowShow; }
            set { AllowShow = value; }
        }

        public string Text
        {
            get { return LoadTips; }
            set { LoadTips = value; }
        }
    }

    /// <summary>
    /// A busy overlay with a cancel button: a click raises Cancel (the window then stops the work
    /// and clears IsBusy).
    /// </summary>
    public class ProcessIndicator : BusyIndicator
    {
        public event EventHandler Cancel;

        public ProcessIndicator()
        {
            var cancel = new Button { Content = DotNet.Language.LanguagePackage.FindKey("Cancel"), Margin = new Thickness(0, 8, 0, 0) };
            cancel.Click += (s, e) => Cancel?.Invoke(this, EventArgs.Empty);
            ((Panel)textTip.Parent).Children.Add(cancel);
        }
    }
}
