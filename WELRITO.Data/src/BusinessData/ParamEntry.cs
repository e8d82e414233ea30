/*
 * Defines the arguments for a parameter value change, a virtual parameter, and the selectable
 * items it works with. VirtualParam answers RAM reads from a private string. For the date-time UI
 * type it spreads one text over six real parameters and joins it back. Its selection list, given
 * through SetRange, is written to TypePb and IndexPb by SetSelectionIndex. CurrentIndexOnSource
 * finds the position again by matching both parameters' values against that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using G2CPS.DBService.Common.EntityDefine;
using G2CPS.DBService.Common.EnumsDefine;
using G2CPS.DBService.Database;
using WELRITO.Data.DialService;
using WELRITO.Data.RegexService;
using WELRITO.Data.PublicFunctionService;
using WELRITO.Data.Params;
using DotNet.Log4Net.LogBuilder;
using WELRITO.Data.Helpers;
using WELRITO.Data.XMLStructData;
using Sharp.Common;



namespace WELRITO.Data.BusinessData
{ 
    /// <summary>
    /// 参数值改变的事件参数
    /// </summary>
    public class ParamValueChangedEventArgs : EventArgs
    {
        /// <summary>
        /// 参数对象
        /// </summary>
        public ParamBase Param { get; set; }
        /// <summary>
        /// 原来的值
        /// </summary>
        public CommonObject OldValue { get; set; }

        /// <summary>
        /// 带参构造方法
        /// </summary>
        /// <param name="param"></param>
        /// <param name="oldValue"></param>
        public ParamValueChangedEventArgs(ParamBase param, CommonObject oldValue)
        {
            Param = param;
            OldValue = oldValue;
        }
    }
    
    /// <summary>
    /// 虚拟Param
    /// </summary>
    public class VirtualParam : ParamBase
    {
        /// <summary>
        /// Written by SetRamValue and read by GetRamValue and, outside the date-time type, by
        /// GetUIValue.
        /// </summary>
        private string _value;//此值是真实值

        /// <summary>
        /// 对应的类型的值
        /// </summary>
        public ParamBase TypePb { get; set; }

        /// <summary>
        /// 对应的Index的值
        /// </summary>
        public ParamBase IndexPb { get; set; }

        private List<ParamBase> _realParams;
        /// <summary>
        /// 真实参数对象集合
        /// </summary>
        public List<ParamBase> RealParams
        {
            get
            {
                // Created on first read, so RealParams is never null.
                if (_realParams == null)
                {
                    _realParams = new List<ParamBase>();
                }
                return _realParams;
            }
        }

        private List<CanUseItem> _collenction = new List<CanUseItem>();
        /// <summary>
        /// 设置有效的范围
        /// </summary>
        /// <param name="rangeDescs"></param>
        /// <param name="refreshUI"></param>
        public void SetRange(List<CanUseItem> rangeDescs,bool refreshUI=true)
        {
            // The caller's list is stored by reference, so later changes to it show up in
            // selection and index lookups.
            _collenction = rangeDescs;
        }

        /// <summary>
        /// 设置当前的值从Source的索引
        /// </summary>
        /// <param name="index"></param>
        public void SetSelectionIndex(int index)
        {
            // index must lie inside the list given to SetRange, and IndexPb must be set, while
            // TypePb is optional. The item's Type goes in as a RAM value and its Index as a UI
            // value, both without broadcasting.
            CanUseItem item = _collenction[index];

            if (TypePb != null)
            {
                TypePb.SetRamValue(item.Type, false);
            }

            IndexPb.SetUIValue(item.Index, false);
        }

        public override bool SetUIValue(string newValue, bool isBroadcastPropertyChanged = false)
        {
            if (UiType == ParamUiType.UiUserDateTimerType)
            {
                // DateTime.Parse throws on text it cannot read, before the count check runs. Six
                // real parameters are needed, filled from year to second; the year is padded to
                // four digits and the rest to two, so month 3 becomes "03".
                DateTime dateTime = DateTime.Parse(newValue);


                if (this.RealParams.Count != 6)
                {
                    return false;
                }
                RealParams[0].UiValue = dateTime.Year.ToString().PadLeft(4, '0');
                RealParams[1].UiValue = dateTime.Month.ToString().PadLeft(2, '0');
                RealParams[2].UiValue = dateTime.Day.ToString().PadLeft(2, '0');
                RealParams[3].UiValue = dateTime.Hour.ToString().PadLeft(2, '0');
                RealParams[4].UiValue = dateTime.Minute.ToString().PadLeft(2, '0');
                RealParams[5].UiValue = dateTime.Second.ToString().PadLeft(2, '0');
            }
            else
            {
                this.Value = newValue;
            }

            // Returns false only when the date-time type lacks six real parameters.
            RaisePropertyChanged("UiValue");
            return true;
        }

        public int CurrentIndexOnSource
        {
            get
            {
                // Filters by the TypePb and IndexPb values when they are set and returns the list
                // position of the first match, or -1 when nothing matches.
                IEnumerable<CanUseItem> idQuery = _collenction;
                if (TypePb != null)
                {
                    idQuery = idQuery.Where(x => x.Type == TypePb.Value);
                }
                if (IndexPb != null)
                {
                    idQuery = idQuery.Where(x => x.Index == IndexPb.Value);
                }

                CanUseItem itme = idQuery.FirstOrDefault();
                if (itme != null)
                {
                    return _collenction.IndexOf(itme);
                }
                else
                {
                    return -1;
                }
            }
        }

        public override string GetUIValue(string ramValue="")
        {
            if (UiType == ParamUiType.UiUserDateTimerType)
            {
                // For the date-time type, a non-empty ramValue or a count other than six gives
                // null. Otherwise the six UI values are joined as year-month-day
                // hour:minute:second.
                if (RealParams.Count != 6||!string.IsNullOrEmpty(ramValue))
                {
                    return null;
                }
                return string.Format("{0}-{1}-{2} {3}:{4}:{5}", RealParams[0].UiValue, RealParams[1].UiValue, RealParams[2].UiValue, RealParams[3].UiValue, RealParams[4].UiValue, RealParams[5].UiValue);
            }

            return _value;
        }

        public override bool SetRamValue(string value, bool isBroadcastPropertyChanged = false)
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
            // A shallow copy: lists, selection items and linked parameters are shared with the
            // original, and only UniqueId is renewed.
            var vpc = this.MemberwiseClone() as VirtualParam;
            if (vpc == null)
            {
                return null;
            }

            vpc.UniqueId = UniqueIdHelper.NewUniqueId();

            return vpc;
        }

        public new VirtualParam DeepClone()
        {
            // The new modifier hides the base DeepClone, so a call through a ParamBase reference
            // does not reach this method. Here IndexPb is replaced by its own DeepClone(false)
            // copy.
            VirtualParam vp = (VirtualParam)this.DeepClone(false);

            if (IndexPb != null)
            {
                vp.IndexPb = this.IndexPb.DeepClone(false);
            }
            return vp;
        }
    }

    /// <summary>
    /// 可用的值
    /// </summary>
    public class CanUseItem
    {
        public string Type { get; set; }
        public string Index { get; set; }
        public string Value { get; set; }
        public int Id { get; set; }

        /// <summary>
        /// 来源的item（RxGroupItem）
        /// </summary>
        public RowItemParam SourceItem { get; set; }
        /// <summary>
        /// Lists that show an item through ToString display its Value.
        /// </summary>
        public override string ToString()
        {
            return Value;
        }
    }
}
