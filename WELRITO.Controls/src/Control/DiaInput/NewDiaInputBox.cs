using System.Windows;
using System.Windows.Controls;

namespace WELRITO.Controls.Control.DiaInput
{
    /// <summary>
    /// Dial-number input of the parameter editor (DataUnitControlFactory's dial input box).
    /// Written from its callers: a text box whose text is the parameter's UI value, UIValue.
    /// </summary>
    public class NewDiaInputBox : TextBox
    {
        public static readonly DependencyProperty UIValueProperty =
            DependencyProperty.Register("UIValue", typeof(string), typeof(NewDiaInputBox),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    (d, e) => ((NewDiaInputBox)d).Text = (string)e.NewValue));

        public NewDiaInputBox()
        {
            TextChanged += (s, e) => UIValue = Text;
        }

        public string UIValue
        {
            get { return (string)GetValue(UIValueProperty); }
            set { SetValue(UIValueProperty, value); }
        }
    }
}
