/*
 * Resizes the table blocks of a template so they match imported file data. The constructor stores
 * the imported data and the template. CreateTables then runs Create1DTable and Create2DTable over
 * that shared state. For each imported table, the template block with the same block id is looked
 * up and its existing rows or pages are cleared. New ones are created so their count equals the
 * number of imported rows that carry parameter data. This code does not copy imported values into
 * the new rows.
 */
using LogBuilder = DotNet.Log4Net.LogBuilder;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.TableAddHandle;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.DataConvertService
{
    internal class CreateTableDataOperator
    {
        FileBusinessData _importData;
        WELRITO.Data.BusinessData.TemplateBase _template;

        internal CreateTableDataOperator(FileBusinessData data, ref WELRITO.Data.BusinessData.TemplateBase template)
        {
            _importData = data;
            _template = template;
        }

        #region Table
        /// <summary>
        /// Each pass has its own try block, so an exception in the 1D pass is logged and the 2D
        /// pass still runs.
        /// </summary>
        public void CreateTables()
        {
            Create1DTable();
            Create2DTable();
        }

        private void Create1DTable()
        {
            // The try wraps the whole loop, so an exception in one table is logged and the tables
            // after it in this pass are not processed.
            try
            {
                if (null == _importData || _importData.TablesData == null)
                    return;

                foreach (var table in _importData.TablesData)
                {
                    if (null == table)
                        continue;

                    var refer_block = DataManager.BlockDataFactory.Instance.FindBlockData(table.BlockId,_template,false);
                    // Blocks typed as 2D tables are left to Create2DTable, so a block id in
                    // TablesData that names a 2D block changes nothing here.
                    if (null == refer_block || refer_block.BlockType==DBService.Common.EnumsDefine.BlockType.TwoDTable||refer_block.BlockType==DBService.Common.EnumsDefine.BlockType.TwoDTableRecipeManagement)
                        continue;

                    // Rows without ParamsData are not counted: 6 imported rows, 2 of them with
                    // null ParamsData, give 4 rows.
                    refer_block.Table.RowParams.Clear();
                    //actual count
                    var actual_row_count = table.TableData.Count(x => x.ParamsData != null);

                    var rowData = TableRowAddHandleServer.Instance.GetNewTableRowData(_template, table.BlockId, actual_row_count);
                    if (null == rowData)
                    {
                        rowData = new List<RowItemParam>();
                    }
                    // When the row service returns too few rows, the shortfall is filled with deep
                    // clones of the last returned row, or of the block's DataTemplate if none came
                    // back. For example, needing 5 and getting 2 adds 3 clones of the second row.
                    // If the service returns more rows than needed, all of them are kept.
                    if (rowData.Count < actual_row_count)
                    {
                        RowItemParam Operator_Table_RowItemParam = refer_block.Table.DataTemplate;
                        if (rowData.Any())
                        {
                            Operator_Table_RowItemParam = rowData.LastOrDefault();
                        }
                        while (rowData.Count < actual_row_count)
                        {
                            rowData.Add(Operator_Table_RowItemParam.DeepClone());
                        }
                    }
                    foreach (var paramRow in rowData)
                    {
                        refer_block.Table.RowParams.Add(paramRow);
                    }
                }
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error(string.Format("Convert ImportData Error:Create1DTable,{0}", ex));
            }

        }

        private void Create2DTable()
        {
            try
            {
                if (null == _importData || _importData.Table2DsData == null)
                    return;
                foreach (var table2D in _importData.Table2DsData)
                {
                    if (null == table2D)
                        continue;

                    var refer_block = DataManager.BlockDataFactory.Instance.FindBlockData(table2D.BlockId,_template,false);
                    if (null == refer_block||refer_block.BlockType == DBService.Common.EnumsDefine.BlockType.OneDTable||refer_block.BlockType==DBService.Common.EnumsDefine.BlockType.OneDTableRecipeManagement)
                        continue;

                    // All existing pages are removed first, so the block ends with one page per
                    // non-null imported sub-table; a null sub-table produces no page.
                    refer_block.Table2D.TableParams.Clear();

                    foreach (var table in table2D.TablesData)
                    {
                        if (null == table)
                            continue;

                        // Each new page has its rows cleared and then refilled with default rows,
                        // one for each imported row that has ParamsData.
                        var targetData = refer_block.Table2D.AddPage(true);
                        targetData.RowParams.Clear();

                        //actual count
                        var rowCount = table.TableData.Count(x => x.ParamsData != null);
                        targetData.AddDefaultRows(rowCount);
                    }
                }
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error(string.Format("Convert ImportData Error:Create2DTable,{0}", ex));
            }
        }
        #endregion 
    }
}
