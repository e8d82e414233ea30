/*
 * User control holding a group name shown in its label, the group's parameters as a list and as a
 * dictionary keyed by int, and counters for adding entries. The shown code sets the label and has
 * no other logic.
 */
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace WELRITO.ParamControls.UIPage.BasicParam
{
    /// <summary>
    /// NameNumIncreaseUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class NameNumIncreaseUserControl : UserControl
    {
        public NameNumIncreaseUserControl()
        {
            InitializeComponent();
          
        }
     
        private string _groupname;

       
        public List<ParamBase> AllGroupParams = new List<ParamBase>();//所有参数
        public Dictionary<int, List<ParamBase>> AllGroupParamsData = new Dictionary<int, List<ParamBase>>();//所有参数

        public string GroupName
        {
            get { return _groupname; }
            // The label named groupname shows the new value at once.
            set { _groupname = value;
                this.groupname.Content = value;
            }
        }

        public int HasAddNum { get; set; }

        public int CanAddNum { get; set; }

        public int CurIndex { get; set; }

        public int BlockId { get; set; }

    }
}
