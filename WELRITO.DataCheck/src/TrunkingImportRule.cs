/*
 * Applies a checked trunking import to a template once the check result is valid and the user
 * confirms. The rule-type parameter is taken from the rule's apply param with Index 0, and its
 * current value is analyzed first. If the check found a changed rule type, the learned value is
 * pushed through the link service and analyzed again before any data is copied. Params, tables and
 * 2D tables are then updated in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.ComplexRule;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Data.DialService;

namespace WELRITO.DataCheck
{
    /// <summary>
    /// 中继-校验协议数据并映射到相关数据集合
    /// [计算规则：根据模板数据 -> 映射的数据集合]
    /// </summary>
    public class TrunkingImportRule : CheckRuleBase
    {
        /// <summary>
        /// Identifies this rule by a fixed number.
        /// </summary>
        public override int Rule
        {
            get { return 5002; }
        }
        /// <summary>
        /// 执行应用导入数据校验
        /// </summary>
        /// <param name="template">业务数据模板</param>
        /// <param name="rule">导入规则</param>
        /// <param name="result">导入数据检查结果</param>
        public override void ApplyImportDataRule(TemplateBase template, ApplyImportRule rule, CheckResult result)
        {
            if (template == null || rule == null || result == null)
            {
                return;
            }
            // An invalid result stops the import with a plain message and no confirmation dialog.
            if (!CanImport(result))
            {
                MessageEventArgs message = new MessageEventArgs(LanguagePackage.FindKey("ImportDataFailed"), MessageTypeEnum.SimpleMessage);
                this.OnMessageHandler(message);
                return;
            }
            //判断是否确认需要导入参数
            if (!IsSureToImport(result))
            {
                return;
            }
            // The rule must contain an apply param with Index 0; FirstOrDefault returning null
            // there would throw on .ParamId.
            int ruleTypePbId = rule.ApplyParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            ParamBase oriRuleType = template.FindParamBase(new List<int>() { ruleTypePbId }).FirstOrDefault();
            if (oriRuleType == null)
            {
                return;
            }
            TrunkingDialExtend.AnalyzingDialRuleType(oriRuleType.Value);
            // When the rule type changed, link effects are applied with the learned value before
            // the data updates below.
            if (result.RuleTypeIsChanged)
            {
                // The learned value is searched for across the params of all result groups.
                ParamBase learnRuleTyle = result.GroupResult.SelectMany(x => x.Params).FirstOrDefault(x => x.Id == ruleTypePbId);
                if (learnRuleTyle == null)
                {
                    return;
                }
                ComplexLinkService.Instance.TryAppliedLink(template, new ValueChangedArgs(oriRuleType, learnRuleTyle.Value));
                TrunkingDialExtend.AnalyzingDialRuleType(learnRuleTyle.Value);
            }
            // The updates run only after the rule type has been settled, so they work on the
            // template as relinked.
            UpdateParams(result.GroupResult, template);
            UpdateTables(result.TableResult, template);
            UpdateTable2Ds(result.Table2DResult, template);
        }
        /// <summary>
        /// Shows one confirmation dialog, whose text depends on whether the rule type changed.
        /// Cancelling either dialog stops the import.
        /// </summary>
        private bool IsSureToImport(CheckResult result)
        {
            if (result.RuleTypeIsChanged)
            {
                MessageEventArgs message = new MessageEventArgs(LanguagePackage.FindKey("RuleTypeChanged"), MessageTypeEnum.DialogMessage);
                this.OnMessageHandler(message);
                if (message.IsCancel)
                {
                    return false;
                }
            }
            else
            {
                MessageEventArgs message = new MessageEventArgs(LanguagePackage.FindKey("ImportTable"), MessageTypeEnum.DialogMessage);
                this.OnMessageHandler(message);
                if (message.IsCancel)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 能否导入检查
        /// </summary>
        private bool CanImport(CheckResult result)
        {
            // A null result, an invalid rule type or any failed check blocks the import.
            if (result == null || !result.IsValidRuleType || !result.IsSuccess)
            {
                return false;
            }
            return true;
        }
    }
}
