/*
 * Event data carrying the ParamBase that changed and its new value as a string; the constructor
 * stores both unchanged and both stay settable.
 */
using System;

namespace WELRITO.Data.BusinessData
{
    public class ComplexParamBaseChangedEventArgs : EventArgs
    {
        public ParamBase CurrentParamBase { get; set; }

        public string ChangedValue { get; set; }

        public ComplexParamBaseChangedEventArgs(ParamBase parambase, string changedValue)
        {
            this.CurrentParamBase = parambase;
            this.ChangedValue = changedValue;
        }
    }
}
