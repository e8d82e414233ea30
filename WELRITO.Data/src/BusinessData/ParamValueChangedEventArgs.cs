/*
 * Event data carrying a ParamBase and a CommonObject named OldValue, both set by the constructor
 * and writable afterwards.
 */
using System;

namespace WELRITO.Data.BusinessData {
    public class ParamValueChangedEventArgs : EventArgs
    {
        public ParamBase Param
        {
            get;
            set;
        }

        public CommonObject OldValue
        {
            get;
            set;
        }

        public ParamValueChangedEventArgs(ParamBase param, CommonObject oldValue)
        {
            this.Param = param;
            this.OldValue = oldValue;
        }
    }
}
