/*
 * A Button subclass carrying four string icon values for the normal, mouse-over, pressed and
 * disabled states, each defaulting to null. The constructor points DefaultStyleKey at this type,
 * so WPF looks up this control's own default style. Any use of the icons happens in that style,
 * not in this class.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRITO.Controls
{
    public class ImageButton : Button
    {       
        public ImageButton()
            : base()
        {            
            // Without this key the control would pick up the plain Button style and ignore the
            // icon properties.
            this.DefaultStyleKey = typeof(ImageButton);
        }        
        
        public string Icon
        {
            get { return (string)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public string MouseOverIcon
        {
            get { return (string)GetValue(MouseOverIconProperty); }
            set { SetValue(MouseOverIconProperty, value); }
        }

        public string PressedIcon
        {
            get { return (string)GetValue(PressedIconProperty); }
            set { SetValue(PressedIconProperty, value); }
        }

        public string DisabledIcon
        {
            get { return (string)GetValue(DisabledIconProperty); }
            set { SetValue(DisabledIconProperty, value); }
        }


        /// <summary>
        /// A null default means no icon until one is set.
        /// </summary>
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(string), typeof(ImageButton), new PropertyMetadata(null));
            
        public static readonly DependencyProperty MouseOverIconProperty = DependencyProperty.Register("MouseOverIcon", typeof(string), typeof(ImageButton), new PropertyMetadata(null));

        public static readonly DependencyProperty PressedIconProperty = DependencyProperty.Register("PressedIcon", typeof(string), typeof(ImageButton), new PropertyMetadata(null));

        public static readonly DependencyProperty DisabledIconProperty = DependencyProperty.Register("DisabledIcon", typeof(string), typeof(ImageButton), new PropertyMetadata(null));
    }
}
