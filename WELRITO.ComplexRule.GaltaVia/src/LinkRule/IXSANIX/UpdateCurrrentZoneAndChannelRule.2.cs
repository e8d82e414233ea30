/*
 * Keeps a zone number and a channel number pointing inside a two-dimensional channel table. The
 * zone must index an existing table of the block found through initiative parameter 0, and the
 * channel must index a row of that table. Out-of-range values fall back to "0", and the passivity
 * parameters are changed in place.
 */
namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    using DataManager;
    using Linkages;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Zone CH引用规则.
    /// </summary>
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

        protected override ICollection<WELRITO.Data.BusinessData.ParamBase> AppliedPassivityParamRule(ICollection<WELRITO.Data.BusinessData.ParamBase> initiativeParamBases, ICollection<WELRITO.Data.BusinessData.ParamBase> passivityParamBases, WELRITO.Config.ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, WELRITO.Data.BusinessData.TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            // Table2D is indexed by the zone value, and each of its tables' rows by the channel
            // value.
            int blockId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0).BlockId;
            var channelblockData = BlockDataFactory.Instance.FindBlockData(blockId, template, false);
            var zoneParam = passivityParamBases.FirstOrDefault(x => (x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 0).ParamId));
            var chParam = passivityParamBases.FirstOrDefault(x => (x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 1).ParamId));

            var tableData = channelblockData.Table2D;
            // Example: with 3 tables the last valid zone is 2, so zone 3 resets both zone and
            // channel to "0". The channel is reset too because it belonged to a table that does
            // not exist.
            if (tableData.TableParams.Count - 1 < Convert.ToInt32(zoneParam.Value))
            {
                zoneParam.Value = "0";
                chParam.Value = "0";
                return passivityParamBases;
            }

            var oldChtableData = tableData.TableParams[Convert.ToInt32(zoneParam.Value)];
            // The zone is valid here, so only the channel is checked against that zone's row
            // count, and the zone value is kept.
            if (oldChtableData.RowParams.Count - 1 < Convert.ToInt32(chParam.Value))
            {
                chParam.Value = "0";
            }

            return passivityParamBases;
        }
    }
}
