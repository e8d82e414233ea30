/*
 * Declares an internal contract for message data that carries a parameter Type, a recipient object
 * and a token object, each settable.
 */
using System;

namespace WELRITO.DataViewService.Helpers
{
    internal interface IMessageData
    {
        Type ParamType { get; set; }
        Object Recipient { get; set; }
        Object Token { get; set; }
    }

}
