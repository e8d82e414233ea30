/*
 * Enables or disables call-setting parameters from one active switch parameter. For some passive
 * slots it also reads values from other blocks of the same template through BlockDataFactory. When
 * the switch is "1", each passive parameter is handled by its Index in PassivityParamCollection:
 * slot 0 follows the first parameter of block 578, slot 1 follows parameter 471 of block 557, and
 * other slots are enabled, except MPT_AllCallInFleet, which follows the active MPTSystemType
 * parameter. Any other switch value disables every passive parameter, and the same collection is
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 一般呼叫设置联动控制
    /// </summary>
    public class CommonCallSetting: ComlpexRuleBase
    {
        /// <summary>
        /// Id of the active parameter whose value decides the state of MPT_AllCallInFleet.
        /// </summary>
        private const int MPTSystemType = 2877;
        /// <summary>
        /// Id of the passive parameter given special handling in the catch-all branch.
        /// </summary>
        private const int MPT_AllCallInFleet = 2989;

        public override int GetLinkType()
        {
            return (int) LinkType.CommonCalLinkSetting;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Data;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // A null or empty PassivityParamCollection also returns null, because each passive
            // parameter's Index is read from it below.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() ||
                !passivityParamBases.Any() || relation.PassivityParamCollection == null || !relation.PassivityParamCollection.Any())
                return null;
            // The switch is the active parameter whose Id matches the Index 0 entry of
            // InitiativeParamCollection.
            var firstParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);

            if (firstParam.Value == "1")
            {
                passivityParamBases.ToList().ForEach(x=> 
                {
                    if (x != null)
                    {
                        // The passive parameter's slot is found by matching its Id against
                        // PassivityParamCollection.
                        var index = relation.PassivityParamCollection.FirstOrDefault(p => p.ParamId == x.Id).Index;
                        if (index == 0)
                        {
                            var telephonyBlockId = 578;
                            var telephonyBlockData = BlockDataFactory.Instance.FindBlockData(telephonyBlockId, template, false);
                            if (telephonyBlockData == null || (telephonyBlockData.Params == null || telephonyBlockData.Params.Count <= 0))
                            {
                                // Returning from the lambda skips only this parameter, leaving its
                                // Enable unchanged when the block or its parameters are missing.
                                return;
                            }
                            // Only an exact "1" in the block's first parameter enables slot 0; any
                            // other value disables it.
                            if (telephonyBlockData.Params[0].Value.Equals("1")) //打开
                            {
                                x.Enable = true;
                            }
                            else
                            {
                                x.Enable = false;
                            }
                        }
                        else if (1 == index)
                        {
                            var telephonyBlockId = 557;
                            var telephonyBlockData = BlockDataFactory.Instance.FindBlockData(telephonyBlockId, template, false);
                            // Slot 1 is enabled only when block 557 exists and its parameter 471
                            // is "0"; a missing block disables it.
                            if (telephonyBlockData != null && telephonyBlockData.Params.Find(m=>m.Id == 471).Value.Equals("0")) 
                            {
                                x.Enable = true;
                            }
                            else
                            {
                                x.Enable = false;
                            }
                        }
                        else
                        {
                            if (x.Id == MPT_AllCallInFleet)
                            {
                                // MPT_AllCallInFleet follows MPTSystemType: "0" enables it, "1"
                                // disables it and resets its value to "0", and a missing type
                                // parameter or any other value leaves it untouched.
                                var typeParam = initiativeParamBases.FirstOrDefault(n => n.Id == MPTSystemType);
                                if ( typeParam != null && typeParam.Value.Equals("0"))
                                {
                                    x.Enable = true;
                                }
                                else if (typeParam != null && typeParam.Value.Equals("1"))
                                {
                                    x.Enable = false;
                                    x.SetRamValue("0", false);
                                }
                                
                            }
                             
                            else
                            {
                                // Every other parameter outside slots 0 and 1 is simply enabled.
                                x.Enable = true;
                            }
                        }
                    }
                  
                    
                    });
            }
            else
            {
                // Any switch value other than "1" disables all passive parameters without any
                // block lookups.
                passivityParamBases.ToList().ForEach(x =>
                {
                   x.Enable = false;
                
                });
            }

            return passivityParamBases;
        }
    }
}
