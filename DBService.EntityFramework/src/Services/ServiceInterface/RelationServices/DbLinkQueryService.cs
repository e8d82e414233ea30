/*
 * Answers queries about link relations and their initiative and passivity parameters by combining
 * three shared sources: the entity context's link tables, the parameter list held by the data
 * service, and a cached list of link relations loaded through the relation operator. Parameter
 * lookups read link rows from the entity tables and resolve each row to a parameter from the data
 * service by id. Relation lookups map link rows to the cached relations by link main id. The cache
 * is filled when an instance is constructed and is reloaded only by the two ByParamId methods, so
 * the other relation queries can return data older than the latest load.
 */
using System.Collections.Generic;
using System.Linq;
using DBService.DBData;
using DBService.DBData.LinkRelationOnly;
using DBService.Entities;

namespace DBService.Services.ServiceInterface.RelationServices
{
	public class DbLinkQueryService : IDbLinkQueryService
	{
		private readonly XMLStudioDataEntities _entities = XMLStudioDataEntities.GetInstance();

		private readonly DBDataService _dbDataService = DBDataService.GetDataService();

		private readonly DbLinkRelationOperator _dbLinkRelationOperator = DbLinkRelationOperator.GetInstance();

		/// <summary>
		/// Snapshot of all link relations; the constructor and the ByParamId methods replace it
		/// with a fresh load.
		/// </summary>
		private List<DbLinkRelationMain> _dbLinkRelations;
		public DbLinkQueryService()
		{
			_dbLinkRelations = _dbLinkRelationOperator.GetAllLinkRelations();
		}

		public List<DBParam> GetDbInitiativeParams()
		{
			var list = new List<DBParam>();
			var paramEntities = _entities.LinkInitiativeParamEntities.Select(c => c.Param);
			foreach (var paramEntity in paramEntities)
			{
				// Resolves the entity row to the data service's parameter whose Id equals the
				// row's id.
				var find = _dbDataService.Params.FirstOrDefault(x => x.Id == paramEntity.id);
				list.Add(new DBParam(find));
			}
			return list;
		}

		public List<DBParam> GetDbInitiativeParams(int dbLinkRelationId)
		{
			var list = new List<DBParam>();
			// The argument is matched against link_id, and the found row's link_main_id then
			// selects the parameter rows, so an unknown link id yields an empty list.
			var findLinkMainEntity = _entities.LinkMainEntities.FirstOrDefault(x => x.link_id == dbLinkRelationId);
			if (findLinkMainEntity == null) return list;
			var paramEntities = _entities.LinkInitiativeParamEntities
				.Where(c => c.link_main_id == findLinkMainEntity.link_main_id)
				.Select(c => c.Param);
			foreach (var paramEntity in paramEntities)
			{
				var find = _dbDataService.Params.FirstOrDefault(x => x.Id == paramEntity.id);
				list.Add(new DBParam(find));
			}
			return list;
		}

		public List<DBParam> GetDbPassivityParams()
		{
			var list = new List<DBParam>();
			var paramEntities = _entities.LinkPassivityParamEntities.Select(c => c.Param);
			foreach (var paramEntity in paramEntities)
			{
				var find = _dbDataService.Params.FirstOrDefault(x => x.Id == paramEntity.id);
				list.Add(new DBParam(find));
			}
			return list;
		}

		public List<DBParam> GetDbPassivityParams(int dbLinkRelationId)
		{
			var list = new List<DBParam>();
			var findLinkMainEntity = _entities.LinkMainEntities.FirstOrDefault(x => x.link_id == dbLinkRelationId);
			if (findLinkMainEntity == null) return list;
			var paramEntities = _entities.LinkPassivityParamEntities
				.Where(c => c.link_main_id == findLinkMainEntity.link_main_id)
				.Select(c => c.Param);
			foreach (var paramEntity in paramEntities)
			{
				var find = _dbDataService.Params.FirstOrDefault(x => x.Id == paramEntity.id);
				list.Add(new DBParam(find));
			}
			return list;
		}

		public List<DbLinkRelationMain> GetAllLinkRelations()
		{
			// ToList gives the caller a new list, so adding or removing items does not change the
			// cache, but the relation objects in it are the cached ones.
			return _dbLinkRelations.ToList();
		}

		public DbLinkRelationMain GetDbLinkRelation(int dbLinkMainId)
		{
			var find = _dbLinkRelations.FirstOrDefault(x => x.Id == dbLinkMainId);
			if (find == null) return null;
			// Builds a new DbLinkRelationMain from the cached entry; an unknown id returns null
			// rather than throwing.
			return new DbLinkRelationMain(find);
		}

		public List<DbLinkRelationMain> GetDbLinkRelationsWithInitiativeParamId(int id)
		{
			var result = new List<DbLinkRelationMain>();
			// The argument is a parameter's Id; its ParamId is what the link rows store in
			// param_id.
			var findDbParam = _dbDataService.Params.FirstOrDefault(x => x.Id == id);
			if (findDbParam == null) return result;
			var entities = _entities.LinkInitiativeParamEntities
				.Where(x => x.param_id == findDbParam.ParamId);
			foreach (var linkInitiativeParamEntity in entities)
			{
				var find = _dbLinkRelations.FirstOrDefault(x => x.LinkMainId == linkInitiativeParamEntity.link_main_id);
				// Link rows whose link main id has no relation in the cache are skipped.
				if (find == null) continue;
				result.Add(find);
			}
			return result.ToList();
		}

		public List<DbLinkRelationMain> GetDbLinkRelationsWithPassivityParamId(int id)
		{
			var result = new List<DbLinkRelationMain>();
			var findDbParam = _dbDataService.Params.FirstOrDefault(x => x.Id == id);
			if (findDbParam == null) return result;
			var entities = _entities.LinkPassivityParamEntities
				.Where(x => x.param_id == findDbParam.ParamId);
			foreach (var linkPassivityParamEntity in entities)
			{
				var find = _dbLinkRelations.FirstOrDefault(x => x.LinkMainId == linkPassivityParamEntity.link_main_id);
				if (find == null) continue;
				result.Add(find);
			}
			return result.ToList();
		}

		/// <summary>
		/// Initiative matches come first, then passivity matches, with no de-duplication: a
		/// relation that uses the parameter on both sides appears twice, and one that lists it in
		/// two initiative rows also appears twice.
		/// </summary>
		public List<DbLinkRelationMain> GetDbLinkRelationsWithParamId(int id)
		{
			var result = new List<DbLinkRelationMain>();
			var findDbParam = _dbDataService.Params.FirstOrDefault(x => x.Id == id);
			if (findDbParam == null) return result;
			var entities = _entities.LinkInitiativeParamEntities
				.Where(x => x.param_id == findDbParam.ParamId);
			foreach (var linkInitiativeParamEntity in entities)
			{
				var find = _dbLinkRelations.FirstOrDefault(x => x.LinkMainId == linkInitiativeParamEntity.link_main_id);
				if (find == null) continue;
				result.Add(find);
			}
			var passivityEntities = _entities.LinkPassivityParamEntities
				.Where(x => x.param_id == findDbParam.ParamId);
			foreach (var linkPassivityParamEntity in passivityEntities)
			{
				var find = _dbLinkRelations.FirstOrDefault(x => x.LinkMainId == linkPassivityParamEntity.link_main_id);
				if (find == null) continue;
				result.Add(find);
			}
			return result.ToList();
		}

		public ICollection<DbLinkInitiativeParam> GetDbLinkInitiativeParamsByParamId(int id)
		{
			var result = new List<DbLinkInitiativeParam>();
			// Reloads the cache before reading, so this result reflects the operator's current
			// relations and later cached queries see the reload too.
			_dbLinkRelations = _dbLinkRelationOperator.GetAllLinkRelations();
			var findDbParam = _dbDataService.Params.FirstOrDefault(x => x.Id == id);
			if (findDbParam == null) return result;
			// Flattens every relation's initiative parameters into one list so a single filter can
			// run across all relations.
			var initiativeParamsCollection = _dbLinkRelations.Select(x => x.InitiativeParams);
			var list = new List<DbLinkInitiativeParam>();
			foreach (var eachInitiativeParamsCollection in initiativeParamsCollection)
			{
				list.AddRange(eachInitiativeParamsCollection);
			}
			// Filters on the parameter's Id rather than its ParamId; for example, with id 5, only
			// entries whose InitiativeParam.Id is 5 are kept, from any relation.
			result = list.Where(x => x.InitiativeParam.Id == id).ToList();
			return result;
		}
		/// <summary>
		/// Mirrors the initiative version over passivity parameters, including the cache reload and
		/// the filter on PassivityParam.Id.
		/// </summary>
		public ICollection<DbLinkPassivityParam> GetDbLinkPassivityParamsByParamId(int id)
		{
			var result = new List<DbLinkPassivityParam>();
			_dbLinkRelations = _dbLinkRelationOperator.GetAllLinkRelations();
			var findDbParam = _dbDataService.Params.FirstOrDefault(x => x.Id == id);
			if (findDbParam == null) return result;
			var passivityParamsCollection = _dbLinkRelations.Select(x => x.PassivityParams);
			var list = new List<DbLinkPassivityParam>();
			foreach (var eachPassivityParamsCollection in passivityParamsCollection)
			{
				list.AddRange(eachPassivityParamsCollection);
			}
			result = list.Where(x => x.PassivityParam.Id == id).ToList();
			return result;
		}
	}
}
