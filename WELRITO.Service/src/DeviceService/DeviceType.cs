namespace WELRITO.Service.DeviceService
{
    using System;

    /// <summary>
    /// Device Type
    /// </summary>
    public enum DeviceType
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Unnumbered members count on from Unknown: this is 1, G2LorbenoDevice 2, G2APDevice 3.
        /// </summary>
        G2IXSANIXDevice,

        /// <summary>
        /// LORBENO
        /// </summary>
        G2LorbenoDevice,

        G2APDevice
    }
}
