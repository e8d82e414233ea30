/*
 * Adds, edits, orders and moves UI pages through the shared _entities context. A page belongs to a
 * category through a UiCategoryPageLinkEntities row whose Index is its zero-based position among
 * that category's pages. AddPage and PasteUiPage append at the category's current link count,
 * while DeletePage and PasteUiPage close the gap by decrementing every later sibling. MoveUp and
 * MoveDown first ask CanMove whether the page already sits at an end, then swap Index with the
 * neighbour one step away. Results come back as DBErrorCode integers, except from LoadPages and
 * PasteUiPage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DBService.DBData;
using System.Threading.Tasks;
using DBService.Entities;
using DBService.Common;
using LogBuilder = DotNet.Log4Net.LogBuilder;
using System.Collections;

namespace DBService.Services
{
    public class PageOperator : OperatorBase, IPageOperator
    {
        #region Fields

        /// <summary>
        /// Move directions passed to CanMove; CanMove treats any value other than Up as a downward
        /// move.
        /// </summary>
        const int Up = 0;       // 向上移动
        const int Down = 1;     // 向下移动

        #endregion

        #region Constructor

        public PageOperator()
        {
        }

        #endregion

        #region 增删改查

        /// <summary>
        /// 向数据库中添加页面
        /// </summary>
        /// <param name="uiPage"></param>
        /// <returns></returns>
        public int AddPage(DbUiPage uiPage, int parentCategoryId)
        {
            int result = DBErrorCode.DB_SUCCESSFULLY;
            try
            {
                UiPageEntity pageEntity = DbDataConvert.Convert(uiPage);
                // A page that converts to null is rejected before anything is added or saved.
                if (pageEntity == null)
                {
                    return DBErrorCode.DB_OBJECT_INVALID;
                }
                _entities.UiPageEntities.Add(pageEntity);
                // This first save stores the page, so pageEntity.Id can then be copied back to
                // uiPage and used as the link row's PageId.
                _entities.SaveChanges();
                uiPage.Id = pageEntity.Id;

                // 更新页面和目录的连接表
                UiCategoryPageLinkEntity linkEntity = new UiCategoryPageLinkEntity();
                var brotherLinkEntities = _entities.UiCategoryPageLinkEntities.Where(x => x.CategoryId == parentCategoryId);
                // Example: a category whose links hold indexes 0, 1 and 2 has a count of 3, so the
                // new page gets Index 3, one past the last.
                int nowIndex = brotherLinkEntities.Count();         // 计算放到目录结尾处的Index

                linkEntity.CategoryId = parentCategoryId;
                linkEntity.PageId = uiPage.Id;
                linkEntity.Index = nowIndex;
                _entities.UiCategoryPageLinkEntities.Add(linkEntity);
                // The page row was already stored by the first save, so an exception here returns
                // DB_UNKNON_EXCEPTION while that row stays in the database.
                _entities.SaveChanges();
            }
            catch (System.Exception ex)
            {
                LogBuilder.Logger.Error(string.Format(@"Error:
{0}", ex));
                Exception exception = new ArgumentException("[Error]Add DbCategory exception: " + ex.Message);
                result = DBErrorCode.DB_UNKNON_EXCEPTION;
            }

            return result;
        }

        /// <summary>
        /// 删除页面
        /// </summary>
        /// <param name="uiPage"></param>
        /// <returns></returns>
        public int DeletePage(DbUiPage uiPage)
        {
            int result = DBErrorCode.DB_SUCCESSFULLY;
            try
            {
                var deleteCategorys = _entities.UiPageEntities.Where(x => x.Id == uiPage.Id);
                // A page id with no stored row yields DB_OBJECT_NOEXIST and changes nothing.
                if (!deleteCategorys.Any())
                {
                    return DBErrorCode.DB_OBJECT_NOEXIST;
                }

                UiPageEntity deleteCategory = deleteCategorys.FirstOrDefault();
                if (deleteCategory == null)
                {
                    return DBErrorCode.DB_OBJECT_INVALID;
                }

                // 【1】从链接表中删除
                var linkCategorys = _entities.UiCategoryPageLinkEntities.Where(x => x.PageId == deleteCategory.Id);
                if (linkCategorys.Any())
                {
                    // Only the first link row found for the page is marked for removal.
                    _entities.UiCategoryPageLinkEntities.Remove(linkCategorys.FirstOrDefault());
                }

                // 【2】从 Page-Group 链接表种删除连接；并且从Groups表中删除Group纪录
                var groupLinks = _entities.UiPageGroupLinkEntities.Where(x => x.PageId == deleteCategory.Id);
                if (groupLinks.Any())
                {
                    // Each page-group link takes its group row with it; these removals, like the
                    // others, stay pending until the single SaveChanges below.
                    foreach (var pageGrouplink in groupLinks)
                    {
                        var groupEntity = _entities.UiGroupEntities.Where(x => x.Id == pageGrouplink.GroupId).FirstOrDefault();

                        _entities.UiGroupEntities.Remove(groupEntity);
                        _entities.UiPageGroupLinkEntities.Remove(pageGrouplink);
                    }
                }

                // 【3】从 Page列表中删除
                _entities.UiPageEntities.Remove(deleteCategory);

                // 【4】Update
                UpdateIndexAfterDelete(deleteCategory);

                // 保存数据
                _entities.SaveChanges();

                // 在DataModel中删除
                if (uiPage.Parent != null && uiPage.Parent is DbUiCategory)
                {
                    (uiPage.Parent as DbUiCategory).Pages.Remove(uiPage);
                }

                result = DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (System.Exception ex)
            {
                // Any failure after earlier Remove calls is logged and the pending changes are
                // rolled back in the shared context so a later SaveChanges does not commit them.
                LogBuilder.Logger.Error(string.Format(@"Error:
{0}", ex));
                // The entries are copied to a list first, because changing their State alters the
                // tracker's set while it is being walked.
                foreach (var entry in _entities.ChangeTracker.Entries().ToList())
                {
                    if (entry.State == System.Data.Entity.EntityState.Added)
                    {
                        entry.State = System.Data.Entity.EntityState.Detached;
                    }
                    else if (entry.State == System.Data.Entity.EntityState.Modified || entry.State == System.Data.Entity.EntityState.Deleted)
                    {
                        // Modified and Deleted entries get their original values back and become
                        // Unchanged, so the removals above are not saved by a later SaveChanges;
                        // Added entries are detached instead.
                        entry.CurrentValues.SetValues(entry.OriginalValues);
                        entry.State = System.Data.Entity.EntityState.Unchanged;
                    }
                }
                return DBErrorCode.DB_UNKNON_EXCEPTION;
            }

            return DBErrorCode.DB_SUCCESSFULLY;
        }

        /// <summary>
        /// 编辑页面
        /// </summary>
        /// <param name="uiPage"></param>
        /// <returns></returns>
        public int UpdatePage(DbUiPage uiPage)
        {
            // No try block here: a missing page returns DB_OBJECT_NOEXIST, and any SaveChanges
            // exception reaches the caller.
            UiPageEntity uiPageEntity = _entities.UiPageEntities.FirstOrDefault(x => x.Id == uiPage.Id);
            if (uiPageEntity == null) return DBErrorCode.DB_OBJECT_NOEXIST;

            uiPageEntity.Id = uiPage.Id;
            uiPageEntity.NameCn = uiPage.NameCn;
            uiPageEntity.NameEn = uiPage.NameEn;
            uiPageEntity.DescriptionCn = uiPage.DescriptionCn;
            uiPageEntity.DescriptionEn = uiPage.DescriptionEn;
            uiPageEntity.Visible = uiPage.Visible;
            uiPageEntity.Type = (int)uiPage.DisplayType;

            _entities.SaveChanges();

            return DBErrorCode.DB_SUCCESSFULLY;
        }

        #endregion

        /// <summary>
        /// 向上移动
        /// </summary>
        /// <param name="uiPage"></param>
        /// <returns></returns>
        public int MoveUp(DbUiPage uiPage)
        {
            //【1】判断页面是否可以向上移动
            UiCategoryPageLinkEntity modelCategoryLink = _entities.UiCategoryPageLinkEntities.FirstOrDefault(x => x.PageId == uiPage.Id);
            // The page's current position is read before the bound check; CanMove reads the same
            // link row again by PageId.
            int indexCurrentModelCategoryLink = modelCategoryLink.Index;

            if (!this.CanMove(uiPage, Up))
            {
                return DBErrorCode.DB_FAILED;
            }

            //【2】移动
            if (null != uiPage.Parent)
            {
                int categoryid = (uiPage.Parent as DbUiCategory).Id;
                // The neighbour is the link in the same category whose Index is one lower.
                UiCategoryPageLinkEntity upCategoryPageLink = _entities.UiCategoryPageLinkEntities.FirstOrDefault(x => x.CategoryId == categoryid && x.Index == (indexCurrentModelCategoryLink - 1));

                if (modelCategoryLink == null || upCategoryPageLink == null)
                {
                    return DBErrorCode.DB_OBJECT_INVALID;
                }

                // Example: the page at Index 2 and its neighbour at 1 become 1 and 2, and one
                // SaveChanges stores both changes together.
                modelCategoryLink.Index -= 1;
                upCategoryPageLink.Index += 1;

                _entities.SaveChanges();
            }

            return DBErrorCode.DB_SUCCESSFULLY;
        }

        /// <summary>
        /// 向下移动
        /// </summary>
        /// <param name="uiPage"></param>
        /// <returns></returns>
        public int MoveDown(DbUiPage uiPage)
        {
            //【1】判断页面是否可以向下移动
            UiCategoryPageLinkEntity currentCategoryPageLink = _entities.UiCategoryPageLinkEntities.FirstOrDefault(x => x.PageId == uiPage.Id);
            // Mirrors MoveUp: the position is read first, then CanMove checks that the page does
            // not already hold the highest index; the neighbour below is the one at Index plus
            // one.
            int indexCurrentModelCategoryLink = currentCategoryPageLink.Index;

            if (!this.CanMove(uiPage, Down))
            {
                return DBErrorCode.DB_FAILED;
            }

            //【2】移动
            if (null != uiPage.Parent)
            {
                int categoryId = (uiPage.Parent as DbUiCategory).Id;
                UiCategoryPageLinkEntity downCategoryPageLink = _entities.UiCategoryPageLinkEntities.FirstOrDefault(x => x.CategoryId == categoryId && x.Index == (indexCurrentModelCategoryLink + 1));

                if (currentCategoryPageLink == null || downCategoryPageLink == null)
                {
                    return DBErrorCode.DB_OBJECT_INVALID;
                }

                // Example: with siblings 0 to 3 and the page at 1, the page moves to 2 and the
                // former Index 2 page drops to 1.
                currentCategoryPageLink.Index += 1;
                downCategoryPageLink.Index -= 1;

                _entities.SaveChanges();
            }

            return DBErrorCode.DB_SUCCESSFULLY;
        }

        #region 查找

        /// <summary>
        /// 加载页面
        /// </summary>
        /// <returns></returns>
        public ICollection<DbUiPage> LoadPages()
        {
            ICollection<DbUiPage> pagesList = new List<DbUiPage>();

            // AsNoTracking keeps the loaded rows out of the shared context, so later SaveChanges
            // calls ignore them; pages come back flat, without their category links.
            var pages = _entities.UiPageEntities.AsNoTracking();
            foreach (var page in pages)
            {
                if (page == null) continue;

                pagesList.Add(DbDataConvert.Convert(page));
            }

            return pagesList;
        }

        #endregion

        #region 函数

        /// <summary>
        /// 删除后，更新位置索引（序号）
        /// </summary>
        /// <param name="uiPage"></param>
        private int UpdateIndexAfterDelete(UiPageEntity uiPage)
        {
            try
            {
                // DeletePage calls this before its SaveChanges, so this database query still
                // returns the page's link row that is only marked for removal; its Index and
                // CategoryId locate the gap.
                var categoryPageEntities = _entities.UiCategoryPageLinkEntities.Where(x => x.PageId == uiPage.Id);

                if (categoryPageEntities.Any())
                {
                    UiCategoryPageLinkEntity deleteCategoryPageEntity = categoryPageEntities.FirstOrDefault();
                    int nowIndex = deleteCategoryPageEntity.Index;
                    // The siblings include the removed link itself, but its Index equals nowIndex
                    // rather than exceeding it, so it is left alone.
                    var brotherEntities = _entities.UiCategoryPageLinkEntities.Where(x => x.CategoryId == categoryPageEntities.FirstOrDefault().CategoryId);

                    // 加速修改兄弟页面的序号
                    Parallel.ForEach(brotherEntities, (brotherEntity) =>
                    {
                        // Example: removing the page at Index 1 among 0 to 3 turns the pages at 2
                        // and 3 into 1 and 2; DeletePage's SaveChanges stores the change.
                        if (brotherEntity.Index > nowIndex)
                        {
                            brotherEntity.Index -= 1;
                        }
                    });
                }

                return DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (System.Exception ex)
            {
                return DBErrorCode.DB_UNKNON_EXCEPTION;
            }
        }

        /// <summary>
        /// 判断是否可以向上或向下移动页面
        /// </summary>
        /// <param name="uiPage"></param>
        /// <param name="moveType"></param>
        /// <returns></returns>
        private bool CanMove(DbUiPage uiPage, int moveType)
        {
            if (uiPage == null) return false;

            var currentCategoryPageLink = _entities.UiCategoryPageLinkEntities.FirstOrDefault(x => x.PageId == uiPage.Id);

            if (moveType == Up)
            {
                int nowIndex = currentCategoryPageLink.Index;
                if (nowIndex <= 0)      // 是最上层了
                {
                    return false;
                }
            }
            else
            {
                // 【1】获得最大序号
                List<int> indexEts = _entities.UiCategoryPageLinkEntities.Where(x => x.CategoryId == currentCategoryPageLink.CategoryId).Select(m => m.Index).ToList();

                // Example: sibling indexes 0, 1 and 2 give a maximum of 2, so a page at 2 cannot
                // move down, while upward moves stop at Index 0.
                var brotherMax = indexEts.Max();

                if (brotherMax == currentCategoryPageLink.Index) // 当前为最底层
                    return false;
            }

            return true;
        }

        #endregion

        #region Copy and Paste models

        /// <summary>
        /// Moves a page into category: a new link goes to the end of category, the old link is
        /// removed and the old category's later siblings shift up one place, all saved together at
        /// the end.
        /// </summary>
        public void PasteUiPage(DbUiCategory category, DbUiPage uiPage)
        {
            if (uiPage == null)
                return;

            UiCategoryPageLinkEntity linkEntity = new UiCategoryPageLinkEntity();
            var brotherLinkEntities = _entities.UiCategoryPageLinkEntities.Where(x => x.CategoryId == category.Id);
            // Example: a target category with links 0 to 3 counts 4, so the pasted page gets Index
            // 4.
            int nowIndex = brotherLinkEntities.Count();         // 计算放到目录结尾处的Index

            linkEntity.CategoryId = category.Id;
            linkEntity.PageId = uiPage.Id;
            linkEntity.Index = nowIndex;
            _entities.UiCategoryPageLinkEntities.Add(linkEntity);

            // 从原目录中移除页面的链接
            var currentCategoryPageLink = _entities.UiCategoryPageLinkEntities.FirstOrDefault(x => x.PageId == uiPage.Id);
            // The new link is only added to the context, so the database query above still returns
            // the page's stored link in its old category, whose Index marks the gap to close.
            nowIndex = currentCategoryPageLink.Index;
            _entities.UiCategoryPageLinkEntities.Remove(currentCategoryPageLink);
            
            // The old link is only marked for removal, so this query still returns it, but its own
            // Index equals nowIndex and is not shifted.
            var brotherEntities = _entities.UiCategoryPageLinkEntities.Where(x => x.CategoryId == currentCategoryPageLink.CategoryId);

            // 加速修改兄弟页面的序号
            Parallel.ForEach(brotherEntities, (brotherEntity) =>
            {
                // Example: removing the old link at Index 0 among 0 to 2 turns 1 and 2 into 0 and
                // 1.
                if (brotherEntity.Index > nowIndex)
                {
                    brotherEntity.Index -= 1;
                }
            });

            // One SaveChanges commits the new link, the removal and the shifted indexes; there is
            // no catch, so failures reach the caller.
            _entities.SaveChanges();
        }

        #endregion
    }
}
