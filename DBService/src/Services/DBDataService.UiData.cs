/*
 * Builds the in-memory UI tree from database records and decodes parts of a model number.
 * lazyLoadUiData clears the four flat collections and then loads groups, pages, categories and
 * appearance models in that order. Each level's link rows are cached in a field, and each parent
 * is joined to children already loaded in a flat collection, so the load order is required.
 * ApplyUiPageChanges turns the model-number links that a model number affects into cloned pages
 * with a new Visible value. GetModelNumberMeaning maps a 1-based position of the model number to
 * an English meaning through the XML model number mapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBService.Services.ModelNumberServices;
using static DBService.Common.EnumsDefine;
using DBService.DBData;
using DBService.DBData.ModelNumber;
using XMLStudio.DBService.DAL.Entities;

namespace DBService.Services
{
    public partial class DBDataService: DBCoreData
    {
        #region Operation

        /// <summary>
        /// Apply the changes of the UiPages by the modelNumber
        /// </summary>
        /// <param name="modelNumber"></param>
        /// <param name="productType"></param>
        /// <param name="changeParamIds"></param>
        /// <returns></returns>
        public List<DbUiPage> ApplyUiPageChanges(string modelNumber, int productType, List<int> changeParamIds = null)
        {
            List<DbUiPage> result = new List<DbUiPage>();

            try
            {
                // The dictionary maps a model_number_group_id to the link type a link must have; a
                // link counts only when its group is a key and its link_type equals that value.
                var dicLinkByModelNb = GetAffectGroupIdsByModelNumber(modelNumber, (int)EnumModelNumberModifyReason.ModelChange);
                // When nothing is affected the result is null, while a failure further down gives
                // an empty list, so callers receive two different "no change" results.
                if (dicLinkByModelNb == null || !dicLinkByModelNb.Any())
                    return null;

                var affectLinks = new List<ModelNumberUILink>();

                #region 

                // Every link row is read and then filtered in memory.
                var allLinks = _entities.Query.QueryAllRecords<ModelNumberUILink>();
                foreach (var affectLink in allLinks)
                {
                    if (dicLinkByModelNb.Keys.Contains(affectLink.model_number_group_id))
                    {
                        // A null changeParamIds applies no restriction, but an empty list skips
                        // every link, so no page is affected.
                        if (changeParamIds != null)
                        {
                            if (!changeParamIds.Contains(affectLink.relatedUI_id))
                            {
                                continue;
                            }
                        }

                        if (dicLinkByModelNb[affectLink.model_number_group_id] == affectLink.link_type)
                        {
                            affectLinks.Add(affectLink);
                        }
                    }
                }
                #endregion
                // The ids can repeat when several passing links point at the same UI item.
                var ids = affectLinks.Select(x => x.relatedUI_id).ToList();
                var affectUiPageNodes = GetUiPageNodes(ids, productType);
                List<DbUiPage> tempUiPages = new List<DbUiPage>();
                foreach (var node in affectUiPageNodes)
                {
                    // When more than one passing link targets the same page, only the first in
                    // table order sets its visibility.
                    var param = affectLinks.FirstOrDefault(x => x.relatedUI_id == node.Id);
                    if (param != null)
                    {
                        // Visible is set on the SimpleClone result and not on the node itself.
                        var tmpPage = node.SimpleClone();
                        // For example, a property_value of "0" gives 0 and "1" gives 1. A value
                        // Convert.ToInt32 cannot handle throws, and the catch then drops every
                        // page built so far.
                        tmpPage.Visible = Convert.ToInt32(param.property_value);
                        tempUiPages.Add(tmpPage);
                    }

                }

                result = tempUiPages;

            }
            catch (Exception e)
            {
                // The full exception text, including the stack trace, is logged before the empty
                // list is returned.
                DotNet.Log4Net.LogBuilder.Logger.Error(string.Format("Error:\n{0}", e));
                return new List<DbUiPage>();
            }

            return result;
        }

        #region model number change

        /// <summary>
        /// 获取国标和协议标准
        /// Obtain national standard and protocol standard
        /// </summary>
        /// <param name="modelNumber"></param>
        /// <returns></returns>
        public string GetModelNumber_NbProtocolStandard(string modelNumber)
        {
            string monberString = string.Empty;

             // The branch depends on this service's ProductType, not on modelNumber. Only
             // ChargingPile reads the model number. The other listed types return an enum member
             // name, so RVM1000 gives "RVM". Any unlisted type returns string.Empty.
             switch (ProductType)
            {
                case (int)EnumDeviceType.RVM1000:
                    monberString = DBService.Common.EnumsDefine.ModelNumberRuleType.RVM.ToString();
                    break;
                case (int)EnumDeviceType.RVM2000:
                    monberString = DBService.Common.EnumsDefine.ModelNumberRuleType.PDC.ToString();
                    break;
                case (int)EnumDeviceType.ChargingPile:
                    {
                        // A 1-based position within the model number, used as a unit StartIndex by
                        // GetModelNumberMeaning.
                        const int ProtocolStandardIndex = 14;
                        monberString = GetModelNumberMeaning(ProtocolStandardIndex, modelNumber);
                    }
                    break;
                case (int)EnumDeviceType.PT3X:
                    monberString = DBService.Common.EnumsDefine.ModelNumberRuleType.PT3X.ToString();
                    break;
            }

            return monberString;
        }
        /// <summary>
        /// 获取通讯频率
        /// </summary>
        /// <param name="modelNumber"></param>
        /// <returns></returns>
        public string GetModelNumber_NbFrequency(string modelNumber)
        {
            // A 1-based position. Unlike the protocol standard lookup, this one is decoded for
            // every product type.
            const int FrequencyIndex = 17;
            var result = GetModelNumberMeaning(FrequencyIndex, modelNumber);

            return result;
        }
        /// <summary>
        /// 获取型号解释值
        /// Obtain the model number explanation value
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="modelNumber"></param>
        /// <returns></returns>
        private string GetModelNumberMeaning(int startIndex, string modelNumber)
        {
            try
            {
                // Units from all blocks are flattened, so the lookup uses position alone and
                // ignores which block a unit belongs to.
                var mapping = ModelNumberXmlDataService.GetInstance();
                var modelNumberBlocks = mapping.GetModelNumberBlocks();

                if (modelNumberBlocks == null)
                {
                    return string.Empty;
                }

                var allModelNumberUnits = modelNumberBlocks.SelectMany(x => x.ModelNumberUnits).ToList();

                // Only a unit that starts exactly at startIndex matches; a position inside a
                // longer unit finds nothing and returns string.Empty.
                var modelNumberUnit = allModelNumberUnits.FirstOrDefault(x => x.StartIndex == startIndex);
                if (modelNumberUnit == null)
                {
                    return string.Empty;
                }

                // Positions are counted in the string returned by GetOnlyLetterModelNumber, not in
                // the raw modelNumber.
                var modelNb = GetOnlyLetterModelNumber(modelNumber);
                if (string.IsNullOrEmpty(modelNb))
                {
                    return string.Empty;
                }

                var length = modelNumberUnit.Length;
                string currentSection;
                // StartIndex is 1-based, hence the minus one. For example, StartIndex 14 with
                // Length 2 gives Substring(13, 2), which covers characters 14 and 15. A string too
                // short for the unit throws, and the catch turns that into string.Empty.
                if (length == 1)
                {
                    currentSection = modelNb[startIndex - 1].ToString();
                }
                else
                {
                    currentSection = modelNb.Substring(startIndex - 1, length);
                }

                // The section must equal an option's Value exactly, using ordinal, case-sensitive
                // string equality.
                var option = modelNumberUnit.OptionValues.FirstOrDefault(x => x.Value == currentSection);
                if (option == null)
                {
                    return string.Empty;
                }

                // Only the English meaning is returned; no other language is read here.
                return option.ValueMeaningEn;
            }
            catch (Exception ex)
            {
                DotNet.Log4Net.LogBuilder.Logger.Error(ex.ToString());
                return string.Empty;
            }
        }
        #endregion
        /// <summary>
        /// metoda pomocnicza, get max modelnumgroupid
        /// </summary>
        /// <param name="type">0-UI model number para, 1-non ui model number para</param>
        /// <returns></returns>
        private int GetMaxModelNumberGroupId(int type=0)
        {
            int maxId = 0;

            try
            {
                // Type 0 reads the UI main group table. Every other value reads
                // ModelNumberMainGroup, not only 1.
                if (type == 0)
                {
                    var allLinks = _entities.Query.QueryAllRecords<ModelNumberUIMainGroup>();
                    var ids = allLinks.Select(x => x.model_number_group_id).ToList();
                    // An empty table leaves maxId at 0.
                    if (ids.Any())
                    {
                        maxId = ids.Max();
                    }

                    return maxId;
                }
                else
                {
                    var allLinks = _entities.Query.QueryAllRecords<ModelNumberMainGroup>();
                    var ids = allLinks.Select(x => x.model_number_group_id).ToList();
                    if (ids.Any())
                    {
                        maxId = ids.Max();
                    }

                    return maxId;
                }


            }
            catch (Exception e)
            {
                DotNet.Log4Net.LogBuilder.Logger.Error(string.Format("GetMaxModelNumberGroupId Error:\n{0}", e));
            }

            // On an exception the error is logged and 0 is returned, the same value as for an
            // empty table.
            return maxId;
        }

        /// <summary>
        /// Finds the list entry for the grouping's key, or builds a new one. A new entry is not
        /// added to the list; isNew reports that it still needs adding. The elements of T are not
        /// read; only the key is used.
        /// </summary>
        private DbModelNumberLinkData DbModelNumberLinkData<T>(IGrouping<int, T> linkedData,
            List<DbModelNumberLinkData> dbModelNumberLinkDatas, out bool isNew)
        {
            int currentGroupId = linkedData.Key;
            var result = dbModelNumberLinkDatas.FirstOrDefault(x => x.ModelNumberGroupId == currentGroupId);
            isNew = false;
            if (result == null)
            {
                // A new entry starts in the IsStoraged state with only its group id set.
                result = new DbModelNumberLinkData()
                {
                    CurrentState = global::DBService.DBData.DbModelNumberLinkData.ModelNumberDataState.IsStoraged,
                    ModelNumberGroupId = currentGroupId,
                };

                isNew = true;
            }

            return result;
        }

        /// <summary>
        /// Works like the DbModelNumberLinkData lookup above, and also uses that type's
        /// ModelNumberDataState enum for the initial state.
        /// </summary>
        private UiModelNumberLinkData UiModelNumberLinkData<T>(IGrouping<int, T> linkedData,
            List<UiModelNumberLinkData> uiModelNumberLinkDatas, out bool isNew)
        {
            int currentGroupId = linkedData.Key;
            var result = uiModelNumberLinkDatas.FirstOrDefault(x => x.ModelNumberGroupId == currentGroupId);
            isNew = false;
            if (result == null)
            {
                result = new UiModelNumberLinkData()
                {
                    CurrentState = global::DBService.DBData.DbModelNumberLinkData.ModelNumberDataState.IsStoraged,
                    ModelNumberGroupId = currentGroupId,
                };
                isNew = true;
            }

            return result;
        }

        /// <summary>
        /// Type 0 checks the UI main group table and any other value checks ModelNumberMainGroup.
        /// All rows are read for a single id.
        /// </summary>
        private bool IsModelNumberGroupIdExist(int modelNumberGroupId, int type = 0)
        {
            if (type ==0)
            {
                var uiGroups = _entities.Query.QueryAllRecords<ModelNumberUIMainGroup>();
                var uiGroup = uiGroups.FirstOrDefault(x => x.model_number_group_id == modelNumberGroupId);

                return uiGroup != null;
            }

            var mapGroups = _entities.Query.QueryAllRecords<ModelNumberMainGroup>();
            var mapGroup = mapGroups.FirstOrDefault(x => x.model_number_group_id == modelNumberGroupId);

            return mapGroup != null;

        }

        private bool IsModelNumberGroupIdListExist(List<int> modelNumberGroupIdList, int type = 0)
        {
            if (type==0)
            {
                var links = _entities.Query.QueryAllRecords<ModelNumberUIMainGroup>();
                // Grouping counts each existing id once, however many rows it has. For example,
                // [3,5] against rows 3, 3, 5 gives 2 groups, which equals 2, so the result is
                // true. [3,3] gives 1 group against a count of 2, so it is false. An empty list
                // gives true.
                var exits = links.GroupBy(x => x.model_number_group_id).Where(x => modelNumberGroupIdList.Contains(x.Key)).ToList();

                return exits.Count == modelNumberGroupIdList.Count;
            }

            var links2 = _entities.Query.QueryAllRecords<ModelNumberMainGroup>();
            var exits2 = links2.GroupBy(x => x.model_number_group_id).Where(x => modelNumberGroupIdList.Contains(x.Key)).ToList();

            return exits2.Count == modelNumberGroupIdList.Count;
        }

        /// <summary>
        /// Clearing first keeps a reload from appending a second copy of every item to the flat
        /// collections.
        /// </summary>
        private void ClearUiData()
        {
            this.UiAppearanceModels.Clear();
            this.UiCategories.Clear();
            this.UiPages.Clear();
            this.UiGroups.Clear();
        }
        /// <summary>
        /// Needs UiCategories already filled, because LoadModelCategories only attaches categories
        /// it finds there.
        /// </summary>
        private void LazyLoadAppearanceModels()
        {
            var appearanceModelsOperater = new AppearanceModelOperator();
            var dbAppearanceModels = appearanceModelsOperater.LoadAppearanceModels();

            // The link rows are cached in the field before the loop, because LoadModelCategories
            // reads that field for each model.
            allUiModelCategoryLinks = _entities.Query.QueryAllRecords<UiModelCategoryLink>().ToList();

            foreach (var dbAppearanceModel in dbAppearanceModels)
            {
                this.UiAppearanceModels.Add(dbAppearanceModel);
                LoadModelCategories(dbAppearanceModel);
            }
        }

        /// <summary>
        /// Needs UiPages already filled, because LoadPages only attaches pages found there.
        /// </summary>
        private void LazyLoadCategories()
        {
            var operater = new CategoryOperator();
            var dbUiCategories = operater.LoadbUiCategories();

            foreach (var dbUiCategory in dbUiCategories)
            {
                this.UiCategories.Add(dbUiCategory);
            }

            // Every category is added before any linking, so a child category that loads after its
            // parent can still be found by LoadChidCategories.
            allUiCategoriesLinks = _entities.Query.QueryAllRecords<UiCategoriesLink>().ToList();
            allUiCategoryPageLinks = _entities.Query.QueryAllRecords<UiCategoryPageLink>().ToList();

            foreach (var dbUiCategory in this.UiCategories)
            {
                LoadChidCategories(dbUiCategory);
                LoadPages(dbUiCategory);
            }
        }

        

        private void LazyLoadPages()
        {
            var pageOperater = new PageOperator();
            var dbUiPages = pageOperater.LoadPages();

            // The page-group link rows must be cached here before LoadGroups runs for each page.
            allUiPageGroupLinks = _entities.Query.QueryAllRecords<UiPageGroupLink>().ToList();

            foreach (var dbUiPage in dbUiPages)
            {
                this.UiPages.Add(dbUiPage);
                LoadGroups(dbUiPage);
            }
        }



        private void LazyLoadGroups()
        {
            var groupOperater = new GroupOperator();
            var dbUiGroups = groupOperater.LoadGroups();
            dbUiGroups.ToList().ForEach(group => this.UiGroups.Add(group));

            // These cached link tables are filled before the loop that calls LoadGroupDetail for
            // each group.
            allUiGroupParamLinks = _entities.Query.QueryAllRecords<UiGroupParamLink>().ToList();
            allUiGroupBlockLinks = _entities.Query.QueryAllRecords<UiGroupBlockLink>().ToList();
            allUiGroupsLinks = _entities.Query.QueryAllRecords<UiGroupsLink>().ToList();

            foreach (var uiGroup in this.UiGroups)
            {
                LoadGroupDetail(uiGroup);
            }
        }
        /// <summary>
        /// 从数据库读取 外观和标签的关系
        /// </summary>
        /// <param name="model"></param>
        private void LoadModelCategories(DbAppearanceModel model)
        {
            // A null model is ignored.
            if (model == null) { return; }

            var modelCategoryLinkEntities = allUiModelCategoryLinks.Where(x => x.ModelOnlyId == model.OnlyId);
            // OrderBy is stable, so links with an equal Index keep their table order.
            modelCategoryLinkEntities = modelCategoryLinkEntities.OrderBy(x => x.Index);

            foreach (var modelCategoryLinkEntity in modelCategoryLinkEntities)
            {
                if (modelCategoryLinkEntity != null)
                {
                    var dbUiCategory = this.UiCategories
                        .FirstOrDefault(x => x.Id == modelCategoryLinkEntity.CategoryId);

                    if (dbUiCategory != null)
                    {
                        // The category object is shared. If two models link the same category, it
                        // appears in both lists, but its Index and Parent keep the values from the
                        // last model processed.
                        dbUiCategory.Index = modelCategoryLinkEntity.Index;
                        dbUiCategory.Parent = model;

                        model.Categories.Add(dbUiCategory);
                    }
                }
            }
        }
        /// <summary>
        /// 读取标签子标签的关系
        /// </summary>
        /// <param name="category"></param>
        private void LoadChidCategories(DbUiCategory category)
        {
            if (category == null) { return; }

            // Parent-child category links come from the cache filled in LazyLoadCategories.
            var categoryLinkEntities = allUiCategoriesLinks.Where(x => x.ParentId == category.Id);
            categoryLinkEntities = categoryLinkEntities.OrderBy(x => x.Index);

            foreach (var cateogyrLinkEntity in categoryLinkEntities)
            {
                if (cateogyrLinkEntity != null)
                {
                    var dbUiChildCategory = this.UiCategories
                        .FirstOrDefault(x => x.Id == cateogyrLinkEntity.ChildId);

                    if (dbUiChildCategory != null)
                    {
                        // As with models, a child linked under several parents shows up in each
                        // parent's list but keeps the Index and Parent of the last link processed.
                        dbUiChildCategory.Index = cateogyrLinkEntity.Index;
                        dbUiChildCategory.Parent = category;

                        category.ChildCategories.Add(dbUiChildCategory);
                    }
                }
            }
        }

        /// <summary>
        /// 读取标签和下属界面的关系
        /// </summary>
        /// <param name="category"></param>
        private void LoadPages(DbUiCategory category)
        {
            if (category == null) { return; }

            // Category-page links come from the cache filled in LazyLoadCategories.
            var categoryLinkEntities = allUiCategoryPageLinks.Where(x => x.CategoryId == category.Id);
            categoryLinkEntities = categoryLinkEntities.OrderBy(x => x.Index);

            foreach (var categoryLinkEntity in categoryLinkEntities)
            {
                if (categoryLinkEntity != null)
                {
                    var dbUiPage = this.UiPages
                        .FirstOrDefault(x => x.Id == categoryLinkEntity.PageId);

                    if (dbUiPage != null)
                    {
                        // A page linked from several categories keeps the Index and Parent of the
                        // last category processed.
                        dbUiPage.Index = categoryLinkEntity.Index;
                        dbUiPage.Parent = category;

                        category.Pages.Add(dbUiPage);
                    }
                }
            }
        }

        /// <summary>
        /// Lazy loading the ui
        /// </summary>
        public void lazyLoadUiData()
        {
            // The order below is required. Each step attaches children from the collection the
            // previous step filled: pages take groups, categories take pages, and models take
            // categories.
            ClearUiData();

            this.LazyLoadGroups();
            this.LazyLoadPages();
            this.LazyLoadCategories();
            this.LazyLoadAppearanceModels();
        }

        /// <summary>
        /// Relies on allUiPageGroupLinks, which LazyLoadPages fills, so it must not be called
        /// before that cache exists.
        /// </summary>
        public void LoadGroups(DbUiPage uiPage)
        {
            if (uiPage == null) { return; }

            var pageGroupLinkEntities = allUiPageGroupLinks.Where(x => x.PageId == uiPage.Id);
            // A page with no group links is left unchanged.
            if (!pageGroupLinkEntities.Any())
            {
                return;
            }
            pageGroupLinkEntities = pageGroupLinkEntities.OrderBy(x => x.Index); 

            foreach (var uiPageGroupLinkEntity in pageGroupLinkEntities)
            {
                if (uiPageGroupLinkEntity != null)
                {
                    var dbUiGroup = this.UiGroups
                        .FirstOrDefault(x => x.Id == uiPageGroupLinkEntity.GroupId);

                    if (dbUiGroup != null)
                    {
                        // The group object is shared, so a group placed on several pages keeps the
                        // Index and Parent of the last page processed.
                        dbUiGroup.Index = uiPageGroupLinkEntity.Index;
                        dbUiGroup.Parent = uiPage;

                        uiPage.Groups.Add(dbUiGroup);
                    }
                }
            }
        }


        #endregion Operation
    }
}
