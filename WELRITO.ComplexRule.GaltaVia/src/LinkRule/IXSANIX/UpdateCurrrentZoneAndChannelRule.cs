/*
 * Keeps a current zone index and a current channel index, held as string values of two passive
 * params, inside the bounds of a two-dimensional table. The table comes from the block of the
 * initiative entry with Index 0. If the zone index is past the last table, both indexes reset to
 * "0". If only the channel index is past the last row of that zone's table, the channel alone
 * resets. The values are changed in place and the same passive collection is returned.
 */
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    public class UpdateCurrrentZoneAndChannelRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 2502;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            int blockId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0).BlockId;
            BlockData data = BlockDataFactory.Instance.FindBlockData(blockId, template);
            var paramCurrentZone = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 0).ParamId);
            var paramCurrentChannel = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 1).ParamId);

            Table2dParam t2d = data.Table2D;

            // With 3 tables, a zone value of "3" gives 2 < 3, so both indexes reset. A zone value
            // of "2" falls through to the channel check on table 2.
            if (t2d.TableParams.Count - 1 < Convert.ToInt32(paramCurrentZone.Value))
            {
                paramCurrentZone.Value = "0";
                paramCurrentChannel.Value = "0";
            }
            else if (t2d.TableParams[Convert.ToInt32(paramCurrentZone.Value)].RowParams.Count - 1 < Convert.ToInt32(paramCurrentChannel.Value))
            {
                paramCurrentChannel.Value = "0";
            }

            
            return passivityParamBases;
        }

    }
}
