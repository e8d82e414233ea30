/*
 * Tracks one device's progress and outcome in a point-table write task run by the owning
 * TaskInfoViewModel. The write command hands this item to the owner's ExecuteTask. Progress
 * arrives through ProcessingToRate, and the ProgressRate setter keeps IsCanWriteFrequency and the
 * owner's device state in step with whether a write is part-way through. A result comes through
 * one of the SetProcessingResult overloads, which colours the row, makes writing possible again on
 * failure and shows the owner's cancel option again. ResetProcessingResultAndRate returns the item
 * to its idle look.
 */
using DotNet.Language;
using DotNet.Log4Net.LogBuilder;
using WELRITO.Controls.Command;
using WELRITO.DataBaseService.CommonDefine;
using WELRITO.Model;
using WELRITO.Protocol.AppProtocol;
using WELRITO.Protocol.AppProtocol.CommBody;
using WELRITO.Service.DeviceService;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows;

namespace WELRITO.ParamTemplateBiz
{
    public class DeviceItemViewModel : ObservableObject
    {
        bool _isCanWriteFrequency = true;

        #region 属性

        private bool _isSelected;

        /// <summary>
        /// 设备是否选择状态
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                Set(() => IsSelected, ref _isSelected, value);
            }
        }
        /// <summary>
        /// 设备写参数的进度条
        /// </summary>
        private double _progressRate;

        /// <summary>
        /// 设备写参数的进度条 
        /// </summary>
        public double ProgressRate
        {
            get { return _progressRate; }
            set
            {
                // Changes that round to zero at two decimals are dropped before any state or owner
                // update, so moving from 0.301 to 0.304 raises nothing.
                if (Math.Round(value - _progressRate, 2) == 0)
                    return;
                if (_progressRate == value) return;
                _progressRate = value;
                // Only a value strictly between 0 and 1 counts as running; 0 (idle), 1 (finished)
                // and anything outside that range make writing possible again. The owner is told
                // on every accepted change.
                if (value > 0 && value < 1)
                {
                    //进度中
                    ProcessResultColor = "LightBlue";
                    IsCanWriteFrequency = false;
                    _owner.UpdateDeviceState(this, false);
                }
                else
                {
                    //空闲和Ok
                    IsCanWriteFrequency = true;
                    _owner.UpdateDeviceState(this, true);
                }
                RaisePropertyChanged(() => ProgressRate);
            }
        }
        /// <summary>
        /// 是否能够立即执行一下写操作
        /// </summary>
        /// <remarks>作用是只有当前设备对应的任务没有开始，才能点表写操作按钮</remarks>
        public bool IsCanWriteFrequency
        {
            get { return _isCanWriteFrequency; }
            set
            {
                Set(() => IsCanWriteFrequency, ref _isCanWriteFrequency, value);
            }
        }

        private DeviceBase device;
        public DeviceBase Device
        {
            get
            {
                return device;
            }
            set
            {
                device = value;
            }
        }

        private string _processResultColor = "LightBlue";

        /// <summary>
        /// 设置任务执行后的结果的颜色
        /// </summary>
        public string ProcessResultColor
        {
            get { return _processResultColor; }
            set
            {
                Set(() => ProcessResultColor, ref _processResultColor, value);
            }
        }

        /// <summary>
        /// 每个设备对应的点表写的结果
        /// </summary>
        private string _writeFrequencyReault;

        /// <summary>
        /// 每个设备对应的点表写的结果
        /// </summary>
        public string WriteFrequencyReault
        {
            get { return _writeFrequencyReault; }
            set
            {
                Set(() => WriteFrequencyReault, ref _writeFrequencyReault, value);
            }
        }

        #endregion

        /// <summary>
        /// _isSelected is set on the field, so no change notification is raised. The owner is
        /// stored for later use, and ProgressRate and SetProcessingResult call it without a null
        /// check.
        /// </summary>
        public DeviceItemViewModel(DeviceBase device, TaskInfoViewModel vm, bool isSelected = false)
        {
            Device = device;
            _isSelected = isSelected;
            _owner = vm;
            ExecuteWriteCommand = new RelayCommand<object>(OnExecuteWriteCommand);
        }

        TaskInfoViewModel _owner = null;

        /// <summary>
        /// 立即执行
        /// </summary>     
        private RelayCommand<object> executeWriteCommand;
        public RelayCommand<object> ExecuteWriteCommand
        {
            get { return executeWriteCommand; }
            private set { executeWriteCommand = value; }
        }

        /// <summary>
        /// 执行点表的写入
        /// </summary>
        /// <param name="obj"></param>
        private void OnExecuteWriteCommand(object obj)
        {
            // This is the only place that checks the owner for null.
            if (_owner != null)
            {
                // The cancel option is hidden when the write starts and shown again by either
                // SetProcessingResult overload.
                _owner.IsShowCancel = false;
                _owner.ExecuteTask(this);
            }
        }

        /// <summary>
        /// 处理进度达到要求的处理
        /// </summary>
        /// <param name="rate"></param>
        internal void ProcessingToRate(double rate)
        {
            // Only forward movement of at least half a hundredth is applied, so after 0.5 a report
            // of 0.4 is ignored. Moving back to zero needs ResetProcessingResultAndRate.
            if (Math.Round(rate - _progressRate, 2) > 0)
            {
                ProgressRate = rate;
            }
        }

        /// <summary>
        /// 处理任务执行后的结果值
        /// </summary>
        /// <param name="result"></param>
        internal void SetProcessingResult(CommandResult result)
        {
            // On success IsCanWriteFrequency stays as the last ProgressRate left it. On failure it
            // is forced back to true and the owner is told, even if progress stopped part-way.
            if (result == CommandResult.CmdResult_OK)
            {
                ProcessResultColor = "LightBlue";
            }
            else
            {
                ProcessResultColor = "Red";
                //恢复为可操作的状态
                _owner.UpdateDeviceState(this, true);
                IsCanWriteFrequency = true;
            }
            _owner.IsShowCancel = true;
            // The result's enum name is looked up in the language package, and the raw name is
            // shown when the lookup gives nothing but whitespace.
            WriteFrequencyReault = string.IsNullOrWhiteSpace(LanguagePackage.FindKey(result.ToString())) ? result.ToString() : LanguagePackage.FindKey(result.ToString());
            Logger.Info(string.Format("WriteFrequencyReault:{0},Set[IsCanWriteFrequency]={1}", WriteFrequencyReault, IsCanWriteFrequency));
        }

        /// <summary>
        /// Same flow as the CommandResult overload, but the caller's message is shown as it is,
        /// with no lookup.
        /// </summary>
        internal void SetProcessingResult(bool isSuccess, string msg)
        {
            if (isSuccess)
            {
                ProcessResultColor = "LightBlue";
            }
            else
            {
                ProcessResultColor = "Red";
                //恢复为可操作的状态
                _owner.UpdateDeviceState(this, true);
                IsCanWriteFrequency = true;
            }
            _owner.IsShowCancel = true;
            WriteFrequencyReault = msg;
            Logger.Info(string.Format("WriteFrequencyReault:{0},Set[IsCanWriteFrequency]={1}", WriteFrequencyReault, IsCanWriteFrequency));
        }

        /// <summary>
        /// 重置当为空闲的时候设置
        /// </summary>
        internal void ResetProcessingResultAndRate()
        {
            ProcessResultColor = "LightBlue";
            // This goes through the setter, so the owner is told the device is writable again,
            // unless the old rate already rounds to zero.
            ProgressRate = 0;
            WriteFrequencyReault = string.Empty;
        }
    }
}
