using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.Data;
using WELRITO.ComplexRule.Helpers.Common;
using DotNet.Log4Net.LogBuilder;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.Helpers.SimpleRule
{
    /// <summary>
    /// Says where a setter writes. Basic means BlockID 0, the same test ApplyTriggerTable uses to
    /// apply setters once instead of per row.
    /// </summary>
    public enum SetterParamType
    {
        /// <summary>
        /// 模板类型,检测模板类型
        /// </summary>
        Template,

        /// <summary>
        /// 基本参数类型,城门楼的BlockID == 0
        /// </summary>
        Basic,

        /// <summary>
        /// 表格参数，材质table
        /// </summary>
        Table,

        /// <summary>
        /// 行类型,
        /// 需要表格分为 筛选行，修改行两次操作
        /// </summary>
        Row
    }
    /// <summary>
    /// Chooses whether a setter replaces an ItemSource or edits the options in the list it points
    /// to.
    /// </summary>
    enum SetRangesType
    {
        /// <summary>
        /// 修改ItemSource
        /// </summary>
        ItemSource,

        /// <summary>
        /// 修改ItemSource所指列表的选项
        /// </summary>
        CollectionDatas
    }
}
