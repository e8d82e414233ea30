/*
 * Registers a link-rule plug-in through a MEF export as ILinkRulePlug, with a fixed name, index 0
 * and a fixed version string. Its Init points the shared EventHelper.UpdateRowValue hook at the
 * UpdateRowValueHelper singleton's handler.
 */
using System;
using System.ComponentModel.Composition;

using WELRITO.ComplexRule.Helpers.SimpleRule;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 联合规则基础插件
    /// Exported (MEF) so that LinkRulePlugManager finds it in the plug folder.
    /// </summary>
    [Export(typeof(ILinkRulePlug))]
    public class LinkRuleBasePlug : ILinkRulePlug
    {
        public string Name
        {
            get { return "LinkRuleBasePlug"; }
        }

        public int Index
        {
            get { return 0; }
        }

        public string Version
        {
            get { return "V1.0.00.000.0001"; }
        }

        public void Init(string version = null)
        {
            // Until Init runs, the hook keeps whatever value it had before. The version argument
            // is not read.
            EventHelper.UpdateRowValue = UpdateRowValueHelper.Instance.UpdateRowValue;
        }
    }
}
