/*
 * Imports the home folder and home group selections for a second device layout, then sets a type
 * on group list rows. Selections arrive as a list of parameters holding display text.
 * SetSelectFolder fills a combo of folder positions from the 2D folder block. SetDefaultGroup
 * limits group choices to the chosen folder, keyed by position in the full group list. After both,
 * each table of the linked block is walked. Its attached group id sets type "1" on the template
 * group row with that name, and each row's group id sets type "2". Missing or unmatched inputs
 * leave a parameter on the single None choice.
 */
using System.Linq;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System.Collections.Generic;
using DotNet.Language;

namespace WELRITO.DataConvertService
{
    /// <summary>
    /// 设置默认值
    /// </summary>
    internal class DRANONOHomeGroupImport : ImportConvertBase
    {
        /// <summary>
        /// The ids here differ from the other home-group importer, but the roles match: home folder
        /// and home group parameters, then the group list and folder list blocks with their name
        /// columns.
        /// </summary>
        private readonly int _homeFolderParamId = 3798;
        private readonly int _homeGroupParamId = 3797;
        private readonly int _groupListBlockId = 12;
        private readonly int _groupNameId = 893;
        private readonly int _folderListBlockId = 25;
        private readonly int _folderGroupNameId = -15;
        /// <summary>
        /// Key and stored value for no selection. Every range built in this class starts with it.
        /// </summary>
        private readonly int _noneValue = -1;
        //链接参数
        private readonly int _groupTypeParamId = 3446;
        private readonly int _atggrpIDParamId = -28;
        private readonly int _ntggrpIDParamId = 3450;
        private readonly int _atgBlockId = 763;

        public DRANONOHomeGroupImport()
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

            var sourceFolderList = businessData.Table2DsData.FirstOrDefault(p => p.BlockId == _folderListBlockId);

            SetSelectFolder(businessData, template, sourceFolderList, sourceHomeFolderParam);
            SetDefaultGroup(businessData, template, sourceFolderList, sourceHomeFolderParam, sourceHomeGroupParam);

            // Runs after the home selections and works only on template group list rows, not on
            // the home parameters.
            var atg = businessData.Table2DsData.FirstOrDefault(p => p.BlockId == _atgBlockId);
            if (atg != null && atg.TablesData.Any())
            {
                //ntg
                foreach (var atgTable in atg.TablesData)
                {
                    // Reads the id from the first attached parameter group only. When that group
                    // lacks the parameter, ntg is null and ChangeGroupType does nothing.
                    var ntg = atgTable.AttachParams.FirstOrDefault().ParamsData.FirstOrDefault(p => p.Id == _ntggrpIDParamId);
                    ChangeGroupType(ntg, "1", template);
                    // Row ids are applied after the attached id, so within one table a name found
                    // in both ends up as type "2". A later table can overwrite it: table T1 with
                    // row G1 sets "2", then table T2 with attached G1 sets "1".
                    foreach (ParamGroupInformation pi in atgTable.TableData)
                    {
                        var atgGroupIdParam = pi.ParamsData.FirstOrDefault(p => p.Id == _atggrpIDParamId);
                        ChangeGroupType(atgGroupIdParam, "2", template);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the type on every group list row whose name equals pi's value, compared as exact
        /// strings. A null pi changes nothing. The template's group list block must not be null.
        /// </summary>
        private void ChangeGroupType(ParamInformation pi, string type, TemplateBase template)
        {
            if (pi == null)
            {
                return;
            }
            // The template's group list block is fetched again on every call, and its rows are
            // matched by the name column's Value.
            var block = BlockDataFactory.Instance.FindBlockData(_groupListBlockId, template, false);
            // ToList takes a snapshot of the rows. Every row with a matching name is updated, not
            // just the first.
            block.Table.RowParams.ToList().ForEach(
                (row) =>
                    {
                        var group = row.GetParamByParamId(_groupNameId);
                        if (group != null && group.Value == pi.Value)
                        {
                            var groupType = row.GetParamByParamId(_groupTypeParamId);
                            if (groupType != null)
                            {
                                groupType.SetRamValue(type);
                            }
                        }
                    });
        }

        private void SetSelectFolder(FileBusinessData businessData, TemplateBase template, Table2DInformation sourceFolderList, ParamInformation sourceHomeFolderParam)
        {
            var homeFolderParam = template.GetParamBase(_homeFolderParamId);
            if (homeFolderParam == null)
            {
                return;
            }

            var noneString = LanguagePackage.FindKey("None");
            // An imported value equal to the localized "None" text, a missing parameter or an
            // empty folder list all end in the single None choice.
            if (sourceFolderList == null ||  !sourceFolderList.TablesData.Any() || sourceHomeFolderParam == null || sourceHomeFolderParam.Value.Equals(noneString))
            {
                SetParamValueToNone(homeFolderParam);
                return;
            }

            // Folder names come from each table's Name and are keyed by position. For example, [A,
            // B] gives {"-1": None, "0": A, "1": B}.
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
            // Exact name match. A name that is not found stores -1 but keeps the full folder
            // range.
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
            // The home folder is found again from the imported name. A missing folder parameter
            // gives -1 and so None.
            var folderIndex = sourceHomeFolderParam == null ? -1 : folderList.IndexOf(sourceHomeFolderParam.Value);
            if (folderIndex < 0)
            {
                SetParamValueToNone(homeGroupParam);
                return;
            }

            var selectedHomeFolder = sourceFolderList.TablesData[folderIndex];
            // Group names in the chosen folder, then every group name in order, both read by
            // column position through GetAliases.
            var folderAliases = GetAliases(selectedHomeFolder, _folderGroupNameId);
            var groupAliases = GetAliases(sourceGroupTable, _groupNameId);
            if (!folderAliases.Any() || !groupAliases.Any())
            {
                SetParamValueToNone(homeGroupParam);
                return;
            }

            // Keys are positions in the whole group list, not in the folder. For example, groups
            // [G1, G2, G3] and folder [G3, G1] give {"-1": None, "2": G3, "0": G1}. A folder that
            // lists a group twice repeats a key, which keeps a single entry.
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
            // The imported group needs both a position in the full list and a key in the folder
            // range. For example, groups [G1, G2, G3], folder [G3, G1] and source G3 store "2",
            // while source G2 stores -1.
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
        /// Finds the aliasId column's position in the first row and reads that position in every
        /// row. Rows are expected to share one layout. Returns an empty list for an empty table or
        /// a first row lacking the column.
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
                firstParam = group.ParamsData[index];
                if (firstParam != null)
                {
                    // Values keep row order, so a list index matches the group's row position used
                    // as a range key.
                    aliases.Add(firstParam.Value);
                }
            }
            return aliases;
        }

        /// <summary>
        /// Replaces any earlier range with the single None choice, so the combo box cannot show
        /// choices from a previous import.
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
