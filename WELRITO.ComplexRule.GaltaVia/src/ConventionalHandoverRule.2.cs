/*
 * Switches the enabled state of AT call handover parameters based on three initiative values. A
 * handover setting of "0" disables the auto-contact type, number and alias, the contact parameter
 * and the call number parameter, and any other value enables them. A call number indicator of "1"
 * then forces the call number to "1" and disables it. Finally the contact value ("0", "1" or "2")
 * decides whether the hash and star key parameters are enabled. The parameters are changed in
 * place and the passive collection is returned.
 */
using DotNet.Language;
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
    /// AT通话交接联动规则
    /// </summary>
    public class ConventionalHandoverRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.G2CPS;
        }

        public override int GetLinkType()
        {
            return 2089;
        }

        /// <summary>
        /// Unlike the other contact rules, this method never reads args, so it runs the same way
        /// for every update source.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            var handoverSetting = initiativeParamBases.FirstOrDefault(p => p.Id == relation.InitiativeParamCollection.FirstOrDefault(q => q.Index == 1).ParamId);

            //auto contact setting
            var autoContactTypeParamLink = passivityParamBases.FirstOrDefault(p => p.Id == relation.PassivityParamCollection.FirstOrDefault(q => q.Index == 0).ParamId);
            var autoContactNoParamLink = passivityParamBases.FirstOrDefault(p => p.Id == relation.PassivityParamCollection.FirstOrDefault(q => q.Index == 1).ParamId);
            var autoContactAliasParamLink = passivityParamBases.FirstOrDefault(p => p.Id == relation.PassivityParamCollection.FirstOrDefault(q => q.Index == 2).ParamId);

            //handover setting
            var actSettingCallNoIndParamLink = initiativeParamBases.FirstOrDefault(p => p.Id == relation.InitiativeParamCollection.FirstOrDefault(q => q.Index == 0).ParamId);
            var actSettingCallNoParamLink = passivityParamBases.FirstOrDefault(p => p.Id == relation.PassivityParamCollection.FirstOrDefault(q => q.Index == 4).ParamId);
            var actSettingHashParamLink = passivityParamBases.FirstOrDefault(p => p.Id == relation.PassivityParamCollection.FirstOrDefault(q => q.Index == 5).ParamId);
            var actSettingStarParamLink = passivityParamBases.FirstOrDefault(p => p.Id == relation.PassivityParamCollection.FirstOrDefault(q => q.Index == 6).ParamId);
            var actSettingContactLink = initiativeParamBases.FirstOrDefault(p => p.Id == relation.InitiativeParamCollection.FirstOrDefault(q => q.Index == 2).ParamId);


            // Any value other than "0" counts as on. For example, "1" and "2" both enable the five
            // parameters.
            if (handoverSetting.Value == "0")
            {
                autoContactTypeParamLink.Enable = false;
                autoContactNoParamLink.Enable = false;
                autoContactAliasParamLink.Enable = false;
                actSettingContactLink.Enable = false;
                actSettingCallNoParamLink.Enable = false;
            }
            else
            {
                autoContactTypeParamLink.Enable = true;
                autoContactNoParamLink.Enable = true;
                autoContactAliasParamLink.Enable = true;
                actSettingContactLink.Enable = true;
                actSettingCallNoParamLink.Enable = true;
            }

            // This step runs after the on/off step, so it overrides that step. With handover on
            // and the indicator at "1", the call number ends up as "1" and disabled. With any
            // other indicator, the value is left alone and the enabled state set above stays.
            if (actSettingCallNoIndParamLink.Value == "1")
            {
                actSettingCallNoParamLink.Value = "1";
                actSettingCallNoParamLink.Enable = false;
            }

            //设置键盘显示
            if (actSettingContactLink.Value == "0")
            {
                actSettingHashParamLink.Enable = false;
                actSettingStarParamLink.Enable = false;
            }
            else if (actSettingContactLink.Value == "1")
            {
                actSettingHashParamLink.Enable = false;
                actSettingStarParamLink.Enable = true;
            }
            else if (actSettingContactLink.Value == "2")
            {
                actSettingHashParamLink.Enable = true;
                actSettingStarParamLink.Enable = true;
            }
            return passivityParamBases;
        }
    }
}
