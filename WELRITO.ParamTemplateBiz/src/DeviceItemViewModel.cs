/*
 * Holds one device's state in a frequency-writing task: selection, progress, result colour and
 * text, and whether writing is allowed. The owning TaskInfoViewModel starts a write through
 * ExecuteWriteCommand, and each change of IsCanWriteFrequency is reported back to it. Progress
 * arrives through ProcessingToRate, the outcome through one of the SetProcessingResult overloads,
 * and ResetProcessingResultAndRate clears both.
 */
using System;
using WELRITO.Service.DeviceService;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using WELRITO.Protocol.AppProtocol;
using DotNet.Log4Net.LogBuilder;
using DotNet.Language;

namespace WELRITO.ParamTemplateBiz
{
    public class DeviceItemViewModel : ObservableObject
    {
        public DeviceItemViewModel(DeviceBase device,TaskInfoViewModel vm, bool isSelected = false)
        {
            this.Device = device;
            _isSelected = isSelected;
            _owner = vm;
            this.ExecuteWriteCommand = new RelayCommand<object>(this.OnExecuteWriteCommand);
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                Set(() => IsSelected, ref _isSelected, value);
            }
        }

        private double _progressRate;
        public double ProgressRate
        {
            get { return _progressRate; }
            set
            {
                // Changes that round to zero at two decimals are dropped. For example, going from
                // 0.300 to 0.304 gives Math.Round(0.004, 2) = 0, so nothing changes and no event
                // is raised.
                double delta = Math.Round(value - _progressRate, 2);
                if (delta == 0)
                    return;

                if (_progressRate == value)
                    return;
                _progressRate = value;

                // A rate strictly between 0 and 1 means a write is running, so writing is locked.
                // A rate of 0, or 1 and above, unlocks it. Setting 0 when the rate is already 0
                // exits above and leaves IsCanWriteFrequency untouched.
                if (value > 0 && value < 1)
                {
                    this.ProcessResultColor = "LightBlue";
                    this.IsCanWriteFrequency = false;
                }
                else
                {
                    this.IsCanWriteFrequency = true;
                }
                this.RaisePropertyChanged(() => this.ProgressRate);
            }
        }

        private bool _isCanWriteFrequency = true;
        /// <summary>
        /// 是否允许写频
        /// </summary>
        public bool IsCanWriteFrequency
        {
            get { return _isCanWriteFrequency; }
            set
            {
                Set(() => IsCanWriteFrequency, ref _isCanWriteFrequency, value);
                // Runs on every assignment, even when Set finds the value unchanged, so the owner
                // can recompute its cancel state.
                _owner.UpdataIsCancel();
            }
        }

        public DeviceBase Device { get; set; }

        private string _processResultColor = "LightBlue";
        public string ProcessResultColor
        {
            get { return _processResultColor; }
            set { Set(() => ProcessResultColor, ref _processResultColor, value); }
        }

        private string _writeFrequencyReault;
        public string WriteFrequencyResult
        {
            get { return _writeFrequencyReault; }
            set { Set(() => WriteFrequencyResult, ref _writeFrequencyReault, value); }
        }

        public RelayCommand<object> ExecuteWriteCommand { get; private set; }

        internal void ProcessingToRate(double rate)
        {
            // Only forward moves of at least 0.005 pass. From 0.5, a rate of 0.504 rounds to 0 and
            // a rate of 0.4 is negative, so both are ignored. Lowering the rate needs the
            // ProgressRate setter.
            if (Math.Round(rate - _progressRate, 2) > 0)//只取合理范围内的值
            {
                this.ProgressRate = rate;
            }
        }

        internal void SetProcessingResult(CommandResult result)
        {
            if (result == CommandResult.Success)
            {
                this.ProcessResultColor = "#01D328";
            }
            else
            {
                this.ProcessResultColor = "Red";
                // Writing is unlocked explicitly below because the rate setter skips that when the
                // rate is already 0. On success, writing stays as the rate left it, which is
                // unlocked once the rate reached 1.
                this.ProgressRate = 0;
                this.IsCanWriteFrequency = true;
            }
            // Shows the language-package text for the enum name followed by a timestamp. If no
            // text is found, only the bare enum name is shown.
            this.WriteFrequencyResult = string.IsNullOrWhiteSpace(LanguagePackage.FindKey(result.ToString()))?result.ToString(): LanguagePackage.FindKey(result.ToString())+DateTime.Now.ToString("yyyy:MM:dd HH:mm:ss");
            Logger.Info(String.Format("WriteFrequencyResult:{0},Set[IsCanWriteFrequency]={1}", this.WriteFrequencyResult,this.IsCanWriteFrequency));
        }

        internal void SetProcessingResult(bool isSuccess,string msg)
        {
            if (isSuccess == true)
            {
                this.ProcessResultColor = "#01D328";
            }
            else
            {
                this.ProcessResultColor = "Red";
                this.ProgressRate = 0;
            }
            // Unlike the CommandResult overload, this overload also unlocks writing on success.
            this.IsCanWriteFrequency = true;
            this.WriteFrequencyResult = msg + "[" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "]";
            Logger.Info(String.Format("WriteFrequencyResult:{0},Set[IsCanWriteFrequency]={1}", this.WriteFrequencyResult,this.IsCanWriteFrequency));
        }

        internal void ResetProcessingResultAndRate()
        {
            this.ProcessResultColor = "LightBlue";
            // Going through the setter also unlocks writing when the rate was nonzero.
            this.ProgressRate = 0;
            this.WriteFrequencyResult = string.Empty;
        }

        private void OnExecuteWriteCommand(object obj)
        {
            if (this._owner != null)
            {
                this._owner.ExecuteTask(this);
            }
        }

        private TaskInfoViewModel _owner =null;
    }
}
