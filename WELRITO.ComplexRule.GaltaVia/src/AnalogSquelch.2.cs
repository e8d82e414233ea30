/*
 * Rebuilds the allowed integer ranges of passivity parameters from the values of initiative
 * parameters. In Mode 0 one initiative value splits the scale: the Index 0 passivity parameter
 * ranges from its own Min up to that value, and the Index 1 parameter ranges from that value up to
 * its own Max. In Mode 1 two initiative values give a lower and an upper bound, and every
 * passivity parameter gets that same range.
 */
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule
{
    internal class AnalogSquelch : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 2003;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.PMR446Type;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Null or empty inputs return null and change no ranges.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            if (relation.Mode == 0)
            {
                // Mode 0 uses the first initiative entry regardless of its Index, and returns null
                // if its parameter is missing.
                var pb = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault().ParamId);
                if (pb == null)
                {
                    return null;
                }
                foreach (var item in relation.PassivityParamCollection)
                {
                    if (item.Index == 0)
                    {
                        var minPb = passivityParamBases.FirstOrDefault(u => u.Id == item.ParamId);
                        if (minPb == null)
                        {
                            continue;
                        }
                        var range = new Dictionary<string, string>();
                        // The range runs inclusively from minPb.Min to pb.Value; for example Min 0
                        // and value 5 give keys "0" to "5". If the value is below Min the range is
                        // empty, and Convert.ToInt32 throws on a non-numeric value.
                        for (int i = Convert.ToInt32(minPb.Min); i <= Convert.ToInt32(pb.Value); i++)
                        {
                            range.Add(i.ToString(), i.ToString());
                        }
                        minPb.SetRange(range,true);
                    }
                    else if(1 == item.Index)
                    {
                        var maxPb = passivityParamBases.FirstOrDefault(u => u.Id == item.ParamId);
                        if (maxPb == null)
                        {
                            continue;
                        }
                        var range = new Dictionary<string, string>();
                        // The upper parameter runs from pb.Value to its own Max, so value 5 and
                        // Max 9 give "5" to "9"; the boundary value belongs to both ranges.
                        for (int i = Convert.ToInt32(pb.Value); i <= Convert.ToInt32(maxPb.Max); i++)
                        {
                            range.Add(i.ToString(), i.ToString());
                        }
                        maxPb.SetRange(range,true);
                    }
                }
            }
            else if(1 == relation.Mode)
            {
                // Mode 1 reads its bounds from the initiative entries at Index 0 and 1 and returns
                // null if either parameter is missing.
                var minPb = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);
                var maxPb = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);
                if (minPb == null || maxPb == null)
                {
                    return null;
                }

                foreach (var pb in passivityParamBases)
                {
                    var range = new Dictionary<string, string>();
                    // Each passivity parameter gets the same inclusive range; for example bounds 2
                    // and 4 give "2", "3" and "4". A Mode other than 0 or 1 returns the parameters
                    // unchanged.
                    for (int i = Convert.ToInt32(minPb.Value); i <= Convert.ToInt32(maxPb.Value); i++)
                    {
                        range.Add(i.ToString(), i.ToString());
                    }
                    pb.SetRange(range,true);
                    pb.HadDefaultValue = false;
                }
            }

            return passivityParamBases;
        }
    }
}
