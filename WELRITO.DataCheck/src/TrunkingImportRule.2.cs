/*
 * Writes a checked result into the template for rule 5002. ApplyImportDataRule shows a failure
 * message when the result is not a valid, successful check, and otherwise asks for confirmation
 * with wording that depends on whether the rule type changed. After confirmation it analyzes the
 * dial rule type from the template's current value. If the rule type changed, it applies linked
 * changes for the imported value and analyzes that value again. Finally it writes the params,
 * tables and 2D tables to the template.
 */
using System.Linq;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.ComplexRule;
using DotNet.Language;

namespace WELRITO.DataCheck
{
    public class TrunkingImportRule : CheckRuleBase
    {
        public override int Rule
        {
            get
            {
                return 5002;
            }
        }

        public override void ApplyImportDataRule(TemplateBase template, ApplyImportRule rule, CheckResult result)
        {
            if (template == null || rule == null || result == null)
            {
                return;
            }

            if (!CanImport(result))
            {
                var faildEventArgs = new MessageEventArgs(LanguagePackage.FindKey("ImportDataFailed"), MessageTypeEnum.SimpleMessage);
                OnMessageHandler(faildEventArgs);
                return;
            }

            if (!IsSureToImport(result))
            {
                return;
            }

            // Apply param index 0 names the rule type param.
            var ruleTypePbId = rule.ApplyParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            var ruleTypePb = template.FindParamBase(new[] { ruleTypePbId }).FirstOrDefault();
            if (ruleTypePb == null)
            {
                return;
            }

            TrunkingDialExtend.AnalyzingDialRuleType(ruleTypePb.Value);

            if (result.RuleTypeIsChanged)
            {
                var paramData = result.GroupResult.SelectMany(x => x.Params);
                var ruleTypeParam = paramData.FirstOrDefault(x => x.Id == ruleTypePbId);
                if (ruleTypeParam == null)
                {
                    return;
                }

                // Applies the links for a change from the template's rule type param to the
                // imported value, so dependent params follow before the import.
                ComplexLinkService.Instance.TryAppliedLink(template, new CommonBase.BaseDefine.ValueChangedArgs(ruleTypePb, ruleTypeParam.Value));
                TrunkingDialExtend.AnalyzingDialRuleType(ruleTypeParam.Value);
            }

            //update to View
            this.UpdateParams(result.GroupResult, template);
            // Tables and 2D tables are written after the params.
            this.UpdateTables(result.TableResult, template);
            this.UpdateTable2Ds(result.Table2DResult, template);
        }

        /// <summary>
        /// IsCancel is read right after the handler returns, so the user's answer must be set
        /// during that call.
        /// </summary>
        private bool IsSureToImport(CheckResult result)
        {
            if (result.RuleTypeIsChanged)
            {
                var ruleTypeChanged = new MessageEventArgs(LanguagePackage.FindKey("RuleTypeChanged"), MessageTypeEnum.DialogMessage);
                OnMessageHandler(ruleTypeChanged);
                if (ruleTypeChanged.IsCancel)
                {
                    return false;
                }
            }
            else
            {
                var importTable = new MessageEventArgs(LanguagePackage.FindKey("ImportTable"), MessageTypeEnum.DialogMessage);
                OnMessageHandler(importTable);
                if (importTable.IsCancel)
                {
                    return false;
                }
            }

            return true;
        }

        private bool CanImport(CheckResult result)
        {
            // A null result, an invalid rule type or a failed check each block the import.
            if (result == null || !result.IsValidRuleType || !result.IsSuccess)
            {
                return false;
            }

            return true;
        }
    }
}
