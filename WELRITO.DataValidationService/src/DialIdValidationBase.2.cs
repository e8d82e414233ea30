/*
 * Checks dial IDs held in parameters, one-level tables and two-level tables against the dial rule
 * set for the product. The constructor loads the parameter ids and block ids that take part. The
 * public ValidationDialId switches on the data's runtime type, filters by those lists and passes
 * matching data to a param, table or 2D-table routine. Each routine resolves the rule type through
 * GetDialRuleType and the call type through GetCallType, then calls the protected
 * ValidationDialId, and adds GoDialIdValidation to the checked parameter when that returns false.
 * Derived classes reuse GetDialRuleType, GetCallType and the protected check.
 */
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.DataValidationService
{
    /// <summary>
    /// 拨号ID校验
    /// </summary>
    class DialIdValidationBase
    {
        /// <summary>
        /// 拨号参数Id合集
        /// </summary>
        private List<int> _dialParamIds = null;

        /// <summary>
        /// 拨号表Id合集
        /// </summary>
        private List<int> _dialBlockIds = null;

        /// <summary>
        /// 拨号ID
        /// </summary>
        public int? ParamId { get; set; }

        /// <summary>
        /// 拨号ID表ID
        /// </summary>
        public int? BlockId { get; set; }

        /// <summary>
        /// 初始化
        /// </summary>
        public DialIdValidationBase()
        {
            ParamId = null;
            BlockId = null;
            // Both lists are fetched here, once per instance, not on each validation call.
            _dialParamIds = DataValidationConfigHelper.Instance.GetAllBasicDialRuleItems();
            _dialBlockIds = DataValidationConfigHelper.Instance.GetAllTableDialRuleItems();
        }

        /// <summary>
        /// 拨号ID验证
        /// </summary>
        public virtual void ValidationDialId(object destData, FileBusinessData businessData, TemplateBase template)
        {
            // Only three data kinds are handled; any other object returns with nothing changed.
            if (destData is ParamInformation)
            {
                ParamInformation param = destData as ParamInformation;
                if (!_dialParamIds.Contains(param.Id))
                {
                    return;
                }
                // Old Dial and GoDialIdValidation entries are cleared before the check, so a value
                // that now passes loses its stale error. This also happens when the rule or call
                // type later cannot be resolved, which leaves the parameter with no dial error.
                param.ValidationResult.ValidationErrors.RemoveWhere(p => DataValidationResultType.Dial == p);
                param.ValidationResult.ValidationErrors.RemoveWhere(p => DataValidationResultType.GoDialIdValidation == p);
                ValidationParamDialId(template, param, businessData, DataValidationConfigHelper.Instance.GetDialParam(param.Id));
            }
            else if (destData is TableInformation)
            {
                var table = destData as TableInformation;
                if (!_dialBlockIds.Contains(table.BlockId))
                {
                    return;
                }
                // The first DialParam, across all rule items, whose BlockId matches supplies the
                // column id and the call-type parameter id; with none, the table is left
                // unchanged.
                var dialParamItem = DataValidationConfigHelper.Instance.Config.DialRuleItems.SelectMany(x => x.DialParams).FirstOrDefault(x => x.BlockId == table.BlockId);
                if (dialParamItem == null)
                {
                    return;
                }
                ValidationTableDialId(template, table, businessData, dialParamItem);
            }
            else if (destData is Table2DInformation)
            {
                var table2D = destData as Table2DInformation;
                if (!_dialBlockIds.Contains(table2D.BlockId))
                {
                    return;
                }
                // Same lookup as for one-level tables, keyed by the 2D table's BlockId.
                var dialParamItem = DataValidationConfigHelper.Instance.Config.DialRuleItems.SelectMany(x => x.DialParams).FirstOrDefault(x => x.BlockId == table2D.BlockId);
                if (dialParamItem == null)
                {
                    return;
                }
                ValidationTable2DDialId(template, table2D, businessData, dialParamItem);
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// 验证参数类型拨号ID
        /// </summary>
        private void ValidationParamDialId(TemplateBase template, ParamInformation param, FileBusinessData businessData, DialParam dialParamItem)
        {
            // The rule item that owns this parameter names the rule parameter whose value decides
            // the dial rule; if either is missing, no check runs.
            var dialRuleItem = DataValidationConfigHelper.Instance.GetParentItemDialRuleItem(param.Id);
            if (dialRuleItem == null)
            {
                return;
            }
            var ruleType = GetDialRuleType(template, businessData, dialRuleItem.RuleParamId);
            if (ruleType == null)
            {
                return;
            }
            DialIdType? callType;
            callType = null;
            // The call type comes from the file's call-type parameter when that parameter exists
            // and can be read. Otherwise the default configured on the DialParam is used. For
            // example, a value of "Group Call" gives GroupCall, while unrecognised text falls back
            // to dialParamItem.CallType.
            var callTypeParam = businessData.AllParams.FirstOrDefault(p => p.Id == dialParamItem.CallTypeParamId);
            if (callTypeParam != null)
            {
                callType = GetCallType(callTypeParam);
                if (callType == null)
                {
                    callType = dialParamItem.CallType;
                }
            }
            else
            {
                callType = dialParamItem.CallType;
            }

            if (!ValidationDialId(param.Id, param.Value, ruleType.Value, callType.Value))
            {
                param.ValidationResult.ValidationErrors.Add(DataValidationResultType.GoDialIdValidation);
            }
        }

        /// <summary>
        /// 验证1组列表数据拨号ID
        /// </summary>
        private void ValidationTableDialId(TemplateBase template, TableInformation table, FileBusinessData businessData, DialParam dialParamItem)
        {
            // For tables, the rule item is found through the DialParam's column parameter id, and
            // the rule type is resolved once for all rows.
            var dialRuleItem = DataValidationConfigHelper.Instance.GetParentItemDialRuleItem(dialParamItem.ParamId);
            if (dialRuleItem == null)
            {
                return;
            }
            var ruleType = GetDialRuleType(template, businessData, dialRuleItem.RuleParamId);
            if (ruleType == null)
            {
                return;
            }
            // Each row is checked against its own call-type cell. A row that lacks either cell, or
            // has an unreadable call type, ends the loop, so later rows are not checked and keep
            // whatever errors they had.
            foreach (var data in table.TableData)
            {
                var param = data.GetParamInformation(dialParamItem.ParamId);
                if (param == null)
                {
                    break;
                }
                param.ValidationResult.ValidationErrors.RemoveWhere(p => DataValidationResultType.Dial == p);
                // This one-level path also clears earlier GoDialIdValidation results, as do the
                // parameter and two-level paths.
                param.ValidationResult.ValidationErrors.RemoveWhere(p => DataValidationResultType.GoDialIdValidation == p);
                // Clearing happens before the call-type lookup, so a row whose loop ends at this
                // step is left with no dial error.
                var callTypeParam = data.GetParamInformation(dialParamItem.CallTypeParamId);
                if (callTypeParam == null)
                {
                    break;
                }
                var callType = GetCallType(callTypeParam);
                if (callType == null)
                {
                    break;
                }
                if (!ValidationDialId(param.Id, param.Value, ruleType.Value, callType.Value))
                {
                    param.ValidationResult.ValidationErrors.Add(DataValidationResultType.GoDialIdValidation);
                }
            }
        }

        /// <summary>
        /// 验证2组列表数据拨号ID
        /// </summary>
        private void ValidationTable2DDialId(TemplateBase template, Table2DInformation table2D, FileBusinessData businessData, DialParam dialParamItem)
        {
            // Resolved the same way as the one-level path: the rule item comes from the column
            // parameter id, and the rule type is found once for the whole 2D table.
            var dialRuleItem = DataValidationConfigHelper.Instance.GetParentItemDialRuleItem(dialParamItem.ParamId);
            if (dialRuleItem == null)
            {
                return;
            }
            var ruleType = GetDialRuleType(template, businessData, dialRuleItem.RuleParamId);
            if (ruleType == null)
            {
                return;
            }
            // Each inner table's rows are checked like one-level rows. A break leaves only the
            // current inner table, so the next outer entry is still processed.
            foreach (var data in table2D.TablesData)
            {
                foreach (var paramGroup in data.TableData)
                {
                    var param = paramGroup.GetParamInformation(dialParamItem.ParamId);
                    if (param == null)
                    {
                        break;
                    }
                    param.ValidationResult.ValidationErrors.RemoveWhere(p => DataValidationResultType.Dial == p);
                    param.ValidationResult.ValidationErrors.RemoveWhere(p => DataValidationResultType.GoDialIdValidation == p);
                    var callTypeParam = paramGroup.GetParamInformation(dialParamItem.CallTypeParamId);
                    if (callTypeParam == null)
                    {
                        break;
                    }
                    var callType = GetCallType(callTypeParam);
                    if (callType == null)
                    {
                        break;
                    }
                    if (!ValidationDialId(param.Id, param.Value, ruleType.Value, callType.Value))
                    {
                        param.ValidationResult.ValidationErrors.Add(DataValidationResultType.GoDialIdValidation);
                    }
                }
            }
        }

        /// <summary>
        /// 获取拨号规则
        /// </summary>
        protected DialRuleType? GetDialRuleType(TemplateBase template, FileBusinessData businessData, int dialRuleParamId)
        {
            // Returns null at the first missing piece: no rule item uses this rule parameter id,
            // the file has no such parameter, the template has no definition or value range for
            // it, or the range maps the value to an empty string. GetRamData turns the stored
            // value into the text that the analyzers parse.
            if (!DataValidationConfigHelper.Instance.Config.DialRuleItems.Exists(p => p.RuleParamId == dialRuleParamId))
            {
                return null;
            }
            var dialRuleParam = businessData.AllParams.FirstOrDefault(p => p.Id == dialRuleParamId);
            if (dialRuleParam == null)
            {
                return null;
            }
            var dialRuleParamBase = template.GetParamBase(dialRuleParamId);
            if (dialRuleParamBase == null || dialRuleParamBase.CollectionRange == null)
            {
                return null;
            }
            string ruleParamValue = dialRuleParamBase.CollectionRange.GetRamData(dialRuleParam.Value);
            // Rule parameter id 1082 sends the text to the conventional analyzer; any other id
            // goes to the trunking one.
            if (string.IsNullOrEmpty(ruleParamValue))
            {
                return null;
            }
            //常规拨号和集群拨号判断方式略有不同
            return dialRuleParamId == 1082 ? ConventionalDialExtend.AnalyzingDialRuleType(ruleParamValue) : TrunkingDialExtend.AnalyzingDialRuleType(ruleParamValue);
        }

        /// <summary>
        /// 获取Call类型
        /// </summary>
        protected DialIdType? GetCallType(ParamInformation callTypeParam)
        {
            DialIdType tempDial;
            // The value is first parsed as a DialIdType name or number, and a result that is not
            // defined in the enum is dropped. If that gives nothing, the localized or English
            // display texts for private, group and all call are matched exactly. Any other text
            // returns null, which ends the loop in the table paths and is replaced by the
            // configured default in the parameter path.
            var callTypeParamEnumValue = Enum.TryParse<DialIdType>(callTypeParam.Value, out tempDial) ? tempDial : (DialIdType?)null;
            var callType = callTypeParamEnumValue;
            if (!Enum.IsDefined(typeof(DialIdType), tempDial))
            {
                callType = null;
            }
            if (callType == null)
            {
                if (("个呼" == callTypeParam.Value) || ("Private Call" == callTypeParam.Value))
                {
                    callType = DialIdType.PrivateCall;
                }
                else if (("组呼" == callTypeParam.Value) || ("Group Call" == callTypeParam.Value))
                {
                    callType = DialIdType.GroupCall;
                }
                else if (("全呼" == callTypeParam.Value) || ("All Call" == callTypeParam.Value))
                {
                    callType = DialIdType.AllCall;
                }
            }
            return callType;
        }

        /// <summary>
        /// 验证拨号ID
        /// </summary>
        protected bool ValidationDialId(int paramID,string id, DialRuleType ruleType, DialIdType callType)
        {
            //获取拨号扩展信息
            var dialInfo = DialBaseHelper.GetDialBase(ruleType);
            // With no dial helper for the rule, only trunking all, private and group calls are
            // checked; every other rule or call type passes. Example: for a trunking private call,
            // "0" and "abc" fail, "1" and "16776415" pass, and "16776416" fails. An all call
            // passes only with the exact text "16777215".
            if (dialInfo == null)
            {
                if (ruleType == DialRuleType.Trunking)
                {
                    if (DialIdType.AllCall == callType)
                    {
                        if (id == "16777215")
                        {
                            return true;
                        }
                        return false;
                    }
                    else if (callType == DialIdType.PrivateCall || DialIdType.GroupCall == callType)
                    {
                        int info = 0;
                        if (!int.TryParse(id, out info))
                        {
                            return false;
                        }
                        if (info < 1 || info > 16776415)
                        {
                            return false;
                        }
                        return true;
                    }
                }
                //未存在计算ID则直接跳过验证
                return true;
            }
            string msg = string.Empty;
            // flag stays 0 when CalcAirId is not called, so MPT1343 and CPSX rules always pass.
            int flag = 0;
            //MPT1343及CPSX模式则不对拨号ID进行检验
            if (!(dialInfo is MPT1343Dial) && !(dialInfo is CPSXDial))
            {
                // CalcAirId returns 0 on success and anything else fails the check. The trunk flag
                // is looked up from the parameter id, and the message written to msg is not used
                // here.
                flag = dialInfo.CalcAirId(id, callType, WELRITO.Data.Helpers.ParamBaseHelper.ParamIsTrunkParam(paramID), ref msg, false);
            }
            if (flag != 0)
            {
                return false;
            }
            return true;
        }
    }
}
