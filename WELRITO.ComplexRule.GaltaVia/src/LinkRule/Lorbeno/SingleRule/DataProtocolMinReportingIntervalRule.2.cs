/*
 * Ties the passive parameter at index 0 to the initiative parameter at index 0. When that
 * initiative parameter is changed to "0", the passive value becomes "0"; when it is changed to
 * "1", the passive value becomes "128". Other values, changes to other parameters and any source
 * other than a parameter change leave the passive value alone. A null return means nothing was
 * set; otherwise the passed passive collection is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.ComplexRule;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.SingleRule
{
    public class DataProtocolMinReportingIntervalRule : ComlpexRuleBase
    {
        /// <summary>
        /// 产品类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Lorbeno;
        }

        /// <summary>
        /// 业务类型
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 4030;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args,TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || template == null)
            {
                return null;
            }
            //被动参数修改设置【如被动参数初始化,忽视】
            if (args != null && args.Source != UpdateSource.ParamChanged)
            {
                // Row changes and other sources return here; a null args passes this check but
                // returns at the later null test.
                return null;
            }
            //主参数
            ParamBase initiativeParamBase = initiativeParamBases.FirstOrDefault(
                x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(p=>p.Index == 0).ParamId);

            //被动参数
            ParamBase passivityParamBase = passivityParamBases.FirstOrDefault(
                u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            
            if (args == null)
            {
                return null;
            }
            if (args.Source == UpdateSource.ParamChanged)
            {
                ValueChangedArgs rowArgs = args as ValueChangedArgs;
                // Edits to any other initiative parameter do not touch the passive value.
                if (rowArgs.CurrentParamBase.Id != relation.InitiativeParamCollection.FirstOrDefault(p=>p.Index == 0).ParamId)
                {
                    return null;
                }
                // Both sides are compared and set as strings. For example, "0" gives "0", "1"
                // gives "128", and a value such as "2" leaves the passive value as it was.
                if (initiativeParamBase.Value.Equals("0"))
                {
                    passivityParamBase.Value = "0";
                }
                else if (initiativeParamBase.Value.Equals("1"))
                {
                    passivityParamBase.Value = "128";
                }
            }

            // Returned even when the value was neither "0" nor "1" and nothing changed.
            return passivityParamBases;
        }
    }
}
