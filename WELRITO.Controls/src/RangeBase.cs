/*
 * Base class for numeric text boxes whose allowed values come from a MathRanges list. Setting the
 * list rebuilds a localized ToolMsg from each range's ToString. Every text change runs the
 * subclass's CheckText after the inherited check. ToolMsg changes are raised through
 * INotifyPropertyChanged so bindings see them.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DotNet.Language;

namespace WELRITO.Controls
{
    public abstract class RangeBase<T> : RegexInputBox, INotifyPropertyChanged where T : System.IComparable
    {
        #region ToolMsg

        private string _toolMsg;
        public string ToolMsg
        {
            get { return _toolMsg; }
            set
            {
                _toolMsg = value;
                RaisePropertyChanged("ToolMsg");
            }
        }

        #endregion

        #region 属性绑定MathRanges

        public static readonly DependencyProperty MathRangesProperty =
            DependencyProperty.Register("MathRanges", typeof(System.Collections.Generic.List<MathRange<T>>), typeof(RangeBase<T>)
            , new PropertyMetadata(null, RangeInfoPropertyChanged));

        public System.Collections.Generic.List<MathRange<T>> MathRanges
        {
            get { return (System.Collections.Generic.List<MathRange<T>>)GetValue(MathRangesProperty); }
            set { SetValue(MathRangesProperty, value); }
        }

        private static void RangeInfoPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var item = sender as RangeBase<T>;

            // Dependency property callbacks are static, so the instance is recovered from sender.
            item.OnRangeInfoChanged();
        }

        private void OnRangeInfoChanged()
        {
            // A null or empty list returns early and leaves ToolMsg at its previous value.
            if (MathRanges == null || !MathRanges.Any())
                return;

            // ToolMsg is a header line followed by one line per range, so two ranges give three
            // lines separated by CR LF.
            var toolMsg = LanguagePackage.FindKey("ParmaSize") + ":\r\n";

            var query = MathRanges.Select(x => x.ToString());
            toolMsg += string.Join("\r\n", query);
            this.ToolMsg = toolMsg;
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion


        protected abstract bool CheckText();

        protected override void OnTextChanged(System.Windows.Controls.TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            // The range check runs only when the inherited check left IsCorrect true, so it can
            // turn an accepted text into a rejected one but never the reverse.
            if (this.IsCorrect)
            {
                var data = CheckText();
                this.IsCorrect = data;
            }
        }

    }
}
