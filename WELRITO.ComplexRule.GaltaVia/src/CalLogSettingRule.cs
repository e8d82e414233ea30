/*
 * Keeps four on/off parameters in step: a call log flag and its dialled, received and missed call
 * flags, all read as the strings "1" and "0". Both entry points pick the four parameters the same
 * way and pass them to SettingParambaseValues, which changes their Enable and Value in place. The
 * parameter path runs only for a ValueChangedArgs change. The block path runs only when no args
 * are given. Neither path changes the returned passive collections.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule
{
    public class CalLogSettingRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 20124;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.G2;
        }
        /// <summary>
        /// Returns null when any input is null or empty, or when args is not a ValueChangedArgs.
        /// Otherwise it edits the four initiative parameters and returns passivityParamBases
        /// untouched.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null ||
                      passivityParamBases == null ||
                      relation == null ||
                      !initiativeParamBases.Any() ||
                      !passivityParamBases.Any() ||
                      args == null) return null;
            var arg = args as ValueChangedArgs;
            if (arg == null) return null;


            // Each lookup finds the relation entry with the given Index (0 to 3), then the
            // initiative parameter with that entry's ParamId. The relation must hold all four
            // indexes, since the ParamId read is not null-checked.
            var callLog = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 0).ParamId);
            var dialledCalls = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 1).ParamId);
            var receiveCalls = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 2).ParamId);
            var missedCalls = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 3).ParamId);

            SettingParambaseValues(callLog, dialledCalls, receiveCalls, missedCalls, arg);
            return passivityParamBases;
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null ||
                      passivityBlockDatas == null ||
                      relation == null ||
                      !initiativeParamBases.Any() ||
                      !passivityBlockDatas.Any()) return null;
            // The block path works only when args is null, so SettingParambaseValues gets no args
            // here and its first branch cannot fire.
            if (args != null) return null;
            var callLog = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 0).ParamId);
            var dialledCalls = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 1).ParamId);
            var receiveCalls = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 2).ParamId);
            var missedCalls = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 3).ParamId);
            SettingParambaseValues(callLog, dialledCalls, receiveCalls, missedCalls);
            // The empty list reports that no blocks are changed.
            return new List<BlockData>();
        }

        private void SettingParambaseValues(ParamBase callLog, ParamBase dialledCalls, ParamBase receiveCalls, ParamBase missedCalls, ValueChangedArgs args = null)
        {
            // Branches are tried in order, so the first match wins. Turning all three flags on
            // needs both callLog at "1" and callLog being the parameter that changed. For example,
            // callLog switched to "1" sets all three to enabled and "1".
            if (callLog.Value == "1" && args!=null && args.CurrentParamBase.Id == callLog.Id)
            {
                dialledCalls.Enable = true;
                dialledCalls.Value = "1";
                receiveCalls.Enable = true;
                receiveCalls.Value = "1";
                missedCalls.Enable = true;
                missedCalls.Value = "1";
            }
            else if (callLog.Value == "0")
            {
                // CallLog at "0" disables all three flags and clears them, whether or not args
                // were given.
                dialledCalls.Enable = false;
                dialledCalls.Value = "0";
                receiveCalls.Enable = false;
                receiveCalls.Value = "0";
                missedCalls.Enable = false;
                missedCalls.Value = "0";
            }
            else if (dialledCalls.Value == "0" && receiveCalls.Value == "0" && missedCalls.Value == "0")
            {
                // This branch is reached when callLog is not "0" and the change did not come from
                // callLog at "1". For example, callLog at "1" with the last flag set to "0" turns
                // callLog to "0" and disables all three.
                callLog.Enable = true;
                callLog.Value = "0";
                dialledCalls.Enable = false;
                receiveCalls.Enable = false;
                missedCalls.Enable = false;
            }
        }
    }
}
