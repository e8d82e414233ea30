/*
 * Applies setter records to a template's parameters, table blocks and table rows. ApplySetters
 * splits the setters by their block and parameter ids. Template-level and table-level setters run
 * first, and row setters then run one block at a time through UpdateRows. SetValue and SetRowValue
 * pick a SetRuleType_* handler from the setter's RuleType; most handlers rebuild a parameter's
 * key/display collection and hand it over with SetRange(..., true). Those collections come from
 * bracketed text, other table rows or the parameter's PBRanges entries, and the handlers write
 * plain properties through reflection with a conversion chosen by property type. Both dispatchers
 * turn any exception into false, and the table readers swallow errors and keep whatever they had
 * gathered.
 */
using CommonBase.BaseDefine;
using DBService.Common.EnumsDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.Data.BusinessDataExtension;
using WELRITO.Data.DialService;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using DotNet.Language;

using LogBuilder = DotNet.Log4Net.LogBuilder;

namespace WELRITO.ComplexRule.Helpers.SimpleRule {
    /// <summary>
    /// 對比設定類
    /// </summary>
    public class SetterHelper {

        /// <summary>
        /// Matches one "[blockId,keyParamId,valueParamId]" group; the last group runs up to the
        /// closing bracket. For "[12,3,4]" the groups are 12, 3 and 4. Callers read only the first
        /// match.
        /// </summary>
        private const string SourceFormTable_Pattern = @"\[(?'blockId'[^,]+),(?'keyParamId'[^,]+),(?'valueParamId'[^\]]+)]";
        /// <summary>
        /// Same three-part shape, but the middle group is the first integer key to hand out, e.g.
        /// "[12,1,4]".
        /// </summary>
        private const string SourceFormTableByIndex_Pattern = @"\[(?'blockId'[^,]+),(?'startIndex'[^,]+),(?'valueParamId'[^\]]+)]";
        /// <summary>
        /// Five-part group "[blockId,keyParamId,valueParamId,typeParamId,typeValue]"; only rows
        /// whose type parameter equals typeValue contribute.
        /// </summary>
        private const string SourceFormTableByType_Pattern = @"\[(?'blockId'[^,]+),(?'keyParamId'[^,]+),(?'valueParamId'[^,]+),(?'typeParamId'[^,]+),(?'typeValue'[^\]]+)]";
        /// <summary>
        /// Two-part group "[blockId,keyParamId]" naming the table whose key values are removed from
        /// a collection.
        /// </summary>
        private const string SourceFormDeleteTablePattern = @"\[(?'blockId'[^,]+),(?'keyParamId'[^\]]+)]";

        /// <summary>
        /// Returns only the basic (non-table) parameters whose setter has Isfresh set, so table and
        /// row changes never appear in the result. Row setters are applied after all the other
        /// setters, so they see the template as the earlier setters left it.
        /// </summary>
        public static List<ParamBase> ApplySetters(TemplateBase template, List<ParamBaseSetter> setters, bool isInit = false) {
            List<ParamBase> changedParams = new List<ParamBase>();
            if (template == null || setters == null) { return changedParams; }

            Dictionary<int, List<ParamBaseSetter>> setterByBlock = new Dictionary<int, List<ParamBaseSetter>>();
            List<ParamBaseSetter> otherSetter = new List<ParamBaseSetter>();

            foreach (var s in setters)
            {
                // With isInit false every setter is taken; with isInit true only setters flagged
                // IsInit are taken.
                if (!isInit || s.IsInit == isInit)
                {
                    // Setters whose block and parameter ids are both nonzero address columns of
                    // table rows and are grouped per block, so each block's rows are scanned once.
                    SetterParamType paramType = GetParamType(s);
                    if (paramType == SetterParamType.Row)
                    {
                        if (!setterByBlock.ContainsKey(s.BlockId))
                        {
                            setterByBlock.Add(s.BlockId, new List<ParamBaseSetter>());
                        }
                        setterByBlock[s.BlockId].Add(s);
                    }
                    else
                    {
                        otherSetter.Add(s);
                    }
                }
            }

            // Template-type setters (both ids zero) also land in this list, but the switch below
            // has no case for them and they change nothing.
            foreach (var s in otherSetter)
            {
                var paramType = GetParamType(s);
                switch (paramType)
                {
                    case SetterParamType.Basic: //Basic Param
                        var p = template.GetParamBase(s.ParamId, false);
                        if (p != null)
                        {
                            // A "Value" setter on a basic parameter bypasses RuleType and sets
                            // only UiValue, converting the text through GetUIValue.
                            if (s.Property == "Value")
                            {
                                var newValue = p.GetUIValue(s.Value);
                                p.UiValue = newValue;
                            }
                            else
                            {
                                // Any other property goes through the RuleType dispatcher; its
                                // success flag is discarded here.
                                SetValue(template, p, s);
                            }
                            // The parameter is reported whether or not the assignment succeeded,
                            // as long as Isfresh is set.
                            if (s.Isfresh)
                            {
                                changedParams.Add(p);
                            }
                        }
                        break;
                    case SetterParamType.Table: //Table Param
                        // The block's table object itself becomes the target, so collection rules
                        // act on the table rather than on a row. A one-dimensional table takes
                        // precedence over a 2D table.
                        var blockdata = BlockDataFactory.Instance.FindBlockData(s.BlockId, template, false);
                        if (blockdata.Table != null)
                        {
                            SetValue(template, blockdata.Table, s);
                        }
                        else if (blockdata.Table2D != null)
                        {
                            SetValue(template, blockdata.Table2D, s);
                        }
                        break;
                }
            }

            // Each list passed on holds setters of exactly one block id, which UpdateRows relies
            // on.
            foreach (var key in setterByBlock.Keys)
            {
                var value = setterByBlock[key];
                UpdateRows(template, value, isInit);
            }

            return changedParams;
        }

        /// <summary>
        /// Applies a block's row setters to every data row and to the data template row. It
        /// resolves each parameter id to a position in the first row, then writes to that same
        /// position in every row, so rows are assumed to list their parameters in the same order.
        /// </summary>
        private static void UpdateRows(TemplateBase template, List<ParamBaseSetter> setters, bool isInit = false)
        {
            if (template == null || setters == null || !setters.Any()) { return; }
            Dictionary<int, List<ParamBaseSetter>> setterByParamId = new Dictionary<int, List<ParamBaseSetter>>();
            foreach (var setter in setters)
            {
                if (!setterByParamId.ContainsKey(setter.ParamId))
                {
                    setterByParamId.Add(setter.ParamId, new List<ParamBaseSetter>());
                }
                setterByParamId[setter.ParamId].Add(setter);
            }

            // Taking the first setter's BlockId is enough because ApplySetters grouped this list
            // by block.
            var block = BlockDataFactory.Instance.FindBlockData(setters.FirstOrDefault().BlockId, template, false);
            if (block == null) { return; }
            // The flag is not read by GetAllRows; the data template row is appended in every case.
            var allRows = GetAllRows(block, true);
            if (allRows == null || !allRows.Any()) { return; }
            Dictionary<int, int> paramIndex = new Dictionary<int, int>();
            // Column positions come from this first row only; other rows are addressed by
            // position, not by parameter id.
            var rep = allRows.FirstOrDefault();
            var paramlist = rep.GetParamList();

            foreach (var paramSetter in setterByParamId)
            {
                Predicate<ParamBase> match = null;
                if (match == null)
                {
                    match = (p) => { return p.Id == paramSetter.Key; };
                }

                // FindIndex gives -1 when the first row lacks the id, and that parameter's setters
                // are then dropped for every row. For example, if id 7 sits at position 2 here,
                // position 2 is updated in each row.
                var index = paramlist.FindIndex(match);
                if (index >= 0)
                {
                    if (!paramIndex.ContainsKey(paramSetter.Key))
                    {
                        paramIndex.Add(paramSetter.Key, index);
                    }
                    else
                    {
                        paramIndex[paramSetter.Key] = index;
                    }
                }
            }

            foreach (var item in allRows)
            {
                var itemList = item.GetParamList();
                foreach (var paramIdSetter in setterByParamId)
                {
                    if (paramIndex.ContainsKey(paramIdSetter.Key))
                    {
                        // Rows holding fewer parameters than the stored position are skipped
                        // instead of indexed out of range.
                        if (paramIndex[paramIdSetter.Key] < itemList.Count)
                        {
                            var pb = itemList[paramIndex[paramIdSetter.Key]];
                            if (pb != null)
                            {
                                foreach (var setter in paramIdSetter.Value)
                                {
                                    // All setters for one parameter run in list order, so a later
                                    // setter for the same property overwrites an earlier one.
                                    SetParamPropertyValue(template, item, pb, setter, isInit);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Outside initialisation every setter goes through the RuleType dispatcher with the row
        /// attached, which lets Value changes reach the link service. During initialisation, Value,
        /// UiValue, Enable and UiType are assigned directly and trigger no link handling. Any other
        /// property still falls back to the dispatcher.
        /// </summary>
        private static void SetParamPropertyValue(TemplateBase template, RowItemParam row, ParamBase param, ParamBaseSetter setter, bool isInit = false)
        {
            if (template == null || row == null || param == null || setter == null) { return; }

            if (!isInit)
            {
                SetRowValue(template, param, setter, row);
                return;
            }

            if ("Value" == setter.Property)
            {
                param.Value = setter.Value;
                if (isInit)
                {
                    param.Value = setter.Value;
                }
            }
            else if ("UiValue" == setter.Property)
            {
                param.UiValue = setter.Value;
            }
            else if ("Enable" == setter.Property)
            {
                bool b = true;
                // bool.TryParse accepts "true" or "false" in any letter case; any other text
                // leaves Enable unchanged.
                bool result = bool.TryParse(setter.Value, out b);
                if (result)
                {
                    param.Enable = b;
                }
            }
            else if ("UiType" == setter.Property)
            {
                var uiType = ParamUiType.None;
                // Enum.TryParse accepts a member name (case-sensitive) or a numeric string;
                // numeric text is accepted even if no member has that number.
                var result = Enum.TryParse(setter.Value, out uiType);
                if (result)
                {
                    param.UiType = uiType;
                }
            }
            else
            {
                SetRowValue(template, param, setter, row);
            }
        }

        /// <summary>
        /// Collects every row of a single or plain table, or the rows of all sub-tables of a 2D
        /// table flattened in order. The data template row is appended last. Other block types, or
        /// a missing table object, give an empty list.
        /// </summary>
        private static List<RowItemParam> GetAllRows(BlockData blockData, bool isContainTemplate)
        {
            List<RowItemParam> allRows = new List<RowItemParam>();
            if (blockData.BlockType == BlockType.Table_Single || blockData.BlockType == BlockType.Table)
            {
                if (blockData.Table != null)
                {
                    // ToList makes a new list, so appending the template row does not touch the
                    // table's own row collection.
                    allRows = blockData.Table.RowParams.ToList();
                    allRows.Add(blockData.Table.DataTemplate);
                }
            }
            else if (blockData.BlockType == BlockType.Table_2D)
            {
                if (blockData.Table2D != null)
                {
                    allRows = blockData.Table2D.TableParams.SelectMany(x => x.RowParams).ToList();
                    allRows.Add(blockData.Table2D.DataTemplate);
                }
            }
            return allRows;
        }

        /// <summary>
        /// Applies setters to a single row, matching the row's BlockID and looking each parameter
        /// up by id rather than by position. All writes go through the RuleType dispatcher, even
        /// during initialisation. The returned list holds each refreshed parameter once.
        /// </summary>
        public static List<ParamBase> ApplyRowSetters(TemplateBase template, List<ParamBaseSetter> setters, RowItemParam rowItem, bool isInit = false) {
            List<ParamBase> changedParams = new List<ParamBase>();

            if (template == null || setters == null || !setters.Any() || rowItem == null) { return changedParams; }

            // During initialisation only IsInit setters are used; otherwise the caller's list is
            // used as is.
            var finalSetters = isInit?setters.Where(x=>x.IsInit).ToList():setters;
            
            foreach (var setter in finalSetters) {
                ParamBase parambase = null;
                if (setter.BlockId == rowItem.BlockID) {
                    parambase = rowItem.GetParamByParamId(setter.ParamId);
                    if (parambase != null) {
                        SetRowValue(template, parambase, setter, rowItem);
                        if (setter.Isfresh) {
                            if (!changedParams.Contains(parambase)) {
                                changedParams.Add(parambase);
                            }
                        }
                    }
                    continue;
                }
            }
            return changedParams;
        }

        /// <summary>
        /// 取得傳進來之parman的property值(獲得參數設定值)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parambase"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public static FindPropertyResult GetValue<T>(T parambase, string propertyName)
        {
            // Reads a property by name through reflection and returns it as text. An enum property
            // is returned as its number, so a member with numeric value 3 gives "3". A missing
            // property gives a failed result. An array property makes no SetResult call, so the
            // result stays as constructed.
            FindPropertyResult result = new FindPropertyResult();
            if (parambase == null)
            {
                result.SetResult(false);
                return result;
            }
            Type type = parambase.GetType();
            var property = type.GetProperty(propertyName);
            if (property == null)
            {
                result.SetResult(false);
            }
            else if (property.PropertyType.IsEnum && property.PropertyType.GetInterfaces() != null && property.PropertyType.GetInterfaces().Contains(typeof(IComparable)))
            {
                object value = property.GetValue(parambase, null);
                var strValue = ((int)value).ToString();
                result.SetResult(true, strValue);
            }
            else if (!property.PropertyType.IsArray)
            {
                string strValue = property.GetValue(parambase, null).ToString();
                result.SetResult(true, strValue);
            }
            return result;
        }

        /// <summary>
        /// 設定業務參數本有單一對一設定的值
        /// 因為不能直接用Setter物件來設定(Clone後各規則互不影響)
        /// 所以使用此方法
        /// </summary>
        public static bool SetValue(TemplateBase template, ParamBase parambase, ParamBaseSetter setter) {
            // A RuleType with no case leaves the result false. Any exception thrown by a handler
            // is caught and also reported as false.
            bool success = false;
            try {
                switch (setter.RuleType) {
                    case SetterRuleType.Normal:
                        success = SetRuleType_Normal(template, parambase, setter);
                        break;
                    case SetterRuleType.Range:
                        success = SetRuleType_Range(parambase, setter);
                        break;
                    case SetterRuleType.Action:
                        success = SetRuleType_Action(template, parambase, setter);
                        break;
                    case SetterRuleType.RemoveKey:
                        success = SetRuleType_RemoveKey(parambase, setter);
                        break;
                    case SetterRuleType.Add:
                        success = SetRuleType_Add(template, parambase, setter);
                        break;
                    case SetterRuleType.SourceFormTable:
                        success = SetRuleType_SourceFormTable(template, parambase, setter);
                        break;
                    case SetterRuleType.SetDefault:
                        success = SetRuleType_SetDefault(template, parambase, setter);
                        break;
                    case SetterRuleType.SourceFormTableByIndex:
                        success = SetRuleType_SourceFormTableByIndex(template, parambase, setter);
                        break;
                    case SetterRuleType.AddKey:
                        success = SetRuleType_AddKey(template, parambase, setter);
                        break;
                    case SetterRuleType.ContinueRemoveKey:
                        success = SetRuleType_ContinueRemoveKey(parambase, setter);
                        break;
                    case SetterRuleType.SourceFormTableByType:
                        success = SetRuleType_SourceFormTableByType(template, parambase, setter);
                        break;
                    case SetterRuleType.DeleteSourceFromTable:
                        success = SetRuleType_DeleteSourceFromTable(template, parambase, setter);
                        break;
                }

                return success;
            } catch (Exception) {
                return false;
            }

        }

        /// <summary>
        /// Same dispatch as SetValue except that the Normal and SetDefault handlers also receive
        /// the row. With a row, a changed Value is written to Value and announced to the link
        /// service instead of only converting UiValue.
        /// </summary>
        public static bool SetRowValue(TemplateBase template, ParamBase parambase, ParamBaseSetter setter, RowItemParam rowItem) {
            bool success = false;
            try {
                switch (setter.RuleType) {
                    case SetterRuleType.Normal:
                        success = SetRuleType_Normal(template, parambase, setter, rowItem);
                        break;
                    case SetterRuleType.Range:
                        success = SetRuleType_Range(parambase, setter);
                        break;
                    case SetterRuleType.Action:
                        success = SetRuleType_Action(template, parambase, setter);
                        break;
                    case SetterRuleType.RemoveKey:
                        success = SetRuleType_RemoveKey(parambase, setter);
                        break;
                    case SetterRuleType.Add:
                        success = SetRuleType_Add(template, parambase, setter);
                        break;
                    case SetterRuleType.SourceFormTable:
                        success = SetRuleType_SourceFormTable(template, parambase, setter);
                        break;
                    case SetterRuleType.SetDefault:
                        success = SetRuleType_SetDefault(template, parambase, setter, rowItem);
                        break;
                    case SetterRuleType.SourceFormTableByIndex:
                        success = SetRuleType_SourceFormTableByIndex(template, parambase, setter);
                        break;
                    case SetterRuleType.AddKey:
                        success = SetRuleType_AddKey(template, parambase, setter);
                        break;
                    case SetterRuleType.ContinueRemoveKey:
                        success = SetRuleType_ContinueRemoveKey(parambase, setter);
                        break;
                    case SetterRuleType.SourceFormTableByType:
                        success = SetRuleType_SourceFormTableByType(template, parambase, setter);
                        break;
                    case SetterRuleType.DeleteSourceFromTable:
                        success = SetRuleType_DeleteSourceFromTable(template, parambase, setter);
                        break;
                }

                return success;
            } catch (Exception) {
                return false;
            }

        }

        /// <summary>
        /// Writes one text value into a property through reflection. A "Value" property first gets
        /// special handling. Without a row only UiValue is set, converted by GetUIValue. With a
        /// row, Value is replaced and the link service is told the old value, but only when the
        /// value really changes. After that the typed write below still runs for the same property.
        /// </summary>
        private static void SetValue(TemplateBase template, PropertyInfo property, ParamBase target, string value, RowItemParam rowItem = null) {
            if (property == null) {
                return;
            }
            if (property.Name == "Value" && target != null) {
                if (rowItem == null) {
                    target.UiValue = target.GetUIValue(value);
                }
                else {
                    // An unchanged value, e.g. "5" written over "5", causes no link call.
                    if (target.Value != value) {
                        var recordvalue = target.Value;
                        target.Value = value;
                        // The value from before the write is passed on so linked rules can compare
                        // old and new.
                        ComplexLinkService.Instance.TryAppliedLink(template, new RowValueChangedArgs(rowItem, target.Id, recordvalue, null, false, default(RowValueChangedOperate)));
                    }
                }
            }

            try {
                if (property.PropertyType == typeof(bool)) {
                    // Convert.ToBoolean on text accepts only "true" or "false" in any case; text
                    // like "1" throws and ends in the log below.
                    property.SetValue(target, Convert.ToBoolean(value), null);
                }
                else if (property.PropertyType == typeof(Int32)) {
                    // The Parse calls throw on text that is not a number; the exception is logged
                    // and the caller still reports success.
                    property.SetValue(target, Int32.Parse(value), null);
                }
                else if (property.PropertyType == typeof(double)) {
                    property.SetValue(target, double.Parse(value), null);
                }
                else if (property.PropertyType == typeof(long)) {
                    property.SetValue(target, long.Parse(value), null);
                }
                else if (property.PropertyType == typeof(string)) {
                    property.SetValue(target, value, null);
                }
                else if (property.PropertyType == typeof(DialRuleType)) {
                    // Enum-typed properties take numeric text only and cast it without checking
                    // that the number is a defined member; non-numeric text is skipped without
                    // logging.
                    int setValue;
                    bool result = int.TryParse(value, out setValue);
                    if (result) {
                        var r = (DialRuleType)setValue;
                        property.SetValue(target, r, null);
                    }
                }
                else if (property.PropertyType == typeof(DialIdType)) {
                    int setValue;
                    bool result = int.TryParse(value, out setValue);
                    if (result) {
                        var r = (DialIdType)setValue;
                        property.SetValue(target, r, null);
                    }
                }
                else if (property.PropertyType == typeof(ParamUiType)) {
                    int setValue;
                    bool result = int.TryParse(value, out setValue);
                    if (result) {
                        var r = (ParamUiType)setValue;
                        property.SetValue(target, r, null);
                    }
                }
                else if (property.PropertyType == typeof(ActionType)) {
                    int setValue;
                    bool result = int.TryParse(value, out setValue);
                    if (result) {
                        var r = (ActionType)setValue;
                        property.SetValue(target, r, null);
                    }
                }

                else if (property.PropertyType == typeof(object)) {
                    // Max and Min receive the value produced by CommonObject.CreateIntObejct for
                    // Int32; other object-typed properties receive the raw string.
                    if (property.Name.Equals("Max") || property.Name.Equals("Min")) {
                        var comObj = CommonObject.CreateIntObejct(typeof(Int32), value);
                        property.SetValue(target, comObj.Value, null);
                    }
                    else {
                        property.SetValue(target, value, null);
                    }
                }
            }
            catch (Exception ex) {
                // Errors end here; property types that match no branch are never written and
                // produce no log entry.
                LogBuilder.Logger.Error("Parambase Property Value Error", ex);
            }
        }


        /// <summary>
        /// Classifies by which ids are zero: (0,0) is Template, (5,3) is Row, (5,0) is Table and
        /// (0,3) is Basic.
        /// </summary>
        public static SetterParamType GetParamType(ParamBaseSetter setter)
        {
            if (setter.BlockId == 0 && setter.ParamId == 0)
            {
                return SetterParamType.Template;
            }
            else if (setter.BlockId != 0 && setter.ParamId != 0)
            {
                return SetterParamType.Row;
            }
            else if (setter.BlockId != 0 && setter.ParamId == 0)
            {
                return SetterParamType.Table;
            }
            else
            {
                return SetterParamType.Basic;
            }
        }

        /// <summary>
        /// 規則[Range] = Collection = [key,value]
        /// </summary>
        private static void SetCollectionRange(ParamBase parambase, string value) {
            // Replaces the whole collection with the pairs parsed from text such as
            // "[1,On][2,Off][1,X]", which gives {1:On, 2:Off}. The first occurrence of a duplicate
            // key wins. Values starting with '@' are looked up in the language package. Empty or
            // non-matching text leaves the collection unchanged.
            string pattern = @"\[(?'key'[^,]+),(?'value'[^\]]+)]";
            if (parambase == null || string.IsNullOrEmpty(value)) {
                return;
            }


            Regex regex = new Regex(pattern);
            var isMatch = regex.IsMatch(value);
            if (!isMatch) {
                return;
            }
            var collection = regex.Matches(value);
            if (collection.Count == 0) {
                return;
            }

            //循序添加
            var addcollections = new Dictionary<string, string>();
            foreach (Match match in collection) {
                var key = match.Groups["key"].Value;
                var val = match.Groups["value"].Value;
                if (key != null && !addcollections.ContainsKey(key)) {
                    addcollections.Add(key, GetDynamicString(val));
                }
            }
            // The dictionary is built even when no pair survives, and SetRange then receives it as
            // is.
            parambase.SetRange(addcollections, true);
        }



        /// <summary>
        /// Attaches a function registered under the setter's Property name, and only when Value is
        /// exactly "1". The Property name selects the FuncType slot. Returns true whenever the
        /// function exists, even if no branch below matched the name. A null Value throws here, and
        /// the dispatcher turns that into false.
        /// </summary>
        private static bool SetRuleType_Action(TemplateBase template, ParamBase parambase, ParamBaseSetter setter) {
            if (parambase == null || setter == null || !setter.Value.Equals("1")) {
                return false;
            }
            var func = FuncManager.Instance.TryGetValue(setter.Property);
            if (func == null) { return false; }
            if (setter.Property == "GetUserIdByAirID_Func") {
                parambase.SetFunc(FuncType.GetUserIdByAirID, func);
            }
            else if (setter.Property == "GetCPSXSchedules") {
                parambase.SetFunc(FuncType.Schedules, func);
            }
            else if (setter.Property == "DialIdIsUseable") {
                parambase.SetFunc(FuncType.DialIdIsUseable, func);
            }
            else if (setter.Property == "FuncReturn") {
                // FuncReturn is attached only to parameters whose ActionType is Event; other
                // action types get nothing.
                switch (parambase.ActionType) {
                    case ActionType.Event:
                        parambase.SetFunc(FuncType.ActionJsonReturn, new Func<string, bool>(
                            (x) => {
                                // The wrapper captures this template. The cast is checked each
                                // time the wrapper runs, so a stored function of another delegate
                                // type fails at call time, not here.
                                return ((Func<string, TemplateBase, bool>)func)(x, template);
                            }));
                        break;
                }
            }
            return true;
        }

        /// <summary>
        /// Rebuilds the collection from the parameter's PBRanges entries minus the listed keys, not
        /// from its current collection. Earlier additions or removals are therefore not carried
        /// over. PBRanges {1:A,2:B,3:C} with value "1|3" gives {2:B}. Keys must match exactly.
        /// </summary>
        private static void Collection_RemoveKey(ParamBase parambase, string value) {
            var all = GetRangeItems(parambase);
            var removeKeys = value.Split('|');
            var dict = new Dictionary<string, string>();
            foreach (var item in all) {
                if (!removeKeys.Contains(item.Key.ToString())) {
                    dict.Add(item.Key, item.Value);
                }
            }
            parambase.SetRange(dict, true);
        }

        /// <summary>
        /// Merges bracketed pairs into the current collection without replacing values of existing
        /// keys. Current {1:A} with "[1,X][2,B]" gives {1:A,2:B}. A new dictionary is built, so
        /// SetRange never receives the parameter's own instance.
        /// </summary>
        private static void SetValue_Add(TemplateBase template, ParamBase parambase, string value) {
            string pattern = @"\[(?'key'[^,]+),(?'value'[^\]]+)]";
            Regex regex = new Regex(pattern);
            var isMatch = regex.IsMatch(value);
            if (!isMatch) {
                return;
            }
            var collection = regex.Matches(value);
            if (collection.Count == 0) {
                return;
            }

            //使用原本的設定
            Dictionary<string, string> addCollections = null;
            if (parambase.CollectionRange == null) {
                addCollections = new Dictionary<string, string>();
            }
            else {
                addCollections = new Dictionary<string, string>(parambase.CollectionRange.Values);
            }

            //循序添加
            foreach (Match match in collection) {
                var key = match.Groups["key"].Value;
                var val = match.Groups["value"].Value;
                if (key != null && !addCollections.ContainsKey(key)) {
                    addCollections.Add(key, GetDynamicString(val));
                }
            }
            parambase.SetRange(addCollections, true);

        }

        /// <summary>
        /// Builds a key-to-value map from another table's rows using
        /// "[blockId,keyParamId,valueParamId]". Both keys and values are display values, and the
        /// first row wins for a repeated key. If a row has key parameter 3 = "A" and value
        /// parameter 4 = "Apple", "[12,3,4]" yields {"A":"Apple"}. Parse failures, missing tables
        /// and other exceptions are swallowed, leaving an empty or partial map.
        /// </summary>
        private static void GetValue_SourceFormTable(TemplateBase template, ParamBase parambase, string value, SetRangesType type, out Dictionary<string, string> collections) {
            collections = new Dictionary<string, string>();
            try {
                if (parambase == null || template == null || string.IsNullOrEmpty(value)) {
                    return;
                }

                Regex regex = new Regex(SourceFormTable_Pattern);
                var isMatch = regex.IsMatch(value);
                if (!isMatch) {
                    return;
                }
                var collection = regex.Matches(value);
                if (collection.Count == 0) {
                    return;
                }

                //[blockId, keyParamId, valueParamId]
                var blockId = int.Parse(collection[0].Groups["blockId"].Value);
                var keyId = int.Parse(collection[0].Groups["keyParamId"].Value);
                var valueId = int.Parse(collection[0].Groups["valueParamId"].Value);

                var blockData = BlockDataFactory.Instance.FindBlockData(blockId, template, false);
                // The found block is dereferenced here, so FindBlockData must return an object
                // even for an unknown id.
                if (blockData.BlockType == BlockType.Unknown) { return; }

                RowItemParam temp = null;
                List<RowItemParam> allrowparams = new List<RowItemParam>();
                // Only data rows are read; unlike GetAllRows, the data template row is not a
                // source.
                if (blockData.Table != null) {
                    allrowparams.AddRange(blockData.Table.RowParams);
                    temp = blockData.Table.DataTemplate;
                }
                else {
                    allrowparams.AddRange(blockData.Table2D.TableParams.SelectMany(x => x.RowParams));
                    temp = blockData.Table2D.DataTemplate;
                }
                // Both columns are checked on the template row only, on the assumption that every
                // data row has the same columns.
                if (temp.GetParamByParamId(keyId) == null || temp.GetParamByParamId(valueId) == null) {
                    return;
                }
                foreach (var r in allrowparams) {
                    var param = r.GetParamByParamId(keyId);
                    var valParam = r.GetParamByParamId(valueId);
                    var mappingKey = GetDisPlayValue(param);
                    if (mappingKey != null && !collections.ContainsKey(mappingKey)) {
                        collections.Add(mappingKey, GetDisPlayValue(valParam));
                    }
                }
            }
            catch {
            }
        }

        /// <summary>
        /// Numbers the value column of each row with consecutive keys starting at startIndex. For
        /// "[12,1,4]" over three rows the result is {"1":v1,"2":v2,"3":v3}. Values are the raw
        /// Value of the parameter, not its display value.
        /// </summary>
        private static void GetValue_SourceFormTableByIndex(TemplateBase template, ParamBase parambase, string value, SetRangesType type, out Dictionary<string, string> collections) {
            collections = new Dictionary<string, string>();
            try {
                if (parambase == null || template == null || string.IsNullOrEmpty(value)) {
                    return;
                }

                Regex regex = new Regex(SourceFormTableByIndex_Pattern);
                var isMatch = regex.IsMatch(value);
                if (!isMatch) { return; }
                var collection = regex.Matches(value);
                if (collection.Count == 0) { return; }

                //[1, 2, 3] [blockId, startIndex, valueParamId]
                var blockId = int.Parse(collection[0].Groups["blockId"].Value);
                var startIndex = int.Parse(collection[0].Groups["startIndex"].Value);
                var valueId = int.Parse(collection[0].Groups["valueParamId"].Value);

                var blockData = BlockDataFactory.Instance.FindBlockData(blockId, template, false);
                if (blockData.BlockType == BlockType.Unknown) { return; }

                RowItemParam temp = null;
                List<RowItemParam> allrowparams = new List<RowItemParam>();
                if (blockData.Table != null) {
                    allrowparams.AddRange(blockData.Table.RowParams);
                    temp = blockData.Table.DataTemplate;
                }
                else {
                    allrowparams.AddRange(blockData.Table2D.TableParams.SelectMany(x => x.RowParams));
                    temp = blockData.Table2D.DataTemplate;
                }
                if (temp.GetParamByParamId(valueId) == null) {
                    return;
                }
                foreach (var r in allrowparams) {
                    var param = r.GetParamByParamId(valueId);
                    // A row lacking the parameter throws here, and the swallowed exception stops
                    // the map at the rows already added.
                    collections.Add(startIndex.ToString(), param.Value);
                    startIndex++;
                }
            }
            catch { }
        }

        /// <summary>
        /// Result holds every PBRanges pair whose key is already in the collection or listed in
        /// value, in PBRanges order. Current entries whose keys are absent from PBRanges are then
        /// appended. PBRanges {1:A,2:B,3:C}, current {1:A}, value "3" gives {1:A,3:C}. When
        /// PBRanges gives no pairs, the collection is left untouched.
        /// </summary>
        private static void SetValue_AddKey(TemplateBase template, ParamBase parambase, string value) {
            var collections = GetRangeItems(parambase);
            if (collections == null || !collections.Any()) {
                return;
            }

            List<string> currentKeys = null;

            if (parambase.CollectionRange == null) {
                currentKeys = new List<string>();
            }
            else {
                //原本已有的值，所有Key值
                currentKeys = parambase.CollectionRange.Values.Select(x => x.Key).ToList();
            }

            var addkeys = value.Split('|');
            //將增加的Key添加，避免重複Key，最後再選出對應的值做設定
            foreach (var addkey in addkeys) {
                if (addkey != null && !currentKeys.Contains(addkey)) {
                    currentKeys.Add(addkey);
                }
            }

            //使用選擇的Key來挑選原參數已有的對值來用
            Dictionary<string, string> finalCollection = new Dictionary<string, string>();
            foreach (var pair in collections) {
                if (currentKeys.Contains(pair.Key)) {
                    // For a key present both in PBRanges and in the current collection, the
                    // PBRanges value is the one kept.
                    finalCollection.Add(pair.Key, pair.Value);
                }
            }
            // This keeps entries that came from other rules, such as Add, even though PBRanges
            // does not know them.
            if (parambase.CollectionRange != null)
            {
                foreach (var item in parambase.CollectionRange.Values) //Collection
                {
                    if (!finalCollection.Keys.Contains(item.Key))
                    {
                        finalCollection.Add(item.Key, item.Value);
                    }
                }
            }
            parambase.SetRange(finalCollection, true);
        }

        /// <summary>
        /// Removes the listed keys from the current collection, so successive removals accumulate.
        /// Current {1:A,2:B} with "2|9" gives {1:A}; keys not present are ignored.
        /// </summary>
        private static void Collection_ContinueRemoveKey(ParamBase parambase, string value) {
            var removeKeys = value.Split('|');
            Dictionary<string, string> addCollections = null;
            if (parambase.CollectionRange == null) {
                addCollections = new Dictionary<string, string>();
            }
            else {
                addCollections = new Dictionary<string, string>(parambase.CollectionRange.Values);
            }
            foreach (var key in removeKeys) {
                if (key != null && addCollections.ContainsKey(key)) {
                    addCollections.Remove(key);
                }
            }
            parambase.SetRange(addCollections, true);
        }
        
        /// <summary>
        /// Like the plain table source, but only rows whose type parameter has exactly the text of
        /// typeValue take part. typeValue is parsed to int and printed back, so "[12,3,4,5,01]"
        /// compares against "1" and a row holding "01" is left out. The type column is not checked
        /// on the template row; a row without it throws, and that exception is swallowed.
        /// </summary>
        private static void GetValue_SourceFormTableByType(TemplateBase template, ParamBase parambase, string value, SetRangesType type, out Dictionary<string, string> collections) {
            collections = new Dictionary<string, string>();
            try {
                if (parambase == null || template == null || string.IsNullOrEmpty(value)) {
                    return;
                }

                Regex regex = new Regex(SourceFormTableByType_Pattern);
                var isMatch = regex.IsMatch(value);
                if (!isMatch) {
                    return;
                }
                var collection = regex.Matches(value);
                if (collection.Count == 0) {
                    return;
                }

                //[blockId, keyParamId, valueParamId, typeParamId, typeValue]
                int blockId = int.Parse(collection[0].Groups["blockId"].Value);
                int keyId = int.Parse(collection[0].Groups["keyParamId"].Value);
                int valueId = int.Parse(collection[0].Groups["valueParamId"].Value);
                int typeId = int.Parse(collection[0].Groups["typeParamId"].Value);
                int typeValue = int.Parse(collection[0].Groups["typeValue"].Value);

                var blockData = BlockDataFactory.Instance.FindBlockData(blockId, template, false);
                if (blockData.BlockType == BlockType.Unknown) { return; }

                RowItemParam temp = null;
                List<RowItemParam> allrowparams = new List<RowItemParam>();
                if (blockData.Table != null) {
                    // For a 2D block, temp is taken from the 2D table's template row in the
                    // branch below.
                    temp = blockData.Table.DataTemplate;
                    allrowparams.AddRange(blockData.Table.RowParams);
                }
                else {
                    allrowparams.AddRange(blockData.Table2D.TableParams.SelectMany(x => x.RowParams));
                    temp = blockData.Table2D.DataTemplate;
                }
                if (temp == null || temp.GetParamByParamId(keyId) == null || temp.GetParamByParamId(valueId) == null) {
                    return;
                }

                foreach (var r in allrowparams) {
                    var param1 = r.GetParamByParamId(keyId);
                    var param2 = r.GetParamByParamId(valueId);
                    var param3 = r.GetParamByParamId(typeId);
                    if (param3.Value == typeValue.ToString()) {
                        var mappingKey = GetDisPlayValue(param1);
                        if (mappingKey != null && !collections.ContainsKey(mappingKey)) {
                            collections.Add(mappingKey, GetDisPlayValue(param2));
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Collects key display values from a table described by "[blockId,keyParamId]". With
        /// SetRangesType.Source, only rows whose key parameter has the same DialRuleType and
        /// DialIdType as the target are collected, into deleteKeySource. With any other type, every
        /// row's key goes into deleteKeyCollections. SetRuleType_DeleteSourceFromTable passes
        /// CollectionDatas, so on that path only deleteKeyCollections is filled.
        /// </summary>
        private static void GetValue_SourceFormDeleteTable(TemplateBase template, ParamBase parambase, string value, SetRangesType type, out List<string> deleteKeySource, out List<string> deleteKeyCollections) {
            deleteKeySource = new List<string>();
            deleteKeyCollections = new List<string>();
            try {
                if (parambase == null || template == null || string.IsNullOrEmpty(value)) {
                    return;
                }

                Regex regex = new Regex(SourceFormDeleteTablePattern);
                var isMatch = regex.IsMatch(value);
                if (!isMatch) { return; }
                var collection = regex.Matches(value);
                if (collection.Count == 0) { return; }

                //[blockId, keyParamId]
                var blockId = int.Parse(collection[0].Groups["blockId"].Value);
                var keyId = int.Parse(collection[0].Groups["keyParamId"].Value);
                var blockData = BlockDataFactory.Instance.FindBlockData(blockId, template, false);
                if (blockData.BlockType == BlockType.Unknown) { return; }

                RowItemParam temp = null;
                List<RowItemParam> allrowparams = new List<RowItemParam>();
                if (blockData.Table != null) {
                    allrowparams.AddRange(blockData.Table.RowParams);
                    temp = blockData.Table.DataTemplate;
                }
                else {
                    allrowparams.AddRange(blockData.Table2D.TableParams.SelectMany(x => x.RowParams));
                    temp = blockData.Table2D.DataTemplate;
                }

                if (temp.GetParamByParamId(keyId) == null) {
                    return;
                }
                foreach (var r in allrowparams) {
                    var param = r.GetParamByParamId(keyId);
                    if (type == SetRangesType.Source) {
                        if (param.DialRuleType == parambase.DialRuleType && param.DialIdType == parambase.DialIdType) {
                            deleteKeySource.Add(GetDisPlayValue(param));
                        }
                    }
                    else {
                        deleteKeyCollections.Add(GetDisPlayValue(param));
                    }
                }
            }
            catch {
            }
        }


        /// <summary>
        /// Looks up the property named by the setter on the parameter's runtime type, with a
        /// case-sensitive match. It must be writable and not an array, otherwise false is returned.
        /// Returns true once the write is attempted, even if the type conversion inside SetValue
        /// failed and was only logged.
        /// </summary>
        private static bool SetRuleType_Normal(TemplateBase template, ParamBase parambase, ParamBaseSetter setter, RowItemParam rowItem = null) {
            Type type = (parambase).GetType();
            PropertyInfo property = type.GetProperty(setter.Property);
            if (property == null || !property.CanWrite || property.PropertyType.IsArray) {
                return false;
            }
            SetValue(template, property, parambase, GetDynamicString(setter.Value), rowItem);
            return true;
        }


        /// <summary>
        /// Range and the other collection rules act only when Property is "CollectionDatas"; any
        /// other name returns false and changes nothing.
        /// </summary>
        private static bool SetRuleType_Range(ParamBase parambase, ParamBaseSetter setter) {
            if (setter.Property != "CollectionDatas") { return false; }
            SetCollectionRange(parambase, setter.Value);
            return true;
        }

        private static bool SetRuleType_RemoveKey(ParamBase parambase, ParamBaseSetter setter) {
            if (setter.Property != "CollectionDatas") { return false; }
            Collection_RemoveKey(parambase, setter.Value);
            return true;
        }

        private static bool SetRuleType_Add(TemplateBase template, ParamBase parambase, ParamBaseSetter setter) {
            if (setter.Property != "CollectionDatas") { return false; }
            SetValue_Add(template, parambase, setter.Value);
            return true;
        }

        /// <summary>
        /// The out map is never null, so SetRange always runs. A malformed value or missing table
        /// therefore replaces the collection with an empty or partial map instead of keeping the
        /// old one.
        /// </summary>
        private static bool SetRuleType_SourceFormTable(TemplateBase template, ParamBase parambase, ParamBaseSetter setter) {
            Dictionary<string, string> collections = new Dictionary<string, string>();
            if (setter.Property != "CollectionDatas") { return false; }
            GetValue_SourceFormTable(template, parambase, setter.Value, SetRangesType.CollectionDatas, out collections);
            if (collections != null) {
                parambase.SetRange(collections, true);
            }
            return true;
        }

        /// <summary>
        /// Same replacement behaviour as the plain table source, filtered by the type column.
        /// </summary>
        private static bool SetRuleType_SourceFormTableByType(TemplateBase template, ParamBase parambase, ParamBaseSetter setter) {
            Dictionary<string, string> collections = new Dictionary<string, string>();
            if (setter.Property != "CollectionDatas") { return false; }
            GetValue_SourceFormTableByType(template, parambase, setter.Value, SetRangesType.CollectionDatas, out collections);
            if (collections != null) {
                parambase.SetRange(collections, true);
            }
            return true;
        }

        /// <summary>
        /// Same replacement behaviour, with keys numbered from the start index.
        /// </summary>
        private static bool SetRuleType_SourceFormTableByIndex(TemplateBase template, ParamBase parambase, ParamBaseSetter setter) {
            Dictionary<string, string> collections = new Dictionary<string, string>();
            if (setter.Property != "CollectionDatas") { return false; }
            GetValue_SourceFormTableByIndex(template, parambase, setter.Value, SetRangesType.CollectionDatas, out collections);
            if (collections != null) {
                parambase.SetRange(collections, true);
            }
            return true;
        }

        /// <summary>
        /// Returns true even when the missing PBRanges data made SetValue_AddKey change nothing.
        /// </summary>
        private static bool SetRuleType_AddKey(TemplateBase template, ParamBase parambase, ParamBaseSetter setter) {
            if (setter.Property != "CollectionDatas") { return false; }
            SetValue_AddKey(template, parambase, setter.Value);

            return true;
        }

        /// <summary>
        /// Removal works on the current collection, unlike RemoveKey which restarts from PBRanges.
        /// </summary>
        private static bool SetRuleType_ContinueRemoveKey(ParamBase parambase, ParamBaseSetter setter) {
            if (setter.Property != "CollectionDatas") { return false; }
            Collection_ContinueRemoveKey(parambase, setter.Value);
            return true;
        }

        /// <summary>
        /// Treats Value as a zero-based index into the current collection's keys and writes the key
        /// found there into the named property. Keys ["10","20","30"] with Value "1" write "20".
        /// Non-numeric, negative or too-large indexes return false. An empty or missing collection
        /// returns true without writing anything.
        /// </summary>
        private static bool SetRuleType_SetDefault(TemplateBase template, ParamBase parambase, ParamBaseSetter setter, RowItemParam rowItem = null) {
            if (parambase.CollectionRange != null && parambase.CollectionRange.Values.Any()) {
                int value = 0;
                if (!int.TryParse(setter.Value, out value)) {
                    return false;
                }
                if (value < 0) {
                    return false;
                }

                var keys = parambase.CollectionRange.Values.Keys.ToList();
                if (keys.Count() <= value) {
                    return false;
                }

                Type type = (parambase).GetType();
                PropertyInfo property = type.GetProperty(setter.Property);
                if (property == null || !property.CanWrite || property.PropertyType.IsArray) {
                    return false;
                }
                var smallKey = keys.ElementAt(value);
                // Goes through the reflective writer, so a "Value" property gets the UiValue
                // conversion or, with a row, the link notification.
                SetValue(template, property, parambase, smallKey, rowItem);
            }
            return true;
        }


        /// <summary>
        /// Removes from the current collection every key that appears as a key display value in the
        /// named table. Current {A,B,C} with source rows keyed A and C leaves {B}. A missing
        /// current collection is replaced by an empty one.
        /// </summary>
        private static bool SetRuleType_DeleteSourceFromTable(TemplateBase template, ParamBase parambase, ParamBaseSetter setter) {
            if (setter.Property != "CollectionDatas") { return false; }
            List<string> deleteSourceKeys = null;
            List<string> deleteCollectionKeys = null;
            GetValue_SourceFormDeleteTable(template, parambase, setter.Value, SetRangesType.CollectionDatas, out deleteSourceKeys, out deleteCollectionKeys);
            if (deleteCollectionKeys == null) {
                return true;
            }
            Dictionary<string, string> collection = new Dictionary<string, string>();
            if (parambase.CollectionRange != null) {
                foreach (var c in parambase.CollectionRange.Values) {
                    if (!deleteCollectionKeys.Contains(c.Key)) {
                        collection.Add(c.Key, c.Value);
                    }
                }
            }
            parambase.SetRange(collection, true);
            return true;
        }



        #region private static common method 

        /// <summary>
        /// 不會檢查key value是否有效
        /// </summary>
        private static string GetDisPlayValue(ParamBase pb)
        {
            // Returns an empty string for a null parameter. A parameter whose DialRuleType has a
            // dial definition yields its UiValue; any other parameter yields its Value.
            if (pb == null)
            {
                return string.Empty;
            }

            var dial = Data.DialService.DialBaseHelper.GetDialBase(pb.DialRuleType);
            if (dial == null)
            {
                return pb.Value;
            }
            else
            {
                return pb.UiValue;
            }
        }

        /// <summary>
        /// Turns each PBRanges entry of the form "RAM:3,UI:High" into a pair {"3":"High"}. It is
        /// all or nothing: if any entry fails to match, an empty dictionary is returned. The UI
        /// part matches only word characters and spaces, so anything after them is cut off. A
        /// repeated RAM key makes Add throw out of this method.
        /// </summary>
        private static Dictionary<string, string> GetRangeItems(ParamBase parambase) {
            Dictionary<string, string> collections = new Dictionary<string, string>();
            if (parambase.PBRanges == null) {
                return collections;
            }
            //使用整個DialogRange的值，轉為RAM UI值，做來源
            var all = parambase.PBRanges.Select(x => x.Value).ToList();
            string pattern = @"RAM:(?'key'[^,]+),UI:[\w\s]*";
            Regex regex = new Regex(pattern);
            foreach (var item in all) {
                if (regex.IsMatch(item)) {
                    // The pattern is not anchored, and only the first match in each entry is used.
                    var matches = regex.Matches(item);
                    if (matches.Count >= 0) {
                        var RAM = matches[0].Groups["key"].Value;//RAM值
                        if (RAM != null) {
                            string total = matches[0].Value;
                            // The UI part cannot contain ':', so the last colon of the match is
                            // the one after "UI". In "RAM:3,UI:High" that leaves "High".
                            int ini = total.LastIndexOf(":") + ":".Length;
                            string UI = total.Substring(ini, total.Length - ini);//UI值
                            collections.Add(RAM, UI);
                        }
                    }
                }
            }
            // Fewer pairs than entries means some entry did not parse, and the partial result is
            // discarded.
            if (collections.Count < all.Count) {
                collections.Clear();
            }
            return collections;
        }

        private static string GetDynamicString(string str) {
            if (!str.FirstOrDefault().Equals('@')) {
                return str;
            }
            var key = str.Substring(1, str.Length - 1);
            var nativeString = LanguagePackage.FindKey(key);
            return nativeString;
        }
        #endregion

    }
}
