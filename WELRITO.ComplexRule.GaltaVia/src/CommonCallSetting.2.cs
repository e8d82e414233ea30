/*
 * Sets the Enable state of each passivity parameter of a call-settings link, gated by the
 * initiative parameter at relation index 0. When that parameter is "1", each passivity parameter
 * is handled by its own relation index. Index 0 follows the first parameter of block 578 and index
 * 1 follows parameter 471 of block 557. Any other index is enabled, except parameter 2989, which
 * follows initiative parameter 2877. Any other gate value disables every passivity parameter.
 * Blocks are looked up through BlockDataFactory for the given template, and the parameters are
 * changed in place and returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    public class CommonCallSetting:ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 3009;
        }

        /// <summary>
        /// Parameter ids: 2989 is the passivity parameter whose state follows initiative parameter
        /// 2877 instead of being enabled outright.
        /// </summary>
        private const int MPTSystemType = 2877;
        private const int MPT_AllCallInFleet = 2989;

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.TdRadio;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule
           (ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                !initiativeParamBases.Any() || !passivityParamBases.Any() || relation.PassivityParamCollection == null
                || !relation.PassivityParamCollection.Any())
            {
                return null;
            }
            var initParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);

            if (initParam.Value == "1")
            {
                // ToList copies only the references, so changes made inside ForEach still reach
                // the objects held in passivityParamBases.
                passivityParamBases.ToList().ForEach(x =>
                    {
                        if (x != null)
                        {
                            // The relation entry whose ParamId matches this parameter's Id gives
                            // the parameter's position.
                            var index = relation.PassivityParamCollection.FirstOrDefault(p => p.ParamId == x.Id).Index;
                            if (index == 0)
                            {
                                const int blockId = 578;
                                var block = BlockDataFactory.Instance.FindBlockData(blockId, template);
                                if (block == null || block.Params == null || block.Params.Count <= 0)
                                {
                                    // Returning here only ends this lambda call: the parameter
                                    // keeps its current Enable state and the loop goes on to the
                                    // next one.
                                    return;
                                }
                                var paramItem = block.Params[0];
                                // Example: when the first parameter of block 578 is "1" this
                                // parameter is enabled; "0" or any other value disables it.
                                if (paramItem.Value.Equals("1"))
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
                                // Index 1 is enabled only when parameter 471 in block 557 is "0".
                                // A missing block or parameter disables it.
                                var block = BlockDataFactory.Instance.FindBlockData(557, template);
                                var paramItem = block == null ? null : block.Params.Find(m => m.Id == 471);
                                if (paramItem != null && paramItem.Value.Equals("0"))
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
                                    var MPTSystemItem = initiativeParamBases.FirstOrDefault(n => n.Id == MPTSystemType);
                                    // When 2877 is missing or holds a value other than "0" or "1",
                                    // Enable is left unchanged.
                                    if (MPTSystemItem != null && MPTSystemItem.Value.Equals("0"))
                                    {
                                        x.Enable = true;
                                    }
                                    else if (MPTSystemItem != null && MPTSystemItem.Value.Equals("1"))
                                    {
                                        x.Enable = false;
                                        // Besides being locked, the stored value is reset to "0".
                                        x.SetRamValue("0");
                                    }
                                }
                                else
                                {
                                    x.Enable = true;
                                }
                            }
                        }
                    }
                    );

            }
            else
            {
                // Without the gate, every passivity parameter is disabled, whatever its index.
                passivityParamBases.ToList().ForEach(x =>
                                                         {
                                                             x.Enable = false;
                                                         }
                            );
            }
          
            return passivityParamBases;
        }

    }

}
