/*
 * Declares a public contract for DbLinkRelationMain records: add, delete by id, update, two load
 * calls that return an int, and a call returning all relations as a list.
 */
using DBService.DBData.LinkRelationOnly;
using System.Collections.Generic;

namespace DBService.Services.ServiceInterface.RelationServices
{
    public interface IDbLinkRelationOperator
    {
        int AddDbLinkRelation(DbLinkRelationMain dbLinkRelationMain);
        int DeleteDbLinkRelation(int dbLinkRelationId);
        int UpdateDbLinkRelation(DbLinkRelationMain dbLinkRelationMain);

        int LayzLoadDbLinkRelations();
        int LoadDbLinkRelations();

        /// <summary>
        /// 获取所有的联动
        /// </summary>
        /// <returns></returns>
        List<DbLinkRelationMain> GetAllLinkRelations();
    }
}
