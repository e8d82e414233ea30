/*
 * Checks the number of rows in each table and the number of pages in each 2D table against the
 * limits of the matching block in the template. Failures are recorded as ValidationItem entries on
 * the table being checked. The 2D check also sends every page table through the row-count check.
 */
using System;
using System.Linq;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using DotNet.Language;

namespace WELRITO.DataValidationService
{
    class OutCountValidation : ValidationBase
    {
        public override void ValidationData(FileBusinessData data, TemplateBase template)
        {
            // Both inputs are required; with either one null, nothing is validated or recorded.
            if (data == null || template == null)
                return;

            foreach (var table in data.TablesData)
            {
                TableRowCount_Validation(table, template);
            }

            foreach (var table2d in data.Table2DsData)
            {
                Table2dDataCount_Validation(table2d, template);
            }
           
        }

        private void TableRowCount_Validation(TableInformation tableInfo, TemplateBase template)
        {
            if (tableInfo == null)
                return;

            var validationResult = new ValidationItem();
            // Looks up the template block for this table by BlockId; a missing block, or one with
            // neither a table nor a 2D table, is reported as TableDataDifference.
            var block = BlockDataFactory.Instance.FindBlockData(tableInfo.BlockId, template, false);
            if (block == null || (block.Table == null && block.Table2D == null))
                validationResult.Result = DataValidationResultType.TableDataDifference;
            else if (block.Table != null)
            {
                // For example, with a minimum of 2 rows, a MaxRow of 8 and 10 rows present, this
                // test fails and the next one records the text for "RowCountCannotOver" followed
                // by 8.
                if (tableInfo.TableData.Count < block.Table.GetMinRowCount())
                {
                    validationResult.Result = DataValidationResultType.DataCountDifference;
                    validationResult.ErrorDescription = LanguagePackage.FindKey("RowCountCannotLessThan") + " " + block.Table.GetMinRowCount();
                }

                else if (tableInfo.TableData.Count > block.Table.MaxRow)
                {
                    validationResult.Result = DataValidationResultType.DataCountDifference;
                    validationResult.ErrorDescription = LanguagePackage.FindKey("RowCountCannotOver") + " " + block.Table.MaxRow;
                }
            }
            else if (block.Table2D != null)
            {
                // A table tied to a 2D block takes its limits from the first table parameter; with
                // no table parameters there is nothing to compare and nothing is recorded.
                if (!block.Table2D.TableParams.Any())
                    return;
                if (tableInfo.TableData.Count < block.Table2D.TableParams[0].GetMinRowCount())
                {
                    validationResult.Result = DataValidationResultType.DataCountDifference;
                    validationResult.ErrorDescription = LanguagePackage.FindKey("RowCountCannotLessThan") + " " + block.Table2D.TableParams[0].GetMinRowCount();
                }

                else if (tableInfo.TableData.Count > block.Table2D.TableParams[0].MaxRow)
                {
                    validationResult.Result = DataValidationResultType.DataCountDifference;
                    validationResult.ErrorDescription = LanguagePackage.FindKey("RowCountCannotOver") + " " + block.Table2D.TableParams[0].MaxRow;
                }
            }

            // Nothing is added while the result still equals Success. An item whose result matches
            // one already on the table is also skipped, so running the check again does not stack
            // duplicates.
            if (validationResult.Result != DataValidationResultType.Success && !tableInfo.ValidationItems.Exists(p => validationResult.Result == p.Result))
                tableInfo.ValidationItems.Add(validationResult);
        }

        private void Table2dDataCount_Validation(Table2DInformation table2dInfo, TemplateBase template)
        {
            if (table2dInfo == null)
                return;

            var validationResult = new ValidationItem();
            // Page limits come from the 2D block; a block that has no 2D part counts as a
            // TableDataDifference.
            var block = BlockDataFactory.Instance.FindBlockData(table2dInfo.BlockId, template, false);
            if (block == null || block.Table2D == null)
                validationResult.Result = DataValidationResultType.TableDataDifference;
            else if (table2dInfo.TablesData.Count < block.Table2D.GetDefalutPageCount())
            {
                validationResult.Result = DataValidationResultType.Table2DPageTableCountDifference;
                validationResult.ErrorDescription = LanguagePackage.FindKey("TableCountCannotLessThan") + " " + block.Table2D.GetDefalutPageCount();
            }
            else if (table2dInfo.TablesData.Count > block.Table2D.MaxPages)
            {
                validationResult.Result = DataValidationResultType.Table2DPageTableCountDifference;
                validationResult.ErrorDescription = LanguagePackage.FindKey("TableCountCannotOver") + " " + block.Table2D.MaxPages;
            }
            // Uses the same duplicate guard as the row check, keyed on the result type.
            if (validationResult.Result != DataValidationResultType.Success && !table2dInfo.ValidationItems.Exists(p => validationResult.Result == p.Result))
                table2dInfo.ValidationItems.Add(validationResult);

            // Each page is row-checked even when the block lookup failed. Those pages then record
            // their own TableDataDifference.
            foreach (var table in table2dInfo.TablesData)
            {
                TableRowCount_Validation(table, template);
            }
           
        }
    }
}
