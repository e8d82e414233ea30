/*
 * Hosts a parameter editing page and, when its panel gains focus, tells a documentation view which
 * parameter is current. Title and CurrentParamElement are dependency properties, and the
 * constructor makes the control its own DataContext so the XAML can bind to them. The focus
 * handler finds a ParamBase either from a routed event's original source or from a
 * ParamElementEventArgs element. It then passes that ParamBase, together with the current
 * template's model number, to the view model behind parameterDocView.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using WELRITO.Data.BusinessData;

namespace WELRITO.ParamControls
{
    /// <summary>
    /// Interaction logic for UIPageParamEditorCtl.xaml
    /// </summary>
    public partial class UIPageParamEditorCtl : UserControl
    {
        public static readonly DependencyProperty TitleProperty =
           DependencyProperty.Register("Title"
           , typeof(string), typeof(UIPageParamEditorCtl), null);

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public static readonly DependencyProperty CurrentParamElementProperty =
          DependencyProperty.Register("CurrentParamElement"
          , typeof(FrameworkElement), typeof(UIPageParamEditorCtl), null);

        public FrameworkElement CurrentParamElement
        {
            get { return (FrameworkElement)GetValue(CurrentParamElementProperty); }
            set { SetValue(CurrentParamElementProperty, value); }
        }

        public WELRITO.Data.BusinessData.TemplateBase CurrentTemplate
        {
            get;
             
            // Only this class can assign the template; while it is null, the focus handler passes
            // a null model number.
            private set;
        }

        public DBService.DBData.DbUiPage UiPage { get; set; }
       
        public UIPageParamEditorCtl()
        {
            InitializeComponent();

            // Without this, bindings in the XAML to Title and CurrentParamElement would resolve
            // against an inherited context instead of this control.
            DataContext = this;
        }

        void StackPanel_GotFocus(object sender, EventArgs e)
        {
            ParamBase pBase = null;
            if (e is RoutedEventArgs)
            {
                RoutedEventArgs ev = e as RoutedEventArgs;

                // Focus landing on a combo box item is ignored, so opening a dropdown leaves the
                // current documentation unchanged.
                if (ev.OriginalSource is ComboBoxItem)
                    return;
                // The parameter comes from the focused element's DataContext; any other kind of
                // data context leaves pBase null.
                pBase = (ev.OriginalSource as FrameworkElement).DataContext as ParamBase;
            }
            else if (e is ParamElementEventArgs && e is ParamElementEventArgs)
            {
                pBase = (e as ParamElementEventArgs).Element.CurrentParamBase;
            }

            ParameterDocumentViewModel context = parameterDocView.DataContext as ParameterDocumentViewModel;
            // A focus event with no parameter still updates the view, passing null to clear the
            // current document.
            if (pBase == null)
            {
                context.SetCurrentParamDoc(null,CurrentTemplate==null?null:CurrentTemplate.ModelNumber);
                return;
            }

            context.SetCurrentParamDoc(pBase, CurrentTemplate == null ? null : CurrentTemplate.ModelNumber);
        }
    }
}
