namespace WELRITO.Service.DeviceService
{
    /// <summary>
    /// A device that came or went, raised through DeviceManager.StateChanged.
    /// </summary>
    public class DriverStateChangedEventArgs
    {
        public DriverStateChangedEventArgs(DeviceBase device, DeviceStateChange state)
        {
            Device = device;
            State = state;
        }

        public DeviceBase Device { get; private set; }

        public DeviceStateChange State { get; private set; }
    }
}
