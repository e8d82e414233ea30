/*
 * Writes a parameter template to one or more connected radio devices and shows each device's
 * progress and result. The current template and a completion flag arrive through MvvmLight
 * Messenger, the device manager's device list is mirrored into DeviceCollection, and service
 * progress events become per-device rates. A run starts from ExecuteTaskCommand for the selected
 * devices or from ExecuteTask for one device. Each device is first validated and given parameter
 * stores by ValidateAndGetExecutingRcdb2, then ReadBasicInfomation checks the device's model,
 * language, licenses and password, adjusts the stores and calls WriteRCDBData. TaskStatus is
 * Excuting during a run and is reset to None when the device tasks finish; Cleanup detaches the
 * subscriptions made in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using DotNet.Language;
using DotNet.Log4Net.LogBuilder;
using WELRITO.Controls;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.Framework;
using WELRITO.ParamTemplateBiz.Helpers;
using WELRITO.Protocol.AppProtocol;
using WELRITO.Service.AppService;
using WELRITO.Service.DeviceService;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using WELRITO.Model;

namespace WELRITO.ParamTemplateBiz
{
    public class TaskInfoViewModel : ViewModelBase
    {
        /// <summary>
        /// Starts with an empty model so bindings have an object before the messenger supplies a
        /// template.
        /// </summary>
        private TemplateModel _currentTemplateModel = new TemplateModel();

        public TemplateModel CurrentTemplateModel
        {
            get { return _currentTemplateModel; }
            // Raises a change notification on every assignment, even when the same reference is
            // assigned again.
            set
            {
                _currentTemplateModel = value;
                RaisePropertyChanged<TemplateModel>(() => CurrentTemplateModel);
            }
        }

        private bool _isSelectAllChecked;
        public bool IsSelectAllChecked
        {
            get { return _isSelectAllChecked; }
            set
            {
                // The equality guard keeps OnSelectAllSelectionChanged from running again when the
                // value has not changed; a real change pushes the new state to every device item.
                if (_isSelectAllChecked != value)
                {
                    _isSelectAllChecked = value;
                    RaisePropertyChanged<bool>(() => IsSelectAllChecked);

                    //当全选状态改变时,更改集合节点状态
                    OnSelectAllSelectionChanged();
                }
            }
        }

        /// <summary>
        /// Replaced by a new source at the start of each run. ExecuteTask2 passes its token to the
        /// TaskFactory that starts the device tasks, and the cancel branch of OnExecuteTaskCommand
        /// cancels it.
        /// </summary>
        private CancellationTokenSource _cts;

        /// <summary>
        /// OnExecuteTaskCommand treats None and Stoped as idle and starts a run; any other state
        /// makes the same command act as cancel.
        /// </summary>
        private ExcutingTaskStatus _taskStatus = ExcutingTaskStatus.None;
        public ExcutingTaskStatus TaskStatus
        {
            get { return _taskStatus; }
            set
            {
                Set<ExcutingTaskStatus>(() => TaskStatus, ref _taskStatus, value);
            }
        }

        private bool _isShowCancel = true;
        public bool IsShowCancel
        {
            get { return _isShowCancel; }
            set
            {
                if (_isShowCancel != value)
                {
                    _isShowCancel = value;
                    RaisePropertyChanged("IsShowCancel");
                }
            }
        }

        /// <summary>
        /// Nullable so it can bind to a three-state check box; null is treated as false wherever it
        /// is read, through "?? false".
        /// </summary>
        private bool? _isIdIncrement = false;
        public bool? IsIdIncrement
        {
            get { return _isIdIncrement; }
            set
            {
                if (_isIdIncrement != value)
                {
                    _isIdIncrement = value;
                    RaisePropertyChanged("IsIdIncrement");
                }
            }
        }

        /// <summary>
        /// Alias written to devices when IsIdIncrement is on. CheckIdIncrementParams rejects a null
        /// or empty value before any single-device run starts.
        /// </summary>
        private string _radioAlias = "radio1";
        public string RadioAlias
        {
            get { return _radioAlias;}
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
        /// Alias read from the template's store "18", parameter 1103, by
        /// MessengerSetCurrentTemplateModel; it is written back unchanged when IsIdIncrement is
        /// off. No change notification is raised.
        /// </summary>
        private string sourceRadioAlias;
        public string SourceRadioAlias
        {
            get { return sourceRadioAlias; }
            set { sourceRadioAlias = value; }
        }

        /// <summary>
        /// Radio ID read from the template's store "5", parameter 116; it is written back when
        /// IsIdIncrement is off.
        /// </summary>
        private string sourceRadioId;
        public string SourceRadioId
        {
            get { return sourceRadioId; }
            set { sourceRadioId = value; }
        }

        /// <summary>
        /// Next ID to write when IsIdIncrement is on. Valid values run from 1 to 16776415 (see
        /// CheckIdIncrementParams). WriteRCDBData increments it after each successful write, so
        /// with a value of 5 the first device gets 5 and the next gets 6.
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
        /// Reference comparison: assigning a new ValidateResult object raises a notification even
        /// when its contents match the old one.
        /// </summary>
        private ValidateResult _radioAliasCheckResult = new ValidateResult();
        public ValidateResult RadioAliasCheckResult
        {
            get { return _radioAliasCheckResult; }
            set
            {
                if (!ReferenceEquals(_radioAliasCheckResult,value))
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
                if (!ReferenceEquals(_radioIdCheckResult, value))
                {
                    _radioIdCheckResult = value;
                    RaisePropertyChanged("RadioIdCheckResult");
                }
            }
        }

        /// <summary>
        /// All five commands are created in the constructor; the search and report handlers have
        /// empty bodies.
        /// </summary>
        public RelayCommand ExecuteTaskCommand { get; private set; }
        public RelayCommand SeachTerminalInfoCommand { get; private set; }
        public RelayCommand OutputReportCommand { get; private set; }
        public RelayCommand OKCommand { get; private set; }
        public RelayCommand CancelCommand { get; private set; }
        public ObservableCollection<DeviceItemViewModel> DeviceCollection { get; set; }
        private DeviceItemViewModel _selectedDevice;
        /// <summary>
        /// Setting a device also marks it as selected. The previously selected item keeps its
        /// IsSelected value, and a null value changes no selection.
        /// </summary>
        public DeviceItemViewModel SelectedDevice
        {
            get { return _selectedDevice; }
            set
            {
                _selectedDevice = value;
                RaisePropertyChanged<DeviceItemViewModel>(() => SelectedDevice);
                if (value != null)
                    value.IsSelected = true;
            }
        }

        /// <summary>
        /// Stores the template first, then returns early on a null template or an empty store list.
        /// In that case SourceRadioAlias and SourceRadioId keep whatever values they had before.
        /// Otherwise it copies the alias from store "18", parameter 1103, and the ID from store
        /// "5", parameter 116. ValidateAndGetExecutingRcdb2 also calls this with the reloaded
        /// template, so the source values follow the latest load.
        /// </summary>
        private void MessengerSetCurrentTemplateModel(TemplateModel e)
        {
            CurrentTemplateModel = e;
            if (e == null || e.ParamStores == null || e.ParamStores.Count == 0)
                return;
            //别名
            var programStatus = e.ParamStores.FirstOrDefault(p => p.Key == "18");
            if (programStatus != null)
            {
                var ps = programStatus.FindParamBaseById(1103);
                if (ps != null) SourceRadioAlias = ps.Value;
            }
            //ID
            var basicold = e.ParamStores.FirstOrDefault(p => p.Key == "5");
            if (basicold != null)
            {
                var id_ = basicold.FindParamBaseById(116);
                if (id_ != null) SourceRadioId = id_.Value;
            }
        }

        private void MessengerSetIsCurrentTaskComlpeted(bool e)
        {
            IsCurrentTaskComlpeted = e;
        }

        private bool IsCurrentTaskComlpeted = true;
        /// <summary>
        /// Registers the two messenger tokens, creates the commands and subscribes to service
        /// progress and device state. It then copies the current devices into DeviceCollection,
        /// each unselected.
        /// </summary>
        public TaskInfoViewModel()
        {

            Messenger.Default.Register<TemplateModel>(this, (int)MessengerAction.VM_SetCurrentTemplateModel, MessengerSetCurrentTemplateModel);
            Messenger.Default.Register<bool>(this, (int)MessengerAction.VM_SetIsCurrentTaskComlpeted, MessengerSetIsCurrentTaskComlpeted);
            ExecuteTaskCommand = new RelayCommand(OnExecuteTaskCommand);
            SeachTerminalInfoCommand = new RelayCommand(OnSeachTerminalInfoCommand);
            OutputReportCommand = new RelayCommand(OnOutputReportCommand);
            OKCommand = new RelayCommand(OnOKCommand);
            CancelCommand = new RelayCommand(OnCancelCommand);

            CpsServerice.Instance.ServiceStateHandler += Instance_ServiceStateHandler;
            DeviceManager.Instance.StateChanged += Instance_StateChanged;

            DeviceCollection = new ObservableCollection<DeviceItemViewModel>();
            foreach (var dev in DeviceManager.Instance.GetDevices)
            {
                DeviceCollection.Add(new DeviceItemViewModel(dev, this, false));
            }
            // Subscribed after the initial copy; from here on, devices added or removed in the
            // manager are mirrored into DeviceCollection.
            DeviceManager.Instance.GetDevices.CollectionChanged += Devs_CollectionChanged;
        }

        /// <summary>
        /// May be raised off the UI thread, so each change is posted to the dispatcher before
        /// touching the bound collection. Only Add and Remove are handled; Replace, Move and Reset
        /// leave DeviceCollection unchanged. Removed devices are matched by reference to
        /// DeviceItemViewModel.Device.
        /// </summary>
        private void Devs_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add && e.NewItems != null)
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        // A new device starts selected only when select-all is on and no run is
                        // active. For example, with IsSelectAllChecked true and TaskStatus
                        // Excuting, the new item is added unselected.
                        DeviceCollection.Add(new DeviceItemViewModel((DeviceBase)e.NewItems[i], this, IsSelectAllChecked && TaskStatus == ExcutingTaskStatus.None));
                    }
                });
            }
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove && e.OldItems != null)
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    DeviceItemViewModel dev;
                    for (int i = 0; i < e.OldItems.Count; i++)
                    {
                        dev = DeviceCollection.FirstOrDefault(a => Object.ReferenceEquals(a.Device, e.OldItems[i]));
                        if (dev != null)
                            DeviceCollection.Remove(dev);
                    }
                });
            }
        }

        private void Instance_StateChanged(DriverStateChangedEventArgs e)
        {
        }

        /// <summary>
        /// Rebroadcasts the event on the messenger and then finds the device whose ChannelId equals
        /// the event's SGuid as text. The rate is Index/Total rounded to two places: Index 37 with
        /// Total 120 gives 0.3083, which becomes 0.31. A Total of 0 gives 0 rather than dividing by
        /// zero. Dispatcher.Invoke waits until the UI has applied the rate.
        /// </summary>
        private void Instance_ServiceStateHandler(object sender, ServiceStateEventArgs e)
        {
            Messenger.Default.Send<ServiceStateEventArgs>(e,(int)MessengerAction.VM_ServiceStateEvent);
            DeviceItemViewModel changingDevice = DeviceCollection.FirstOrDefault(a => a.Device.ChannelId == e.SGuid.ToString());
            if (changingDevice != null)
            {
                double rate = e.Total > 0 ? Math.Round((double)e.Index / (double)e.Total, 2) : 0;
                Application.Current.Dispatcher.Invoke(new Action(() => changingDevice.ProcessingToRate(rate)));
            }
        }

        private void OnExecuteTaskCommand()
        {
            // The same command starts and cancels a run. From None or Stoped it creates a fresh
            // token source and starts ExecuteTask2; otherwise it marks the run Stoped and cancels
            // the current token.
            if (ExcutingTaskStatus.Stoped == TaskStatus || ExcutingTaskStatus.None == TaskStatus)
            {
                _cts = new CancellationTokenSource();
                ExecuteTask2();
            }
            else//点击取消
            {
                TaskStatus = ExcutingTaskStatus.Stoped;
                _cts.Cancel();
            }
        }

        /// <summary>
        /// Returns an empty string when the device can run, or else a message prefixed with the
        /// device ID. The out list is always non-null. For a named device it rebuilds the template:
        /// it converts the current model, clones it, loads the parameter stores from the file path,
        /// applies the model-number rule and makes the result the current template. This replaces
        /// CurrentTemplateModel and refreshes the source alias and ID on every call, including once
        /// per selected device in ExecuteTask2.
        /// </summary>
        public string ValidateAndGetExecutingRcdb2(DeviceBase device, out List<ParamStore> paramStores)
        {
            paramStores = new List<ParamStore>();
            StringBuilder msg = new StringBuilder();
            if (string.IsNullOrWhiteSpace(device.Name))
            {
                msg.Append(LanguagePackage.FindKey("SelectPort"));
            }
            else
            {
                //从文件区分并获取参数
                TemplateBase tmp = CurrentTemplateModel.ToTemplateBase();
                TemplateBase f = tmp.SimpleClone();
                TemplateFile.LoadParamStorFromFilePath(f);
                ModelNumberAdapter.Instance.ApplyModelNumberRule(f, false);
                TemplateModel tm = new TemplateModel(f);
                MessengerSetCurrentTemplateModel(tm);
                paramStores.AddRange(CurrentTemplateModel.ParamStores);
                if (!paramStores.Any())
                {
                    msg.Append(LanguagePackage.FindKey("RcdbError"));
                }
            }

            // For example, device ID 3 with an empty store list yields "Device Id: 3", a newline,
            // and then the RcdbError text.
            if (msg.Length > 0)
                msg.Insert(0, string.Format("Device Id: {0}{1}", device.Id, Environment.NewLine));
            return msg.ToString();
        }

        private void ShowError(MessageResult msgResult)
        {
            // Posted to the UI thread; SendMessage logs the text before showing the error box.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            this.SendMessage(new CMessage(msgResult.GetErrorMessage(), LanguagePackage.FindKey("ErrorMessage"), CMessageBoxButton.OK, CMessageBoxImage.Error)));
        }
        /// <summary>
        /// Runs the checks and the write for one device. The steps are: read basic information,
        /// check the RCDB version, the model number, the language, the licenses and the password,
        /// then adjust the stores and write. Every rejection returns after reporting on the device
        /// item. The method does not rethrow, so callers' continuations always run.
        /// </summary>
        private async Task ReadBasicInfomation(DeviceBase dev, List<ParamStore> paramStores)
        {
            Action sendUiMessage = null, sendUiMessage1 = null, sendUiMessage2 = null;
            //找到对应的原集合对象
            DeviceItemViewModel device = DeviceCollection.Where(a => Object.ReferenceEquals(a.Device, dev)).FirstOrDefault();
            if (device == null)
                return;
            try
            {
                ModelBasicInfor basicInfo = null;
                //查询机型
                var task = Task.Factory.StartNew(() => CpsServerice.Instance.ReadBasicInfomation(dev, out basicInfo));
                var taskResult = await task;

                // Continues only when the read succeeded, information came back and the trimmed
                // RCDB versions are equal; otherwise the final else branch works out which of
                // these failed.
                if (taskResult == CommandResult.OK && basicInfo != null && WELRITO.Service.VersionInfo.RCDBVersion.Trim().Equals(basicInfo.RcdbVersion.Trim()))
                {
                    //返回的型号码为空
                    if (string.IsNullOrEmpty(basicInfo.ModelNumber))
                    {
                        if (sendUiMessage == null)
                        {
                            sendUiMessage = () =>
                            {
                                MessageResult failedMessage = new MessageResult(ErrorType.WriteFrequence, ErrorCode.ModelNumber_Empty);
                                device.SetProcessingResult(false, failedMessage.GetErrorMessage());
                            };
                            DispatcherHelper.CheckBeginInvokeOnUI(sendUiMessage);
                        }
                        return;
                    }
                    else if (!ModelNumberHelper.IsMatchModelNumber(basicInfo.ModelNumber, CurrentTemplateModel.ModelNumber))
                    {//返回的型号码与模板的型号码不匹配
                        if (sendUiMessage1 == null)
                        {
                            sendUiMessage1 = () =>
                            {
                                MessageResult failedMessage = new MessageResult(ErrorType.WriteFrequence, ErrorCode.Model_Match_Fail);
                                device.SetProcessingResult(false, failedMessage.GetErrorMessage());
                            };
                            DispatcherHelper.CheckBeginInvokeOnUI(sendUiMessage1);
                        }
                        return;
                    }
                    else
                    {
                        string lanCode = string.Empty;
                        // The language code comes from store "18", parameter 1170, and stays empty
                        // when either is missing.
                        var lanCodeInfo = paramStores.FirstOrDefault(p => p.Key == "18");
                        if (lanCodeInfo != null)
                        {
                            var p = lanCodeInfo.FindParamBaseById(1170);
                            if (p != null)
                            {
                                lanCode = p.Value;
                            }
                        }
                        // The language check is skipped when character 19 of the model number is
                        // "0". A model number shorter than 20 characters makes Substring throw,
                        // and the outer catch only logs it.
                        if (basicInfo.ModelNumber.Substring(19, 1) != "0"
                            && !ModelNumberHelper.IsLanguageSupport(basicInfo.ModelNumber, lanCode, basicInfo.LanguagePackage))
                        {
                            if (sendUiMessage2 == null)
                            {
                                sendUiMessage2 = () =>
                                {
                                    CMessageBox.Show(LanguagePackage.FindKey("AreaNotSupportLanguage"));
                                    // Re-enabling IsCanWriteFrequency lets the user retry this
                                    // device after the rejection message.
                                    device.IsCanWriteFrequency = true;
                                };
                                DispatcherHelper.CheckBeginInvokeOnUI(sendUiMessage2);
                            }
                            return;
                        }
                        //*************增加授权判断begin******************/
                        Dictionary<int, AuthorizationItem> dicLicense = new Dictionary<int, AuthorizationItem>()
                        {
                            {6645, new AuthorizationItem(){ Code="1500", ItemName=LanguagePackage.FindKey("PureDigital")}},//"1500":"纯数字基本业务"
                            {6646, new AuthorizationItem(){ Code="1501", ItemName=LanguagePackage.FindKey("PureAnalog")}},//"1501":"纯模拟基本业务"
                            {6647, new AuthorizationItem(){ Code="1502", ItemName=LanguagePackage.FindKey("PriorityInterrupt")}},//"1502":"优先插话"
                            {6648, new AuthorizationItem(){ Code="1503", ItemName=LanguagePackage.FindKey("Roam")}},//"1503":"漫游"
                            {6649, new AuthorizationItem(){ Code="1504", ItemName=LanguagePackage.FindKey("RemoteMonitor")}},//"1504":"遥控监听"
                            {6650, new AuthorizationItem(){ Code="1505", ItemName=LanguagePackage.FindKey("RadioDisableEnable")}},//"1505":"遥毙遥昏"
                            {6651, new AuthorizationItem(){ Code="1507", ItemName=LanguagePackage.FindKey("TwoTone")}},//"1507":"双音选呼"
                            {6652, new AuthorizationItem(){ Code="1509", ItemName=LanguagePackage.FindKey("BasicEncryption")}},//"1509":"传统机加密功能(需要授权)"
                        };
                        var currPPF = paramStores.FirstOrDefault(p => p.Key == "18").ProductFiles.FirstOrDefault();
                        // Only features the template turns on count: visible parameters with a
                        // mapped ID whose value is "1".
                        var translatePs = currPPF.Params.Where(p => dicLicense.ContainsKey(p.Id)).Where(p => p.Value == "1" && p.Visiable).ToList();
                        if (translatePs != null && translatePs.Count > 0)
                        {
                            var currLincenseIds = translatePs.Select(p => p.Id).ToList();
                            //看功能项是否都包含在PPF中
                            var dic = dicLicense.Where(p => currLincenseIds.Contains(p.Key)).ToDictionary(p => p.Key, p => p.Value);
                            // The device reports its licenses as a semicolon-separated list, and
                            // empty entries are dropped. If the template enables 6647 and 6648 and
                            // the device reports "1500;1502;", code 1503 is missing, so its name
                            // is listed and the write stops.
                            string[] items = basicInfo.LicenseFeature.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                            if (dic != null)
                            {
                                Dictionary<int, AuthorizationItem> compareDic = new Dictionary<int, AuthorizationItem>();
                                if (items == null) compareDic = dic;
                                else if (items != null)
                                {
                                    compareDic = dic.Where(p => !items.Contains(p.Value.Code))
                                        .ToDictionary(p => p.Key, p => p.Value);
                                }
                                if (compareDic != null && compareDic.Count > 0)
                                {
                                    string NoLicenseFeature = LanguagePackage.FindKey("LicenseNotFound") + "\r\n";
                                    foreach (var f in compareDic)
                                    {
                                        NoLicenseFeature += f.Value.ItemName + "；";
                                    }
                                    var msg = CMessageBox.Show(NoLicenseFeature);
                                    device.IsCanWriteFrequency = true;
                                    return;
                                }
                            }
                        }
                        else
                        {
                            // When the template enables none of the mapped features, a device
                            // licensed for exactly one of 1500 and 1501 gets a tip and the write
                            // stops. For example, "1500;1504" shows PureDigitalTip, while having
                            // both or neither continues.
                            string[] items = basicInfo.LicenseFeature.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                            string tipMsgKey = string.Empty;
                            if (items.Contains("1500") && !items.Contains("1501"))
                            {
                                tipMsgKey = "PureDigitalTip";
                            }
                            else if (!items.Contains("1500") && items.Contains("1501"))
                            {
                                tipMsgKey = "PureAnalogTip";
                            }
                            else
                            {
                                tipMsgKey = string.Empty;
                            }
                            if (!string.IsNullOrEmpty(tipMsgKey))
                            {
                                tipMsgKey = LanguagePackage.FindKey(tipMsgKey);
                                var msg = CMessageBox.Show(tipMsgKey);
                                device.IsCanWriteFrequency = true;
                                return;
                            }
                        }
                        //*************增加授权判断end******************/
                        Logger.Info("Get terminal information success：" + basicInfo.ToString());

                        //radio 必须授权
                        bool needCheck = false;
                        // taskResult is reused for the password outcome, so the failure branch
                        // below reports the password error. needCheck is true only when a password
                        // was requested and accepted.
                        if (CheckPassword(device.Device, out needCheck, out taskResult))
                        {
                            var programStatus = paramStores.FirstOrDefault(x => x.Key == "18");
                            if (programStatus != null)
                            {
                                var p = programStatus.FindParamBaseById(6162);
                                // Parameter 6162 of store "18" is set to today's date in
                                // yyyy-MM-dd form before writing.
                                if (p != null) p.Value = DateTime.Now.ToString("yyyy-MM-dd");
                            }
                            #region
                            // The first table of store "243" is emptied before the write, as are
                            // those of stores "74" and "244" below.
                            var s = paramStores.FirstOrDefault(p => p.Key == "243");
                            if (s != null)
                            {
                                var t = s.GetAllTableParams().FirstOrDefault();
                                if (t != null)
                                {
                                    t.DeleteAllRows();
                                }
                            }
                            var tmpPPF = paramStores.FirstOrDefault(x => x.Key == "87");
                            if (tmpPPF != null)
                            {
                                var cps_status = tmpPPF.FindParamBaseById(6173);
                                if (cps_status != null)
                                {
                                    // Parameter 6173 of store "87" is set to "0" through
                                    // SetRamValue before the write.
                                    cps_status.SetRamValue("0", false);
                                }

                            }
                            #endregion
                            #region 
                            var s_ed = paramStores.FirstOrDefault(p => p.Key == "74");
                            if (s_ed != null)
                            {
                                var t = s_ed.GetAllTableParams().FirstOrDefault();
                                if (t != null)
                                {
                                    t.DeleteAllRows();
                                }
                            }


                            var s__key_RL_Info = paramStores.FirstOrDefault(p => p.Key == "244");
                            if (s__key_RL_Info != null)
                            {
                                var t = s__key_RL_Info.GetAllTableParams().FirstOrDefault();
                                if (t != null)
                                {
                                    t.DeleteAllRows();
                                }
                            }
                            #endregion


                            // With increment on, the current RadioAlias and RadioId go to the
                            // device. RadioId only advances after a successful write, in
                            // WriteRCDBData. With increment off, the values captured from the
                            // template are written back.
                            if (IsIdIncrement ?? false)
                            {
                                //别名
                                if (programStatus != null)
                                {
                                    var ps = programStatus.FindParamBaseById(1103);
                                    if (RadioAlias != null) ps.Value = RadioAlias;
                                }
                                //ID
                                var basicold = paramStores.FirstOrDefault(p => p.Key == "5");
                                if (basicold != null)
                                {
                                    var id_ = basicold.FindParamBaseById(116);
                                    if (id_ != null) id_.Value = RadioId.ToString();
                                }
                            }
                            else
                            {
                                //别名
                                if (programStatus != null)
                                {
                                    var ps = programStatus.FindParamBaseById(1103);
                                    if (RadioAlias != null) ps.Value = SourceRadioAlias;
                                }
                                //ID
                                var basicold = paramStores.FirstOrDefault(p => p.Key == "5");
                                if (basicold != null)
                                {
                                    var id_ = basicold.FindParamBaseById(116);
                                    if (id_ != null) id_.Value = SourceRadioId;
                                }
                            }

                            // Stores "245", "253" and "242" are taken out of the list, so they are
                            // not sent to the device.
                            string[] keys = new[] { "245", "253", "242" };
                            var needRemovePs = paramStores.Where(x => keys.Contains(x.Key)).ToList();
                            if (needRemovePs != null)
                                for (int x = 0; x < needRemovePs.Count(); x++)
                                {
                                    paramStores.Remove(needRemovePs[x]);
                                }
                            // Passes false when a password was verified and true when none was
                            // needed.
                            await WriteRCDBData(device, paramStores, !needCheck);
                        }
                        else
                        {
                            // Reports the password result: an empty entry, a wrong password or a
                            // failed query.
                            if (sendUiMessage == null)
                            {
                                sendUiMessage = () =>
                                {
                                    MessageResult failedMessage = new MessageResult(ErrorType.WriteFrequence, taskResult);
                                    device.SetProcessingResult(false, failedMessage.GetErrorMessage());
                                };
                                DispatcherHelper.CheckBeginInvokeOnUI(sendUiMessage);
                            }
                        }
                    }
                }
                else
                {
                    if (sendUiMessage == null)
                    {
                        sendUiMessage = () =>
                        {
                            MessageResult failedMessage;
                            // A failed read or missing information is reported with the service
                            // result; otherwise the version mismatch is reported as
                            // RCDB_Match_Fail.
                            if (taskResult != CommandResult.OK || basicInfo == null)
                            {
                                failedMessage = new MessageResult(ErrorType.WriteFrequence, taskResult);
                                device.SetProcessingResult(false, failedMessage.GetErrorMessage());
                            }
                            else if (!WELRITO.Service.VersionInfo.RCDBVersion.Trim().Equals(basicInfo.RcdbVersion.Trim()))
                            {
                                failedMessage = new MessageResult(ErrorType.WriteFrequence, ErrorCode.RCDB_Match_Fail);
                                device.SetProcessingResult(false, failedMessage.GetErrorMessage());
                            }
                        };
                        DispatcherHelper.CheckBeginInvokeOnUI(sendUiMessage);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only logged: the device item gets no result, and the returned task completes
                // normally.
                Logger.Error("Task exception", ex);
            }

        }

        /// <summary>
        /// Returns false when encrypted and unencrypted keys are mixed in table 897, or when the
        /// template names a serial number that differs from the device's and some key is already
        /// encrypted. Otherwise it encrypts each row's key with a fresh random seed and returns
        /// true. A null list, a missing table or an empty table returns true unchanged.
        /// </summary>
        private bool SetRandom(List<ParamStore> paramStores, ModelBasicInfor basicInfo)
        {
            if (paramStores == null) return true;

            var productFiles = paramStores.SelectMany(x => x.ProductFiles);
            var currPf = productFiles.FirstOrDefault(x => x.Id == 5);
            var pbEncryptRadioID = currPf.Params.FirstOrDefault(x => x.Id == 6183);

            var t = productFiles.SelectMany(x => x.Tables).FirstOrDefault(x => x.BlockID == 897);
            if (t == null || t.RowParams == null || t.RowParams.Count == 0) return true;
            //已加密与未加密的密钥不能同时存在
            var encryptedFlags = t.RowParams.SelectMany(x => x.GetParamList()).Where(x => x.Id == 6135).ToList();
            if (encryptedFlags.Exists(x => x.Value == "1") && encryptedFlags.Exists(x => x.Value == "0"))
            {
                return false;
            }
            //校验指定的设备串号
            if (!string.IsNullOrWhiteSpace(CurrentTemplateModel.SN) && basicInfo.SN != CurrentTemplateModel.SN
                && t != null && t.RowParams.Count > 0 && t.RowParams.ToList().Exists(x => x.GetParamByParamId(6135).Value == "1"))
            {
                return false;
            }
            //没有未加密的密钥
            if (encryptedFlags.Count(x => x.Value == "0") == 0)
                return true;
            //获取随机数
            byte[] seed = new byte[4];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(seed);
            }
            // Masking with int.MaxValue clears the sign bit so the seed is never negative. For
            // example, random bytes reading as -5 (0xFFFFFFFB) become 0x7FFFFFFB, which is
            // 2147483643.
            int seq = BitConverter.ToInt32(seed, 0) & int.MaxValue;//随机的32位整数种子值
            // Stores the seed as space-separated two-digit hex bytes in BitConverter's machine
            // byte order. On a little-endian machine, 0x0102ABCD becomes "cd ab 02 01".
            pbEncryptRadioID.Value = string.Join(" ", BitConverter.GetBytes(seq).Select(x => x.ToString("x2")));
            foreach (var row in t.RowParams)
            {
                //密钥 需要加密的RC4密钥
                var paraKeyValue = row.GetParamList().FirstOrDefault(x => x.Id == 6132);
                //算法
                var paraEncryptAlgorithm = row.GetParamList().FirstOrDefault(x => x.Id == 6185);
                var paraKeyIsEncryptedFlag = row.GetParamList().FirstOrDefault(x => x.Id == 6135);

                EncryptService.CommonData.KeyBitLength keyBitLength = EncryptService.CommonData.KeyBitLength.Bits_128;
                // Values "0", "1" and "2" select 128, 192 and 256 bits; any other value keeps the
                // 128-bit default.
                switch (paraEncryptAlgorithm.Value)
                {
                    case "0":
                        keyBitLength = EncryptService.CommonData.KeyBitLength.Bits_128;
                        break;
                    case "1":
                        keyBitLength = EncryptService.CommonData.KeyBitLength.Bits_192;
                        break;
                    case "2":
                        keyBitLength = EncryptService.CommonData.KeyBitLength.Bits_256;
                        break;
                }
                //密钥明文加密后得到的密钥密文存储
                //16进制字符串转byte[]
                var newValue = paraKeyValue.Value.Substring(0, Convert.ToInt32(paraEncryptAlgorithm.UiValue));
                int i = newValue.Length % 2;
                newValue = i == 0 ? newValue : newValue + "0";//补全
                byte[] bytes = new byte[newValue.Length / 2];
                for (int j = 0; j < newValue.Length; j += 2)
                {
                    bytes[j / 2] = Convert.ToByte(newValue.Substring(j, 2), 16);
                }
                var rel = EncryptService.KeyEncrypSDK.DPS_EncryptOneKey(bytes, keyBitLength, seq);

                // On success the ciphertext is padded to 64 characters with "F" and the row is
                // flagged as encrypted. A failed row is left as it was, and the method still
                // returns true.
                if (rel.Item1)
                {
                    paraKeyValue.Value = rel.Item2.PadRight(64, 'F');
                    paraKeyIsEncryptedFlag.Value = "1";
                }
            }
            return true;
        }
        /// <summary>
        /// Asks the service whether a password is needed. SetPasswordResultIsRight means a password
        /// is required: the dialog is shown, an empty entry fails with ERR_PasswordIsEmpty, and any
        /// other entry is verified by the service. OK means no password is required. Every other
        /// result fails and is returned as it is.
        /// </summary>
        private bool CheckPassword(DeviceBase device, out bool needCheck, out CommandResult commandResult)
        {
            commandResult = CpsServerice.Instance.IsNeedPassword(device, 1);
            if (commandResult == CommandResult.SetPasswordResultIsRight)
            {
                needCheck = true;
                InputPassword dlg = new InputPassword();
                dlg.Show();
                if (!dlg.HasInputPwd)
                {
                    commandResult = CommandResult.ERR_PasswordIsEmpty;
                    return false;
                }
                else
                {
                    commandResult = CpsServerice.Instance.CheckPassword(device, dlg.Password, 1);
                    if (commandResult == CommandResult.OK)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            else if (commandResult == CommandResult.OK)
            {
                needCheck = false;
                return true;
            }
            else
            {
                needCheck = false;
                return false;
            }
        }
        /// <summary>
        /// Runs the blocking write on a pool thread, then posts the result to the UI. On success it
        /// advances RadioId when increment is on, so 10 becomes 11 for the next device, and marks
        /// the device successful. On failure it shows the error box and marks the device failed.
        /// </summary>
        private async Task WriteRCDBData(DeviceItemViewModel device, List<ParamStore> paramStores, bool hasEnterCpsModel = false)
        {
            CommandResult taskResult = CommandResult.OK;

            var task = Task.Factory.StartNew(() =>
            {
                CommandResult result = CpsServerice.Instance.WriteParamStoresData(device.Device, paramStores, hasEnterCpsModel);
                return result;
            });

            taskResult = await task;
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                MessageResult msgResult = new MessageResult(ErrorType.WriteFrequence, taskResult);
                if (taskResult == CommandResult.OK)
                {
                    if (IsIdIncrement ?? false)
                    {
                        this.RadioId++;
                    }
                    device.SetProcessingResult(true, msgResult.GetErrorMessage());
                }
                else
                {
                    this.ShowError(msgResult);
                    device.SetProcessingResult(false, msgResult.GetErrorMessage());
                }
            });
        }
        /// <summary>
        /// Logs the text before the blocking message box.
        /// </summary>
        private void SendMessage(CMessage message)
        {
            Logger.Info(message.Message);
            CMessageBox.Show(message.Message, message.Caption, message.CMessageBoxButton, message.CMessageBoxImage);
        }
        /// <summary>
        /// Single-device version of ExecuteTask2. It checks the device and the alias and ID
        /// settings, validates and loads this device's stores, and disables writing on the item
        /// before starting. The ContinueWith resets TaskStatus whether the read-and-write task
        /// succeeded or not.
        /// </summary>
        public void ExecuteTask(DeviceItemViewModel dev)
        {
            try
            {
                if (dev == null)
                {
                    AutoCloseWindow.ShowDialog(LanguagePackage.FindKey("SelectPort"), 100, 300);
                    return;
                }
                //判断必要参数
                if (!CheckIdIncrementParams())
                {
                    AutoCloseWindow.ShowDialog(LanguagePackage.FindKey("Auto_INC_Config_Fail"), 100, 300);
                    return;
                }
                StringBuilder sb = new StringBuilder();
                Dictionary<DeviceBase, List<ParamStore>> validatedDevices = new Dictionary<DeviceBase, List<ParamStore>>();

                dev.ResetProcessingResultAndRate();
                dev.IsCanWriteFrequency = false;
                List<ParamStore> paramStores;
                string msg = ValidateAndGetExecutingRcdb2(dev.Device, out paramStores);
                if (!string.IsNullOrEmpty(msg))
                    sb.Append(msg);
                if (paramStores != null && paramStores.Count > 0)
                    validatedDevices[dev.Device] = paramStores;

                // Any validation message stops the run before TaskStatus changes, so the status
                // stays as it was.
                if (sb.Length > 0)
                {
                    //任务启动前验证遇错则直接返回
                    AutoCloseWindow.ShowDialog(sb.ToString(), 100, 300);
                    return;
                }

                _cts = new CancellationTokenSource();
                TaskStatus = ExcutingTaskStatus.Excuting;

                //开始任务
                ReadBasicInfomation(dev.Device, paramStores).ContinueWith(t => ExcutingAllTasksComplete());
            }
            catch (Exception ex)
            {
                Logger.Error("Task exception", ex);
            }
        }

        /// <summary>
        /// The alias and ID range are checked whether or not increment is on: an empty alias or an
        /// ID of 0 or above 16776415 blocks a single-device run.
        /// </summary>
        private bool CheckIdIncrementParams()
        {
            if (string.IsNullOrEmpty(RadioAlias) || RadioId < 1 || RadioId > 16776415)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Validates every selected device first and collects every message, so one failing device
        /// stops the whole run before any write begins. Each validated device then gets its own
        /// task, and the status is reset once all of them finish.
        /// </summary>
        private void ExecuteTask2()
        {
            try
            {
                List<DeviceItemViewModel> devs = DeviceCollection.Where(a => a.IsSelected).ToList();
                if (devs.Count == 0)
                {
                    AutoCloseWindow.ShowDialog(LanguagePackage.FindKey("SelectPort"), 100, 300);
                    return;
                }
                StringBuilder sb = new StringBuilder();
                Dictionary<DeviceBase, List<ParamStore>> validatedDevices = new Dictionary<DeviceBase, List<ParamStore>>();

                foreach (var d in devs)
                {
                    d.ResetProcessingResultAndRate();
                    List<ParamStore> paramStores;
                    string msg = ValidateAndGetExecutingRcdb2(d.Device, out paramStores);
                    if (!string.IsNullOrEmpty(msg))
                        sb.Append(msg);
                    if (paramStores != null && paramStores.Count > 0)
                        validatedDevices[d.Device] = paramStores;
                }
                if (sb.Length > 0)
                {
                    //任务启动前验证遇错则直接返回
                    AutoCloseWindow.ShowDialog(sb.ToString(), 100, 300);
                    return;
                }

                TaskStatus = ExcutingTaskStatus.Excuting;

                // Tasks started from this factory carry the run's token, so a cancel before a task
                // starts keeps that device's task from running.
                var taskFactory = new TaskFactory(_cts.Token);
                var tasks = new List<Task>();//每个线程处理一个设备

                foreach (KeyValuePair<DeviceBase, List<ParamStore>> port in validatedDevices)
                {
                    tasks.Add(taskFactory.StartNew(() =>
                    {
                        // ReadBasicInfomation returns a task, so StartNew yields a nested task.
                        // Unwrap makes the list wait for the actual read-and-write work rather
                        // than just its start.
                        return ReadBasicInfomation(port.Key, port.Value);
                    }).Unwrap());
                }

                taskFactory.ContinueWhenAll(tasks.ToArray(), doneTasks =>
                {
                    // WaitAll rethrows if any device task faulted or was cancelled, and then
                    // ExcutingAllTasksComplete is not reached. After a cancel, TaskStatus
                    // therefore keeps the Stoped value set by OnExecuteTaskCommand.
                    Task.WaitAll(doneTasks);
                    ExcutingAllTasksComplete();
                });
            }
            catch (Exception ex)
            {
                Logger.Error("Task exception", ex);
            }
        }

        /// <summary>
        /// Returning to None lets the execute command start a new run.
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

        /// <summary>
        /// OK and Cancel send the same close message; neither changes any state here.
        /// </summary>
        private void OnOKCommand()
        {
            Messenger.Default.Send<bool>(true, (int)MessengerAction.VW_CloseWorkingPanel);
        }

        private void OnCancelCommand()
        {
            Messenger.Default.Send<bool>(true, (int)MessengerAction.VW_CloseWorkingPanel);
        }

        /// <summary>
        /// Copies the select-all state onto every item in DeviceCollection.
        /// </summary>
        private void OnSelectAllSelectionChanged()
        {
            foreach (DeviceItemViewModel dev in DeviceCollection)
            {
                dev.IsSelected = _isSelectAllChecked;
            }
        }

        /// <summary>
        /// Detaches the service progress handler, the collection-change handler and both messenger
        /// registrations made in the constructor, so these sources stop calling into this instance.
        /// </summary>
        public override void Cleanup()
        {
            CpsServerice.Instance.ServiceStateHandler -= Instance_ServiceStateHandler;
            DeviceManager.Instance.GetDevices.CollectionChanged -= Devs_CollectionChanged;
            Messenger.Default.Unregister<TemplateModel>(this, (int)MessengerAction.VM_SetCurrentTemplateModel, MessengerSetCurrentTemplateModel);
            Messenger.Default.Unregister<bool>(this, (int)MessengerAction.VM_SetIsCurrentTaskComlpeted, MessengerSetIsCurrentTaskComlpeted);
            DeviceManager.Instance.GetDevices.CollectionChanged -= Devs_CollectionChanged;
        }

        //任务进行中禁用节点
        public void UpdateDeviceState(DeviceItemViewModel dev, bool isReading)
        {
            // Sets IsCanWriteFrequency to isReading on every item except dev. Calling it with
            // false disables all other devices while dev is being processed.
            DeviceCollection.Where(a => !Object.ReferenceEquals(a, dev)).ToList().ForEach(a => a.IsCanWriteFrequency = isReading);
        }
        /// <summary>
        /// Distinct values 0, 2 and 4; OnExecuteTaskCommand compares the current status only
        /// against None and Stoped.
        /// </summary>
        public enum ExcutingTaskStatus { None = 0, Excuting = 2, Stoped = 4 }

    }
}
