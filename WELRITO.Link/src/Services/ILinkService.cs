using System;
using System.Collections.Generic;
using WELRITO.Data.BusinessData;
using WELRITO.Link.Models;

namespace WELRITO.Link.Services
{
    /// <summary>
    /// 联动关系服务接口
    /// </summary>
    public interface ILinkService
    {
        /// <summary>
        /// 业务数据的参数发生变化事件, 事件参数列表中的参数变更前的值是null
        /// </summary>
        event EventHandler AppliedParamChangesHandler;

        /// <summary>
        /// 清除所有和应用参数变化事件的侦听者
        /// </summary>
        void ClrearAppliedParamChangesHandlers();

        /// <summary>
        /// 调整有参数组别中的参数，使其满足联动规则，参数组别中参数的值可能会被修改
        /// 不会触发AppledParamChangesHandler事件
        /// </summary>
        /// <param name="template">关联的模板</param>
        /// <param name="store">关联的组别</param>
        /// <returns>返回发生变化的参数列表</returns>
        ICollection<ParamBase> TryAdjustParamStore(TemplateBase template, ParamStore store);

        /// <summary>
        /// 调整规格中参数，使之满足联动规则，规格中参数的值可能会被修改。
        /// 不会触发AppledParamChangesHandler事件
        /// </summary>
        /// <param name="template">需要调整的规格</param>
        /// <returns>返回发生变化的参数列表</returns>
        ICollection<ParamBase> TryAdjustTemplate(TemplateBase template);

        /// <summary>
        /// 根据传入的参数列表检查是否符合联动规则，并调整联动变化的参数值。
        /// 会触发AppledParamChangesHandler事件
        /// </summary>
        /// <param name="template">TemplateBase object that performing change in the given store</param>
        /// <param name="store">ParamStore object</param>
        /// <param name="changes">ParamBase objects</param>
        /// <returns>返回被调整的参数集合.</returns>
        ICollection<ParamBase> ApplyParamBaseChanges(TemplateBase template, ParamStore store, params ParamBase[] changes);

        /// <summary>
        /// Create link relation criteria from an array of param base. 
        /// All changes count >= 1. Otherwise exception occurs.
        /// </summary>
        /// <param name="store">ParamStore object that the given changes init from</param>
        /// <param name="template">TemplateBase object that the given changes init from</param>
        /// <param name="changes">ParamBase objects</param>
        /// <returns>Link relation criteria</returns>
        LinkRelationCriteria MakeLinkRelationCriteria(TemplateBase template, ParamStore store,
            params ParamBase[] changes);

        /// <summary>
        /// Query all matching link relations by link relation criteria object.
        /// </summary>
        /// <param name="criteria">Link relation criteria</param>
        /// <param name="isMatchAdjustingRelations">A value that indicates whether the relations are adjusting
        /// relations</param>
        /// <returns>ICollection-typed LinkRelation collection</returns>
        ICollection<LinkRelation> QueryLinkRelationsBy(LinkRelationCriteria criteria, Boolean isMatchAdjustingRelations
            );
    }
}
