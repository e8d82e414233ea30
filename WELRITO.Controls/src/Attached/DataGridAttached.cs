/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
using System.Windows;

namespace WELRITO.Controls.Attached
{
    public class DataGridAttached
    {
        public DataGridAttached()
        { }
    }
}
