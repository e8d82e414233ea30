/*
 * Imports the home folder and home group selections into two template parameters, each shown as an
 * integer-range combo box. The imported parameter list supplies each selection as display text.
 * The folder list comes from a 2D table block and the group list from a table block in
 * businessData. SetSelectFolder offers every folder by its position and selects the imported
 * folder name. SetDefaultGroup works out the home folder again on its own and offers only that
 * folder's groups, keyed by their position in the whole group list. Whenever an input is missing
 * or unmatched, a parameter is reduced to a single None entry holding -1.
 */
using System.Linq;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using DotNet.Language;
using System.Collections.Generic;

namespace WELRITO.DataConvertService
{
    internal class DMOHomeGroupImport : ImportConvertBase
    {
        /// <summary>
        /// The two parameter ids this class writes, followed by the blocks and name columns it
        /// reads. _noneValue is the key and value for no selection.
        /// </summary>
        private readonly int _homeFolderParamId = 3796;
        private readonly int _homeGroupParamId = 3795;
        private readonly int _groupListBlockId = 561;
        private readonly int _groupNameId = 173;
        private readonly int _folderListBlockId = 24;
        private readonly int _folderGroupNameId = -13;
        private readonly int _noneValue = -1;

        public DMOHomeGroupImport()
        {
            ParamIds.Add(_homeFolderParamId);
            ParamIds.Add(_homeGroupParamId);
            DependencyItems.Add(new DependencyItem(_groupListBlockId));
            DependencyItems.Add(new DependencyItem(_folderListBlockId));
        }

        public override void ImportConvert(object sourceData, FileBusinessData businessData, TemplateBase template)
        {
            if (sourceData == null || businessData == null || template == null)
            {
                return;
            }

            if (!(sourceData is IEnumerable<ParamInformation>))
            {
                return;
            }

            var groupListParams = sourceData as IEnumerable<ParamInformation>;
            if (!groupListParams.Any())
            {
                return;
            }

            var sourceHomeFolderParam = groupListParams.FirstOrDefault(p => p.Id == _homeFolderParamId);
            var sourceHomeGroupParam = groupListParams.FirstOrDefault(p => p.Id == _homeGroupParamId);

            // The folder list is looked up once and passed to both setters. Neither setter depends
            // on the other's result, so their order does not matter.
            var sourceFolderList = businessData.Table2DsData.FirstOrDefault(p => p.BlockId == _folderListBlockId);

            SetSelectFolder(businessData, template, sourceFolderList, sourceHomeFolderParam);
            SetDefaultGroup(businessData, template, sourceFolderList, sourceHomeFolderParam, sourceHomeGroupParam);
        }

        private void SetSelectFolder(FileBusinessData businessData, TemplateBase template, Table2DInformation sourceFolderList, ParamInformation sourceHomeFolderParam)
        {
            var homeFolderParam = template.GetParamBase(_homeFolderParamId);
            if (homeFolderParam == null)
            {
                return;
            }

            var noneString = LanguagePackage.FindKey("None");
            // Imported values are display text. A value equal to the current language's "None"
            // text means no folder was chosen.
            if (sourceFolderList == null ||  !sourceFolderList.TablesData.Any() || sourceHomeFolderParam == null || sourceHomeFolderParam.Value.Equals(noneString))
            {
                SetParamValueToNone(homeFolderParam);
                return;
            }

            // Range keys are folder positions. For example, folders [A, B, C] give {"-1": None,
            // "0": A, "1": B, "2": C}.
            var folderList = sourceFolderList.TablesData.Select(p => p.Name).ToList();
            var range = new Dictionary<string, string>
            {
                { _noneValue.ToString(), noneString }
            };
            for (int i = 0; i < folderList.Count; i++)
            {
                range.Add(i.ToString(), folderList[i]);
            }

            homeFolderParam.SetUiType(ParamUiType.UiIntRangesComboxType);
            homeFolderParam.SetRange(range);
            // Selection is by exact name, so source "B" stores "1". If folders share a name,
            // IndexOf picks the first. An unknown name stores -1 while the full range stays in
            // place.
            var index = folderList.IndexOf(sourceHomeFolderParam.Value);
            if (index < 0)
            {
                homeFolderParam.SetRamValue(_noneValue.ToString());
            }
            else
            {
                homeFolderParam.SetRamValue(index.ToString());
            }
        }

        private void SetDefaultGroup(FileBusinessData businessData, TemplateBase template, Table2DInformation sourceFolderList, ParamInformation sourceHomeFolderParam, ParamInformation sourceHomeGroupParam)
        {
            var homeGroupParam = template.GetParamBase(_homeGroupParamId);
            if (homeGroupParam == null)
            {
                return;
            }

            var noneString = LanguagePackage.FindKey("None");
            if (sourceHomeGroupParam == null || sourceHomeGroupParam.Value.Equals(noneString))
            {
                SetParamValueToNone(homeGroupParam);
                return;
            }

            var sourceGroupTable = businessData.TablesData.FirstOrDefault(p => p.BlockId == _groupListBlockId);
            if (sourceGroupTable == null || !sourceGroupTable.TableData.Any()
                || sourceFolderList == null || !sourceFolderList.TablesData.Any()
                || sourceHomeGroupParam == null || sourceHomeGroupParam.Value.Equals(noneString))
            {
                SetParamValueToNone(homeGroupParam);
                return;
            }

            var folderList = sourceFolderList.TablesData.Select(p => p.Name).ToList();
            // The folder is resolved from the imported folder name, not from the value
            // SetSelectFolder stored. A missing folder parameter ends in None.
            var folderIndex = sourceHomeFolderParam == null ? -1 : folderList.IndexOf(sourceHomeFolderParam.Value);
            if (folderIndex < 0)
            {
                SetParamValueToNone(homeGroupParam);
                return;
            }

            var selectedHomeFolder = sourceFolderList.TablesData[folderIndex];
            // Folder rows give the names of the groups in the folder, and the group list gives
            // every group name in order. Both lists are compared by exact string.
            var folderAliases = GetAliases(selectedHomeFolder, _folderGroupNameId);
            var groupAliases = GetAliases(sourceGroupTable, _groupNameId);
            if (!folderAliases.Any() || !groupAliases.Any())
            {
                SetParamValueToNone(homeGroupParam);
                return;
            }

            // Keys are positions in the whole group list, not in the folder. For example, groups
            // [G1, G2, G3] and folder [G3, G1] give {"-1": None, "2": G3, "0": G1}. A folder that
            // lists the same group twice repeats a key, which keeps a single entry.
            var range = new Dictionary<string, string>
            {
                { _noneValue.ToString(), noneString }
            };
            foreach (var folderAlias in folderAliases)
            {
                var groupIndex = groupAliases.IndexOf(folderAlias);
                if (groupIndex >= 0)
                {
                    range[groupIndex.ToString()] = folderAlias;
                }
            }

            homeGroupParam.SetUiType(ParamUiType.UiIntRangesComboxType);
            homeGroupParam.SetRange(range);
            // The imported group must be both in the group list and inside the chosen folder. For
            // example, groups [G1, G2, G3], folder [G3, G1] and source G2 give index 1, which is
            // not a key, so -1 is stored.
            var index = groupAliases.IndexOf(sourceHomeGroupParam.Value);
            if (index < 0 || !range.ContainsKey(index.ToString()))
            {
                homeGroupParam.SetRamValue(_noneValue.ToString());
            }
            else
            {
                homeGroupParam.SetRamValue(index.ToString());
            }
        }

        /// <summary>
        /// Returns one column of a table as strings. The column's position is taken from the first
        /// row that holds the aliasId parameter, and that same position is then read in every row.
        /// An empty table, or a first row without the parameter, yields an empty list.
        /// </summary>
        private List<string> GetAliases(TableInformation table, int aliasId)
        {
            var aliases = new List<string>();
            if (table == null || !table.TableData.Any())
            {
                return aliases;
            }

            var firstGroup = table.TableData.FirstOrDefault();
            var firstParam = firstGroup.GetParamInformation(aliasId);
            if (firstParam == null)
            {
                return aliases;
            }

            var index = firstGroup.ParamsData.IndexOf(firstParam);
            foreach (var group in table.TableData)
            {
                // Rows are read by position, not by id, so every row is expected to share the
                // first row's parameter order. Null entries are skipped.
                firstParam = group.ParamsData[index];
                if (firstParam != null)
                {
                    aliases.Add(firstParam.Value);
                }
            }
            return aliases;
        }

        /// <summary>
        /// Leaves the parameter with a single None choice and the value -1, so a later read never
        /// finds a stale range.
        /// </summary>
        private void SetParamValueToNone(ParamBase param)
        {
            var range = new Dictionary<string, string>();
            range.Add(_noneValue.ToString(), LanguagePackage.FindKey("None"));
            param.SetUiType(ParamUiType.UiIntRangesComboxType);
            param.SetRange(range);
            param.SetRamValue(_noneValue.ToString());
        }
    }
}
