/*
 * Adds a Title, an ImageSource Icon and an untyped AttachObject to ListBoxItem, styled by its own
 * default style key. Title and Icon are dependency properties that can be bound and styled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WELRITO.Controls
{
    public class MenuIcon : ListBoxItem
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(
                "Title",
                typeof (string),
                typeof (MenuIcon),
                null);

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public static readonly DependencyProperty IconProperty =
           DependencyProperty.Register(
               "Icon",
               typeof(ImageSource),
               typeof(MenuIcon),
               null);

        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public MenuIcon()
        {
            DefaultStyleKey = typeof (MenuIcon);
        }
        /// <summary>
        /// A plain field behind AttachObject. It raises no change notification, so bindings do not
        /// see later assignments.
        /// </summary>
        private object _attachObject;

        public object AttachObject
        {
            get { return _attachObject; }
            set { this._attachObject = value; }
        }
    }
}
