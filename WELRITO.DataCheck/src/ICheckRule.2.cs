using System;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.InterActionData;

namespace WELRITO.DataCheck
{
    /// <summary>
    /// 数据校验规则。
    /// </summary>
    public interface ICheckRule
    {
        /// <summary>
        /// 执行的规则
        /// </summary>
        int Rule { get; set; }

        /// <summary>
        /// Block Id
        /// </summary>
        int BlockId { get; set; }

        /// <summary>
        /// 是否需要执行该规则
        /// </summary>
        bool IsNeedAppliedRule { get; set; }

        /// <summary>
        /// Applies the check rule.
        /// </summary>
        /// <param name="template">Template Instance.</param>
        /// <param name="data">The data which content will be applied.</param>
        /// <param name="rule">rule.</param>
        /// <param name="result">check result.</param>
        void ApplyCheckRule(TemplateBase template, FileContentData data, DataCheckRule rule, CheckResult result);

        /// <summary>
        /// Applies the import rule.
        /// </summary>
        /// <param name="template">Template Instance.</param>
        /// <param name="rule">apply rule.</param>
        /// <param name="result">check result.</param>
        void ApplyImportDataRule(TemplateBase template, ApplyImportRule rule, CheckResult result);

        /// <summary>
        /// 应用规则去校验数据。
        /// </summary>
        /// <returns>true 校验OK,false,校验NG</returns>
        /// <param name="data">需要被校验的数据。</param>
        /// <param name="template">Template Instance.</param>
        bool ApplyRule(TemplateBase template, CheckResult data , DataCheckRule rule);

        /// <summary>
        /// Gets or sets the message handler.
        /// </summary>
        /// <value>The message handler.</value>
        Action<MessageEventArgs> MessageHandler { get; set; }
    }
}
