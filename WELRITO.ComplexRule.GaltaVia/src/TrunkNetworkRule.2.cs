/*
 * Rebuilds the selectable ranges of two trunk-link passive parameters (link type 3001) from two
 * initiative values, a selector at index 0 and a slot value at index 1. The index-0 passive
 * parameter gets 2^(N − slot) choices and the index-1 passive parameter gets 2^slot choices, where
 * N depends on the selector, so the two counts multiply to 2^N. After each range is set, a current
 * value outside it is reset to the first UI value. The passive collection is returned after being
 * changed in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    internal class TrunkNetworkRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.TrunkLink;
        }

        public override int GetLinkType()
        {
            return 3001;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }
            // Both initiative parameters are found through the relation's index map, not by their
            // position in the passed collection.
            ParamBase initiativeSelectParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);
            ParamBase initiativeTrunkSlotParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);
            foreach (var item in relation.PassivityParamCollection)
            {
                if (item.Index == 0)
                {
                    Dictionary<string, string> uiValues = new Dictionary<string, string>();
                    if ("0" == initiativeSelectParam.Value)
                    {
                        // Selector "0" gives N = 3, "1" gives 5, "2" gives 8 and "3" gives 10, and
                        // any other selector adds no entries. For example, selector "2" with slot
                        // "3" gives 2^5 = 32 entries. A slot above N makes Math.Pow return a
                        // fraction below 1, so the loop never runs and the range is empty.
                        for (int i = 0; i < Math.Pow(2, (3 - Convert.ToInt32(initiativeTrunkSlotParam.Value))); i++)
                        {
                            // Keys are zero-based and shown one-based. Key "0" displays "1", up to
                            // key "31" displaying "32" in the example above.
                            uiValues.Add(i.ToString(), (i + 1).ToString());
                        }

                    }
                    else if ("1" == initiativeSelectParam.Value)
                    {
                        for (int i = 0; i < Math.Pow(2, (5 - Convert.ToInt32(initiativeTrunkSlotParam.Value))); i++)
                        {
                            uiValues.Add(i.ToString(), (i + 1).ToString());
                        }
                    }
                    else if ("2" == initiativeSelectParam.Value)
                    {
                        for (int i = 0; i < Math.Pow(2, (8 - Convert.ToInt32(initiativeTrunkSlotParam.Value))); i++)
                        {
                            uiValues.Add(i.ToString(), (i + 1).ToString());
                        }
                    }
                    else if ("3" == initiativeSelectParam.Value)
                    {
                        for (int i = 0; i < Math.Pow(2, (10 - Convert.ToInt32(initiativeTrunkSlotParam.Value))); i++)
                        {
                            uiValues.Add(i.ToString(), (i + 1).ToString());
                        }
                    }

                    var passivity = passivityParamBases.FirstOrDefault(u => u.Id == item.ParamId);
                    passivity.SetRange(uiValues, true);
                    // SetRange runs first so the check is made against the new choices. A value
                    // that no longer fits falls back to the first UI value.
                    if (!passivity.IsRamValueInRange(passivity.Value))
                    {
                        passivity.UiValue = passivity.UIValues.FirstOrDefault();
                    }
                }
                else if (1 == item.Index)
                {
                    Dictionary<string, string> uiValues = new Dictionary<string, string>();
                    // The index-1 range has 2^slot entries. Slot "3" gives 8 entries (keys "0" to
                    // "7", shown as "1" to "8"), and 8 times the 32 above is 256 = 2^8.
                    for (int i = 0; i < Math.Pow(2, Convert.ToInt32(initiativeTrunkSlotParam.Value)); i++)
                    {
                        uiValues.Add(i.ToString(), (i + 1).ToString());
                    }
                    var passivity = passivityParamBases.FirstOrDefault(u => u.Id == item.ParamId);
                    passivity.SetRange(uiValues, true);
                    if (!passivity.IsRamValueInRange(passivity.Value))
                    {
                        passivity.UiValue = passivity.UIValues.FirstOrDefault();
                    }
                }

            }

            return passivityParamBases;
        }
    }
}
