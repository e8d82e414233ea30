/*
 * Builds the UI tree for a group and answers reference and id queries against in-memory
 * collections and the entity store. LoadGroupDetail rebuilds a group's params from its param
 * links, or, for non-Basic groups, resolves the group's block and calls LoadChildGroup to attach
 * ordered sub-groups. Both write BlockId and UIindex onto shared group and param objects, so
 * loading one group changes objects other groups also hold. GetValidBlocks and GetValidParams
 * dispatch on group type to helpers. GetBasicBlocks narrows the product's blocks to params not yet
 * used by other Basic groups of the model's categories.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using DBService.Common;
using DBService.DBData;
using log4net;
using XMLStudio.DBService.DAL.Entities;
using System.Collections;
using System.Windows.Forms;

#endregion

namespace DBService.Services
{
    /// <summary>
    ///     DBDataService 类
    /// </summary>
    public partial class DBDataService : DBData.DBCoreData
    {
        #region Group

        /// <summary>
        ///     加载Group的详情，包括下级Group和Param
        /// </summary>
        /// <param name="currentGroup"></param>
        public void LoadGroupDetail(DbUiGroup currentGroup)
        {
            // A null group is ignored. Attach-param, popup and table-column groups are not loaded
            // here and keep their current children.
            if (currentGroup == null)
                return;
            //当前Group不是块类型的
            if(currentGroup.Type == GroupType.AttachParams || currentGroup.Type == GroupType.Popup
                || currentGroup.Type == GroupType.TableColoum || currentGroup.Type == GroupType.TablePopupColoum)
            {
                return;
            }

            // All three collections are emptied first, so repeated loads rebuild the group rather
            // than appending duplicates.
            currentGroup.ChildGroups.Clear();
            currentGroup.ChildParams.Clear();
            currentGroup.ParamsIndexDic.Clear();

            //普通Group
            if (currentGroup.Type == GroupType.Basic)
            {
                // Links are ordered by Index so ChildParams comes out in display order. The query
                // is deferred and is run again by Any and ElementAt further down.
                IOrderedEnumerable<UiGroupParamLink> paramLinks = allUiGroupParamLinks.Where(x => x.GroupId == currentGroup.Id).OrderBy(x => x.Index);
                foreach (var uiGroupParamLinkEntity in paramLinks)
                {
                    DBParam childDbParam = Params.FirstOrDefault(x => x.ParamId == uiGroupParamLinkEntity.ParamId);
                    // A link whose param is missing from Params is skipped, so ChildParams can
                    // hold fewer entries than there are links.
                    if (childDbParam == null)
                    {
                            continue;
                    }
                    // UIindex is written onto the shared DBParam, so the last group loaded decides
                    // the value seen by every holder of that param.
                    childDbParam.UIindex = uiGroupParamLinkEntity.Index; //设置Index
                    currentGroup.ParamsIndexDic.Add(childDbParam.Id, childDbParam.UIindex);
                    currentGroup.ChildParams.Add(childDbParam);
                }
                // The block is chosen only from the first link by Index, taken to be the block of
                // all params. For example, links at Index 2 and 0 give the block holding the Index
                // 0 param. If no block holds it, BlockId keeps its earlier value.
                if (paramLinks.Any())
                {
                    var firstlink = paramLinks.ElementAt(0);
                    var block =
                        Blocks.FirstOrDefault(
                            x => x.Params.Any(p => p.ParamId == firstlink.ParamId));
                    if (block != null)
                    {
                        currentGroup.BlockId = block.Id;
                        return;
                    }
                }
            }
            else
            {
                // Non-Basic groups take their block from the first group-block link. The link
                // carries the block's BlockId, but the group stores the block's Id.
                var blockLink = allUiGroupBlockLinks.FirstOrDefault(x => x.GroupId == currentGroup.Id);
                if (blockLink == null)
                    return;
                var block = Blocks.FirstOrDefault(x => x.BlockId == blockLink.BlockId);

                // If there is no link or no matching block, the group keeps its old BlockId and
                // gets no child groups.
                if (block == null)
                    return;

                currentGroup.BlockId = block.Id;

                //加载Table、CapTable等类型的特有下级组
                LoadChildGroup(currentGroup);
            }
        }

        /// <summary>
        ///     读取Table、CapTable等类型的特有下级组
        /// </summary>
        /// <param name="parentGroup"></param>
        private void LoadChildGroup(DbUiGroup parentGroup)
        {
            // ToList materialises the ordered links so the loop can index them by position.
            var chlidGroupLinks = allUiGroupsLinks.Where(x => x.ParentGroupId == parentGroup.Id).OrderBy(x => x.Index).ToList();

            for (int index = 0; index < chlidGroupLinks.Count(); index++)
            {
                DbUiGroup childGroup = UiGroups.FirstOrDefault(x => x.Id == chlidGroupLinks[index].ChildGroupId);

                if (childGroup == null)
                    continue;

                // The child's Index comes from the link to this parent, not from the child itself.
                childGroup.Index = chlidGroupLinks[index].Index;
                // Only ChildParams and ParamsIndexDic are reset here; the child's ChildGroups are
                // left as they are.
                childGroup.ChildParams.Clear();
                childGroup.ParamsIndexDic.Clear();

                // Params are rebuilt the same way as for a Basic group: ordered by link Index,
                // with unresolved params skipped.
                var paramLinks = allUiGroupParamLinks.Where(x => x.GroupId == childGroup.Id).OrderBy(x => x.Index);
                foreach (var uiGroupParamLinkEntity in paramLinks)
                {
                    DBParam childDbParam = Params.FirstOrDefault(x => x.ParamId == uiGroupParamLinkEntity.ParamId);
                    if (childDbParam == null)
                    {
                       continue;
                    }
                    childDbParam.UIindex = uiGroupParamLinkEntity.Index; //设置Index
                    childGroup.ParamsIndexDic.Add(childDbParam.Id, childDbParam.UIindex);
                    childGroup.ChildParams.Add(childDbParam); 
                }

                // Each child is tied to this parent and inherits its BlockId, because sub-groups
                // have no block link of their own.
                childGroup.Parent = parentGroup;
                childGroup.BlockId = parentGroup.BlockId;
                parentGroup.ChildGroups.Add(childGroup);
            }
        }
       
        #endregion
      
        /// <summary>
        /// 获取当前数据库Id的最大值
        /// </summary>
        /// <returns><see cref="int"/></returns>
        public int GetMaxModelId()
        {
            // The result is one above the largest stored UiAppearanceModel Id, or 1 when there are
            // none. For example, stored ids 3 and 7 give 8.
            int businessId = 1;

            IEnumerable<int> ids = _entities.Query.QueryAllRecords<UiAppearanceModel>().Select(x => x.Id);
            if (ids.Any())
            {
                businessId = ids.Max() + 1;
            }
            else
            {
                businessId = 1;
            }
            return businessId;
        }

        /// <summary>
        /// 验证当前输入的数据库Id是否已经存在于数据库中
        /// </summary>
        /// <param name="businessId">输入的Id</param>
        /// <param name="isNew">是否为新生Id  false为已输入的Id</param>
        /// <returns><see cref="int"/></returns>
        public int CheckUiAppearanceModel(int businessId,bool isNew = true)
        {
            // Zero is rejected before any query runs.
            if(businessId == 0)
            {
                //ID不能为0
                return DBErrorCode.DB_BUSSINESSID_ISZERO;
            }
            
            // For a new id, any stored record with that id is a clash. For example, 5 fails if a
            // model with Id 5 exists.
            if(isNew)
            {
                UiAppearanceModel review = _entities.Query.QueryAllRecords<UiAppearanceModel>().FirstOrDefault(x => x.Id == businessId);
                if (review == null)
                {
                    return DBErrorCode.DB_SUCCESSFULLY;
                }
                else
                {
                    return DBErrorCode.DB_OBJECT_EXIST;
                }
            }
            else
            {
                // For an id already being edited, one match is allowed, since it may be the record
                // itself. Only two or more matches report DB_OBJECT_EXIST.
                IEnumerable<UiAppearanceModel> reviews = _entities.Query.QueryAllRecords<UiAppearanceModel>().Where(x => x.Id == businessId);
                if(reviews.Count() <= 1)
                {
                    return DBErrorCode.DB_SUCCESSFULLY;
                }
                else
                {
                    return DBErrorCode.DB_OBJECT_EXIST;
                }
            }   
        }

        /// <summary>
        /// 根据选择节点ID获取对应的所有子节点
        /// </summary>
        /// <param name="categoryId">当前节点</param>
        /// <returns></returns>
        public List<DbUiCategory> GetChildCategories(int categoryId)
        {
            List<DbUiCategory> result = new List<DbUiCategory>();
            // An unknown id yields an empty list.
            DbUiCategory dbUiCategory = UiCategories.FirstOrDefault(x => x.Id == categoryId);

            if (dbUiCategory == null)
                return result;

            // The result is the category itself followed by its descendants, collected depth-first
            // through recursion on ChildCategories.
            result.Add(dbUiCategory);

            List<DbUiCategory> childCategories =
                dbUiCategory.ChildCategories.ToList();

            childCategories.ForEach(x => { result.AddRange(GetChildCategories(x.Id)); });
            // Distinct removes repeats when a category is reachable from more than one parent,
            // comparing by the type's equality.
            return result.Distinct().ToList();
        }

        /// <summary>
        /// 根据选择节点ID获取对应的所有最低等的子节点
        /// </summary>
        /// <param name="categoryId">当前节点</param>
        /// <returns></returns>
        private List<DbUiCategory> GetLastChildCategories(int categoryId)
        {
            List<DbUiCategory> result = new List<DbUiCategory>();
            DbUiCategory dbUiCategory = UiCategories.FirstOrDefault(x => x.Id == categoryId);
            if (dbUiCategory == null)
                return result;

            List<DbUiCategory> childCategories =
                dbUiCategory.ChildCategories.ToList();

            // A category with children contributes each child's full subtree from
            // GetChildCategories. A category without children contributes only itself.
            if (childCategories.Any())
                childCategories.ForEach(x => { result.AddRange(GetChildCategories(x.Id)); });
            else
                result.Add(dbUiCategory);

            return result.Distinct().ToList();
        }

        #region Refrence
                    
        /// <summary>
        /// 通过当前操作组和当前对象获取所有可引用的Blocks
        /// </summary>
        /// <param name="currentGroup">当前被操作的组对象</param>
        /// <param name="parentModel">该组所从属的对象</param>
        /// <returns><see cref="ICollection{DBBlock}"/></returns>
        public ICollection<DBBlock> GetValidBlocks(DbUiGroup currentGroup, DbAppearanceModel parentModel)
        {
            var usableBlocks = new List<DBBlock>();
            if (currentGroup == null)
                return usableBlocks;
            // Only Basic, Table and Table2D have block helpers. Any other type returns an empty
            // list.
            switch (currentGroup.Type)
            {
                case GroupType.Basic:
                    usableBlocks = GetBasicBlocks(currentGroup, parentModel).ToList();
                    break;
                case GroupType.Table:
                    usableBlocks = GetTableBlocks(currentGroup, parentModel).ToList();
                    break;
                case GroupType.Table2D:
                    usableBlocks = GetTable2DBlocks(currentGroup, parentModel).ToList();
                    break;
            }
            return usableBlocks;
        }

        /// <summary>
        /// 通过当前操作组和当前对象获取所有可引用的Params
        /// </summary>
        /// <param name="childGroup">当前被操作的组对象</param>
        /// <param name="parentGroup">该组所从属的父组</param>
        /// <returns><see cref="ICollection{DBParam}"/></returns>
        public ICollection<DBParam> GetValidParams(DbUiGroup childGroup, DbUiGroup parentGroup)
        {
            var result = new List<DBParam>();
            if (childGroup == null)
                return result;
            // Only attach-param, table-column, popup and table-popup-column groups have param
            // helpers. Any other type returns an empty list.
            switch (childGroup.Type)
            {
                case GroupType.AttachParams:
                    result = GetAttachGroupParams(childGroup, parentGroup).ToList();
                    break;
                case GroupType.TableColoum:
                    result = GetTableColoumGroupParams(childGroup, parentGroup).ToList();
                    break;
                case GroupType.Popup:
                    result = GetPopUpGroupParams(childGroup, parentGroup).ToList();
                    break;
                case GroupType.TablePopupColoum:
                    result = GetTablePopUpGroupParams(childGroup, parentGroup).ToList();
                    break;
            }
            return result;
        }

        /// <summary>
        /// 获取当前Gorup可用的基本类型的Block
        /// </summary>
        /// <param name="currentGroup"></param>
        /// <param name="parentModel"></param>
        /// <returns></returns>
        private ICollection<DBBlock> GetBasicBlocks(DbUiGroup currentGroup, DbAppearanceModel parentModel)
        {
            var usableBlocks = new List<DBBlock>();
            // A missing model or product yields no blocks.
            if (parentModel == null)
                return usableBlocks;
            // Only blocks with BlockType 0 from all of the product's files are candidates.
            DBProduct product = Products.FirstOrDefault(x => x.Id == parentModel.ProductId);
            if (product == null)
                return usableBlocks;

            //获取所有的Block
            var blocks =
                product.Files.SelectMany(x => x.Blocks)
                                .Where(x => x.BlockType == 0)
                                .ToList();


            //获取当前型号的所有可用的分组
            var categories = new List<DbUiCategory>();
            // Categories are expanded through GetLastChildCategories so that pages in nested
            // categories are included too.
            parentModel.Categories.ToList().ForEach(x=>
            {
                List<DbUiCategory> dbUiCategories = GetLastChildCategories(x.Id);

                categories.AddRange(dbUiCategories);
            });

            // Only Basic groups on those categories' pages count toward params already in use.
            var existGroupIds = categories.SelectMany(x => x.Pages)
                                          .SelectMany(x => x.Groups)
                                          .Where(x => x.Type == GroupType.Basic).Select(x => x.Id).ToList();

            //获取已经使用的Param
            var existParmaIds = _entities.Query.QueryAllRecords<UiGroupParamLink>().Where(
                x => existGroupIds.Contains(x.GroupId) && x.GroupId != currentGroup.Id).Select(x => x.ParamId).ToList();

            // With no candidate blocks the result is empty.
            if (!blocks.Any())
                return usableBlocks;

            foreach (var block in blocks)
            {
                if (block == null)
                    continue;

                // Only params not linked to another Basic group are kept. For example, params 1, 2
                // and 3 with 2 in use leave 1 and 3.
                var paramsTemp = block.Params.Where(x => !existParmaIds.Contains(x.ParamId)).ToList();

                // A block whose params are all in use is left out entirely.
                if (!paramsTemp.Any())
                    continue;


                // A new DBBlock carries the filtered param list, so the product's own block keeps
                // all its params.
                var usableBlock = new DBBlock
                                  {
                                      Id = block.Id,
                                      BlockId = block.BlockId,
                                      BlockType = block.BlockType,
                                      AliasCn = block.AliasCn,
                                      AliasEn = block.AliasEn
                                  };

                // Params is cleared before filling, so the new block ends up holding only the
                // unused params.
                usableBlock.Params.Clear();
                paramsTemp.ForEach(x => usableBlock.Params.Add(x));
                usableBlocks.Add(usableBlock);
            }
            return usableBlocks;
        }

        #endregion
    }//class define body  
}
