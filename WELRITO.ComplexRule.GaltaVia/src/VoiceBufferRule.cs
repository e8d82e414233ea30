/*
 * For rule type 3031, the first passive parameter is locked to "1" unless the first initiative
 * parameter is "0"; no other parameters are read.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Controls;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;
using WELRITO.DataManager;
using WELRITO.Special;

namespace WELRITO.ComplexRule
{
    public class VoiceBufferRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Frame;
        }
        public override int GetLinkType()
        {
            return 3031;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, TemplateBase template = null)
        {

            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any()
                || !passivityParamBases.Any())
            {
                return null;
            }
            var initiativeParam = initiativeParamBases.FirstOrDefault();
            var passivityParam = passivityParamBases.FirstOrDefault();
            // On "0" the passive parameter is enabled and keeps its value. On any other value it
            // is forced to "1" and disabled, so it cannot be changed until the controller returns
            // to "0".
            if (initiativeParam.Value == "0")
            {
                passivityParam.Enable = true;
            }
            else
            {
                passivityParam.Value = "1";
                passivityParam.Enable = false;
            }

            return passivityParamBases;

        }
        
    }
}
