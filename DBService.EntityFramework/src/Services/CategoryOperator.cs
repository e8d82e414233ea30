using System;
using System.Collections.Generic;
using System.Linq;
using DBService.DBData;
using DBService.Entities;
using System.Threading.Tasks;
using LogBuilder = DotNet.Log4Net.LogBuilder;
namespace DBService.Services
{
    
    /// <summary>
    /// Keeps the categories under each appearance model or parent category in a single order. Each
    /// link row holds an Index, and the siblings of one parent are meant to be numbered 0, 1, 2 and
    /// so on without gaps, so every add, delete, move and paste here shifts sibling indexes to
    /// match.
    /// </summary>
    public class CategoryOperator : OperatorBase, ICategoryOperator
    {
        /// <summary>
        /// Direction codes passed to CanMove.
        /// </summary>
        const int Up = 0;
        const int Down = 1;
        /// <summary>
        /// Can not Null
        /// </summary>
        /// <typeparam name="T">DbUiCategory or DbAppearanceModel</typeparam>
        /// <param name="category"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        public int AddCategory<T>(DbUiCategory category, T parent) 
        {
            // A null parent is rejected before anything is written.
            if(null == parent)
                return Common.DBErrorCode.DB_FAILED;
            int ret = Common.DBErrorCode.DB_SUCCESSFULLY;
            try
            {
                UiCategoryEntity entity = DbDataConvert.Convert(category);
                if (null == entity)
                    return Common.DBErrorCode.DB_OBJECT_INVALID;
                this._entities.UiCategoryEntities.Add(entity);
                // Saves at once so the database assigns the new Id. The link row below needs that
                // Id as its CategoryId.
                this._entities.SaveChanges();
                // Copies the generated Id back to the caller's object so later calls on it refer
                // to the stored row.
                category.Id = entity.Id;
                // A parent of any other type still leaves the category saved, but with no link
                // row, so it sits outside any model or category.
                if ((parent) is DbAppearanceModel)
                {
                    AddCategoryModelLink(category, (parent as DbAppearanceModel).OnlyId);
                }
                else if ((parent) is DbUiCategory)
                {
                    AddCategorieslLink(category, (parent as DbUiCategory).Id);
                }
                ret = Common.DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception e)
            {
                LogBuilder.Logger.Error(string.Format("Error:\n{0}", e));
                // The exception is created here and not thrown, so callers only see the error
                // code.
                new ArgumentException("[Error]Add DbCategory exception: " + e.Message);
                ret = Common.DBErrorCode.DB_UNKNON_EXCEPTION;
            }
            return ret;
        }

        private int AddCategoryModelLink(DbUiCategory category, int appearanceModelId)
        {
            UiModelCategoryLinkEntity modelCategoryEntity = new UiModelCategoryLinkEntity();
            var modelCategoryEntities = this._entities.UiModelCategoryLinkEntities.Where(x => x.ModelOnlyId == appearanceModelId);
            int len = modelCategoryEntities.Count();
            modelCategoryEntity.CategoryId = category.Id;
            modelCategoryEntity.ModelOnlyId = appearanceModelId;
            // The new category goes at the end of the model's list. With three existing links
            // indexed 0 to 2, the count is 3, which becomes the next index.
            modelCategoryEntity.Index = len;
            this._entities.UiModelCategoryLinkEntities.Add(modelCategoryEntity);
            this._entities.SaveChanges();
            return Common.DBErrorCode.DB_SUCCESSFULLY;
        }

        private int AddCategorieslLink(DbUiCategory category, int parentCategoryId)
        {
            UiCategoriesLinkEntity categoryEntity = new UiCategoriesLinkEntity();
            var categoryEntities = this._entities.UiCategoriesLinkEntities.Where(x => x.ParentId == parentCategoryId);
            int len = categoryEntities.Count();
            categoryEntity.ChildId = category.Id;
            categoryEntity.ParentId = parentCategoryId;
            // Appends after the existing children. The count equals the next free index only while
            // the siblings are numbered from 0 without gaps.
            categoryEntity.Index = len ;
            this._entities.UiCategoriesLinkEntities.Add(categoryEntity);
            this._entities.SaveChanges();
            return Common.DBErrorCode.DB_SUCCESSFULLY;
        }

        /// <summary>
        /// Update table UiCategoryEntity 's record
        /// </summary>
        /// <param name="category">new category, id must valid</param>
        /// <returns></returns>
        public int UpdateCategory(DbUiCategory category) 
        {
            // There is no try block here, so a database exception reaches the caller.
            UiCategoryEntity categoryEntity = this._entities.UiCategoryEntities.FirstOrDefault(x => x.Id == category.Id);
            if (null == categoryEntity)
                return Common.DBErrorCode.DB_OBJECT_NOEXIST;
            // Id is the lookup key and is rewritten with the same value. Only names, descriptions
            // and visibility actually change.
            categoryEntity.Id = category.Id;
            categoryEntity.NameCn = category.NameCn;
            categoryEntity.NameEn = category.NameEn;
            categoryEntity.DescriptionCn = category.DescriptionCn;
            categoryEntity.DescriptionEn = category.DescriptionEn;
            categoryEntity.Visible = category.Visible;
            this._entities.SaveChanges();
            return Common.DBErrorCode.DB_SUCCESSFULLY;
        }

        /// <summary>
        /// delete category from DB, and clean all child and updata the index
        /// </summary>
        /// <param name="category">delete category, its child categories and pages are deleted too</param>
        /// <returns></returns>
        public int  DeleteCategory(DbUiCategory category)
        {
            int ret;
            try
            {
                //find delete category entity by Only-ID
                IQueryable<UiCategoryEntity> deleteEntities = _entities.UiCategoryEntities.Where(x => x.Id == category.Id);
                // An Id with no matching row is reported as not existing, before any link is
                // touched.
                if (!(deleteEntities.Any()))
                    return Common.DBErrorCode.DB_OBJECT_NOEXIST;

                UiCategoryEntity deleteCategory = deleteEntities.FirstOrDefault();
                if (null == deleteCategory)
                    return Common.DBErrorCode.DB_OBJECT_INVALID;

                //delete self-connect table record
                IQueryable<UiModelCategoryLinkEntity> modelCategoryEntities = _entities.UiModelCategoryLinkEntities.Where(x => x.CategoryId == deleteCategory.Id);
                if (modelCategoryEntities.Any())
                {
                    // Only the first model link of the category is removed.
                    _entities.UiModelCategoryLinkEntities.Remove(modelCategoryEntities.FirstOrDefault());
                }

                //delete parent-connect table record
                UiCategoriesLinkEntity parentLink = _entities.UiCategoriesLinkEntities.FirstOrDefault(x => x.ChildId == deleteCategory.Id);
                if (null != parentLink)
                    _entities.UiCategoriesLinkEntities.Remove(parentLink);

                //delete child-connect table record
                IQueryable<UiCategoriesLinkEntity> settingLinkCategories = _entities.UiCategoriesLinkEntities.Where(x => x.ParentId == deleteCategory.Id);
                if (settingLinkCategories.Any())
                {
                    // Direct children and their link rows are removed here, after their own
                    // sub-categories and pages.
                    foreach (var categorylink in settingLinkCategories)
                    {
                        //delete child at UiCategoryEntity
                        UiCategoryEntity settingCategory = _entities.UiCategoryEntities.FirstOrDefault(x => x.Id == categorylink.ChildId);
                        RemoveChildTree(categorylink.ChildId);
                        _entities.UiCategoryEntities.Remove(settingCategory);
                        //delete child-connect table record
                        _entities.UiCategoriesLinkEntities.Remove(categorylink);
                    }
                }

                //delete child-page table record
                IQueryable<UiCategoryPageLinkEntity> settingLinkPages = _entities.UiCategoryPageLinkEntities.Where(x => x.CategoryId == deleteCategory.Id);
                if (settingLinkPages.Any())
                {
                    foreach (var categoryPagelink in settingLinkPages)
                    {
                        //delete page at UiPageEntity
                        UiPageEntity settingPage = _entities.UiPageEntities.FirstOrDefault(x => x.Id == categoryPagelink.PageId);
                        _entities.UiPageEntities.Remove(settingPage);
                        //delete child-connect table record
                        _entities.UiCategoryPageLinkEntities.Remove(categoryPagelink);
                    }
                }

                _entities.UiCategoryEntities.Remove(deleteCategory);
                // This runs before SaveChanges, so the link rows removed above are still in the
                // database and can still be found by its queries. That is how it learns the
                // deleted category's old index and parent. Saving first would leave it nothing to
                // find, and the gap in the sibling order would never close.
                UpdateIndexAfterDelete(deleteCategory);
                this._entities.SaveChanges();
                // Keeps the caller's in-memory model list in step, but only after the database
                // save has succeeded.
                if(null != category.Parent
                    && category.Parent is DbAppearanceModel)
                {
                    (category.Parent as DbAppearanceModel).Categories.Remove(category);
                }
                // On success the method returns DB_SUCCESSFULLY below, whatever this value holds.
                ret = Common.DBErrorCode.DB_SUCCESSFULLY;
            }
            catch
            {
                // Any failure is reported as an error code, and the pending removals and index
                // shifts are set back in the shared context so a later SaveChanges does not
                // commit them.
                foreach (var entry in _entities.ChangeTracker.Entries().Where(x => x.State == System.Data.Entity.EntityState.Deleted
                    || (x.State == System.Data.Entity.EntityState.Modified && (x.Entity is UiCategoriesLinkEntity || x.Entity is UiModelCategoryLinkEntity))).ToList())
                {
                    entry.State = System.Data.Entity.EntityState.Unchanged;
                }
                return Common.DBErrorCode.DB_UNKNON_EXCEPTION;
            }

            return Common.DBErrorCode.DB_SUCCESSFULLY;
        }

        /// <summary>
        /// remove sub-categories and pages below a category, with their link records
        /// </summary>
        /// <param name="categoryId">category whose descendants are removed</param>
        private void RemoveChildTree(int categoryId)
        {
            foreach (var link in _entities.UiCategoriesLinkEntities.Where(x => x.ParentId == categoryId).ToList())
            {
                RemoveChildTree(link.ChildId);
                _entities.UiCategoryEntities.Remove(_entities.UiCategoryEntities.FirstOrDefault(x => x.Id == link.ChildId));
                _entities.UiCategoriesLinkEntities.Remove(link);
            }
            foreach (var pageLink in _entities.UiCategoryPageLinkEntities.Where(x => x.CategoryId == categoryId).ToList())
            {
                _entities.UiPageEntities.Remove(_entities.UiPageEntities.FirstOrDefault(x => x.Id == pageLink.PageId));
                _entities.UiCategoryPageLinkEntities.Remove(pageLink);
            }
        }

        /// <summary>
        /// move UiCategory's index num up
        /// </summary>
        /// <param name="category">search catagory by Only-ID, and all member is can't be null</param>
        /// <returns></returns>
        public int MoveUp(DbUiCategory category)
        {
            object parentEntity = GetParent(category);  //UiCategoryEntity or UiAppearanceModelEntity
            if (null == parentEntity)
                return Common.DBErrorCode.DB_OBJECT_INVALID;
            // Model parents and category parents keep their order in different link tables, so
            // each needs its own branch.
            if (parentEntity is UiAppearanceModelEntity)
            {
                //get model-category connect record by Only-ID, and get it's Index member
                UiModelCategoryLinkEntity currentModelCategoryLink = _entities.UiModelCategoryLinkEntities.FirstOrDefault(x => x.CategoryId == category.Id);
                // The link row is dereferenced here, so a category with no model link fails before
                // the check further down.
                int indexCurrentModelCategoryLink = currentModelCategoryLink.Index;
                //verify category if or not can move up
                if (false == CanMove(category, Up))
                {
                    return Common.DBErrorCode.DB_FAILED;
                }
                //get up category connect record
                UiModelCategoryLinkEntity modelCategoryEntity = _entities.UiModelCategoryLinkEntities.FirstOrDefault(x => x.ModelOnlyId == currentModelCategoryLink.ModelOnlyId && x.Index == currentModelCategoryLink.Index - 1);
                //check or not exist use online 
                if (null == currentModelCategoryLink || null == modelCategoryEntity)
                {
                    return Common.DBErrorCode.DB_OBJECT_INVALID;
                }
                //exchange category index
                currentModelCategoryLink.Index -= 1;
                modelCategoryEntity.Index += 1;
                _entities.SaveChanges();
            }
            else if (parentEntity is UiCategoryEntity)
            {
                //get category-category connect record by Only-ID, and get it's Index member
                UiCategoriesLinkEntity currentCategoryLink = _entities.UiCategoriesLinkEntities.FirstOrDefault(x => x.ChildId == category.Id);
                int indexCurrentCategoryLink = currentCategoryLink.Index;
                //verify category if or not can move up
                if (false == CanMove(category, Up))
                {
                    return Common.DBErrorCode.DB_FAILED;
                }
                //get up category connect record
                UiCategoriesLinkEntity categoryEntity = _entities.UiCategoriesLinkEntities.FirstOrDefault(x => x.ParentId == currentCategoryLink.ParentId && x.Index == indexCurrentCategoryLink - 1);
                //check or not exist use online 
                if (null == currentCategoryLink || null == categoryEntity) 
                    return Common.DBErrorCode.DB_OBJECT_INVALID;
                //exchange category index
                currentCategoryLink.Index -= 1;
                categoryEntity.Index += 1;
                _entities.SaveChanges();
            }
            return Common.DBErrorCode.DB_SUCCESSFULLY;
        }

        /// <summary>
        /// move UiCategory's index num down
        /// </summary>
        /// <param name="category">search catagory by Only-ID, and all member is can't be null</param>
        /// <returns></returns>
        public int MoveDown(DbUiCategory category)
        {
            object parentEntity = GetParent(category);  //UiCategoryEntity or UiAppearanceModelEntity
            if (null == parentEntity)
                return Common.DBErrorCode.DB_OBJECT_INVALID;
            if (parentEntity is UiAppearanceModelEntity)
            {
                //get model-category connect record by Only-ID, and get it's Index member
                UiModelCategoryLinkEntity currentModelCategoryLink = _entities.UiModelCategoryLinkEntities.FirstOrDefault(x => x.CategoryId == category.Id);
                int indexCurrentModelCategoryLink = currentModelCategoryLink.Index;
                //verify category if or not can move down
                if(false == CanMove(category, Down))
                {
                    return Common.DBErrorCode.DB_FAILED;
                }
                //get down category connect record
                UiModelCategoryLinkEntity modelCategoryEntity = _entities.UiModelCategoryLinkEntities.FirstOrDefault(x => x.ModelOnlyId == currentModelCategoryLink.ModelOnlyId && x.Index == indexCurrentModelCategoryLink + 1);
                //check or not exist use online 
                if (null == currentModelCategoryLink || null == modelCategoryEntity) 
                {
                    return Common.DBErrorCode.DB_OBJECT_INVALID;
                }
                //exchange category index
                currentModelCategoryLink.Index += 1;
                modelCategoryEntity.Index -= 1;
                _entities.SaveChanges();

            }
            else if (parentEntity is UiCategoryEntity)
            {
                //get category-category connect record by Only-ID, and get it's Index member
                UiCategoriesLinkEntity currentCategoryLink = _entities.UiCategoriesLinkEntities.FirstOrDefault(x => x.ChildId == category.Id);
                int indexCurrentCategoryLink = currentCategoryLink.Index;
                //verify category if or not can move down
                if (false == CanMove(category, Down))
                {
                    return Common.DBErrorCode.DB_FAILED;
                }
                //get down category connect record
                UiCategoriesLinkEntity categoryEntity = _entities.UiCategoriesLinkEntities.FirstOrDefault(x => x.ParentId == currentCategoryLink.ParentId && x.Index == indexCurrentCategoryLink + 1);
                //check or not exist use online 
                if (null == currentCategoryLink || null == categoryEntity)
                    return Common.DBErrorCode.DB_OBJECT_INVALID;
                //exchange category index
                currentCategoryLink.Index += 1;
                categoryEntity.Index -= 1;
                _entities.SaveChanges();
            }
            return Common.DBErrorCode.DB_SUCCESSFULLY;
        }

        /// <summary>
        /// read all record of UiCategoryEntity
        /// </summary>
        /// <returns>UiCategoryEntity's all category object set</returns>
        public ICollection<DbUiCategory> LoadbUiCategories()
        {
            List<DbUiCategory> categories = new List<DbUiCategory>();
            // Rows are read without tracking, so changes to the returned objects are not written
            // by a later SaveChanges.
            foreach (UiCategoryEntity entity in _entities.UiCategoryEntities.AsNoTracking())
            {
                if (null == entity)
                    continue;
                categories.Add(DbDataConvert.Convert(entity));
            }
            return categories;
        }

        /// <summary>
        /// update DB index after delete
        /// </summary>
        /// <param name="entity">is will be deleate UiCategoryEntity, and is not null</param>
        /// <returns></returns>
        private int UpdateIndexAfterDelete(UiCategoryEntity entity)
        {
            try
            {
                //Find the Entity that to be deleted from the connection table
                IQueryable<UiCategoriesLinkEntity> categoryEntities = _entities.UiCategoriesLinkEntities.Where(x => x.ChildId == entity.Id);
                // A category is either in the category link table or in the model link table. The
                // category link is tried first.
                if (categoryEntities.Any())
                {
                    //Find out the current index of the connection table
                    UiCategoriesLinkEntity nowLinkEntit = categoryEntities.FirstOrDefault();
                    int nowIndex = nowLinkEntit.Index;
                    IQueryable<UiCategoriesLinkEntity> brotherEntities = _entities.UiCategoriesLinkEntities.Where(x => x.ParentId == nowLinkEntit.ParentId);
                    //update all index
                    Parallel.ForEach(brotherEntities, brotherEntity =>
                    {
                        // Closes the gap left by the deleted category. With siblings 0, 1, 2, 3
                        // and index 1 deleted, the old 2 and 3 become 1 and 2. Lower indexes keep
                        // their values.
                        if (brotherEntity.Index > nowIndex)
                        {
                            brotherEntity.Index -= 1;
                        }
                    });
                    return Common.DBErrorCode.DB_SUCCESSFULLY;
                }
                //If not, query modelCategory table
                IQueryable<UiModelCategoryLinkEntity> modelCategoryEntities = _entities.UiModelCategoryLinkEntities.Where(x => x.CategoryId == entity.Id);
                if (modelCategoryEntities.Any())
                {
                    UiModelCategoryLinkEntity nowLinkEntit = modelCategoryEntities.FirstOrDefault();
                    int nowIndex = nowLinkEntit.Index;
                    // The sibling set is all links of the same model.
                    IQueryable<UiModelCategoryLinkEntity> brotherEntities = _entities.UiModelCategoryLinkEntities.Where(x => x.ModelOnlyId == modelCategoryEntities.FirstOrDefault().ModelOnlyId);
                    Parallel.ForEach(brotherEntities, brotherEntity =>
                    {
                        if (brotherEntity.Index > nowIndex)
                        {
                            brotherEntity.Index -= 1;
                        }
                    });
                }
                return Common.DBErrorCode.DB_SUCCESSFULLY;
            }
            catch
            {
                return Common.DBErrorCode.DB_UNKNON_EXCEPTION;
            }
        }

        /// <summary>
        /// get parent of category
        /// </summary>
        /// <param name="category">can't be null, and all member is can't be null</param>
        /// <returns>UiAppearanceModelEntity or UiCategoryEntity</returns>
        private object GetParent(DbUiCategory category)
        {
            object result = null;
            if (null == category)
                return result;
            // A model link is looked for first. If a category has one, it counts as top-level even
            // when a category link also exists.
            UiModelCategoryLinkEntity modelCategoryLink = _entities.UiModelCategoryLinkEntities.FirstOrDefault(x => x.CategoryId == category.Id);
            if (null == modelCategoryLink)
            {
                UiCategoriesLinkEntity categoriesLink = _entities.UiCategoriesLinkEntities.FirstOrDefault(x => x.ChildId == category.Id);
                if (null == categoriesLink)
                    return result;
                UiCategoryEntity entity = _entities.UiCategoryEntities.FirstOrDefault(x => x.Id == categoriesLink.ParentId);
                return entity;
            }
            else
            {
                UiAppearanceModelEntity entity = _entities.UiAppearanceModelEntities.FirstOrDefault(x => x.Id == modelCategoryLink.ModelOnlyId);
                return entity;
            }
        }

        /// <summary>
        /// verify can not category if or not can move or not
        /// </summary>
        /// <param name="category">can't be null, and all member is can't be null</param>
        /// <param name="moveType">up or down</param>
        /// <returns></returns>
        private bool CanMove(DbUiCategory category, int moveType)
        {
            if (null == category)
                return false;
            // The parent type decides which link table holds the index.
            object parentEntity = GetParent(category);  //UiCategoryEntity or UiAppearanceModelEntity
            if (null == parentEntity)
                return false;
            // Index 0 is the first position, so nothing can move above it.
            if (moveType == Up)
            {
                if (parentEntity is UiAppearanceModelEntity)
                {
                    UiModelCategoryLinkEntity currentModelCategoryLink = _entities.UiModelCategoryLinkEntities.FirstOrDefault(x => x.CategoryId == category.Id);
                    int currentIndex = currentModelCategoryLink.Index;
                    if (currentIndex <= 0)
                    {
                        return false;
                    }
                }
                else if (parentEntity is UiCategoryEntity)
                {
                    UiCategoriesLinkEntity currentCategorieslLink = _entities.UiCategoriesLinkEntities.FirstOrDefault(x => x.ChildId == category.Id);
                    int currentIndex = currentCategorieslLink.Index;
                    if (currentIndex <= 0)
                    {
                        return false;
                    }
                }
            }
            else if (moveType == Down)
            {
                if (parentEntity is UiAppearanceModelEntity)
                {
                    UiModelCategoryLinkEntity currentModelCategoryLink = _entities.UiModelCategoryLinkEntities.FirstOrDefault(x => x.CategoryId == category.Id);
                    List<int> modelCategoryLinkIndexs = _entities.UiModelCategoryLinkEntities.Where(x => x.ModelOnlyId == currentModelCategoryLink.ModelOnlyId).Select(m => m.Index).ToList();
                    // The last sibling holds the highest index, so it cannot move down. With
                    // siblings 0 to 4, index 4 is rejected.
                    int maxIndex = modelCategoryLinkIndexs.Max();
                    if(maxIndex == currentModelCategoryLink.Index)
                        return false;
                }
                else if (parentEntity is UiCategoryEntity)
                {
                    UiCategoriesLinkEntity currentCategorieslLink = _entities.UiCategoriesLinkEntities.FirstOrDefault(x => x.ChildId == category.Id);
                    List<int> categoriesLinkIndexs = _entities.UiCategoriesLinkEntities.Where(x => x.ParentId == currentCategorieslLink.ParentId).Select(m => m.Index).ToList();
                    int maxIndex = categoriesLinkIndexs.Max();
                    if (maxIndex == currentCategorieslLink.Index)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// model paste category
        /// </summary>
        /// <param name="model"></param>
        /// <param name="pastecategory"></param>
        public void PasteUiCategory(DbAppearanceModel model, DbUiCategory pastecategory)
        {
            //append new model-category connect record
            if (null == pastecategory)
                return;
            UiModelCategoryLinkEntity modelCategoryEntity = new UiModelCategoryLinkEntity();
            // The model's OnlyId is used as the ModelOnlyId key here, as in AddCategory.
            var modelCategoryEntities = this._entities.UiModelCategoryLinkEntities.Where(x => x.ModelOnlyId == model.OnlyId);
            int len = modelCategoryEntities.Count();
            modelCategoryEntity.CategoryId = pastecategory.Id;
            modelCategoryEntity.ModelOnlyId = model.OnlyId;
            // Appends the pasted category at the end of the target model's list.
            modelCategoryEntity.Index = len;
            this._entities.UiModelCategoryLinkEntities.Add(modelCategoryEntity);
            //remove category-category connet record
            UiCategoriesLinkEntity categoryLink = _entities.UiCategoriesLinkEntities.FirstOrDefault(x => x.ChildId == pastecategory.Id);
            if (null != categoryLink)
            {
                // The old index and parent are read before the link is removed, because they are
                // needed to close the gap among the former siblings.
                int nowIndex = categoryLink.Index;
                int oldParentId = categoryLink.ParentId;
                _entities.UiCategoriesLinkEntities.Remove(categoryLink);
                //update all-connect index
                IQueryable<UiCategoriesLinkEntity> brotherEntities = _entities.UiCategoriesLinkEntities.Where(x => x.ParentId == oldParentId);
                // The former siblings below the removed position shift up by one, as in a delete.
                Parallel.ForEach(brotherEntities, brotherEntity =>
                {
                    if (brotherEntity.Index > nowIndex)
                    {
                        brotherEntity.Index -= 1;
                    }
                });
            }
            else
            {
                //remove old model-category connect record
                UiModelCategoryLinkEntity oldModelLink = _entities.UiModelCategoryLinkEntities.FirstOrDefault(x => x.CategoryId == pastecategory.Id);
                if (null != oldModelLink)
                {
                    int oldIndex = oldModelLink.Index;
                    _entities.UiModelCategoryLinkEntities.Remove(oldModelLink);
                    IQueryable<UiModelCategoryLinkEntity> oldBrothers = _entities.UiModelCategoryLinkEntities.Where(x => x.ModelOnlyId == oldModelLink.ModelOnlyId);
                    Parallel.ForEach(oldBrothers, brotherEntity =>
                    {
                        if (brotherEntity.Index > oldIndex)
                        {
                            brotherEntity.Index -= 1;
                        }
                    });
                    if (oldModelLink.ModelOnlyId == modelCategoryEntity.ModelOnlyId)
                        modelCategoryEntity.Index -= 1;
                }
            }
            // The new model link, the removed category link and the index shifts are all written
            // in one save.
            this._entities.SaveChanges();
        }

        /// <summary>
        /// category paste category
        /// </summary>
        /// <param name="selectcategory"></param>
        /// <param name="pastecategory"></param>
        public void PasteUiCategory(DbUiCategory selectcategory, DbUiCategory pastecategory)
        {
            if (null == pastecategory)
                return;
            //remove pastecategory old-connect table record
            UiCategoriesLinkEntity currentCategoryLink = _entities.UiCategoriesLinkEntities.FirstOrDefault(x => x.ChildId == pastecategory.Id);
            // A category with no parent-category link is assumed to hang directly under a model.
            if (null != currentCategoryLink)
            {
                int nowIndex = currentCategoryLink.Index;
                _entities.UiCategoriesLinkEntities.Remove(currentCategoryLink);
                //update old-brothers index
                IQueryable<UiCategoriesLinkEntity> brotherEntities = _entities.UiCategoriesLinkEntities.Where(x => x.ParentId == currentCategoryLink.ParentId);
                Parallel.ForEach(brotherEntities, brotherEntity =>
                {
                    if (brotherEntity.Index > nowIndex)
                    {
                        brotherEntity.Index -= 1;
                    }
                });
            }
            else
            {
                //remove pastecategory old-connect table record
                UiModelCategoryLinkEntity currentModelCategoryLink = _entities.UiModelCategoryLinkEntities.FirstOrDefault(x => x.CategoryId == pastecategory.Id);
                // This is dereferenced without a check, so a category with neither kind of link
                // throws here.
                int nowIndex = currentModelCategoryLink.Index;
                _entities.UiModelCategoryLinkEntities.Remove(currentModelCategoryLink);
                //update old-brothers index
                IQueryable<UiModelCategoryLinkEntity> brotherEntities = _entities.UiModelCategoryLinkEntities.Where(x => x.ModelOnlyId == currentModelCategoryLink.ModelOnlyId);
                Parallel.ForEach(brotherEntities, brotherEntity =>
                {
                    if (brotherEntity.Index > nowIndex)
                    {
                        brotherEntity.Index -= 1;
                    }
                });
            }
            // The new parent's children other than the pasted category are counted, and the pasted
            // category is appended at index equal to that count.
            UiCategoriesLinkEntity categoriesLink = new UiCategoriesLinkEntity();
            var categoryEntities = this._entities.UiCategoriesLinkEntities.Where(x => x.ParentId == selectcategory.Id && x.ChildId != pastecategory.Id);
            int len = categoryEntities.Count();
            categoriesLink.ChildId = pastecategory.Id;
            categoriesLink.ParentId = selectcategory.Id;
            categoriesLink.Index = len ;
            this._entities.UiCategoriesLinkEntities.Add(categoriesLink);
            // The removal, the sibling shifts and the new link are written together.
            this._entities.SaveChanges();
        }

    }
}
