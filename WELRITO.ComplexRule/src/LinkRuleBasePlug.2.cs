/*
 * A MEF-exported link-rule plug-in named LinkRuleBasePlug with index 0. Its Init points the shared
 * EventHelper.UpdateRowValue hook at the UpdateRowValueHelper singleton's UpdateRowValue method.
 */
namespace WELRITO.ComplexRule
{
    using WELRITO.ComplexRule.Helpers.SimpleRule;
    using System.ComponentModel.Composition;

    [Export(typeof(ILinkRulePlug))]
    public class LinkRuleBasePlug : ILinkRulePlug
    {
        public string Name
        {
            get
            {
                return "LinkRuleBasePlug";
            }
        }

        public int Index
        {
            get
            {
                return 0;
            }
        }

        public void Init()
        {
            EventHelper.UpdateRowValue = UpdateRowValueHelper.Instance.UpdateRowValue;
        }
    }
}
