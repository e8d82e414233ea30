/*
 * Keeps the combo-box ranges and selected values of a folder and group configuration in step with
 * each other: the group-setting block's selected folder and default group, each folder's
 * predefined default group, the predefined group folder and group call index of one-call rows, and
 * the group subscriber class folder. Calls enter through AppliedPassivityParamRule, which runs
 * AppliedPassivityBlockRule, which runs AppliedRuleType; that method dispatches on args.Source to
 * handler methods, and null args means an initial pass. The helpers share no fields. Each one
 * fetches the BlockData it needs again from BlockDataFactory, using the relation's index-keyed
 * entries, and changes parameters in place. Rebuilt range dictionaries are seeded with the key
 * "-1" mapped to the localized "None", which is also the fallback value. SetSelectFolder has to
 * run before SetDefaultIndex, because the latter finds the selected folder by its display name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DotNet.Language;
using DotNet.Log4Net.LogBuilder;
using DotNet.Serialize;
using DotNet.Utility;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;
using DBService;
using WELRITO.DataManager;
using CommonBase.BaseDefine;
using WELRITO.ComplexRule.Helpers.SimpleRule;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// Rule registered for the DRANONO product under link type 4005. The two overrides are the
    /// entry points. The private members hold no per-call state and re-read BlockData through the
    /// Get*Block helpers on each use.
    /// </summary>
    public class DRANONOFolderPreDefaultGroupRule : ComlpexRuleBase
    {
        /// <summary>
        /// Sentinel for the "None" choice. Written as the string "-1", it is the first key of the
        /// rebuilt option dictionaries. It is also the value a parameter falls back to when its old
        /// key or name is no longer offered.
        /// </summary>
        private const int DefaultValue = -1;
        private const int PredefinedGroupFolderDefaultValue = -1;
        private const int GroupCallIndexDefaultValue = -1;
        /// <summary>
        /// Parameter id left out of the initiative parameters that AppliedPassivityParamRule
        /// returns after a value change.
        /// </summary>
        private readonly int Folder_Visiblty = 154;
        private static int WorkModeDefaultValue = 255;
        private static int MsgTypeDefaultValue = 255;
        /// <summary>
        /// These are the index keys of the relation's configured entries, not parameter ids.
        /// GetParamId turns one into the parameter id stored under that index, looking in
        /// PassivityBlockCollection by default or in InitiativeParamCollection when asked. Other
        /// indexes, such as 66, 67, 110 and 131, are looked up inline with literal numbers.
        /// </summary>
        private enum ParamId
        {
            GroupNameParamId = 0, //GroupName
            IndexPreDefaultGroup = 1, //PreDefaultGroupFolderIndex
            DefaultGroupIndex = 2, //DefaultGroupIndex
            SelectedFolderIndex = 3, //SelectedFolderIndex
            GroupIndexOfFolder = 4,     //GroupListIndex
            PreSelectedFolderIndex = 5, //preSelectFolderIndex

            OneCallWorkMode = 6,    //Work Mode
            OneCallPredefinedGroupFolder = 7, //PredefinedGroupFolder
            OneCallGroupCallIndex = 8, //GroupCallIndex
            OneCallMessageType = 9,    //messageType

            OneCallDestinationAddressType = 10,    //DestinationAddressType

            GroupSubscriberClassFolderIndex = 12,    //Group Subscriber class Folder Index

            StaticGroupID = 101,    //GroupID
            StaticFolderID = 102,   //FolderIndex

            FavFolderRowID = 112,   //Fav Folder Row ID
            FavFolderAPID = 115,    //AP ID

            ParentFolderAPID = 69, //ParentFolderID
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.DRANONO;
        }

        public override Int32 GetLinkType()
        {
            // 4005 is the link type under which this rule is registered, together with the DRANONO
            // product type.
            return 4005;
        }

        /// <summary>
        /// 获取组的静态表
        /// </summary>
        private BlockData GetGroupBlock(ComplexLink relation, TemplateBase template)
        {
            // Resolves the block of the passivity entry with Index 0. FirstOrDefault returns null
            // when that index is not configured, and reading BlockId then throws a
            // NullReferenceException, which the callers' try blocks log. The folder, favourite,
            // group-setting, one-call and subscriber-class getters follow the same pattern with
            // indexes 1, 11, 2, 6 and 12.
            var groupBlock = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(y => y.Index == 0).BlockId, template);
            return groupBlock;
        }

        /// <summary>
        /// 获取组folder的静态表
        /// </summary>
        private BlockData GetFolderBlock(ComplexLink relation, TemplateBase template)
        {
            // Folder block: its Table2D holds one TableParam per folder. The TableParam's Name is
            // the folder's display name, its AttachedData holds per-folder settings, and its rows
            // list member groups.
            var folderBlock = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(y => y.Index == 1).BlockId, template);
            return folderBlock;
        }
        /// <summary>
        /// 获取组folder的静态表
        /// </summary>
        private BlockData GetFavouriteFolderBlock(ComplexLink relation, TemplateBase template)
        {
            // Favourite folders use the same table layout as the folder block. Their names and
            // their index-111 folder indexes are merged into the folder lists when the favourite
            // switch (initiative index 120) is "1".
            var folderBlock = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(y => y.Index == 11).BlockId, template);
            return folderBlock;
        }

        private BlockData GetGroupSettingBlock(ComplexLink relation, TemplateBase template)
        {
            // Group-setting block: its flat Params hold the selected-folder parameter and the
            // default-group parameter, which many handlers here read and rewrite.
            var groupSettingBlock = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(y => y.Index == 2).BlockId, template);
            return groupSettingBlock;
        }

        /// <summary>
        /// 获取组的DGNA动态表
        /// </summary>
        private BlockData GetDGNAGroupBlock(ComplexLink relation, TemplateBase template)
        {
            // The DGNA group table is optional. It is taken from initiative index 131, and null is
            // returned when that entry is absent, so callers test for null before use instead of
            // failing.
            InitiativeParam param = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 131);
            if (param == null)
            {
                return null;
            }

            var groupBlock = BlockDataFactory.Instance.FindBlockData(param.BlockId, template);
            return groupBlock;
        }

        /// <summary>
        /// 获取组folder的DGNA动态表
        /// </summary>
        private BlockData GetDGNAFolderBlock(ComplexLink relation, TemplateBase template)
        {
            // Same optional lookup for the DGNA folder block, through initiative index 132.
            // SetPreIndex skips DGNA folders when this returns null.
            InitiativeParam param = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 132);
            if (param == null)
            {
                return null;
            }

            var folderBlock = BlockDataFactory.Instance.FindBlockData(param.BlockId, template);
            return folderBlock;
        }

        /// <summary>
        /// Returns the ParamId of the entry whose Index equals the enum value. For example,
        /// ParamId.SelectedFolderIndex looks for Index 3 in PassivityBlockCollection. A missing
        /// entry makes the property access throw rather than return 0, because the initial 0 is
        /// replaced in both branches.
        /// </summary>
        private int GetParamId(ComplexLink relation, ParamId index, bool IsInitiative = false)
        {
            int paramId = 0;
            if (IsInitiative)
                paramId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)index).ParamId;
            else
                paramId = relation.PassivityBlockCollection.FirstOrDefault(y => y.Index == (int)index).ParamId;
            return paramId;
        }

        private ParamBase GetSelectedFolderIndexParam(BlockData blockData, int paramIndex)
        {
            // Returns the first block parameter whose Id matches, or null when none does.
            return blockData.Params.FirstOrDefault(x => x.Id == paramIndex);
        }

        /// <summary>
        /// 应用被动参数规则
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Returns null, not an empty list, when any input is null or empty. The args null test
            // comes later, after the block rule has already run.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            // These three blocks are what the block rule below works on. A passivity index that is
            // not configured throws here, before any rule runs.
            BlockData groupBlock = GetGroupBlock(relation, template);
            BlockData folderBlock = GetFolderBlock(relation, template);
            BlockData groupSettingblockData = GetGroupSettingBlock(relation, template);

            int _selectedFolderIndex = GetParamId(relation, ParamId.SelectedFolderIndex);
            var _paramSelectedFolderIndex = groupSettingblockData.Params.FirstOrDefault(x => x.Id == _selectedFolderIndex);
            int _defaultGroupIndex = GetParamId(relation, ParamId.DefaultGroupIndex);
            var _paramDefaultGroupIndex = groupSettingblockData.Params.FirstOrDefault(x => x.Id == _defaultGroupIndex);

            // Runs the range and value updates before the result is collected. The list is built
            // fresh, so blocks that AppliedPassivityBlockRule removes are removed from this
            // temporary list only. With null args this performs the initial pass, and the method
            // then returns null at the check below.
            AppliedPassivityBlockRule(initiativeParamBases, new List<BlockData>() { groupBlock, folderBlock, groupSettingblockData }, relation, args, template);

            List<ParamBase> resultDbParams = new List<ParamBase>();

            ParamBase parambase = null;
            int id = 0;

            // Null args: the initial pass has already run inside AppliedPassivityBlockRule, so
            // only null is returned.
            if (args == null)
            {
                return null;
            }

            // 如果是js回调
            if (args.Source == UpdateSource.JsChanged
                || args.Source == UpdateSource.RandomChanged
                || args.Source == UpdateSource.RowEnableChanged
                || args.Source == UpdateSource.RowButtonChanged
                || args.Source == UpdateSource.CustomeRuleOperate
                || args.Source == UpdateSource.AddEntity
            )
            {
                // For these table-level sources, args is read dynamically through CurrentTable.
                // When the table has attached data, the attached parameter matching the folder
                // entry (passivity Index 1) supplies id. An args type without CurrentTable raises
                // a RuntimeBinderException. Nothing is queued for the result on this path.
                dynamic e = args;
                TableParam table = e.CurrentTable;

                if (table!=null && table.AttachedData!=null)
                {
                    var bp = table.AttachedData;
                    parambase = bp.FirstOrDefault(x => x.Id == relation.PassivityBlockCollection.FirstOrDefault(y => y.Index == 1).ParamId);
                }

                if (parambase != null)
                {
                    id = parambase.Id;
                }
            }
            else if (args.Source == UpdateSource.ValueChanged)
            {
                // The changed parameter itself is queued for the result, except the parameter with
                // id 4648.
                var e = args as ValueChangedArgs;
                id = e.CurrentParamBase.Id;
                if (id != 4648) // 写入DB的时候如果写路径，文件太大加载不了
                {
                    resultDbParams.Add(e.CurrentParamBase);
                }
            }
            else if (args.Source == UpdateSource.RowValueChanged)
            {
                // The row event only records the parameter id. Nothing is queued, so the result
                // stays empty.
                var e = args as RowValueChangedArgs;
                id = e.ParamId;
            }

            // Initiative parameters are appended only when something was queued above, which in
            // this method happens on the ValueChanged path. Example: a change to parameter 500
            // with initiative parameters 154, 300 and 301 returns [500, 300, 301]. A List keeps
            // duplicates, so a changed parameter that is also an initiative parameter appears
            // twice. Other sources return an empty list.
            if (resultDbParams == null || resultDbParams.Any())
            {
                //获取所有的主动参数
                initiativeParamBases
                .Where(x => x.Id != Folder_Visiblty)
                .ToList()
                .ForEach(x =>
                {
                    resultDbParams.Add(x);
                });
            }

            return resultDbParams;
        }

        private IEnumerable<ParamBase> FindAttachParamsInTable(TemplateBase template, BlockData blockData, ParamBase parambase, IEnumerable<int> ids)
        {
            // Finds the folder table whose AttachedData contains the given parameter, then returns
            // that table's attached parameters whose Id is in ids. The Where is evaluated lazily.
            // A parameter that belongs to no table leaves currentTable null, and the next line
            // then throws.
            var currentTable = blockData.Table2D.TableParams.FirstOrDefault(x => x.AttachedData.Contains(parambase));
            var allPredefineGroup = currentTable.AttachedData.Where(x => ids.Contains(x.Id));
            return allPredefineGroup;
        }

        /// <summary>
        ///  应用被动参数集规则
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityBlockDatas"></param>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Returns null for missing or empty input. Otherwise it returns the same collection
            // instance after any removals.
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }

            //主静态表组管理关联表
            try
            {
                // All rule dispatch happens inside this try. An exception is logged with its stack
                // trace only and then swallowed, so the block removals below still run even when
                // an update stopped halfway.
                AppliedRuleType(initiativeParamBases, passivityBlockDatas, relation, args, template);
            }
            catch (Exception e)
            {
                Logger.Error("DRANONOFolderPreDefaultGroupRule:AppliedPassivityBlockRule " + e.StackTrace);
            }

            // The removals below apply only to direct value changes. Other sources get the
            // collection back unchanged.
            if (args is ValueChangedArgs)
            {
                var valueArgs = args as ValueChangedArgs;
                var currentParamBase = valueArgs.CurrentParamBase;

                //如果选择自定义模式，删除组隶属优先级表的显示
                if (currentParamBase.Id == 163 || currentParamBase.Id == 499)
                {
                    // Parameters 163 and 499 drop the blocks with ID 24 and 25 from the
                    // collection. The matches are copied with ToList first, because removing from
                    // the collection while a Where over it is being enumerated would throw
                    // InvalidOperationException.
                    var removeBlockddatas = passivityBlockDatas.Where(x =>x.ID == 25 || x.ID == 24).ToList();
                    foreach (var blockdata in removeBlockddatas)
                    {
                        passivityBlockDatas.Remove(blockdata);
                    }
                }

                //一键通联系人不支持DGNA ADHOC 组
                if (currentParamBase.Id == 4648)
                {
                    // A change to parameter 4648 drops the block with ID 843 in the same way.
                    var removeblockdatas = passivityBlockDatas.Where(x => x.ID == 843).ToList();
                    foreach (var blockdata in removeblockdatas)
                    {
                        passivityBlockDatas.Remove(blockdata);
                    }
                }

            }

            return passivityBlockDatas;
        }

        /// <summary>
        /// Get Group Alias,page display static groupID
        /// </summary>
        /// <param name="_groupBlock"></param>
        /// <param name="index"></param>
        /// <param name="aliasParamId"></param>
        /// <param name="StaticGroupIDParamId"></param>
        /// <returns></returns>
        private string GetGroupAlias(BlockData _groupBlock, string index, int aliasParamId, int StaticGroupIDParamId)
        {
            // Looks up a group's display name. It finds the first row of the group table whose ID
            // parameter (StaticGroupIDParamId) has a Value equal to index, then returns that row's
            // alias UiValue. The match is an exact string comparison, so index "5" finds Value "5"
            // but not "05". An empty string means not found, so callers treat a group whose alias
            // is itself empty as absent.
            var groupAlias = string.Empty;

            // A missing block, table or row list yields the empty string rather than an exception.
            if (_groupBlock == null || _groupBlock.Table == null || _groupBlock.Table.RowParams == null)
            {
                return groupAlias;
            }

            var rowParam = _groupBlock.Table.RowParams.FirstOrDefault(row =>
            {
                var staticGroupIDParam = row.GetParamByParamId(StaticGroupIDParamId);
                return staticGroupIDParam != null && staticGroupIDParam.Value == index;
            });
            if (rowParam == null)
            {
                return groupAlias;
            }

            var aliparam = rowParam.GetParamByParamId(aliasParamId);

            if (aliparam != null)
            {
                groupAlias = aliparam.UiValue;
            }

            return groupAlias;
        }

        /// <summary>
        /// Get DGNA Group Alias
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private string GetDGNAGroupAlias(ComplexLink relation, TemplateBase template, string index)
        {
            // DGNA groups keep their alias under initiative index 133 and their ID under index
            // 131, whose BlockId is also the DGNA group table. Both entries must be configured;
            // otherwise the empty string tells callers that no DGNA alias exists.
            InitiativeParam dgnaAliasGroupParam = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 133);
            InitiativeParam dgnaGroupMemberParam = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 131);
            if (dgnaAliasGroupParam == null || dgnaGroupMemberParam == null)
            {
                return string.Empty;
            }

            return GetGroupAlias(GetDGNAGroupBlock(relation, template), index, dgnaAliasGroupParam.ParamId, dgnaGroupMemberParam.ParamId);
        }

        /// <summary>
        /// 静态表文件夹模板不在json中，需要下来持久化到sqlite
        /// </summary>
        /// <param name="templateFolder"></param>
        /// <param name="_indexPreDefaultGroup"></param>
        private void SetAttachDataTemplate(List<ParamBase> templateFolder, int _indexPreDefaultGroup)
        {
            // Works on the folder table's AttachDataTemplate list. Only the parameter whose Id
            // equals the predefined-default-group id is touched. Its range becomes just "-1"
            // mapped to None, and a value outside that range is replaced by "-1". Other parameters
            // in the list are left as they are.
            foreach (ParamBase param in templateFolder)
            {
                if (param != null && param.Id == _indexPreDefaultGroup)
                {
                    var dic = new Dictionary<string, string>();
                    dic.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));
                    param.SetRange(dic);
                    if (!dic.ContainsKey(param.Value))
                    {
                        param.SetRamValue(DefaultValue.ToString(), false);
                    }
                }
            }
        }

        /// <summary>
        /// 应用静态表组关联规则
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityBlockDatas"></param>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        /// <param name="template"></param>
        private void AppliedRuleType(ICollection<ParamBase> initiativeParamBases,
            ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Dispatches on args.Source. The four blocks are resolved up front. The two DGNA
            // blocks may be null and are tested before use; the group and folder blocks are used
            // directly in the button branch.
            BlockData groupBlock = GetGroupBlock(relation, template);
            BlockData folderBlock = GetFolderBlock(relation, template);
            BlockData dgnaGroupBlock = GetDGNAGroupBlock(relation, template);
            BlockData dgnaFolderBlock = GetDGNAFolderBlock(relation, template);

            // No args means an initial pass, which rebuilds the lists through AppliedInitialRule.
            if (args == null)
            {
                AppliedInitialRule(initiativeParamBases, passivityBlockDatas, relation, template);
                return;
            }

            if (args.Source == UpdateSource.RowValueChanged) //组管理属变化
            {
                var rowArgs = args as RowValueChangedArgs;
                // Row edits are handled only when they come from the block of initiative index 0.
                // Row edits from other blocks change nothing here.
                if (args.GetBlockId() != relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId) //非组管理属
                {
                    return;
                }

                AppliedGroupRowValueChangedRule(initiativeParamBases, passivityBlockDatas, relation, args, template);
            }
            else if (args.Source == UpdateSource.EntityRowValueChanged) //文件夹联动属性表属性变化
            {
                // EntityRowValueChanged refreshes the predefined default groups, the default group
                // and the one-call group call indexes.
                AppliedFolderRowValueChangedRule(initiativeParamBases, passivityBlockDatas, relation, args, template);
            }
            else if (args.Source == UpdateSource.ValueChanged)
            {
                // The checks below are independent ifs, so a parameter id that matches several
                // indexes runs each matching handler in order. The branch for indexes 110, 116 and
                // 120 returns after its work, which skips the 135 and 136 checks.
                var eventArgs = args as ValueChangedArgs;
                if (eventArgs.CurrentParamBase == null)
                {
                    return;
                }
                // Initiative index 1 triggers the folder-name refresh, and index 2 the
                // default-group refresh for the selected folder. These lookups read ParamId
                // directly, so an index that is not configured throws, and the caller's try logs
                // it.
                if (eventArgs.CurrentParamBase.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId)
                {
                    AppliedFolderNameRule(initiativeParamBases, passivityBlockDatas, relation, template);
                }

                if (eventArgs.CurrentParamBase.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId)
                {
                    AppliedSelectedFolderRule(initiativeParamBases, passivityBlockDatas, relation, template);
                }

                // Indexes 67, 113 and 69 run the full refresh and then the default-group refresh.
                // AppliedInitialRule runs first so that AppliedSelectedFolderRule sees the rebuilt
                // selected-folder range.
                if (eventArgs.CurrentParamBase.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 67).ParamId ||
                    eventArgs.CurrentParamBase.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 113).ParamId ||
                    eventArgs.CurrentParamBase.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 69).ParamId) 
                {
                    AppliedInitialRule(initiativeParamBases, passivityBlockDatas, relation, template);
                    AppliedSelectedFolderRule(initiativeParamBases, passivityBlockDatas, relation, template);
                }

                // Indexes 110, 116 and 120 also rebuild the one-call predefined group folders and
                // group call indexes in Update mode, which keeps keys that still exist.
                if (eventArgs.CurrentParamBase.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 110).ParamId ||
                    eventArgs.CurrentParamBase.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 116).ParamId ||
                    eventArgs.CurrentParamBase.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 120).ParamId)
                {
                    AppliedInitialRule(initiativeParamBases, passivityBlockDatas, relation, template);
                    SetOneCallPredefinedGroupFolderInTable(relation, template, OperatType.Update);
                    SetOneCallGroupCallIndexInTable(relation, template, OperatType.Update);
                    return;
                }

                // Indexes 135 and 136 use ?., so an index that is not configured gives a null
                // int?. Comparing an int with null is false, so the branch is skipped instead of
                // throwing.
                if (eventArgs.CurrentParamBase.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 135)?.ParamId) 
                {
                    AppliedFolderNameRule(initiativeParamBases, passivityBlockDatas, relation, template);
                }

                if (eventArgs.CurrentParamBase.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 136)?.ParamId) 
                {
                    AppliedInitialRule(initiativeParamBases, passivityBlockDatas, relation, template);
                    AppliedSelectedFolderRule(initiativeParamBases, passivityBlockDatas, relation, template);
                }
            }
            else if (args.Source == UpdateSource.EntityChanged ||
                args.Source == UpdateSource.DeleteEntity ||
                args.Source == UpdateSource.ClearEntity ||
                args.Source == UpdateSource.AddEntity)
            {
                // Deleting or clearing an entity switches the helpers to Delete mode, which
                // re-selects entries by display name. Changes and additions use Update mode, which
                // keeps a key only if it is still offered.
                var isDelete = args.Source == UpdateSource.DeleteEntity || args.Source == UpdateSource.ClearEntity;
                AppliedFolderRule(initiativeParamBases, passivityBlockDatas, relation, template, isDelete);
            }
            else if (args.Source == UpdateSource.JsChanged ||
                args.Source == UpdateSource.RowButtonChanged ||
                args.Source == UpdateSource.CustomeRuleOperate ||
                args.Source == UpdateSource.OperateButtonChanged)
            {
                var blockId = args.GetBlockId();
                // Operate-button and custom-rule events count as deletions here, while JS and
                // row-button events count as updates. The block tests below are independent, so
                // one event can run several of them.
                var isDelete = args.Source == UpdateSource.OperateButtonChanged || args.Source == UpdateSource.CustomeRuleOperate;

                // Events from the group list table recompute the lists in Delete mode, so
                // selections follow group names rather than old keys.
                if (blockId == groupBlock.ID)
                {
                    AppliedGroupListRemoveRule(initiativeParamBases, passivityBlockDatas, relation, template);
                }

                if (blockId == folderBlock.ID)
                {
                    // Events from the folder table rebuild the option lists for the folder named
                    // by the event's CurrentTable.
                    AppliedFolderMemberRule(initiativeParamBases, passivityBlockDatas, relation, args, template, isDelete);
                }

                if ((dgnaFolderBlock != null && blockId == dgnaFolderBlock.ID) || (dgnaGroupBlock != null && blockId == dgnaGroupBlock.ID))
                {
                    // For DGNA group or folder events, the selected folder's display name is
                    // looked up among the tables of the DGNA folder block, and DgnaFloderHelper
                    // refreshes the default-group range from that table. When no DGNA table has
                    // that name, the static-folder lists are recomputed through
                    // AppliedGroupListRemoveRule.
                    var groupSettingBlock = GetGroupSettingBlock(relation, template);
                    int dgnaSelectedFolderIndexParam = GetParamId(relation, ParamId.SelectedFolderIndex);
                    var _paramSelectedFolderIndex = groupSettingBlock.Params.FirstOrDefault(x => x.Id == dgnaSelectedFolderIndexParam);
                    BlockData dgnaFolderBlockData = BlockDataFactory.Instance.FindBlockData(DgnaFloderHelper.DgnaFloderBlockId, template);
                    TableParam dgnaTable = dgnaFolderBlockData.Table2D.TableParams.FirstOrDefault(x => x.Name == _paramSelectedFolderIndex.UiValue);
                    DgnaFloderHelper.Instance.UpdateDefaultGroupParamRange(template, dgnaTable);
                    if (dgnaTable == null)
                    {
                        AppliedGroupListRemoveRule(initiativeParamBases, passivityBlockDatas, relation, template);
                    }
                }

                // Events from the favourite-folder block (initiative index 110) run the full
                // refresh and then update the one-call rows, in Delete mode when isDelete is true.
                if (blockId == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 110).BlockId)
                {
                    AppliedInitialRule(initiativeParamBases, passivityBlockDatas, relation, template);
                    AppliedSelectedFolderRule(initiativeParamBases, passivityBlockDatas, relation, template);
                    OperatType eventType = isDelete ? OperatType.Delete : OperatType.Update;
                    SetOneCallPredefinedGroupFolderInTable(relation, template, eventType);
                    SetOneCallGroupCallIndexInTable(relation, template, eventType);
                }
            }
        }

        /// <summary>
        /// Runs the full refresh, and the order of steps matters. SetSelectFolder rebuilds the
        /// selected-folder range before RefreshFolderAndGroup may clear a favourite selection. Both
        /// come before SetPreIndex and SetDefaultIndex, which read the selected folder's display
        /// name. Any exception is logged and swallowed.
        /// </summary>
        private void AppliedInitialRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, TemplateBase template = null)
        {
            try
            {
                BlockData folderBlockData = GetFolderBlock(relation, template);
                int _indexPreDefaultGroup = GetParamId(relation, ParamId.IndexPreDefaultGroup);
                List<ParamBase> templateFolder = folderBlockData.Table2D.AttachDataTemplate;

                // Resets the predefined-default-group entry of the attach-data template to None
                // before any folder is processed.
                SetAttachDataTemplate(templateFolder, _indexPreDefaultGroup);
                if (folderBlockData.Table2D == null)
                {
                    return;
                }

                // With no folder tables there is nothing to choose from, so the group-setting
                // lists and the one-call rows are reset to None.
                if (folderBlockData.Table2D.TableParams == null)
                {
                    SetGroupSettingBlockDefault(relation, template);
                    SetOneCallFolderGroupIndexDefault(relation, template);
                    return;
                }

                // All steps here use Update mode: a stored key is kept when it still appears in
                // the rebuilt range, and otherwise becomes "-1".
                SetSelectFolder(relation, template, OperatType.Update);
                RefreshFolderAndGroup(initiativeParamBases, relation, template);
                SetPreIndex(relation, template, OperatType.Update);
                SetDefaultIndex(relation, template, OperatType.Update);
                SetGroupSubscriberClassFolder(relation, template, OperatType.Update);
            }
            catch (Exception e)
            {
                Logger.Error("DRANONOFolderPreDefaultGroupRule:AppliedInitialRule " + e.StackTrace);
            }
        }

        /// <summary>
        /// Handles edits inside a folder's rows. It refreshes the predefined groups, the default
        /// group and the one-call group call indexes, but does not rebuild the selected-folder
        /// range.
        /// </summary>
        private void AppliedFolderRowValueChangedRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            BlockData folderBlockData = GetFolderBlock(relation, template);

            if (args == null)
            {
                return;
            }

            try
            {
                if (folderBlockData.Table2D == null || folderBlockData.Table2D.TableParams == null)
                {
                    SetGroupSettingBlockDefault(relation, template);
                    SetOneCallFolderGroupIndexDefault(relation, template);
                    return;
                }

                SetPreIndex(relation, template, OperatType.Update);
                SetDefaultIndex(relation, template, OperatType.Update);
                SetOneCallGroupCallIndexInTable(relation, template, OperatType.Update);
            }
            catch (Exception e)
            {
                Logger.Error("DRANONOFolderPreDefaultGroupRule:AppliedInitialRule " + e.StackTrace);
            }
        }

        /// <summary>
        /// Same steps as AppliedFolderRowValueChangedRule, used for row edits in the group list
        /// block. With null args it returns without changing anything.
        /// </summary>
        private void AppliedGroupRowValueChangedRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            BlockData folderBlockData = GetFolderBlock(relation, template);

            if (args == null)
            {
                return;
            }

            try
            {
                if (folderBlockData.Table2D == null || folderBlockData.Table2D.TableParams == null)
                {
                    SetGroupSettingBlockDefault(relation, template);
                    SetOneCallFolderGroupIndexDefault(relation, template);
                    return;
                }

                SetPreIndex(relation, template, OperatType.Update);
                SetDefaultIndex(relation, template, OperatType.Update);
                SetOneCallGroupCallIndexInTable(relation, template, OperatType.Update);
            }
            catch (Exception e)
            {
                Logger.Error("DRANONOFolderPreDefaultGroupRule:AppliedInitialRule " + e.StackTrace);
            }
        }

        /// <summary>
        /// Used after group-list changes. Delete mode makes SetPreIndex, SetDefaultIndex and the
        /// one-call step look up the previous display name in the new range. Example: the range
        /// {"-1": None, "3": Alpha, "4": Beta} with Beta selected is rebuilt as {"-1": None, "3":
        /// Beta}. Delete mode then selects "3", while Update mode would look for key "4" and fall
        /// back to "-1".
        /// </summary>
        private void AppliedGroupListRemoveRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<BlockData> passivityBlockDatas, ComplexLink relation, TemplateBase template)
        {
            try
            {
                BlockData folderBlockData = GetFolderBlock(relation, template);
                if (folderBlockData.Table2D == null || folderBlockData.Table2D.TableParams == null)
                {
                    SetGroupSettingBlockDefault(relation, template);
                    SetOneCallFolderGroupIndexDefault(relation, template);
                    return;
                }

                SetPreIndex(relation, template, OperatType.Delete);
                SetDefaultIndex(relation, template, OperatType.Delete);
                SetOneCallGroupCallIndexInTable(relation, template, OperatType.Delete);
            }
            catch (Exception e)
            {
                Logger.Error("DRANONOFolderPreDefaultGroupRule:AppliedFolderPreIndexRule " + e.StackTrace);
            }
        }

        /// <summary>
        /// Handles a folder entity being added, changed, deleted or cleared. A missing Table2D
        /// leaves everything untouched, and missing TableParams resets the lists to None. Otherwise
        /// isDelete chooses Delete or Update mode for the steps below, except SetPreIndex, which
        /// runs in Update mode here.
        /// </summary>
        private void AppliedFolderRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, TemplateBase template, bool isDelete)
        {

            try
            {
                BlockData folderBlockData = GetFolderBlock(relation, template);
                if (folderBlockData.Table2D == null)
                {
                    return;
                }

                if (folderBlockData.Table2D.TableParams == null)
                {
                    SetGroupSettingBlockDefault(relation, template);
                    SetOneCallFolderGroupIndexDefault(relation, template);
                }
                else
                {
                    OperatType eventType = isDelete ? OperatType.Delete : OperatType.Update;
                    // SetSelectFolder runs before RefreshFolderAndGroup and SetDefaultIndex, so
                    // both read the rebuilt selected-folder value.
                    SetSelectFolder(relation, template, eventType);
                    RefreshFolderAndGroup(initiativeParamBases, relation, template);
                    SetDefaultIndex(relation, template, eventType);
                    SetPreIndex(relation, template, OperatType.Update);
                    SetOneCallPredefinedGroupFolderInTable(relation, template, eventType);
                    SetOneCallGroupCallIndexInTable(relation, template, eventType);
                    SetGroupSubscriberClassFolder(relation, template, eventType);
                }
            }
            catch (Exception e)
            {
                Logger.Error("DRANONOFolderPreDefaultGroupRule:AppliedFolderRule " + e.StackTrace);
            }

        }

        /// <summary>
        /// Handles edits to one folder's member rows. It rebuilds the predefined-default-group
        /// range of the folder table named like the event's CurrentTable. If that folder is also
        /// the selected one, it rebuilds the default-group range the same way, and it then updates
        /// the one-call rows. Group names come from the static group table first and from the DGNA
        /// alias second.
        /// </summary>
        private void AppliedFolderMemberRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas
            , ComplexLink relation, BaseSourceArgs args, TemplateBase template, bool isDelete)
        {
            try
            {
                BlockData folderBlockData = GetFolderBlock(relation, template);
                int _indexPreDefaultGroup = GetParamId(relation, ParamId.IndexPreDefaultGroup);
                //组管理
                int groupVisibilityParamId = GetParamId(relation, ParamId.GroupNameParamId, true);
                // groupVisibilityParamId is passed to GetGroupAlias as the alias column, and
                // groupNameParamId selects the column of folder rows that holds a group ID.
                int groupNameParamId = GetParamId(relation, ParamId.GroupIndexOfFolder);
                int groupStaticGroupIDParamId = GetParamId(relation, ParamId.StaticGroupID, true);		//组static group ID
                BlockData groupSettingblockData = GetGroupSettingBlock(relation, template);
                int _selectedFolderIndex = GetParamId(relation, ParamId.SelectedFolderIndex);
                var _paramSelectedFolderIndex = groupSettingblockData.Params.FirstOrDefault(x => x.Id == _selectedFolderIndex);
                int _defaultGroupIndex = GetParamId(relation, ParamId.DefaultGroupIndex);
                var _paramDefaultGroupIndex = groupSettingblockData.Params.FirstOrDefault(x => x.Id == _defaultGroupIndex);

                if (folderBlockData.Table2D == null)
                {
                    return;
                }

                if (folderBlockData.Table2D.TableParams == null)
                {
                    SetGroupSettingBlockDefault(relation, template);
                    SetOneCallFolderGroupIndexDefault(relation, template);
                    return;
                }

                // args is read dynamically to reach CurrentTable. An args type without that member
                // throws a RuntimeBinderException, which the catch below logs.
                dynamic e = args;
                BlockData groupBlockData = GetGroupBlock(relation, template);
                foreach (TableParam tableParam in folderBlockData.Table2D.TableParams)
                {
                    if (tableParam != null)
                    {
                        Dictionary<string, string> dic = new Dictionary<string, string>();
                        dic.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));

                        // Only the table whose Name equals the edited table's name is rebuilt, so
                        // names act as the folder key here.
                        if (tableParam.Name == e.CurrentTable.Name)
                        {
                            foreach (var param in tableParam.RowParams)
                            {
                                var groupIndexOfFolder = param.GetParamByParamId(groupNameParamId);
                                // Rows without a group ID value are skipped, and rows whose
                                // index-66 parameter is "2" are left out of the options. The
                                // ContainsKey test stops a group listed twice in one folder from
                                // making Dictionary.Add throw.
                                if (groupIndexOfFolder != null && groupIndexOfFolder.Value != null)
                                {
                                    var eventType = param.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 66).ParamId);
                                    if (!eventType.Value.Equals("2")) //判断DGNA类型
                                    {
                                        if (!dic.ContainsKey(groupIndexOfFolder.Value))
                                        {
                                            // A static group alias wins. The DGNA alias is added
                                            // only when the static lookup found nothing for that
                                            // ID.
                                            string groupName = GetGroupAlias(groupBlockData, groupIndexOfFolder.Value, groupVisibilityParamId, groupStaticGroupIDParamId);
                                            if (groupName != string.Empty)
                                            {
                                                dic.Add(groupIndexOfFolder.Value, groupName);
                                            }

                                            groupName = GetDGNAGroupAlias(relation, template, groupIndexOfFolder.Value);
                                            if (groupName != string.Empty && !dic.ContainsKey(groupIndexOfFolder.Value))
                                            {
                                                dic.Add(groupIndexOfFolder.Value, groupName);
                                            }
                                        }
                                    }
                                }
                            }

                            var attach = tableParam.AttachedData;
                            var preDefaultGropFolderBase = attach.FirstOrDefault(x => x.Id == _indexPreDefaultGroup);
                            // The new key is chosen by the previous display name. With UiValue
                            // "Beta" and options {"-1": None, "7": Beta}, the value becomes "7";
                            // if Beta is no longer a member, it becomes "-1".
                            string preIndex = dic.ContainsValue(preDefaultGropFolderBase.UiValue) ? dic.FirstOrDefault(x => x.Value == preDefaultGropFolderBase.UiValue).Key.ToString() : DefaultValue.ToString();

                            //更新默认项
                            preDefaultGropFolderBase.SetRange(dic);
                            // The range is replaced before the value is written, and the written
                            // key comes from that same dictionary.
                            preDefaultGropFolderBase.SetRamValue(preIndex, false);
                        }
                    }
                }

                // The default-group parameter is rebuilt only when the edited folder is the
                // selected one. Edits to other folders leave it as it is.
                if (_paramSelectedFolderIndex.UiValue == e.CurrentTable.Name)
                {
                    dynamic table = e.CurrentTable;
                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    dic.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));

                    foreach (var param in table.RowParams)
                    {
                        ParamBase groupIndexOfFolder = param.GetParamByParamId(groupNameParamId);
                        if (groupIndexOfFolder != null && groupIndexOfFolder.Value != null)
                        {
                            ParamBase eventType = param.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 66).ParamId);
                            if (!eventType.Value.Equals("2")) //判断DGNA类型
                            {
                                if (!dic.ContainsKey(groupIndexOfFolder.Value))
                                {
                                    string groupName = GetGroupAlias(groupBlockData, groupIndexOfFolder.Value, groupVisibilityParamId, groupStaticGroupIDParamId);
                                    if (groupName != string.Empty)
                                    {
                                        dic.Add(groupIndexOfFolder.Value, groupName);
                                    }

                                    groupName = GetDGNAGroupAlias(relation, template, groupIndexOfFolder.Value);
                                    if (groupName != string.Empty && !dic.ContainsKey(groupIndexOfFolder.Value))
                                    {
                                        dic.Add(groupIndexOfFolder.Value, groupName);
                                    }
                                }
                            }
                        }
                    }

                    // Same name-based choice as for the folder above: the default group keeps its
                    // display name if that group is still in the folder, and otherwise falls back
                    // to "-1".
                    var preIndex = DefaultValue.ToString();
                    if (dic.ContainsValue(_paramDefaultGroupIndex.UiValue))
                    {
                        preIndex = dic.FirstOrDefault(x => x.Value == _paramDefaultGroupIndex.UiValue).Key.ToString();
                    }
                    else
                    {
                        preIndex = DefaultValue.ToString();
                    }
                    //更新默认项
                    _paramDefaultGroupIndex.SetRange(dic);
                    _paramDefaultGroupIndex.SetRamValue(preIndex, false);
                }

                // isDelete picks the mode for the one-call updates, which rebuild each matching
                // row's folder list and group call index list.
                OperatType eventType1 = isDelete ? OperatType.Delete : OperatType.Update;
                SetOneCallPredefinedGroupFolderInTable(relation, template, eventType1);
                SetOneCallGroupCallIndexInTable(relation, template, eventType1);
            }
            catch (Exception e)
            {
                Logger.Error("DRANONOFolderPreDefaultGroupRule:AppliedFolderPreIndexRule " + e.StackTrace);
            }
        }

        /// <summary>
        /// Runs after folder names (initiative index 1 or 135) change. It rebuilds the
        /// selected-folder range, applies the favourite cleanup, and refreshes the one-call
        /// predefined folders and subscriber-class folders in Update mode. The default-group range
        /// is not rebuilt here.
        /// </summary>
        private void AppliedFolderNameRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, TemplateBase template = null)
        {

            try
            {
                BlockData folderBlockData = GetFolderBlock(relation, template);
                if (folderBlockData.Table2D == null || folderBlockData.Table2D.TableParams == null)
                {
                    SetGroupSettingBlockDefault(relation, template);
                    SetOneCallFolderGroupIndexDefault(relation, template);
                    return;
                }

                SetSelectFolder(relation, template, OperatType.Update);
                RefreshFolderAndGroup(initiativeParamBases, relation, template);
                SetOneCallPredefinedGroupFolderInTable(relation, template, OperatType.Update);
                SetGroupSubscriberClassFolder(relation, template, OperatType.Update);
            }
            catch (Exception e)
            {
                Logger.Error("DRANONOFolderPreDefaultGroupRule:AppliedFolderNameRule " + e.StackTrace);
            }

        }

        /// <summary>
        /// Rebuilds the default-group range from the currently selected folder. It returns without
        /// change when the selected-folder parameter is missing or its Value does not parse as an
        /// int, so "-1" passes this check but a non-numeric value stops here.
        /// </summary>
        private void AppliedSelectedFolderRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, TemplateBase template = null)
        {
            try
            {
                BlockData groupSettingblockData = GetGroupSettingBlock(relation, template);
                int _selectedFolderIndex = GetParamId(relation, ParamId.SelectedFolderIndex);
                var _paramSelectedFolderIndex = groupSettingblockData.Params.FirstOrDefault(x => x.Id == _selectedFolderIndex);
                if (_paramSelectedFolderIndex == null)
                {
                    return;
                }

                int SelectedFolderIndex = 0;
                if (!int.TryParse(_paramSelectedFolderIndex.Value, out SelectedFolderIndex))
                {
                    return;
                }

                BlockData folderBlockData = GetFolderBlock(relation, template);
                int groupVisibilityParamId = GetParamId(relation, ParamId.GroupNameParamId, true);
                int groupNameParamId = GetParamId(relation, ParamId.GroupIndexOfFolder);
                int _defaultGroupIndex = GetParamId(relation, ParamId.DefaultGroupIndex);
                int groupStaticGroupIDParamId = GetParamId(relation, ParamId.StaticGroupID, true);		//组static group ID
                var _paramDefaultGroupIndex = groupSettingblockData.Params.FirstOrDefault(x => x.Id == _defaultGroupIndex);
                if (folderBlockData.Table2D == null)
                {
                    return;
                }

                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));
                if (folderBlockData.Table2D.TableParams == null)
                {
                    SetGroupSettingBlockDefault(relation, template);
                    SetOneCallFolderGroupIndexDefault(relation, template);
                    return;
                }

                // The folder is found by display name (UiValue), not by key. When no static folder
                // has that name, for example with None, a DGNA folder or a favourite folder
                // selected, SetDefaultIndex sets the range instead.
                var currentTable = folderBlockData.Table2D.TableParams.FirstOrDefault(x => x.Name == _paramSelectedFolderIndex.UiValue);
                if (currentTable == null)
                {
                    SetDefaultIndex(relation, template, OperatType.Update);
                    return;
                }

                BlockData groupBlockData = GetGroupBlock(relation, template);

                foreach (var param in currentTable.RowParams)
                {
                    var groupIndexOfFolder = param.GetParamByParamId(groupNameParamId);
                    if (groupIndexOfFolder != null && groupIndexOfFolder.Value != null)
                    {
                        var eventType = param.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 66).ParamId);
                        if (!eventType.Value.Equals("2")) //判断DGNA类型
                        {
                            if (!dic.ContainsKey(groupIndexOfFolder.Value))
                            {
                                string groupName = GetGroupAlias(groupBlockData, groupIndexOfFolder.Value, groupVisibilityParamId, groupStaticGroupIDParamId);
                                if (groupName != string.Empty)
                                {
                                    dic.Add(groupIndexOfFolder.Value, groupName);
                                }

                                groupName = GetDGNAGroupAlias(relation, template, groupIndexOfFolder.Value);
                                if (groupName != string.Empty && !dic.ContainsKey(groupIndexOfFolder.Value))
                                {
                                    dic.Add(groupIndexOfFolder.Value, groupName);
                                }
                            }
                        }
                    }
                }

                // The stored key is kept if it is still an option and otherwise becomes "-1".
                // Example: value "9" with options {"-1", "4", "9"} stays "9", and becomes "-1"
                // once group 9 leaves the folder.
                _paramDefaultGroupIndex.SetRange(dic);
                if (!dic.ContainsKey(_paramDefaultGroupIndex.Value))
                {
                    _paramDefaultGroupIndex.SetRamValue(DefaultValue.ToString(), false);
                }
                else
                {
                    _paramDefaultGroupIndex.SetRamValue(_paramDefaultGroupIndex.Value, false);
                }
            }
            catch (Exception e)
            {
                Logger.Error("DRANONOFolderPreDefaultGroupRule:AppliedSelectedFolderRule " + e.StackTrace);
            }

        }

        /// <summary>
        /// Fallback when there are no folder tables. Both group-setting parameters get a range
        /// holding only None, but only the default-group value is forced to "-1"; the
        /// selected-folder value is left as it is. If either parameter is missing, it returns
        /// without change.
        /// </summary>
        private void SetGroupSettingBlockDefault(ComplexLink relation, TemplateBase template)
        {
            BlockData groupSettingblockData = GetGroupSettingBlock(relation, template);
            var _selectedFolderIndex = GetParamId(relation, ParamId.SelectedFolderIndex);
            ParamBase _paramSelectedFolderIndex = groupSettingblockData.Params.FirstOrDefault(x => x.Id == _selectedFolderIndex);
            var _defaultGroupIndex = GetParamId(relation, ParamId.DefaultGroupIndex);
            var _paramDefaultGroupIndex = groupSettingblockData.Params.FirstOrDefault(x => x.Id == _defaultGroupIndex);
            if (_paramSelectedFolderIndex == null || _paramDefaultGroupIndex == null)
            {
                return;
            }

            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));
            _paramSelectedFolderIndex.SetRange(dic);
            _paramDefaultGroupIndex.SetRange(dic);
            _paramDefaultGroupIndex.SetRamValue(DefaultValue.ToString(), false);
        }

        /// <summary>
        /// Rebuilds the predefined-default-group option list of each folder. It first builds
        /// ID-to-name maps for static groups and, if a DGNA group table exists, for DGNA groups.
        /// Static folders may pick from both maps, while DGNA folders (initiative indexes 132, 134
        /// and 137) get only the DGNA map.
        /// </summary>
        private void SetPreIndex(ComplexLink relation, TemplateBase template, OperatType type = OperatType.Update)
        {
            BlockData groupBlockData = GetGroupBlock(relation, template);
            // Without a group table or a folder Table2D nothing is updated. The DGNA folder part
            // is skipped when that block or its Table2D is missing.
            if (groupBlockData == null || groupBlockData.Table == null)
            {
                return;
            }

            int staticGroupIDParamId = GetParamId(relation, ParamId.StaticGroupID, true);
            int groupNameParamId = GetParamId(relation, ParamId.GroupNameParamId, true);

            Dictionary<string, string> groupIDNames = GetGroupListTableGroupIdNames(groupBlockData.Table, staticGroupIDParamId, groupNameParamId);
            Dictionary<string, string> dgnaGroupIdNames = null;
            BlockData dgnaGroupBlockData = GetDGNAGroupBlock(relation, template);
            if (dgnaGroupBlockData != null && dgnaGroupBlockData.Table != null)
            {
                int dgnaGroupIDParamId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 131).ParamId;
                int dgnaGroupNameParamId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 133).ParamId;
                dgnaGroupIdNames = GetGroupListTableGroupIdNames(dgnaGroupBlockData.Table, dgnaGroupIDParamId, dgnaGroupNameParamId);
            }

            BlockData folderBlockData = GetFolderBlock(relation, template);
            if (folderBlockData == null || folderBlockData.Table2D == null)
            {
                return;
            }

            int groupListIndexParamId = GetParamId(relation, ParamId.GroupIndexOfFolder);
            int visibilityParamId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 66).ParamId;
            int preDefaultGroupParamId = GetParamId(relation, ParamId.IndexPreDefaultGroup);
            foreach (TableParam folder in folderBlockData.Table2D.TableParams)
            {
                UpdatePreDefaultGroupParam(folder, groupListIndexParamId, visibilityParamId, preDefaultGroupParamId, groupIDNames, dgnaGroupIdNames, type);
            }

            BlockData dgnaFolderBlockData = GetDGNAFolderBlock(relation, template);
            if (dgnaFolderBlockData == null || dgnaFolderBlockData.Table2D == null)
            {
                return;
            }

            int dgnaGroupListIndexParamId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 132).ParamId;
            int dgnaVisibilityParamId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 134).ParamId;
            int dgnaPreDefaultGroupParamId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 137).ParamId;
            foreach (TableParam folder in dgnaFolderBlockData.Table2D.TableParams)
            {
                UpdatePreDefaultGroupParam(folder, dgnaGroupListIndexParamId, dgnaVisibilityParamId, dgnaPreDefaultGroupParamId, null, dgnaGroupIdNames, type);
            }
        }

        /// <summary>
        /// Maps each row's group-ID Value to its name UiValue, skipping rows that lack either
        /// parameter. Two rows with the same ID Value make Dictionary.Add throw ArgumentException,
        /// which leaves SetPreIndex and reaches the caller's try block.
        /// </summary>
        private Dictionary<string, string> GetGroupListTableGroupIdNames(TableParam groupListTable, int groupIdParamId, int groupNameParamId)
        {
            Dictionary<string, string> staticGroupIDNames = new Dictionary<string, string>();
            foreach (RowItemParam row in groupListTable.RowParams)
            {
                ParamBase groupID = row.GetParamByParamId(groupIdParamId);
                ParamBase groupName = row.GetParamByParamId(groupNameParamId);
                if (groupID != null && groupName != null)
                {
                    staticGroupIDNames.Add(groupID.Value, groupName.UiValue);
                }
            }

            return staticGroupIDNames;
        }

        /// <summary>
        /// Rebuilds one folder's predefined-default-group parameter. The options are the member
        /// rows whose visibility Value is not "2". Each ID is named from the static map first and
        /// the DGNA map second, and IDs found in neither map are not offered. The parameter is
        /// switched to a combo box before its range is replaced.
        /// </summary>
        private void UpdatePreDefaultGroupParam(TableParam destTable, int groupIdParamId, int groupVisibilityParamId, int preDefaultGroupParamId
            , Dictionary<string, string> stataicGroupIdNames, Dictionary<string, string> dgnaGroupIdNames, OperatType type = OperatType.Update)
        {
            if (destTable == null)
            {
                return;
            }

            Dictionary<string, string> preDefaultValues = new Dictionary<string, string>();
            preDefaultValues.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));
            foreach (RowItemParam row in destTable.RowParams)
            {
                ParamBase groupIDParam = row.GetParamByParamId(groupIdParamId);
                ParamBase groupVisibility = row.GetParamByParamId(groupVisibilityParamId);
                if (groupIDParam == null || groupVisibility == null)
                {
                    continue;
                }

                if (!groupVisibility.Value.Equals("2") && groupIDParam.Value != null)
                {
                    if (stataicGroupIdNames != null && stataicGroupIdNames.ContainsKey(groupIDParam.Value))
                    {
                        preDefaultValues.Add(groupIDParam.Value, stataicGroupIdNames[groupIDParam.Value]);
                    }
                    else if (dgnaGroupIdNames != null && dgnaGroupIdNames.ContainsKey(groupIDParam.Value))
                    {
                        preDefaultValues.Add(groupIDParam.Value, dgnaGroupIdNames[groupIDParam.Value]);
                    }
                }
            }

            // The folder's attached parameter with the predefined-default-group id must exist. Its
            // display name is saved before the range changes, so that Add and Delete can look it
            // up.
            var preDefaultGropFolderBase = destTable.AttachedData.FirstOrDefault(p => p.Id == preDefaultGroupParamId);
            var preUiValue = preDefaultGropFolderBase.UiValue;
            preDefaultGropFolderBase.SetUiType(ParamUiType.Combox);
            preDefaultGropFolderBase.SetRange(preDefaultValues);
            // Add and Delete choose by previous display name, while Update keeps the numeric Value
            // when it is still a key. Example in Update mode: Value "12" with options {"-1", "5"}
            // becomes "-1", while "5" stays "5".
            if (type == OperatType.Add || type == OperatType.Delete)
            {
                string preDefaultIndex = preDefaultValues.ContainsValue(preUiValue) ?
                 preDefaultValues.FirstOrDefault(x => x.Value == preUiValue).Key.ToString() : DefaultValue.ToString();
                preDefaultGropFolderBase.SetRamValue(preDefaultIndex, false);
            }
            else
            {
                int tmpPreDefaultValue = DefaultValue;
                if (int.TryParse(preDefaultGropFolderBase.Value, out tmpPreDefaultValue) && !preDefaultValues.ContainsKey(tmpPreDefaultValue.ToString()))
                {
                    tmpPreDefaultValue = DefaultValue;
                }

                preDefaultGropFolderBase.SetRamValue(tmpPreDefaultValue.ToString(), false);
            }
        }

        /// <summary>
        /// Lists the groups in the selected favourite folder for the default-group range, and
        /// returns an empty dictionary when None ("-1") is selected. A row is used only if it has
        /// an integer row ID, a visibility other than "2", and a group type that maps to the
        /// current group block's ID: "0" maps to 12, "1" to 561, and anything else to 0.
        /// </summary>
        private Dictionary<string, string> GetFavouriteAPList(ComplexLink relation, TemplateBase template)
        {
            Dictionary<string, string> dicNew = new Dictionary<string, string>();
            BlockData FavouriteBlockData = GetFavouriteFolderBlock(relation, template);
            BlockData groupSettingblockData = GetGroupSettingBlock(relation, template);

            int _selectedFolderIndex = GetParamId(relation, ParamId.SelectedFolderIndex);
            var _paramSelectedFolderIndex = groupSettingblockData.Params.FirstOrDefault(x => x.Id == _selectedFolderIndex);
            if (_paramSelectedFolderIndex.Value == DefaultValue.ToString())
            {
                return dicNew;
            }

            // The favourite table is picked by the selected folder's display name.
            var currentTable = FavouriteBlockData.Table2D.TableParams.FirstOrDefault(x => x.Name == _paramSelectedFolderIndex.UiValue);
            BlockData groupBlockData = GetGroupBlock(relation, template);
            int groupVisibilityParamId = GetParamId(relation, ParamId.GroupNameParamId, true);
            int groupStaticGroupIDParamId = GetParamId(relation, ParamId.StaticGroupID, true);		//组static group ID

            foreach (var param in currentTable.RowParams)
            {
                var idparam = param.GetParamByParamId(GetParamId(relation, ParamId.FavFolderRowID, true));
                int id = 0;
                if (idparam == null || !int.TryParse(idparam.Value, out id))
                {
                    continue;
                }

                var visibilitieparam = param.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 113).ParamId);
                if (visibilitieparam.Value.Equals("2"))
                {
                    continue;
                }

                var GroupTypeParam = param.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 114).ParamId);
                int dgnaBlockId = 0;
                if (GroupTypeParam.Value == "0")
                {
                    dgnaBlockId = 12;
                }
                else if (GroupTypeParam.Value == "1")
                {
                    dgnaBlockId = 561;
                }

                if (groupBlockData.ID != dgnaBlockId)
                {
                    continue;
                }

                var groupAPIdParam = param.GetParamByParamId(GetParamId(relation, ParamId.FavFolderAPID, true));

                if (groupAPIdParam == null || groupAPIdParam.Value == null || dicNew.ContainsKey(groupAPIdParam.Value))
                {
                    continue;
                }

                // Static aliases are keyed by the AP ID and DGNA aliases by the row ID, so one row
                // can add both entries.
                string groupName = GetGroupAlias(groupBlockData, groupAPIdParam.Value, groupVisibilityParamId, groupStaticGroupIDParamId);
                if (groupName != string.Empty)
                {
                    dicNew.Add(groupAPIdParam.Value, groupName);
                }

                groupName = GetDGNAGroupAlias(relation, template, groupAPIdParam.Value);
                if (groupName != string.Empty)
                {
                    dicNew.Add(id.ToString(), groupName);
                }
            }
            return dicNew;
        }

        /// <summary>
        /// One-call variant. It returns row ID mapped to AP display value for visible rows of the
        /// favourite folder named by the given folder parameter, keeping only rows whose index-114
        /// value equals mode. An empty mode yields no entries. Example: mode "1" with rows {id 3,
        /// type "1", AP "Grp A"} and {id 4, type "0"} gives {3: "Grp A"}.
        /// </summary>
        private Dictionary<int, string> GetFavouriteAPListForOneCall(ComplexLink relation, TemplateBase template, ParamBase _paramSelectedFolderIndex, string mode = "")
        {
            Dictionary<int, string> dicNew = new Dictionary<int, string>();
            BlockData FavouriteBlockData = GetFavouriteFolderBlock(relation, template);
            if (_paramSelectedFolderIndex.Value == DefaultValue.ToString())
            {
                return dicNew;
            }

            var currentTable = FavouriteBlockData.Table2D.TableParams.FirstOrDefault(x => x.Name == _paramSelectedFolderIndex.UiValue);
            if (currentTable == null)
            {
                return dicNew;
            }

            foreach (var param in currentTable.RowParams)
            {
                var idparam = param.GetParamByParamId(GetParamId(relation, ParamId.FavFolderRowID, true));
                int id = 0;
                if (idparam == null || !int.TryParse(idparam.Value, out id))
                {
                    continue;
                }

                var visibilitieparam = param.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 113).ParamId);
                if (visibilitieparam.Value.Equals("2"))
                {
                    continue;
                }

                var worMode = param.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 114).ParamId);
                if (mode != "" && worMode.Value == mode && !dicNew.ContainsKey(id))
                {
                    var favid = param.GetParamByParamId(GetParamId(relation, ParamId.FavFolderAPID, true));
                    dicNew.Add(id, favid.UiValue);
                }
            }

            return dicNew;
        }

        /// <summary>
        /// Rebuilds the default-group range for the selected folder. A static folder supplies its
        /// member groups, as in AppliedSelectedFolderRule. Otherwise the name is looked up among
        /// the DGNA folder tables, whose range DgnaFloderHelper sets. If that also fails, favourite
        /// groups are offered when the favourite switch is "1", and only None otherwise.
        /// </summary>
        private void SetDefaultIndex(ComplexLink relation, TemplateBase template, OperatType type = OperatType.Update)
        {
            BlockData folderBlockData = GetFolderBlock(relation, template);
            BlockData groupBlockData = GetGroupBlock(relation, template);
            int groupNameParamId = GetParamId(relation, ParamId.GroupNameParamId, true);
            // groupVisibilityParamId holds the group-ID column of folder rows
            // (ParamId.GroupIndexOfFolder), and groupNameParamId is passed to GetGroupAlias as the
            // alias column.
            int groupVisibilityParamId = GetParamId(relation, ParamId.GroupIndexOfFolder);
            BlockData groupSettingblockData = GetGroupSettingBlock(relation, template);
            int _selectedFolderIndex = GetParamId(relation, ParamId.SelectedFolderIndex);
            var _paramSelectedFolderIndex = groupSettingblockData.Params.FirstOrDefault(x => x.Id == _selectedFolderIndex);
            int _defaultGroupIndex = GetParamId(relation, ParamId.DefaultGroupIndex);
            var _paramDefaultGroupIndex = groupSettingblockData.Params.FirstOrDefault(x => x.Id == _defaultGroupIndex);
            int groupStaticGroupIDParamId = GetParamId(relation, ParamId.StaticGroupID, true);      //组static group ID
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));
            var currentTable = folderBlockData.Table2D.TableParams.FirstOrDefault(x => x.Name == _paramSelectedFolderIndex.UiValue);
            if (currentTable == null)
            {
                // 如果为空说明是DGNAFolder的已分组DGNA，该表为静态表，需要特别处理
                BlockData dgnaFolderBlockData = BlockDataFactory.Instance.FindBlockData(DgnaFloderHelper.DgnaFloderBlockId, template);
                TableParam dgnaTable = dgnaFolderBlockData.Table2D.TableParams.FirstOrDefault(x => x.Name == _paramSelectedFolderIndex.UiValue);
                if (dgnaTable == null)
                {
                    InitiativeParam favouriteswitch = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 120);
                    var favSwitchControlBlock = BlockDataFactory.Instance.FindBlockData(favouriteswitch.BlockId, template);
                    var favSwitchControlParam = favSwitchControlBlock.Params.FirstOrDefault(x => x.Id == favouriteswitch.ParamId);
                    // The favourite switch is read from its own block (initiative index 120), and
                    // only "1" merges favourite groups into the range.
                    if (favSwitchControlParam.Value == "1")
                    {
                        List<KeyValuePair<string, string>> apidListfavList = GetFavouriteAPList(relation, template).ToList();
                        apidListfavList.ForEach(pair =>
                        {
                            dic.Add(pair.Key, pair.Value);
                        });
                    }
                    // Outside a static folder, the stored key is kept if it is offered and reset
                    // otherwise, whatever the type argument is.
                    _paramDefaultGroupIndex.SetRange(dic);
                    if (!dic.ContainsKey(_paramDefaultGroupIndex.Value))
                    {
                        _paramDefaultGroupIndex.SetRamValue(DefaultValue.ToString(), false);
                    }
                    else
                    {
                        _paramDefaultGroupIndex.SetRamValue(_paramDefaultGroupIndex.Value, false);
                    }
                }
                else
                {
                    DgnaFloderHelper.Instance.UpdateDefaultGroupParamRange(template, dgnaTable);
                }

                return;
            }

            foreach (var param in currentTable.RowParams)
            {
                var groupIndexOfFolder = param.GetParamByParamId(groupVisibilityParamId);
                if (groupIndexOfFolder != null && groupIndexOfFolder.Value != null)
                {
                    var eventType = param.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 66).ParamId);
                    if (!eventType.Value.Equals("2")) //判断DGNA类型
                    {
                        if (!dic.ContainsKey(groupIndexOfFolder.Value))
                        {
                            string groupName = GetGroupAlias(groupBlockData, groupIndexOfFolder.Value, groupNameParamId, groupStaticGroupIDParamId);
                            if (groupName != string.Empty)
                            {
                                dic.Add(groupIndexOfFolder.Value, groupName);
                            }

                            groupName = GetDGNAGroupAlias(relation, template, groupIndexOfFolder.Value);
                            if (groupName != string.Empty && !dic.ContainsKey(groupIndexOfFolder.Value))
                            {
                                dic.Add(groupIndexOfFolder.Value, groupName);
                            }
                        }
                    }
                }
            }

            // The previous display name is captured before SetRange so that Add and Delete can
            // re-select by name. Update keeps the key while it is still present.
            var preDefaultGroupIndex = _paramDefaultGroupIndex.UiValue;
            _paramDefaultGroupIndex.SetRange(dic);
            if (type == OperatType.Add || type == OperatType.Delete)
            {
                string preIndex;
                if (dic.ContainsValue(preDefaultGroupIndex))
                {
                    preIndex = dic.FirstOrDefault(x => x.Value == preDefaultGroupIndex).Key.ToString();
                }
                else
                {
                    preIndex = DefaultValue.ToString();
                }

                _paramDefaultGroupIndex.SetRamValue(preIndex, false);
            }
            else if (!dic.ContainsKey(_paramDefaultGroupIndex.Value))
            {
                _paramDefaultGroupIndex.SetRamValue(DefaultValue.ToString(), false);
            }
            else
            {
                _paramDefaultGroupIndex.SetRamValue(_paramDefaultGroupIndex.Value, false);
            }
            Console.WriteLine(_paramDefaultGroupIndex.ToString());
        }

        /// <summary>
        /// Returns true when some favourite folder's index parameter (initiative index 111) equals
        /// folderindex as a string. A favourite table without that parameter counts as "-1", so
        /// asking for "-1" returns true as soon as such a table exists.
        /// </summary>
        private bool FavouriteFolderContains(ComplexLink relation, TemplateBase template, string folderindex)
        {
            // 获取收藏夹表格
            BlockData favFolderBlockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 110).BlockId, template);
            for (int i = 0; i < favFolderBlockData.Table2D.TableParams.Count; i++)
            {
                var attachedData = favFolderBlockData.Table2D.TableParams[i].AttachedData;
                var parameter = attachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 111).ParamId);
                string tmp_id = parameter == null ? DefaultValue.ToString() : parameter.Value;
                if (tmp_id == folderindex)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Acts on favourite folders whose index equals folderindex. It removes from
        /// homeGroupParam's range the keys that match a row's index-112 value where the index-114
        /// value is "1", keeping "-1", and then resets the parameter to "-1". The index is parsed
        /// with int.Parse, so a non-numeric value throws FormatException.
        /// </summary>
        private void DeleteAllFavouriteGroup(ComplexLink relation, TemplateBase template, int folderindex, ParamBase homeGroupParam)
        {
            // 获取收藏夹表格
            BlockData favFolderBlockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 110).BlockId, template);
            for (int i = 0; i < favFolderBlockData.Table2D.TableParams.Count; i++)
            {
                var tableParam = favFolderBlockData.Table2D.TableParams[i];
                var attachedData = tableParam.AttachedData;
                var parameter = attachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 111).ParamId);
                int tmp_id = parameter == null ? DefaultValue : int.Parse(parameter.Value);
                if (tmp_id == folderindex)
                {
                    if (homeGroupParam.CollectionRange != null)
                    {
                        // The range is copied into a new dictionary and edited there. j advances
                        // only when an entry is kept, because removing an entry changes which pair
                        // ElementAt(j) returns. Example with keys "-1", "3" and "8", where "3" is
                        // a favourite group: j=0 keeps "-1", j=1 removes "3", then j=1 again keeps
                        // "8".
                        var dic = new Dictionary<string, string>(homeGroupParam.CollectionRange.Values);
                        int j = 0;
                        while (j < dic.Count)
                        {
                            KeyValuePair<string, string> pair = dic.ElementAt(j);
                            bool isFavouriteGroup = pair.Key != (-1).ToString() && tableParam.RowParams.Any(r =>
                                r.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 112).ParamId).Value.Equals(pair.Key)
                                && r.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 114).ParamId).Value.Equals("1"));
                            if (isFavouriteGroup)
                            {                                
                                dic.Remove(pair.Key);      //删除收藏夹包含的组
                            }
                            else
                            {
                                j++;        //非收藏夹包含的组,查找过的即跳过
                            }
                        }
                        homeGroupParam.SetRange(dic);
                    }

                    homeGroupParam.SetRamValue(DefaultValue.ToString(), false);
                }
            }
        }

        /// <summary>
        /// Acts only when the favourite switch (initiative index 120) is off. If the selected
        /// folder index is also a favourite folder index, each favourite folder index is removed
        /// from the selected-folder range, the selection is reset to "-1", and that folder's
        /// favourite groups are removed from the default-group range. A None or non-numeric
        /// selection returns without change.
        /// </summary>
        private void RefreshFolderAndGroup(ICollection<ParamBase> initiativeParamBases, ComplexLink relation, TemplateBase template)
        {
            WELRITO.Config.InitiativeParam favouriteswitch = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 120);
            var favSwitchControlParam = initiativeParamBases.FirstOrDefault(pb => pb.Id == favouriteswitch.ParamId);
            if (favSwitchControlParam.Value == "1")
            {
                // 如果收藏夹开关打开，则无需执行下面的逻辑
                return;
            }

            // tmp is the same switch parameter read a second time. The code goes on only when it
            // is "0", so values other than "0" and "1" also leave everything unchanged.
            var tmp = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 120 == x.Index).ParamId);
            if (tmp.Value == "0")
            {
                BlockData groupSettingblockData = GetGroupSettingBlock(relation, template);
                int _selectedFolderIndex = GetParamId(relation, ParamId.SelectedFolderIndex);
                ParamBase _paramSelectedFolderIndex = groupSettingblockData.Params.FirstOrDefault(x => x.Id == _selectedFolderIndex);
                int _defaultGroupIndex = GetParamId(relation, ParamId.DefaultGroupIndex);
                ParamBase _paramDefaultGroupIndex = groupSettingblockData.Params.FirstOrDefault(x => x.Id == _defaultGroupIndex);
                int SelectedFolderIndex = DefaultValue;
                if (!int.TryParse(_paramSelectedFolderIndex.Value, out SelectedFolderIndex))
                {
                    SelectedFolderIndex = DefaultValue;
                }

                if (SelectedFolderIndex == DefaultValue)
                {
                    return;
                }

                // 收藏夹中如果有选中的父级文件夹要删除
                if (FavouriteFolderContains(relation, template, SelectedFolderIndex.ToString()))
                {
                    if (_paramSelectedFolderIndex.CollectionRange != null)
                    {
                        var dic = new Dictionary<string, string>(_paramSelectedFolderIndex.CollectionRange.Values);
                        int j = 0;
                        while (j < dic.Count)
                        {
                            KeyValuePair<string, string> pair = dic.ElementAt(j);
                            if (FavouriteFolderContains(relation, template, pair.Key))
                            {
                                dic.Remove(pair.Key);
                            }
                            else
                            {
                                j++;
                            }
                        }
                        _paramSelectedFolderIndex.SetRange(dic);
                    }

                    _paramSelectedFolderIndex.SetRamValue(DefaultValue.ToString(), false);
                    DeleteAllFavouriteGroup(relation, template, SelectedFolderIndex, _paramDefaultGroupIndex);
                }
            }
        }

        /// <summary>
        /// Walks up the parent chain. A parent ID of "-1" means no parent and counts as visible.
        /// The parent is the folder whose index-152 attached value equals FatherID. If that
        /// folder's index-67 visibility is "0" the result is false; otherwise the check repeats
        /// with its index-151 parent. A parent ID that no folder carries returns true. Example: C
        /// under B under A under "-1", with B hidden, gives false.
        /// </summary>
        private bool CheckParentVisibility(ComplexLink relation, BlockData folderBlock, ParamBase FatherID)
        {
            if (FatherID.Value == DefaultValue.ToString())
            {
                return true;
            }

            var visibility = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 67);
            var parentfolderid = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 151);
            var folderid = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 152);
            foreach (var Folder in folderBlock.Table2D.TableParams)
            {
                var attach = Folder.AttachedData;
                var param1 = attach.FirstOrDefault(x => x.Id == folderid.ParamId);
                if (param1.Value == FatherID.Value)
                {
                    var attach2 = Folder.AttachedData;
                    var Visibilitykey = attach2.FirstOrDefault(x => x.Id == visibility.ParamId);
                    if (Visibilitykey.Value == "0")
                    {
                        return false;
                    }

                    var Parentfolderattach = Folder.AttachedData;
                    var Parentfolderkey = Parentfolderattach.FirstOrDefault(x => x.Id == parentfolderid.ParamId);
                    return CheckParentVisibility(relation, folderBlock, Parentfolderkey);
                }
            }
            return true;
        }

        /// <summary>
        /// Rebuilds the selected-folder range as folder index mapped to folder name. A static
        /// folder is offered when it is named, visible (index 67 not "0") and not under a hidden
        /// ancestor; for a repeated index the first folder is kept. DGNA folders are added when the
        /// selected-folder parameter is the one DgnaFloderHelper uses, and favourite folders when
        /// the switch is "1".
        /// </summary>
        private void SetSelectFolder(ComplexLink relation, TemplateBase template, OperatType type = OperatType.Update)
        {
            BlockData groupSettingblockData = GetGroupSettingBlock(relation, template);
            int _selectedFolderIndex = GetParamId(relation, ParamId.SelectedFolderIndex);
            ParamBase _paramSelectedFolderIndex = groupSettingblockData.Params.FirstOrDefault(x => x.Id == _selectedFolderIndex);
            ParamBase _paramPGFSelectedFolderIndex = null;
            // The pre-selected-folder parameter is optional. It exists only when passivity index 5
            // is configured, and then it mirrors the range and value chosen below.
            if (relation.PassivityBlockCollection.Any(x => x.Index == 5))
            {
                var _preSelectedFolderIndex = GetParamId(relation, ParamId.PreSelectedFolderIndex);
                _paramPGFSelectedFolderIndex = groupSettingblockData.Params.FirstOrDefault(x => x.Id == _preSelectedFolderIndex);
            }

            int _StaticFolderID = GetParamId(relation, ParamId.StaticFolderID, true);
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));
            BlockData folderBlockData = GetFolderBlock(relation, template);
            for (int i = 0; i < folderBlockData.Table2D.TableParams.Count; i++)
            {
                string folderName = folderBlockData.Table2D.TableParams[i].Name;
                if (!string.IsNullOrEmpty(folderName))
                {
                    var attachedData = folderBlockData.Table2D.TableParams[i].AttachedData;
                    var visibility = attachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 67).ParamId);
                    if (visibility == null || visibility.Value.Equals("0"))
                    {
                        continue;
                    }

                    var attachedparentdata = folderBlockData.Table2D.TableParams[i].AttachedData;
                    var parentfolderindex = attachedparentdata.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 151).ParamId);
                    if (!CheckParentVisibility(relation, folderBlockData, parentfolderindex))
                    {
                        continue;
                    }

                    var attach = folderBlockData.Table2D.TableParams[i].AttachedData;
                    var FolderStaticFolder = attach.FirstOrDefault(x => x.Id == _StaticFolderID);
                    // A folder without a static folder ID parameter is filed under "-1". That key
                    // already holds None, so ContainsKey keeps such a folder out of the list.
                    string StaticFolderIndex = FolderStaticFolder == null ? DefaultValue.ToString() : FolderStaticFolder.Value;
                    if (!dic.ContainsKey(StaticFolderIndex))
                    {
                        dic.Add(StaticFolderIndex, folderName);
                    }
                }
            }

            // 如果是DGNAFolder表的，静态表需要特殊处理，查表处理
            if (DgnaFloderHelper.SelectedFolderIndexParamId == _selectedFolderIndex)
            {
                var dgnaTableNameDic = DgnaFloderHelper.Instance.GetDgnaFloderTableNameDic(template);
                foreach (var a in dgnaTableNameDic)
                {
                    dic.Add(a.Key, a.Value);
                }
            }

            // 添加收藏夹文件夹
            WELRITO.Config.InitiativeParam favouriteswitch = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 120);
            var favSwitchControlBlock = BlockDataFactory.Instance.FindBlockData(favouriteswitch.BlockId, template);
            var favSwitchControlParam = favSwitchControlBlock.Params.FirstOrDefault(x => x.Id == favouriteswitch.ParamId);
            if (favSwitchControlParam.Value == "1")
            {
                BlockData favouriteFolderBlockData = GetFavouriteFolderBlock(relation, template);
                for (int i = 0; i < favouriteFolderBlockData.Table2D.TableParams.Count; i++)
                {
                    string folderName = favouriteFolderBlockData.Table2D.TableParams[i].Name;
                    if (!string.IsNullOrEmpty(folderName))
                    {
                        var attachedData = favouriteFolderBlockData.Table2D.TableParams[i].AttachedData;
                        var visibility = attachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 110).ParamId);
                        if (visibility == null || visibility.Value.Equals("0"))
                        {
                            continue;
                        }

                        var favAttach = favouriteFolderBlockData.Table2D.TableParams[i].AttachedData;
                        var favFolderIndex = favAttach.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 111).ParamId);
                        string folderAliasIndex = favFolderIndex == null ? DefaultValue.ToString() : favFolderIndex.Value;
                        if (!dic.ContainsKey(folderAliasIndex))
                        {
                            dic.Add(folderAliasIndex, folderName);
                        }
                    }
                }
            }

            // Add and Delete re-select by previous display name, while Update keeps the stored key
            // if it is still offered. Example: with "2" (Depot) selected and a rebuild giving
            // {"-1", "5": Depot}, Delete mode selects "5" but Update mode gives "-1".
            var preSelectedFolderIndex = _paramSelectedFolderIndex.UiValue;
            _paramSelectedFolderIndex.SetRange(dic);
            if (type == OperatType.Add || type == OperatType.Delete)
            {
                string index;
                if (dic.ContainsValue(preSelectedFolderIndex))
                {
                    index = dic.FirstOrDefault(x => x.Value == preSelectedFolderIndex).Key.ToString();
                }
                else
                {
                    index = DefaultValue.ToString();
                }

                _paramSelectedFolderIndex.SetRamValue(index, false);
                if (_paramPGFSelectedFolderIndex != null)
                {
                    _paramPGFSelectedFolderIndex.SetRange(dic);
                    _paramPGFSelectedFolderIndex.SetRamValue(index, false);
                }
            }
            else
            {
                if (!dic.ContainsKey(_paramSelectedFolderIndex.Value))
                {
                    _paramSelectedFolderIndex.SetRamValue(DefaultValue.ToString(), false);
                }
                else
                {
                    _paramSelectedFolderIndex.SetRamValue(_paramSelectedFolderIndex.Value, false);
                }

                if (_paramPGFSelectedFolderIndex != null)
                {
                    _paramPGFSelectedFolderIndex.SetRange(dic);
                    // In Update mode the mirror parameter receives the selected parameter's value
                    // after that value has been written, so both hold the same key.
                    _paramPGFSelectedFolderIndex.SetRamValue(_paramSelectedFolderIndex.Value, false);
                }
            }
            Console.WriteLine(_paramSelectedFolderIndex.ToString());
        }

        #region OneCall

        /// <summary>
        /// 获取组one call的静态表
        /// </summary>
        private BlockData GetOneCallBlock(ComplexLink relation, TemplateBase template)
        {
            // One-call table (passivity index 6). Its rows hold the work mode, predefined group
            // folder, group call index, message type and destination address type parameters that
            // the methods below read.
            var folderBlock = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(y => y.Index == 6).BlockId, template);
            return folderBlock;
        }

        /// <summary>
        /// Refreshes the predefined-group-folder choice of each one-call row whose work-mode Value
        /// equals relation.Mode as a string; rows of other modes are skipped. In Delete mode, a row
        /// whose current folder name is no longer offered is first reverted through
        /// UpdateRowValueHelper, and then its range and value are rebuilt.
        /// </summary>
        private void SetOneCallPredefinedGroupFolderInTable(ComplexLink relation, TemplateBase template, OperatType type = OperatType.Update)
        {
            BlockData onecallBlock = GetOneCallBlock(relation, template);
            int onecallPredefinedGroupFolder = GetParamId(relation, ParamId.OneCallPredefinedGroupFolder);
            int workModeId = GetParamId(relation, ParamId.OneCallWorkMode);
            for (int rowIndex = 0; rowIndex < onecallBlock.Table.RowParams.Count; rowIndex++)
            {
                var row = onecallBlock.Table.RowParams[rowIndex];
                var paramWorkMode = row.GetParamByParamId(workModeId);

                if (paramWorkMode.Value != relation.Mode.ToString())
                {
                    continue;
                }

                var paramPredefinedGroupFolder = row.GetParamByParamId(onecallPredefinedGroupFolder);
                if (type == OperatType.Delete)
                {
                    bool isNeedUpdatePredefinedGroup = IsNeedUpdateRow(relation, template, row, paramPredefinedGroupFolder.Id);
                    if (isNeedUpdatePredefinedGroup)
                    {
                        UpdateRowValueHelper.Instance.RevertRowValue(template, row);
                    }
                }

                SetOneCallPredefinedGroupFolder(relation, template, type, paramPredefinedGroupFolder);
            }
        }

        /// <summary>
        /// Returns true when the parameter's display name is not among the current predefined group
        /// folder names.
        /// </summary>
        private bool IsNeedUpdateRow(ComplexLink relation, TemplateBase template, RowItemParam row, int paramId, bool isContainDGNA = false)
        {
            var paramPredefinedGroupFolder = row.GetParamList().FirstOrDefault(x => x.Id == paramId);
            Dictionary<string, string> preGroupFolderNames = GetPredefinedGroupFolderList(relation, template, isContainDGNA);
            if (preGroupFolderNames.ContainsValue(paramPredefinedGroupFolder.UiValue))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Replaces the parameter's range with the folder list. Delete re-selects by previous
        /// display name, and other types keep the stored key when it is present and use "-1"
        /// otherwise. With isContainDGNA, the static part of the list holds only root folders, and
        /// DGNA folders are added.
        /// </summary>
        private void SetOneCallPredefinedGroupFolder(ComplexLink relation, TemplateBase template, OperatType type, ParamBase predefinedGroupFolderParamBase, bool isContainDGNA = false)
        {
            Dictionary<string, string> preGroupFolderNames = GetPredefinedGroupFolderList(relation, template, isContainDGNA);
            string preUiValue = predefinedGroupFolderParamBase.UiValue;
            predefinedGroupFolderParamBase.SetRange(preGroupFolderNames, false);

            if (type == OperatType.Delete)
            {
                string preDefaultIndex = preGroupFolderNames.ContainsValue(preUiValue) ?
                    preGroupFolderNames.FirstOrDefault(x => x.Value == preUiValue).Key.ToString() : DefaultValue.ToString();
                predefinedGroupFolderParamBase.SetRamValue(preDefaultIndex, false);
                return;
            }

            string index = predefinedGroupFolderParamBase.Value == DefaultValue.ToString() ? DefaultValue.ToString() : predefinedGroupFolderParamBase.Value;

            if (!preGroupFolderNames.ContainsKey(index))
            {
                predefinedGroupFolderParamBase.SetRamValue(DefaultValue.ToString(), false);
            }
            else
            {
                predefinedGroupFolderParamBase.SetRamValue(index.ToString(), false);
            }
        }

        /// <summary>
        /// Builds folder index mapped to name for the one-call and subscriber-class folder choices.
        /// Static folders are included when named and carrying a static folder ID, first one per
        /// index, without a visibility check. With isContainDGNA, only folders whose parent value
        /// is "-1" are kept and DGNA folders follow. Visible favourite folders are added when the
        /// switch is "1".
        /// </summary>
        private Dictionary<string, string> GetPredefinedGroupFolderList(ComplexLink relation, TemplateBase template, bool isContainDGNA = false)
        {
            BlockData folderBlockData = GetFolderBlock(relation, template);
            int StaticFolderID = GetParamId(relation, ParamId.StaticFolderID, true);
            int parentFolderID = GetParamId(relation, ParamId.ParentFolderAPID, true);
            Dictionary<string, string> dicNew = new Dictionary<string, string>();
            dicNew.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));
            for (int i = 0; i < folderBlockData.Table2D.TableParams.Count; i++)
            {
                string folderName = folderBlockData.Table2D.TableParams[i].Name;
                if (!string.IsNullOrEmpty(folderName))
                {
                    var attach = folderBlockData.Table2D.TableParams[i].AttachedData;
                    var param = attach.FirstOrDefault(x => x.Id == StaticFolderID);
                    if (param != null && !dicNew.ContainsKey(param.Value))
                    {
                        var attachedparentdata = folderBlockData.Table2D.TableParams[i].AttachedData;
                        var parentFolderIndex = attachedparentdata.FirstOrDefault(x => x.Id == parentFolderID);
                        if (isContainDGNA)
                        {
                            if (parentFolderIndex.Value != DefaultValue.ToString())
                            {
                                continue;
                            }
                        }

                        dicNew.Add(param.Value, folderName);
                    }
                }
            }

            WELRITO.Config.InitiativeParam favouriteswitch = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 120);
            var favSwitchControlBlock = BlockDataFactory.Instance.FindBlockData(favouriteswitch.BlockId, template);
            var favSwitchControlParam = favSwitchControlBlock.Params.FirstOrDefault(x => x.Id == favouriteswitch.ParamId);
            if (favSwitchControlParam.Value == "1")
            {
                BlockData favouriteFolderBlockData = GetFavouriteFolderBlock(relation, template);
                for (int i = 0; i < favouriteFolderBlockData.Table2D.TableParams.Count; i++)
                {
                    string folderName = favouriteFolderBlockData.Table2D.TableParams[i].Name;
                    if (!string.IsNullOrEmpty(folderName))
                    {
                        var attachedData = favouriteFolderBlockData.Table2D.TableParams[i].AttachedData;
                        var visibility = attachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 110).ParamId);
                        if (visibility == null || visibility.Value.Equals("0"))
                        {
                            continue;
                        }

                        var favAttach = favouriteFolderBlockData.Table2D.TableParams[i].AttachedData;
                        var favFolderIndex = favAttach.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 111).ParamId);
                        string folderAliasIndex = favFolderIndex == null ? DefaultValue.ToString() : favFolderIndex.Value;
                        if (!dicNew.ContainsKey(folderAliasIndex))
                        {
                            dicNew.Add(folderAliasIndex, folderName);
                        }
                    }
                }
            }

            if (isContainDGNA)
            {
                var dgnaTableNameDic = DgnaFloderHelper.Instance.GetDgnaFloderTableNameDic(template);
                foreach (var a in dgnaTableNameDic)
                {
                    dicNew.Add(a.Key, a.Value);
                }
            }

            return dicNew;
        }

        /// <summary>
        /// Refreshes the group-call-index choice of each one-call row that matches relation.Mode.
        /// The options come from the folder named by the row's own predefined group folder, which
        /// is passed in the paramSelectedFolderIndex position. In Delete mode, rows with a group
        /// call index that is no longer offered are reverted first. Afterwards, a row whose
        /// destination address type is not "0" and whose index is still "-1" is reverted too, and
        /// OneCallHelper.DealEnable is applied to rows whose destination address type is not "0".
        /// </summary>
        private void SetOneCallGroupCallIndexInTable(ComplexLink relation, TemplateBase template, OperatType type = OperatType.Update)
        {
            BlockData folderBlock = GetFolderBlock(relation, template);
            BlockData groupBlock = GetGroupBlock(relation, template);
            int groupNameParamId = GetParamId(relation, ParamId.GroupNameParamId, true);
            int groupIndexOfFolder = GetParamId(relation, ParamId.GroupIndexOfFolder);
            int groupStaticGroupIDParamId = GetParamId(relation, ParamId.StaticGroupID, true);      //组static group ID
            BlockData onecallBlock = GetOneCallBlock(relation, template);
            int onecallPredefinedGroupFolder = GetParamId(relation, ParamId.OneCallPredefinedGroupFolder);
            int onecallGroupCallIndex = GetParamId(relation, ParamId.OneCallGroupCallIndex);
            int workModeId = GetParamId(relation, ParamId.OneCallWorkMode);
            int destinationAddressTypeId = GetParamId(relation, ParamId.OneCallDestinationAddressType);
            for (int rowIndex = 0; rowIndex < onecallBlock.Table.RowParams.Count; rowIndex++)
            {
                var row = onecallBlock.Table.RowParams[rowIndex];
                var paramWorkMode = row.GetParamByParamId(workModeId);
                if (paramWorkMode.Value != relation.Mode.ToString())
                {
                    continue;
                }

                var paramPredefinedGroupFolder = row.GetParamByParamId(onecallPredefinedGroupFolder);
                var paramGroupCallIndex = row.GetParamByParamId(onecallGroupCallIndex);

                if (type == OperatType.Delete)
                {
                    bool isNeedUpdateRow = IsNeedOneCallGroupCallIndex(folderBlock, groupBlock, groupNameParamId, groupIndexOfFolder, groupStaticGroupIDParamId, paramPredefinedGroupFolder, paramGroupCallIndex, relation, template, paramWorkMode.Value);
                    if (isNeedUpdateRow)
                    {
                        UpdateRowValueHelper.Instance.RevertRowValue(template, row);
                    }
                }

                SetOneCallGroupCallIndex(type, folderBlock, groupBlock, groupNameParamId, groupIndexOfFolder,
                    groupStaticGroupIDParamId, paramPredefinedGroupFolder, paramGroupCallIndex, relation, template, paramWorkMode.Value);
                var paramDestinationAddressType = row.GetParamByParamId(destinationAddressTypeId);
                if (paramDestinationAddressType.Value != "0" && paramGroupCallIndex.Value == DefaultValue.ToString())
                {
                    UpdateRowValueHelper.Instance.RevertRowValue(template, row);
                }
                int onecallMessageType = GetParamId(relation, ParamId.OneCallMessageType);
                var paramMessageType = row.GetParamByParamId(onecallMessageType);
                if (paramDestinationAddressType.Value != "0")
                {
                    OneCallHelper.DealEnable(paramWorkMode, paramPredefinedGroupFolder, paramGroupCallIndex, paramMessageType);
                }
            }
        }

        /// <summary>
        /// Returns true when the row's current group call index display name is not among the
        /// options for its folder.
        /// </summary>
        private bool IsNeedOneCallGroupCallIndex(BlockData folderBlock, BlockData groupBlock,
            int groupNameParamId, int groupIndexOfFolder, int groupStaticGroupIDParamId,
            ParamBase paramSelectedFolderIndex, ParamBase paramDefaultGroupIndex, ComplexLink relation = null, TemplateBase template = null, string mode = "")
        {
            TableParam currentTable;
            Dictionary<string, string> preGroupIndexNames = GetOneCallGroupCallIndexList(folderBlock,
                groupBlock, groupNameParamId, groupIndexOfFolder, groupStaticGroupIDParamId,
                paramSelectedFolderIndex, paramDefaultGroupIndex, out currentTable, relation, template, mode);

            if (preGroupIndexNames.ContainsValue(paramDefaultGroupIndex.UiValue))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Applies the same selection rules as SetOneCallPredefinedGroupFolder to the group call
        /// index. Delete matches by previous display name, and other types keep an offered key or
        /// fall back to "-1".
        /// </summary>
        private void SetOneCallGroupCallIndex(OperatType type, BlockData folderBlock, BlockData groupBlock,
            int groupNameParamId, int groupIndexOfFolder, int groupStaticGroupIDParamId,
            ParamBase paramSelectedFolderIndex, ParamBase paramDefaultGroupIndex, ComplexLink relation = null, TemplateBase template = null, string mode = "")
        {
            TableParam currentTable;
            Dictionary<string, string> preGroupIndexNames = GetOneCallGroupCallIndexList(folderBlock,
                groupBlock, groupNameParamId, groupIndexOfFolder, groupStaticGroupIDParamId,
                paramSelectedFolderIndex, paramDefaultGroupIndex, out currentTable, relation, template, mode);

            string preUiValue = paramDefaultGroupIndex.UiValue;
            paramDefaultGroupIndex.SetRange(preGroupIndexNames, false);
            if (type == OperatType.Delete)
            {
                string preDefaultIndex = preGroupIndexNames.ContainsValue(preUiValue) ?
                    preGroupIndexNames.FirstOrDefault(x => x.Value == preUiValue).Key.ToString() : DefaultValue.ToString();
                paramDefaultGroupIndex.SetRamValue(preDefaultIndex, false);
            }
            else
            {
                string index = paramDefaultGroupIndex.Value == DefaultValue.ToString() ?
                    DefaultValue.ToString() : paramDefaultGroupIndex.Value;

                if (!preGroupIndexNames.ContainsKey(index))
                {
                    paramDefaultGroupIndex.SetRamValue(DefaultValue.ToString(), false);
                }
                else
                {
                    paramDefaultGroupIndex.SetRamValue(index.ToString(), false);
                }
            }
            Console.WriteLine(paramDefaultGroupIndex.ToString());
        }
        /// <summary>
        /// Builds the options for a one-call group call index. First come the member groups of the
        /// folder table named by the folder parameter's UiValue, with the static alias before the
        /// DGNA alias and rows whose index-66 value is "2" left out. Favourite groups of the same
        /// mode follow when relation and template are given and the switch is "1". currentTable is
        /// null when no static folder has that name.
        /// </summary>
        private Dictionary<string, string> GetOneCallGroupCallIndexList(BlockData folderBlock,
            BlockData groupBlock, int groupNameParamId, int groupIndexOfFolder, int groupStaticGroupIDParamId,
            ParamBase paramSelectedFolderIndex, ParamBase paramDefaultGroupIndex, out TableParam currentTable, ComplexLink relation = null, TemplateBase template = null, string mode = "")
        {
            Dictionary<string, string> dicNew = new Dictionary<string, string>();
            dicNew.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));
            currentTable = folderBlock.Table2D.TableParams.FirstOrDefault(x => x.Name == paramSelectedFolderIndex.UiValue);
            if (currentTable != null)
            {
                foreach (var param in currentTable.RowParams)
                {
                    var groupIndex = param.GetParamByParamId(groupIndexOfFolder);
                    if (groupIndex != null && groupIndex.Value != null)
                    {
                        var eventType = param.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 66).ParamId);
                        if (!eventType.Value.Equals("2")) //判断DGNA类型
                        {
                            if (!dicNew.ContainsKey(groupIndex.Value))
                            {
                                string groupName = GetGroupAlias(groupBlock, groupIndex.Value, groupNameParamId, groupStaticGroupIDParamId);
                                if (groupName != string.Empty)
                                {
                                    dicNew.Add(groupIndex.Value, groupName);
                                }

                                groupName = GetDGNAGroupAlias(relation, template, groupIndex.Value);
                                if (groupName != string.Empty && !dicNew.ContainsKey(groupIndex.Value))
                                {
                                    dicNew.Add(groupIndex.Value, groupName);
                                }
                            }
                        }
                    }
                }
            }

            //Home group中替换为收藏夹的组
            if (relation != null && template != null)
            {
                WELRITO.Config.InitiativeParam favouriteswitch = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 120);
                var favSwitchControlBlock = BlockDataFactory.Instance.FindBlockData(favouriteswitch.BlockId, template);
                var favSwitchControlParam = favSwitchControlBlock.Params.FirstOrDefault(x => x.Id == favouriteswitch.ParamId);
                if (favSwitchControlParam.Value == "1")
                {
                    List<KeyValuePair<int, string>> fvPairs = GetFavouriteAPListForOneCall(relation, template, paramSelectedFolderIndex, mode).ToList<KeyValuePair<int, string>>();
                    fvPairs.ForEach(pair =>
                    {
                        dicNew.Add(pair.Key.ToString(), pair.Value);
                    });
                }
            }

            return dicNew;
        }

        /// <summary>
        /// Fallback when there are no folder tables. Each one-call row, whatever its mode, gets an
        /// empty predefined-folder range and a group-call range holding None, and its group call
        /// index is set to "-1". The None entry is added to the dictionary only after the first
        /// SetRange call.
        /// </summary>
        private void SetOneCallFolderGroupIndexDefault(ComplexLink relation, TemplateBase template)
        {
            BlockData onecallBlock = GetOneCallBlock(relation, template);
            int onecallPredefinedGroupFolder = GetParamId(relation, ParamId.OneCallPredefinedGroupFolder);
            int onecallGroupCallIndex = GetParamId(relation, ParamId.OneCallGroupCallIndex);
            foreach (var row in onecallBlock.Table.RowParams)
            {
                var paramPredefinedGroupFolder = row.GetParamByParamId(onecallPredefinedGroupFolder);
                var paramGroupCallIndex = row.GetParamByParamId(onecallGroupCallIndex);
                Dictionary<string, string> all = new Dictionary<string, string>();
                paramPredefinedGroupFolder.SetRange(all, true);
                all.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));
                paramGroupCallIndex.SetRange(all, true);
                paramGroupCallIndex.SetRamValue(DefaultValue.ToString(), false);
            }
        }
        #endregion

        #region Group Subscriber class
        /// <summary>
        /// 获取用户等级配置表的静态表
        /// </summary>
        private BlockData GetGroupSCBlock(ComplexLink relation, TemplateBase template)
        {
            // Group subscriber class table, passivity index 12.
            var groupSCBlock = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(y => y.Index == 12).BlockId, template);
            return groupSCBlock;
        }

        /// <summary>
        /// 设置 组用户等级文件夹
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        /// <param name="type"></param>
        private void SetGroupSubscriberClassFolder(ComplexLink relation, TemplateBase template, OperatType type = OperatType.Update)
        {
            // Runs only when relation.Mode is 0. The table's DataTemplate parameter, then each
            // row's folder-index parameter, is rebuilt with isContainDGNA set, which offers root
            // static folders, favourites and DGNA folders. Delete mode reverts rows whose folder
            // name is no longer offered.
            if ("0" != relation.Mode.ToString())
            {
                return;
            }

            BlockData groupSCBlock = GetGroupSCBlock(relation, template);
            int GroupSubscriberClassFolderIndex = GetParamId(relation, ParamId.GroupSubscriberClassFolderIndex);
            ParamBase GroupSCFolderIndexParam = groupSCBlock.Table.DataTemplate.GetParamByParamId(GroupSubscriberClassFolderIndex);

            if (GroupSCFolderIndexParam != null)
            {
                SetOneCallPredefinedGroupFolder(relation, template, type, GroupSCFolderIndexParam, true);
            }

            for (int rowIndex = 0; rowIndex < groupSCBlock.Table.RowParams.Count; rowIndex++)
            {
                var row = groupSCBlock.Table.RowParams[rowIndex];
                ParamBase paramgroupSCFolderIndex = row.GetParamByParamId(GroupSubscriberClassFolderIndex);
                if (type == OperatType.Delete)
                {
                    bool isNeedUpdatePredefinedGroup = IsNeedUpdateRow(relation, template, row, paramgroupSCFolderIndex.Id, true);
                    if (isNeedUpdatePredefinedGroup)
                    {
                        UpdateRowValueHelper.Instance.RevertRowValue(template, row);
                    }
                }

                SetOneCallPredefinedGroupFolder(relation, template, type, paramgroupSCFolderIndex, true);
            }
        }
        #endregion
    }
}
