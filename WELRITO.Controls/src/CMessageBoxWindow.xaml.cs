/*
 * Code-behind for the modal dialog that CMessageBox shows. It exposes the message, icon kind, OK
 * brush and the four button visibilities as dependency properties, which its XAML binds through
 * DataContext = this. Each button handler writes Result and then closes the window, so the caller
 * learns the choice by reading Result after ShowDialog returns. Result is a plain property, not a
 * dependency property, because nothing binds to it.
 */
using System.Windows;
using System.Windows.Media;

namespace WELRITO.Controls
{
    public partial class CMessageBoxWindow : BaseDialogWindow
    {
        /// <summary>
        /// These properties are registered with null metadata, so each starts at its type's
        /// default. For the Visibility properties that default is Visible, which means all four
        /// buttons show unless CMessageBox.SetButtonVisibility assigns them.
        /// </summary>
        public static readonly DependencyProperty MessageProperty
            = DependencyProperty.Register("Message", typeof(string), typeof(CMessageBoxWindow), null);
        public static readonly DependencyProperty BoxImageProperty
            = DependencyProperty.Register("BoxImage", typeof(CMessageBoxImage), typeof(CMessageBoxWindow), null);
        public static readonly DependencyProperty OKButtonVisibilityProperty
            = DependencyProperty.Register("OKButtonVisibility", typeof(Visibility), typeof(CMessageBoxWindow), null);
        /// <summary>
        /// The metadata holds a single blue brush that every window shares until OKButtonBackGround
        /// is set, as CMessageBox does when isOkRed is true.
        /// </summary>
        public static readonly DependencyProperty OKButtonBackGroundProperty
            = DependencyProperty.Register("OKButtonBackGround", typeof(Brush), typeof(CMessageBoxWindow),
                new PropertyMetadata(new SolidColorBrush(Color.FromRgb(51, 97, 145))));
        public static readonly DependencyProperty CancelButtonVisibilityProperty
            = DependencyProperty.Register("CancelButtonVisibility", typeof(Visibility), typeof(CMessageBoxWindow), null);
        public static readonly DependencyProperty YesButtonVisibilityProperty
            = DependencyProperty.Register("YesButtonVisibility", typeof(Visibility), typeof(CMessageBoxWindow), null);
        public static readonly DependencyProperty NoButtonVisibilityProperty
            = DependencyProperty.Register("NoButtonVisibility", typeof(Visibility), typeof(CMessageBoxWindow), null);

        public CMessageBoxWindow()
        {
            InitializeComponent();
            // Makes the XAML bindings resolve against this window's own properties by name.
            this.DataContext = this;
            // The title-bar close button reports None, the same value as closing without using a
            // button.
            btnClose.Click += (s, e) =>
            {
                Result = CMessageBoxResult.None;
                this.Close();
            };
            btnCancel.Click += (s, e) =>
            {
                Result = CMessageBoxResult.Cancel;
                this.Close();
            };
            btnOK.Click += (s, e) =>
            {
                Result = CMessageBoxResult.OK;
                this.Close();
            };
            btnYes.Click += (s, e) =>
            {
                Result = CMessageBoxResult.Yes;
                this.Close();
            };
            btnNo.Click += (s, e) =>
            {
                Result = CMessageBoxResult.No;
                this.Close();
            };
            // Start value, so any close that doesn't pass through a button handler reports None.
            Result = CMessageBoxResult.None;
        }

        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }
        public CMessageBoxImage BoxImage
        {
            get { return (CMessageBoxImage)GetValue(BoxImageProperty); }
            set { SetValue(BoxImageProperty, value); }
        }
        public Visibility OKButtonVisibility
        {
            get { return (Visibility)GetValue(OKButtonVisibilityProperty); }
            set { SetValue(OKButtonVisibilityProperty, value); }
        }
        public Brush OKButtonBackGround
        {
            get { return (Brush)GetValue(OKButtonBackGroundProperty); }
            set { SetValue(OKButtonBackGroundProperty, value); }
        }
        public Visibility CancelButtonVisibility
        {
            get { return (Visibility)GetValue(CancelButtonVisibilityProperty); }
            set { SetValue(CancelButtonVisibilityProperty, value); }
        }
        public Visibility YesButtonVisibility
        {
            get { return (Visibility)GetValue(YesButtonVisibilityProperty); }
            set { SetValue(YesButtonVisibilityProperty, value); }
        }
        public Visibility NoButtonVisibility
        {
            get { return (Visibility)GetValue(NoButtonVisibilityProperty); }
            set { SetValue(NoButtonVisibilityProperty, value); }
        }
        public CMessageBoxResult Result
        {
            get;
            set;
        }
    }
}
