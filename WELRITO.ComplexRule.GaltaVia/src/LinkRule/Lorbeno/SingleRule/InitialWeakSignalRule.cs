/*
 * Requires the initial strongest signal (initiative index 1) to be at least 6 above the initial
 * weakest signal (initiative index 0) whenever either of them changes. If the gap is smaller, a
 * notice is raised and the changed parameter is given ChangedValue from the args. Passive
 * parameters are never modified. Any call that is not a value change returns them as given.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.SingleRule
{
    /// <summary>
    /// 初始最弱信号，初始最强信号
    /// </summary>
    public class InitialWeakSignalRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.单询呼TFTSB无线补丁站;
        }

        public override int GetLinkType()
        {
            return 4264;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // 检查入参是否正确
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                // 入参不正确，不进行处理.
                return null;
            }
            // Both lookups assume the mapping holds indexes 0 and 1 and that the matching
            // parameters are in the supplied collection. Their Id and Value are read below without
            // null checks.
            ParamBase InitialWeakSignalParamBase =
                  initiativeParamBases.FirstOrDefault(
                      u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);

            ParamBase InitialstrongSignalParamBase =
                   initiativeParamBases.FirstOrDefault(u =>
                       u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);

            if (args is ValueChangedArgs)
            {
                ValueChangedArgs eChangedArgs = args as ValueChangedArgs;

                int initialWeakSignalParamBaseCode;

                int parameterIndex = eChangedArgs.CurrentParamBase.Id;
                // A change to any other parameter in the link passes straight through to the
                // return below.
                if (parameterIndex == InitialWeakSignalParamBase.Id || parameterIndex == InitialstrongSignalParamBase.Id)
                {
                    // Both values are parsed with int.Parse, so a non-numeric or empty value
                    // throws here. For example, strong 10 and weak 4 give 6, which is accepted,
                    // while strong 10 and weak 5 give 5, which triggers the notice.
                    initialWeakSignalParamBaseCode = int.Parse(InitialstrongSignalParamBase.Value) - int.Parse(InitialWeakSignalParamBase.Value);
                    if (initialWeakSignalParamBaseCode >= 6)
                    {
                        return passivityParamBases;
                    }
                    else
                    {
                        MessageEventArgs e = new MessageEventArgs(string.Format(LanguagePackage.FindKey("StrongOrWeakSignal")), MessageTypeEnum.Notice);
                        OnMessageHandler(e);
                        // Only the parameter that changed is reset. The other one of the pair
                        // keeps its current value.
                        eChangedArgs.CurrentParamBase.Value = eChangedArgs.ChangedValue;
                    }
                }

                return passivityParamBases;
            }

            return passivityParamBases;
        }
    }
}
