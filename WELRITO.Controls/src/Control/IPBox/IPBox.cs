using System.Windows.Controls;

namespace WELRITO.Controls.Control.IPBox
{
    /// <summary>
    /// IP address input of the parameter editor (DataUnitControlFactory binds the parameter's UI
    /// value to its Text, two way). Written from its callers: a text box.
    /// </summary>
    public class IPBox : TextBox
    {
    }
}
