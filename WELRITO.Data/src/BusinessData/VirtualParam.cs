/*
 * Defines a parameter whose value is spread over, or tied to, other parameters, and the list item
 * type it selects from. For the date-time UI type, a write splits the value across six real
 * parameters, from year to second, and a read joins them back. For other types the value is a
 * single string that serves as both UI and RAM value. SetRange sets a selection list of CanUseItem
 * entries, which is matched against the TypePb and IndexPb parameters to find the current
 * position; SetSelectionIndex writes an entry's Type and Index back into those parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static DBService.Common.EnumsDefine;
using WELRITO.Data;
using System.Xml;
using WELRITO.Data.Helpers;

namespace WELRITO.Data.BusinessData {
    public class VirtualParam: ParamBase
    {
        //以时间类型为例，时间类型参数涉及到6个参数的改变，构成了这个虚拟参数
        private List<ParamBase> _realParams;
        /// <summary>
        /// Backing string for types other than date-time: SetRamValue writes it, and GetUIValue and
        /// GetRamValue both return it.
        /// </summary>
        private string _value;

        /// <summary>
        /// 修改虚拟参数类型，其他几个参数类型也会相应的更改
        /// </summary>
        public ParamBase TypePb { get; set; }
        /// <summary>
        /// 修改虚拟参数，其他几个参数的值也会更改
        /// </summary>
        public ParamBase IndexPb { get; set; }

        /// <summary>
        /// 实体参数
        /// </summary>
        public List<ParamBase> RealParams
        {
            get
            {
                // Created lazily, so RealParams is never null. The date-time paths need exactly
                // six entries, in order from year to second.
                if (_realParams == null)
                {
                    _realParams = new List<ParamBase>();
                }
                return _realParams;
            }
        }

        /// <summary>
        /// Selection entries, replaced by SetRange. The list starts empty, so CurrentIndexOnSource
        /// gives -1 until a list is set.
        /// </summary>
        private List<CanUseItem> _collenction = new List<CanUseItem>();

        public VirtualParam()
        {
        }

        public override bool SetUIValue(string newValue,bool isBroadcastPropertyChanged = false)
        {
            // DateTime.Parse throws on text it cannot read. If the number of real parameters is
            // not six, the method returns false after parsing, before any parameter changes.
            if (this.UiType == ParamUiType.UiUserDateTimerType)
            {
                //Format:2015-01-11T14:30:00
                DateTime time = DateTime.Parse(newValue);
                //年月日时分秒分别对应:     date->year month day    ‘time->hourminute second
                //time[0]="2015","time[1] ="01","time[2]="11"
                //time[3]="14","time[4]="30","time[5]="00"
                if (this.RealParams.Count != 6)
                {
                    return false;
                }
                this.RealParams[0].UiValue = time.Year.ToString().PadLeft(4, '0');
                this.RealParams[1].UiValue = time.Month.ToString().PadLeft(2, '0');
                this.RealParams[2].UiValue = time.Day.ToString().PadLeft(2, '0');
                this.RealParams[3].UiValue = time.Hour.ToString().PadLeft(2, '0');
                this.RealParams[4].UiValue = time.Minute.ToString().PadLeft(2, '0');
                this.RealParams[5].UiValue = time.Second.ToString().PadLeft(2, '0');
            }
            else
            {
                Value = newValue;
            }

            // The change notice is raised after either branch.
            RaisePropertyChanged("UiValue");
            return true;
        }

        public int CurrentIndexOnSource
        {
            get
            {
                // Narrows the list by TypePb and by IndexPb, each only when present, then returns
                // the position of the first remaining entry in the full list, or -1. With neither
                // present, a non-empty list gives 0.
                var finds = this._collenction.AsEnumerable();
                if (TypePb != null)
                {
                    finds = finds.Where((x) => { return x.Type == TypePb.Value; });
                }

                if (IndexPb != null)
                {
                    finds = finds.Where((x) => { return x.Index == IndexPb.Value; });
                }

                CanUseItem find = finds.FirstOrDefault();
                if (find != null)
                {
                    return _collenction.IndexOf(find);
                }
                return -1;
            }
        }

        public override string GetUIValue(string ramValue = "")
        {
            if(this.UiType == ParamUiType.UiUserDateTimerType)
            {
                // A RAM value supplied by the caller does not apply to the composite date, so any
                // non-empty argument returns null, as does a parameter count other than six.
                if(this.RealParams.Count != 6 || !string.IsNullOrEmpty(ramValue))
                {
                    return null;
                }
                //Format:2015-01-11 14:30:00
                string tempStr = string.Format("{0}-{1}-{2} {3}:{4}:{5}", this.RealParams[0].UiValue, this.RealParams[1].UiValue,
                this.RealParams[2].UiValue, this.RealParams[3].UiValue, this.RealParams[4].UiValue, this.RealParams[5].UiValue);
                return tempStr;
            }
            
            return _value;
        }

        public override bool SetRamValue(string value,bool isBroadcastPropertyChanged = false)
        {
            _value = value;
            return true;
        }

        protected override string GetRamValue()
        {
            return _value;
        }

        public VirtualParam CloneNewInstance()
        {
            // MemberwiseClone is shallow: the copy shares RealParams, TypePb, IndexPb and the
            // selection list with this instance, and only UniqueId is new.
            VirtualParam copy = this.MemberwiseClone() as VirtualParam;
            if (copy == null)
            {
                return null;
            }
            copy.UniqueId = UniqueIdHelper.NewUniqueId();
            return copy;
        }

        public void SetRange(List<CanUseItem> rangeDescs, bool refreshUI = true)
        {
            // Stores the given list itself, not a copy, so later changes the caller makes to it
            // show through.
            this._collenction = rangeDescs;
        }

        public void SetSelectionIndex(int index)
        {
            // An index outside the list throws. IndexPb must be set, while TypePb is optional; the
            // entry's Type is written as a RAM value and its Index as a UI value.
            CanUseItem rangeDesc = _collenction[index];
            if (this.TypePb != null)
            {
                this.TypePb.SetRamValue(rangeDesc.Type, false);
            }
            this.IndexPb.SetUIValue(rangeDesc.Index, false);
        }

        public VirtualParam DeepClone()
        {
            // The base copy comes from ParamBase.DeepClone; the clone then gets its own deep copy
            // of IndexPb.
            VirtualParam p = (VirtualParam)this.DeepClone(false);
            if (this.IndexPb != null)
            {
                p.IndexPb = this.IndexPb.DeepClone(false);
            }
            return p;
        }
    }

    public class CanUseItem
    {
        public string Type { get; set; }
        public string Index { get; set; }
        public string Value { get; set; }
        public int Id { get; set; }
        public RowItemParam SourceItem { get; set; }

        public override string ToString()
        {
            // A CanUseItem converts to text as its Value.
            return Value;
        }
    }
}
