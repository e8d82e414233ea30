/*
 * Enables or disables four passive encryption-service parameters from two initiative values, a
 * service type and a dynamic-grouping flag. In two of the branches it also sets the RAM value of
 * each disabled parameter to "0". The rule runs when args is null or when its Source is
 * UpdateSource.KeyListRule. With null args the parameters are still changed, but null is returned.
 * Parameter ids come from the relation's Index entries and are matched to the given collections by
 * Id.
 */
using WELRITO.ComplexRule.LinkRuleBase;
using WELRITO.Data;
using WELRITO.Config;

using System;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    /// <summary>
    /// 加密服务
    /// </summary>
    public class EncryptServiceRule : ComlpexRuleBase
    {
        #region implemented members of ILinkRule

        public override int GetLinkType()
        {
            const int type = 2085;
            return type;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.EncryptKeyList;
        }
        public override void SetSerialNumber()
        {
            SerialNumber = 1;
        }
        #endregion

        #region override ComplexRuleBase
        protected override System.Collections.Generic.ICollection<WELRITO.Data.BusinessData.ParamBase> AppliedPassivityParamRule(System.Collections.Generic.ICollection<WELRITO.Data.BusinessData.ParamBase> initiativeParamBases, System.Collections.Generic.ICollection<WELRITO.Data.BusinessData.ParamBase> passivityParamBases, WELRITO.Config.ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, WELRITO.Data.BusinessData.TemplateBase template = null)
        {
            // Empty or null collections, or a relation without passive entries, return null before
            // anything is changed.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null
                || initiativeParamBases.Any() == false || passivityParamBases.Any() == false
                || relation.PassivityParamCollection == null || relation.PassivityParamCollection.Any() == false)
            {
                return null;
            }

            // Events from any source other than KeyListRule are ignored. Null args fall through
            // and are handled like KeyListRule events.
            if (args != null && args.Source != UpdateSource.KeyListRule)
            {
                return null;
            }
            // Initiative Index 0 gives the service type and Index 1 the dynamic-grouping flag.
            // Passive Index 0 to 3 give the E2EE indicator, key selection number, Roip and
            // PROIP-required parameters.
            var initiativeParamBaseServiceType = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 0).ParamId);
            var initiativeParamBaseDynamicGroupingCalculation = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 1).ParamId);

            var passivityParamBaseWithoutE2EEIndicator = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 0).ParamId);
            var passivityParamBaseKeySelectionNumber = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 1).ParamId);
            var passivityParamBaseRoip = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 2).ParamId);
            var passivityParamBaseRoipPROIPRequired = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 3).ParamId);

            // If any of the six parameters is missing from the collections, null is returned and
            // no parameter is changed.
            if (initiativeParamBaseServiceType == null || initiativeParamBaseDynamicGroupingCalculation == null
                || passivityParamBaseWithoutE2EEIndicator == null || passivityParamBaseKeySelectionNumber == null
                || passivityParamBaseRoip == null || passivityParamBaseRoipPROIPRequired == null
                )
            {
                return null;
            }

            // Service type "0" takes priority over the grouping flag: all four parameters are
            // disabled and their RAM values set to "0", whatever the grouping value is.
            if (initiativeParamBaseServiceType.Value.Equals("0"))
            {
                passivityParamBaseWithoutE2EEIndicator.Enable = false;
                passivityParamBaseWithoutE2EEIndicator.SetRamValue("0");
                passivityParamBaseKeySelectionNumber.Enable = false;
                passivityParamBaseKeySelectionNumber.SetRamValue("0");
                passivityParamBaseRoip.Enable = false;
                passivityParamBaseRoip.SetRamValue("0");
                passivityParamBaseRoipPROIPRequired.Enable = false;
                passivityParamBaseRoipPROIPRequired.SetRamValue("0");
            }
            else if (initiativeParamBaseDynamicGroupingCalculation.Value.Equals("1"))
            {
                // Grouping "1" disables and sets to "0" the E2EE indicator and the key selection
                // number, while both Roip parameters become editable.
                passivityParamBaseWithoutE2EEIndicator.Enable = false;
                passivityParamBaseWithoutE2EEIndicator.SetRamValue("0");
                passivityParamBaseKeySelectionNumber.Enable = false;
                passivityParamBaseKeySelectionNumber.SetRamValue("0");
                passivityParamBaseRoip.Enable = true;
                passivityParamBaseRoipPROIPRequired.Enable = true;
            }
            else if (initiativeParamBaseDynamicGroupingCalculation.Value.Equals("0"))
            {
                // Grouping "0" turns this the other way round. The Roip pair is disabled but keeps
                // its current values, unlike the branches above.
                passivityParamBaseRoip.Enable = false;
                passivityParamBaseRoipPROIPRequired.Enable = false;
                passivityParamBaseWithoutE2EEIndicator.Enable = true;
                passivityParamBaseKeySelectionNumber.Enable = true;
            }
            else
            {
                // Any other grouping value, including an empty one, enables all four parameters.
                passivityParamBaseRoip.Enable = true;
                passivityParamBaseRoipPROIPRequired.Enable = true;
                passivityParamBaseWithoutE2EEIndicator.Enable = true;
                passivityParamBaseKeySelectionNumber.Enable = true;
            }
            // The Enable and RAM changes above stay in place even though a call without args
            // returns null.
            if (args == null)
            {
                return null;
            }
            return passivityParamBases;
        }

        #endregion
    }
}
