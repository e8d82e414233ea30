using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.ComplexRule;
using WELRITO.Data.BusinessData;
using Xunit;

namespace WELRITO.Tests
{
    // The editor's value edit: its control writes the parameter's UiValue, the parameter hands the
    // change to ComplexLinkService, and the editor's applied-change handler applies the link rules
    // of the change. ParamEditorViewModel does not load under Mono (its fields _view, AllGroupCtl
    // and AllCopyCtl hold WPF controls), so the handler here is its non-WPF step, the same call
    // (the UI refresh that follows takes a WPF panel). The rule plug and template are ComplexRuleTests'.
    public class ParamEditorTests
    {
        // A value the trigger's condition does not meet leaves the linked parameter; the value that
        // meets it sets it; the same value entered again is no change, so no rule runs.
        [Fact]
        public void EditingAValueSetsTheLinkedParameterThroughTheLinkRules()
        {
            Assert.Equal("0 5 7", ComplexRuleTests.RunInOwnDomain(EditCase));
        }

        private static void EditCase()
        {
            ComplexRuleTests.LoadRulePlug("<ComplexLink LinkType=\"9000\"><InitiativeParamCollection><InitiativeParam BlockId=\"100\" ParamId=\"1001\" Index=\"0\" /></InitiativeParamCollection></ComplexLink>",
                "<SimpleRules><ParamBaseTriggers><ParamBaseTrigger TriggerID=\"1\"><Conditions><Condition ParamId=\"1001\" Property=\"Value\" RuleType=\"0\" Value=\"1\" /></Conditions>" +
                "<ParamBaseSetters><ParamBaseSetter ParamId=\"1002\" Property=\"UiValue\" SetterRuleType=\"0\" Value=\"5\" /></ParamBaseSetters></ParamBaseTrigger></ParamBaseTriggers></SimpleRules>");
            var template = ComplexRuleTests.NewTemplate();
            ComplexLinkService.Instance.ClearAppliedParamChangesHandler();
            ComplexLinkService.Instance.RegisterAppliedParamChangesHandler((sender, e) =>
                ComplexLinkService.Instance.TryAppliedLink(template, new ValueChangedArgs(e.CurrentParamBase, e.ChangedValue)));

            ParamBase trigger = template.GetParamBase(ComplexRuleTests.TriggerParamId), target = template.GetParamBase(ComplexRuleTests.TargetParamId);
            trigger.UiValue = "2";
            string afterOtherValue = target.Value;
            trigger.UiValue = "1";
            string afterMetValue = target.Value;
            target.UiValue = "7";
            trigger.UiValue = "1";
            AppDomain.CurrentDomain.SetData("result", afterOtherValue + " " + afterMetValue + " " + target.Value);
        }

        // EditTableParamCtl.OnDeleteRow's non-WPF step: the selected rows' indexes and their rows,
        // still in the table, go to ComplexLinkService as a BatchDeleteRowArgs (with the link
        // managers of LinkTests joined); the service removes those rows, highest index first, in
        // whatever order the indexes come (ascending here, as FastProgramViewModel's SortedSet).
        [Fact]
        public void DeletingTwoRowsThroughComplexLinkServiceRemovesThem()
        {
            LinkTests.RunIsolated(DeleteCase);
        }

        private static void DeleteCase()
        {
            TemplateBase template = LinkTests.LinkedTemplate("5", "6", "7", "8");
            TableParam table = template.ParamStores[1].ProductFiles[0].Tables.Single();
            var delIndexs = new List<int> { 1, 2 };

            ComplexLinkService.Instance.TryAppliedLink(template, new BatchDeleteRowArgs(delIndexs, delIndexs.Select(table.GetRow).ToList(), table));

            Assert.Equal(new[] { "5", "8" }, table.RowParams.Select(x => x.GetParamByParamId(1003).Value));
        }

        // The range text of DBService's own example (ParamRangeDetail), a stored span narrower
        // than the shown one, gives the shown step for an integer type as for decimal.
        [Fact]
        public void ANarrowStoredSpanScalesTheShownStepUp()
        {
            var range = WELRITO.ParamControls.ParamRangeHelper.GetControlRanges<int>(new[] { "RAM:[0,10],UI:[0,100],Step:1" }).Single();

            Assert.Equal(10, range.Step);
        }
    }
}
