/*
 * Lets the user pick a product model from the list held by the ModelNumberFactory singleton and
 * publishes the choice through the ProType dependency property, so a parent can bind to it. The
 * control sets itself as its own DataContext, so bindings with no explicit source resolve against
 * its own properties and commands. A selection, whether through ProductTypeSelectedItem or
 * SelectionChangedCommand, writes ProType. The settings button opens a dialog and, only when that
 * dialog returns true, reloads the shared list, re-announces it and moves the combo box back to
 * its first entry.
 */
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.ParamTemplateBiz.View;
using GalaSoft.MvvmLight.Command;

namespace WELRITO.ParamTemplateBiz
{
    /// <summary>
    /// 产品型号选择
    /// </summary>
    public partial class BusinessStructSelectCtl : UserControl, INotifyPropertyChanged
    {
        #region Event & Notify
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Public so callers can force a refresh by name, as Btn_Set_Click does for ProductTypes
        /// after a reload; it does nothing when no handler is attached.
        /// </summary>
        public void RaisePropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion //Event End

        #region BindProperty
        /// <summary>
        /// 绑定选中值
        /// </summary>
        public static readonly DependencyProperty ProTypeProperty = DependencyProperty.Register("ProType", typeof(G2ModelNumber), typeof(BusinessStructSelectCtl));

        /// <summary>
        /// 型号属性
        /// </summary>
        public G2ModelNumber ProType
        {
            // The value lives in the dependency property store, so a binding from a parent control
            // receives each assignment made inside this class.
            get { return (G2ModelNumber)GetValue(ProTypeProperty); }
            set { SetValue(ProTypeProperty, value); }
        }
        #endregion

        #region Command
        /// <summary>
        /// 选择改变命令
        /// </summary>
        public RelayCommand<object> SelectionChangedCommand { get; private set; }

        /// <summary>
        /// 勾选命令
        /// </summary>
        public RelayCommand<bool> CheckedCommand { get; private set; }
        #endregion

        /// <summary>
        /// 型号集
        /// </summary>
        public ICollection<G2ModelNumber> ProductTypes
        {
            // Read through the factory singleton on every get, so raising PropertyChanged for this
            // name after a reload makes bindings fetch the list again.
            get { return ModelNumberFactory.Instance.ModelNumbers; }
        }

        /// <summary>
        /// 型号选中项
        /// </summary>
        public G2ModelNumber ProductTypeSelectedItem
        {
            get { return _productTypeSelectedItem; }
            set
            {
                _productTypeSelectedItem = value;
                // Mirrors the selection into ProType, including null, so the bound property
                // follows whatever is selected here.
                ProType = _productTypeSelectedItem;
                RaisePropertyChanged("ProductTypeSelectedItem");
            }
        }
        private G2ModelNumber _productTypeSelectedItem = null;

        public BusinessStructSelectCtl()
        {
            InitializeComponent();
            this.DataContext = this;
            // ProType starts as the first model, or null for an empty list;
            // _productTypeSelectedItem stays null here, so the two can differ until a selection is
            // made.
            ProType = ProductTypes.FirstOrDefault();
            SelectionChangedCommand = new RelayCommand<object>(OnSelectionChanged);

            // Language 0 shows the Model text and 1 shows ModelEn; any other value leaves
            // DisplayMemberPath unchanged.
            if (Data.Language.LanguageSetting.CurrentLanguage == 0)
            {
                cmbProductType.DisplayMemberPath = "Model";
            }
            else if (Data.Language.LanguageSetting.CurrentLanguage == 1)
            {
                cmbProductType.DisplayMemberPath = "ModelEn";
            }

            btn_Set.Click += Btn_Set_Click;
        }

        void Btn_Set_Click(object sender, RoutedEventArgs e)
        {
            SettingMNView settingMNView = new SettingMNView();
            bool? settingResult = settingMNView.ShowDialog();

            // ShowDialog returns a nullable bool, so both false and null skip the reload and keep
            // the current list.
            if (settingResult == true)
            {
                ModelNumberFactory.Instance.ReadLoadModelNumbers();
                RaisePropertyChanged("ProductTypes");
                cmbProductType.SelectedIndex = 0;               
            }
        }

        public void OnSelectionChanged(object selectItem)
        {
            // A null item is ignored, so clearing the combo box leaves the last ProType in place.
            if (selectItem == null) return;

            // An item that is not a G2ModelNumber becomes null through the cast and is written to
            // ProType as null.
            G2ModelNumber smallWorkTypeItem = selectItem as G2ModelNumber;
            ProType = smallWorkTypeItem;
        }
    }
}
