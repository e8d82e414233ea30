/*
 * Checks that the default-group parameter (id 991) holds an alias found in the folder named by the
 * selected-folder parameter (id 993). Both are looked up in AllParams. The folder list is the 2D
 * table with block id 24, and the folder is the table whose Name equals the selected folder's
 * value. Aliases are read from parameter id -15 in each row of that table. Errors are added to the
 * default-group parameter's ValidationResult after it is cleared. A group equal to the localized
 * "None" passes, while a folder equal to "None" is an error.
 */
namespace WELRITO.DataValidationService
{
    using DotNet.Language;
    using WELRITO.BusinessData;
    using System.Linq;

    internal class DRANONODefaultGroupSourceValidation : DataSourceValidationBase
    {
        /// <summary>
        /// Its Value is the Name of a table in the folder list.
        /// </summary>
        private readonly int _selectedFolderParamId = 993;
        private readonly int _folderListBlockId = 24;
        /// <summary>
        /// Alias parameter id inside each folder row.
        /// </summary>
        private readonly int _folderListAliaseParamId = -15;

        public DRANONODefaultGroupSourceValidation()
        {
            // ParamId marks the default-group parameter as the validated one.
            ParamId = 991;
        }

        /// <summary>
        /// 验证数据
        /// </summary>
        /// <param name="businessData"></param>
        /// <param name="destData"></param>
        public override void ValidationDataSource(FileBusinessData businessData, object destData = null, object sourceConfig = null)
        {
            // If the target parameter is absent, return without changing anything.
            var defaultGroupParam = businessData.AllParams.FirstOrDefault(p => p.Id == ParamId);
            if (defaultGroupParam == null)
            {
                return;
            }

            // Cleared before any other exit, so stale errors never survive a run.
            defaultGroupParam.ValidationResult.ValidationErrors.Clear();

            var selectedFolderParam = businessData.AllParams.FirstOrDefault(p => p.Id == _selectedFolderParamId);
            var folderTable2D = businessData.Table2DsData.FirstOrDefault(p => p.BlockId == this._folderListBlockId);

            if (selectedFolderParam == null || folderTable2D == null)
            {
                return;
            }

            // Compared as localized text, so it depends on the active language.
            string none = LanguagePackage.FindKey("None");

            if (none == defaultGroupParam.Value)
            {
                return;
            }

            if (none == selectedFolderParam.Value)
            {
                // 关联了为无的文件夹
                defaultGroupParam.ValidationResult.ValidationErrors.Add(DataValidationResultType.Error);
                return;
            }

            // Requires an exact Name match, or one Error is added.
            if (!folderTable2D.TablesData.Exists(p => p.Name == selectedFolderParam.Value))
            {
                // 关联了缺失数据的文件夹
                defaultGroupParam.ValidationResult.ValidationErrors.Add(DataValidationResultType.Error);
                return;
            }

            // Non-null because Exists above matched the same predicate.
            var targetFolder = folderTable2D.TablesData.FirstOrDefault(p => p.Name == selectedFolderParam.Value);
            // Rows without parameter id -15 contribute nothing; an empty folder gives an empty
            // list and fails below.
            var targetFolderAliases = targetFolder.TableData.SelectMany(p => p.ParamsData.Where(q => q.Id == this._folderListAliaseParamId)).ToList();

            // Example: aliases "P","Q" with group "Q" pass; group "R" gets one Error.
            if (!targetFolderAliases.Exists(p => p.Value == defaultGroupParam.Value))
            {
                // 缺失关联的文件夹中的预置设置
                defaultGroupParam.ValidationResult.ValidationErrors.Add(DataValidationResultType.Error);
            }
        }
    }
}
