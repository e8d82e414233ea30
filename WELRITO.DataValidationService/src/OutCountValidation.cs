/*
 * Checks each table of a file against the count limits of its template block. ValidationData sends
 * every 1D table through the row check and every 2D table through the page check. The page check
 * then sends each of its pages through the same row check. Each table is matched to a block by
 * passing its BlockId to BlockDataFactory. When the block can't be resolved or a count is out of
 * range, a ValidationItem is appended to that table's own ValidationItems. Nothing is returned, so
 * results build up on the data objects.
 */
using System.Linq;
using DotNet.Language;
using WELRITO.BusinessData;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.DataValidationService
{
    /// <summary>
    /// Checks row counts of tables and 2D pages, and page counts of 2D tables, against template
    /// limits.
    /// </summary>
    internal class OutCountValidation : ValidationBase
    {
        public override void ValidationData(FileBusinessData data, TemplateBase template)
        {
            // If either argument is null, nothing is checked and no item is recorded, not even an
            // unresolved-block item.
            if(null == data || null == template) return;
         
            foreach (var tableData in data.TablesData)
            {
                TableRowCount_Validation(tableData, template);
            }

            foreach (var table2dData in data.Table2DsData)
            {
                Table2dDataCount_Validation(table2dData, template);
            }
        }



        /// <summary>
        /// Resolves the block from this table's BlockId and tests the row count against that
        /// block's limits. It fills at most one Result per call.
        /// </summary>
        private void TableRowCount_Validation(TableInformation tableInfo, TemplateBase template)
        {
            if (tableInfo == null) return;            
            ValidationItem validationResult = new ValidationItem();            
            // The table's own BlockId must resolve in the template, or CannotFind is recorded.
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(tableInfo.BlockId, template, false);
            // A block that has neither a Table nor a Table2D definition is treated like a missing
            // block. No ErrorDescription is set in that case.
            if (null == blockData || (null == blockData.Table && null == blockData.Table2D))
            {
                validationResult.Result = DataValidationResultType.NotFindSourceData;
            }
            else if (null != blockData.Table )
            {
                // Min is tested before Max, so at most one count error is raised per call.
                if (tableInfo.TableData.Count < blockData.Table.GetMinRowCount())
                {
                    // For example, with GetMinRowCount 2 and MaxRow 8: 1 row gives the
                    // RowCountCannotLessThan text followed by " 2", 9 rows give the
                    // RowCountCannotOver text followed by " 8", and 2 to 8 rows set nothing.
                    validationResult.Result = DataValidationResultType.OutRowCount;
                    validationResult.ErrorDescription = LanguagePackage.FindKey("RowCountCannotLessThan") + " " + blockData.Table.GetMinRowCount().ToString();
                }
                else if (tableInfo.TableData.Count > blockData.Table.MaxRow)
                {
                    validationResult.Result = DataValidationResultType.OutRowCount;
                    validationResult.ErrorDescription = LanguagePackage.FindKey("RowCountCannotOver") + " " + blockData.Table.MaxRow.ToString();
                }
            }
            else if (null != blockData.Table2D && blockData.Table2D.TableParams.Any())
            {
                // A table whose block is 2D takes the limits of the block's first table param. If
                // the block has no table params, this branch is skipped and no row limit applies.
                if (tableInfo.TableData.Count < blockData.Table2D.TableParams[0].GetMinRowCount())
                {
                    validationResult.Result = DataValidationResultType.OutRowCount;
                    validationResult.ErrorDescription = LanguagePackage.FindKey("RowCountCannotLessThan") + " " + blockData.Table2D.TableParams[0].GetMinRowCount().ToString();
                }
                else if (tableInfo.TableData.Count > blockData.Table2D.TableParams[0].MaxRow)
                {
                    validationResult.Result = DataValidationResultType.OutRowCount;
                    validationResult.ErrorDescription = LanguagePackage.FindKey("RowCountCannotOver") + " " + blockData.Table2D.TableParams[0].MaxRow.ToString();
                }
            }

            if (validationResult.Result != DataValidationResultType.Succeed)
            {
                // An item with the same Result is not added twice, so reruns do not stack. An
                // existing item keeps its old description.
                if (!tableInfo.ValidationItems.Exists(p => validationResult.Result == p.Result))
                    tableInfo.ValidationItems.Add(validationResult);
                
            }

        }



        /// <summary>
        /// The page count must lie between GetDefalutPageCount and MaxPages inclusive.
        /// </summary>
        private void Table2dDataCount_Validation(Table2DInformation table2dInfo, TemplateBase template)
        {
            if (table2dInfo == null) return;

            ValidationItem validationResult = new ValidationItem();
            // The block must carry a Table2D. A block that has only a plain Table counts as
            // unresolved here.
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(table2dInfo.BlockId, template, false);
            if (null == blockData || null == blockData.Table2D)
            {
                validationResult.Result = DataValidationResultType.NotFindSourceData;
            }
            else if(table2dInfo.TablesData.Count < blockData.Table2D.GetDefalutPageCount())
            {
                // For example, with GetDefalutPageCount 1 and MaxPages 16: 0 pages is reported as
                // too few, 17 pages as too many, and 1 to 16 pages pass.
                validationResult.Result = DataValidationResultType.OutTableCount;
                validationResult.ErrorDescription = LanguagePackage.FindKey("TableCountCannotLessThan") + " " + blockData.Table2D.GetDefalutPageCount().ToString();
            }
            else if(table2dInfo.TablesData.Count > blockData.Table2D.MaxPages)
            {
                validationResult.Result = DataValidationResultType.OutTableCount;
                validationResult.ErrorDescription = LanguagePackage.FindKey("TableCountCannotOver") + " " + blockData.Table2D.MaxPages.ToString();
            }

            if (validationResult.Result != DataValidationResultType.Succeed)
            {
                if (!table2dInfo.ValidationItems.Exists(p => validationResult.Result == p.Result))
                    table2dInfo.ValidationItems.Add(validationResult);

            }

            // Rows of every page are checked even when the page count already failed. Each page
            // resolves limits by its own BlockId.
            foreach (var tableInfo in table2dInfo.TablesData)
            {
                // Items from this row check go on each page's own ValidationItems, not on the 2D
                // table's list.
                TableRowCount_Validation(tableInfo, template);
            }
        }

         
    }
}
