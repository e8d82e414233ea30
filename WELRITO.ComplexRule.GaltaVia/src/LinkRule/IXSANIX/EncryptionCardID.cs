/*
 * Turns the first initiative parameter into a limited-character text box for an encryption card
 * id. It sets the UI type, a regex, a length of 8, and turns off input-method changes. These
 * settings are written on every call, and the passive parameters are returned unchanged as the
 * affected set.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Controls;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    /// <summary>
    /// 加密卡ID 参数规则 
    /// </summary>
    public class EncryptionCardID : ComlpexRuleBase
    {
        #region Private Members

        /// <summary>
        /// 加密卡ID的正则表达式
        /// </summary>
        private readonly string regexLimit = "[0-9A-Za-z]{7,8}[0-9A-Za-z]+$";
        #endregion

        #region ComlpexRuleBase Members

        /// <summary>
        /// 获取业务类型
        /// </summary>
        /// <returns>业务类型</returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Radios_Aviation;
        }

        /// <summary>
        /// 规则类型
        /// </summary>
        /// <returns>规则类型</returns> 
        public override int GetLinkType()
        {
            return 2045;
        }

        /// <summary>
        /// 被动参数关联逻辑
        /// </summary>
        /// <param name="initiativeParamBases">主动参数</param>
        /// <param name="passivityParamBases">被动参数</param>
        /// <param name="relation">复杂规则</param>
        /// <param name="args">传输参数</param>
        /// <param name="template">当前模板</param>
        /// <returns>被关联的参数集合</returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            //传入的参数不正确则不作处理
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() ||
                !passivityParamBases.Any() || relation.PassivityParamCollection == null || !relation.PassivityParamCollection.Any())
            {
                return null;
            }
            ParamBase encryptionCardParamBase = initiativeParamBases.FirstOrDefault();
            if(null==encryptionCardParamBase)
            {
                // When there is no initiative parameter, the rule returns null before anything is
                // set.
                return null;
            }
            encryptionCardParamBase.SetUiType(ParamUiType.TextBoxWithLimitedChars);
            // The pattern needs at least eight letters or digits at the end of the text: {7,8}
            // followed by at least one more. For example, "A1B2C3D4" matches, but the
            // seven-character "A1B2C3D" does not. The start of the pattern is not anchored.
            encryptionCardParamBase.RegexString = regexLimit;
            // A length of 8 equals the shortest length the pattern accepts.
            encryptionCardParamBase.Len = 8;
            encryptionCardParamBase.CanChangeInputMethod = false;

            return passivityParamBases;
        }

        #endregion
    }
}
