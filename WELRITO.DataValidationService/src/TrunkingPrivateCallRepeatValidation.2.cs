/*
 * Flags a table with this validator's BlockId when two of its rows repeat the same combination of
 * call type, call ID and phone number parameters.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;

namespace WELRITO.DataValidationService
{
    class TrunkingPrivateCallRepeatValidation : RepeatValidationBase
    {
        public TrunkingPrivateCallRepeatValidation()
        {
            BlockId = 546;
        }

        private readonly int _callTypeParamId = 280;
        private readonly int _callIdParamId = 283;
        private readonly int _phoneNumParamId = 1644;

        public override void ValidationDataRepeat(FileBusinessData businessData, Data.BusinessData.TemplateBase template, object destData)
        {
            if (!(destData is TableInformation))
            {
                return;
            }
            var tableData = destData as TableInformation;

            // With BlockId unset, the first comparison already fails and the table is skipped.
            // Objects that are not TableInformation return silently above.
            if (tableData.BlockId != BlockId || !BlockId.HasValue)
            {
                return;
            }
            // 清除以前没有校验的信息
            tableData.ValidationItems.RemoveAll(p => p.Result == DataValidationResultType.RepeatConfigurationError);
            // Earlier repeat errors were just removed, so a rerun leaves at most one on the table.
            List<string> ditalcodeList = new List<string>();
            foreach (var param in tableData.TableData)
            {
                var callTypeParam = param.GetParamInformation(_callTypeParamId);
                if (callTypeParam == null)
                {
                    // A row missing any of the three parameters ends the scan, so later rows are
                    // left out of the comparison.
                    break;
                }
                var callIdParam = param.GetParamInformation(_callIdParamId);
                if (callIdParam == null)
                {
                    break;
                }
                var phoneNumberParam = param.GetParamInformation(_phoneNumParamId);
                if (phoneNumberParam == null)
                {
                    break;
                }

                // Values "1", "20" and "3000" give the key "1-20-3000".
                var ditalCode = callTypeParam.Value + "-" + callIdParam.Value + "-" + phoneNumberParam.Value;
                ditalcodeList.Add(ditalCode);
            }
            var count = ditalcodeList.Distinct().ToList().Count;
            // Any number of equal keys adds a single RepeatConfigurationError to the table, not to
            // the rows.
            if (count != ditalcodeList.Count)
            {
                var validItem = new ValidationItem();
                validItem.Result = DataValidationResultType.RepeatConfigurationError;
                tableData.ValidationItems.Add(validItem);
            }
        }
    }
}
