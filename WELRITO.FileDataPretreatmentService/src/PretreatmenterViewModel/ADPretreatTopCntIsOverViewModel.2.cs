/*
 * Backs a dialog in which the user narrows a selection of department groups until two limits hold:
 * at most TopCnt selected groups, and at most ItemCnt selected items within any one group. The
 * data arrives through the messenger. The constructor registers OnInit for the TopIsOver message,
 * and OnInit copies the groups, limits and initial error text, so that message must come before
 * any command runs. The click commands re-check the limits as the selection changes and flag the
 * group and the error text. CloseCommand runs Check only when confirming and then sends the result
 * as a ChooseClose message, and Dispose removes the registration.
 */
using System;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight.Messaging;
using WELRITO.Controls;
using WELRITO.Controls.Notification;
using DotNet.Utilities;
using WELRITO.Controls.Notification.Windows;
using WELRITO.FileDataPretreatmentService.Pretreatment.PretreatmenterViewModel;


namespace WELRITO.FileDataPretreatmentService.PretreatmenterViewModel
{
    public class ADPretreatTopCntIsOverViewModel : NotifyObject, IDisposable
    {
        /// <summary>
        /// 子部门集合
        /// </summary>
        private ObservableCollection<ItemGroup> _itemgroupList;

        /// <summary>
        /// 错误提示
        /// </summary>
        private string _errortip;

        /// <summary>
        /// 错误内容
        /// </summary>
        private string _errortipbak;

        /// <summary>
        /// 关闭
        /// </summary>
        public System.Windows.Input.ICommand CloseCommand
        {
            get;
            set;
        }

        /// <summary>
        /// 部门点击
        /// </summary>
        public System.Windows.Input.ICommand ItemGroupClickCommand
        {
            get; set;
        }

        /// <summary>
        /// 子元素点击
        /// </summary>
        public System.Windows.Input.ICommand ItemClickCommand
        {
            get; set;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public ADPretreatTopCntIsOverViewModel()
        {
            // The bool parameter tells confirm from cancel: cancelling closes without any check,
            // while a failed Check keeps the dialog open.
            CloseCommand = new RelayCommand<bool>(isOK =>
            {
                if (isOK && !Check())
                {
                    return;
                }

                Messenger.Default.Send<bool>(isOK,
                      MessageInfo.ChooseClose);
            });

            ItemGroupClickCommand = new RelayCommand<string>(str =>
            {
                // The command parameter is the group's name; an unknown name does nothing.
                ItemGroup group = ItemGroupList.FirstOrDefault(ItemGroup => ItemGroup.GroupName == str);
                if (group == null)
                {
                    return;
                }

                // Example: with TopCnt 2 and three groups selected, hasToolOver is true and the
                // clicked group is flagged even if its own items are within ItemCnt.
                bool hasToolOver = ItemGroupList.Count(item => item.IsSelected) > TopCnt;
                bool hasItemOver = group.Items.Count(item => item.IsSelected) > ItemCnt;
                if (hasToolOver || hasItemOver)
                {
                    group.IsOverCount = true;
                    group.HasError = true;

                    // When only the item limit is exceeded, the current error text is kept; the
                    // saved initial text is restored only for the group-count case.
                    if (hasToolOver)
                    {
                        ErrorTip = _errortipbak;
                    }
                }
                else
                {
                    group.IsOverCount = false;
                    group.HasError = false;
                    ErrorTip = string.Empty;
                }
            });

            // The parameter is an array whose first element is the group and whose second is the
            // item name. It must hold at least two elements, and a wrong type in either slot ends
            // in no action.
            ItemClickCommand = new RelayCommand<object[]>(objs =>
            {
                ItemGroup group = null;
                if (objs[0] != null)
                {
                    group = objs[0] as ItemGroup;
                }

                string itemname = string.Empty;
                if (objs[1] != null)
                {
                    itemname = objs[1] as string;
                }

                ItemData item = group != null ? group.Items.FirstOrDefault(p => p.ItemName == itemname) : null;
                if (group == null || item == null)
                {
                    return;
                }

                // Only this group's item limit is checked here; the group-count limit is left to
                // the group click and to Check.
                if (group.Items.Count(it => it.IsSelected) > ItemCnt)
                {
                    group.IsOverCount = true;
                    group.HasError = true;
                    ErrorTip = _errortipbak;
                }
                else
                {
                    group.IsOverCount = false;
                    group.HasError = false;
                    ErrorTip = string.Empty;
                }
            });


            RegistMessages();
        }

        private void RegistMessages()
        {
            // Only messages sent with the TopIsOver token reach OnInit.
            Messenger.Default.Register<TopCntIsOverMessageInfo>(this, MessageInfo.TopIsOver,
                         OnInit);
        }

        public void Dispose()
        {
            // Removing all of this instance's registrations stops further OnInit calls once the
            // dialog is gone.
            Messenger.Default.Unregister(this);
        }

        /// <summary>
        /// 部门集合(第一层)
        /// </summary>
        public ObservableCollection<ItemGroup> ItemGroupList
        {
            get
            {
                return _itemgroupList;
            }
            set
            {
                _itemgroupList = value;
                RaisePropertyChanged("ItemGroupList");
            }
        }

        /// <summary>
        /// 错误提示内容
        /// </summary>
        public string ErrorTip
        {
            get
            {
                return _errortip;
            }
            set
            {
                _errortip = value;
                RaisePropertyChanged("ErrorTip");
            }
        }

        /// <summary>
        /// 一级部门个数上限
        /// </summary>
        public int TopCnt { get; set; }

        /// <summary>
        /// 直接下属一级部门个数上限
        /// </summary>
        public int ItemCnt { get; set; }

        /// <summary>
        /// 页面初始化
        /// </summary>
        /// <param name="msginfo">消息对象</param>
        private void OnInit(TopCntIsOverMessageInfo msginfo)
        {
            // A new collection is built from the message's groups, but the group objects are
            // shared, so selection flags set here are visible to the sender.
            ItemGroupList = new ObservableCollection<ItemGroup>(msginfo.ItemGroupList);
            TopCnt = msginfo.TopCnt;
            ItemCnt = msginfo.ItemCnt;

            // 初始提示错误
            ErrorTip = msginfo.ErrorTip;
            // The initial text is saved so the click handlers can restore it after ErrorTip has
            // been cleared.
            _errortipbak = msginfo.ErrorTip;            
        }

        private bool Check()
        {
            // The group limit is checked first and returns at once, so the per-group flags are not
            // refreshed when it fails.
            if (_itemgroupList.Count(item => item.IsSelected) > TopCnt)
            {
                AutoCloseWindow.ShowDialog(string.Format(DotNet.Language.LanguagePackage.FindKey("TotalTopLevelDepOverMax"), TopCnt), 100, 300);
                return false;
            }

            // Every group's flags are recomputed here, overwriting whatever the click handlers
            // set.
            foreach (ItemGroup group in _itemgroupList)
            {
                if (group.Items.Count(p => p.IsSelected) > ItemCnt)
                {
                    group.IsOverCount = true;
                    group.HasError = true;
                }
                else
                {
                    group.IsOverCount = false;
                    group.HasError = false;
                }
            }

            if (_itemgroupList.Any(p => p.IsOverCount))
            {
                string msg = string.Empty;
                // Each name is followed by a semicolon, for example "Sales;HR;".
                _itemgroupList.Where(p => p.IsOverCount).ToList().ForEach(group => msg += group.Department.DepartmentName + ";");
                AutoCloseWindow.ShowDialog(string.Format(DotNet.Language.LanguagePackage.FindKey("TotalSubordinateDepOverMax"), msg, ItemCnt), 100, 300);
                return false;
            }

            return true;
        }
    }
}
