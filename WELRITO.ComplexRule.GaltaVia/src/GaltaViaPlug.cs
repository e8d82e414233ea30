/*
 * Registers this rule set's query and check delegates in the shared FuncManager registry under
 * FuncType keys when Init is called. It also wires three delete and add guards into static
 * G2SpecialHelper hooks. Init clears the registry before registering, and any exception is logged
 * instead of thrown.
 */
using System;
using LogBuilder = DotNet.Log4Net.LogBuilder;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.ComplexRule.Helpers;
using WELRITO.Special;
using WELRITO.ComplexRule.Helpers.Common;
using WELRITO.ComplexRule.Helpers.Lorbeno;

namespace WELRITO.ComplexRule
{
    public class GaltaViaPlug : ILinkRulePlug
    {
        /// <summary>
        /// Static, and kept from the first non-blank value passed to Init; later calls leave it
        /// unchanged.
        /// </summary>
        private static string _version = null;

        public string Name
        {
            get { return "GaltaViaPlug"; }
        }

        public int Index
        {
            get { return 0; }
        }

        public string Version
        {
            get { return _version; }
        }

        public void Init(string version = null)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(_version))
                {
                    _version = version;
                }
                // Clearing first means the registrations below start from an empty registry,
                // dropping whatever was stored before.
                FuncManager.Instance.Clear();
                // Each method group is assigned to a typed Func variable so the stored delegate
                // has a concrete signature under its key.
                Func<int, DialIdType, string> getMTP1314FormationPlanFunc = QueryMPT1343Scheme.Instance.GetMPT1314FormationPlan;
                FuncManager.Instance.TryAdd(FuncType.GetUserIdByAirID_Func.ToString(), getMTP1314FormationPlanFunc);

                Func<System.Collections.Generic.List<CPSXSchedule>> getCPSXSchemeFunc = QueryCPSXScheme.Instance.GetCPSXScheme;
                FuncManager.Instance.TryAdd(FuncType.GetCPSXSchedules.ToString(), getCPSXSchemeFunc);

                Func<string, DialIdType, bool, bool> dialIdIsUsableFunc = QueryMPT1343Scheme.Instance.DialIdIsUsable;
                FuncManager.Instance.TryAdd(FuncType.DialIdIsUseable.ToString(), dialIdIsUsableFunc);

                Func<string, TemplateBase, bool> isInBackGroundFunc = TrunkCallNumNotInBackGroup.IsInBackGroup;
                // The FuncReturn lookup resolves to the trunk block check, not
                // MPT_IdIsInBackGroup.
                FuncManager.Instance.TryAdd(FuncType.FuncReturn.ToString(), isInBackGroundFunc);

                #region G2SpecialHelper

                // These are plain static assignments, so a repeated Init replaces the earlier
                // hooks.
                G2SpecialHelper.CanDeleteMPT1343SchemeRows = DeleteTableRowsHelper.Instance.CanDeleteMPT1343SchemeRows;
                G2SpecialHelper.CanAddTableParam = LorbenoNameDupicateRelationRuleHelper.Instance.CanAddTableParam;
                G2SpecialHelper.CanDeleteFolders = TMODGNAToFolderDGNASpecifiedFolderHelper.Instance.CanDeleteFolders;

                #endregion G2SpecialHelper
            }
            catch (Exception ex)
            {
                // When a step fails, the steps after it are not run, and registrations made before
                // it stay in place.
                LogBuilder.Logger.Error(@"GaltaViaPlug error",ex);
            }
        }
    }
}
