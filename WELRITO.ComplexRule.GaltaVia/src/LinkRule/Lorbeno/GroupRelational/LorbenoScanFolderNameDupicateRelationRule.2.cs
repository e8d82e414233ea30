/*
 * Declares a TFT_SB complex link rule whose link type is the LorbenoScan_NO folder-name duplicate
 * type, and delegates its passive-parameter handling to a shared helper. The helper receives this
 * rule instance together with the relation, arguments and template, and its return value is passed
 * straight back to the caller. The two overrides only report constants.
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
    public class LorbenoScanFolderNameDupicateRelationRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.TFT_SB;
        }

        public override int GetLinkType()
        {
            return (int)FolderNameDupicateType.LorbenoScan_NO;
        }

        /// <summary>
        /// Same shared helper as the DRANONO and DMO rules; only the link type differs.
        /// </summary>
        Common.FolderNameDupicateRelationRule relationrule = new Common.FolderNameDupicateRelationRule();
        /// <summary>
        /// This override does no work of its own. The helper's result, which may be null, is
        /// returned directly, so any change in behaviour belongs in the helper class.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, 
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            return relationrule.AppliedPassivityParamRule(initiativeParamBases, passivityParamBases, relation, args, template, this);
        }
    }
}
