/*
 * Enables or disables a chain of GPS parameters. A value of "0" in the first initiative item
 * disables the first passive item, and a value of "0" in that passive item disables the last
 * passive item. Any other value enables them.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.ComplexRule.Helper;
using WELRITO.Config;
using WELRITO.Config.Factory;
using WELRITO.Data;
using WELRITO.Data.BlockData;
using WELRITO.Data.BusinessData;
using WELRITO.Data.Factory;
using WELRITO.Data.Global;
using WELRITO.Data.Helpers;
using G2CPS.DataManager.DataProvider;
using G2CPS.DataManager.ResistanceHandle;
using G2CPS.Modules.Language;
using G2CPS.Parse.Idata;


// ReSharper disable once CheckNamespace
namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 常规单GPS (值是：2088)
    /// </summary>
	public class ConventionalSingleGPSRule : ComlpexRuleBase
	{
	    public override LinkProductType GetProdcutType()
	    {
	        return LinkProductType.Convensional_Single_GPS;
	    }

	    public override int GetLinkType()
	    {
	        return 2088;
	    }

		/// <summary>
		/// 当是关联的被动项，被发起项发生变化的规则
		/// </summary>
		/// <param name="initiativeParamBases">发起项参数集合（Items外部定义必选项）</param>
		/// <param name="passivityParamBases">被动项参数集合（Items外部定义必选项）</param>
		/// <param name="relation">上下文关系</param>
		/// <param name="args">Item发生变化的参数</param>
		/// <param name="template"></param>
		/// <returns>被动项参数（一个或多个，有匹配关系）null表示无修改直接使用原被动项参数</returns>
		protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
           ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
	    {
	        // Null inputs or empty collections return null, which leaves the passive parameters
	        // unchanged; the template and args are not needed here.
	        if(initiativeParamBases == null || passivityParamBases == null || relation == null
                || !initiativeParamBases.Any() || !passivityParamBases.Any() )
	        {
	            return null;
	        }

            ParamBase initiativeBase = initiativeParamBases.FirstOrDefault();
            ParamBase passiveBase = passivityParamBases.FirstOrDefault();

	        // With a single passive item, first and last are the same object, so the second check
	        // below sets its final Enable state.
	        var passivityParamBase = passivityParamBases.LastOrDefault();
	        if (initiativeBase.Value == "0")
	        {
                passiveBase.Enable = false;
            }else
                {
                passiveBase.Enable = true;
            }

            // This reads the passive item's own value, not the Enable flag just set, so a disabled
            // item that still holds a nonzero value enables the last item.
            if (passiveBase.Value == "0")
            {
                passivityParamBase.Enable = false;
            }else
            {
                passivityParamBase.Enable = true;
            }
            return passivityParamBases;
        }
	}
}
