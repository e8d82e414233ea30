/*
 * Checks dial ID values (standalone parameters, single-table rows and rows of two-dimensional
 * tables) against the dial rule currently selected in the file and each entry's call type.
 * ValidationDialId is the entry point; it filters by the IDs loaded from the shared
 * DataValidationConfigHelper, then hands off to a shape-specific method. Each shape-specific
 * method first resolves the rule type through GetDialRuleType. It then resolves the call type
 * through GetCallType. Finally, the protected ValidationDialId overload decides validity. The only
 * state written is the ValueWrong flag in each checked parameter's ValidationResult: the old flag
 * is removed, and a new one is added only on failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.Data.Helpers;

namespace WELRITO.DataValidationService
{
    /// <summary>
    /// Subclasses may override the public ValidationDialId. The ParamId and BlockId properties are
    /// reset to null in the constructor and are not read by any method of this class.
    /// </summary>
    internal class DialIdValidationBase
    {
        /// <summary>
        /// Config-derived ID lists, fetched once when the instance is built. The first holds the
        /// IDs of standalone dial parameters; the second holds the block IDs of tables that contain
        /// dial columns.
        /// </summary>
        List<int> _dialParamIds;
        List<int> _dialBlockIds;
        public DialIdValidationBase()
        {
            ParamId = null;
            BlockId = null;
            _dialParamIds = DataValidationConfigHelper.Instance.GetAllBasicDialRuleItems();
            _dialBlockIds = DataValidationConfigHelper.Instance.GetAllTableDialRuleItems();
        }

        public int? ParamId { get; set; }
        public int? BlockId { get; set; }
        /// <summary>
        /// Dispatches on the runtime type of destData. Any other type, or an ID not in the lists
        /// above, is ignored and leaves existing errors untouched.
        /// </summary>
        public virtual void ValidationDialId(object destData, FileBusinessData businessData, TemplateBase template)
        {
            if (destData is ParamInformation)
            {
                ParamInformation param = destData as ParamInformation;
                if (!_dialParamIds.Contains(param.Id))
                {
                    return;
                }
                // The stale ValueWrong is dropped before any rule lookup. If the lookup later
                // gives up early, the parameter ends with no ValueWrong at all instead of keeping
                // an outdated one.
                param.ValidationResult.ValidationErrors.RemoveWhere(p => DataValidationResultType.ValueWrong == p);
                ValidationParamDialId(template, param, businessData, DataValidationConfigHelper.Instance.GetDialParam(param.Id));
            }
            else if (destData is TableInformation)
            {
                TableInformation table = destData as TableInformation;
                if (!_dialBlockIds.Contains(table.BlockId))
                {
                    return;
                }
                // Only the first DialParam in any rule item whose BlockId matches is used. If
                // there is none, the table is skipped even though its block ID was listed.
                DialParam dialParam = DataValidationConfigHelper.Instance.Config.DialRuleItems
                    .SelectMany(x => x.DialParams).FirstOrDefault(x => x.BlockId == table.BlockId);
                if (dialParam == null)
                {
                    return;
                }
                ValidationTableDialId(template, table, businessData, dialParam);
            }
            else if (destData is Table2DInformation)
            {
                Table2DInformation table2D = destData as Table2DInformation;
                if (!_dialBlockIds.Contains(table2D.BlockId))
                {
                    return;
                }
                DialParam dialParam = DataValidationConfigHelper.Instance.Config.DialRuleItems
                    .SelectMany(x => x.DialParams).FirstOrDefault(x => x.BlockId == table2D.BlockId);
                if (dialParam == null)
                {
                    return;
                }
                ValidationTable2DDialId(template, table2D, businessData, dialParam);
            }
        }

        private void ValidationParamDialId(TemplateBase template, ParamInformation param, FileBusinessData businessData, DialParam dialParamItem)
        {
            // The parent rule item's RuleParamId names the parameter whose value selects the dial
            // rule type.
            DialRuleItem dialRuleItem = DataValidationConfigHelper.Instance.GetParentItemDialRuleItem(param.Id);
            if (dialRuleItem == null)
            {
                return;
            }

            Data.DialService.DialRuleType? dialRuleType = GetDialRuleType(template, businessData, dialRuleItem.RuleParamId);
            if (null == dialRuleType)
            {
                return;
            }

            // Call type comes from the referenced parameter when it exists and its value is
            // recognised. Otherwise the configured default is used. For example, a value of "Group
            // Call" gives Group, while an unrecognised label such as "xyz" falls back to
            // dialParamItem.CallType.
            Data.DialService.DialIdType? callTypeValue = null;
            ParamInformation callTypeParam = businessData.AllParams
                .FirstOrDefault(p => p.Id == dialParamItem.CallTypeParamId);
            if (callTypeParam != null)
            {
                callTypeValue = GetCallType(callTypeParam);
                callTypeValue = callTypeValue ?? dialParamItem.CallType;
            }
            else
            {
                callTypeValue = dialParamItem.CallType;
            }
            if (!ValidationDialId(param.Id, param.Value, dialRuleType.Value, callTypeValue.Value))
            {
                param.ValidationResult.ValidationErrors.Add(DataValidationResultType.ValueWrong);
            }
        }

        private void ValidationTableDialId(TemplateBase template, TableInformation table, FileBusinessData businessData, DialParam dialParamItem)
        {
            DialRuleItem dialRuleItem = DataValidationConfigHelper.Instance.GetParentItemDialRuleItem(dialParamItem.ParamId);
            if (dialRuleItem == null)
            {
                return;
            }

            Data.DialService.DialRuleType? dialRuleType = GetDialRuleType(template, businessData, dialRuleItem.RuleParamId);
            if (null == dialRuleType)
            {
                return;
            }

            // The early returns inside this loop end the whole table, not just the current row.
            // Rows already visited keep their new results. The failing row and all later rows keep
            // whatever errors they had, except that the failing row has already lost ValueWrong if
            // it failed after the removal.
            foreach (var row in table.TableData)
            {
                ParamInformation dialParam = row.GetParamInformation(dialParamItem.ParamId);
                if (dialParam == null)
                {
                    return;
                }
                dialParam.ValidationResult.ValidationErrors.RemoveWhere(p => DataValidationResultType.ValueWrong == p);
                dialParam.ValidationResult.ValidationErrors.RemoveWhere(p => DataValidationResultType.ValueWrong == p);
                ParamInformation callTypeParam = row.GetParamInformation(dialParamItem.CallTypeParamId);
                if (callTypeParam == null)
                {
                    return;
                }
                // Unlike standalone parameters, rows get no fallback to the configured default
                // call type: an unrecognised value stops validation here.
                Data.DialService.DialIdType? callType = GetCallType(callTypeParam);
                if (null == callType)
                {
                    return;
                }
                if (!ValidationDialId(dialParam.Id, dialParam.Value, dialRuleType.Value, callType.Value))
                {
                    dialParam.ValidationResult.ValidationErrors.Add(DataValidationResultType.ValueWrong);
                }
            }
        }

        private void ValidationTable2DDialId(TemplateBase template, Table2DInformation table2D, FileBusinessData businessData, DialParam dialParamItem)
        {
            DialRuleItem dialRuleItem = DataValidationConfigHelper.Instance.GetParentItemDialRuleItem(dialParamItem.ParamId);
            if (dialRuleItem == null)
            {
                return;
            }

            Data.DialService.DialRuleType? dialRuleType = GetDialRuleType(template, businessData, dialRuleItem.RuleParamId);
            if (null == dialRuleType)
            {
                return;
            }

            // Here each failure uses break, which abandons only the current child table. The next
            // child table is still checked.
            foreach (var childTable in table2D.TablesData)
            {
                foreach (var row in childTable.TableData)
                {
                    ParamInformation dialParam = row.GetParamInformation(dialParamItem.ParamId);
                    if (dialParam == null)
                    {
                        break;
                    }
                    dialParam.ValidationResult.ValidationErrors.RemoveWhere(p => DataValidationResultType.ValueWrong == p);
                    ParamInformation callTypeParam = row.GetParamInformation(dialParamItem.CallTypeParamId);
                    if (callTypeParam == null)
                    {
                        break;
                    }
                    Data.DialService.DialIdType? callType = GetCallType(callTypeParam);
                    if (null == callType)
                    {
                        break;
                    }
                    if (!ValidationDialId(dialParam.Id, dialParam.Value, dialRuleType.Value, callType.Value))
                    {
                        dialParam.ValidationResult.ValidationErrors.Add(DataValidationResultType.ValueWrong);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null unless all of the following hold: some rule item in config uses this rule
        /// parameter ID; the file has that parameter; and the template gives it a CollectionRange.
        /// The parameter's value is then mapped through that range.
        /// </summary>
        protected Data.DialService.DialRuleType? GetDialRuleType(TemplateBase template, FileBusinessData businessData, int dialRuleParamId)
        {
            if (!DataValidationConfigHelper.Instance.Config.DialRuleItems
                .Exists(p => p.RuleParamId == dialRuleParamId))
            {
                return null;
            }

            ParamInformation dialRuleParam = businessData.AllParams.FirstOrDefault(p => p.Id == dialRuleParamId);
            if (dialRuleParam == null)
            {
                return null;
            }
            ParamBase study = template.GetParamBase(dialRuleParamId, false);
            if (study == null || study.CollectionRange == null)
            {
                return null;
            }

            string ramData = study.CollectionRange.GetRamData(dialRuleParam.Value);
            if (String.IsNullOrEmpty(ramData))
            {
                return null;
            }

            // A rule parameter ID of 1082 selects the conventional analyser; every other ID
            // selects the trunking analyser.
            return dialRuleParamId == 1082 ? ConventionalDialExtend.AnalyzingDialRuleType(ramData) : TrunkingDialExtend.AnalyzingDialRuleType(ramData);
        }

        /// <summary>
        /// Turns a call-type parameter value into DialIdType, or null when it matches neither an
        /// enum member nor a known display label.
        /// </summary>
        protected Data.DialService.DialIdType? GetCallType(ParamInformation callTypeParam)
        {
            Data.DialService.DialIdType callTypeDialValue;
            // Enum.TryParse also accepts numeric strings. For example, "99" parses even if 99 is
            // not a member, so the IsDefined check below resets it to null before the label
            // fallback is tried.
            Data.DialService.DialIdType? callType = Enum.TryParse(callTypeParam.Value, out callTypeDialValue)
                ? callTypeDialValue
                : (Data.DialService.DialIdType?)null;
            if (!Enum.IsDefined(typeof(Data.DialService.DialIdType), callTypeDialValue))
            {
                callType = null;
            }
            if (callType == null)
            {
                // Display labels in Chinese and English map to Private, Group and NormalAll; any
                // other text stays null.
                if ("个呼" == callTypeParam.Value || "Private Call" == callTypeParam.Value)
                {
                    callType = Data.DialService.DialIdType.Private;
                }
                else if ("组呼" == callTypeParam.Value || "Group Call" == callTypeParam.Value)
                {
                    callType = Data.DialService.DialIdType.Group;
                }
                else if ("全呼" == callTypeParam.Value || "All Call" == callTypeParam.Value)
                {
                    callType = Data.DialService.DialIdType.NormalAll;
                }
            }
            return callType;
        }

        /// <summary>
        /// Returns true when the ID is acceptable for the rule and call type. A rule with no
        /// registered DialBase is handled inline, and only the None rule is actually restricted
        /// there.
        /// </summary>
        protected bool ValidationDialId(int paramID, string id, Data.DialService.DialRuleType ruleType, Data.DialService.DialIdType callType)
        {
            DialBase dial = DialBaseHelper.GetDialBase(ruleType);
            if (dial == null)
            {
                //处理未找到DialBase的情况
                if (ruleType == DialRuleType.None)
                {
                    // Under None, an all-call accepts only the exact string "16777215"; any other
                    // text, including the same number with leading zeros, fails.
                    if (Data.DialService.DialIdType.NormalAll == callType)
                    {
                        if (id == "16777215")
                        {
                            return true;
                        }
                        return false;
                    }
                    else if (Data.DialService.DialIdType.Private == callType || Data.DialService.DialIdType.Group == callType)
                    {
                        // Private and group IDs must parse as Int32 and lie in 1..16776415. For
                        // example, "0" fails, "16776415" passes and "16776416" fails; non-numeric
                        // text fails.
                        int localId = 0;
                        if (!Int32.TryParse(id, out localId))
                        {
                            return false;
                        }
                        if (localId >= 1 && localId <= 16776415)
                        {
                            return true;
                        }
                        return false;
                    }
                }
                // Other call types under None, and every rule type without a DialBase other than
                // None, are treated as valid.
                return true;
            }
            string errorInfo = String.Empty;
            int result = 0;
            // For MPT1343Dial and CPSXDial, CalcAirId is not called, so result stays 0 and any ID
            // passes.
            if (!(dial is MPT1343Dial) && !(dial is CPSXDial))
            {
                // A non-zero return marks the ID invalid. The text returned in errorInfo is not
                // used, and the trunk flag is derived from the parameter ID.
                result = dial.CalcAirId(id, callType, ParamBaseHelper.ParamIsTrunkParam(paramID), ref errorInfo, false);
            }
            if (0 != result)
            {
                return false;
            }
            return true;
        }
    }
}
