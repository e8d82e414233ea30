/*
 * Default apply step for import rules. After null checks it stops with an ImportErrorData message
 * when the check result failed, and asks for confirmation through a dialog message. It then writes
 * tables, 2D tables and finally params into the template.
 */
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.InterActionData;

namespace WELRITO.DataCheck
{
    public class ImportRuleBase : CheckRuleBase
    {
        public override void ApplyImportDataRule(TemplateBase template, ApplyImportRule rule, CheckResult result)
        {
            if (template == null || rule == null || result == null)
            {
                return;
            }
            if (!CanImport(result))
            {
                MessageEventArgs importCancel = new MessageEventArgs(LanguagePackage.FindKey("ImportErrorData"), MessageTypeEnum.SimpleMessage);
                OnMessageHandler(importCancel);
                return;
            }

            if (!IsSureToImport(result))
            {
                return;
            }

            // Tables are written first, then 2D tables, then params.
            UpdateTables(result.TableResult, template);
            UpdateTable2Ds(result.Table2DResult, template);
            UpdateParams(result.GroupResult, template);
        }

        /// <summary>
        /// Overridable, and returns false only on cancel. It shows the RuleTypeChanged prompt when
        /// the rule type changed and the ImportTable prompt otherwise.
        /// </summary>
        protected virtual bool IsSureToImport(CheckResult result)
        {
            if (result.RuleTypeIsChanged)
            {
                MessageEventArgs importRuntType = new MessageEventArgs(LanguagePackage.FindKey("RuleTypeChanged"), MessageTypeEnum.DialogMessage);
                OnMessageHandler(importRuntType);
                if (importRuntType.IsCancel)
                {
                    return false;
                }
            }
            else
            {
                MessageEventArgs importTableArgs = new MessageEventArgs(LanguagePackage.FindKey("ImportTable"), MessageTypeEnum.DialogMessage);
                OnMessageHandler(importTableArgs);
                if (importTableArgs.IsCancel)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Overridable; false for a null result or when IsValidRuleType or IsSuccess is false.
        /// </summary>
        protected virtual bool CanImport(CheckResult result)
        {
            if (result == null ||
                !result.IsValidRuleType ||
                !result.IsSuccess)
            {
                return false;
            }

            return true;
        }
    }
}
