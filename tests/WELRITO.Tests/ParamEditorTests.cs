using System;
using CommonBase.BaseDefine;
using WELRITO.ComplexRule;
using WELRITO.Data.BusinessData;
using Xunit;

namespace WELRITO.Tests
{
    // The editor's value edit: its control writes the parameter's UiValue, the parameter hands the
    // change to ComplexLinkService, and the editor's applied-change handler (ParamEditorViewModel,
    // a WPF view model that does not load under Mono: here its first step, the same call) applies
    // the link rules of the change. The rule plug and template are ComplexRuleTests'.
    public class ParamEditorTests
    {
        [Fact]
        public void EditingAValueAppliesTheLinkRulesOfTheChange()
        {
            Assert.Equal("True False", ComplexRuleTests.RunInOwnDomain(EditCase));
        }

        private static void EditCase()
        {
            ComplexRuleTests.LoadRulePlug("<ComplexLink LinkType=\"9000\"><InitiativeParamCollection><InitiativeParam BlockId=\"100\" ParamId=\"1001\" Index=\"0\" /></InitiativeParamCollection></ComplexLink>",
                "<SimpleRules><ParamBaseTriggers><ParamBaseTrigger TriggerID=\"1\"><Conditions><Condition ParamId=\"1001\" Property=\"Value\" RuleType=\"0\" Value=\"1\" /></Conditions>" +
                "<ParamBaseSetters><ParamBaseSetter ParamId=\"1002\" Property=\"Enable\" SetterRuleType=\"0\" Value=\"false\" /></ParamBaseSetters></ParamBaseTrigger></ParamBaseTriggers></SimpleRules>");
            var template = ComplexRuleTests.NewTemplate();
            ComplexLinkService.Instance.ClearAppliedParamChangesHandler();
            ComplexLinkService.Instance.RegisterAppliedParamChangesHandler((sender, e) =>
                ComplexLinkService.Instance.TryAppliedLink(template, new ValueChangedArgs(e.CurrentParamBase, e.ChangedValue)));

            ParamBase trigger = template.GetParamBase(ComplexRuleTests.TriggerParamId), target = template.GetParamBase(ComplexRuleTests.TargetParamId);
            trigger.UiValue = "2";
            bool enabledAfterOtherValue = target.Enable;
            trigger.UiValue = "1";
            AppDomain.CurrentDomain.SetData("result", enabledAfterOtherValue + " " + target.Enable);
        }
    }
}
