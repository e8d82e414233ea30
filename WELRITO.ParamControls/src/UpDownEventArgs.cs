/*
 * Event data for a spinner step: CurrentValue holds the value before the step and IsIncrement its
 * direction, which LongUpDownEx sets to true for increments and false for decrements.
 */
using WELRITO.Controls;
using WELRITO.Data.BusinessData;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;

namespace WELRITO.ParamControls
{
    public class UpDownEventArgs<T> : System.EventArgs
    {
        public bool IsIncrement { get; set; }
        public T CurrentValue { get; set; }
        public UpDownEventArgs(T value,bool isIncrement)
        {
            this.CurrentValue = value;
            this.IsIncrement = isIncrement;
        }
    }
}
