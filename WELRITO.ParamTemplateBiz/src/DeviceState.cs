/*
 * Lists the three device modes: Read, Program and Normal.
 */
namespace WELRITO.ParamTemplateBiz
{
    public enum DeviceState
    {
        Read,
        Program,
        Normal
    }
}
