/*
 * Declares a TFT_SB complex link rule whose link type is the LorbenoDRANONO_NO folder-name
 * duplicate type. Its AppliedPassivityParamRule passes every argument, plus the rule itself, to a
 * shared folder-name duplicate helper and returns that result as is. The overrides are the only
 * members that set it apart from its DMO and Scan siblings.
 */
using System.Collections.Generic;

using WELRITO.DataManager;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Config;
using CommonBase.BaseDefine;
using DotNet.Language;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.GroupRelational
{
    /// <summary>
    /// 规则配置在PM数据中：PMWMACHGrpDTMFTemplateName;PMWMACHTxDMOThemeName;PMWMACHRxDMOThemeName;
    /// 特别注意：三个规则只有第一个在G2Config存在，其他两个规则2级站点不存在，需要写入
    /// </summary>
    public class LorbenoDRANONOFolderNameDupicateRelationRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.TFT_SB;
        }

        public override int GetLinkType()
        {
            return (int)FolderNameDupicateType.LorbenoDRANONO_NO;
        }

        /// <summary>
        /// Each rule object creates its own helper instance, and this class keeps no other state.
        /// </summary>
        Common.FolderNameDupicateRelationRule relationrule = new Common.FolderNameDupicateRelationRule();
        /// <summary>
        /// Any null checks on the arguments happen inside the helper, because nothing is validated
        /// here before the call.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, 
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // The shared rule is distinguished from the DMO and Scan variants only by the DRANONO link
            // type.
            return relationrule.AppliedPassivityParamRule(initiativeParamBases, passivityParamBases, relation, args, template, this);
        }
    }
}
