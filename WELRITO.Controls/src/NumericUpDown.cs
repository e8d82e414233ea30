/*
 * Base for a numeric spinner over a value type T, built from a template text box and two buttons.
 * OnApplyTemplate rewires the three parts, and each user action becomes a call to an abstract
 * hook. Key, text input and text-changed events go straight to subclass handlers. Button presses
 * and wheel turns first parse the text with ConvertToValue and pass the result with Increment.
 * Setting ControlRanges builds RangeTip and may hide the buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DotNet.Language;
namespace WELRITO.Controls
{
    /// <summary>
    /// 数值选择器
    /// </summary>
    [TemplatePart(Name = "Part_Upper", Type = typeof(Button))]
    [TemplatePart(Name = "Part_Lower", Type = typeof(Button))]
    [TemplatePart(Name = "Part_TextBox", Type = typeof(TextBox))]
    public abstract class NumericUpDown<T> : ContentControl
        where T : struct , IFormattable, IComparable<T>
    {
        /// <summary>
        /// Template parts, replaced each time a template is applied; null when the template lacks
        /// the named part.
        /// </summary>
        protected TextBox _textBox { get; private set; }
        protected Button _upper { get; private set; }
        protected Button _lower { get; private set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            InitControl();
        }

        private void InitControl()
        {
            Init_textBox();
            Init_upper();
            Init_lower();
        }

        /// <summary>
        /// Unhooks every handler from the previous text box before looking up Part_TextBox again,
        /// so a new template never leaves the old box wired or the new one wired twice. The wheel
        /// handler is removed with a fresh delegate, which works because delegates for the same
        /// method and target compare equal.
        /// </summary>
        private void Init_textBox()
        {
            if (_textBox != null)
            {
                _textBox.PreviewKeyDown -= _textBox_PreviewKeyDown;
               _textBox.PreviewTextInput -= _textBox_PreviewTextInput;
               _textBox.TextChanged -= _textBox_TextChanged;
               _textBox.RemoveHandler(Mouse.PreviewMouseWheelEvent, new MouseWheelEventHandler(_textBox_PreviewMouseWheel));
            }
            _textBox = GetTemplateChild("Part_TextBox") as TextBox;
            if (_textBox != null)
            {
                _textBox.PreviewKeyDown += _textBox_PreviewKeyDown;
                _textBox.PreviewTextInput += _textBox_PreviewTextInput;
                _textBox.TextChanged += _textBox_TextChanged;
                _textBox.AddHandler(Mouse.PreviewMouseWheelEvent, new MouseWheelEventHandler(_textBox_PreviewMouseWheel));
            }
        }

        /// <summary>
        /// Subclasses supply the text box's key, text input and text-changed handling; the base
        /// only subscribes them.
        /// </summary>
        protected abstract void _textBox_PreviewKeyDown(object sender, KeyEventArgs e);
        protected abstract void _textBox_PreviewTextInput(object sender, TextCompositionEventArgs e);
        protected abstract void _textBox_TextChanged(object sender, TextChangedEventArgs e);

        /// <summary>
        /// Turns the wheel delta into whole notches of 120, truncating toward zero. Delta 240 gives
        /// 2, -120 gives -1, and a partial 60 gives 0, which is still passed on. The text is parsed
        /// first, so the hook receives a T, the Increment and the signed notch count.
        /// </summary>
        private void _textBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var i = e.Delta / 120;
            TextBox txtemp = sender as TextBox;
            OnMouseWheel(ConvertToValue(txtemp.Text), Increment, i);
        }

        protected abstract void OnMouseWheel(T currentValue, T increment, int i);

        /// <summary>
        /// Hooks PreviewMouseDown rather than Click, so the step happens on press, for any mouse
        /// button, before the button itself sees the event.
        /// </summary>
        private void Init_upper()
        {
            if (_upper != null)
                _upper.RemoveHandler(Mouse.PreviewMouseDownEvent, new MouseButtonEventHandler(_upper_MouseDown));
            _upper = GetTemplateChild("Part_Upper") as Button;
            if (_upper != null)
                _upper.AddHandler(Mouse.PreviewMouseDownEvent, new MouseButtonEventHandler(_upper_MouseDown));
        }

        /// <summary>
        /// Each press parses the current text and hands it, with Increment, to the subclass for one
        /// step up.
        /// </summary>
        private void _upper_MouseDown(object sender, RoutedEventArgs e)
        {
            OnIncrement(ConvertToValue(_textBox.Text), Increment);
        }
        protected abstract void OnIncrement(T currentValue, T increment);

        /// <summary>
        /// Same wiring as Init_upper, for Part_Lower, routing presses to OnDecrement.
        /// </summary>
        private void Init_lower()
        {
            if (_lower != null)
                _lower.RemoveHandler(Mouse.PreviewMouseDownEvent, new MouseButtonEventHandler(_lower_Click));
            _lower = GetTemplateChild("Part_Lower") as Button;
            if (_lower != null)
                _lower.AddHandler(Mouse.PreviewMouseDownEvent, new MouseButtonEventHandler(_lower_Click));
        }

        private void _lower_Click(object sender, RoutedEventArgs e)
        {
            OnDecrement(ConvertToValue(_textBox.Text), Increment);
        }
        protected abstract void OnDecrement(T currentValue, T increment);

        /// <summary>
        /// 鼠标滚轮,键盘增减幅度
        /// </summary>
        public T Increment
        {
            set { SetValue(IncrementProperty, value); }
            get { return (T)GetValue(IncrementProperty); }
        }
        /// <summary>
        /// Defaults to default(T), for example 0 for int, so buttons and wheel pass a zero step
        /// until Increment is set.
        /// </summary>
        public static readonly DependencyProperty IncrementProperty =
            DependencyProperty.Register(
                "Increment",
                typeof(T),
                typeof(NumericUpDown<T>),
                new PropertyMetadata(default(T)));

        /// <summary>
        /// 数值最小值
        /// </summary>
        public T MinValue
        {
            set { SetValue(MinValueProperty, value); }
            get
            {
                return (T)GetValue(MinValueProperty);
            }
        }
        /// <summary>
        /// MinValue and MaxValue both default to default(T); this class only stores them and reads
        /// neither.
        /// </summary>
        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register(
                "MinValue",
                typeof(T),
                typeof(NumericUpDown<T>),
                new PropertyMetadata(default(T)));
        /// <summary>
        /// 数值最大值
        /// </summary>
        public T MaxValue
        {
            set { SetValue(MaxValueProperty, value); }
            get
            {
                return (T)GetValue(MaxValueProperty);
            }
        }
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register(
                "MaxValue",
                typeof(T),
                typeof(NumericUpDown<T>),
                new PropertyMetadata(default(T)));

        /// <summary>
        /// 数值
        /// </summary>
        public string Value
        {
            set { SetValue(ValueProperty, value); }
            get { return (string)GetValue(ValueProperty); }
        }
        /// <summary>
        /// Held as a string rather than T; ConvertToValue is what turns text into a number.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(
                "Value",
                typeof(string),
                typeof(NumericUpDown<T>),
                new PropertyMetadata(null));

        /// <summary>
        /// 显示控件上的加减按钮
        /// </summary>
        public Visibility IsShowUpDown
        {
            set { SetValue(IsShowUpDownProperty, value); }
            get { return (Visibility)GetValue(IsShowUpDownProperty); }
        }
        public static readonly DependencyProperty IsShowUpDownProperty = DependencyProperty.Register(
            "IsShowUpDown",
            typeof(Visibility),
            typeof(NumericUpDown<T>),
            new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// 显示提示
        /// </summary>
        public bool IsShowToolTip
        {
            set { SetValue(IsShowToolTipProperty, value); }
            get { return (bool)GetValue(IsShowToolTipProperty); }
        }
        public static readonly DependencyProperty IsShowToolTipProperty = DependencyProperty.Register(
            "IsShowToolTip",
            typeof(bool),
            typeof(NumericUpDown<T>),
            new PropertyMetadata(true));

        /// <summary>
        /// 动态提示
        /// </summary>
        public string RangeTip
        {
            set { SetValue(RangeTipProperty, value); }
            get { return (string)GetValue(RangeTipProperty); }
        }
        public static readonly DependencyProperty RangeTipProperty =
            DependencyProperty.Register(
                "RangeTip",
                typeof(string),
                typeof(NumericUpDown<T>),
                new PropertyMetadata(null));

        /// <summary>
        /// 验证错误提示
        /// </summary>
        public string ErrorMsg
        {
            set { SetValue(ErrorMsgProperty, value); }
            get { return (string)GetValue(ErrorMsgProperty); }
        }
        public static readonly DependencyProperty ErrorMsgProperty =
            DependencyProperty.Register(
                "ErrorMsg",
                typeof(string),
                typeof(NumericUpDown<T>),
                new PropertyMetadata(null));

        /// <summary>
        /// Parses the text box content into T; called before every button press and wheel step.
        /// </summary>
        protected abstract T ConvertToValue(string text);

        /// <summary>
        /// 数验配置值范围
        /// </summary>
        public IEnumerable<ControlRange<T>> ControlRanges
        {
            set { SetValue(ControlRangesProperty, value); }
            get { return (IEnumerable<ControlRange<T>>)GetValue(ControlRangesProperty); }
        }
        public static readonly DependencyProperty ControlRangesProperty =
            DependencyProperty.Register(
                "ControlRanges",
                typeof(IEnumerable<ControlRange<T>>),
                typeof(NumericUpDown<T>),
                new PropertyMetadata(null, ControlRangesPropertyChanged));

        /// <summary>
        /// Runs whenever ControlRanges is replaced. A null or empty collection returns at once and
        /// leaves IsShowUpDown and RangeTip as they were. The buttons are hidden unless there is
        /// exactly one range and its Value is null, so two ranges, or one range with a non-null
        /// Value, hide them. This callback only ever hides the buttons and never makes them visible
        /// again.
        /// </summary>
        private static void ControlRangesPropertyChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumericUpDown<T> ctl = d as NumericUpDown<T>;
            if (ctl.ControlRanges == null || !ctl.ControlRanges.Any())
                return;
            //如果是单一值,则去掉加减按钮
            if (ctl.ControlRanges.Count() != 1 || (ctl.ControlRanges.Count() == 1 && ctl.ControlRanges.First().Value != null))
                ctl.IsShowUpDown = Visibility.Hidden;
            //提示
            string tip = "ParmaSize".FindKey() + ":\r\n";
            IEnumerable<string> texts = ctl.ControlRanges.Select(x => x.ToString());
            // The tip is the FindKey text for "ParmaSize", a colon and CRLF, then each range's
            // ToString on its own line. For ranges r1 and r2 that is header + ":\r\n" + r1 +
            // "\r\n" + r2.
            tip += string.Join("\r\n", texts);
            ctl.RangeTip = tip;
        }
    }
}
