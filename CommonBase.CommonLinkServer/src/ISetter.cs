using CommonBase.BaseDefine;
using CommonBase.LinkBase;
using WELRITO.Data.BusinessData;
using System.Collections.Generic;

namespace CommonBase.CommonLinkServer
{
    /// <summary>
    /// Setter 配置
    /// </summary>
    public interface ISetter
    {
        /// <summary>
        /// 参数ID（单一数据）
        /// </summary>
        int ParamId{ get; set; }

        /// <summary>
        /// 表格模板ID（表格数据）
        /// </summary>
         int BlockId{ get; set; }

        /// <summary>
        /// 影响项 LinkId 
        /// </summary>
        int? LinkIndex { get; set; }

        /// <summary>
        /// 关联 LinkItem 
        /// </summary>
        CommonLinkItem LinkItem { get; set; }

        /// <summary>
        /// 应用 Setter
        /// </summary>
        /// <param name="template"></param>
        /// <param name="args"></param>
        void ApplySetter(TemplateBase template,BaseSourceArgs args);

        /// <summary>
        /// 获取初始化影响信息
        /// </summary>
        /// <returns></returns>
        IList<AffectBase> GetInitAffectData();

        /// <summary>
        /// 检查如果是行参数是否变化
        /// </summary>
        void CheckArgsNeedToRetrigger(ref BaseSourceArgs args);

        /// <summary>
        /// 唯一编码
        /// </summary>
        /// <returns></returns>
        string UniqueCode();
    }
}
