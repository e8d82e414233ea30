/*
 * Synchronizes the model-number link data held in memory with the Entity Framework sets in
 * _entities, and fills the UI collections by lazy loading. Each update method handles the
 * single-row links (default, visible or property group) as update, remove or insert, then compares
 * the id lists of multi-row links. It does this through CalculateAddDeleteUpdateDataIds: ids
 * returned in the "db more" list are removed, ids in the "new more" list pick inputs to insert,
 * and "same" ids pick rows to overwrite. Newly inserted rows get their database-generated keys
 * written back onto the input objects after SaveChanges. Helpers find or create per-group link
 * data for an IGrouping key and check whether group ids exist. The lazy loaders append operator
 * results to UiAppearanceModels, UiCategories, UiPages and UiGroups and load each item's children.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Windows;
using DBService.Common;
using DBService.DBData;
using DBService.Entities;
using DBService.Version;
using DotNet.Log4Net.LogBuilder;
using WELRITO.LanguageLib.Utilities;

namespace DBService.Services
{
    public partial class DBDataService
        : DBCoreData
    {
        #region Methods

        /// <summary>
        /// Brings the default-group, visible-group, range and condition rows for one model-number
        /// group in line with modelNumberLinkData. Inserted rows have their new keys copied back
        /// into the input objects, so the caller's data carries real ids afterwards.
        /// </summary>
        private int UpdateModelNumberLinkData(DbModelNumberLinkData modelNumberLinkData)
        {
            // A null argument is rejected before any database access.
            if (null == modelNumberLinkData)
                return (int) DBErrorCode.DB_OBJECT_INVALID;

            // dbAcion is never reassigned, so a run that ends without an exception returns
            // DB_SUCCESSFULLY.
            var dbAcion = (int) DBErrorCode.DB_SUCCESSFULLY;
            try
            {
                //For code snippet: var modelNumberGroupId = modelNumberLinkData.ModelNumberGroupId;
                //It's a Prof Of Closures: delegate funcs' parameters are same to the var(global variables here) when calling the funcs!!!
                var modelNumberGroupId = modelNumberLinkData.ModelNumberGroupId;
                // Only the first default-group entry is used; any further entries in the
                // collection are ignored.
                var defaultModelNumberGroupLink =
                    modelNumberLinkData.DbModelNumberDefaultGroupDatas.FirstOrDefault();
                var linkInDbForDefaultGroup =
                    _entities.ModelNumberDefaultGroupLinkEntities.FirstOrDefault(
                        x => x.model_number_group_id == modelNumberGroupId);
                // Both present: overwrite the stored row. Only the stored row exists: delete it.
                // Only the input exists: insert it. Neither exists: nothing happens.
                if (defaultModelNumberGroupLink != null && null != linkInDbForDefaultGroup)
                {
                    linkInDbForDefaultGroup.default_cn = defaultModelNumberGroupLink.DefaultValueCn;
                    linkInDbForDefaultGroup.default_en = defaultModelNumberGroupLink.DefaultValueEn;
                    linkInDbForDefaultGroup.reserve = defaultModelNumberGroupLink.Reserve;
                }
                else if (null != linkInDbForDefaultGroup)
                {
                    _entities.ModelNumberDefaultGroupLinkEntities.Remove(linkInDbForDefaultGroup);
                }
                else if (defaultModelNumberGroupLink != null)
                {
                    // SaveChanges runs immediately so the generated key can be copied back. It
                    // also flushes any other changes already pending in the context.
                    var tempDefaultGroupLinkEntity = DbDataConvert.Convert(defaultModelNumberGroupLink);
                    _entities.ModelNumberDefaultGroupLinkEntities.Add(tempDefaultGroupLinkEntity);
                    _entities.SaveChanges();
                    defaultModelNumberGroupLink.ModelNumberDefaultGroupLinkId =
                        tempDefaultGroupLinkEntity.model_number_default_group_link_id;
                }

                // The visible-group link follows the same three-way rule as the default group, but
                // matches rows on default_group_id rather than model_number_group_id.
                var visbileModelNumberGroupLink =
                    modelNumberLinkData.DbModelNumberVisibleGroupDatas.FirstOrDefault();
                var linkInDbForVisibleModelNum =
                    _entities.ModelNumberVisibleGroupLinkEntities.FirstOrDefault(
                        x => x.default_group_id == modelNumberGroupId);
                if (null != linkInDbForVisibleModelNum && visbileModelNumberGroupLink != null)
                {
                    linkInDbForVisibleModelNum.is_visible = visbileModelNumberGroupLink.IsVisible;
                }
                else if (null != linkInDbForVisibleModelNum)
                {
                    _entities.ModelNumberVisibleGroupLinkEntities.Remove(linkInDbForVisibleModelNum);
                }
                else if (visbileModelNumberGroupLink != null)
                {
                    var tempEntity = DbDataConvert.Convert(visbileModelNumberGroupLink);
                    _entities.ModelNumberVisibleGroupLinkEntities.Add(tempEntity);
                    _entities.SaveChanges();
                    visbileModelNumberGroupLink.ModelNumberVisibleGroupLinkId =
                        tempEntity.model_number_visible_group_link_id;
                }

                // For code snippet: var modelNumberGroupId = modelNumberLinkData.ModelNumberGroupId;
                // After calling the func: (current functions' parameters) = modelNumberLinkData.?
                // We should build new ModelNumberRangeGroupLink[New MoreIds][Same MoreIds] ==> new modelNumberLinkData
                // If we use (current functions' parameters) directly, bug occurs when SameIds, but NewMoreIds > 0!

                var modelranges = new List<DbModelNumberRangeGroupLink>();
                // Cn ranges come first and Ixsanix ranges follow. This combined order is what the
                // Index values below are computed from.
                modelranges.AddRange(modelNumberLinkData.ModelNumberRangeCns);
                modelranges.AddRange(modelNumberLinkData.ModelNumberRangeIxsanix);
                var modelNumberIds = modelranges.Select(x => x.ModelNumberRangeGroupLinkId).ToList();
                // Only the keys of the stored ranges for this group are fetched. The entities
                // themselves are loaded later, filtered by the id lists.
                var modelRangeInDb =
                    _entities.ModelNumberRangeGroupLinkEntities.Where(x => x.default_group_id == modelNumberGroupId)
                        .Select(x => x.model_number_range_group_link_id).ToList();
                var dbMoreIds = new List<int>();
                var newMoreIds = new List<int>();
                var sameIds = new List<int>();
                // The three empty lists are output parameters and are filled by this call.
                // Everything below depends on which ids end up in each list.
                CalculateAddDeleteUpdateDataIds(modelRangeInDb, modelNumberIds, dbMoreIds, newMoreIds, sameIds);

                // Ranges stored for the group but absent from the input are marked for deletion.
                // The deletion is written by the SaveChanges call after the insert loop.
                var overflowLinks = _entities.ModelNumberRangeGroupLinkEntities.Where(x => dbMoreIds.Contains(x.model_number_range_group_link_id));
                foreach (var overflowLink in overflowLinks)
                {
                    var overflowLink1 = overflowLink;
                    _entities.ModelNumberRangeGroupLinkEntities.Remove(overflowLink1);
                }

                //get new modelranges
                var newRanges = modelranges.Where(x => newMoreIds.Contains(x.ModelNumberRangeGroupLinkId)).ToList();
                var newRangeLinkEntities = new List<ModelNumberRangeGroupLinkEntity>();
                foreach (var tempRange in newRanges)
                {
                    // Index is the range's position among the input ranges whose id is still 0.
                    // For example, ids [5, 0, 7, 0] give the two new ranges Index 0 and 1. It must
                    // be computed before the id write-back below, which replaces those zeros.
                    var modelNumberRangeGroupLinkEntity = DbDataConvert.Convert(tempRange);
                    //update the index, for saving sort
                    modelNumberRangeGroupLinkEntity.Index = modelranges.Where(x => x.ModelNumberRangeGroupLinkId == 0)
                        .ToList().IndexOf(tempRange);
                    _entities.ModelNumberRangeGroupLinkEntities.Add(modelNumberRangeGroupLinkEntity);
                    newRangeLinkEntities.Add(modelNumberRangeGroupLinkEntity);
                }
                // One SaveChanges covers the removals, the inserts and any earlier single-row
                // updates. It assigns model_number_range_group_link_id to every new entity.
                _entities.SaveChanges();

                // Pairing by position works because newRanges and newRangeLinkEntities were filled
                // in the same loop, in the same order.
                for (int i = 0; i < newRanges.Count; i++)
                {
                    newRanges[i].ModelNumberRangeGroupLinkId = newRangeLinkEntities[i].model_number_range_group_link_id;
                }

                // Each stored range whose id is in sameIds gets the language, prefix and value of
                // the input with the matching id. Rows with no matching input are left untouched.
                var sameLinks = _entities.ModelNumberRangeGroupLinkEntities.Where(x => sameIds.Contains(x.model_number_range_group_link_id));
                foreach (var sameLink in sameLinks)
                {
                    var pKey = sameLink.model_number_range_group_link_id;
                    var tempRange = modelranges.FirstOrDefault(x => x.ModelNumberRangeGroupLinkId == pKey);
                    if (null != tempRange)
                    {
                        sameLink.language_type = tempRange.LanguageType;
                        sameLink.prefix = tempRange.Prefix;
                        sameLink.range_value = tempRange.RangeValue;
                        //update the index, for saving sort
                        sameLink.Index =
                            modelranges.Where(x => x.ModelNumberRangeGroupLinkId != 0)
                                .ToList()
                                .IndexOf(tempRange);
                    }
                }

                // For code snippet: var modelNumberGroupId = modelNumberLinkData.ModelNumberGroupId;
                // After calling the func: (current functions' parameters) = modelNumberLinkData.?
                // We should build new ModelNumberCondition[New MoreIds][Same MoreIds] ==> new modelNumberLinkData
                // If we use (current functions' parameters) directly, bug occurs when SameIds, but NewMoreIds > 0!

                var conditionIds = modelNumberLinkData.ModelNumberConditions.Select(x => x.PrimeryKeyId).ToList();
                // Conditions are matched on model_number_main_group_id and compared against the
                // input PrimeryKeyId values, using the same add/delete/update split as the ranges.
                var conditionInDb =
                    _entities.ModelNumberMainGroupEntities.Where(x => x.model_number_group_id == modelNumberGroupId)
                        .Select(x => x.model_number_main_group_id).ToList();
                var dbMoreConditonIds = new List<int>();
                var newMoreConditonIds = new List<int>();
                var sameConditonIds = new List<int>();
                CalculateAddDeleteUpdateDataIds(conditionInDb, conditionIds, dbMoreConditonIds, newMoreConditonIds,
                    sameConditonIds);

                var overflowConditions = _entities.ModelNumberMainGroupEntities.Where(x => dbMoreConditonIds.Contains(x.model_number_main_group_id));
                foreach (var overflowCondition in overflowConditions)
                {
                    var overflowCondition1 = overflowCondition;
                    _entities.ModelNumberMainGroupEntities.Remove(overflowCondition1);
                }

                var newConditions = modelNumberLinkData.ModelNumberConditions.Where(x => newMoreConditonIds.Contains(x.PrimeryKeyId)).ToList();
                var newConditionEntities = new List<ModelNumberMainGroupEntity>();
                foreach (var newCondition in newConditions)
                {
                    var newConditonEntity = DbDataConvert.Convert(newCondition);
                    // The group id comes from the link data, not from the converted condition, so
                    // every inserted condition belongs to this group.
                    newConditonEntity.model_number_group_id = modelNumberLinkData.ModelNumberGroupId;
                    _entities.ModelNumberMainGroupEntities.Add(newConditonEntity);
                    newConditionEntities.Add(newConditonEntity);
                }
                // This save writes the condition removals and inserts, plus the range updates made
                // in the loop above.
                _entities.SaveChanges();
                // Again relies on newConditions and newConditionEntities sharing the same order.
                for (int i = 0; i < newConditions.Count; i++)
                {
                    newConditions[i].PrimeryKeyId = newConditionEntities[i].model_number_main_group_id;
                }

                var sameConditions =
                    _entities.ModelNumberMainGroupEntities.Where(
                        x => sameConditonIds.Contains(x.model_number_main_group_id));
                var eeeeeeecondition = modelNumberLinkData.ModelNumberConditions;
                // Only the value column is overwritten for matching conditions. No SaveChanges
                // follows in this method, so these changes stay pending in the context.
                foreach (var sameCondition in sameConditions)
                {
                    var pKey = sameCondition.model_number_main_group_id;
                    var condition = eeeeeeecondition.FirstOrDefault(x => x.PrimeryKeyId == pKey);
                    if (null != condition)
                    {
                        sameCondition.value = condition.Value;
                    }
                }
            }
            catch (Exception exception)
            {
                // Any failure is logged and reported as DB_UNKNON_EXCEPTION. SaveChanges calls
                // that already succeeded in this method are not undone here.
                Logger.Error(string.Format("Error:\n{0}", exception));
                return (int) DBErrorCode.DB_UNKNON_EXCEPTION;
            }
            return dbAcion;
        }

        /// <summary>
        /// UI counterpart of UpdateModelNumberLinkData. It handles one property-group link and the
        /// UI condition rows for a model-number group, with the same update/remove/insert rules and
        /// key write-back.
        /// </summary>
        private int UpdateUiModelNumberLinkData(UiModelNumberLinkData modelNumberLinkData)
        {
            if (null == modelNumberLinkData)
                return (int) DBErrorCode.DB_OBJECT_INVALID;

            var dbAcion = (int) DBErrorCode.DB_SUCCESSFULLY;
            try
            {
                var modelNumberGroupId = modelNumberLinkData.ModelNumberGroupId;

                // Only the first property-group entry is considered. The stored link is looked up
                // by model_number_group_id.
                var tempDefaultGroupLink =
                    modelNumberLinkData.UiModelNumberPropertyGroupDatas.FirstOrDefault();
                var linkInDbForDefaultGroup =
                    _entities.ModelNumberUILinks.FirstOrDefault(
                        x => x.model_number_group_id == modelNumberGroupId);
                if (linkInDbForDefaultGroup != null && null != tempDefaultGroupLink)
                {
                    linkInDbForDefaultGroup.property_value = tempDefaultGroupLink.PropertyValue;
                }
                else if (null != linkInDbForDefaultGroup)
                {
                    _entities.ModelNumberUILinks.Remove(linkInDbForDefaultGroup);
                }
                else if (tempDefaultGroupLink != null)
                {
                    // The insert is saved at once so link_id can be copied back onto the input
                    // entry.
                    var tempDefaultGroupLinkEntity = DbDataConvert.Convert(tempDefaultGroupLink);
                    _entities.ModelNumberUILinks.Add(tempDefaultGroupLinkEntity);
                    _entities.SaveChanges();
                    tempDefaultGroupLink.LinkId =
                        tempDefaultGroupLinkEntity.link_id;
                }

                // For code snippet: var modelNumberGroupId = modelNumberLinkData.ModelNumberGroupId;
                // After calling the func: (current functions' parameters) = modelNumberLinkData.?
                // We should build new ModelNumberCondition[New MoreIds][Same MoreIds] ==> new modelNumberLinkData
                // If we use (current functions' parameters) directly, bug occurs when SameIds, but NewMoreIds > 0!

                var conditionIds = modelNumberLinkData.ModelNumberConditions.Select(x => x.PrimeryKeyId).ToList();
                // Stored UI conditions are identified by their id column, and inputs by
                // PrimeryKeyId.
                var conditionInDb =
                    _entities.ModelNumberUIMainGroups.Where(x => x.model_number_group_id == modelNumberGroupId)
                        .Select(x => x.id).ToList();
                var dbMoreConditonIds = new List<int>();
                var newMoreConditonIds = new List<int>();
                var sameConditonIds = new List<int>();
                CalculateAddDeleteUpdateDataIds(conditionInDb, conditionIds, dbMoreConditonIds, newMoreConditonIds,
                    sameConditonIds);

                // UI conditions stored for the group but absent from the input are removed when
                // the save below runs.
                var overflowConditions = _entities.ModelNumberUIMainGroups.Where(x => dbMoreConditonIds.Contains(x.id));
                foreach (var overflowCondition in overflowConditions)
                {
                    var overflowCondition1 = overflowCondition;
                    _entities.ModelNumberUIMainGroups.Remove(overflowCondition1);
                }

                var newConditions = modelNumberLinkData.ModelNumberConditions.Where(x => newMoreConditonIds.Contains(x.PrimeryKeyId)).ToList();
                var newConditionEntities = new List<ModelNumberUIMainGroup>();
                foreach (var newCondition in newConditions)
                {
                    // Uses the Convert overload that takes a second argument of 1. Group id and
                    // related_linkType are then set from the link data, so every new row carries
                    // AffectedLinkType.
                    var newConditonEntity = DbDataConvert.Convert(newCondition, 1);
                    newConditonEntity.model_number_group_id = modelNumberLinkData.ModelNumberGroupId;
                    newConditonEntity.related_linkType = modelNumberLinkData.AffectedLinkType;
                    _entities.ModelNumberUIMainGroups.Add(newConditonEntity);
                    newConditionEntities.Add(newConditonEntity);
                }
                // Writes the removals, the inserts and the earlier property-link change. It
                // assigns id to each new UI condition, which the loop below copies back by
                // position.
                _entities.SaveChanges();
                for (int i = 0; i < newConditions.Count; i++)
                {
                    newConditions[i].PrimeryKeyId = newConditionEntities[i].id;
                }

                var sameConditions =
                    _entities.ModelNumberUIMainGroups.Where(
                        x => sameConditonIds.Contains(x.id));
                var eeeeeeecondition = modelNumberLinkData.ModelNumberConditions;
                // Matching UI conditions only get their value replaced. No SaveChanges follows in
                // this method.
                foreach (var sameCondition in sameConditions)
                {
                    var pKey = sameCondition.id;
                    var condition = eeeeeeecondition.FirstOrDefault(x => x.PrimeryKeyId == pKey);
                    if (null != condition)
                    {
                        sameCondition.value = condition.Value;
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Error(string.Format("Error:\n{0}", exception));
                // Failures are logged and mapped to DB_UNKNON_EXCEPTION, the same as in the non-UI
                // update.
                return (int)DBErrorCode.DB_UNKNON_EXCEPTION;
            }
            return dbAcion;
        }

        /// <summary>
        /// Returns the link data in dbModelNumberLinkDatas whose group id equals the grouping key.
        /// If none exists, it returns a new IsStoraged instance for that key. The list is not
        /// modified; isNew tells the caller whether the returned object still has to be added to
        /// it.
        /// </summary>
        private DbModelNumberLinkData DbModelNumberLinkData<T>(IGrouping<int, T> linkedData,
            List<DbModelNumberLinkData> dbModelNumberLinkDatas, out bool isNew)
        {
            var currentGroupId = linkedData.Key;
            var tempGroupLinkData =
                dbModelNumberLinkDatas.FirstOrDefault(x => x.ModelNumberGroupId == currentGroupId);
            isNew = false;
            if (tempGroupLinkData == null)
            {
                tempGroupLinkData = new DbModelNumberLinkData
                {
                    CurrentState = DBData.DbModelNumberLinkData.ModelNumberDataState.IsStoraged,
                    ModelNumberGroupId = currentGroupId,
                };
                isNew = true;
            }
            return tempGroupLinkData;
        }

        /// <summary>
        /// Same find-or-create lookup as the Db version, for UI link data. The new instance takes
        /// its state value from the DbModelNumberLinkData enum.
        /// </summary>
        private UiModelNumberLinkData UiModelNumberLinkData<T>(IGrouping<int, T> linkedData,
            List<UiModelNumberLinkData> uiModelNumberLinkDatas, out bool isNew)
        {
            var currentGroupId = linkedData.Key;
            var tempGroupLinkData =
                uiModelNumberLinkDatas.FirstOrDefault(x => x.ModelNumberGroupId == currentGroupId);
            isNew = false;
            if (tempGroupLinkData == null)
            {
                tempGroupLinkData = new UiModelNumberLinkData
                {
                    CurrentState = DBData.DbModelNumberLinkData.ModelNumberDataState.IsStoraged,
                    ModelNumberGroupId = currentGroupId,
                };
                isNew = true;
            }
            return tempGroupLinkData;
        }

        /// <summary>
        /// A type of 0 checks the main-group condition set; any other value checks the UI
        /// main-group set. The result is true when at least one row has the given group id.
        /// </summary>
        private bool IsModelNumberGroupIdExist(int modelNumberGroupId, int type = 0)
        {
            if (0 == type)
            {
                var tempCond =
                    _entities.ModelNumberMainGroupEntities.FirstOrDefault(x => x.model_number_group_id == modelNumberGroupId);
                return tempCond != null;
            }
            else
            {
                var tempCond =
                    _entities.ModelNumberUIMainGroups.FirstOrDefault(x => x.model_number_group_id == modelNumberGroupId);
                return tempCond != null;
            }
        }

        /// <summary>
        /// Groups rows by group id and counts the groups whose key appears in the list, then
        /// compares that count with the list length. An empty list gives true. Duplicates give
        /// false: [3, 3] with group 3 stored yields 1 group against a length of 2.
        /// </summary>
        private bool IsModelNumberGroupIdListExist(List<int> modelNumberGroupIdList, int type = 0)
        {
            if (0 == type)
            {
                var tempConds =
                    _entities.ModelNumberMainGroupEntities.GroupBy(x => x.model_number_group_id)
                        .Where(x => modelNumberGroupIdList.Contains(x.Key)).ToList();
                return tempConds.Count == modelNumberGroupIdList.Count;
            }
            else
            {
                var tempConds =
                    _entities.ModelNumberUIMainGroups.GroupBy(x => x.model_number_group_id)
                        .Where(x => modelNumberGroupIdList.Contains(x.Key)).ToList();
                return tempConds.Count == modelNumberGroupIdList.Count;
            }
        }

        #endregion

        #region Lazy Loading Methods

        /// <summary>
        /// The lazy loaders only append, so calling a loader again without clearing first would add
        /// the same items twice.
        /// </summary>
        private void ClearUiData()
        {
            UiAppearanceModels.Clear();
            UiCategories.Clear();
            UiPages.Clear();
            UiGroups.Clear();
        }

        /// <summary>
        /// Each appearance model is added to UiAppearanceModels, and its categories are loaded
        /// right after it.
        /// </summary>
        private void LazyLoadAppearanceModels()
        {
            var modelAppearanceOperator = new AppearanceModelOperator();
            var appearanceModels = modelAppearanceOperator.LoadAppearanceModels();

            foreach (var appearanceModel in appearanceModels)
            {
                UiAppearanceModels.Add(appearanceModel);
                LoadModelCategories(appearanceModel);
            }
        }

        /// <summary>
        /// All loaded categories are added first. A second pass then loads child categories and
        /// pages for every entry in UiCategories, including entries that were already present
        /// before this call.
        /// </summary>
        private void LazyLoadCategories()
        {
            var categoryOperator = new CategoryOperator();
            var categories = categoryOperator.LoadbUiCategories();

            foreach (var category in categories)
            {
                UiCategories.Add(category);
            }

            foreach (var dbUiCategory in UiCategories)
            {
                // Load child
                LoadChidCategories(dbUiCategory);
                // Load page for category.
                LoadPages(dbUiCategory);
            }
        }

        /// <summary>
        /// Each page is added to UiPages, followed immediately by its groups.
        /// </summary>
        private void LazyLoadPages()
        {
            var pageOperator = new PageOperator();
            var dbUiPages = pageOperator.LoadPages();

            foreach (var dbUiPage in dbUiPages)
            {
                UiPages.Add(dbUiPage);
                LoadGroups(dbUiPage);
            }
        }

        /// <summary>
        /// Each group is added to UiGroups and then its details are loaded.
        /// </summary>
        private void LazyLoadGroups()
        {
            var groupOperator = new GroupOperator();
            var dbUiGroups = groupOperator.LoadGroups();

            foreach (var dbUiGroup in dbUiGroups)
            {
                UiGroups.Add(dbUiGroup);
                LoadGroupDetail(dbUiGroup);
            }
        }

        #endregion
    }
}
