using System.Collections.Generic;
using CommonBase.LinkBase;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;

namespace CommonBase.CommonLinkServer
{
    /// <summary>
    /// Condition checked against a template. Args are optional, and GetInitConditionResult calls
    /// CheckCondition with the template alone. BlockId and ParamId name the checked field as in
    /// setters.
    /// </summary>
    public interface IConditon
    {
        /// <summary>
        /// 验证条件
        /// </summary>
        /// <param name="template"></param>
        /// <param name="args"></param>
        /// <returns>返回是否成功</returns>
        bool CheckCondition(TemplateBase template, BaseSourceArgs args = null);

        /// <summary>
        /// 获取触发配置信息
        /// </summary>
        /// <returns></returns>
        IList<TriggerBase> GetTriggerData();

        /// <summary>
        /// 参数ID
        /// </summary>
        int ParamId { get; set; }

        /// <summary>
        /// 表格模板ID
        /// </summary>
        int BlockId { get; set; }

        /// <summary>
        /// 显示名
        /// </summary>
        string TagName { get; }


        /// <summary>
        /// 影响项 LinkId 
        /// </summary>
        int? LinkIndex { get; set; }

        /// <summary>
        /// 唯一编码
        /// </summary>
        /// <returns></returns>
        string UniqueCode();
    }
}
