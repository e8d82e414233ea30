/*
 * Checks each 1D table inside a matching 2D table for rows that repeat the same three-parameter
 * key. Each table with a repeat gets one RowDataRepeated item. Only a Table2DInformation whose
 * BlockId equals the one set in the constructor is handled, and TableNameRepeat_Validation runs on
 * it before the row checks.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;

namespace WELRITO.DataValidationService
{
    internal class TrunkingSubgroupRepeatValidation : RepeatValidationBase
    {
        private readonly int _callTypeParamId = 278;
        private readonly int _callIdParamId = 277;
        private readonly int _phoneNumParamId = 2830;

        public TrunkingSubgroupRepeatValidation()
        {
            BlockId = 545;
        }

        public override void ValidationDataRepeat(FileBusinessData businessData, TemplateBase template, object destData)
        {
            if (!(destData is Table2DInformation))
            {
                return;
            }
            var dest2DData = destData as Table2DInformation;
            if (dest2DData.BlockId != BlockId) return;
            // Stale RowDataRepeated items are cleared on the 2D table and, in the loop, on each
            // inner table, so the marks reflect only the current run.
            dest2DData.ValidationItems.RemoveAll(p => p.Result == DataValidationResultType.RowDataRepeated);
            TableNameRepeat_Validation(dest2DData);

            foreach (var tableData in dest2DData.TablesData)
            {
                tableData.ValidationItems.RemoveAll(p => p.Result == DataValidationResultType.RowDataRepeated);
                var idList = new List<string>();
                foreach (var paramGroup in tableData.TableData)
                {
                    var callTypeParam = paramGroup.GetParamInformation(_callTypeParamId);
                    // As in the private call check, a row lacking any of the three parameters ends
                    // the scan of that table.
                    if (callTypeParam == null) break;
                    var callIdParam = paramGroup.GetParamInformation(_callIdParamId);
                    if (callIdParam == null) break;
                    var phoneNumParam = paramGroup.GetParamInformation(_phoneNumParamId);
                    if (phoneNumParam == null) break;
                    idList.Add(callTypeParam.Value + "-" + callIdParam.Value + "-" + phoneNumParam.Value);
                }
                var repeatItems = idList.Distinct().ToList();
                // Each inner table is judged on its own; the same key appearing in two different
                // tables is not a repeat.
                if (repeatItems.Count == idList.Count) continue;
                var validationItem = new ValidationItem
                {
                    Result = DataValidationResultType.RowDataRepeated
                };
                tableData.ValidationItems.Add(validationItem);
            }
        }


    }
}
