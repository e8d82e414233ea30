/*
 * Keeps database rows for the UI tree and for model-number rules in step with in-memory data,
 * working through the shared _entities context. UpdateUINode walks each appearance model's
 * categories, child categories, pages and groups, builds a comma-separated key for every node, and
 * has Update copy changed names from the matching UINodeData entry onto the entity, removing that
 * entry so leftovers can be logged. Rule-type settings come from the first
 * ModelNumberTypeRuleEntity row and from an XML file read lazily into CurModelNumberRuleTypeInfo.
 * Model-number link data moves through the IsNewCreated, IsStoraged and IsDeleted states, and
 * StorageModelNumberLinkDatas sends each item to add, update or delete by its state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows;
using System.Linq.Expressions;
using System.Collections;
using System.Xml.Linq;
using System.Data;
using System.Data.Entity;
using System.ComponentModel;
using System.Collections.ObjectModel;

using DBService.DBData;
using DBService.Entities;
using DBService.Common;
using DotNet.Log4Net.LogBuilder;
using WELRITO.LanguageLib;

namespace DBService.Services
{
    public partial class DBDataService : DBCoreData
    {
        /// <summary>
        /// 更新UI节点名称(菜单，目录，页面，分组)..
        /// </summary>
        /// <param name="uiNodeDataCollection">UI节点数据</param>
        /// <param name="modellist">外观模型列表</param>
        /// <returns></returns>
        public int UpdateUINode(ICollection<UINodeData> uiNodeDataCollection, ObservableCollection<DbAppearanceModel> modellist)
        {
            // The walk only edits entities tracked by _entities and calls no SaveChanges, so the
            // new names reach the database only when the context is saved. Any exception during
            // the walk is logged and turned into DB_UNKNON_EXCEPTION.
            int returnValue = 0;
            try
            {
                foreach (var item in modellist)
                {
                    var productType = item.NameEn;

                    var ucQueryInModelType = from uc in item.Categories
                                                   select uc;

                    // Categories are taken in ascending Index order, so updates and log lines
                    // follow that order.
                    foreach (var uc in ucQueryInModelType.OrderBy(x => x.Index))
                    {
                        // A top-level category key fills the first two of seven fields and leaves
                        // the rest empty: model "M" and category "C" give "M,C,,,,,".
                        var onlystrModel = productType + "," + uc.NameCn + ",,,,," ;
                        Update(uiNodeDataCollection, onlystrModel, uc.Id);
                        // When a category has child categories, only the children's pages are
                        // walked; pages attached directly to such a category are not visited.
                        if (uc.ChildCategories.Any())
                        {
                            foreach (var childCategory in uc.ChildCategories)
                            {
                                // A child key puts the child name in the third field, e.g.
                                // "M,C,K,,,,", and is passed on as the header for that child's
                                // pages.
                                var onlystr = productType + "," + uc.NameCn + "," + childCategory.NameCn + ",,,," ;
                                Update(uiNodeDataCollection, onlystr, childCategory.Id);
                                childCategory.Pages.ToList().ForEach(page =>
                                {
                                    GetDBUiGroupNodesString(page, onlystr, uiNodeDataCollection);
                                });
                            }
                        }
                        else if(uc.Pages.Any())
                        {
                            // Pages directly under a category without children use the category
                            // key as header, so their keys leave the child field empty, e.g.
                            // "M,C,,P,,,".
                            uc.Pages.ToList().ForEach(page =>
                            {
                                GetDBUiGroupNodesString(page, onlystrModel, uiNodeDataCollection);
                            });
                        }
                    }
                }
                // Update removes each entry it matches, so whatever is left either had no key
                // built by the walk or pointed to a missing row; these entries are only logged.
                foreach (var item in uiNodeDataCollection)
                {
                    Logger.Info(string.Format("未处理onlystr: {0}", item.OnlyStr));
                }
                returnValue = DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception e)
            {
                Logger.Error(string.Format("Error:\n{0}", e));
                new ArgumentException("[Error]UpdateUINode exception: " + e.Message);
                returnValue = DBErrorCode.DB_UNKNON_EXCEPTION;
            }

            return returnValue;
        }

        /// <summary>
        /// Updates the page node, then each group linked to the page through
        /// UiPageGroupLinkEntities, then each child group linked through UiGroupsLinkEntities, all
        /// under keys built from header. Only one level of child groups is followed; links of those
        /// child groups are not read.
        /// </summary>
        private void GetDBUiGroupNodesString(DbUiPage page, string header, ICollection<UINodeData> uiNodeDataCollection)
        {
            var onlystr = string.Empty;
            var query = from x in _entities.UiPageGroupLinkEntities
                        where x.PageId == page.Id
                        select x;
            // The header is a category key padded to full width ("A,B,,,,," or "A,B,C,,,,"). Its
            // last three commas pad the page, group and child-group fields, so they are cut and
            // the page name put in their place: page "P" gives "A,B,C,P,,,", group "G" gives
            // "A,B,C,P,G,," and child group "H" gives "A,B,C,P,G,H,"; all have the same number
            // of fields.
            header = header.Substring(0, header.Length - 3) + page.NameCn + ",";
            Update(uiNodeDataCollection, header + ",,", page.Id);
            foreach (var dbuigrouplink in query)
            {
                var id = dbuigrouplink.GroupId;
                var dbuigroup = _entities.UiGroupEntities.FirstOrDefault(x => x.Id == id);
                onlystr = header + dbuigroup.NameCn + ",,";
                Update(uiNodeDataCollection, onlystr, dbuigroup.Id);
                var linkQuery = from x in _entities.UiGroupsLinkEntities
                                where x.ParentGroupId == dbuigroup.Id
                                select x;
                if (linkQuery.Any())
                {
                    foreach (var link in linkQuery)
                    {
                        var cchildgroup = _entities.UiGroupEntities.FirstOrDefault(x => x.Id == link.ChildGroupId);
                        onlystr = header + dbuigroup.NameCn + "," + cchildgroup.NameCn + ",";
                        Update(uiNodeDataCollection, onlystr, cchildgroup.Id);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the entry whose OnlyStr equals the key and, by its type, loads the category, page
        /// or group row with Id. NameCnTetra and NameEnTetra are copied onto that row when they are
        /// non-empty and differ, and modifytime is stamped on each change. Menu items use the
        /// category table and group titles use the group table.
        /// </summary>
        void Update(ICollection<UINodeData> uiNodeDataCollection, string onlystr, int Id)
        {
            var UINode = uiNodeDataCollection.FirstOrDefault(x => x.OnlyStr == onlystr);

            // When no entry matches, no entity is touched.
            if (null != UINode)
            {
                Logger.Info(string.Format("onlystr: {0}", onlystr));
                switch (UINode.type)
                {
                    case UINodeType.MenuItem:
                    case UINodeType.Category:
                        {
                            var query = from c in _entities.UiCategoryEntities
                                        where c.Id == Id
                                        select c;

                            // When the row is missing, the method returns before the Remove at the
                            // end, so the entry stays in the collection and is later logged as
                            // unprocessed.
                            if (!query.Any()) return;

                            var category = query.FirstOrDefault();

                            // A null or empty name means no change, so a name can't be cleared
                            // this way, and an unchanged name leaves modifytime as it was.
                            if (category.NameCn != UINode.NameCnTetra && !string.IsNullOrEmpty(UINode.NameCnTetra))
                            {
                                category.NameCn = UINode.NameCnTetra;
                                category.modifytime = DateTime.Now;
                            }

                            if (category.NameEn != UINode.NameEnTetra && !string.IsNullOrEmpty(UINode.NameEnTetra))
                            {
                                category.NameEn = UINode.NameEnTetra;
                                category.modifytime = DateTime.Now;
                            }
                        }
                        break;
                    case UINodeType.Page:
                        {
                            var query = from c in _entities.UiPageEntities
                                        where c.Id == Id
                                        select c;
                            if (!query.Any()) return;

                            var page = query.FirstOrDefault();

                            if (page.NameCn != UINode.NameCnTetra && !string.IsNullOrEmpty(UINode.NameCnTetra))
                            {
                                page.NameCn = UINode.NameCnTetra;
                                page.modifytime = DateTime.Now;
                            }

                            if (page.NameEn != UINode.NameEnTetra && !string.IsNullOrEmpty(UINode.NameEnTetra))
                            {
                                page.NameEn = UINode.NameEnTetra;
                                page.modifytime = DateTime.Now;
                            }
                        }
                        break;
                    case UINodeType.GroupItem:
                    case UINodeType.GroupTitle:
                        {
                            var query = from c in _entities.UiGroupEntities
                                        where c.Id == Id
                                        select c;
                            if (!query.Any()) return;
                            var group = query.FirstOrDefault();

                            if (group.NameCn != UINode.NameCnTetra && !string.IsNullOrEmpty(UINode.NameCnTetra))
                            {
                                group.NameCn = UINode.NameCnTetra;
                                group.modifytime = DateTime.Now;
                            }

                            if (group.NameEn != UINode.NameEnTetra && !string.IsNullOrEmpty(UINode.NameEnTetra))
                            {
                                group.NameEn = UINode.NameEnTetra;
                                group.modifytime = DateTime.Now;
                            }
                        }
                        break;
                }
            }
            // Removing the matched entry shrinks later lookups and leaves only unhandled entries
            // for the log; a second, identical key will no longer find it.
            uiNodeDataCollection.Remove(UINode);
        }

        /// <summary>
        /// The setter is private, so callers outside the class change this only through
        /// SetModelNumberMaxGroupId, which stores the result of GetMaxModelNumberGroupId for the
        /// given type (0 by default).
        /// </summary>
        public int MaxModelNumberGroupId
        {
            get { return apx; }
            private set { apx = value; }
        }
        public void SetModelNumberMaxGroupId(int type=0)
        {
            var id = GetMaxModelNumberGroupId(type);
            MaxModelNumberGroupId = id;
        }
        /// <summary>
        /// Unlike MaxModelNumberGroupId, this property can be set publicly; SetModelNumberLinkType
        /// only forwards to the setter.
        /// </summary>
        public int CurrentModelNumberLinkType
        {
            get { return apy; }
            set { apy = value; }
        }

        public void SetModelNumberLinkType(int type)
        {
            CurrentModelNumberLinkType = type;
        }
        public ModelNumberRuleTypeInfo CurModelNumberRuleTypeInfo 
        {
            get
            {
                // The info is loaded on first read, and only if the XML file exists. A failed
                // parse leaves the field null, so every later read tries the file again; assigning
                // null through the setter also forces a reload on the next read.
                if(null==_curmodelnumberruletypeinfo)
                {
                    if (File.Exists(ModelNumberRuleTypeXmlPath))
                    {
                        _curmodelnumberruletypeinfo = GetModelNumberRuleTypeInfo();
                    }
                }

                return _curmodelnumberruletypeinfo;
            }
            set
            {
                _curmodelnumberruletypeinfo = value;
            }
        }

        /// <summary>
        /// Each list is filled from the first ModelTypeList or ProductTypeList element under the
        /// root: child element names are added in order of their integer text. E.g.
        /// &lt;ModelTypeList&gt;&lt;B&gt;2&lt;/B&gt;&lt;A&gt;1&lt;/A&gt;&lt;/ModelTypeList&gt;
        /// gives ModelTypeList ["A","B"].
        /// </summary>
        public ModelNumberRuleTypeInfo GetModelNumberRuleTypeInfo()
        {
            ModelNumberRuleTypeInfo tpi = null;
            try
            {
                tpi = new ModelNumberRuleTypeInfo();
                var rootElement = XElement.Load(ModelNumberRuleTypeXmlPath);
                foreach (var i in rootElement.Elements("ModelTypeList").FirstOrDefault().Elements().ToList().OrderBy(i => int.Parse(i.Value)))
                {
                    var ele = i as XElement;
                    tpi.ModelTypeList.Add(ele.Name.ToString());
                }

                foreach (var i in rootElement.Elements("ProductTypeList").FirstOrDefault().Elements().ToList().OrderBy(i => int.Parse(i.Value)))
                {
                    var ele = i as XElement;
                    tpi.ProductTypeList.Add(ele.Name.ToString());
                }

                return tpi;
            }
            catch (Exception)
            {
                // Any failure, such as a missing list element, a child whose text is not an
                // integer or an unreadable file, yields null rather than a partly filled object.
                return null;
            }
        }

        /// <summary>
        /// Both getters read only the first rule row; if the table is empty, they return DB_NoData
        /// in place of a rule type.
        /// </summary>
        public int GetModelNumberRuleProductType()
        {
            ModelNumberTypeRuleEntity modelRuleAdmnist = _entities.ModelNumberTypeRuleEntities.FirstOrDefault();
            if (modelRuleAdmnist == null) { return DBErrorCode.DB_NoData; }
            return modelRuleAdmnist.RuleType;
        }

        public int GetModelNumberRuleModelType()
        {
            ModelNumberTypeRuleEntity modelRuleAdmnist = _entities.ModelNumberTypeRuleEntities.FirstOrDefault();
            if (modelRuleAdmnist == null) { return DBErrorCode.DB_NoData; }
            return modelRuleAdmnist.ModelRuleType;
        }
        /// <summary>
        /// Writes both rule types onto the first row and saves. ProductType and ModelType are
        /// updated only after SaveChanges succeeds, so a failed save leaves them unchanged. Unlike
        /// the add methods, errors are logged and rethrown rather than turned into a code.
        /// </summary>
        public int SetModelNumberRuleProductType(int type, int modeltype)
        {
            try
            {
                ModelNumberTypeRuleEntity modelRuleAdmnist = _entities.ModelNumberTypeRuleEntities.FirstOrDefault();
                if (modelRuleAdmnist == null) { return DBErrorCode.DB_NoData; }

                modelRuleAdmnist.RuleType = type;
                modelRuleAdmnist.ModelRuleType = modeltype;
                _entities.SaveChanges();
                ProductType = type;
                ModelType = modeltype;
                return DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception e)
            {
                Logger.Error(string.Format("Error:\n{0}", e));
                throw;
            }
        }
        #region 型号说明
        /// <summary>
        /// ModelNumbers is cleared first and refilled from every description row, so an empty table
        /// leaves it empty.
        /// </summary>
        public void LoadModelNumberDescriptions()
        {
            ModelNumbers.Clear();
            var query = _entities.ModelNumberDescriptionEntities.ToList();
            if (!query.Any()) return;

            foreach (var item in query)
            {
                ModelNumbers.Add(DbDataConvert.Convert(item));
            }
        }

        /// <summary>
        /// The steps run in order: state check, group id conflict check with type 0, main group
        /// rows, then default, range and visible rows. Each step returns its code at the first
        /// failure. Main group rows saved by then are not removed here, and the state stays
        /// IsNewCreated.
        /// </summary>
        public int AddModelNumberLinkData(DbModelNumberLinkData modelNumberLinkData)
        {
            if (modelNumberLinkData == null)
                return DBErrorCode.DB_OBJECT_INVALID;

            var returnValue = DBErrorCode.DB_SUCCESSFULLY;
            try
            {
                if (modelNumberLinkData.CurrentState != DbModelNumberLinkData.ModelNumberDataState.IsNewCreated)
                {
                    return DBErrorCode.DB_OBJECT_EXIST;
                }

                var conlift = IsModelNumberGroupIdExist(modelNumberLinkData.ModelNumberGroupId, 0);
                if (conlift)
                {
                    return DBErrorCode.DB_FIELD_CONLIFT;
                }

                var conditions = modelNumberLinkData.ModelNumberConditions;
                var conList = new List<ModelNumberMainGroupEntity>();
                // The conditions are sorted once, and this same list is used both for inserting
                // and for writing back keys, so the positions match.
                var orderedConditions = conditions.OrderBy(x => x.StartIndex).ToList();
                foreach (var i in orderedConditions)
                {
                    var ele = DbDataConvert.Convert(i);
                    ele.model_number_group_id = modelNumberLinkData.ModelNumberGroupId;
                    conList.Add(ele);
                    _entities.ModelNumberMainGroupEntities.Add(ele);
                }
                // A single save for all rows comes before the copy, so each row's
                // model_number_main_group_id is read after the insert.
                _entities.SaveChanges();

                // conList is filled in StartIndex order, so each key is matched with the
                // condition at the same position in that order.
                for (var i = 0; i < conList.Count; i++)
                {
                    orderedConditions[i].PrimeryKeyId = conList[i].model_number_main_group_id;
                }
                // The default, range and visible rows are added only after the conditions carry
                // their saved keys.
                var returnDefault = AddModelNumberDefault(modelNumberLinkData);
                if(returnDefault != DBErrorCode.DB_SUCCESSFULLY)
                {
                    return returnDefault;
                }
                var returnRange = AddModelNumberRange(modelNumberLinkData);
                if (returnRange != DBErrorCode.DB_SUCCESSFULLY)
                {
                    return returnRange;
                }
                var returnVisible = AddModelNumberVisible(modelNumberLinkData);
                if (returnVisible != DBErrorCode.DB_SUCCESSFULLY)
                {
                    return returnVisible;
                }
                // Marking the item IsStoraged makes StorageModelNumberLinkDatas treat it as an
                // update next time, and makes a repeat add return DB_OBJECT_EXIST.
                modelNumberLinkData.CurrentState = DbModelNumberLinkData.ModelNumberDataState.IsStoraged;
            }
            catch (Exception e)
            {
                Logger.Error(string.Format("Error:\n{0}", e));
                return DBErrorCode.DB_UNKNON_EXCEPTION;
            }

            return returnValue;
        }

        /// <summary>
        /// Follows the same flow as AddModelNumberLinkData for UI-linked data. The conflict check
        /// uses type 1, each main group row also records AffectedId and AffectedLinkType, and only
        /// visible rows follow; no default or range rows are added.
        /// </summary>
        public int AddUiModelNumberLinkData(UiModelNumberLinkData modelNumberLinkData)
        {
            if (modelNumberLinkData == null)
                return DBErrorCode.DB_OBJECT_INVALID;

            var returnValue = DBErrorCode.DB_SUCCESSFULLY;
            try
            {
                if (modelNumberLinkData.CurrentState != DbModelNumberLinkData.ModelNumberDataState.IsNewCreated)
                {
                    return DBErrorCode.DB_OBJECT_EXIST;
                }

                var conlift = IsModelNumberGroupIdExist(modelNumberLinkData.ModelNumberGroupId, 1);
                if (conlift)
                {
                    return DBErrorCode.DB_FIELD_CONLIFT;
                }

                var conditions = modelNumberLinkData.ModelNumberConditions;
                var conList = new List<ModelNumberUIMainGroup>();
                var orderedConditions = conditions.OrderBy(x => x.StartIndex).ToList();
                foreach (var i in orderedConditions)
                {
                    var ele = DbDataConvert.Convert(i,1);
                    ele.model_number_group_id = modelNumberLinkData.ModelNumberGroupId;
                    // Every condition row of one link gets the same related id and link type.
                    ele.releted_id = modelNumberLinkData.AffectedId;
                    ele.related_linkType = modelNumberLinkData.AffectedLinkType;
                    conList.Add(ele);
                    _entities.ModelNumberUIMainGroups.Add(ele);
                }
                _entities.SaveChanges();

                // As in the product version, keys are matched with the conditions in StartIndex
                // order.
                for (var i = 0; i < conList.Count; i++)
                {
                    orderedConditions[i].PrimeryKeyId = conList[i].id;
                }
                var returnVisible = AddUiModelNumberVisible(modelNumberLinkData);
                if (returnVisible != DBErrorCode.DB_SUCCESSFULLY)
                {
                    return returnVisible;
                }
                modelNumberLinkData.CurrentState = DbModelNumberLinkData.ModelNumberDataState.IsStoraged;
            }
            catch (Exception e)
            {
                Logger.Error(string.Format("Error:\n{0}", e));
                return DBErrorCode.DB_UNKNON_EXCEPTION;
            }

            return returnValue;
        }
        /// <summary>
        /// Adds run one at a time, then all updates, then all deletes, and the first code other
        /// than success stops the rest. Items in any other state are ignored.
        /// </summary>
        public int StorageModelNumberLinkDatas(List<DbModelNumberLinkData> modelNumberLinkDatas)
        {
            if (modelNumberLinkDatas == null)
                return DBErrorCode.DB_OBJECT_INVALID;

            var returnValue = DBErrorCode.DB_SUCCESSFULLY;
            try
            {
                // ToList fixes all three lists before any work, so items that
                // AddModelNumberLinkData switches to IsStoraged are not also updated in this call.
                var addList = modelNumberLinkDatas.Where(x => x.CurrentState == DbModelNumberLinkData.ModelNumberDataState.IsNewCreated).ToList();
                var updateList = modelNumberLinkDatas.Where(x => x.CurrentState == DbModelNumberLinkData.ModelNumberDataState.IsStoraged).ToList();
                var delList = modelNumberLinkDatas.Where(x => x.CurrentState == DbModelNumberLinkData.ModelNumberDataState.IsDeleted).ToList();

                foreach (var i in addList)
                {
                    var ret = AddModelNumberLinkData(i);
                    if(ret != DBErrorCode.DB_SUCCESSFULLY)
                    {
                        return ret;
                    }
                }
                var updateRet = UpdateModelNumberLinkDatas(updateList);
                if (updateRet != DBErrorCode.DB_SUCCESSFULLY)
                {
                    return updateRet;
                }

                var delRet = DeleteModelNumberLinkDatas(delList);
                if (delRet != DBErrorCode.DB_SUCCESSFULLY)
                {
                    return delRet;
                }
            }
            catch (Exception e)
            {
                Logger.Error(string.Format("Error:\n{0}", e));
                return DBErrorCode.DB_UNKNON_EXCEPTION;
            }

            return returnValue;
        }
        #endregion
    }
}
