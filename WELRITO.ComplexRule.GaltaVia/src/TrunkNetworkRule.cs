/*
 * A fixed number of bits is split between two linked passive ranges for rule type 3001. The first
 * initiative parameter (Index 0) picks a total width of 3, 5, 8 or 10 bits for values "0" to "3".
 * The second (Index 1) gives how many of those bits go to the passive parameter at Index 1, and
 * the passive parameter at Index 0 gets the rest. Each passive range is rebuilt as keys "0".."n-1"
 * shown as "1".."n", and a current value outside the new range is reset to its first UI entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using CommonBase.BaseDefine;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;
using DotNet.Language;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    class TrunkNetworkRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Frame;
        }
        public override int GetLinkType()
        {
            return 3001;
        }
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args,TemplateBase template=null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            var firstParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            var secondParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);
            foreach (var passivityParam in relation.PassivityParamCollection)
            {
                if (passivityParam.Index == 0)
                {
                    Dictionary<string, string> dicValue = new Dictionary<string, string>();
                    if ("0" == firstParam.Value)
                    {
                        // Example: firstParam "1" with secondParam "2" gives 2^(5-2) = 8 entries
                        // here and 2^2 = 4 at Index 1, which together cover 32 = 2^5 combinations.
                        // If secondParam exceeds the width, Math.Pow yields a fraction such as
                        // 0.5. The loop then still runs once and leaves a single entry.
                        for (int i = 0; i < Math.Pow(2, 3 - Convert.ToInt32(secondParam.Value)); i++)
                        {
                            dicValue.Add(i.ToString(), (i + 1).ToString());
                        }
                    }
                    else if ("1" == firstParam.Value)
                    {
                        for (int i = 0; i < Math.Pow(2, 5 - Convert.ToInt32(secondParam.Value)); i++)
                        {
                            dicValue.Add(i.ToString(), (i + 1).ToString());
                        }
                    }
                    else if ("2" == firstParam.Value)
                    {
                        for (int i = 0; i < Math.Pow(2, 8 - Convert.ToInt32(secondParam.Value)); i++)
                        {
                            dicValue.Add(i.ToString(), (i + 1).ToString());
                        }
                    }
                    else if ("3" == firstParam.Value)
                    {
                        for (int i = 0; i < Math.Pow(2, 10 - Convert.ToInt32(secondParam.Value)); i++)
                        {
                            dicValue.Add(i.ToString(), (i + 1).ToString());
                        }
                    }
                    // A firstParam value other than "0" to "3" matches no branch, so the range is
                    // set from an empty dictionary.
                    var param = passivityParamBases.FirstOrDefault(u => u.Id == passivityParam.ParamId);
                    param.SetRange(dicValue, true);
                    // The current value is kept when it still lies in the new range. Otherwise the
                    // first UI value is chosen; for example, key "9" after shrinking to 8 entries
                    // falls back to "1".
                    if (!param.IsRamValueInRange(param.Value))
                    {
                        param.UiValue = param.UIValues.FirstOrDefault();
                    }
                }
                else if (1 == passivityParam.Index)
                {
                    Dictionary<string, string> dicValue = new Dictionary<string, string>();
                    for (int i = 0; i < Math.Pow(2, Convert.ToInt32(secondParam.Value)); i++)
                    {
                        dicValue.Add(i.ToString(), (i + 1).ToString());
                    }
                    var param = passivityParamBases.FirstOrDefault(u => u.Id == passivityParam.ParamId);
                    param.SetRange(dicValue, true);
                    if (!param.IsRamValueInRange(param.Value))
                    {
                        param.UiValue = param.UIValues.FirstOrDefault();
                    }
                }
            }
            return passivityParamBases;
        }
    }
}
