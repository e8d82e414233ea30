/*
 * Contract for a rule class that DataCheckService finds by reflection: Rule ties it to configured
 * rules, IsNeedAppliedRule decides registration, and MessageHandler is set only during import
 * application.
 */
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.InterActionData;
using System;
namespace WELRITO.DataCheck
{
    public interface ICheckRule
    {
        int Rule { get; set; }
        int BlockId { get; set; }

        bool IsNeedAppliedRule { get; set; }

        void ApplyCheckRule(TemplateBase template, FileContentData data, DataCheckRule rule, CheckResult result);

        void ApplyImportDataRule(TemplateBase template, ApplyImportRule rule, CheckResult result);
        bool ApplyRule(TemplateBase template, CheckResult data, DataCheckRule rule);

        Action<MessageEventArgs> MessageHandler{get;set;}
    }
}
