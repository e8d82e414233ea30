/*
 * Flags each row of the two-dimensional block 25 whose -15 alias value also appears as a -14 alias
 * in block 36, by adding one NotFindSourceData item to that row, and clears that item from every
 * other row. If either block is missing, or block 36 has no alias values, the method returns
 * before touching any row, so flags from an earlier run stay as they were. Because one pass both
 * adds and removes, a second run after edits brings every row's flag up to date.
 */
using System;
using System.Linq;
using WELRITO.BusinessData;
namespace WELRITO.DataValidationService
{
    internal class DRANONOFolderListSourceValidation : DataSourceValidationBase
    {
        /// <summary>
        /// Id of the alias parameter read from each row of block 36; block 25 rows are compared
        /// against these values.
        /// </summary>
        readonly int _backGroundGroupAliaseParamId = -14;
        readonly int _backGroundGroupBlockId = 36;
        readonly int _folderListAliaseParamId = -15;

        public DRANONOFolderListSourceValidation()
        {
            BlockId = 25;
        }

        public override void ValidationDataSource(FileBusinessData businessData, object destData = null, object sourceConfig = null)
        {
            var folderListTableInformation = businessData.Table2DsData.FirstOrDefault(p => p.BlockId == BlockId);
            var backGroundGroupTableInformation = businessData.TablesData.FirstOrDefault(p => p.BlockId == _backGroundGroupBlockId);
            if (folderListTableInformation == null || backGroundGroupTableInformation == null) return;

            // The query is lazy, so Any and every Contains below walk the rows of block 36 again
            // instead of reading a cached list.
            var backGroundGroupAliaseValues =
                backGroundGroupTableInformation.TableData.SelectMany(
                    p => p.ParamsData.Where(q => q.Id == _backGroundGroupAliaseParamId)).Select(p => p.Value);
            if (backGroundGroupAliaseValues == null) return;
            if (!backGroundGroupAliaseValues.Any()) return;

            foreach (var tableInformation in folderListTableInformation.TablesData)
            {
                foreach (var paramGroupInformation in tableInformation.TableData)
                {
                    var folderListAliaseParamInformation =
                        paramGroupInformation.ParamsData.FirstOrDefault(p => p.Id == _folderListAliaseParamId);

                    // A row without a -15 parameter, or whose value matches no alias in block 36,
                    // goes to the else branch and loses the flag.
                    if (folderListAliaseParamInformation != null &&
                        backGroundGroupAliaseValues.Contains(folderListAliaseParamInformation.Value))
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
