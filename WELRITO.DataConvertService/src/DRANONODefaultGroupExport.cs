/*
 * Before export, checks the default group parameter (991) against the selected folder parameter
 * (993), the group list block and the folder list block, and resets any value that no longer
 * points at existing data to the localized "None" string. The checks run in a fixed order, and
 * each failing check writes "None" and returns: selected folder missing or "None", folder list
 * empty, group list empty, folder page not found, folder page empty, and finally a default group
 * that is not present in both the folder's aliases and the group list. Between the group-list
 * check and the folder lookup, it also deletes folder rows in the business data whose group alias
 * is not in the group list.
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
    // TMO默认群组转换
    class DRANONODefaultGroupExport : ExportConverterBase
    {
        #region Properties

        /// <summary>
        /// 所选目录ParamId
        /// </summary>
        readonly int _selectedFolderParamId = 993;

        /// <summary>
        /// 默认群组ParamId
        /// </summary>
        readonly int _defaultGroupParamId = 991;

        /// <summary>
        /// 群组表BlockId
        /// </summary>
        readonly int _groupListBlockId = 12;

        /// <summary>
        /// 群组别名ParamId
        /// </summary>
        readonly int _groupAliasParamId = 893;

        /// <summary>
        /// 目录表BlockId
        /// </summary>
        readonly int _folderListBlockId = 25;

        /// <summary>
        /// 目录群组别名ParamId
        /// </summary>
        readonly int _folderGroupAliasParamId = -15;

        #endregion

        #region .ctor

        /// <summary>
        /// Registers both handled parameter ids in the inherited ParamIds list.
        /// </summary>
        public DRANONODefaultGroupExport()
        {
            this.ParamIds.Add(_selectedFolderParamId);
            this.ParamIds.Add(_defaultGroupParamId);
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

            // The localized "None" text is both compared against and written back, so a value
            // counts as unset only when it equals this exact string.
            string noneStr = LanguagePackage.FindKey("None");
            var allParams = businessData.AllParams;
            var selectFolderParam = allParams.FirstOrDefault(x => x.Id == _selectedFolderParamId);
            var defaultGroupParam = allParams.FirstOrDefault(x => x.Id == _defaultGroupParamId);

            // With no folder selected, the default group cannot belong to one, so only the group
            // is cleared and the folder value is left as it is.
            if (selectFolderParam == null || selectFolderParam.Value.Equals(noneStr))
            {
                if (defaultGroupParam != null)
                {
                    defaultGroupParam.Value = noneStr;
                }
                return;
            }

            var folderListBlockData = BlockDataFactory.Instance.FindBlockData(_folderListBlockId, template);
            if (folderListBlockData == null || folderListBlockData.Table2D == null ||
                folderListBlockData.Table2D.TableParams == null || !folderListBlockData.Table2D.TableParams.Any())
            {
                // An empty or absent folder list means the selected folder cannot exist, so both
                // values are cleared.
                if (selectFolderParam != null)
                {
                    selectFolderParam.Value = noneStr;
                }
                if (defaultGroupParam != null)
                {
                    defaultGroupParam.Value = noneStr;
                }
                return;
            }

            var groupListBlockData = BlockDataFactory.Instance.FindBlockData(_groupListBlockId, template);
            if (groupListBlockData == null || groupListBlockData.Table == null ||
                groupListBlockData.Table.RowParams == null || !groupListBlockData.Table.RowParams.Any())
            {
                if (defaultGroupParam != null)
                {
                    defaultGroupParam.Value = noneStr;
                }
                return;
            }
            // The alias column position is taken from the first group row and reused for every
            // row, which assumes all rows share the first row's parameter layout.
            var aliasParam = groupListBlockData.Table.RowParams.FirstOrDefault().GetParamByParamId(_groupAliasParamId);
            int paramIndex = groupListBlockData.Table.RowParams.FirstOrDefault().GetParamList().IndexOf(aliasParam);
            var groupAliases = (from p in groupListBlockData.Table.RowParams select p.GetParamList()[paramIndex].Value).ToList();

            //筛选不存在的群组数据
            var table2DData = businessData.Table2DsData.FirstOrDefault(p => p.BlockId == _folderListBlockId);
            // Returning here skips the default-group checks below and leaves its current value in
            // place.
            if (table2DData == null || table2DData.TablesData == null)
            {
                return;
            }
            for (int i = 0; i < table2DData.TablesData.Count; i++)
            {
                var tableData = table2DData.TablesData[i];
                // y advances only when a row is kept, because RemoveAt shifts the next row into
                // slot y. With rows A, X, B where X is unknown, A is kept (y becomes 1), X is
                // removed, and B moves to index 1, where it is checked next.
                for (int y = 0; y < tableData.TableData.Count; )
                {
                    var groupAlias = tableData.TableData[y].GetParamInformation(_folderGroupAliasParamId);
                    // A row with no alias parameter is removed in the same way as one whose alias
                    // is not a known group.
                    if (groupAlias == null || !groupAliases.Contains(groupAlias.Value))
                    {
                        tableData.TableData.RemoveAt(y);
                    }
                    else
                    {
                        ++y;
                    }
                }
            }

            // The selected folder is matched to a folder page whose page name equals its stored
            // value.
            var folderTableParam = folderListBlockData.Table2D.TableParams.FirstOrDefault(p => p.Name == selectFolderParam.Value);
            if (folderTableParam == null)
            {
                if (selectFolderParam != null)
                {
                    selectFolderParam.Value = noneStr;
                }
                if (defaultGroupParam != null)
                {
                    defaultGroupParam.Value = noneStr;
                }
                return;
            }
            if (!folderTableParam.RowParams.Any())
            {
                if (defaultGroupParam != null)
                {
                    defaultGroupParam.Value = noneStr;
                }
                return;
            }
            // As with the group list, the alias column index comes from the first row's virtual
            // parameters and is applied to every row of this page.
            var folderAliasParam = folderTableParam.RowParams.FirstOrDefault().VirtualParams.FirstOrDefault(p => p.Id == _folderGroupAliasParamId);
            paramIndex = folderTableParam.RowParams.FirstOrDefault().VirtualParams.IndexOf(folderAliasParam);
            var values = (from p in folderTableParam.RowParams
                          select p.VirtualParams[paramIndex].Value).ToList();

            // The default group is kept only if it is a member of the selected folder page and is
            // also still in the group list. For example, a group still listed in the folder page
            // but gone from the group table is reset to "None".
            if (defaultGroupParam != null && (!values.Contains(defaultGroupParam.Value) || !groupAliases.Contains(defaultGroupParam.Value)))
            {
                defaultGroupParam.Value = noneStr;
            }
        }
    }
}
