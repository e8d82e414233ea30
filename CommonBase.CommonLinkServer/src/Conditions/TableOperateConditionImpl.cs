using WELRITO.Data;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using CommonBase.CommonLinkServer.BaseImplement;
using static DBService.Common.EnumsDefine;
using CommonBase.LinkBase;
using Sharp.Common;

namespace CommonBase.CommonLinkServer.Conditions
{
    /// <summary>
    /// 表操作行为条件描述类
    /// </summary>
    public class TableOperateConditionImpl : BaseConditionImplement
    {
        /// <summary>
        /// 触发方式，手动还是自动触发
        /// </summary>
        public int TriggerWay { get; set; }

        /// <summary>
        /// 表ID
        /// </summary>
        public int BlockID { get; set; }

        /// <summary>
        /// 是否可以进行行操作，如增行
        /// </summary>
        public bool CanAdd { get; set; }

        /// <summary>
        /// 是否可以进行行操作，如删行
        /// </summary>
        public bool CanDelete { get; set; }

        /// <summary>
        /// 是否可以进行页操作，如增页
        /// </summary>
        public bool CanAddPage { get; set; }

        /// <summary>
        /// 是否可以进行页操作，如删页
        /// </summary>
        public bool CanDeletePage { get; set; }

        /// <summary>
        /// Allows or refuses a row or page operation by the flag for its source. Null arguments and
        /// all other sources are allowed.
        /// </summary>
        public override bool CheckCondition(TemplateBase template, BaseSourceArgs args = null)
        {
            if (args != null)
            {
                //行操作的事情
                if (((UpdateSource)args.Source >= UpdateSource.AddRow) && ((UpdateSource)args.Source <= UpdateSource.BatchAddRow))
                {
                    // These ranges depend on the declared order of UpdateSource. Every member from
                    // AddRow to BatchAddRow counts as an add, so reordering or inserting
                    // members changes which flag applies.
                    return this.CanAdd;
                }
                if (((UpdateSource)args.Source >= UpdateSource.DeleteRow) && ((UpdateSource)args.Source <= UpdateSource.BatchDeleteRow))
                {
                    return this.CanDelete;
                }

                //页操作的事情
                if (args.Source == UpdateSource.AddTable)
                {
                    return this.CanAddPage;
                }
                // Every source after AddTable, up to BatchDeleteTable, is a page delete.
                if (((UpdateSource)args.Source > UpdateSource.AddTable) && ((UpdateSource)args.Source <= UpdateSource.BatchDeleteTable))
                {
                    return this.CanDeletePage;
                }
            }

            return true;
        }
    }
}
