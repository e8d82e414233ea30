/*
 * Copies the display value of a linked initiative parameter into a passive parameter when values
 * come from the device. When the rule runs without arguments, it disables the passive parameter
 * instead. Any other update source returns null before either parameter is looked up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.DataBaseService;

namespace WELRITO.ComplexRule.LinkRule.AP
{
    /// <summary>
    /// ROIP User Name变化但ID不变的互动
    /// </summary>
    public class ROIPUserNameIDRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IP322;
        }

        public override int GetLinkType()
        {
            return (int)ComplexRuleType.ROIPUserNameIDRule;
        }


        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            //如果互动参数Collection为空或者没有互动参数
            if (initiativeParamBases == null ||
                passivityParamBases == null ||
                relation == null ||
                template == null
               )
            {
                return null;
            }

            // Only a null args or a device load gets past this check.
            if (args != null && args.Source != UpdateSource.LOAD_FROM_DEVICE) {
                return null;
            }

            //互动参数
            var initial = initiativeParamBases.FirstOrDefault(x => x.Id
                == relation.InitiativeParamCollection.FirstOrDefault(p => p.Index == 0).ParamId);

            //被动参数
            var passity = passivityParamBases.FirstOrDefault(x => x.Id
                == relation.PassivityParamCollection.FirstOrDefault(p => p.Index == 0).ParamId);

            // Both parameters are resolved by matching the ids at index 0 of the link's initiative
            // and passive collections; if either is absent, nothing changes.
            if (initial == null || passity == null)
            {
                return null;
            }

            // With no args, the passive parameter is switched off and null is returned instead of
            // the collection.
            if (args == null) {
                passity.Enable = false;
                return null;
            }

            //设备上传的值变化
            if (args.Source == UpdateSource.LOAD_FROM_DEVICE)
            {
                // A device load acts only when the changed parameter is the initiative one;
                // changes to any other parameter leave the passive value as it is.
                if ((args as ValueChangedArgs).CurrentParamBase.Id != initial.Id)
                {
                    return null;
                }

                // The UiValue, not the raw Value, is written into the passive parameter through
                // SetRamValue.
                string strThroughtValue = initial.UiValue;
                passity.SetRamValue(strThroughtValue,false);
            }
            return passivityParamBases;
        }
    }
}
