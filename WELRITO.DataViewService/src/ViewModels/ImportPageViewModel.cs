/*
 * View model for the import page, driven by two Messenger messages. An InitImportViewModel message
 * carrying a FileBusinessData is converted by ViewConvertHelper and assigned to FileData, whose
 * setter rebuilds PageList on the UI thread. An ImportInfo message carrying a ViewInfo decides
 * whether the dialog window may close or must stay open with a validation error. Clicking a title
 * marks one BaseData in PageList as selected and shows it through SelectDataSource. Dispose
 * removes both registrations made in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Sharp.Common;
using WELRITO.Controls;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using WELRITO.DataViewService.Models;
using WELRITO.DataViewService.Models.Message;
using WELRITO.BusinessData;
using WELRITO.DataViewService.Helpers;
using DotNet.Language;
using ViewType = WELRITO.DataViewService.Models.Message.ViewType;

namespace WELRITO.DataViewService.ViewModels
{
    /// <summary>
    /// 参数导入ViewModel
    /// </summary>
    public class ImportPageViewModel : ViewModelBase ,IDisposable
    {
        #region Constructor
        /// <summary>
        /// 构造函数
        /// </summary>
        public ImportPageViewModel()
        {
            RegistMessages();

            // The command receives the clicked BaseData; OnTitleClick sets its IsSelected, clears
            // IsSelected on every other PageList entry and binds it to SelectDataSource, so no
            // other entry stays selected.
            this.TitleClickCommand = new RelayCommand<BaseData>(OnTitleClick);
        }
        #endregion

        #region Private Methods
        #region 消息管理
        /// <summary>
        /// 注册消息
        /// </summary>
        private void RegistMessages()
        {
            //更新Import选项
            Messenger.Instance.Register<ViewInfo>(this, MessageTopic.ImportInfo, this.SaveCancel);
            //更新Import选项
            Messenger.Instance.Register<FileBusinessData>(this, MessageTopic.InitImportViewModel, this.Init); 
            
        }
        /// <summary>
        /// 释放
        /// </summary>
        public void Dispose()
        {
            //import info
            Messenger.Instance.Unregister<ViewInfo>(this, MessageTopic.ImportInfo);
            Messenger.Instance.Unregister<FileBusinessData>(this, MessageTopic.InitImportViewModel, Init);
        }
        #endregion
        #endregion

        #region Private Properties
        /// <summary>
        /// Title点击事件
        /// </summary>
        /// <param name="selection">select</param>
        private void OnTitleClick(BaseData selection)
        {
            //选中
            selection.IsSelected = true;
            //备选
            var tmpSelection = this.PageList.Except(new List<BaseData> { selection }).ToList();
            //取消备选选中状态
            tmpSelection.ForEach(x => x.IsSelected = false);
            //绑定数据到右侧
            this.SelectDataSource = selection;
        }
        #endregion

        #region Property
        #region Command
        /// <summary>
        /// Title点击命令
        /// </summary>
        public ICommand TitleClickCommand { get; set; }
        #endregion

        #region Data
        /// <summary>
        /// Written at once by the setter, while PageList is only rebuilt later inside the
        /// dispatcher block.
        /// </summary>
        private FileData _fileData;
        /// <summary>
        /// 文件类型
        /// </summary>
        public FileData FileData
        {
            get { return _fileData; }
            set
            {
                _fileData = value;
                // CheckBeginInvokeOnUI runs the block immediately when already on the UI thread
                // and otherwise queues it on the dispatcher, so the bound ObservableCollection is
                // only changed on the UI thread.
                DispatcherHelper.CheckBeginInvokeOnUI(() => 
                {
                    // Clearing first means assigning null empties the list, and a new FileData
                    // never mixes with entries of the previous one.
                    PageList.Clear();

                    if (null != value )
                    {
                        // Entries are appended in the order parameter pages, 1D tables, 2D tables,
                        // skipping any null collection; example: two pages and one table give
                        // PageList page1, page2, table1.
                        if (_fileData.ParamPagesData != null)
                        {
                            _fileData.ParamPagesData.ToList().ForEach(x => 
                                PageList.Add(x));
                        }
                        if (_fileData.TablesData != null)
                        {
                            _fileData.TablesData.ToList().ForEach(x =>
                                PageList.Add(x));
                        }
                        if (_fileData.Table2DsData != null)
                        {
                            _fileData.Table2DsData.ToList().ForEach(x =>
                                PageList.Add(x));
                        }
                    }

                    // Raised inside the block, so listeners are notified only after PageList has
                    // been refilled.
                    RaisePropertyChanged("FileData");
                });
            }
        }

        /// <summary>
        /// subtitle
        /// </summary>
        private ObservableCollection<BaseData> _pageList = new ObservableCollection<BaseData>();
        /// <summary>
        /// subtitle
        /// </summary>
        public ObservableCollection<BaseData> PageList
        {
            get 
            {
                // A null assigned through the setter is replaced by a new empty collection on the
                // next read, so code such as the FileData setter never gets null here.
                if (null == _pageList)
                {
                    _pageList = new ObservableCollection<BaseData>();
                }
                return _pageList; 
            }
            set
            {
                _pageList = value;
                // Replacing the whole collection needs this notification, since collection change
                // events only cover the previous instance.
                RaisePropertyChanged("PageList");
            }
        }

        /// <summary>
        /// 当前选中的数据源
        /// </summary>
        private BaseData _selectDataSource;
        /// <summary>
        /// 当前选中的数据源
        /// </summary>
        public BaseData SelectDataSource
        {
            get { return _selectDataSource; }
            set
            {
                _selectDataSource = value;
                RaisePropertyChanged("SelectDataSource");
            }
        }
        #endregion
        #endregion

        #region Event Process
        #region Message
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="fileBusinessData">导入数据</param>
        private void Init(FileBusinessData fileBusinessData)
        {
            // Each InitImportViewModel message replaces the shown data with a fresh conversion;
            // the FileData setter does the UI update.
            FileData = ViewConvertHelper.Instance.Convert(fileBusinessData);
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="viewInfo">view info</param>
        private void SaveCancel(ViewInfo viewInfo)
        {
            // Without a window there is nothing to close, so the message is ignored and no
            // validation runs.
            if (null == viewInfo.Window)
            {
                return;
            }
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                //import
                if (ViewType.ImportView == viewInfo.ViewType && viewInfo.IsSave)
                {
                    //if validation error
                    if (ValidationHelper.Instance.FileBusinessDataHadError(viewInfo.FileBusinessData))
                    {
                        // The refusal is written back into the ViewInfo the sender passed in.
                        viewInfo.IsSave = false;
                        CMessageBox.Show(ValidationHelper.Instance.GetFileBusinessDataErrorMsg(viewInfo.FileBusinessData), LanguagePackage.FindKey("ErrorMessage"), CMessageBoxButton.OK, CMessageBoxImage.Error);
                        // Returning skips Close, so the window stays open with the error message
                        // shown.
                        return;
                    }
                }
                // Reached for a cancel, for any ViewType other than ImportView, or for a save
                // whose data passed validation.
                viewInfo.Window.Close();
            });
        }
        #endregion
        #endregion
    }
}
