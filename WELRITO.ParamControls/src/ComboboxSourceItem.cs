/*
 * Holds one entry of a combo box source as a bindable view model whose TypeId picks its shape: 0
 * is a single text value, 1 a Min to Max range with a value, and 2 a wrapped ParamBase. ShowValue
 * turns the entry into display text according to TypeId. CheckValue tests typed text against Min
 * and Max for the range-like kinds 1, 3 and 4. Each string setter raises its change notification
 * only when the new value differs.
 */
using System;
using WELRITO.Data.BusinessData;
using GalaSoft.MvvmLight;

namespace WELRITO.ParamControls
{
    /// <summary>
    /// 对象的UI界面表现形式
    /// </summary>
    public class ComboboxSourceItem : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Backing field of TypeId; the parameterless constructor never sets it, so such an entry
        /// stays kind 0 with a null ValueItem and shows as an empty string.
        /// </summary>
        int _typeId;
        string _max;
        string _min;
        string _step;
        string _valueItem;
        string _ramValue;
        ParamBase _pbData;
        /// <summary>
        /// 初始化
        /// </summary>
        public ComboboxSourceItem()
        { 
        
        }
        /// <summary>
        /// 初始化单值对象
        /// </summary>
        /// <param name="str"></param>
        public ComboboxSourceItem(string str)
        {
            this.TypeId = 0;
            this.ValueItem = str;
        }
        /// <summary>
        /// 区域对象
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <param name="v"></param>
        public ComboboxSourceItem(string min, string max, string v)
        {
            this.TypeId = 1;
            this.Min = min;
            this.Max = max;
            this.ValueItem = v;
        }

        public ComboboxSourceItem(ParamBase pb)
        {
            // This constructor sets no ValueItem, so ShowValue for such an entry returns an empty
            // string through the null-coalescing branch.
            this.TypeId = 2;
            this.PbData = pb;
        }

        public int TypeId
        {
            get
            {
                return _typeId;
            }
            set
            {
                if (_typeId != value)
                {
                    _typeId = value;
                    this.RaisePropertyChanged(() => this.TypeId);
                }
            }
        }

        public string Max
        {
            get
            {
                return _max;
            }
            set
            {
                if (_max != value)
                {
                    _max = value;
                    this.RaisePropertyChanged(() => this.Max);
                }
            }
        }

        public string Min
        {
            get
            {
                return _min;
            }
            set
            {
                if (_min != value)
                {
                    _min = value;
                    this.RaisePropertyChanged(() => this.Min);
                }
            }
        }

        public string Step
        {
            get
            {
                return _step;
            }
            set
            {
                if (_step != value)
                {
                    _step = value;
                    this.RaisePropertyChanged(() => this.Step);
                }
            }
        }

        public string ValueItem
        {
            get
            {
                return _valueItem;
            }
            set
            {
                if (_valueItem != value)
                {
                    _valueItem = value;
                    this.RaisePropertyChanged(() => this.ValueItem);
                }
            }
        }

       /// <summary>
        /// 程序中传入的RAM值
       /// </summary>
        public string RamValue
        {
            // RamValue is stored apart from ValueItem, and neither ShowValue nor CheckValue reads
            // it.
            get
            {
                return _ramValue;
            }
            set
            {
                if (_ramValue != value)
                {
                    _ramValue = value;
                    this.RaisePropertyChanged(() => RamValue);
                }
            }
        }

        /// <summary>
        /// UI上显示的值，通过TypeId来显示恰当的UI值
        /// </summary>
        public string ShowValue
        {
            // ShowValue raises no change of its own, so a binding doesn't refresh when TypeId,
            // Min, Max or ValueItem change. The default branch needs ValueItem to be set.
            get
            {
                string result = "";
                switch (TypeId)
                {
                    case 0:
                    case 2:
                        // A null ValueItem becomes an empty string here, so kinds 0 and 2 never
                        // throw.
                        result = _valueItem ?? "";
                        break;
                    case 1:
                    case 3:
                    case 4:
                        // For example, Min "0" and Max "10" give "0 ~ 10"; ValueItem is not shown
                        // for the range kinds.
                        result = string.Format("{0} ~ {1}", Min, Max);
                        break;
                    default:
                        result = _valueItem.ToString();
                        break;

                }

                return result;
            }
        }

        public ParamBase PbData
        {
            get
            {
                return _pbData;
            }
            set
            {
                // Unlike the other setters, PbData raises its change even when the same reference
                // is assigned again.
                this._pbData = value;
                this.RaisePropertyChanged("PbData");
            }
        }

        /// <summary>
        /// 检查带入的文本是否在范围内
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public bool CheckValue(string val)
        {
            // Bounds are inclusive and are parsed with double.Parse under the current culture:
            // with Min "0" and Max "10", val "10" passes and "10.5" fails. Text that does not
            // parse, or a null Min or Max, makes double.Parse throw rather than return false.
            if (TypeId == 1 || TypeId == 3 || TypeId == 4)
            {
                var max = Double.Parse(this.Max);
                var min = Double.Parse(this.Min);
                var v = Double.Parse(val);
                if (v > max || v < min)
                {
                    return false;
                }
                return true;
            }     
            // Kinds 0 and 2, and any TypeId not listed above, accept every value without parsing
            // it.
            return true;
        }

      
        public void Dispose()
        {
            // Only ValueItem is cleared, which raises its change when it held text; PbData and the
            // range fields keep their values.
            ValueItem = null;
        }
    }
}
