/*
 * Maps a model-number string onto database groups and uses the matched groups to override
 * parameter settings and UI visibility. The string has its dashes stripped and must match the
 * length from ModelNumberXmlDataService. A group matches when every one of its slice rows finds
 * that part of the string in its value. ApplyParamChanges then overwrites the defaults, visibility
 * and range lists of the matched parameters. ApplyUiCategoryChanges and ApplyUiPageChanges set
 * Visible on categories or pages through UI links of the same type. If no group matches, these
 * methods return null; if an exception occurs, they log it and return an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DotNet.Log4Net.LogBuilder;
using DBService.DBData;
using DBService.Common.EnumsDefine;
using DBService.Entities;
using DBService.Services.ModelNumberServices;
using DBService.DBData.ModelNumber;

namespace DBService.Services
{
    /// <summary>
    ///     xml 數據轉為可用數據
    /// </summary>
    public partial class DBDataService : DBCoreData
    {
        #region function
        /// <summary>
        /// 用于在組態畫面edit/display版本切換
        ///     以及品牌切換时選立即切換參數所選項中的值
        /// </summary>
        /// <param name="modelNumber">型號編碼</param>
        /// <param name="changeParamIds">要改變的id集合</param>
        /// <returns>改變後的參數集合</returns>
        public List<DBParam> ApplyParamChanges(string modelNumber, List<int> changeParamIds = null)
        {
            // Only replaced by changeParams on success; the catch path returns its own empty list
            // instead.
            var result = new List<DBParam>();
            try
            {
                var groupIds = GetAffectGroupIdsByModelNumber(modelNumber);
                // No matching group yields null, while an exception below yields an empty list, so
                // callers must handle both. A bad model number is logged inside
                // GetAffectGroupIdsByModelNumber and arrives here as an empty set, which also ends
                // in null.
                if (null == groupIds || !groupIds.Any()) return null;
                //查到所有Groupindex 下所有的group
                var modelNumberDefaultGroupLinkEntities = new List<ModelNumberDefaultGroupLinkEntity>();
                // Keeps default-value links from matched groups; a null changeParamIds means every
                // parameter is eligible, otherwise only the listed ids are kept.
                foreach (var item in _entities.ModelNumberDefaultGroupLinkEntities)
                {
                    if (groupIds.Contains(item.model_number_group_id) && (changeParamIds == null || changeParamIds.Contains(item.param_id)))
                        modelNumberDefaultGroupLinkEntities.Add(item);
                }
                // Visible links are matched on default_group_id rather than model_number_group_id,
                // but against the same matched group id set.
                var modelNumberVisibleGroupLinkEntities = new List<ModelNumberVisibleGroupLinkEntity>();
                foreach (var item in _entities.ModelNumberVisibleGroupLinkEntities)
                {
                    if (groupIds.Contains(item.default_group_id) && (changeParamIds == null || changeParamIds.Contains(item.param_id)))
                        modelNumberVisibleGroupLinkEntities.Add(item);
                }
                // Range links use the same default_group_id filter as the visible links, so one
                // matched id set drives all three tables.
                var modelNumberRangeGroupLinkEntities = new List<ModelNumberRangeGroupLinkEntity>();
                foreach (var item in _entities.ModelNumberRangeGroupLinkEntities)
                {
                    if (groupIds.Contains(item.default_group_id) && (changeParamIds == null || changeParamIds.Contains(item.param_id)))
                        modelNumberRangeGroupLinkEntities.Add(item);
                }


                // The combined id list can repeat a param id once per table or group; GetParams
                // keeps one DBParam per id.
                var changeIds = modelNumberDefaultGroupLinkEntities.Select(x => x.param_id).ToList();
                changeIds.AddRange(modelNumberVisibleGroupLinkEntities.Select(x => x.param_id));
                changeIds.AddRange(modelNumberRangeGroupLinkEntities.Select(x => x.param_id));
                // The objects changed below are the new DBParam instances built by GetParams, and
                // this list is what the method returns.
                var changeParams = GetParams(changeIds);

                foreach (var tempParam in changeParams)
                {
                    // If several matched groups set a default for the same param, the first link
                    // in table order wins.
                    var defaultParam =
                        modelNumberDefaultGroupLinkEntities.FirstOrDefault(x => x.param_id == tempParam.ParamId);
                    if (null != defaultParam)
                    {
                        tempParam.DefaultValueCn = defaultParam.default_cn;
                        tempParam.DefaultValueEn = defaultParam.default_en;
                    }

                    // Visibility is only overwritten when a link exists; otherwise the value
                    // carried by the DBParam stays.
                    var visibleParam =
                        modelNumberVisibleGroupLinkEntities.FirstOrDefault(x => x.param_id == tempParam.ParamId);
                    if (null != visibleParam)
                    {
                        tempParam.Visible = visibleParam.is_visible;
                    }

                    // Range rows are grouped by group and only the first group is used. For
                    // example, if param 5 has range rows under groups 3 and 7 and a group 3 row
                    // comes first, only group 3's rows are applied.
                    var rangeParam = modelNumberRangeGroupLinkEntities.Where(x => x.param_id == tempParam.ParamId).GroupBy(x => x.default_group_id).FirstOrDefault();
                    if (null != rangeParam)
                    {
                        // Both language lists are cleared before refilling, so the new group's
                        // ranges replace the old ones completely. A param with no range rows keeps
                        // its existing lists.
                        tempParam.RangeCns.Clear();
                        tempParam.RangeIxsanix.Clear();
                        // Sorting by link id keeps the stored row order in the resulting range
                        // lists.
                        foreach (var item in rangeParam.OrderBy(x => x.model_number_range_group_link_id))
                        {
                            var rangeValue = DbDataConvert.ConvertToDbDefaultRangeValue(item);
                            // Rows that convert to null are dropped without affecting the other
                            // rows.
                            if (null == rangeValue) continue;
                            // English values go to RangeIxsanix and Chinese values to RangeCns;
                            // any other language type is ignored.
                            if (ELanguageType.English == rangeValue.LanguageType)
                                tempParam.RangeIxsanix.Add(rangeValue);
                            if (ELanguageType.Chinese == rangeValue.LanguageType)
                                tempParam.RangeCns.Add(rangeValue);
                        }
                    }
                }

                result = changeParams;
            }
            catch (Exception exception)
            {
                Logger.Error(string.Format("Error:\n{0}", exception));
                // Any failure is logged and turned into an empty list, not null.
                return new List<DBParam>();
            }
            return result;
        }

        /// <summary>
        /// 獲得id集合下的參數
        /// 創建日期:2017/4/12
        /// </summary>
        /// <param name="paramIds">id集合</param>
        /// <returns>参数集合</returns>
        private List<DBParam> GetParams(IEnumerable<int> paramIds)
        {
            // The dictionary is keyed by ParamId, so repeated ids or repeated Params entries
            // produce one result each, and the first one is kept.
            var result = new Dictionary<int, DBParam>();
            // Null or empty input gives an empty list, never null.
            if (paramIds == null || !paramIds.Any()) return result.Values.ToList();

            // Each Params entry whose id appears in paramIds is wrapped in a new DBParam below.
            var tempParams = Params.Where(x => paramIds.Contains(x.ParamId));
            foreach (var tempParam in tempParams)
            {
                if (result.ContainsKey(tempParam.ParamId)) continue;
                result.Add(tempParam.ParamId, new DBParam(tempParam));
            }

            return result.Values.ToList();
        }


        /// <summary>
        /// 獲得id集合下的UI(page子類)
        /// 創建日期:2017/6/9
        /// </summary>
        /// <param name="nodeIds">id集合</param>
        /// <param name="productId"></param>
        /// <returns>page子類集合</returns>
        private List<DbUiPage> GetUiPageNodes(IEnumerable<int> nodeIds, int productId)
        {
            // Keyed by page Id, so the same page reached through several categories or models
            // appears once.
            var result = new Dictionary<int, DbUiPage>();
            // nodeIds only decides the empty case here; otherwise every page under the product's
            // appearance models is collected, whatever the ids.
            if (nodeIds == null || !nodeIds.Any()) return result.Values.ToList();

            // productId is compared with each appearance model's ProductId; the callers pass their
            // productType value.
            var tempAppearanceModels = UiAppearanceModels.Where(x => x.ProductId == productId);
            var tempUiPages = new List<DbUiPage>();
            foreach (var model in tempAppearanceModels)
            {
                // GetCategoryUiPages flattens each top-level category and its nested children into
                // one page sequence.
                var uiPages = model.Categories.SelectMany(x => GetCategoryUiPages(x));
                tempUiPages.AddRange(uiPages);
            }

            foreach (var tempUiPage in tempUiPages)
            {
                // The first page seen for an Id is kept and later duplicates are skipped.
                if (result.ContainsKey(tempUiPage.Id)) continue;
                result.Add(tempUiPage.Id, tempUiPage);
            }

            return result.Values.ToList();
        }

        /// <summary>
        /// 獲得目標UI(category類)下的所有UI(包括小類)
        /// </summary>
        /// <param name="category">目標UI</param>
        /// <returns>目標UI(包括小類)下所有UI集合</returns>
        public ICollection<DbUiPage> GetCategoryUiPages(DbUiCategory category)
        {
            // Recurses depth first and adds child categories' pages before the category's own
            // pages. For example, category A with child B (page b1) and its own page a1 gives [b1,
            // a1].
            var result = new List<DbUiPage>();
            var childPages = category.ChildCategories.SelectMany(x => GetCategoryUiPages(x));
            result.AddRange(childPages);
            result.AddRange(category.Pages);
            return result;
        }

        /// <summary>
        /// Starts from the children of target, so target's own Pages are not added.
        /// </summary>
        private List<DbUiPage> GetPages(DbUiCategory target)
        {
            var result = new List<DbUiPage>();

            foreach (var dbUiCategory in target.ChildCategories)
            {
                var childPages = dbUiCategory.ChildCategories.SelectMany(x => GetPages(x));
                result.AddRange(childPages);
                result.AddRange(dbUiCategory.Pages);
            }
            return result;
        }

        /// <summary>
        /// 獲得id集合下的UI(category)
        /// </summary>
        /// <param name="nodeIds">id集合</param>
        /// <param name="productId"></param>
        /// <returns>category集合</returns>
        private List<DbUiCategory> GetUiCategoryNodes(IEnumerable<int> nodeIds, int productId)
        {
            // Keyed by category Id, so duplicates across appearance models collapse to the first
            // one.
            var result = new Dictionary<int, DbUiCategory>();
            // As in GetUiPageNodes, nodeIds only gates the empty case and does not filter the
            // result.
            if (nodeIds == null || !nodeIds.Any()) return result.Values.ToList();
            var tempAppearanceModels = UiAppearanceModels.Where(x => x.ProductId == productId);
            var categorys = new List<DbUiCategory>();
            // Only top-level Categories of each model are gathered; nested child categories are
            // not included.
            tempAppearanceModels.ToList().ForEach(x => categorys.AddRange(x.Categories));

            foreach (var temp in categorys)
            {
                if (result.ContainsKey(temp.Id)) continue;
                result.Add(temp.Id, temp);
            }
            return result.Values.ToList();
        }

    /// <summary>
    /// 獲得影響的型號編碼相關組
    /// 創建日期:2017/4/12
    /// </summary>
    /// <param name="modelNumber">型號編碼</param>
    /// <returns>影響的組別集合</returns>
    private SortedSet<int> GetAffectGroupIdsByModelNumber(string modelNumber)
    {
        // A SortedSet keeps the matched group ids unique and in ascending order.
        var result = new SortedSet<int>();
        try
        {
            //1.先找到影響的組
            //1.1找符合型號編碼的組
            var tempModelNumber = modelNumber.Replace("-", "");

            //如果编码长度不符就直接返回空集合, 不解析
            if (ModelNumberXmlDataService.GetInstance().GetModelNumberLength() != tempModelNumber.Length)
                return result;

            // Rows sharing a model_number_group_id form one group; a group matches only if all of
            // its rows accept their slice of the model number.
            var groups = _entities.ModelNumberMainGroupEntities.GroupBy(x => x.model_number_group_id);
            foreach (var @group in groups)
            {
                var flag = true;
                // start_index is 1-based, hence the -1 below. For example, in "AB12C" a row with
                // start 3 and length 2 reads "12".
                foreach (var item in @group.OrderBy(x => x.start_index))
                {
                    string modelNumberValueTemp;
                    // A length of 1 takes a single character. A start or length past the end of
                    // the string throws, which is caught below and empties the whole result.
                    if (1 == item.length)
                        modelNumberValueTemp = tempModelNumber[(item.start_index - 1)].ToString();
                    else
                        modelNumberValueTemp = tempModelNumber.Substring((item.start_index - 1), item.length);
                    // An empty slice, such as a row with length 0, is skipped rather than failing
                    // the group.
                    if (string.IsNullOrEmpty(modelNumberValueTemp)) continue;
                    // One rejected slice fails the group and stops checking its remaining rows.
                    if (!item.value.Contains(modelNumberValueTemp))
                    {
                        flag = false;
                        break;
                    }
                }
                if (flag && !result.Contains(@group.Key))
                    result.Add(@group.Key);
            }
        }
        catch (Exception exception)
        {
            // Any exception, including a null model number, is logged and gives an empty set,
            // which ApplyParamChanges turns into null.
            Logger.Error(string.Format("Error:\n{0}", exception));
            return new SortedSet<int>();
        }
        return result;
    }

    /// <summary>
    /// 獲得影響的型號編碼相關集合（新モデル番号から、UIページの非/表示を変更するロジック部分）
    /// 創建日期:2017/4/12
    /// </summary>
    /// <param name="modelNumber">型號編碼</param>
    /// <param name="type">组的类型 1--UIcategory 2--UIpage</param>
    /// <returns>影響的組別集合(key groupid value 组的类型)</returns>
    private Dictionary<int, int> GetAffectGroupIdsByModelNumber(string modelNumber, int type)
    {
        // The key is the group id and the value is always the requested type.
        var result = new Dictionary<int, int>();

        try
        {
            //1.先找到影響的組
            //1.1找符合型號編碼的組
            var tempModelNumber = modelNumber.Replace("-", "");

            // Same length gate as the other overload: a mismatch returns an empty dictionary
            // without parsing.
            if (ModelNumberXmlDataService.GetInstance().GetModelNumberLength() != tempModelNumber.Length)
                return result;

            // Reads the UI main group table instead of the parameter main group table.
            var groups = _entities.ModelNumberUIMainGroups.GroupBy(x => x.model_number_group_id);
            foreach (var group in groups)
            {
                var flag = true;
                foreach (var item in group.OrderBy(x => x.start_index))
                {
                    string modelNumberValueTemp;
                    if (1 == item.length)
                        modelNumberValueTemp = tempModelNumber[(item.start_index - 1)].ToString();
                    else
                        modelNumberValueTemp = tempModelNumber.Substring((item.start_index - 1), item.length);
                    if (string.IsNullOrEmpty(modelNumberValueTemp)) continue;
                    // Besides the value check, every row in the group must have related_linkType
                    // equal to type, or the whole group is rejected.
                    if (!item.value.Contains(modelNumberValueTemp) || item.related_linkType != type)
                    {
                        flag = false;
                        break;
                    }
                }
                // Each matched group is stored with the requested type, which the Apply methods
                // later compare with each link's link_type.
                if (flag && !result.Keys.Contains(group.Key))
                    result.Add(group.Key, type);
            }
        }
        catch (Exception exception)
        {
            // Errors are logged and give an empty dictionary, which the Apply methods turn into
            // null.
            Logger.Error(string.Format("Error:\n{0}", exception));
            return new Dictionary<int, int>();
        }
        return result;
    }

    /// <summary>
    /// 型號編碼有效性判斷
    /// </summary>
    /// <param name="modelNumber">型號</param>
    /// <returns>true表編碼有效,false反之</returns>
    public bool IsModelNumberAtRule(string modelNumber)
    {
        // Only the length is checked; the characters themselves are not validated.
        bool result = true;
        string tempModelNumber = modelNumber.Replace("-", "");

        var modelNumberBlocks = ModelNumberXmlDataService.GetInstance().GetModelNumberBlocks();
        var modelnumberUnits = modelNumberBlocks.SelectMany(x => x.ModelNumberUnits).ToList();
        // The expected length is the sum of every unit across all blocks. For example, unit
        // lengths 3, 2 and 4 need 9 characters, so "ABC-12-D3EF" passes once its dashes are
        // removed.
        var lengths = modelnumberUnits.Select(x => x.Length).ToList();
        if (lengths.Sum() != tempModelNumber.Length)
            result = false;

        return result;
    }

    /// <summary>
    /// 型號編碼長度有效時提取屬於字母型號編碼的部分
    /// </summary>
    /// <param name="modelNumber">型號</param>
    /// <returns>只有字母型號</returns>
    private string GetOnlyLetterModelNumber(string modelNumber)
    {
        // If the length rule passes, the whole dash-stripped string is returned; otherwise an
        // empty string is returned.
        bool result = IsModelNumberAtRule(modelNumber);
        if (!result) return string.Empty;
        string temp = modelNumber.Replace("-", "");
        return temp;
    }
    #endregion

    #region dll data
    /// <summary>
    /// 根据型号解析适配机种对应的ui
    /// </summary>
    /// <param name="modelNumber">型号编号</param>
    /// <param name="productType">机种类型 0:pc 1:pi</param>
    /// <returns></returns>
    public List<DbUiCategory> GetUiCategorysByModelNumber(string modelNumber, int productType)
    {
        // Passes the call straight through, so the null and empty results of
        // ApplyUiCategoryChanges pass through unchanged.
        return ApplyUiCategoryChanges(modelNumber, productType);
    }

    /// <summary>
    /// 根据型号解析适配机种对应的ui(page)
    /// </summary>
    /// <param name="modelNumber">型号编号</param>
    /// <param name="productType">机种类型 0:pc 1:pi</param>
    /// <returns></returns>
    public List<DbUiPage> GetUiPagesByModelNumber(string modelNumber, int productType)
    {
        // Thin wrapper over ApplyUiPageChanges with the same null and empty results.
        return ApplyUiPageChanges(modelNumber, productType);
    }

    /// <summary>
    /// 組態顯示修改方法(新方法)
    /// 創建日期:2017/4/12
    /// </summary>
    /// <param name="modelNumber">型號編碼</param>
    /// <param name="productType">0:PC,1:PI</param>
    /// <param name="changeParamIds"></param>
    /// <returns>受影响的UIcategory集合，如果沒有返回空集合</returns>
    public List<DbUiCategory> ApplyUiCategoryChanges(string modelNumber, int productType, List<int> changeParamIds = null)
    {
        var result = new List<DbUiCategory>();
        try
        {
            // Type 1 selects category groups and, below, category links.
            var groupIds = GetAffectGroupIdsByModelNumber(modelNumber, 1);
            if (null == groupIds || !groupIds.Any()) return null;
            //查到所有Groupindex 下所有的group
            var modelNumberUILinks = new List<ModelNumberUILink>();
            foreach (var item in _entities.ModelNumberUILinks)
            {
                // changeParamIds is compared with relatedUI_id, so here it limits UI ids rather
                // than parameter ids.
                if (groupIds.Keys.Contains(item.model_number_group_id) && (changeParamIds == null || changeParamIds.Contains(item.relatedUI_id)))
                {
                    // Links whose link_type differs from the type stored for their group are
                    // dropped.
                    if (groupIds[item.model_number_group_id] == item.link_type)
                        modelNumberUILinks.Add(item);
                }
            }

            var changeIds = modelNumberUILinks.Select(x => x.relatedUI_id).ToList();
            // productType is used as the ProductId filter when collecting categories.
            var changeCategory = GetUiCategoryNodes(changeIds, productType);

            foreach (var tempCategory in changeCategory)
            {
                // The first link found for a category id sets its visibility; later links for the
                // same id are ignored.
                var categoryLink = modelNumberUILinks.FirstOrDefault(x => x.relatedUI_id == tempCategory.Id);
                if (null != categoryLink)
                {
                    // property_value is converted with Convert.ToInt32; a value that cannot be
                    // converted throws and makes the whole call return an empty list.
                    tempCategory.Visible = Convert.ToInt32(categoryLink.property_value);
                }
            }

            result = changeCategory;
        }
        catch (Exception exception)
        {
            Logger.Error(string.Format("Error:\n{0}", exception));
            return new List<DbUiCategory>();
        }
        return result;
    }

    /// <summary>
    /// 組態顯示修改方法(新方法)
    /// 創建日期:2017/06/30
    /// </summary>
    /// <param name="modelNumber">型號編碼</param>
    /// <param name="productType">0:PC,1:PI</param>
    /// <param name="changeParamIds"></param>
    /// <returns>受影响的UIpage集合，如果沒有返回空集合</returns>
    public List<DbUiPage> ApplyUiPageChanges(string modelNumber, int productType, List<int> changeParamIds = null)
    {
        var result = new List<DbUiPage>();
        try
        {
            // Type 2 selects page groups and page links; the rest follows ApplyUiCategoryChanges.
            var groupIds = GetAffectGroupIdsByModelNumber(modelNumber, 2);
            if (null == groupIds || !groupIds.Any()) return null;
            //查到所有Groupindex 下所有的group
            var modelNumberUILinks = new List<ModelNumberUILink>();
            foreach (var item in _entities.ModelNumberUILinks)
            {
                if (groupIds.Keys.Contains(item.model_number_group_id) && (changeParamIds == null || changeParamIds.Contains(item.relatedUI_id)))
                {
                    if (groupIds[item.model_number_group_id] == item.link_type)
                        modelNumberUILinks.Add(item);
                }
            }

            var changeIds = modelNumberUILinks.Select(x => x.relatedUI_id).ToList();
            // Pages come from every appearance model of the product, including pages in nested
            // categories.
            var changeCategory = GetUiPageNodes(changeIds, productType);

            foreach (var tempCategory in changeCategory)
            {
                var categoryLink = modelNumberUILinks.FirstOrDefault(x => x.relatedUI_id == tempCategory.Id);
                if (null != categoryLink)
                {
                    // Categories that have no matching link keep their current Visible value.
                    tempCategory.Visible = Convert.ToInt32(categoryLink.property_value);
                }
            }

            result = changeCategory;
        }
        catch (Exception exception)
        {
            Logger.Error(string.Format("Error:\n{0}", exception));
            return new List<DbUiPage>();
        }
        return result;
    }

    /// <summary>
    /// The result depends on the ProductType property, not on the argument; modelNumber is used
    /// only in the PT100 case.
    /// </summary>
    public string GetModelNumber_NbProtocolStandard(string modelNumber)
    {
        String result = string.Empty;

        switch (ProductType)
        {
            case (int)EProductType.PC:
                result = ModelNumberRuleType.RVM.ToString();

                break;
            case (int)EProductType.PI:
                result = ModelNumberRuleType.PDC.ToString();
                break;
            case (int)EProductType.PT100:
                // The PT100 result is read from the model number through GetModelNumberMeaning
                // starting at this base index.
                int baseIndex = 14;

                result = GetModelNumberMeaning(baseIndex, modelNumber);
                
                break;
            case (int)EProductType.PT3X:
                result = ModelNumberRuleType.PT3X.ToString();
                break;
        }

        // A product type not listed in the switch returns an empty string.
        return result;
    }

    public string GetModelNumber_NbFrequency(string modelNumber)
    {
        // Unlike the protocol lookup, this one ignores the product type and always reads the model
        // number at this base index.
        int baseIndex = 17;
        var result = GetModelNumberMeaning(baseIndex, modelNumber);

        return result;
    }
    #endregion

}
}
