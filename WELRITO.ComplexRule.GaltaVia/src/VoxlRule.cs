/*
 * A link rule (type 20140, project product) that runs only for templates whose model number passes
 * IsS35. The parameter path requires ValueChangedArgs and copies the changed value onto the first
 * passive parameter. The block path runs only when args is null and writes the first initiative
 * value into parameter 3898 of the first passive block. Every rejected case returns null.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.ComplexRule;
using WELRITO.Config;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule
{
    public class VoxlRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 20140;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Project;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any()||!passivityParamBases.Any() || args == null)
            {
                return null;
            }
            var arg = args as ValueChangedArgs;
            if (arg == null)
            {
                return null;
            }

            if (!template.ModelNumber.IsS35())
            {
                return null; 
            }
            // The value comes from the args' CurrentParamBase, not from initiativeParamBases, and
            // only the first passive parameter is written.
            passivityParamBases.First().Value = arg.CurrentParamBase.Value;
            return passivityParamBases;
        }

        protected override ICollection<WELRITO.Data.BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<WELRITO.Data.BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any()||!passivityBlockDatas.Any() )
           {
               return null;
           }
           // Unlike the parameter path, the block path proceeds only when no args are supplied.
           if (args != null)
           {
               return null;
           }
           if (!template.ModelNumber.IsS35())
           {
               return null;
           }

           var tempParam = initiativeParamBases.First();

           passivityBlockDatas.First().Params.First(x => x.Id == 3898).Value = tempParam.Value;
           // The block is changed in place, and the returned list is empty rather than the
           // modified blocks.
           return new List<WELRITO.Data.BlockData>();
        }
    }
}
