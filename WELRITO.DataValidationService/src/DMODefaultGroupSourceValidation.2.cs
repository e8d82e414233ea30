/*
 * Checks that the default-group parameter (id 528) holds an alias found in the folder named by the
 * selected-folder parameter (id 527). Both parameters come from the flat AllParams list. The
 * folder list is the 2D table with block id 24, and the folder is the table in it whose Name
 * equals the selected folder's value. Errors go onto the default-group parameter's own
 * ValidationResult, which is cleared first so each run starts fresh. A group equal to the
 * localized "None" text passes, while a folder equal to "None" is an error.
 */
namespace WELRITO.DataValidationService
{
    using DotNet.Language;
    using WELRITO.BusinessData;
    using System.Linq;

    internal class DMODefaultGroupSourceValidation : DataSourceValidationBase
    {
        /// <summary>
        /// Its Value is the Name of one table in the folder list.
        /// </summary>
        private readonly int _selectedFolderParamId = 527;
        private readonly int _folderListBlockId = 24;
        /// <summary>
        /// Parameter id, inside each row of the chosen folder table, whose Value is one alias the
        /// group may name.
        /// </summary>
        private readonly int _folderListAliaseParamId = -13;

        public DMODefaultGroupSourceValidation()
        {
            // ParamId from the base class picks the parameter being validated, here the default
            // group.
            ParamId = 528;
        }

        /// <summary>
        /// 验证数据
        /// </summary>
        /// <param name="businessData"></param>
        /// <param name="destData"></param>
        public override void ValidationDataSource(FileBusinessData businessData, object destData = null, object sourceConfig = null)
        {
            // Without the target parameter there is nothing to mark, so return before touching any
            // result.
            var defaultGroupParam = businessData.AllParams.FirstOrDefault(p => p.Id == ParamId);
            if (defaultGroupParam == null)
            {
                return;
            }

            // Cleared before the later early returns, so a missing folder parameter or folder list
            // leaves no stale errors behind.
            defaultGroupParam.ValidationResult.ValidationErrors.Clear();

            var selectedFolderParam = businessData.AllParams.FirstOrDefault(p => p.Id == _selectedFolderParamId);
            var folderTable2D = businessData.Table2DsData.FirstOrDefault(p => p.BlockId == this._folderListBlockId);

            if (selectedFolderParam == null || folderTable2D == null)
            {
                return;
            }

            // All "None" comparisons use the localized text, so they follow the active language
            // package.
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

            // Names must match exactly; a folder value naming no table gives one Error.
            if (!folderTable2D.TablesData.Exists(p => p.Name == selectedFolderParam.Value))
            {
                // 关联了缺失数据的文件夹
                defaultGroupParam.ValidationResult.ValidationErrors.Add(DataValidationResultType.Error);
                return;
            }

            // The Exists check above means this finds a table, so targetFolder is not null.
            var targetFolder = folderTable2D.TablesData.FirstOrDefault(p => p.Name == selectedFolderParam.Value);
            // Collects aliases from every row; rows without id -13 add nothing, so an empty folder
            // gives an empty list and the check below fails.
            var targetFolderAliases = targetFolder.TableData.SelectMany(p => p.ParamsData.Where(q => q.Id == this._folderListAliaseParamId)).ToList();

            // Example: group "B" with aliases "A","B" passes; group "C" gets one Error.
            if (!targetFolderAliases.Exists(p => p.Value == defaultGroupParam.Value))
            {
                // 缺失关联的文件夹中的预置设置
                defaultGroupParam.ValidationResult.ValidationErrors.Add(DataValidationResultType.Error);
            }
        }
    }
}
