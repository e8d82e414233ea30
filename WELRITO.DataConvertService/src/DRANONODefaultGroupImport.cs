/*
 * Turns the imported selected-folder and default-group parameters into integer-keyed combo box
 * parameters in the template. ImportConvert reads both source parameters from the imported
 * parameter list and takes the folder list from the imported two-dimensional block 25. It then
 * fills the folder choice with SetSelectFolder and the group choice with SetDefaultGroup. The
 * group choices are limited to names found both in the selected folder's rows and in the global
 * group list of table block 12. Each target offers key -1 for the localized "None" text and falls
 * back to a None-only range with value -1 whenever an input is missing or a name does not match.
 */
using DotNet.Language;
using WELRITO.BusinessData;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.DataConvertService
{
    /// <summary>
    /// TMOD专用非200并联回路默认组
    /// </summary>
    internal class DRANONODefaultGroupImport : ImportConvertBase
    {
        /// <summary>
        /// 选中的表格
        /// </summary>
        private readonly int _selectedFolderParamId = 993;

        /// <summary>
        /// 当前默认组
        /// </summary>
        private readonly int _defaultGroupParamId = 991;

        /// <summary>
        /// 表格列表参数块ID
        /// </summary>
        private readonly int _groupListBlockId = 12;

        /// <summary>
        /// 表格列表参数块ID
        /// </summary>
        private readonly int _groupNameId = 893;

        /// <summary>
        /// 表格列表参数块ID
        /// </summary>
        private readonly int _folderListBlockId = 25;

        /// <summary>
        /// 表格列表参数块ID
        /// </summary>
        private readonly int _folderGroupNameId = -15;

        /// <summary>
        /// 无选项值
        /// </summary>
        private readonly int _noneValue = -1;

        /// <summary>
        /// 子类实现构造函数
        /// </summary>
        public DRANONODefaultGroupImport()
        {
            // Registers the ids of the two parameters this converter sets, and dependency items
            // for the group-list and folder-list blocks it reads.
            ParamIds.Add(_selectedFolderParamId);
            ParamIds.Add(_defaultGroupParamId);

            DependencyItems.Add(new DependencyItem(_groupListBlockId, null));
            DependencyItems.Add(new DependencyItem(_folderListBlockId, null));
        }

        /// <summary>
        /// 子列实现转换
        /// </summary>
        public override void ImportConvert(Object sourceData, FileBusinessData businessData, TemplateBase template)
        {
            // If any input is null, nothing in the template is changed.
            if (sourceData == null || businessData == null || template == null)
            {
                return;
            }

            // Only a parameter list is accepted; a list of any other type, or an empty one, leaves
            // the template unchanged.
            if (!(sourceData is IEnumerable<ParamInformation>))
            {
                return;
            }

            IEnumerable<ParamInformation> paramInformations = sourceData as IEnumerable<ParamInformation>;
            if (!paramInformations.Any())
            {
                return;
            }

            // Either source parameter may be missing; both setters then write None.
            ParamInformation sourceSelectFolderParam = paramInformations.FirstOrDefault(p => p.Id == _selectedFolderParamId);
            ParamInformation sourceDefaultGroupParam = paramInformations.FirstOrDefault(p => p.Id == _defaultGroupParamId);

            // 文件夹
            Table2DInformation sourceFolderList = businessData.Table2DsData.FirstOrDefault(p => p.BlockId == _folderListBlockId);

            // Both setters get the same folder list and source selection, so the default group is
            // resolved against the folder the imported value names, not against the value
            // SetSelectFolder writes.
            SetSelectFolder(businessData, template, sourceFolderList, sourceSelectFolderParam);

            SetDefaultGroup(businessData, template, sourceFolderList, sourceSelectFolderParam, sourceDefaultGroupParam);
        }

        /// <summary>
        /// 设置选中文件夹
        /// </summary>        
        private void SetSelectFolder(FileBusinessData businessData,
            TemplateBase template,
            Table2DInformation sourceFolderList,
            ParamInformation sourceSelectFolderParam)
        {
            // If the template lacks this parameter, nothing is written for it.
            ParamBase targetSelectFolderParam = TemplateExtension.GetParamBase(template, _selectedFolderParamId);
            if (targetSelectFolderParam == null)
            {
                return;
            }

            // Source values hold display text, so a selection equal to the localized None text
            // counts as no selection.
            string noneAlias = DotNet.Language.LanguagePackage.FindKey("None");
            if (sourceFolderList == null
                || !sourceFolderList.TablesData.Any()
                || sourceSelectFolderParam == null
                || sourceSelectFolderParam.Value.Equals(noneAlias))
            {
                SetParamValueToNone(targetSelectFolderParam);
                return;
            }

            // Keys are page positions. For example, folders ["A","B"] give {-1:None, 0:A, 1:B},
            // and a source value "B" becomes "1".
            List<string> sourceFolderListAlias = sourceFolderList.TablesData.Select(p => (p as TableInformation).Name).ToList();

            Dictionary<string, string> folderListTableDictionary = new Dictionary<string, string>()
                {
                    {_noneValue.ToString(),noneAlias }
                };
            // Keys come from positions, so duplicate folder names cannot collide here; IndexOf
            // below then picks the first page with that name.
            for (int index = 0; index < sourceFolderListAlias.Count; index++)
            {
                folderListTableDictionary.Add(index.ToString(), sourceFolderListAlias[index]);
            }

            targetSelectFolderParam.SetUiType(ParamUiType.UiIntRangesComboxType);
            targetSelectFolderParam.SetRange(folderListTableDictionary);

            int folderValue = sourceFolderListAlias.IndexOf(sourceSelectFolderParam.Value);
            // An unknown folder name still keeps the full folder range but selects -1.
            if (folderValue < 0)
            {
                targetSelectFolderParam.SetRamValue(_noneValue.ToString());
                return;
            }

            targetSelectFolderParam.SetRamValue(folderValue.ToString());
        }

        /// <summary>
        /// 设置默认组
        /// </summary>        
        private void SetDefaultGroup(FileBusinessData businessData,
            TemplateBase template,
            Table2DInformation sourceFolderList,
            ParamInformation sourceSelectFolderParam,
            ParamInformation sourceDefaultGroupParam)
        {
            // If the template lacks this parameter, nothing is written for it.
            ParamBase targetDefaultGroupParam = TemplateExtension.GetParamBase(template, _defaultGroupParamId);
            if (targetDefaultGroupParam == null)
            {
                return;
            }

            string noneAlias = DotNet.Language.LanguagePackage.FindKey("None");
            // A missing source default group, or one equal to None, gives None without looking at
            // any table.
            if (sourceDefaultGroupParam == null
                || sourceDefaultGroupParam.Value.Equals(noneAlias))
            {
                SetParamValueToNone(targetDefaultGroupParam);
                return;
            }

            TableInformation groupListTable = businessData.TablesData.FirstOrDefault(p => p.BlockId == _groupListBlockId);
            // The group also falls back to None when the global group list or the folder list is
            // missing or empty, or when no folder is selected.
            if (groupListTable == null
                || !groupListTable.TableData.Any()
                || sourceFolderList == null
                || !sourceFolderList.TablesData.Any()
                || sourceSelectFolderParam == null
                || sourceSelectFolderParam.Value.Equals(noneAlias))
            {
                SetParamValueToNone(targetDefaultGroupParam);
                return;
            }

            // The folder is found by name with the same first-match lookup as SetSelectFolder, so
            // both parameters refer to the same page.
            int index = sourceFolderList.TablesData.Select(p => (p as TableInformation).Name).ToList().IndexOf(sourceSelectFolderParam.Value);
            if (index < 0)
            {
                SetParamValueToNone(targetDefaultGroupParam);
                return;
            }

            TableInformation sourceFolder = sourceFolderList.TablesData[index];

            // Group names inside a folder come from parameter -15, and the global group names come
            // from parameter 893.
            List<string> folderGroupNameAlias = GetAliases(sourceFolder, _folderGroupNameId);
            List<string> groupNameAlias = GetAliases(groupListTable, _groupNameId);

            if (!folderGroupNameAlias.Any() || !groupNameAlias.Any())
            {
                SetParamValueToNone(targetDefaultGroupParam);
                return;
            }

            Dictionary<string, string> groupListTableDictionary = new Dictionary<string, string>()
                {
                    {_noneValue.ToString(),noneAlias }
                };
            // Only groups present in both lists are offered. The key is the position in the global
            // list, so keys can be sparse. For example, global ["G1","G2","G3"] and folder
            // ["G3","G1"] give {-1:None, 2:G3, 0:G1}. A name repeated in the folder is offered once.
            foreach (string alias in folderGroupNameAlias)
            {
                int aliasIndex = groupNameAlias.IndexOf(alias);
                if (aliasIndex >= 0)
                {
                    groupListTableDictionary[aliasIndex.ToString()] = alias;
                }
            }

            targetDefaultGroupParam.SetUiType(ParamUiType.UiIntRangesComboxType);
            targetDefaultGroupParam.SetRange(groupListTableDictionary);

            // The stored value is the position in the global list. For example, global
            // ["G1","G2","G3"] and source "G2" give "1", even when G2 is missing from this folder
            // and so absent from the range.
            int groupValue = groupNameAlias.IndexOf(sourceDefaultGroupParam.Value);
            if (groupValue < 0)
            {
                targetDefaultGroupParam.SetRamValue(_noneValue.ToString());
                return;
            }

            targetDefaultGroupParam.SetRamValue(groupValue.ToString());
        }

        /// <summary>
        /// 获取此标格下Alias
        /// </summary>        
        private List<string> GetAliases(TableInformation table, int aliasId)
        {
            // An empty list is returned for a null table or a table without rows, and callers then
            // write None.
            List<string> aliasList = new List<string>();
            if (table == null
                || !table.TableData.Any())
            {
                return aliasList;
            }

            // The column is located only in the first row. For example, alias at index 2 in row 0
            // means ParamsData[2] is read from every row.
            ParamGroupInformation groupParam = table.TableData.FirstOrDefault() as ParamGroupInformation;
            ParamInformation aliasParam = groupParam.GetParamInformation(aliasId);
            if (aliasParam == null)
            {
                return aliasList;
            }

            int aliasParamIndex = groupParam.ParamsData.IndexOf(aliasParam);

            foreach (ParamGroupInformation paramGroup in table.TableData)
            {
                aliasParam = paramGroup.ParamsData[aliasParamIndex];
                // Rows whose entry at that position is null add nothing, so the list can be
                // shorter than the row count.
                if (aliasParam != null)
                {
                    aliasList.Add(aliasParam.Value);
                }
            }
            return aliasList;
        }

        /// <summary>
        /// 设置参数值为None
        /// </summary>
        private void SetParamValueToNone(ParamBase param)
        {
            // The range holds only the -1 entry, and the value is set to -1 to match it.
            Dictionary<string, string> none = new Dictionary<string, string>()
                {
                    {_noneValue.ToString(),DotNet.Language.LanguagePackage.FindKey("None") }
                };

            param.SetUiType(ParamUiType.UiIntRangesComboxType);
            param.SetRange(none);
            param.SetRamValue(_noneValue.ToString());
        }
    }
}
