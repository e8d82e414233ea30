/*
 * Marks parameters of AP link type 1001 as address fields. It collects every parameter Id in the
 * relation's initiative collection and picks the passive parameters that have those Ids. Each of
 * them is switched to the address-check edit control, and null is returned in all cases.
 * ValidateString separately checks an address string against the two patterns below and reports
 * the result as an ErrorTypeEnum value.
 */
using DotNet.Language;

using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;

using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule
{
    public class NrmAddressRule : ComlpexRuleBase
    {
        private const bool _canChangeInputMethod = false;

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.AP;
        }

        public override int GetLinkType()
        {
            return 1001;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args,
            TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            var initiativeParam = relation.InitiativeParamCollection.Select(x => x.ParamId).ToList();
            if (initiativeParam == null)
            {
                return null;
            }

            // Matching is by Id only, so passive parameters whose Id is not listed among the
            // initiative entries keep their UI type.
            var ramList = passivityParamBases.Where(x => initiativeParam.Contains(x.Id)).Distinct().ToList();
            if (ramList == null)
            {
                return null;
            }

            ramList.ForEach(x => { x.SetUiType(ParamUiType.EditControlWithAddressCheck); });

            return null;
        }

        /// <summary>
        /// 验证输入源是否合法
        /// </summary>
        /// <param name="paramBase">参数对象</param>
        /// <returns>验证结果</returns>
        private ValidateResult ValidateString(ParamBase paramBase)
        {
            ValidateResult result = new ValidateResult();
            if (paramBase == null) //为空，则直接返回正确。（范围为空，容许）
            {
                return result;
            }
            
            // Empty or whitespace text is reported as 一不合法 and text longer than paramBase.Len as
            // 工程不存在, before any pattern is tried.
            string inputStr = paramBase.CurrentValue.ToString();
            if (inputStr == null || string.IsNullOrEmpty(inputStr) || string.IsNullOrWhiteSpace(inputStr))
            {
                //内容为空，不合法。
                result.ErrorType = ErrorTypeEnum.一不合法;
                return result;
            }
            else if (inputStr.Length > paramBase.Len)
            {
                //超出长度限制，不合法
                result.ErrorType = ErrorTypeEnum.工程不存在;
                return result;
            }

            Regex ipRegexString = new Regex(this.ipRegexString);
            Regex domainRegexString = new Regex(this.domainRegexString);

            var regexList = new List<Regex> { ipRegexString, domainRegexString };

            //检验利用正则表达式检测验证，如果匹配成功，直接返回有效结果。
            foreach (Regex item in regexList)
            {
                if (item.IsMatch(inputStr))
                {
                    if (string.IsNullOrEmpty(item.Replace(inputStr, "")))
                    {
                        result.ErrorType = ErrorTypeEnum.正常;
                        return result;
                    }
                }
            }

            result.ErrorType = ErrorTypeEnum.重复;
            return result;
        }

        /// <summary>
        /// Dotted IPv4 with each octet from 0 to 255, followed by a required port of one to five
        /// digits.
        /// </summary>
        private readonly string ipRegexString =
             "((?:(?:(25[0-5]|2[0-4]\\d|(1\\d{2})|([1-9]?\\d)))\\.){3}(?:(25[0-5]|2[0-4]\\d|(1\\d{2})|([1-9]?\\d)))(:\\d{1,5}))";

        /// <summary>
        /// A label containing at least one letter, a middle label, and a letters-only last label,
        /// again with a required port.
        /// </summary>
        private readonly string domainRegexString =
            @"([a-zA-Z0-9]*[a-zA-Z]+[a-zA-Z0-9]*)+\.[a-zA-Z0-9]+\.[a-zA-Z]+(:\d{1,5})";
    }
}
