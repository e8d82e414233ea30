/*
 * Keeps a template's folder and group selection parameters consistent as groups, folders and
 * folder members change. Each rule finds three passive blocks of a link (groups, folders, group
 * settings) and the parameter IDs it needs by looking up ordinal indexes in the link's
 * collections. It then rebuilds dropdown ranges as dictionaries from key to display text, and
 * every such dictionary starts with "-1" mapped to the localized "None". SetSelectFolder builds
 * the folder choices from the folder tables, SetPreIndex fills each folder's predefined-group
 * choice from its member rows, and SetDefaultIndex fills the default-group choice from the
 * selected folder only, so it must run after the selected folder is set. When the folder block has
 * no tables, SetGroupSettingBlockDefault reduces the choices to "None", and the rule entry points
 * catch any exception and log its stack trace.
 */
using CommonBase.BaseDefine;
using DotNet.Language;
using LogBuilder = DotNet.Log4Net.LogBuilder;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using Sharp.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule
{
    public class DRANONOFolderHelper
    {
        private const int DefaultValue = -1;

        /// <summary>
        /// Parameter ID read on each folder row in SetDefaultIndex; rows whose value for it is "2"
        /// add nothing to the default-group choices.
        /// </summary>
        private readonly int VisiblityId = 233;

        /// <summary>
        /// Created lazily by Instance and shared by all callers; the helper keeps no per-template
        /// state, so every call receives the link and template it works on.
        /// </summary>
        private static DRANONOFolderHelper _instance = null;
        private static object _thisLock = new object();

        private DRANONOFolderHelper()
        {
        }

        public static DRANONOFolderHelper Instance
        {
            get
            {
                // Double-checked locking: the outer test avoids taking the lock once the instance
                // exists, and the inner test stops two threads that both passed the outer test
                // from each creating an instance.
                if (_instance == null)
                {
                    lock (_thisLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new DRANONOFolderHelper();
                        }
                    }
                }
                return _instance;
            }
        }

        #region analyze name and index
        //Group block
        private WELRITO.Data.BlockData GetGroupBlock(WELRITO.Config.ComplexLink relation, WELRITO.Data.BusinessData.TemplateBase template)
        {
            // The group block is the passive entry with Index 0. If the link has no such entry,
            // FirstOrDefault returns null and reading BlockId throws NullReferenceException, which
            // the calling rule's catch block logs.
            WELRITO.Data.BlockData GroupBlock = WELRITO.DataManager.BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(a => a.Index == (int)0).BlockId, template, false);

            return GroupBlock;

        }

        //Folder block
        private WELRITO.Data.BlockData GetFolderBlock(WELRITO.Config.ComplexLink relation, WELRITO.Data.BusinessData.TemplateBase template)
        {
            // The folder block is the passive entry with Index 1; its Table2D holds one table per
            // folder, and each row of a table refers to a group.
            WELRITO.Data.BlockData FolderBlock = WELRITO.DataManager.BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(a => a.Index == (int)1).BlockId, template, false);
            return FolderBlock;
        }

        //Group setting block ,get folder setting and selected folder index param
        private WELRITO.Data.BlockData GetGroupSettingBlock(WELRITO.Config.ComplexLink relation, WELRITO.Data.BusinessData.TemplateBase template)
        {
            // The group-setting block is the passive entry with Index 2; it holds the
            // selected-folder, previous-selected-folder and default-group parameters.
            WELRITO.Data.BlockData FolderBlock = WELRITO.DataManager.BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(a => a.Index == (int)2).BlockId, template, false);
            return FolderBlock;
        }

        /// <summary>
        /// Turns a ParamId ordinal into a real parameter ID: the enum value is matched against
        /// Index in the initiative collection when IsInitiative is true, otherwise in the passive
        /// collection. For example, ParamId.StaticGroupID is 101, so with IsInitiative true this
        /// returns the ParamId of the initiative entry whose Index is 101. A missing entry makes
        /// the lookup throw.
        /// </summary>
        private int GetParamId(WELRITO.Config.ComplexLink relation, ParamId index, bool IsInitiative = false)
        {
            int indexPreDefaultGroup = 0;
            if (IsInitiative)
            {
                indexPreDefaultGroup = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)index).ParamId;
            }
            else
            {
                indexPreDefaultGroup = relation.PassivityBlockCollection.FirstOrDefault(y => y.Index == (int)index).ParamId;
            }

            return indexPreDefaultGroup;
        }

        private WELRITO.Data.BusinessData.ParamBase GetSelectedFolderIndexParam(WELRITO.Data.BlockData blockData, int paramIndex)
        {

            // Returns null when the block has no parameter with that ID.
            WELRITO.Data.BusinessData.ParamBase paramSelectedFolderIndex = blockData.Params.FirstOrDefault(x => x.Id == paramIndex);

            return paramSelectedFolderIndex;
        }
        #endregion analyze name and index

        /// <summary>
        /// Controls how SetPreIndex and SetDefaultIndex restore a selection after rebuilding a
        /// range: Add and Delete match by the old display text, while Update keeps the old raw key
        /// if it is still offered.
        /// </summary>
        public enum OperatType
        {
            Update = 0,
            Add = 1,
            Delete = 2,
        }

        public enum Mode
        {
            DMO = 1,
            DRANONO = 0
        }

        /// <summary>
        /// These are Index ordinals used to look up entries in the link's collections, not
        /// parameter IDs; GetParamId resolves them.
        /// </summary>
        private enum ParamId
        {
            GroupNameParamId = 0,
            IndexPreDefaultGroup = 1,
            DefaultGroupIndex = 2,
            SelectedFolderIndex = 3,
            GroupIndexOfFolder = 4,
            PreSelectedFolderIndex = 5,
            OneCallWorkMode = 6,
            OneCallPredefinedGroupFolder = 7,
            OneCallGroupCallIndex = 8,
            StaticGroupID = 101,
            StaticFolderID = 102,
        }

        /// <summary>
        /// 根据index获取群组名称
        /// </summary>
        /// <param name="_groupBlock"> 群组的blockdata</param>
        /// <param name="index">关联参数的index</param>
        /// <param name="aliasParamId">名称参数ID</param>
        /// <param name="StaticGroupIDParamId">静态群组ID参数ID</param>
        /// <returns></returns>
        private string GetGroupAlias(WELRITO.Data.BlockData _groupBlock, string index, int aliasParamId, int StaticGroupIDParamId)
        {
            // Finds the group row whose static-group-ID parameter equals index and returns that
            // row's alias display value. For example, with index "12" and a group row holding
            // static ID "12" and alias "Alpha", the result is "Alpha". An empty string means "no
            // usable group", and callers skip such members.
            string alias = string.Empty;

            if (_groupBlock == null || _groupBlock.Table == null || _groupBlock.Table.RowParams == null)
            {
                return alias;
            }
            var groupRow = _groupBlock.Table.RowParams.FirstOrDefault(row =>
            {
                var relatedItem = row.GetParamByParamId(StaticGroupIDParamId);
                // Compares raw values as strings, so "12" and "012" do not match.
                return relatedItem != null && relatedItem.Value == index;
            });
            if (groupRow == null)
            {
                return alias;
            }
            var aliasItem = groupRow.GetParamByParamId(aliasParamId);

            if (aliasItem != null)
            {
                alias = aliasItem.UiValue;
            }
            return alias;
        }

        /// <summary>
        /// 将AttachData模板的可选值重置为“None”
        /// </summary>
        /// <param name="templateFolder">TemplateFolder</param>
        /// <param name="_indexPreDefaultGroup">IndexPreDefaultGroup</param>
        private void SetAttachDataTemplate(List<WELRITO.Data.BusinessData.ParamBase> templateFolder, int _indexPreDefaultGroup)
        {
            // Replaces the range of the predefined-group parameter in the folder attach-data
            // template with only -1 → "None", so newly created folders start with no predefined
            // group. Null items and parameters with other IDs are left unchanged.
            foreach (var item in templateFolder)
            {
                if (item != null)
                {
                    if (item.Id == _indexPreDefaultGroup)
                    {

                        Dictionary<string, string> keyValues = new Dictionary<string, string>();
                        keyValues.Add((-1).ToString(), LanguagePackage.FindKey("None"));
                        item.SetRange(keyValues);
                    }

                }

            }
        }

        /// <summary>
        /// 初始化选中folder赋值，更改选中和默认群组可选内容
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityBlockDatas"></param>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        private void AppliedInitialRule(ICollection<WELRITO.Data.BusinessData.ParamBase> initiativeParamBases, ICollection<WELRITO.Data.BlockData> passivityBlockDatas, WELRITO.Config.ComplexLink relation, WELRITO.Data.BusinessData.TemplateBase template = null)
        {
            // Initial pass: reset the attach-data template, then either reset the setting block
            // when no folder tables exist, or rebuild the folder choices and then the predefined
            // and default group choices that depend on them.
            try
            {

                WELRITO.Data.BlockData FolderBlock = GetFolderBlock(relation, template);
                int indexPreDefaultGroup = GetParamId(relation, ParamId.IndexPreDefaultGroup, false);

                // The attach-data template is read through Table2D here, before the Table2D null
                // check below.
                List<WELRITO.Data.BusinessData.ParamBase> templateFolder = FolderBlock.Table2D.AttachDataTemplate;
                SetAttachDataTemplate(templateFolder, indexPreDefaultGroup);
                if (FolderBlock.Table2D == null)
                {
                    return;
                }

                if (FolderBlock.Table2D.TableParams == null)
                {
                    SetGroupSettingBlockDefault(relation, template);
                    return;
                }
                // Must run before SetDefaultIndex, because SetDefaultIndex finds the folder by the
                // selected-folder display value that this call sets.
                SetSelectFolder(relation, template, OperatType.Update);
                DgnaFloderHelper.Instance.UpdateSelectedFolderIndexParamRange(template);

                //根据选中folder和AttachData，决定预设群组和默认群组可选值和默认值。
                SetPreIndex(relation, template, OperatType.Update);
                SetDefaultIndex(relation, template, OperatType.Update);
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("DRANONOFolderPreDefaultGroupRule:AppliedInitialRule " + ex.StackTrace);
            }
        }

        /// <summary>
        ///  更新预设全部index
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityBlockDatas"></param>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        /// <param name="template"></param>
        private void AppliedGroupRowValueChangedRule(ICollection<WELRITO.Data.BusinessData.ParamBase> initiativeParamBases, ICollection<WELRITO.Data.BlockData> passivityBlockDatas, WELRITO.Config.ComplexLink relation, BaseSourceArgs args, WELRITO.Data.BusinessData.TemplateBase template = null
          )
        {

            // Re-derives group choices after a group row value changes, for example an alias.
            // Update mode keeps each previously chosen key if that group is still present.
            WELRITO.Data.BlockData FolderBlock = GetFolderBlock(relation, template);
            // The folder block is resolved before this check and outside the try block, so a
            // failed lookup there propagates to the caller instead of being logged.
            if (args == null)
            {
                return;
            }

            try
            {

                if ((FolderBlock.Table2D == null)
                    || FolderBlock.Table2D.TableParams == null)
                {
                    SetGroupSettingBlockDefault(relation, template);
                    return;
                }

                SetPreIndex(relation, template, OperatType.Update);

                SetDefaultIndex(relation, template, OperatType.Update);
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("DRANONOFolderPreDefaultGroupRule:AppliedInitialRule " + ex.StackTrace);
            }


            return;
        }

        /// <summary>
        /// 群组删除操作，更新AttachData和默认群组
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityBlockDatas"></param>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        private void AppliedGroupListRemoveRule(ICollection<WELRITO.Data.BusinessData.ParamBase> initiativeParamBases, ICollection<WELRITO.Data.BlockData> passivityBlockDatas, WELRITO.Config.ComplexLink relation, WELRITO.Data.BusinessData.TemplateBase template
            )
        {
            // After a group is removed, members that referred to it no longer resolve to an alias
            // and drop out of the choices. Delete mode then re-selects by the old display text, so
            // a removed group falls back to -1.
            try
            {
                WELRITO.Data.BlockData FolderBlock = GetFolderBlock(relation, template);
                if (FolderBlock.Table2D == null
                    || FolderBlock.Table2D.TableParams == null)
                {
                    SetGroupSettingBlockDefault(relation, template);
                    return;
                }
                //删除群组
                SetPreIndex(relation, template, OperatType.Delete);
                SetDefaultIndex(relation, template, OperatType.Delete);
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("DRANONOFolderPreDefaultGroupRule:AppliedFolderPreIndexRule " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Runs after a folder is added or deleted. It rebuilds the selected-folder choices and
        /// then the default-group choices; per-folder predefined-group choices are not rebuilt
        /// here.
        /// </summary>
        public void AppliedFolderRule(
            ICollection<WELRITO.Data.BusinessData.ParamBase> initiativeParamBases,
            ICollection<WELRITO.Data.BlockData> passivityBlockDatas,
            WELRITO.Config.ComplexLink relation, WELRITO.Data.BusinessData.TemplateBase template, bool isDelete)
        {
            try
            {
                WELRITO.Data.BlockData FolderBlock = GetFolderBlock(relation, template);
                // With no Table2D at all this returns without resetting anything; this differs
                // from the case of a null TableParams just below.
                if (FolderBlock.Table2D == null)
                {
                    return;
                }
                if (FolderBlock.Table2D.TableParams == null)
                {
                    SetGroupSettingBlockDefault(relation, template);
                }
                else
                {
                    // Add and Delete both make the selection follow the old display text, because
                    // folder keys are table positions and shift when a folder is inserted or
                    // removed.
                    OperatType operatType = (isDelete ? OperatType.Delete : OperatType.Add);
                    SetSelectFolder(relation, template, operatType);
                    DgnaFloderHelper.Instance.UpdateSelectedFolderIndexParamRange(template);
                    SetDefaultIndex(relation, template, operatType);
                }

            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("DRANONOFolderPreDefaultGroupRule:AppliedFolderRule " + ex.StackTrace);
            }
        }

        /// <summary>
        /// folder成员变化时刷新预设群组和默认群组
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityBlockDatas"></param>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        /// <param name="template"></param>
        /// <param name="isDelete"></param>
        private void AppliedFolderMemberRule(ICollection<WELRITO.Data.BusinessData.ParamBase> initiativeParamBases, ICollection<WELRITO.Data.BlockData> passivityBlockDatas, WELRITO.Config.ComplexLink relation, BaseSourceArgs args, WELRITO.Data.BusinessData.TemplateBase template, bool isDelete
         )
        {
            // Runs when the members of one folder change. It rebuilds only that folder's
            // predefined-group choices and, if that folder is the selected one, the default-group
            // choices. The changed table is taken from args.CurrentTable through dynamic binding,
            // so args must expose CurrentTable with Name and RowParams.
            try
            {
                WELRITO.Data.BlockData FolderBlock = GetFolderBlock(relation, template);

                int _indexPreDefaultGroup = GetParamId(relation, ParamId.IndexPreDefaultGroup, false);
                int groupNameParamId = GetParamId(relation, ParamId.GroupNameParamId, true);
                int groupIndexOfFolder = GetParamId(relation, ParamId.GroupIndexOfFolder, false);
                int staticGroupIDParam = GetParamId(relation, ParamId.StaticGroupID, true);

                WELRITO.Data.BlockData settingBlock = GetGroupSettingBlock(relation, template);
                int selectedFolderIndex = GetParamId(relation, ParamId.SelectedFolderIndex, false);
                // These setting parameters are read before the Table2D checks and are dereferenced
                // later without null checks.
                WELRITO.Data.BusinessData.ParamBase paramSelectedFolderIndex = settingBlock.Params.FirstOrDefault(x => x.Id == selectedFolderIndex);
                int defaultGroupIndex = GetParamId(relation, ParamId.DefaultGroupIndex, false);
                WELRITO.Data.BusinessData.ParamBase _paramDefaultGroupIndex = settingBlock.Params.FirstOrDefault(x => x.Id == defaultGroupIndex);

                if (FolderBlock.Table2D == null)
                {
                    return;
                }

                if (FolderBlock.Table2D.TableParams == null)
                {
                    SetGroupSettingBlockDefault(relation, template);
                    return;
                }

                dynamic sourceArgs = args;
                WELRITO.Data.BlockData groupBlock = GetGroupBlock(relation, template);

                foreach (var tableItem in FolderBlock.Table2D.TableParams)
                {
                    //不重复群组设置数组
                    Dictionary<string, string> groupNames = new Dictionary<string, string>();
                    if (tableItem != null)
                    {
                        groupNames.Add((-1).ToString(), LanguagePackage.FindKey("None"));

                        // Tables are matched by name, so every folder table with the same name as
                        // the changed table is refreshed.
                        if (tableItem.Name == sourceArgs.CurrentTable.Name)
                        {
                            foreach (var row in tableItem.RowParams)
                            {
                                var indexOfFolderItem = row.GetParamByParamId(groupIndexOfFolder);
                                if (indexOfFolderItem != null && indexOfFolderItem.Value != null)
                                {
                                    // Only the first member row for a given group key is kept;
                                    // later rows with the same key add nothing.
                                    if (!groupNames.ContainsKey(indexOfFolderItem.Value))
                                    {
                                        string groupName = GetGroupAlias(groupBlock, indexOfFolderItem.Value, groupNameParamId, staticGroupIDParam);
                                        if (groupName != string.Empty)
                                        {
                                            groupNames.Add(indexOfFolderItem.Value, groupName);
                                        }
                                    }

                                }

                            }

                            var indexPreDefaultGroupItem = tableItem.AttachedData.FirstOrDefault(x => x.Id == _indexPreDefaultGroup);
                            string preAliasValue = indexPreDefaultGroupItem.UiValue;
                            indexPreDefaultGroupItem.SetRange(groupNames);

                            // Restores the selection by display text. For example, with an old
                            // value "Alpha" and a new range {"-1":"None","7":"Alpha"} the key
                            // becomes "7"; if "Alpha" is no longer offered it becomes "-1". With
                            // duplicate aliases, the first matching entry wins.
                            var aliasValue = groupNames.ContainsValue(preAliasValue) == false ? (-1).ToString() : groupNames.FirstOrDefault(x => x.Value == preAliasValue).Key.ToString();
                            indexPreDefaultGroupItem.SetRamValue(aliasValue, false);
                        }
                    }
                }

                // The default group is rebuilt only when the changed table is the selected folder,
                // compared by display name.
                if (paramSelectedFolderIndex.UiValue == sourceArgs.CurrentTable.Name)
                {
                    dynamic currentTable = sourceArgs.CurrentTable;
                    Dictionary<string, string> groupNames = new Dictionary<string, string>();
                    groupNames.Add((-1).ToString(), LanguagePackage.FindKey("None"));
                    // Unlike SetDefaultIndex, this loop does not filter rows by the VisiblityId
                    // parameter.
                    foreach (var row in currentTable.RowParams)
                    {
                        WELRITO.Data.BusinessData.ParamBase indexOfFolderItem = row.GetParamByParamId(groupIndexOfFolder);
                        if (indexOfFolderItem != null && indexOfFolderItem.Value != null)
                        {
                            if (!groupNames.ContainsKey(indexOfFolderItem.Value))
                            {
                                string groupName = GetGroupAlias(groupBlock, indexOfFolderItem.Value, groupNameParamId, staticGroupIDParam);
                                if (groupName != string.Empty)
                                {
                                    groupNames.Add(indexOfFolderItem.Value, groupName);
                                }
                            }

                        }

                    }

                    string preAliasValue = _paramDefaultGroupIndex.UiValue;
                    var aliasValue = groupNames.ContainsValue(preAliasValue) == false ? (-1).ToString() : groupNames.FirstOrDefault(x => x.Value == preAliasValue).Key.ToString();
                    _paramDefaultGroupIndex.SetRange(groupNames);
                    _paramDefaultGroupIndex.SetRamValue(aliasValue, false);
                }

            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("DRANONOFolderPreDefaultGroupRule:AppliedFolderPreIndexRule " + ex.StackTrace);
            }
        }

        private void AppliedFolderNameRule(ICollection<WELRITO.Data.BusinessData.ParamBase> initiativeParamBases, ICollection<WELRITO.Data.BlockData> passivityBlockDatas, WELRITO.Config.ComplexLink relation, WELRITO.Data.BusinessData.TemplateBase template = null
            )
        {
            try
            {
                WELRITO.Data.BlockData folderBlock = GetFolderBlock(relation, template);
                if (folderBlock.Table2D == null
                   || folderBlock.Table2D.TableParams == null)
                {
                    SetGroupSettingBlockDefault(relation, template);
                    return;
                }
                SetSelectFolder(relation, template, OperatType.Update);

                DgnaFloderHelper.Instance.UpdateSelectedFolderIndexParamRange(template);


            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("DRANONOFolderPreDefaultGroupRule:AppliedFolderNameRule " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Runs when the selected folder changes. It offers the groups of the newly selected folder
        /// as default-group choices and always resets the default to -1 instead of trying to keep
        /// the previous choice.
        /// </summary>
        private void AppliedSelectedFolderRule(ICollection<WELRITO.Data.BusinessData.ParamBase> initiativeParamBases, ICollection<WELRITO.Data.BlockData> passivityBlockDatas, WELRITO.Config.ComplexLink relation, WELRITO.Data.BusinessData.TemplateBase template = null
            )
        {
            try
            {
                //selected folder value -->  int type
                WELRITO.Data.BlockData settingBlock = GetGroupSettingBlock(relation, template);
                int selectedFolderIndex = GetParamId(relation, ParamId.SelectedFolderIndex, false);
                WELRITO.Data.BusinessData.ParamBase paramSelectedFolderIndex = settingBlock.Params.FirstOrDefault(x => x.Id == selectedFolderIndex);
                if (paramSelectedFolderIndex == null)
                {
                    return;
                }
                int index;
                // The raw value must parse as an integer; otherwise nothing is changed.
                if (!int.TryParse(paramSelectedFolderIndex.Value, out index))
                {
                    return;
                }
                // Only indexes below DgnaFloderHelper.StartFolderIndex are handled here; larger
                // indexes return without changes.
                if (index >= DgnaFloderHelper.StartFolderIndex)
                {
                    return;
                }
                //folder block
                WELRITO.Data.BlockData folderBlock = GetFolderBlock(relation, template);
                int groupNameParamId = GetParamId(relation, ParamId.GroupNameParamId, true);
                int groupIndexOfFolder = GetParamId(relation, ParamId.GroupIndexOfFolder, false);
                int defaultGroupIndex = GetParamId(relation, ParamId.DefaultGroupIndex, false);
                WELRITO.Data.BusinessData.ParamBase _paramDefaultGroupIndex = settingBlock.Params.FirstOrDefault(x => x.Id == defaultGroupIndex);
                int staticGroupIDParam = GetParamId(relation, ParamId.StaticGroupID, true);

                if (folderBlock.Table2D == null)
                {
                    return;
                }
                //build dictionary
                Dictionary<string, string> groupNames = new Dictionary<string, string>();
                groupNames.Add((-1).ToString(), LanguagePackage.FindKey("None"));

                //select tableParam not null build dictionary
                if (folderBlock.Table2D.TableParams == null)
                {
                    SetGroupSettingBlockDefault(relation, template);
                    return;
                }
                // The folder is located by the selected parameter's display value, which is the
                // folder table's name.
                var table = folderBlock.Table2D.TableParams.FirstOrDefault(x => x.Name == paramSelectedFolderIndex.UiValue);
                if (table == null)
                {
                    // No folder with that name: the default group is reduced to "None" only.
                    _paramDefaultGroupIndex.SetRange(groupNames);
                    _paramDefaultGroupIndex.SetRamValue((-1).ToString(), false);
                    return;
                }
                var groupBlock = GetGroupBlock(relation, template);
                foreach (var row in table.RowParams)
                {
                    var indexOfFolderItem = row.GetParamByParamId(groupIndexOfFolder);
                    if (indexOfFolderItem != null && indexOfFolderItem.Value != null)
                    {
                        if (!groupNames.ContainsKey(indexOfFolderItem.Value))
                        {
                            string groupName = GetGroupAlias(groupBlock, indexOfFolderItem.Value, groupNameParamId, staticGroupIDParam);
                            if (groupName != string.Empty)
                            {
                                groupNames.Add(indexOfFolderItem.Value, groupName);
                            }

                        }

                    }

                }

                _paramDefaultGroupIndex.SetRange(groupNames);

                _paramDefaultGroupIndex.SetRamValue((-1).ToString(), false);

            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("DRANONOFolderPreDefaultGroupRule:AppliedSelectedFolderRule " + ex.StackTrace);
            }
        }

        /// <summary>
        /// DGNA advanced folder group params Default
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        private void SetGroupSettingBlockDefault(ComplexLink relation, TemplateBase template)
        {
            // Fallback for when no folder tables exist: both the selected-folder and the
            // default-group ranges shrink to -1 → "None". Only the default group is also given -1
            // as its value.
            BlockData settingBlock = GetGroupSettingBlock(relation, template);


            int selectedFolderIndex = GetParamId(relation, ParamId.SelectedFolderIndex, false);
            ParamBase paramSelectedFolderIndex = settingBlock.Params.FirstOrDefault(x => x.Id == selectedFolderIndex);

            int defaultGroupIndex = GetParamId(relation, ParamId.DefaultGroupIndex, false);
            ParamBase _paramDefaultGroupIndex = settingBlock.Params.FirstOrDefault(x => x.Id == defaultGroupIndex);


            // If either setting parameter is missing, nothing is changed, including the one that
            // was found.
            if (paramSelectedFolderIndex == null || _paramDefaultGroupIndex == null)
            {
                return;
            }

            Dictionary<string, string> groupNames = new Dictionary<string, string>();
            groupNames.Add((-1).ToString(), LanguagePackage.FindKey("None"));
            paramSelectedFolderIndex.SetRange(groupNames);
            _paramDefaultGroupIndex.SetRange(groupNames);
            _paramDefaultGroupIndex.SetRamValue((-1).ToString(), false);


        }

        /// <summary>
        /// 更新各folder的预设群组可选值
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        /// <param name="type"></param>
        private void SetPreIndex(WELRITO.Config.ComplexLink relation, WELRITO.Data.BusinessData.TemplateBase template,
            OperatType type = OperatType.Update)
        {

            // Rebuilds the predefined-group range on every folder table. Each range holds "None"
            // plus one entry per distinct group key referenced by that folder's rows whose group
            // alias resolves. It assumes Table2D.TableParams is not null; callers check this
            // first.
            WELRITO.Data.BlockData groupBlock = GetGroupBlock(relation, template);
            WELRITO.Data.BlockData FolderBlock = GetFolderBlock(relation, template);
            int indexPreDefaultGroupParam = GetParamId(relation, ParamId.IndexPreDefaultGroup, false);
            int groupNameParam = GetParamId(relation, ParamId.GroupNameParamId, true);
            int indexOfFolderParam = GetParamId(relation, ParamId.GroupIndexOfFolder, false);
            int staticGroupIDParam = GetParamId(relation, ParamId.StaticGroupID, true);

            foreach (var tableItem in FolderBlock.Table2D.TableParams)
            {
                //不重复群组设置数组
                Dictionary<string, string> groupNames = new Dictionary<string, string>();
                groupNames.Add((-1).ToString(), LanguagePackage.FindKey("None"));
                if (tableItem != null)
                {
                    foreach (var row in tableItem.RowParams)
                    {
                        var indexOfFolderItem = row.GetParamByParamId(indexOfFolderParam);
                        if (indexOfFolderItem != null && indexOfFolderItem.Value != null)
                        {
                            if (!groupNames.ContainsKey(indexOfFolderItem.Value))
                            {
                                string groupName = GetGroupAlias(groupBlock, indexOfFolderItem.Value, groupNameParam, staticGroupIDParam);
                                if (groupName != string.Empty)
                                {
                                    groupNames.Add(indexOfFolderItem.Value, groupName);
                                }

                            }


                        }

                    }
                    // Each folder table must carry the predefined-group parameter in its attached
                    // data; a missing one makes the next line throw.
                    var indexPreDefaultGroupItem = tableItem.AttachedData.FirstOrDefault(x => x.Id == indexPreDefaultGroupParam);
                    string preUiValue = indexPreDefaultGroupItem.UiValue;
                    indexPreDefaultGroupItem.SetRange(groupNames);
                    // Add and Delete restore by display text because keys may have changed. Update
                    // keeps the raw key when it is still offered; for example, a value "7" stays
                    // "7" only if "7" is among the new keys, otherwise it becomes "-1".
                    if (type == OperatType.Add || type == OperatType.Delete)
                    {
                        var ramValue = groupNames.ContainsValue(preUiValue) == false ? (-1).ToString() : groupNames.FirstOrDefault(x => x.Value == preUiValue).Key.ToString();
                        indexPreDefaultGroupItem.SetRamValue(ramValue, false);
                    }
                    else
                    {
                        if (!groupNames.ContainsKey(indexPreDefaultGroupItem.Value))
                        {
                            indexPreDefaultGroupItem.SetRamValue((-1).ToString(), false);
                        }
                        else
                        {
                            indexPreDefaultGroupItem.SetRamValue(indexPreDefaultGroupItem.Value.ToString(), false);
                        }
                    }

                }
            }

        }

        /// <summary>
        /// Rebuilds the default-group range from the selected folder only, found by the
        /// selected-folder parameter's display value. Rows whose VisiblityId parameter is "2" are
        /// left out. The restore rules match SetPreIndex. SetSelectFolder must have run first so
        /// that the display value matches a current folder name.
        /// </summary>
        private void SetDefaultIndex(WELRITO.Config.ComplexLink relation, WELRITO.Data.BusinessData.TemplateBase template,
            OperatType type = OperatType.Update)
        {
            WELRITO.Data.BlockData FolderBlock = GetFolderBlock(relation, template);

            BlockData groupBlock = GetGroupBlock(relation, template);
            int groupNameParamId = GetParamId(relation, ParamId.GroupNameParamId, true);
            int groupIndexOfFolder = GetParamId(relation, ParamId.GroupIndexOfFolder, false);
            WELRITO.Data.BlockData groupSettingBlock = GetGroupSettingBlock(relation, template);
            int selectedFolderIndex = GetParamId(relation, ParamId.SelectedFolderIndex, false);
            WELRITO.Data.BusinessData.ParamBase _paramSelectedFolderIndex = groupSettingBlock.Params.FirstOrDefault(x => x.Id == selectedFolderIndex);

            int defaultGroupIndex = GetParamId(relation, ParamId.DefaultGroupIndex, false);
            WELRITO.Data.BusinessData.ParamBase _paramDefaultGroupIndex = groupSettingBlock.Params.FirstOrDefault(x => x.Id == defaultGroupIndex);
            int staticGroupIDParam = GetParamId(relation, ParamId.StaticGroupID, true);


            //不重复群组设置数组
            Dictionary<string, string> groupNames = new Dictionary<string, string>();
            groupNames.Add((-1).ToString(), LanguagePackage.FindKey("None"));

            // If no folder table has the selected name, for example when the selection is "None",
            // the default group is reduced to "None" and set to -1.
            var folderItem = FolderBlock.Table2D.TableParams.FirstOrDefault(x => x.Name == _paramSelectedFolderIndex.UiValue);
            if (folderItem == null)
            {
                _paramDefaultGroupIndex.SetRange(groupNames);
                _paramDefaultGroupIndex.SetRamValue((-1).ToString(), false);
                return;
            }

            {
                int count = 0;
                foreach (var row in folderItem.RowParams)
                {
                    var indexOfFolderItem = row.GetParamByParamId(groupIndexOfFolder);
                    if (indexOfFolderItem != null && indexOfFolderItem.Value != null)
                    {
                        // Every member row must carry the VisiblityId parameter, since its Value
                        // is read without a null check.
                        if (row.GetParamByParamId(VisiblityId).Value.Equals("2"))
                        {
                            count++;
                        }
                        else if (!groupNames.ContainsKey(indexOfFolderItem.Value))
                        {
                            string groupName = GetGroupAlias(groupBlock, indexOfFolderItem.Value, groupNameParamId, staticGroupIDParam);
                            if (groupName != string.Empty)
                            {
                                groupNames.Add(indexOfFolderItem.Value, groupName);
                            }

                        }



                    }

                }

                string preUiValue = _paramDefaultGroupIndex.UiValue;
                _paramDefaultGroupIndex.SetRange(groupNames);
                if (type == OperatType.Add || type == OperatType.Delete)
                {
                    var ramValue = groupNames.ContainsValue(preUiValue) == false ? (-1).ToString() : groupNames.FirstOrDefault(x => x.Value == preUiValue).Key.ToString();
                    _paramDefaultGroupIndex.SetRamValue(ramValue, false);
                }
                else
                {
                    // In Update mode the raw key is kept only if that group still appears among
                    // the non-excluded rows of the selected folder.
                    if (!groupNames.ContainsKey(_paramDefaultGroupIndex.Value))
                    {
                        _paramDefaultGroupIndex.SetRamValue((-1).ToString(), false);
                    }
                    else
                    {
                        _paramDefaultGroupIndex.SetRamValue(_paramDefaultGroupIndex.Value.ToString(), false);
                    }
                }
            }

            Console.WriteLine(_paramDefaultGroupIndex.ToString());

        }

        /// <summary>
        /// 设置选中folder的可选值
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        /// <param name="type"></param>
        private void SetSelectFolder(WELRITO.Config.ComplexLink relation, WELRITO.Data.BusinessData.TemplateBase template,
            OperatType type = OperatType.Update)
        {

            // Rebuilds the selected-folder range from the folder tables. Each key is the table's
            // position, each value is its name, and only named tables whose attached connection
            // parameter is not "0" are offered. The selection is then restored by the old display
            // name and copied to the previous-selected parameter when the link defines one.
            WELRITO.Data.BlockData settingBlock = GetGroupSettingBlock(relation, template);
            int selectedFolderIndex = GetParamId(relation, ParamId.SelectedFolderIndex, false);
            WELRITO.Data.BusinessData.ParamBase _paramSelectedFolderIndex = settingBlock.Params.FirstOrDefault(x => x.Id == selectedFolderIndex);
            WELRITO.Data.BusinessData.ParamBase _paramLastSelectedFolderIndex = null;
            // The literal 5 is ParamId.PreSelectedFolderIndex. The previous-selected parameter is
            // optional, so GetParamId is only called when that entry exists and cannot throw for a
            // missing one.
            if (relation.PassivityBlockCollection.Any(x => x.Index == (int)5))
            {
                int preSelectedFolderIndex = GetParamId(relation, ParamId.PreSelectedFolderIndex, false);
                _paramLastSelectedFolderIndex = settingBlock.Params.FirstOrDefault(x => x.Id == preSelectedFolderIndex);
            }

            WELRITO.Data.BlockData folderBlock = GetFolderBlock(relation, template);

            Dictionary<string, string> groupNames = new Dictionary<string, string>();
            groupNames.Add((-1).ToString(), LanguagePackage.FindKey("None"));

            // Example: tables named "A", "", "C", where "C" has connection value "0", give
            // {"-1":"None","0":"A"}. Positions come from the full list, so skipped tables leave
            // gaps in the keys.
            for (int j = 0; j < folderBlock.Table2D.TableParams.Count; j++)
            {
                string name = folderBlock.Table2D.TableParams[j].Name;
                if (!string.IsNullOrEmpty(name))
                {
                    // The connection parameter ID comes from the initiative entry with Index 67;
                    // both that entry and the attached parameter must exist, or this line throws.
                    string bBlockHasConnection = folderBlock.Table2D.TableParams[j].AttachedData.FirstOrDefault(x => x.Id == (relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)67)).ParamId).Value;
                    if (!bBlockHasConnection.Equals("0"))
                    {
                        if (!groupNames.ContainsKey((j).ToString()))
                        {
                            groupNames.Add((j).ToString(), name);
                        }
                    }
                }
            }

            string preAliasValue = _paramSelectedFolderIndex.UiValue;
            _paramSelectedFolderIndex.SetRange(groupNames);
            // Renaming the selected folder therefore resets the selection to -1, because the old
            // name is no longer among the display values.
            var aliasValue = groupNames.ContainsValue(preAliasValue) == false ? (-1).ToString() : groupNames.FirstOrDefault(x => x.Value == preAliasValue).Key.ToString();

            _paramSelectedFolderIndex.SetRamValue(aliasValue, false);
            if (_paramLastSelectedFolderIndex!=null)
            {
                // The previous-selected parameter receives the same key, so both parameters hold
                // the current selection after a rebuild.
                _paramLastSelectedFolderIndex.SetRamValue(aliasValue, false);
            }
            Console.WriteLine(_paramSelectedFolderIndex.ToString());
        }

    }

}
