// Stand-in for the outside library Xceed.Wpf.Toolkit (not in this tree, not served by a registry):
// only the members the tree calls. A spinner: a text box with up and down buttons; Value is a
// dependency property (bound two-way by default), ValueChanged is raised on each change.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Xceed.Wpf.Toolkit.Primitives
{
    public abstract class UpDownBase<T> : ContentControl
    {
        private readonly TextBox textBox = new TextBox { BorderThickness = new Thickness(0), VerticalContentAlignment = VerticalAlignment.Center };
        private readonly StackPanel spinner = new StackPanel();

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(T), typeof(UpDownBase<T>),
            new FrameworkPropertyMetadata(default(T), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, OnCoerceValue));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<object>), typeof(UpDownBase<T>));

        /// <summary>
        /// The text box and buttons are built in code and set as Content, where Xceed.Wpf.Toolkit
        /// takes them from a control template. A template or style aimed at those parts has no
        /// effect here, and spinning by mouse wheel is not handled.
        /// </summary>
        protected UpDownBase()
        {
            var up = new RepeatButton { Content = "▲", FontSize = 6, Padding = new Thickness(2, 0, 2, 0) };
            var down = new RepeatButton { Content = "▼", FontSize = 6, Padding = new Thickness(2, 0, 2, 0) };
            up.Click += (s, e) => Spin(true);
            down.Click += (s, e) => Spin(false);
            spinner.Children.Add(up);
            spinner.Children.Add(down);
            var panel = new DockPanel();
            DockPanel.SetDock(spinner, Dock.Right);
            panel.Children.Add(spinner);
            panel.Children.Add(textBox);
            Content = new Border { BorderThickness = new Thickness(1), BorderBrush = System.Windows.Media.Brushes.Gray, Child = panel };

            textBox.LostFocus += (s, e) => CommitText();
            textBox.PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.Enter) CommitText();
                else if (e.Key == Key.Up) Spin(true);
                else if (e.Key == Key.Down) Spin(false);
                else return;
                e.Handled = true;
            };
            textBox.Text = ConvertValueToText(Value);
        }

        public T Value
        {
            get { return (T)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        /// <summary>
        /// AllowTextInput, ShowButtonSpinner and TextAlignment only pass through to the inner parts
        /// and are not dependency properties as in Xceed.Wpf.Toolkit, so they cannot be bound.
        /// </summary>
        public bool AllowTextInput
        {
            get { return !textBox.IsReadOnly; }
            set { textBox.IsReadOnly = !value; }
        }

        public bool ShowButtonSpinner
        {
            get { return spinner.Visibility == Visibility.Visible; }
            set { spinner.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public TextAlignment TextAlignment
        {
            get { return textBox.TextAlignment; }
            set { textBox.TextAlignment = value; }
        }

        protected abstract T ConvertTextToValue(string text);

        protected abstract string ConvertValueToText(T value);

        /// <summary>The value one step up or down from Value.</summary>
        protected abstract T Step(bool up);

        protected virtual T CoerceValue(T value) => value;

        private void Spin(bool up)
        {
            Value = Step(up);
        }

        private void CommitText()
        {
            Value = ConvertTextToValue(textBox.Text);
            textBox.Text = ConvertValueToText(Value);
        }

        private static object OnCoerceValue(DependencyObject d, object value) => ((UpDownBase<T>)d).CoerceValue((T)value);

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var upDown = (UpDownBase<T>)d;
            upDown.textBox.Text = upDown.ConvertValueToText((T)e.NewValue);
            upDown.RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue) { RoutedEvent = ValueChangedEvent });
        }
    }
}
