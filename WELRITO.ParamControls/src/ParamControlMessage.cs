/*
 * Holds integer message identifiers numbered from 4096 (0x1000) to 4100 (0x1004) for table
 * parameter editing, batch row-adding count settings and closing template adding; no two share a
 * value.
 */
namespace WELRITO.ParamControls
{
    public class ParamControlMessage
    {
        public const int EditTableParamCompleted = 4096; //0x1000

        public const int InitTableParamRowsBatchAddingCountSettingViewModel = 4097; //0x1001

        public const int CancelTableParamRowsBatchAddingCountSettingViewModel = 4098; //0x1002

        public const int SaveTableParamRowsBatchAddingCountSettingViewModel = 4099; //0x1003

        /// <summary>
        /// 关闭添加模板命令
        /// </summary>
        public const int CloseTemplateAdd = 4100; //0x1004
    }
}
