/*
 * Adds, deletes and updates link-to-model-number rows in LinkModelNumberEntities of the
 * XMLStudioDataEntities context. Each list overload calls its single-item method for every item in
 * turn. The single-item methods catch exceptions, log them and return DB_UNKNON_EXCEPTION. A list
 * overload returns DB_FAILED if any item failed, and items handled earlier stay saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBService.Common;
using DBService.DBData;
using DBService.Entities;
using DBService.DBData.LinkRelationOnly;
using DotNet.Log4Net.LogBuilder;
using WELRITO.LanguageLib;

namespace DBService.Services.ServiceInterface.RelationServices
{
    public class DbLinkModelNumberService:IDbLinkModelNumberService
    {
        /// <summary>
        /// The entity context is fetched once per service object from
        /// XMLStudioDataEntities.GetInstance.
        /// </summary>
        private readonly XMLStudioDataEntities _entities = XMLStudioDataEntities.GetInstance();
        #region 实例接口实现
        public int AddDbLinkModelNumber(DbLinkModelNumber dbLinkModelNumber)
        {
            var retvalue = DBErrorCode.DB_SUCCESSFULLY;
            try
            {
                if (dbLinkModelNumber == null)
                    return DBErrorCode.DB_OBJECT_INVALID;

                // A LinkMainId of 0 is rejected before any query, and the parent LinkMain row must
                // already exist.
                if (dbLinkModelNumber.LinkMainId == 0)
                    return DBErrorCode.DB_FIELD_INVALID;

                var datas = _entities.LinkMainEntities.Where(c => c.link_main_id == dbLinkModelNumber.LinkMainId);
                if (!datas.Any())
                    return DBErrorCode.DB_OBJECT_NOEXIST;

                var data = datas.FirstOrDefault();
                if (data == null)
                    return DBErrorCode.DB_OBJECT_INVALID;

                // Adding a LinkModelNumberId that already exists is rejected. After the save, the
                // id held by the entity is copied back to the caller's object.
                var datas1 = _entities.LinkModelNumberEntities.Where(c => c.link_modelnumber_id == dbLinkModelNumber.LinkModelNumberId);
                if (datas1.Any())
                    return DBErrorCode.DB_OBJECT_EXIST;

                var entity = DbDataConvert.Convert(dbLinkModelNumber);
                if (entity == null)
                    return DBErrorCode.DB_OBJECT_INVALID;

                _entities.LinkModelNumberEntities.Add(entity);
                _entities.SaveChanges();
                dbLinkModelNumber.LinkModelNumberId = entity.link_modelnumber_id;
            }
            catch (Exception ee)
            {
                Logger.Error(String.Format("Error:\n{0}", ee));
                retvalue = DBErrorCode.DB_UNKNON_EXCEPTION;
            }

            return retvalue;
        }
        public int AddDbLinkModelNumber(List<DbLinkModelNumber> dbLinkModelNumbers)
        {
            var errorcount = 0;
            foreach (var dbLinkModelNumber in dbLinkModelNumbers)
            {
                var ret = AddDbLinkModelNumber(dbLinkModelNumber);
                // Any result other than 0 counts as one error. For three items with one duplicate,
                // errorcount is 1 and the method returns DB_FAILED, while the other two stay
                // saved.
                errorcount += ret == 0 ? 0 : 1;
            }

            return errorcount == 0 ? DBErrorCode.DB_SUCCESSFULLY : DBErrorCode.DB_FAILED;
        }
        public int DeleteDbLinkModelNumber(int dbLinkModelNumbeId)
        {
            var retvalue = DBErrorCode.DB_SUCCESSFULLY;
            try
            {
                var datas = _entities.LinkModelNumberEntities
                    .Where(c => c.link_modelnumber_id == dbLinkModelNumbeId);
                // Deleting an id that does not exist counts as success, so repeated deletes do not
                // raise the error count of the list overload.
                if (!datas.Any())
                    return DBErrorCode.DB_SUCCESSFULLY;

                var data = datas.FirstOrDefault();
                if (data == null)
                    return DBErrorCode.DB_OBJECT_NOEXIST;

                _entities.LinkModelNumberEntities.Remove(data);
                _entities.SaveChanges();
            }
            catch (Exception ee)
            {
                Logger.Error(String.Format("Error:\n{0}", ee));
                retvalue = DBErrorCode.DB_UNKNON_EXCEPTION;
            }
            return retvalue;
        }
        public int DeleteDbLinkModelNumber(List<int> dbLinkModelNumberIds)
        {
            var errorcount = 0;
            foreach (var dbLinkModelNumberId in dbLinkModelNumberIds)
            {
                var ret = DeleteDbLinkModelNumber(dbLinkModelNumberId);
                errorcount += ret == 0 ? 0 : 1;
            }
            return errorcount == 0 ? DBErrorCode.DB_SUCCESSFULLY : DBErrorCode.DB_FAILED;
        }
        public int UpdateDbLinkModelNumber(DbLinkModelNumber dbLinkModelNumber)
        {
            var retvalue = DBErrorCode.DB_SUCCESSFULLY;
            try
            {
                // A null argument throws inside the try block, which is logged and returns
                // DB_UNKNON_EXCEPTION.
                var datas = _entities.LinkModelNumberEntities.Where(c => c.link_modelnumber_id == dbLinkModelNumber.LinkModelNumberId);

                if (!datas.Any())
                    return DBErrorCode.DB_OBJECT_NOEXIST;

                var data = datas.FirstOrDefault();
                if (data == null)
                    return DBErrorCode.DB_OBJECT_INVALID;

                // The row was found by this same id, so this assignment leaves it unchanged; only
                // the main link, logic type and number take new values.
                data.link_modelnumber_id = dbLinkModelNumber.LinkModelNumberId;
                data.link_main_id = dbLinkModelNumber.LinkMainId;
                data.model_number_logic_type = dbLinkModelNumber.ModelNumberLogicType;
                data.model_number = dbLinkModelNumber.ModelNumber;
                _entities.SaveChanges();
            }
            catch (Exception ee)
            {
                Logger.Error(String.Format("Error:\n{0}", ee));
                retvalue = DBErrorCode.DB_UNKNON_EXCEPTION;
            }

            return retvalue;
        }
        public int UpdateDbLinkModelNumber(List<DbLinkModelNumber> dbLinkModelNumbers)
        {
            // A null list returns DB_FAILED, and an empty list returns DB_SUCCESSFULLY.
            if (dbLinkModelNumbers == null)
                return DBErrorCode.DB_FAILED;

            var errorcount = 0;
            foreach (var dbLinkModelNumber in dbLinkModelNumbers)
            {
                var ret = UpdateDbLinkModelNumber(dbLinkModelNumber);
                errorcount += ret == 0 ? 0 : 1;
            }

            return errorcount == 0 ? DBErrorCode.DB_SUCCESSFULLY : DBErrorCode.DB_FAILED;
        }
        #endregion
    }
}
