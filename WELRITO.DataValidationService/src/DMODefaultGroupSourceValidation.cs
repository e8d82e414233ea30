/*
 * Checks that parameter 528 names an alias in the folder chosen by parameter 527. Folders are the
 * tables of block 24, and aliases are parameter -13 in their rows. When the check fails, a
 * NotFindSourceData error is recorded on parameter 528.
 */
using System.Linq;
using DotNet.Language;
using WELRITO.BusinessData;

namespace WELRITO.DataValidationService
{
    internal class DMODefaultGroupSourceValidation : DataSourceValidationBase
    {
        private readonly int _selectedFolderParamId = 527;
        private readonly int _folderListBlockId = 24;
        private readonly int _folderListAliaseParamId = -13;

        public DMODefaultGroupSourceValidation()
        {
            ParamId = 528;
        }

        public override void ValidationDataSource(FileBusinessData businessData, object destData = null, object sourceConfig = null)
        {
            var defaultGroupParam = businessData.AllParams.FirstOrDefault(p => p.Id == ParamId);
            if (defaultGroupParam == null)
                return;

            // Errors are cleared before the early returns, so a missing folder parameter or folder
            // block leaves parameter 528 with no error rather than a stale one.
            defaultGroupParam.ValidationResult.ValidationErrors.Clear();

            var selectedFolderParam = businessData.AllParams.FirstOrDefault(p => p.Id == _selectedFolderParamId);

            var folderListInfo = businessData.Table2DsData.FirstOrDefault(p => p.BlockId == _folderListBlockId);

            if (selectedFolderParam == null || folderListInfo == null)
                return;

            // The localized "None" text marks an unset choice, so both comparisons below follow
            // the current language.
            var noneValue = LanguagePackage.FindKey("None");
            //为'无'不做处理
            if (noneValue == defaultGroupParam.Value)
                return;
            //当Selected FolderList存放的值为"无". 检验不通过
            if (noneValue == selectedFolderParam.Value)
            {
                // A default group is set but no folder is chosen, so the group has nothing it
                // could belong to.
                defaultGroupParam.ValidationResult.ValidationErrors.Add(DataValidationResultType.NotFindSourceData);
                return;
            }

            //当Selected FolderList存放的值不存在FolderList.  检验不通过
            if (!folderListInfo.TablesData.Exists(p => p.Name == selectedFolderParam.Value))
            {
                defaultGroupParam.ValidationResult.ValidationErrors.Add(DataValidationResultType.NotFindSourceData);
                return;
            }

            //检查由Selected中所选Folder 存放的MS Home Call 选项是否存在
            var codeCallChannels =
                folderListInfo.TablesData.FirstOrDefault(p => p.Name == selectedFolderParam.Value).TableData.SelectMany(
                    p =>
                        from x in p.ParamsData
                        where x.Id == _folderListAliaseParamId
                        select x).ToList();

            // Values must match exactly. For example, if folder "A" has rows whose -13 values are
            // "G1" and "G2", then "G2" passes and "G3" gets the error.
            if (!codeCallChannels.Exists(p => p.Value == defaultGroupParam.Value))
                defaultGroupParam.ValidationResult.ValidationErrors.Add(DataValidationResultType.NotFindSourceData);
        }
    }
}
