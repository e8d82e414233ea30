/*
 * Declares an internal class DbLinkInitiativeParamService with no fields, properties or methods,
 * so it holds no behavior.
 */
using System.Linq.Expressions;
using DBService.Common;
using DBService.DBData;
using DBService.DBData.LinkRelationOnly;
using DBService.Services;
using DBService.Services.ServiceInterface;

namespace DBService.Services
{
    using DBService.Services.ServiceInterface.RelationServices;

    class DbLinkInitiativeParamService
    {
    }
}
