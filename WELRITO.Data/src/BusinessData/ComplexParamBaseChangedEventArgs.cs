/*
 * Carries the parameter whose value changed and the new value as a string, so handlers can read
 * both from one event argument.
 */
using System;


namespace WELRITO.Data.BusinessData
{
   public class ComplexParamBaseChangedEventArgs:EventArgs
    {
       public ComplexParamBaseChangedEventArgs(ParamBase parambase,string changedValue)
        {
            this.CurrentParamBase = parambase;
            this.ChangedValue = changedValue;
        }

       public ParamBase CurrentParamBase
        {
            get;
            set;
        }

       public string ChangedValue
       {
           get;set;
       }
    }
}
