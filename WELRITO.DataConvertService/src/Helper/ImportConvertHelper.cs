/*
 * Applies imported parameter values to a loaded template. Values are matched by param id against
 * the import lists and written with SetUIValueWithoutLink. Dial parameters are switched to the P3
 * dial UI type, and their dial rule type and call type are worked out from template params by the
 * conventional or trunking analyzers. The lookup helpers pick the link source, source block or
 * source row that an imported row points to. Apart from its single shared instance, the class
 * keeps no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DotNet.Log4Net.LogBuilder;
using WELRITO.BusinessData;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.DataConvertService.ConvertResult;
using WELRITO.DataValidationService;

namespace WELRITO.DataConvertService.Helper
{
    public class ImportConvertHelper
    {
        private static ImportConvertHelper _instance;

        public static ImportConvertHelper Instance
        {
            get
            {
                // Each read builds a new helper, but CompareExchange stores it only while
                // _instance is still null, so every caller gets the first stored instance, even
                // under concurrent reads.
                Interlocked.CompareExchange(ref _instance, new ImportConvertHelper(), null);
                return _instance;
            }
        }

        public void SetP3UiType(List<int> paramIds, TemplateBase template)
        {
            // Null entries returned by FindParamBase are skipped, and every param that is found is
            // switched to the P3 dial UI type.
            var normalParams = template.FindParamBase(paramIds);
            foreach (ParamBase normalParam in normalParams)
            {
                if (normalParam == null) continue;
                normalParam.SetUiType(ParamUiType.UiP3DialType);
            }
        }

        public void SetParamUiValues(List<ParamInformation> importPbValues, List<int> paramIds, TemplateBase template, ref ConvertResultCode convertResult)
        {
            // convertResult is written only when an id has no imported value, and then it becomes
            // NoData. The loop goes on, so the other params are still filled. When every id is
            // found, the caller's value is left as it was.
            var normalParams = template.FindParamBase(paramIds);

            foreach (ParamBase normalParam in normalParams)
            {
                var inputValuePb = importPbValues.FirstOrDefault(x => x.Id == normalParam.Id);
                if (inputValuePb == null)
                {
                    convertResult = ConvertResultCode.NoData;
                    continue;
                }
                normalParam.SetUIValueWithoutLink(inputValuePb.Value);
            }
        }

        public DialRuleType AnalySizeDialRuleType(DialRuleItem ruleItem, TemplateBase template)
        {
            // The first template param for RuleParamId is parsed by the analyzer for the rule's
            // product type, and MPT shares the trunking analyzer. A null rule, a missing param or
            // any other product type gives None.
            if (ruleItem == null) return DialRuleType.None;

            var rulePbs = template.FindParamBase(new List<int>() { ruleItem.RuleParamId }).ToList();
            if (!rulePbs.Any())
            {
                Logger.Debug(string.Format("AppliedImportData error: AnalySizeDialRuleType param {0} is not exist", ruleItem.RuleParamId));
                return DialRuleType.None;
            }

            if (ruleItem.ProductType == DialRuleProductType.Conventional)
            {
                return ConventionalDialExtend.AnalyzingDialRuleType(rulePbs[0].Value);
            }
            if (ruleItem.ProductType == DialRuleProductType.Trunking)
            {
                return TrunkingDialExtend.AnalyzingDialRuleType(rulePbs[0].Value);
            }
            if (ruleItem.ProductType == DialRuleProductType.MPT)
            {
                return TrunkingDialExtend.AnalyzingDialRuleType(rulePbs[0].Value);
            }

            return DialRuleType.None;
        }

        public DialIdType AnalySizeDialIdType(DialParam dialParam, DialRuleItem ruleItem, TemplateBase template)
        {
            if (dialParam == null) return DialIdType.None;
            // A CallTypeParamId of 0 means the call type is fixed in the config, so it is returned
            // without a template lookup.
            if (dialParam.CallTypeParamId == 0) return dialParam.CallType;

            var rulePbs = template.FindParamBase(new List<int>() { dialParam.CallTypeParamId }).ToList();
            if (!rulePbs.Any())
            {
                Logger.Debug(string.Format("AppliedImportData error: AnalySizeDialIdType param {0} is not exist", dialParam.CallTypeParamId));
                return DialIdType.None;
            }

            // Only conventional and trunking rules are parsed here. MPT and any other product type
            // fall through to None.
            if (ruleItem.ProductType == DialRuleProductType.Conventional)
            {
                return ConventionalDialExtend.AnalyzingDialIdType(rulePbs[0].Value);
            }
            if (ruleItem.ProductType == DialRuleProductType.Trunking)
            {
                return TrunkingDialExtend.AnalyzingDialIdType(rulePbs[0].Value);
            }

            return DialIdType.None;
        }

        public void SetRowData(RowItemParam row, ParamGroupInformation paramGroup)
        {
            if (row == null || paramGroup == null) return;

            // Params in the row that have no imported entry keep their current value.
            foreach (var paramBase in row.GetParamList())
            {
                var importParamConfig = paramGroup.ParamsData.FirstOrDefault(x => x.Id == paramBase.Id);
                if (importParamConfig == null) continue;

                // Each param is set inside its own try. A value that throws is logged with its
                // alias and id, and the rest of the row is still imported.
                try
                {
                    paramBase.SetUIValueWithoutLink(importParamConfig.Value);
                }
                catch (Exception exception)
                {
                    Logger.Error("SetRowData error : param name: " + paramBase.AliasCn + "  param id: " + paramBase.Id + Environment.NewLine + exception.StackTrace);
                }
            }
        }

        public List<T> GetExceptList<T>(params List<T>[] sourceList)
        {
            // LINQ Except is applied from left to right, so the result keeps the items of the
            // first list that appear in none of the others, with duplicates removed. For example,
            // [1,2,2,3] minus [3] gives [1,2]. With one list no Except runs and that same list
            // object is returned. With no lists an empty list is returned.
            List<T> result = new List<T>();
            if (sourceList == null || !sourceList.Any()) return result;

            result = sourceList[0];
            for (int i = 1; i < sourceList.Length; i++)
            {
                result = result.Except(sourceList[i]).ToList();
            }

            return result;
        }

        public void SetDialParam(int dialParamId, List<ParamBase> paramList, List<ParamInformation> importParams, TemplateBase template)
        {
            // The order of steps matters. The call-type param is filled from the import first,
            // because the dial id type below is read from its value. A missing config, param or
            // dial rule ends the method early and leaves the later steps undone.
            var dialParamConfig = DataValidationConfigHelper.Instance.GetDialParam(dialParamId);
            if (dialParamConfig == null) return;

            if (dialParamConfig.CallTypeParamId != 0)
            {
                var typeParam = paramList.FirstOrDefault(x => x.Id == dialParamConfig.CallTypeParamId);
                if (typeParam == null) return;

                var importTypeParam = importParams.FirstOrDefault(x => x.Id == typeParam.Id);
                if (importTypeParam != null)
                {
                    typeParam.SetUIValueWithoutLink(importTypeParam.Value);
                }
            }

            var paramBase = paramList.FirstOrDefault(x => x.Id == dialParamId);
            if (paramBase == null) return;

            // The dial param gets the P3 dial UI type even when no dial rule is found below.
            paramBase.SetUiType(ParamUiType.UiP3DialType);

            var dialRule = DataValidationConfigHelper.Instance.GetParentItemDialRuleItem(dialParamId);
            if (dialRule == null) return;

            paramBase.DialRuleType = AnalySizeDialRuleType(dialRule, template);

            // When the call-type param is in paramList, its value (just imported above) is parsed
            // as a DialIdType number; for example, "2" becomes (DialIdType)2. Otherwise the type
            // comes from the config or the template through AnalySizeDialIdType.
            if (paramList.Any() && paramList.Any(x => x.Id == dialParamConfig.CallTypeParamId))
            {
                paramBase.DialIdType = (DialIdType)int.Parse(paramList.FirstOrDefault(x => x.Id == dialParamConfig.CallTypeParamId).Value);
            }
            else
            {
                paramBase.DialIdType = AnalySizeDialIdType(dialParamConfig, dialRule, template);
            }

            // The dial value is set last, after its UI type, rule type and id type are in place.
            var importParamConfig = importParams.FirstOrDefault(x => x.Id == dialParamId);
            if (importParamConfig == null) return;

            paramBase.SetUIValueWithoutLink(importParamConfig.Value);
        }

        /// <summary>
        /// With no TableIndex (P3 table) dependency the first link source is used, or null if there is none.
        /// Otherwise the row's table index value picks the block, and any lookup miss gives null.
        /// </summary>
        public LinkSource GetLinkSourceTable(List<DependencyParam> dependencyParams, List<LinkSource> linkSources, RowItemParam rowItemParam)
        {
            LinkSource result = null;
            // Only the first TableIndex dependency is used.
            var key = dependencyParams.FirstOrDefault(x => x.LinkType == LinkType.TableIndex);
            if (key == null)
            {
                result = linkSources.FirstOrDefault();
            }
            else
            {
                var tableIndexParamInRow = rowItemParam.GetParamByParamId(key.ParamId);
                if (tableIndexParamInRow == null) return null;

                // The row's current table-index value is looked up in the key's value-to-block
                // map. For example, a value mapped to block 12 selects the link source whose
                // BlockId is 12.
                var paramValueConfig = key.ParamValues.FirstOrDefault(x => x.Value == tableIndexParamInRow.Value);
                if (paramValueConfig == null) return null;

                result = linkSources.FirstOrDefault(x => x.BlockId == paramValueConfig.BlockId);
            }

            return result;
        }

        public bool GetSourceBlock(ParamGroupInformation importRowData, DependencyParam tableIdKeyParamConfig, BlockData x)
        {
            // This is a match test for one candidate block. The import row's value for the
            // table-key param is looked up in the key's value-to-block map, and true comes back
            // only when that entry's BlockId equals x.ID. A missing import value or an unmapped
            // value gives false.
            var importTableValue = importRowData.ParamsData.FirstOrDefault(inPut => inPut.Id == tableIdKeyParamConfig.ParamId);
            if (importTableValue == null) return false;
            var tableKeyParamValue = tableIdKeyParamConfig.ParamValues.FirstOrDefault(p => p.Value == importTableValue.Value);
            return tableKeyParamValue != null && x.ID == tableKeyParamValue.BlockId;
        }

        /// <summary>
        /// Returns the first row whose params for paramIds equal values in order. When
        /// extraCondition is given, a row that fails a condition is passed over and later rows are
        /// tried.
        /// </summary>
        public RowItemParam GetSourceRow(TableParam table, List<int> paramIds, List<string> values, List<LinkParam> extraCondition = null)
        {
            RowItemParam result = null;
            if (table == null || paramIds == null || values == null)
            {
                return result;
            }
            for (int i = 0; i < table.RowParams.Count; i++)
            {
                // The requested ids are looked up in this row. If the count found differs from
                // values, for example 2 params found for 3 values, the whole search ends with null
                // and later rows are not tried.
                List<ParamBase> paramBase = table.RowParams[i].GetParamByParamId(paramIds);
                // 参数变数量不符合,不匹配
                if (paramBase.Count != values.Count())
                {
                    return result;
                }

                var isAllCheckValue = true;
                // Values are compared position by position as strings, so paramIds and values must
                // be in the same order.
                for (int j = 0; j < paramBase.Count; j++)
                {
                    // 值不一致,不匹配
                    if (paramBase[j].Value != values[j])
                    {
                        isAllCheckValue = false;
                        break;
                    }
                }

                if (!isAllCheckValue)
                {
                    result = null;
                    continue;
                }

                // The row becomes the candidate. With no extra conditions it is the answer.
                result = table.RowParams[i];

                // 是否存在额外的条件.存在关联条件参数,需要检查关联参数值
                if (extraCondition == null || !extraCondition.Any())
                {
                    break;
                }
                foreach (var condition in extraCondition)
                {
                    if (condition == null) continue;

                    // A condition whose param is missing from the row is logged and ignored, so it
                    // does not reject the row.
                    var linkParam = result.GetParamByParamId(condition.ParamId);
                    if (linkParam == null)
                    {
                        Logger.Error(string.Format("Import data error : can not find the param {0}.", condition.ParamId));
                        continue;
                    }

                    // 当过滤类型为出现选项时,参数uivalue必须包含过滤值
                    if (condition.FilterType == FilterType.InCollection && !condition.FilterValues.Contains(linkParam.UiValue))
                    {
                        // Conditions test the param's UiValue, not its stored Value. A failed
                        // condition clears the candidate, and the outer loop moves on to the next
                        // row.
                        result = null;
                        break;
                    }

                    // 当过滤选类型为不出现时,参数uivalue必须不包含过滤值
                    if (condition.FilterType == FilterType.OutCollection && condition.FilterValues.Contains(linkParam.UiValue))
                    {
                        result = null;
                        break;
                    }
                }
                if (result != null)
                {
                    break;
                }
            }

            return result;
        }
    }
}
