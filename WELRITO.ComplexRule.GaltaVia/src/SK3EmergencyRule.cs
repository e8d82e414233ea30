/*
 * Handles one kind of complex link between a fixed set of initiative parameters and their
 * dependents, reporting link type 20123 and product type L3MPA. When a value-change event arrives,
 * the parameter rule looks up ten initiative parameters by their slot index in the relation and
 * pairs them as slots 0/1, 2/3, 4/5, 6/7 and 8/9: setting one side to "4" or "5" sets its partner
 * to the other value. The block rule runs only without event args. It copies the first initiative
 * parameter's range onto fourteen more, then fills frequency ranges into four template tables
 * through SetFrequencyBand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using WELRITO.DataManager;
using WELRITO.Data;
using WELRITO.Config;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// Only the type code, the product type and the two rule hooks are overridden here; everything
    /// else comes from ComlpexRuleBase.
    /// </summary>
    public class SK3EmergencyRule : ComlpexRuleBase
    {
        /// <summary>
        /// Constant code, the same for every instance and every call.
        /// </summary>
        public override int GetLinkType()
        {
            return 20123;
        }

        /// <summary>
        /// Constant product type, independent of any parameter state.
        /// </summary>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.L3MPA;
        }

        /// <summary>
        /// Mirrors a 4/5 choice across paired initiative parameters in place and hands back the
        /// passive collection untouched; the caller sees the partner change only through the shared
        /// ParamBase objects.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Null or empty inputs, or missing args, yield null rather than an empty collection,
            // so callers must tell null apart from "no change".
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any() || args == null
                )
            {
                return null;
            }
            // Only a value-change event carries CurrentParamBase; any other BaseSourceArgs subtype
            // also returns null.
            ValueChangedArgs paramValueArg = args as ValueChangedArgs;
            if (paramValueArg == null)
            {
                return null;
            }

            // Each lookup maps a slot index in relation.InitiativeParamCollection to a ParamId and
            // then to the matching object; if no entry has the given Index the inner
            // FirstOrDefault yields null and reading ParamId throws, so the relation must define
            // slots 0 through 9.
            ParamBase firstValueParam = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 0).ParamId);
            ParamBase secondValueParam = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 1).ParamId);
            ParamBase thirdValueParam = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 2 ).ParamId);
            ParamBase fourValueParam = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 3 ).ParamId);

            ParamBase fivethValueParm = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 4).ParamId);
            ParamBase sixthValueParam = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 5).ParamId);
            ParamBase seventhValueParam = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 6).ParamId);
            ParamBase eighthValueParam = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 7).ParamId);

            ParamBase ninthValueParam = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 8).ParamId);
            ParamBase tenthValueParam = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 9).ParamId);

            // Collects the partner that was touched by the branch taken below; at most one
            // parameter is added per call.
            List<ParamBase> firstExecuteParamBases = new List<ParamBase>();

            #region 基本模块
            // The else-if chain tests the changed parameter against each slot in order, so only
            // the first slot whose Id matches is handled.
            if (paramValueArg.CurrentParamBase.Id == firstValueParam.Id)
            {
                // Example: slot 0 changed to "4" sets slot 1 to "5"; changed to "5" sets slot 1 to
                // "4"; any other value, such as "6", leaves slot 1 as it was.
                if (paramValueArg.CurrentParamBase.Value == "4")
                {
                    secondValueParam.Value = "5";
                }
                else if (paramValueArg.CurrentParamBase.Value == "5")
                {
                    secondValueParam.Value = "4";
                }
                // The partner is added even when its value was not touched, e.g. when the new
                // value is neither "4" nor "5".
                firstExecuteParamBases.Add(secondValueParam);
            }
            else if (paramValueArg.CurrentParamBase.Id == secondValueParam.Id)
            {
                if (paramValueArg.CurrentParamBase.Value == "4")
                {
                    firstValueParam.Value = "5";
                }
                else if (paramValueArg.CurrentParamBase.Value == "5")
                {
                    firstValueParam.Value = "4";
                }
                firstExecuteParamBases.Add(firstValueParam);
            }
            else if (paramValueArg.CurrentParamBase.Id == thirdValueParam.Id)
            {
                if (paramValueArg.CurrentParamBase.Value == "4")
                {
                    fourValueParam.Value = "5";
                }
                else if (paramValueArg.CurrentParamBase.Value == "5")
                {
                    fourValueParam.Value = "4";
                }
                firstExecuteParamBases.Add(fourValueParam);
            }
            else if (paramValueArg.CurrentParamBase.Id == fourValueParam.Id)
            {
                if (paramValueArg.CurrentParamBase.Value == "4")
                {
                    thirdValueParam.Value = "5";
                }
                else if (paramValueArg.CurrentParamBase.Value == "5")
                {
                    thirdValueParam.Value = "4";
                }
                firstExecuteParamBases.Add(thirdValueParam);
            }
            else if (paramValueArg.CurrentParamBase.Id == fivethValueParm.Id)
            {
                if (paramValueArg.CurrentParamBase.Value == "4")
                {
                    sixthValueParam.Value = "5";
                }
                else if (paramValueArg.CurrentParamBase.Value == "5")
                {
                    sixthValueParam.Value = "4";
                }
                firstExecuteParamBases.Add(sixthValueParam);
            }
            else if (paramValueArg.CurrentParamBase.Id == sixthValueParam.Id)
            {
                if (paramValueArg.CurrentParamBase.Value == "4")
                {
                    fivethValueParm.Value = "5";
                }
                else if (paramValueArg.CurrentParamBase.Value == "5")
                {
                    fivethValueParm.Value = "4";
                }
                firstExecuteParamBases.Add(fivethValueParm);
            }
            else if (paramValueArg.CurrentParamBase.Id == seventhValueParam.Id)
            {
                if (paramValueArg.CurrentParamBase.Value == "4")
                {
                    eighthValueParam.Value = "5";
                }
                else if (paramValueArg.CurrentParamBase.Value == "5")
                {
                    eighthValueParam.Value = "4";
                }
                firstExecuteParamBases.Add(eighthValueParam);
            }
            else if (paramValueArg.CurrentParamBase.Id == eighthValueParam.Id)
            {
                if (paramValueArg.CurrentParamBase.Value == "4")
                {
                    seventhValueParam.Value = "5";
                }
                else if (paramValueArg.CurrentParamBase.Value == "5")
                {
                    seventhValueParam.Value = "4";
                }
                firstExecuteParamBases.Add(seventhValueParam);
            }
            else if (paramValueArg.CurrentParamBase.Id == ninthValueParam.Id)
            {
                if (paramValueArg.CurrentParamBase.Value == "4")
                {
                    tenthValueParam.Value = "5";
                }
                else if (paramValueArg.CurrentParamBase.Value == "5")
                {
                    tenthValueParam.Value = "4";
                }
                firstExecuteParamBases.Add(tenthValueParam);
            }
            else if (paramValueArg.CurrentParamBase.Id == tenthValueParam.Id)
            {
                if (paramValueArg.CurrentParamBase.Value == "4")
                {
                    ninthValueParam.Value = "5";
                }
                else if (paramValueArg.CurrentParamBase.Value == "5")
                {
                    ninthValueParam.Value = "4";
                }
                firstExecuteParamBases.Add(ninthValueParam);
            }
            #endregion
            // The passive parameters are returned as received; no passive value is edited in this
            // method.
            return passivityParamBases;
        }

        /// <summary>
        /// Spreads range lists to dependent initiative parameters and to frequency columns of four
        /// tables; the passive block data are only checked for emptiness, never read or changed.
        /// </summary>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Unlike the parameter rule, args is not part of this guard because the next check
            // gives it the opposite meaning.
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }
            // Any non-null args ends the method, so this setup runs only when the rule is invoked
            // without an event.
            if (args != null)
            {
                return null;
            }
            ///取主控
            ParamBase firstValueParam = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 0).ParamId);
            ParamBase secondValueParam = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 1).ParamId);
            ParamBase thirdValueParam = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 2 ).ParamId);
            ParamBase fourValueParam = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 3 ).ParamId);

            ParamBase fivethValueParm = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 4).ParamId);
            ParamBase sixthValueParam = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 5).ParamId);
            ParamBase seventhValueParam = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 6).ParamId);
            ParamBase eighthValueParam = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 7).ParamId);

            ParamBase ninthValueParam = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 8).ParamId);
            ParamBase tenthValueParam = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 9).ParamId);
            ParamBase eleventhValueParam = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 10).ParamId);
            ParamBase twelthValueParam = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 11).ParamId);

            ParamBase thirteenthValueParam = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 12).ParamId);
            ParamBase fourteenthValueParam = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 13).ParamId);
            ParamBase fifteenthsValueParam = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 14).ParamId);

            // The same dictionary instance taken from slot 0 is handed to all fourteen other
            // parameters, making slot 0 the source of their allowed values.
            IDictionary<string, string> freRanges = firstValueParam.CollectionRange.Values;

            secondValueParam.SetRange(freRanges, true);
            thirdValueParam.SetRange(freRanges, true);
            fourValueParam.SetRange(freRanges, true);

            fivethValueParm.SetRange(freRanges, true);
            sixthValueParam.SetRange(freRanges, true);
            seventhValueParam.SetRange(freRanges, true);
            eighthValueParam.SetRange(freRanges, true);

            ninthValueParam.SetRange(freRanges, true);
            tenthValueParam.SetRange(freRanges, true);
            eleventhValueParam.SetRange(freRanges, true);
            twelthValueParam.SetRange(freRanges, true);

            thirteenthValueParam.SetRange(freRanges, true);
            fourteenthValueParam.SetRange(freRanges, true);
            fifteenthsValueParam.SetRange(freRanges, true);

            #region 联动表格参数
            #region System Characteristics
            // Four tables are fetched from the template by fixed block ids; .Table is read
            // straight away, so each block must be present for this template.
            TableParam mwDevSigStrength = BlockDataFactory.Instance.FindBlockData(1, template, false).Table;
            TableParam mwArcRev = BlockDataFactory.Instance.FindBlockData(4, template, false).Table;
            TableParam mwAggregated = BlockDataFactory.Instance.FindBlockData(918, template, false).Table;
            TableParam mwMulForTWC = BlockDataFactory.Instance.FindBlockData(919, template, false).Table;
            
            // Copies only the display values of parameter 7's PBRanges, in the dictionary's
            // enumeration order, into a flat list shared by all four tables.
            List<string> freRanges1 = new List<string>();
            foreach (KeyValuePair<int, string> freRange in mwDevSigStrength.DataTemplate.GetParamByParamId(7).PBRanges)
            {
                freRanges1.Add(freRange.Value);
            }
            // Parameter 8 in the table's DataTemplate gets the range and is parsed first, then
            // SetFrequencyBand repeats this on every existing row so template and rows carry the
            // same choices.
            ParamBase p3 = mwDevSigStrength.DataTemplate.GetParamByParamId(8);
            p3.SetRange(freRanges1, true);
            p3.ParseRange();
            SetFrequencyBand(mwDevSigStrength, freRanges1, true, 8);

            // Parameters 84 and 85 of the second table get the same list and stay visible.
            ParamBase p731 = mwArcRev.DataTemplate.GetParamByParamId(84);
            p731.SetRange(freRanges1, true);
            p731.ParseRange();
            ParamBase p831 = mwArcRev.DataTemplate.GetParamByParamId(85);
            p831.SetRange(freRanges1, true);
            p831.ParseRange();
            SetFrequencyBand(mwArcRev, freRanges1, true, 84, 85);

            // In the aggregated table, parameters 6512 and 6513 take the list but are hidden, both
            // on the template and, through the false flag below, on every row.
            ParamBase pd6 = mwAggregated.DataTemplate.GetParamByParamId(6512);
            pd6.SetRange(freRanges1, true);
            pd6.ParseRange();
            pd6.Visiable = false;
            ParamBase pe6 = mwAggregated.DataTemplate.GetParamByParamId(6513);
            pe6.SetRange(freRanges1, true);
            pe6.ParseRange();
            pe6.Visiable = false;
            SetFrequencyBand(mwAggregated, freRanges1, false, 6512, 6513);

            // The fourth table handles parameters 6568 and 6569 the same way, with the list
            // applied and the cells hidden.
            ParamBase p726 = mwMulForTWC.DataTemplate.GetParamByParamId(6568);
            p726.SetRange(freRanges1, true);
            p726.ParseRange();
            p726.Visiable = false;
            ParamBase  p826 = mwMulForTWC.DataTemplate.GetParamByParamId(6569);
            p826.SetRange(freRanges1, true);
            p826.ParseRange();
            p826.Visiable = false;
            SetFrequencyBand(mwMulForTWC, freRanges1, false, 6568, 6569);
            
            #endregion
            #endregion

            // An empty list, not null, signals that the setup ran; all effects live in the
            // parameter and table objects changed above.
            return new List<BlockData>() { };
        }

        /// <summary>
        /// 设置Frequency Band
        /// </summary>
        private void SetFrequencyBand(TableParam table, List<string> freRanges, bool isVisiable, params int[] ids)
        {
            // Loops rows first and ids second, so with three rows and ids 84 and 85 six cell
            // parameters are updated, each given the range, parsed and set visible or hidden;
            // every row must contain every id, or GetParamByParamId gives nothing to update.
            foreach (var rowParam in table.RowParams)
            {
                foreach (int id in ids)
                {
                    ParamBase p = rowParam.GetParamByParamId(id);
                    p.SetRange(freRanges, true);
                    p.ParseRange();
                    p.Visiable = isVisiable;
                }
            }
        }
    }
}
