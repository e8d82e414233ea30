using CommonBase.BaseDefine;
using WELRITO.Data;
using DBService.DBData;
using WELRITO.Service;

namespace WELRITO.ParamControls
{
    /// <summary>
    /// 表格级模板编辑器Topic定义
    /// </summary>
    public enum TemplateEditorCtlTopic
    {
        /// <summary>
        /// 搜索
        /// </summary>
        Search, 
        
        /// <summary>
        /// 批量重置
        /// </summary>
        BatchResetParams,

        /// <summary>
        /// 单个参数重置
        /// </summary>
        ResetParam
    }
}
