/*
 * Wraps the inner BinaryTextBoxControlName with a validation display. A caller-supplied
 * ValidationFunction decides whether the input is correct, and its error type is copied into
 * ValidationResult, whose IsCorrect is bound to the inner box's border brush. Error text appears
 * in a popup. TextBox_TextChanged runs this check, and the RealValue and TextValue setters call it
 * when ValidateDataFormat rejects the new value. After loading, window moves and resizes keep the
 * popup in place.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using WELRITO.Data.BusinessData;

namespace WELRITO.ParamControls
{
    /// <summary>
    /// BinaryTextBoxUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class BinaryTextBoxUserControl : UserControl
    {
        public BinaryTextBoxUserControl()
        {
            InitializeComponent();
            InitBinding();
            Loaded+=new RoutedEventHandler(View1_Loaded);
        }
        #region Binding

        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue",
            typeof(int), typeof(BinaryTextBoxUserControl),
                                        new PropertyMetadata(0));

        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue",
            typeof(int), typeof(BinaryTextBoxUserControl),
                                        new PropertyMetadata(0));

        public static readonly DependencyProperty RealValueProperty =
            DependencyProperty.Register("RealValue",
            typeof(int), typeof(BinaryTextBoxUserControl),
                                        new PropertyMetadata(0));

        public static readonly DependencyProperty BitCountProperty =
            DependencyProperty.Register("BitCount",
            typeof(int), typeof(BinaryTextBoxUserControl),
                                        new PropertyMetadata(0));

        public static readonly DependencyProperty TextValueProperty =
            DependencyProperty.Register("TextValue",
            typeof(string), typeof(BinaryTextBoxUserControl),
                                        new PropertyMetadata(string.Empty));

        public int MinValue
        {
            get { return (int)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public int MaxValue
        {
            get { return (int)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public int RealValue
        {
            get { return (int)GetValue(RealValueProperty); }
            // Like any CLR wrapper of a dependency property, this setter runs only on direct
            // assignment in code, since bindings and styles call SetValue without it. Exceptions
            // from the format check are swallowed, and the value stays set.
            set
            {
                SetValue(RealValueProperty, value);
                try
                {
                    // Validation reruns only when the format check fails; a well-formed value
                    // leaves the popup as it was.
                    if (!ValidateDataFormat.ValidateString(value.ToString(),false).IsCorrect)
                    {
                        TextBox_TextChanged(null, null);
                    }
                }
                catch
                {

                }
            }
        }
        public int BitCount
        {
            get { return (int)GetValue(BitCountProperty); }
            set { SetValue(BitCountProperty, value); }
        }

        public string TextValue
        {
            get { return (string)GetValue(TextValueProperty); }
            set
            {
                SetValue(TextValueProperty, value);
                if (!ValidateDataFormat.ValidateString(value, false).IsCorrect)
                {
                    TextBox_TextChanged(null, null);
                }
            }
        }
        #endregion

        #region
        /// <summary>
        /// Changing the popup offset and restoring it makes the popup recompute its position, so it
        /// follows the box when the window moves or resizes; a Popup does not track its window on
        /// its own.
        /// </summary>
        private void View1_Loaded(object sender, RoutedEventArgs e)
        {
            Window window = Window.GetWindow(BinaryTextBoxControlName);
            if (window != null)
            {
                window.LocationChanged += delegate
                {
                    double offset = popup.HorizontalOffset;
                    popup.HorizontalOffset = offset + 1;
                    popup.HorizontalOffset = offset;
                };

                window.SizeChanged += delegate
                {
                    double offset = popup.HorizontalOffset;
                    popup.HorizontalOffset = offset + 1;
                    popup.HorizontalOffset = offset;
                };
            }
        }
        #endregion
        /// <summary>
        /// Single result object bound to the inner box's border brush. TextBox_TextChanged updates
        /// it in place, so the binding source never changes.
        /// </summary>
        public ValidateResult ValidationResult = new ValidateResult();
        private void InitBinding()
        {
            Binding binding = new Binding();
            binding.Source = ValidationResult;
            binding.Path = new PropertyPath("IsCorrect");
            binding.Mode = BindingMode.OneWay;
            binding.Converter = new BorderBrushConverter();
            BinaryTextBoxControlName.SetBinding(BorderBrushProperty, binding);
            // Zeroes the wrapper's own border so only the inner box's bound brush is visible.
            BorderThickness = new Thickness(0);
        }
        public Func<ValidateResult> ValidationFunction;//自定义校验逻辑

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Without a ValidationFunction nothing is checked, and the popup keeps its current
            // state.
            if (ValidationFunction == null)
            {
                return;
            }
            ValidateResult result = ValidationFunction();
            // Only ErrorType is copied into the bound object; the border binding reads IsCorrect
            // from that same object.
            ValidationResult.ErrorType = result.ErrorType;
            if (!result.IsCorrect)
            {
                //显示错误原因
                ShowToolTip(result.ErrorTypeString);
                return;
            }
            //没有错误 不需要显示 并且移除之前的Error
            RemoveToolTip();
        }

        /// <summary>
        /// Creates the Border and Label on first use and afterward reuses them, only replacing the
        /// text. The LeftBubblePanel style is applied only when that resource is found.
        /// </summary>
        private void ShowToolTip(string toolTip)
        {
            Label label;
            if (popup.Child != null)
            {
                Border border = popup.Child as Border;
                label = border.Child as Label;
            }
            else
            {
                label = new Label();
                label.HorizontalAlignment = HorizontalAlignment.Center;
                label.VerticalAlignment = VerticalAlignment.Top;
                label.Foreground = new SolidColorBrush(Colors.White);
                var rst = TryFindResource("LeftBubblePanel");
                if (rst != null)
                {
                    label.Style = rst as Style;
                }

                Border border = new Border();
                border.Child = label;
                popup.Child = border;
            }
            label.Content = toolTip;
            popup.IsOpen = true;
        }

        private void RemoveToolTip()
        {
            popup.IsOpen = false;
        }
    }
}
