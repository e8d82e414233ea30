/*
 * Extends Button with four string properties naming the icons for its normal, mouse-over, pressed
 * and disabled states, each defaulting to null. The control adds no logic of its own. Its default
 * style, keyed by this type, decides how the strings are turned into images and when each one is
 * shown.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRITO.Controls
{
    public class ImageButton : Button
    {
        /// <summary>
        /// The icons are plain strings, not ImageSource values, so the template that uses them must
        /// convert them itself.
        /// </summary>
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
            "Icon",
            typeof (string),
            typeof (ImageButton),
            new PropertyMetadata(null));
        public static readonly DependencyProperty MouseOverIconProperty = DependencyProperty.Register(
            "MouseOverIcon",
            typeof (string),
            typeof (ImageButton),
            new PropertyMetadata(null));
        public static readonly DependencyProperty PressedIconProperty = DependencyProperty.Register(
            "PressedIcon",
            typeof (string),
            typeof (ImageButton),
            new PropertyMetadata(null));
        public static readonly DependencyProperty DisabledIconProperty = DependencyProperty.Register(
            "DisabledIcon",
            typeof (string),
            typeof (ImageButton),
            new PropertyMetadata(null));

        public ImageButton()
        {
            // Without this key the control would pick up Button's default style and ignore the
            // icon properties.
            DefaultStyleKey = typeof (ImageButton);
        }

        public string Icon
        {
            get { return (string)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public string MouseOverIcon
        {
            get { return (string) GetValue(MouseOverIconProperty); }
            set { SetValue(MouseOverIconProperty, value); }
        }

        public string PressedIcon
        {
            get { return (string) GetValue(PressedIconProperty); }
            set { SetValue(PressedIconProperty, value); }
        }

        public string DisabledIcon
        {
            get { return (string) GetValue(DisabledIconProperty); }
            set { SetValue(DisabledIconProperty, value); }
        }

    }
}
