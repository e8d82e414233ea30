/*
 * Declares an empty internal model with no state and only a parameterless constructor.
 */
using GalaSoft.MvvmLight;

namespace WELRITO.ParamTemplateBiz.Models
{
    internal class DeviceModel
    {
        public DeviceModel()
        {
        }
    }
}
