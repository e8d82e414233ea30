/*
 * Keeps two transmit-power parameters ordered: the Index 1 parameter (high) only offers entries at
 * or above the current value of the Index 2 parameter (low), and low only offers entries at or
 * below high's. A call with null args snapshots the full list into the DefaultRange field, and
 * every later call reuses it, so that initial call must happen first. CompareTxPower decides the
 * ordering.
 */
namespace WELRITO.ComplexRule
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Config;
    using CommonBase.BaseDefine;
    using Data;
    using Data.BusinessData;

    class HighAndLowTxPowerRule : ComlpexRuleBase
    {
        private Dictionary<string, string> DefaultRange = new Dictionary<string, string>();

        public override int GetLinkType()
        {
            return 2508;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.G2HandR125;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            var initiativeArg1 = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 1).ParamId);
            var initiativeArg2 = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 2).ParamId);
            if (initiativeArg1 == null || initiativeArg2 == null)
            {
                return null;
            }

            if (args == null)
            {
                // ToDictionary builds a new dictionary, so narrowing the two ranges below never
                // shrinks the snapshot.
                DefaultRange = initiativeArg1.CollectionRange.Values.ToDictionary(x => x.Key, x => x.Value);
            }

            var Args = args as ValueChangedArgs;
            // Non-null args of any other type end the rule with null.
            if (args != null && Args == null)
            {
                return null;
            }

            var resultParamBases = new List<ParamBase>();
            // Both current values must be keys of DefaultRange. Ordering compares the leading
            // number of the display text, falling back to string comparison otherwise.
            var highTxPowerValue = DefaultRange[initiativeArg1.Value];
            // Example: with entries "1 W", "5 W", "25 W" and high at "5 W", low is offered "1 W"
            // and "5 W".
            var rangeL = DefaultRange.Where(x => CompareTxPower(x.Value, highTxPowerValue) <= 0).ToDictionary(x => x.Key, x => x.Value);
            initiativeArg2.SetRange(rangeL, true);
            resultParamBases.Add(initiativeArg2);

            var lowTxPowerValue = DefaultRange[initiativeArg2.Value];
            var rangeH = DefaultRange.Where(x => CompareTxPower(x.Value, lowTxPowerValue) >= 0).ToDictionary(x => x.Key, x => x.Value);
            initiativeArg1.SetRange(rangeH, true);
            resultParamBases.Add(initiativeArg1);

            return resultParamBases;
        }

        private static int CompareTxPower(string a, string b)
        {
            // Compares the optional sign and decimal number at the start of each text, so "5 W"
            // sorts before "25 W", unlike in a plain string comparison.
            var ma = Regex.Match(a ?? string.Empty, @"^\s*[-+]?\d+(\.\d+)?");
            var mb = Regex.Match(b ?? string.Empty, @"^\s*[-+]?\d+(\.\d+)?");
            if (ma.Success && mb.Success)
            {
                var na = decimal.Parse(ma.Value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
                var nb = decimal.Parse(mb.Value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
                var c = na.CompareTo(nb);
                if (c != 0)
                {
                    return c;
                }
            }

            // Texts without a leading number, or with equal numbers such as "1.5" and "1.50", fall
            // back to a culture-sensitive string comparison.
            return string.Compare(a, b);
        }
    }
}
