namespace WELRITO.ParamTemplateBiz.Models
{
    /// <summary>
    /// 机器信息操作模型类
    /// </summary>
    internal class DeviceModel
    {
    }
}
