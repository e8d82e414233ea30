/*
 * Declares read-only lookups for link relations and their parameters. It can fetch one relation by
 * id or list relations matched by a parameter id: initiative, passivity or either.
 */
using DBService.DBData;
using DBService.DBData.LinkRelationOnly;
using System.Collections.Generic;
namespace DBService.Services.ServiceInterface.RelationServices
{
    public interface IDbLinkQueryService
    {
        DbLinkRelationMain GetDbLinkRelation(int dbLinkRelationId);
        List<DbLinkRelationMain> GetDbLinkRelationsWithInitiativeParamId(int id);
        List<DbLinkRelationMain> GetDbLinkRelationsWithPassivityParamId(int id);
        List<DbLinkRelationMain> GetDbLinkRelationsWithParamId(int id);
        /// <summary>
        /// Each parameter getter has two overloads: one without arguments, and one that takes a
        /// link relation id to narrow the result to that relation.
        /// </summary>
        List<DBParam> GetDbInitiativeParams();
        List<DBParam> GetDbInitiativeParams(int dbLinkRelationId);
        List<DBParam> GetDbPassivityParams();
        List<DBParam> GetDbPassivityParams(int dbLinkRelationId);
    }
}
