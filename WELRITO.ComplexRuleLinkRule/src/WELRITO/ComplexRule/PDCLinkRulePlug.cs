using System.ComponentModel.Composition;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// PDC关联规则插件
    /// </summary>
    [Export(typeof(ILinkRulePlug))]
    public class PDCLinkRulePlug : ILinkRulePlug
    {
        public string Name
        {
            // Returns a fixed name with index 0, and Init does nothing. The MEF Export is what
            // lets the host find this plugin.
            get { return "PDCLinkRulePlug"; }
        }

        public int Index
        {
            get { return 0; }
        }

        /// <summary>
        /// Not bound to an RCDB version: the plug stands in the plug folder, not in CPSPlugins/&lt;version&gt;.
        /// </summary>
        public string Version
        {
            get { return null; }
        }

        public void Init(string version = null)
        {
        }
    }
}
