/*
 * Copies imported parameter values into a template's parameters and table rows, and works out
 * which link source, block and row each imported row belongs to. The helpers share no state beyond
 * the single shared instance, and each one reads a template or row and changes it in place.
 * Callers fetch values by param id and write them with SetUIValueWithoutLink. SetDialParam chains
 * the others in a fixed order: it sets the call-type value, then the UI type, then the dial rule
 * and id types, and the dial value last. GetSourceRow finds the row matching key values,
 * optionally narrowed by include or exclude filters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.BusinessData;
using WELRITO.DataValidationService;
using LogBuilder = DotNet.Log4Net.LogBuilder;
using System.Collections.Concurrent;
using WELRITO.Data;

namespace WELRITO.DataConvertService.Helper
{
    public class ImportConvertHelper
    {
        private static ImportConvertHelper _instance;

        public static ImportConvertHelper Instance
        {
            get
            {
                // Each read builds a candidate object, but CompareExchange stores it only while
                // the field is still null, so every caller gets the first stored instance even
                // when first access is concurrent.
                Interlocked.CompareExchange(ref _instance, new ImportConvertHelper(), null);
                return _instance;
            }
        }

        /// <summary>
        /// 初始化P3的Ui类别必须设置正确
        /// </summary>
        /// <param name="paramIds"></param>
        /// <param name="template"></param>
        public void SetP3UiType(List<int> paramIds, TemplateBase template)
        {
            var p3Params = template.FindParamBase(paramIds);
            foreach (var p in p3Params)
            {
                // FindParamBase can yield null entries here, and those ids are skipped.
                if (p != null)
                {
                    p.SetUiType(ParamUiType.Normal);
                }
            }
        }

        public WELRITO.DataValidationService.LinkSource GetLinkSourceTable(List<DependencyParam> dependencyParams, List<LinkSource> linkSources, RowItemParam rowItemParam)
        {
            // With no table-index dependency configured, the first link source is used, which is
            // null when the list is empty.
            LinkSource gotLinkSource = null;
            var tableIdKeyParamConfig = dependencyParams.FirstOrDefault(x => x.LinkType == WELRITO.DataValidationService.LinkType.ReferTableGroupIndexDepend);
            if (tableIdKeyParamConfig == null)
            {
                gotLinkSource = linkSources.FirstOrDefault();
            }
            else
            {
                // Example: the row holds "2" for the index param, and the pair {Value "2", BlockId
                // 7} selects the link source whose BlockId is 7.
                var tableIndexParamInRow = rowItemParam.GetParamByParamId(tableIdKeyParamConfig.ParamId);
                if (tableIndexParamInRow == null)
                {
                   return null;
                }
                // Value pairs are searched in the table-index dependency only, and the first pair
                // whose value matches wins.
                var paramValueConfig = tableIdKeyParamConfig.ParamValues.FirstOrDefault(x => x.Value == tableIndexParamInRow.Value);
                if (paramValueConfig == null)
                {
                    return null;
                }
                gotLinkSource = linkSources.FirstOrDefault(x => x.BlockId == paramValueConfig.BlockId);
            }
            return gotLinkSource ;
        }

        /// <summary>
        /// Predicate telling whether block x is the block that the import row's table-index value
        /// maps to. An import row without that param, or a value without a pair, matches no block.
        /// </summary>
        public bool GetSourceBlock(ParamGroupInformation importRowData, DependencyParam tableIdKeyParamConfig, BlockData x)
        {
            var importTableValue = importRowData.ParamsData.FirstOrDefault(inPut => inPut.Id == tableIdKeyParamConfig.ParamId);
            if (importTableValue == null) { return false; }
            var gotValuePair = tableIdKeyParamConfig.ParamValues.FirstOrDefault(p => p.Value == importTableValue.Value);
            // Both the value pair lookup and the block id must succeed, so a missing pair rejects
            // every block.
            return gotValuePair != null && x.ID == gotValuePair.BlockId;
        }

        public void SetParamUiValues(List<ParamInformation> importPbValues, List<int> paramIds, TemplateBase template, ref ConvertResult.ConvertResultCode convertResult)
        {
            var p3Params = template.FindParamBase(paramIds);
            foreach (var normalParam in p3Params)
            {
                var p = importPbValues.FirstOrDefault(x => x.Id == normalParam.Id);
                // A missing import value marks the whole result NoData, but the remaining params
                // are still filled. The result is never set back to success here, so otherwise the
                // caller's value stands.
                if (p == null) 
                {
                    convertResult = ConvertResult.ConvertResultCode.NoData;
                    continue;
                } 
                normalParam.SetUIValueWithoutLink(p.Value);
            }
        }

        /// <summary>
        /// 分析RuleParam匹配的Dialrule类型
        /// </summary>
        /// <param name="ruleItem"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        public DialRuleType AnalySizeDialRuleType(DialRuleItem ruleItem, TemplateBase template)
        {
            if (ruleItem == null)
            {
                return default(DialRuleType);
            }
            //在输入参数中获取RuleParam匹配的TableParam
            //实际情况：导入的每个表格只有一个dial级的参数：不是转化规则的RuleParam只有一个
            var ruleParam = template.FindParamBase(new List<int>() { ruleItem.RuleParamId }).ToList();
            if (!ruleParam.Any())
            {
                LogBuilder.Logger.Debug("AppliedImportData error: AnalySizeDialRuleType param " + ruleItem.RuleParamId + " is not exist");
                return default(DialRuleType);
            }
            // CO values go through the conventional parser, while KL and NEO share the trunking
            // parser. Any other product type yields the enum default.
            if (ruleItem.ProductType == DialRuleProductType.TypeOfCO)
            {
                return ConventionalDialExtend.AnalyzingDialRuleType(ruleParam[0].Value);
            }
            else if (ruleItem.ProductType == DialRuleProductType.TypeOfKL)
            {
                return TrunkingDialExtend.AnalyzingDialRuleType(ruleParam[0].Value);
            }
            else if (ruleItem.ProductType == DialRuleProductType.TypeOfNEO)
            {
                return TrunkingDialExtend.AnalyzingDialRuleType(ruleParam[0].Value);
            }
            return default(DialRuleType);
        }

        /// <summary>
        /// 分析SizeDial的CallType
        /// </summary>
        /// <param name="dialParam"></param>
        /// <param name="ruleItem"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        public DialIdType AnalySizeDialIdType(DialParam dialParam, DialRuleItem ruleItem, TemplateBase template)
        {
            // MaxValue serves as the "unknown" result for a null dial param, a missing call-type
            // param, or a product type other than CO and KL. NEO is included in that last group,
            // unlike in AnalySizeDialRuleType.
            if (dialParam == null) { return DialIdType.MaxValue; }
            // A zero CallTypeParamId means the call type comes straight from configuration rather
            // than from a param value.
            if (dialParam.CallTypeParamId == 0)   //说明当前不会不用分析
            {
                return dialParam.CallType;
            }
            var ruleParam = template.FindParamBase(new List<int>() { dialParam.CallTypeParamId }).ToList();
            if (!ruleParam.Any())
            {
                LogBuilder.Logger.Debug("AppliedImportData error: AnalySizeDialIdType param " + dialParam.CallTypeParamId + " is not exist");
                return DialIdType.MaxValue;
            }
            if (ruleItem.ProductType == DialRuleProductType.TypeOfCO)
            {
                return ConventionalDialExtend.AnalyzingDialIdType(ruleParam[0].Value);
            }
            else if (ruleItem.ProductType == DialRuleProductType.TypeOfKL)
            {
                return TrunkingDialExtend.AnalyzingDialIdType(ruleParam[0].Value);
            }
            return DialIdType.MaxValue;
        }

        /// <summary>
        /// 设置Dial param
        /// </summary>
        public void SetDialParam(int dialParamId, List<ParamBase> paramList, List<ParamInformation> importParams, TemplateBase template)
        {
            var dialParam = DataValidationConfigHelper.Instance.GetDialParam(dialParamId);
            if (dialParam == null) { return; }
            //CallType param 
            if (dialParam.CallTypeParamId != 0)
            {
                var typeParam = paramList.FirstOrDefault(x => x.Id == dialParam.CallTypeParamId);
                // If a call-type param is configured but absent from paramList, the method stops
                // before touching the dial param at all.
                if (typeParam == null) { return; }
                var typeParamInport = importParams.FirstOrDefault(x => x.Id == typeParam.Id);
                if (typeParamInport != null)
                {
                    typeParam.SetUIValueWithoutLink(typeParamInport.Value);
                }
            }
            //Dial param
            var baseParam = paramList.FirstOrDefault(x => x.Id == dialParamId);
            if (baseParam == null) { return; }
            baseParam.SetUiType(ParamUiType.Normal);//必须在设置值之前设置
            //分析dialParam
            var dialRuleItem = DataValidationConfigHelper.Instance.GetParentItemDialRuleItem(dialParamId);
            if (dialRuleItem == null) { return; }
            baseParam.DialRuleType = AnalySizeDialRuleType(dialRuleItem, template);
            // When paramList holds the call-type param, the value just written to it is parsed as
            // the integer of the DialIdType. For example "3" gives (DialIdType)3, so the value
            // must be an integer string. Otherwise the id type is derived from the template.
            if (paramList.Any() && paramList.Any(x => x.Id == dialParam.CallTypeParamId))
            {
                baseParam.DialIdType = (DialIdType)int.Parse(paramList.FirstOrDefault(x => x.Id == dialParam.CallTypeParamId).Value);
            }
            else
            {
                baseParam.DialIdType = AnalySizeDialIdType(dialParam, dialRuleItem, template);
            }
            // The dial value is written last, after its UI, rule and id types are in place.
            var dialImportParam = importParams.FirstOrDefault(x => x.Id == dialParamId);
            if (dialImportParam == null) { return; }
            baseParam.SetUIValueWithoutLink(dialImportParam.Value);
        }
        public List<T> GetExceptList<T>(params List<T>[] sourceList)
        {
            // A null or empty argument array yields a new empty list.
            List<T> exceptList = new List<T>();
            if (sourceList == null || !sourceList.Any())
            {
                return exceptList;
            }
            // With one list, that same list instance is returned with duplicates kept. Each Except
            // pass also drops duplicates, so [1,2,2,3] minus [2] gives [1,3].
            exceptList = sourceList[0];
            for (int i = 1; i < sourceList.Length; i++)
            {
                exceptList = exceptList.Except(sourceList[i]).ToList();
            }
            return exceptList;
        }

        public RowItemParam GetSourceRow(TableParam table, List<int> paramIds, List<string> values,List<LinkParam> extraCondition=null )
        {
            RowItemParam  gotRow=null;
            if (table == null || paramIds == null || values == null)
            {
                return gotRow;
            }
            // Rows are scanned in order, and the first row that matches all keys and passes every
            // filter is returned.
            for (int i = 0; i < table.RowParams.Count; i++)
            {
                var getparamList = table.RowParams[i].GetParamByParamId(paramIds);
                // A row whose looked-up params don't match the number of values ends the whole
                // search with null, and later rows are not examined.
                if (getparamList.Count != values.Count())
                {
                    return gotRow;
                }
                bool matchAll = true;
                for (int j = 0; j < getparamList.Count; j++)
                {
                    // Keys are compared by position against values, using the raw Value rather
                    // than UiValue.
                    if (getparamList[j].Value != values[j])
                    {
                        matchAll = false;
                        break;
                    }
                }
                if (!matchAll)
                {
                     gotRow = null;
                     continue;
                }
                // Once the keys match, the row is returned unless an extra condition rejects it,
                // in which case later rows are tried.
                gotRow = table.RowParams[i];
                if (extraCondition == null || !extraCondition.Any())
                {
                    break;
                }
                //额外条件核对
                foreach (var extraConditionItem in extraCondition)
                {
                    // Null conditions, and conditions whose param is missing from the row, never
                    // reject it; a missing param is only logged.
                    if (extraConditionItem == null) { continue; }
                    var queryParam = gotRow.GetParamByParamId(extraConditionItem.ParamId);
                    if (queryParam == null) 
                    {
                        LogBuilder.Logger.Error("Import data error : can not find the param " + extraConditionItem.ParamId + ".");
                        continue;
                    }
                    if (extraConditionItem.FilterType.HasValue)
                    {
                        // Include rejects the row when its UiValue is not among FilterValues, and
                        // Exclude rejects it when it is. For example, Include {"A","B"} with
                        // UiValue "C" sets gotRow to null and the next row is tried.
                        if (extraConditionItem.FilterType == FilterType.Include && extraConditionItem.FilterType.HasValue && !extraConditionItem.FilterValues.Contains(queryParam.UiValue))
                        {
                            gotRow = null;
                            break;
                        }
                        if (extraConditionItem.FilterType == FilterType.Exclude && extraConditionItem.FilterType.HasValue && extraConditionItem.FilterValues.Contains(queryParam.UiValue))
                        {
                            gotRow = null;
                            break;
                        }
                    }
                }
                if (gotRow != null)
                {
                    return gotRow;
                }
            }
            // Reached when no row passed. gotRow is then null, because each rejected row reset it.
            return gotRow;
        }

        public void SetRowData(RowItemParam row, ParamGroupInformation paramGroup)
        {
            // A null row or group leaves everything unchanged.
            if (row == null || paramGroup == null)
            {
                return;
            }
            var paramList = row.GetParamList();
            foreach (var paramBase in paramList)
            {
                var p = paramGroup.ParamsData.FirstOrDefault(x => x.Id == paramBase.Id);
                // Params with no imported value keep their current value.
                if (p == null)
                {
                    continue;
                }
                {
                    // Each write is guarded on its own, so one bad value is logged with the
                    // param's alias and id while the other params are still filled.
                    try
                    {
                        paramBase.SetUIValueWithoutLink(p.Value);
                    }
                    catch (Exception e)
                    {
                        LogBuilder.Logger.Error("SetRowData error : param name: " + paramBase.AliasCn + "  param id: " + paramBase.Id + Environment.NewLine + e.StackTrace);
                    }
                }
            }
        }
    }
}
