/*
 * Builds the choice lists for a template's folder and group selection parameters and keeps their
 * shown values inside those lists. Folder choices merge two tables, the folder member table and
 * the DGNA folder table, into one key-to-name map that starts with a None entry. Group choices
 * come from the DGNA group table, keyed by each row's group id, and are limited to the group
 * indexes that the rows of a given DGNA folder table reference. Each Update method sets the range
 * first and then resets the UI value, falling back to None or the default when the stored value is
 * no longer a key. One shared instance is reached through Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;
using DotNet.Language;
using DBService.Common.EnumsDefine;

namespace WELRITO.ComplexRule
{
    public class DgnaFloderHelper
    {
        public static readonly int SelectedFolderIndexParamId = 993;
        public static readonly int PreDefaultGroupParamId = 3869;
        public static readonly int DgnaGroupNameParamId = 3441;
        public static readonly int DefaultGroupParamId = 991;
        public static readonly int DgnaGroupBlockId = 761;
        public static readonly int DgnaFloderBlockId = 796;
        /// <summary>
        /// Key given to every DGNA folder page that has no TMODGNAFolderID attached value, so only
        /// the first such page is listed.
        /// </summary>
        public static readonly int StartFolderIndex = 2130706432;
        public static readonly int NoneIndexValue = -1;             //值为-1表示无
        public static readonly int DgnaGroupIndexParamId = 3875;
        /// <summary>
        /// Despite its name this holds a param id; that parameter gets the same range and shown
        /// value as the selected folder parameter.
        /// </summary>
        private readonly int _preSelectedFolderParamIndex = 1119;
        private readonly int _folderMemberBlockId = 25;
        /// <summary>
        /// An attached value of "0" under this id hides a member row from the folder list.
        /// </summary>
        private readonly int FolderVisibility = 154;
        private readonly int TMODGNAFolderID = 4578;
        public static readonly int TMODGNAGroupID = 4581;
        public static readonly int StartTMODGNAGroupIDIndex = 805306368;
        /// <summary>
        /// Supplies a member row's folder key; rows without it are keyed "0".
        /// </summary>
        private readonly int DRANONOStaticFolderID = 4513;

        private static DgnaFloderHelper _instance = null;
        private static readonly object _thisLock = new object();

        /// <summary>
        /// Created lazily with double-checked locking. The second null check inside the lock stops
        /// a thread that waited on the lock from creating a second instance.
        /// </summary>
        public static DgnaFloderHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_thisLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new DgnaFloderHelper();
                        }
                    }
                }
                return _instance;
            }
        }

        private DgnaFloderHelper()
        {
        }

        /// <summary>
        /// 更新选中的文件夹的索引参数的范围
        /// </summary>
        public void UpdateSelectedFolderIndexParamRange(TemplateBase template)
        {
            // Only OMT-type templates carry these folder parameters; other templates and null ones
            // are left as they are.
            if (template == null || !template.Type.Equals(ProductType.OMT.ToString()))
            {
                return;
            }
            ParamBase selectdFolder = GetParamByParamId(template, SelectedFolderIndexParamId);
            ParamBase preSelectedFolder = GetParamByParamId(template, _preSelectedFolderParamIndex);
            // Both parameters must exist because they share one range and one shown value.
            if (selectdFolder == null || preSelectedFolder == null)
            {
                return;
            }
            Dictionary<string, string> folderIndexDictionary = new Dictionary<string, string>();
            // None is added first under "-1", so it always leads the list and is always a valid
            // fallback key.
            folderIndexDictionary.Add(NoneIndexValue.ToString(), LanguagePackage.FindKey("None"));
            var floderMemberNameDic = GetFloderMemberTableNameDic(template);
            // A key already present keeps its first name: a member folder keyed "-1" is dropped,
            // and member folders win over DGNA folders with the same key.
            foreach (var item in floderMemberNameDic)
            {
                if (!folderIndexDictionary.ContainsKey(item.Key))
                {
                    folderIndexDictionary.Add(item.Key, item.Value);
                }
            }
            var dgnaFloderTableNameDic = GetDgnaFloderTableNameDic(template);
            foreach (var item in dgnaFloderTableNameDic)
            {
                if (!folderIndexDictionary.ContainsKey(item.Key))
                {
                    folderIndexDictionary.Add(item.Key, item.Value);
                }
            }
            // Both ranges are set before any value is shown, so the lookup below runs against the
            // fresh list.
            selectdFolder.SetRange(folderIndexDictionary, true);
            preSelectedFolder.SetRange(folderIndexDictionary, true);
            // The selected folder's stored key decides what both parameters show. A null key, or
            // one no longer listed (for example a removed folder "5"), falls back to "-1" and
            // shows the None text.
            string indexValue = NoneIndexValue.ToString();
            if (selectdFolder.Value != null)
            {
                indexValue = selectdFolder.Value;
            }
            if (!folderIndexDictionary.ContainsKey(indexValue))
            {
                indexValue = NoneIndexValue.ToString();
            }
            // The preselected parameter gets the selected folder's display name, not its own
            // stored value, so the two always show the same entry.
            selectdFolder.SetUIValue(folderIndexDictionary[indexValue], false);
            preSelectedFolder.SetUIValue(folderIndexDictionary[indexValue], false);
            return;
        }

        /// <summary>
        /// 获取成员的表的名字
        /// </summary>
        public Dictionary<string, string> GetFloderMemberTableNameDic(TemplateBase template)
        {
            Dictionary<string, string> floderMemberNameDic = new Dictionary<string, string>();
            // A template without a folder member table gives an empty map.
            Table2dParam floderMemberTable = TemplateHelper.Instance.GetTable2d(template, _folderMemberBlockId);
            if (floderMemberTable == null)
            {
                return floderMemberNameDic;
            }
            for (int i = 0; i < floderMemberTable.TableParams.Count; i++)
            {
                // Rows whose visibility value is "0" are skipped; every row is expected to carry
                // that attached parameter.
                if (floderMemberTable.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == FolderVisibility).Value.Equals("0"))
                {
                    continue;
                }
                ParamBase indexParam = floderMemberTable.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == DRANONOStaticFolderID);
                // With duplicate keys only the first row's name is kept.
                string floderIndex = indexParam == null ? "0" : indexParam.Value;
                if (!floderMemberNameDic.ContainsKey(floderIndex))
                {
                    floderMemberNameDic.Add(floderIndex, floderMemberTable.TableParams[i].Name);
                }
            }
            return floderMemberNameDic;
        }

        /// <summary>
        /// 获取DGNA文件夹的表的名字
        /// </summary>
        public Dictionary<string, string> GetDgnaFloderTableNameDic(TemplateBase template)
        {
            Dictionary<string, string> dgnaFloderNameDic = new Dictionary<string, string>();
            Table2dParam dgnaFloderTable = TemplateHelper.Instance.GetTable2d(template, DgnaFloderBlockId);
            if (dgnaFloderTable == null)
            {
                return dgnaFloderNameDic;
            }
            for (int i = 0; i < dgnaFloderTable.TableParams.Count; i++)
            {
                // DGNA folder pages with no rows are left out of the list.
                if (dgnaFloderTable.TableParams[i].RowParams.Count == 0)
                {
                    continue;
                }
                ParamBase indexParam = dgnaFloderTable.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == TMODGNAFolderID);
                // A page without a TMODGNAFolderID value is keyed by StartFolderIndex.
                string floderIndex = indexParam == null ? StartFolderIndex.ToString() : indexParam.Value;
                if (!dgnaFloderNameDic.ContainsKey(floderIndex))
                {
                    dgnaFloderNameDic.Add(floderIndex, dgnaFloderTable.TableParams[i].Name);
                }
            }
            return dgnaFloderNameDic;
        }

        /// <summary>
        /// 更新前缺省组的参数的范围
        /// </summary>
        public void UpdatePreDefaultGroupParamRange(TemplateBase template, TableParam dgnaFloderTable)
        {
            // Limits the pre-default group choices to the groups that the given folder's rows
            // reference, with names taken from the DGNA group table.
            if (template == null || dgnaFloderTable == null)
            {
                return;
            }

            TableParam dgnaGroupTable = TemplateHelper.Instance.GetTable(template, DgnaGroupBlockId);
            if (dgnaGroupTable == null)
            {
                return;
            }
            var groupNames = GetDGNAGroupNames(dgnaGroupTable);
            var groupNameDictionary = new Dictionary<string, string>();
            // Unlike the default group parameter, this one is attached to the folder table itself,
            // and its own DefaultValue, not "-1", serves as the None key.
            ParamBase preDefaultGroupParam = dgnaFloderTable.AttachedData.FirstOrDefault(p => p.Id.Equals(PreDefaultGroupParamId));
            int indexValue = NoneIndexValue;

            // If this Add fails, the failure is ignored and the update goes on.
            try
            {
                groupNameDictionary.Add(preDefaultGroupParam.DefaultValue, LanguagePackage.FindKey("None"));
            }
            catch
            {

            }
            foreach (var item in dgnaFloderTable.RowParams)
            {
                var preDefaultGroupParamValue = item.GetParamByParamId(DgnaGroupIndexParamId);
                if (preDefaultGroupParamValue == null)
                {
                    continue;
                }
                // A referenced index missing from the group table, or repeated in an earlier row,
                // is skipped, so each group appears once in row order. For example, rows
                // referencing "3", "3" and "9", with no "9" in the group table, give None and "3".
                try
                {
                    groupNameDictionary.Add(preDefaultGroupParamValue.Value, groupNames[preDefaultGroupParamValue.Value]);
                }
                catch
                {

                }
            }
            preDefaultGroupParam.SetRange(groupNameDictionary, setValueWithoutCheck: true);
            // indexValue stays -1, so a null stored value starts from "-1". Any key that is not in
            // the range, including "-1" when DefaultValue differs, falls back to DefaultValue.
            var displayIndexValue = indexValue.ToString();
            if (preDefaultGroupParam.Value != null)
            {
                displayIndexValue = preDefaultGroupParam.Value;
            }
            if (!groupNameDictionary.ContainsKey(displayIndexValue))
            {
                displayIndexValue = preDefaultGroupParam.DefaultValue;
            }
            // This final lookup relies on DefaultValue having been added as a key by the first
            // Add.
            preDefaultGroupParam.SetUIValue(groupNameDictionary[displayIndexValue], setValueWithoutCheck: false);
            return;
        }

        /// <summary>
        /// 更新缺省组的参数的范围
        /// </summary>
        public void UpdateDefaultGroupParamRange(TemplateBase template, TableParam dgnaFloderTable)
        {
            // Applies the same filtering as the pre-default update to the template-level
            // DefaultGroupParamId parameter, with "-1" as both the None key and the fallback.
            if (template == null || dgnaFloderTable == null)
            {
                return;
            }

            TableParam dgnaGroupTable = TemplateHelper.Instance.GetTable(template, DgnaGroupBlockId);
            if (dgnaGroupTable == null)
            {
                return;
            }
            var groupNames = GetDGNAGroupNames(dgnaGroupTable);
            var groupNameDictionary = new Dictionary<string, string>();
            ParamBase defaultGroupParam = GetParamByParamId(template, DefaultGroupParamId);
            int indexValue = NoneIndexValue;
            // Because None is added here, a row that references group "-1" is later skipped by the
            // catch.
            groupNameDictionary.Add(NoneIndexValue.ToString(), LanguagePackage.FindKey("None"));
            foreach (var item in dgnaFloderTable.RowParams)
            {
                var defaultGroupParamValue = item.GetParamByParamId(DgnaGroupIndexParamId);
                if (defaultGroupParamValue == null)
                {
                    continue;
                }

                try
                {
                    groupNameDictionary.Add(defaultGroupParamValue.Value, groupNames[defaultGroupParamValue.Value]);
                }
                catch
                {

                }
            }
            defaultGroupParam.SetRange(groupNameDictionary, setValueWithoutCheck: true);
            var displayIndexValue = indexValue.ToString();
            if (defaultGroupParam.Value != null)
            {
                displayIndexValue = defaultGroupParam.Value;
            }
            // A stored value that is null or no longer listed falls back to "-1". For example, a
            // group removed from the folder shows None.
            if (!groupNameDictionary.ContainsKey(displayIndexValue))
            {
                displayIndexValue = indexValue.ToString();
            }
            defaultGroupParam.SetUIValue(groupNameDictionary[displayIndexValue], setValueWithoutCheck: false);
            return;
        }

        /// <summary>
        /// 获取DGNA组的名称
        /// </summary>
        public Dictionary<string, string> GetDGNAGroupNames(TableParam dgnaGroupTable)
        {
            // Maps each group row's TMODGNAGroupID value to its DgnaGroupNameParamId value. Rows
            // lacking either are skipped, and a repeated id keeps its first name. A null table
            // gives an empty map, so every folder reference then fails the lookup in the Update
            // methods.
            var groupNames = new Dictionary<string, string>();
            if (null == dgnaGroupTable)
            {
                return groupNames;
            }
            for (int i = 0; i < dgnaGroupTable.RowParams.Count; i++)
            {
                ParamBase nameParam = dgnaGroupTable.RowParams[i].GetParamByParamId(DgnaGroupNameParamId);
                ParamBase indexParam = dgnaGroupTable.RowParams[i].GetParamByParamId(TMODGNAGroupID);
                if (indexParam == null || nameParam == null) continue;
                if (!groupNames.ContainsKey(indexParam.Value))
                {
                    groupNames.Add(indexParam.Value, nameParam.Value);
                }
            }
            return groupNames;
        }

        /// <summary>
        /// Returns null for a null template or a null result list; otherwise returns the first
        /// parameter found for the id.
        /// </summary>
        public static ParamBase GetParamByParamId(TemplateBase template, int paramId)
        {
            if (template == null)
            {
                return null;
            }

            var paramIds = new List<int>() { paramId };
            var paramBases = template.GetParamBase(paramIds);
            if (paramBases == null)
            {
                return null;
            }

            return paramBases.FirstOrDefault();
        }
    }
}
