/*
 * Drives a screen for quickly editing the channels of one zone in the global template and writing
 * the template to a selected device. The constructor syncs a device list and builds a DataGrid in
 * code with one FPModel per zone row. Each FPModel is read from the digital or analog channel
 * table that the row points to, and blank rows pad the grid to 16. The grid's cell templates,
 * validation rules and focus handlers keep the FPModels edited in place. CurrFPModel, which
 * GotFocus sets, and CTCAllValues, which InitGridData fills once, are shared by the CTC columns.
 * FastProgramCommand runs FastProgram, which drops channels of incomplete rows and then changes,
 * moves or appends channel and zone rows through ComplexLinkService. It then calls
 * ReadBasicInfomation, which checks the device, edits several parameter stores and starts one of
 * the two write methods; SetProcessingResult reports the outcome in ResultColor and Text.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using CommonBase.BaseDefine;
using DBService.DBData;
using DotNet.Language;
using DotNet.Log4Net.LogBuilder;
using WELRITO.Communication;
using WELRITO.ComplexRule;
using WELRITO.Controls;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;
using WELRITO.DataManager;
using WELRITO.ParamControls;
using WELRITO.ParamControls.Helpers;
using WELRITO.ParamTemplateBiz.Helpers;
using WELRITO.Protocol.AppProtocol;
using WELRITO.Service.AppService;
using WELRITO.Service.DeviceService;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;

namespace WELRITO.ParamTemplateBiz
{
    /// <summary>
    /// Holds all state for one screen instance: the constructor subscribes to the service progress
    /// event, the device collection and a messenger token, and Cleanup removes those same three
    /// subscriptions before disposing the shared template.
    /// </summary>
    public class FastProgramViewModel : ViewModelBase
    {
        /// <summary>
        /// 新手发 Model。
        /// </summary>
        private FPModel _currFPModel;

        /// <summary>
        /// 新手发Model集合。
        /// </summary>
        private ObservableCollection<FPModel> fPModels;

        /// <summary>
        /// Built lazily by the ChannelTypes getter from the localized Digital and Analog keys, in
        /// that order.
        /// </summary>
        private ObservableCollection<string> _channelTypes;

        /// <summary>
        /// CTC/CDC值 字段。
        /// </summary>
        private ConcurrentDictionary<string, Dictionary<string, string>> _ctcAllValues;

        /// <summary>
        /// 设备集合。
        /// </summary>
        private ObservableCollection<DeviceBase> _devices;

        /// <summary>
        /// 当前选择设备。
        /// </summary>
        private DeviceBase _currentDevice;

        /// <summary>
        /// 窗体结果背景色。
        /// </summary>
        private SolidColorBrush _resultColor = Brushes.LightBlue;

        /// <summary>
        /// 窗体进度条值。
        /// </summary>
        private double _processValue;

        /// <summary>
        ///窗体文本属性 进度条Tip。
        /// </summary>
        private string _text;

        /// <summary>
        /// Set to true when a run starts; nothing in this class sets it back to false.
        /// </summary>
        private bool _isBusy = false;
        /// <summary>
        /// Hidden by PrePareProgram while a run is in progress and shown again by every
        /// SetProcessingResult call.
        /// </summary>
        private bool _showBtnCancel = true;



        /// <summary>
        /// Initializes a new instance of the <see cref="FastProgramViewModel" /> class.
        /// </summary>
        public FastProgramViewModel()
        {
            // Any exception thrown during setup is caught and dropped, so construction always
            // finishes even if later steps such as building the grid did not run.
            try
            {
                // ClearServiceStateHandler is called before subscribing; Cleanup detaches this
                // same handler when the view model is torn down.
                CpsServerice.Instance.ClearServiceStateHandler();
                CpsServerice.Instance.ServiceStateHandler += Instance_ServiceStateHandler;

                // The list is built from a sorted copy so the UI starts in numeric order; devices
                // added later through Devs_CollectionChanged are appended at the end without
                // re-sorting.
                Devices = new ObservableCollection<DeviceBase>();
                //设备列表建议线程排序后再进行绑定
                var devs = DeviceManager.Instance.GetDevices.ToList().OrderBy(x => Convert.ToInt32(x.Name.Substring(3))).ToList();
                foreach (var dev in devs)
                    Devices.Add(dev);

                // Keeps Devices in step with DeviceManager; the matching unsubscription is in
                // Cleanup.
                DeviceManager.Instance.GetDevices.CollectionChanged += Devs_CollectionChanged;
                //WEBSOCKET获取到设备以后绑定到集合之前，插入EVENT MESAGE
                Messenger.Default.Register<DeviceBase>(this, (int)MsgToken.WEBSOCKET_GetDevice, InitDevice);
                // Needs CurrentTemplateBase and its three channel blocks; if any is missing, the
                // grid is not built and DataGrid stays null.
                this.InitGridData();
                // CanProgram always returns true, so the command is enabled whether or not a
                // device is selected.
                this.FastProgramCommand = new RelayCommand(this.FastProgram, this.CanProgram);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 判断是否能够进行新手发请求
        /// </summary>
        /// <returns></returns>
        private bool CanProgram()
        {
            return true;
        }

        /// <summary>
        /// 设置进度条 事件。
        /// </summary>
        private void Instance_ServiceStateHandler(object sender, ServiceStateEventArgs e)
        {
            // Progress events are ignored while no device is selected, so ProcessValue stays as it
            // was.
            if (CurrentDevice == null)
                return;

            // Example: Index 37 of Total 150 gives 0.2466, rounded to 0.25; a Total of 0 or less
            // yields 0 instead of dividing by zero.
            var rate = e.Total > 0 ? Math.Round((double) e.Index/e.Total, 2) : 0;
            // Invoke is synchronous, so the service thread that raised the event waits until the
            // UI thread has applied the value.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // A rate lower than the current value is discarded, so progress never moves
                // backwards within a run; PrePareProgram resets the value to 0 for the next run.
                if (this._processValue > rate)
                    return;

                ProcessValue = rate;
            }));
        }

        #region 设备列表改变事件

        /// <summary>
        /// 设备目录改变事件。
        /// </summary>
        private void Devs_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove are mirrored; Reset, Replace and Move actions leave Devices
            // unchanged.
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems != null)
            {
                // The collection may change on a non-UI thread, so the bound ObservableCollection
                // is updated through the dispatcher.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    for (var i = 0; i < e.NewItems.Count; i++)
                    {
                        this.Devices.Add((DeviceBase) e.NewItems[i]);
                    }
                });
            }

            // Removed devices are located by reference with ==, not by name.
            if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems != null)
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    for (var i = 0; i < e.OldItems.Count; i++)
                    {
                        // Comparing by reference means a device object that is not the same
                        // instance as one in Devices is not removed and is only logged.
                        var findDev = this.Devices.FirstOrDefault(a => a == (DeviceBase) e.OldItems[i]);
                        if (findDev != null)
                        {
                            this.Devices.Remove(findDev);
                        }
                        else
                        {
                            // Logged rather than thrown, so a removal of a device that never
                            // reached Devices is tolerated.
                            Logger.Info("Devs_CollectionChanged：" + ((DeviceBase) e.OldItems[i]).Name + " not exists in Devices.");
                        }
                    }
                });
            }
        }

        #endregion

        /// <summary>
        /// 初始化程控口参数。
        /// </summary>
        /// <param name="device">设备。</param>
        private void InitDevice(DeviceBase device)
        {
            // Matches by Name against the local list, so CurrentDevice always refers to an
            // instance held in Devices; when no name matches, CurrentDevice becomes null.
            CurrentDevice = Devices.FirstOrDefault(x => x.Name == device.Name);
        }

        /// <summary>
        /// 新手发请求.
        /// </summary>
        private void FastProgram()
        {
            // The same three blocks are read as in InitGridData; the CurZoneAndCh block supplies
            // the zone table and the other two supply the channel tables that zone rows point
            // into.
            var block7 = BlockDataFactory.Instance.FindBlockData((int)EBlockName.CurZoneAndCh, CurrentTemplateBase, false);
            var block1 = BlockDataFactory.Instance.FindBlockData((int)EBlockName.DigitalCh, CurrentTemplateBase, false);
            var block4 = BlockDataFactory.Instance.FindBlockData((int)EBlockName.AnalogCh, CurrentTemplateBase, false);
            // All three tables must exist; otherwise nothing is changed and nothing is written to
            // the device.
            if (!(null != block7.Table2D && null != block1.Table && null != block4.Table))
            {
                return;
            }
            var firstZone2D = block7.Table2D;
            var digiTable = block1.Table;
            var analogTable = block4.Table;
            //获取zone容器里面的行记录。
            var firstZoneRows = firstZone2D.TableParams[6].RowParams;
            var digiTableRows = digiTable.RowParams;
            var analogTableRows = analogTable.RowParams;
            //过滤有效行记录
            var FPModels = FilterModels(firstZoneRows, digiTable, analogTable);
            // Channel type is compared as localized display text, so these keys must match the
            // strings that ChannelTypes offers in the grid.
            var digi = LanguagePackage.FindKey("Digital");
            var analog = LanguagePackage.FindKey("Analog");
            // The target table and the row setter are chosen per model, so these are reassigned on
            // every iteration.
            TableParam addTable = null;
            Func<RowItemParam, FPModel, bool> SetParamValue = null;
            for (int i = 0; i < FPModels.Count; i++)
            {
                var model = FPModels[i];
                // Grid rows are tied to zone rows by UniqueId; a model with no matching zone row
                // is a new entry typed into a blank padding row.
                var zone = firstZoneRows.FirstOrDefault(x => x.UniqueId == model.UniqueId);
                // Any type other than the localized Analog text, including an unexpected value, is
                // treated as digital.
                if (model.ChannelType == analog)
                {
                    addTable = analogTable;
                    SetParamValue = SetAnalogRow;
                }
                else
                {
                    addTable = digiTable;
                    SetParamValue = SetDigitalRow;
                }
                // For an existing zone row, the zone's channel number is 1-based and is converted
                // to a 0-based row index, and a zone type of "0" is read as digital.
                if (zone != null)
                {
                    //Zone里面的信道号。
                    var zoneRowCh = Convert.ToInt32(zone.GetParamByParamId(135).Value) - 1;
                    //Zone里面的信道类型;
                    var zoneRowType = zone.GetParamByParamId(136).Value == "0" ? digi : analog;
                    // Same type as before: the existing channel row is updated in place and the
                    // zone row is left as it is.
                    if (model.ChannelType == zoneRowType)
                    {
                        OnRowParamChangedHanlder(addTable, model, zoneRowCh, SetParamValue);
                        continue;
                    }
                    //在ZONE中行在原来数字信道的位置
                    var zoneRowIndex = firstZoneRows.IndexOf(zone);
                    //表格对象
                    var zoneTableType = zoneRowType == digi ? digiTable : analogTable;
                    // The type changed: the old channel is deleted from its old table and a new
                    // one is added to the other table, and a new zone row pointing at it is
                    // inserted at the old zone row's position.
                    var delTable = zoneTableType;
                    //创建一个新的ZoneRow的索引集合
                    SortedSet<int> sortSet = new SortedSet<int>();
                    // A single-index set; if that old table has only one row,
                    // OnRowBatchDeleteHanlder drops the index and the old channel is kept.
                    sortSet.Add(zoneRowCh);

                    // The row object is passed next to its index so the batch-delete arguments
                    // carry both.
                    OnRowBatchDeleteHanlder(delTable, sortSet, new List<RowItemParam>() { zoneTableType.RowParams[zoneRowCh] });

                    // Returns the 0-based index of the appended channel, which OnZoneRowAddHandler
                    // turns back into a 1-based zone entry.
                    var newChIndex = OnRowAddHandler(addTable, model, SetParamValue);
                    // Passing the old zone row index makes the new zone row take the place in the
                    // zone order that the old entry had.
                    OnZoneRowAddHandler(firstZone2D.TableParams[6], newChIndex, model, zoneRowIndex);
                }
                else
                {
                    // New model: a channel is appended to the chosen table and a zone row pointing
                    // at it is appended at the end of the zone. Once every model is handled, the
                    // write to CurrentDevice starts with the template as changed here.
                    var newChIndex = OnRowAddHandler(addTable, model, SetParamValue);
                    OnZoneRowAddHandler(firstZone2D.TableParams[6], newChIndex, model);
                }
            }
            //执行新手发
            ReadBasicInfomation(CurrentDevice, CurrentTemplateBase);
        }

        /// <summary>
        /// 写终端信息。
        /// </summary>
        private async void ReadBasicInfomation(DeviceBase dev, TemplateBase template)
        {
            // A new list holding the same ParamStore objects, so the store edits below change the
            // template's own stores.
            var paramStores = new List<ParamStore>(template.ParamStores);
            try
            {
                ModelBasicInfor basicInfo = null;

                // Puts the UI into its busy state before the first device round trip.
                this.PrePareProgram();

                // The blocking device read runs on a worker thread; the out parameter is copied
                // into the captured local so it can be checked after the await.
                var readTask = Task.Factory.StartNew(() =>
                {
                    basicInfo = null;
                    return CpsServerice.Instance.ReadBasicInfomation(dev, out basicInfo);
                });
                // Continues on the captured context, so the checks and property updates below run
                // on the UI thread when this was started from it.
                var taskResult = await readTask;
                CommandResult retRes = taskResult;

                // Both a Success result and a non-null info object are needed; anything else goes
                // to the generic failure branch at the end.
                if (retRes == CommandResult.Success && basicInfo != null)
                {
                    // The device's RCDB version, trimmed, must equal the application's current
                    // version exactly, or the write is refused.
                    if (!DataBaseAdapter.Instance.GetCurrentRcdbVersion().Equals(basicInfo.RcdbVersion.Trim()))
                    {
                        SetProcessingResult(false, new MessageResult(ErrorType.WriteFrequence,
                            ErrorCode.RCDB_Match_Fail).GetErrorMessage());
                        return;
                    }
                    else if (string.IsNullOrEmpty(basicInfo.ModelNumber))
                    {
                        // An empty model number stops the run here, before the model-matching step
                        // below reads it.
                        SetProcessingResult(false, new MessageResult(ErrorType.ReadDeviceInfo,
                            ErrorCode.ModelNumber_Empty).GetErrorMessage());
                        return;
                    }
                    else if (!ModelNumberHelper.IsMatchModelNumber(basicInfo.ModelNumber, template.ModelNumber))
                    {
                        // The device's model number must match the template's model number as
                        // judged by ModelNumberHelper.
                        SetProcessingResult(false, new MessageResult(ErrorType.WriteFrequence,
                            ErrorCode.Model_Match_Fail).GetErrorMessage());
                        return;
                    }

                    //判断是否是语言包支持的语言
                    var languageId = "1033";
                    // Decides whether the language package must be written along with the RCDB
                    // data; the default languageId is used when store "18" or its parameter 1170
                    // is missing.
                    var isNeedWriteLanguagePackage = false;
                    // Stores are found by Key string; FirstOrDefault returns null when no store
                    // has that key, which the null check handles.
                    var language = paramStores.FirstOrDefault(p => p.Key == "18");
                    if (language != null)
                    {
                        // A found parameter replaces the default language id with its raw Value.
                        var langaugeBase = language.FindParamBaseById(1170);
                        if (langaugeBase != null)
                        {
                            languageId = langaugeBase.Value;
                        }
                    }

                    // This is an ordinary string comparison, not a numeric version comparison, so
                    // the result follows the text of the two version strings.
                    if (basicInfo.RcdbVersion != null && basicInfo.RcdbVersion.CompareTo("V1.1.27.000") >= 0)
                    {
                        //只下载设定的语言，不绑定语言包。
                        if (!basicInfo.FontLangNum.Contains(languageId))
                        {
                            isNeedWriteLanguagePackage = true;
                        }
                    }
                    else
                    {
                        // Older path: a LanguagePackage of 0 forces the language package to be
                        // written.
                        if (basicInfo.LanguagePackage == 0) //非语言版本
                        {
                            //表示之前没有下载语言包，则都要写语言包进去
                            isNeedWriteLanguagePackage = true;
                        }


                        // Only checked when the character at index 19 of the model number is not
                        // "0"; this needs the model number to have at least 20 characters.
                        if ("0" != basicInfo.ModelNumber.Substring(19, 1) && !ModelNumberHelper.IsLanguageSupport(basicInfo.ModelNumber, languageId, basicInfo.LanguagePackage))
                        {
                            // The result is set with an empty message first, and the localized
                            // text is then shown in a message box on the UI thread.
                            SetProcessingResult(false, "");
                            DispatcherHelper.CheckBeginInvokeOnUI(() =>
                            {
                                CMessageBox.Show(LanguagePackage.FindKey("AreaNotSupportLanguage"), false);
                                isNeedWriteLanguagePackage = false;
                            });
                            return;
                        }
                    }

                    // On failure the log is written, the result is shown and the write stops.
                    if (!PlugHelper.ExecuteProgramPlug(paramStores, template.RcdbVersion, basicInfo))
                    {
                        // The same localized message is both logged and shown as the result.
                        Logger.Error(LanguagePackage.FindKey("ExecuteWriteFrequencyPlugFailed"));
                        SetProcessingResult(false, LanguagePackage.FindKey("ExecuteWriteFrequencyPlugFailed"));
                        return;
                    }

                    Logger.Info("Get terminal information success：" + basicInfo);

                    // CheckPassword also gives back whether CPS mode was already entered, the
                    // command result used for the error text, and which password outcome applies.
                    var hasEnterCpsModel = false;
                    PassWordResult password;
                    // On failure retRes now holds the result from the password check, not the
                    // earlier read result.
                    if (!ReadWriteFileHelper.CheckPassword(dev, out hasEnterCpsModel, out retRes, out password, basicInfo))
                    {
                        SetProcessingResult(false, new MessageResult(ErrorType.WriteFrequence, retRes).GetErrorMessage());
                        return;
                    }
                    //需要语言包重置设备。
                    if (password == PassWordResult.NeedResetDevice)
                    {
                        // Reset path: the device is reset instead of written, and the wait window
                        // is opened before the await and closed after it.
                        var caption = "";
                        // Sent with the ShowWaitingWindow token; the tuple's bool opens (true) or
                        // closes (false) the window.
                        Messenger.Default.Send(new Tuple<bool, string>(true, LanguagePackage.FindKey("Reseting")), (int)MsgToken.ShowWaitingWindow);
                        // The returned object carries a success flag in Res and a failure text in
                        // Msg.
                        var RetRes = await ReadWriteFileHelper.ResetDevice(dev, basicInfo);
                        Messenger.Default.Send(new Tuple<bool, string>(false, ""), (int)MsgToken.ShowWaitingWindow);
                        caption = LanguagePackage.FindKey("Reset_Succeded");
                        // On failure the reset's own message replaces the success caption.
                        if (!RetRes.Res) caption = RetRes.Msg;
                        // CheckBeginInvokeOnUI runs the call at once when already on the UI thread
                        // and queues it on the dispatcher otherwise.
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                           SetProcessingResult(RetRes.Res, caption);
                        });
                    }
                    else
                    {
                        //终端写频时间。
                        var frParam = paramStores.FirstOrDefault(p => p.Key == "18");
                        if (frParam != null)
                        {
                            // Parameter 6162 is stamped with today's date as yyyy-MM-dd, for
                            // example 2000-01-31, before writing.
                            var timeParam = frParam.FindParamBaseById(6162);
                            if (timeParam != null) timeParam.Value = DateTime.Now.ToString("yyyy-MM-dd");
                        }
                        //清空所有区域。
                        var zoneParamStore = paramStores.FirstOrDefault(p => p.Key == "243");
                        if (zoneParamStore != null)
                        {
                            // Only the first table of store "243" is emptied; any other tables in
                            // that store are left as they are.
                            var zoneTable = zoneParamStore.GetAllTableParams().FirstOrDefault();
                            if (zoneTable != null)
                            {
                                // This runs after FastProgram has edited the channel tables and
                                // before any data is sent, so the emptied table is what gets
                                // written.
                                zoneTable.DeleteAllRows();
                            }
                        }
                        //删除其他参数
                        var telePress = paramStores.FirstOrDefault(p => p.Key == "87");
                        if(telePress != null)
                        {
                            //点呼目标状态。
                            var targetStatus = telePress.FindParamBaseById(6173);
                            if(targetStatus!=null)
                            {
                                // SetRamValue is used here rather than assigning Value, setting
                                // parameter 6173 to "0".
                                targetStatus.SetRamValue("0");
                            }
                        }
                        //手台定时呼叫
                        var telTimes = paramStores.FirstOrDefault(p => p.Key == "74");
                        if (telTimes != null)
                        {
                            var telTable = telTimes.GetAllTableParams().FirstOrDefault();
                            if (telTable != null)
                            {
                                // The first table of store "74" loses all of its rows.
                                telTable.DeleteAllRows();
                            }
                            
                        }
                        //定时联系人
                        var contactTimes = paramStores.FirstOrDefault(p => p.Key == "244");
                        if (contactTimes != null)
                        {
                            var conTable = contactTimes.GetAllTableParams().FirstOrDefault();
                            if (conTable != null)
                            {
                                // The first table of store "244" is emptied in the same way.
                                conTable.DeleteAllRows();
                            }
                        }

                        // Shown until one of the write methods reports its result through
                        // SetProcessingResult.
                        this.Text = "写频中...";

                        // Only one of the two write paths runs; both pass !hasEnterCpsModel as
                        // their CPS-mode flag.
                        if (isNeedWriteLanguagePackage)
                        {
                            // Font and fixed-string package paths are chosen from the language id
                            // and the versions the device reported.
                            var fontPath = ComponentHelper.Instance.GetLangPkgFilePath(languageId, basicInfo.FontVersion,
                                LangPkgType.Font);
                            var fixedStringPath = ComponentHelper.Instance.GetLangPkgFilePath(languageId,
                                basicInfo.FixedStringVersion, LangPkgType.FixedString);
                            // Shows a dialog with the localized tip before the combined language
                            // and RCDB write is started and awaited.
                            AutoCloseWindow.ShowDialog(LanguagePackage.FindKey("LanguageWriteTip"), 100, 300);
                            // Awaited, so this method finishes only after the write result has
                            // been queued to the UI.
                            await WriteLanguageAndRCDBPackageAsync(paramStores, fontPath, fixedStringPath, !hasEnterCpsModel);
                        }
                        else
                        {
                            // Whether a higher baud rate is used depends only on the firmware
                            // version the device reported.
                            var isHighBaurdWrite = ReadWriteFileHelper.CanHigeBaurdWrite(basicInfo.FirmwareVersion);
                            // WriteRCDBData is async void, so it is not awaited and this method
                            // returns while the write is still running.
                            WriteRCDBData(paramStores, isHighBaurdWrite, !hasEnterCpsModel);
                        }
                    }
                }
                else
                {
                    // Covers both a failed read and a Success read that returned no info object.
                    SetProcessingResult(false, new MessageResult(ErrorType.WriteFrequence, retRes).GetErrorMessage());
                }

            }
            catch (Exception ex) {
                // Exceptions from any awaited step end up here because this async void method
                // catches them itself.
                Logger.Error("Task exception",ex);
                // The port message is shown only when no device is selected; any other exception
                // shows its own message.
                if(CurrentDevice==null)
                SetProcessingResult(false, string.Format("请先选择端口..."));
                else
                SetProcessingResult(false, ex.Message);
            }
        }

        /// <summary>
        /// 写语言包和RCDB。
        /// </summary>
        /// <param name="paramStores"></param>
        /// <param name="fontPath"></param>
        /// <param name="fixedStringPath"></param>
        /// <param name="hasEnterCpsModel"></param>
        /// <param name="tip"></param>
        /// <returns></returns>
        private async Task WriteLanguageAndRCDBPackageAsync(List<ParamStore> paramStores, string fontPath, string fixedStringPath, bool hasEnterCpsModel = false, string tip = null)
        {
            // The write runs on a worker thread; CurrentDevice.Channel is read when that thread
            // starts, so it uses the device selected at that moment.
            var writeTask = Task.Factory.StartNew(() =>
            {
                // The hasEnterCpsModel argument received here is the negated flag passed in by
                // ReadBasicInfomation.
                return CpsServerice.Instance.WriteLangugeAndRCDBData(CurrentDevice.Channel, paramStores, fontPath, fixedStringPath, hasEnterCpsModel);
            });
            var taskResult = await writeTask;
            // The result is reported through the dispatcher because the property changes drive
            // bound UI.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                MessageResult retRes = new MessageResult(ErrorType.WriteFrequence, taskResult);
                if (taskResult == CommandResult.Success)
                {
                    // A non-null tip replaces the default success text; callers in this class do
                    // not pass one.
                    this.SetProcessingResult(true, tip == null ? LanguagePackage.FindKey("Write_Succeeded") : tip);
                }
                else
                {
                    this.SetProcessingResult(false, retRes.GetErrorMessage());
                }
            });
        }

        /// <summary>
        /// 执行写频。
        /// </summary>
        /// <param name="paramStores"></param>
        /// <param name="isHighBaurdWrite"></param>
        /// <param name="hasEnterCpsModel"></param>
        private async void WriteRCDBData(List<ParamStore> paramStores, bool isHighBaurdWrite, bool hasEnterCpsModel = false)
        {
            // Reads this.CurrentDevice when the worker starts rather than the device that was
            // checked earlier, so changing the selection during the check affects which device is
            // written.
            var writeTask = Task.Factory.StartNew(() =>
            {
                // A blocking call on the worker thread; the returned CommandResult alone decides
                // success or failure.
                return CpsServerice.Instance.WriteParamStoresData(this.CurrentDevice, paramStores, isHighBaurdWrite, hasEnterCpsModel);
            });
            var taskResult = await writeTask;
            // The same reporting pattern as the language-package path, but the success text is
            // always the default one.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                MessageResult retRes = new MessageResult(ErrorType.WriteFrequence, taskResult);
                if (taskResult == CommandResult.Success)
                {
                    this.SetProcessingResult(true, LanguagePackage.FindKey("Write_Succeeded"));
                }
                else
                {
                    this.SetProcessingResult(false, retRes.GetErrorMessage());
                }
            });
        }

        /// <summary>
        /// 设置处理结果。
        /// </summary>
        /// <param name="isSuccess"></param>
        /// <param name="msg"></param>
        private void SetProcessingResult(bool isSuccess, string msg)
        {
            // The success colour is the same LightBlue that PrePareProgram uses for the idle
            // state.
            if (isSuccess)
                this.ResultColor = Brushes.LightBlue;
            else
                this.ResultColor = Brushes.Red;
            this.Text = msg;

            // Brings the cancel button back for success and failure alike; IsBusy is left
            // unchanged.
            this.ShowBtnCancel = true;
        }

        #region 初始化界面
        /// <summary>
        /// 准备新手发。
        /// </summary>
        private void PrePareProgram()
        {
            // Clears the previous run's result: progress 0, a connecting message, the neutral
            // colour and the cancel button hidden.
            this.IsBusy = true;
            this.ShowBtnCancel = false;
            this.ProcessValue = 0;
            this.Text = "正在连接设备...";
            this.ResultColor = Brushes.LightBlue;
        }

        private void OnZoneRowAddHandler(TableParam tableParam, int newChIndex, FPModel model, int zoneRowIndex = -1)
        {
            // Starts from a deep clone of the zone table's data template so the new row has every
            // parameter with its default value.
            var zoneRow = tableParam.DataTemplate.DeepClone();
            // Converts the 0-based channel index to the 1-based number the zone stores; index 4
            // becomes "5".
            zoneRow.GetParamByParamId(135).UiValue = (newChIndex + 1).ToString();
            zoneRow.GetParamByParamId(136).UiValue = model.ChannelType;
            // The default -1 appends the row; any other value inserts it at that position and
            // shifts later rows down.
            if (zoneRowIndex == -1)
                tableParam.RowParams.Add(zoneRow);
            else
                tableParam.RowParams.Insert(zoneRowIndex, zoneRow);
            // The link rules are applied to the newly added zone row through ComplexLinkService.
            var links = ComplexLinkService.Instance.TryAppliedLink(CurrentTemplateBase, new BatchAddRowArgs((int)EBlockName.DigitalCh, tableParam, new List<RowItemParam> { zoneRow }));
            // UniqueId is set after the link step so the new zone row carries the grid model's id,
            // which ties it to that FPModel by UniqueId.
            zoneRow.UniqueId = model.UniqueId;
        }

        private int OnRowAddHandler(TableParam table, FPModel model, Func<RowItemParam, FPModel, bool> func)
        {
            // The new channel is cloned from the table's data template and filled by the given
            // setter before it is added to the table.
            var row = table.DataTemplate.DeepClone();
            func.Invoke(row, model);
            table.RowParams.Add(row);
            // The row was just appended, so its index is Count - 1 unless an equal row object
            // appears earlier in the list.
            var newChIndex = table.RowParams.IndexOf(row);
            // Link rules are applied to the added channel row as a one-row batch add.
            var links = ComplexLinkService.Instance.TryAppliedLink(CurrentTemplateBase,
                                                                 new BatchAddRowArgs((int)EBlockName.DigitalCh, table,
                                                                                     new List<RowItemParam> { row }));
            // The caller stores this index plus one as the zone's channel number.
            return newChIndex;
        }

        private void OnRowBatchDeleteHanlder(TableParam table, SortedSet<int> delIndexs, List<RowItemParam> delRows)
        {
            // Guard against emptying a table: when every row would be deleted, the highest index
            // and its row are left out, so one row remains. Example: a 3-row table with indexes
            // {0,1,2} deletes only {0,1}.
            if (table.RowParams.Count == delIndexs.Count)
            {
                // SortedSet orders ascending, so LastOrDefault is the highest index.
                var index = delIndexs.LastOrDefault();
                delIndexs.Remove(index);
                delRows.Remove(table.RowParams[index]);
            }

            // Nothing is passed on when the set is empty, including after the guard above removed
            // the only index.
            if (delIndexs.Count > 0)
                ComplexLinkService.Instance.TryAppliedLink(CurrentTemplateBase,
                                                                   new BatchDeleteRowArgs(delIndexs.ToList(), delRows, table));
        }
        private void OnRowParamChangedHanlder(TableParam table, FPModel model, int zoneRowChIndex, Func<RowItemParam, FPModel, bool> func)
        {
            // Channel row at the zone's 0-based channel index; the index must be within the table.
            var exitRow = table.RowParams[zoneRowChIndex];
            // A copy taken before the setter runs, so the link service receives both the old and
            // the changed row.
            var oldRow = exitRow.DeepClone();
            // Link rules run only when the setter reports that at least one parameter actually
            // changed.
            if (func.Invoke(exitRow, model))
                ComplexLinkService.Instance.TryAppliedLink(CurrentTemplateBase, new RowChangedArgs(table, exitRow, oldRow));
        }
        /// <summary>
        /// 过滤有效的新手发Model，并移除无效Model对应的信道。
        /// </summary>
        /// <param name="firstZoneRows"></param>
        /// <param name="digitalTable"></param>
        /// <param name="analogTable"></param>
        private List<FPModel> FilterModels(ObservableCollection<RowItemParam> firstZoneRows, TableParam digitalTable, TableParam analogTable)
        {
            // Splits the grid's models into complete ones, which are returned, and incomplete
            // ones, whose channels are deleted.
            var validFPModels = new List<FPModel>();
            var waitingRemoves = new List<FPModel>();

            // Reads the FPModels property, the same collection the grid edits, not a copy.
            for (int i = 0; i < FPModels.Count; i++)
            {
                var m = FPModels[i];
                // Every model needs a type and both frequencies, so blank padding rows always land
                // in the removal list.
                if (string.IsNullOrWhiteSpace(m.ChannelType) || string.IsNullOrWhiteSpace(m.RxFrequency) ||
                    string.IsNullOrWhiteSpace(m.TxFrequency))
                {
                    waitingRemoves.Add(m);
                    continue;
                }
                // Digital models also need a colour code and a slot; any other type needs a CTC
                // type, a CTC value and a channel spacing.
                if (m.ChannelType == LanguagePackage.FindKey("Digital"))
                {
                    if (string.IsNullOrWhiteSpace(m.ColorCode) || string.IsNullOrWhiteSpace(m.Slot))
                    {
                        waitingRemoves.Add(m);
                        continue;
                    }
                }
                else
                {
                    if (string.IsNullOrWhiteSpace(m.CTCType) || string.IsNullOrWhiteSpace(m.CTCValue) ||
                        string.IsNullOrWhiteSpace(m.ChsValue))
                    {
                        waitingRemoves.Add(m);
                        continue;
                    }
                }
                validFPModels.Add(m);
            }
            // Only models whose UniqueId matches a zone row cause deletions, so incomplete new
            // rows are dropped without touching the tables.
            RemoveUnValidZoneRows(firstZoneRows, waitingRemoves, digitalTable, analogTable);
            return validFPModels;
        }

        /// <summary>
        /// 移除与新手发不匹配的ZONE中的行记录。
        /// </summary>
        private void RemoveUnValidZoneRows(ObservableCollection<RowItemParam> firstZoneRows, List<FPModel> delModels, TableParam digitalTable, TableParam analogTable)
        {
            // Rows and indexes are collected per table so each table gets a single batch delete.
            var delDigitalRows = new List<RowItemParam>();
            var delDigitalIndex = new SortedSet<int>();
            var delAnalogRows = new List<RowItemParam>();
            var delAnalogIndex = new SortedSet<int>();


            // Walks zone rows in order and keeps those tied by UniqueId to a removed model,
            // typically rows the user cleared with the button column.
            for (int i = 0; i < firstZoneRows.Count; i++)
            {
                var row = firstZoneRows[i];
                // Exists runs the lambda against each removed model, so the cost grows with zone
                // rows times removed models.
                if (delModels.Exists(x => x.UniqueId == row.UniqueId))
                {
                    // 1-based zone channel number to 0-based row index, as in FastProgram.
                    var zoneRowCh = Convert.ToInt32(row.GetParamByParamId(135).Value) - 1;
                    var zoneRowType = row.GetParamByParamId(136).Value;

                    //数字信道,
                    if (zoneRowType == "0")
                    {
                        // A type value of "0" selects the digital table, and any other value the
                        // analog table.
                        var dal = digitalTable.RowParams[zoneRowCh];
                        delDigitalRows.Add(dal);
                        delDigitalIndex.Add(zoneRowCh);

                    }
                    else
                    {
                        // SortedSet ignores a repeated index, while the row list still records
                        // each row that was found.
                        var ana = analogTable.RowParams[zoneRowCh];
                        delAnalogRows.Add(ana);
                        delAnalogIndex.Add(zoneRowCh);
                    }
                }
            }

            // Each call applies the keep-one-row guard to its own table.
            OnRowBatchDeleteHanlder(digitalTable, delDigitalIndex, delDigitalRows);
            OnRowBatchDeleteHanlder(analogTable, delAnalogIndex, delAnalogRows);
        }



        private bool SetAnalogRow(RowItemParam row, FPModel model)
        {
            // Parameter handles are taken once because the CTC type and value parameters are used
            // again after their values are set.
            var rxFrequency = row.GetParamByParamId(84);
            var txFrequency = row.GetParamByParamId(85);
            var ctcCdcType = row.GetParamByParamId(88);
            var ctcCdcValue = row.GetParamByParamId(86);

            // Every setter result is collected in a list rather than combined with ||, so each
            // parameter is set even after an earlier one reports a change.
            var result = new List<bool>();
            result.Add(this.SetParamValue(row.GetParamByParamId(77), model.CHAlias));
            result.Add(this.SetParamValue(row.GetParamByParamId(78), model.ChannelType));
            // Trailing zeros after a decimal point are trimmed: "435.12500" becomes "435.125" and
            // "435.000" becomes "435"; a value with no point, such as "4350", is left as is.
            result.Add(this.SetParamValue(rxFrequency, model.RxFrequency.Contains('.') ? model.RxFrequency.TrimEnd('0').TrimEnd('.') : model.RxFrequency));
            result.Add(this.SetParamValue(txFrequency, model.TxFrequency.Contains('.') ? model.TxFrequency.TrimEnd('0').TrimEnd('.') : model.TxFrequency));
            // The type is set before the value, so the range lookup below uses the new type.
            result.Add(this.SetParamValue(ctcCdcType, model.CTCType));
            Dictionary<string, string> value;
            // The lookup uses the parameter's Value after the UiValue assignment above; a type
            // with no entry in CTCAllValues leaves the value parameter's format and range
            // unchanged.
            if (CTCAllValues.TryGetValue(ctcCdcType.Value, out value))
            {
                //设置CDC和CTC的值。
                if (ctcCdcType.Value == ((int)ECtcType.CDC).ToString() || ctcCdcType.Value == ((int)ECtcType.CDCR).ToString())
                    ctcCdcValue.UiValueFormatInfo = new ParamUiValueFormatInfo(UiFormatType.Decimal, 3);
                else
                    ctcCdcValue.UiValueFormatInfo = new ParamUiValueFormatInfo(UiFormatType.String, 1);
                // The range is set before the value is assigned, so the value is applied under the
                // range for the new type.
                ctcCdcValue.SetRange(value);
            }
            // The result reports true when at least one of the parameters changed, which
            // OnRowParamChangedHanlder uses to decide whether link rules run.
            result.Add(this.SetParamValue(ctcCdcValue, model.CTCValue));
            result.Add(this.SetParamValue(row.GetParamByParamId(81), model.ChsValue));
            //是否设置成功
            return result.Contains(true);
        }


        private bool SetDigitalRow(RowItemParam row, FPModel model)
        {
            // Same pattern as SetAnalogRow, using the digital row's parameter ids and colour code
            // and slot instead of the CTC fields.
            var result = new List<bool>();
            result.Add(this.SetParamValue(row.GetParamByParamId(1), model.CHAlias));
            result.Add(this.SetParamValue(row.GetParamByParamId(2), model.ChannelType));
            // Same trailing-zero trimming as the analog rows, so both tables get identical
            // frequency text.
            result.Add(this.SetParamValue(row.GetParamByParamId(7), model.RxFrequency.Contains('.') ? model.RxFrequency.TrimEnd('0').TrimEnd('.') : model.RxFrequency));
            result.Add(this.SetParamValue(row.GetParamByParamId(8), model.TxFrequency.Contains('.') ? model.TxFrequency.TrimEnd('0').TrimEnd('.') : model.TxFrequency));
            result.Add(this.SetParamValue(row.GetParamByParamId(14), model.ColorCode));
            result.Add(this.SetParamValue(row.GetParamByParamId(26), model.Slot));
            return result.Contains(true);
        }

        private bool SetParamValue(ParamBase paramBase, string value)
        {
            // Compares the UI strings exactly, so "435.10" and "435.1" count as different and the
            // parameter is assigned.
            if (paramBase.UiValue != value)
            {
                paramBase.UiValue = value;
                return true;
            }
            return false;
        }

        private void ParseValues(int CTCorCDCValueParamId)
        {
            // If the database has no such parameter, CTCAllValues is left as it was, possibly
            // still null.
            var valueParam = DataBaseAdapter.Instance.FindDbParam(CTCorCDCValueParamId);
            if (valueParam == null)
                return;
            // Created once; keys added later by TryAdd keep any dictionaries that are already
            // there.
            if (CTCAllValues == null)
                CTCAllValues = new ConcurrentDictionary<string, Dictionary<string, string>>();
            // Keys "0" to "3" always exist after this, even when no range entry fills them.
            CTCAllValues.TryAdd("0", new Dictionary<string, string>());
            CTCAllValues.TryAdd("1", new Dictionary<string, string>());
            CTCAllValues.TryAdd("2", new Dictionary<string, string>());
            CTCAllValues.TryAdd("3", new Dictionary<string, string>());
            // Each range text is expected to have two comma-separated parts, each with one colon;
            // entries of any other shape are skipped.
            foreach (var range in valueParam.RangeIxsanix)
            {
                // Example: "a:1,b:2.5" adds key "1" with value "2.5" to "0" and, because the value
                // has a point, to "1"; "a:7,b:023" adds key "7" to "0", "2" and "3".
                var parts = range.RangeValue.Split(',');
                if (2 != parts.Length)
                    continue;
                var minPart = parts[0].Split(':');
                var maxPart = parts[1].Split(':');
                if (2 != minPart.Length || 2 != maxPart.Length)
                    continue;
                // Key is the text after the colon in the first part and value the text after the
                // colon in the second; Dictionary.Add throws if the same key appears twice.
                var uVal = minPart[1];
                if (null == uVal)
                    continue;
                var vVal = maxPart[1];
                CTCAllValues["0"].Add(uVal, vVal);
                // IndexOf(".") > 0 needs a point after the first character; a value starting with
                // "." goes to "2" and "3".
                if (vVal.IndexOf(".") > 0)
                    CTCAllValues["1"].Add(uVal, vVal);
                else
                {
                    CTCAllValues["2"].Add(uVal, vVal);
                    CTCAllValues["3"].Add(uVal, vVal);
                }
            }
        }

        #endregion
        #region Datagrid 表格界面初始化
        /// <summary>
        /// 初始化界面。
        /// </summary>
        private void InitGridData()
        {
            // Without a global template no grid is built.
            if (CurrentTemplateBase == null) return;
            var block7 = BlockDataFactory.Instance.FindBlockData((int)EBlockName.CurZoneAndCh, CurrentTemplateBase, false);
            var block1 = BlockDataFactory.Instance.FindBlockData((int)EBlockName.DigitalCh, CurrentTemplateBase, false);
            var block4 = BlockDataFactory.Instance.FindBlockData((int)EBlockName.AnalogCh, CurrentTemplateBase, false);
            // The same three-table check as FastProgram; returning early leaves FPModels and
            // DataGrid unset.
            if (!(null != block7.Table2D && null != block1.Table && null != block4.Table))
            {
                return;
            }
            // Columns take their limits and choices from clones of the tables' default rows, so
            // building the grid never reads or changes a real channel row.
            var zoneDefRow = block1.Table.DataTemplate.DeepClone();
            var analogDefRow = block4.Table.DataTemplate.DeepClone();
            // Table index 6 of the zone block is the zone this screen edits; FastProgram uses the
            // same index and the two must stay in step.
            var firstZone = block7.Table2D.TableParams[6];
            //获取zone容器里面的行记录。
            var firstZoneRows = firstZone.RowParams;
            var digiTableRows = block1.Table.RowParams;
            var analogTableRows = block4.Table.RowParams;
            // Digital column templates come from the digital default row, while the CTC and
            // spacing columns come from the analog default row.
            var channelAliasParam = zoneDefRow.GetParamByParamId(1);
            //信道类型
            var channelTypeParam = zoneDefRow.GetParamByParamId(2);
            //接收频率
            var rxFrequency = zoneDefRow.GetParamByParamId(7);
            //发射频率
            var txFrequency = zoneDefRow.GetParamByParamId(8);
            //色码
            var colorCode = zoneDefRow.GetParamByParamId(14);
            //时隙
            var slot = zoneDefRow.GetParamByParamId(26);
            //CTC CDC 类型
            var ctcCdcType = analogDefRow.GetParamByParamId(88);
            //CTC CDC 参数值
            var ctcCdcValue = analogDefRow.GetParamByParamId(86);
            // Must run before the loop, because InitCTCValueParam for analog rows reads
            // CTCAllValues.
            this.ParseValues(ctcCdcValue.Id);
            //CS
            var csParam = analogDefRow.GetParamByParamId(81);
            // A new collection is assigned, so the grid's ItemsSource is set further down, after
            // the collection is filled.
            this.FPModels = new ObservableCollection<FPModel>();
            for (int i = 0; i < firstZoneRows.Count; i++)
            {
                var zoneRow = firstZoneRows[i];
                var zoneRowCh = zoneRow.GetParamByParamId(135);
                var zoneRowType = zoneRow.GetParamByParamId(136);
                var rowFpModel = new FPModel();
                // A zone type value of "0" is read from the digital table; any other value is read
                // from the analog table.
                if (zoneRowType.Value == "0")
                {
                    // The zone's 1-based channel number minus one picks the row; a zone row
                    // pointing past the table's end throws.
                    var dParamRow = digiTableRows[Convert.ToInt32(zoneRowCh.Value) - 1];
                    rowFpModel.CHAlias = dParamRow.GetParamByParamId(1).UiValue;
                    rowFpModel.ChannelType = dParamRow.GetParamByParamId(2).UiValue;
                    rowFpModel.RxFrequency = dParamRow.GetParamByParamId(7).UiValue;
                    rowFpModel.TxFrequency = dParamRow.GetParamByParamId(8).UiValue;
                    rowFpModel.ColorCode = dParamRow.GetParamByParamId(14).UiValue;
                    rowFpModel.Slot = dParamRow.GetParamByParamId(26).UiValue;
                }
                else
                {
                    // Analog rows also carry CTC type, value and spacing, and their allowed CTC
                    // values are loaded below.
                    var aParamRow = analogTableRows[Convert.ToInt32(zoneRowCh.Value) - 1];
                    rowFpModel.CHAlias = aParamRow.GetParamByParamId(77).UiValue;
                    rowFpModel.ChannelType = aParamRow.GetParamByParamId(78).UiValue;
                    rowFpModel.RxFrequency = aParamRow.GetParamByParamId(84).UiValue;
                    rowFpModel.TxFrequency = aParamRow.GetParamByParamId(85).UiValue;
                    var ctcCdcTypeTemplate = aParamRow.GetParamByParamId(88);
                    rowFpModel.CTCType = ctcCdcTypeTemplate.UiValue;
                    rowFpModel.CTCValue = aParamRow.GetParamByParamId(86).UiValue;
                    rowFpModel.ChsValue = aParamRow.GetParamByParamId(81).UiValue;
                    // Uses the type parameter's raw Value as the CTCAllValues key, while CTCType
                    // above holds its UI text.
                    InitCTCValueParam(rowFpModel, ctcCdcTypeTemplate.Value);
                }
                // Copying the zone row's UniqueId is what lets FastProgram and
                // RemoveUnValidZoneRows find this model's zone row later.
                rowFpModel.UniqueId = zoneRow.UniqueId;
                FPModels.Add(rowFpModel);
            }
            // Pads to 16 rows: 5 zone rows add 11 blank models; 16 or more zone rows add none.
            if (firstZoneRows.Count < 16)
            {
                for (int i = 0; i < 16 - firstZoneRows.Count; i++)
                {
                    FPModels.Add(new FPModel());
                }
            }
            //初始化绑定DataGrid。
            var alias = string.Empty;
            //信道类型
            var chaType = string.Empty;
            var rxFre = string.Empty;
            var txFre = string.Empty;
            var color = string.Empty;
            var slots = string.Empty;
            var analogType = string.Empty;
            var spacing = string.Empty;
            // Headers are Chinese only when the current language type is exactly "zh-CN"; every
            // other language uses the English headers.
            if (LanguagePackage.CurrentLanguageType == "zh-CN")
            {
                alias = "信道别名";
                chaType = "信道类型";
                rxFre = "接收频率";
                txFre = "发射频率";
                color = "色码";
                slots = "时隙";
                analogType = "发射/接收亚音";
                spacing = "信道间隔";
            }
            else
            {
                alias = "Channel Alias";
                chaType = "Channel Type";
                rxFre = "RX Frequency";
                txFre = "TX Frequency";
                color = "Color Code";
                slots = "Slot";
                analogType = "RX/TX CTCSS/CDCSS Type";
                spacing = "Channel Spacing";
            }
            // The grid is created in code and exposed through the DataGrid property for the view
            // to host.
            this.DataGrid = new DataGrid();
            this.DataGrid.ItemsSource = this.FPModels;
            // GotFocus opens edit mode and sets CurrFPModel, which the CTC value validation
            // depends on.
            this.DataGrid.GotFocus += this.DataGrid_GotFocus;
            this.DataGrid.CellEditEnding += this.DataGrid_CellEditEnding;
            this.DataGrid.SelectionChanged += this.DataGrid_SelectionChanged;
            // Column order matters: the width setting at the end counts back from the last column.
            this.DataGrid.Columns.Add(CreateAliasColumn(channelAliasParam, alias));
            this.DataGrid.Columns.Add(CreateChannelTypeColumn(channelTypeParam, chaType));
            this.DataGrid.Columns.Add(CreateFrequencyColumn(rxFrequency, rxFre, "RxFrequency"));
            this.DataGrid.Columns.Add(CreateFrequencyColumn(txFrequency, txFre, "TxFrequency"));
            this.DataGrid.Columns.Add(CreateColorCodeColumn(colorCode, color));
            this.DataGrid.Columns.Add(CreateSlotColumn(slot, slots));
            this.DataGrid.Columns.Add(CreateCTCTypeColumn(ctcCdcType, analogType));
            this.DataGrid.Columns.Add(CreateCTCValueColumn(ctcCdcValue));
            this.DataGrid.Columns.Add(CreateChannelSpaceColumn(csParam, spacing));
            this.DataGrid.Columns.Add(CreateButtonColumn());
            // Ten columns are added, so Count - 2 is the channel spacing column; it takes the
            // remaining width ahead of the button column.
            this.DataGrid.Columns[this.DataGrid.Columns.Count - 2].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
        }

        /// <summary>
        /// 表格行选择 改变事件.
        /// </summary>
        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Mirrors grid selection into each model's IsSelected, which SetCommonCellTemplate
            // binds to the display cells.
            foreach (var item in e.AddedItems)
            {
                var fpModel = item as FPModel;
                if(null==fpModel)
                {
                    continue;
                }
                fpModel.IsSelected = true;
            }

            // Items that are not FPModel are skipped in both loops.
            foreach (var fpModel in e.RemovedItems)
            {
                var model = fpModel as FPModel;
                if (null==model)
                {
                    continue;
                }
                model.IsSelected = false;
            }

        }

        /// <summary>
        /// 编辑结束，检测是否有错误。
        /// </summary>
        private void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Checks every generated row container for validation errors and returns at the first
            // error found.
            var dg = sender as DataGrid;
            for (int i = 0; i < dg.Items.Count; i++)
            {
                var row = dg.ItemContainerGenerator.ContainerFromIndex(i);
                if (row == null)
                    continue;
                // Rows without a generated container return null and are skipped by the check
                // above.
                bool baContainErrors = Validation.GetHasError(row);
                if (baContainErrors)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// 表格获得焦点以后，自动开启编辑状态.
        /// </summary>
        private void DataGrid_GotFocus(object sender, RoutedEventArgs e)
        {
            // An exact type match, so only focus events whose original source is a DataGridCell
            // start editing.
            if (e.OriginalSource.GetType() == typeof(DataGridCell))
            {
                var cell = (e.OriginalSource as DataGridCell);
                // Recorded before editing begins so the CTC value validation sees this row's
                // range.
                this.CurrFPModel = cell.DataContext as FPModel;
                var dataGrid = (DataGrid)sender;
                // Opens edit mode on first focus, so one click is enough to edit a cell.
                dataGrid.BeginEdit(e);

                // When the editing template contains a TextBox, its whole text is selected so
                // typing replaces it.
                var frameworkElement = cell.GetChildObject<TextBox>();
                if (frameworkElement != null)
                {
                    frameworkElement.Focus();
                    frameworkElement.SelectAll();
                }
            }
        }

        /// <summary>
        /// 表格别名列。
        /// </summary>
        DataGridTemplateColumn CreateAliasColumn(ParamBase paramTemplate, string columnName)
        {
            // The display template comes from SetCommonCellTemplate and the editing template is a
            // TextBox with a length rule.
            var dgtc = new DataGridTemplateColumn();
            dgtc.Header = columnName;
            dgtc.MinWidth = 185;
            dgtc.CanUserResize = true;
            // Display is bound to CHAlias and enabled through IsCAEnabled.
            SetCommonCellTemplate(dgtc, "CHAlias", "IsCAEnabled");
            //自定义编辑状态显示的控件，替代表格中原来的编辑控件。
            var dataTemplate = new DataTemplate();
            // A FrameworkElementFactory creates a new TextBox for each cell that enters edit mode.
            var textBoxFactory = new FrameworkElementFactory(typeof(TextBox));

            //绑定文本属性
            var textBinding = new Binding("CHAlias");
            //属性改变时即触发更新
            textBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            // PropertyChanged with TwoWay pushes each keystroke to the model, and the length rule
            // runs on each of them.
            textBinding.Mode = BindingMode.TwoWay;
            //判断标准不一样，终端与CPS之间有转换关系 英文“1E”， 俄文“2E”。
            textBinding.ValidationRules.Add(new ParamLengthValidationRule(paramTemplate.Len, Encode.ASCII7));
            // The allowed length is the template parameter's Len, checked with the ASCII7
            // encoding.
            textBoxFactory.SetBinding(TextBox.TextProperty, textBinding);
            // A disabled row makes the editor read-only through IsCAEnabled.
            textBoxFactory.SetBinding(TextBox.IsEnabledProperty,
                new Binding("IsCAEnabled")
                {
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
                });
            // Both focus handlers put the localized "None" text into an empty enabled box, so an
            // enabled alias does not stay blank.
            textBoxFactory.AddHandler(TextBox.GotKeyboardFocusEvent,
                  new KeyboardFocusChangedEventHandler((sender, e) =>
                      {
                          var txtBox = sender as TextBox;
                          txtBox.Tag = txtBox;
                          // Whitespace-only text counts as empty and is replaced as well.
                          if (string.IsNullOrWhiteSpace(txtBox.Text) && txtBox.IsEnabled) txtBox.Text = LanguagePackage.FindKey("None");
                      }));
            // Same rule on focus loss, so a box cleared while editing gets the placeholder again.
            textBoxFactory.AddHandler(TextBox.LostKeyboardFocusEvent,
                  new KeyboardFocusChangedEventHandler((sender, e) =>
                  {
                      var txtBox = sender as TextBox;
                      txtBox.Tag = txtBox;
                      if (string.IsNullOrWhiteSpace(txtBox.Text) && txtBox.IsEnabled) txtBox.Text = LanguagePackage.FindKey("None");
                  }));
            // The style is looked up from application resources when the column is built, so the
            // key must exist by then.
            textBoxFactory.SetValue(TextBox.StyleProperty, (Style)Application.Current.Resources["DGCEditingTextBoxStyle"]);
            dataTemplate.VisualTree = textBoxFactory;
            dgtc.CellEditingTemplate = dataTemplate;
            return dgtc;
        }
        /// <summary>
        /// 表格 信道类型列。
        /// </summary>
        DataGridTemplateColumn CreateChannelTypeColumn(ParamBase paramTemplate, string columnName)
        {
            // Channel type is edited through a ComboBox whose items come from the view model
            // rather than the parameter template.
            var dgtc = new DataGridTemplateColumn();
            dgtc.Header = columnName;
            dgtc.MinWidth = 105;
            dgtc.CanUserResize = false;
            // No enabled-property name is passed, so the display cell for type does not bind
            // IsCtlEnabled.
            SetCommonCellTemplate(dgtc, "ChannelType");
            //自定义编辑状态显示的控件，替代表格中原来的编辑控件。
            var dataTemplate = new DataTemplate();
            var comboBoxFactory = new FrameworkElementFactory(typeof(ComboBox));

            //判断是否为空 设置为"无";
            comboBoxFactory.AddHandler(System.Windows.Controls.ComboBox.SelectionChangedEvent,
                  new SelectionChangedEventHandler((sender, e) =>
                  {
                      // Picking a type fills a blank alias with "None", so a newly started row
                      // gets an alias.
                      var cbox = sender as ComboBox;
                      FPModel model = cbox.DataContext as FPModel;
                      // The model is taken from the ComboBox's DataContext; a null model is
                      // ignored.
                      if (model != null && string.IsNullOrWhiteSpace(model.CHAlias))
                          model.CHAlias = LanguagePackage.FindKey("None");
                  }));
            //信道类型绑定。
            comboBoxFactory.SetBinding(ComboBox.ItemsSourceProperty, new Binding("DataContext.ChannelTypes")
            {
                RelativeSource = new RelativeSource { Mode = RelativeSourceMode.FindAncestor, AncestorType = typeof(DataGrid) }
            });
            // SelectedValue is the localized type string, the same text FastProgram and
            // FilterModels compare against.
            comboBoxFactory.SetBinding(ComboBox.SelectedValueProperty, new Binding("ChannelType") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged });
            comboBoxFactory.SetValue(ComboBox.StyleProperty, (Style)Application.Current.Resources["DGCComboBoxStyle"]);
            dataTemplate.VisualTree = comboBoxFactory;
            dgtc.CellEditingTemplate = dataTemplate;
            return dgtc;
        }
        /// <summary>
        /// 表格 频率列。
        /// </summary>
        /// <param name="paramTemplate"></param>
        /// <param name="columnName"></param>
        /// <param name="valueProperty"></param>
        /// <returns></returns>
        DataGridTemplateColumn CreateFrequencyColumn(ParamBase paramTemplate, string columnName, string valueProperty)
        {
            // Used for both RX and TX, with valueProperty naming the FPModel property to bind.
            var dgtc = new DataGridTemplateColumn();
            dgtc.Header = columnName;
            dgtc.MinWidth = 120;
            dgtc.CanUserResize = false;
            // Must come before the binding below, which replaces the display TextBox's Text
            // binding so the converter's formatting applies.
            SetCommonCellTemplate(dgtc, valueProperty, "IsXFEnabled");
            // Decimal places come from the increment's text: 0.00625 gives "F" with 5 digits, and
            // 1 gives "D" with 0.
            var incStr = Convert.ToDecimal(paramTemplate.Increase).ToString();
            var pos = incStr.IndexOf(".");
            var valueType = pos == -1 ? "D" : "F";
            var number = valueType == "D" ? 0 : incStr.Substring(pos + 1).Length;
            var valueConverter = new ValueFormatConverter(valueType, number);
            // Display binding with ValueFormatConverter using the type and digit count worked out
            // above.
            dgtc.CellTemplate.VisualTree.SetBinding(TextBox.TextProperty,
                    new Binding(valueProperty)
                    {
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                        Mode = BindingMode.TwoWay,
                        Converter = valueConverter
                    });


            var dataTemplate = new DataTemplate();
            var multiFactory = new FrameworkElementFactory(typeof(DecimalUpDown));
            // The editor validates against the parameter's ranges with IsFastProgram set; one
            // validator is shared by every cell in the column.
            var validation = new MultiRangeValidation<decimal>(paramTemplate.PBRanges) { IsFastProgram = true };
            // The rule delegates to the shared validator for each new value.
            Func<Object, bool> customRuleAction = (uiValue) =>
            {
                return validation.Validate(uiValue);
            };
            var textBinding = new Binding(valueProperty);
            textBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            textBinding.Mode = BindingMode.TwoWay;
            textBinding.ValidationRules.Add(new ParamCustomValidationRule(customRuleAction));
            // The editor's Value is bound to the same property, so edits reach the model on every
            // change.
            multiFactory.SetBinding(NumericUpDown<decimal>.ValueProperty, textBinding);


            multiFactory.SetBinding(DecimalUpDown.IsEnabledProperty, new Binding("IsXFEnabled")
            {
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            });
            // On load the current value is reformatted to the column's digit count; "435.1" with 5
            // digits becomes "435.10000".
            multiFactory.AddHandler(DecimalUpDown.LoadedEvent,
                     new RoutedEventHandler((sender, e) =>
                     {
                         var dummericd = sender as DecimalUpDown;
                         FPModel model = dummericd.DataContext as FPModel;
                         dummericd.Tag = dummericd;
                         // A value that already has an error is not reformatted, and a disabled
                         // editor has its error cleared so a disabled row shows none.
                         if (Validation.GetHasError(dummericd))
                         {
                             if (!dummericd.IsEnabled)
                                 Validation.ClearInvalid(dummericd.GetBindingExpression(NumericUpDown<decimal>.ValueProperty));
                             return;
                         }
                         // The value is turned into a string and parsed again, so only text that
                         // parses as int (for "D") or decimal (for "F") is reformatted.
                         var val = Convert.ToString(dummericd.Value);
                         decimal decV = 0;
                         int intV = 0;
                         if (valueType == "D" && int.TryParse(val, out intV))
                             dummericd.Value = intV.ToString(valueType + number.ToString());
                         else if (valueType == "F" && decimal.TryParse(val, out decV))
                             dummericd.Value = decV.ToString(valueType + number.ToString());
                     }));

            // Min, Max and step come from the template parameter, so the spinner and the
            // validation share the same limits.
            multiFactory.SetValue(DecimalUpDown.MaxValueProperty, Convert.ToDecimal(paramTemplate.Max));
            multiFactory.SetValue(DecimalUpDown.MinValueProperty, Convert.ToDecimal(paramTemplate.Min));
            multiFactory.SetValue(DecimalUpDown.IncrementProperty, Convert.ToDecimal(paramTemplate.Increase));
            // ControlRanges comes from ParamRangeHelper for the same parameter.
            multiFactory.SetValue(DecimalUpDown.ControlRangesProperty, ParamRangeHelper.GetIncreaseRange<decimal>(paramTemplate));

            dataTemplate.VisualTree = multiFactory;
            dgtc.CellEditingTemplate = dataTemplate;
            return dgtc;
        }

        /// <summary>
        /// 表格 色码列.
        /// </summary>
        DataGridTemplateColumn CreateColorCodeColumn(ParamBase paramTemplate, string columnName)
        {
            // Colour code is edited as digits only, with a length check.
            var dgtc = new DataGridTemplateColumn();
            dgtc.Header = columnName;
            dgtc.MinWidth = 90;
            dgtc.CanUserResize = false;
            // Display enabled through IsCCEnabled, and the editor binds the same property.
            SetCommonCellTemplate(dgtc, "ColorCode", "IsCCEnabled");
            //自定义编辑状态显示的控件，替代表格中原来的编辑控件。
            var dataTemplate = new DataTemplate();
            // DataGridCellTextBox is used for editing so its regex and input-method settings below
            // can apply.
            var multiFactory = new FrameworkElementFactory(typeof(DataGridCellTextBox));

            //绑定文本属性
            var textBinding = new Binding("ColorCode");
            //属性改变时即触发更新
            textBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            textBinding.Mode = BindingMode.TwoWay;
            //判断标准不一样，终端与CPS之间有转换关系 英文“1E”， 俄文“2E”。
            textBinding.ValidationRules.Add(new ParamLengthValidationRule(paramTemplate.Len, Encode.ASCII7));
            // Length rule from the parameter's Len and ASCII7, as in the alias column.
            multiFactory.SetBinding(TextBox.TextProperty, textBinding);
            multiFactory.SetBinding(DataGridCellTextBox.IsEnabledProperty, new Binding("IsCCEnabled")
            {
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            });
            multiFactory.AddHandler(DataGridCellTextBox.LoadedEvent,
                     new RoutedEventHandler((sender, e) =>
                     {
                         var cellBox = sender as DataGridCellTextBox;
                         cellBox.Tag = cellBox;
                     }));
            // Input method turned off so only direct keyboard digits are entered.
            multiFactory.SetValue(InputMethodHelper.InputMethodProperty, false);
            // The regex accepts one or more digits only.
            multiFactory.SetValue(DataGridCellTextBox.RegexStringProperty, @"^\d+$");
            multiFactory.SetValue(DataGridCellTextBox.StyleProperty, (Style)Application.Current.Resources["DGCEditingTextBoxStyle"]);
            dataTemplate.VisualTree = multiFactory;
            dgtc.CellEditingTemplate = dataTemplate;
            return dgtc;
        }
        /// <summary>
        /// 表格时隙列。
        /// </summary>
        DataGridTemplateColumn CreateSlotColumn(ParamBase paramTemplate, string columnName)
        {
            // Slot choices are the template parameter's UIValues, and the selected value is bound
            // to Slot.
            var dgtc = new DataGridTemplateColumn();
            dgtc.Header = columnName;
            dgtc.MinWidth = 145;
            dgtc.CanUserResize = false;
            // Display enabled through IsSTEnabled.
            SetCommonCellTemplate(dgtc, "Slot", "IsSTEnabled");
            //自定义编辑状态显示的控件，替代表格中原来的编辑控件。
            var dataTemplate = new DataTemplate();
            var comboBoxFactory = new FrameworkElementFactory(typeof(ComboBox));
            //可选参数面板属性。
            comboBoxFactory.SetValue(ComboBox.ItemsSourceProperty, paramTemplate.UIValues);
            //绑定可选参数选中值属性.
            comboBoxFactory.SetBinding(ComboBox.SelectedValueProperty, new Binding("Slot") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged });
            // The editor follows IsSTEnabled too, so disabled rows cannot change the slot.
            comboBoxFactory.SetBinding(ComboBox.IsEnabledProperty, new Binding("IsSTEnabled")
            {
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            });
            comboBoxFactory.SetValue(ComboBox.StyleProperty, (Style)Application.Current.Resources["DGCComboBoxStyle"]);
            dataTemplate.VisualTree = comboBoxFactory;
            dgtc.CellEditingTemplate = dataTemplate;
            return dgtc;
        }
        /// <summary>
        /// 表格 CTC类型列。
        /// </summary>
        DataGridTemplateColumn CreateCTCTypeColumn(ParamBase paramTemplate, string columnName)
        {
            // The CTC type editor lists the parameter's CollectionRange values and updates the
            // allowed CTC values through OnCTCTypeChanged.
            var dgtc = new DataGridTemplateColumn();
            dgtc.Header = columnName;
            dgtc.MinWidth = 207;
            dgtc.CanUserResize = false;
            SetCommonCellTemplate(dgtc, "CTCType", "IsCTEnabled");
            //自定义编辑状态显示的控件，替代表格中原来的编辑控件
            var dataTemplate = new DataTemplate();
            // Each item shows and selects its Value, so FPModel.CTCType holds the display text.
            var comboBoxFactory = new FrameworkElementFactory(typeof(ComboBox));
            //可选参数面板属性
            comboBoxFactory.SetValue(ComboBox.ItemsSourceProperty, paramTemplate.CollectionRange.Values);
            // DisplayMemberPath and SelectedValuePath both point at Value.
            comboBoxFactory.SetValue(ComboBox.DisplayMemberPathProperty, "Value");
            // OnCTCTypeChanged reads the selected item's Key separately, because CTCAllValues is
            // keyed by the raw type, not by the display text.
            comboBoxFactory.SetValue(ComboBox.SelectedValuePathProperty, "Value");
            //绑定可选参数选中值属性
            comboBoxFactory.SetBinding(ComboBox.SelectedValueProperty, new Binding("CTCType") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged });
            // Also raised when the editor first loads and selects the bound value, with no removed
            // items; OnCTCTypeChanged tells the two cases apart.
            comboBoxFactory.AddHandler(ComboBox.SelectionChangedEvent,
                new SelectionChangedEventHandler(OnCTCTypeChanged));

            //完成对基本CTC或者CDC范围设定。
            comboBoxFactory.SetBinding(ComboBox.IsEnabledProperty, new Binding("IsCTEnabled")
            {
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            });
            comboBoxFactory.SetValue(ComboBox.StyleProperty, (Style)Application.Current.Resources["DGCComboBoxStyle"]);
            dataTemplate.VisualTree = comboBoxFactory;
            dgtc.CellEditingTemplate = dataTemplate;
            return dgtc;
        }
        /// <summary>
        /// 表格 CTC值列。
        /// </summary>
        DataGridTemplateColumn CreateCTCValueColumn(ParamBase paramTemplate)
        {
            // CTC value column with an empty header, shown next to the CTC type column whose
            // header covers both.
            var dgtc = new DataGridTemplateColumn();
            // The header is left empty so only the type column carries a label.
            dgtc.Header = "";
            dgtc.MinWidth = 85;
            dgtc.CanUserResize = false;
            SetCommonCellTemplate(dgtc, "CTCValue", "IsCVEnabled");

            // The local is replaced by the sender in each handler before use; the instance created
            // here is not placed in a cell.
            DGCEditableComboBox cbx = new DGCEditableComboBox();
            //自定义编辑状态显示的控件，替代表格中原来的编辑控件
            var dataTemplate = new DataTemplate();
            var multiFactory = new FrameworkElementFactory(typeof(DGCEditableComboBox));

            //绑定可选值属性
            var textBinding = new Binding("CTCValues");
            textBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            textBinding.Mode = BindingMode.TwoWay;
            // The dropdown items come from the row's CTCValues, which InitCTCValueParam and
            // OnCTCTypeChanged set.
            multiFactory.SetBinding(ItemsControl.ItemsSourceProperty, textBinding);

            //添加自定义验证
            Func<object, bool> customRuleAction = uiValue =>
            {

                // With no focused model or no range, every value is accepted.
                if (CurrFPModel == null || CurrFPModel.CTCValueRange == null)
                    return true;
                // The range comes from CurrFPModel, the row that last got focus, not from the
                // binding's own row.
                var validation = new MultiRangeValidation<decimal>(CurrFPModel.CTCValueRange);
                return validation.Validate(uiValue.ToString());
            };
            var stringBinding = new Binding("CTCValue");
            stringBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            stringBinding.Mode = BindingMode.TwoWay;
            stringBinding.ValidationRules.Add(new ParamCustomValidationRule(customRuleAction));
            // The typed text is bound to CTCValue and checked by the rule above on every change.
            multiFactory.SetBinding(ComboBox.TextProperty, stringBinding);

            // On load the text is formatted by the range step: a decimal step gives one decimal
            // ("67" becomes "67.0"), and an integer step gives three digits ("23" becomes "023").
            multiFactory.AddHandler(DGCEditableComboBox.LoadedEvent,
                   new RoutedEventHandler((sender, e) =>
                   {
                       cbx = sender as DGCEditableComboBox;
                       cbx.SetValue(InputMethodHelper.InputMethodProperty, false);
                       cbx.Tag = cbx;
                       FPModel model = cbx.DataContext as FPModel;
                       // Text with an error is left as it is.
                       if (Validation.GetHasError(cbx)) return;
                       // Without ranges, as after choosing type "0", the text is not reformatted.
                       if (cbx.ControlRanges == null)
                           return;
                       // Only the first range's step decides the format, for example 0.1 or 1.
                       var result = cbx.ControlRanges.Select(a => a.Step).FirstOrDefault();
                       // The step's text form decides the format: a "." picks one-decimal
                       // formatting and a decimal-input regex.
                       if (result.ToString().Contains("."))
                       {
                           decimal decValue;
                           if (decimal.TryParse(cbx.Text, out decValue))
                           {
                               // F1 rounds to one decimal, so "67.25" becomes "67.3" (decimal
                               // rounding rules apply).
                               cbx.Text = decValue.ToString("F1");
                               cbx.SetValue(DGCEditableComboBox.RegexStringProperty, @"^(\.\d+|\d+(\.\d*)?)$");
                           }
                       }
                       else
                       {
                           int value;
                           if (int.TryParse(cbx.Text, out value))
                           {
                               // D3 pads with zeros to three digits; values with more digits keep
                               // them all.
                               cbx.Text = value.ToString("D3");
                               cbx.SetValue(DGCEditableComboBox.RegexStringProperty, @"^\d+$");
                           }
                       }
                   }));

            // Reformats again on focus loss with the same step rule, without changing the regex
            // set on load.
            multiFactory.AddHandler(DGCEditableComboBox.LostFocusEvent,
                  new RoutedEventHandler((sender, e) =>
                  {
                      cbx = sender as DGCEditableComboBox;
                      if (Validation.GetHasError(cbx)) return;
                      if (cbx.ControlRanges == null)
                          return;
                      var result = cbx.ControlRanges.Select(a => a.Step).FirstOrDefault();
                      if (result.ToString().Contains("."))
                      {
                          decimal decValue;
                          if (decimal.TryParse(cbx.Text, out decValue))
                              cbx.Text = decValue.ToString("F1");
                      }
                      else
                      {
                          int value;
                          if (int.TryParse(cbx.Text, out value))
                              cbx.Text = value.ToString("D3");
                      }
                  }));
            // The editor's ControlRanges is bound to CTCValueRange, which is what the handlers
            // above read.
            multiFactory.SetBinding(DGCEditableComboBox.ControlRangesProperty, new Binding("CTCValueRange") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged });
            //IsEnabled 属性
            multiFactory.SetBinding(DecimalUpDown.IsEnabledProperty, new Binding("IsCVEnabled")
            {
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            });

            dataTemplate.VisualTree = multiFactory;
            dgtc.CellEditingTemplate = dataTemplate;
            return dgtc;
        }
        /// <summary>
        /// 表格 信道间隔列。
        /// </summary>
        DataGridTemplateColumn CreateChannelSpaceColumn(ParamBase paramTemplate, string columnName)
        {
            // Channel spacing choices come from the analog spacing parameter's UIValues and are
            // bound to ChsValue.
            var dgtc = new DataGridTemplateColumn();
            dgtc.Header = columnName;
            dgtc.MinWidth = 132;
            dgtc.CanUserResize = false;
            // Display enabled through IsCSEnabled, and the editor binds the same property.
            SetCommonCellTemplate(dgtc, "ChsValue", "IsCSEnabled");
            //自定义编辑状态显示的控件，替代表格中原来的编辑控件。
            var dataTemplate = new DataTemplate();
            var comboBoxFactory = new FrameworkElementFactory(typeof(ComboBox));
            //可选参数面板属性。
            comboBoxFactory.SetValue(ComboBox.ItemsSourceProperty, paramTemplate.UIValues);
            //绑定可选参数选中值属性.
            comboBoxFactory.SetBinding(ComboBox.SelectedValueProperty, new Binding("ChsValue") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged });
            comboBoxFactory.SetBinding(ComboBox.IsEnabledProperty, new Binding("IsCSEnabled")
            {
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            });
            comboBoxFactory.SetValue(ComboBox.StyleProperty, (Style)Application.Current.Resources["DGCComboBoxStyle"]);
            dataTemplate.VisualTree = comboBoxFactory;
            dgtc.CellEditingTemplate = dataTemplate;
            return dgtc;
        }
        /// <summary>
        /// 表格清空行。
        /// </summary>
        DataGridTemplateColumn CreateButtonColumn()
        {
            // A button that resets its row's FPModel to a blank one while keeping its UniqueId, so
            // the next run sees the row as incomplete and deletes its channel.
            DataGridTemplateColumn resultColumn = new DataGridTemplateColumn();
            resultColumn.Header = "";
            FrameworkElementFactory factory = new FrameworkElementFactory(typeof(Button));
            // The button caption is fixed Chinese text and does not change with the language.
            factory.SetValue(Button.ContentProperty, "清除");
            // Finds the row and the model through the visual tree and the button's DataContext.
            factory.AddHandler(Button.ClickEvent, new RoutedEventHandler((sender, e) =>
            {
                var objButton = sender as Button;
                //获取表格对象对象。
                var dataGrid = objButton.GetParentObject<DataGrid>();
                //获取表格行对象。
                var row = objButton.GetParentObject<DataGridRow>();
                //选中行的FPmodel对象。
                FPModel selectRowModel = objButton.DataContext as FPModel;
                //新的FPModel对象。
                FPModel newFPModel = new FPModel();
                //根据当前选中行，获取该行存在的Cell对象。
                var cells = row.GetChildObjects<DataGridCell>();
                DataGridCell modelCell = null;
                // Stops at the first cell whose bound control had a validation error and had it
                // cleared.
                for (int i = 0; i < cells.Count; i++)
                {
                    modelCell = cells[i];
                    var boundObj = modelCell.GetBindingExpressionChild();
                    if (boundObj != null)
                    {
                        // ClearInvalid returns the cell only when it cleared an error, otherwise
                        // null, so the loop goes on.
                        modelCell = ClearInvalid(boundObj, modelCell);
                        if (modelCell != null)
                            break;
                    }
                }

                //将新的FPModel对象复制给选择行。
                foreach (PropertyInfo pi in typeof(FPModel).GetProperties(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public))
                {
                    //唯一索引不赋值
                    if (pi.Name == "UniqueId")
                        continue;
                    // Copies each public instance property declared on FPModel from a fresh
                    // instance, which resets every field except UniqueId.
                    Object val = pi.GetValue(newFPModel, null);
                    // Setting each property through its setter lets bound cells update like a
                    // normal edit would.
                    pi.SetValue(selectRowModel, val, null);
                }
                // After the loop modelCell is the cleared cell or the last cell looked at; it must
                // be non-null here.
                modelCell.Focus();
                //代码设置空值，未触发LostFocus或LostKeyboardFocus事件，不能清除受验证控件。
                objButton.Focus();
            }));
            DataTemplate payloadCellTemplate = new DataTemplate();
            payloadCellTemplate.VisualTree = factory;
            resultColumn.CellTemplate = payloadCellTemplate;
            return resultColumn;
        }

        /// <summary>
        /// Builds the read-only display template shared by every data column, with columnName
        /// naming the FPModel property shown in the cell.
        /// </summary>
        private void SetCommonCellTemplate(DataGridTemplateColumn dgtc, string columnName, string isCtlEnabledProperty = null)
        {
            var payloadCellTemplate = new DataTemplate();
            // A disabled DataGridCellTextBox is used for display; its Text is bound two-way to the
            // named property.
            var payloadCellFactory = new FrameworkElementFactory(typeof(DataGridCellTextBox));
            var nameBinding = new Binding(columnName);
            nameBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            nameBinding.Mode = BindingMode.TwoWay;
            // The editing templates bind the same property, so display and editor always show the
            // same model value.
            payloadCellFactory.SetBinding(TextBox.TextProperty, nameBinding);
            // Height follows the nearest DataGridRow's ActualHeight, so the display box fills the
            // row.
            payloadCellFactory.SetBinding(FrameworkElement.HeightProperty, new Binding(@"ActualHeight")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGridRow), 1)
            });
            // Vertical alignment follows the row's VerticalContentAlignment.
            payloadCellFactory.SetBinding(FrameworkElement.VerticalAlignmentProperty, new Binding(@"VerticalContentAlignment")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGridRow), 1)
            });
            // IsCtlEnabled is only set when an enabled-property name is given, so the type column
            // omits it.
            if (!string.IsNullOrWhiteSpace(isCtlEnabledProperty)) payloadCellFactory.SetValue(DataGridCellTextBox.IsCtlEnabledProperty, new Binding(isCtlEnabledProperty)
            {
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            });
            // IsRowSelected is tied to the model's IsSelected, which the selection handler keeps
            // in sync.
            payloadCellFactory.SetValue(DataGridCellTextBox.IsRowSelectedProperty, new Binding("IsSelected")
            {
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            });
            // Display boxes are always disabled; editing happens only through the
            // CellEditingTemplate.
            payloadCellFactory.SetValue(TextBox.IsEnabledProperty, false);
            payloadCellFactory.SetValue(FrameworkElement.ContextMenuProperty, null);

            payloadCellTemplate.VisualTree = payloadCellFactory;
            dgtc.CellTemplate = payloadCellTemplate;

        }

        /// <summary>
        /// Updates a row's allowed CTC values and its current value when the CTC type selection
        /// changes.
        /// </summary>
        private void OnCTCTypeChanged(object sender, SelectionChangedEventArgs e)
        {
            var cbx = sender as ComboBox;
            if (null == cbx) return;

            var model = cbx.DataContext as FPModel;
            if (model == null)
                return;
            if (cbx.SelectedItem == null)
                return;
            // Items are KeyValuePair<string, string>, and the Key is the raw type used to look up
            // CTCAllValues.
            var ctcCdcType = ((KeyValuePair<string, string>)cbx.SelectedItem).Key;
            // Type "0" resets the value to "67.0" and clears both the list and the range, which
            // also turns off the value column's validation for the row.
            if (ctcCdcType == "0")//未选择。
            {
                //恢复默认值，清空可选值。
                model.CTCValue = "67.0";
                model.CTCValues = null;
                model.CTCValueRange = null;
            }
            else
            {
                // Fills CTCValues and CTCValueRange for the chosen type; a type missing from
                // CTCAllValues leaves them as they were.
                InitCTCValueParam(model, ctcCdcType);
                if (model.CTCValues != null && model.CTCValues.Any())
                {
                    // With no removed item (the editor's first load) only a blank value is filled,
                    // so a loaded value survives; a real user change always resets it to the first
                    // allowed value.
                    if (e.RemovedItems.Count == 0)
                    {
                        if (string.IsNullOrWhiteSpace(model.CTCValue))
                            model.CTCValue = model.CTCValues.FirstOrDefault();
                    }
                    else
                        model.CTCValue = model.CTCValues.FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// Builds a single increasing range from a type's values: min is the first value, max the
        /// last, and the step comes from the first value's text.
        /// </summary>
        private void InitCTCValueParam(FPModel model, string ctcType)
        {
            if (model == null)
                return;
            //ctctype = cdctype 初始化容器
            Dictionary<string, string> values = new Dictionary<string, string>();
            // TryGetValue overwrites the initial empty dictionary; when the key is absent, nothing
            // on the model changes.
            if (CTCAllValues.TryGetValue(ctcType, out values))
            {
                // Values are used in the dictionary's enumeration order, so min and max depend on
                // the order ParseValues added them.
                model.CTCValues = values.Values;

                var step = "";
                // The dictionary must hold at least one value, since the first value's text picks
                // the step: a "." gives 0.1, otherwise 1.
                if (values.FirstOrDefault().Value.Contains("."))
                    step = "0.1";
                else
                    step = "1";
                // Example: values from "1.5" to "9.5" give Min 1.5, Max 9.5 and Increase 0.1.
                var incr = new IncreaseRangeBase
                {
                    Min = new CommonObject(model.CTCValues.FirstOrDefault()),
                    Max = new CommonObject(model.CTCValues.LastOrDefault()),
                    Increase = new CommonObject(step),
                };

                // ParamRangeHelper expands the single definition into the range list that the CTC
                // value editor and validation use.
                model.CTCValueRange = ParamRangeHelper.GetIncreaseRange<decimal>(new List<IncreaseRangeBase>
                    {
                        incr
                    }).ToList();
            }
        }

        /// <summary>
        /// Clears the validation error of a cell's bound control and returns the cell only if an
        /// error was cleared.
        /// </summary>
        private DataGridCell ClearInvalid(object element, DataGridCell cell)
        {
            // Stays null for controls of other types and for controls that have no error.
            DataGridCell result = null;
            if (element is TextBox)
            {
                var textBox = element as TextBox;
                if (Validation.GetHasError(textBox))
                {
                    Validation.ClearInvalid(textBox.GetBindingExpression(TextBox.TextProperty));
                    result = cell;
                }
            }
            else if (element is DecimalUpDown)
            {
                var decimalBox = element as DecimalUpDown;
                if (Validation.GetHasError(decimalBox))
                {
                    Validation.ClearInvalid(decimalBox.GetBindingExpression(NumericUpDown<decimal>.ValueProperty));
                    result = cell;
                }
            }
            else if (element is DataGridCellTextBox)
            {
                var cellBox = element as DataGridCellTextBox;
                if (Validation.GetHasError(cellBox))
                {
                    Validation.ClearInvalid(cellBox.GetBindingExpression(TextBox.TextProperty));
                    result = cell;
                }
            }
            else if (element is DGCEditableComboBox)
            {
                var cellBox = element as DGCEditableComboBox;
                if (Validation.GetHasError(cellBox))
                {
                    Validation.ClearInvalid(cellBox.GetBindingExpression(ComboBox.TextProperty));
                    result = cell;
                }
            }
            // The button handler uses a non-null result to stop searching further cells.
            return result;
        }

        #endregion

        #region 属性绑定

        /// <summary>
        /// 当前选择的快速设定Model
        /// </summary>
        public FPModel CurrFPModel
        {
            get
            {
                return _currFPModel;
            }
            set
            {
                _currFPModel = value;
                this.RaisePropertyChanged("CurrFPModel");
            }
        }

        /// <summary>
        /// 设置快速设置类型集合。
        /// </summary>
        public ObservableCollection<FPModel> FPModels
        {
            get
            {
                return fPModels;
            }
            set
            {
                fPModels = value;
                this.RaisePropertyChanged("FPModels");
            }
        }

        /// <summary>
        /// 信道类型集合。
        /// </summary>
        public ObservableCollection<string> ChannelTypes
        {
            get
            {
                // Built on first read from the localized Digital and Analog keys; a later language
                // change does not rebuild it.
                return _channelTypes ??
                (_channelTypes = new ObservableCollection<string>()
                {
                    LanguagePackage.FindKey("Digital"),
                    LanguagePackage.FindKey("Analog")
                });
            }
        }

        /// <summary>
        /// CTC/CDC 所有值Dirc 
        /// 模拟信道（白，工）。
        /// </summary>
        public ConcurrentDictionary<string, Dictionary<string, string>> CTCAllValues
        {
            get
            {
                return _ctcAllValues;
            }
            set
            {
                _ctcAllValues = value;
                this.RaisePropertyChanged("CTCAllValues");
            }
        }

        /// <summary>
        /// 设备集合。
        /// </summary>
        public ObservableCollection<DeviceBase> Devices
        {
            get
            {
                return _devices;
            }
            set
            {
                _devices = value;
                this.RaisePropertyChanged("Devices");
            }
        }

        /// <summary>
        /// 当前设备属性。
        /// </summary>
        public DeviceBase CurrentDevice
        {
            get
            {
                return _currentDevice;
            }
            set
            {
                _currentDevice = value;
                this.RaisePropertyChanged("CurrentDevice");
            }
        }

        /// <summary>
        /// 窗体结果背景色。
        /// </summary>
        public SolidColorBrush ResultColor
        {
            get
            {
                return _resultColor;
            }
            set
            {
                _resultColor = value;
                this.RaisePropertyChanged("ResultColor");
            }
        }

        /// <summary>
        /// 窗体进度条的属性 Value属性。
        /// </summary>
        public double ProcessValue
        {
            get
            {
                return _processValue;
            }
            // Only this class can change the value, and setting the same value raises no change
            // notification.
            private set
            {
                if (_processValue == value)
                    return;
                _processValue = value;
                this.RaisePropertyChanged("ProcessValue");
            }
        }

        /// <summary>
        /// 窗体文本属性 进度条Tip。
        /// </summary>
        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
                this.RaisePropertyChanged("Text");
            }
        }

        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                _isBusy = value;
                this.RaisePropertyChanged("IsBusy");
            }
        }

        public bool ShowBtnCancel
        {
            get
            {
                return _showBtnCancel;
            }
            set
            {
                _showBtnCancel = value;
                this.RaisePropertyChanged("ShowBtnCancel");
            }
        }

        public TemplateBase CurrentTemplateBase
        {
            // Reads and writes the app-wide GlobalData.GlobalTemplate, so any other screen using
            // it sees the same object and the same changes.
            get { return GlobalData.GlobalTemplate; }
            set
            {
                GlobalData.GlobalTemplate = value;
                RaisePropertyChanged(() => CurrentTemplateBase);
            }
        }

        public DataGrid DataGrid { get; set; }

        public ICommand FastProgramCommand { get; private set; }

        #endregion

        #region 资源回收
        /// <summary>
        /// Undoes the three subscriptions made in the constructor, then disposes the global
        /// template and clears it; any exception is caught and dropped.
        /// </summary>
        public override void Cleanup()
        {
            try
            {
                //终端卡响应的对象地址。
                CpsServerice.Instance.ServiceStateHandler -= this.Instance_ServiceStateHandler;
                //设备管理器中相应的对象地址.
                DeviceManager.Instance.GetDevices.CollectionChanged -= this.Devs_CollectionChanged;
                //导入设备的时候Mes 对象地址.
                Messenger.Default.Unregister<DeviceBase>(this, (int)MsgToken.WEBSOCKET_GetDevice, InitDevice);
                // Disposes the shared global template itself, so other users of
                // GlobalData.GlobalTemplate lose it as well.
                CurrentTemplateBase.Dispose();
                // Setting null through the property clears GlobalData.GlobalTemplate and raises
                // the change notification.
                CurrentTemplateBase = null;
                base.Cleanup();
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
