/*
 * Builds RowInfo wrappers for a block's rows and pushes row edits into the link service.
 * GetBlockRows collects a block's rows with no clone attached. A caller can then fill CloneRow and
 * pass the RowInfo to SaveRowAndApplyRule, which puts the clone in the parent table in place of
 * the original and raises a row-changed link. InvokeRowValueChanged instead edits one parameter of
 * a row directly and raises a value-changed link.
 */
using WELRITO.DataManager;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule.Helpers.Common
{

    /// <summary>
    /// 行信息：修改赋值的应该是克隆的RowItem
    /// 保存的时候，我们应该保存克隆的RowItem，就像数据库的操作流程一下，先修改在更新
    /// </summary>
    public class RowInfo
    {
        /// <summary>
        /// 父表
        /// </summary>
        public TableParam ParentTable;

        /// <summary>
        /// 目标行
        /// </summary>
        public RowItemParam TargetRow { get; set; }

        /// <summary>
        /// 克隆行
        /// </summary>
        public RowItemParam CloneRow;

        /// <summary>
        /// GetBlockRows passes null for cloneRow, so CloneRow stays empty until a caller assigns it
        /// before saving.
        /// </summary>
        public RowInfo(TableParam parentTable, RowItemParam targetRow, RowItemParam cloneRow)
        {
            ParentTable = parentTable;
            TargetRow = targetRow;
            CloneRow = cloneRow;
        }
    }



    public class TableRowHelper
    {
        private static TableRowHelper _instance;

        /// <summary>
        /// The instance is created on first access; the private constructor leaves this property as
        /// the only way to obtain one.
        /// </summary>
        public static TableRowHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TableRowHelper();
                }
                return _instance;
            }
        }

        private TableRowHelper()
        {

        }

        /// <summary>
        /// 得到指定块的每行信息
        /// </summary>
        public List<RowInfo> GetBlockRows(TemplateBase template, int blockId)
        {
            // Each early exit returns this empty list rather than null, so callers can test the
            // count directly.
            var rows = new List<RowInfo>();

            BlockData blockData = BlockDataFactory.Instance.FindBlockData(blockId, template, false);

            if (blockData == null)
            {
                return rows;
            }

            if (blockData.Table2D == null && blockData.Table == null)
            {
                return rows;
            }

            // Basic blocks yield no rows even when a table is present.
            if (blockData.BlockType == DBService.Common.EnumsDefine.BlockType.Basic)
            {
                return rows;
            }

            // For a two-dimensional block, rows come from each sub-table in order, followed by the
            // main table's DataTemplate row when that table exists.
            if (blockData.BlockType == DBService.Common.EnumsDefine.BlockType.TwoDimen)
            {
                foreach (var table in blockData.Table2D.TableParams)
                {
                    table.RowParams.ToList().ForEach(row =>
                    {
                        var rowInfo = new RowInfo(table, row, null);
                        rows.Add(rowInfo);
                    });
                }

                if (blockData.Table != null)
                {
                    var row = new RowInfo(blockData.Table, blockData.Table.DataTemplate, null);
                    rows.Add(row);
                }
            }
            else
            {
                // Other block types list the table's rows and then its DataTemplate row last, so a
                // table with three rows gives four RowInfo entries.
                blockData.Table.RowParams.ToList().ForEach(row =>
                {
                    var rowInfo = new RowInfo(blockData.Table, row, null);
                    rows.Add(rowInfo);
                });

                var rowB = new RowInfo(blockData.Table, blockData.Table.DataTemplate, null);
                rows.Add(rowB);
            }

            return rows;
        }

        /// <summary>
        /// 保存行数据且应用规则
        /// </summary>
        public void SaveRowAndApplyRule(TemplateBase template, RowInfo rowInfo)
        {
            if (rowInfo.TargetRow == null)
            {
                return;
            }

            //1.修改原生内存中的参数
            var index = rowInfo.ParentTable.RowParams.IndexOf(rowInfo.TargetRow);

            // A target not present in RowParams gives IndexOf -1, so nothing is replaced and no
            // link is applied.
            if (index < 0 || index >= rowInfo.ParentTable.RowParams.Count)
            {
                return;
            }

            rowInfo.ParentTable.RowParams[index] = rowInfo.CloneRow;

            //2.通知数据发生改变，需要执行策略
            var rowChangedArgs = new RowChangedArgs(rowInfo.ParentTable, rowInfo.CloneRow, rowInfo.TargetRow, null);

            // The swap happens first, so the link service runs while the table already holds the
            // clone; the args carry both the clone and the original row.
            ComplexLinkService.Instance.TryAppliedLink(template, rowChangedArgs);
        }

        public void InvokeRowValueChanged(TemplateBase template, RowItemParam row, int paramId, string value)
        {

            var paraminfo = row.GetParamByParamId(paramId);
            if (paraminfo == null)
            {
                return;
            }

            // The old value is read before the assignment so the event can report what was
            // replaced; an unknown paramId leaves the row untouched and raises nothing.
            var oldValue = paraminfo.Value;

            paraminfo.Value = value;


            var arg = new RowValueChangedArgs(row, paramId, oldValue, null);
            ComplexLinkService.Instance.TryAppliedLink(template, arg);
        }

    }
}
