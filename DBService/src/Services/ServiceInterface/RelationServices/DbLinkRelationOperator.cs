/*
 * Builds and holds an in-memory list of link relations read from the database. LoadDbLinkRelations
 * opens one DbOperation, queries every link-related table, then for each LinkMain row gathers its
 * initiative params with their conditions, its passivity params with child members and result
 * values, its link records and its model numbers, matching rows by their id columns. The built
 * list lives in _dbLinkRelations and is handed out as a fresh list by GetAllLinkRelations, so a
 * load must happen first or callers get an empty list. The class is a lazily created single
 * instance with a private constructor.
 */
using System.Collections.Generic;
using System.Linq;
using DBService.Common;
using DBService.DBData;
using DBService.DBData.LinkRelationOnly;
using DBService.Services.ServiceInterface.RelationServices;
using XMLStudio.DBService.DAL.Entities;

namespace DBService.Services.ServiceInterface.RelationServices
{
    public class DbLinkRelationOperator : IDbLinkRelationOperator
    {
        private readonly DbLinkInitiativeParamService _dbLinkInitiativeParamService;
        private readonly DbLinkPassivityParamService _dbLinkPassivityParamService;
        private readonly IDbLinkRecordService _dbLinkRecordService;
        private readonly IDbLinkModelNumberService _dbLinkModelNumberService;
        /// <summary>
        /// Cleared and refilled by LoadDbLinkRelations once at least one LinkMain row exists; empty
        /// until then.
        /// </summary>
        private readonly List<DbLinkRelationMain> _dbLinkRelations;
        private static DbLinkRelationOperator _dbLinkRelationOperator;

        /// <summary>
        /// The first call creates the instance and later calls return the same one; the private
        /// constructor leaves this as the only way to get an object.
        /// </summary>
        public static DbLinkRelationOperator GetInstance()
        {
            if (_dbLinkRelationOperator == null)
            {
                _dbLinkRelationOperator = new DbLinkRelationOperator();
            }
            return _dbLinkRelationOperator;
        }

        /// <summary>
        /// Used only for SetChildMembers, which attaches child params to each passive param.
        /// </summary>
        private readonly DBDataService _dbDataService = DBDataService.GetDataService();
        private DbLinkRelationOperator()
        {
            _dbLinkInitiativeParamService = new DbLinkInitiativeParamService();
            _dbLinkPassivityParamService = new DbLinkPassivityParamService();
            _dbLinkRelations = new List<DbLinkRelationMain>();
        }

        /// <summary>
        /// Returns DB_SUCCESSFULLY when every relation was built, DB_NoData when the LinkMain table
        /// has no rows, and DB_OBJECT_NOEXIST as soon as an initiative or passivity param points at
        /// a param_id with no Param row.
        /// </summary>
        public int LoadDbLinkRelations()
        {
            var result = DBErrorCode.DB_SUCCESSFULLY;
            using (DbOperation dbOper = new DbOperation())
            {
                // All ten tables are queried once up front; each LinkMain then picks its rows from
                // these results with Where on link_main_id or the child's own id.
                var entityLinkMains = dbOper.Query.QueryAllRecords<LinkMain>();
                var entityParams = dbOper.Query.QueryAllRecords<Param>();
                var entityLinkInitiativeParams = dbOper.Query.QueryAllRecords<LinkInitiativeParam>();
                var entityLinkInitiativeConditions = dbOper.Query.QueryAllRecords<LinkInitiativeCondition>();
                var entityLinkPassivityParams = dbOper.Query.QueryAllRecords<LinkPassivityParam>();
                var entityParamParamLinks = dbOper.Query.QueryAllRecords<ParamParamLink>();
                var entityDefaultRangeValues = dbOper.Query.QueryAllRecords<DefaultRangeValue>();
                var entityLinkPassivityResults = dbOper.Query.QueryAllRecords<LinkPassivityResult>();
                var entityLinkRecords = dbOper.Query.QueryAllRecords<LinkRecord>();
                var entityLinkModelNumbers = dbOper.Query.QueryAllRecords<LinkModelNumber>();
               
                // Checked before Clear, so an empty LinkMain table leaves any previously loaded
                // relations in place.
                if (entityLinkMains.FirstOrDefault() == null)
                {
                    return DBErrorCode.DB_NoData;
                }

                // Clearing here makes a reload replace the old relations instead of appending
                // duplicates.
                _dbLinkRelations.Clear();
                foreach (var entityLinkMain in entityLinkMains)
                {
                    if (entityLinkMain == null)
                    {
                        continue;
                    }
                    var linkRelationEntity = DbDataConvert.Convert(entityLinkMain);
                    //加载LinkInitiativeCondition
                    var linkInitiativeParamEntities = entityLinkInitiativeParams.Where(x => x.link_main_id == entityLinkMain.link_main_id);
                    foreach (var linkInitiativeParamEntity in linkInitiativeParamEntities)
                    {
                        // Conditions belong to an initiative param through
                        // link_initiative_param_id, not to the main row.
                        var linkInitiativeConditions = entityLinkInitiativeConditions.Where(x =>x.link_initiative_param_id == linkInitiativeParamEntity.link_initiative_param_id);
                        var param = DbDataConvert.Convert(linkInitiativeParamEntity);
                        // A row that converts to null is skipped along with its conditions, and
                        // the load goes on.
                        if (param == null)
                        {
                            continue;
                        }
                        // A missing Param row aborts the whole load: relations already added stay
                        // in the list and the current one is dropped; e.g. with mains A and B
                        // where B's param is missing, the list ends holding only A.
                        var paramEntity = entityParams.FirstOrDefault(x => x.param_id == linkInitiativeParamEntity.param_id);
                        if (null == paramEntity)
                        {
                            return DBErrorCode.DB_OBJECT_NOEXIST;
                        }
                        var initiativeParam = DbDataConvert.Convert(paramEntity);
                        param.InitiativeParam = new DBParam(initiativeParam);

                        foreach (var linkInitiativeCondition in linkInitiativeConditions)
                        {
                            var condition = DbDataConvert.Convert(linkInitiativeCondition);
                            if (condition == null)
                            {
                                continue;
                            }
                            param.Conditions.Add(new DbLinkInitiativeCondition(condition));
                        }
                        linkRelationEntity.InitiativeParams.Add(new DbLinkInitiativeParam(param));

                    }
                    //加载LinkPassivityCondition
                    var linkPassivityParamEntities = entityLinkPassivityParams.Where(x => x.link_main_id == entityLinkMain.link_main_id);
                    foreach (var linkPassivityParamEntity in linkPassivityParamEntities)
                    {
                        var param = DbDataConvert.Convert(linkPassivityParamEntity);
                        if (param == null)
                        {
                            continue;
                        }
                        // Same rule as the initiative side: a missing Param row ends the load with
                        // the list partly built.
                        var paramEntity = entityParams.FirstOrDefault(x => x.param_id == linkPassivityParamEntity.param_id);
                        if (null == paramEntity)
                        {
                            return DBErrorCode.DB_OBJECT_NOEXIST;
                        }
                        var linkPassivityParam = DbDataConvert.Convert(paramEntity);
                        // Only passive params get their child members: ParamParamLink rows whose
                        // param_parent_id is this param, resolved against Param and
                        // DefaultRangeValue rows by SetChildMembers.
                        var childParamParamLinks = entityParamParamLinks.Where(x => x.param_parent_id == paramEntity.param_id);
                        _dbDataService.SetChildMembers(childParamParamLinks, linkPassivityParam, entityParams, entityDefaultRangeValues);

                        param.PassivityParam = new DBParam(linkPassivityParam);

                        //添加链接值forParam
                        var linkPassivityResults = entityLinkPassivityResults.Where(x => x.link_passivity_param_id == linkPassivityParamEntity.link_passivity_param_id);

                        foreach (var linkPassivityResult in linkPassivityResults)
                        {
                            var passivityResult = DbDataConvert.Convert(linkPassivityResult);
                            if (passivityResult == null)
                            {
                                continue;
                            }
                            param.LinkResults.Add(new DbLinkPassivityResult(passivityResult));
                        }
                        linkRelationEntity.PassivityParams.Add(new DbLinkPassivityParam(param));
                    }
                    // Link records and model numbers hang directly off the main row, matched on
                    // link_main_id; null conversions are skipped.
                    var linkRecordEntities = entityLinkRecords.Where(x => x.link_main_id == entityLinkMain.link_main_id);
                    foreach (var linkRecordEntity in linkRecordEntities)
                    {
                        var linkRecord = DbDataConvert.Convert(linkRecordEntity);
                        if (linkRecord == null)
                        {
                            continue;
                        }
                        linkRelationEntity.LinkRecords.Add(new DbLinkRecord(linkRecord));
                    }
                    var linkModelNumberEntites = entityLinkModelNumbers.Where(x => x.link_main_id == entityLinkMain.link_main_id);
                    foreach (var linkModelNumberEntity in linkModelNumberEntites)
                    {
                        var linkModelNumber = DbDataConvert.Convert(linkModelNumberEntity);
                        if (linkModelNumber == null)
                        {
                            continue;
                        }
                        linkRelationEntity.LinkModelNumberCollection.Add(new DbLinkModelNumber(linkModelNumber));
                    }

                    // A relation is added only after all four child collections are filled, so an
                    // abort never leaves a half-built relation in the list.
                    _dbLinkRelations.Add(linkRelationEntity);
                }
                result = DBErrorCode.DB_SUCCESSFULLY;
            }
            return result;
        }

        /// <summary>
        /// ToList returns a new list, so callers can add or remove items without touching the held
        /// list; the relation objects themselves are shared.
        /// </summary>
        public List<DbLinkRelationMain> GetAllLinkRelations()
        {
            return _dbLinkRelations.ToList();
        }
                
    }
}
