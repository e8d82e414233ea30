/*
 * Cross-checks the rows of the two-dimensional block 763 against the alias list of block 36. Each
 * row whose -28 alias equals a -14 alias there gets a single NotFindSourceData item. Every other
 * row has that item removed. If either block is absent, or block 36 has no aliases, no row is
 * modified.
 */
using System;
using System.Linq;
using WELRITO.BusinessData;
namespace WELRITO.DataValidationService
{
    internal class TMOOATGListSourceValidation : DataSourceValidationBase
    {
        readonly int _backGroundGroupAliaseParamId = -14;
        readonly int _backGroundGroupBlockId = 36;
        /// <summary>
        /// Alias parameter id looked up in each block-763 row.
        /// </summary>
        readonly int _OATGListAliaseParamId = -28;

        public TMOOATGListSourceValidation()
        {
            BlockId = 763;
        }

        public override void ValidationDataSource(FileBusinessData businessData, object destData = null, object sourceConfig = null)
        {
            var OATGListTableInformation = businessData.Table2DsData.FirstOrDefault(p => p.BlockId == BlockId);
            var backGroundGroupTableInformation = businessData.TablesData.FirstOrDefault(p => p.BlockId == _backGroundGroupBlockId);
            if (OATGListTableInformation == null || backGroundGroupTableInformation == null) return;

            // Every -14 value from all block-36 rows. The lazy query is re-run by Any and by each
            // Contains in the loop.
            var backGroundGroupAliaseValues =
                backGroundGroupTableInformation.TableData.SelectMany(
                    p => p.ParamsData.Where(q => q.Id == _backGroundGroupAliaseParamId)).Select(p => p.Value);
            if (backGroundGroupAliaseValues == null) return;
            if (!backGroundGroupAliaseValues.Any()) return;

            foreach (var tableInformation in OATGListTableInformation.TablesData)
            {
                foreach (var paramGroupInformation in tableInformation.TableData)
                {
                    var OATGListAliaseParamInformation =
                        paramGroupInformation.ParamsData.FirstOrDefault(p => p.Id == _OATGListAliaseParamId);

                    // Comparison uses the string values as stored, with no trimming or case
                    // change.
                    if (OATGListAliaseParamInformation != null &&
                        backGroundGroupAliaseValues.Contains(OATGListAliaseParamInformation.Value))
                    {
                        // Adding only when no such item exists keeps repeated runs from stacking
                        // duplicate flags on one row.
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
