/*
 * Checks that the home-group parameter (id 3797) holds an alias found in the folder named by the
 * home-folder parameter (id 3798). Both are read from AllParams. The folder list is the 2D table
 * with block id 25, and the folder is the table whose Name equals the home folder's value. Aliases
 * are read from parameter id -15 in each folder row. Errors are added to the home-group
 * parameter's ValidationResult after it is cleared. A group equal to the localized "None" passes,
 * and a folder equal to "None" is an error.
 */
namespace WELRITO.DataValidationService
{
    using DotNet.Language;
    using WELRITO.BusinessData;
    using System.Linq;

    internal class DRANONOHomeGroupSourceValidation : DataSourceValidationBase
    {
        /// <summary>
        /// Its Value names the folder table to search.
        /// </summary>
        private readonly int _homeFolderParamId = 3798;
        /// <summary>
        /// The folder list is looked up by this block id among the 2D tables.
        /// </summary>
        private readonly int _folderListBlockId = 25;
        /// <summary>
        /// Alias parameter id inside each folder row.
        /// </summary>
        private readonly int _folderListAliaseParamId = -15;

        public DRANONOHomeGroupSourceValidation()
        {
            // ParamId marks the home-group parameter for validation.
            ParamId = 3797;
        }

        /// <summary>
        /// 验证数据
        /// </summary>
        /// <param name="businessData"></param>
        /// <param name="destData"></param>
        public override void ValidationDataSource(FileBusinessData businessData, object destData = null, object sourceConfig = null)
        {
            // A missing home-group parameter ends validation with nothing changed.
            var homeGroupParam = businessData.AllParams.FirstOrDefault(p => p.Id == ParamId);
            if (homeGroupParam == null)
            {
                return;
            }

            // Cleared before any later exit, so each run reports only its own findings.
            homeGroupParam.ValidationResult.ValidationErrors.Clear();

            var homeFolderParam = businessData.AllParams.FirstOrDefault(p => p.Id == this._homeFolderParamId);
            var folderTable2D = businessData.Table2DsData.FirstOrDefault(p => p.BlockId == this._folderListBlockId);

            if (homeFolderParam == null || folderTable2D == null)
            {
                return;
            }

            // Localized "None"; comparisons depend on the current language.
            string none = LanguagePackage.FindKey("None");

            if (none == homeGroupParam.Value)
            {
                return;
            }

            if (none == homeFolderParam.Value)
            {
                // 关联了为无的文件夹
                homeGroupParam.ValidationResult.ValidationErrors.Add(DataValidationResultType.Error);
                return;
            }

            // Needs an exact Name match, otherwise one Error is added.
            if (!folderTable2D.TablesData.Exists(p => p.Name == homeFolderParam.Value))
            {
                // 关联了缺失数据的文件夹
                homeGroupParam.ValidationResult.ValidationErrors.Add(DataValidationResultType.Error);
                return;
            }

            // Found for certain, because Exists above used the same predicate.
            var targetFolder = folderTable2D.TablesData.FirstOrDefault(p => p.Name == homeFolderParam.Value);
            // Gathers aliases from all rows; an empty folder gives an empty list, so the check
            // below fails.
            var targetFolderAliases = targetFolder.TableData.SelectMany(p => p.ParamsData.Where(q => q.Id == this._folderListAliaseParamId)).ToList();

            // Example: aliases "M","N" with group "N" pass; group "O" gets an Error.
            if (!targetFolderAliases.Exists(p => p.Value == homeGroupParam.Value))
            {
                // 缺失关联的文件夹中的预置设置
                homeGroupParam.ValidationResult.ValidationErrors.Add(DataValidationResultType.Error);
            }
        }
    }
}
