/*
 * Checks a 2D table with this validator's BlockId for repeated call type, call ID and number
 * combinations, one inner table at a time, after running the inherited name check.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;

namespace WELRITO.DataValidationService
{
    class TrunkingSubgroupRepeatValidation : RepeatValidationBase
    {
        public TrunkingSubgroupRepeatValidation()
        {
            BlockId = 545;
        }

        readonly int _callTypeParamId = 278;
        readonly int _callIdParamId = 277;
        readonly int _phoneNumParamId = 2830;
        /// <summary>
        /// 中继子组拨号组，类型、ID、号码组合重复校验
        /// </summary>
        /// <param name="businessData"></param>
        /// <param name="template"></param>
        public override void ValidationDataRepeat(FileBusinessData businessData, Data.BusinessData.TemplateBase template, object destData)
        {
            if (!(destData is Table2DInformation))
            {
                return;
            }
            Table2DInformation TableData = destData as Table2DInformation;

            // An unset BlockId makes the first comparison fail, so nothing is checked. Objects
            // that are not Table2DInformation return silently above.
            if (TableData.BlockId != BlockId || !BlockId.HasValue)
            {
                return;
            }
            // 清除以前没有校验的信息
            TableData.ValidationItems.RemoveAll(p => p.Result == DataValidationResultType.RepeatConfigurationError);
            // Old repeat errors are cleared on the 2D table before this runs, and on each inner
            // table before its own scan, so every run reports fresh results.
            TableNameRepeat_Validation(TableData);
            foreach (var table in TableData.TablesData)
            {
                table.ValidationItems.RemoveAll(p => p.Result == DataValidationResultType.RepeatConfigurationError);
                // The key list is rebuilt for each inner table, so the same combination in two
                // different inner tables is not flagged.
                List<string> ditalcodeList = new List<string>();
                foreach (var param in table.TableData)
                {
                    var callTypeParam = param.GetParamInformation(_callTypeParamId);
                    if (callTypeParam == null)
                    {
                        // A row lacking any of the three parameters stops the scan of that inner
                        // table only.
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

                    // Keys join the three values with "-". Duplicates add one
                    // RepeatConfigurationError to the inner table.
                    var ditalCode = callTypeParam.Value + "-" + callIdParam.Value + "-" + phoneNumberParam.Value;
                    ditalcodeList.Add(ditalCode);
                }
                var count = ditalcodeList.Distinct().ToList().Count;
                if (count != ditalcodeList.Count)
                {
                    var validItem = new ValidationItem();
                    validItem.Result = DataValidationResultType.RepeatConfigurationError;
                    table.ValidationItems.Add(validItem);
                }
            }
        }
    }
}
