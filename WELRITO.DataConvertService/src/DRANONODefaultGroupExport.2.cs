/*
 * Before export, checks the selected folder (param 993) and default group (param 991) in
 * businessData against the template's folder list block (25) and group list block (12). Any value
 * that no longer fits is set to the localized "None" text. The checks run in a fixed order, and
 * each guard may reset one or both params and return early. Along the way, entries of the stored
 * folder list table (businessData.Table2DsData) whose group alias is absent from the group list
 * are deleted in place. The later checks rely on the groupAliases list built midway, and the index
 * variable is reused for both tables.
 */
using DotNet.Language;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System.Linq;

namespace WELRITO.DataConvertService
{
    /// <summary>
    /// 解决group/FolderList/＊/FolderGroup&group/FolderList/＊/FolderGroup/DefaultGroup
    /// group/GroupList/＊/bGroupAlias/
    /// 转换错误问
    /// </summary>
    class DRANONODefaultGroupExport : ExportConverterBase
    {
        /// <summary>
        /// session/control/TMGRMobilityManager/TMHomeFolder
        /// </summary>
        private readonly int _selectedFolderParamId = 993;
        /// <summary>
        /// session/control/TMGRMobilityManager/TMHomeGroup
        /// </summary>
        private readonly int _defaultGroupParamId = 991;
        /// <summary>
        /// group/GroupList
        /// </summary>
        private readonly int _groupListBlockId = 12;
        /// <summary>
        /// bGroupAlias
        /// </summary>
        private readonly int _groupAliasParamId = 893;
        /// <summary>
        /// group/FolderList
        /// </summary>
        private readonly int _folderListBlockId = 25;

        /// <summary>
        ///group/FolderList
        /// </summary>
        private readonly int _folderGroupAliasParamId = -15;

        public DRANONODefaultGroupExport()
        {
            // Registers the two params this converter rewrites. No block dependencies are added
            // here.
            this.ParamIds.Add(_selectedFolderParamId);
            this.ParamIds.Add(_defaultGroupParamId);
        }

        public override void ExportConvert(TemplateBase template, FileBusinessData businessData)
        {
            if (template == null || businessData == null)
            {
                return;
            }

            // None is detected by exact string equality with the current language's text, so a
            // stored value counts as None only if it matches that text.
            var noneKey = LanguagePackage.FindKey("None");
            var allParams = businessData.AllParams;
            var selectFolderParam = allParams.FirstOrDefault(x => x.Id == _selectedFolderParamId);
            var defaultGroupParam = allParams.FirstOrDefault(x => x.Id == _defaultGroupParamId);
            // No selected folder means no default group can be valid.
            if (selectFolderParam == null ||  selectFolderParam.Value.Equals(noneKey))
            {
                if (defaultGroupParam != null)
                {
                    defaultGroupParam.Value = noneKey;
                }
                return;
            }

            var folderListBlockData = BlockDataFactory.Instance.FindBlockData(_folderListBlockId, template,false);
            // A template folder list that is missing or has no pages leaves nothing to select, so
            // both params are reset rather than only the default group.
            if (folderListBlockData == null || folderListBlockData.Table2D == null
                || folderListBlockData.Table2D.TableParams == null
                || !folderListBlockData.Table2D.TableParams.Any())
            {
                if (selectFolderParam != null)
                {
                    selectFolderParam.Value = noneKey;
                }
                if (defaultGroupParam != null)
                {
                    defaultGroupParam.Value = noneKey;
                }
                return;
            }

            //group/GroupList/＊/bGroupAlias
            var groupListBlockData = BlockDataFactory.Instance.FindBlockData(_groupListBlockId, template, false);
            if (groupListBlockData == null || groupListBlockData.Table == null
                || groupListBlockData.Table.RowParams == null
                || !groupListBlockData.Table.RowParams.Any())
            {
                // With an empty GroupList no default group can match, but the selected folder is
                // kept.
                if (defaultGroupParam != null)
                {
                    defaultGroupParam.Value = noneKey;
                }
                return;
            }

            // The alias column position is taken from the first row and reused for every row,
            // which assumes all rows share the same parameter layout.
            var groupAliasParam = groupListBlockData.Table.RowParams.FirstOrDefault().GetParamByParamId(_groupAliasParamId);
            var index = groupListBlockData.Table.RowParams.FirstOrDefault().GetParamList().IndexOf(groupAliasParam);
            // The result keeps row order, for example rows holding G1 then G2 give ["G1", "G2"].
            // This list drives both the cleanup and the final check.
            var groupAliases = groupListBlockData.Table.RowParams.Select(p => p.GetParamList()[index].Value).ToList();

            // This edits the stored table data, while the alias lookup below reads the template
            // block, so the two sources are cleaned separately.
            var addtionAliasLayout = businessData.Table2DsData.FirstOrDefault(p => p.BlockId == _folderListBlockId);
            // Returning here also skips the folder-name and default-group checks below, so both
            // params keep whatever values survived the earlier guards.
            if (addtionAliasLayout == null || addtionAliasLayout.TablesData == null)
            {
                return;
            }

            //剔除FolderGroup中不在GroupList里的alias选项
            for (int i = 0; i < addtionAliasLayout.TablesData.Count; i++)
            {
                var tableData = addtionAliasLayout.TablesData[i];
                // j advances only when nothing is removed, because RemoveAt shifts the next entry
                // into slot j. For example, with [A, X, B] and X unknown, A is kept, X is removed,
                // and B then sits at slot 1 and is checked next.
                for (int j = 0; j < tableData.TableData.Count;)
                {
                    var groupData = tableData.TableData[j];
                    var folderGroupAliasParam = groupData.GetParamInformation(_folderGroupAliasParamId);
                    // An entry with no parameter -15 is removed as well, since it names no group.
                    if (folderGroupAliasParam == null || !groupAliases.Contains(folderGroupAliasParam.Value))
                    {
                        tableData.TableData.RemoveAt(j);
                        continue;
                    }
                    else
                    {
                        j++;
                    }
                }
            }

            // The selected folder must still be a page of group/FolderList; otherwise both choices
            // fall back to "None".
            var folderGroupParam = folderListBlockData.Table2D.TableParams.FirstOrDefault(p => p.Name == selectFolderParam.Value);
            // Pages are matched by exact name, and the first page with that name wins.
            if (folderGroupParam == null)
            {
                if (selectFolderParam != null)
                {
                    selectFolderParam.Value = noneKey;
                }
                if (defaultGroupParam != null)
                {
                    defaultGroupParam.Value = noneKey;
                }
                return;
            }
 
            // A folder with no groups leaves nothing to default to.
            if (!folderGroupParam.RowParams.Any())
            {
                if (defaultGroupParam != null)
                {
                    defaultGroupParam.Value = noneKey;
                }
                return;
            }

            var aliasParam = folderGroupParam.RowParams.FirstOrDefault().VirtualParams.FirstOrDefault(p => p.Id == _folderGroupAliasParamId);
            
            // index is reused here and now holds the position of virtual parameter -15 in the
            // first folder row, not the group alias column from earlier.
            index = folderGroupParam.RowParams.FirstOrDefault().VirtualParams.IndexOf(aliasParam);
            var folderGroupAliases = folderGroupParam.RowParams.Select(p => p.VirtualParams[index].Value).ToList();

            //判断可选默认组是否在当前选中folder下
            if (defaultGroupParam != null && (!folderGroupAliases.Contains(defaultGroupParam.Value) || !groupAliases.Contains(defaultGroupParam.Value)))
            {
                // For example, with folder aliases [G1, G3] and group aliases [G1, G2], a default
                // of G3 fails the group list test and becomes None, while G1 is kept.
                defaultGroupParam.Value = noneKey;
            }
        }
    }
}
