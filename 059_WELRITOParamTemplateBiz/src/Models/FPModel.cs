using System.Collections.Generic;
using GalaSoft.MvvmLight;
using WELRITO.Controls;

namespace WELRITO.ParamTemplateBiz
{
    /// <summary>
    /// One channel row of FastProgramView's grid: the digital or analog channel fields that
    /// FastProgramViewModel reads from and writes back to the zone, digital and analog tables.
    /// </summary>
    public class FPModel : ObservableObject
    {
        private string _chAlias, _channelType, _rxFrequency, _txFrequency, _colorCode, _slot, _ctcType, _ctcValue, _chsValue;
        private IEnumerable<string> _ctcValues;
        private List<ControlRange<decimal>> _ctcValueRange;
        private bool _isSelected;

        public uint UniqueId { get; set; }
        public string CHAlias { get { return _chAlias; } set { Set(ref _chAlias, value); } }
        public string ChannelType { get { return _channelType; } set { Set(ref _channelType, value); } }
        public string RxFrequency { get { return _rxFrequency; } set { Set(ref _rxFrequency, value); } }
        public string TxFrequency { get { return _txFrequency; } set { Set(ref _txFrequency, value); } }
        public string ColorCode { get { return _colorCode; } set { Set(ref _colorCode, value); } }
        public string Slot { get { return _slot; } set { Set(ref _slot, value); } }
        public string CTCType { get { return _ctcType; } set { Set(ref _ctcType, value); } }
        public string CTCValue { get { return _ctcValue; } set { Set(ref _ctcValue, value); } }
        public string ChsValue { get { return _chsValue; } set { Set(ref _chsValue, value); } }
        public IEnumerable<string> CTCValues { get { return _ctcValues; } set { Set(ref _ctcValues, value); } }
        public List<ControlRange<decimal>> CTCValueRange { get { return _ctcValueRange; } set { Set(ref _ctcValueRange, value); } }
        public bool IsSelected { get { return _isSelected; } set { Set(ref _isSelected, value); } }
    }
}
