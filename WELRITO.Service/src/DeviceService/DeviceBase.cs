using WELRITO.Communication;
using WELRITO.Communication.BasicChannel;

namespace WELRITO.Service.DeviceService
{
    /// <summary>
    /// A radio on a serial port: the port name and the channel the device service talks to it
    /// over, made at 115200 (the rate every session opens and ends at).
    /// </summary>
    public class DeviceBase
    {
        public DeviceBase(string name)
        {
            Name = name;
            Channel = new ApplicationChannel(new UartChannel(name, 115200));
        }

        public string Name { get; private set; }

        public ApplicationChannel Channel { get; set; }

        /// <summary>
        /// The channel's id as the service's state events carry it (ServiceStateEventArgs.SGuid).
        /// </summary>
        public string ChannelId
        {
            get { return Channel == null ? string.Empty : Channel.ChannelId.ToString(); }
        }
    }
}
