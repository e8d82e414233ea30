/*
 * Holds the text, caption, button set and icon for one message box, set either one property at a
 * time or all together through the four-argument constructor.
 */
namespace WELRITO.Controls
{
    public class CMessage
    {
        public string Message
        {
            get;
            set;
        }

        public string Caption
        {
            get;
            set;
        }
        public CMessageBoxButton CMessageBoxButton
        {
            get;
            set;
        }
        public CMessageBoxImage CMessageBoxImage
        {
            get;
            set;
        }

        public CMessage()
        {

        }
        public CMessage(string message, string caption, CMessageBoxButton cMessageBoxButton, CMessageBoxImage cMessageBoxImage)
        {
            this.Message = message;
            this.Caption = caption;
            this.CMessageBoxButton = cMessageBoxButton;
            this.CMessageBoxImage = cMessageBoxImage;
        }
    }
}
