using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;


namespace WELRITO.TableAddHandle
{
    /// <summary>
    /// Builds new rows for a parameter table. The static entry points call the helper methods
    /// through a lazily created single instance.
    /// </summary>
    internal class TableRowAddHelper
    {
        private static TableRowAddHelper _instance = null;
        private static readonly object _thisLock = new object();

        private TableRowAddHelper()
        {

        }

        public static TableRowAddHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_thisLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new TableRowAddHelper();
                        }
                    }
                }

                return _instance;
            }
        }


        /// <summary>
        /// Returns an empty list when defaultRow is null, defaultRow has no parameters, or addCount
        /// is zero or negative. Otherwise it returns exactly addCount copies of defaultRow.
        /// </summary>
        public static List<RowItemParam> CreatRowItems(TemplateBase template, RowItemParam defaultRow, Dictionary<int, List<string>> usedValues, int addCount, CreatNewIncreseParamValuesHandler newIncreseValuesHandler, MoveNextUniqueParamsValuesHandler moveNextUniqueValuesHandler, CustomAddItem linkConfig = null)
        {
            List<RowItemParam> currentRowParamItems = new List<RowItemParam>();
            if (null == defaultRow || !defaultRow.GetParamList().Any() || addCount <= 0)
            {
                return currentRowParamItems;
            }

            // Increase values are computed first. The unique step then adjusts defaultRow's ranges
            // and values in place before the copies below are made.
            Dictionary<int, List<string>> increaseDatas = Instance.CreatIncreaseParamsValues(template, defaultRow, usedValues, addCount, newIncreseValuesHandler, linkConfig);
            Dictionary<int, List<string>> uniqueDatas = Instance.CreatUniqueParamsValues(template, defaultRow,usedValues, addCount, moveNextUniqueValuesHandler, linkConfig);

            for (int i = 0; i < addCount; i++)
            {
                RowItemParam newItem = new RowItemParam(defaultRow);
                currentRowParamItems.Add(newItem);
                foreach (ParamBase param in newItem.GetParamList())
                {
                    string uniqueValue, increaseValue;
                    // Unique values take precedence over increase values. When a list is shorter
                    // than the row index, the parameter keeps the default row's value. A value
                    // that fails CheckRamValue is skipped, which also leaves the default.
                    if (uniqueDatas.ContainsKey(param.Id) && uniqueDatas[param.Id].Count > i)
                    {
                        uniqueValue = uniqueDatas[param.Id][i];
                        if (param.CheckRamValue(uniqueValue))
                        {
                            param.SetRamValue(uniqueValue, false);
                        }
                        continue;
                    }
                    if (increaseDatas.ContainsKey(param.Id) && increaseDatas[param.Id].Count > i)
                    {
                        increaseValue = increaseDatas[param.Id][i];
                        // Parameters in specialNeedIncreaseId take the increase value even when
                        // CheckRamValue rejects it.
                        if (specialNeedIncreaseId.Contains(param.Id) || param.CheckRamValue(increaseValue))
                        {
                            param.SetRamValue(increaseValue, false);
                        }
                        continue;
                    }
                }
            }
            return currentRowParamItems;
        }

        private static HashSet<int> specialNeedIncreaseId = new HashSet<int>() { 1 };

        /// <summary>
        /// Collects the ids whose values in existing rows matter when adding: duplicated, identity,
        /// unique-group and increase parameters. Without linkConfig only duplicated and identity
        /// parameters count.
        /// </summary>
        public static HashSet<int> GetUsedParamIds(RowItemParam defaultRow, CustomAddItem linkConfig = null)
        {
            HashSet<int> paramIds = new HashSet<int>();

            foreach (ParamBase param in defaultRow.GetParamList())
            {
                if (param.IsDuplication || param.IsIdentity)
                {
                    paramIds.Add(param.Id);
                    continue;
                }
                if (null == linkConfig)
                {
                    continue;
                }
                if (linkConfig.UniqueGroups.Exists(p => p.UniqueGroup.Exists(i => i.Id == param.Id)))
                {
                    paramIds.Add(param.Id);
                    continue;
                }
                if (linkConfig.IncreaseParams.Exists(p => p.Id == param.Id))
                {
                    paramIds.Add(param.Id);
                    continue;
                }
            }
            return paramIds;
        }

        internal Dictionary<int, List<string>> CreatUniqueParamsValues(TemplateBase template, RowItemParam defaultRow, Dictionary<int, List<string>> usedValues, int addCount, MoveNextUniqueParamsValuesHandler moveNextUniqueValuesHandler, CustomAddItem addItemConfig = null)
        {
            Dictionary<int, List<string>> returnValues = new Dictionary<int, List<string>>();

            if (null == moveNextUniqueValuesHandler)
            {
                return returnValues;
            }

            List<List<int>> items = Instance.GetUniqueParamsConstruct(defaultRow, addItemConfig);
            if (null == items || !items.Any())
            {
                return returnValues;
            }

            IEnumerable<int> ids = items.SelectMany(p => p);

            // Must run before CreateSearchItems, because search items start from param.Value and
            // the range walk expects ascending ranges. Both steps change defaultRow in place, so
            // the rows copied from it afterwards carry the adjusted ranges and values.
            Instance.SortParamsRamIncreaseRanges(defaultRow, new SortedSet<int>(ids));
            Instance.SetParamsRamValueInRanges(defaultRow, new SortedSet<int>(ids));

            foreach (var item in items)
            {
                List<SearchItem> searchItems = Instance.CreateSearchItems(defaultRow, usedValues, item);
                if (null == searchItems || !searchItems.Any())
                {
                    continue;
                }
                
                // Each success adds one value per group member. A false from the handler stops
                // this group early, so its lists can be shorter than addCount.
                for (int i = 0; i < addCount; i++)
                {
                    if(!moveNextUniqueValuesHandler(template, searchItems))
                    {
                        break;
                    }
                    foreach(SearchItem cell in searchItems)
                    {
                        if(!returnValues.ContainsKey(cell.Param.Id))
                        {
                            returnValues.Add(cell.Param.Id,new List<string>());
                        }
                        returnValues[cell.Param.Id].Add(cell.CurrentValue);
                    }

                }
            }
            return returnValues;
        }

        /// <summary>
        /// 获取顺序参数的构造顺序
        /// </summary>
        /// <param name="defaultRow"></param>
        /// <param name="addItemConfig"></param>
        /// <param name="filterHideParam">是否过滤掉隐藏的参数。当计算添加的列数时，该参数应为 true</param>
        /// <returns></returns>
        internal List<List<int>> GetUniqueParamsConstruct(RowItemParam defaultRow, CustomAddItem addItemConfig = null, bool filterHideParam = false)
        {
            List<List<int>> returnValue = new List<List<int>>();
            List<ParamBase> currentParams = defaultRow.GetParamList();
            if (null != addItemConfig && null != addItemConfig.UniqueGroups)
            {
                foreach (UniqueGroupItem item in addItemConfig.UniqueGroups)
                {
                    if (!item.UniqueGroup.Any())
                    {
                        continue;
                    }
                    // A group is skipped entirely if any of its members is missing from the row.
                    if (item.UniqueGroup.Exists(up => !currentParams.Exists(p => p.Id.Equals(up.Id))))
                    {
                        continue;
                    }

                    // Sorting changes the configured group's order in place. After sorting, the
                    // first id is the one that changes fastest in MoveNextValue.
                    item.UniqueGroup.Sort((m, n) => m.Priority.CompareTo(n.Priority));
                    List<int> ids = new List<int>();
                    item.UniqueGroup.ForEach(p => ids.Add(p.Id));
                    returnValue.Add(ids);
                }
            }

            // Duplicated parameters not already in a group become single-member groups.
            // filterHideParam drops only the invisible ones among these.
            foreach (ParamBase param in currentParams)
            {
                if (!param.IsDuplication)
                {
                    continue;
                }
                if (filterHideParam && !param.Visiable)
                {
                    continue;
                }
                if (returnValue.Exists(p=>p.Contains(param.Id)))
                {
                    continue;
                }
                List<int> tmp = new List<int>();
                tmp.Add(param.Id);
                returnValue.Add(tmp);
            }
            return returnValue;
        }

        /// <summary>
        /// Sorts each parameter's ranges by RAM minimum, with a missing min read as 0, and rebuilds
        /// IncreaseRangeDatas in that order. GetNextNumberValue and GetNumberParamMinValue take
        /// ranges in list order and treat the first as the lowest.
        /// </summary>
        internal void SortParamsRamIncreaseRanges(RowItemParam row, SortedSet<int> ids)
        {
            foreach (int id in ids)
            {
                ParamBase param = row.GetParamByParamId(id);
                if (null != param && null != param.IncreaseRangeDatas && param.IncreaseRangeDatas.Count > 0)
                {
                    List<IncreaseRangeData> items = param.IncreaseRangeDatas.Ranges;
                    items.Sort((m, n) =>
                    {
                        double mVal = CommomHelper.GetDoubleValue(m.RamData.Min.Value, 0);
                        double nVal = CommomHelper.GetDoubleValue(n.RamData.Min.Value, 0);
                        return mVal.CompareTo(nVal);
                    });

                    IncreaseRangeDatas newIncreaseDatas = new IncreaseRangeDatas();
                    items.ForEach(p =>
                    {
                        newIncreaseDatas.Add(p.UiData, p.RamData);
                    });

                    param.IncreaseRangeDatas = newIncreaseDatas;
                }
            }
        }

        /// <summary>
        /// 为指定的参数赋值。
        /// 如果当前行不存在指定的参数，则跳过。
        /// </summary>
        /// <param name="row">参数对应的行</param>
        /// <param name="ids">参数集合</param>
        internal void SetParamsRamValueInRanges(RowItemParam row, SortedSet<int> ids)
        {
            foreach (int id in ids)
            {
                ParamBase param = row.GetParamByParamId(id);
                // Only values that fail CheckRamValue are replaced. The first collection entry is
                // preferred over the lowest range minimum, and UiStringRangesEditType (editable choice) parameters are
                // left unchanged.
                if (null != param && !param.CheckRamValue(param.Value))
                {
                    bool hasCollectionRange = null != param.CollectionRange && param.CollectionRange.Values.Any();
                    bool hasIncreaseRange = null != param.IncreaseRangeDatas && param.IncreaseRangeDatas.Ranges.Any();

                    if (hasCollectionRange || hasIncreaseRange)
                    {
                        if (param.UiType != ParamUiType.UiStringRangesEditType)
                        {
                            if (hasCollectionRange)
                            {
                                param.Value = param.CollectionRange.Values.FirstOrDefault().Value;
                            }
                            else if (hasIncreaseRange)
                            {
                                param.Value = param.IncreaseRangeDatas.GetRamRanges().FirstOrDefault().Min.Value.ToString();
                            }
                        }              
                    }
                }
            }
        }

        internal List<SearchItem> CreateSearchItems(RowItemParam defaultRow, Dictionary<int, List<string>> usedValues, List<int> ids)
        {
            List<SearchItem> items = new List<SearchItem>();

            if (null == ids || !ids.Any())
            {
                return items;
            }            

            foreach (var id in ids)
            {
                ParamBase param = defaultRow.GetParamByParamId(id);

                SearchItem item = new SearchItem();
                item.Param = param;               
                item.CurrentValue = item.StartValue = param.Value;
                item.UsedValues = new Dictionary<string, SortedSet<string>>();
                items.Add(item);
            }

            // Only the first item is prefilled from existing rows. The others start with empty
            // sets and are filled as MoveNextValue advances them.
            SearchItem firstItem = items.FirstOrDefault();
            int? fisrtNextParamId = null;
            if (items.Count > 1)
            {
                fisrtNextParamId = items[1].Param.Id;
            }
            FullUniqueParamValues(usedValues, firstItem, fisrtNextParamId);

            return items;
        }

        internal void FullUniqueParamValues(Dictionary<int, List<string>> values, SearchItem searchItem, int? nextParamId = null)
        {
            if (null == searchItem.UsedValues)
            {
                searchItem.UsedValues = new Dictionary<string, SortedSet<string>>();
            }

            string idKey;

            int focusParamId = searchItem.Param.Id;
            if (!values.ContainsKey(focusParamId))
            {
                return;
            }

            // With no next parameter, all existing values share the flag key, so each value of
            // this parameter may be used only once.
            if (1 == values.Count || null == nextParamId)
            {
                idKey = SearchItem.NoHaveNextParamFalg;
                if (!searchItem.UsedValues.ContainsKey(idKey))
                {
                    searchItem.UsedValues.Add(idKey, new SortedSet<string>());
                }

                values[focusParamId].ForEach(p =>
                {
                    searchItem.UsedValues[idKey].Add(p);
                });
                return;
            }

            int nextValuesParamId = nextParamId.Value;
            if (!values.ContainsKey(nextValuesParamId))
            {
                return;
            }

            // Pairs existing rows by index and stops at the shorter list. Example: focus values
            // [1,2,1] with next values [A,A,B] give {A:{1,2}, B:{1}}.
            for (int j = 0; true; j++)
            {
                if (values[focusParamId].Count <= j || values[nextValuesParamId].Count <= j)
                {
                    break;
                }

                string nextValue = values[nextValuesParamId][j];
                if (!searchItem.UsedValues.ContainsKey(nextValue))
                {
                    searchItem.UsedValues.Add(nextValue, new SortedSet<string>());
                }
                searchItem.UsedValues[nextValue].Add(values[focusParamId][j]);
            }
        }

        /// <summary>
        /// Advances a unique group like an odometer, with the first item changing fastest. A value
        /// counts as used only together with the next item's current value, so it may appear again
        /// once the next item changes. Returns false when the last item has no unused value left,
        /// meaning every combination is taken.
        /// </summary>
        internal bool MoveNextValue(TemplateBase template, SearchItem currentSearchItem, List<SearchItem> allSearchItems, GetNextUniqueParamValueHandler nextUniqueValueHandler)
        {
            if (null == currentSearchItem || null == nextUniqueValueHandler)
            {
                return false;
            }

            SortedSet<string> usedValues = GetOrCreateSearchItemCurrentUsedValues(currentSearchItem, allSearchItems);

            string nextValue = nextUniqueValueHandler(template, currentSearchItem.Param, currentSearchItem.CurrentValue, usedValues, 1);

            // The current item has run out of values for this next value. So the next item's value
            // is marked used and the next item is advanced, then the current item restarts from
            // the parameter's minimum. Example with A and B both in 1..2: A has used {1,2} under
            // B=1, so B moves to 2 and A restarts at 1, giving A=1, B=2.
            if (null == nextValue)
            {
                if (currentSearchItem.Equals( allSearchItems.LastOrDefault()))
                {
                    return false;
                }

                int focusIndex = allSearchItems.IndexOf(currentSearchItem);
                SearchItem nextItem = allSearchItems[focusIndex + 1];

                string nextUsedValuesKey = GetSearchItemCurrentUsedValuesKey(nextItem, allSearchItems);

                if (!nextItem.UsedValues.ContainsKey(nextUsedValuesKey))
                {
                    nextItem.UsedValues.Add(nextUsedValuesKey, new SortedSet<string>());
                }
                // Marking the next item's current value before advancing it keeps the recursive
                // call from choosing that value again.
                nextItem.UsedValues[nextUsedValuesKey].Add(nextItem.CurrentValue);

                if (!MoveNextValue(template, nextItem, allSearchItems, nextUniqueValueHandler))
                {
                    return false;
                }

                currentSearchItem.CurrentValue = currentSearchItem.StartValue= GetNumberParamMinValue(currentSearchItem.Param);

                usedValues = GetOrCreateSearchItemCurrentUsedValues(currentSearchItem, allSearchItems);

                nextValue = nextUniqueValueHandler(template, currentSearchItem.Param, currentSearchItem.CurrentValue, usedValues, 1);

                if (null == nextValue)
                {
                    return false;
                }
            }

            currentSearchItem.CurrentValue = nextValue;
            // This set is the one stored in UsedValues, so adding to it makes the next call skip
            // this value under the same key.
            usedValues.Add(currentSearchItem.CurrentValue);
            return true;
        }

        /// <summary>
        /// The last item uses the flag key. Any other item is keyed by the next item's current
        /// value, falling back to its start value. Returns null when the item is not in the list.
        /// </summary>
        internal string GetSearchItemCurrentUsedValuesKey(SearchItem currentSearchItem, List<SearchItem> allSearchItems)
        {
            if (null == currentSearchItem || null == allSearchItems)
            {
                return null;
            }
            if(!allSearchItems.Any() || !allSearchItems.Contains(currentSearchItem))
            {
                return null;
            }

            string usedValuesKey = string.Empty;
            if (currentSearchItem.Equals(allSearchItems.LastOrDefault()))
            {
                usedValuesKey = SearchItem.NoHaveNextParamFalg;
            }
            else
            {
                int itemIndex = allSearchItems.IndexOf(currentSearchItem);
                SearchItem nextItem = allSearchItems[itemIndex + 1];
                if (null == nextItem.CurrentValue)
                {
                    nextItem.CurrentValue = nextItem.StartValue;
                }
                usedValuesKey = nextItem.CurrentValue;
            }
            return usedValuesKey;
        }

        /// <summary>
        /// 当参数是非唯一参数时，获取 还是创建 一个与其相匹配的已使用值集合对象。
        /// </summary>
        /// <param name="currentSearchItem"></param>
        /// <param name="allSearchItems"></param>
        /// <returns></returns>
        internal SortedSet<string> GetOrCreateSearchItemCurrentUsedValues(SearchItem currentSearchItem, List<SearchItem> allSearchItems)
        {
            SortedSet<string> usedValues = new SortedSet<string>();
            string usedValuesKey = GetSearchItemCurrentUsedValuesKey(currentSearchItem, allSearchItems);
            if (null != usedValuesKey && currentSearchItem.UsedValues.ContainsKey(usedValuesKey))
            {
                usedValues = currentSearchItem.UsedValues[usedValuesKey];
            }
            else
            {
                currentSearchItem.UsedValues.Add(usedValuesKey, usedValues);
            }
            return usedValues;
        }

        /// <summary>
        /// Returns startValue if it is unused. Otherwise it returns the first unused value found in
        /// collection entries, then in increase ranges in list order, then in the type's numeric
        /// range in steps of 1. endValue is an exclusive upper bound. Returns null when nothing is
        /// free.
        /// </summary>
        internal string GetNextNumberValue(ParamBase param, string startValue, string endValue, SortedSet<string> usedValues)
        {            
            if (null != usedValues && !usedValues.Contains(startValue))
            {
                return startValue;
            }

            List<IncreaseRangeBase> ranges = null;
            if (null == param.IncreaseRangeDatas)
            {
                ranges = new List<IncreaseRangeBase>();
            }
            else
            {
                ranges = param.IncreaseRangeDatas.GetRamRanges();
            }

            bool hasIncreaseRange = ranges.Any();

            bool defaultValueIsInCollection = false;

            // If startValue is a collection entry, the first unused entry wins. When all entries
            // are used and there are no ranges, the first entry is returned even though it is
            // used.
            if (null != param.CollectionRange && param.CollectionRange.ContainsRamValue(startValue))
            {
                if (param.CollectionRange.Values.Keys.ToList().Exists(p => !usedValues.Contains(p.ToString())))
                {
                    return param.CollectionRange.Values.Keys.FirstOrDefault(p => !usedValues.Contains(p.ToString())).ToString();
                }
                if (!hasIncreaseRange)
                {
                    return param.CollectionRange.Values.Keys.FirstOrDefault().ToString();
                }
                
                startValue = ranges.FirstOrDefault().Min.Value.ToString();
               
            }

            double minValue = double.MinValue;
            double maxValue = double.MaxValue;
            

            double currentValue = CommomHelper.GetDoubleValue(startValue, 0);

            IncreaseRangeBase currentRange = null;

            // Places currentValue in a range. A value below a range's min jumps to that min, and a
            // value above every range is clamped to the last max. A missing Min reads as 0 and a
            // missing Max as double.MaxValue.
            foreach (var range in ranges)
            {
                minValue = CommomHelper.GetDoubleValue(range.Min.Value, 0);
                maxValue = CommomHelper.GetDoubleValue(range.Max.Value, double.MaxValue);

                if (currentValue < minValue)
                {
                    currentValue = minValue;
                    currentRange = range;
                    break;
                }

                if (currentValue <= maxValue)
                {
                    currentRange = range;
                    break;
                }

                if (range.Equals(ranges.LastOrDefault()))
                {
                    currentValue = maxValue;
                    currentRange = range;
                }
            }

            bool needNextRange = false;

            double endingValue = CommomHelper.GetDoubleValue(endValue, double.MaxValue);
            // Steps through ranges starting from the current one. Going past max or reaching
            // endValue moves to the next range's min. Example: with ranges 0..10 step 5 and 20..30
            // step 2 and used {0,5,10}, 15 passes 10, so 20 is returned if it is unused.
            foreach (var range in ranges)
            {
                minValue = CommomHelper.GetDoubleValue(range.Min.Value, 0);
                maxValue = CommomHelper.GetDoubleValue(range.Max.Value, double.MaxValue);

                if (endingValue <= minValue)
                {
                    needNextRange = true;
                    break;
                }

                if (range.Equals(currentRange) || needNextRange)
                {
                    if (needNextRange)
                    {
                        currentValue = CommomHelper.GetDoubleValue(range.Min.Value, 0);
                        needNextRange = false;
                    }

                    double step = CommomHelper.GetDoubleValue(range.Increase.Value, 0);

                    // Values are compared as double.ToString() text, so used values must be stored
                    // in that same format to be recognised.
                    while (usedValues.Contains(currentValue.ToString()))
                    {
                        currentValue += step;
                        if (currentValue > maxValue || endingValue <= currentValue)
                        {
                            needNextRange = true;
                            break;
                        }
                    }

                    if (!needNextRange)
                    {
                        return currentValue.ToString();
                    }
                }
            }

            // When increase ranges exist, the type's numeric range is not tried.
            if (defaultValueIsInCollection || hasIncreaseRange)
            {
                return null;
            }

            if (!ParamValueHelper.Instance.GetNumberParamTypeValueRange(param, ref minValue, ref maxValue))
            {
                return null;
            }

            needNextRange = false;
            while (usedValues.Contains(currentValue.ToString()))
            {
                currentValue++;

                if (currentValue > maxValue || endingValue <= currentValue)
                {
                    needNextRange = true;
                    break;
                }
            }

            if (!needNextRange)
            {
                return currentValue.ToString();
            }

            return null;
        }

        /// <summary>
        /// Start value for a restart: the first increase range min, else the first collection
        /// entry, else the type's minimum. Returns null when none of these applies.
        /// </summary>
        internal string GetNumberParamMinValue(ParamBase param)
        {
            bool hasCollectionRange = null != param.CollectionRange && param.CollectionRange.Values.Any();

            if (null != param.IncreaseRangeDatas && param.IncreaseRangeDatas.GetRamRanges().Any())
            {
                return param.IncreaseRangeDatas.GetRamRanges().FirstOrDefault().Min.Value.ToString();
            }
            if (hasCollectionRange)
            {
                var item = param.CollectionRange.Values.FirstOrDefault();
                return item.Value;
            }
            double minValue=double.MinValue;
            double maxValue=double.MaxValue;
            if (ParamValueHelper.Instance.GetNumberParamTypeValueRange(param, ref minValue, ref maxValue))
            {
                return minValue.ToString();
            }

            return null;
        }

        internal Dictionary<int, List<string>> CreatIncreaseParamsValues(TemplateBase template, RowItemParam defaultRow, Dictionary<int, List<string>> usedValues, int addCount, CreatNewIncreseParamValuesHandler newIncreseValuesHandler, CustomAddItem linkConfig = null)
        {
            Dictionary<int, List<string>> returnValues = new Dictionary<int, List<string>>();

            if (null == newIncreseValuesHandler)
            {
                return returnValues;
            }

            HashSet<IncreaseItem> items = Instance.GetIncreaseItems(defaultRow, usedValues, linkConfig);
            if (null == items || !items.Any())
            {
                return returnValues;
            }

            foreach (var item in items)
            {
                List<string> increaseValues = newIncreseValuesHandler(template, item.Param, item.UsedValues, addCount, 1);

                // For a visible parameter that has no used set, the default value is put first,
                // which shifts the generated values one row later. A used default is not put
                // first, and an unused one is already the first generated value.
                if (item.Param.Visiable)
                {
                    if (null == item.UsedValues)
                    {
                        increaseValues.Insert(0, item.Param.Value);
                    }                   
                }

                // Forces exactly addCount values: short lists repeat their last value and long
                // ones lose their tail. Example: addCount 3 with ["7"] gives ["7","7","7"].
                while (increaseValues.Count < addCount)
                {
                    increaseValues.Add(increaseValues.LastOrDefault());
                }

                while (increaseValues.Count > addCount)
                {
                    increaseValues.RemoveAt(increaseValues.Count - 1);
                }

                returnValues.Add(item.Param.Id, increaseValues);

            }
            return returnValues;
        }

        internal HashSet<IncreaseItem> GetIncreaseItems(RowItemParam defaultRow, Dictionary<int, List<string>> usedValues, CustomAddItem addItemConfig = null)
        {
            HashSet<IncreaseItem> returnValue = new HashSet<IncreaseItem>();
            foreach(ParamBase param in defaultRow.GetParamList())
            {
                if(param.IsDuplication)
                {
                    continue;
                }

                // Duplicated parameters and unique-group members are left out, so no parameter
                // gets both unique and increase values.
                if(null != addItemConfig && addItemConfig.UniqueGroups.Exists(p=>p.UniqueGroup.Exists(i=>i.Id==param.Id)))
                {
                    continue;
                }

                IncreaseItem item = null;
                // Identity parameters always step by 1. Configured parameters use their configured
                // Step.
                if (param.IsIdentity)
                {
                    item = new IncreaseItem();
                    returnValue.Add(item);
                    item.Param = param;                    
                    item.Step = 1;
                }
                else if (null != addItemConfig && addItemConfig.IncreaseParams.Exists(p => p.Id == param.Id))
                {
                    item = new IncreaseItem();
                    returnValue.Add(item);
                    item.Param = param;

                    IncreaseParamItem configItem = addItemConfig.IncreaseParams.FirstOrDefault(p => p.Id == param.Id);
                    if (null != configItem)
                    {
                        item.Step = configItem.Step;
                    }
                    else
                    {
                        item.Step = 1;
                    }
                }
                if (null != item)
                {
                    int id=item.Param.Id;
                    if (usedValues.ContainsKey(id))
                    {
                        // The new set keeps additions made by the handler out of the caller's
                        // dictionary.
                        item.UsedValues = new SortedSet<string>(usedValues[id]);
                    }
                    else
                    {
                        if(null==item.UsedValues)
                        {
                            item.UsedValues=new SortedSet<string>();
                        }
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Pads with the last generated value up to addCount. An empty result stays empty.
        /// </summary>
        internal List<string> CreateStringParamIncreaseValues(IncreaseItem increaseItem, int addCount)
        {
            List<string> returnValues = ParamValueHelper.Instance.CreateStringParamValues(increaseItem.Param, increaseItem.Param.Value, increaseItem.UsedValues, addCount, increaseItem.Step);
            List<string> tmp=new List<string>(returnValues);
            if (!tmp.Any())
            {
                return tmp;
            }

            while (tmp.Count < addCount)
            {
                tmp.Add(returnValues.LastOrDefault());
            }

            return tmp;
        }
    }

    internal class IncreaseItem
    {

        public ParamBase Param { get; set; }
        public double Step { get; set; }
        public SortedSet<string> UsedValues { get; set; }
    }

    /// <summary>
    /// Search state of one group member. UsedValues maps the next member's value, or the flag key
    /// for the last member, to the values of this member already taken with it.
    /// </summary>
    internal class SearchItem
    {
        public ParamBase Param { get; set; }
        public string StartValue { get; set; }
        public string CurrentValue { get; set; }

        public Dictionary<string, SortedSet<string>> UsedValues { get; set; }

        /// <summary>
        /// A new GUID each run, so this key cannot match a real parameter value. It differs between
        /// runs and only means something in memory.
        /// </summary>
        public static string NoHaveNextParamFalg = Guid.NewGuid().ToString();
    }

}
