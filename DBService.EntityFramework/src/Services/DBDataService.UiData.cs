/*
 * Builds the in-memory UI tree from Entity Framework link tables and routes add, delete, update
 * and reorder requests to per-type operator classes. The tree is made of appearance models,
 * categories, pages, groups and parameters. Each Load method reads the link rows for one parent
 * ordered by Index. It repairs duplicate indexes by renumbering and saving, then looks up each
 * linked child in a cached list (UiCategories, UiPages, UiGroups, Params, Blocks) and attaches it
 * to the parent with its Index and Parent set. Those cached lists are shared state, so they must
 * already be filled before any link can resolve.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Windows;
using DBService.Common;
using DBService.DBData;
using DBService.Entities;

namespace DBService.Services
{
    public partial class DBDataService : DBCoreData
    {
        /// <summary>
        /// Appends to model.Categories every cached category linked to it, in Index order; a null
        /// model does nothing and the list is not cleared first.
        /// </summary>
        private void LoadModelCategories(DbAppearanceModel model)
        {
            if (model == null) return;
            var linkEntities = from x in _entities.UiModelCategoryLinkEntities where x.ModelOnlyId == model.OnlyId select x;
            linkEntities = linkEntities.OrderBy(x => x.Index);

            // Counts distinct Index values against the row count to detect duplicates. With
            // indexes 0, 1, 1, 3 there are 3 distinct values for 4 rows, so the rows are
            // renumbered 0, 1, 2, 3. Gaps alone, such as 0, 2, 5, are left as they are.
            var count = linkEntities.Select(x => x.Index).Distinct().Count();
            if (count < linkEntities.Count())
            {
                var index = 0;
                foreach (var categoryEntity in linkEntities)
                {
                    if (categoryEntity == null) continue;
                    // Numbering follows the Index ordering of the query, so rows keep their
                    // relative order and only tied rows get separated.
                    categoryEntity.Index = index++;
                }
                // Writes the renumbered indexes back so the database and the objects built below
                // agree.
                _entities.SaveChanges();
            }
            // Enumerating the query again runs it again, so this loop sees the rows as they stand
            // after any renumbering.
            foreach (var linkEntity in linkEntities)
            {
                if (linkEntity == null) continue;
                // Resolves the link against the cached UiCategories list, not the database, so a
                // link to a category missing from the cache is skipped.
                var category = UiCategories.FirstOrDefault(x => x.Id == linkEntity.CategoryId);
                if (category == null) continue;
                category.Index = linkEntity.Index;
                category.Parent = model;
                model.Categories.Add(category);
            }
        }

        /// <summary>
        /// Same steps as LoadModelCategories, one level down: links whose ParentId is this category
        /// give the child categories, which are appended to ChildCategories.
        /// </summary>
        private void LoadChidCategories(DbUiCategory  category)
        {
            if (category == null) return;
            var linkEntities = from x in _entities.UiCategoriesLinkEntities where x.ParentId == category.Id select x;
            linkEntities = linkEntities.OrderBy(x => x.Index);

            var count = linkEntities.Select(x => x.Index).Distinct().Count();
            if (count < linkEntities.Count())
            {
                var index = 0;
                foreach (var categoryEntity in linkEntities)
                {
                    if (categoryEntity == null) continue;
                    categoryEntity.Index = index++;
                }
                _entities.SaveChanges();
            }
            foreach (var linkEntity in linkEntities)
            {
                if (linkEntity == null) continue;
                // Child categories come from the same cached UiCategories list as the top-level
                // ones, matched by ChildId.
                var c = UiCategories.FirstOrDefault(x => x.Id == linkEntity.ChildId);
                if (c == null) continue;
                c.Index = linkEntity.Index;
                c.Parent = category;
                category.ChildCategories.Add(c);
            }
        }

        /// <summary>
        /// Same steps again for pages: category page links, ordered and de-duplicated by Index,
        /// resolved against UiPages and appended to category.Pages.
        /// </summary>
        private void LoadPages(DbUiCategory category)
        {
            if (category == null) return;
            var linkEntities = from x in _entities.UiCategoryPageLinkEntities where x.CategoryId == category.Id select x;
            linkEntities = linkEntities.OrderBy(x => x.Index);

            var count = linkEntities.Select(x => x.Index).Distinct().Count();
            if (count < linkEntities.Count())
            {
                var index = 0;
                foreach (var categoryEntity in linkEntities)
                {
                    if (categoryEntity == null) continue;
                    categoryEntity.Index = index++;
                }
                _entities.SaveChanges();
            }
            foreach (var linkEntity in linkEntities)
            {
                if (linkEntity == null) continue;
                var page = UiPages.FirstOrDefault(x => x.Id == linkEntity.PageId);
                if (page == null) continue;
                page.Index = linkEntity.Index;
                page.Parent = category;
                category.Pages.Add(page);
            }
        }

        /// <summary>
        /// Rebuilds all cached UI data from scratch. The Load methods in this file resolve ids
        /// against UiGroups, UiPages, UiCategories, Params and Blocks, so they only find objects
        /// once these lists have been filled.
        /// </summary>
        public void lazyLoadUiData()
        {
            ClearUiData();
            LazyLoadGroups();
            LazyLoadPages();
            LazyLoadCategories();
            LazyLoadAppearanceModels();
            LoadDimensionConfigs();
            _dbDataService.GetAllBlockFileDic();
        }

        /// <summary>
        /// Appends the groups linked to uiPage in Index order, using the same duplicate-index
        /// repair as the other Load methods. It is public, unlike them.
        /// </summary>
        public void LoadGroups(DbUiPage uiPage)
        {
            if (uiPage == null) return;
            var groupLinks = from x in _entities.UiPageGroupLinkEntities where x.PageId == uiPage.Id select x;
            // With no links at all it returns before the count queries run, and the page's Groups
            // list stays as it was.
            if (!groupLinks.Any()) return;
            groupLinks = groupLinks.OrderBy(x => x.Index);

            var count = groupLinks.Select(x => x.Index).Distinct().Count();
            if (count < groupLinks.Count())
            {
                var index = 0;
                foreach (var pageEntity in groupLinks)
                {
                    if (pageEntity == null) continue;
                    pageEntity.Index = index++;
                }
                _entities.SaveChanges();
            }
            foreach (var uiPageGroupLinkEntity in groupLinks)
            {
                if (uiPageGroupLinkEntity == null) continue;
                var group = UiGroups.FirstOrDefault(x => x.Id == uiPageGroupLinkEntity.GroupId);
                if (group == null) continue;
                group.Index = uiPageGroupLinkEntity.Index;
                group.Parent = uiPage;
                uiPage.Groups.Add(group);
            }
        }  public void LoadGroupDetail(DbUiGroup currentGroup)
        {
            // Fills ChildGroups or ChildParams of one group on demand; a null group does nothing.
            if (currentGroup == null) return;
            //非组件不支持
            if (currentGroup.Type == GroupType.AttachParams || currentGroup.Type == GroupType.Popup ||
                 currentGroup.Type == GroupType.TableColoum || currentGroup.Type == GroupType.TablePopupColoum) return;
            // Clearing first lets this run repeatedly without duplicating children. Any early
            // return below therefore leaves the group with empty child lists.
            currentGroup.ChildGroups.Clear();
            currentGroup.ChildParams.Clear();
            if (currentGroup.Type == GroupType.Basic)
            {
                //基本物件，直接加载参数
                var paramLinks = from x in _entities.UiGroupParamLinkEntities where x.GroupId == currentGroup.Id orderby x.Index select x;
                foreach (var uiGroupParamLinkEntity in paramLinks)
                {
                    // Parameters are matched against the cached Params list; unknown ids are
                    // skipped.
                    var param = Params.FirstOrDefault(x => x.Id == uiGroupParamLinkEntity.ParamId);
                    if (param == null) continue;
                    currentGroup.ChildParams.Add(param); 
                }
                return;
            }
            // Only the first block link for the group is used. Without a link, or when its block
            // is not cached in Blocks, the group keeps no children.
            var blockLink = _entities.UiGroupBlockLinkEntities.FirstOrDefault(x => x.GroupId == currentGroup.Id);
            if (blockLink == null ) return;
            var dbBlock = Blocks.FirstOrDefault(x => x.Id == blockLink.BlockId);
            if (dbBlock == null) return;
            currentGroup.BlockId = dbBlock.Id;
            LoadChildGroup(currentGroup);
        }

        /// <summary>
        /// Loads one level of child groups for a block-backed group; it does not recurse into the
        /// children's own child groups. The queries use AsNoTracking because the rows are only read
        /// here.
        /// </summary>
        private void LoadChildGroup(DbUiGroup parentGroup)
        {
            var pGi = from linkGroup in _entities.UiGroupsLinkEntities.AsNoTracking()
                where linkGroup.ParentGroupId == parentGroup.Id
                select linkGroup;
            var chlidGroupLinks = pGi.OrderBy(x => x.Index).ToList();
            // The loop position becomes the child's Index, counting skipped links too. For links
            // to groups A, a missing group and B, A gets 0 and B gets 2.
            for (int index = 0; index < chlidGroupLinks.Count(); index++)
            {
                var childGroup = this.UiGroups.FirstOrDefault(x => x.Id == chlidGroupLinks[index].ChildGroupId);
                if (childGroup == null) continue;
                childGroup.Index = index;
                var uiGroupEntity = (from g in _entities.UiGroupEntities.AsNoTracking()
                                     where g.Id == childGroup.Id
                                     select g).FirstOrDefault();
                // The child's Type is refreshed from its stored GroupType on every load,
                // overriding whatever the cached object held.
                childGroup.Type = (GroupType)uiGroupEntity.GroupType;
                // Parameters are cleared and reloaded so repeated loads replace rather than append
                // them.
                childGroup.ChildParams.Clear();
                var pGP = from g in _entities.UiGroupParamLinkEntities.AsNoTracking()
                          where g.GroupId == childGroup.Id
                          select g;
                var paramLinks = pGP.OrderBy(x => x.Index);
                foreach (var uiGroupParamLinkEntity in paramLinks)
                {
                    var param = Params.FirstOrDefault(x => x.Id == uiGroupParamLinkEntity.ParamId);
                    if (param == null) continue;
                    childGroup.ChildParams.Add(param);
                }
                childGroup.Parent = parentGroup;
                // Children inherit the parent's BlockId, which LoadGroupDetail sets just before
                // calling this method.
                childGroup.BlockId = parentGroup.BlockId;
                parentGroup.ChildGroups.Add(childGroup);
            }
        }



        /// <summary>
        /// The operator writes the model to the database; it is added to the cached
        /// UiAppearanceModels only when the result is DB_SUCCESSFULLY, and any other code is
        /// returned unchanged.
        /// </summary>
        public int AddUiAppearanceModel(DbAppearanceModel addModel)
        {
            var appearanceHelper = new AppearanceModelOperator();
            var result = appearanceHelper.AddAppearanceModel(addModel);
            if (result == DBErrorCode.DB_SUCCESSFULLY) UiAppearanceModels.Add(addModel);
            return result;
        }

        /// <summary>
        /// Same pattern for categories: the operator receives the parent as an untyped object, and
        /// only a successful add puts the category into UiCategories.
        /// </summary>
        public int AddUiCategory(DbUiCategory category, object parent)
        {
            var helper = new CategoryOperator();
            var reuslt = helper.AddCategory(category, parent);
            if (reuslt == DBErrorCode.DB_SUCCESSFULLY) UiCategories.Add(category);
            return reuslt;
        }

        /// <summary>
        /// Same pattern for pages, with the parent category given by id; success adds the page to
        /// UiPages.
        /// </summary>
        public int AddUiPage(DbUiPage page, int parentCateogryId)
        {
            var helper = new PageOperator();
            var reuslt = helper.AddPage(page, parentCateogryId);
            if (reuslt == DBErrorCode.DB_SUCCESSFULLY) UiPages.Add(page);
            return reuslt;
        }

        /// <summary>
        /// Same pattern for groups, with the parent page given by id; success adds the group to
        /// UiGroups.
        /// </summary>
        public int AddUiGroup(DbUiGroup group, int parentPageId)
        {
            var helper = new GroupOperator();
            var reuslt = helper.AddGroup(group, parentPageId);
            if (reuslt == DBErrorCode.DB_SUCCESSFULLY)
            {
                UiGroups.Add(group);
            }
            return reuslt;
        }

        /// <summary>
        /// Picks the operator from the runtime type of the argument, not from T. A null argument
        /// gives DB_OBJECT_INVALID.
        /// </summary>
        public int DeleteUiData<T>(T objectDelete) where T : UiBaseData
        {
            if (objectDelete == null) return DBErrorCode.DB_OBJECT_INVALID;
            if (objectDelete is DbAppearanceModel)
            {
                var helper = new AppearanceModelOperator();
                return helper.DeleteAppearanceModel(objectDelete as DbAppearanceModel);
            }
            if (objectDelete is DbUiCategory)
            {
                var helper = new CategoryOperator();
                return helper.DeleteCategory(objectDelete as DbUiCategory);
            }
            if (objectDelete is DbUiPage)
            {
                var helper = new PageOperator();
                return helper.DeletePage(objectDelete as DbUiPage);
            }
            if (objectDelete is DbUiGroup)
            {
                var helper = new GroupOperator();
                return helper.DeleteGroup(objectDelete as DbUiGroup);
            }
            // Any other UiBaseData type falls through to DB_FIELD_INVALID.
            return DBErrorCode.DB_FIELD_INVALID;
        }

        /// <summary>
        /// Same type dispatch as DeleteUiData, calling each operator's update method and returning
        /// its code.
        /// </summary>
        public int UpdateUiData<T>(T objectDelete) where T : UiBaseData
        {
            if (objectDelete == null) return DBErrorCode.DB_OBJECT_INVALID;
            if (objectDelete is DbAppearanceModel)
            {
                var helper = new AppearanceModelOperator();
                return helper.UpdateAppearanceModel(objectDelete as DbAppearanceModel);
            }
            if (objectDelete is DbUiCategory)
            {
                var helper = new CategoryOperator();
                return helper.UpdateCategory(objectDelete as DbUiCategory);
            }
            if (objectDelete is DbUiPage)
            {
                var helper = new PageOperator();
                return helper.UpdatePage(objectDelete as DbUiPage);
            }
            if (objectDelete is DbUiGroup)
            {
                var helper = new GroupOperator();
                return helper.UpdateGroup(objectDelete as DbUiGroup);
            }
            return DBErrorCode.DB_FIELD_INVALID;
        }

        /// <summary>
        /// Same type dispatch, calling each operator's MoveUp; the new ordering is decided by the
        /// operator.
        /// </summary>
        public int MoveUpUiData<T>(T objectDelete) where T : UiBaseData
        {
            if (objectDelete == null) return DBErrorCode.DB_OBJECT_INVALID;
            if (objectDelete is DbAppearanceModel)
            {
                var helper = new AppearanceModelOperator();
                return helper.MoveUp(objectDelete as DbAppearanceModel);
            }
            if (objectDelete is DbUiCategory)
            {
                var helper = new CategoryOperator();
                return helper.MoveUp(objectDelete as DbUiCategory);
            }
            if (objectDelete is DbUiPage)
            {
                var helper = new PageOperator();
                return helper.MoveUp(objectDelete as DbUiPage);
            }
            if (objectDelete is DbUiGroup)
            {
                var helper = new GroupOperator();
                return helper.MoveUp(objectDelete as DbUiGroup);
            }
            return DBErrorCode.DB_FIELD_INVALID;
        }

        /// <summary>
        /// Same type dispatch, calling each operator's MoveDown.
        /// </summary>
        public int MoveDownUiData<T>(T objectDelete) where T : UiBaseData 
        {
            if (objectDelete == null) return DBErrorCode.DB_OBJECT_INVALID;
            if (objectDelete is DbAppearanceModel)
            {
                var helper = new AppearanceModelOperator();
                return helper.MoveDown(objectDelete as DbAppearanceModel);
            }
            if (objectDelete is DbUiCategory)
            {
                var helper = new CategoryOperator();
                return helper.MoveDown(objectDelete as DbUiCategory);
            }
            if (objectDelete is DbUiPage)
            {
                var helper = new PageOperator();
                return helper.MoveDown(objectDelete as DbUiPage);
            }
            if (objectDelete is DbUiGroup)
            {
                var helper = new GroupOperator();
                return helper.MoveDown(objectDelete as DbUiGroup);
            }
            return DBErrorCode.DB_FIELD_INVALID;
        }

        /// <summary>
        /// Returns one more than the largest stored appearance model Id, or 1 when the table is
        /// empty. For stored ids 3 and 7 it returns 8.
        /// </summary>
        public int GetMaxModelId()
        {
            var result = 1;
            var ids = from model in _entities.UiAppearanceModelEntities select model.Id;
            if (ids.Any())
            {
                result = ids.Max() + 1;
            }else result = 1;
            return result;
        }
    }
}
