using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WELRITO.Controls
{
    /// <summary>
    /// TextBox carrying watermark text, a watermark brush, a background opacity and a command as
    /// dependency properties for its style and template to bind. BackgroundOpacity defaults to 1.0.
    /// No coercion is registered, so values outside 0.0-1.0 are stored as given.
    /// </summary>
    public class WatermarkTextBox : TextBox
    {
        public WatermarkTextBox()
        {
        }


        #region CommandParameter

        /// <summary>
        /// Gets or sets the parameter that will be passed to the Command property.
        /// </summary>
        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register(
                "CommandParameter", typeof(object),
                typeof(WatermarkTextBox),
                new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the parameter that will be passed to the Command property.
        /// </summary>
        public object CommandParameter
        {
            get { return this.GetValue(CommandParameterProperty); }
            set { this.SetValue(CommandParameterProperty, value); }
        }

        #endregion

        #region Command

        /// <summary>
        /// Gets or sets the command to invoke when this TextBox is clicked.
        /// This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(
                "Command", typeof(ICommand),
                typeof(WatermarkTextBox),
                new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the command to invoke when this TextBox is clicked.
        /// </summary>
        public ICommand Command
        {
            get { return (ICommand)this.GetValue(CommandProperty); }
            set { this.SetValue(CommandProperty, value); }
        }

        #endregion

        #region Event handlers

        private void btn_Click(object sender, RoutedEventArgs e)
        {
            // Without a command, a click does nothing.
            if (Command == null) return;

            object param = CommandParameter;
            // Falls back to Text read at click time, so the command receives whatever is typed at
            // that moment.
            if (param == null)
                param = Text;
            Command.Execute(param);
        }

        
        #endregion

        /// <summary>
        /// BackgroundOpacity dependency property.
        /// </summary>
        public static readonly DependencyProperty BackgroundOpacityProperty =
            DependencyProperty.Register(
                "BackgroundOpacity", typeof(double),
                typeof(WatermarkTextBox),
                new PropertyMetadata(1.0));

        /// <summary>
        /// Gets or sets the background opacity.
        /// </summary>
        /// <value>
        /// <para>Double value between 0.0 and 1.0 indicating opacity. The default value is 1.0.</para>
        /// </value>
        public double BackgroundOpacity
        {
            get { return (double)this.GetValue(BackgroundOpacityProperty); }
            set { this.SetValue(BackgroundOpacityProperty, value); }
        }

        /// <summary>
        /// MarkTextBrush dependency property.
        /// </summary>
        /// <seealso cref="MarkTextBrush"/>
        public static readonly DependencyProperty MarkTextBrushProperty =
        DependencyProperty.Register(
            "MarkTextBrush", typeof(Brush),
            typeof(WatermarkTextBox));

        /// <summary>
        /// Gets or sets the brush used for the watermark text.
        /// </summary>
        public Brush MarkTextBrush
        {
            // There is no default in the metadata, so the brush stays null until a style or caller
            // sets it.
            get { return (Brush)this.GetValue(MarkTextBrushProperty); }
            set { this.SetValue(MarkTextBrushProperty, value); }
        }

        /// <summary>
        /// WaterMark dependency property.
        /// </summary>
        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.Register(
                "Watermark", typeof(string),
                typeof(WatermarkTextBox),
                new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the watermark text.
        /// </summary>
        public string Watermark
        {
            // Null by default.
            get { return (string)this.GetValue(WatermarkProperty); }
            set { this.SetValue(WatermarkProperty, value); }
        }
    }

}
