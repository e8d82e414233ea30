/*
 * Marks the parameters shared between the passive set and the relation's initiative links as
 * dynamic UI. The rule always returns null, whatever the outcome. A private validator checks an
 * address against two patterns, an IPv4 address with a port and a dotted domain name with a port.
 * It reports an empty value, a value that is too long, a valid value or a format error.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;


namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 补充对话框规则
    /// 新建：2013-08-06
    /// </summary>
    public class NrmAddressRule : ComlpexRuleBase
    {
        private const bool _canChangeInputMethod = false;
        private string ipRegexString =
               @"((?:(?:(25[0-5]|2[0-4]\d|(1\d{2})|([1-9]?\d)))\.){3}(?:(25[0-5]|2[0-4]\d|(1\d{2})|([1-9]?\d)))(:\d{1,5}))";

        private string domainRegexString =
            @"([a-zA-Z0-9]*[a-zA-Z]+[a-zA-Z0-9]*)+\.[a-zA-Z0-9]+\.[a-zA-Z]+(:\d{1,5})";

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.GRBSL2;
        }

        public override int GetLinkType()
        {
            return (int)LinkType.NrmAddress;
        }

        /// <summary>
        /// 对依赖参数应用规则
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(
            ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

           

            // Every initiative ParamId is collected, and passive parameters with those ids receive
            // the Dynamic UI type. Passive parameters not named by the relation are left alone.
            var eventIdList = relation.InitiativeParamCollection.Select(x => x.ParamId).ToList();
            if(eventIdList==null)
            {
                return null;
            }
            var eventRecord = passivityParamBases.Where(x => eventIdList.Contains(x.Id)).Distinct().ToList();
            if (eventRecord == null)
            {
                return null;
            }

           eventRecord.ForEach(x=>
           {
               x.SetUiType(ParamUiType.Dynamic);
           });
           
            return null;
        }
       
        /// <summary>
        /// The checks run in a fixed order: null parameter, blank value, length beyond Len, then
        /// the regexes. A null parameter returns a fresh result with no ErrorType assigned here.
        /// </summary>
        private ValidateResult ValidateString(ParamBase paramBase)
        {
            ValidateResult validateResult = new ValidateResult();
            if (paramBase == null)
            {
                return validateResult;
            }
            var value = paramBase.CurrentValue.ToString();
            if (value == null || string.IsNullOrEmpty(value) || string.IsNullOrWhiteSpace(value))
            {
                validateResult.ErrorType = ErrorTypeEnum.IsNull;
                return validateResult;
            }
            if (value.Length > paramBase.Len)
            {
                validateResult.ErrorType = ErrorTypeEnum.OutLength;
                return validateResult;
            }

            var ipRegex = new Regex(ipRegexString);
            var domainRegex = new Regex(domainRegexString);

            List<Regex> regexList = new List<Regex>();
            regexList.Add(ipRegex);
            regexList.Add(domainRegex);

            foreach (var regex in regexList)
            {
                if (regex.IsMatch(value) && string.IsNullOrEmpty(regex.Replace(value, "")))
                {
                    validateResult.ErrorType = ErrorTypeEnum.OK;
                    return validateResult;
                }
            }

            validateResult.ErrorType = ErrorTypeEnum.FormatError;
            return validateResult;
        }
       


    }
}
