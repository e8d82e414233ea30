/*
 * Keeps drop-down option lists in a group-setting block and in each folder's attached data in step
 * with a group table and a folder table. The rule methods look up blocks in the relation's passive
 * collection by index (0 group table, 1 folder table, 2 group-setting block) and find param ids by
 * index through GetParamId. They then build option dictionaries that hold "-1" mapped to the
 * localized "None", plus one entry per distinct group index found in folder rows, labelled with
 * that group's alias from the group table. After a new range is set, a selection is restored: in
 * Add/Delete mode by matching the previous display text, in Update mode by keeping the raw value
 * if it is still an option, and otherwise by falling back to -1. When the folder table has no
 * TableParams, the rules reduce the lists to None through SetGroupSettingBlockDefault, and each
 * rule catches exceptions and logs their stack traces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.Config;
using DotNet.Language;
using CommonBase.BaseDefine;
using DotNet.Log4Net.LogBuilder;
using WELRITO.ComplexRule.Utility;
using Sharp.Common.ParseXML;
using System.Windows;
using DotNet.Utility;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// DRANONO main group 預設值檢查
    /// </summary>
    public class DRANONOFolderHelper
    {
        /// <summary>
        /// 定義block模式
        /// </summary>
        public enum Mode
        {
            DRANONO = 0
          , DMO = 1
        }

        /// <summary>
        /// 定義Param Id index
        /// </summary>
        enum ParamId
        {
            /// <summary>
            /// Each value is an Index that GetParamId looks up in the relation's
            /// InitiativeParamCollection or PassivityBlockCollection, not a param id itself;
            /// GroupNameParamId and StaticGroupID are read from the initiative side and the others
            /// used here from the passive side.
            /// </summary>
            GroupNameParamId = 0
          , IndexPreDefaultGroup = 1
          , DefaultGroupIndex = 2
          , SelectedFolderIndex = 3
          , GroupIndexOfFolder = 4
          , PreSelectedFolderIndex = 5
          , OneCallWorkMode = 6
          , OneCallPredefinedGroupFolder = 7
          , OneCallGroupCallIndex = 8
          , StaticGroupID = 101
          , StaticFolderID = 102
        }

        /// <summary>
        /// 定義操作型態
        /// </summary>
        public enum OperatType
        {
            /// <summary>
            /// Tells SetPreIndex and SetDefaultIndex how to restore a selection after replacing the
            /// options: Add and Delete re-find the old choice by its display text, Update keeps the
            /// raw key if it is still offered.
            /// </summary>
            Update = 0
          , Add = 1
          , Delete = 2
        }

        /// <summary>
        /// 定義預設值
        /// </summary>
        private const int DefaultValue = -1;

        /// <summary>
        /// Param id read from each folder row in SetDefaultIndex; rows whose value for it is "2"
        /// are left out of the Default Group Index options.
        /// </summary>
        private readonly int VisiblityId = 233;   // PropertyId

        /// <summary>
        /// Lazily created shared instance; the constructor is private, so Instance is the only way
        /// to obtain one.
        /// </summary>
        private static DRANONOFolderHelper _instance = null;
        private static object _thisLock = new object();
        private DRANONOFolderHelper()
        { }

        public static DRANONOFolderHelper Instance
        {
            get
            {
                // The first check avoids taking the lock once the instance exists; the second
                // check, inside the lock, stops two threads that both saw null from each creating
                // an instance.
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

        #region Private method
        /// <summary>
        /// 取得該Block內容
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        private BlockData GetGroupBlock(ComplexLink relation, TemplateBase template)
        {
            // Passive entry Index 0 names the group table block; GetFolderBlock uses Index 1 and
            // GetGroupSettingBlock Index 2. If the entry is missing, FirstOrDefault yields null
            // and reading BlockId throws, which the rule methods' catch blocks log.
            BlockData _blockData = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(y => y.Index == 0).BlockId, template, false);
            return _blockData;
        }

        /// <summary>
        /// 取得該Block內容
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        private BlockData GetFolderBlock(ComplexLink relation, TemplateBase template)
        {
            BlockData _blockData = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(y => y.Index == 1).BlockId, template, false);
            return _blockData;
        }

        /// <summary>
        /// 取得該Block內容
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        private BlockData GetGroupSettingBlock(ComplexLink relation, TemplateBase template)
        {
            BlockData _blockData = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(y => y.Index == 2).BlockId, template, false);
            return _blockData;
        }

        /// <summary>
        /// 取得ParamId
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="index"></param>
        /// <param name="IsInitiative">true:InitiativeParamCollection | false: PassivityBlockCollection </param>
        /// <returns></returns>
        private int GetParamId(ComplexLink relation, ParamId index, bool IsInitiative = false)
        {
            // Returns the ParamId of the entry whose Index equals the enum value, taken from the
            // collection chosen by IsInitiative; a missing entry throws on ParamId, so this 0 is
            // never returned as a lookup result.
            int _paramId = 0;
            if (IsInitiative == true)
                _paramId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)index).ParamId;
            else
                _paramId = relation.PassivityBlockCollection.FirstOrDefault(y => y.Index == (int)index).ParamId;

            return _paramId;
        }

        /// <summary>
        /// SelectedFolderIndex param
        /// </summary>
        /// <param name="blockData"></param>
        /// <param name="paramIndex"></param>
        /// <returns></returns>
        private ParamBase GetSelectedFolderIndexParam(BlockData blockData, int paramIndex)
        {
            // Finds a param of the block by its Id; returns null when none matches.
            return blockData.Params.FirstOrDefault(x => x.Id == paramIndex);
        }
        /// <summary>
        /// 取得Group Alias
        /// </summary>
        /// <param name="_groupBlock"></param>
        /// <param name="index"></param>
        private string GetGroupAlias(BlockData _groupBlock, string index, int aliasParamId, int StaticGroupIDParamId)
        {
            // Resolves a group's display name: finds the first group-table row whose StaticGroupID
            // param Value equals index and returns that row's alias param UiValue. An empty result
            // means no name, and every caller then leaves the group out of its options.
            string _result = string.Empty;
            // A group block without a table or rows yields the empty string instead of throwing.
            if (null == _groupBlock || null == _groupBlock.Table || null == _groupBlock.Table.RowParams)
            {
                return _result;
            }
            // Matching is plain string equality on Value, so "3" and "03" count as different
            // groups; if several rows carry the same id, only the first row's alias is used.
            RowItemParam _aliasRow = _groupBlock.Table.RowParams.FirstOrDefault(row =>
            {
                ParamBase _param = row.GetParamByParamId(StaticGroupIDParamId);
                return (null != _param && _param.Value == index);
            });
            if (null == _aliasRow)
            {
                return _result;
            }
            // A matched row without the alias param also gives the empty string.
            ParamBase _aliasParam = _aliasRow.GetParamByParamId(aliasParamId);
            if (null != _aliasParam)
            {
                _result = _aliasParam.UiValue;
            }
            return _result;
        }
        /// <summary>
        /// [Attach Data]設定Drop Down選項
        /// </summary>
        /// <param name="templateFolder"></param>
        /// <param name="_indexPreDefaultGroup"></param>
        private void SetAttachDataTemplate(List<ParamBase> templateFolder,
                                                       int _indexPreDefaultGroup)
        {
            //[Attach Data] Template
            foreach (ParamBase param in templateFolder)
            {
                // Every template param whose Id equals the main-group param id gets a range
                // holding only "-1" mapped to "None".
                if (null != param && param.Id == _indexPreDefaultGroup)
                {
                    // A new dictionary is made for each matching param, so no two params share one
                    // range object.
                    Dictionary<string, string> _dic = new Dictionary<string, string>();
                    _dic.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));
                    param.SetRange(_dic);
                }
            }
        }
        #endregion

        #region Rule
        /// <summary>
        /// [F01]Block 初值
        /// </summary>
        private void AppliedInitialRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, TemplateBase template = null)
        {
            try
            {
                // Initial pass: reset the attach-data template, then rebuild Select Folder, the
                // per-folder main-group lists and Default Group Index.
                BlockData _folderBlock = GetFolderBlock(relation, template);
                int _indexPreDefaultGroup = GetParamId(relation, ParamId.IndexPreDefaultGroup, false);
                List<ParamBase> templateFolder = _folderBlock.Table2D.AttachDataTemplate;
                SetAttachDataTemplate(templateFolder, _indexPreDefaultGroup);   //[Attach Data] Template

                if (null == _folderBlock.Table2D)
                {
                    return;
                }
                // Folders exist as a table but hold no TableParams: both group-setting drop-downs
                // fall back to the None-only list.
                if (null == _folderBlock.Table2D.TableParams)
                {
                    SetGroupSettingBlockDefault(relation, template);
                    return;
                }

                // SetDefaultIndex later finds its folder through the Select Folder param's
                // UiValue, so that param is refreshed before it.
                SetSelectFolder(relation, template, OperatType.Update); //[Select Folder]下拉選項
                // Every rule that rebuilds Select Folder (F01, F04, F06) calls this right after
                // SetSelectFolder for the same template.
                DgnaFloderHelper.Instance.UpdateSelectedFolderIndexParamRange(template);
                // Update mode: each folder keeps its current group key if that group is still
                // offered, otherwise it gets -1.
                SetPreIndex(relation, template, OperatType.Update);     //[DRANONO Main Group]下拉選項
                SetDefaultIndex(relation, template, OperatType.Update); //[Default Group Index]下拉選項
            }
            catch (Exception ex)
            {
                // Only the stack trace is logged, not the exception message or type.
                LogBuilder.Logger.Error("DRANONOFolderPreDefaultGroupRule:AppliedInitialRule " + ex.StackTrace);
            }
        }

        /// <summary>
        /// [F02]Group資料Row值改變
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityBlockDatas"></param>
        /// <param name="relation"></param>
        private void AppliedGroupRowValueChangedRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {

            BlockData _folderBlock = GetFolderBlock(relation, template);
            // args is not read any further here; a null args only skips the refresh.
            if (null == args)
            {
                return;
            }
            try
            {
                // Unlike F01, a missing Table2D also leads to the None-only defaults instead of a
                // bare return.
                if (null == _folderBlock.Table2D || null == _folderBlock.Table2D.TableParams)
                {
                    SetGroupSettingBlockDefault(relation, template);
                    return;
                }

                //[DRANONO main Group]下拉選項
                SetPreIndex(relation, template, OperatType.Update);

                //[Default Group Index]下拉選項
                SetDefaultIndex(relation, template, OperatType.Update);
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("DRANONOFolderPreDefaultGroupRule:AppliedInitialRule " + ex.StackTrace);
            }
        }

        /// <summary>
        /// [F03]Group資料Row移除值改變
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityBlockDatas"></param>
        /// <param name="relation"></param>
        private void AppliedGroupListRemoveRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, TemplateBase template)
        {
            try
            {
                // Delete mode: rows may now have different group keys, so SetPreIndex and
                // SetDefaultIndex re-find each old selection by its display text rather than by
                // its key.
                BlockData _folderBlock = GetFolderBlock(relation, template);
                if (null == _folderBlock.Table2D || null == _folderBlock.Table2D.TableParams)
                {
                    SetGroupSettingBlockDefault(relation, template);
                    return;
                }

                //[DRANONO main Group]下拉選項
                SetPreIndex(relation, template, OperatType.Delete);

                //[Default Group Index]下拉選項
                SetDefaultIndex(relation, template, OperatType.Delete);
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("DRANONOFolderPreDefaultGroupRule:AppliedFolderPreIndexRule " + ex.StackTrace);
            }
        }

        /// <summary>
        /// [F04]Folder名稱資訊改變
        /// </summary>
        public void AppliedFolderRule(ICollection<ParamBase> initiativeParamBases,
                                      ICollection<BlockData> passivityBlockDatas,
                                      ComplexLink relation,
                                      TemplateBase template,
                                      bool isDelete)
        {
            try
            {
                BlockData _folderBlock = GetFolderBlock(relation, template);
                if (null == _folderBlock.Table2D)
                {
                    return;
                }
                if (null == _folderBlock.Table2D.TableParams)
                {
                    SetGroupSettingBlockDefault(relation, template);
                    return;
                }

                // SetSelectFolder does not read the mode, and SetDefaultIndex treats Add and
                // Delete alike by matching the previous UiValue, so isDelete changes nothing in
                // these two calls.
                OperatType type = isDelete ? OperatType.Delete : OperatType.Add;
                SetSelectFolder(relation, template, type);  //[Select Folder]下拉選項
                DgnaFloderHelper.Instance.UpdateSelectedFolderIndexParamRange(template);
                // The per-folder main-group lists (SetPreIndex) are not rebuilt by this rule, only
                // Select Folder and Default Group Index.
                SetDefaultIndex(relation, template, type);  //[Default Group Index]下拉選項
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("DRANONOFolderPreDefaultGroupRule:AppliedFolderRule " + ex.StackTrace);
            }
        }

        /// <summary>
        /// [F05]Folder成員有更動
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityBlockDatas"></param>
        /// <param name="relation"></param>
        void AppliedFolderMemberRule(ICollection<ParamBase> initiativeParamBases,
                                     ICollection<BlockData> passivityBlockDatas,
                                     ComplexLink relation,
                                     BaseSourceArgs args,
                                     TemplateBase template,
                                     bool isDelete)
        {
            try
            {
                // Block and param ids are all resolved before the Table2D checks, so a missing
                // relation entry throws here and is logged.
                BlockData _folderBlock = GetFolderBlock(relation, template);
                int _indexPreDefaultGroup = GetParamId(relation, ParamId.IndexPreDefaultGroup, false);
                int _groupNameParamId = GetParamId(relation, ParamId.GroupNameParamId, true);

                int _groupIndexOfFolderParamId = GetParamId(relation, ParamId.GroupIndexOfFolder, false);
                int _staticGroupIDParamId = GetParamId(relation, ParamId.StaticGroupID, true);

                BlockData _groupsettingBlock = GetGroupSettingBlock(relation, template);
                int _selectedFolderIndex = GetParamId(relation, ParamId.SelectedFolderIndex, false);

                ParamBase _paramSelectedFolderIndex = _groupsettingBlock.Params.FirstOrDefault(x => x.Id == _selectedFolderIndex);
                //selected group
                int _defaultGroupIndex = GetParamId(relation, ParamId.DefaultGroupIndex, false);
                ParamBase _paramDefaultGroupIndex = _groupsettingBlock.Params.FirstOrDefault(x => x.Id == _defaultGroupIndex);

                if (null == _folderBlock.Table2D)
                {
                    return;
                }

                if (null == _folderBlock.Table2D.TableParams)
                {
                    SetGroupSettingBlockDefault(relation, template);
                    return;
                }

                // args is read through dynamic, so CurrentTable, its Name and its RowParams are
                // bound at run time; an args type lacking them raises a RuntimeBinderException,
                // which the catch logs.
                dynamic _obj = args;
                BlockData _groupBlockData = GetGroupBlock(relation, template);

                //[Attach Data]DRANONO main Group
                foreach (TableParam _folder in _folderBlock.Table2D.TableParams)
                {
                    if (null == _folder)
                    {
                        continue;
                    }
                    // A dictionary is built for each folder, but only the folder whose Name equals
                    // the changed table's Name goes on to be rebuilt; the others are skipped.
                    Dictionary<string, string> _dic = new Dictionary<string, string>();
                    _dic.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));
                    if (_folder.Name != _obj.CurrentTable.Name)
                    {
                        continue;
                    }
                    foreach (RowItemParam row in _folder.RowParams)
                    {
                        ParamBase _param = row.GetParamByParamId(_groupIndexOfFolderParamId);
                        // Each group index is added once; rows that repeat it, or whose group has
                        // no alias, add nothing.
                        if (null != _param && null != _param.Value && false == _dic.ContainsKey(_param.Value))
                        {
                            string _alias = GetGroupAlias(_groupBlockData, _param.Value, _groupNameParamId, _staticGroupIDParamId);
                            if (_alias != string.Empty)
                            {
                                _dic.Add(_param.Value, _alias);
                            }
                        }
                    }

                    List<ParamBase> attachData = _folder.AttachedData;
                    ParamBase _paramDranonoGroup = attachData.FirstOrDefault(x => x.Id == _indexPreDefaultGroup);
                    // The selection is kept by display text. For example, options
                    // {"-1":"None","4":"Alpha"} and a current UiValue "Alpha" give key "4", while
                    // a UiValue no longer listed gives "-1".
                    string pKey = _dic.ContainsValue(_paramDranonoGroup.UiValue) ? _dic.FirstOrDefault(x => x.Value == _paramDranonoGroup.UiValue).Key.ToString() : DefaultValue.ToString();
                    // The new range is applied before the value is written, the same order every
                    // setter in this class uses.
                    _paramDranonoGroup.SetRange(_dic);
                    _paramDranonoGroup.SetRamValue(pKey);
                }

                //[Default Group Index]下拉選項
                if (_paramSelectedFolderIndex.UiValue == _obj.CurrentTable.Name)
                {
                    dynamic _currentTable = _obj.CurrentTable;
                    Dictionary<string, string> _dic = new Dictionary<string, string>();
                    _dic.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));
                    // Rows come from the event's table rather than the folder block, so the list
                    // reflects the rows carried by args.
                    foreach (dynamic row in _currentTable.RowParams)
                    {
                        ParamBase _param = row.GetParamByParamId(_groupIndexOfFolderParamId);
                        if (null != _param && null != _param.Value && false == _dic.ContainsKey(_param.Value))
                        {
                            string _alias = GetGroupAlias(_groupBlockData, _param.Value, _groupNameParamId, _staticGroupIDParamId);
                            if (_alias != string.Empty)
                            {
                                _dic.Add(_param.Value, _alias);
                            }
                        }
                    }

                    // Same text-based restore as for the main-group param: a previous label still
                    // present keeps its new key, anything else becomes "-1".
                    string key = _dic.ContainsValue(_paramDefaultGroupIndex.UiValue) ? _dic.FirstOrDefault(x => x.Value == _paramDefaultGroupIndex.UiValue).Key.ToString() : DefaultValue.ToString();
                    _paramDefaultGroupIndex.SetRange(_dic);
                    _paramDefaultGroupIndex.SetRamValue(key);
                }
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("DRANONOFolderPreDefaultGroupRule:AppliedFolderPreIndexRule " + ex.StackTrace);
            }
        }

        /// <summary>
        /// [F06]Main區的Folder名稱改變
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityBlockDatas"></param>
        /// <param name="relation"></param>
        void AppliedFolderNameRule(ICollection<ParamBase> initiativeParamBases,
                                   ICollection<BlockData> passivityBlockDatas,
                                   ComplexLink relation,
                                   TemplateBase template = null)
        {
            try
            {
                // Only the Select Folder list is refreshed; group lists stay as they are.
                BlockData _folderBlock = GetFolderBlock(relation, template);
                if (null == _folderBlock.Table2D ||
                    null == _folderBlock.Table2D.TableParams)
                {
                    SetGroupSettingBlockDefault(relation, template);
                    return;
                }
                //回傳main區的Folder列表
                SetSelectFolder(relation, template, OperatType.Update); //[Select Folder]下拉選項
                DgnaFloderHelper.Instance.UpdateSelectedFolderIndexParamRange(template);
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("DRANONOFolderPreDefaultGroupRule:AppliedFolderNameRule " + ex.StackTrace);
            }
        }


        /// <summary>
        /// [F07]選擇Folder改變
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityBlockDatas"></param>
        /// <param name="relation"></param>
        void AppliedSelectedFolderRule(ICollection<ParamBase> initiativeParamBases,
                                       ICollection<BlockData> passivityBlockDatas,
                                       ComplexLink relation,
                                       TemplateBase template = null)
        {
            try
            {

                //select group list
                BlockData _groupSettingBlock = GetGroupSettingBlock(relation, template);
                int _selectedFolderIndex = GetParamId(relation, ParamId.SelectedFolderIndex, false);
                // Without a Select Folder param in the group-setting block, the rule does nothing.
                ParamBase _paramSelectedFolderIndex = _groupSettingBlock.Params.FirstOrDefault(x => x.Id == _selectedFolderIndex);
                if (_paramSelectedFolderIndex == null)
                {
                    return;
                }

                //Folder區塊
                int _index = 0;
                // The selected folder's Value must parse as an integer; a non-numeric value stops
                // the rule with nothing changed.
                if (!int.TryParse(_paramSelectedFolderIndex.Value, out _index))
                {
                    return;
                }
                // Only values below DgnaFloderHelper.StartFolderIndex are handled here; a value at
                // or above it returns with Default Group Index unchanged.
                if (_index >= DgnaFloderHelper.StartFolderIndex)
                {
                    return;
                }

                BlockData _folderBlock = GetFolderBlock(relation, template);
                int _groupNameParamId = GetParamId(relation, ParamId.GroupNameParamId, true);

                //group index
                int _groupIndexOfFolderParamId = GetParamId(relation, ParamId.GroupIndexOfFolder, false);
                //selected group
                int _defaultGroupIndex = GetParamId(relation, ParamId.DefaultGroupIndex, false);
                ParamBase _paramDefaultGroupIndex = _groupSettingBlock.Params.FirstOrDefault(x => x.Id == _defaultGroupIndex);

                int _staticGroupIDParamId = GetParamId(relation, ParamId.StaticGroupID, true);
                if (null == _folderBlock.Table2D)
                {
                    return;
                }

                // The dictionary is built before the TableParams check, but only used past it.
                Dictionary<string, string> _dic = new Dictionary<string, string>();
                _dic.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));
                if (null == _folderBlock.Table2D.TableParams)
                {
                    SetGroupSettingBlockDefault(relation, template);
                    return;
                }

                // The folder is found by the name shown in Select Folder (UiValue), not by the
                // parsed index.
                TableParam _folder = _folderBlock.Table2D.TableParams.FirstOrDefault(x => x.Name == _paramSelectedFolderIndex.UiValue);
                if (null == _folder)
                {
                    // No folder has that name: only None is offered and -1 is chosen.
                    _paramDefaultGroupIndex.SetRange(_dic);
                    _paramDefaultGroupIndex.SetRamValue(DefaultValue.ToString());
                    return;
                }

                BlockData _groupBlockData = GetGroupBlock(relation, template);
                // Collect the distinct group indexes used in the selected folder's rows, labelled
                // by alias; unlike SetDefaultIndex, no visibility filter is applied.
                foreach (RowItemParam row in _folder.RowParams)
                {
                    ParamBase _param = row.GetParamByParamId(_groupIndexOfFolderParamId);
                    if (null != _param && null != _param.Value && false == _dic.ContainsKey(_param.Value))
                    {
                        string _alias = GetGroupAlias(_groupBlockData, _param.Value, _groupNameParamId, _staticGroupIDParamId);
                        if (_alias != string.Empty)
                        {
                            _dic.Add(_param.Value, _alias);
                        }
                    }
                }
                //selected group
                _paramDefaultGroupIndex.SetRange(_dic);
                // After a folder change the choice always resets to -1, even when the previous
                // group is still offered, unlike SetDefaultIndex in Update mode.
                _paramDefaultGroupIndex.SetRamValue(DefaultValue.ToString());
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("DRANONOFolderPreDefaultGroupRule:AppliedSelectedFolderRule " + ex.StackTrace);
            }
        }

        #endregion

        #region SetDefault

        /// <summary>
        /// [DRANONO/DMO MODE Drop Down List]init
        /// </summary>
        private void SetGroupSettingBlockDefault(ComplexLink relation, TemplateBase template)
        {
            // Reduces Select Folder and Default Group Index to the single None option; only
            // Default Group Index also has its value reset to -1, and Select Folder's value is
            // left as it was.
            BlockData _groupSettingBlock = GetGroupSettingBlock(relation, template);
            int _selectedFolderIndex = GetParamId(relation, ParamId.SelectedFolderIndex, false);
            ParamBase _paramSelectedFolderIndex = _groupSettingBlock.Params.FirstOrDefault(x => x.Id == _selectedFolderIndex);
            int _defaultGroupIndex = GetParamId(relation, ParamId.DefaultGroupIndex, false);
            ParamBase _paramDefaultGroupIndex = _groupSettingBlock.Params.FirstOrDefault(x => x.Id == _defaultGroupIndex);

            // Both params must exist in the group-setting block, or nothing is changed.
            if (_paramSelectedFolderIndex == null || _paramDefaultGroupIndex == null)
            {
                return;
            }
            Dictionary<string, string> _dic = new Dictionary<string, string>();
            _dic.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));
            _paramSelectedFolderIndex.SetRange(_dic);
            _paramDefaultGroupIndex.SetRange(_dic);
            _paramDefaultGroupIndex.SetRamValue(DefaultValue.ToString());
        }

        /// <summary>
        /// For each folder, rebuilds the main-group drop-down in its attached data from the
        /// distinct group indexes in that folder's rows.
        /// </summary>
        private void SetPreIndex(ComplexLink relation, TemplateBase template, OperatType type = OperatType.Update)
        {
            BlockData _groupBlock = GetGroupBlock(relation, template);
            BlockData _folderBlock = GetFolderBlock(relation, template);
            int _indexPreDefaultGroup = GetParamId(relation, ParamId.IndexPreDefaultGroup, false);

            int _groupNameParamId = GetParamId(relation, ParamId.GroupNameParamId, true);
            int _groupIndexOfFolderParamId = GetParamId(relation, ParamId.GroupIndexOfFolder, false);
            int _staticGroupIDParamId = GetParamId(relation, ParamId.StaticGroupID, true);

            // TableParams must be non-null; F01, F02 and F03 check it before calling this.
            foreach (TableParam _folder in _folderBlock.Table2D.TableParams)
            {
                Dictionary<string, string> _dic = new Dictionary<string, string>();
                _dic.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));
                // A null folder entry is skipped and its attached data is left untouched.
                if (null != _folder)
                {
                    foreach (RowItemParam row in _folder.RowParams)
                    {
                        ParamBase _param = row.GetParamByParamId(_groupIndexOfFolderParamId);

                        // Each group index is listed once; rows repeating an index, and rows whose
                        // group has no alias, add nothing.
                        if (null != _param && null != _param.Value && false == _dic.ContainsKey(_param.Value))
                        {
                            string _alias = GetGroupAlias(_groupBlock, _param.Value, _groupNameParamId, _staticGroupIDParamId);
                            if (_alias != string.Empty)
                            {
                                _dic.Add(_param.Value, _alias);
                            }
                        }
                    }
                    List<ParamBase> attachData = _folder.AttachedData;
                    ParamBase _paramDranonoGroup = attachData.FirstOrDefault(x => x.Id == _indexPreDefaultGroup);
                    // The old display text is captured before the new range is applied, so Add and
                    // Delete can look the old choice up by text.
                    string preUiValue = _paramDranonoGroup.UiValue;
                    _paramDranonoGroup.SetRange(_dic);

                    // Example: old Value "5" shown as "Beta"; after a delete, "Beta" is now key
                    // "4". Delete mode picks "4", while Update mode keeps "5" only if "5" is still
                    // a key, otherwise -1.
                    if (type == OperatType.Add || type == OperatType.Delete)
                    {
                        string key = _dic.ContainsValue(preUiValue) ? _dic.FirstOrDefault(x => x.Value == preUiValue).Key.ToString() : DefaultValue.ToString();
                        _paramDranonoGroup.SetRamValue(key);
                    }
                    else if (!_dic.ContainsKey(_paramDranonoGroup.Value))
                    {
                        _paramDranonoGroup.SetRamValue(DefaultValue.ToString());
                    }
                    else
                    {
                        // The stored key is still an option, so it is written back unchanged.
                        _paramDranonoGroup.SetRamValue(_paramDranonoGroup.Value.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// [Default Group]下拉選項
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        /// 
        private void SetDefaultIndex(ComplexLink relation, TemplateBase template, OperatType type = OperatType.Update)
        {
            // Lists the groups used by the folder chosen in Select Folder, for the Default Group
            // Index param of the group-setting block.
            BlockData _folderBlock = GetFolderBlock(relation, template);
            BlockData _groupBlock = GetGroupBlock(relation, template);
            int _groupNameParamId = GetParamId(relation, ParamId.GroupNameParamId, true);
            int _groupIndexOfFolderParamId = GetParamId(relation, ParamId.GroupIndexOfFolder, false);
            BlockData _groupsettingBlock = GetGroupSettingBlock(relation, template);
            int _selectedFolderIndex = GetParamId(relation, ParamId.SelectedFolderIndex, false);
            ParamBase _paramSelectedFolderIndex = _groupsettingBlock.Params.FirstOrDefault(x => x.Id == _selectedFolderIndex);
            int _defaultGroupIndex = GetParamId(relation, ParamId.DefaultGroupIndex, false);
            ParamBase _paramDefaultGroupIndex = _groupsettingBlock.Params.FirstOrDefault(x => x.Id == _defaultGroupIndex);
            int _staticGroupIDParamId = GetParamId(relation, ParamId.StaticGroupID, true);
            Dictionary<string, string> _dic = new Dictionary<string, string>();
            _dic.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));

            // The folder is found by Select Folder's UiValue; the "-1"/None option is present
            // whatever follows.
            TableParam _folder = _folderBlock.Table2D.TableParams.FirstOrDefault(x => x.Name == _paramSelectedFolderIndex.UiValue);

            // No folder matches the shown name: only None is offered and -1 is set.
            if (null == _folder)
            {
                _paramDefaultGroupIndex.SetRange(_dic);
                _paramDefaultGroupIndex.SetRamValue(DefaultValue.ToString());
                return;
            }
            int count = 0;
            foreach (RowItemParam row in _folder.RowParams)
            {
                // Rows without a group value are skipped entirely.
                ParamBase _param = row.GetParamByParamId(_groupIndexOfFolderParamId);
                //項目3-1.G+S/Group Special/One Call Mode顯示，並且項目3-2.G+S/Group Special/One Call Mode設定為顯示+只讀時
                if (null != _param && null != _param.Value)
                {
                    //Group Special/One Call Mode
                    ParamBase groupSpecial = row.GetParamByParamId(VisiblityId);

                    // Visibility 為顯示+Readonly時，隱藏選項不須出現在下拉選單上
                    // 1 : 顯示 , 2: 顯示 + readonly, 3 : 隱藏
                    if (groupSpecial.Value.Equals("2"))
                    {
                        count += 1;
                    }
                    else
                    {
                        // Groups not shown read-only are added once each, labelled by alias;
                        // groups with no alias are left out.
                        if (!_dic.ContainsKey(_param.Value))
                        {
                            string _alias = GetGroupAlias(_groupBlock, _param.Value, _groupNameParamId, _staticGroupIDParamId);
                            if (_alias != string.Empty)
                            {
                                _dic.Add(_param.Value, _alias);
                            }
                        }
                    }
                }
            }

            // Old display text is kept for the Add/Delete lookup below, before SetRange replaces
            // the options.
            string preUiValue = _paramDefaultGroupIndex.UiValue;
            _paramDefaultGroupIndex.SetRange(_dic);
            // Add/Delete: the old choice is re-found by its label; for example, if "Alpha" moved
            // from key "3" to "2", the key becomes "2", and a label that is gone yields "-1".
            if (type == OperatType.Add || type == OperatType.Delete)
            {   //[main Group] Add/Delete row	
                string key = _dic.ContainsValue(preUiValue) ? _dic.FirstOrDefault(x => x.Value == preUiValue).Key.ToString() : DefaultValue.ToString();
                _paramDefaultGroupIndex.SetRamValue(key);
            }
            else if (!_dic.ContainsKey(_paramDefaultGroupIndex.Value))
            {
                // Update mode: a stored key that is no longer offered, for example a group whose
                // row has visibility "2", resets to -1.
                _paramDefaultGroupIndex.SetRamValue(DefaultValue.ToString());
            }
            else
            {
                _paramDefaultGroupIndex.SetRamValue(_paramDefaultGroupIndex.Value.ToString());
            }
            // Writes the param's text to the console, not to the log.
            Console.WriteLine(_paramDefaultGroupIndex.ToString()); ;
        }

        /// <summary>
        /// [select folder]下拉選項
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        private void SetSelectFolder(ComplexLink relation, TemplateBase template, OperatType type = OperatType.Update)
        {
            // Options are keyed by each folder's position in TableParams and shown by folder name.
            BlockData _groupsettingBlock = GetGroupSettingBlock(relation, template);
            int _selectedFolderIndex = GetParamId(relation, ParamId.SelectedFolderIndex, false);
            ParamBase _selected = _groupsettingBlock.Params.FirstOrDefault(x => x.Id == _selectedFolderIndex);

            ParamBase _preSelected = null;

            // Desc: 由於該相容性檔案有用到 Preselected Folder，所以判斷若是有就先調整preSelected
            if (relation.PassivityBlockCollection.Any(x => x.Index == 5))
            {
                // Passive entry Index 5 is the PreSelectedFolderIndex entry; without it only
                // Select Folder is updated.
                int _preSelectedFolderIndex = GetParamId(relation, ParamId.PreSelectedFolderIndex, false);
                _preSelected = _groupsettingBlock.Params.FirstOrDefault(x => x.Id == _preSelectedFolderIndex);
            }

            BlockData _folderBlock = GetFolderBlock(relation, template);
            Dictionary<string, string> _dic = new Dictionary<string, string>();
            //FRS601/407 Labled to main group screen
            _dic.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));
            // Keys are positions: with folders "A", "" and "B" the options are "0"→A and "2"→B; an
            // unnamed folder is skipped but still uses up a position.
            for(int index = 0; index < _folderBlock.Table2D.TableParams.Count; ++index)
            {
                string _folder = _folderBlock.Table2D.TableParams[index].Name;

                if (!string.IsNullOrEmpty(_folder))
                {
                    // Client希望不要顯示 StaticFolderID = 0 的資料
                    List<ParamBase> attachData = _folderBlock.Table2D.TableParams[index].AttachedData;
                    // Each folder's attached data is searched for the param whose id is the
                    // initiative entry at Index 67; folders where its Value is "0" are left out of
                    // the list.
                    ParamBase _attachFolderID = attachData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 67).ParamId);
                    if (_attachFolderID.Value.Equals("0") == false && _dic.ContainsKey(index.ToString()) == false)
                    {
                        _dic.Add(index.ToString(), _folder);
                    }
                }
            }

            string preUiValue = _selected.UiValue;

            //Selected和preSelected的值要同步
            _selected.SetRange(_dic);

            string seKey = string.Empty;
            // The selection is kept by display text: if folder "B" moves from position 2 to 1, the
            // key becomes "1", and a name no longer listed gives "-1". The mode argument is not
            // read, so every mode behaves the same.
            if (false == _dic.ContainsValue(preUiValue))
            {
                seKey = DefaultValue.ToString();
            }
            else
            {
                seKey = _dic.FirstOrDefault(x => x.Value == preUiValue).Key.ToString();
            }

            _selected.SetRamValue(seKey);

            if (_preSelected != null)
            {
                // The pre-selected param gets the same key as Select Folder, but its range is not
                // replaced here.
                _preSelected.SetRamValue(seKey);
            }

            // Writes the param's text to the console, not to the log.
            Console.WriteLine(_selected.ToString());
        }
        #endregion
    }
}
