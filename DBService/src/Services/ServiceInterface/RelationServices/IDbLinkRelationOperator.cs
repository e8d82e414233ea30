/*
 * Declares loading of link relations, which returns an int, and retrieval of all relations as a
 * list.
 */
using System.Collections.Generic;
using DBService.DBData.LinkRelationOnly;

namespace DBService.Services.ServiceInterface.RelationServices
{
    public interface IDbLinkRelationOperator
    {
        int LoadDbLinkRelations();
        List<DbLinkRelationMain> GetAllLinkRelations();
    }
}
