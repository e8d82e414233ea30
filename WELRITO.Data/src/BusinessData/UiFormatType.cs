/*
 * A serializable, int-backed enum of three options, where None is 0.
 */
using System;

namespace WELRITO.Data.BusinessData
{
    [Serializable]
    public enum UiFormatType:int
    {
        None,
        IntComplement,
        DecComplement
    }
}
