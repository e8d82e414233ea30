/*
 * A ListBoxItem subclass with Title and ImageSource Icon dependency properties for its default
 * style, plus an AttachObject property that holds any caller data. The constructor sets
 * DefaultStyleKey so this type's own style is used.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WELRITO.Controls
{
    public class MenuIcon : ListBoxItem
    {        
        public MenuIcon()
            : base()
        {
            this.DefaultStyleKey = typeof(MenuIcon);
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        //自定义属性
        public Object AttachObject { get; set; }
        /// <summary>
        /// Null metadata gives both properties a null default and no change callback.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(MenuIcon), null);
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(ImageSource), typeof(MenuIcon), null);
    }
    }
