/*
 * Adds, deletes and updates link record rows through one entity context and reports the result as
 * integer error codes. Each single-record method checks its input and whether the rows exist,
 * saves, and turns any exception into a logged DB_UNKNON_EXCEPTION. Add and Update undo their own
 * pending changes when a save fails. Each list overload calls the matching single-record method
 * for every item and returns DB_FAILED if any item failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBService.DBData;
using DBService.DBData.LinkRelationOnly;
using DBService.Entities;
using DotNet.Log4Net.LogBuilder;
using DBService.Common;
namespace DBService.Services.ServiceInterface.RelationServices
{
    internal class DbLinkRecordService : IDbLinkRecordService
    {
        /// <summary>
        /// Every method saves through this one context, so a change left pending after a failed
        /// save would be sent again by the next SaveChanges from any method.
        /// </summary>
        private readonly XMLStudioDataEntities _entities = XMLStudioDataEntities.GetInstance();


        #region Implementation of IDbLinkRecordService

        /// <summary>
        /// 向仓库中添加对象（连接记录）
        /// </summary>
        /// <param name="dbLinkRecord">数据库连接记录对象</param>
        /// <returns>添加是否成功或者出错信息号：0-添加成功</returns>
        public int AddDbLinkRecord(DbLinkRecord dbLinkRecord)
        {
            // Stays at success unless the outer catch replaces it; the validation checks below
            // return their own codes directly.
            var errId = DBErrorCode.DB_SUCCESSFULLY;
            try
            {
                // The checks run in order (null record, zero main id, missing main row, existing
                // record id, failed conversion), and each returns before anything is added to the
                // context.
                if (dbLinkRecord == null)
                    return DBErrorCode.DB_OBJECT_INVALID;
                //数据库连接关系主体的ID是不能为0的
                if (dbLinkRecord.LinkMainId == 0)
                    return DBErrorCode.DB_FIELD_INVALID;

                //查询数据库连接关系的ID，检查是否关联数据库连接关系
                var tempLinkMain = _entities.LinkMainEntities.Where(c => c.link_main_id == dbLinkRecord.LinkMainId);
                if (!tempLinkMain.Any())
                    return DBErrorCode.DB_OBJECT_NOEXIST;
                // Any and FirstOrDefault run as two separate queries, so this null check only
                // catches a row removed between them.
                var linkMainEntity = tempLinkMain.FirstOrDefault();
                if (linkMainEntity == null)
                    return DBErrorCode.DB_OBJECT_INVALID;

                //查询数据库连接记录ID，检查数据库连接记录是否存在
                var temp = _entities.LinkRecordEntities.Where(c => c.link_record_id == dbLinkRecord.LinkRecordId);
                // A record whose id matches an existing row is rejected with DB_OBJECT_EXIST
                // rather than overwritten.
                if (temp.Any())
                    return DBErrorCode.DB_OBJECT_EXIST;

                //添加数据库连接记录
                var linkRecordEntity = dbLinkRecord.Convert();
                if (linkRecordEntity == null)
                    return DBErrorCode.DB_OBJECT_INVALID;
                _entities.LinkRecordEntities.Add(linkRecordEntity);
                try
                {
                    _entities.SaveChanges();
                }
                catch
                {
                    // Detaches the unsaved entity so it is not retried by a later SaveChanges on
                    // the same context; the rethrow reaches the outer catch, which logs the error
                    // and returns DB_UNKNON_EXCEPTION.
                    _entities.LinkRecordEntities.Remove(linkRecordEntity);
                    throw;
                }
                //更新数据库连接记录ID
                dbLinkRecord.LinkRecordId = linkRecordEntity.link_record_id;
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Error:\n{0}", ex));
                errId = DBErrorCode.DB_UNKNON_EXCEPTION;
            }
            return errId;
        }

        /// <summary>
        /// 向仓库中添加对象（连接记录）列表
        /// </summary>
        /// <param name="dbLinkRecords">数据库连接记录对象列表</param>
        /// <returns>添加是否成功或者出错信息号：0-添加成功</returns>
        public int AddDbLinkRecord(List<DbLinkRecord> dbLinkRecords)
        {
            // Counts failed items. For example, with three records where only the second returns
            // DB_OBJECT_EXIST, the count is 1 and the result is DB_FAILED, while the first and
            // third stay saved. A null list throws at the foreach.
            int errId = 0;
            foreach (var dbLinkRecord in dbLinkRecords)
            {
                var error = AddDbLinkRecord(dbLinkRecord);
                errId += (error == 0) ? 0 : 1;
            }
            return (errId == 0) ? DBErrorCode.DB_SUCCESSFULLY : DBErrorCode.DB_FAILED;
        }

        /// <summary>
        /// 从数据仓库中删除相应的对象（连接记录）
        /// </summary>
        /// <param name="dbLinkRecordId">数据库中连接记录ID</param>
        /// <returns>删除是否成功或者出错信息号：0-删除成功</returns>
        public int DeleteDbLinkRecord(int dbLinkRecordId)
        {
            var errId = DBErrorCode.DB_SUCCESSFULLY;
            try
            {
                //查询该连接记录，如果不存在该连接记录直接返回
                var temp = _entities.LinkRecordEntities.Where(c => c.link_record_id == dbLinkRecordId);
                // A missing id counts as success, so deleting an id that is already gone does not
                // make the list overload report DB_FAILED.
                if (!temp.Any())
                    return DBErrorCode.DB_SUCCESSFULLY;
                var linkRecordEntity = temp.FirstOrDefault();
                if (linkRecordEntity == null)
                    return DBErrorCode.DB_OBJECT_NOEXIST;
                _entities.LinkRecordEntities.Remove(linkRecordEntity);
                _entities.SaveChanges();
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Error:\n{0}", ex));
                errId = DBErrorCode.DB_UNKNON_EXCEPTION;
            }
            return errId;
        }

        /// <summary>
        /// 从数据仓库中删除相应的对象（连接记录）列表
        /// </summary>
        /// <param name="dbLinkRecordIds">数据库中连接记录列表ID</param>
        /// <returns>删除是否成功或者出错信息号：0-删除成功</returns>
        public int DeleteDbLinkRecord(List<int> dbLinkRecordIds)
        {
            int errId = 0;
            foreach (int dbLinkRecordId in dbLinkRecordIds)
            {
                var error = DeleteDbLinkRecord(dbLinkRecordId);
                errId += (error == 0) ? 0 : 1;
            }
            return (errId == 0) ? DBErrorCode.DB_SUCCESSFULLY : DBErrorCode.DB_FAILED;
        }



        /// <summary>
        /// 修改数据库连接记录
        /// </summary>
        /// <param name="dbLinkRecord">数据库连接记录数据对象</param>
        /// <returns>修改是否成功或者出错信息号：0-修改成功</returns>
        public int UpdateDbLinkRecord(DbLinkRecord dbLinkRecord)
        {
            var errId = DBErrorCode.DB_SUCCESSFULLY;
            // Holds the loaded entity so the catch block can reset its values. It stays null if
            // the failure happens before the entity is loaded, for example when dbLinkRecord is
            // null.
            object trackedEntity = null;
            try
            {
                //查询该数据库连接记录，如果不存在该数据库连接记录直接返回
                var temp = _entities.LinkRecordEntities.Where(c => c.link_record_id == dbLinkRecord.LinkRecordId);
                if (!temp.Any())
                    return DBErrorCode.DB_OBJECT_NOEXIST;
                var dbLinkRecordEntity = temp.FirstOrDefault();
                if (dbLinkRecordEntity == null)
                    return DBErrorCode.DB_OBJECT_INVALID;
                trackedEntity = dbLinkRecordEntity;
                dbLinkRecordEntity.link_record_id    = dbLinkRecord.LinkRecordId;
                dbLinkRecordEntity.link_main_id      = dbLinkRecord.LinkMainId;
                dbLinkRecordEntity.time              = dbLinkRecord.Time;
                dbLinkRecordEntity.edit_person       = dbLinkRecord.EditPerson;
                dbLinkRecordEntity.respond_person    = dbLinkRecord.RespondPerson;
                // A null CpsVersionData throws here. The catch block then restores the fields
                // already assigned above.
                dbLinkRecordEntity.cps_version       = dbLinkRecord.CpsVersionData.GetStoreString();
                dbLinkRecordEntity.description       = dbLinkRecord.Description;
                _entities.SaveChanges();
            }
            catch (Exception ex)
            {
                Logger.Info(ex.ToString());
                if (trackedEntity != null)
                    _entities.Entry(trackedEntity).CurrentValues.SetValues(_entities.Entry(trackedEntity).OriginalValues);
                errId = DBErrorCode.DB_UNKNON_EXCEPTION;
            }
            return errId;
        }

        /// <summary>
        /// 修改数据库连接记录列表
        /// </summary>
        /// <param name="dbLinkRecords">数据库连接记录数据对象列表</param>
        /// <returns>修改是否成功或者出错信息号：0-修改成功</returns>
        public int UpdateDbLinkRecord(List<DbLinkRecord> dbLinkRecords)
        {
            // Unlike the add and delete list overloads, this one returns DB_FAILED for a null list
            // instead of throwing.
            if (dbLinkRecords == null)
                return DBErrorCode.DB_FAILED;
            int errId = 0;
            foreach (var dbLinkRecord in dbLinkRecords)
            {
                var error = UpdateDbLinkRecord(dbLinkRecord);
                errId += (error == 0) ? 0 : 1;
            }
            return (errId == 0) ? DBErrorCode.DB_SUCCESSFULLY : DBErrorCode.DB_FAILED;
        }

        #endregion
    }
}
