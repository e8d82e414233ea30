/*
 * Writes a template's parameter data to one or more connected devices and tracks each device's
 * progress and result. The constructor registers messenger handlers, fills DeviceCollection with
 * devices that have a matching COM port, and keeps that collection in step with DeviceManager
 * through CollectionChanged. A template arrives as a (template, port) tuple on token 770; its ID
 * limits and source alias and ID are read from it, and naming a real port narrows the list to that
 * device and starts its write. ExecuteTaskCommand starts a run: ExecuteTask2 prepares each
 * selected device in turn through ExecuteTask, which queues a ReadBasicInfomation task that
 * checks, patches, encrypts and writes the stores. Cleanup must be called to undo the event and
 * messenger subscriptions.
 */
using CommonBase.BaseDefine;
using DotNet.Language;
using DotNet.Log4Net.LogBuilder;
using DotNet.Serialize;
using DotNet.Utility;
using EncryptService;
using static EncryptService.CommonData;
using WELRITO.Archives;
using WELRITO.ComplexRule;
using WELRITO.Controls;
using WELRITO.DataBaseService;
using WELRITO.DataManager;
using WELRITO.ParamControls;
using WELRITO.ParamTemplateBiz.Helpers;
using WELRITO.Service.AppService;
using WELRITO.Service.DeviceService;
using WELRITO.Special;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DataParseService;
using WELRITO.Data.ProductDataService;
using WELRITO.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using WELRITO.Protocol.AppProtocol;
using System.Linq.Expressions;

namespace WELRITO.ParamTemplateBiz
{
    /// <summary>
    /// 终端信息view model
    /// </summary>
    public class TaskInfoViewModel : ViewModelBase
    {
        #region Event
        /// <summary>
        /// 执行任务状态
        /// </summary>
        public enum ExcutingTaskStatus
        {
            /// <summary>
            /// None is the idle state and is restored by ExcutingAllTasksComplete when a run ends.
            /// Excuting is set at the start of ExecuteTask2. Stoped is set when the execute command
            /// is pressed during a run, which also cancels _cts.
            /// </summary>
            None = 0,
            Excuting = 2,
            Stoped = 4
        }
        /// <summary>
        /// Starts as an empty model so that the constructor's SetViewData call has a template to
        /// convert before any message arrives.
        /// </summary>
        private TemplateModel _currentTemplateModel = new TemplateModel();
        /// <summary>
        /// 当前模板
        /// </summary>
        public TemplateModel CurrentTemplateModel
        {
            get { return _currentTemplateModel; }
            set
            {
                _currentTemplateModel = value;
                this.RaisePropertyChanged(() => CurrentTemplateModel);
                // The setter has no equality check, so every assignment recomputes MaxRadioIdValue
                // from the new template, even when the same model is set again.
                SetViewData();
            }
        }
        private bool _isSelectAllChecked;
        /// <summary>
        /// A new source is created for each run in OnExecuteTaskCommand. ExecuteTask2 checks it
        /// only between devices, so cancelling skips devices that have not started yet, but a write
        /// that has already been queued keeps running.
        /// </summary>
        private CancellationTokenSource _cts;
        /// <summary>
        /// Holds the ReadBasicInfomation task of every device prepared in the current run.
        /// ExecuteTask2 clears it at the start of the run and waits on all of its tasks before it
        /// resets TaskStatus.
        /// </summary>
        private readonly List<Task> _writeTasks = new List<Task>();
        /// <summary>
        /// Set from the tuple on token 770. An empty or whitespace value makes
        /// ValidateAndGetExecutingRcdb2 reload the stores from file. The value "edit" takes the
        /// link-applying branch there but does not narrow DeviceCollection.
        /// </summary>
        private String _currentPort;
        private ObservableCollection<DeviceItemViewModel> _deviceCollection;
        private DeviceItemViewModel _selectedDevice;
        public bool IsSelectAllChecked
        {
            get
            {
                return _isSelectAllChecked;
            }
            set
            {
                if (_isSelectAllChecked != value)
                {
                    _isSelectAllChecked = value;
                    this.RaisePropertyChanged(() => IsSelectAllChecked);
                    // This runs only when the value really changes, and it pushes the new state to
                    // every device item currently in the collection.
                    OnSelectAllSelectionChanged();
                }
            }
        }

        private ExcutingTaskStatus _taskStatus = ExcutingTaskStatus.None;

        public ExcutingTaskStatus TaskStatus
        {
            get
            {
                return _taskStatus;
            }
            set
            {
                Set(() => TaskStatus, ref _taskStatus, value);
            }
        }

        /// <summary>
        /// UpdataIsCancel makes this true only when no device is mid-write. ExecuteTask refuses to
        /// start an auto-increment write while it is false.
        /// </summary>
        private bool _isShowCancel = true;
        /// <summary>
         /// 取消
      /// </summary>
        public bool IsShowCancel
        {
            get
            {
                return _isShowCancel;
            }
            set
            {
                if (_isShowCancel != value)
                {
                    _isShowCancel = value;
                    this.RaisePropertyChanged("IsShowCancel");
                }
            }
        }

        private bool? _isIdIncrement = false;
        /// <summary>
        /// 启用身份识别符自动递增功能、
        /// </summary>
        public bool? IsIdIncrement
        {
            get
            {
                return _isIdIncrement;
            }
            set
            {
                if (_isIdIncrement != value)
                {
                    _isIdIncrement = value;
                    this.RaisePropertyChanged("IsIdIncrement");
                    // Turning increment on also turns on IsTakeTemplateID, because WriteRCDBData
                    // advances RadioId only when both are on. The equality check in each setter
                    // stops the two setters from calling each other without end.
                    if (_isIdIncrement.Value)
                        IsTakeTemplateID = true;
                }
            }
        }

        private bool? _isTakeTemplateID = false;
        /// <summary>
        /// 取得模板里的身份识别值
        /// </summary>
        public bool? IsTakeTemplateID
        {
            get
            {
                return _isTakeTemplateID;
            }
            set
            {
                if (_isTakeTemplateID != value)
                {
                    _isTakeTemplateID = value;
                    this.RaisePropertyChanged("IsTakeTemplateID");
                    // Turning off the template ID forces increment off, so increment never stays
                    // on by itself.
                    if (!_isTakeTemplateID.Value)
                        IsIdIncrement = false;

                }
            }
        }
        /// <summary>
        /// 定义一个属性判断启用身份识别符自动递增功能和取得模板里的身份识别值是否都选中
        /// </summary>
        public bool IsMultiChecked
        {
            // This property raises no change notification of its own, and a null value in either
            // flag counts as false.
            get { return (IsTakeTemplateID ?? false) && (IsIdIncrement ?? false); }
        }

        private String _radioAlias = null;
        public String RadioAlias
        {
            get
            {
                if (_radioAlias == null)
                {
                    // Built lazily from the localized "InitRadioAlias" format with "1", to match
                    // the starting _radioId of 1. For a format such as "Radio {0}", the result is
                    // "Radio 1".
                    _radioAlias = string.Format(LanguagePackage.FindKey("InitRadioAlias"), "1");
                }
                return _radioAlias;
            }
            set
            {
                if (_radioAlias != value)
                {
                    _radioAlias = value;
                    RaisePropertyChanged("RadioAlias");
                }
            }
        }
        /// <summary>
        /// 当前串口选择
        /// </summary>
        public String CurrentPort
        {
            get { return _currentPort; }
            set
            {
                _currentPort = value;
                this.RaisePropertyChanged(() => CurrentPort);
            }
        }
        /// <summary>
        /// Taken from parameter 1103 of the template's store "18". ReadBasicInfomation puts it back
        /// into the outgoing stores when increment is off and again after each write.
        /// </summary>
        public String SourceRadioAlias
        {
            get;
            set;
        }
        /// <summary>
        /// Taken from parameter 116 of the template's store "5". It is used in the same way as
        /// SourceRadioAlias for the ID.
        /// </summary>
        public String SourceRadioId
        {
            get;
            set;
        }

        /// <summary>
        /// Starts at 1. CheckIdIncrementParams accepts only values from 1 to MaxRadioIdValue, and
        /// WriteRCDBData raises it by one after a successful auto-increment write.
        /// </summary>
        private uint _radioId = 1;

        public uint RadioId
        {
            get { return _radioId; }
            set
            {
                if (_radioId != value)
                {
                    _radioId = value;
                    RaisePropertyChanged("RadioId");
                }
            }
        }

        /// <summary>
        /// Formatting "InitRadioAlias" with an empty argument gives the bare prefix. The alias is
        /// regenerated only when it contains that prefix and what is left is empty or an integer,
        /// so an alias the user typed is kept. Example: with the format "Radio {0}", the alias
        /// "Radio 7" and RadioId 8, the prefix is "Radio " and "7" parses, so the alias becomes
        /// "Radio 8".
        /// </summary>
        private void RadioId_Changed()
        {
            var ret = String.Format(LanguagePackage.FindKey("InitRadioAlias"), "");
            if (RadioAlias.Contains(ret))
            {
                string nwStr = RadioAlias.Replace(ret, "");
                int result = -1;
                // Replace removes every copy of the prefix, not only the leading one, before the
                // remainder is tested.
                if (String.IsNullOrWhiteSpace(nwStr) || Int32.TryParse(nwStr.Trim(), out result))
                    RadioAlias = String.Format(LanguagePackage.FindKey("InitRadioAlias"), RadioId);
            }
        }

        private ValidateResult _radioAliasCheckResult = new ValidateResult();

        public ValidateResult RadioAliasCheckResult
        {
            get { return _radioAliasCheckResult; }
            set
            {
                if (_radioAliasCheckResult != value)
                {
                    _radioAliasCheckResult = value;
                    RaisePropertyChanged("RadioAliasCheckResult");
                }
            }
        }

        private ValidateResult _radioIdCheckResult = new ValidateResult();

        public ValidateResult RadioIdCheckResult
        {
            get { return _radioIdCheckResult; }
            set
            {
                if (_radioIdCheckResult != value)
                {
                    _radioIdCheckResult = value;
                    RaisePropertyChanged("RadioIdCheckResult");
                }
            }
        }

        /// <summary>
        /// Set to true by ValidateAndGetExecutingRcdb2 when a port is chosen. While it is true,
        /// ExecuteTask skips re-applying the model-number and link rules. Cleanup then applies the
        /// complex link with saved-template arguments and clears the flag.
        /// </summary>
        private bool _isEditAndProgram = false;

        public bool IsEditAndProgram
        {
            get { return _isEditAndProgram; }
            set
            {
                if (_isEditAndProgram != value)
                {
                    _isEditAndProgram = value;
                    RaisePropertyChanged("IsEditAndProgram");
                }
            }
        }

        /// <summary>
        /// 查表设置的RadioId最大value
        /// </summary>
        private int _maxRadioIdValue = 16776415;
        /// <summary>
        /// The default stays until SetViewData or a template message takes the Max of parameter 116
        /// from block or store 5. The value is the upper bound for CheckIdIncrementParams and for
        /// the post-write increment, and the setter raises a notification even when the value is
        /// unchanged.
        /// </summary>
        public int MaxRadioIdValue
        {
            get
            {
                return _maxRadioIdValue;
            }
            set
            {
                _maxRadioIdValue = value;
                RaisePropertyChanged("MaxRadioIdValue");
            }
        }

        /// <summary>
        /// 查表设置的Alias的最大length
        /// </summary>
        private int _maxAliasLength = 30;
        /// <summary>
        /// The default of 30 is lowered to 10 only in MessengerSetCurrentTemplateModel; this class
        /// never raises it back for a later template.
        /// </summary>
        public int MaxAliasLength
        {
            get
            {
                return _maxAliasLength;
            }
            set
            {
                _maxAliasLength = value;
                RaisePropertyChanged("MaxAliasLength");
            }
        }
        /// <summary>
        /// Each press toggles between starting a run and stopping one; see OnExecuteTaskCommand.
        /// </summary>
        public RelayCommand ExecuteTaskCommand
        {
            get;
            private set;
        }
        public RelayCommand SeachTerminalInfoCommand
        {
            get;
            private set;
        }
        public RelayCommand OutputReportCommand
        {
            get;
            private set;
        }
        public RelayCommand OKCommand
        {
            get;
            private set;
        }
        public RelayCommand CancelCommand
        {
            get;
            private set;
        }
        /// <summary>
        /// The constructor creates the collection once; all other code changes it in place, so
        /// bindings keep the same instance.
        /// </summary>
        public ObservableCollection<DeviceItemViewModel> DeviceCollection
        {
            get
            {
                return _deviceCollection;
            }
            set
            {
                _deviceCollection = value;
                RaisePropertyChanged("DeviceCollection");
            }
        }

        /// <summary>
        /// 选中的设备
        /// </summary>
        public DeviceItemViewModel SelectedDevice
        {
            get
            {
                return _selectedDevice;
            }
            set
            {
                _selectedDevice = value;
                RaisePropertyChanged(() => SelectedDevice);
                // Selecting a device in the list also marks it for the next run. Clearing the
                // selection does not unmark the previous device.
                if (value != null)
                    value.IsSelected = true;
            }
        }
        /// <summary>
        /// 更新取消按钮状态
        /// </summary>
        public void UpdataIsCancel()
        {
            // A device whose IsCanWriteFrequency is false is mid-write, so Cancel is shown only
            // when the count of such devices is zero.
            int count = DeviceCollection.Count(x => !x.IsCanWriteFrequency);
            this.IsShowCancel = count == 0;
        }
        #endregion

        /// <summary>
        /// 消息获取执行任务参数
        /// </summary>
        /// <param name="tuple"></param>
        private void MessengerSetCurrentTemplateModel(Tuple<TemplateModel, String> tuple)
        {
            // Assigning the model first runs SetViewData, so the MaxRadioIdValue set later from
            // parameter 116 overrides what SetViewData worked out.
            TemplateModel templateModel = tuple.Item1;
            this.CurrentTemplateModel = templateModel; //首先调用SetViewData
            //如果调频机型为16/64Wide设置AliasMaxLength=10
            if (CurrentTemplateModel.ModelNumber.Substring(3, 1) == "6")
            {
                // Substring(3, 1) is the model number's fourth character. The limit is lowered
                // before the port and stores are handled.
                MaxAliasLength = 10;
            }
            this.CurrentPort = tuple.Item2;
            // With no parameter stores, SourceRadioAlias, SourceRadioId and MaxRadioIdValue keep
            // their previous values and no write is started.
            if (templateModel == null ||
                templateModel.ParamStores == null ||
                templateModel.ParamStores.Count == 0) return;

            var getHelpParamStore = templateModel.ParamStores.FirstOrDefault(p => p.Key == "18");
            if (getHelpParamStore != null)
            {
                var getP = getHelpParamStore.FindParamBaseById(1103);
                if (getP != null)
                    this.SourceRadioAlias = getP.Value;
            }
            var softEncodingParamStore = templateModel.ParamStores.FirstOrDefault(p => p.Key == "5");
            if (softEncodingParamStore != null)
            {
                var getP = softEncodingParamStore.FindParamBaseById(116);
                if (getP != null)
                {
                    this.SourceRadioId = getP.Value;
                    MaxRadioIdValue = Convert.ToInt32(getP.Max);
                }
            }

            //判断界面上是否选择了串口，没有选择则默认选择模板的串口，否则以界面

            if (!String.IsNullOrWhiteSpace(CurrentPort) && CurrentPort != "edit")
            {
                var shouldIViewModel = DeviceCollection.FirstOrDefault(IsCurrentPortDevice);
                DeviceCollection.Clear();
                DeviceCollection.Add(shouldIViewModel);
                shouldIViewModel.ExecuteWriteCommand.Execute(new object());
            }
        }

        private bool IsCurrentPortDevice(DeviceItemViewModel a)
        {
            return a.Device.Name == this.CurrentPort;
        }

        /// <summary>
        /// Does the same template and source-value work as MessengerSetCurrentTemplateModel,
        /// without the port handling or the alias limit. It is called inside the TaskEx.Run work of
        /// ValidateAndGetExecutingRcdb2, so its assignments and property-change notifications run
        /// off the UI thread.
        /// </summary>
        private void MessengerReSetCurrentTemplateModel(TemplateModel templateModel)
        {
            this.CurrentTemplateModel = templateModel;
            if (templateModel == null ||
              templateModel.ParamStores == null ||
              templateModel.ParamStores.Count == 0) return;

            var getHelpParamStore = templateModel.ParamStores.FirstOrDefault(p => p.Key == "18");
            if (getHelpParamStore != null)
            {
                var getP = getHelpParamStore.FindParamBaseById(1103);
                if (getP != null)
                    this.SourceRadioAlias = getP.Value;
            }
            var softEncodingParamStore = templateModel.ParamStores.FirstOrDefault(p => p.Key == "5");
            if (softEncodingParamStore != null)
            {
                var getP = softEncodingParamStore.FindParamBaseById(116);
                if (getP != null)
                {
                    this.SourceRadioId = getP.Value;
                    MaxRadioIdValue = Convert.ToInt32(getP.Max);
                }
            }
        }

        /// <summary>
        /// 任务是否执行完成
        /// </summary>
        private bool IsCurrentTaskComlpeted = true; //对应视图FlowWindow ，默认为true

        /// <summary>
        /// Receives the flag sent on messenger token 787.
        /// </summary>
        private void MessengerSetIsCurrentTaskComlpeted(bool isComlpeted)
        {
            this.IsCurrentTaskComlpeted = isComlpeted;
        }

        /// <summary>
        /// Registration uses tokens 770 and 787; Cleanup unregisters with the same tokens and
        /// handlers.
        /// </summary>
        public TaskInfoViewModel()
        {
            Messenger.Default.Register<Tuple<TemplateModel, String>>(this, 770, MessengerSetCurrentTemplateModel);
            Messenger.Default.Register<bool>(this, 787, MessengerSetIsCurrentTaskComlpeted);
            ExecuteTaskCommand = new RelayCommand(OnExecuteTaskCommand);
            SeachTerminalInfoCommand = new RelayCommand(OnSeachTerminalInfoCommand);
            OutputReportCommand = new RelayCommand(OnOutputReportCommand);
            OKCommand = new RelayCommand(OnOKCommand);
            CancelCommand = new RelayCommand(OnCancelCommand);
            // These singleton events hold a reference to this instance until Cleanup removes the
            // handlers.
            CpsServerice.Instance.ServiceStateHandler += Instance_ServiceStateHandler;
            DeviceManager.Instance.StateChanged += Instance_StateChanged;
            DeviceCollection = new ObservableCollection<DeviceItemViewModel>();
            // Devices are ordered by the number after the first three characters of their name, so
            // "COM10" sorts after "COM9" rather than before "COM2". The keyed Distinct overload
            // then keys on Name.
            var devs = DeviceManager.Instance.GetDevices.ToList().OrderBy(x => Convert.ToInt32(x.Name.Substring(3))).
                ToList().Distinct(a => a.Name).ToList();
            var portList = DeviceManager.Instance.GetComList().ToList<string>().Distinct().ToList<string>();
            foreach (var port in portList)
                Logger.Debug("写频初始化串口列表:" + port);
            foreach (var dev in devs)
            {
                // A device is listed only if some port string from GetComList contains its name
                // and no item already has the same device or name.
                var getPortItem = portList.FirstOrDefault(x =>
                {
                    return x.Contains(dev.Name);
                });
                if (DeviceCollection.FirstOrDefault(a => a.Device == dev) == null && DeviceCollection.FirstOrDefault(a => a.Device.Name == dev.Name) == null && getPortItem != null)
                {
                    DeviceCollection.Add(new DeviceItemViewModel(dev, this));
                    Logger.Debug("ProgramInit_Added：" + getPortItem);
                }
            }

            // The subscription is made after the first fill, so devices that appear later are
            // added by Devs_CollectionChanged.
            DeviceManager.Instance.GetDevices.CollectionChanged += Devs_CollectionChanged;
            // At this point the template is still the empty default, so only the branch for a
            // store-less template can change MaxRadioIdValue.
            SetViewData();
        }

        /// <summary>
        /// 设置View数据
        /// </summary>
        private void SetViewData()
        {
            // With stores present, MaxRadioIdValue takes the Max of parameter 116 in block 5, and
            // a missing block or parameter leaves it as it was. Without stores, only one
            // hard-coded RCDB version changes it, to 9999.
            TemplateBase templateBase = CurrentTemplateModel.ToTemplateBase();
            if (templateBase.ParamStores != null && templateBase.ParamStores.Count != 0)
            {
                var blockData = BlockDataFactory.Instance.FindBlockData(5, templateBase);
                if (blockData == null) return;
                var param = blockData.Params.FirstOrDefault(x => x.Id == 116);
                if (param == null) return;
                this.MaxRadioIdValue = Convert.ToInt32(param.Max);
            }
            else
            {
                if (templateBase.RcdbVersion == "V1.1.17.000")
                    MaxRadioIdValue = 9999;
            }
        }

        /// <summary>
        /// 设备变更事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Devs_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // CheckBeginInvokeOnUI runs the body at once on the UI thread or posts it there, so
            // DeviceCollection is changed only on the dispatcher.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                if (e.NewItems != null)
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        var newItem = e.NewItems[i] as DeviceBase;
                        if (DeviceCollection.FirstOrDefault(a => a.Device == newItem) == null && DeviceCollection.FirstOrDefault(a => a.Device.Name == newItem.Name) == null)
                        {
                            // Unlike the constructor, this path does not check the port list. A
                            // new device is pre-selected only when select-all is checked and no
                            // run is active.
                            DeviceCollection.Add(new DeviceItemViewModel(newItem, this, IsSelectAllChecked && TaskStatus == ExcutingTaskStatus.None));
                            Logger.Debug("ProgramDevs_Added：" + newItem.Name);
                        }
                    }
                });
            }
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                if (e.OldItems != null)
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    for (int i = 0; i < e.OldItems.Count; i++)
                    {
                        var oldItem = e.OldItems[i] as DeviceBase;
                        Logger.Debug("ProgramDevs_Removing：" + oldItem.Name);
                        // Matching by reference or by name removes the item even when the driver
                        // reports a new object for the same port.
                        var deviceItemVM = DeviceCollection.FirstOrDefault(a => a.Device == oldItem || a.Device.Name == oldItem.Name);
                        if (deviceItemVM != null)
                        {
                            DeviceCollection.Remove(deviceItemVM);
                            Logger.Debug("ProgramDevs_Removed：" + deviceItemVM.Device.Name);
                        }
                    }
                });
            }
        }

        /// <summary> 驱动状态变更事件
        /// 
        /// </summary>
        private void Instance_StateChanged(DriverStateChangedEventArgs e)
        {
        }
        /// <summary>
        /// 服务状态变更处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Instance_ServiceStateHandler(object sender, ServiceStateEventArgs e)
        {
            // Every service event is forwarded on token 786 before the progress of the matching
            // device is updated.
            Messenger.Default.Send<ServiceStateEventArgs>(e, 786);
            // The device is found by comparing its ChannelId with the string form of the event's
            // SGuid.
            var changingDevice = DeviceCollection.FirstOrDefault(a => a.Device.ChannelId == e.SGuid.ToString());
            if (changingDevice != null)
            {
                // The progress fraction is rounded to two places. For example, Index 37 of Total
                // 120 gives 0.31, and a Total of 0 gives 0.
                double rate = e.Total > 0 ? Math.Round((double)e.Index / (double)e.Total, 2) : 0;
                // Invoke blocks the service's calling thread until the UI has applied the rate.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    changingDevice.ProcessingToRate(rate);
                }
                ));
            }
        }
        #region Command Handler
        /// <summary>
        /// ExecuteTask2 is async void, so this handler returns at its first await. From None or
        /// Stoped it starts a new run; during Excuting it only requests a stop.
        /// </summary>
        private void OnExecuteTaskCommand()
        {
            if (ExcutingTaskStatus.Stoped == TaskStatus || TaskStatus == ExcutingTaskStatus.None)
            {
                // A fresh source is needed for each run, because a cancelled source stays
                // cancelled.
                _cts = new CancellationTokenSource();
                ExecuteTask2();

            }
            else
            {
                // Once the queued writes end, ExcutingAllTasksComplete sets the status back to
                // None.
                TaskStatus = ExcutingTaskStatus.Stoped;
                if (_cts != null)
                    _cts.Cancel();
            }
        }

        /// <summary>
        /// //异步获取RCDB并执行任务
        /// </summary>
        /// <returns></returns>
        public async Task<List<ParamStore>> ValidateAndGetExecutingRcdb2()
        {
            // errCode records which branch was running (100 or 200) only for the log line. Any
            // exception is logged and leaves the list empty, which ExecuteTask reports as
            // RcdbError.
            var errCode = 0;
            List<ParamStore> paramStores = new List<ParamStore>();
            try
            {
                await TaskEx.Run(() =>
                {
                    // Without a port, the template is cloned, its stores are reloaded from the
                    // template file and the model-number rule is applied. The reloaded model then
                    // replaces CurrentTemplateModel before its stores are deep-cloned.
                    if (string.IsNullOrWhiteSpace(this.CurrentPort))
                    {
                        errCode = 100;
                        TemplateBase templateBaseNoComplexLink = CurrentTemplateModel.ToTemplateBase();
                        TemplateBase templateBase = templateBaseNoComplexLink.SimpleClone();
                        TemplateFile.LoadParamStorFromFilePath(templateBase);
                        ModelNumberAdapter.Instance.ApplyModelNumberRule(templateBase, false);
                        var csModel = new TemplateModel(templateBase);
                        MessengerReSetCurrentTemplateModel(csModel);
                        paramStores = CurrentTemplateModel.ParamStores.Select(o => o.DeepNBClone()).ToList();
                        var templateBaseNew = templateBaseNoComplexLink.SimpleClone();
                        // The cloned stores are attached to a second clone so that the
                        // model-number rule runs over the stores this method returns.
                        templateBaseNew.ParamStores = paramStores;
                        ModelNumberAdapter.Instance.ApplyModelNumberRule(templateBaseNew, false);
                    }
                    else
                    {
                        // With a port, complex links are applied with save arguments before the
                        // stores are copied.
                        errCode = 200;
                        TemplateBase templateBase = CurrentTemplateModel.ToTemplateBase();
                        ComplexLinkService.Instance.TryAppliedLink(templateBase, new TemplateSaveArgs(templateBase));
                        //更新table2Dlinker
                        var oneDimenFileIds = DataBaseAdapter.Instance.Table2DLinkDatas.Select(x => x.OneDimenFileId);
                        var twoDimenFileIds = DataBaseAdapter.Instance.Table2DLinkDatas.Select(x => x.TwoDimenFileId);
                        var productFiles = templateBase.ParamStores.SelectMany(x => x.ProductFiles).ToList();
                        // Only product files whose Id appears as a one- or two-dimension file in
                        // Table2DLinkDatas are passed to UpdateTable2DLinkData.
                        productFiles = productFiles.Where(x => (oneDimenFileIds.Contains(x.Id) || twoDimenFileIds.Contains(x.Id))).ToList();
                        DataParserService.Instance.UpdateTable2DLinkData(productFiles);
                        paramStores = templateBase.ParamStores.Select(x => x.DeepNBClone()).ToList();
                        var templateNew = templateBase.SimpleClone();
                        templateNew.ParamStores = paramStores;
                        ModelNumberAdapter.Instance.ApplyModelNumberRule(templateNew, false);
                        // This switches ExecuteTask and Cleanup into edit-and-program behaviour
                        // for the rest of this view model's life, until Cleanup clears it.
                        IsEditAndProgram = true;
                    }
                });

            }
            catch (Exception ex)
            {
                Logger.Debug(String.Format("ValidateAndGetExecutingRcdb2: {0}【errorCode: {1}】", ex.Message, errCode));

            }
            // The result is an empty list on failure, never null.
            return paramStores;
        }


        /// <summary>
        /// 显示错误提示框
        /// </summary>
        private void ShowError(MessageResult msgResult)
        {
            // Posted to the UI thread because the callers run after awaits or on worker threads.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                SendMessage(new CMessage(msgResult.GetErrorMessage(), LanguagePackage.FindKey("ErrorMessage"), CMessageBoxButton.OK,
                    CMessageBoxImage.Error));
            });
        }

        /// <summary>
        /// Write-all waits for the returned task, and every failure becomes
        /// a device result here. The checks run in a fixed order: read, RCDB version, model number,
        /// model match, language, plug, password, upgrade state. The first failure ends the call
        /// before anything is written.
        /// </summary>
        private async Task ReadBasicInfomation(DeviceBase dev, List<ParamStore> paramStores)
        {
            // A device removed from the collection while it was being prepared ends here without a
            // result.
            var device = DeviceCollection.Where(x => x.Device == dev).FirstOrDefault();
            if (device == null)
                return;
            try
            {
                ModelBasicInfor basicInfo = null;
                // The blocking read runs on the thread pool. basicInfo is filled through the out
                // parameter and is read only after the await.
                var task = Task.Factory.StartNew(() =>
                  CpsServerice.Instance.ReadBasicInfomation(dev, out basicInfo));
                var taskResult = await task;

                try
                {
                    if (CommandResult.Success != taskResult || basicInfo == null)
                    {
                        var msgResult = new MessageResult(ErrorType.WriteFrequence, taskResult);
                        DispatcherHelper.CheckBeginInvokeOnUI(() => device.SetProcessingResult(false, msgResult.GetErrorMessage()));
                        return;
                    }
                    //RCDB版本比较。
                    if (!DataBaseAdapter.Instance.RcdbVersion.Equals(basicInfo.RcdbVersion.Trim()))
                    {
                        var msgResult = new MessageResult(ErrorType.WriteFrequence, ErrorCode.RCDB_Match_Fail);
                        DispatcherHelper.CheckBeginInvokeOnUI(() => device.SetProcessingResult(false, msgResult.GetErrorMessage()));
                        return;
                    }
                    //判断人机语言包更新条件
                    bool isNeedWriteLanguagePackage = false;
                    // "1033" is used unless parameter 1170 of store "18" supplies another language
                    // code.
                    var languageStr = "1033";
                    if (string.IsNullOrEmpty(basicInfo.ModelNumber))
                    {
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            var msgResult = new MessageResult(ErrorType.WriteFrequence, ErrorCode.ModelNumber_Empty);
                            device.SetProcessingResult(false, msgResult.GetErrorMessage());
                        });
                        return;
                    }
                    if (!ModelNumberHelper.IsMatchModelNumber(basicInfo.ModelNumber, CurrentTemplateModel.ModelNumber))
                    {
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            var msgResult = new MessageResult(ErrorType.WriteFrequence, ErrorCode.Model_Match_Fail);
                            device.SetProcessingResult(false, msgResult.GetErrorMessage());
                        });
                        return;
                    }
                    var paramStore = paramStores.FirstOrDefault(p => p.Key == "18");
                    if (paramStore != null)
                    {
                        var paramBase = paramStore.FindParamBaseById(1170);
                        if (paramBase != null)
                        {
                            languageStr = paramBase.Value;
                        }
                    }
                    // Devices at or above this RCDB version, by string comparison, need the
                    // language package when FontLangNum lacks the language code. Older devices
                    // need it when their LanguagePackage is 0.
                    if ((basicInfo.RcdbVersion != null) && basicInfo.RcdbVersion.CompareTo("V1.1.27.000") >= 0)
                    {
                        //如果基本字库语言编号列表中,不包含对应字符串，更新时执行。
                        if (!basicInfo.FontLangNum.Contains(languageStr))
                        {
                            isNeedWriteLanguagePackage = true;
                        }
                    }
                    else//兼容27.0.0.0以前的判断人机语言包逻辑
                    {
                        if (basicInfo.LanguagePackage == 0)
                        {
                            isNeedWriteLanguagePackage = true;
                        }
                        // The character at index 19 of the device model number must not be "0" for
                        // this check to apply. An unsupported language shows a box and ends
                        // without a processing result or any write.
                        if (basicInfo.ModelNumber.Substring(19, 1) != "0" && //只有对模型号中字库类型非0的传统机型进行判断
                            !ModelNumberHelper.IsLanguageSupport(basicInfo.ModelNumber, languageStr, basicInfo.LanguagePackage))
                        {
                            DispatcherHelper.CheckBeginInvokeOnUI(() =>
                            {
                                CMessageBox.Show(dev.Name + ":" +
                                LanguagePackage.FindKey("AreaNotSupportLanguage"), true);
                                this.IsShowCancel = true;
                            });
                            isNeedWriteLanguagePackage = false;
                            // IsCanWriteFrequency is set here because this return skips the usual
                            // result reporting; the finally block would also set it.
                            device.IsCanWriteFrequency = true;
                            return;
                        }
                    }

                    // A false plug result ends the call without writing and without a device
                    // result; the finally block still re-enables the device.
                    if (PlugHelper.ExecuteProgramPlug(paramStores, CurrentTemplateModel.RcdbVersion, basicInfo) != true)
                    {
                        return;
                    }

                    paramStore = null;

                    Logger.Info("Get terminal information success：" + basicInfo);
                    //高波特率写频的参数基础信息
                    bool hasEnterCpsModel = false;
                    PassWordResult passWordResult;
                    // CheckPassword also reports whether the device is already in CPS mode; its
                    // negation is passed to both write paths. It refreshes taskResult, which then
                    // supplies the error text.
                    var verificationRes = ReadWriteFileHelper.CheckPassword(device.Device, out hasEnterCpsModel, out taskResult, out passWordResult, basicInfor: basicInfo, Flag: 1);
                    if (!verificationRes)
                    {
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                               {
                                   var msgResult = new MessageResult(ErrorType.WriteFrequence, taskResult);
                                   device.SetProcessingResult(false, msgResult.GetErrorMessage());
                               });
                        return;
                    }


                    // A device that entered upgrade state is reset instead of written. Token 789
                    // carries a busy flag with its text before the reset and clears it afterwards.
                    if (passWordResult == PassWordResult.EnterUpgradeStateSuccess)
                    {
                        //进入升级状态启动复位
                        Messenger.Default.Send(new Tuple<bool, string>(true, LanguagePackage.FindKey("Reseting")), 789);
                        var retRes = await ReadWriteFileHelper.ResetDevice(device.Device, basicInfo);
                        Messenger.Default.Send(new Tuple<bool, string>(false, ""), 789);
                        String caption = LanguagePackage.FindKey("Reset_Succeded");
                        if (!retRes.Res)
                            caption = retRes.Msg;
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            device.SetProcessingResult(retRes.Res, caption);
                        });
                        return;
                    }

                    //发送波特率修改源RadioId等等
                    var hardwareParamStore = paramStores.FirstOrDefault(p => p.Key == "18");
                    // Parameter 6162 of store "18" is stamped with the current date in yyyy-MM-dd
                    // form.
                    if (hardwareParamStore != null)
                    {
                        var getDP = hardwareParamStore.FindParamBaseById(6162);
                        if (getDP != null)
                            getDP.Value = DateTime.Now.ToString("yyyy-MM-dd");
                    }
                    //2014.12.4 根据需求(V21新增参数,更新代码实现) 取得当前时间的对象（年月日）

                    paramStore = paramStores.FirstOrDefault(p => p.Key == "243");
                    // The first table of stores "243", "74" and "244" is emptied, and parameter
                    // 6173 in store "87" gets RAM value "0", in the list returned by
                    // ValidateAndGetExecutingRcdb2 before it is sent.
                    if (paramStore != null)
                    {
                        var getTableP = paramStore.GetAllTableParams().FirstOrDefault();
                        if (getTableP != null)
                        {
                            getTableP.DeleteAllRows();
                        }
                    }

                    paramStore = paramStores.FirstOrDefault(p => p.Key == "87");
                    if (paramStore != null)
                    {
                        var getP = paramStore.FindParamBaseById(6173);
                        if (getP != null)
                        {
                            getP.SetRamValue("0", false);
                        }
                    }

                    paramStore = paramStores.FirstOrDefault(p => p.Key == "74");
                    if (paramStore != null)
                    {
                        var getTableP = paramStore.GetAllTableParams().FirstOrDefault();
                        if (getTableP != null)
                        {
                            getTableP.DeleteAllRows();
                        }
                    }

                    paramStore = paramStores.FirstOrDefault(p => p.Key == "244");
                    if (paramStore != null)
                    {
                        var getTableP = paramStore.GetAllTableParams().FirstOrDefault();
                        if (getTableP != null)
                        {
                            getTableP.DeleteAllRows();
                        }
                    }

                    // The alias and ID are decided in stages, and each later stage overrides the
                    // earlier ones. The view's values come first; with increment off, the
                    // template's source values replace them; a matching row in store "8" can then
                    // supply the alias; and with IsTakeTemplateID off, the device's own values
                    // win.
                    var aliasParam = hardwareParamStore.FindParamBaseById(1103);
                    RowItemParam row = null;
                    ParamBase radioId = null;
                    paramStore = paramStores.FirstOrDefault(p => p.Key == "5");
                    if (paramStore != null)
                        radioId = paramStore.FindParamBaseById(116);
                    if (aliasParam != null)
                        aliasParam.Value = this.RadioAlias;
                    if (radioId != null)
                        radioId.Value = this.RadioId.ToString();

                    // A null IsIdIncrement counts as off, so the template's source values are
                    // used.
                    if (!this.IsIdIncrement.HasValue || this.IsIdIncrement == false)
                    {
                        if (aliasParam != null)
                            aliasParam.Value = this.SourceRadioAlias;
                        if (radioId != null)
                            radioId.Value = this.SourceRadioId;
                    }

                    paramStore = paramStores.FirstOrDefault(p => p.Key == "8");
                    // Example: for radio ID "5", the first row of the first table in the first
                    // file of store "8" with parameter 73 equal to "5" and parameter 74 equal to
                    // "0" gives its parameter 72 as the alias. The model-number test on the sixth
                    // character, "B", is the same for every row.
                    if (paramStore != null && radioId != null && aliasParam != null)
                    {
                        var receiverFile = paramStore.ProductFiles.FirstOrDefault();
                        row = receiverFile.Tables.FirstOrDefault().RowParams.FirstOrDefault(x => x.GetParamByParamId(73).Value == radioId.Value && //RadioId
                            x.GetParamByParamId(74).Value == "0" && //高位为0，低位是一样的确定alias
                            CurrentTemplateModel.ModelNumber.Substring(5, 1) == "B");
                        if (row != null)
                            aliasParam.Value = row.GetParamByParamId(72).Value;
                    }
                    // With IsTakeTemplateID off, the device keeps the alias and ID it reported,
                    // whatever the earlier stages chose.
                    if (this.IsTakeTemplateID == null || this.IsTakeTemplateID.Value == false)
                    {
                        aliasParam.Value = basicInfo.RadioAlias;
                        radioId.Value = basicInfo.RadioId;
                    }
                    // The radio keys (block 897) are encrypted for this radio before the stores
                    // are sent; keys it may not take stop the write.
                    if (!SetRandom(paramStores, basicInfo))
                    {
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            var msgResult = new MessageResult(ErrorType.WriteFrequence, ErrorCode.Write_Failed);
                            device.SetProcessingResult(false, msgResult.GetErrorMessage());
                        });
                        return;
                    }
                    // Writing the language package picks the font and fixed-string files from the
                    // language code and the device's versions. The tip dialog is shown
                    // synchronously before the combined write starts.
                    if (isNeedWriteLanguagePackage)
                    {
                        String pstrFontPath;
                        pstrFontPath = ComponentHelper.Instance.GetLangPkgFilePath(languageStr, basicInfo.FontVersion, LangPkgType.Font);

                        String pstrFixedPath = ComponentHelper.Instance.GetLangPkgFilePath(languageStr, basicInfo.FixedStringVersion, LangPkgType.FixedString);
                        //更新语言包前提示
                        //同步语言包提示
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            AutoCloseWindow.ShowDialog(LanguagePackage.FindKey("LanguageWriteTip"), 100, 300);
                            Logger.Debug("LanguageWriteTip Log");
                        }));
                        await this.WriteLanguageAndRCDBPackageAsync(device, paramStores, pstrFontPath, pstrFixedPath, !hasEnterCpsModel);
                        Logger.Debug("WriteLanguageAndRCDBPackageAsync end");
                    }
                    else
                    {
                        // Whether the high baud rate is used depends only on the device firmware
                        // version.
                        var isHighBaurdWrite = ReadWriteFileHelper.CanHigeBaurdWrite(basicInfo.FirmwareVersion);
                        await this.WriteRCDBData(device, paramStores, isHighBaurdWrite, !hasEnterCpsModel);
                    }

                    if (aliasParam != null) aliasParam.Value = this.SourceRadioAlias;
                    if (radioId != null) radioId.Value = this.SourceRadioId;
                }
                finally
                {
                    // This finally block re-enables the device on every return path inside the
                    // try, including the early failures.
                    if (!device.IsCanWriteFrequency)
                        device.IsCanWriteFrequency = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Task exception", ex);
                device.SetProcessingResult(false, LanguagePackage.FindKey("Write_Failed"));
            }
        }

        /// <summary>
        /// Returns false to stop the write when block 897 holds rows that are already encrypted in
        /// a state this radio may not take. Otherwise it returns true, encrypting unencrypted rows
        /// with a new random value when needed. Row flag parameter 6135 is set to "1" once a row is
        /// encrypted.
        /// </summary>
        private bool SetRandom(List<ParamStore> paramStores, ModelBasicInfor basicInfo)
        {
            // A null list has nothing to encrypt, so the write is allowed.
            if (paramStores == null)
                return true;
            #region 设置随机数
            var productFiles = paramStores.SelectMany(o => o.ProductFiles);
            List<ParamBase> controllerParamBases = productFiles.FirstOrDefault(x => x.Id == 5).Params;
            var getCBR = controllerParamBases.FirstOrDefault(p => p.Id == 6183);
            var getCRR = controllerParamBases.FirstOrDefault(p => p.Id == 1688);
            // Only the first table with BlockID 897 across all product files is used; a missing or
            // empty table allows the write unchanged.
            var encrypData = productFiles.SelectMany(x => x.Tables).FirstOrDefault(x => x.BlockID == 897);

            if (encrypData != null && encrypData.RowParams != null && encrypData.RowParams.Count > 0)
            {
                // Example of the cases: flags ["1","0"] (a mix) return false. All "1" with a
                // template SN that differs from the device SN also return false, as do all "1"
                // with the same SN, which return true and leave the rows unchanged. Flags
                // ["0","0"] are encrypted.
                var joinedDes = encrypData.RowParams.SelectMany(x => x.GetParamList()).Where(x => x.Id == 6135).ToList();
                if (joinedDes.Exists(x => x.Value == "1") && joinedDes.Exists(x => x.Value == "0"))
                {
                    var CRR0String = encrypData.RowParams.FirstOrDefault(x => x.GetParamByParamId(6135).Value == "1").GetParamByParamId(6134).Value;
                    var CRR1String = encrypData.RowParams.FirstOrDefault(x => x.GetParamByParamId(6135).Value == "1").GetParamByParamId(6132).Value;
                    var CBRString = encrypData.RowParams.FirstOrDefault(x => x.GetParamByParamId(6135).Value == "0").GetParamByParamId(6134).Value;
                    return false;
                }
                else if (!String.IsNullOrWhiteSpace(CurrentTemplateModel.SN) && basicInfo.SN != CurrentTemplateModel.SN && encrypData != null && encrypData.RowParams.Count > 0 && encrypData.RowParams.ToList().Exists(x => x.GetParamByParamId(6135).Value == "1"))
                {
                    var CRR0SrcString = encrypData.RowParams.FirstOrDefault(x => x.GetParamByParamId(6135).Value == "1").GetParamByParamId(6134).Value;
                    var CRR1SrcString = encrypData.RowParams.FirstOrDefault(x => x.GetParamByParamId(6135).Value == "1").GetParamByParamId(6132).Value;
                    return false;
                }
                else if (joinedDes.Count(x => x.Value == "0") == 0)
                {
                    // Reached when no row is flagged "0", so the rows are left as they are.
                    return true;
                }
                else
                {
                    // This branch runs only when at least one row is flagged "0" and none is
                    // flagged "1", because the earlier branches catch every other mix of those
                    // flags.
                    int random;
                    using (var rng = new RNGCryptoServiceProvider())
                    {
                        byte[] randomBytes = new byte[4];
                        rng.GetBytes(randomBytes);
                        // Masking with int.MaxValue clears the sign bit, so the random value is a
                        // non-negative 31-bit number.
                        random = BitConverter.ToInt32(randomBytes, 0) & int.MaxValue;
                    }
                    // The random bytes are written in BitConverter order as lowercase two-digit
                    // hex joined by spaces. For example, 0x01020304 becomes "04 03 02 01" on a
                    // little-endian machine.
                    getCBR.Value = String.Join(" ", BitConverter.GetBytes(random).Select(x => x.ToString("x2")));
                    foreach (var rowParam in encrypData.RowParams)
                    {
                        var IDParam = rowParam.GetParamList().FirstOrDefault(x => x.Id == 6133);
                        var keyValueParam = rowParam.GetParamList().FirstOrDefault(x => x.Id == 6185);
                        var keyParam = rowParam.GetParamList().FirstOrDefault(x => x.Id == 6132);
                        var isExist = rowParam.GetParamList().FirstOrDefault(x => x.Id == 6135);
                        KeyBitLength keyBitLength = KeyBitLength.MinValue;
                        // Value "0", "1" or "2" of parameter 6185 picks the key length; any other
                        // value keeps MinValue.
                        switch (keyValueParam.Value)
                        {
                            case "0":
                                keyBitLength = KeyBitLength.MinValue;
                                break;
                            case "1":
                                keyBitLength = KeyBitLength.NormalLength;
                                break;
                            case "2":
                                keyBitLength = KeyBitLength.MaxLength;
                                break;
                        }
                        //加密
                        var keyStr = keyParam.Value.Substring(0, Convert.ToInt32(keyValueParam.UiValue));
                        // The key is cut to the length given by the UiValue of parameter 6185, and
                        // an odd length gets a trailing "0" so it fills whole bytes. For example,
                        // "ABC" becomes "ABC0", which parses to the bytes 0xAB and 0xC0.
                        var remainder = keyStr.Length % 2;
                        keyStr = remainder == 0 ? keyStr : keyStr + "0";
                        byte[] keyDatas = new byte[keyStr.Length / 2];

                        for (int i = 0; i < keyStr.Length; i = i + 2)
                        {
                            keyDatas[i / 2] = Convert.ToByte(keyStr.Substring(i, 2), 16);
                        }
                        // Every row is encrypted with the same random value that was stored in
                        // parameter 6183.
                        var res = KeyEncrypSDK.DPS_EncryptOneKey(keyDatas, keyBitLength, random);
                        if (res.Item1)
                        {
                            // The encrypted key is padded with 'F' to 64 characters. A row whose
                            // encryption fails keeps its key and flag, and the method still
                            // returns true.
                            keyParam.Value = res.Item2.ToString().PadRight(64, 'F');
                            isExist.Value = "1";//提示数据已经加密

                        }
                    }
                    return true;
                }
            }
            #endregion
            return true;
        }


        /// <summary>
        /// 写频
        /// </summary>
        /// <param name="device"></param>
        /// <param name="paramStores"></param>
        /// <param name="isHighBaurdWrite">高波特率写频</param>
        private async Task WriteRCDBData(DeviceItemViewModel device, List<ParamStore> paramStores, bool isHighBaurdWrite, bool hasEnterCpsModel = false)
        {
            // The blocking write runs on the thread pool, and the result is handled on the UI
            // thread.
            var task = Task.Factory.StartNew(() => CpsServerice.Instance.WriteParamStoresData(device.Device, paramStores, isHighBaurdWrite, hasEnterCpsModel));
            var taskResult = await task;
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                try
                {
                    var msgResult = new MessageResult(ErrorType.WriteFrequence, taskResult);
                    if (taskResult == CommandResult.Success)
                    {
                        // The increment happens only after a successful write with both flags on,
                        // and never past MaxRadioIdValue. For example, RadioId 9999 with a maximum
                        // of 9999 stays at 9999.
                        if ((IsIdIncrement ?? false) && (IsTakeTemplateID ?? false))
                        {
                            if ((RadioId + 1) <= MaxRadioIdValue)
                                RadioId = RadioId + 1;
                        }
                        device.SetProcessingResult(true, msgResult.GetErrorMessage());
                    }
                    else
                    {
                        // A failure both shows a message box and marks the device.
                        this.ShowError(msgResult);
                        device.SetProcessingResult(false, msgResult.GetErrorMessage());
                    }
                }
                finally
                {
                }
            });
        }

        /// <summary>
        /// 异步写入语言包与RCDB数据包
        /// </summary>
        /// <param name="device"></param>
        /// <param name="paramStores"></param>
        /// <param name="fontPath"></param>
        /// <param name="fixedStringPath"></param>
        private async Task WriteLanguageAndRCDBPackageAsync(DeviceItemViewModel device, List<ParamStore> paramStores,
            String fontPath, String fixedStringPath, bool hasEnterCpsModel = false, string tip = null)
        {
            // This path writes through the device's Channel rather than the device, and unlike
            // WriteRCDBData it never advances RadioId.
            var task = Task.Factory.StartNew(() => CpsServerice.Instance.WriteLangugeAndRCDBData(device.Device.Channel, paramStores, fontPath,
            fixedStringPath, hasEnterCpsModel));
            var taskResult = await task;

            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                try
                {
                    var msgResult = new MessageResult(ErrorType.WriteFrequence, taskResult);
                    // A non-null tip replaces the default success text; a failure shows only the
                    // device result, with no message box.
                    if (taskResult == CommandResult.Success)
                        device.SetProcessingResult(true, tip == null ? LanguagePackage.FindKey("Write_Succeeded") : tip);
                    else
                        device.SetProcessingResult(false, msgResult.GetErrorMessage());
                }
                finally
                {
                }
            });
        }

        /// <summary>
        /// The message is logged before the box is shown.
        /// </summary>
        private void SendMessage(CMessage message)
        {
            Logger.Info(message.Message);
            CMessageBox.Show(message.Message, message.Caption, message.CMessageBoxButton, message.CMessageBoxImage);
        }
        #region 执行任务
        /// <summary>
        /// Prepares one device: it validates the ID settings, re-applies the template rules, checks
        /// the parameters and builds the stores to send. The read and write then run as a queued
        /// task.
        /// </summary>
        public async Task ExecuteTask(DeviceItemViewModel dev)
        {
            try
            {
                String processingText = LanguagePackage.FindKey("WriteDataPrePare");
                if (dev == null || String.IsNullOrWhiteSpace(dev.Device.Name))
                {
                    dev.SetProcessingResult(false, LanguagePackage.FindKey("SelectPort"));
                    return;
                }
                // This check runs even with increment off, so an empty alias or an out-of-range
                // RadioId blocks every write.
                if (!CheckIdIncrementParams())
                {
                    dev.SetProcessingResult(false, LanguagePackage.FindKey("Auto_INC_Config_Fail"));
                    return;
                }
                dev.ResetProcessingResultAndRate();
                // With increment on, no new write starts while IsShowCancel is false.
                if ((this.IsIdIncrement ?? false) && !IsShowCancel)
                {
                    dev.SetProcessingResult(false, LanguagePackage.FindKey("BatchProgramTip"));
                    return;
                }
                // From here the device shows as busy; ReadBasicInfomation's finally block makes it
                // writable again.
                dev.IsCanWriteFrequency = false;
                TemplateBase templateBase = CurrentTemplateModel.ToTemplateBase();
                // In edit-and-program mode the link step in ValidateAndGetExecutingRcdb2 stands in
                // for these steps, so they are skipped. Otherwise the model-number rule, the
                // template links and the complex links are applied in that order, and each step is
                // timed for the log.
                if (!this.IsEditAndProgram)
                {
                    Stopwatch retTime = new Stopwatch();
                    Logger.InfoFormat("--------------------------------------------------ApplyModelNumberRule:" + retTime.Elapsed.ToString());
                     retTime.Start();
                    //生成机型之后再生成一遍模型号
                    ModelNumberAdapter.Instance.ApplyModelNumberRule(templateBase, false);
                    retTime.Stop();
                    Logger.InfoFormat("--------------------------------------------------ApplyModelNumberRule:" + retTime.Elapsed.ToString());
                    retTime.Restart();
                    LinkRelationHelper.TryApplytTemplateLink(templateBase);
                    retTime.Stop();
                    Logger.InfoFormat("--------------------------------------------------TryApplytTemplateLink:" + retTime.Elapsed.ToString());
                    retTime.Restart();
                    ComplexLinkService.Instance.TryAppliedLink(templateBase);
                    retTime.Stop();
                    Logger.InfoFormat("--------------------------------------------------TryAppliedLink:" + retTime.Elapsed.ToString());
                }
                // On a parameter check failure the device is marked and re-enabled before
                // returning.
                TemplateSaveResult stallInfo = TempalateHelper.CheckParamBase(templateBase);
                if (!stallInfo.IsSuccess)
                {
                    dev.SetProcessingResult(false, stallInfo.Message);
                    Logger.Info(string.Format("{0}:{1}", templateBase.Name, stallInfo.Message));
                    dev.IsCanWriteFrequency = true;                  
                    return;
                }
                // An empty list means preparation failed or the template has no stores.
                List<ParamStore> paramStores = await ValidateAndGetExecutingRcdb2();
                if (paramStores.Count == 0)
                {
                    dev.SetProcessingResult(false, LanguagePackage.FindKey("RcdbError"));
                    return;
                }
                // This call is not awaited. Reading and writing go on by themselves and report
                // through the device item, so ExecuteTask returns before the write ends; Write-all
                // waits for the kept task before it ends the run.
                _writeTasks.Add(ReadBasicInfomation(dev.Device, paramStores));
            }
            catch (Exception ex)
            {
                Logger.Error("Task exception", ex);
            }
        }
        #region 方法抽取

        /// <summary>
        /// 验证id递增
        /// </summary>
        /// <returns></returns>
        private bool CheckIdIncrementParams()
        {
            // Example: with MaxRadioIdValue 9999, a RadioId of 0 or 10000, or an empty alias,
            // returns false.
            if (String.IsNullOrEmpty(this.RadioAlias) ||
                RadioId < 1 || RadioId > this.MaxRadioIdValue)
            {
                return false;
            }
            return true;
        }

        #endregion


        #endregion
        #endregion
        #region 执行任务2
        /// <summary>
        /// The selected devices are copied into a list when the loop starts, so changes to the
        /// selection during the run do not affect it. Devices are prepared one after another, but
        /// their writes overlap, and the status returns to None only after every queued write has
        /// finished.
        /// </summary>
        private async void ExecuteTask2()
        {
            TaskStatus = ExcutingTaskStatus.Excuting;
            _writeTasks.Clear();
            // Cancellation is checked only before each device, so a stop request during a device's
            // preparation takes effect at the next device.
            foreach (var dev in DeviceCollection.Where(a => a.IsSelected).ToList())
            {
                if (_cts.IsCancellationRequested)
                    break;
                await ExecuteTask(dev);
            }
            // Every failure inside ReadBasicInfomation is caught there, so waiting here does not
            // throw for device errors.
            await Task.WhenAll(_writeTasks);
            ExcutingAllTasksComplete();
        }


        /// <summary>
        /// This also clears Stoped, so the next press of the execute command starts a new run.
        /// </summary>
        private void ExcutingAllTasksComplete()
        {
            TaskStatus = ExcutingTaskStatus.None;
        }

        private void OnSeachTerminalInfoCommand()
        {

        }
        private void OnOutputReportCommand()
        {
        }

        private void OnOKCommand()
        {
        }

        private void OnCancelCommand()
        {

        }

        /// <summary>
        /// Every item currently in DeviceCollection takes the select-all state.
        /// </summary>
        private void OnSelectAllSelectionChanged()
        {
            foreach (var device in DeviceCollection)
            {
                device.IsSelected = _isSelectAllChecked;
            }
        }
        #endregion
        #region Override Methods
        /// <summary>
        /// Removes every handler added in the constructor, so the singletons no longer reach this
        /// instance. In edit-and-program mode it then applies the complex link with saved-template
        /// arguments.
        /// </summary>
        public override void Cleanup()
        {
            CpsServerice.Instance.ServiceStateHandler -= Instance_ServiceStateHandler;
            DeviceManager.Instance.GetDevices.CollectionChanged -= Devs_CollectionChanged;
            DeviceManager.Instance.StateChanged -= Instance_StateChanged;
            Messenger.Default.Unregister<Tuple<TemplateModel, String>>(this, 770, MessengerSetCurrentTemplateModel);
            Messenger.Default.Unregister<bool>(this, 787, MessengerSetIsCurrentTaskComlpeted);
            if (this.IsEditAndProgram)
            {
                TemplateBase templateBase = CurrentTemplateModel.ToTemplateBase();
                ComplexLinkService.Instance.TryAppliedLink(templateBase, new TemplateSavedArgs(templateBase));
                IsEditAndProgram = false;
            }
            base.Cleanup();
        }
        #endregion

        #region 更新Device状态
        /// <summary>
        /// Every device except the given one gets IsCanWriteFrequency equal to isReading, and the
        /// given device is left unchanged. For example, isReading false blocks writes on all other
        /// devices.
        /// </summary>
        public void UpdateDeviceState(DeviceItemViewModel dev, bool isReading)
        {
            DeviceCollection.ToList().Where(a => a != dev).ToList().ForEach(a =>
            {
                a.IsCanWriteFrequency = isReading;
            });
        }
        #endregion
    }
}
