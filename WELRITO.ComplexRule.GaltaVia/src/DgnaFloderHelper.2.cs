/*
 * Builds the lists of selectable values (ranges) for the folder and group selection parameters of
 * a template, then sets each parameter's displayed value to an entry that exists in its new range.
 * UpdateSelectedFolderIndexParamRange merges folder ids from two tables into one id-to-name map
 * and applies it to two parameters. The two group methods read group names through
 * GetDGNAGroupNames and keep only the groups referenced by the rows of a given folder table.
 * Parameters are found by id through GetParamByParamId, and tables through
 * TemplateHelper.Instance. The private constructor means outside code reaches the class only
 * through the lazily created Instance.
 */
using DotNet.Language;
using WELRITO.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule
{
    public class DgnaFloderHelper
    {
        /// <summary>
        /// Double-checked locking: the outer null test skips the lock once the instance exists, and
        /// the inner test stops two threads that both passed the outer test from each creating an
        /// instance.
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

        public static readonly int PreDefaultGroupParamId = 3869;
        public static readonly int DgnaGroupNameParamId = 3441;
        public static readonly int DefaultGroupParamId = 991;
        public static readonly int SelectedFolderIndexParamId = 993;
        public static readonly int DgnaGroupBlockId = 761;
        public static readonly int DgnaFloderBlockId = 796;
        /// <summary>
        /// Key given to a DGNA folder table entry that has no folder-id attached data.
        /// </summary>
        public static readonly int StartFolderIndex = 2130706432;

        /// <summary>
        /// Key of the "None" entry that heads the folder range and the default-group range.
        /// </summary>
        public static readonly int NoneIndexValue = -1;
        public static readonly int DgnaGroupIndexParamId = 3875;
        private readonly int _preSelectedFolderParamIndex = 1119;
        private readonly int _folderMemberBlockId = 25;
        private readonly int FolderVisibility = 154;
        private readonly int TMODGNAFolderID = 4578;
        private readonly int DRANONOStaticFolderID = 4513;
        public static readonly int TMODGNAGroupID = 4581;
        public static readonly int StartTMODGNAGroupIDIndex = 805306368;
        static DgnaFloderHelper _instance = null;
        static readonly object _thisLock = new object();

        private DgnaFloderHelper(){}

        /// <summary>
        /// Does nothing when the template is null, when its Type is not the name of ProductType.G2,
        /// or when either of the two folder parameters is missing.
        /// </summary>
        public void UpdateSelectedFolderIndexParamRange(TemplateBase template)
        {
            if (template == null || !template.Type.Equals(ProductType.G2.ToString()))
            {
                return;
            }
            var selectedFolderIndexParam = GetParamByParamId(template, SelectedFolderIndexParamId);
            var preSelectedFolderParam = GetParamByParamId(template, _preSelectedFolderParamIndex);
            if (selectedFolderIndexParam == null || preSelectedFolderParam == null)
            {
                return;
            }
            // Duplicate keys are skipped, so the None entry and then the member-table names take
            // precedence over DGNA folder table names that share an id.
            var dic = new Dictionary<string, string>();
            dic.Add(NoneIndexValue.ToString(), LanguagePackage.FindKey("None"));
            var floderMemberTableNameDic = GetFloderMemberTableNameDic(template);
            foreach (var pair in floderMemberTableNameDic)
            {
                if (!dic.ContainsKey(pair.Key))
                {
                    dic.Add(pair.Key, pair.Value);
                }
            }
            var dgnaFloderTablenameDic = GetDgnaFloderTableNameDic(template);
            foreach (var pair in dgnaFloderTablenameDic)
            {
                if (!dic.ContainsKey(pair.Key))
                {
                    dic.Add(pair.Key, pair.Value);
                }
            }
            selectedFolderIndexParam.SetRange(dic, true);
            preSelectedFolderParam.SetRange(dic, true);
            // Both parameters display the text for the selected parameter's value, not for their
            // own values; a value that is not a key in the new range falls back to None. Example:
            // a value of "7" with keys {-1, 3} becomes "-1", and both parameters show the None
            // text.
            string key = NoneIndexValue.ToString();
            if (selectedFolderIndexParam.Value != null)
            {
                key = selectedFolderIndexParam.Value;
            }
            if (!dic.ContainsKey(key))
            {
                key = NoneIndexValue.ToString();
            }
            selectedFolderIndexParam.SetUIValue(dic[key]);
            preSelectedFolderParam.SetUIValue(dic[key]);
        }

        /// <summary>
        /// Maps each static folder id to its row name for the rows of the folder member table;
        /// returns an empty map when the table is absent.
        /// </summary>
        public Dictionary<string, string> GetFloderMemberTableNameDic(TemplateBase template)
        {
            var resultDic = new Dictionary<string, string>();
            var parkTable = TemplateHelper.Instance.GetTable2d(template, _folderMemberBlockId);
            if (parkTable == null)
            {
                return resultDic;
            }
            for (int i = 0; i < parkTable.TableParams.Count; i++)
            {
                var attachedDattaList = parkTable.TableParams[i].AttachedData;
                var floderVisibilityParam = attachedDattaList.FirstOrDefault(x => x.Id == FolderVisibility);
                // Rows whose visibility value is "0" are left out of the range.
                if (!floderVisibilityParam.Value.Equals("0"))
                {
                    var attachedData = parkTable.TableParams[i].AttachedData;
                    var staticFolderIdParam = attachedData.FirstOrDefault(x => x.Id == DRANONOStaticFolderID);
                    // Rows with no static folder id are keyed "0", so only the first such row is
                    // kept; any later row that repeats an id is also dropped.
                    var staticFolderId = staticFolderIdParam == null ? "0" : staticFolderIdParam.Value;
                    if (!resultDic.ContainsKey(staticFolderId))
                    {
                        resultDic.Add(staticFolderId, parkTable.TableParams[i].Name);
                    }
                }
            }
            return resultDic;
        }

        /// <summary>
        /// Maps each DGNA folder id to its entry name, counting only entries with at least one row;
        /// entries without folder-id data all share the StartFolderIndex key, so only the first of
        /// them is kept.
        /// </summary>
        public Dictionary<string, string> GetDgnaFloderTableNameDic(TemplateBase template)
        {
            var resultDic = new Dictionary<string, string>();
            var parkTable = TemplateHelper.Instance.GetTable2d(template, DgnaFloderBlockId);
            if (parkTable == null)
            {
                return resultDic;
            }
            for (int i = 0; i < parkTable.TableParams.Count; i++)
            {
                if (parkTable.TableParams[i].RowParams.Count != 0)
                {
                    var attachedData = parkTable.TableParams[i].AttachedData;
                    var dgnaFolderIdParam = attachedData.FirstOrDefault(x => x.Id == TMODGNAFolderID);
                    var dgnaFolderId = dgnaFolderIdParam == null ? StartFolderIndex.ToString() : dgnaFolderIdParam.Value;
                    if (!resultDic.ContainsKey(dgnaFolderId))
                    {
                        resultDic.Add(dgnaFolderId, parkTable.TableParams[i].Name);
                    }
                }

            }
            return resultDic;
        }

        /// <summary>
        /// Builds the pre-default group range from the groups referenced by the rows of
        /// dgnaFloderTable. Unlike the default-group method, the None entry is keyed by the
        /// parameter's own DefaultValue rather than "-1", and that DefaultValue is also the
        /// fallback key.
        /// </summary>
        public void UpdatePreDefaultGroupParamRange(TemplateBase template, TableParam dgnaFloderTable)
        {
            if (template == null || dgnaFloderTable == null) { return; }
            var dgnaGroupTable = TemplateHelper.Instance.GetTable(template, DgnaGroupBlockId);
            if (dgnaGroupTable == null) { return; }
            var dgnaGroupDic = GetDGNAGroupNames(dgnaGroupTable);

            var preDefaultGroupIndexDic = new Dictionary<string, string>();
            var preDefaultGroupParam = dgnaFloderTable.AttachedData.FirstOrDefault(p => p.Id.Equals(PreDefaultGroupParamId));
            int noneIndexValue = NoneIndexValue;
            // A failed Add, such as one with a null DefaultValue as the key, is swallowed, so the
            // map has no None entry but the update goes on.
            try
            {
                preDefaultGroupIndexDic.Add(preDefaultGroupParam.DefaultValue, LanguagePackage.FindKey("None"));

            }
            catch
            { }
            foreach (var rowParam in dgnaFloderTable.RowParams)
            {
                var groupIndexParam = rowParam.GetParamByParamId(DgnaGroupIndexParamId);
                if (groupIndexParam != null)
                {
                    // Add throws when the group index is already present, and the indexer throws
                    // when no group has that id; both are swallowed, so a duplicate keeps its
                    // first name and an unknown index is left out of the range.
                    try
                    {
                        preDefaultGroupIndexDic.Add(groupIndexParam.Value, dgnaGroupDic[groupIndexParam.Value]);
                    }
                    catch
                    { }
                }
            }
            preDefaultGroupParam.SetRange(preDefaultGroupIndexDic, true);
            // A null current Value leaves the key at "-1". That key is found only if DefaultValue
            // is "-1", so otherwise the lookup falls back to DefaultValue.
            string key = noneIndexValue.ToString();
            if (preDefaultGroupParam.Value != null)
            {
                key = preDefaultGroupParam.Value;
            }
            if (!preDefaultGroupIndexDic.ContainsKey(key))
            {
                key = preDefaultGroupParam.DefaultValue;
            }
            preDefaultGroupParam.SetUIValue(preDefaultGroupIndexDic[key]);
        }

        /// <summary>
        /// Follows the same pattern as the pre-default method, but the target parameter is looked
        /// up on the template by DefaultGroupParamId, and the None entry is keyed "-1", which is
        /// also the fallback key.
        /// </summary>
        public void UpdateDefaultGroupParamRange(TemplateBase template, TableParam dgnaFloderTable)
        {
            if (template == null || dgnaFloderTable == null) { return; }
            var dgnaGroupTable = TemplateHelper.Instance.GetTable(template, DgnaGroupBlockId);
            if (dgnaGroupTable == null) { return; }
            var dgnaGroupDic = GetDGNAGroupNames(dgnaGroupTable);


            var defaultGroupIndexDic = new Dictionary<string, string>();
            var defaultGroupParam = GetParamByParamId(template, DefaultGroupParamId);
            int noneIndexValue = NoneIndexValue;
            defaultGroupIndexDic.Add(noneIndexValue.ToString(), LanguagePackage.FindKey("None"));
            foreach (var rowParam in dgnaFloderTable.RowParams)
            {
                var groupIndexParam = rowParam.GetParamByParamId(DgnaGroupIndexParamId);
                if (groupIndexParam != null)
                {
                    // Duplicate or unknown group indexes are dropped the same way as in the
                    // pre-default method.
                    try
                    {
                        defaultGroupIndexDic.Add(groupIndexParam.Value, dgnaGroupDic[groupIndexParam.Value]);
                    }
                    catch
                    { }
                }
            }
            defaultGroupParam.SetRange(defaultGroupIndexDic, true);
            string key = noneIndexValue.ToString();
            if (defaultGroupParam.Value != null)
            {
                key = defaultGroupParam.Value;
            }
            // Example: folder rows reference groups 2 and 5, both named in the group table. A
            // current value of "9" is not in {-1, 2, 5}, so the UI shows the None text.
            if (!defaultGroupIndexDic.ContainsKey(key))
            {
                key = noneIndexValue.ToString();
            }
            defaultGroupParam.SetUIValue(defaultGroupIndexDic[key]);
        }

        /// <summary>
        /// Maps each group row's TMODGNAGroupID value to its name value. Rows that lack either
        /// parameter are skipped, and a repeated id keeps its first name. The DgnaGroupIndexParamId
        /// values in folder rows are matched against these keys.
        /// </summary>
        public Dictionary<string, string> GetDGNAGroupNames(WELRITO.Data.BusinessData.TableParam dgnaGroupTable)
        {
            var dic = new Dictionary<string, string>();
            if (dgnaGroupTable == null)
            {
                return dic;
            }
            for (int i = 0; i < dgnaGroupTable.RowParams.Count; i++)
            {
                WELRITO.Data.BusinessData.ParamBase name = dgnaGroupTable.RowParams[i].GetParamByParamId(DgnaGroupNameParamId);
                WELRITO.Data.BusinessData.ParamBase id = dgnaGroupTable.RowParams[i].GetParamByParamId(TMODGNAGroupID);
                if (id != null && name != null && !dic.ContainsKey(id.Value))
                {
                    dic.Add(id.Value, name.Value);
                }
            }
            return dic;
        }

        /// <summary>
        /// Asks the template for a single parameter id and returns the first result, or null when
        /// the template is null or the result is null or empty.
        /// </summary>
        public static ParamBase GetParamByParamId(TemplateBase template, int paramId)
        {
            if (template == null)
            {
                return null;
            }
            //先获取所需的参数数据
            var paramBaseIdList = new List<int> { paramId };
            var paraBases = template.GetParamBase(paramBaseIdList, false);
            if (paraBases == null)
            {
                return null;
            }
            return paraBases.FirstOrDefault();
        }
    }
}
