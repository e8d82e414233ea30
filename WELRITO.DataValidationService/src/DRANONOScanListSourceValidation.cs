/*
 * Applies the same alias cross-check as the block 25 validator to the two-dimensional block 584. A
 * row is marked with one NotFindSourceData item when its -16 alias equals any -14 alias from block
 * 36. Every other row has that item removed. Nothing is changed when block 584 or block 36 is
 * absent, or when block 36 holds no alias values. Earlier results survive in that case.
 */
using System;
using System.Linq;
using WELRITO.BusinessData;
namespace WELRITO.DataValidationService
{
    internal class DRANONOScanListSourceValidation : DataSourceValidationBase
    {
        readonly int _backGroundGroupAliaseParamId = -14;
        readonly int _backGroundGroupBlockId = 36;
        /// <summary>
        /// Alias parameter read from each block-584 row, matched by exact value against the
        /// block-36 aliases.
        /// </summary>
        readonly int _scanListAliaseParamId = -16;

        public DRANONOScanListSourceValidation()
        {
            BlockId = 584;
        }

        public override void ValidationDataSource(FileBusinessData businessData, object destData = null, object sourceConfig = null)
        {
            var scanListTableInformation = businessData.Table2DsData.FirstOrDefault(p => p.BlockId == BlockId);
            var backGroundGroupTableInformation = businessData.TablesData.FirstOrDefault(p => p.BlockId == _backGroundGroupBlockId);
            if (scanListTableInformation == null || backGroundGroupTableInformation == null) return;

            // Gathers every -14 value across all rows of block 36, including duplicates. The
            // sequence is evaluated again on each later use.
            var backGroundGroupAliaseValues =
                backGroundGroupTableInformation.TableData.SelectMany(
                    p => p.ParamsData.Where(q => q.Id == _backGroundGroupAliaseParamId)).Select(p => p.Value);
            if (backGroundGroupAliaseValues == null) return;
            if (!backGroundGroupAliaseValues.Any()) return;

            foreach (var tableInformation in scanListTableInformation.TablesData)
            {
                foreach (var paramGroupInformation in tableInformation.TableData)
                {
                    var scanListAliaseParamInformation =
                        paramGroupInformation.ParamsData.FirstOrDefault(p => p.Id == _scanListAliaseParamId);

                    // Rows lacking the -16 parameter count as non-matching and reach the else
                    // branch, which removes any earlier flag.
                    if (scanListAliaseParamInformation != null &&
                        backGroundGroupAliaseValues.Contains(scanListAliaseParamInformation.Value))
                    {
                        // The check keeps repeated runs from adding the flag twice to one entry.
                        if (!paramGroupInformation.ValidationItems.Exists(p => DataValidationResultType.NotFindSourceData == p.Result))
                        {
                            var validationItem = new ValidationItem();
                            validationItem.Result = DataValidationResultType.NotFindSourceData;
                            paramGroupInformation.ValidationItems.Add(validationItem);
                        }
                    }
                    else
                    {
                        paramGroupInformation.ValidationItems.RemoveAll(p => DataValidationResultType.NotFindSourceData == p.Result);
                    }
                }
            }
        }
    }
}
