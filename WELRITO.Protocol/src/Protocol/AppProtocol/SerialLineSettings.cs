/*
 * Serial-line option enums whose members take implicit values counting up from 0, so a value is a
 * position rather than the setting itself: Baud_115200 is 3 and Databit_8 is 2. None and one are
 * aliases of Parity_NONE and Stopbit_1.
 */
using WELRITO.Protocal.Basic;

namespace WELRITO.Protocol.AppProtocol
{
    public enum Baud
    {
        Baud_9600,
        Baud_38400,
        Baud_57600,
        Baud_115200,
        Baud_230400,
        Baud_400000,
        Baud_460800,
        Baud_600000,
        Baud_921600,
        Baud_1200000
    }

    public enum Databit : byte
    {
        Databit_6,
        Databit_7,
        Databit_8
    }

    public enum Parity : byte
    {
        Parity_NONE,
        Parity_ODD,
        Parity_EVEN,
        None = Parity_NONE
    }

    public enum Stopbit : byte
    {
        Stopbit_0,
        Stopbit_1,
        Stopbit_2,
        one = Stopbit_1
    }

    public enum ChangeBaudrateCommandResult
    {
        Success = 0,                             //改变成功
        Failure = 1                              //改变失败
    }

}
