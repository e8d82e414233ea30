/*
 * Applies a linked-parameter rule in which parameters are picked by their position (Index) in the
 * relation's InitiativeParamCollection. When a value-change event arrives,
 * AppliedPassivityParamRule treats positions 0 to 9 as five pairs and mirrors a "4"/"5" value onto
 * the changed parameter's partner. AppliedPassivityBlockRule runs only when no event args are
 * given, and it copies the range of the parameter at position 0 onto positions 1 to 11. Both
 * methods return null on null or empty input. Both resolve parameters by matching relation entries
 * to ids in the initiative collection.
 */
using System;
using System.Collections.Generic;
using WELRITO.Data.BusinessData;
using WELRITO.Config;
using System.Linq;
using System.Collections;
using WELRITO.ComplexRule.LinkRuleBase;
using CommonBase.BaseDefine;
using WELRITO.Data;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// Holds no state of its own, so each override works only on the collections, relation and args
    /// passed in.
    /// </summary>
    public class SK3EmergencyRule : ComlpexRuleBase
    {
        /// <summary>
        /// Returns a fixed numeric link type for this rule.
        /// </summary>
        public override int GetLinkType()
        {
            return 20123;
        }

        /// <summary>
        /// Ties this rule to the SK3Emergency product type.
        /// </summary>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.SK3Emergency;
        }

        /// <summary>
        /// Returns null when there is nothing to pair; otherwise it may overwrite one initiative
        /// parameter's Value in place.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(
            ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases,
            ComplexLink relation,
            BaseSourceArgs args,
            TemplateBase template = null)
        {
            // Any null or empty input ends the rule at once. Unlike the block rule, this one
            // requires args.
            if (initiativeParamBases == null
                || passivityParamBases == null
                || relation == null
                || !initiativeParamBases.Any()
                || !passivityParamBases.Any()
                || null == args)
            {
                return null;
            }
            // Only ValueChangedArgs carries the changed parameter, so any other BaseSourceArgs
            // subtype yields null.
            ValueChangedArgs e = args as ValueChangedArgs;
            if (null == e)
            {
                return null;
            }
            // Each lookup finds the relation entry with the given Index and then the initiative
            // parameter with that ParamId. If an Index is missing from InitiativeParamCollection,
            // .ParamId throws, so the relation needs entries for indexes 0 to 9. The name e1 keeps
            // it apart from e, the event args.
            ParamBase a = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 0).ParamId);
            ParamBase b = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 1).ParamId);
            ParamBase c = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 2).ParamId);
            ParamBase d = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 3).ParamId);
            ParamBase e1 = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 4).ParamId);
            ParamBase f = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 5).ParamId);
            ParamBase g = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 6).ParamId);
            ParamBase h = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 7).ParamId);
            ParamBase i = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 8).ParamId);
            ParamBase j = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 9).ParamId);

            // Holds the partner parameter touched by whichever branch below matches.
            List<ParamBase> returnParams = new List<ParamBase>();
            // The positions form five pairs: (0,1), (2,3), (4,5), (6,7) and (8,9). The first test
            // that matches the changed parameter's Id wins, so at most one branch runs. A changed
            // parameter outside all pairs changes nothing. For example, if the Index 2 parameter
            // changes to "4", d (Index 3) is set to "5".
            if (e.CurrentParamBase.Id == a.Id)
            {
                // Only "4" and "5" are swapped. Any other value leaves the partner as it is,
                // though the partner is still added to returnParams.
                if (e.CurrentParamBase.Value == "4")
                {
                    b.Value = "5";
                }
                else if (e.CurrentParamBase.Value == "5")
                {
                    b.Value = "4";
                }
                returnParams.Add(b);
            }
            else if (e.CurrentParamBase.Id == b.Id)
            {
                if (e.CurrentParamBase.Value == "4")
                {
                    a.Value = "5";
                }
                else if (e.CurrentParamBase.Value == "5")
                {
                    a.Value = "4";
                }
                returnParams.Add(a);
            }
            else if (e.CurrentParamBase.Id == c.Id)
            {
                // Same swap for the second pair, from c onto d.
                if (e.CurrentParamBase.Value == "4")
                {
                    d.Value = "5";
                }
                else if (e.CurrentParamBase.Value == "5")
                {
                    d.Value = "4";
                }
                returnParams.Add(d);
            }
             else if (e.CurrentParamBase.Id == d.Id)
            {
                if (e.CurrentParamBase.Value == "4")
                {
                    c.Value = "5";
                }
                else if (e.CurrentParamBase.Value == "5")
                {
                    c.Value = "4";
                }
                returnParams.Add(c);
            }
             else if (e.CurrentParamBase.Id == e1.Id)
            {
                // Same swap for the third pair, from e1 onto f.
                if (e.CurrentParamBase.Value == "4")
                {
                    f.Value = "5";
                }
                else if (e.CurrentParamBase.Value == "5")
                {
                    f.Value = "4";
                }
                returnParams.Add(f);
            }
            else if (e.CurrentParamBase.Id == f.Id)
            {
                if (e.CurrentParamBase.Value == "4")
                {
                    e1.Value = "5";
                }
                else if (e.CurrentParamBase.Value == "5")
                {
                    e1.Value = "4";
                }
                returnParams.Add(e1);
            }
            else if (e.CurrentParamBase.Id == g.Id)
            {
                // Same swap for the fourth pair, from g onto h.
                if (e.CurrentParamBase.Value == "4")
                {
                    h.Value = "5";
                }
                else if (e.CurrentParamBase.Value == "5")
                {
                    h.Value = "4";
                }
                returnParams.Add(h);
            }
            else if (e.CurrentParamBase.Id == h.Id)
            {
                if (e.CurrentParamBase.Value == "4")
                {
                    g.Value = "5";
                }
                else if (e.CurrentParamBase.Value == "5")
                {
                    g.Value = "4";
                }
                returnParams.Add(g);
            }
            else if (e.CurrentParamBase.Id == i.Id)
            {
                // Same swap for the fifth pair, from i onto j.
                if (e.CurrentParamBase.Value == "4")
                {
                    j.Value = "5";
                }
                else if (e.CurrentParamBase.Value == "5")
                {
                    j.Value = "4";
                }
                returnParams.Add(j);
            }
             else if (e.CurrentParamBase.Id == j.Id)
            {
                if (e.CurrentParamBase.Value == "4")
                {
                    i.Value = "5";
                }
                else if (e.CurrentParamBase.Value == "5")
                {
                    i.Value = "4";
                }
                returnParams.Add(i);
            }


            // Returns the passivity collection as it was received. The partner's new value was
            // written onto the initiative parameter object itself.
            return passivityParamBases;
        }

        /// <summary>
        /// Spreads one parameter's range across the others instead of mirroring values. It returns
        /// an empty list on success and null otherwise.
        /// </summary>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(
            ICollection<ParamBase> initiativeParamBases,
            ICollection<BlockData> passivityBlockDatas,
            ComplexLink relation,
            BaseSourceArgs args,
            TemplateBase template = null)
        {
            // Null or empty collections, or a null relation, yield null before any lookup.
            if (initiativeParamBases == null
                || passivityBlockDatas == null
                || relation == null
                || !initiativeParamBases.Any()
                || !passivityBlockDatas.Any())
            {
                return null;
            }

            // Runs only when no event args are given. Any args, including a value change, yield
            // null and leave every range as it is.
            if (null != args)
            {
                return null;
            }

            // Twelve parameters are resolved the same way as in the param rule, so here the
            // relation needs entries for indexes 0 to 11.
            ParamBase a = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 0).ParamId);
            ParamBase b = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 1).ParamId);
            ParamBase c = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 2).ParamId);
            ParamBase d = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 3).ParamId);
            ParamBase e = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 4).ParamId);
            ParamBase f = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 5).ParamId);
            ParamBase g = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 6).ParamId);
            ParamBase h = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 7).ParamId);
            ParamBase i = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 8).ParamId);
            ParamBase j = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 9).ParamId);
            ParamBase k = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 10).ParamId);
            ParamBase l = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 11).ParamId);

            // The range values of the Index 0 parameter are the source for every other parameter.
            var transactionCollections = a.CollectionRange.Values;
            // Each of the eleven other parameters, b through l in index order, gets that same
            // range through SetRange with true as its second argument.
            b.SetRange(transactionCollections, true);
            c.SetRange(transactionCollections, true);
            d.SetRange(transactionCollections, true);
            e.SetRange(transactionCollections, true);
            f.SetRange(transactionCollections, true);
            g.SetRange(transactionCollections, true);
            h.SetRange(transactionCollections, true);
            i.SetRange(transactionCollections, true);
            j.SetRange(transactionCollections, true);
            k.SetRange(transactionCollections, true);
            l.SetRange(transactionCollections, true);

            // An empty list marks this path, unlike the null returned by the guards; no block data
            // is produced.
            return new List<BlockData>();
        }




    }


}
