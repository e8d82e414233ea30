/*
 * Checks that parameter 3795 names an alias in the folder chosen by parameter 3796. Folders are
 * the tables of block 24, and aliases are parameter -13 in their rows. When the check fails, a
 * NotFindSourceData error is recorded on parameter 3795.
 */
using System.Linq;
using DotNet.Language;
using WELRITO.BusinessData;

namespace WELRITO.DataValidationService
{
    internal class DMOHomeGroupSourceValidation : DataSourceValidationBase
    {
        private readonly int _homeFolderParamId = 3796;
        private readonly int _folderListBlockId = 24;
        private readonly int _folderListAliaseParamId = -13;

        public DMOHomeGroupSourceValidation()
        {
            ParamId = 3795;
        }

        public override void ValidationDataSource(FileBusinessData businessData, object destData = null, object sourceConfig = null)
        {
            var homeGroupParam = businessData.AllParams.FirstOrDefault(p => p.Id == ParamId);
            if (homeGroupParam == null)
                return;

            // Errors are cleared before any early return, so each run shows only its own result,
            // even when the folder parameter or folder block is absent.
            homeGroupParam.ValidationResult.ValidationErrors.Clear();

            var homeFolderParam = businessData.AllParams.FirstOrDefault(p => p.Id == _homeFolderParamId);

            var folderListInfo = businessData.Table2DsData.FirstOrDefault(p => p.BlockId == _folderListBlockId);

            if (homeFolderParam == null || folderListInfo == null)
                return;

            // The localized "None" text is compared, so an unset home group is accepted in any
            // language.
            var noneValue = LanguagePackage.FindKey("None");
            //为'无'不做处理
            if (noneValue == homeGroupParam.Value)
                return;
            //当Selected FolderList存放的值为"无". 检验不通过
            if (noneValue == homeFolderParam.Value)
            {
                // A home group is set while no home folder is chosen.
                homeGroupParam.ValidationResult.ValidationErrors.Add(DataValidationResultType.NotFindSourceData);
                return;
            }

            //当Selected FolderList存放的值不存在FolderList.  检验不通过
            if (!folderListInfo.TablesData.Exists(p => p.Name == homeFolderParam.Value))
            {
                homeGroupParam.ValidationResult.ValidationErrors.Add(DataValidationResultType.NotFindSourceData);
                return;
            }

            //检查由Selected中所选Folder 存放的MS Home Call 选项是否存在
            var codeCallChannels =
                folderListInfo.TablesData.FirstOrDefault(p => p.Name == homeFolderParam.Value).TableData.SelectMany(
                    p =>
                        from x in p.ParamsData
                        where x.Id == _folderListAliaseParamId
                        select x).ToList();

            // Values must match exactly. For example, if the home folder "B" has rows whose -13
            // values are "H1" and "H2", then "H1" passes and "h1" gets the error.
            if (!codeCallChannels.Exists(p => p.Value == homeGroupParam.Value))
                homeGroupParam.ValidationResult.ValidationErrors.Add(DataValidationResultType.NotFindSourceData);
        }
    }
}
