using WELRITO.Config.Relate;
using System.Xml.Serialization;

namespace WELRITO.Config
{
    public enum ModelType
    {
        /// <summary>
        /// QEU and LORBENO take 1 and 2 implicitly, matching their comments.
        /// </summary>
        IXSANIX = 0x0000,
        QEU,    // (0x0001),
        LORBENO,  // (0x0002)
    }
}
