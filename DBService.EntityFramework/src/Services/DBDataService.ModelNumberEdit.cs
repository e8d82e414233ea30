/*
 * Maps one coded segment of a model number to its English meaning, using unit definitions from the
 * model number XML service. It also finds the highest group id in the main or UI group table. It
 * inserts the default, range, visible and UI link rows for a newly created link object and updates
 * batches of existing link objects. Every method works through the shared _entities context, so a
 * SaveChanges call also commits anything already staged there. Each method catches its own
 * exceptions, logs them and returns an error code or an empty string rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DBService.Entities;
using System.Data;
using System.Data.Objects;
using DBService.Common;
using DBService.DBData;
using SystemConfigService.DBData;
using DBService.DBData.ModelNumber;
using DBService.DBData.Material;
using DBService.Services.ModelNumberServices;
using DBService.AppSetting;
using DBService.DBData.Report;
using DBService.DBData.Production;
using System.Linq.Expressions;
using WELRITO.LanguageLib;
using System.Windows.Forms;
using LogBuilder = DotNet.Log4Net.LogBuilder;

namespace DBService.Services
{
    public partial class DBDataService : DBCoreData
    {
        #region ModelNumber Services
        /// <summary>
        /// 获取Model Number的单位的意义
        /// </summary>
        /// <param name="startIndex">开始下标(1开始)</param>
        /// <param name="modelNumber">查询的Model Number</param>
        /// <returns></returns>
        private string GetModelNumberMeaning(int startIndex, string modelNumber)
        {
            try
            {
                var modelNumberXmlMgr = ModelNumberXmlDataService.GetInstance();
                var modelNumberBlocks = modelNumberXmlMgr.GetModelNumberBlocks();
                if (modelNumberBlocks == null) return String.Empty;
                // Units from every block are flattened into one sequence, and the first unit whose
                // 1-based StartIndex matches is used, whichever block it belongs to.
                var modelNumberBlock = modelNumberBlocks
                    .SelectMany(x => x.ModelNumberUnits)
                    .FirstOrDefault(x => x.StartIndex == startIndex);
                if (modelNumberBlock == null) return String.Empty;
                // Positions are taken from this derived string, not from the raw modelNumber
                // argument.
                var modelNumber1 = GetOnlyLetterModelNumber(modelNumber);
                if (string.IsNullOrEmpty(modelNumber1)) return String.Empty;
                var length = modelNumberBlock.Length;
                string current;
                // With a length of 1, a single character is read; for example, startIndex 3 reads
                // index 2 of the derived string.
                if (length == 1)
                {
                    current = modelNumber1[startIndex - 1].ToString();
                }
                else
                {
                    // Reads length characters starting at the 0-based index startIndex - 1; for
                    // example, startIndex 4 and length 2 read indices 3 and 4. If the string is
                    // too short, an exception is thrown, caught below, and an empty string is
                    // returned.
                    current = modelNumber1.Substring(startIndex - 1, length);
                }
                // The segment must equal an option's Value exactly, using ordinal, case-sensitive
                // string equality.
                var optionValue = modelNumberBlock.OptionValues.FirstOrDefault(x => x.Value == current);
                if (optionValue == null) return String.Empty;
                return optionValue.ValueMeaningEn;
            }
            catch (Exception ex)
            {
                // A caller gets an empty string both when no meaning is found and when an error
                // occurs, so the two cases cannot be told apart.
                LogBuilder.Logger.Error(string.Format("Error:\n{0}", ex));
                return String.Empty;
            }
        }
        #endregion ModelNumber Services

        #region Model Number Link
        /// <summary>
        /// 获取Model Number Link数据编号
        /// </summary>
        /// <returns></returns>
        private int GetMaxModelNumberGroupId(int type = 0)
        {
            // Stays 0 when the chosen table is empty or the query fails.
            int modelNumberGroupId = 0;
            try
            {
                // Type 0 reads ModelNumberMainGroupEntities; any other value reads
                // ModelNumberUIMainGroups.
                if (0 == type)
                {
                    var modelNumberMainGroupIds = _entities.ModelNumberMainGroupEntities.Select(x => x.model_number_group_id).ToList();
                    // The Any check is needed because Max on an empty sequence throws
                    // InvalidOperationException.
                    if (modelNumberMainGroupIds.Any()) modelNumberGroupId = modelNumberMainGroupIds.Max();
                    return modelNumberGroupId;
                }
                else
                {
                    var modelNumberMainGroupIds = _entities.ModelNumberUIMainGroups.Select(x => x.model_number_group_id).ToList();
                    if (modelNumberMainGroupIds.Any()) modelNumberGroupId = modelNumberMainGroupIds.Max();
                    return modelNumberGroupId;
                }
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error(string.Format("Error:\n{0}", ex));
            }
            return modelNumberGroupId;
        }

        #region Model Number Default
        /// <summary>
        /// Model Number Default属性(增)
        /// </summary>
        /// <param name="modelNumberLinkData"></param>
        /// <returns></returns>
        private int AddModelNumberDefault(DbModelNumberLinkData modelNumberLinkData)
        {
            // A null argument is rejected before any database access.
            if (modelNumberLinkData == null) return DBErrorCode.DB_OBJECT_INVALID;
            int dbResult = DBErrorCode.DB_SUCCESSFULLY;
            try
            {
                // Only objects still marked IsNewCreated are inserted; any other state returns
                // DB_OBJECT_EXIST without touching the table.
                if (DbModelNumberLinkData.ModelNumberDataState.IsNewCreated != modelNumberLinkData.CurrentState)
                    return DBErrorCode.DB_OBJECT_EXIST;
                // The whole link table is loaded into memory, and the group id check below runs on
                // that list.
                var temp = _entities.ModelNumberDefaultGroupLinkEntities.ToList();
                bool isModelNumberGroupCodeExist = temp.Any(r => r.model_number_group_id == modelNumberLinkData.ModelNumberGroupId);
                // If any row already has this group id, DB_FIELD_CONLIFT is returned and no rows
                // are added.
                if (isModelNumberGroupCodeExist) return DBErrorCode.DB_FIELD_CONLIFT;
                //Import
                var entities = new List<ModelNumberDefaultGroupLinkEntity>();
                // Entities are added in the same order as the input list, and the id write-back
                // below depends on that order.
                foreach (var defaultGroupImport in modelNumberLinkData.DbModelNumberDefaultGroupDatas)
                {
                    var entity = DbDataConvert.Convert(defaultGroupImport);
                    entities.Add(entity);
                    //插入关系数据库
                    _entities.ModelNumberDefaultGroupLinkEntities.Add(entity);
                }
                // A single SaveChanges inserts all rows, and the database assigns their generated
                // keys at this point.
                _entities.SaveChanges();
                for (int i = 0; i < entities.Count; i++)
                {
                    // Index i matches each saved entity to the input item it came from, so the
                    // caller's objects receive their new link ids.
                    modelNumberLinkData.DbModelNumberDefaultGroupDatas[i].ModelNumberDefaultGroupLinkId = entities[i].model_number_default_group_link_id;
                }
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error(string.Format("Error:\n{0}", ex));
                return DBErrorCode.DB_UNKNON_EXCEPTION;
            }
            return dbResult;
        }
        #endregion Model Number Default

        #region Model Number Range
        /// <summary>
        /// Model Number Range属性(增)
        /// </summary>
        /// <param name="modelNumberLinkData"></param>
        /// <returns></returns>
        private int AddModelNumberRange(DbModelNumberLinkData modelNumberLinkData)
        {
            if (modelNumberLinkData == null) return DBErrorCode.DB_OBJECT_INVALID;
            int dbResult = DBErrorCode.DB_SUCCESSFULLY;
            try
            {
                if (DbModelNumberLinkData.ModelNumberDataState.IsNewCreated != modelNumberLinkData.CurrentState)
                    return DBErrorCode.DB_OBJECT_EXIST;
                // Both lists are checked against, and later written to, this one range link table.
                var temp = _entities.ModelNumberRangeGroupLinkEntities.ToList();
                bool isModelNumberGroupCodeExist = temp.Any(r => r.model_number_group_id == modelNumberLinkData.ModelNumberGroupId);
                if (isModelNumberGroupCodeExist) return DBErrorCode.DB_FIELD_CONLIFT;
                //cn与en
                var cnEntities = new List<ModelNumberRangeGroupLinkEntity>();
                // The first list is ModelNumberRangeCns; its entities are kept in cnEntities so
                // their ids can be copied back separately.
                foreach (var enDbmg in modelNumberLinkData.ModelNumberRangeCns)
                {
                    var enEntity = DbDataConvert.Convert(enDbmg);
                    cnEntities.Add(enEntity);
                    //插入关系数据库
                    _entities.ModelNumberRangeGroupLinkEntities.Add(enEntity);
                }
                var enEntities = new List<ModelNumberRangeGroupLinkEntity>();
                // The second list is ModelNumberRangeIxsanix, added to the same table after the
                // first list.
                foreach (var enDbmg in modelNumberLinkData.ModelNumberRangeIxsanix)
                {
                    var enEntity = DbDataConvert.Convert(enDbmg);
                    enEntities.Add(enEntity);
                    //插入关系数据库
                    _entities.ModelNumberRangeGroupLinkEntities.Add(enEntity);
                }
                // One SaveChanges commits both lists together.
                _entities.SaveChanges();
                for (int i = 0; i < cnEntities.Count; i++)
                {
                    // Each list is written back against its own entity list, so the two index
                    // ranges never mix.
                    modelNumberLinkData.ModelNumberRangeCns[i].ModelNumberRangeGroupLinkId = cnEntities[i].model_number_range_group_link_id;
                }
                for (int i = 0; i < enEntities.Count; i++)
                {
                    modelNumberLinkData.ModelNumberRangeIxsanix[i].ModelNumberRangeGroupLinkId = enEntities[i].model_number_range_group_link_id;
                }
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error(string.Format("Error:\n{0}", ex));
                return DBErrorCode.DB_UNKNON_EXCEPTION;
            }
            return dbResult;
        }
        #endregion Model Number Range

        #region Model Number Visible
        /// <summary>
        /// Model Number Visible属性(增)
        /// </summary>
        /// <param name="modelNumberLinkData"></param>
        /// <returns></returns>
        private int AddModelNumberVisible(DbModelNumberLinkData modelNumberLinkData)
        {
            if (modelNumberLinkData == null) return DBErrorCode.DB_OBJECT_INVALID;
            int dbResult = DBErrorCode.DB_SUCCESSFULLY;
            try
            {
                if (DbModelNumberLinkData.ModelNumberDataState.IsNewCreated != modelNumberLinkData.CurrentState)
                    return DBErrorCode.DB_OBJECT_EXIST;
                // The duplicate check runs on the visible link table only, independent of the
                // default and range tables.
                var temp = _entities.ModelNumberVisibleGroupLinkEntities.ToList();
                bool isModelNumberGroupCodeExist = temp.Any(r => r.model_number_group_id == modelNumberLinkData.ModelNumberGroupId);
                if (isModelNumberGroupCodeExist) return DBErrorCode.DB_FIELD_CONLIFT;
                //Import
                var entities = new List<ModelNumberVisibleGroupLinkEntity>();
                foreach (var visibleGroupImport in modelNumberLinkData.DbModelNumberVisibleGroupDatas)
                {
                    var entity = DbDataConvert.Convert(visibleGroupImport);
                    entities.Add(entity);
                    //插入关系数据库
                    _entities.ModelNumberVisibleGroupLinkEntities.Add(entity);
                }
                _entities.SaveChanges();
                for (int i = 0; i < entities.Count; i++)
                {
                    // Generated visible link ids are copied back by position into the caller's
                    // objects.
                    modelNumberLinkData.DbModelNumberVisibleGroupDatas[i].ModelNumberVisibleGroupLinkId = entities[i].model_number_visible_group_link_id;
                }
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error(string.Format("Error:\n{0}", ex));
                return DBErrorCode.DB_UNKNON_EXCEPTION;
            }
            return dbResult;
        }
        #endregion Model Number Visible

        #region UI Model Number Visible
        /// <summary>
        /// UI Model Number Visible属性(增)
        /// </summary>
        /// <param name="modelNumberLinkData"></param>
        /// <returns></returns>
        private int AddUiModelNumberVisible(UiModelNumberLinkData modelNumberLinkData)
        {
            if (modelNumberLinkData == null) return DBErrorCode.DB_OBJECT_INVALID;
            int dbResult = DBErrorCode.DB_SUCCESSFULLY;
            try
            {
                // The UI link object is compared with the state values defined on
                // DbModelNumberLinkData.
                if (DbModelNumberLinkData.ModelNumberDataState.IsNewCreated != modelNumberLinkData.CurrentState)
                    return DBErrorCode.DB_OBJECT_EXIST;
                // Duplicates are checked against ModelNumberUILinks by model_number_group_id.
                var temp = _entities.ModelNumberUILinks.ToList();
                bool isModelNumberGroupCodeExist = temp.Any(r => r.model_number_group_id == modelNumberLinkData.ModelNumberGroupId);
                if (isModelNumberGroupCodeExist) return DBErrorCode.DB_FIELD_CONLIFT;
                //Import
                var entities = new List<ModelNumberUILink>();
                foreach (var visibleGroupImport in modelNumberLinkData.UiModelNumberPropertyGroupDatas)
                {
                    var entity = DbDataConvert.Convert(visibleGroupImport);
                    entities.Add(entity);
                    //插入关系数据库
                    _entities.ModelNumberUILinks.Add(entity);
                }
                _entities.SaveChanges();
                for (int i = 0; i < entities.Count; i++)
                {
                    // The generated link_id of each saved row is copied back to the matching input
                    // item by index.
                    modelNumberLinkData.UiModelNumberPropertyGroupDatas[i].LinkId = entities[i].link_id;
                }
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error(string.Format("Error:\n{0}", ex));
                return DBErrorCode.DB_UNKNON_EXCEPTION;
            }
            return dbResult;
        }
        #endregion UI Model Number Visible

        /// <summary>
        /// 更新Model Number Link
        /// </summary>
        /// <param name="modelNumberLinkDatas"></param>
        /// <returns></returns>
        private int UpdateModelNumberLinkDatas(List<DbModelNumberLinkData> modelNumberLinkDatas)
        {
            // A null list returns DB_OBJECT_INVALID; nothing else is checked first.
            if (null == modelNumberLinkDatas) return DBErrorCode.DB_OBJECT_INVALID;
            int dbResult = DBErrorCode.DB_SUCCESSFULLY;

            try {
                //验证编号信息
                var idList = modelNumberLinkDatas.Select(x => x.ModelNumberGroupId).ToList();
                // Passes 0 to check the ids against the main group table, the same convention
                // GetMaxModelNumberGroupId uses.
                var existModelNumberGroupId = IsModelNumberGroupIdListExist(idList, 0);
                // When the check fails, no item is updated and DB_OBJECT_NOEXIST is returned.
                if (!existModelNumberGroupId) return DBErrorCode.DB_OBJECT_NOEXIST;
                //数据库
                foreach (var modelNumberLinkData in modelNumberLinkDatas)
                {
                    // The per-item updates run before the single SaveChanges below, so whatever
                    // they stage in _entities is committed in one call.
                    UpdateModelNumberLinkData(modelNumberLinkData);
                }
                _entities.SaveChanges();
                //更新状态
                foreach (var modelNumberLinkData in modelNumberLinkDatas)
                {
                    // States are marked IsStoraged only after SaveChanges has succeeded; if an
                    // exception occurs, every item keeps its previous state.
                    modelNumberLinkData.CurrentState = DbModelNumberLinkData.ModelNumberDataState.IsStoraged;
                }
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error(string.Format("Error:\n{0}", ex));
                // Any failure in validation, staging or saving is reported as DB_UNKNON_EXCEPTION.
                return DBErrorCode.DB_UNKNON_EXCEPTION;
            };
            return dbResult;
        }

        /// <summary>
        /// 更新UI Model Number Link
        /// </summary>
        /// <param name="modelNumberLinkDatas"></param>
        /// <returns></returns>
        private int UpdateUiModelNumberLinkDatas(List<UiModelNumberLinkData> modelNumberLinkDatas)
        {
            if (null == modelNumberLinkDatas) return DBErrorCode.DB_OBJECT_INVALID;
            int dbResult = DBErrorCode.DB_SUCCESSFULLY;

            try
            {
                //验证编号信息
                var idList = modelNumberLinkDatas.Select(x => x.ModelNumberGroupId).ToList();
                // Passes 1 to check the ids against the UI group table, where the Db variant
                // passes 0.
                var existModelNumberGroupId = IsModelNumberGroupIdListExist(idList,1);
                if (!existModelNumberGroupId) return DBErrorCode.DB_OBJECT_NOEXIST;
                //数据库
                foreach (var modelNumberLinkData in modelNumberLinkDatas)
                {
                    // Each UI item is updated in turn, and the shared SaveChanges below commits
                    // the whole batch.
                    UpdateUiModelNumberLinkData(modelNumberLinkData);
                }
                _entities.SaveChanges();
                //更新状态
                foreach (var modelNumberLinkData in modelNumberLinkDatas)
                {
                    // The UI objects are also marked IsStoraged only after a successful save.
                    modelNumberLinkData.CurrentState = DbModelNumberLinkData.ModelNumberDataState.IsStoraged;
                }
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error(string.Format("Error:\n{0}", ex));
                return DBErrorCode.DB_UNKNON_EXCEPTION;
            };
            return dbResult;
        }

        #endregion Model Number Link

    }

}
