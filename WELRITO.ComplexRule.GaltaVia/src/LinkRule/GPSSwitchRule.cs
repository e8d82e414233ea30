/*
 * Turns a set of parameters on or off from a single switch value. The switch is the initiative
 * parameter named by the relation's index-0 entry. When its value is exactly "1", every non-null
 * passive parameter is enabled; any other value disables them. The rule returns null and changes
 * nothing when any input is null or empty, or when no template is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule.LinkRule
{
    /// <summary>
    /// 主参数、第二参数和第三参数GPS SWITCH被启用
    /// 联动时开关参数：LS_USE_CODE
    /// 被联动参数：FS_GPS_SWITCH_STATE FS_GPS_PRIMARY_EQUIP_ID
    /// </summary>
    public class GPSSwitchRule:ComlpexRuleBase
    {
        /// <summary>
        /// This rule identifies itself with the constant 4 and belongs to no product type.
        /// </summary>
        public override int GetLinkType()
        {
            return 4;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.NULL;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, BaseSourceArgs args,TemplateBase template = null)
        {
            // Missing or empty collections, or a missing relation, stop the rule before any
            // parameter is touched.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                  !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            if (template == null)
            {
                return null;
            }

            // The comparison is an exact string match, so "1" enables while "0", "true" or " 1"
            // all disable.
            if (initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId).Value == "1")
            {
                // ToList makes a separate list only so ForEach can run; the Enable flag is still
                // set on the same parameter objects the caller holds.
                passivityParamBases.ToList().ForEach(x => { if (x != null) { x.Enable = true; } });
            }
            else
            {
                passivityParamBases.ToList().ForEach(x => { if (x != null) { x.Enable = false; } });
            }

            // The caller gets back the same collection it passed in, now carrying the new Enable
            // flags.
            return passivityParamBases;
        }
    }
}
