/*
 * Backs a dialog in which the user trims a department selection until the count returned by
 * GetAllDepartmentCount(false), summed over the top-level departments, is no more than TotalCnt.
 * OnInit, registered for the TotalCntIsOver message in the constructor, supplies the departments
 * and the limit and must arrive before any command runs. ItemClickCommand recomputes the sum after
 * each click and sets ErrorTip and HasError. CloseCommand repeats the limit test through Check
 * only when confirming and then sends the result as a ChooseClose message.
 */
using System;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight.Messaging;
using WELRITO.Controls;
using WELRITO.Controls.Notification.Windows;
using WELRITO.FileDataPretreatmentService.Pretreatment.PretreatmenterViewModel;

namespace WELRITO.FileDataPretreatmentService.PretreatmenterViewModel
{
    public class ADPretreatTotalCntIsOverViewModel : NotifyObject, IDisposable
    {
        /// <summary>
        /// 部门集合(第一层)
        /// </summary>
        private ObservableCollection<Department> _departmentList;   

        /// <summary>
        /// 错误提示
        /// </summary>
        private string _errortip;

        /// <summary>
        /// 有错误
        /// </summary>
        private bool _haserror;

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
        public System.Windows.Input.ICommand ItemClickCommand
        {
            get; set;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public ADPretreatTotalCntIsOverViewModel()
        {
            // Cancelling closes without checking; a confirm that fails Check leaves the dialog
            // open.
            CloseCommand = new RelayCommand<bool>(isOK =>
            {
                if (isOK && !Check())
                {
                    return;
                }
                Messenger.Default.Send<bool>(isOK,
                      MessageInfo.ChooseClose);
            });

            ItemClickCommand = new RelayCommand(() =>
            {
                int hasselcount = 0;
                // The sum runs over the top-level departments only; any nesting is left to
                // GetAllDepartmentCount.
                _departmentList.ToList().ForEach(d => hasselcount += d.GetAllDepartmentCount(false));
                // A total equal to TotalCnt is allowed.
                if (hasselcount > TotalCnt)
                {
                    ErrorTip = string.Format("部门总数超过{0}，请选择需要导入的部门。", TotalCnt);
                    HasError = true;
                    return;
                }

                int allcnt = 0;
                // Example: with TotalCnt 10, false-counts summing to 8 and true-counts to 12 show
                // 8 selected and 4 unselected. With a false-count of 11 instead, the over-limit
                // text is shown and this line is not reached.
                _departmentList.ToList().ForEach(d => allcnt += d.GetAllDepartmentCount(true));
                ErrorTip = string.Format("已选部门数：{0}，未选部门数：{1}", hasselcount, allcnt - hasselcount);
                HasError = false;
            });

            RegistMessages();
        }

        private void RegistMessages()
        {
            Messenger.Default.Register<TotalCntIsOverMessageInfo>(this, MessageInfo.TotalCntIsOver,
                         OnInit);
        }

        /// <summary>
        /// Removes every registration of this instance, so OnInit is not called after the dialog
        /// closes.
        /// </summary>
        public void Dispose()
        {
            Messenger.Default.Unregister(this);
        }

        /// <summary>
        /// 部门集合(第一层)
        /// </summary>
        public ObservableCollection<Department> DepartmentList
        {
            get
            {
                return _departmentList;
            }
            set
            {
                _departmentList = value;
                RaisePropertyChanged("DepartmentList");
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
        /// 部门有错误
        /// </summary>
        public bool HasError
        {
            get
            {
                return _haserror;
            }
            set
            {
                _haserror = value;
                RaisePropertyChanged("HasError");
            }
        }

        /// <summary>
        /// 部门个数上限
        /// </summary>
        public int TotalCnt { get; set; }

        /// <summary>
        /// 页面初始化
        /// </summary>
        /// <param name="msginfo">消息对象</param>
        private void OnInit(TotalCntIsOverMessageInfo msginfo)
        {
            // Copies the department references into a new collection, so selection changes made
            // here are seen by the sender.
            DepartmentList = new ObservableCollection<Department>(msginfo.DepartmentList);
            TotalCnt = msginfo.TotalCnt;
        }

        private bool Check()
        {
            int count = 0;
            // Uses the same sum as ItemClickCommand, so the on-screen tip and the close check
            // agree on the total.
            _departmentList.ToList().ForEach(d => count += d.GetAllDepartmentCount(false));
            if (count > TotalCnt)
            {
                AutoCloseWindow.ShowDialog(string.Format(DotNet.Language.LanguagePackage.FindKey("TotalDepOverMax"), TotalCnt), 100, 300);
                return false;
            }

            return true;
        }
    }
}
