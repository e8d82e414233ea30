/*
 * Backs a dialog that limits the total number of selected departments across several department
 * trees to TotalCnt. OnInit receives the trees and the limit through the TotalCntIsOver message
 * registered in the constructor. ItemClickCommand recounts the selection and updates the error tip
 * and flag. CloseCommand sends the user's choice under ChooseClose, checking the limit first when
 * the choice is OK, and Dispose unregisters from the messenger.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using WELRITO.Controls;
using WELRITO.FileDataPretreatmentService.Pretreatment.PretreatmenterViewModel;

namespace WELRITO.FileDataPretreatmentService.PretreatmenterViewModel
{
    public class ADPretreatTotalCntIsOverViewModel : NotifyObject, System.IDisposable
    {
        public ADPretreatTotalCntIsOverViewModel()
        {
            // A false result is sent at once; true is sent only after Check passes.
            CloseCommand = new GalaSoft.MvvmLight.Command.RelayCommand<bool>((isOK) =>
            {
                if (isOK && !Check())
                {
                    return;
                }
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(isOK, MessageInfo.ChooseClose);
            });

            // Counts the selected nodes in every tree. Over the limit, the tip reports the limit
            // and HasError is set. Otherwise the tip shows selected and unselected counts, taken
            // from a second count of all nodes. For example, 40 selected of 60 with TotalCnt 50
            // shows 40 and 20.
            ItemClickCommand = new GalaSoft.MvvmLight.Command.RelayCommand(() =>
            {
                var hasselcount = 0;
                _departmentList.ToList().ForEach(d =>
                {
                    hasselcount += d.GetAllDepartmentCount();
                });
                if (hasselcount > TotalCnt)
                {
                    ErrorTip = string.Format("部门总数超过{0}，请选择需要导入的部门。", TotalCnt);
                    HasError = true;
                }
                else
                {
                    var allcnt = 0;
                    _departmentList.ToList().ForEach(d =>
                    {
                        allcnt += d.GetAllDepartmentCount(alldep:true);
                    });
                    ErrorTip = string.Format("已选部门数：{0}，未选部门数：{1}", hasselcount, allcnt - hasselcount);
                    HasError = false;
                }
            });
            RegistMessages();
        }

        private void RegistMessages()
        {
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<TotalCntIsOverMessageInfo>(this,
                MessageInfo.TotalCntIsOver, OnInit);
        }

        public void Dispose()
        {
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister(this);
        }

        public ICommand CloseCommand { get; set; }
        public ICommand ItemClickCommand { get; set; }
        private ObservableCollection<Department> _departmentList;
        public ObservableCollection<Department> DepartmentList
        {
            get { return _departmentList; }
            set
            {
                _departmentList = value;
                this.RaisePropertyChanged("DepartmentList");
            }
        }
        private string _errortip;
        public string ErrorTip
        {
            get
            {
                return _errortip;
            }
            set
            {
                _errortip = value;
                this.RaisePropertyChanged("ErrorTip");
            }
        }

        private bool _haserror;
        public bool HasError
        {
            get
            {
                return _haserror;
            }
            set
            {
                _haserror = value;
                this.RaisePropertyChanged("HasError");
            }
        }

        public int TotalCnt { get; set; }

        /// <summary>
        /// ErrorTip is not set here, so it stays unset until the first item click.
        /// </summary>
        private void OnInit(TotalCntIsOverMessageInfo msginfo)
        {
            DepartmentList = new ObservableCollection<Department>(msginfo.DepartmentList);
            TotalCnt = msginfo.TotalCnt;
        }

        /// <summary>
        /// Uses the same selected-node count as ItemClickCommand, so both agree on whether the
        /// limit is exceeded. A count equal to the limit passes.
        /// </summary>
        private bool Check()
        {
            int count = 0;
            _departmentList.ToList().ForEach(d => count += d.GetAllDepartmentCount());
            if (count > TotalCnt)
            {
                AutoCloseWindow.ShowDialog(string.Format(DotNet.Language.LanguagePackage.FindKey("TotalDepOverMax"), TotalCnt), 100, 300);
                return false;
            }

            return true;
        }
    }
}
