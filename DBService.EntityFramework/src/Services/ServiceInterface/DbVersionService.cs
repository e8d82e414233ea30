/*
 * Reads, adds, updates and deletes version records through XMLStudioDataEntities.GetInstance(),
 * fetched afresh in each call, and GetInstance lazily creates one service object and returns it on
 * later calls. Readers return null rather than an empty list, and writers return DBErrorCode
 * values. Only AddDbVersion catches exceptions; the others let them reach the caller.
 * NextVersionId proposes the next id from the largest one stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using DBService.DBData;
using DBService.Common;
using DBService.Entities;

namespace DBService.Services.ServiceInterface
{
    public class DbVersionService : IAuthorVersionRecord
    {
        #region 单例模式

        /// <summary>
        /// Null until the first GetInstance call creates the object it returns from then on.
        /// </summary>
        private static DbVersionService _dbVersionService;

        public static DbVersionService GetInstance()
        {
            if (_dbVersionService == null)
                _dbVersionService = new DbVersionService();
            return _dbVersionService;
        }
        #endregion

        /// <summary>
        /// Returns the converted records that match the predicate, skipping any whose conversion
        /// yields null; returns null when none match or none convert.
        /// </summary>
        public List<DbVersion> GetDbVersion(Expression<Func<VersionRecordEntity, bool>> predicate)
        {
            var entities = XMLStudioDataEntities.GetInstance().VersionRecordEntities.Where(predicate);
            if (!entities.Any()) return null;
            var dbParams = new List<DbVersion>();
            foreach (var entity in entities)
            {
                var dbParam = DbDataConvert.Convert(entity);
                if (dbParam == null) continue;

                dbParams.Add(dbParam);
            }
            if (dbParams.Count == 0) return null;
            return dbParams;
        }
        /// <summary>
        /// Sets detail on every record with the given version id. A null Description leaves the
        /// rows as they are, yet SaveChanges still runs and success is returned, as it is when no
        /// row matches.
        /// </summary>
        public int Update(DbVersion versionRecord)
        {
            var entities = XMLStudioDataEntities.GetInstance().VersionRecordEntities.Where(c => c.version_id== versionRecord.VersionId);
            foreach(var entitiy in entities)
            {
                if (versionRecord.Description == null)
                    continue;

                entitiy.detail = versionRecord.Description;
            }
            XMLStudioDataEntities.GetInstance().SaveChanges();
            return DBErrorCode.DB_SUCCESSFULLY;
        }

        /// <summary>
        /// Works like the predicate overload, but over all records.
        /// </summary>
        public List<DbVersion> GetDbVersion()
        {
            var entities = XMLStudioDataEntities.GetInstance().VersionRecordEntities;
            if (!entities.Any()) return null;
            var dbParams = new List<DbVersion>();
            foreach (var entity in entities)
            {
                var dbParam = DbDataConvert.Convert(entity);
                if (dbParam == null) continue;

                dbParams.Add(dbParam);
            }
            if (dbParams.Count == 0) return null;
            return dbParams;
        }

        /// <summary>
        /// A null version returns DB_OBJECT_ISNULL. The record is stamped with the local time, and
        /// that time is written back to version.Time before saving, so the caller's object shows it
        /// even if the save fails. Failures return DB_UNKNON_EXCEPTION without logging.
        /// </summary>
        public int AddDbVersion(DbVersion version)
        {
            if (version == null)
            {
                return DBErrorCode.DB_OBJECT_ISNULL;
            }

            try
            {
                var entity = new VersionRecordEntity();

                entity.time = System.DateTime.Now;
                entity.detail = version.Description;
                version.Time = entity.time;
                entity.upgrader = version.Upgrader;

                XMLStudioDataEntities.GetInstance().VersionRecordEntities.Add(entity);
                XMLStudioDataEntities.GetInstance().SaveChanges();
            }
            catch(Exception e)
            {
                return DBErrorCode.DB_UNKNON_EXCEPTION;
            }

            return DBErrorCode.DB_SUCCESSFULLY;

        }

        /// <summary>
        /// Removals are saved on the shared context before returning, and success is returned
        /// even when no row matches.
        /// </summary>
        public int DeleteDbVersion(int versionId)
        {
            var entities = XMLStudioDataEntities.GetInstance().VersionRecordEntities.Where(c => c.version_id == versionId);
            foreach (var entity in entities)
            {
                XMLStudioDataEntities.GetInstance().VersionRecordEntities.Remove(entity);
            }
            XMLStudioDataEntities.GetInstance().SaveChanges();

            return DBErrorCode.DB_SUCCESSFULLY;
        }

        /// <summary>
        /// Loads every record into memory, orders by version_id and returns the largest plus one.
        /// With ids 1000 and 1003 stored the result is 1004, and an empty table gives 1000. Nothing
        /// is reserved, so two calls with no add between them return the same id.
        /// </summary>
        public int NextVersionId()
        {
            var newEntity = XMLStudioDataEntities.GetInstance().VersionRecordEntities.ToList().OrderBy(v => v.version_id).LastOrDefault();

            if (newEntity == null)
                return 1000;

            return newEntity.version_id + 1;
        }
    }
}
