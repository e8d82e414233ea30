/*
 * Applies setters from configuration to the parameters of a template. Each ParamBaseSetter names a
 * block, a parameter, a property and a rule type. ApplySetters sends each setter to a single
 * parameter, to a block's table object, or to one column of every row in a block, and
 * ApplyRowSetters does the same for the parameters of one given row. Both hand setters to SetValue
 * or SetRowValue, which dispatch on RuleType to the SetRuleType_ helpers. Those helpers either
 * write one property by reflection or rebuild a parameter's CollectionRange from a bracketed value
 * string, from the parameter's own PBRanges, or from the columns of another block's rows. The
 * class keeps no state of its own, and link rules in ComplexLinkService fire only on the row-bound
 * path, when a Value actually changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using CommonBase.BaseDefine;
using DBService.Common;
using DotNet.Language;
using DotNet.Log4Net.LogBuilder;
using WELRITO.Config;
using SetterRuleType = WELRITO.Config.SetterRuleType;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.Helpers.SimpleRule
{
    /// <summary>  
     ///     SetHelper帮助类,主要对参数进行查找和赋值及设置范围
    /// </summary>  
    public class SetterHelper
    {
        #region Pattern设置

        /// <summary>
        /// Matches one '[blockId,keyParamId,valueParamId]' group. For example, '[12,3,4]' names
        /// block 12, takes range keys from parameter 3 and range texts from parameter 4 of each
        /// row. Only the first match in a value string is read.
        /// </summary>
        const string SourceFormTable_Pattern = @"\[(?'blockId'[^,]+),(?'keyParamId'[^,]+),(?'valueParamId'[^\]]+)]";
        /// <summary>
        /// Same shape, but the middle field is the number where generated keys start: '[12,0,4]'
        /// numbers the rows of block 12 as 0, 1, 2 and pairs each number with parameter 4's value.
        /// </summary>
        const string SourceFormTableByIndex_Pattern = @"\[(?'blockId'[^,]+),(?'startIndex'[^,]+),(?'valueParamId'[^\]]+)]";
        /// <summary>
        /// Five-field form: key and value columns as above, plus a type column and the integer it
        /// must hold. For example, '[12,3,4,6,2]' keeps only rows whose parameter 6 has the value
        /// 2.
        /// </summary>
        const string SourceFormTableByType_Pattern = @"\[(?'blockId'[^,]+),(?'keyParamId'[^,]+),(?'valueParamId'[^,]+),(?'typeParamId'[^,]+),(?'typeValue'[^\]]+)]";
        /// <summary>
        /// Two-field form naming a block and the column whose displayed values are collected, e.g.
        /// '[12,3]'.
        /// </summary>
        const string SourceFormDeleteTablePattern = @"\[(?'blockId'[^,]+),(?'keyParamId'[^\]]+)]";

        #endregion Pattern设置

        #region 属性setter方法

        /// <summary>
        /// 设置并返回需要刷新的参数
        /// </summary>
        /// <param name="template">参数模板</param>
        /// <param name="setters">属性设置列表</param>
        /// <param name="isInit">是否是Init过来的赋值</param>
        /// <returns>需要刷新的参数集合</returns>
        public static List<ParamBase> ApplySetters(TemplateBase template, List<ParamBaseSetter> setters, bool isInit = false)
        {
            // Holds only Basic parameters whose setter has Isfresh set; table and row setters
            // never add to it. A parameter hit by several refreshing setters is added once per
            // setter.
            List<ParamBase> result = new List<ParamBase>();

            // A null template or setter list yields the empty list, so callers can always iterate
            // the result.
            if (template == null || setters == null)
            {
                return result;
            }

            //其中包含需要刷新控件参数
            var rowSetters = new Dictionary<int, List<ParamBaseSetter>>();

            // Basic, Table and Template setters are kept here in list order. Row setters are
            // bucketed by BlockId instead, so each block's rows are walked once in UpdateRows.
            List<ParamBaseSetter> other = new List<ParamBaseSetter>();

            //优先处理行内参数的setter
            foreach (ParamBaseSetter paraSetter in setters)
            {
                //只处理初始化和未标识数据；这是根据新需求添加的初始化判断条件
                if (isInit && paraSetter.IsInit != isInit)
                {
                    // In init mode a setter whose IsInit is false is skipped; outside init mode
                    // every setter passes, whatever its IsInit flag.
                    continue;
                }

                // Classification depends only on which of BlockId and ParamId are zero; see
                // GetParamType.
                var paraType = GetParamType(paraSetter);

                // A setter with both ids set targets one column in every row of the block, so it
                // is deferred until all non-row setters are done.
                if (SetterParamType.Row == paraType)
                {
                    if (!rowSetters.ContainsKey(paraSetter.BlockId))
                    {
                        rowSetters.Add(paraSetter.BlockId, new List<ParamBaseSetter>());
                    }

                    rowSetters[paraSetter.BlockId].Add(paraSetter);
                }
                else
                {
                    other.Add(paraSetter);
                }
            }

            //其他的设置
            foreach (var paraSetter in other)
            {
                // The type is recomputed rather than stored; with BlockId and ParamId unchanged it
                // matches the first pass. Template setters (both ids zero) fall to the default
                // branch and do nothing here.
                var paraType = GetParamType(paraSetter);
                switch (paraType)
                {
                    case SetterParamType.Basic:
                        //基本参数
                        var paramBase = template.GetParamBase(paraSetter.ParamId);

                        if (paramBase != null)
                        {
                            // For the Value property this branch writes only UiValue, computed by
                            // GetUIValue from the setter's raw text. The rule type is not
                            // consulted, and Value itself is not assigned here.
                            if (paraSetter.Property == "Value")
                            {
                                string value = paramBase.GetUIValue(paraSetter.Value);
                                paramBase.UiValue = value;
                            }
                            else
                            {
                                //设置参数是否已经超出range范围
                                SetValue(template, paramBase, paraSetter);
                            }

                            // Refresh is reported only when the parameter was found; a ParamId
                            // with no matching parameter drops the setter without any notice.
                            if (paraSetter.Isfresh)
                            {
                                result.Add(paramBase);
                            }
                        }
                        break;
                    // A Table setter changes the block's own table object rather than its rows.
                    // Table takes precedence over Table2D when both exist, and nothing happens
                    // when neither does.
                    case SetterParamType.Table:
                        //表头参数
                        BlockData blockData = BlockDataFactory.Instance.FindBlockData(paraSetter.BlockId, template);

                        if (blockData.Table != null)
                        {
                            SetValue(template, blockData.Table, paraSetter);
                        }
                        else if (blockData.Table2D != null)
                        {
                            SetValue(template, blockData.Table2D, paraSetter);
                        }
                        break;
                    default:
                        break;
                }
            }

            // Row setters run last, after every Basic and Table setter in the list, with one
            // UpdateRows call per BlockId bucket.
            foreach (var keyValue in rowSetters)
            {
                UpdateRows(template, keyValue.Value, isInit);
            }

            return result;
        }

        /// <summary>
        /// 遍历为每行参数进行赋值（模板和虚拟行除外）
        /// </summary>
        /// <param name="template">参数模板</param>
        /// <param name="setters">属性设置列表</param>
        /// <param name="isInit">是否初始化</param>
        private static void UpdateRows(TemplateBase template, List<ParamBaseSetter> setters, bool isInit = false)
        {
            // An empty list returns early, which also keeps setters.FirstOrDefault() below from
            // returning null.
            if (template == null || setters == null || !setters.Any())
            {
                return;
            }

            // Groups setters by ParamId so each column index is looked up once, and all setters
            // for that column run together on each row in their original order.
            Dictionary<int, List<ParamBaseSetter>> paramSetter = new Dictionary<int, List<ParamBaseSetter>>();

            foreach (var setter in setters)
            {
                if (!paramSetter.ContainsKey(setter.ParamId))
                {
                    paramSetter.Add(setter.ParamId, new List<ParamBaseSetter>());
                }

                paramSetter[setter.ParamId].Add(setter);
            }

            //同一个BlockID
            var blockData = BlockDataFactory.Instance.FindBlockData(setters.FirstOrDefault().BlockId, template);

            if (blockData == null)
            {
                return;
            }

            // Rows come back with the block's DataTemplate appended last, so the template row
            // receives the same setters as the data rows.
            List<RowItemParam> rows = GetAllRows(blockData, true);

            // A block type that is neither one- nor two-dimensional yields no rows, and its
            // setters are dropped.
            if (rows == null || !rows.Any())
            {
                return;
            }

            //缓存已经找到的参数及所在索引位置
            var dictParam = new Dictionary<int, int>();

            //查找参数
            foreach (var pair in paramSetter)
            {
                //首行参数查找即可避免每次遍历同一参数
                int index = rows.FirstOrDefault().GetParamList().FindIndex(p => p.Id == pair.Key);

                // The column position is taken from the first row only and reused for every row,
                // so all rows are expected to share one column layout. Example: if the first row's
                // params have ids [1,5,9,7], setters for ids 5 and 7 map to positions 1 and 3. A
                // ParamId that is not in the first row is skipped for all rows.
                if (index >= 0)
                {
                    if (!dictParam.ContainsKey(pair.Key))
                    {
                        dictParam.Add(pair.Key, index);
                    }
                    else
                    {
                        dictParam[pair.Key] = index;
                    }
                }
            }

            //遍历行
            foreach (var row in rows)
            {
                // Each row is addressed by position, not by id, using the cached index.
                var paramList = row.GetParamList();

                //遍历设置属性
                foreach (var pair in paramSetter)
                {
                    if (!dictParam.ContainsKey(pair.Key))
                    {
                        continue;
                    }

                    // A shorter row is skipped for that column instead of throwing, for example
                    // one with three params when the cached position is 3.
                    if (dictParam[pair.Key] >= paramList.Count)
                    {
                        continue;
                    }

                    var param = paramList[dictParam[pair.Key]];

                    if (param == null)
                    {
                        continue;
                    }

                    //属性设置
                    foreach (var setter in pair.Value)
                    {
                        // Each setter for the column is applied in list order, so a later setter
                        // for the same property overwrites an earlier one on every row.
                        SetParamPropertyValue(template, row, param, setter, isInit);
                    }
                }
            }
        }

        /// <summary>
        /// 对参数赋值
        /// </summary>
        /// <param name="template">参数模板</param>
        /// <param name="row">行数据</param>
        /// <param name="param">行内参数</param>
        /// <param name="setter">行设置器</param>
        /// <param name="isInit">是否初始化</param>
        private static void SetParamPropertyValue(
            TemplateBase template,
            RowItemParam row,
            ParamBase param,
            ParamBaseSetter setter,
            bool isInit = false)
        {
            // Any missing argument makes the call a no-op.
            if (template == null || row == null || param == null || setter == null)
            {
                return;
            }

            // Outside init mode every property goes through SetRowValue and its RuleType dispatch,
            // which also fires link rules when a Value changes.
            if (isInit == false)
            {
                SetRowValue(template, param, setter, row);
                return;
            }

            // In init mode the four properties below are written directly, bypassing RuleType,
            // GetDynamicString and link rules; Value receives the raw setter text.
            if ("Value" == setter.Property)
            {
                //如果是行内参数赋值应赋予原始值
                param.Value = setter.Value;

                if (isInit)
                {
                    param.Value = setter.Value;
                }
            }
            else if ("UiValue" == setter.Property)
            {
                // UiValue is stored as given, without being derived from Value.
                param.UiValue = setter.Value;
            }
            else if ("Enable" == setter.Property)
            {
                bool isValid = true;
                // A value that bool.TryParse rejects, such as '1', leaves Enable unchanged.
                if (bool.TryParse(setter.Value, out isValid))
                {
                    param.Enable = isValid;
                }
            }
            else if ("UiType" == setter.Property)
            {
                ParamUiType parseType = ParamUiType.UiUnknowType;

                // Enum.TryParse accepts either a member name or a numeric string; a value it
                // rejects leaves UiType unchanged.
                if (Enum.TryParse(setter.Value, out parseType))
                {
                    param.UiType = parseType;
                }
            }
            else
            {
                // Any other property still goes through the RuleType dispatch with the row
                // attached.
                SetRowValue(template, param, setter, row);
            }
        }

        /// <summary>
        /// 获取block下的所有行
        /// </summary>
        /// <param name="blockData">参数</param>
        /// <param name="isContainTemplate">是否包含虚拟行Template</param>
        /// <returns></returns>
        private static List<RowItemParam> GetAllRows(BlockData blockData, bool isContainTemplate)
        {
            // Other block types, or a missing Table or Table2D, return this empty list.
            List<RowItemParam> result = new List<RowItemParam>();

            //BlockData中的行
            if (blockData.BlockType == global::DBService.Common.EnumsDefine.BlockType.OneDimen || blockData.BlockType == global::DBService.Common.EnumsDefine.BlockType.FixedOneDimen)
            {
                if (blockData.Table != null)
                {
                    // ToList builds a new list, so appending the template row below does not alter
                    // Table.RowParams.
                    result = blockData.Table.RowParams.ToList();
                    result.Add(blockData.Table.DataTemplate);
                }
            }
            else if (blockData.BlockType == global::DBService.Common.EnumsDefine.BlockType.TwoDimen)
            {
                if (blockData.Table2D != null)
                {
                    // Table2D.TableParams holds several tables; their rows are flattened in table
                    // order before the shared DataTemplate is appended.
                    result = blockData.Table2D.TableParams.SelectMany(x => x.RowParams).ToList();
                    result.Add(blockData.Table2D.DataTemplate);
                }
            }

            return result;
        }

        #endregion

        #region 行内setter方法

        /// <summary>
        /// 设置并返回需要刷新的参数
        /// </summary>
        /// <param name="template">参数模板</param>
        /// <param name="setters">属性设置列表</param>
        /// <param name="rowItem">行数据</param>
        /// <param name="isInit">是否初始化</param>
        /// <returns>需要刷新的参数集合</returns>
        public static List<ParamBase> ApplyRowSetters(TemplateBase template, List<ParamBaseSetter> setters, RowItemParam rowItem, bool isInit = false)
        {
            // Parameters are collected once each, even if several refreshing setters hit the same
            // one.
            List<ParamBase> result = new List<ParamBase>();

            // Null or empty inputs return the empty list.
            if (template == null || setters == null || !setters.Any() || rowItem == null)
            {
                return result;
            }

            //只初始化标识为true的行内参数
            List<ParamBaseSetter> initSetters = isInit ? setters.Where(x => x.IsInit == true).ToList() : setters.ToList();

            foreach (var setter in initSetters)
            {
                ParamBase param = null;

                //通过blockID查找
                if (setter.BlockId == rowItem.BlockID)
                {
                    // Setters for other blocks are ignored, so one setter list can be applied to
                    // rows of different blocks and only the matching setters take effect.
                    param = rowItem.GetParamByParamId(setter.ParamId);

                    if (param != null)
                    {
                        // The row is passed along, so a Value change made by a Normal or
                        // SetDefault rule triggers ComplexLinkService for this row.
                        SetRowValue(template, param, setter, rowItem);

                        if (setter.Isfresh && !result.Contains(param))
                        {
                            result.Add(param);
                        }
                    }
                }
            }

            return result;
        }

        #endregion

        #region 属性获取，赋值及设置Range方法

        /// <summary>
        /// 获取参数默认属性(Value/UIValue/SuggestValues/DisableValues)
        /// </summary>
        /// <param name="parambase">参数</param>
        /// <param name="propertyName">属性名</param>
        /// <returns></returns>
        public static FindPropertyResult GetValue<T>(T parambase, string propertyName)
        {
            // A fresh result is returned in every path. It is marked successful only when the
            // property exists and is not an array.
            FindPropertyResult result = new FindPropertyResult();

            if (parambase == null)
            {
                result.SetResult(false);
                return result;
            }

            // GetType() gives the runtime type, so properties declared on derived parameter
            // classes are found too.
            PropertyInfo property = parambase.GetType().GetProperty(propertyName);

            if (property == null)
            {
                result.SetResult(false);
            }
            else if ((property.PropertyType.IsEnum && property.PropertyType.GetInterfaces() != null
                && property.PropertyType.GetInterfaces().Contains(typeof(IComparable))))
            {
                // Every enum implements IComparable, so enums land here and are reported as their
                // number; a member whose value is 2 gives '2'. The unboxing cast to int requires
                // an int-based enum.
                Int32 type = (int)property.GetValue(parambase, null);
                result.SetResult(true, type.ToString());
            }
            else if (!property.PropertyType.IsArray)
            {
                // Any other non-array property is returned through ToString. Array properties fall
                // through with SetResult never called.
                string str = property.GetValue(parambase, null).ToString();
                result.SetResult(true, str);
            }

            return result;
        }

        /// <summary>
        /// 设置属性range范围（suggestvalues）
        /// </summary>
        /// <param name="template">参数模板</param>
        /// <param name="parambase">参数</param>
        /// <param name="setter">setter器</param>
        /// <returns></returns>
        public static bool SetValue(TemplateBase template, ParamBase parambase, ParamBaseSetter setter)
        {
            // false is also the outcome for a RuleType with no case below.
            bool result = false;

            try
            {
                #region 普通赋值
                // Each helper returns true when it accepted the setter for its property, which
                // does not mean the parameter changed. Most range rules return false only when
                // Property is not 'CollectionDatas'.
                switch (setter.RuleType)
                {
                    // Unlike the row variant, Normal and SetDefault get no row here. A Value they
                    // write therefore updates UiValue via GetUIValue instead of firing link rules.
                    case SetterRuleType.Normal:
                        result = SetRuleType_Normal(template, parambase, setter);
                        break;
                    case SetterRuleType.Range:
                        result = SetRuleType_Range(parambase, setter);
                        break;
                    case SetterRuleType.Action:
                        result = SetRuleType_Action(template, parambase, setter);
                        break;
                    case SetterRuleType.Remove:
                        result = SetRuleType_RemoveKey(parambase, setter);
                        break;
                    case SetterRuleType.Add:
                        result = SetRuleType_Add(template, parambase, setter);
                        break;
                    case SetterRuleType.SourceFormTable:
                        result = SetRuleType_SourceFormTable(template, parambase, setter);
                        break;
                    case SetterRuleType.SetDefault:
                        result = SetRuleType_SetDefault(template, parambase, setter);
                        break;
                    case SetterRuleType.SourceFormTableIndex:
                        result = SetRuleType_SourceFormTableByIndex(template, parambase, setter);
                        break;
                    case SetterRuleType.AddKey:
                        result = SetRuleType_AddKey(template, parambase, setter);
                        break;
                    case SetterRuleType.ContinueRemove:
                        result = SetRuleType_ContinueRemoveKey(parambase, setter);
                        break;
                    case SetterRuleType.SourceFormTableByType:
                        result = SetRuleType_SourceFormTableByType(template, parambase, setter);
                        break;
                    case SetterRuleType.DeleteSourceFromTable:
                        result = SetRuleType_DeleteSourceFromTable(template, parambase, setter);
                        break;
                    default:
                        break;
                }

                return result;
                #endregion
            }
            catch (Exception ex)
            {
                // Any exception from a helper, such as a malformed range entry or a delegate of
                // the wrong type, is swallowed and reported as false.
                return false;
            }
        }

    
        /// <summary>
        /// 设置属性range范围（suggestvalues）
        /// </summary>
        /// <param name="template">参数模板</param>
        /// <param name="parambase">参数</param>
        /// <param name="setter">setter器</param>
        /// <param name="rowItem">行数据</param>
        /// <returns></returns>
        public static bool SetRowValue(TemplateBase template, ParamBase parambase, ParamBaseSetter setter, RowItemParam rowItem)
        {
            bool result = false;

            try
            {
                #region 行内赋值方法
                // Same dispatch as SetValue. Only Normal and SetDefault receive rowItem, and with
                // it the row path of the private SetValue, which assigns Value and runs link
                // rules.
                switch (setter.RuleType)
                {
                    case SetterRuleType.Normal:
                        result = SetRuleType_Normal(template, parambase, setter, rowItem);
                        break;
                    case SetterRuleType.Range:
                        result = SetRuleType_Range(parambase, setter);
                        break;
                    case SetterRuleType.Action:
                        result = SetRuleType_Action(template, parambase, setter);
                        break;
                    case SetterRuleType.Remove:
                        result =SetRuleType_RemoveKey(parambase, setter);
                        break;
                    case SetterRuleType.Add:
                        result = SetRuleType_Add(template, parambase, setter);
                        break;
                    case SetterRuleType.SourceFormTable:
                        result = SetRuleType_SourceFormTable(template, parambase, setter);
                        break;
                    case SetterRuleType.SetDefault:
                        result = SetRuleType_SetDefault(template, parambase, setter, rowItem);
                        break;
                    case SetterRuleType.SourceFormTableIndex:
                        result = SetRuleType_SourceFormTableByIndex(template, parambase, setter);
                        break;
                    case SetterRuleType.AddKey:
                        result = SetRuleType_AddKey(template, parambase, setter);
                        break;
                    case SetterRuleType.ContinueRemove:
                        result =SetRuleType_ContinueRemoveKey(parambase, setter);
                        break;
                    case SetterRuleType.SourceFormTableByType:
                        result = SetRuleType_SourceFormTableByType(template, parambase, setter);
                        break;
                    case SetterRuleType.DeleteSourceFromTable:
                        result = SetRuleType_DeleteSourceFromTable(template, parambase, setter);
                        break;
                    default:
                        break;
                }

                return result;
                #endregion
            }
            catch (Exception ex)
            {
                // Exceptions are swallowed here too; the callers in this class ignore the returned
                // bool.
                return false;
            }
        }

        /// <summary>
        /// 赋值
        /// </summary>
        /// <param name="property">参数属性</param>
        /// <param name="target">参数</param>
        /// <param name="value">值</param>
        /// <param name="rowItem">行数据</param>
        private static void SetValue(TemplateBase template, PropertyInfo property, ParamBase target, string value, RowItemParam rowItem = null)
        {
            // A property that the caller's reflection lookup did not find arrives as null, and
            // nothing is written.
            if (property == null)
            {
                return;
            }

            // The Value property gets extra handling before the generic write below.
            if (property.Name == "Value" && target != null)
            {
                if (rowItem == null)
                {
                    // Without a row, the display text is recomputed from the new value and stored
                    // in UiValue.
                    string uiValue = target.GetUIValue(value);
                    target.UiValue = uiValue;
                }
                else
                {
                    // With a row, Value is assigned only when it differs, and TryAppliedLink
                    // receives the row, the parameter id and the old value. An identical value
                    // fires nothing.
                    if (target.Value != value)
                    {
                        string oldValue = target.Value;
                        target.Value = value;
                        ComplexLinkService.Instance.TryAppliedLink(template, new RowValueChangedArgs(rowItem, target.Id, oldValue));
                    }
                }
            }

            // Control falls through to here for Value as well, so that property is also written by
            // reflection after the step above. Property types not listed below are left untouched.
            try
            {
                if (property.PropertyType == typeof(bool))
                {
                    // Convert.ToBoolean accepts 'True' or 'False' in any case. Text such as '1'
                    // throws and is logged below, leaving the property unchanged.
                    property.SetValue(target, Convert.ToBoolean(value), null);
                }
                else if (property.PropertyType == typeof(int))
                {
                    // int, double and long use Parse, which throws on empty or non-numeric text;
                    // double.Parse reads the text with the current culture.
                    property.SetValue(target, int.Parse(value), null);
                }
                else if (property.PropertyType == typeof(double))
                {
                    property.SetValue(target, double.Parse(value), null);
                }
                else if (property.PropertyType == typeof(long))
                {
                    property.SetValue(target, long.Parse(value), null);
                }
                else if (property.PropertyType == typeof(string))
                {
                    property.SetValue(target, value, null);
                }
                else if (property.PropertyType == typeof(DialRuleType))
                {
                    // Enum-typed properties take only the numeric form, e.g. '3' becomes the
                    // member with value 3, and non-numeric text is ignored without logging. The
                    // cast does not check that the number is a defined member.
                    int ruleValue;
                    if (int.TryParse(value, out ruleValue))
                    {
                        DialRuleType dialRuleType = (DialRuleType)ruleValue;
                        property.SetValue(target, dialRuleType, null);
                    }
                }
                else if (property.PropertyType == typeof(DialIdType))
                {
                    int idValue;
                    if (int.TryParse(value, out idValue))
                    {
                        DialIdType dialRuleType = (DialIdType)idValue;
                        property.SetValue(target, dialRuleType, null);
                    }
                }
                else if (property.PropertyType == typeof(ParamUiType))
                {
                    int uiValue;
                    if (int.TryParse(value, out uiValue))
                    {
                        ParamUiType paramUiType = (ParamUiType)uiValue;
                        property.SetValue(target, paramUiType, null);
                    }
                }
                else if (property.PropertyType == typeof(ActionType))
                {
                    // 交互规则类型ActionType
                    int ruleValue;
                    if (int.TryParse(value, out ruleValue))
                    {
                        ActionType apcActionType = (ActionType)ruleValue;
                        property.SetValue(target, apcActionType, null);
                    }
                }
                else if (property.PropertyType == typeof(object))
                {
                    if (property.Name.Equals("Max") || property.Name.Equals("Min"))
                    {
                        // Max and Min declared as object are converted through CommonObject before
                        // they are stored; any other object property keeps the raw string.
                        CommonObject cmValue = CommonObject.CreateIntObejct(typeof(int), value);
                        property.SetValue(target, cmValue.Value, null);
                    }
                    else
                    {
                        //预留用户扩展规则
                        property.SetValue(target, value, null);
                    }
                }
            }
            catch (Exception ex)
            {
                // Parse failures end up here. The setter's value is dropped, yet
                // SetRuleType_Normal still reports success.
                Logger.Error("Parambase Property Value Error", ex);
            }
        }

        /// <summary>
        /// 根据ParamBaseSetter获取参数范围类型
        /// </summary>
        /// <param name="setter">设置器</param>
        /// <returns>参数范围类型</returns>
        public static SetterParamType GetParamType(ParamBaseSetter setter)
        {
            // Examples: BlockId 0 and ParamId 0 give Template; 3 and 5 give Row; 3 and 0 give
            // Table; 0 and 5 fall through to Basic.
            if (setter.BlockId == 0 &&
                setter.ParamId == 0)
            {
                return SetterParamType.Template;
            }

            if (setter.BlockId != 0 &&
                setter.ParamId != 0)
            {
                return SetterParamType.Row;
            }

            if (setter.BlockId != 0 &&
                setter.ParamId == 0)
            {
                return SetterParamType.Table;
            }

            return SetterParamType.Basic;
        }

        #endregion

        #region SetRange方法

        /// <summary>
        /// 设置集合Range
        /// </summary>
        /// <param name="parambase">参数</param>
        /// <param name="value">格式是‘[key1,value2]|[key2,value2]’，其中key是ＵＩ值</param>
        private static void SetCollectionRange(ParamBase parambase, string value)
        {
            // Each '[key,value]' group becomes one range entry, and text between groups, such as
            // the '|' separators, is not checked. The key cannot contain a comma and the value
            // cannot contain ']'.
            string patternKeyValue = @"\[(?'key'[^,]+),(?'value'[^\]]+)]";

            if (parambase == null || string.IsNullOrEmpty(value))
            {
                return;
            }

            Regex regex = new Regex(patternKeyValue);
            if (!regex.IsMatch(value))
            {
                return;
            }

            MatchCollection result = regex.Matches(value);
            if (result.Count == 0)
            {
                return;
            }

            Dictionary<string, string> ranges = new Dictionary<string, string>();

            foreach (Match item in result)
            {
                string ram = item.Groups["key"].Value;
                string ui = item.Groups["value"].Value;

                // Example: '[1,@Yes]|[1,No]|[2,Off]' keeps key 1 with the language lookup of 'Yes'
                // and adds key 2 as 'Off'. The later duplicate of key 1 is dropped.
                if (ram != null && !ranges.ContainsKey(ram))
                {
                    ranges.Add(ram, GetDynamicString(ui));
                }
            }

            // The new dictionary replaces the whole range, so nothing from the previous
            // CollectionRange survives. A value with no groups returns earlier and leaves the
            // range as it was.
            parambase.SetRange(ranges);
        }

        #endregion

        #region SetActionRule方法

        /// <summary>
        /// 设置交互规则方法
        /// </summary>
        /// <param name="template">交互规则</param>
        /// <param name="parambase">交互规则</param>
        /// <param name="setter">setter器</param>
        /// <returns></returns>
        private static bool SetRuleType_Action(TemplateBase template, ParamBase parambase, ParamBaseSetter setter)
        {
            // The rule binds only when Value is exactly '1'; any other value returns false.
            if (parambase == null || setter == null || !setter.Value.Equals("1"))
            {
                return false;
            }

            // The delegate is looked up under the setter's Property name; a name with no
            // registered delegate returns false.
            Delegate func = FuncManager.Instance.TryGetValue(setter.Property);
            if (func == null)
            {
                return false;
            }

            // The three named functions are stored under the FuncType of the same name. A
            // registered name that matches none of these branches still returns true without
            // binding anything.
            if (setter.Property == "GetUserIdByAirID_Func")
            {
                parambase.SetFunc(FuncType.GetUserIdByAirID_Func, func);
            }
            else if (setter.Property == "GetCPSXSchedules")
            {
                parambase.SetFunc(FuncType.GetCPSXSchedules, func);
            }
            else if (setter.Property == "DialIdIsUseable")
            {
                parambase.SetFunc(FuncType.DialIdIsUseable, func);
            }
            else if (setter.Property == "FuncReturn")
            {
                // Only CheckUiValue binds a verifier (the account password check). For other action types, FuncReturn binds
                // nothing.
                switch (parambase.ActionType)
                {
                    case ActionType.Normal:
                        break;
                    case ActionType.CheckUiValue:
                        // The registered delegate must be a Func<string, TemplateBase, bool>.
                        // Wrapping it captures the template, so later callers pass only the
                        // string. A delegate of another type makes the cast throw, which SetValue
                        // turns into false.
                        Func<string, bool> accountVerify = (x) => ((Func<string, TemplateBase, bool>)func)(x, template);
                        parambase.SetFunc(FuncType.FuncReturn, accountVerify);
                        break;
                }
            }

            return true;
        }

        #endregion

        //参数的json字符串中设置Range方法

        #region Collection_RemoveKey方法

        /// <summary>
        /// CollectionRange，将数据从参数原来的CollectionRange中排除
        /// </summary>
        /// <param name="parambase">需要设置range的参数</param>
        /// <param name="value">删除的Range数据，类似格式是‘1|3|4’，其中数值为索引</param>
        private static void Collection_RemoveKey(ParamBase parambase, string value)
        {
            // Starts from the ranges parsed out of PBRanges, not from the current CollectionRange,
            // so each RemoveKey works on the full list. Example: with PBRanges keys 1 to 4, '1|3'
            // leaves {2,4}, and a later '2' gives {1,3,4}, not {4}.
            Dictionary<string, string> ranges = GetRangeItems(parambase);

            // Keys are compared as exact strings after splitting on '|', so ' 3' with a leading
            // space matches nothing.
            string[] keys = value.Split('|');
            Dictionary<string, string> result = new Dictionary<string, string>();

            foreach (var pair in ranges)
            {
                if (!keys.Contains(pair.Key.ToString()))
                {
                    result.Add(pair.Key, pair.Value);
                }
            }

            // If PBRanges could not be fully parsed, GetRangeItems returns nothing and the range
            // is set to an empty dictionary.
            parambase.SetRange(result);
        }

        #endregion

        #region SetValue_Add方法

        /// <summary>
        ///  CollectionRange，在参数原来的CollectionRange上增加数据
        /// </summary>
        /// <param name="template">模板</param>
        /// <param name="parambase">需要设置range的参数</param>
        /// <param name="value">添加的参数，格式：‘[key,value]|[key,value]’</param>
        private static void SetValue_Add(TemplateBase template, ParamBase parambase, string value)
        {
            string patternKeyValue = @"\[(?'key'[^,]+),(?'value'[^\]]+)]";

            Regex regex = new Regex(patternKeyValue);

            // A value with no '[key,value]' group leaves the range unchanged.
            if (!regex.IsMatch(value))
            {
                return;
            }

            MatchCollection matches = regex.Matches(value);

            if (matches.Count == 0)
            {
                return;
            }

            Dictionary<string, string> ranges = null;

            if (parambase.CollectionRange == null)
            {
                ranges = new Dictionary<string, string>();
            }
            else
            {
                // The current entries are copied first, so existing keys keep their text: {1:A}
                // plus '[1,X]|[2,B]' gives {1:A, 2:B}.
                ranges = new Dictionary<string, string>(parambase.CollectionRange.Values);
            }

            foreach (Match item in matches)
            {
                string ram = item.Groups["key"].Value;
                string ui = item.Groups["value"].Value;

                if (ram != null && !ranges.ContainsKey(ram))
                {
                    // New texts go through GetDynamicString, so texts prefixed with '@' are looked
                    // up in the language package.
                    ranges.Add(ram, GetDynamicString(ui));
                }
            }

            parambase.SetRange(ranges);
        }

        #endregion

        #region GetValue_SourceFormTable方法

        /// <summary>
        /// 从表某列获取Range（Add关键字)
        /// </summary>        
        /// <param name="template">模板</param>
        /// <param name="parambase">需要设置range的参数</param>
        /// <param name="value">添加的参数，格式：'[blockdataid,keyparamId,valueparamId]'，(必须在同一个BlockData里)</param>
        /// <param name="type">范围类型(CollectionDatas/SuggestValues)</param>
        private static void GetValue_SourceFormTable(TemplateBase template, ParamBase parambase, string value, SetRangesType type, out Dictionary<string, string> collections)
        {
            // The out dictionary is created before anything can fail, so callers always receive a
            // non-null, possibly empty, collection.
            collections = new Dictionary<string, string>();

            try
            {
                if (parambase == null || template == null || string.IsNullOrEmpty(value))
                {
                    return;
                }

                Regex regex = new Regex(SourceFormTable_Pattern);

                if (!regex.IsMatch(value))
                {
                    return;
                }

                MatchCollection matches = regex.Matches(value);

                if (matches.Count == 0)
                {
                    return;
                }

                //获取blockDataid
                int blockDataId = int.Parse(matches[0].Groups["blockId"].Value);

                //获取需要相应值的KeyParamId
                int keyParamId = int.Parse(matches[0].Groups["keyParamId"].Value);

                //获取需要相应值的ValueParamId
                int valueParamId = int.Parse(matches[0].Groups["valueParamId"].Value);

                // Only the first '[...]' group is read. Each field must parse as an int, or
                // int.Parse throws and the catch returns an empty collection.
                BlockData blockData = BlockDataFactory.Instance.FindBlockData(blockDataId, template);

                //*****表格表头参数和表格2维头数据内容访问属性方式不一样*****//
                //根据blockDataType寻找RowItemParam
                if (blockData.BlockType == global::DBService.Common.EnumsDefine.BlockType.Basic)
                {
                    // Basic blocks have no rows, so they yield no entries.
                    return;
                }

                RowItemParam dataTemplate = null;
                List<RowItemParam> rowparams = new List<RowItemParam>();

                // Table is used when present; otherwise the rows of every table in Table2D are
                // flattened in order.
                if (blockData.Table != null)
                {
                    rowparams.AddRange(blockData.Table.RowParams);
                    dataTemplate = blockData.Table.DataTemplate;
                }
                else
                {
                    rowparams.AddRange(blockData.Table2D.TableParams.SelectMany(x => x.RowParams));
                    dataTemplate = blockData.Table2D.DataTemplate;
                }

                // Both columns must exist on the DataTemplate, but the template row itself is not
                // added to the output.
                if (dataTemplate.GetParamByParamId(keyParamId) == null
                    || dataTemplate.GetParamByParamId(valueParamId) == null)
                {
                    return;
                }

                foreach (var paramValues in rowparams)
                {
                    var keyParam = paramValues.GetParamByParamId(keyParamId);
                    var valueParam = paramValues.GetParamByParamId(valueParamId);

                    // Keys and texts use GetDisPlayValue, so a row missing the key column
                    // contributes an empty-string key.
                    string keyString = GetDisPlayValue(keyParam);

                    // The first row with a given key wins; later rows with the same key are
                    // ignored.
                    if (keyString != null && !collections.ContainsKey(keyString))
                    {
                        collections.Add(keyString, GetDisPlayValue(valueParam));
                    }
                }
            }
            catch
            {
                // On any exception, the entries gathered so far stay in the out dictionary.
                return;
            }
        }

        #endregion

        #region GetValue_SourceFormTableByIndex方法
        /// <summary>
        /// 不需要Key从表某列获取Range（SourceFormTableByIndex关键字)
        /// </summary>        
        /// <param name="template">模板</param>
        /// <param name="parambase">需要设置range的参数</param>
        /// <param name="value">添加的参数，格式：'[blockdataid,startindex,valueparamId]'，(必须在同一个BlockData里)</param>
        /// <param name="type">范围类型(CollectionDatas/SuggestValues)</param>
        private static void GetValue_SourceFormTableByIndex(TemplateBase template, ParamBase parambase, string value, SetRangesType type, out Dictionary<string, string> collections)
        {
            collections = new Dictionary<string, string>();

            try
            {
                if (parambase == null || template == null || string.IsNullOrEmpty(value))
                {
                    return;
                }

                Regex regex = new Regex(SourceFormTableByIndex_Pattern);

                if (!regex.IsMatch(value))
                {
                    return;
                }

                MatchCollection matches = regex.Matches(value);

                if (matches.Count == 0)
                {
                    return;
                }

                //获取blockDataid
                int blockDataId = int.Parse(matches[0].Groups["blockId"].Value);

                //获取需要相应值的startIndex
                int startIndex = int.Parse(matches[0].Groups["startIndex"].Value);

                //获取需要相应值的ValueParamId
                int valueParamId = int.Parse(matches[0].Groups["valueParamId"].Value);

                BlockData blockData = BlockDataFactory.Instance.FindBlockData(blockDataId, template);

                //*****表格表头参数和表格2维头数据内容访问属性方式不一样*****//
                if (blockData.BlockType == global::DBService.Common.EnumsDefine.BlockType.Basic)
                {
                    return;
                }

                RowItemParam dataTemplate = null;
                List<RowItemParam> rowparams = new List<RowItemParam>();

                if (blockData.Table != null)
                {
                    rowparams.AddRange(blockData.Table.RowParams);
                    dataTemplate = blockData.Table.DataTemplate;
                }
                else
                {
                    rowparams.AddRange(blockData.Table2D.TableParams.SelectMany(x => x.RowParams));
                    dataTemplate = blockData.Table2D.DataTemplate;
                }

                // Only the value column is checked, because keys are generated rather than read
                // from the table.
                if (dataTemplate.GetParamByParamId(valueParamId) == null)
                {
                    return;
                }

                foreach (var paramValues in rowparams)
                {
                    var valueParam = paramValues.GetParamByParamId(valueParamId);

                    // Keys count up from startIndex in row order, and values are the raw Value,
                    // not the display text. '[12,0,4]' over three rows yields keys '0', '1' and
                    // '2'.
                    collections.Add(startIndex.ToString(), valueParam.Value);

                    startIndex++;
                }
            }
            catch
            {
                // A row lacking the value column throws on valueParam.Value, and the loop ends
                // here with the entries added before it.
                return;
            }
        }

        #endregion

        #region SetValue_AddKey方法

        /// <summary>
        /// CollectionRange，将ram数据添加到参数原来的CollectionRange
        /// </summary>
        /// <param name="template">模板</param>
        /// <param name="parambase">需要设置range的参数</param>
        /// <param name="value">添加的数据，格式如'2|3'，表示原来Range的key</param>
        private static void SetValue_AddKey(TemplateBase template, ParamBase parambase, string value)
        {
            // The full list comes from PBRanges; if it is empty or only partly parseable, nothing
            // changes.
            Dictionary<string, string> oldRanges = GetRangeItems(parambase);
            if (oldRanges == null || !oldRanges.Any())
            {
                return;
            }

            List<string> ramKeys = null;
            if (parambase.CollectionRange == null)
            {
                ramKeys = new List<string>();
            }
            else
            {
                // Keys already in the current range are kept, and the '|'-separated keys in value
                // are added to them.
                ramKeys = parambase.CollectionRange.Values.Select(x => x.Key).ToList();
            }

            string[] oldKeys = value.Split('|');
            foreach (var key in oldKeys)
            {
                if (key != null && !ramKeys.Contains(key))
                {
                    ramKeys.Add(key);
                }
            }

            //根据Key查找原来的Range，即排除不存在
            Dictionary<string, string> ranges = new Dictionary<string, string>();

            // Entries are rebuilt in PBRanges order from the allowed keys, which restores keys
            // that an earlier RemoveKey dropped. Example: PBRanges {1:A,2:B,3:C}, current range
            // {1:A,9:Z} and value '3' give {1:A,3:C} here and then {1:A,3:C,9:Z} below.
            foreach (var pair in oldRanges)
            {
                if (ramKeys.Contains(pair.Key))
                {
                    ranges.Add(pair.Key, pair.Value);
                }
            }

            //在已经设置之后加上自己参数的
            if (parambase.CollectionRange != null)
            {
                // Current entries unknown to PBRanges, such as ones added by Add, are appended
                // after the rebuilt ones.
                foreach (var pair in parambase.CollectionRange.Values)
                {
                    if (!ranges.Keys.Contains(pair.Key))
                    {
                        ranges.Add(pair.Key, pair.Value);
                    }
                }
            }

            parambase.SetRange(ranges);
        }

        #endregion

        #region Collection_ContinueRemoveKey方法

        /// <summary>
        ///  CollectionRange，将数据从参数原来的CollectionRange中删除
        /// </summary>
        /// <param name="parambase">需要设置range的参数</param>
        /// <param name="value">删除的Range数据，类似格式是‘1|3|4’，其中数值为索引</param>
        private static void Collection_ContinueRemoveKey(ParamBase parambase, string value)
        {
            // Unlike Collection_RemoveKey, this works on the current CollectionRange, so removals
            // accumulate. {2:B,4:D} with '4|7' becomes {2:B}, and the unknown key 7 is ignored. A
            // null CollectionRange ends as an empty range.
            string[] keys = value.Split('|');

            Dictionary<string, string> ranges = null;

            if (parambase.CollectionRange == null)
            {
                ranges = new Dictionary<string, string>();
            }
            else
            {
                ranges = new Dictionary<string, string>(parambase.CollectionRange.Values);
            }

            foreach (var key in keys)
            {
                if (key != null && ranges.ContainsKey(key))
                {
                    ranges.Remove(key);
                }
            }

            parambase.SetRange(ranges);
        }

        #endregion

        #region GetValue_SourceFormTableByType方法

        /// <summary>
        /// 对某列进行类型检查后再添加(SourceFormTableByType关键字)
        /// </summary>        
        /// <param name="template">模板</param>
        /// <param name="parambase">需要设置range的参数</param>
        /// <param name="value">添加的参数，格式：'[blockdataid,keyparamId,valueparamId,typeParamId,typeValue]'，(必须在同一个BlockData里)</param>
        /// <param name="type">范围类型(CollectionDatas/SuggestValues)</param>
        private static void GetValue_SourceFormTableByType(TemplateBase template, ParamBase parambase, string value, SetRangesType type, out Dictionary<string, string> collections)
        {
            collections = new Dictionary<string, string>();

            try
            {
                if (parambase == null || template == null || string.IsNullOrEmpty(value))
                {
                    return;
                }

                Regex regex = new Regex(SourceFormTableByType_Pattern);

                if (!regex.IsMatch(value))
                {
                    return;
                }

                MatchCollection matches = regex.Matches(value);

                if (matches.Count == 0)
                {
                    return;
                }

                //获取blockDataid
                int blockDataId = int.Parse(matches[0].Groups["blockId"].Value);

                //获取需要相应值的KeyParamId
                int keyParamId = int.Parse(matches[0].Groups["keyParamId"].Value);

                //获取需要相应值的ValueParamId
                int valueParamId = int.Parse(matches[0].Groups["valueParamId"].Value);

                //获取需要相应值的typeParamId
                int typeParamId = int.Parse(matches[0].Groups["typeParamId"].Value);

                //获取需要相应值的typeValue
                int typeValue = int.Parse(matches[0].Groups["typeValue"].Value);

                // Five ints are read from the first group; a non-numeric field throws, and an
                // empty collection is returned.
                BlockData blockData = BlockDataFactory.Instance.FindBlockData(blockDataId, template);

                //*****表格表头参数和表格2维头数据内容访问属性方式不一样*****//
                if (blockData.BlockType == global::DBService.Common.EnumsDefine.BlockType.Basic)
                {
                    return;
                }

                RowItemParam dataTemplate = null;
                List<RowItemParam> rowparams = new List<RowItemParam>();

                if (blockData.Table != null)
                {
                    dataTemplate = blockData.Table.DataTemplate;
                    rowparams.AddRange(blockData.Table.RowParams);
                }
                else
                {
                    rowparams.AddRange(blockData.Table2D.TableParams.SelectMany(x => x.RowParams));
                    dataTemplate = blockData.Table2D.DataTemplate;
                }

                // The type column is not checked on the template row; it is read on each data row
                // below.
                if (dataTemplate == null
                  || dataTemplate.GetParamByParamId(keyParamId) == null
                  || dataTemplate.GetParamByParamId(valueParamId) == null)
                {
                    return;
                }

                foreach (var paramValues in rowparams)
                {
                    var keyParam = paramValues.GetParamByParamId(keyParamId);
                    var valueParam = paramValues.GetParamByParamId(valueParamId);

                    // typeValue is compared as the text of the parsed int, so a row Value of '02'
                    // does not match a typeValue of 2. A row lacking the type column throws and
                    // ends the loop through the catch, keeping earlier entries.
                    if (paramValues.GetParamByParamId(typeParamId).Value == typeValue.ToString())
                    {
                        string keyString = GetDisPlayValue(keyParam);

                        if (keyString != null && !collections.ContainsKey(keyString))
                        {
                            collections.Add(keyString, GetDisPlayValue(valueParam));
                        }
                    }
                }
            }
            catch
            {
                return;
            }
        }

        #endregion

        #region GetValue_SourceFormDeleteTable方法

        /// <summary>
        /// 根据RuleTye从表格某列获取Key集合(DeleteSourceFromTable关键字)
        /// </summary>        
        /// <param name="template">模板</param>
        /// <param name="parambase">需要设置range的参数</param>
        /// <param name="value">添加的参数，格式：'[blockdataid,keyparamId]'，(必须在同一个BlockData里)</param>
        /// <param name="type">范围类型</param>
        private static void GetValue_SourceFormDeleteTable(TemplateBase template, ParamBase parambase, string value, SetRangesType type, out List<string> deleteKeySource, out List<string> deleteKeyCollections)
        {
            // Both lists are created up front, so callers always get non-null lists.
            deleteKeySource = new List<string>();
            deleteKeyCollections = new List<string>();

            try
            {
                if (parambase == null || template == null || string.IsNullOrEmpty(value))
                {
                    return;
                }

                Regex regex = new Regex(SourceFormDeleteTablePattern);

                if (!regex.IsMatch(value))
                {
                    return;
                }

                MatchCollection matches = regex.Matches(value);

                if (matches.Count == 0)
                {
                    return;
                }

                //获取blockDataid
                int blockDataId = int.Parse(matches[0].Groups["blockId"].Value);

                //获取需要相应值的KeyParamId
                int keyParamId = int.Parse(matches[0].Groups["keyParamId"].Value);

                // Only blockId and keyParamId are read, both from the first group.
                BlockData blockData = BlockDataFactory.Instance.FindBlockData(blockDataId, template);

                //*****表格表头参数和表格2维头数据内容访问属性方式不一样*****//
                if (blockData.BlockType == global::DBService.Common.EnumsDefine.BlockType.Basic)
                {
                    return;
                }

                RowItemParam dataTemplate = null;
                List<RowItemParam> rowparams = new List<RowItemParam>();

                if (blockData.Table != null)
                {
                    rowparams.AddRange(blockData.Table.RowParams);
                    dataTemplate = blockData.Table.DataTemplate;
                }
                else
                {
                    rowparams.AddRange(blockData.Table2D.TableParams.SelectMany(x => x.RowParams));
                    dataTemplate = blockData.Table2D.DataTemplate;
                }

                if (dataTemplate.GetParamByParamId(keyParamId) == null)
                {
                    return;
                }

                foreach (var paramValues in rowparams)
                {
                    // The requested type decides which list a row feeds: ItemSource fills
                    // deleteKeySource, and every other type fills deleteKeyCollections.
                    var keyParam = paramValues.GetParamByParamId(keyParamId);

                    //寻找ruleType相同的DialIdType
                    if (type == SetRangesType.ItemSource)
                    {
                        //CPS规则类型不一样,则排除
                        if (keyParam.DialRuleType == parambase.DialRuleType 
                            && keyParam.DialIdType == parambase.DialIdType)
                        {
                            // For ItemSource, only rows whose key column has the same
                            // DialRuleType and DialIdType as this parameter are listed.
                            deleteKeySource.Add(GetDisPlayValue(keyParam));
                        }
                    }
                    else
                    {
                        // Every data row's displayed key is listed, duplicates included.
                        deleteKeyCollections.Add(GetDisPlayValue(keyParam));
                    }
                }
            }
            catch
            {
                return;
            }
        }

        #endregion

        #region RuleType设置方法

        /// <summary>
        /// RuleType.Normal-设置SuggestValue为普通字符串类型
        /// </summary>
        /// <param name="template">参数模板</param>
        /// <param name="parambase">参数</param>
        /// <param name="setter">setter器</param>
        /// <param name="rowItem">行数据</param>
        /// <returns></returns>
        private static bool SetRuleType_Normal(TemplateBase template, ParamBase parambase, ParamBaseSetter setter, RowItemParam rowItem = null)
        {
            //设置普通字符串
            PropertyInfo property = parambase.GetType().GetProperty(setter.Property);

            // Read-only and array properties are refused with false, and so is a property name
            // that does not exist.
            if (property == null || property.CanWrite == false || property.PropertyType.IsArray)
            {
                return false;
            }

            // The text passes through GetDynamicString first, so '@Key' assigns the
            // language-package lookup of 'Key'. The call returns true even when the typed
            // conversion inside SetValue fails and is only logged.
            SetValue(template, property, parambase, GetDynamicString(setter.Value), rowItem);

            return true;
        }

        /// <summary>
        /// RuleType.Range-设置为Range方式（collectionRange）
        /// </summary>
        /// <param name="parambase">参数</param>
        /// <param name="setter">setter器</param>
        /// <returns></returns>
        private static bool SetRuleType_Range(ParamBase parambase, ParamBaseSetter setter)
        {
            // Range rules act only on the 'CollectionDatas' property; any other name is rejected.
            if (setter.Property != "CollectionDatas")
            {
                return false;
            }

            // Returns true even if the value holds no '[key,value]' group and the range is left as
            // it was.
            SetCollectionRange(parambase, setter.Value);

            return true;
        }

        /// <summary>
        /// RuleType.RemoveKey-从param的Range中排除指定的ram数据(CollectionRange-RangeType.None)
        /// </summary>
        /// <param name="parambase">参数</param>
        /// <param name="setter">setter器</param>
        /// <returns></returns>
        private static bool SetRuleType_RemoveKey(ParamBase parambase, ParamBaseSetter setter)
        {
            if (setter.Property != "CollectionDatas")
            {
                return false;
            }

            // Removal is relative to the original PBRanges list; see Collection_RemoveKey.
            Collection_RemoveKey(parambase, setter.Value);

            return true;
        }

        /// <summary>
        /// RuleType.Add-增加参数Range值，存在的不覆盖
        /// </summary>
        /// <param name="template">参数模板</param>
        /// <param name="parambase">参数</param>
        /// <param name="setter">setter器</param>
        /// <returns></returns>
        private static bool SetRuleType_Add(TemplateBase template, ParamBase parambase, ParamBaseSetter setter)
        {
            if (setter.Property != "CollectionDatas")
            {
                return false;
            }

            // Keys already in the range keep their texts; only new keys are appended.
            SetValue_Add(template, parambase, setter.Value);

            return true;
        }

        /// <summary>
        /// RuleType.SourceFormTable-从某个表格的某两列取值(SourceFormTable关键字)
        /// </summary>
        /// <param name="template">参数模板</param>
        /// <param name="parambase">参数</param>
        /// <param name="setter">setter器</param>
        /// <returns></returns>
        private static bool SetRuleType_SourceFormTable(TemplateBase template, ParamBase parambase, ParamBaseSetter setter)
        {
            Dictionary<string, string> collections = new Dictionary<string, string>();

            if (setter.Property != "CollectionDatas")
            {
                return false;
            }

            // The out dictionary is never null, so SetRange always runs. A malformed value or a
            // missing block therefore replaces the range with an empty one.
            GetValue_SourceFormTable(template, parambase, setter.Value, SetRangesType.CollectionDatas, out collections);

            if (collections != null)
            {
                parambase.SetRange(collections);
            }

            return true;
        }

        /// <summary>
        /// RuleType.SourceFormTableByType-从某个表格的某列和某列的值为XX类型下取值(SourceFormTableByType关键字)
        /// </summary>
        /// <param name="template">参数模板</param>
        /// <param name="parambase">参数</param>
        /// <param name="setter">setter器</param>
        /// <returns></returns>
        private static bool SetRuleType_SourceFormTableByType(TemplateBase template, ParamBase parambase, ParamBaseSetter setter)
        {
            Dictionary<string, string> collections = new Dictionary<string, string>();

            if (setter.Property != "CollectionDatas")
            {
                return false;
            }

            // As with SourceFormTable, an empty result, from a bad value or from a filter that
            // matches no row, replaces the range with nothing.
            GetValue_SourceFormTableByType(template, parambase, setter.Value, SetRangesType.CollectionDatas, out collections);

            if (collections != null)
            {
                parambase.SetRange(collections);
            }

            return true;
        }

        /// <summary>
        /// RuleType.SourceFormTableByIndex-默认Key从0开始，从某个表格的某列取值(SourceFormTableByIndex关键字)
        /// </summary>
        /// <param name="template">参数模板</param>
        /// <param name="parambase">参数</param>
        /// <param name="setter">setter器</param>
        /// <returns></returns>
        private static bool SetRuleType_SourceFormTableByIndex(TemplateBase template, ParamBase parambase, ParamBaseSetter setter)
        {
            Dictionary<string, string> collections = new Dictionary<string, string>();

            if (setter.Property != "CollectionDatas")
            {
                return false;
            }

            // Keys come from row positions rather than from a key column; see
            // GetValue_SourceFormTableByIndex.
            GetValue_SourceFormTableByIndex(template, parambase, setter.Value, SetRangesType.CollectionDatas, out collections);

            if (collections != null)
            {
                parambase.SetRange(collections);
            }

            return true;
        }

        /// <summary>
        /// RuleType.AddKey-在参数原来的CollectionRange增加数据
        /// </summary>
        /// <param name="template">参数模板</param>
        /// <param name="parambase">参数</param>
        /// <param name="setter">setter器</param>
        /// <returns></returns>
        private static bool SetRuleType_AddKey(TemplateBase template, ParamBase parambase, ParamBaseSetter setter)
        {
            if (setter.Property != "CollectionDatas")
            {
                return false;
            }

            // Keys named in value are restored from PBRanges, while current entries are kept.
            SetValue_AddKey(template, parambase, setter.Value);

            return true;
        }

        /// <summary>
        /// RuleType.ContinueRemoveKey-将数据从参数原来的CollectionRange中删除
        /// </summary>
        /// <param name="parambase">参数</param>
        /// <param name="setter">setter器</param>
        /// <returns></returns>
        private static bool SetRuleType_ContinueRemoveKey(ParamBase parambase, ParamBaseSetter setter)
        {
            if (setter.Property != "CollectionDatas")
            {
                return false;
            }

            // Removal builds on the current range; see Collection_ContinueRemoveKey.
            Collection_ContinueRemoveKey(parambase, setter.Value);

            return true;
        }

        /// <summary>
        /// RuleType.SetDefault-从range列表指定索引的参数赋值到参数的value上
        /// </summary>
        /// <param name="template">参数模板</param>
        /// <param name="parambase">参数</param>
        /// <param name="setter">setter器</param>
        /// <param name="rowItem">行数据</param>
        /// <returns></returns>
        private static bool SetRuleType_SetDefault(TemplateBase template, ParamBase parambase, ParamBaseSetter setter, RowItemParam rowItem = null)
        {
            // With no CollectionRange, or an empty one, the rule does nothing yet still returns
            // true.
            if (parambase.CollectionRange != null && parambase.CollectionRange.Values.Any())
            {
                int index = 0;
                // Value is a zero-based position in the range's key list; non-numeric or negative
                // positions return false.
                if (!int.TryParse(setter.Value, out index))
                {
                    return false;
                }

                if (index < 0)
                {
                    return false;
                }

                List<string> keys = parambase.CollectionRange.Values.Keys.ToList();
                // Example: keys ['1','2','5'] with Value '2' picks '5'; Value '3' is past the end
                // and returns false.
                if (keys.Count() <= index)
                {
                    return false;
                }

                //设置普通字符串
                PropertyInfo property = parambase.GetType().GetProperty(setter.Property);

                // Property names the member that receives the key, and it must be writable and not
                // an array.
                if (property == null || property.CanWrite == false || property.PropertyType.IsArray)
                {
                    return false;
                }

                var value = keys.ElementAt(index);

                // The key is assigned, not its display text, and without GetDynamicString. With a
                // row attached, a Value change fires link rules.
                SetValue(template, property, parambase, value.ToString(), rowItem);
            }

            return true;
        }

        /// <summary>
        /// RuleType.DeleteSourceFromTable-删除与他参数CPS类型不一样的Key
        /// </summary>
        /// <param name="template">参数模板</param>
        /// <param name="parambase">参数</param>
        /// <param name="setter">setter器</param>
        /// <returns></returns>
        private static bool SetRuleType_DeleteSourceFromTable(TemplateBase template, ParamBase parambase, ParamBaseSetter setter)
        {
            if (setter.Property != "CollectionDatas")
            {
                return false;
            }

            List<string> deleteKeySource;
            List<string> deleteKeyCollections;

            // CollectionDatas is passed as the type, so only deleteKeyCollections is filled, and
            // the same-rule filtering used for ItemSource does not apply.
            GetValue_SourceFormDeleteTable(template, parambase, setter.Value, SetRangesType.CollectionDatas, out deleteKeySource, out deleteKeyCollections);

            if (deleteKeyCollections == null)
            {
                return true;
            }

            Dictionary<string, string> ranges = new Dictionary<string, string>();

            if (parambase.CollectionRange != null)
            {
                foreach (var pair in parambase.CollectionRange.Values)
                {
                    // Range keys are matched against the table's displayed key values. Example:
                    // range {1:A,2:B,3:C} and a key column showing '2' and '3' leave {1:A}.
                    if (!deleteKeyCollections.Contains(pair.Key))
                    {
                        ranges.Add(pair.Key, pair.Value);
                    }
                }
            }

            // A null CollectionRange ends as an empty range. A value that yielded no keys still
            // calls SetRange, rewriting the range with the same entries.
            parambase.SetRange(ranges);

            return true;
        }

        #endregion

        ///////////////////////////////////////////功能方法定义

        #region 辅助方法

        private static string GetDisPlayValue(ParamBase pb)
        {

            // A missing parameter displays as the empty string, which the table readers then use
            // as a key.
            if (pb == null)
            {
                return string.Empty;
            }

            // Parameters whose DialRuleType gets no result from DialBaseHelper.GetDialBase show
            // their raw Value; the others show UiValue.
            if (DialBaseHelper.GetDialBase(pb.DialRuleType) == null)
            {
                return pb.Value;
            }

            return pb.UiValue;
        }

        /// <summary>
        /// 获取参数的RangeItems集合
        /// </summary>
        /// <param name="parambase">parambase</param>
        /// <returns></returns>
        private static Dictionary<string, string> GetRangeItems(ParamBase parambase)
        {
            Dictionary<string, string> items = new Dictionary<string, string>();
            // Each PBRanges item's Value is parsed as 'RAM:<key>,UI:<text>'; for example,
            // 'RAM:3,UI:Blue' gives key '3' with text 'Blue'.
            if (parambase.PBRanges == null)
            {
                return items;
            }

            List<string> ranges = parambase.PBRanges.Select(x => x.Value).ToList();

            // The UI text may hold only word characters and whitespace, so matching stops at the
            // first other character: 'RAM:3,UI:Sky-blue' yields 'Sky'. The regex is not anchored,
            // so text around the pattern is allowed.
            Regex regex = new Regex("RAM:(?'key'[^,]+),UI:[\\w\\s]*");

            foreach (string item in ranges)
            {
                if (regex.IsMatch(item))
                {
                    MatchCollection result = regex.Matches(item);
                    if (result.Count >= 0)
                    {
                        string key = result[0].Groups["key"].Value;
                        if (key != null)
                        {
                            string ranValue = result[0].Value;
                            // The text is whatever follows the last ':' in the matched part. That
                            // is the colon after 'UI', because the UI text cannot contain a colon.
                            int indexPoints = ranValue.LastIndexOf(":") + ":".Length;
                            string uiString = ranValue.Substring(indexPoints, ranValue.Length - indexPoints);
                            // Keys must be unique: a repeated key makes Add throw. The exception
                            // propagates to the calling rule, and SetValue or SetRowValue turns it
                            // into false.
                            items.Add(key, uiString);
                        }
                    }
                }
            }

            //如果全部数据没有完全能解析出来，则返回空,这样如果设置出错才不会影响数据
            if (items.Count < ranges.Count)
            {
                // Example: three items where one lacks 'RAM:' give two parsed entries, fewer than
                // three, so none are returned.
                items.Clear();
            }

            return items;
        }

        /// <summary>
        /// 根据当前语言返回动态多语言值
        /// </summary>
        /// <param name="str">字符串，以@为前缀的为动态语言</param>
        /// <returns></returns>
        private static string GetDynamicString(string str)
        {
            // Only a leading '@' marks a language key; the rest of the string, e.g. 'Save' from
            // '@Save', is passed to LanguagePackage.FindKey.
            if (!str.FirstOrDefault().Equals('@'))
            {
                return str;
            }

            return LanguagePackage.FindKey(str.Substring(1, str.Length - 1));
        }

        #endregion
    }
}
