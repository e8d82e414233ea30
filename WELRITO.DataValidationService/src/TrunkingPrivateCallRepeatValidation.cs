/*
 * Flags a 1D table in which two or more rows repeat the same combination of three parameter
 * values, adding one RowDataRepeated item to the table. It only acts on a TableInformation whose
 * BlockId matches the one set in the constructor.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;

namespace WELRITO.DataValidationService
{
    internal class TrunkingPrivateCallRepeatValidation : RepeatValidationBase
    {
        private readonly int _callTypeParamId = 280;
        private readonly int _callIdParamId = 283;
        private readonly int _phoneNumParamId = 1644;

        public TrunkingPrivateCallRepeatValidation()
        {
            BlockId = 546;
        }
       
        public override void ValidationDataRepeat(FileBusinessData businessData, TemplateBase template,object destData)
        {
            if (!(destData is TableInformation)) 
            {
                return;
            }

            var dest1dTable = destData as TableInformation;
            if (dest1dTable.BlockId != BlockId) return;
            // Old RowDataRepeated items are removed first, so rerunning the check after an edit
            // clears a resolved repeat instead of stacking items.
            dest1dTable.ValidationItems.RemoveAll(p => p.Result == DataValidationResultType.RowDataRepeated);
            var idList = new List<string>();
            foreach (var paramGroup in dest1dTable.TableData)
            {
                var callTypeParam = paramGroup.GetParamInformation(_callTypeParamId);
                // A row missing any of the three parameters stops the scan, so the rows after it
                // are not compared.
                if (callTypeParam == null) break;
                var callIdParam = paramGroup.GetParamInformation(_callIdParamId);
                if (callIdParam == null) break;
                var phoneNumParam = paramGroup.GetParamInformation(_phoneNumParamId);
                if (phoneNumParam == null) break;
                idList.Add(callTypeParam.Value + "-" + callIdParam.Value + "-" + phoneNumParam.Value);
            }
            // Example: the keys 1-5-100, 1-6-100 and 1-5-100 give 2 distinct out of 3, so one item
            // is added for the table, not one per repeated row.
            var repeatItems = idList.Distinct().ToList();
            if (repeatItems.Count == idList.Count) return;
            var validationItem = new ValidationItem
            {
                Result = DataValidationResultType.RowDataRepeated
            };
            dest1dTable.ValidationItems.Add(validationItem);
        }
    }
}
