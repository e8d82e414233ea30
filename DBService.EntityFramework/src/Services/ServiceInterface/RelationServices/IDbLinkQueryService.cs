using System.Collections.Generic;
using System.Data.Entity;
using DBService.Common;
using DBService.DBUtils;
using DBService.DBData.LinkRelationOnly;
using DBService.DBData;

namespace DBService.Services.ServiceInterface.RelationServices
{
    /// <summary>
    /// Read-only queries over link relations. Nothing here writes; changes go through
    /// IDbLinkRelationOperator and the per-table services.
    /// </summary>
    public interface IDbLinkQueryService
    {
        #region Methods

        /// <summary>
        /// 通过Db联动表的主键获取联动关系
        /// </summary>
        /// <param name="dbLinkRelationId">联动表的主键</param>
        /// <returns>联动关系</returns>
        DbLinkRelationMain GetDbLinkRelation(int dbLinkRelationId);

        /// <summary>
        /// 通过DbInitiativeParam的主键获取与该参数有关的联动集合
        /// </summary>
        /// <param name="id">DbInitiativeParam主键</param>
        /// <returns>该参数有关的联动集合</returns>
        List<DbLinkRelationMain> GetDbLinkRelationsWithInitiativeParamId(int id);

        /// <summary>
        /// 通过DbPassivityParam的主键获取与该参数有关的联动集合
        /// </summary>
        /// <param name="id">DbPassivityParam主键</param>
        /// <returns>该参数有关的联动集合</returns>
        List<DbLinkRelationMain> GetDbLinkRelationsWithPassivityParamId(int id);

        /// <summary>
        /// 通过DbParam的主键获取与该参数有关的联动集合
        /// </summary>
        /// <param name="id">DbParam主键</param>
        /// <returns>该参数有关的联动集合</returns>
        List<DbLinkRelationMain> GetDbLinkRelationsWithParamId(int id);

        /// <summary>
        /// 获取所有主动参数的查询结果
        /// </summary>
        /// <returns>结果集</returns>
        List<DBParam> GetDbInitiativeParams();
        
        /// <summary>
        /// 获取有关主动参数的查询结果（包括多个联动，只能筛选值为1的联动Id）
        /// </summary>
        /// <returns>结果集</returns>
        List<DBParam> GetDbInitiativeParams(int dbLinkRelationId);

        /// <summary>
        /// 获取所有被动参数的查询结果
        /// </summary>
        /// <returns>结果集</returns>
        List<DBParam> GetDbPassivityParams();

        /// <summary>
        /// 获取有关被动参数的查询结果（包括多个联动，只能筛选值为1的联动Id）
        /// </summary>
        /// <returns>结果集</returns>
        List<DBParam> GetDbPassivityParams(int dbLinkRelationId);

        #endregion
    }
}
