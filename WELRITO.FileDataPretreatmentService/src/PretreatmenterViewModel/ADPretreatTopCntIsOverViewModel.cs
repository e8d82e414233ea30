/*
 * Backs a dialog that trims department groups to two limits: at most TopCnt selected groups, and
 * at most ItemCnt selected items inside any one group. The constructor wires the commands and
 * registers for the TopIsOver message. OnInit copies that message's payload into the list, the
 * limits and the error tip, so the message must arrive after construction and before any command
 * runs. The click commands re-evaluate the limits to flag groups, and CloseCommand validates with
 * Check before sending the user's choice under ChooseClose. Dispose unregisters from the
 * messenger.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using WELRITO.Controls;
using WELRITO.FileDataPretreatmentService.Pretreatment.PretreatmenterViewModel;

namespace WELRITO.FileDataPretreatmentService.PretreatmenterViewModel
{
    public class ADPretreatTopCntIsOverViewModel : NotifyObject, System.IDisposable
    {
        public ADPretreatTopCntIsOverViewModel()
        {
            // A false result is sent straight away; true is sent only when Check passes.
            CloseCommand = new GalaSoft.MvvmLight.Command.RelayCommand<bool>((isOK) =>
            {
                if (isOK && !Check())
                {
                    return;
                }
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(isOK, MessageInfo.ChooseClose);
            });

            // Called with a group name, and an unknown name does nothing. The group is flagged
            // when either limit is exceeded, but the saved tip is shown again only for the
            // group-count limit, so an item-count breach alone leaves the current tip. For
            // example, with TopCnt 3 and four groups selected, the clicked group is flagged and
            // the tip is restored.
            ItemGroupClickCommand = new GalaSoft.MvvmLight.Command.RelayCommand<string>(str =>
            {
                var itemgrop = ItemGroupList.FirstOrDefault(ItemGroup => ItemGroup.GroupName == str);
                if (itemgrop == null)
                {
                    return;
                }
                var topover = (ItemGroupList.Count(item => item.IsSelected) > TopCnt);
                var inover = (itemgrop.Items.Count(item => item.IsSelected) > ItemCnt);
                if (topover || inover)
                {
                    itemgrop.IsOverCount = true;
                    itemgrop.HasError = true;
                    if (topover)
                    {
                        ErrorTip = _errortipbak;
                    }
                }
                else
                {
                    itemgrop.IsOverCount = false;
                    itemgrop.HasError = false;
                    ErrorTip = string.Empty;
                }
            });

            // Expects the group and the clicked item's name as the first two array entries. The
            // name must match an item in that group, or nothing happens. Only that group's item
            // limit is rechecked here.
            ItemClickCommand = new GalaSoft.MvvmLight.Command.RelayCommand<object[]>((objs) =>
            {
                ItemGroup itemgrop = null;
                if (objs[0] != null)
                {
                    itemgrop = objs[0] as ItemGroup;
                }
                var itemname = string.Empty;
                if (objs[1] != null)
                {
                    itemname = objs[1] as string;
                }
                var item = itemgrop == null ? null : itemgrop.Items.FirstOrDefault(p => p.ItemName == itemname);
                if (itemgrop == null || item == null)
                {
                    return;
                }
                if (itemgrop.Items.Count(p => p.IsSelected) > ItemCnt)
                {
                    itemgrop.IsOverCount = true;
                    itemgrop.HasError = true;
                    ErrorTip = _errortipbak;
                }
                else
                {
                    itemgrop.IsOverCount = false;
                    itemgrop.HasError = false;
                    ErrorTip = string.Empty;
                }
            });

            RegistMessages();
        }

        private void RegistMessages()
        {
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<TopCntIsOverMessageInfo>(this,
                MessageInfo.TopIsOver, OnInit);
        }

        public void Dispose()
        {
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister(this);
        }

        public ICommand CloseCommand { get; set; }
        public ICommand ItemGroupClickCommand { get; set; }
        public ICommand ItemClickCommand { get; set; }
        private ObservableCollection<ItemGroup> _itemgroupList;
        public ObservableCollection<ItemGroup> ItemGroupList
        {
            get { return _itemgroupList; }
            set { _itemgroupList = value; this.RaisePropertyChanged("ItemGroupList"); }
        }

        private string _errortip;
        public string ErrorTip
        {
            get { return _errortip; }
            set { _errortip = value; this.RaisePropertyChanged("ErrorTip"); }
        }

        /// <summary>
        /// Copy of the initial error tip, restored when a limit is exceeded again after the tip was
        /// cleared.
        /// </summary>
        private string _errortipbak;

        public int TopCnt { get; set; }
        public int ItemCnt { get; set; }

        private void OnInit(TopCntIsOverMessageInfo msginfo)
        {
            ItemGroupList = new ObservableCollection<ItemGroup>(msginfo.ItemGroupList);
            TopCnt = msginfo.TopCnt;
            ItemCnt = msginfo.ItemCnt;
            ErrorTip = msginfo.ErrorTip;
            _errortipbak = msginfo.ErrorTip;
        }

        /// <summary>
        /// Stops at the first failing rule. Too many selected groups shows one dialog. Otherwise
        /// every group's flags are recomputed, and all groups over ItemCnt are listed by department
        /// name, each followed by a semicolon, for example A;B;.
        /// </summary>
        private bool Check()
        {
            if (_itemgroupList.Count(item => item.IsSelected) > TopCnt)
            {
                AutoCloseWindow.ShowDialog(string.Format(DotNet.Language.LanguagePackage.FindKey("TotalTopLevelDepOverMax"), TopCnt), 100, 300);
                return false;
            }

            foreach (var item in _itemgroupList)
            {
                if (item.Items.Count(d => d.IsSelected) > ItemCnt)
                {
                    item.IsOverCount = true;
                    item.HasError = true;
                }
                else
                {
                    item.IsOverCount = false;
                    item.HasError = false;
                }
            }

            if (_itemgroupList.Any(p => p.IsOverCount))
            {
                var msg = string.Empty;
                _itemgroupList.Where(p => p.IsOverCount).ToList().ForEach(group =>
                {
                    msg += group.Department.DepartmentName + ";";
                });

                AutoCloseWindow.ShowDialog(string.Format(DotNet.Language.LanguagePackage.FindKey("TotalSubordinateDepOverMax"), msg, ItemCnt), 100, 300);
                return false;
            }

            return true;
        }
    }
}
