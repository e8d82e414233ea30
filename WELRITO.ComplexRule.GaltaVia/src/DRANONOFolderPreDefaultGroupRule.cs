/*
 * Keeps the folder, pre-defined group and default-group drop-downs of a group-call configuration
 * in step with the group lists, folder tables, favourite lists and one-button call table they
 * depend on. The two overrides are the entry points: AppliedPassivityParamRule first runs
 * AppliedPassivityBlockRule, which hands the update source to AppliedRuleType; that method picks
 * one or more Applied*Rule handlers and then prunes the returned block list. Each handler rebuilds
 * value-to-name ranges, most of them starting with "-1" mapped to the localized "None", and then
 * re-selects a value, writing -1 when the old choice is no longer offered. Blocks and parameter
 * ids are looked up again through the relation on every call, so nothing is carried between calls
 * in fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using LogBuilder = DotNet.Log4Net.LogBuilder;
using WELRITO.ComplexRule.Helpers.SimpleRule;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// GROUP_CALL 预定义群组业务规则
    /// </summary>
    public class DRANONOFolderPreDefaultGroupRule : ComlpexRuleBase
    {
        /// <summary>
        /// Parameter id 154 is left out when AppliedPassivityParamRule copies the initiative
        /// parameters into its result list.
        /// </summary>
        private readonly int Folder_Visiblty = 154;
        #region
        /// <summary>
        /// Key of the "None" entry in the selected-folder, default-group and one-call group-index
        /// ranges, and the value written when the previous choice has dropped out of a rebuilt
        /// range.
        /// </summary>
        private const int DefaultValue = -1;
        /// <summary>
        /// Key of the "None" entry in predefined-group and predefined-folder ranges;
        /// SetAttachDataTemplate and SetOneCallPredefinedGroupFolder also fall back to it.
        /// </summary>
        private const int PredefinedGroupFolderDefaultValue = -1;
        /// <summary>
        /// Compared against the one-call group index value in SetOneCallGroupCallIndex before that
        /// value is checked against the rebuilt range.
        /// </summary>
        private const int GroupCallIndexDefaultValue = -1;
        private static int WorkModeDefaultValue = 255;
        private static int MsgTypeDefaultValue = 255;
        #endregion

        /// <summary>
        /// Values are matched against the Index field of entries in the relation's
        /// InitiativeParamCollection or PassivityBlockCollection, not against parameter ids;
        /// GetParamId turns them into real parameter ids, so ids can differ between relations while
        /// these positions stay fixed.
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
            OneCallMessageType = 9,
            OneCallDestinationAddressType = 10,
            GroupSubscriberClassFolderIndex = 12,
            StaticGroupID = 101,
            StaticFolderID = 102,
            FavFolderRowID = 112,
            FavFolderAPID = 115,
            ParentFolderAPID = 69,
        }

        #region Constructor

        #endregion

        #region 抽象方法实现

        /// <summary>
        /// Product type this rule is registered for in the rule base.
        /// </summary>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.DRANONO;
        }

        public override int GetLinkType()
        {
            return 4005;
        }

        #region 获取关联的Block

        /// <summary>
        /// 关联的群组信息 Block
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        private BlockData GetGroupBlock(ComplexLink relation, TemplateBase template)
        {
            // Resolves the passive entry whose Index is GroupNameIndex to a block in the given
            // template; FirstOrDefault returns null when the relation has no such entry, and
            // reading BlockId then throws NullReferenceException, so the relation must carry this
            // entry.
            return BlockDataFactory.Instance.FindBlockData(
                                                        relation.PassivityBlockCollection.FirstOrDefault
                                                        (y => y.Index == (int)GroupCallIndex.GroupNameIndex).BlockId
                                                       , template);
        }

        /// <summary>
        /// Same lookup as GetGroupBlock but for the PredefinedGroupFolder entry; the block it
        /// returns holds one folder table per folder in Table2D.TableParams, and most handlers read
        /// it.
        /// </summary>
        private BlockData GetFolderBlock(ComplexLink relation, TemplateBase template)
        {
            return BlockDataFactory.Instance.FindBlockData(
                                                        relation.PassivityBlockCollection.FirstOrDefault
                                                        (y => y.Index == (int)GroupCallIndex.PredefinedGroupFolder).BlockId
                                                       , template);
        }

        /// <summary>
        /// Favourite folder block, read only by SetSelectFolder and GetPredefinedGroupFolderList
        /// when the favourite-list switch is "1".
        /// </summary>
        private BlockData GetFavouriteFolderBlock(ComplexLink relation, TemplateBase template)
        {
            return BlockDataFactory.Instance.FindBlockData(
                                                        relation.PassivityBlockCollection.FirstOrDefault
                                                        (y => y.Index == (int)GroupCallIndex.FavouriteAPList).BlockId
                                                       , template);
        }

        /// <summary>
        /// Group-setting block that owns the selected-folder and default-group parameters rewritten
        /// throughout the class.
        /// </summary>
        private BlockData GetGroupSettingBlock(ComplexLink relation, TemplateBase template)
        {
            return BlockDataFactory.Instance.FindBlockData(
                                                        relation.PassivityBlockCollection.FirstOrDefault
                                                        (y => y.Index == (int)GroupCallIndex.GroupSetting).BlockId
                                                       , template);
        }

        /// <summary>
        /// Unlike the passive lookups above, the DGNA group entry is taken from the initiative
        /// collection and is optional: a missing entry yields null, which SetPreIndex,
        /// GetGroupAlias and AppliedRuleType test for before use.
        /// </summary>
        private BlockData GetDGNAGroupBlock(ComplexLink relation, TemplateBase template)
        {
            InitiativeParam dgnaGroupIDName = relation.InitiativeParamCollection.FirstOrDefault
                                     (y => y.Index == (int)GroupCallIndex.DGNAGroupIDName);

            return dgnaGroupIDName == null ? null : BlockDataFactory.Instance.FindBlockData(dgnaGroupIDName.BlockId, template); ;
        }

        /// <summary>
        /// Optional DGNA folder block, resolved the same way as GetDGNAGroupBlock; null when the
        /// relation has no DGNAPredefinedGroupFolderIndex entry.
        /// </summary>
        private BlockData GetDGNAFolderBlock(ComplexLink relation, TemplateBase template)
        {
            InitiativeParam dgnaPredefinedGroupFolderIndex = relation.InitiativeParamCollection.FirstOrDefault
                                     (y => y.Index == (int)GroupCallIndex.DGNAPredefinedGroupFolderIndex);

            return dgnaPredefinedGroupFolderIndex == null ? null : BlockDataFactory.Instance.FindBlockData(dgnaPredefinedGroupFolderIndex.BlockId, template); ;
        }

        /// <summary>
        /// 获取ParamId
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="index"></param>
        /// <param name="IsInitiative">是否是主动参数</param>
        /// <returns></returns>
        private int GetParamId(ComplexLink relation, ParamId index, bool IsInitiative = false)
        {
            // IsInitiative chooses which collection is searched; the entry is matched on Index and
            // its ParamId returned. For example, GetParamId(relation, ParamId.DefaultGroupIndex)
            // takes the passive entry with Index 2 and returns its ParamId. A missing entry makes
            // FirstOrDefault return null and the ParamId read throws.
            int paramID = 0;
            if (IsInitiative)
            {
                paramID = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)index).ParamId;
            }
            else
            {
                paramID = relation.PassivityBlockCollection.FirstOrDefault(y => y.Index == (int)index).ParamId;
            }
            return paramID;
        }
        #endregion

        /// <summary>
        /// 更新预定义群组和组呼prefix代码参数
        /// </summary>
        /// <param name="initiativeParamBases">主动参数</param>
        /// <param name="passivityParamBases">被动参数默认值</param>
        /// <param name="relation">生成的规则</param>
        /// <param name="args">触发的参数</param>
        /// <param name="template">当前模板</param>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Returns null without touching any block when an input is null or either parameter
            // collection is empty.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                !initiativeParamBases.Any() || !passivityParamBases.Any())
                return null;

            // These lookups run before the args null test below, so a relation missing the group,
            // folder or group-setting entries throws here even on the initialization path.
            var groupBlock = this.GetGroupBlock(relation, template);
            var folderBlock = this.GetFolderBlock(relation, template);
            BlockData groupSettingBlock = this.GetGroupSettingBlock(relation, template);

            int _paramSelectedFolderIndex = GetParamId(relation, ParamId.SelectedFolderIndex);
            ParamBase paramSelectedFolderIndex =
                groupSettingBlock.Params.FirstOrDefault(x => x.Id == _paramSelectedFolderIndex);

            int _paramDefaultGroupIndex = GetParamId(relation, ParamId.DefaultGroupIndex);
            ParamBase paramDefaultGroupIndex =
                groupSettingBlock.Params.FirstOrDefault(x => x.Id == _paramDefaultGroupIndex);

            //被动参数的应用
            this.AppliedPassivityBlockRule(initiativeParamBases,
                                          new List<BlockData>() { groupBlock, folderBlock, groupSettingBlock },
                                          relation, args, template);

            // Filled only by the ValueChanged branch below; for every other source the list stays
            // empty.
            List<ParamBase> resultDbParams = new List<ParamBase>();

            //获取下装表的数据
            ParamBase workMode = null;
            // AppliedPassivityBlockRule has already run by now, so with null args the
            // initialization in AppliedRuleType still takes effect even though the caller gets
            // null back.
            if (args == null) return null;
            // Table-level sources carry the affected table on the args object;
            // TableRowDataSourceChanged is listed here as well as in AppliedRuleType's folder
            // branch.
            if (args.Source == UpdateSource.DownloadTableRow ||
                args.Source == UpdateSource.DownloadTable ||
                args.Source == UpdateSource.VerifyDownloadTable ||
                args.Source == UpdateSource.TableRowAdd ||
                args.Source == UpdateSource.TableRowDelete ||
                args.Source == UpdateSource.TableRowDataSourceChanged)
            {
                // The args types for these sources are read through dynamic, so CurrentTable is
                // bound at run time and a type without that member throws RuntimeBinderException.
                dynamic o = args;
                TableParam currentTable = o.CurrentTable;
                if (currentTable != null && currentTable.AttachedData != null)
                {
                    //接收行参数的值
                    workMode = currentTable.AttachedData.FirstOrDefault
                        (x => x.Id == relation.PassivityBlockCollection.FirstOrDefault(y => y.Index == (int)GroupCallIndex.PredefinedGroupFolder).ParamId);
                }
                if (workMode != null)
                {
                    var paramid = workMode.Id;
                }
            }

            //修改行的值
            else if (args.Source == UpdateSource.ValueChanged)
            {
                // The changed parameter is returned unless its id is 4648; the same id makes
                // AppliedPassivityBlockRule drop block 843.
                var currentParamBase = (args as ValueChangedArgs).CurrentParamBase;
                if (currentParamBase.Id != 4648)
                {
                    resultDbParams.Add(currentParamBase);
                }
            }
            else if (args.Source == UpdateSource.RowValueChanged)
            {
                var paramid = (args as RowValueChangedArgs).ParamId;
            }


            // The initiative parameters, minus id 154, are appended only when the ValueChanged
            // branch put the changed parameter in first, so for other sources the returned list is
            // empty.
            if (resultDbParams == null || resultDbParams.Any())
            {
                initiativeParamBases.Where(x => x.Id != Folder_Visiblty).ToList().ForEach(x => resultDbParams.Add(x));
            }
            return resultDbParams;
        }

        /// <summary>
        /// Finds the first table of the block's Table2D whose attached data contains the given
        /// parameter and returns those attached parameters whose ids are in ids; if no table
        /// contains it, FirstOrDefault yields null and reading AttachedData throws.
        /// </summary>
        private IEnumerable<ParamBase> FindAttachParamsInTable(TemplateBase template, BlockData blockData, ParamBase parambase, IEnumerable<int> ids)
        {
            return blockData.Table2D.TableParams.FirstOrDefault(x =>
                                        x.AttachedData.Contains(parambase))
                                                .AttachedData.Where(x => ids.Contains(x.Id));
        }

        /// <summary>
        /// 获得选中文件夹参数
        /// </summary>
        /// <param name="blockData"></param>
        /// <param name="paramIndex"></param>
        /// <returns></returns>
        private ParamBase GetSelectedFolderIndexParam(BlockData blockData, int paramIndex)
        {
            return blockData.Params.FirstOrDefault(x => x.Id == paramIndex);
        }

        /// <summary>
        /// 设置预定义群组和组呼prefix代码参数
        /// </summary>
        /// <param name="initiativeParamBases">主动参数</param>
        /// <param name="passivityBlockDatas">被动Block</param>
        /// <param name="relation">生成的规则</param>
        /// <param name="args">参数</param>
        /// <param name="template">当前模板</param>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Same guard as AppliedPassivityParamRule: null or empty inputs return null and no
            // rule is applied.
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any()
               || !passivityBlockDatas.Any())
                return null;

            //初始化
            try
            {
                // A failure inside the dispatcher is only logged with its stack trace, so the
                // pruning below and the return still happen.
                this.AppliedRuleType(initiativeParamBases, passivityBlockDatas, relation, args, template);
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("DRANONOFolderPreDefaultGroupRule:AppliedPassivityBlockRule " + ex.StackTrace);
            }

            // Pruning removes blocks from the collection the caller passed in, so the caller sees
            // the shrunken collection as well as the return value.
            if (args is ValueChangedArgs)
            {
                ParamBase currentparambase = (args as ValueChangedArgs).CurrentParamBase;
                // 组列表删除时，AddGroupFolder, FavouriteAPList暂不更新。
                if(currentparambase.Id == 163 || currentparambase.Id == 499)
                {
                    // ToList copies the matches first; removing from the collection while Where is
                    // still enumerating it would invalidate the enumeration.
                    foreach (var template_to_remove in passivityBlockDatas.Where(x => x.ID == 25 || x.ID == 24).ToList())
                    {
                        passivityBlockDatas.Remove(template_to_remove);
                    }
                }
                //组子网动态切换项删除, 暂不更新Favorites APList。
                if (currentparambase.Id == 4648)
                {
                    // A change to parameter id 4648 drops block 843 from the blocks handed back.
                    foreach (var template_to_remove in passivityBlockDatas.Where(x => x.ID == 843).ToList())
                    {
                        passivityBlockDatas.Remove(template_to_remove);
                    }
                }
            }

            // Returns the same collection instance that was passed in, minus any pruned blocks.
            return passivityBlockDatas;
        }

        /// <summary>
        /// Scans the group table for the first row whose StaticGroupIDParamId parameter has Value
        /// equal to index and returns that row's aliasParamId UiValue. Example: index "7" and a row
        /// whose id parameter is "7" and whose name shows "Ops" gives "Ops". A missing block, table
        /// or match gives string.Empty, which callers treat as "not a group here".
        /// </summary>
        private string GetGroupAlias(BlockData _groupBlock, string index, int aliasParamId, int StaticGroupIDParamId)
        {
            string returnAlias = string.Empty;
            // Guards against a block without a row table.
            if (_groupBlock == null || _groupBlock.Table == null || _groupBlock.Table.RowParams == null) return returnAlias;
            var tableRow = _groupBlock.Table.RowParams.FirstOrDefault(row =>
            {
                var param = row.GetParamByParamId(StaticGroupIDParamId);
                return param != null && param.Value == index;
            });
            if (tableRow == null)
                return returnAlias;
            var addGroupNameParam = tableRow.GetParamByParamId(aliasParamId);
            if (addGroupNameParam != null)
            {
                returnAlias = addGroupNameParam.UiValue;
            }
            return returnAlias;
        }

        /// <summary>
        /// Matches rows on the DGNAGroupIDName entry's parameter and returns the DGNAGroupID
        /// entry's UiValue; if either initiative entry is absent the result is empty and callers
        /// move on.
        /// </summary>
        private string GetDGNAGroupAlias(ComplexLink relation, TemplateBase template, string index)
        {
            var dgnaGroupIDName = relation.InitiativeParamCollection.FirstOrDefault
                                            (y => y.Index == (int)GroupCallIndex.DGNAGroupIDName);

            var dgnaGroupID = relation.InitiativeParamCollection.FirstOrDefault
                                      (y => y.Index == (int)GroupCallIndex.DGNAGroupID);

            if (dgnaGroupIDName == null || dgnaGroupID == null) return String.Empty;

            return GetGroupAlias(this.GetDGNAGroupBlock(relation, template), index, dgnaGroupID.ParamId, dgnaGroupIDName.ParamId);
        }

        /// <summary>
        /// 设置PredefinedGroupFolder预设的PredefinedGroupFolder
        /// </summary>
        /// <param name="templateFolder"></param>
        /// <param name="_indexPreDefaultGroup"></param>
        private void SetAttachDataTemplate(List<ParamBase> templateFolder, int _indexPreDefaultGroup)
        {
            // Null entries are skipped; only the template parameter whose id is
            // _indexPreDefaultGroup is touched.
            foreach (var attachDataTemplate in templateFolder)
            {
                if (attachDataTemplate == null) continue;
                if (attachDataTemplate.Id == _indexPreDefaultGroup)
                {
                    // The template's pre-defined group range is reduced to the single "-1" None
                    // entry.
                    Dictionary<string, string> precollection = new Dictionary<string, string>();
                    precollection.Add(PredefinedGroupFolderDefaultValue.ToString(), LanguagePackage.FindKey("None"));
                    attachDataTemplate.SetRange(precollection, true);
                    // Value is used as a dictionary key; anything other than "-1" is reset to -1
                    // so that it stays inside the one-entry range.
                    if (!precollection.ContainsKey(attachDataTemplate.Value))
                        attachDataTemplate.SetRamValue(PredefinedGroupFolderDefaultValue.ToString(), false);
                }
            }
        }

        /// <summary>
        /// 应用规则类型
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityBlockDatas"></param>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        /// <param name="template"></param>
        private void AppliedRuleType(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Resolved once here; _groupBlock and _folderBlock are compared by ID in the row-level
            // branch, and the DGNA blocks may be null.
            var _groupBlock = this.GetGroupBlock(relation, template);
            var _folderBlock = this.GetFolderBlock(relation, template);
            var _DGNAGroupBlock = this.GetDGNAGroupBlock(relation, template);
            var _DGNAFolderBlock = this.GetDGNAFolderBlock(relation, template);

            //初始化
            if (args == null)
            {
                // Null args is the open/initialization case: the whole initial rebuild runs and
                // nothing else.
                this.AppliedInitialRule(initiativeParamBases, passivityBlockDatas, relation, template);
                return;
            }
            if (args.Source == UpdateSource.RowValueChanged)
            {
                // Only row changes in the block of the GroupNameIndex initiative entry are
                // handled; row changes in any other block return without work.
                var blockId = (args as RowValueChangedArgs).GetBlockId();

                if (blockId != relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)GroupCallIndex.GroupNameIndex).BlockId)
                    return;
                this.AppliedGroupRowValueChangedRule(initiativeParamBases, passivityBlockDatas, relation, args, template);
            }
            else if (args.Source == UpdateSource.FolderListRowValueChanged)//组行列值发生改变
            {
                // Folder list row edits re-derive the pre-defined group, the default group and the
                // one-call group index.
                this.AppliedFolderRowValueChangedRule(initiativeParamBases, passivityBlockDatas, relation, args, template);
            }
            //改变参数值 GROUP_SETTING Block 
            else if (args.Source == UpdateSource.ValueChanged)
            {
                // In this branch several of the independent tests below can match one change; only
                // the favourite/DGNA work-mode group returns early.
                var currentParamBase = (args as ValueChangedArgs).CurrentParamBase;

                // A ValueChanged args without a parameter has nothing to match, so it returns.
                if (currentParamBase == null) return;

                // Each comparison reads ParamId from FirstOrDefault, so the relation must carry
                // every initiative entry tested here; a missing one throws and is logged by
                // AppliedPassivityBlockRule.
                if (currentParamBase.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)GroupCallIndex.PredefinedGroupFolder).ParamId)//选中文件夹名称
                {
                    this.AppliedFolderNameRule(initiativeParamBases, passivityBlockDatas, relation, template);
                }

                if (currentParamBase.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)GroupCallIndex.GroupSetting).ParamId)
                {
                    // A change of the GroupSetting entry's parameter only rebuilds the
                    // default-group range for the selected folder.
                    this.AppliedSelectedFolderRule(initiativeParamBases, passivityBlockDatas, relation, template);
                }

                if (currentParamBase.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)GroupCallIndex.FolderVisibility).ParamId
                    || currentParamBase.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)GroupCallIndex.FavGroupListMemberStatus).ParamId
                    || currentParamBase.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)GroupCallIndex.ParentFolderAPID).ParamId)
                {
                    // Visibility, membership status and parent folder changes can add or hide
                    // folders, so the folder range is rebuilt first and the default group is then
                    // rebuilt from the folder that is selected after that.
                    this.AppliedInitialRule(initiativeParamBases, passivityBlockDatas, relation, template);
                    this.AppliedSelectedFolderRule(initiativeParamBases, passivityBlockDatas, relation, template);
                }

                if (currentParamBase.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)GroupCallIndex.FavFolderVisibility).ParamId
                    || currentParamBase.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)GroupCallIndex.DGNAWorkMode).ParamId
                    || currentParamBase.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)GroupCallIndex.FavouriteAPListSwitch).ParamId)//切换模式，加载关系Block
                {
                    // Switching the favourite list or DGNA work mode rebuilds everything and
                    // refreshes the one-call table rows; returning skips the favourite and DGNA
                    // name tests below.
                    this.AppliedInitialRule(initiativeParamBases, passivityBlockDatas, relation, template);
                    this.SetOneCallPredefinedGroupFolderInTable(relation, template, OperatType.Update);
                    this.SetOneCallGroupCallIndexInTable(relation, template, OperatType.Update);
                    return;
                }

                // These two entries are optional, so they are null-checked before their ParamId is
                // compared.
                InitiativeParam favFolderName = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)GroupCallIndex.FavFolderName);
                if (favFolderName != null && currentParamBase.Id == favFolderName.ParamId)//动态列表项组名切换
                {
                    this.AppliedFolderNameRule(initiativeParamBases, passivityBlockDatas, relation, template);
                }

                InitiativeParam dgnaFolderName = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)GroupCallIndex.DGNAFolderName);
                if (dgnaFolderName != null && currentParamBase.Id == dgnaFolderName.ParamId)//动态列表项组名切换
                {
                    this.AppliedInitialRule(initiativeParamBases, passivityBlockDatas, relation, template);
                    this.AppliedSelectedFolderRule(initiativeParamBases, passivityBlockDatas, relation, template);
                }
                // Ends the ValueChanged case so the row-level branches below are not reached.
                return;
            }
            else if (args.Source == UpdateSource.RadioModeSource || args.Source == UpdateSource.TableDelete ||
                     args.Source == UpdateSource.VerifyTableDelete || args.Source == UpdateSource.TableRowDataSourceChanged)//发射模式
            {
                // Table deletions pass Delete down, which makes the selectors keep the previous
                // choice by display name instead of by key.
                bool isDelete = args.Source == UpdateSource.TableDelete || args.Source == UpdateSource.VerifyTableDelete;

                // Rebuilds the folder selector, default group, pre-defined groups and one-call
                // rows for the whole folder block.
                this.AppliedFolderRule(initiativeParamBases, passivityBlockDatas, relation, template, isDelete);
            }
            else if (args.Source == UpdateSource.DownloadTableRow || args.Source == UpdateSource.TableRowAdd || //组列表行列值变化或者行数变化
                     args.Source == UpdateSource.TableRowDelete || args.Source == UpdateSource.VerifyTableRowDelete)
            {
                // The block that raised the event decides which of the following rules run; more
                // than one can apply to a single event.
                int blockId = args.GetBlockId();

                // Row removals choose Delete mode, matching old choices by display name instead of
                // key.
                bool isDelete = args.Source == UpdateSource.VerifyTableRowDelete || args.Source == UpdateSource.TableRowDelete;

                // Reads _groupBlock.ID directly, so the group block must resolve for these
                // sources.
                if (blockId == _groupBlock.ID)
                {
                    // Any change in the group list runs the removal rule, which re-matches
                    // pre-defined and default groups by their names in Delete mode.
                    this.AppliedGroupListRemoveRule(initiativeParamBases, passivityBlockDatas, relation, template);
                }

                if (blockId == _folderBlock.ID)
                {
                    // A folder-member change rebuilds only the folder table named in
                    // args.CurrentTable.
                    this.AppliedFolderMemberRule(initiativeParamBases, passivityBlockDatas, relation, args, template, isDelete);
                }

                // Either DGNA block may be absent; their ID tests run only when the block
                // resolved.
                if ((_DGNAFolderBlock != null && blockId == _DGNAFolderBlock.ID) || (_DGNAGroupBlock != null && blockId == _DGNAGroupBlock.ID))//组行列值发生改变
                {
                    BlockData _groupSettingBlock = this.GetGroupSettingBlock(relation, template);

                    int _selectedFolderIndex = this.GetParamId(relation, ParamId.SelectedFolderIndex);
                    ParamBase _paramSelectedFolderIndex =
                        _groupSettingBlock.Params.FirstOrDefault(x => x.Id == _selectedFolderIndex);

                    // The DGNA folder table is located by the display name currently shown in the
                    // selected-folder parameter, not by its key.
                    TableParam currentTable =
                        BlockDataFactory.Instance.FindBlockData(DgnaFloderHelper.DgnaFloderBlockId, template).Table2D.TableParams.FirstOrDefault(x => x.Name == _paramSelectedFolderIndex.UiValue);

                    //更新“默认组ID”参数Range
                    DgnaFloderHelper.Instance.UpdateDefaultGroupParamRange(template, currentTable);

                    // No DGNA table under that name means the selected folder is a normal folder,
                    // so the normal removal rule is applied instead.
                    if (currentTable == null)
                    {
                        this.AppliedGroupListRemoveRule(initiativeParamBases, passivityBlockDatas, relation, template);
                    }
                }

                // The favourite folder list is recognised by the BlockId of the
                // FavFolderVisibility initiative entry.
                int favouriteFolderList = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)GroupCallIndex.FavFolderVisibility).BlockId;

                if (blockId == favouriteFolderList)
                {
                    // Favourite-list row changes rebuild the selectors, then the default group for
                    // the selected folder, then the one-call rows in the matching mode.
                    this.AppliedInitialRule(initiativeParamBases, passivityBlockDatas, relation, template);
                    this.AppliedSelectedFolderRule(initiativeParamBases, passivityBlockDatas, relation, template);

                    var _oneCallMode = isDelete ? OperatType.Delete : OperatType.Update;

                    this.SetOneCallPredefinedGroupFolderInTable(relation, template, _oneCallMode);
                    this.SetOneCallGroupCallIndexInTable(relation, template, _oneCallMode);
                }
                // Returns after every row-level case, whether or not one of the block tests
                // matched.
                return;
            }
        }

        /// <summary>
        ///打开表初始化（只更新与C11206M不需要有关系的参数）
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityBlockDatas"></param>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        private void AppliedInitialRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, TemplateBase template = null)
        {
            // Steps run in a fixed order: the folder selector must be rebuilt before
            // SetDefaultIndex, because SetDefaultIndex finds the folder table by the selected
            // folder's display name. Exceptions in any step are logged and stop the remaining
            // steps.
            try
            {
                var folderBlock = this.GetFolderBlock(relation, template);

                int _indexPreDefaultGroup = GetParamId(relation, ParamId.IndexPreDefaultGroup);
                List<ParamBase> templateFolder = folderBlock.Table2D.AttachDataTemplate;
                // Resets the folder block's row template so its pre-defined group parameter offers
                // only None.
                this.SetAttachDataTemplate(templateFolder, _indexPreDefaultGroup);

                // A folder block without a two-dimensional table has nothing to rebuild.
                if (folderBlock.Table2D == null)
                {
                    return;
                }

                // A table with no folder tables means there are no folders: selector, default
                // group and one-call rows fall back to None.
                if (folderBlock.Table2D.TableParams == null)
                {
                    this.SetGroupSettingBlockDefault(relation, template);
                    this.SetOneCallFolderGroupIndexDefault(relation, template);
                    return;
                }

                this.SetSelectFolder(relation, template);

                // Runs after SetSelectFolder so that, when the favourite switch is "0", a
                // favourite folder chosen before is removed from the freshly built range.
                this.RefreshFolderAndGroup(initiativeParamBases, relation, template);

                this.SetPreIndex(relation, template);
                this.SetDefaultIndex(relation, template);

                // Only acts when relation.Mode is "0".
                this.SetGroupSubscriberClassFolder(relation, template);
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("DRANONOFolderPreDefaultGroupRule:AppliedInitialRule " + ex.StackTrace);
            }
        }

        /// <summary>
        /// With no folder tables both selectors and the one-call rows fall back to None; otherwise
        /// pre-defined groups, default group and one-call group index are re-derived in Update
        /// mode, keeping existing keys where they still exist.
        /// </summary>
        private void AppliedFolderRowValueChangedRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            var folderBlock = this.GetFolderBlock(relation, template);

            if (args == null) return;

            try
            {
                //文件夹成员
                if (folderBlock.Table2D == null || folderBlock.Table2D.TableParams == null)
                {
                    this.SetGroupSettingBlockDefault(relation, template);
                    this.SetOneCallFolderGroupIndexDefault(relation, template);
                    return;
                }

                this.SetPreIndex(relation, template);
                this.SetDefaultIndex(relation, template);
                this.SetOneCallGroupCallIndexInTable(relation, template, OperatType.Update);
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("DRANONOFolderPreDefaultGroupRule:AppliedInitialRule " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Same steps as AppliedFolderRowValueChangedRule, reached when the group-name block
        /// reports a row value change.
        /// </summary>
        private void AppliedGroupRowValueChangedRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            var folderBlock = this.GetFolderBlock(relation, template);

            if (args == null) return;

            try
            {
                //文件夹成员  AU*650 新增需求 文件夹增加子网/域成员 可随子网/域动态切换
                if (folderBlock.Table2D == null || folderBlock.Table2D.TableParams == null)
                {
                    this.SetGroupSettingBlockDefault(relation, template);
                    this.SetOneCallFolderGroupIndexDefault(relation, template);
                    return;
                }

                this.SetPreIndex(relation, template);
                this.SetDefaultIndex(relation, template);
                this.SetOneCallGroupCallIndexInTable(relation, template, OperatType.Update);
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("DRANONOFolderPreDefaultGroupRule:AppliedInitialRule " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Delete mode makes SetPreIndex, SetDefaultIndex and the one-call rows keep each previous
        /// choice by its display name, so a group whose key changed but whose name remains stays
        /// selected.
        /// </summary>
        private void AppliedGroupListRemoveRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, TemplateBase template)
        {
            try
            {
                var folderBlock = this.GetFolderBlock(relation, template);

                //文件夹成员
                if (folderBlock.Table2D == null || folderBlock.Table2D.TableParams == null)
                {
                    this.SetGroupSettingBlockDefault(relation, template);
                    this.SetOneCallFolderGroupIndexDefault(relation, template);
                    return;
                }

                this.SetPreIndex(relation, template, OperatType.Delete);
                this.SetDefaultIndex(relation, template, OperatType.Delete);
                this.SetOneCallGroupCallIndexInTable(relation, template, OperatType.Delete);
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("DRANONOFolderPreDefaultGroupRule:AppliedFolderPreIndexRule " + ex.StackTrace);
            }
        }

        /// <summary>
        /// With isDelete false, folder selector, default group and one-call rows keep choices by
        /// key; with isDelete true they keep them by display name. SetPreIndex is always called in
        /// Update mode here.
        /// </summary>
        private void AppliedFolderRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, TemplateBase template, bool isDelete)
        {
            try
            {
                var folderBlock = this.GetFolderBlock(relation, template);
                // A missing Table2D ends the rule without resetting anything.
                if (folderBlock.Table2D == null)
                {
                    return;
                }

                if (folderBlock.Table2D.TableParams == null)
                {
                    this.SetGroupSettingBlockDefault(relation, template);
                    this.SetOneCallFolderGroupIndexDefault(relation, template);
                }
                else
                {
                    OperatType _oneCallMode = isDelete ? OperatType.Delete : OperatType.Update;
                    // The folder selector is rebuilt first because the later steps look the
                    // selected folder's table up by its display name.
                    this.SetSelectFolder(relation, template, _oneCallMode);

                    this.RefreshFolderAndGroup(initiativeParamBases, relation, template);
                    this.SetDefaultIndex(relation, template, _oneCallMode);
                    this.SetPreIndex(relation, template);
                    this.SetOneCallPredefinedGroupFolderInTable(relation, template, _oneCallMode);
                    this.SetOneCallGroupCallIndexInTable(relation, template, _oneCallMode);

                    this.SetGroupSubscriberClassFolder(relation, template, _oneCallMode);
                }
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("DRANONOFolderPreDefaultGroupRule:AppliedFolderRule " + ex.StackTrace);
            }
        }

        /// <summary>
        /// 文件夹成员（AU发射模式）
        /// </summary>
        private void AppliedFolderMemberRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template, bool isDelete)
        {
            // Rebuilds the pre-defined group range of the one folder table named in
            // args.CurrentTable and, if that table is the selected folder, the default-group range
            // too, then refreshes the one-call rows.
            try
            {
                var folderBlock = this.GetFolderBlock(relation, template);

                // Parameter ids for the row template, group list, folder rows and group-setting
                // block are resolved before the table checks.
                int _indexPreDefaultGroup = GetParamId(relation, ParamId.IndexPreDefaultGroup);

                int groupNameParamId = GetParamId(relation, ParamId.GroupNameParamId, true);
                int groupIndexOfFolder = GetParamId(relation, ParamId.GroupIndexOfFolder);
                int groupStaticGroupIDParamId = GetParamId(relation, ParamId.StaticGroupID, true);

                var _groupSettingBlock = this.GetGroupSettingBlock(relation, template);
                var _selectedFolderIndex = this.GetParamId(relation, ParamId.SelectedFolderIndex);
                ParamBase _paramSelectedFolderIndex =
                    _groupSettingBlock.Params.FirstOrDefault(x => x.Id == _selectedFolderIndex);

                int _defaultGroupIndex = this.GetParamId(relation, ParamId.DefaultGroupIndex);
                ParamBase _paramDefaultGroupIndex =
                    _groupSettingBlock.Params.FirstOrDefault(x => x.Id == _defaultGroupIndex);

                if (folderBlock.Table2D == null)
                {
                    return;
                }

                if (folderBlock.Table2D.TableParams == null)
                {
                    this.SetGroupSettingBlockDefault(relation, template);
                    this.SetOneCallFolderGroupIndexDefault(relation, template);
                    return;
                }

                //group
                #region//公共
                dynamic sender = args;

                // Group list used to turn member group ids into display names.
                BlockData _groupBlock = this.GetGroupBlock(relation, template);

                foreach (var currentTable in folderBlock.Table2D.TableParams)
                {
                    if (currentTable == null) continue;

                    // Each candidate range starts with the "-1"/None entry, so a member whose id
                    // is "-1" is skipped as already present.
                    Dictionary<string, string> dic = new Dictionary<string, string>
                    {
                        {PredefinedGroupFolderDefaultValue.ToString(), LanguagePackage.FindKey("None")}
                    };

                    // sender.CurrentTable is read through dynamic, so the args type must expose a
                    // CurrentTable with a Name.
                    if (currentTable.Name != sender.CurrentTable.Name) continue;

                    foreach (var currentTableRow in currentTable.RowParams)
                    {
                        ParamBase preIndexParamBase = currentTableRow.GetParamByParamId(groupIndexOfFolder);

                        // Rows without a group id are ignored.
                        if (preIndexParamBase == null || preIndexParamBase.Value == null)
                            continue;

                        // Rows whose member status parameter is "2" are left out of the range.
                        if (currentTableRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)GroupCallIndex.GroupListMemberStatus).ParamId).Value.Equals("2"))//删除
                            continue;

                        //已存在
                        if (dic.ContainsKey(preIndexParamBase.Value))
                            continue;

                        //`AU组号切换
                        string _tmp = GetGroupAlias(_groupBlock, preIndexParamBase.Value, groupNameParamId, groupStaticGroupIDParamId);
                        // A static group name takes precedence; the DGNA name is used only when
                        // the id is not already in the range.
                        if (_tmp != string.Empty)
                        {
                            dic.Add(preIndexParamBase.Value, _tmp);
                        }

                        _tmp = this.GetDGNAGroupAlias(relation, template, preIndexParamBase.Value);
                        if (_tmp != string.Empty && !dic.ContainsKey(preIndexParamBase.Value))
                        {
                            dic.Add(preIndexParamBase.Value, _tmp);
                        }
                    }
                    
                    ParamBase preDefaultGroupParamBase = currentTable.AttachedData.FirstOrDefault(x => x.Id == _indexPreDefaultGroup);
                    // The previous choice is found again by display name: old UiValue "Ops" with
                    // key "7", rebuilt range {"-1": None, "9": "Ops"} gives "9"; a name no longer
                    // present gives "-1".
                    string newValue = !dic.ContainsValue(preDefaultGroupParamBase.UiValue) ? (-1).ToString() :
                                    dic.FirstOrDefault(x => x.Value == preDefaultGroupParamBase.UiValue).Key.ToString();
                    // The range is set before the value so that the value written is one of the
                    // offered keys.
                    preDefaultGroupParamBase.SetRange(dic, true);
                    preDefaultGroupParamBase.SetRamValue(newValue, false);
                }
                #endregion

                #region updateDefaultIndex
                // The default group only depends on this table when it is the folder currently
                // selected in the group-setting block.
                if (_paramSelectedFolderIndex.UiValue == sender.CurrentTable.Name)
                {
                    var currentFolderTable = sender.CurrentTable;

                    Dictionary<string, string> dicNew = new Dictionary<string, string>();
                    // The default-group range also begins with None under key -1.
                    dicNew.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));

                    foreach (var currentTableRow in currentFolderTable.RowParams)
                    {
                        ParamBase pb = currentTableRow.GetParamByParamId(groupIndexOfFolder);

                        if (pb == null || pb.Value == null)
                            continue;

                        ParamBase memberStatus = currentTableRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)GroupCallIndex.GroupListMemberStatus).ParamId);
                        if (memberStatus.Value.Equals("2"))//删除
                            continue;

                        //已存在
                        if (dicNew.ContainsKey(pb.Value))
                            continue;

                        //`AU组号切换
                        string _tmp = GetGroupAlias(_groupBlock, pb.Value, groupNameParamId, groupStaticGroupIDParamId);
                        if (_tmp != string.Empty)
                        {
                            dicNew.Add(pb.Value, _tmp);
                        }

                        _tmp = this.GetDGNAGroupAlias(relation, template, pb.Value);
                        if (_tmp != string.Empty && !dicNew.ContainsKey(pb.Value))
                        {
                            dicNew.Add(pb.Value, _tmp);
                        }
                    }

                    // Same name-based re-selection as the pre-defined group above, applied to the
                    // default group.
                    string newDefaultValue = !dicNew.ContainsValue(_paramDefaultGroupIndex.UiValue) ? (-1).ToString() :
                            dicNew.FirstOrDefault(x => x.Value == _paramDefaultGroupIndex.UiValue).Key.ToString();
                    _paramDefaultGroupIndex.SetRange(dicNew, true);
                    _paramDefaultGroupIndex.SetRamValue(newDefaultValue, false);
                }
                #endregion

                // Only the one-call rows use isDelete here; the two ranges above were always
                // re-matched by name.
                OperatType _oneCallMode = isDelete ? OperatType.Delete : OperatType.Update;

                this.SetOneCallPredefinedGroupFolderInTable(relation, template, _oneCallMode);
                this.SetOneCallGroupCallIndexInTable(relation, template, _oneCallMode);
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("DRANONOFolderPreDefaultGroupRule:AppliedFolderPreIndexRule " + ex.StackTrace);
            }
        }

        #region 组名称发生变化把新数值加入DefaultGroup和PreDefaultGroup
        private void AppliedFolderNameRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, TemplateBase template = null)
        {
            try
            {
                // With no folder tables the selectors fall back to None and the rule ends.
                var folderBlock = this.GetFolderBlock(relation, template);

                if (folderBlock.Table2D == null || folderBlock.Table2D.TableParams == null)
                {
                    this.SetGroupSettingBlockDefault(relation, template);
                    this.SetOneCallFolderGroupIndexDefault(relation, template);
                    return;
                }

                // Folder renames change the names listed in the selector, so the selector and
                // everything keyed by folder name are rebuilt in order.
                this.SetSelectFolder(relation, template);

                this.RefreshFolderAndGroup(initiativeParamBases, relation, template);

                this.SetOneCallPredefinedGroupFolderInTable(relation, template, OperatType.Update);
                // Only acts when relation.Mode is "0".
                this.SetGroupSubscriberClassFolder(relation, template, OperatType.Update);
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("DRANONOFolderPreDefaultGroupRule:AppliedFolderNameRule " + ex.StackTrace);
            }
        }
        #endregion


        #region 选中文件夹改变时把新数值加入DefaultGroup和PreDefaultGroup
        private void AppliedSelectedFolderRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, TemplateBase template = null)
        {
            try
            {
                // Rebuilds the default-group range from the members of the newly selected folder.
                var _groupSettingBlock = this.GetGroupSettingBlock(relation, template);
                var _selectedFolderIndex = this.GetParamId(relation, ParamId.SelectedFolderIndex);

                ParamBase _paramSelectedFolderIndex =
                    _groupSettingBlock.Params.FirstOrDefault(x => x.Id == _selectedFolderIndex);

                // Returns silently if the group-setting block lacks the selected-folder parameter
                // or its Value does not parse as an integer.
                if (_paramSelectedFolderIndex == null) return;

                int value = 0;

                if (!int.TryParse(_paramSelectedFolderIndex.Value, out value)) return;

                var _folderBlock = this.GetFolderBlock(relation, template);

                int _pickTableIndex = GetParamId(relation, ParamId.GroupNameParamId, true);
                int _indexOfFolder = GetParamId(relation, ParamId.GroupIndexOfFolder);
                int _defaultGroupIndex = this.GetParamId(relation, ParamId.DefaultGroupIndex);
                //静态组ID add
                int _staticGroupIDIndex = GetParamId(relation, ParamId.StaticGroupID, true);

                ParamBase _paramDefaultGroupIndex =
                    _groupSettingBlock.Params.FirstOrDefault(x => x.Id == _defaultGroupIndex);

                if (_folderBlock.Table2D == null)
                {
                    return;
                }

                // Candidate range for the default group, starting with the None entry.
                Dictionary<string, string> dicNew = new Dictionary<string, string>
                {
                    {PredefinedGroupFolderDefaultValue.ToString(), LanguagePackage.FindKey("None")}
                };

                if (_folderBlock.Table2D.TableParams == null)
                {
                    this.SetGroupSettingBlockDefault(relation, template);
                    this.SetOneCallFolderGroupIndexDefault(relation, template);
                    return;
                }

                // The folder table is found by the selector's display name, so two folders with
                // the same name resolve to the first one.
                TableParam currentTable =
                _folderBlock.Table2D.TableParams.FirstOrDefault(x => x.Name == _paramSelectedFolderIndex.UiValue);

                // No normal folder table with that name means None, a DGNA folder or a favourite
                // folder is selected; SetDefaultIndex handles those cases.
                if (currentTable == null)
                {
                    this.SetDefaultIndex(relation, template);
                    return;
                }

                var _groupBlock = this.GetGroupBlock(relation, template);
                foreach (var currentTableRow in currentTable.RowParams)
                {
                    ParamBase pb = currentTableRow.GetParamByParamId(_indexOfFolder);

                    if (pb == null || pb.Value == null)
                        continue;

                    // Rows with member status "2" are left out, as in the other range builders.
                    if (currentTableRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)GroupCallIndex.GroupListMemberStatus).ParamId).Value.Equals("2"))//删除
                        continue;

                    //已存在
                    if (dicNew.ContainsKey(pb.Value))
                        continue;

                    //`AU组号切换
                    string _tmp = GetGroupAlias(_groupBlock, pb.Value, _pickTableIndex, _staticGroupIDIndex);
                    if (_tmp != string.Empty)
                    {
                        dicNew.Add(pb.Value, _tmp);
                    }

                    _tmp = this.GetDGNAGroupAlias(relation, template, pb.Value);
                    if (_tmp != string.Empty && !dicNew.ContainsKey(pb.Value))
                    {
                        dicNew.Add(pb.Value, _tmp);
                    }
                }

                // Update-style re-selection: the current key is kept if still offered, otherwise
                // -1 is written.
                _paramDefaultGroupIndex.SetRange(dicNew, true);

                if (!dicNew.ContainsKey(_paramDefaultGroupIndex.Value))
                {
                    _paramDefaultGroupIndex.SetRamValue((-1).ToString(), false);
                }
                else
                {
                    _paramDefaultGroupIndex.SetRamValue(_paramDefaultGroupIndex.Value, false);
                }
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("DRANONOFolderPreDefaultGroupRule:AppliedSelectedFolderRule " + ex.StackTrace);
            }
        }
        #endregion

        #region 设置默认值

        /// <summary>
        /// Used when no folder tables exist; both selectors are limited to None, and only the
        /// default group's value is forced to -1.
        /// </summary>
        private void SetGroupSettingBlockDefault(ComplexLink relation, TemplateBase template)
        {
            BlockData _groupSettingBlock = this.GetGroupSettingBlock(relation, template);

            var _selectedFolderIndex = this.GetParamId(relation, ParamId.SelectedFolderIndex);
            ParamBase pbselect =
            _groupSettingBlock.Params.FirstOrDefault(x => x.Id == _selectedFolderIndex);

            var _defaultGroupIndex = this.GetParamId(relation, ParamId.DefaultGroupIndex);
            ParamBase pbgroup =
            _groupSettingBlock.Params.FirstOrDefault(x => x.Id == _defaultGroupIndex);

            // Does nothing if either parameter is missing from the group-setting block.
            if (pbselect == null || pbgroup == null) return;

            Dictionary<string, string> dicNew = new Dictionary<string, string>();
            dicNew.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));
            pbselect.SetRange(dicNew, true);
            pbgroup.SetRange(dicNew, true);
            pbgroup.SetRamValue(DefaultValue.ToString(), false); //首次运行程序 需设置为初始值-1
        }
        #endregion

        #region pre-select

        /// <summary>
        /// Builds id-to-name maps for the static and the DGNA group lists once, then rebuilds the
        /// pre-defined group range of every normal folder table and afterwards of every DGNA folder
        /// table.
        /// </summary>
        private void SetPreIndex(ComplexLink relation, TemplateBase template, OperatType type = OperatType.Update)
        {
            BlockData _groupBlock = this.GetGroupBlock(relation, template);
            if (_groupBlock == null || _groupBlock.Table == null) return;

            var groupId = this.GetParamId(relation, ParamId.StaticGroupID, true);
            var groupName = this.GetParamId(relation, ParamId.GroupNameParamId, true);
            // Duplicate group ids in the list make Dictionary.Add throw; the callers' catch blocks
            // log it and the remaining steps are skipped.
            Dictionary<string, string> groupIdNames = GetGroupListTableGroupIdNames(_groupBlock.Table, groupId, groupName);
            Dictionary<string, string> dgnaGroupIdNames = null;

            BlockData _DGNAGroupBlock = this.GetDGNAGroupBlock(relation, template);

            if (_DGNAGroupBlock != null && _DGNAGroupBlock.Table != null)
            {
                // The DGNAGroupIDName entry supplies the id and DGNAGroupID the name, matching how
                // GetDGNAGroupAlias matches and reads the DGNA group table.
                int dgnaGroupId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)GroupCallIndex.DGNAGroupIDName).ParamId;
                int dgnaGroupName = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)GroupCallIndex.DGNAGroupID).ParamId;
                dgnaGroupIdNames = GetGroupListTableGroupIdNames(_DGNAGroupBlock.Table, dgnaGroupId, dgnaGroupName);
            }


            var _folderBlock = this.GetFolderBlock(relation, template);
            // A missing folder block or Table2D stops here, before the DGNA folder tables are
            // visited.
            if (_folderBlock == null || _folderBlock.Table2D == null) return;

            var groupIndexOfFolder = this.GetParamId(relation, ParamId.GroupIndexOfFolder);
            // The member status parameter is passed on as the visibility parameter; rows where it
            // is "2" are left out.
            var missingGroup = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)GroupCallIndex.GroupListMemberStatus).ParamId;

            var _indexPreDefaultGroup = GetParamId(relation, ParamId.IndexPreDefaultGroup);

            foreach (var foldertableparam in _folderBlock.Table2D.TableParams)
            {
                UpdatePreDefaultGroupParam(foldertableparam, groupIndexOfFolder, missingGroup, _indexPreDefaultGroup, groupIdNames, dgnaGroupIdNames, type);
            }


            var dgnaFolderBlock = this.GetDGNAFolderBlock(relation, template);
            // DGNA folders are optional; without them only the normal folders were updated.
            if (dgnaFolderBlock == null || dgnaFolderBlock.Table2D == null) return;

            var dgnaIndexOfFolder = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)GroupCallIndex.DGNAPredefinedGroupFolderIndex).ParamId;
            var missingGroupDgnaFolder = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)GroupCallIndex.DGNAGroupMissing).ParamId;

            var dgnaPreDefaultGroupIndex = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)GroupCallIndex.DGNAPreDefaultGroup).ParamId;

            foreach (var dgnaFolderTableParam in dgnaFolderBlock.Table2D.TableParams)
            {
                // Passing null for the static map means DGNA folder tables only offer DGNA groups.
                UpdatePreDefaultGroupParam(dgnaFolderTableParam, dgnaIndexOfFolder, missingGroupDgnaFolder, dgnaPreDefaultGroupIndex, null, dgnaGroupIdNames, type);
            }
        }

        /// <summary>
        /// Rows lacking either parameter are skipped; the map holds id Value to name UiValue for
        /// the remaining rows.
        /// </summary>
        private Dictionary<string, string> GetGroupListTableGroupIdNames(TableParam groupListTable, int groupIdParamId, int groupNameParamId)
        {
            Dictionary<string, string> groupIdNames = new Dictionary<string, string>();

            foreach (var groupRow in groupListTable.RowParams)
            {
                var groupId = groupRow.GetParamByParamId(groupIdParamId);
                var groupName = groupRow.GetParamByParamId(groupNameParamId);

                if (groupId != null && groupName != null)
                {
                    groupIdNames.Add(groupId.Value, groupName.UiValue);
                }
            }
            return groupIdNames;
        }

        /// <summary>
        /// 文件夹中"预定义组"下拉框中的项根据文件夹成员变化而变化的参数
        /// AU预定义组 或 DGNA预定义组
        /// </summary>
        /// <param name="destTable">组成员列表Table</param>
        /// <param name="groupIdParamId">文件夹成员组ID参数Id</param>
        /// <param name="preDefaultGroupParamId">预定义组的参数Id</param>
        /// <param name="stataicGroupIdNames">AU项目的组ID及名称</param>
        /// <param name="dgnaGroupIdNames">DGNA项目组ID及名称</param>
        private void UpdatePreDefaultGroupParam(TableParam destTable, int groupIdParamId, int groupVisibilityParamId, int preDefaultGroupParamId,
            Dictionary<string, string> stataicGroupIdNames, Dictionary<string, string> dgnaGroupIdNames, OperatType type = OperatType.Update)
        {
            // A null table is ignored so the callers can pass every table without checking.
            if (destTable == null) return;

            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add(PredefinedGroupFolderDefaultValue.ToString(), LanguagePackage.FindKey("None"));

            foreach (var groupRow in destTable.RowParams)
            {
                ParamBase groupId = groupRow.GetParamByParamId(groupIdParamId);
                ParamBase visibility = groupRow.GetParamByParamId(groupVisibilityParamId);

                // A member counts only when its id and status parameters exist, the status is not
                // "2" and the id has a value.
                if (groupId != null && visibility != null && !visibility.Value.Equals("2") && groupId.Value != null)
                {
                    // A static group name wins over a DGNA name for the same id; an id known to
                    // neither list is not offered.
                    if (stataicGroupIdNames != null && stataicGroupIdNames.ContainsKey(groupId.Value))
                    {
                        // Group ids must be unique within one folder table, as a repeated id makes
                        // Add throw.
                        dic.Add(groupId.Value, stataicGroupIdNames[groupId.Value]);
                    }
                    else if (dgnaGroupIdNames != null && dgnaGroupIdNames.ContainsKey(groupId.Value))
                    {
                        dic.Add(groupId.Value, dgnaGroupIdNames[groupId.Value]);
                    }
                }
            }

            // The folder table's attached data must contain the pre-defined group parameter,
            // otherwise the UiValue read throws.
            ParamBase preDefaultGroupParamBase = destTable.AttachedData.FirstOrDefault(p => p.Id == preDefaultGroupParamId);
            string preUiValue = preDefaultGroupParamBase.UiValue;

            // The parameter is shown as a combo box before its range is replaced.
            preDefaultGroupParamBase.SetUiType(ParamUiType.ComboBox);

            preDefaultGroupParamBase.SetRange(dic, true);
            // Add and Delete re-select by display name: previous UiValue "Ops", new range {"-1":
            // None, "9": "Ops"} gives "9".
            if (type == OperatType.Add || type == OperatType.Delete)
            {
                preDefaultGroupParamBase.SetRamValue(!dic.ContainsValue(preUiValue) ? (-1).ToString() :
                     dic.FirstOrDefault(x => x.Value == preUiValue).Key.ToString(), false);
                return;
            }

            // Update mode keeps the numeric key if it is still offered: Value "7" with "7" in the
            // range keeps "7", Value "12" not in the range becomes "-1".
            int preIndex = PredefinedGroupFolderDefaultValue;
            if (int.TryParse(preDefaultGroupParamBase.Value, out preIndex) && !dic.ContainsKey(preIndex.ToString()))
            {
                preIndex = PredefinedGroupFolderDefaultValue;
            }
            preDefaultGroupParamBase.SetRamValue(preIndex.ToString(), false);
        }

        /// <summary>
        /// Lists the groups of the selected favourite folder whose work mode fits the current group
        /// block: row work mode "0" maps to 12, "1" to 561, and the row is kept only when that
        /// equals the group block's ID.
        /// </summary>
        private Dictionary<string, string> GetFavouriteAPList(ComplexLink relation, TemplateBase template)
        {
            Dictionary<string, string> dicNew = new Dictionary<string, string>();
            BlockData folderBlock = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == (int)GroupCallIndex.FavouriteAPList).BlockId, template);
            BlockData _groupSettingBlock = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == (int)GroupCallIndex.GroupSetting).BlockId, template);
            int _selectedFolderIndex = this.GetParamId(relation, ParamId.SelectedFolderIndex);
            ParamBase _paramSelectedFolderIndex = _groupSettingBlock.Params.FirstOrDefault(x => x.Id == _selectedFolderIndex);

            // With no folder selected there is nothing to list.
            if (_paramSelectedFolderIndex.Value == "-1") return dicNew;

            TableParam currentTable = folderBlock.Table2D.TableParams.FirstOrDefault(x => x.Name == _paramSelectedFolderIndex.UiValue);
            BlockData _groupBlock = this.GetGroupBlock(relation, template);
            var _groupNameIndex = GetParamId(relation, ParamId.GroupNameParamId, true);
            var _staticGroupIDIndex = GetParamId(relation, ParamId.StaticGroupID, true);
            foreach (var currentTableRow in currentTable.RowParams)
            {
                ParamBase pb = currentTableRow.GetParamByParamId(GetParamId(relation, ParamId.FavFolderRowID, true));

                int rowid = 0;
                // Rows without an integer row id are skipped.
                if (pb == null || !int.TryParse(pb.Value, out rowid))
                    continue;

                if (currentTableRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)GroupCallIndex.FavGroupListMemberStatus).ParamId).Value.Equals("2"))//删除
                    continue;

                //Dynamic line item wrok mod
                int lineitemworkmode = 0;
                ParamBase itemmode = currentTableRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)GroupCallIndex.FavWorkMode).ParamId);
                // Any work mode other than "0" or "1" leaves 0, which is then compared with the
                // group block ID.
                if (itemmode.Value == "0")
                {
                    lineitemworkmode = 12;
                }
                else if (itemmode.Value == "1")
                {
                    lineitemworkmode = 561;
                }

                if (_groupBlock.ID != lineitemworkmode)//workmode
                    continue;

                ParamBase _paramAPID = currentTableRow.GetParamByParamId(GetParamId(relation, ParamId.FavFolderAPID, true));
                if (_paramAPID == null || _paramAPID.Value == null)
                    continue;

                //已存在
                if (dicNew.ContainsKey(_paramAPID.Value))
                    continue;

                //`AU组号切换
                string _tmp = GetGroupAlias(_groupBlock, _paramAPID.Value, _groupNameIndex, _staticGroupIDIndex);
                if (_tmp != string.Empty)
                {
                    dicNew.Add(_paramAPID.Value, _tmp);
                }

                _tmp = this.GetDGNAGroupAlias(relation, template, _paramAPID.Value);
                if (_tmp != string.Empty)
                {
                    dicNew.Add(rowid.ToString(), _tmp);
                }
            }

            return dicNew;
        }

        /// <summary>
        /// Collects favourite rows of the folder named by the given selector, keyed by integer row
        /// id with the AP id's display text as value; an empty mode returns nothing because every
        /// row is skipped.
        /// </summary>
        private Dictionary<int, string> GetFavouriteAPListForOneCall(ComplexLink relation, TemplateBase template, ParamBase _paramSelectedFolderIndex, string mode = "")
        {
            Dictionary<int, string> dicNew = new Dictionary<int, string>();

            BlockData folderBlock = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == (int)GroupCallIndex.FavouriteAPList).BlockId, template);

            // A folder selector at "-1" or a name that matches no favourite table gives an empty
            // result.
            if (_paramSelectedFolderIndex.Value == "-1") return dicNew;

            TableParam currentTable = folderBlock.Table2D.TableParams.FirstOrDefault(x => x.Name == _paramSelectedFolderIndex.UiValue);
            if (currentTable == null) return dicNew;

            foreach (var currentTableRow in currentTable.RowParams)
            {
                ParamBase pb = currentTableRow.GetParamByParamId(GetParamId(relation, ParamId.FavFolderRowID, true));

                int rowid = 0;
                if (pb == null || !int.TryParse(pb.Value, out rowid))
                    continue;

                if (currentTableRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)GroupCallIndex.FavGroupListMemberStatus).ParamId).Value.Equals("2"))//删除
                    continue;

                ParamBase _lineItemUiType = currentTableRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)GroupCallIndex.FavWorkMode).ParamId);

                // Only rows whose FavWorkMode Value equals mode are kept; callers pass the
                // one-call row's work-mode value.
                if (mode == "" || _lineItemUiType.Value != mode)
                {
                    continue;
                }

                //已存在
                if (dicNew.ContainsKey(rowid))
                    continue;

                ParamBase _paramAPID = currentTableRow.GetParamByParamId(GetParamId(relation, ParamId.FavFolderAPID, true));
                // Each row id is listed once; later rows with the same id are skipped above.
                dicNew.Add(rowid, _paramAPID.UiValue);
            }
            return dicNew;
        }

        /// <summary>
        /// Chooses the default-group source by the selected folder's display name: a normal folder
        /// table lists its members, a DGNA folder table is handed to DgnaFloderHelper, and anything
        /// else lists favourite groups when the favourite switch is "1", otherwise only None.
        /// </summary>
        private void SetDefaultIndex(ComplexLink relation, TemplateBase template, OperatType type = OperatType.Update)
        {
            BlockData folderBlock = this.GetFolderBlock(relation, template);

            BlockData _groupBlock = this.GetGroupBlock(relation, template);

            int _groupHandler = GetParamId(relation, ParamId.GroupNameParamId, true);
            int _indexOfFolder = GetParamId(relation, ParamId.GroupIndexOfFolder);

            BlockData _groupSettingBlock = this.GetGroupSettingBlock(relation, template);

            var _selectedFolderIndex = this.GetParamId(relation, ParamId.SelectedFolderIndex);
            ParamBase _paramSelectedFolderIndex =
                _groupSettingBlock.Params.FirstOrDefault(x => x.Id == _selectedFolderIndex);

            int _defaultGroupIndex = this.GetParamId(relation, ParamId.DefaultGroupIndex);
            ParamBase _paramDefaultGroupIndex =
                _groupSettingBlock.Params.FirstOrDefault(x => x.Id == _defaultGroupIndex);

            int _staticGroupIDIndex = GetParamId(relation, ParamId.StaticGroupID, true);

            Dictionary<string, string> dicNew = new Dictionary<string, string>();
            dicNew.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));

            // Normal folders are searched first, so a DGNA folder with the same name as a normal
            // folder is never reached.
            TableParam currentTable =
                    folderBlock.Table2D.TableParams.FirstOrDefault(x => x.Name == _paramSelectedFolderIndex.UiValue);

            if (currentTable == null)
            {
                // The DGNA folder block is fetched by a fixed block id from DgnaFloderHelper
                // rather than through the relation.
                currentTable = BlockDataFactory.Instance.FindBlockData(DgnaFloderHelper.DgnaFloderBlockId, template).Table2D.TableParams.FirstOrDefault(x => x.Name == _paramSelectedFolderIndex.UiValue);

                if (currentTable == null)
                {
                    InitiativeParam favouriteFolderSwitch = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)GroupCallIndex.FavouriteAPListSwitch);
                    BlockData _favouriteFolderSwitch = BlockDataFactory.Instance.FindBlockData(favouriteFolderSwitch.BlockId, template);
                    // The favourite switch is read from its own block; "1" adds favourite groups
                    // to the range.
                    if (_favouriteFolderSwitch.Params.FirstOrDefault(x => x.Id == favouriteFolderSwitch.ParamId).Value == "1")
                    {
                        this.GetFavouriteAPList(relation, template).ToList().ForEach(pair => dicNew.Add(pair.Key, pair.Value));
                    }

                    //更新“默认组ID”参数Range
                    _paramDefaultGroupIndex.SetRange(dicNew, true);

                    // Keeps the current key if still offered, else writes -1.
                    if (!dicNew.ContainsKey(_paramDefaultGroupIndex.Value))
                    {
                        _paramDefaultGroupIndex.SetRamValue(DefaultValue.ToString(), false);
                    }
                    else
                    {
                        _paramDefaultGroupIndex.SetRamValue(_paramDefaultGroupIndex.Value, false);
                    }
                    return;
                }
                else
                {
                    //更新“默认组ID”参数Range
                    DgnaFloderHelper.Instance.UpdateDefaultGroupParamRange(template, currentTable);
                    // The helper rewrites the default-group range for the DGNA table, so this
                    // method stops here.
                    return;
                }
            }
            else
            {
                // Member list built the same way as in AppliedSelectedFolderRule: status "2" rows
                // skipped, one entry per id, static name before DGNA name.
                foreach (var currentTableRow in currentTable.RowParams)
                {
                    ParamBase pb = currentTableRow.GetParamByParamId(_indexOfFolder);

                    if (pb == null || pb.Value == null)
                        continue;

                    if (currentTableRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)GroupCallIndex.GroupListMemberStatus).ParamId).Value.Equals("2"))//删除
                        continue;

                    //已存在
                    if (dicNew.ContainsKey(pb.Value))
                        continue;

                    //`AU组号切换
                    string _tmp = GetGroupAlias(_groupBlock, pb.Value, _groupHandler, _staticGroupIDIndex);
                    if (_tmp != string.Empty)
                    {
                        dicNew.Add(pb.Value, _tmp);
                    }

                    _tmp = this.GetDGNAGroupAlias(relation, template, pb.Value);
                    if (_tmp != string.Empty && !dicNew.ContainsKey(pb.Value))
                    {
                        dicNew.Add(pb.Value, _tmp);
                    }
                }

                // Read before SetRange so the comparison below uses the name shown under the old
                // range.
                string preUiValue = _paramDefaultGroupIndex.UiValue;

                _paramDefaultGroupIndex.SetRange(dicNew, true);

                // Trace: old key "7" shown as "Ops", members now give {"-1": None, "9": "Ops"};
                // Add or Delete writes "9", Update finds no key "7" and writes "-1".
                if (type == OperatType.Add || type == OperatType.Delete)
                {
                    _paramDefaultGroupIndex.SetRamValue(!dicNew.ContainsValue(preUiValue) ? (-1).ToString() :
                                    dicNew.FirstOrDefault(x => x.Value == preUiValue).Key.ToString(), false);
                }
                else
                {
                    if (!dicNew.ContainsKey(_paramDefaultGroupIndex.Value))
                    {
                        _paramDefaultGroupIndex.SetRamValue(DefaultValue.ToString(), false);
                    }
                    else
                    {
                        _paramDefaultGroupIndex.SetRamValue(_paramDefaultGroupIndex.Value, false);
                    }
                }
            }
            Console.WriteLine(_paramDefaultGroupIndex.ToString());
        }

        /// <summary>
        /// Searches the favourite folder tables for one whose FavFolderID equals folderindex; a
        /// table without that parameter counts as "-1", so passing "-1" matches such tables.
        /// </summary>
        private bool FavouriteFolderContains(ComplexLink relation, TemplateBase template, string folderindex)
        {
            BlockData folderBlock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)GroupCallIndex.FavFolderVisibility).BlockId, template);

            // The favourite block comes from the BlockId of the FavFolderVisibility initiative
            // entry, the same block the row-level branch compares with.
            for (int i = 0; i < folderBlock.Table2D.TableParams.Count; i++)
            {
                ParamBase param = folderBlock.Table2D.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == (int)GroupCallIndex.FavFolderID).ParamId);
                if ((param == null ? (-1).ToString() : param.Value) == (folderindex))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// For the favourite folder whose id is folderindex, removes from homeGroupParam's range
        /// every key, except -1, that appears as a member with FavWorkMode "1", then resets the
        /// value to -1.
        /// </summary>
        private void DeleteAllFavouriteGroup(ComplexLink relation, TemplateBase template, int folderindex, ParamBase homeGroupParam)
        {
            BlockData folderBlock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)GroupCallIndex.FavFolderVisibility).BlockId, template);
            for (int i = 0; i < folderBlock.Table2D.TableParams.Count; i++)
            {
                TableParam folder = folderBlock.Table2D.TableParams[i];
                ParamBase FatherParam = folder.AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == (int)GroupCallIndex.FavFolderID).ParamId);
                // int.Parse throws when a folder's FavFolderID is not numeric; folders without the
                // parameter count as -1.
                if ((FatherParam == null ? -1 : int.Parse(FatherParam.Value)) == folderindex)
                {
                    if (homeGroupParam.CollectionRange != null)
                    {
                        // The loop edits a new dictionary built from the current range values, and
                        // SetRange installs it afterwards.
                        Dictionary<string, string> dicNew = new Dictionary<string, string>(homeGroupParam.CollectionRange.Values);
                        // The index only advances when nothing was removed, so after a removal the
                        // entry now at the same position is examined.
                        for (int curr = 0; curr < dicNew.Count; )
                        {
                            KeyValuePair<string, string> kvp = dicNew.ElementAt(curr);
                            if (kvp.Key != (-1).ToString()
                                && folder.RowParams.Any(r => r.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == (int)GroupCallIndex.GroupIndexInFolder).ParamId).Value.Equals(kvp.Key)
                                && r.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == (int)GroupCallIndex.FavWorkMode).ParamId).Value.Equals("1")))
                                dicNew.Remove(kvp.Key);
                            else curr++;
                        }
                        homeGroupParam.SetRange(dicNew, true);
                    }
                    // The value is reset to -1 even when the range was null.
                    homeGroupParam.SetRamValue((-1).ToString(), false);
                }
            }
        }

        /// <summary>
        /// Acts only when the favourite switch value in initiativeParamBases is "0": if the
        /// selected folder is a favourite folder, every favourite folder is taken out of the
        /// selector range, the selection goes to -1 and that folder's favourite groups are removed
        /// from the default group.
        /// </summary>
        private void RefreshFolderAndGroup(ICollection<ParamBase> initiativeParamBases, ComplexLink relation, TemplateBase template)
        {
            InitiativeParam favouriteFolderSwitch = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)GroupCallIndex.FavouriteAPListSwitch);
            // A switch value of "1" means favourites stay offered, so nothing is removed.
            if (initiativeParamBases.FirstOrDefault(pb => pb.Id == favouriteFolderSwitch.ParamId).Value == "1")
            {
                return;
            }

            if (initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => (int)GroupCallIndex.FavouriteAPListSwitch == x.Index).ParamId).Value == "0")
            {
                BlockData _groupSettingBlock = this.GetGroupSettingBlock(relation, template);
                var _selectedFolderIndex = this.GetParamId(relation, ParamId.SelectedFolderIndex);
                ParamBase _paramSelectedFolderIndex =
                    _groupSettingBlock.Params.FirstOrDefault(x => x.Id == _selectedFolderIndex);
                var _defaultGroupIndex = this.GetParamId(relation, ParamId.DefaultGroupIndex);
                ParamBase _paramDefaultGroupIndex =
                    _groupSettingBlock.Params.FirstOrDefault(x => x.Id == _defaultGroupIndex);
                int foldervalue;
                // A non-numeric selection is treated as -1, that is nothing selected, and the
                // method returns.
                if (!int.TryParse(_paramSelectedFolderIndex.Value, out foldervalue))
                {
                    foldervalue = DefaultValue;
                }
                if (foldervalue == DefaultValue)
                {
                    return;
                }
                // Only a selection that is a favourite folder id triggers the clean-up.
                if (FavouriteFolderContains(relation, template, foldervalue.ToString()))
                {
                    if (_paramSelectedFolderIndex.CollectionRange != null)
                    {
                        Dictionary<string, string> dicNew = new Dictionary<string, string>(_paramSelectedFolderIndex.CollectionRange.Values);
                        for (int curr = 0; curr < dicNew.Count; )
                        {
                            KeyValuePair<string, string> kvp = dicNew.ElementAt(curr);
                            // Each key still in the range is tested against the favourite folders;
                            // matches are removed and the index stays put.
                            int arrayTag = FavouriteFolderContains(relation, template, kvp.Key) ? 1 : -1;
                            if (arrayTag > 0) dicNew.Remove(kvp.Key);
                            else curr++;
                        }
                        _paramSelectedFolderIndex.SetRange(dicNew, true);
                    }
                    _paramSelectedFolderIndex.SetRamValue((-1).ToString(), false);
                    // Default-group entries that came from that favourite folder are removed as
                    // well.
                    DeleteAllFavouriteGroup(relation, template, foldervalue, _paramDefaultGroupIndex);
                }
            }
        }

        /// <summary>
        /// Walks up the parent chain: "-1" means no parent and counts as visible; the table whose
        /// FolderID equals the parent id decides, a visibility of "0" hides the child, otherwise
        /// its own parent is checked. Example: C under B under A; B's visibility "0" makes C hidden
        /// even if C's own is "1".
        /// </summary>
        private bool CheckParentVisibility(ComplexLink relation, BlockData folderBlock, ParamBase FatherID)
        {
            if (FatherID.Value == (-1).ToString())
            {
                return true;
            }
            InitiativeParam visibility = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)GroupCallIndex.FolderVisibility);

            InitiativeParam parentfolderid = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)GroupCallIndex.ParentFolderID);
            InitiativeParam folderid = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)GroupCallIndex.FolderID);

            foreach (var foldertableparam in folderBlock.Table2D.TableParams)
            {

                // Every folder table must carry the FolderID parameter, or the Value read throws.
                if (foldertableparam.AttachedData.FirstOrDefault(x => x.Id == folderid.ParamId).Value == FatherID.Value)
                {
                    if (foldertableparam.AttachedData.FirstOrDefault(x => x.Id == visibility.ParamId).Value == "0")
                    {
                        return false;
                    }
                    else
                    {
                        return CheckParentVisibility(relation, folderBlock, foldertableparam.AttachedData.FirstOrDefault(x => x.Id == parentfolderid.ParamId));
                    }
                }
            }

            // A parent id that matches no table is treated as visible.
            return true;
        }

        /// <summary>
        /// Builds the selected-folder range from visible normal folders, DGNA folders and, with the
        /// switch at "1", visible favourite folders, then re-selects the value and mirrors range
        /// and value onto the optional pre-selected folder parameter.
        /// </summary>
        private void SetSelectFolder(ComplexLink relation, TemplateBase template, OperatType type = OperatType.Update)
        {
            BlockData _groupSettingBlock = this.GetGroupSettingBlock(relation, template);
            var _selectedFolderIndex = this.GetParamId(relation, ParamId.SelectedFolderIndex);
            ParamBase pb = _groupSettingBlock.Params.FirstOrDefault(x => x.Id == _selectedFolderIndex);
            ParamBase _prefolderindex = null;
            // The pre-selected folder parameter exists only when the relation has that passive
            // entry.
            if (relation.PassivityBlockCollection.Any(x => x.Index == (int)GroupCallIndex.PreSelectedFolderIndex)) 
            {
                var _preSelectedFolderIndex = this.GetParamId(relation, ParamId.PreSelectedFolderIndex);
                _prefolderindex = _groupSettingBlock.Params.FirstOrDefault(x => x.Id == _preSelectedFolderIndex);
            }

            int _StaticFolderID = GetParamId(relation, ParamId.StaticFolderID, true);

            Dictionary<string, string> dicNew = new Dictionary<string, string>();
            dicNew.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));

            BlockData folderBlock = this.GetFolderBlock(relation, template);

            for (int i = 0; i < folderBlock.Table2D.TableParams.Count; i++)
            {
                string name = folderBlock.Table2D.TableParams[i].Name;
                // Unnamed tables are not offered, since the selector shows names.
                if (string.IsNullOrEmpty(name)) continue;

                ParamBase visibility = folderBlock.Table2D.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == (int)GroupCallIndex.FolderVisibility).ParamId);
                // A folder is offered only when it has a visibility parameter that is not "0" and
                // every ancestor is visible too.
                if (visibility != null && !visibility.Value.Equals("0"))
                {
                    ParamBase FatherID = folderBlock.Table2D.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == (int)GroupCallIndex.ParentFolderID).ParamId);

                    if (CheckParentVisibility(relation, folderBlock, FatherID))
                    {
                        ParamBase _paramSFolderIndex = folderBlock.Table2D.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == _StaticFolderID);
                        string _folderindex = "";
                        if (_paramSFolderIndex != null)
                        {
                            _folderindex = _paramSFolderIndex.Value;
                        }
                        else
                        {
                            // A folder without a static id gets "-1", which is already the None
                            // key, so it is not offered.
                            _folderindex = DefaultValue.ToString();
                        }
                        // When two folders share an id, the first one keeps the entry.
                        if (!dicNew.ContainsKey(_folderindex))
                        {
                            dicNew.Add(_folderindex, name);
                        }
                    }
                }
            }

            // DGNA folders are added only for the selector whose parameter id equals
            // DgnaFloderHelper.SelectedFolderIndexParamId; their keys must not repeat any key
            // already present, since Add throws on a repeat.
            if (DgnaFloderHelper.SelectedFolderIndexParamId == _selectedFolderIndex)
            {
                foreach (var keyValuePair in DgnaFloderHelper.Instance.GetDgnaFloderTableNameDic(template))
                {
                    dicNew.Add(keyValuePair.Key, keyValuePair.Value);
                }
            }

            InitiativeParam favouriteFolderSwitch = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)GroupCallIndex.FavouriteAPListSwitch);
            BlockData _favouriteFolderSwitch = BlockDataFactory.Instance.FindBlockData(favouriteFolderSwitch.BlockId, template);

            // With the favourite switch at "1", visible favourite folders are added under their
            // FavFolderID, or "-1" when they lack one.
            if (_favouriteFolderSwitch.Params.FirstOrDefault(x => x.Id == favouriteFolderSwitch.ParamId).Value == "1")
            {
                BlockData favouriteFolder = this.GetFavouriteFolderBlock(relation, template);
                for (int i = 0; i < favouriteFolder.Table2D.TableParams.Count; i++)
                {
                    string name = favouriteFolder.Table2D.TableParams[i].Name;
                    if (string.IsNullOrEmpty(name)) continue;


                    ParamBase param = favouriteFolder.Table2D.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == (int)GroupCallIndex.FavFolderVisibility).ParamId);

                    if (param != null && !param.Value.Equals("0"))
                    {
                        ParamBase _folderindex = favouriteFolder.Table2D.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == (int)GroupCallIndex.FavFolderID).ParamId);
                        string folderindex = (_folderindex == null ? (-1).ToString() : _folderindex.Value);

                        if (!dicNew.ContainsKey(folderindex))
                        {
                            dicNew.Add(folderindex, name);
                        }
                    }
                }
            }

            // Read before SetRange so Add/Delete can find the previous folder by its old display
            // name.
            string uiValue = pb.UiValue;
            
            pb.SetRange(dicNew, true);
            if ((type == OperatType.Add) || (type == OperatType.Delete))
            {
                // Add/Delete: the folder previously shown is looked up by name; example "North"
                // that moved from key "3" to "5" stays selected as "5".
                string id = !dicNew.ContainsValue(uiValue) ? (-1).ToString() :
                      dicNew.FirstOrDefault(x => x.Value == uiValue).Key.ToString();
                pb.SetRamValue(id, false);
                if (_prefolderindex != null)
                {
                    _prefolderindex.SetRange(dicNew, true);
                    _prefolderindex.SetRamValue(id, false);
                }
            }
            else
            {
                // Update keeps the current key when it is still offered and writes -1 otherwise.
                if (!dicNew.ContainsKey(pb.Value))
                {
                    pb.SetRamValue( (-1).ToString() , false);
                }
                else
                {
                    pb.SetRamValue(pb.Value, false);
                }
                if (_prefolderindex != null)
                {
                    _prefolderindex.SetRange(dicNew, true);
                    // pb.Value is read after pb has been updated, so the pre-selected parameter
                    // mirrors the final selection.
                    _prefolderindex.SetRamValue(pb.Value, false);
                }
            }
            Console.WriteLine(pb.ToString());
        }

        #endregion

        #endregion

        #region

        /// <summary>
        /// Block holding the one-button call table, found through the OneCallGroupCall passive
        /// entry.
        /// </summary>
        private BlockData GetOneCallBlock(ComplexLink relation, TemplateBase template)
        {
            return BlockDataFactory.Instance.FindBlockData(
                                                           relation.PassivityBlockCollection.FirstOrDefault(
                                                           y => y.Index == (int)GroupCallIndex.OneCallGroupCall).BlockId
                                                          , template);
        }
        #endregion

        #region 设置One Button调用括展Block里特定参数的默认值--部门调度组

        /// <param name="relation"></param>
        /// <param name="template"></param>
        private void SetOneCallPredefinedGroupFolderInTable(ComplexLink relation, TemplateBase template, OperatType type = OperatType.Update)
        {
            // Only one-call rows whose work-mode value equals relation.Mode are touched; rows of
            // other modes keep their settings.
            BlockData _oneCallBloc = this.GetOneCallBlock(relation, template);

            var _groupOnecallgrp = GetParamId(relation, ParamId.OneCallPredefinedGroupFolder);
            var _workMode = GetParamId(relation, ParamId.OneCallWorkMode);

            for (int i = 0; i < _oneCallBloc.Table.RowParams.Count; i++)
            {
                RowItemParam currentTableRow = _oneCallBloc.Table.RowParams[i];

                if (currentTableRow.GetParamByParamId(_workMode).Value !=
                    relation.Mode.ToString()) continue; //calltype 不同 跳过

                ParamBase pb = currentTableRow.GetParamByParamId(_groupOnecallgrp);//预定义组

                // IsNeedUpdateRow reads the row's folder name before
                // SetOneCallPredefinedGroupFolder replaces the range, so a row whose folder no
                // longer exists is reverted by UpdateRowValueHelper first.
                if (type == OperatType.Delete //delete
                    && IsNeedUpdateRow(relation, template, currentTableRow, pb.Id))//预定义组不是预设值
                {
                    UpdateRowValueHelper.Instance.RevertRowValue(template, currentTableRow);
                }
                SetOneCallPredefinedGroupFolder(relation, template, type, pb);
            }
        }

        private bool IsNeedUpdateRow(ComplexLink relation, TemplateBase template, RowItemParam row, int paramId, bool isContainDGNA = false)
        {
            // Returns true when the parameter's displayed name is not among the folder names
            // currently offered.
            ParamBase paramBase = row.GetParamList().FirstOrDefault(x => x.Id == paramId);

            if (GetPredefinedGroupFolderList(relation, template, isContainDGNA).ContainsValue(paramBase.UiValue))
            {
                return false;
            }
            return true;
        }

        private void SetOneCallPredefinedGroupFolder(ComplexLink relation, TemplateBase template, OperatType type, ParamBase predefinedGroupFolderParamBase, bool isContainDGNA = false)
        {
            // Builds the current folder list and re-selects the given parameter in it, by name in
            // Delete mode and by key otherwise.
            Dictionary<string, string> dic = GetPredefinedGroupFolderList(relation, template, isContainDGNA);
            // Captured before SetRange for the name-based match in Delete mode.
            string preUiValue = predefinedGroupFolderParamBase.UiValue;
            //预定义组(row0参数的值)
            predefinedGroupFolderParamBase.SetRange(dic, false);
            if (type == OperatType.Delete)
            {
                // Delete: e.g. previous name "North" now under key "5" gives "5"; a vanished name
                // gives "-1".
                predefinedGroupFolderParamBase.SetRamValue(!dic.ContainsValue(preUiValue) ? (-1).ToString() :
                     dic.FirstOrDefault(x => x.Value == preUiValue).Key.ToString(), false);
            }
            else
            {

                string indexgroup = predefinedGroupFolderParamBase.Value == PredefinedGroupFolderDefaultValue.ToString()
                    ? (-1).ToString() : predefinedGroupFolderParamBase.Value;
                // Other modes keep the key if it is still listed and otherwise write -1.
                if (!dic.ContainsKey(indexgroup))
                {
                    predefinedGroupFolderParamBase.SetRamValue((-1).ToString(), false);
                }
                else
                {
                    predefinedGroupFolderParamBase.SetRamValue(indexgroup.ToString(), false);
                }
            }
        }

        /// <summary>
        /// Lists normal folders that have a static id, first folder per id; with isContainDGNA only
        /// top-level folders (parent id "-1") are listed and DGNA folders are appended; favourite
        /// folders are added when the switch is "1".
        /// </summary>
        private Dictionary<string, string> GetPredefinedGroupFolderList(ComplexLink relation, TemplateBase template, bool isContainDGNA = false)
        {
            BlockData _folderBlock = this.GetFolderBlock(relation, template);

            int _StaticFolderID = GetParamId(relation, ParamId.StaticFolderID, true);
            int _parentFolderID = GetParamId(relation, ParamId.ParentFolderAPID, true);

            Dictionary<string, string> dicNew = new Dictionary<string, string>();
            dicNew.Add(PredefinedGroupFolderDefaultValue.ToString(), LanguagePackage.FindKey("None"));

            for (int i = 0; i < _folderBlock.Table2D.TableParams.Count; i++)
            {
                string name = _folderBlock.Table2D.TableParams[i].Name;
                if (string.IsNullOrEmpty(name)) continue;

                ParamBase _paramSFolderIndex = _folderBlock.Table2D.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == _StaticFolderID);
                if (_paramSFolderIndex != null && !dicNew.ContainsKey(_paramSFolderIndex.Value))
                {
                    ParamBase _paramParentFolderIndex = _folderBlock.Table2D.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == _parentFolderID);


                    if (isContainDGNA)
                    {
                        // With isContainDGNA every folder table must carry the parent id
                        // parameter, since its Value is read directly.
                        if (_paramParentFolderIndex.Value == PredefinedGroupFolderDefaultValue.ToString())
                        {
                            dicNew.Add(_paramSFolderIndex.Value, name);
                        }
                    }
                    else
                    {
                        dicNew.Add(_paramSFolderIndex.Value, name);
                    }
                }
            }

            InitiativeParam favouriteFolderSwitch = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)GroupCallIndex.FavouriteAPListSwitch);
            BlockData _favouriteFolderSwitch = BlockDataFactory.Instance.FindBlockData(favouriteFolderSwitch.BlockId, template);


            // Favourite folders with visibility "0" are left out; those without FavFolderID are
            // listed under "-1" unless that key is taken, and it always is by None.
            if (_favouriteFolderSwitch.Params.FirstOrDefault(x => x.Id == favouriteFolderSwitch.ParamId).Value == "1")
            {
                BlockData favouriteFolder = this.GetFavouriteFolderBlock(relation, template);
                for (int i = 0; i < favouriteFolder.Table2D.TableParams.Count; i++)
                {
                    string name = favouriteFolder.Table2D.TableParams[i].Name;
                    if (string.IsNullOrEmpty(name)) continue;

                    ParamBase _paramFolderVisibility = favouriteFolder.Table2D.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == (int)GroupCallIndex.FavFolderVisibility).ParamId);

                    if (_paramFolderVisibility != null && !_paramFolderVisibility.Value.Equals("0"))
                    {
                        ParamBase _folderindex = favouriteFolder.Table2D.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == (int)GroupCallIndex.FavFolderID).ParamId);
                        string folderindex = (_folderindex == null ? (-1).ToString() : _folderindex.Value);

                        if (!dicNew.ContainsKey(folderindex))
                        {
                            dicNew.Add(folderindex, name);
                        }
                    }
                }
            }

            // DGNA folder keys must not repeat a key already in the list, as Add throws on a
            // repeat.
            if (isContainDGNA)
            {
                foreach (var keyValuePair in DgnaFloderHelper.Instance.GetDgnaFloderTableNameDic(template))
                {
                    dicNew.Add(keyValuePair.Key, keyValuePair.Value);
                }
            }
            return dicNew;
        }

        /// <summary>
        /// 设置OneCall 调用组呼
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        private void SetOneCallGroupCallIndexInTable(ComplexLink relation, TemplateBase template, OperatType type = OperatType.Update)
        {
            // For each one-call row in the relation's mode, rebuilds the group-index range from
            // the folder chosen in that row, reverting the row when needed, and enables or
            // disables its fields through OneCallHelper.
            BlockData folderBlock = this.GetFolderBlock(relation, template);
            BlockData _groupBlock = this.GetGroupBlock(relation, template);

            int groupNameParamId = GetParamId(relation, ParamId.GroupNameParamId, true);
            int groupIndexOfFolder = GetParamId(relation, ParamId.GroupIndexOfFolder);
            int groupStaticGroupIDParamId = GetParamId(relation, ParamId.StaticGroupID, true);


            BlockData _onecallBlock = this.GetOneCallBlock(relation, template);
            var _groupOnecallgrp = GetParamId(relation, ParamId.OneCallPredefinedGroupFolder);
            var _groupOnecallgrpindex = GetParamId(relation, ParamId.OneCallGroupCallIndex);
            var _workMode = GetParamId(relation, ParamId.OneCallWorkMode);

            var _callType = GetParamId(relation, ParamId.OneCallDestinationAddressType);

            for (int i = 0; i < _onecallBlock.Table.RowParams.Count; i++)
            {
                RowItemParam currentTableRow = _onecallBlock.Table.RowParams[i];
                ParamBase currentMode = currentTableRow.GetParamByParamId(_workMode);
                // Rows whose work-mode value differs from relation.Mode are skipped.
                if (currentMode.Value == relation.Mode.ToString()) //calltype不同 跳过
                {
                    ParamBase paramSelectedFolderIndex = currentTableRow.GetParamByParamId(_groupOnecallgrp);
                    ParamBase paramDefaultGroupIndex = currentTableRow.GetParamByParamId(_groupOnecallgrpindex);

                    // In Delete mode a row whose displayed group is no longer in its list is
                    // reverted before the range is rebuilt.
                    if (type == OperatType.Delete  //删除
                        && IsNeedOneCallGroupCallIndex(folderBlock, _groupBlock, groupNameParamId, groupIndexOfFolder, groupStaticGroupIDParamId,
                        paramSelectedFolderIndex, paramDefaultGroupIndex, relation, template, currentMode.Value)) //组呼名称不是预设值
                    {
                        UpdateRowValueHelper.Instance.RevertRowValue(template, currentTableRow);
                    }

                    this.SetOneCallGroupCallIndex(type, folderBlock, _groupBlock, groupNameParamId,groupIndexOfFolder, groupStaticGroupIDParamId, 
                        paramSelectedFolderIndex, paramDefaultGroupIndex, relation, template, currentMode.Value);

                    ParamBase _paramCallType = currentTableRow.GetParamByParamId(_callType);

                    // For rows whose destination address type is not "0", a group index left at -1
                    // after re-selection reverts the row.
                    if (_paramCallType.Value != "0")
                    {
                        if (paramDefaultGroupIndex.Value == DefaultValue.ToString())
                        {
                            UpdateRowValueHelper.Instance.RevertRowValue(template, currentTableRow);
                        }
                    }

                    var messageType = GetParamId(relation, ParamId.OneCallMessageType);
                    var messageTypeParam = currentTableRow.GetParamByParamId(messageType);
                    if (_paramCallType.Value != "0")
                    {
                        // Enabling is only adjusted for rows whose destination address type is not
                        // "0".
                        OneCallHelper.DealEnable(currentMode, paramSelectedFolderIndex, paramDefaultGroupIndex, messageTypeParam);
                    }
                }
            }
        }

        private bool IsNeedOneCallGroupCallIndex(BlockData folderBlock, BlockData groupBlock, int groupNameParamId,
            int groupIndexOfFolder,	int groupStaticGroupIDParamId, ParamBase paramSelectedFolderIndex, ParamBase paramDefaultGroupIndex, ComplexLink relation = null, TemplateBase template = null, string mode = "")
        {
            // Returns true when the row's displayed group name is absent from the list built for
            // its selected folder.
            TableParam currentTable;
            Dictionary<string, string> dic = GetOneCallGroupCallIndexList(folderBlock, groupBlock, groupNameParamId,
                groupIndexOfFolder, groupStaticGroupIDParamId, paramSelectedFolderIndex, paramDefaultGroupIndex,
                out currentTable, relation, template, mode);

            if (dic.ContainsValue(paramDefaultGroupIndex.UiValue))
            {
                return false;
            }
            return true;
        }

        private void SetOneCallGroupCallIndex(OperatType type, BlockData folderBlock, BlockData groupBlock, int groupNameParamId, int groupIndexOfFolder, 
            int groupStaticGroupIDParamId, ParamBase paramSelectedFolderIndex, ParamBase paramDefaultGroupIndex, ComplexLink relation = null, TemplateBase template = null, string mode = "")
        {
            // The folder table is taken from the row's own predefined-folder parameter, not from
            // the group-setting selector.
            TableParam currentTable;
            Dictionary<string, string> dic = GetOneCallGroupCallIndexList(folderBlock, groupBlock, groupNameParamId,
                groupIndexOfFolder, groupStaticGroupIDParamId, paramSelectedFolderIndex, paramDefaultGroupIndex,
                out currentTable, relation, template, mode);

            // Captured before SetRange for the name-based match in Delete mode.
            string preUiValue = paramDefaultGroupIndex.UiValue;
            paramDefaultGroupIndex.SetRange(dic, false);


            if (type == OperatType.Delete)
            {
                paramDefaultGroupIndex.SetRamValue(!dic.ContainsValue(preUiValue) ? (-1).ToString() :
                    dic.FirstOrDefault(x => x.Value == preUiValue).Key.ToString(), false);
            }
            else
            {
                // A value equal to GroupCallIndexDefaultValue stays -1; otherwise the key is kept
                // only if it is still listed.
                string indexgroup = paramDefaultGroupIndex.Value == GroupCallIndexDefaultValue.ToString()
                    ? (-1).ToString() : paramDefaultGroupIndex.Value;
                if (!dic.ContainsKey(indexgroup))
                {
                    paramDefaultGroupIndex.SetRamValue((-1).ToString(), false);
                }
                else
                {
                    paramDefaultGroupIndex.SetRamValue(indexgroup.ToString(), false);
                }
            }
            Console.WriteLine(paramDefaultGroupIndex.ToString());
        }

        /// <summary>
        /// Builds the group-index list for one one-call row: None, then members of the folder whose
        /// name matches the row's selector, then, when relation and template are given and the
        /// favourite switch is "1", favourite rows of that folder in the row's work mode.
        /// </summary>
        private Dictionary<string, string> GetOneCallGroupCallIndexList(BlockData folderBlock, BlockData groupBlock, int groupNameParamId,
            int groupIndexOfFolder, int groupStaticGroupIDParamId, 
            ParamBase paramSelectedFolderIndex, ParamBase paramDefaultGroupIndex, out TableParam currentTable, ComplexLink relation = null, TemplateBase template = null, string mode = "")
        {
            Dictionary<string, string> dicNew = new Dictionary<string, string>();
            dicNew.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));

            // currentTable is null when the name matches no normal folder, in which case only None
            // and any favourites are listed.
            currentTable = folderBlock.Table2D.TableParams.FirstOrDefault(x => x.Name == paramSelectedFolderIndex.UiValue);
            if (currentTable != null)
            {
                foreach (var currentTableRow in currentTable.RowParams)
                {
                    ParamBase pb = currentTableRow.GetParamByParamId(groupIndexOfFolder);

                    if (pb == null || pb.Value == null)
                        continue;

                    // relation is dereferenced here, so despite its default of null it must be
                    // supplied whenever the folder has rows.
                    if (currentTableRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)GroupCallIndex.GroupListMemberStatus).ParamId).Value.Equals("2"))//删除
                        continue;

                    //已存在
                    if (dicNew.ContainsKey(pb.Value))
                        continue;

                    //AU组号切换
                    string _tmp = GetGroupAlias(groupBlock, pb.Value, groupNameParamId, groupStaticGroupIDParamId);
                    if (_tmp != string.Empty)
                    {
                        dicNew.Add(pb.Value, _tmp);
                    }

                    _tmp = this.GetDGNAGroupAlias(relation, template, pb.Value);
                    if (_tmp != string.Empty && !dicNew.ContainsKey(pb.Value))
                    {
                        dicNew.Add(pb.Value, _tmp);
                    }

                }
            }

            if (relation != null && template != null)
            {
                InitiativeParam favouriteFolderSwitch = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)GroupCallIndex.FavouriteAPListSwitch);
                BlockData _favouriteFolderSwitch = BlockDataFactory.Instance.FindBlockData(favouriteFolderSwitch.BlockId, template);

                if (_favouriteFolderSwitch.Params.FirstOrDefault(x => x.Id == favouriteFolderSwitch.ParamId).Value == "1")
                {
                    // Favourite entries are keyed by row id as text; a row id equal to a member
                    // group id already listed makes Add throw.
                    this.GetFavouriteAPListForOneCall(relation, template, paramSelectedFolderIndex, mode).ToList().ForEach(pair => dicNew.Add(pair.Key.ToString(), pair.Value));
                }
            }
            return dicNew;
        }

        /// <summary>
        /// 每次加载该Block后，设置预设值给当中的文件夹传入参数（须在将选中文件夹参数传入（Passivity）之前）
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        private void SetOneCallFolderGroupIndexDefault(ComplexLink relation, TemplateBase template)
        {
            // Used when there are no folders: each one-call row's predefined-folder range is set
            // from a dictionary that is still empty, and its group-index range to None alone with
            // value -1.
            BlockData _onecallBlock = this.GetOneCallBlock(relation, template);

            var _prefedinedGroupFolderIndex = GetParamId(relation, ParamId.OneCallPredefinedGroupFolder);
            var _GroupCallIndex = GetParamId(relation, ParamId.OneCallGroupCallIndex);

            /*create list*/
            foreach (var row in _onecallBlock.Table.RowParams)
            {
                ParamBase paramPreIndex = row.GetParamByParamId(_prefedinedGroupFolderIndex);
                ParamBase paramIndex = row.GetParamByParamId(_GroupCallIndex);

                Dictionary<string, string> dic = new Dictionary<string, string>();
                // dic is still empty at this point; the None entry is added only afterwards for
                // the group-index parameter.
                paramPreIndex.SetRange(dic, true);

                dic.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));
                paramIndex.SetRange(dic, true);
                paramIndex.SetRamValue(DefaultValue.ToString(), false);
            }
        }
        #endregion

        #region 把分区组成员加入到 预设组序号中

        /*获取静态组信息 Block*/
        private BlockData GetGroupSCBlock(ComplexLink relation, TemplateBase template)
        {
            // Block of the group subscriber class table, found through the
            // GroupSubscriberClassIndex passive entry.
            return BlockDataFactory.Instance.FindBlockData(
                                                        relation.PassivityBlockCollection.FirstOrDefault
                                                        (y => y.Index == (int)GroupCallIndex.GroupSubscriberClassIndex).BlockId
                                                       , template);
        }

        /// <summary>
        /// 把分区组成员加入到 预设组序号，仅C1206模式有此功能
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        private void SetGroupSubscriberClassFolder(ComplexLink relation, TemplateBase template, OperatType type = OperatType.Update)
        {
            // Runs only when relation.Mode converts to the string "0".
            if ("0" != relation.Mode.ToString()) return;

            BlockData _groupSCBlock = this.GetGroupSCBlock(relation, template);
            var _GroupSubscriberClassFolderIndex = GetParamId(relation, ParamId.GroupSubscriberClassFolderIndex);

            //约定从第0行开始
            ParamBase paramGroupNameIndex = _groupSCBlock.Table.DataTemplate.GetParamByParamId(_GroupSubscriberClassFolderIndex);
            // The row template is updated first so its predefined-folder range matches the rows;
            // it is skipped when the template lacks the parameter.
            if(paramGroupNameIndex != null)
                this.SetOneCallPredefinedGroupFolder(relation, template, type, paramGroupNameIndex, true);

            // Each row uses the DGNA-including folder list, so only top-level folders and DGNA
            // folders are offered.
            for (int i = 0; i < _groupSCBlock.Table.RowParams.Count; i++)
            {
                RowItemParam currentTableRow = _groupSCBlock.Table.RowParams[i];

                ParamBase pb = currentTableRow.GetParamByParamId(_GroupSubscriberClassFolderIndex);//预定义组

                // In Delete mode a row whose folder name is no longer offered is reverted before
                // its range is rebuilt.
                if (type == OperatType.Delete &&  //delete && 预定义组不是预设值
                    this.IsNeedUpdateRow(relation, template, currentTableRow, pb.Id, true))
                {
                    UpdateRowValueHelper.Instance.RevertRowValue(template, currentTableRow);
                }

                SetOneCallPredefinedGroupFolder(relation, template, type, pb, true);
            }

        }
        #endregion
    }
}
