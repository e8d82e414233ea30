/*
 * Flags the table of block 36 when it has more rows than allowed. The limit starts at 60 and is
 * replaced by the template block's table MaxRow when that exists. It is then replaced by the
 * integer value of parameter 4419, taken from the file data if the file has that parameter,
 * otherwise from the template. A non-integer value in the file data marks that parameter with
 * ParamValueError and leaves the earlier limit in force. The over-limit item is added at most once
 * per table.
 */
using System.Linq;
using WELRITO.BusinessData;
using WELRITO.DataManager;
using WELRITO.Data.BusinessData;
using DotNet.Language;

namespace WELRITO.DataValidationService
{
    class DRANONOBackgroundGroupCountValidation:ValidationBase
    {
        private readonly int _backgroundGroupNumberParamId = 4419;
        private readonly int _backgroundGroupBlockId = 36;

        public DRANONOBackgroundGroupCountValidation()
        {
        }

        public override void ValidationData(FileBusinessData data, TemplateBase template)
        {
            var backgroundGroupTableInfo =
                data.TablesData.FirstOrDefault(p => p.BlockId == _backgroundGroupBlockId);

            if (backgroundGroupTableInfo == null)
            {
                return;
            }

            var blockData =  BlockDataFactory.Instance.FindBlockData(_backgroundGroupBlockId,template);
            int maxTableCount = 60;
            if (blockData != null && blockData.Table != null)
            {
                maxTableCount = blockData.Table.MaxRow;
            }

            var backgroundGroupNumberParam =
                data.AllParams.FirstOrDefault(p => p.Id == _backgroundGroupNumberParamId);
            if (backgroundGroupNumberParam != null)
            {
                int maxTableCountTmp = 0;
                if (!int.TryParse(
                    backgroundGroupNumberParam.Value, out maxTableCountTmp))
                {
                    // The template value is not consulted in this branch, so the limit stays at
                    // MaxRow or 60.
                    backgroundGroupNumberParam.ValidationResult.ValidationErrors.Add(
                        DataValidationResultType.ParamValueError);
                }
                else
                {
                    maxTableCount = maxTableCountTmp;
                }
            }
            else
            {
                if (template != null)
                {
                    int maxTableCountTmp = 0;


                    var param = template.GetParamBase(_backgroundGroupNumberParamId);
                    if (param != null)
                    {
                        if (int.TryParse(
                            param.Value, out maxTableCountTmp))
                        {
                            maxTableCount = maxTableCountTmp;
                        }
                    }
                }
            }

            // For example, with a limit of 60, 61 rows trigger the item and 60 rows do not.
            if (backgroundGroupTableInfo.TableData.Count > maxTableCount)
            {
                // Skipping when an item of this type is already present keeps repeated validation
                // runs from stacking duplicate items.
                if (
                    !backgroundGroupTableInfo.ValidationItems.Exists(
                        p => p.Result == DataValidationResultType.BackgroundGroupTooMulity))
                {

                    var validationItem = new ValidationItem
                    {
                        Result = DataValidationResultType.BackgroundGroupTooMulity,
                        ErrorDescription = LanguagePackage.FindKey("RowCountCannotOver") + " " + maxTableCount
                    };

                    backgroundGroupTableInfo.ValidationItems.Add(validationItem);
                }
            }
        }
    }
}
