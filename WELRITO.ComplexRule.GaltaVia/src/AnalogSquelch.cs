/*
 * Rebuilds the allowed integer choices of passive squelch level parameters from initiative values,
 * for link type 2003 on G2Common products. In mode 0 a single initiative value is the split point
 * between a lower passive parameter (index 0), bounded below by its own Min, and an upper one
 * (index 1), bounded above by its own Max. In mode 1 two initiative values give a lower and an
 * upper bound that every passed passive parameter receives. Each choice uses the decimal number as
 * both key and label, is written in place through SetRange, and the passed passive collection is
 * returned.
 */
namespace WELRITO.ComplexRule
{
    using System.Collections.Generic;
    using System.Linq;
    using Config;
    using CommonBase.BaseDefine;
    using Data.BusinessData;

    /// <summary>
    /// Bounds squelch level choices by other level values, giving inclusive integer ranges.
    /// </summary>
    internal class AnalogSquelch : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 2003;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.G2Common;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Only the collections and the relation are checked; args is not examined, so the rule
            // runs whatever event triggered it.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            // Mode 0: one initiative value splits the span. With Min 0, Max 9 and value 4, index 0
            // gets 0–4 and index 1 gets 4–9; the value belongs to both.
            if (relation.Mode == 0)
            {
                // Only the first configured initiative entry is used; its parameter is looked up
                // by Id among the passed values, and if there is no match the rule ends with null.
                ParamBase initiativeParamBase = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault().ParamId);
                if (initiativeParamBase == null)
                {
                    return null;
                }

                foreach (var passivityParam in relation.PassivityParamCollection)
                {
                    // Passive entries with any index other than 0 or 1 are ignored in this mode.
                    if (passivityParam.Index == 0)
                    {
                        ParamBase passivityParamBase = passivityParamBases.FirstOrDefault(u => u.Id == passivityParam.ParamId);
                        if (passivityParamBase == null)
                        {
                            // A configured passive parameter missing from the passed values is
                            // skipped, and the other entries are still processed.
                            continue;
                        }

                        var passivityRange = new Dictionary<string, string>();
                        // If the initiative value is below Min, the range is empty.
                        for (int i = System.Convert.ToInt32(passivityParamBase.Min); i <= System.Convert.ToInt32(initiativeParamBase.Value); i++)
                        {
                            passivityRange.Add(i.ToString(), i.ToString());
                        }

                        passivityParamBase.SetRange(passivityRange, true);
                    }
                    else if (1 == passivityParam.Index)
                    {
                        ParamBase passivityParamBase = passivityParamBases.FirstOrDefault(u => u.Id == passivityParam.ParamId);
                        if (passivityParamBase == null)
                        {
                            continue;
                        }

                        var passivityRange = new Dictionary<string, string>();
                        // Upper side example: with value 7 and Max 9 the choices are 7, 8 and 9; a
                        // value above Max gives an empty range. Convert.ToInt32 throws
                        // FormatException if a value is not numeric text.
                        for (int i = System.Convert.ToInt32(initiativeParamBase.Value); i <= System.Convert.ToInt32(passivityParamBase.Max); i++)
                        {
                            passivityRange.Add(i.ToString(), i.ToString());
                        }

                        passivityParamBase.SetRange(passivityRange, true);
                    }
                }
            }
            else if (1 == relation.Mode)
            {
                // Index 0 gives the lower bound and index 1 the upper bound. For example, 2 and 5
                // give the choices 2, 3, 4 and 5.
                ParamBase paramBaseMin = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                ParamBase paramBaseMax = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);
                if (paramBaseMin == null || paramBaseMax == null)
                {
                    return null;
                }

                // Every passed passive parameter is set, whether or not it is listed in the
                // relation, and each one gets its own dictionary with the same contents.
                foreach (var passivityParamBase in passivityParamBases)
                {
                    var passivityRange = new Dictionary<string, string>();
                    for (int i = System.Convert.ToInt32(paramBaseMin.Value); i <= System.Convert.ToInt32(paramBaseMax.Value); i++)
                    {
                        passivityRange.Add(i.ToString(), i.ToString());
                    }

                    passivityParamBase.SetRange(passivityRange, true);
                }
            }

            // Modes other than 0 and 1 return the passive parameters unchanged.
            return passivityParamBases;
        }
    }
}
