using System.Collections.Generic;
using WELRITO.DataBaseService;
using WELRITO.Config;
using WELRITO.Data;
using CommonBase.BaseDefine;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.ComplexRule.LinkRule.Common;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.GroupRelational
{
    /// <summary>
    /// Folder-name duplicate check for the Lorbeno DRANONO table under link type 4255. All logic lives in
    /// the shared FolderNameDupicateRelationRule, which receives this rule as its last argument.
    /// </summary>
    public class LorbenoDRANONOFolderNameDupicateRelationRule : ComlpexRuleBase
    {
        FolderNameDupicateRelationRule relationrule = new FolderNameDupicateRelationRule();

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Lorbeno;
        }

        public override int GetLinkType()
        {
            return 4255;
        }


        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, WELRITO.Config.ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            return relationrule.AppliedPassivityParamRule(initiativeParamBases, passivityParamBases, relation, args, template, this);
        }
    }
}
