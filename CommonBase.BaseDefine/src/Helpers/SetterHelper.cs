/*
 * Static helpers that apply string-encoded settings to a ParamBase. SetValue converts a string to
 * the type of a reflected property. The collection methods parse bracketed "[key,text]" pairs or
 * '|'-separated keys and then add, restore or remove entries of the param's selectable range. Each
 * one builds a new dictionary and hands it to SetRange, without editing the existing range in
 * place. GetRangeItems rebuilds a full range from the param's PBRanges strings, and
 * GetDynamicString turns '@'-prefixed texts into language-package lookups. The methods share no
 * state, so each call works only from the param's current CollectionRange or PBRanges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using DotNet.Language;
using LogBuilder = DotNet.Log4Net.LogBuilder;
using WELRITO.Data;
using WELRITO.Data.BusinessData;

namespace CommonBase.BaseDefine.Helpers
{
    public class SetterHelper
    {
        /// <summary>
        /// Matches a bracketed triple such as "[3,10,11]", which gives blockId "3", keyParamId "10"
        /// and valueParamId "11". The first two fields stop at a comma and the last stops at ']'.
        /// </summary>
        private const string SourceFormTable_Pattern = @"\[(?'blockId'[^,]+),(?'keyParamId'[^,]+),(?'valueParamId'[^\]]+)]";
        /// <summary>
        /// Same shape as the pattern above, but its middle field is read as a start index.
        /// </summary>
        private const string SourceFormTableByIndex_Pattern = @"\[(?'blockId'[^,]+),(?'startIndex'[^,]+),(?'valueParamId'[^\]]+)]";
        /// <summary>
        /// Bracketed pair form such as "[3,10]", read as blockId and keyParamId.
        /// </summary>
        private const string SourceFormDeleteTablePattern = @"\[(?'blockId'[^,]+),(?'keyParamId'[^\]]+)]";

        #region GetAllParams & GetRow

        /// <summary>
        /// One-dimensional blocks (OneDimen, FixedOneDimen) give their table rows followed by the
        /// DataTemplate. TwoDimen gives the rows of every table, flattened, followed by the
        /// DataTemplate. Any other block type gives an empty list.
        /// </summary>
        private static List<RowItemParam> GetAllRows(BlockData blockData, bool isContainTemplate)
        {
            var result = new List<RowItemParam>();

            if (blockData.BlockType == DBService.Common.EnumsDefine.BlockType.OneDimen || blockData.BlockType == DBService.Common.EnumsDefine.BlockType.FixedOneDimen)
            {
                result = blockData.Table.RowParams.ToList();
                result.Add(blockData.Table.DataTemplate);
            }
            else if (blockData.BlockType == DBService.Common.EnumsDefine.BlockType.TwoDimen)
            {
                // SelectMany keeps table order and, within each table, row order, so rows come out
                // table by table.
                result = blockData.Table2D.TableParams.SelectMany(x => x.RowParams).ToList();
                result.Add(blockData.Table2D.DataTemplate);
            }

            return result;
        }

        #endregion

        public static void SetValue(TemplateBase template, PropertyInfo property, ParamBase target, string value, RowItemParam rowItem = null)
        {
            // A write to "Value" first syncs the param. Without a row, only UiValue is set, via
            // GetUIValue; with a row, Value is assigned directly. The typed reflective write below
            // still runs in both cases.
            if (property.Name == "Value" && target != null)
            {
                if (rowItem == null)
                {
                    target.UiValue = target.GetUIValue(value);

                    if (property == null)
                    {
                        return;
                    }
                }
                else
                {
                    var oldValue = target.Value;
                    target.Value = value;
                }
            }

            // Parsing happens before the setter is called, so text that fails to parse leaves the
            // property unchanged. The exception is logged and not rethrown.
            try
            {
                if (property.PropertyType == typeof(bool))
                {
                    // Convert.ToBoolean accepts only "True"/"False" in any case, so "1" throws a
                    // FormatException and ends up in the log.
                    property.SetValue(target, Convert.ToBoolean(value), null);
                }
                else if (property.PropertyType == typeof(int))
                {
                    // int, double and long parsing use the current culture; for example "3.0"
                    // fails for int.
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
                else if (property.PropertyType == typeof(WELRITO.Data.DialService.DialRuleType))
                {
                    // Enum properties take the numeric value, so "2" becomes member 2. Non-numeric
                    // text such as a member name is skipped without any log entry, and the cast
                    // does not check that the number is a defined member.
                    if (int.TryParse(value, out var index))
                    {
                        var enumValue = (WELRITO.Data.DialService.DialRuleType)index;
                        property.SetValue(target, enumValue, null);
                    }
                }
                else if (property.PropertyType == typeof(WELRITO.Data.DialService.DialIdType))
                {
                    if (int.TryParse(value, out var index))
                    {
                        var enumValue = (WELRITO.Data.DialService.DialIdType)index;
                        property.SetValue(target, enumValue, null);
                    }
                }
                else if (property.PropertyType == typeof(ParamUiType))
                {
                    if (int.TryParse(value, out var index))
                    {
                        var enumValue = (ParamUiType)index;
                        property.SetValue(target, enumValue, null);
                    }
                }
                else if (property.PropertyType == typeof(ActionType))
                {
                    if (int.TryParse(value, out var index))
                    {
                        var enumValue = (ActionType)index;
                        property.SetValue(target, enumValue, null);
                    }
                }
                else if (property.PropertyType == typeof(object))
                {
                    property.SetValue(target, value, null);
                }
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("Parambase Property Value Error", ex);
            }
        }

        /// <summary>
        /// Returns without touching the param when it is null, the value is empty, or the triple
        /// pattern does not match.
        /// </summary>
        private static void SetCollectionRange(ParamBase parambase, string value)
        {
            if (parambase == null || string.IsNullOrEmpty(value))
            {
                return;
            }

            // Generate collection datas and set into paramBase
            var regex = new Regex(SourceFormTable_Pattern);
            if (!regex.IsMatch(value))
            {
                return;
            }

            var matches = regex.Matches(value);
            if (matches.Count == 0)
            {
                return;
            }

            var rangeItems = new Dictionary<string, string>();
            foreach (Match match in matches)
            {
                var key = match.Groups["key"].Value;
                var val = match.Groups["value"].Value;
                if (key != null && !rangeItems.ContainsKey(key))
                {
                    rangeItems.Add(key, GetDynamicString(val));
                }
            }

            // The first occurrence of each key is kept, and the whole range is replaced.
            parambase.SetRange(rangeItems, true);
        }

        /// <summary>
        /// Removes keys from the range rebuilt from PBRanges, not from the current CollectionRange.
        /// As a result, keys removed by an earlier call reappear unless they are listed again.
        /// </summary>
        public static void Collection_RemoveKey(ParamBase parambase, string value)
        {
            var originalCollections = GetRangeItems(parambase);
            // For example, "2|3" gives the keys "2" and "3", while an empty value gives a single
            // empty key that normally removes nothing.
            var removeKeys = value.Split('|');

            var newCollections = new Dictionary<string, string>();
            foreach (var item in originalCollections)
            {
                if (!removeKeys.Contains(item.Key))
                {
                    newCollections.Add(item.Key, item.Value);
                }
            }

            parambase.SetRange(newCollections, true);

            // A param with no selected value is left without a selection.
            if (parambase.Value == null)
            {
                return;
            }

            // Re-selects when the current value was removed. DefaultValue is chosen if it
            // survived, otherwise the first remaining key. For example, with range {1:A,2:B,3:C},
            // value "2|3", Value "3" and DefaultValue "1", the range becomes {1:A} and Value
            // becomes "1".
            if (parambase.Value == null || !newCollections.ContainsKey(parambase.Value))
            {
                if (parambase.DefaultValue != null && newCollections.ContainsKey(parambase.DefaultValue))
                {
                    parambase.Value = parambase.DefaultValue;
                    return;
                }

                // On an empty range FirstOrDefault yields a pair with a null Key, so Value becomes
                // null.
                parambase.Value = newCollections.FirstOrDefault().Key?.ToString();
            }
        }

        public static void SetValue_Add(TemplateBase template, ParamBase parambase, string value)
        {
            // Generate collection datas and set into paramBase
            var regex = new Regex(@"\[(?'key'[^,]+),(?'value'[^\]]+)]");
            if (!regex.IsMatch(value))
            {
                return;
            }

            var matches = regex.Matches(value);
            if (matches.Count == 0)
            {
                return;
            }

            // Starts from a copy of the current range, so existing entries keep their text and
            // position and new keys are appended after them. A key that is already present is
            // ignored rather than overwritten.
            var rangeItems = new Dictionary<string, string>(parambase.CollectionRange.Values);
            foreach (Match match in matches)
            {
                var key = match.Groups["key"].Value;
                var val = match.Groups["value"].Value;
                if (key != null && !rangeItems.ContainsKey(key))
                {
                    rangeItems.Add(key, GetDynamicString(val));
                }
            }

            parambase.SetRange(rangeItems, true);
        }

        /// <summary>
        /// Brings '|'-separated keys back into the range, using their text from PBRanges.
        /// </summary>
        public static void SetValue_AddKey(TemplateBase template, ParamBase parambase, string value)
        {
            var existRangeitems = GetRangeItems(parambase);

            // Does nothing when PBRanges yields no parsable items, since there is nothing to
            // restore from.
            if (existRangeitems == null || !existRangeitems.Any())
            {
                return;
            }

            var addCollection = value.Split('|');
            // add to new collection
            var repeatValue = parambase.CollectionRange.Values.Select(x => x.Key).ToList();

            foreach (var key in addCollection)
            {
                if (key != null && !repeatValue.Contains(key))
                {
                    repeatValue.Add(key);
                }
            }

            //Re-arrange
            var newCollection = new Dictionary<string, string>();
            // Order follows PBRanges, and the text comes from PBRanges even for keys already
            // shown. For example, with PBRanges keys 1,2,3, a current range {3:C} and value "1",
            // the result is {1,3} in that order.
            foreach (var item in existRangeitems)
            {
                // If the key is added key, add to new collection
                if (repeatValue.Contains(item.Key))
                {
                    newCollection.Add(item.Key, item.Value);
                }
            }

            // 会存在RangeItem非Range Collection中的部分，需要继续会追加到newCollection中
            foreach (var item in parambase.CollectionRange.Values)
            {
                // Current entries whose keys are missing from PBRanges are kept, after the
                // PBRanges-ordered ones.
                if (!newCollection.Keys.Contains(item.Key))
                {
                    newCollection.Add(item.Key, item.Value);
                }
            }

            // Set the new collection to rangeItems
            parambase.SetRange(newCollection, true);
        }

        /// <summary>
        /// Removes from the current CollectionRange, so removals build up across calls. Keys that
        /// are not present are ignored.
        /// </summary>
        public static void Collection_ContinueRemoveKey(ParamBase parambase, string value)
        {
            var removeCollection = value.Split('|');

            var newCollection = new Dictionary<string, string>(parambase.CollectionRange.Values);

            foreach (var key in removeCollection)
            {
                if (key != null && newCollection.ContainsKey(key))
                {
                    newCollection.Remove(key);
                }
            }

            //Re-arrange
            parambase.SetRange(newCollection, true);

            // A null Value is also re-selected here. With a range of {1:A,2:B}, value "1", a null
            // Value and no DefaultValue, the result is the range {2:B} with Value "2".
            if (parambase.Value == null || !newCollection.ContainsKey(parambase.Value))
            {
                if (parambase.DefaultValue != null && newCollection.ContainsKey(parambase.DefaultValue))
                {
                    parambase.Value = parambase.DefaultValue;
                    return;
                }

                var firstKey = newCollection.FirstOrDefault();

                parambase.Value = firstKey.Key?.ToString();
            }
        }

        #region Help function

        /// <summary>
        /// A null param gives an empty string. The raw Value is returned when DialRuleType has no
        /// dial algorithm, and UiValue is returned otherwise.
        /// </summary>
        private static string GetDisPlayValue(ParamBase pb)
        {
            // 如果DialBase（DisplayAlgorithm）不存在，则直接赋予Value
            if (pb == null)
            {
                return string.Empty;
            }

            if (WELRITO.Data.DialService.DialBaseHelper.GetDialBase(pb.DialRuleType) == null)
            {
                return pb.Value;
            }

            return pb.UiValue;
        }

        /// <summary>
        /// Rebuilds a key-to-text map from the PBRanges strings, keeping the order of those
        /// strings.
        /// </summary>
        private static Dictionary<string, string> GetRangeItems(ParamBase parambase)
        {
            var existRangeItems = parambase.PBRanges.Select(x => x.Value).ToList();
            // Reads entries such as "RAM:2,UI:Low Power". The UI text allows only word characters
            // and spaces, so the match ends at the first other character.
            var regex = new Regex("RAM:(?'key'[^,]+),UI:[\\w\\s]*");
            var rangeItems = new Dictionary<string, string>();
            foreach (var willParseStr in existRangeItems)
            {
                if (regex.IsMatch(willParseStr))
                {
                    var matches = regex.Matches(willParseStr);
                    if (matches.Count >= 0)
                    {
                        // Only the first match in each string is used.
                        var key = matches[0].Groups["key"].Value;
                        if (key != null)
                        {
                            var line = matches[0].Value;
                            // The text starts after the last ':' of the match, so "RAM:2,UI:Low
                            // Power" gives key "2" and text "Low Power".
                            var index = line.LastIndexOf(":") + ":".Length;
                            var value = line.Substring(index, line.Length - index);
                            // Two strings with the same key make Dictionary.Add throw an
                            // ArgumentException.
                            rangeItems.Add(key, value);
                        }
                    }
                }
            }

            // When some strings did not parse, the partial map is kept only if some string has a
            // "Step:" part; otherwise the result is empty. For example, two pairs plus
            // "Min:0,Max:10,Step:1" give those two pairs, while two pairs plus "abc" give nothing.
            if (rangeItems.Count < existRangeItems.Count)
            {
                var stepRange = "Step:(?'step'[^\\]]+)";
                var rangeRegex = new Regex(stepRange);
                if (existRangeItems.Any(item => rangeRegex.IsMatch(item)))
                {
                    return rangeItems;
                }

                rangeItems.Clear();
            }

            return rangeItems;
        }

        public static string GetDynamicString(string str)
        {
            if (str.FirstOrDefault().Equals('@'))
            {
                return LanguagePackage.FindKey(str.Substring(1, @str.Length - 1));
            }

            return str;
        }

        #endregion
    }
}
