/*
 * Restricts two dependent TETRA status selectors, passive indexes 0 and 1, to the status values in
 * use. It reads the driving status parameter from every row of the block that holds initiative
 * index 0. The distinct nonzero values, plus "0", become the range installed on each dependent. A
 * dependent whose current value is no longer offered is reset to "0". The work is the same
 * whatever the args source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.SingleRule
{
    public class DRANONOEmgStatusBindingStatusRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 4240;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.TETRA;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if ((initiativeParamBases == null) || (passivityParamBases == null) || (relation == null) || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }
            // The driver is found by initiative Index 0 and then by matching Id in the supplied
            // collection. Its Id is what each row is queried with.
            var statusrlt = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            //主动参数
            var statusparam = initiativeParamBases.FirstOrDefault(u => u.Id == statusrlt.ParamId);
            for (int n = 0; n <= 1; n++)
            {
                var emgstatusrlt = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == n);
                var emgstatusparam = passivityParamBases.FirstOrDefault(u => u.Id == emgstatusrlt.ParamId);

                var initiativeParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
                // Rows come from the whole block table found through the template, not only from
                // the supplied initiative collection, so values in every row count.
                var initiativeBD = BlockDataFactory.Instance.FindBlockData(initiativeParam.BlockId, template, false);
                var initiativeRowitems = initiativeBD.Table.RowParams.ToList();
                // "0" is always allowed, and rows with status "0" are skipped, so it is never
                // added twice. Two rows with the same nonzero status give a single entry.
                var rangedic = new Dictionary<string, string>();
                rangedic.Add("0", 0.ToString());
                if (initiativeRowitems != null && initiativeRowitems.Count() != 0)
                {
                    for (int i = 0; i < initiativeRowitems.Count; i++)
                    {
                        var rangepb = initiativeRowitems[i].GetParamByParamId(statusparam.Id);
                        if (rangepb.Value != "0")
                        {
                            rangedic[rangepb.Value] = rangepb.Value;
                        }
                    }
                }
                // Example: rows with status "0", "3", "3", "5" give the range {0, 3, 5}. A
                // dependent holding "4" is then reset to "0", while one holding "3" is kept.
                emgstatusparam.SetRange(rangedic, true);
                string tempValue = emgstatusparam.Value;
                // A null CollectionRange is treated like a value that is not offered and also
                // resets the dependent to "0".
                if (emgstatusparam.CollectionRange == null || !emgstatusparam.CollectionRange.ContainsRamValue(tempValue))
                {
                    emgstatusparam.SetRamValue("0", false);
                }
            }
            return passivityParamBases;
        }
    }
}
