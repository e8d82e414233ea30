/*
 * Makes the first initiative parameter of an IXSANIX link a string edit box limited to 8
 * characters and checked by a letters-and-digits pattern, with input-method switching turned off;
 * the passive parameters themselves are returned untouched.
 */
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.Entities;
using WELRITO.DataManager;
using System.Collections.Generic;
using System.Linq;
namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    /// <summary>
    /// 将主动参数设置为只允许输入数字和字母的编辑框，长度为8。
    /// </summary>
    public class EncryptionCardID : ComlpexRuleBase
    {
        /// <summary>
        /// This rule applies to the IXSANIX product type.
        /// </summary>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }

        public override int GetLinkType()
        {
            return (int)InnerLinkTypeEnum.EncryptionCardID;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // The passive list and the configured passive collection must both be non-empty, even
            // though only the initiative parameter is changed.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                !initiativeParamBases.Any() || !passivityParamBases.Any() || relation.PassivityParamCollection == null || !relation.PassivityParamCollection.Any())
            {
                return null;
            }
            // Only the first initiative parameter is set up; any others are left as they are.
            ParamBase initiativeParam = initiativeParamBases.FirstOrDefault();
            if (initiativeParam == null)
            {
                return null;
            }
            initiativeParam.SetUiType(ParamUiType.EditString);
            // The pattern and the length of 8 are set together, so both apply to what is typed.
            initiativeParam.RegexString = this.regexLimit;
            initiativeParam.Len = 8;
            initiativeParam.CanChangeInputMethod = false;
            return passivityParamBases;
        }
        /// <summary>
        /// The pattern has no start anchor and needs a run of at least eight ASCII letters or
        /// digits at the end of the text.
        /// </summary>
        private readonly string regexLimit = @"[0-9A-Za-z]{7,8}[0-9A-Za-z]+$";
    }
}
