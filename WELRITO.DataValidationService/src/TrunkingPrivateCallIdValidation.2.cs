/*
 * Checks the private-call IDs in the trunking call list table; the constructor sets that table's
 * block id and its private-call column id on the base properties. The override replaces the base
 * type switch and handles only a TableInformation with that BlockId. The rule type comes from the
 * first Trunking rule item through the inherited GetDialRuleType. Each row's call type, read
 * through GetCallType, decides whether the phone-number cell or the private-call ID cell goes to
 * the inherited check.
 */
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using System.Linq;

namespace WELRITO.DataValidationService
{
    /// <summary>
    /// 单呼拨号ID校验
    /// </summary>
    class TrunkingPrivateCallIdValidation : DialIdValidationBase
    {
        /// <summary>
        /// Column ids read from each row: the call-type cell, and the phone-number cell used for
        /// calls by number or by name.
        /// </summary>
        private readonly int _callTypeParamId = 280;
        private readonly int _phoneNumParamId = 1644;
        public TrunkingPrivateCallIdValidation()
        {
            ParamId = 283;
            BlockId = 546;
        }
        public override void ValidationDialId(object destData, FileBusinessData businessData, TemplateBase template)
        {
            if (!(destData is TableInformation))
            {
                return;
            }
            var table = destData as TableInformation;
            //如果验证表Id不是呼叫列表，则直接跳出
            if (table.BlockId != BlockId)
            {
                return;
            }
            // Only the first rule item whose ProductType is Trunking gives the rule parameter id.
            int tempId = DataValidationConfigHelper.Instance.Config.DialRuleItems.FirstOrDefault(x => x.ProductType == DialRuleProductType.Trunking).RuleParamId;
            //呼叫列表规则要从模板中获取，因为不止一个
            var callRuleType = GetDialRuleType(template, businessData, tempId);
            if (callRuleType == null)
            {
                return;
            }
            // Unlike the base routines, earlier GoDialIdValidation entries are not removed here;
            // errors are only added. A row without a call-type cell, with an unreadable call type,
            // or missing the cell to check, ends the loop for all later rows.
            foreach (var item in table.TableData)
            {
                var callTypeParam = item.GetParamInformation(_callTypeParamId);
                if (callTypeParam == null)
                {
                    break;
                }
                var callType = GetCallType(callTypeParam);
                if (callType == null)
                {
                    break;
                }
                //个呼要验证电话号码参数是否符合拨号规则
                if (DialIdType.privateCallByNumber == callType)
                {
                    // Calls by number and calls by name both check the phone-number cell, using
                    // the row's own call type.
                    var phoneParam = item.GetParamInformation(_phoneNumParamId);
                    if (phoneParam == null)
                    {
                        break;
                    }
                    if (!ValidationDialId(phoneParam.Id, phoneParam.Value, callRuleType.Value, callType.Value))
                    {
                        phoneParam.ValidationResult.ValidationErrors.Add(DataValidationResultType.GoDialIdValidation);
                    }
                }
                else if (DialIdType.privateCallByName == callType)
                {
                    var phoneParam = item.GetParamInformation(_phoneNumParamId);
                    if (phoneParam == null)
                    {
                        break;
                    }
                    if (!ValidationDialId(phoneParam.Id, phoneParam.Value, callRuleType.Value, callType.Value))
                    {
                        phoneParam.ValidationResult.ValidationErrors.Add(DataValidationResultType.GoDialIdValidation);
                    }
                }
                else
                {
                    // Any other call type checks the private-call ID cell named by ParamId.
                    var privateCallIdParam = item.GetParamInformation(ParamId.Value);
                    if (privateCallIdParam == null)
                    {
                        break;
                    }
                    if (!ValidationDialId(privateCallIdParam.Id, privateCallIdParam.Value, callRuleType.Value, callType.Value))
                    {
                        privateCallIdParam.ValidationResult.ValidationErrors.Add(DataValidationResultType.GoDialIdValidation);
                    }
                }
            }
        }
    }
}
