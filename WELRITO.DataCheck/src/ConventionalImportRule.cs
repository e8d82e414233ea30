/*
 * Applies a checked import result to a template. It refuses with a simple message when the check
 * failed, and asks the user to confirm through a dialog message. When the rule type changed, it
 * first runs the template's links with the imported rule-type value. It then writes params, tables
 * and 2D tables into the template.
 */
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.ComplexRule;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.InterActionData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.DataCheck
{
    public class ConventionalImportRule : CheckRuleBase
    {
        /// <summary>
        /// Fixed rule number 5001 reported by this rule.
        /// </summary>
        public override int Rule
        {
            get { return 5001; }
        }

        /// <summary>
        /// Null input returns silently, a failed check shows the ImportDataFailed message, and a
        /// cancelled confirmation stops before anything is written.
        /// </summary>
        public override void ApplyImportDataRule(TemplateBase template, ApplyImportRule rule, CheckResult result)
        {
            if (template == null || rule == null || result == null)
            {
                return;
            }

            if (!CanImport(result))
            {
                MessageEventArgs CanNotImport = new MessageEventArgs(LanguagePackage.FindKey("ImportDataFailed"), MessageTypeEnum.SimpleMessage);
                OnMessageHandler(CanNotImport);
                return;
            }

            if (!IsSureToImport(result))
            {
                return;
            }

            // The rule-type param id comes from the apply param with Index 0. The same id is
            // looked up in the template and, when the type changed, among the imported group
            // params.
            int ruleTypePbId = rule.ApplyParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            ParamBase ruleTypeOfTemplate = template.FindParamBase(new List<int>() { ruleTypePbId }).FirstOrDefault();
            if (ruleTypeOfTemplate == null)
            {
                return;
            }

            ConventionalDialExtend.AnalyzingDialRuleType(ruleTypeOfTemplate.Value);
            if (result.RuleTypeIsChanged)
            {
                // Flattens the params of every imported group, so the rule-type param is found
                // whichever group carried it.
                var groupParamsOfImported = result.GroupResult.SelectMany(x => x.Params).ToList();
                ParamBase ruleTypeOfImport = groupParamsOfImported.FirstOrDefault(x => x.Id == ruleTypePbId);
                if (ruleTypeOfImport == null)
                {
                    return;
                }
                
                //先呼叫一次ruleTypeOfTemplate的DataChange让关联生效，要不然template一侧的Pb设定dialType后会导致模板中原本关联的pb变了样
                ComplexLinkService.Instance.TryAppliedLink(template, new ValueChangedArgs(ruleTypeOfTemplate, ruleTypeOfImport.Value));
                ConventionalDialExtend.AnalyzingDialRuleType(ruleTypeOfImport.Value);
            }

            // Params are written first, then tables, then 2D tables; ImportRuleBase writes them in
            // a different order.
            UpdateParams(result.GroupResult, template);
            UpdateTables(result.TableResult, template);
            UpdateTable2Ds(result.Table2DResult, template);
        }

        /// <summary>
        /// Returns false only when the user cancels. The prompt is RuleTypeChanged when the rule
        /// type changed and ImportTable otherwise.
        /// </summary>
        private bool IsSureToImport(CheckResult result)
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
        /// True only when the result exists and both IsValidRuleType and IsSuccess are set.
        /// </summary>
        private bool CanImport(CheckResult result)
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
