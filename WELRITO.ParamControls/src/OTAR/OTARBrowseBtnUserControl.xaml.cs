/*
 * User control whose Text dependency property holds a file path and mirrors it into a ParamBase
 * and an inner text box. On each change, OnTextChanged pushes the value into the parameter found
 * in Tag and refreshes the text box and import button.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CommonBase.BaseDefine;
using DBService.DBData;
using DotNet.Language;
using DotNet.Log4Net.LogBuilder;
using WELRITO.Config;
using WELRITO.ComplexRule;
using WELRITO.Controls;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.Language;
using DBService;
using WELRITO.ModuleManager;
using GalaSoft.MvvmLight.Messaging;
using CommonServiceLocator;

namespace WELRITO.ParamControls.OTAR
{
    /// <summary>
    /// OTARBrowseBtnUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class OTARBrowseBtnUserControl : UserControl
    {
      

        public OTARBrowseBtnUserControl()
        {
            InitializeComponent();
        }

        public string Text
        {
            get { return (string)this.GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly DependencyProperty TextProperty =
                DependencyProperty.Register(
                    "Text",
                    typeof(String),
                    typeof(OTARBrowseBtnUserControl),
                    new PropertyMetadata(string.Empty, OnTextChanged));
        /// <summary>
        /// Taken from Tag on the first change where Tag holds a ParamBase, then kept, so later Tag
        /// changes are not picked up.
        /// </summary>
        private ParamBase _currentParamBase;

        private static void OnTextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            OTARBrowseBtnUserControl otarfileSelect = sender as OTARBrowseBtnUserControl;

            if (otarfileSelect._currentParamBase == null)
                otarfileSelect._currentParamBase = otarfileSelect.Tag as ParamBase;
            if (otarfileSelect._currentParamBase != null)
                otarfileSelect._currentParamBase.SetUIValue(otarfileSelect.Text);
            // The box is overwritten and the import button enabled only when the trimmed box text
            // differs, for example box "" and Text "C:\k.dat". Equal text leaves the button state
            // unchanged.
            if (otarfileSelect.textBox.Text.Trim() != otarfileSelect.Text)
            {
                otarfileSelect.textBox.Text = otarfileSelect.Text;
                otarfileSelect.ImportBtn.IsEnabled = true;

            }
          
        }

        private void browseBtn_Click(object sender, RoutedEventArgs e)
        {
            
        }


    }


    

}
