/*
 * Resets an exported home-folder choice, and the home-group name paired with it, to the localized
 * "None" key whenever that choice cannot be matched to the template's folder list. The constructor
 * registers both parameter ids in the inherited ParamIds. ExportConvert reads both values from
 * businessData.AllParams, then the folder-list block from the template, and changes them only in
 * three cases. If nothing is selected, only the group name is cleared. If the folder list is
 * missing or empty, or the selected name is not one of its pages, both are cleared.
 */
using DotNet.Language;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System.Linq;

namespace WELRITO.DataConvertService
{
    /// <summary>
    /// 解决session/control/TMGRMobilityManager
    /// /TMGRRegistrationManager/GroupList&session/control/TMGRMobilityManager/TMHomeGroup转换错误问
    /// </summary>
    class DRANONOHomeGroupExport : ExportConverterBase
    {
        /// <summary>
        /// session/control/TMGRMobilityManager/TMHomeGroup
        /// </summary>
        private readonly int _homeFolderParamId = 3798;
        /// <summary>
        /// session/control/TMGRMobilityManager/HomeGroupName
        /// </summary>
        private readonly int _homeGroupParamId = 3797;
        /// <summary>
        /// group/FolderList
        /// </summary>
        private readonly int _folderListBlockId = 25;

        public DRANONOHomeGroupExport()
        {
            this.ParamIds.Add(_homeFolderParamId);
            this.ParamIds.Add(_homeGroupParamId);
        }

        public override void ExportConvert(TemplateBase template, FileBusinessData businessData)
        {
            if (template == null || businessData == null)
            {
                return;
            }

            var noneKey = LanguagePackage.FindKey("None");
            var allParams = businessData.AllParams;
            var selectHomeFolderParam = allParams.FirstOrDefault(x => x.Id == _homeFolderParamId);
            var homeGroupParam = allParams.FirstOrDefault(x => x.Id == _homeGroupParamId);
            // With no selection, or a selection already set to "None", the group name is forced to
            // "None" as well so the two never disagree; the folder parameter itself is left as it
            // is.
            if (selectHomeFolderParam == null || selectHomeFolderParam.Value.Equals(noneKey))
            {
                if (homeGroupParam != null)
                {
                    homeGroupParam.Value = noneKey;
                }
                return;
            }

            var folderListBlockData = BlockDataFactory.Instance.FindBlockData(_folderListBlockId, template, false);
            // A missing or empty folder table means no selection can be valid, so both values are
            // reset before the name check is reached.
            if (folderListBlockData == null || folderListBlockData.Table2D == null
                || folderListBlockData.Table2D.TableParams == null
                || !folderListBlockData.Table2D.TableParams.Any())
            {
                if (selectHomeFolderParam != null)
                {
                    selectHomeFolderParam.Value = noneKey;
                }
                if (homeGroupParam != null)
                {
                    homeGroupParam.Value = noneKey;
                }
                return;
            }
            // Page names of the folder table are the valid choices. For example, with pages "A"
            // and "B" and a selection of "C", both parameters become "None"; a selection of "B"
            // leaves both untouched.
            var files = folderListBlockData.Table2D.TableParams.Select(p => p.Name).ToList();
            if (!files.Contains(selectHomeFolderParam.Value))
            {
                selectHomeFolderParam.Value = noneKey;
                if (homeGroupParam != null)
                {
                    homeGroupParam.Value = noneKey;
                }
            }
        }
    }
}
