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

        public void Init()
        {
        }
    }
}
