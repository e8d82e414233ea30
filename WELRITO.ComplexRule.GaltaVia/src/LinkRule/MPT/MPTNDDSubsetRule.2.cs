/*
 * Enables or disables one passivity parameter according to a system-type value and whether the
 * matching block has rows. With system type "1" the block referenced at initiative index 1 must
 * have rows; with "0" the block at index 2 must. Otherwise the parameter is disabled, and any
 * other system type leaves it enabled. The check runs on initialization (null args) and for the
 * five listed update sources; other sources return null with no change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using CommonBase.BaseDefine;
using WELRITO.Data;
using WELRITO.Data.DialService;
using WELRITO.ComplexRule.Helpers.SimpleRule;
using WELRITO.ComplexRule.Helpers;

namespace WELRITO.ComplexRule.LinkRule.MPT
{
    public class MPTNDDSubsetRule : ComlpexRuleBase
    {
        /// <summary>
        /// System-type codes compared as strings against the index 0 parameter's Value.
        /// </summary>
        private const string CPSX = "0";
        private const string MPT1343 = "1";

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MPT;
        }

        public override int GetLinkType()
        {
            return (int)LinkTypeEnum.NDDSubset;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || template == null) { return null; }
            // Null args passes this filter and is handled as initialization below.
            if (args != null
                && args.Source != UpdateSource.UserUI
                && args.Source != UpdateSource.DownlinkEnter
                && args.Source != UpdateSource.UplinkEnter
                && args.Source != UpdateSource.UplinkRemove
                && args.Source != UpdateSource.DownlinkWrite)
            {
                return null;
            }
            InitiativeParam SystemTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            InitiativeParam IpgwServerConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            InitiativeParam DataGateWayblockConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            PassivityParam NDDSubaConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);

            // Both blocks are loaded before the system type is read, so both lookups happen
            // whichever one the decision uses.
            var DataWayBlockData = BlockDataFactory.Instance.FindBlockData(DataGateWayblockConfig.BlockId, template);
            var IpgwServerBlockData = BlockDataFactory.Instance.FindBlockData(IpgwServerConfig.BlockId, template);
            var IpgwList = IpgwServerBlockData.Table.RowParams.ToList();
            var datawayList = DataWayBlockData.Table.RowParams.ToList();
            var systemPb = initiativeParamBases.FirstOrDefault(u => u.Id == SystemTypeConfig.ParamId);
            var NDDSubaPb = passivityParamBases.FirstOrDefault(u => u.Id == NDDSubaConfig.ParamId);
            // Initialization applies the same Enable decision but returns null instead of the
            // collection. Example: system "0" with an empty index 2 block disables the parameter
            // even if the index 1 block has rows.
            if (args == null)
            {
                if ((systemPb.Value.Equals(MPT1343) && IpgwList.Count == 0) ||
                    (systemPb.Value.Equals(CPSX) && datawayList.Count == 0))
                {
                    NDDSubaPb.Enable = false;
                }
                else { NDDSubaPb.Enable = true; }
                return null;
            }
            // For the accepted sources the same rule applies, and the passivity collection is
            // returned to the caller.
            if ((systemPb.Value.Equals(MPT1343) && IpgwList.Count == 0) ||
                (systemPb.Value.Equals(CPSX) && datawayList.Count == 0))
            {
                NDDSubaPb.Enable = false;
            }
            else { NDDSubaPb.Enable = true; }
            return passivityParamBases;
        }
    }
}
