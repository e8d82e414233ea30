/*
 * Caps one passive parameter at a value derived from four initiative parameters, for Q580
 * report-order links. The rule finds its inputs through the Index slots of the relation's
 * parameter collections and computes a ceiling. It applies the ceiling as a range string that
 * GetRangeString builds and SetParamBaseRangeService sets. With no args it only sets the range;
 * with source A it also lowers the passive value to the ceiling.
 */
using WELRITO.Config;
using WELRITO.DataManager;
using WELRITO.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    public class ReportOrderRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Q580;
        }

        public override int GetLinkType()
        {
            return (int)LinkTypeEnums.ReportOrder;
        }

        /// <summary>
        /// Returns null when any input, template included, is null, or when args has a source other
        /// than A, so only null args or source A reach the calculation.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || template == null)
            {
                return null;
            }

            if (args != null && args.Source != CommonBase.BaseDefine.UpdateSource.A)
            {
                return null;
            }
            
            // Initiative slots 0 to 3 give the percentage, the value scaled by 0.001, txFreqNum
            // and a mode flag; passive slot 0 is the parameter being capped.
            ParamBase pb = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(p => p.Index == 0).ParamId);
            ParamBase pb2 = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
            ParamBase pb3 = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);
            ParamBase pb4 = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).ParamId);

            ParamBase pb5 = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);

            double txFreqNum = Convert.ToDouble(pb3.Value);
            double maxMod = Convert.ToDouble(pb2.Value) * 0.001;
            double passivityPer = Convert.ToDouble(pb.Value);
            int passivityParam1Value = Convert.ToInt32(pb5.Value);
            if (args == null)
            {//界面产品导入初始化	
                int temp = 1;
                // A mode value of exactly the string "2" skips the formula and fixes the ceiling
                // at 9000.
                if (pb4.Value == "2")
                {
                    temp = 9000;
                }
                else
                {
                    // Reduces to txFreqNum / maxMod * passivityPer / 100. With txFreqNum 1000, pb2
                    // 50 and pb 20: 1000 / 0.05 = 20000, and 20000 - 20000 * 0.8 = 4000. The cast
                    // truncates, and results below 1 are raised to 1.
                    temp = (int)(txFreqNum / maxMod - txFreqNum / maxMod * (1 - passivityPer * 0.01));
                    if (temp < 1.0)
                    {
                        temp = 1;
                    }
                }
                // On this path the value of pb5 is left untouched, and null is returned instead of
                // the collection.
                SetParamBaseRangeService(pb5, GetRangeString(1, temp));
                return null;
            }
            else if (args.Source == CommonBase.BaseDefine.UpdateSource.A)
            {
                int temp = 1;
                if (pb4.Value == "2")
                {
                    temp = 9000;
                }
                else
                {
                    temp = (int)(txFreqNum / maxMod - txFreqNum / maxMod * (1 - passivityPer * 0.01));
                    if (temp < 1.0)
                    {
                        temp = 1;
                    }
                }
                SetParamBaseRangeService(pb5, GetRangeString(1, temp));
                // Pulls a current value above the ceiling down to it, so 5000 becomes 4000 in the
                // example above; values inside the range stay as they are.
                if (temp < int.Parse(pb5.Value))
                {
                    pb5.Value = temp.ToString();
                }
            }
            

            return passivityParamBases;
        }

        private void SetParamBaseRangeService(ParamBase paramBase, string range)
        {
            if (paramBase == null || range == null)
            {
                return;
            }
            paramBase.SetRange(range,true);
        }
        private string GetRangeString(int min, int max, string uiMin = null, string uiMax = null)
        {
            // When either UI bound is missing, the UI bounds mirror the RAM bounds, so (1, 4000)
            // yields "RAM:[1,4000],UI:[1,4000],Step:1".
            if (uiMin == null || uiMax == null)
            {
                return string.Format("RAM:[{0},{1}],UI:[{2},{3}],Step:1", min, max, min, max);
            }
            else
            {
                return string.Format("RAM:[{0},{1}],UI:[{2},{3}],Step:1", min, max, uiMin, uiMax);
            }
        }
    }
}
