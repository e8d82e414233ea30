/*
 * Checks that the home-group parameter (id 3795) holds an alias found in the folder named by the
 * home-folder parameter (id 3796). Both parameters come from AllParams. The folder list is the 2D
 * table with block id 24, and the folder is the table whose Name equals the home folder's value.
 * Errors are added to the home-group parameter's ValidationResult after it is cleared, so earlier
 * results never remain. A group equal to the localized "None" passes, and a folder equal to "None"
 * is an error.
 */
namespace WELRITO.DataValidationService
{
    using DotNet.Language;
    using WELRITO.BusinessData;
    using System.Linq;

    internal class DMOHomeGroupSourceValidation : DataSourceValidationBase
    {
        /// <summary>
        /// Its Value names the folder table to search.
        /// </summary>
        private readonly int _homeFolderParamId = 3796;
        private readonly int _folderListBlockId = 24;
        /// <summary>
        /// Id of the alias parameter inside each folder row.
        /// </summary>
        private readonly int _folderListAliaseParamId = -13;

        public DMOHomeGroupSourceValidation()
        {
            // ParamId selects the home-group parameter as the one being validated.
            ParamId = 3795;
        }

        /// <summary>
        /// 验证数据
        /// </summary>
        /// <param name="businessData"></param>
        /// <param name="destData"></param>
        public override void ValidationDataSource(FileBusinessData businessData, object destData = null, object sourceConfig = null)
        {
            // No home-group parameter means nothing to validate or clear.
            var homeGroupParam = businessData.AllParams.FirstOrDefault(p => p.Id == ParamId);
            if (homeGroupParam == null)
            {
                return;
            }

            // Clearing happens before every later return, so any exit leaves only this run's
            // errors.
            homeGroupParam.ValidationResult.ValidationErrors.Clear();

            var homeFolderParam = businessData.AllParams.FirstOrDefault(p => p.Id == this._homeFolderParamId);
            var folderTable2D = businessData.Table2DsData.FirstOrDefault(p => p.BlockId == this._folderListBlockId);

            if (homeFolderParam == null || folderTable2D == null)
            {
                return;
            }

            // Localized "None" text; the result depends on the current language.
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

            // An exact Name match is required; otherwise the group gets one Error.
            if (!folderTable2D.TablesData.Exists(p => p.Name == homeFolderParam.Value))
            {
                // 关联了缺失数据的文件夹
                homeGroupParam.ValidationResult.ValidationErrors.Add(DataValidationResultType.Error);
                return;
            }

            // Cannot be null here because Exists above used the same predicate.
            var targetFolder = folderTable2D.TablesData.FirstOrDefault(p => p.Name == homeFolderParam.Value);
            // Flattens alias parameters from all rows; an empty folder yields no aliases, so the
            // check below fails.
            var targetFolderAliases = targetFolder.TableData.SelectMany(p => p.ParamsData.Where(q => q.Id == this._folderListAliaseParamId)).ToList();

            // Example: aliases "X","Y" and group "Y" pass, group "Z" gets an Error.
            if (!targetFolderAliases.Exists(p => p.Value == homeGroupParam.Value))
            {
                // 缺失关联的文件夹中的预置设置
                homeGroupParam.ValidationResult.ValidationErrors.Add(DataValidationResultType.Error);
            }
        }
    }
}
