namespace WELRITO.Service.DeviceService
{
    using System.Management;

    /// <summary>
    /// Added is zero, so a value that was never set reads as Added.
    /// </summary>
    public enum DeviceStateChange
    {
        Added = 0,
        Removing = 1,
        Removed = 2
    }

    /// <summary>
    /// DriverStateChanged event delegate
    /// </summary>
    /// <param name="e">event args</param>
    public delegate void DriverStateChangedEventHandler(DriverStateChangedEventArgs e);
}
