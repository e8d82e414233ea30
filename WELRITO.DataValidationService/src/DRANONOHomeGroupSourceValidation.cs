/*
 * Checks that the value of parameter 3797 names an alias inside the family that parameter 3798
 * selects in the family list, block 25, and adds a not-found-source error to 3797 otherwise.
 * Earlier errors on 3797 are cleared on every run. A 3797 value equal to the localized "None" text
 * is accepted at once. A 3798 value of "None", or one that names no table in the family list, is
 * an error.
 */
using System.Linq;
using WELRITO.BusinessData;
using DotNet.Language;

namespace WELRITO.DataValidationService
{
    /// <summary>
    /// tmo国内，叶的数据源校验：叶管理-所属家族：当值配置为“无”时，检查“家族”列表中去掉所属家族的叶名称是否有重复
    /// </summary>
    internal class DRANONOHomeGroupSourceValidation : DataSourceValidationBase
    {
        /// <summary>
        /// 叶管理-文件夹ID
        /// </summary>
        private readonly int _homeFolderParamId = 3798;
        /// <summary>
        /// 家族列表——blockId
        /// </summary>
        private readonly int _folderListBlockId = 25;
        /// <summary>
        /// 家族列表-别名id
        /// </summary>
        private readonly int _folderListAliaseParamId = -15;

        public DRANONOHomeGroupSourceValidation()
        {
            //叶属性-叶的家族列表
            ParamId = 3797;
        }

        /// <summary>
        /// 校验数据
        /// </summary>
        /// <param name="businessData">数据业务类</param>
        /// <param name="destData">目标数据</param>
        /// <param name="sourceConfig">数据源配置实体</param>
        public override void ValidationDataSource(FileBusinessData businessData, object destData = null, object sourceConfig = null)
        {
            var homeGroupParam = businessData.AllParams.FirstOrDefault(p => p.Id == ParamId);
            if (homeGroupParam == null)
            {
                return;
            }
            // Because the errors are cleared here, every return below leaves only the result of
            // this run.
            homeGroupParam.ValidationResult.ValidationErrors.Clear();

            var homeFolderParam = businessData.AllParams.FirstOrDefault(p => p.Id == _homeFolderParamId);
            var folderDataTable = businessData.Table2DsData.FirstOrDefault(p => p.BlockId == _folderListBlockId);
            if (homeFolderParam == null || folderDataTable == null)
            {
                // A missing 3798 parameter or a missing block 25 leaves 3797 without errors
                // instead of flagging it.
                return;
            }
            string noneValue = LanguagePackage.FindKey("None");
            if (noneValue == homeGroupParam.Value)
            {
                return;
            }

            if (noneValue == homeFolderParam.Value)
            {
                homeGroupParam.ValidationResult.ValidationErrors.Add(DataValidationResultType.NotFindSourceData);
                return;
            }
            // Tables of block 25 are matched by their Name against the 3798 value, and the
            // comparison is exact and case-sensitive.
            if (!folderDataTable.TablesData.Exists(p => p.Name == homeFolderParam.Value))
            {
                homeGroupParam.ValidationResult.ValidationErrors.Add(DataValidationResultType.NotFindSourceData);
                return;
            }
            // Collects alias parameter -15 from every row of the first matching table. Example:
            // with aliases X and Y, a 3797 value of Y passes and Z adds the error.
            if (!folderDataTable.TablesData.FirstOrDefault(p => p.Name == homeFolderParam.Value).TableData.SelectMany(
                    p => p.ParamsData.Where(q => q.Id == _folderListAliaseParamId)).ToList().Exists(p => p.Value == homeGroupParam.Value))
            {
                homeGroupParam.ValidationResult.ValidationErrors.Add(DataValidationResultType.NotFindSourceData);
                return;
            }
        }
    }
}
