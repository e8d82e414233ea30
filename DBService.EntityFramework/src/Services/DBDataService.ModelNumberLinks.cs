/*
 * Stores, deletes and loads model-number link groups through the Entity Framework context
 * `_entities`, working on either the parameter-side tables or the UI-side tables. Saving
 * dispatches each UI item by its CurrentState to an add, update or delete path. Loading queries
 * several link tables for one owner id, groups the rows by group id and merges them into one link
 * object per group. Each merge uses `allDatas` to find or create the object for a group. Most
 * methods catch exceptions, log them and report failure through a `DBErrorCode` value or an empty
 * list rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq.Expressions;
using System.Text;
using System.Xml.Serialization;
using System.Linq;
using System.Windows.Forms;
using DBService.DBData;
using DBService.DBData.XmlAttributeData;
using DBService.Entities;
using WELRITO.LanguageLib;
using Path = System.IO.Path;
using DBService.Common;
using DotNet.Log4Net.LogBuilder;
namespace DBService.Services
{
    public partial class DBDataService:DBCoreData
    {
        /// <summary>
        /// Saves a batch of UI link data by state: new items are added one at a time, then stored
        /// items are updated, then deleted items are removed. Items in any other state are ignored.
        /// The first non-success code stops the batch and is returned as is, so steps already
        /// finished stay in place. For example, if the third new item fails to add, the update and
        /// delete steps never run.
        /// </summary>
        public int StorageUiModelNumberLinkDatas(List<UiModelNumberLinkData> modelNumberLinkDatas)
        {
            // A null list is rejected before any work, while an empty list still goes through the
            // update and delete calls with empty lists.
            if (modelNumberLinkDatas == null)
            {
                return DBErrorCode.DB_OBJECT_INVALID;
            }
            var nRet = DBErrorCode.DB_SUCCESSFULLY;
            try
            {
                // The three lists are built up front so each later step sees the split as it was
                // at entry.
                var newCreatedDatas = modelNumberLinkDatas.Where(x => (x.CurrentState ==DBData.DbModelNumberLinkData.ModelNumberDataState.IsNewCreated)).ToList();
                var changedDatas = modelNumberLinkDatas.Where(x => (x.CurrentState == DBData.DbModelNumberLinkData.ModelNumberDataState.IsStoraged)).ToList();
                var needDeleteData = modelNumberLinkDatas.Where(x => (x.CurrentState == DBData.DbModelNumberLinkData.ModelNumberDataState.IsDeleted)).ToList();
                foreach (var data in newCreatedDatas)
                {
                    var nAddRet = AddUiModelNumberLinkData(data);
                    if (nAddRet != DBErrorCode.DB_SUCCESSFULLY)
                    {
                        return nAddRet;
                    }
                }
                // Updates run only after every add has succeeded.
                var nUpdateRet = UpdateUiModelNumberLinkDatas(changedDatas);
                if (nUpdateRet != DBErrorCode.DB_SUCCESSFULLY)
                {

                    return nUpdateRet;
                }
                // Deletion runs last, so no update in the same batch is applied to a group after
                // that group is removed.
                var nDeleteRet = DeleteUiModelNumberLinkDatas(needDeleteData);
                if (nDeleteRet != DBErrorCode.DB_SUCCESSFULLY)
                {
                    return nDeleteRet;
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Error:\n{0}".Formats(ex));
                // Any exception raised by the add, update or delete calls ends up here and becomes
                // the single unknown-exception code.
                return DBErrorCode.DB_UNKNON_EXCEPTION;
            }
            return nRet;
        }

        /// <summary>
        /// Removes every row tied to the given group ids from the four parameter-side link tables,
        /// then commits all the removals with one SaveChanges call. The default and main tables are
        /// matched on `model_number_group_id`, and the visible and range tables on
        /// `default_group_id`.
        /// </summary>
        private int DeleteModelNumberLinkDatas(List<DbModelNumberLinkData> needDelete)
        {
            if (needDelete == null)
            {
                return DBErrorCode.DB_OBJECT_INVALID;
            }
            var nRet = DBErrorCode.DB_SUCCESSFULLY;
            try
            {
                var conditions = new
                {
                    groupIdList = needDelete.Select(x => x.ModelNumberGroupId).ToList()
                };
                // The existence check runs before anything is removed. If it fails, the method
                // returns the no-exist code and nothing is staged.
                var isGroupIdListExist = IsModelNumberGroupIdListExist(conditions.groupIdList, 0);
                if (!isGroupIdListExist)
                {
                    return DBErrorCode.DB_OBJECT_NOEXIST;
                }
                var dlt1 = _entities.ModelNumberDefaultGroupLinkEntities.Where(x => (conditions.groupIdList.Contains(x.model_number_group_id)));
                foreach (var item in dlt1)
                {
                    _entities.ModelNumberDefaultGroupLinkEntities.Remove(item);
                }
                var dlt2 = _entities.ModelNumberVisibleGroupLinkEntities.Where(x => (conditions.groupIdList.Contains(x.default_group_id)));
                foreach (var item in dlt2)
                {
                    _entities.ModelNumberVisibleGroupLinkEntities.Remove(item);
                }
                var dlt3 = _entities.ModelNumberRangeGroupLinkEntities.Where(x => (conditions.groupIdList.Contains(x.default_group_id)));
                foreach (var item in dlt3)
                {
                    _entities.ModelNumberRangeGroupLinkEntities.Remove(item);
                }
                var dlt4 = _entities.ModelNumberMainGroupEntities.Where(x => (conditions.groupIdList.Contains(x.model_number_group_id)));
                foreach (var item in dlt4)
                {
                    _entities.ModelNumberMainGroupEntities.Remove(item);
                }
                // Nothing is written until this call, so an exception thrown earlier leaves the
                // database untouched.
                _entities.SaveChanges();
            }
            catch (Exception ex)
            {
                Logger.Error("Error:\n{0}".Formats(ex));
                return DBErrorCode.DB_UNKNON_EXCEPTION;
            }
            return nRet;
        }


        /// <summary>
        /// UI-side counterpart of the delete: it removes the UI link rows and the UI main-group
        /// rows for the given group ids and commits both in one SaveChanges call.
        /// </summary>
        public int DeleteUiModelNumberLinkDatas(List<UiModelNumberLinkData> needDelete)
        {
            if (needDelete == null)
            {
                return DBErrorCode.DB_OBJECT_INVALID;
            }
            var nRet = DBErrorCode.DB_SUCCESSFULLY;
            try
            {
                var conditions = new
                {
                    groupIdList = needDelete.Select(x => x.ModelNumberGroupId).ToList()
                };
                // This is the same existence check as in the parameter-side delete, but it passes
                // 1 as the second argument where that one passes 0.
                var isGroupIdListExist = IsModelNumberGroupIdListExist(conditions.groupIdList, 1);
                if (!isGroupIdListExist)
                {
                    return DBErrorCode.DB_OBJECT_NOEXIST;
                }
                var dlt1 = _entities.ModelNumberUILinks.Where(x => (conditions.groupIdList.Contains(x.model_number_group_id)));
                foreach (var item in dlt1)
                {
                    _entities.ModelNumberUILinks.Remove(item);
                }
                var dlt2 = _entities.ModelNumberUIMainGroups.Where(x => (conditions.groupIdList.Contains(x.model_number_group_id)));
                foreach (var item in dlt2)
                {
                    _entities.ModelNumberUIMainGroups.Remove(item);
                }
                _entities.SaveChanges();
            }
            catch (Exception ex)
            {
                Logger.Error("Error:\n{0}".Formats(ex));
                return DBErrorCode.DB_UNKNON_EXCEPTION;
            }
            return nRet;
        }

        /// <summary>
        /// Builds one DbModelNumberLinkData per group id for a parameter by merging four tables in
        /// order: default, visible, range and main. Only the default pass always creates new
        /// objects. Each later pass calls the DbModelNumberLinkData helper with `allDatas`, and
        /// `isNewCreated` tells whether the returned object still has to be appended.
        /// </summary>
        public List<DbModelNumberLinkData> GetModelNumberLinkDatas(int paramId)
        {
            var retDatas = new List<DbModelNumberLinkData>();
            try
            {
                var allDatas = new List<DbModelNumberLinkData>();
                // ToList runs the grouped query once, before the loop adds anything to the objects
                // it builds.
                var dbModelNumberDefaultDatass = _entities.ModelNumberDefaultGroupLinkEntities.Where(x => (x.param_id == paramId)).GroupBy(x => x.model_number_group_id).ToList();
                foreach (var valuese in dbModelNumberDefaultDatass)
                {
                    var dbModelNumberData = new DbModelNumberLinkData();
                    // Data loaded from the database is marked IsStoraged. In the UI save path this
                    // is the state that sends an item to the update step.
                    dbModelNumberData.CurrentState = DBData.DbModelNumberLinkData.ModelNumberDataState.IsStoraged;
                    dbModelNumberData.ModelNumberGroupId = valuese.Key;
                    foreach (var v in valuese)
                    {
                        var value = DbDataConvert.Convert(v);
                        dbModelNumberData.AddDefaultModelNumberDefaultGroup(value);
                    }
                    allDatas.Add(dbModelNumberData);
                }
                #region 处理可见性组
                // The visible rows are grouped by `default_group_id`, and those keys are merged
                // with the groups built from `model_number_group_id` in the default pass.
                var dbModelNumberVisibleDatass = _entities.ModelNumberVisibleGroupLinkEntities.Where(x => (x.param_id == paramId)).GroupBy(x => x.default_group_id).ToList();
                foreach (var dbModelNumberVisibleDatas in dbModelNumberVisibleDatass)
                {
                    bool isNewCreated;
                    var dbModelNumberData = DbModelNumberLinkData(dbModelNumberVisibleDatas, allDatas, out isNewCreated);
                    foreach (var modelNumberVisibleGroupLinkEntity in dbModelNumberVisibleDatas)
                    {
                        var value = DbDataConvert.Convert(modelNumberVisibleGroupLinkEntity);
                        dbModelNumberData.AddDefaultModelNumberVisibleGroup(value);
                    }
                    if (isNewCreated)
                        allDatas.Add(dbModelNumberData);
                }
                #endregion

                #region 处理范围组
                var dbModelNumberRangeDatass = _entities.ModelNumberRangeGroupLinkEntities.Where(x => (x.param_id == paramId)).GroupBy(x => x.default_group_id).ToList();
                foreach (var dbModelNumberRangeDatas in dbModelNumberRangeDatass)
                {
                    bool isNewCreated;
                    var dbModelNumberData = DbModelNumberLinkData(dbModelNumberRangeDatas, allDatas, out isNewCreated);
                    // The range rows are sorted by Index, so each language list is filled in
                    // ascending Index order.
                    var dbModelNumberRangeSorted = dbModelNumberRangeDatas.OrderBy(x => x.Index);
                    foreach (var modelNumberRangeGroupLinkEntity in dbModelNumberRangeSorted)
                    {
                        var value = DbDataConvert.Convert(modelNumberRangeGroupLinkEntity);
                        // LanguageType 0 goes to ModelNumberRangeCns and 1 goes to
                        // ModelNumberRangeIxsanix. Rows with any other value are dropped.
                        if (value.LanguageType == 0)
                        {
                            dbModelNumberData.ModelNumberRangeCns.Add(value);
                        }
                        else if(value.LanguageType==1)
                        {
                            dbModelNumberData.ModelNumberRangeIxsanix.Add(value);
                        }
                    }
                    if (isNewCreated)
                        allDatas.Add(dbModelNumberData);
                }
                #endregion
                var dbModelNumberMainDatass = _entities.ModelNumberMainGroupEntities.Where(x => (x.param_id == paramId)).GroupBy(x => x.model_number_group_id).ToList();
                foreach (var dbModelNumberMainDatas in dbModelNumberMainDatass)
                {
                    bool isNewCreated;
                    var dbModelNumberData = DbModelNumberLinkData(dbModelNumberMainDatas, allDatas, out isNewCreated);
                    // The main-group rows are added in ascending `start_index` order.
                    var dbModelNumberMainSorted = dbModelNumberMainDatas.OrderBy(x => x.start_index);
                    foreach (var modelNumberMainSorted in dbModelNumberMainSorted)
                    {
                        var value = DbDataConvert.Convert(modelNumberMainSorted);
                        dbModelNumberData.AddModelNumberCondition(value);
                    }
                    if (isNewCreated)
                        allDatas.Add(dbModelNumberData);
                }
                // Groups whose ModelNumberMainGroup is empty are discarded. For example, a group
                // that has default and visible rows but no entries in ModelNumberMainGroup does
                // not appear in the result.
                allDatas = allDatas.Where(x => (x.ModelNumberMainGroup.Count > 0)).ToList();
                foreach (var modelNumberLinkData in allDatas)
                {
                    // ParamId is set only on the groups that survive the filter.
                    modelNumberLinkData.ParamId = paramId;
                }
                retDatas = new List<DbModelNumberLinkData>(allDatas);
            }
            catch (Exception ex)
            {
                Logger.Error("Error:\n{0}".Formats(ex));
                // On an error the partially built list is thrown away and an empty one is
                // returned, so the caller cannot tell a failure from a parameter with no links.
                return new List<DbModelNumberLinkData>();
            }
            return retDatas;
        }

        /// <summary>
        /// Loads the UI-side link groups for one affected id, keeping only rows whose link type
        /// equals CurrentModelNumberLinkType. Rows are grouped by `model_number_group_id` from two
        /// tables, the UI links and the UI main groups, and merged per group through the
        /// UiModelNumberLinkData helper.
        /// </summary>
        public List<UiModelNumberLinkData> GetModelNumberLinkDatas(int AffectedId,int type)
        {
            var retDatas = new List<UiModelNumberLinkData>();
            try
            {
                var allDatas = new List<UiModelNumberLinkData>();
                var dbmodelNumberLinkUi = _entities.ModelNumberUILinks.Where(x => x.relatedUI_id == AffectedId && x.link_type == CurrentModelNumberLinkType).GroupBy(x => x.model_number_group_id).ToList();
                foreach (var dbDatas in dbmodelNumberLinkUi)
                {
                    bool isNewCreated;
                    var uiData = UiModelNumberLinkData(dbDatas, allDatas, out isNewCreated);
                    // AffectedLinkType is set only in this first pass. A group that appears only
                    // in the main-group table does not get it from this method.
                    uiData.AffectedLinkType = CurrentModelNumberLinkType;
                    foreach (var dbEntity in dbDatas)
                    {
                        var value = DbDataConvert.Convert(dbEntity);
                         uiData.AddDefaultModelNumberPropertyGroup(value);
                    }
                    if (isNewCreated)
                        allDatas.Add(uiData);

                }
                // The main-group table filters on `releted_id` and `related_linkType`, using the
                // same id and link type as the first query.
                var dbmodelNumberMainLinkUi = _entities.ModelNumberUIMainGroups.Where(x => x.releted_id == AffectedId && x.related_linkType == CurrentModelNumberLinkType).GroupBy(x => x.model_number_group_id).ToList();
                foreach (var dbSorted in dbmodelNumberMainLinkUi)
                {
                    bool isNewCreated;
                    var uiData = UiModelNumberLinkData(dbSorted, allDatas, out isNewCreated);
                    // The conditions are added in ascending `start_index` order.
                    var dbSortedData = dbSorted.OrderBy(x => x.start_index);
                    foreach (var dbEntity in dbSortedData)
                    {
                        var value = DbDataConvert.Convert(dbEntity);
                        uiData.AddUiModelNumberCondition(value);
                    }
                    if (isNewCreated)
                        allDatas.Add(uiData);
                }
                // Unlike the parameter-side load, no group is filtered out here. Every group found
                // in either table is returned with AffectedId set.
                foreach (var uiModelNumberLinkData in allDatas)
                {
                    uiModelNumberLinkData.AffectedId = AffectedId;
                }                
                retDatas = new List<UiModelNumberLinkData>(allDatas);
            }
            catch (Exception ex)
            {
                Logger.Error("Error:\n{0}".Formats(ex));
               return new List<UiModelNumberLinkData>();
            }
            return retDatas;
        }

        /// <summary>
        /// Returns every range link row, sorted first by `default_group_id`, then by
        /// `language_type`, then by Index. It has no try/catch, so query exceptions reach the
        /// caller.
        /// </summary>
        public List<ModelNumberRangeGroupLinkEntity> LoadAllRangeLink()
        {
            var data = _entities.ModelNumberRangeGroupLinkEntities.OrderBy(link => link.default_group_id).ThenBy(link => link.language_type).ThenBy(link => link.Index).ToList();            
            return data;
        }
        /// <summary>
        /// Passes the model number to ApplyParamChanges with null as the second argument and
        /// returns its result unchanged.
        /// </summary>
        public List<DBParam> GetParamsByModelNumber(string modelNumber)
        {          
            return ApplyParamChanges(modelNumber, null);
        }
    }
}
