/*
 * Keeps link relations in step between the entity context and the in-memory list _dbLinkRelations.
 * Each relation is a main row with four child collections: initiative parameters with conditions,
 * passivity parameters with results, records, and model numbers. Adding saves the main row first
 * and reads back its link_main_id before each collection goes to its own child service; if one of
 * them fails, everything is deleted again. Updating overwrites the main row's fields, then splits
 * each child collection by id into items to add, delete and update. LoadDbLinkRelations caches
 * full relations, while LayzLoadDbLinkRelations caches main rows only.
 * LayzLoadDbLinkRelationDetail then fills one relation's children on demand from DBDataService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DBService.Common;
using DBService.DBData;
using DBService.DBData.LinkRelationOnly;
using DBService.Entities;
using DotNet.Log4Net.LogBuilder;

namespace DBService.Services.ServiceInterface.RelationServices
{
    public class DbLinkRelationOperator : IDbLinkRelationOperator
    {
        /// <summary>
        /// The context is obtained once, at construction. The queries here and the SaveChanges
        /// calls in each update helper all run on it.
        /// </summary>
        private readonly XMLStudioDataEntities _entities = XMLStudioDataEntities.GetInstance();

        /// <summary>
        /// Each of the four child services is created in the constructor and handles one child
        /// collection of a relation.
        /// </summary>
        private readonly IDbLinkInitiativeParamService _dbLinkInitiativeParamService;
        private readonly IDbLinkPassivityParamService _dbLinkPassivityParamService;
        private readonly IDbLinkRecordService _dbLinkRecordService;
        private readonly IDbLinkModelNumberService _dbLinkModelNumberService;
        /// <summary>
        /// Supplies the parameters for LayzLoadDbLinkRelationDetail and the child members set on
        /// passivity parameters in LoadDbLinkRelations.
        /// </summary>
        private readonly DBDataService _dbDataService = DBDataService.GetDataService();

        /// <summary>
        /// In-memory cache of relations. AddDbLinkRelation appends to it, DeleteDbLinkRelation
        /// removes by LinkMainId, and the load methods clear and rebuild it.
        /// </summary>
        private readonly List<DbLinkRelationMain> _dbLinkRelations;

        private static DbLinkRelationOperator _dbLinkRelationOperator;

        /// <summary>
        /// Creates the operator on the first call, and with it the child services and the empty
        /// cache, then returns the same object afterwards.
        /// </summary>
        public static DbLinkRelationOperator GetInstance()
        {
            if (_dbLinkRelationOperator == null) _dbLinkRelationOperator = new DbLinkRelationOperator();
            return _dbLinkRelationOperator;
        }

        private DbLinkRelationOperator()
        {
            _dbLinkInitiativeParamService = new DbLinkInitiativeParamService();
            _dbLinkPassivityParamService = new DbLinkPassivityParamService();
            _dbLinkRecordService = new DbLinkRecordService();
            _dbLinkModelNumberService = new DbLinkModelNumberService();

            _dbLinkRelations = new List<DbLinkRelationMain>();
        }

        /// <summary>
        /// Adds a relation and its children. It rejects a null relation, a business Id of 0, and an
        /// Id already stored as link_id, then saves the main row on its own. On success it returns
        /// 0, the value code starts with; if a child service fails, that service's own code is
        /// returned instead.
        /// </summary>
        public int AddDbLinkRelation(DbLinkRelationMain dbLinkRelationMain)
        {
            var code = 0;
            try
            {
                if (dbLinkRelationMain == null)
                    return DBErrorCode.DB_OBJECT_INVALID;
                if (dbLinkRelationMain.Id == 0)
                    return DBErrorCode.DB_BUSSINESSID_ISZERO;
                var entity = _entities.LinkMainEntities.Where(c => c.link_id == dbLinkRelationMain.Id);
                if (entity.Any())
                    return DBErrorCode.DB_OBJECT_EXIST;
                var linkMainEntity = DbDataConvert.Convert(dbLinkRelationMain);
                if (linkMainEntity == null)
                    return DBErrorCode.DB_OBJECT_INVALID;
                _entities.LinkMainEntities.Add(linkMainEntity);
                _entities.SaveChanges();
                // link_main_id is read only after SaveChanges. It is copied onto the relation
                // before SetLinkPropertyLinkMainId and the child services run, which is why the
                // main row is saved alone first.
                dbLinkRelationMain.LinkMainId = linkMainEntity.link_main_id; 
                dbLinkRelationMain.SetLinkPropertyLinkMainId();

                // Children are added one service at a time; if a later step fails, the main row
                // and the children already added are deleted again and the relation is not cached.
                var r1 = _dbLinkInitiativeParamService.AddDbLinkInitiativeParam(dbLinkRelationMain.InitiativeParams.ToList());
                if (r1 != DBErrorCode.DB_SUCCESSFULLY)
                {
                    // The result of the rollback delete is ignored; the caller sees the failing
                    // child service's code.
                    DeleteDbLinkRelation(dbLinkRelationMain.LinkMainId);
                    return r1;
                }
                var r2 = _dbLinkPassivityParamService.AddDbLinkPassivityParam(dbLinkRelationMain.PassivityParams.ToList());
                if (r2 != DBErrorCode.DB_SUCCESSFULLY)
                {
                    DeleteDbLinkRelation(dbLinkRelationMain.LinkMainId);
                    return r2;
                }
                var r3 = _dbLinkRecordService.AddDbLinkRecord(dbLinkRelationMain.LinkRecords.ToList());
                if (r3 != DBErrorCode.DB_SUCCESSFULLY)
                {
                    DeleteDbLinkRelation(dbLinkRelationMain.LinkMainId);
                    return r3;
                }
                var r4 = _dbLinkModelNumberService.AddDbLinkModelNumber(dbLinkRelationMain.LinkModelNumberCollection.ToList());
                if (r4 != DBErrorCode.DB_SUCCESSFULLY)
                {
                    DeleteDbLinkRelation(dbLinkRelationMain.LinkMainId);
                    return r4;
                }

                // The relation is cached only after all four child services succeed.
                _dbLinkRelations.Add(dbLinkRelationMain);
            }
            catch (Exception e)
            {
                // The catch only logs. A main row saved before the exception stays stored, and the
                // relation is not cached.
                Logger.Error($"Error:\n{e}");
                code = DBErrorCode.DB_UNKNON_EXCEPTION;
            }
            return code;
        }

     

        /// <summary>
        /// Deletes by link_main_id, not by the business Id. Child ids are gathered table by table
        /// and handed to each child service. Then the main row is removed, the context is saved and
        /// the cached entry is dropped. The child services' return codes are not checked. If there
        /// is no main row, it returns DB_OBJECT_NOEXIST.
        /// </summary>
        public int DeleteDbLinkRelation(int dbLinkMainId)
        {
            var code = DBErrorCode.DB_SUCCESSFULLY;
            try
            {
                var entity = _entities.LinkMainEntities.Where(c => c.link_main_id == dbLinkMainId);
                if (!entity.Any())
                    return DBErrorCode.DB_OBJECT_NOEXIST;
                var linkMain = entity.FirstOrDefault();
                if (linkMain == null)
                    return DBErrorCode.DB_OBJECT_INVALID;
                // The ids are turned into a list before the child service is called, since it
                // takes a list of ids.
                var linkInitiativeParams =
                    _entities.LinkInitiativeParamEntities.Where(c => c.link_main_id == dbLinkMainId).Select(c => c.link_initiative_param_id).ToList();
                _dbLinkInitiativeParamService.DeleteDbLinkInitiativeParam(linkInitiativeParams);

                var linkPassivityParams =
                    _entities.LinkPassivityParamEntities.Where(c => c.link_main_id == dbLinkMainId).Select(c => c.link_passivity_param_id).ToList();

                _dbLinkPassivityParamService.DeleteDbLinkPassivityParam(linkPassivityParams);

                var linkRecords =
                    _entities.LinkRecordEntities.Where(c => c.link_main_id == dbLinkMainId).Select(c => c.link_record_id).ToList();
                _dbLinkRecordService.DeleteDbLinkRecord(linkRecords);

                var linkModelNumbers =
                    _entities.LinkModelNumberEntities.Where(c => c.link_main_id == dbLinkMainId).Select(c => c.link_modelnumber_id).ToList();
                _dbLinkModelNumberService.DeleteDbLinkModelNumber(linkModelNumbers);

                _entities.LinkMainEntities.Remove(linkMain);
                _entities.SaveChanges();
                var deleteLink = _dbLinkRelations.FirstOrDefault(x => x.LinkMainId == dbLinkMainId);
                if (deleteLink != null)
                    _dbLinkRelations.Remove(deleteLink);

                code = DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception e)
            {
                Logger.Error($"Error:\n{e}");
                code = DBErrorCode.DB_UNKNON_EXCEPTION;
            }
            
            return code;
        }


        /// <summary>
        /// Finds the main row by LinkMainId and copies the relation's fields onto it. These changes
        /// are only staged, and the first helper's SaveChanges writes them. The four helpers then
        /// sync each child collection, each saving on its own. Finally LayzLoadDbLinkRelations
        /// rebuilds the cache from main rows only, so every cached relation, not just this one,
        /// comes back without children. A missing main row returns DB_OBJECT_NOEXIST with nothing
        /// changed.
        /// </summary>
        public int UpdateDbLinkRelation(DbLinkRelationMain dbLinkRelationMain)
        {
            var code = DBErrorCode.DB_SUCCESSFULLY;

            try
            {
                var entity = _entities.LinkMainEntities.Where(c => c.link_main_id == dbLinkRelationMain.LinkMainId);
                if (!entity.Any())
                    return DBErrorCode.DB_OBJECT_NOEXIST;
                var linkMain = entity.FirstOrDefault();
                if (linkMain == null)
                    return DBErrorCode.DB_OBJECT_INVALID;
                linkMain.link_main_id = dbLinkRelationMain.LinkMainId;
                linkMain.link_id = dbLinkRelationMain.Id;
                linkMain.link_relation_type = dbLinkRelationMain.LinkRelationType;
                linkMain.initiative_logic_type = dbLinkRelationMain.InitiativeLogicType;
                linkMain.passivity_logic_type = dbLinkRelationMain.PassivityLogicType;
                linkMain.time = dbLinkRelationMain.SavedTime;
                linkMain.saved_person = dbLinkRelationMain.SavedPerson;
                linkMain.link_title = dbLinkRelationMain.LinkTitle;
                linkMain.complex_description = dbLinkRelationMain.ComplexDesCription;
                dbLinkRelationMain.SetLinkPropertyLinkMainId();
                UpdateLinkInitiativeParam(dbLinkRelationMain, linkMain);
                UpdateLinkPassivityParam(dbLinkRelationMain, linkMain);
                UpdateLinkRecord(dbLinkRelationMain, linkMain);
                UpdateLinkModelNumber(dbLinkRelationMain, linkMain);
                LayzLoadDbLinkRelations();
            }
            catch (Exception e)
            {
                Logger.Error($"Error:\n{e}");
                code = DBErrorCode.DB_UNKNON_EXCEPTION;
            }

            return code;
        }

        /// <summary>
        /// Syncs passivity parameters. list1 holds the ids in the in-memory relation and list2 the
        /// ids stored under the main row. Items whose ids FindDiffrence(list1, list2) yields are
        /// added through the service. Stored rows whose ids FindDiffrence(list2, list1) yields are
        /// deleted through it. Ids that FindSame yields are updated from the in-memory item. Return
        /// codes are ignored, and the context is saved once at the end.
        /// </summary>
        private void UpdateLinkPassivityParam(DbLinkRelationMain dbLinkRelationMain,LinkMainEntity linkRelationMainEntity)
        {
            // A new item still carrying id 0 counts as new only while no stored row has id 0, and
            // every item carrying a new id is added.
            var list1 = dbLinkRelationMain.PassivityParams.Select(x => x.LinkPassivityParamId).ToList();
            var list2 = linkRelationMainEntity.LinkPassivityParams.Select(c => c.link_passivity_param_id).ToList();

            var newIntegers = new List<int>();
            CollectionCompare.FindDiffrence(list1, list2, newIntegers);
            // Filtering the items by id, rather than looking each id up, passes every item with
            // that id to the service.
            foreach (var param in dbLinkRelationMain.PassivityParams.Where(x => newIntegers.Contains(x.LinkPassivityParamId)).ToList())
            {
                var id = _dbLinkPassivityParamService.AddDbLinkPassivityParam(param);
            }

            var deleteIntegers = new List<int>();
            CollectionCompare.FindDiffrence(list2, list1, deleteIntegers);

            foreach (var i in deleteIntegers)
            {
                var param =
                    linkRelationMainEntity.LinkPassivityParams.FirstOrDefault(
                        x => x.link_passivity_param_id == i);
                if (param == null)
                    continue;
                // Deleted through the service, unlike records and model numbers, which are removed
                // straight from the context.
                var id = _dbLinkPassivityParamService.DeleteDbLinkPassivityParam(param.link_passivity_param_id);
            }

            var sameIntegers = new List<int>();
            CollectionCompare.FindSame(list1, list2, sameIntegers);

            foreach (var i in sameIntegers)
            {
                var param =
                    dbLinkRelationMain.PassivityParams.FirstOrDefault(
                        x => x.LinkPassivityParamId == i);
                var id = _dbLinkPassivityParamService.UpdateDbLinkPassivityParam(param);
            }
            _entities.SaveChanges();
        }


        /// <summary>
        /// Syncs initiative parameters in the same three steps as UpdateLinkPassivityParam. Each
        /// new id is looked up with FirstOrDefault, so only the first item carrying it is added.
        /// For two new items both still at id 0, only the first is ever added.
        /// </summary>
        private void UpdateLinkInitiativeParam(DbLinkRelationMain dbLinkRelationMain, LinkMainEntity linkRelationMainEntity)
        {
            var list1 = dbLinkRelationMain.InitiativeParams.Select(x => x.LinkInitiativeParamId).ToList();
            var list2 = linkRelationMainEntity.LinkInitiativeParams.Select(c => c.link_initiative_param_id).ToList();

            var newIntegers = new List<int>();
            CollectionCompare.FindDiffrence(list1,list2,newIntegers);
            foreach (var i in newIntegers)
            {
                var param =
                    dbLinkRelationMain.InitiativeParams.FirstOrDefault(x => x.LinkInitiativeParamId == i);
                _dbLinkInitiativeParamService.AddDbLinkInitiativeParam(param);
            }

            var deleteIntegers = new List<int>();
            CollectionCompare.FindDiffrence(list2, list1, deleteIntegers);

            foreach (var i in deleteIntegers)
            {
                var param =
                    linkRelationMainEntity.LinkInitiativeParams.FirstOrDefault(
                        x => x.link_initiative_param_id == i);
                if (param == null)
                    continue;
                _dbLinkInitiativeParamService.DeleteDbLinkInitiativeParam(param.link_initiative_param_id);
            }

            var sameIntegers = new List<int>();
            CollectionCompare.FindSame(list1, list2, sameIntegers);

            foreach (var i in sameIntegers)
            {
                var param =
                    dbLinkRelationMain.InitiativeParams.FirstOrDefault(
                        x => x.LinkInitiativeParamId == i);
                    _dbLinkInitiativeParamService.UpdateDbLinkInitiativeParam(param);
            }
            // This is the first helper UpdateDbLinkRelation calls, so this save is the one that
            // writes the main row's new field values.
            _entities.SaveChanges();
        }

        /// <summary>
        /// Syncs link records in the same way. Only the first item per new id is added, and removed
        /// records are taken straight from the context rather than going through the record
        /// service.
        /// </summary>
        private void UpdateLinkRecord(DbLinkRelationMain dbLinkRelationMain, LinkMainEntity linkRelationMainEntity)
        {
            var list1 = dbLinkRelationMain.LinkRecords.Select(x => x.LinkRecordId).ToList();
            var list2 = linkRelationMainEntity.LinkRecords.Select(c => c.link_record_id).ToList();

            var newIntegers = new List<int>();
            CollectionCompare.FindDiffrence(list1, list2, newIntegers);
            foreach (var i in newIntegers)
            {
                var record =
                    dbLinkRelationMain.LinkRecords.FirstOrDefault(x => x.LinkRecordId == i);
                _dbLinkRecordService.AddDbLinkRecord(record);
            }

            var deleteIntegers = new List<int>();
            CollectionCompare.FindDiffrence(list2, list1, deleteIntegers);

            foreach (var i in deleteIntegers)
            {
                var record =
                    linkRelationMainEntity.LinkRecords.FirstOrDefault(
                        x => x.link_record_id == i);
                // The removal is staged here and written by the SaveChanges at the end of the
                // method.
                _entities.LinkRecordEntities.Remove(record);
            }

            var sameIntegers = new List<int>();
            CollectionCompare.FindSame(list1, list2, sameIntegers);

            foreach (var i in sameIntegers)
            {
                var record =
                    dbLinkRelationMain.LinkRecords.FirstOrDefault(x => x.LinkRecordId == i);
                _dbLinkRecordService.UpdateDbLinkRecord(record);
            }
            _entities.SaveChanges();
        }

        /// <summary>
        /// Syncs model numbers with the same add, remove and update steps as UpdateLinkRecord.
        /// </summary>
        private void UpdateLinkModelNumber(DbLinkRelationMain dbLinkRelationMain, LinkMainEntity linkRelationMainEntity)
        {
            var list1 = dbLinkRelationMain.LinkModelNumberCollection.Select(x => x.LinkModelNumberId).ToList();
            var list2 = linkRelationMainEntity.LinkModelNumbers.Select(c => c.link_modelnumber_id).ToList();

            var newIntegers = new List<int>();
            CollectionCompare.FindDiffrence(list1, list2, newIntegers);
            foreach (var i in newIntegers)
            {
                var link =
                    dbLinkRelationMain.LinkModelNumberCollection.FirstOrDefault(x => x.LinkModelNumberId == i);
                _dbLinkModelNumberService.AddDbLinkModelNumber(link);
            }

            var deleteIntegers = new List<int>();
            CollectionCompare.FindDiffrence(list2, list1, deleteIntegers);

            foreach (var i in deleteIntegers)
            {
                var link =
                    linkRelationMainEntity.LinkModelNumbers.FirstOrDefault(
                        x => x.link_modelnumber_id == i);
                _entities.LinkModelNumberEntities.Remove(link);
            }

            var sameIntegers = new List<int>();
            CollectionCompare.FindSame(list1, list2, sameIntegers);

            foreach (var i in sameIntegers)
            {
                var link =
                    dbLinkRelationMain.LinkModelNumberCollection.FirstOrDefault(x => x.LinkModelNumberId == i);
                _dbLinkModelNumberService.UpdateDbLinkModelNumber(link);
            }
            _entities.SaveChanges();
        }


        /// <summary>
        /// Rebuilds the cache with full relations. With no main rows it returns DB_NoData before
        /// clearing, so the earlier cache stays. Each child is converted and wrapped in a new
        /// object, and a child whose conversion yields null is skipped. Parameters are read from
        /// ParamEntities. A link to a missing parameter is left out and makes the result
        /// DB_OBJECT_NOEXIST; otherwise the result is DB_SUCCESSFULLY.
        /// </summary>
        public int LoadDbLinkRelations()
        {
            var code = DBErrorCode.DB_SUCCESSFULLY;
            var entities = _entities.LinkMainEntities.Select(c => c);
            if (entities.FirstOrDefault() == null)
                return DBErrorCode.DB_NoData;

            _dbLinkRelations.Clear();
            foreach (var entity in entities)
            {
                if (entity == null) continue;
                var dbLinkRelation = DbDataConvert.Convert(entity);
                foreach (var linkInitiativeParamEntity in entity.LinkInitiativeParams)
                {
                    var dbLinkInitiativeParam = DbDataConvert.Convert(linkInitiativeParamEntity);
                    if (dbLinkInitiativeParam == null) continue;
                    var param = _entities.ParamEntities.FirstOrDefault(x => x.param_id == linkInitiativeParamEntity.param_id);
                    // A link that points at a missing parameter is skipped and the load reports
                    // DB_OBJECT_NOEXIST once the rest of the cache is rebuilt.
                    if (param == null)
                    {
                        code = DBErrorCode.DB_OBJECT_NOEXIST;
                        continue;
                    }
                    var paramConvert = DbDataConvert.Convert(param);
                
                    dbLinkInitiativeParam.InitiativeParam = new DBParam(paramConvert);
                    foreach (var linkConditionEntity in linkInitiativeParamEntity.LinkInitiativeConditions)
                    {
                        var condition = DbDataConvert.Convert(linkConditionEntity);
                        if (condition == null) continue;
                        dbLinkInitiativeParam.Conditions.Add(new DbLinkInitiativeCondition(condition));
                    }
                   
                    dbLinkRelation.InitiativeParams.Add(new DbLinkInitiativeParam(dbLinkInitiativeParam));
                }

                foreach (var linkPassivityParamEntity in entity.LinkPassivityParams)
                {
                    var passivity = DbDataConvert.Convert(linkPassivityParamEntity);
                    if (passivity == null)
                        continue;
                    var param = _entities.ParamEntities.FirstOrDefault(x => x.param_id == linkPassivityParamEntity.param_id);
                    if (param == null)
                    {
                        code = DBErrorCode.DB_OBJECT_NOEXIST;
                        continue;
                    }
                    
                    var dbParam = DbDataConvert.Convert(param);
                    // Passivity parameters also get their child members from the data service;
                    // initiative parameters in this method do not.
                    _dbDataService.SetChildMembers(param,dbParam);
                    passivity.PassivityParam = new DBParam(dbParam);
                    foreach (var linkResultEntity in linkPassivityParamEntity.LinkPassivityResults)
                    {
                        var result = DbDataConvert.Convert(linkResultEntity);
                        if (result == null) continue;
                        passivity.LinkResults.Add(new DbLinkPassivityResult(result));
                    }

                    dbLinkRelation.PassivityParams.Add(new DbLinkPassivityParam(passivity));
                }

                foreach (var linkRecordEntity in entity.LinkRecords)
                {
                    var record = DbDataConvert.Convert(linkRecordEntity);
                    if (record == null) continue;
                    dbLinkRelation.LinkRecords.Add(new DbLinkRecord(record));
                }

                foreach (var linkModelNumberEntity in entity.LinkModelNumbers)
                {
                    var link = DbDataConvert.Convert(linkModelNumberEntity);
                    if (link == null) continue;
                    dbLinkRelation.LinkModelNumberCollection.Add(new DbLinkModelNumber(link));
                }

                _dbLinkRelations.Add(dbLinkRelation);
            }

            return code;
        }

        /// <summary>
        /// Clears and refills the cache with converted main rows only, leaving the children for
        /// LayzLoadDbLinkRelationDetail to fill later. Like LoadDbLinkRelations, it returns
        /// DB_NoData and keeps the old cache when no main rows exist.
        /// </summary>
        public int LayzLoadDbLinkRelations()
        {
            var code = DBErrorCode.DB_SUCCESSFULLY;
            var entities = _entities.LinkMainEntities.Select(c=>c);
            if (entities.FirstOrDefault() == null)
                return DBErrorCode.DB_NoData;

            _dbLinkRelations.Clear();
            foreach (var entity in entities)
            {
                if (entity == null) continue;
                var dbLinkRelation = DbDataConvert.Convert(entity);
                _dbLinkRelations.Add(dbLinkRelation);
            }

            return code;
        }

        /// <summary>
        /// Fills the children of the given relation in place; the object itself is never replaced.
        /// Each child collection is cleared and refilled from the stored rows. Parameters come from
        /// _dbDataService.CreateParam, not from ParamEntities. Children are added as converted,
        /// except model numbers, which are wrapped in new objects.
        /// </summary>
        public void LayzLoadDbLinkRelationDetail(ref DbLinkRelationMain dbLinkRelationMain)
        {
            // Checked first so that, when no parameters are loaded, the relation keeps its current
            // children instead of being cleared; a LinkMainId with no stored row leaves it
            // unchanged too.
            if (!_dbDataService.Params.Any())
                return;

            var linkMainId = dbLinkRelationMain.LinkMainId;
            var entities = _entities.LinkMainEntities.Where(c => c.link_main_id == linkMainId);
            if (!entities.Any())
                return;
            var dbLinkMain = entities.FirstOrDefault();

            dbLinkRelationMain.InitiativeParams.Clear();
            foreach (var linkInitiativeParamEntity in dbLinkMain.LinkInitiativeParams)
            {
                var linkInitiative = DbDataConvert.Convert(linkInitiativeParamEntity);
                if (linkInitiative == null)
                    continue;
                var param = _dbDataService.CreateParam(linkInitiativeParamEntity.param_id);

                // A link to a parameter the data service cannot create is skipped, as in
                // LoadDbLinkRelations, and the rest of the relation is still filled.
                if (param == null)
                    continue;

                linkInitiative.InitiativeParam = param;
                foreach (var linkConditionEntity in linkInitiativeParamEntity.LinkInitiativeConditions)
                {
                    var condition = DbDataConvert.Convert(linkConditionEntity);
                    if (condition == null)
                        continue;
                    linkInitiative.Conditions.Add(condition);
                }

                dbLinkRelationMain.InitiativeParams.Add(linkInitiative);
            }

            dbLinkRelationMain.PassivityParams.Clear();
            foreach (var linkPassivityParamEntity in dbLinkMain.LinkPassivityParams)
            {
                var passivity = DbDataConvert.Convert(linkPassivityParamEntity);
                if (passivity == null)
                    continue;
                var param = _dbDataService.CreateParam(linkPassivityParamEntity.param_id);
                if (param == null)
                    continue;
                passivity.PassivityParam = param;
                foreach (var linkResultEntity in linkPassivityParamEntity.LinkPassivityResults)
                {
                    var result = DbDataConvert.Convert(linkResultEntity);
                    if (result == null)
                        continue;
                    passivity.LinkResults.Add(result);
                }

                dbLinkRelationMain.PassivityParams.Add(passivity);
            }

            dbLinkRelationMain.LinkRecords.Clear();
            foreach (var linkRecordEntity in dbLinkMain.LinkRecords)
            {
                var record = DbDataConvert.Convert(linkRecordEntity);
                if (record == null)
                    continue;
                dbLinkRelationMain.LinkRecords.Add(record);

            }

            dbLinkRelationMain.LinkModelNumberCollection.Clear();
            foreach (var linkModelNumberEntity in dbLinkMain.LinkModelNumbers)
            {
                var link = DbDataConvert.Convert(linkModelNumberEntity);
                if (link == null)
                    continue;
                dbLinkRelationMain.LinkModelNumberCollection.Add(new DbLinkModelNumber(link));
            }
        }
	

        /// <summary>
        /// Returns a new list of the cached objects. Adding to or removing from it leaves the cache
        /// as it is, but changes made to the relations themselves show in the cache.
        /// </summary>
        public  List<DbLinkRelationMain> GetAllLinkRelations()
        {
            return _dbLinkRelations.ToList();
        }
    }
}
