/*
 * Switches one dependent parameter on or off from the values of its trigger parameters whenever
 * the linkage rule runs. It registers as link type 3030 for the QEU_SU3000 product and changes
 * only the first passive parameter's Enable flag, in place.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using DotNet.Language;

namespace WELRITO.ComplexRule
{
	/// <summary>
	/// A passive rule: the passive parameter is enabled only when the first initiative value is "2"
	/// and the last is not "0".
	/// </summary>
	public class HornAndLightAlertRule :ComlpexRuleBase
	{
        /// <summary>获取联动规则的产品类型</summary>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.QEU_SU3000;
        }
        /// <summary>获取联动规则类型</summary>
        public override int GetLinkType()
        {
            return 3030;
        }

        /// <summary>
        /// 被动型：在“资源“改变时,应用联动规则</summary>
        /// <param name="initiativeParamBases">主动方参数集合</param>
        /// <param name="passivityParamBases">被动方参数集合</param>
        /// <param name="relation">联动规则</param>
        /// <param name="args">引发的系统更新类型参数</param>
        /// <param name="template">启动规则来源模组</param>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args,
            TemplateBase template = null)
        {
            // Missing or empty collections give null, which leaves the parameters unchanged.
            if (null == initiativeParamBases || null == passivityParamBases ||
               null == relation)
            {
                return null;
            }
            if (!initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }


            var Param = initiativeParamBases.FirstOrDefault();
            // With a single initiative parameter, first and last are the same element, so a value
            // of "2" alone enables the passive parameter.
            var Param2 = initiativeParamBases.LastOrDefault();

            var Pparam = passivityParamBases.FirstOrDefault();


            if (Param.Value == "2" && Param2.Value != "0")
            {
                Pparam.Enable = true;
            }
            else
            {
                Pparam.Enable = false;
            }
            // The whole passive collection is returned, not only the parameter that was changed.
            return passivityParamBases;
        }
	}
}
