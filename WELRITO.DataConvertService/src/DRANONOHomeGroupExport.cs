/*
 * Before export, ensures the home folder parameter (3798) names an existing page of the folder
 * list block (25), and otherwise resets it and the home group parameter (3797) to the localized
 * "None" string. If the folder is already missing or "None", only the home group is cleared. The
 * home group is never compared against the folder's contents; it is cleared only together with an
 * invalid folder.
 */
using System;
using System.Linq;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using DotNet.Language;

namespace WELRITO.DataConvertService
{
    // TMO机型特有的转换算法
    // TMO家群组转换
    class DRANONOHomeGroupExport : ExportConverterBase
    {
        #region Properties

        /// <summary>
        /// 家目录ParamId
        /// </summary>
        readonly int _homeFolderParamId = 3798;

        /// <summary>
        /// 家群组ParamId
        /// </summary>
        readonly int _homeGroupParamId = 3797;

        /// <summary>
        /// 目录表BlockId
        /// </summary>
        readonly int _folderListBlockId = 25;
        #endregion

        #region .ctor
        public DRANONOHomeGroupExport()
        {
            // Registers both handled parameter ids in the inherited ParamIds list.
            this.ParamIds.Add(_homeFolderParamId);
            this.ParamIds.Add(_homeGroupParamId);
        }
        #endregion

        /// <summary>
        /// 导出转换
        /// </summary>
        public override void ExportConvert(TemplateBase template, FileBusinessData businessData)
        {
            if (template == null || businessData == null)
            {
                return;
            }

            string noneStr = LanguagePackage.FindKey("None");

            var allParams = businessData.AllParams;
            var homeFolderParam = allParams.FirstOrDefault(x => x.Id == _homeFolderParamId);
            var homeGroupParam = allParams.FirstOrDefault(x => x.Id == _homeGroupParamId);

            if (homeFolderParam == null || homeFolderParam.Value.Equals(noneStr))
            {
                if (homeGroupParam != null)
                {
                    homeGroupParam.Value = noneStr;
                }
                return;
            }

            var folderListBlockData = BlockDataFactory.Instance.FindBlockData(_folderListBlockId, template);
            if (folderListBlockData == null || folderListBlockData.Table2D == null ||
                folderListBlockData.Table2D.TableParams == null || !folderListBlockData.Table2D.TableParams.Any())
            {
                if (homeFolderParam != null)
                {
                    homeFolderParam.Value = noneStr;
                }
                if (homeGroupParam != null)
                {
                    homeGroupParam.Value = noneStr;
                }
                return;
            }

            // Folder names are the page names of the folder list table, so the check is an exact,
            // case-sensitive string match against the stored folder value.
            var folderNames = (from p in folderListBlockData.Table2D.TableParams select p.Name).ToList();
            if (!folderNames.Contains(homeFolderParam.Value))
            {
                homeFolderParam.Value = noneStr;
                if (homeGroupParam != null)
                {
                    homeGroupParam.Value = noneStr;
                }
            }
        }
    }
}
