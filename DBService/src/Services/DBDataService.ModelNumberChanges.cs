/*
 * Works out which model-number groups a model number falls into, then overlays those groups'
 * settings onto parameters and UI categories taken from the service's Params and
 * UiAppearanceModels collections. A model number is stripped of hyphens, checked against the
 * configured total length, and matched group by group against positional conditions. The matched
 * group ids drive ApplyParamChanges, which rewrites defaults, visibility and range lists on new
 * DBParam objects. The typed overload drives ApplyUiCategoryChanges, which sets Visible on cloned
 * categories. Both apply methods return null when no group matches and an empty list when an
 * exception is caught, so callers can tell the two cases apart.
 */
namespace DBService.Services {
    using XMLStudio.DBService.DAL.Entities;
    using DBService.DBData;
    using DBService.DBData.ModelNumber;
    using DBService.Services.ModelNumberServices;
    using DotNet.Log4Net.LogBuilder;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public partial class DBDataService : DBCoreData {
        /// <summary>
        /// 根据型号编辑修改界面参数
        /// </summary>
        /// <param name="modelNumber"></param>
        /// <param name="changeParamIds"></param>
        public List<DBParam> ApplyParamChanges(string modelNumber, List<int> changeParamIds = null) {
            var resultParams = new List<DBParam>();
            try {
                // Null from here (no matching group, or a wrong length) is distinct from the empty
                // list the catch below returns.
                var affectGroupIdsByModelNumberIds = GetAffectGroupIdsByModelNumber(modelNumber);
                if (affectGroupIdsByModelNumberIds == null || !affectGroupIdsByModelNumberIds.Any()) {
                    return null;
                }
                var defaultGroupLinks = new List<ModelNumberDefaultGroupLink>();
                // Default links are matched on model_number_group_id, while the visible and range
                // links below are matched on default_group_id; all three are compared with the
                // same set of matched ids. A null changeParamIds keeps every parameter, but a
                // non-null list, even an empty one, keeps only the listed ids.
                foreach (var defaultLink in _entities.Query.QueryAllRecords<ModelNumberDefaultGroupLink>()) {
                    if (affectGroupIdsByModelNumberIds.Contains(defaultLink.model_number_group_id)) {
                        if (changeParamIds == null || changeParamIds.Contains(defaultLink.param_id)) {
                            defaultGroupLinks.Add(defaultLink);
                        }
                    }
                }
                var visibleGroupLinks = new List<ModelNumberVisibleGroupLink>();
                foreach (var visibleLink in _entities.Query.QueryAllRecords<ModelNumberVisibleGroupLink>()) {
                    if (affectGroupIdsByModelNumberIds.Contains(visibleLink.default_group_id)) {
                        if (changeParamIds == null || changeParamIds.Contains(visibleLink.param_id)) {
                            visibleGroupLinks.Add(visibleLink);
                        }
                    }
                }
                var rangeGroupLinks = new List<ModelNumberRangeGroupLink>();
                foreach (var rangeLink in _entities.Query.QueryAllRecords<ModelNumberRangeGroupLink>()) {
                    if (affectGroupIdsByModelNumberIds.Contains(rangeLink.default_group_id)) {
                        if (changeParamIds == null || changeParamIds.Contains(rangeLink.param_id)) {
                            rangeGroupLinks.Add(rangeLink);
                        }
                    }
                }
                // Ids can repeat across the three lists; GetParams collapses them to one parameter
                // per id.
                var tempParamIds = defaultGroupLinks.Select(x => x.param_id).ToList();
                tempParamIds.AddRange(visibleGroupLinks.Select(x => x.param_id));
                tempParamIds.AddRange(rangeGroupLinks.Select(x => x.param_id));
                var tempParams = GetParams(tempParamIds);
                foreach (var tempParam in tempParams) {
                    // When several matched groups set a default for the same parameter, the first
                    // link in query order wins; visibility follows the same rule.
                    var defaultGroup = defaultGroupLinks.FirstOrDefault(x => x.param_id == tempParam.ParamId);
                    if (defaultGroup != null) {
                        tempParam.DefaultValueCn = defaultGroup.default_cn;
                        tempParam.DefaultValueEn = defaultGroup.default_en;
                    }
                    var visibleGroup = visibleGroupLinks.FirstOrDefault(x => x.param_id == tempParam.ParamId);
                    if (visibleGroup != null) {
                        tempParam.Visible = visibleGroup.is_visible;
                    }
                    // This parameter's range links are grouped by default_group_id and only the
                    // first group is used, so ranges from different matched groups are never
                    // merged. Example: links from groups 7 and 9, with 7's appearing first, give
                    // only group 7's entries.
                    var rangeGroup = rangeGroupLinks
                        .Where(x => x.param_id == tempParam.ParamId).GroupBy(x => x.default_group_id)
                        .FirstOrDefault();
                    if (rangeGroup != null) {
                        // Both lists are cleared only when a range group exists, so parameters
                        // without range links keep the ranges they already had.
                        tempParam.RangeCns.Clear();
                        tempParam.RangeIxsanix.Clear();
                        // Entries are added in Index order: EN values go to RangeIxsanix and CN
                        // values to RangeCns, while a null conversion or any other language is
                        // skipped.
                        foreach (var rg in rangeGroup.OrderBy(x => x.Index)) {
                            var tempDefaultRange = DbDataConvert.ConvertToDbDefaultRangeValue(rg);
                            if (tempDefaultRange != null) {
                                if (tempDefaultRange.LanguageType == LanguageType.EN) {
                                    tempParam.RangeIxsanix.Add(tempDefaultRange);
                                }
                                if (tempDefaultRange.LanguageType == LanguageType.CN) {
                                    tempParam.RangeCns.Add(tempDefaultRange);
                                }
                            }
                        }
                    }
                }
                resultParams = tempParams;
            } catch (Exception ex) {
                // Any exception, including one from a range conversion, discards the partial work
                // and yields an empty list.
                LogBuilder.Logger.Error(string.Format("ApplyParamChanges Error:\n{0}", ex));
                return new List<DBParam>();
            }
            return resultParams;
        }

        /// <summary>
        /// 根据参数ParamId从缓存中获取一个参数
        /// </summary>
        /// <param name="paramIds"></param>
        /// <returns></returns>
        private List<DBParam> GetParams(IEnumerable<int> paramIds) {
            var paramDictionary = new Dictionary<int, DBParam>();
            if (paramIds == null || !paramIds.Any()) {
                return paramDictionary.Values.ToList();
            }
            // The result holds one new DBParam per ParamId found in Params, with the first match
            // kept; requested ids that have no match are simply absent.
            var exsitParams = Params.Where(p => paramIds.Contains(p.ParamId));
            foreach (var param in exsitParams) {
                if (!paramDictionary.ContainsKey(param.ParamId)) {
                    paramDictionary.Add(param.ParamId, new DBParam(param));
                } 
            }
            return paramDictionary.Values.ToList();
        }
        
        private List<DbUiPage> GetUiPageNodes(IEnumerable<int> nodeIds, int productId) {
            var uiPageDictionary = new Dictionary<int, DbUiPage>();
            if (nodeIds == null || !nodeIds.Any()) {
                return uiPageDictionary.Values.ToList();
            }
            // Pages come from every appearance model of the product, walked through
            // GetCategoryUiPages, and are then deduplicated by page Id, keeping the first
            // occurrence.
            var appearanceModels = UiAppearanceModels
                .Where(x => x.ProductId == productId);
            var uiPages = new List<DbUiPage>();
            foreach (var appearanceModel in appearanceModels) {
                var pageList = GetCategoryUiPages(appearanceModel.Categories);
                uiPages.AddRange(pageList);
            }
            foreach (var temp in uiPages) {
                if(!uiPageDictionary.ContainsKey(temp.Id))
                    uiPageDictionary.Add(temp.Id,temp);
            }
            return uiPageDictionary.Values.ToList();
        }
        /// <summary>
        /// 获取一些Categorys下所有的Pages
        /// </summary>
        /// <param name="categorys"></param>
        /// <returns></returns>
        public ICollection<DbUiPage> GetCategoryUiPages(IEnumerable<DbUiCategory> categorys) {
            var uiPages=new List<DbUiPage>();
            // categorys must not be null, and neither may any ChildCategories or Pages reached
            // through it, because Any and AddRange throw on null. Each category contributes its
            // descendants' pages before its own: for category A with child B, the order is B's
            // pages, then A's.
            if (!categorys.Any()) {
                return uiPages;
            }
            foreach (var category in categorys) {
                uiPages.AddRange(GetCategoryUiPages(category.ChildCategories));
                uiPages.AddRange(category.Pages);
            }
            return uiPages;
        }
        private List<DbUiCategory> GetUiCategoryNodes(IEnumerable<int> nodeIds, int productId) {
            var uiCategoryDictionary = new Dictionary<int, DbUiCategory>();
            if (nodeIds == null || !nodeIds.Any()) {
                return uiCategoryDictionary.Values.ToList();
            }
            // Only the top-level Categories of each appearance model for the product are
            // collected, deduplicated by Id with the first kept; the caller adds one level of
            // children afterwards.
            var appearanceModels = UiAppearanceModels
                .Where(x => x.ProductId == productId);
            var categorys = new List<DbUiCategory>();
            appearanceModels.ToList().ForEach(model => {
                categorys.AddRange(model.Categories);
            });
            foreach (var temp in categorys) {
                if (!uiCategoryDictionary.ContainsKey(temp.Id)) {
                    uiCategoryDictionary.Add(temp.Id, temp);
                }
            }
            return uiCategoryDictionary.Values.ToList();
        }
        /// <summary>
        /// 根据一组型号编辑组判定获取一组参数
        /// </summary>
        private SortedSet<int> GetAffectGroupIdsByModelNumber(string modelNumber) {
            var affectGroupIds = new SortedSet<int>();
            try {
                // Hyphens only separate blocks, so AB-12C is tested as AB12C. A null modelNumber
                // throws here and ends in the catch with an empty set.
                var tempModelNumber = modelNumber.Replace("-", "");
                //型号按组判定是否含有所要判定的值
                if (ModelNumberXmlDataService.GetInstance().GetModelNumberLength() != tempModelNumber.Length) {
                    return affectGroupIds;
                }
                // Conditions are grouped by model_number_group_id, and a group is affected only
                // when every one of its conditions matches.
                var groupMainGroups = _entities.Query.QueryAllRecords<ModelNumberMainGroup>()
                    .GroupBy(x => x.model_number_group_id);
                foreach (var mainGroup in groupMainGroups) {
                    var sub = true;
                    foreach (var m in mainGroup.OrderBy(x => x.start_index)) {
                        string childModelNumber;
                        // start_index is 1-based. Example: in AB12C, start_index 3 with length 2
                        // yields 12, and start_index 5 with length 1 yields C. A position past the
                        // end throws, and the catch turns the whole lookup into an empty set.
                        if (1 == m.length) {
                            childModelNumber = tempModelNumber[m.start_index - 1].ToString();
                        } else {
                            childModelNumber = tempModelNumber.Substring(m.start_index - 1,
                                m.length);
                        }
                        // A zero length yields an empty string, which counts as a match rather
                        // than a failure.
                        if (!string.IsNullOrEmpty(childModelNumber)) {
                            // The group fails as soon as one extracted segment is not contained in
                            // that condition's value.
                            if (!m.value.Contains(childModelNumber)) {
                                sub = false;
                                break;
                            }
                        }
                    }
                    if (sub == false) continue;
                    if (affectGroupIds.Contains(mainGroup.Key)) continue;
                    // The SortedSet hands the matched ids back in ascending order.
                    affectGroupIds.Add(mainGroup.Key);
                }
            } catch (Exception ex) {
                LogBuilder.Logger.Error(string.Format("GetAffectGroupIdsByModelNumber Error:\n{0}", ex));
                return new SortedSet<int>();
            }
            return affectGroupIds;
        }
        /// <summary>
        /// Uses the same matching as the overload above, but over ModelNumberUIMainGroup, and every
        /// non-empty condition must also carry a related_linkType equal to type. Each matched group
        /// id maps to type itself.
        /// </summary>
        private Dictionary<int, int> GetAffectGroupIdsByModelNumber(string modelNumber, int type) {
            var affectGroupIds = new Dictionary<int, int>();
            try {
                var tempModelNumber = modelNumber.Replace("-", "");
                //型号按组判定是否含有所要判定的值
                if (ModelNumberXmlDataService.GetInstance().GetModelNumberLength() != tempModelNumber.Length) {
                    return affectGroupIds;
                }
                var groupMainGroups = _entities.Query.QueryAllRecords<ModelNumberUIMainGroup>()
                    .GroupBy(x => x.model_number_group_id);
                foreach (var mainGroup in groupMainGroups) {
                    var sub = true;
                    foreach (var m in mainGroup.OrderBy(x => x.start_index)) {
                        string childModelNumber;
                        if (1 == m.length) {
                            childModelNumber = tempModelNumber[m.start_index - 1].ToString();
                        } else {
                            childModelNumber = tempModelNumber.Substring(m.start_index - 1,
                                m.length);
                        }
                        if (!string.IsNullOrEmpty(childModelNumber)) {
                            if (!m.value.Contains(childModelNumber)||m.related_linkType!=type) {
                                sub = false;
                                break;
                            }
                        }
                    }
                    if (sub == false) continue;
                    if (affectGroupIds.Keys.Contains(mainGroup.Key)) continue;
                    affectGroupIds.Add(mainGroup.Key,type);
                }
            } catch (Exception ex) {
                LogBuilder.Logger.Error(string.Format("Error:\n{0}", ex));
                return new Dictionary<int,int>();
            }
            return affectGroupIds;
        }

        /// <summary>
        /// Valid means only that the hyphen-stripped length equals the sum of all unit lengths
        /// across the configured blocks; the characters themselves are not checked. Example: units
        /// of lengths 2, 2 and 1 accept AB-12C (5 characters) and reject AB-12.
        /// </summary>
        public bool IsModelNumberAtRule(string modelNumber) {
            var flag = true;
            var tempModelNumber = modelNumber.Replace("-", "");
            List<ModelNumberBlock> tempBlocks = ModelNumberXmlDataService.GetInstance().GetModelNumberBlocks();
            List<ModelNumberUnit> tempUnits =
                tempBlocks.SelectMany(x => x.ModelNumberUnits).ToList();
            List<int> tempLengths = tempUnits.Select(x => x.Length).ToList();
            if (tempLengths.Sum() != tempModelNumber.Length) {
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// Returns the hyphen-stripped model number, or an empty string when its length does not
        /// fit the configured blocks.
        /// </summary>
        private string GetOnlyLetterModelNumber(string modelNumber) {
            var flag = IsModelNumberAtRule(modelNumber);
            if (!flag) {
                return string.Empty;
            }
            var tempModelNumber = modelNumber.Replace("-", "");
            return tempModelNumber;
        }
        public List<DbUiCategory> GetUiCategorysByModelNumber(string modelNumber,int productType) {
            // Passes no changeParamIds, so every link of the matched groups applies.
            return ApplyUiCategoryChanges(modelNumber, productType);
        }
        public List<DbUiPage> GetUiPagesByModelNumber(string modelNumber, int productType) {
            return ApplyUiPageChanges(modelNumber, productType);
        }
        public List<DbUiCategory> ApplyUiCategoryChanges(string modelNumber, int productType, List<int> changeParamIds = null) {
            var uiPages = new List<DbUiCategory>();
            try {
                // Type 1 restricts matching to UI conditions of link type 1, and the link_type
                // check below then keeps only links of that same type.
                var affectGroupIdsByModelNumberIds = GetAffectGroupIdsByModelNumber(modelNumber,1);
                if (affectGroupIdsByModelNumberIds == null || !affectGroupIdsByModelNumberIds.Any()) {
                    return null;
                }
                var modelNumberUiLinks = new List<ModelNumberUILink>();
                foreach (var defaultLink in _entities.Query.QueryAllRecords<ModelNumberUILink>()) {
                    if (affectGroupIdsByModelNumberIds.Keys.Contains(defaultLink.model_number_group_id)) {
                        // Here changeParamIds filters on relatedUI_id, so it holds category ids.
                        if (changeParamIds == null || changeParamIds.Contains(defaultLink.relatedUI_id)) {
                            if (affectGroupIdsByModelNumberIds[defaultLink.model_number_group_id] == defaultLink.link_type)
                                modelNumberUiLinks.Add(defaultLink);
                        }
                    }
                }
                var relatedUiIds = modelNumberUiLinks.Select(x => x.relatedUI_id).ToList();
                // productType is used as the product id. The candidates are the top-level
                // categories plus their direct children; deeper descendants are not reached, and
                // Union drops repeats.
                var tempUiPages = GetUiCategoryNodes(relatedUiIds, productType);
                var subUis=tempUiPages.SelectMany(x => x.ChildCategories).Union(tempUiPages).ToList();
                var uis = new List<DbUiCategory>();
                foreach (var temp in subUis) {
                    // Only candidates with a link survive, and the first link for a category
                    // decides its Visible, which is set on the SimpleClone result rather than on
                    // temp. A property_value that Convert.ToInt32 cannot read throws and ends in
                    // the catch.
                    var model = modelNumberUiLinks.FirstOrDefault(x => x.relatedUI_id == temp.Id);
                    if (model != null) {
                        var r=temp.SimpleClone();
                        r.Visible=Convert.ToInt32(model.property_value);
                        uis.Add(r);
                    }
                }
                uiPages = uis;
            } catch (Exception ex) {
                LogBuilder.Logger.Error(string.Format("Error:\n{0}", ex));
                return new List<DbUiCategory>();
            }
            return uiPages;
        }
    }
}
