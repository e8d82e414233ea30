/*
 * Checks table block 821 for two rows whose parameter 4377 holds the same value, and overrides the
 * base method so the generic repeat checks do not run for this block. Earlier TableRowRepeat items
 * are removed first, so a table whose duplicates have been resolved loses its flag. Rows lacking
 * the parameter, or holding the 'none' text for the terminal's language, are ignored. The first
 * duplicate found adds one item and stops the scan.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using DotNet.Language;

namespace WELRITO.DataValidationService
{
    class DRANONOFixedLAApplicationRepeatValidation:RepeatValidationBase
    {
        private readonly int _folderParamId = 4377;
        private readonly string _noneCn = "无";
        private readonly string _noneEn = "None";

        public DRANONOFixedLAApplicationRepeatValidation()
        {
            BlockId = 821;
        }

        public override void ValidationDataRepeat(FileBusinessData businessData, TemplateBase template, object destData)
        {
            TableInformation tableInfo = destData as TableInformation;
            if (tableInfo == null)
            {
                return;
            }

            if (tableInfo.BlockId != BlockId)
            {
                return;
            }

            tableInfo.ValidationItems.RemoveAll(p => p.Result == DataValidationResultType.TableRowRepeat);

            var noneStr = "";
            // Only an exact 'zh-CN' terminal language uses the Chinese 'none' text; any other
            // language compares with 'None', so several rows set to none are not counted as
            // duplicates.
            if ("zh-CN" == businessData.TerminalData.Language)
            {
                noneStr = _noneCn;
            }
            else
            {
                noneStr = _noneEn;
            }

            SortedSet<string> values = new SortedSet<string>();
            foreach (var tableData in tableInfo.TableData)
            {
                var folderParam = tableData.GetParamInformation(_folderParamId);
                if (folderParam == null || folderParam.Value == noneStr)
                {
                    continue;
                }
                if (values.Contains(folderParam.Value))
                {
                    var validationItem = new ValidationItem();
                    validationItem.Result = DataValidationResultType.TableRowRepeat;
                    tableInfo.ValidationItems.Add(validationItem);
                    break;
                }

                values.Add(folderParam.Value);
            }
        }
    }
}
