/*
 * Ties one passive parameter to the index-0 initiative parameter. When that parameter changes to
 * "0", the passive value becomes "0". When it changes to "1", the passive value becomes "128".
 * Calls with no args, from another source, or for another parameter return null and change
 * nothing.
 */
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using System.Collections.Generic;
using System.Linq;
using DotNet.Language;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.SingleRule
{
    /// <summary>
    /// 数据协议最小上报间隔 & 数据激活状态显示\数据协议ACK应答
    /// </summary>
    public class DataProtocolMinReportingIntervalRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.单询呼TFTSB无线补丁站;
        }

        public override int GetLinkType()
        {
            return 4030;
        }


        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {

            // 检查入参是否正确
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || template == null)
            {
                // 入参不正确，不进行处理.
                return null;
            }
            // Null args pass this check but are rejected further down. Any source other than a
            // value change returns null here.
            if (args != null && args.Source != UpdateSource.ValueChanged)
            {
                return null;
            }

            ParamBase initParamBase = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(p => p.Index == 0).ParamId);
            ParamBase pasParamBase = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);

            if (args == null)
            {
                return null;
            }

            if (args.Source == UpdateSource.ValueChanged)
            {
                ValueChangedArgs valueChangedArgs = args as ValueChangedArgs;
                // The args may come from any parameter in the link. Only a change to the index-0
                // initiative parameter is acted on.
                if (valueChangedArgs.CurrentParamBase.Id != relation.InitiativeParamCollection.FirstOrDefault(p => p.Index == 0).ParamId)
                {
                    return null;
                }

                // A value other than "0" or "1" leaves the passive value as it was, while the
                // collection is still returned.
                if (initParamBase.Value.Equals("0"))
                {
                    pasParamBase.Value = "0";
                }
                else if (initParamBase.Value.Equals("1"))
                {
                    pasParamBase.Value = "128";
                }
            }
            return passivityParamBases;
        }


    }
}
