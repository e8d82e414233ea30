/*
 * Rebuilds the row layout of table blocks in a template from imported file data. For each imported
 * one-dimensional table it replaces the block's rows, and for each imported two-dimensional table
 * it replaces the block's pages with one page per non-null imported page. Row counts come from the
 * imported rows that carry parameter data. The data and template are stored by the constructor,
 * and CreateTables runs the one-dimensional pass before the two-dimensional one. Each pass catches
 * and logs its own exceptions, so a failure ends only that pass and never stops the other.
 */
using DotNet.Log4Net.LogBuilder;
using WELRITO.BusinessData;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.TableAddHandle;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.DataConvertService
{
    /// <summary>
    /// 表转换
    /// </summary>
    internal class CreateTableDataOperator
    {
        /// <summary>
        /// 导入块参数数据
        /// </summary>
        private FileBusinessData _importData;

        /// <summary>
        /// 模板数据
        /// </summary>
        private TemplateBase _template;

        /// <summary>
        /// 构造函数
        /// </summary>
        internal CreateTableDataOperator(FileBusinessData data, ref TemplateBase template)
        {
            _importData = data;
            // The template arrives by ref, but only the reference it holds at construction time is
            // stored, so a later reassignment of the caller's variable is not seen here.
            _template = template;
        }

        /// <summary>
        /// 创建表格
        /// </summary>
        public void CreateTables()
        {
            //生成1DTable            
            Create1DTable();

            //生成2DTable
            Create2DTable();
        }

        /// <summary>
        /// 生成1DTable数据
        /// </summary>
        private void Create1DTable()
        {
            try
            {
                // With no import data or no table list the pass does nothing, and every block
                // keeps its existing rows.
                if (_importData == null || _importData.TablesData == null)
                {
                    return;
                }

                foreach (TableInformation table in _importData.TablesData)
                {
                    if (table == null)
                    {
                        continue;
                    }

                    BlockData blockData = BlockDataFactory.Instance.FindBlockData(table.BlockId, _template);

                    // Unknown blocks and two-dimensional or basic blocks are skipped, so only the
                    // remaining block types have their rows cleared and rebuilt below.
                    if (blockData == null
                        || blockData.BlockType == DBService.Common.EnumsDefine.BlockType.TwoDimen
                        || blockData.BlockType == DBService.Common.EnumsDefine.BlockType.Basic)
                    {
                        continue;
                    }

                    blockData.Table.RowParams.Clear();

                    // Only imported rows with non-null ParamsData are counted; for example, 5
                    // imported rows of which one has null ParamsData give rowCount 4.
                    int rowCount = table.TableData.Count(x => x.ParamsData != null);

                    List<RowItemParam> tableData = TableRowAddHandleServer.Instance.GetNewTableRowData(_template, table.BlockId, rowCount);

                    if (tableData == null)
                    {
                        tableData = new List<RowItemParam>();
                    }

                    // When the service returns too few rows, clones of its last row are appended,
                    // or clones of the block's DataTemplate if it returned none. For example,
                    // rowCount 4 with one returned row adds 3 clones of that row. Extra rows
                    // beyond rowCount are kept, not trimmed.
                    if (tableData.Count < rowCount)
                    {
                        RowItemParam copyValue = blockData.Table.DataTemplate;

                        if (tableData.Any())
                        {
                            copyValue = tableData.LastOrDefault();
                        }

                        while (tableData.Count < rowCount)
                        {
                            tableData.Add(copyValue.DeepClone(false));
                        }
                    }

                    foreach (RowItemParam row in tableData)
                    {
                        blockData.Table.RowParams.Add(row);
                    }
                }
            }
            catch (Exception e)
            {
                // The message names the pass, so a log entry tells which of the two passes
                // stopped.
                Logger.Error($"Convert ImportData Error:Create1DTable,{e}");
            }
        }

        /// <summary>
        /// 生成2DTable数据
        /// </summary>
        private void Create2DTable()
        {
            try
            {
                if (_importData == null || _importData.Table2DsData == null)
                {
                    return;
                }

                foreach (Table2DInformation table2D in _importData.Table2DsData)
                {
                    if (table2D == null)
                    {
                        continue;
                    }

                    BlockData blockData = BlockDataFactory.Instance.FindBlockData(table2D.BlockId, _template);

                    if (blockData == null
                        || blockData.BlockType == DBService.Common.EnumsDefine.BlockType.OneDimen
                        || blockData.BlockType == DBService.Common.EnumsDefine.BlockType.Basic)
                    {
                        continue;
                    }

                    // All existing pages are removed first, and pages are then added only for
                    // non-null imported pages, so a null imported page leaves no gap.
                    blockData.Table2D.TableParams.Clear();

                    foreach (TableInformation page in table2D.TablesData)
                    {

                        if (page != null)
                        {
                            TableParam tableParam = blockData.Table2D.AddPage();
                            // The new page is emptied before default rows are added, so it holds
                            // only the rows AddDefaultRows creates for the counted imported rows.
                            tableParam.RowParams.Clear();
                            int rowCount = page.TableData.Count(x => x.ParamsData != null);
                            tableParam.AddDefaultRows(rowCount);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception ends the two-dimensional pass for the remaining tables; pages
                // already rebuilt stay as they are.
                Logger.Error($"Convert ImportData Error:Create2DTable,{e}");
            }
        }
    }
}
