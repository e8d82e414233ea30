/*
 * Registers callbacks in shared registries when the host loads this class as an ILinkRulePlug.
 * Init first empties FuncManager, then stores four query delegates under FuncType names, then
 * points three deletion and add guards on G2SpecialHelper at helper singletons. Name and Index
 * return fixed values, and any failure during Init is logged instead of thrown.
 */
using WELRITO.ComplexRule.Helpers;
using WELRITO.ComplexRule.Helpers.Common;
using WELRITO.ComplexRule.Helpers.Lorbeno;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.DataManager;
using G2CPS.DBService;
using G2CPS.DBService.Common;
using G2CPS.DBService.DBController;
using WELRITO.Special;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// The MEF export lets a composition container find this class through the ILinkRulePlug
    /// contract without a direct reference.
    /// </summary>
    [Export(typeof(ILinkRulePlug))]
    public class GaltaViaPlug : ILinkRulePlug
    {
        public string Name
        {
            get
            {
                return "GaltaViaPlug";
            }
        }

        public int Index
        {
            get
            {
                return 0;
            }
        }

        public void Init()
        {
            try
            {
                // Clears the registry first so that calling Init again re-registers the callbacks
                // instead of keeping stale ones.
                FuncManager.Instance.Clear();

                // Each method group becomes a delegate bound to the singleton instance read at
                // this point.
                Func<int, DialIdType, string> add = QueryMPT1343Scheme.Instance.GetMPT1314FormationPlan;

                // Keys are the FuncType member names from ToString, so renaming a member changes
                // the key that lookups must use.
                FuncManager.Instance.TryAdd(FuncType.FuncType_GetMPT1314FormationPlan.ToString(), add);

                Func<List<CPSXSchedule>> add2 = QueryCPSXScheme.Instance.GetCPSXScheme;

                FuncManager.Instance.TryAdd(FuncType.FuncType_GetCPSXScheme.ToString(), add2);

                Func<string, DialIdType, bool, bool> add3 = QueryMPT1343Scheme.Instance.DialIdIsUsable;

                FuncManager.Instance.TryAdd(FuncType.FuncType_DialIdIsUsable.ToString(), add3);

                // The MPT_IdIsInBackGroup key is bound to the trunk-call lookup, block 617, not to
                // the MPT_IdIsInBackGroup class.
                Func<string, TemplateBase, bool> add4 = TrunkCallNumNotInBackGroup.IsInBackGroup;

                FuncManager.Instance.TryAdd(FuncType.FuncType_MPT_IdIsInBackGroup.ToString(), add4);

                // The deletion and add guards are plain assignments, so the plug whose Init runs
                // last wins.
                G2SpecialHelper.CanDeleteMPT1343SchemeRows = DeleteTableRowsHelper.Instance.CanDeleteMPT1343SchemeRows;

                G2SpecialHelper.CanAddTableParam = LorbenoNameDupicateRelationRuleHelper.Instance.CanAddTableParam;

                G2SpecialHelper.CanDeleteFolders = TMODGNAToFolderDGNASpecifiedFolderHelper.Instance.CanDeleteFolders;
            }
            catch (Exception ex)
            {
                // An exception skips every step after the failing one, and the steps already done
                // stay in place because nothing is rethrown.
                DotNet.Log4Net.LogBuilder.Logger.Error("GaltaViaPlug error", ex); ;
            }
        }
    }
}
