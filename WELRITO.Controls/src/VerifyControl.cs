/*
 * A UserControl base that adds IsError and ErrorMsg dependency properties, so derived controls and
 * their styles can bind to a validation state.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRITO.Controls
{
    public class VerifyControl : UserControl
    {
        public VerifyControl()
        {
        }
        
       
        /// <summary>
        /// IsError defaults to false; ErrorMsg is registered without metadata, so it starts as
        /// null.
        /// </summary>
        public static readonly DependencyProperty IsErrorProperty =
          DependencyProperty.Register("IsError", typeof(bool), typeof(VerifyControl), new PropertyMetadata(false));

        public static readonly DependencyProperty ErrorMsgProperty =
          DependencyProperty.Register("ErrorMsg", typeof(string), typeof(VerifyControl), null);

        public bool IsError
        {
            get
            {
                return (bool)this.GetValue(IsErrorProperty);
            }
            set
            {
                this.SetValue(IsErrorProperty, value);
            }
        }

        public string ErrorMsg
        {
            get
            {
                return (string)this.GetValue(ErrorMsgProperty);
            }
            set
            {
                this.SetValue(ErrorMsgProperty, value);
            }
        }
    }
}
