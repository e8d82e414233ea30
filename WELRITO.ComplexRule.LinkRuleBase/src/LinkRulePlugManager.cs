using System.Collections.Generic;
using System.ComponentModel.Composition;
using WELRITO.PlugFrame;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// A link rule plug: an assembly of rules (ComlpexRuleBase subclasses) with its entry class.
    /// Init prepares the plug for an RCDB version (null at start-up).
    /// </summary>
    public interface ILinkRulePlug
    {
        string Name { get; }

        int Index { get; }

        string Version { get; }

        void Init(string version = null);
    }

    /// <summary>
    /// The loaded link rule plugs: those exported (MEF) from the plug folder, found the way
    /// 025's LinkPlugManager finds the link plugs. 059 PlugHelper swaps in the product plug of an
    /// RCDB version; ComplexLinkService takes its rules from the plugs listed here.
    /// </summary>
    public class LinkRulePlugManager
    {
        private static readonly object _lockObj = new object();
        private static LinkRulePlugManager _instance;

        public static LinkRulePlugManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        if (_instance == null)
                        {
                            _instance = new LinkRulePlugManager();
                        }
                    }
                }
                return _instance;
            }
        }

        private LinkRulePlugManager()
        {
            PlugCollector._Instance.LoadPlugs(this);
        }

        [ImportMany(AllowRecomposition = true)]
        private List<ILinkRulePlug> _rulePlugs = new List<ILinkRulePlug>();

        public List<ILinkRulePlug> RulePlugs
        {
            get { return _rulePlugs; }
        }
    }
}
